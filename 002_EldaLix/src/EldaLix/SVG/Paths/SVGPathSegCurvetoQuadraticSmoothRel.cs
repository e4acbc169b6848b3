using System.Drawing;
using EldaLix.SVG.Interface.Paths;

namespace EldaLix.SVG.Paths
{
    /// <summary>
    /// Relative smooth quadratic Bezier (path letter t): (X, Y) is the offset from the start
    /// point. The control is found as for the absolute form.
    /// </summary>
    public class SVGPathSegCurvetoQuadraticSmoothRel : SVGPathSegCurve
    {
        public SVGPathSegCurvetoQuadraticSmoothRel(float x, float y)
            : base(x, y, 0f, 0f, 0f, 0f)
        {
            pathSegType = SVG_PATHSEG_CURVETO_QUADRATIC_SMOOTH_REL;
            pathLetter = "t";
            isRelative = true;
        }

        public PointF GetQuadraticControl(ISVGPathSegList svgPathList)
        {
            return SVGPathSegCurvetoQuadraticSmoothAbs.ReflectedQuadraticControl(this, svgPathList, GetStartPoint(svgPathList));
        }

        public override PointF GetFirstControl(ISVGPathSegList svgPathList)
        {
            PointF start = GetStartPoint(svgPathList);
            PointF control = SVGPathSegCurvetoQuadraticSmoothAbs.ReflectedQuadraticControl(this, svgPathList, start);
            return new PointF(start.X + 2 * (control.X - start.X) / 3, start.Y + 2 * (control.Y - start.Y) / 3);
        }

        public override PointF GetSecondControl(ISVGPathSegList svgPathList)
        {
            PointF control = GetQuadraticControl(svgPathList);
            PointF end = GetLastPoint(svgPathList);
            return new PointF(end.X + 2 * (control.X - end.X) / 3, end.Y + 2 * (control.Y - end.Y) / 3);
        }

        public override string PathString
        {
            get
            {
                return pathLetter + FormatNumber(X) + " " + FormatNumber(Y);
            }
        }
    }
}
