using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace EldaLix.SVG.Interface.Paths
{
    /// <summary>
    /// Base of the elliptical arc segments. The arc runs from the end of the previous segment to
    /// (X, Y) on an ellipse with radii R1 and R2 whose x-axis is rotated by Angle degrees.
    /// LargeArcFlag and SweepFlag pick one of the four arcs that fit.
    /// </summary>
    public abstract class SVGPathSegArc : SVGPathSeg
    {
        #region ** variables
        private float x;
        private float y;
        private float r1;
        private float r2;
        private float angle;
        private bool largeArcFlag;
        private bool sweepFlag;
        #endregion

        #region ** constructor and destructor
        protected SVGPathSegArc(float x, float y, float r1, float r2, float angle, bool largeArcFlag, bool sweepFlag)
        {
            this.x = x;
            this.y = y;
            this.r1 = r1;
            this.r2 = r2;
            this.angle = angle;
            this.largeArcFlag = largeArcFlag;
            this.sweepFlag = sweepFlag;
        }
        #endregion

        #region ** properties
        public float X
        {
            get
            {
                return x;
            }
            set
            {
                x = value;
            }
        }

        public float Y
        {
            get
            {
                return y;
            }
            set
            {
                y = value;
            }
        }

        /// <summary>
        /// Radius along the ellipse's own x-axis.
        /// </summary>
        public float R1
        {
            get
            {
                return r1;
            }
            set
            {
                r1 = value;
            }
        }

        /// <summary>
        /// Radius along the ellipse's own y-axis.
        /// </summary>
        public float R2
        {
            get
            {
                return r2;
            }
            set
            {
                r2 = value;
            }
        }

        /// <summary>
        /// Rotation of the ellipse's x-axis, in degrees, clockwise on screen.
        /// </summary>
        public float Angle
        {
            get
            {
                return angle;
            }
            set
            {
                angle = value;
            }
        }

        public bool LargeArcFlag
        {
            get
            {
                return largeArcFlag;
            }
        }

        public bool SweepFlag
        {
            get
            {
                return sweepFlag;
            }
        }

        public override string PathString
        {
            get
            {
                return pathLetter + FormatNumber(r1) + " " + FormatNumber(r2) + " " + FormatNumber(angle) + " " +
                    (largeArcFlag ? "1" : "0") + " " + (sweepFlag ? "1" : "0") + " " + FormatNumber(x) + " " + FormatNumber(y);
            }
        }
        #endregion

        #region ** methods
        public override PointF GetLastPoint(ISVGPathSegList svgPathList)
        {
            if (isRelative)
            {
                PointF start = GetStartPoint(svgPathList);
                return new PointF(start.X + x, start.Y + y);
            }
            return new PointF(x, y);
        }

        public override GraphicsPath GetGDIPath(SVGPathSegList svgPathList)
        {
            GraphicsPath path = new GraphicsPath();
            AddArcBeziers(path, GetStartPoint(svgPathList), GetLastPoint(svgPathList), r1, r2, angle, largeArcFlag, sweepFlag);
            return path;
        }

        /// <summary>
        /// Gives the arc from startPoint to endPoint in the form GraphicsPath.AddArc takes: the
        /// bounding rectangle (x, y, width, height) of the unrotated ellipse around the arc's
        /// centre, and the start and sweep angles in degrees on that ellipse. Rotating the added
        /// arc by angle degrees about the rectangle's centre puts it in place. Radii too small to
        /// reach from one end to the other are scaled up as the SVG arc rules say. When the arc is
        /// a straight line or nothing (a zero radius, or both ends equal), the rectangle is empty
        /// at startPoint and both angles are 0.
        /// </summary>
        public static void CalcuteArc(ref float x, ref float y, ref float width, ref float height,
            ref float startAngle, ref float sweepAngle,
            PointF startPoint, PointF endPoint, float r1, float r2, float angle,
            bool largeArcFlag, bool sweepFlag)
        {
            double cx, cy, rx, ry, theta1, deltaTheta;
            if (!ComputeCenter(startPoint, endPoint, r1, r2, angle, largeArcFlag, sweepFlag,
                out cx, out cy, out rx, out ry, out theta1, out deltaTheta))
            {
                x = startPoint.X;
                y = startPoint.Y;
                width = 0;
                height = 0;
                startAngle = 0;
                sweepAngle = 0;
                return;
            }
            x = (float)(cx - rx);
            y = (float)(cy - ry);
            width = (float)(2 * rx);
            height = (float)(2 * ry);
            // AddArc measures its angles to the actual point on the ellipse, not by the ellipse's
            // parameter, so both ends are converted.
            double start = PolarAngle(theta1, rx, ry);
            double end = PolarAngle(theta1 + deltaTheta, rx, ry);
            startAngle = (float)(start * 180 / Math.PI);
            sweepAngle = (float)((end - start) * 180 / Math.PI);
        }

        /// <summary>
        /// Adds the arc to the path as cubic Beziers, one per quarter turn or less. A zero radius
        /// gives a straight line; equal end points give nothing.
        /// </summary>
        internal static void AddArcBeziers(GraphicsPath path, PointF startPoint, PointF endPoint,
            float r1, float r2, float angle, bool largeArcFlag, bool sweepFlag)
        {
            double cx, cy, rx, ry, theta1, deltaTheta;
            if (!ComputeCenter(startPoint, endPoint, r1, r2, angle, largeArcFlag, sweepFlag,
                out cx, out cy, out rx, out ry, out theta1, out deltaTheta))
            {
                if (startPoint != endPoint)
                {
                    path.AddLine(startPoint, endPoint);
                }
                return;
            }
            double phi = angle * Math.PI / 180;
            double cosPhi = Math.Cos(phi);
            double sinPhi = Math.Sin(phi);
            int count = (int)Math.Ceiling(Math.Abs(deltaTheta) / (Math.PI / 2) - 1e-9);
            if (count < 1)
            {
                count = 1;
            }
            double step = deltaTheta / count;
            // Length of the tangent handles for a Bezier that follows one step of the ellipse.
            double k = 4.0 / 3.0 * Math.Tan(step / 4);
            PointF from = startPoint;
            double theta = theta1;
            for (int i = 0; i < count; i++)
            {
                double next = theta + step;
                double cos0 = Math.Cos(theta), sin0 = Math.Sin(theta);
                double cos1 = Math.Cos(next), sin1 = Math.Sin(next);
                // Derivatives of the ellipse point at both ends of the step.
                double dx0 = -rx * cosPhi * sin0 - ry * sinPhi * cos0;
                double dy0 = -rx * sinPhi * sin0 + ry * cosPhi * cos0;
                double dx1 = -rx * cosPhi * sin1 - ry * sinPhi * cos1;
                double dy1 = -rx * sinPhi * sin1 + ry * cosPhi * cos1;
                double px0 = cx + rx * cosPhi * cos0 - ry * sinPhi * sin0;
                double py0 = cy + rx * sinPhi * cos0 + ry * cosPhi * sin0;
                double px1 = cx + rx * cosPhi * cos1 - ry * sinPhi * sin1;
                double py1 = cy + rx * sinPhi * cos1 + ry * cosPhi * sin1;
                PointF to = (i == count - 1) ? endPoint : new PointF((float)px1, (float)py1);
                path.AddBezier(from,
                    new PointF((float)(px0 + k * dx0), (float)(py0 + k * dy0)),
                    new PointF((float)(px1 - k * dx1), (float)(py1 - k * dy1)),
                    to);
                from = to;
                theta = next;
            }
        }

        /// <summary>
        /// Converts the arc from its end points to its centre form, after the SVG implementation
        /// notes: centre (cx, cy), radii rx and ry (scaled up when too small), start parameter
        /// theta1 and the signed parameter sweep deltaTheta, in radians on the unrotated ellipse.
        /// Returns false when the arc is a straight line (a zero radius) or is left out (both ends
        /// equal).
        /// </summary>
        private static bool ComputeCenter(PointF startPoint, PointF endPoint, float r1, float r2, float angle,
            bool largeArcFlag, bool sweepFlag,
            out double cx, out double cy, out double rx, out double ry, out double theta1, out double deltaTheta)
        {
            cx = cy = theta1 = deltaTheta = 0;
            rx = Math.Abs((double)r1);
            ry = Math.Abs((double)r2);
            if (startPoint == endPoint || rx == 0 || ry == 0)
            {
                return false;
            }
            double phi = angle * Math.PI / 180;
            double cosPhi = Math.Cos(phi);
            double sinPhi = Math.Sin(phi);
            double dx = (startPoint.X - endPoint.X) / 2.0;
            double dy = (startPoint.Y - endPoint.Y) / 2.0;
            // Half the chord, in the frame of the ellipse's axes.
            double x1p = cosPhi * dx + sinPhi * dy;
            double y1p = -sinPhi * dx + cosPhi * dy;

            double lambda = (x1p * x1p) / (rx * rx) + (y1p * y1p) / (ry * ry);
            if (lambda > 1)
            {
                double scale = Math.Sqrt(lambda);
                rx *= scale;
                ry *= scale;
            }

            double rx2 = rx * rx;
            double ry2 = ry * ry;
            double numerator = rx2 * ry2 - rx2 * y1p * y1p - ry2 * x1p * x1p;
            double denominator = rx2 * y1p * y1p + ry2 * x1p * x1p;
            double coef = Math.Sqrt(Math.Max(0, numerator / denominator));
            if (largeArcFlag == sweepFlag)
            {
                coef = -coef;
            }
            double cxp = coef * rx * y1p / ry;
            double cyp = -coef * ry * x1p / rx;

            cx = cosPhi * cxp - sinPhi * cyp + (startPoint.X + endPoint.X) / 2.0;
            cy = sinPhi * cxp + cosPhi * cyp + (startPoint.Y + endPoint.Y) / 2.0;

            theta1 = Math.Atan2((y1p - cyp) / ry, (x1p - cxp) / rx);
            double theta2 = Math.Atan2((-y1p - cyp) / ry, (-x1p - cxp) / rx);
            deltaTheta = theta2 - theta1;
            if (!sweepFlag && deltaTheta > 0)
            {
                deltaTheta -= 2 * Math.PI;
            }
            else if (sweepFlag && deltaTheta < 0)
            {
                deltaTheta += 2 * Math.PI;
            }
            return true;
        }

        /// <summary>
        /// Angle from the centre to the ellipse point of parameter theta, kept in the same turn as
        /// theta so that sweeps keep their sign and size.
        /// </summary>
        private static double PolarAngle(double theta, double rx, double ry)
        {
            double polar = Math.Atan2(ry * Math.Sin(theta), rx * Math.Cos(theta));
            return polar + 2 * Math.PI * Math.Round((theta - polar) / (2 * Math.PI));
        }
        #endregion
    }
}
