using System.Drawing;

namespace EldaLix.SVG.Interface.Paths
{
    /// <summary>
    /// Base of the move segments, which start a new subpath at (X, Y).
    /// </summary>
    public abstract class SVGPathSegMove : SVGPathSeg
    {
        #region ** variables
        private float x;
        private float y;

        /// <summary>
        /// Incoming control of the subpath's start node, used when the subpath is closed by a
        /// curve.
        /// </summary>
        private PointF relativePreControl = PointF.Empty;
        #endregion

        #region ** constructor and destructor
        protected SVGPathSegMove(float x, float y)
        {
            this.x = x;
            this.y = y;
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

        public override string PathString
        {
            get
            {
                return pathLetter + FormatNumber(x) + " " + FormatNumber(y);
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
        /// A move has no incoming segment, so its incoming control is the one stored by
        /// SetRelativePreControl (PointF.Empty if none was stored).
        /// </summary>
        public override PointF GetRelativePreControl(SVGPathSegList svgPathList)
        {
            return relativePreControl;
        }

        /// <summary>
        /// Stores the incoming control of the subpath's start node.
        /// </summary>
        public void SetRelativePreControl(PointF point)
        {
            relativePreControl = point;
        }
        #endregion
    }
}
