using System.Drawing;

namespace EldaLix.SVG.Text
{
    /// <summary>
    /// An element drawn as an open path, such as a line or a connector, whose label text block
    /// is laid out along the path instead of in a box.
    /// </summary>
    public interface PathGeometryElement
    {
        /// <summary>
        /// The length of the path in user units.
        /// </summary>
        float Distance { get; }

        /// <summary>
        /// Where a label stands at the given distance along the path: the start and the end of
        /// the path segment at that distance (their direction turns the text), then the point
        /// at that distance, on which the text is centred. Null when the path is empty.
        /// </summary>
        PointF[] GetAnchorsWithDistance(float distance);
    }
}
