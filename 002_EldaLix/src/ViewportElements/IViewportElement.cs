using EldaLix.SVG.Interface.DataType;

namespace ViewportElements
{
    /// <summary>
    /// A shape that holds a text block: the text block's box is placed in the shape's viewport.
    /// </summary>
    public interface IViewportElement
    {
        /// <summary>
        /// The box, in the shape's own coordinates, that the text block's x and y are measured
        /// from, and the angle it is turned by.
        /// </summary>
        ScaledViewport Viewport { get; }
    }
}
