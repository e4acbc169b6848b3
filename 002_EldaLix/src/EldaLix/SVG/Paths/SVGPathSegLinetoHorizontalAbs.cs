using System.Drawing;
using EldaLix.SVG.Interface.Paths;

namespace EldaLix.SVG.Paths
{
    /// <summary>
    /// Absolute horizontal line (path letter H) to x = X; the y of the previous end point is kept.
    /// </summary>
    public class SVGPathSegLinetoHorizontalAbs : SVGPathSegLine
    {
        public SVGPathSegLinetoHorizontalAbs(float x)
            : base(x, 0f)
        {
            pathSegType = SVG_PATHSEG_LINETO_HORIZONTAL_ABS;
            pathLetter = "H";
        }

        public override PointF GetLastPoint(ISVGPathSegList svgPathList)
        {
            return new PointF(X, GetStartPoint(svgPathList).Y);
        }

        public override string PathString
        {
            get
            {
                return pathLetter + FormatNumber(X);
            }
        }
    }
}
