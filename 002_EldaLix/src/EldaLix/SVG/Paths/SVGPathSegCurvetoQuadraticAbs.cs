using System.Drawing;
using EldaLix.SVG.Interface.Paths;

namespace EldaLix.SVG.Paths
{
    /// <summary>
    /// Absolute quadratic Bezier (path letter Q) to (X, Y) with control (X1, Y1). It is drawn as
    /// the cubic with the same shape, whose controls lie two thirds of the way from each end to the
    /// quadratic control.
    /// </summary>
    public class SVGPathSegCurvetoQuadraticAbs : SVGPathSegCurve
    {
        public SVGPathSegCurvetoQuadraticAbs(float x, float y, float x1, float y1)
            : base(x, y, x1, y1, 0f, 0f)
        {
            pathSegType = SVG_PATHSEG_CURVETO_QUADRATIC_ABS;
            pathLetter = "Q";
        }

        public PointF GetQuadraticControl(ISVGPathSegList svgPathList)
        {
            return new PointF(X1, Y1);
        }

        public override PointF GetFirstControl(ISVGPathSegList svgPathList)
        {
            PointF start = GetStartPoint(svgPathList);
            return new PointF(start.X + 2 * (X1 - start.X) / 3, start.Y + 2 * (Y1 - start.Y) / 3);
        }

        public override PointF GetSecondControl(ISVGPathSegList svgPathList)
        {
            return new PointF(X + 2 * (X1 - X) / 3, Y + 2 * (Y1 - Y) / 3);
        }

        public override string PathString
        {
            get
            {
                return pathLetter + FormatNumber(X1) + " " + FormatNumber(Y1) + " " + FormatNumber(X) + " " + FormatNumber(Y);
            }
        }
    }
}
