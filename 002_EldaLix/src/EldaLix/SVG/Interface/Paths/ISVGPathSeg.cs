using System.Drawing;

namespace EldaLix.SVG.Interface.Paths
{
    /// <summary>
    /// One segment of a path segment list.
    /// </summary>
    public interface ISVGPathSeg
    {
        /// <summary>
        /// Absolute end point of the segment. Relative and smooth segments are resolved through the
        /// segments before them in the given list.
        /// </summary>
        PointF GetLastPoint(ISVGPathSegList svgPathList);
    }
}
