using System.Drawing;

namespace RenderCaching
{
    /// <summary>
    /// The pens, brushes and font a renderer built the last time it drew its element in full.
    /// A redraw from the cache (RenderWithoutFill) draws with them instead of building them
    /// again. Each is null until a full render has made it.
    /// </summary>
    internal class ElementStyle
    {
        /// <summary>
        /// The brush the element's interior was filled with, or null when nothing was filled.
        /// </summary>
        internal Brush FillBrush { get; set; }

        /// <summary>
        /// The pen the element's outline was stroked with, or null when nothing was stroked.
        /// </summary>
        internal Pen StrokePen { get; set; }

        /// <summary>
        /// The pen the element's shadow outline was drawn with, or null when no shadow was drawn.
        /// </summary>
        internal Pen ShadowPen { get; set; }

        /// <summary>
        /// The brush the element's shadow was filled with, or null when no shadow was drawn.
        /// </summary>
        internal Brush ShadowBrush { get; set; }

        /// <summary>
        /// The font the element's label lines were drawn with, or null for the layout's own font.
        /// </summary>
        internal Font Font { get; set; }
    }
}
