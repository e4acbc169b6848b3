using System.Drawing.Drawing2D;

namespace EldaLix.SVG.BasicShapes
{
    /// <summary>
    /// A shape that can be dragged onto the control: its outline for the drag preview and its id.
    /// </summary>
    public interface IPathElement
    {
        /// <summary>
        /// The outline of the shape in its own coordinates.
        /// </summary>
        GraphicsPath GPath { get; }

        /// <summary>
        /// The id of the shape.
        /// </summary>
        string ID { get; }
    }
}
