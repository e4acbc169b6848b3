using System.Drawing.Drawing2D;

namespace EldaLix.SVG.Interface.DataType
{
    /// <summary>
    /// One drawn piece of a text element: the glyph path of a text chunk, in the element's own
    /// coordinates, with the pens and brushes it was drawn with.
    /// </summary>
    internal class PathEntry : global::RenderCaching.ElementStyle
    {
        /// <summary>
        /// The untransformed glyph path of the chunk.
        /// </summary>
        internal GraphicsPath Path { get; set; }
    }
}
