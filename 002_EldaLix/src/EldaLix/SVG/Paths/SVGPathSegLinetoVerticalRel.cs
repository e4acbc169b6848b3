using System.Drawing;
using EldaLix.SVG.Interface.Paths;

namespace EldaLix.SVG.Paths
{
    /// <summary>
    /// Relative vertical line (path letter v): Y is the offset from the previous end point, whose
    /// x is kept.
    /// </summary>
    public class SVGPathSegLinetoVerticalRel : SVGPathSegLine
    {
        public SVGPathSegLinetoVerticalRel(float y)
            : base(0f, y)
        {
            pathSegType = SVG_PATHSEG_LINETO_VERTICAL_REL;
            pathLetter = "v";
            isRelative = true;
        }

        public override PointF GetLastPoint(ISVGPathSegList svgPathList)
        {
            PointF start = GetStartPoint(svgPathList);
            return new PointF(start.X, start.Y + Y);
        }

        public override string PathString
        {
            get
            {
                return pathLetter + FormatNumber(Y);
            }
        }
    }
}
