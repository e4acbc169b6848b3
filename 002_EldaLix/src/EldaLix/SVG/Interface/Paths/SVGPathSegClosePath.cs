using System.Drawing;
using System.Drawing.Drawing2D;

namespace EldaLix.SVG.Interface.Paths
{
    /// <summary>
    /// Closes the current subpath with a straight line back to its start. Its end point is the
    /// start point of the subpath, the end point of the move that opened it.
    /// </summary>
    public class SVGPathSegClosePath : SVGPathSeg
    {
        public SVGPathSegClosePath()
        {
            pathSegType = SVG_PATHSEG_CLOSEPATH;
            pathLetter = "z";
        }

        public override string PathString
        {
            get
            {
                return pathLetter;
            }
        }

        /// <summary>
        /// Start point of the subpath: the end point of the nearest move before this segment, or
        /// the origin when there is none.
        /// </summary>
        public override PointF GetLastPoint(ISVGPathSegList svgPathList)
        {
            ISVGPathSeg seg = svgPathList.PreviousSibling(this);
            while (seg != null && !(seg is SVGPathSegMove))
            {
                seg = svgPathList.PreviousSibling(seg);
            }
            return seg == null ? PointF.Empty : seg.GetLastPoint(svgPathList);
        }

        public override GraphicsPath GetGDIPath(SVGPathSegList svgPathList)
        {
            GraphicsPath path = new GraphicsPath();
            path.AddLine(GetStartPoint(svgPathList), GetLastPoint(svgPathList));
            return path;
        }
    }
}
