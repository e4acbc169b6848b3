using System.Drawing;
using System.Drawing.Drawing2D;

namespace EldaLix.SVG.Interface.Paths
{
    /// <summary>
    /// Base of the Bezier segments. (X, Y) is the end point; X1/Y1 and X2/Y2 hold the control
    /// numbers as the command gives them (a quadratic keeps its one control in X1/Y1, a smooth
    /// cubic its second control in X2/Y2). Every curve is drawn as a cubic whose two controls
    /// GetFirstControl and GetSecondControl return in absolute coordinates.
    /// </summary>
    public abstract class SVGPathSegCurve : SVGPathSeg
    {
        #region ** variables
        private float x;
        private float y;
        private float x1;
        private float y1;
        private float x2;
        private float y2;
        #endregion

        #region ** constructor and destructor
        protected SVGPathSegCurve(float x, float y, float x1, float y1, float x2, float y2)
        {
            this.x = x;
            this.y = y;
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = x2;
            this.y2 = y2;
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

        public float X1
        {
            get
            {
                return x1;
            }
            set
            {
                x1 = value;
            }
        }

        public float Y1
        {
            get
            {
                return y1;
            }
            set
            {
                y1 = value;
            }
        }

        public float X2
        {
            get
            {
                return x2;
            }
            set
            {
                x2 = value;
            }
        }

        public float Y2
        {
            get
            {
                return y2;
            }
            set
            {
                y2 = value;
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

        /// <summary>
        /// First control of the cubic that draws the segment, in absolute coordinates.
        /// </summary>
        public abstract PointF GetFirstControl(ISVGPathSegList svgPathList);

        /// <summary>
        /// Second control of the cubic that draws the segment, in absolute coordinates.
        /// </summary>
        public abstract PointF GetSecondControl(ISVGPathSegList svgPathList);

        /// <summary>
        /// The incoming control of the end node is the curve's second control.
        /// </summary>
        public override PointF GetRelativePreControl(SVGPathSegList svgPathList)
        {
            return GetSecondControl(svgPathList);
        }

        public override GraphicsPath GetGDIPath(SVGPathSegList svgPathList)
        {
            GraphicsPath path = new GraphicsPath();
            path.AddBezier(GetStartPoint(svgPathList), GetFirstControl(svgPathList),
                GetSecondControl(svgPathList), GetLastPoint(svgPathList));
            return path;
        }
        #endregion
    }
}
