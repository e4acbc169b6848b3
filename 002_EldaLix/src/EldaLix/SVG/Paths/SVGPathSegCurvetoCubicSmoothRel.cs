using System.Drawing;
using EldaLix.SVG.Interface.Paths;

namespace EldaLix.SVG.Paths
{
    /// <summary>
    /// Relative smooth cubic Bezier (path letter s): (X, Y) and the second control (X2, Y2) are
    /// offsets from the start point. The first control is found as for the absolute form.
    /// </summary>
    public class SVGPathSegCurvetoCubicSmoothRel : SVGPathSegCurve
    {
        public SVGPathSegCurvetoCubicSmoothRel(float x, float y, float x2, float y2)
            : base(x, y, 0f, 0f, x2, y2)
        {
            pathSegType = SVG_PATHSEG_CURVETO_CUBIC_SMOOTH_REL;
            pathLetter = "s";
            isRelative = true;
        }

        public override PointF GetFirstControl(ISVGPathSegList svgPathList)
        {
            return SVGPathSegCurvetoCubicSmoothAbs.ReflectedCubicControl(this, svgPathList, GetStartPoint(svgPathList));
        }

        public override PointF GetSecondControl(ISVGPathSegList svgPathList)
        {
            PointF start = GetStartPoint(svgPathList);
            return new PointF(start.X + X2, start.Y + Y2);
        }

        public override string PathString
        {
            get
            {
                return pathLetter + FormatNumber(X2) + " " + FormatNumber(Y2) + " " + FormatNumber(X) + " " + FormatNumber(Y);
            }
        }
    }
}
