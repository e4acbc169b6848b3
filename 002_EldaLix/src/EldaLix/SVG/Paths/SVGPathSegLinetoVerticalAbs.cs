using System.Drawing;
using EldaLix.SVG.Interface.Paths;

namespace EldaLix.SVG.Paths
{
    /// <summary>
    /// Absolute vertical line (path letter V) to y = Y; the x of the previous end point is kept.
    /// </summary>
    public class SVGPathSegLinetoVerticalAbs : SVGPathSegLine
    {
        public SVGPathSegLinetoVerticalAbs(float y)
            : base(0f, y)
        {
            pathSegType = SVG_PATHSEG_LINETO_VERTICAL_ABS;
            pathLetter = "V";
        }

        public override PointF GetLastPoint(ISVGPathSegList svgPathList)
        {
            return new PointF(GetStartPoint(svgPathList).X, Y);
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
