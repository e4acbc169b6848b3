using EldaLix.SVG.Interface.DataType;

namespace EldaLix.SVG.Interface.Paths
{
    /// <summary>
    /// Ordered list of path segments, as parsed from one path data string.
    /// </summary>
    public interface ISVGPathSegList : ISVGType
    {
        /// <summary>
        /// Segment just before the given one, or null for the first segment or a segment that is
        /// not in the list.
        /// </summary>
        ISVGPathSeg PreviousSibling(ISVGPathSeg seg);
    }
}
