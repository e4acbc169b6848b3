using System.Drawing;
using EldaLix.SVG.Interface.Paths;

namespace EldaLix.SVG.Paths
{
    /// <summary>
    /// Absolute smooth quadratic Bezier (path letter T) to (X, Y). Its control is the previous
    /// quadratic's control mirrored through the start point, or the start point itself when the
    /// previous segment is not a quadratic.
    /// </summary>
    public class SVGPathSegCurvetoQuadraticSmoothAbs : SVGPathSegCurve
    {
        public SVGPathSegCurvetoQuadraticSmoothAbs(float x, float y)
            : base(x, y, 0f, 0f, 0f, 0f)
        {
            pathSegType = SVG_PATHSEG_CURVETO_QUADRATIC_SMOOTH_ABS;
            pathLetter = "T";
        }

        public PointF GetQuadraticControl(ISVGPathSegList svgPathList)
        {
            return ReflectedQuadraticControl(this, svgPathList, GetStartPoint(svgPathList));
        }

        public override PointF GetFirstControl(ISVGPathSegList svgPathList)
        {
            PointF start = GetStartPoint(svgPathList);
            PointF control = ReflectedQuadraticControl(this, svgPathList, start);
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

        /// <summary>
        /// Control of a smooth quadratic that starts at start: the control of the quadratic before
        /// it (Q, q, T or t) mirrored through start, otherwise start itself.
        /// </summary>
        internal static PointF ReflectedQuadraticControl(SVGPathSeg seg, ISVGPathSegList svgPathList, PointF start)
        {
            ISVGPathSeg prev = svgPathList.PreviousSibling(seg);
            PointF control;
            if (prev is SVGPathSegCurvetoQuadraticAbs)
            {
                control = ((SVGPathSegCurvetoQuadraticAbs)prev).GetQuadraticControl(svgPathList);
            }
            else if (prev is SVGPathSegCurvetoQuadraticRel)
            {
                control = ((SVGPathSegCurvetoQuadraticRel)prev).GetQuadraticControl(svgPathList);
            }
            else if (prev is SVGPathSegCurvetoQuadraticSmoothAbs)
            {
                control = ((SVGPathSegCurvetoQuadraticSmoothAbs)prev).GetQuadraticControl(svgPathList);
            }
            else if (prev is SVGPathSegCurvetoQuadraticSmoothRel)
            {
                control = ((SVGPathSegCurvetoQuadraticSmoothRel)prev).GetQuadraticControl(svgPathList);
            }
            else
            {
                return start;
            }
            return new PointF(2 * start.X - control.X, 2 * start.Y - control.Y);
        }
    }
}
