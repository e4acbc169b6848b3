/*
 * Represents an absolute cubic Bézier path segment whose control points and end point are stored
 * as absolute coordinates, so the control-point getters return them without using the segment
 * list, and PathString writes them back as an SVG C command.
 */
using System.Drawing;
using EldaLix.SVG.Interface.Paths;

namespace EldaLix.SVG.Paths
{
    public class SVGPathSegCurvetoCubicAbs : SVGPathSegCurve, ISVGPathSegCurvetoCubicAbs
    {
        public SVGPathSegCurvetoCubicAbs(float x, float y, float x1, float y1, float x2, float y2)
            : base(x, y, x1, y1, x2, y2)
        {
            // Absolute cubic segment; the letter is uppercase because coordinates are absolute,
            // and 6 is the type code of an absolute cubic.
            this.pathLetter = "C";
            pathSegType = 6;
        }

        /// <summary>
        /// Returns the stored first control point as is, since it is already absolute.
        /// </summary>
        public override System.Drawing.PointF GetFirstControl(ISVGPathSegList svgPathList)
        {
            return new System.Drawing.PointF(X1, Y1);
        }


        public override System.Drawing.PointF GetSecondControl(ISVGPathSegList svgPathList)
        {
            return new System.Drawing.PointF(X2, Y2);
        }

        public override string PathString
        {
            get
            {
                // Order follows SVG syntax, first control, second control, then end point, for
                // example C10 20 30 40 50 60.
                return "C" + FormatNumber(this.X1) + " " + FormatNumber(this.Y1) + " " + FormatNumber(this.X2) + " " + FormatNumber(this.Y2) + " " + FormatNumber(this.X) + " " + FormatNumber(this.Y);
            }
        }
    }
}
