using System.Drawing;
using EldaLix.SVG.Interface.Paths;

namespace EldaLix.SVG.Paths
{
    /// <summary>
    /// Absolute smooth cubic Bezier (path letter S) to (X, Y) with second control (X2, Y2). Its
    /// first control is the previous cubic's second control mirrored through the start point, or
    /// the start point itself when the previous segment is not a cubic.
    /// </summary>
    public class SVGPathSegCurvetoCubicSmoothAbs : SVGPathSegCurve
    {
        public SVGPathSegCurvetoCubicSmoothAbs(float x, float y, float x2, float y2)
            : base(x, y, 0f, 0f, x2, y2)
        {
            pathSegType = SVG_PATHSEG_CURVETO_CUBIC_SMOOTH_ABS;
            pathLetter = "S";
        }

        public override PointF GetFirstControl(ISVGPathSegList svgPathList)
        {
            return ReflectedCubicControl(this, svgPathList, GetStartPoint(svgPathList));
        }

        public override PointF GetSecondControl(ISVGPathSegList svgPathList)
        {
            return new PointF(X2, Y2);
        }

        public override string PathString
        {
            get
            {
                return pathLetter + FormatNumber(X2) + " " + FormatNumber(Y2) + " " + FormatNumber(X) + " " + FormatNumber(Y);
            }
        }

        /// <summary>
        /// First control of a smooth cubic that starts at start: the second control of the cubic
        /// before it (C, c, S or s) mirrored through start, otherwise start itself.
        /// </summary>
        internal static PointF ReflectedCubicControl(SVGPathSeg seg, ISVGPathSegList svgPathList, PointF start)
        {
            SVGPathSegCurve prev = svgPathList.PreviousSibling(seg) as SVGPathSegCurve;
            if (prev != null)
            {
                short type = prev.PathSegType;
                if (type == SVG_PATHSEG_CURVETO_CUBIC_ABS || type == SVG_PATHSEG_CURVETO_CUBIC_REL
                    || type == SVG_PATHSEG_CURVETO_CUBIC_SMOOTH_ABS || type == SVG_PATHSEG_CURVETO_CUBIC_SMOOTH_REL)
                {
                    PointF control = prev.GetSecondControl(svgPathList);
                    return new PointF(2 * start.X - control.X, 2 * start.Y - control.Y);
                }
            }
            return start;
        }
    }
}
