using System.Drawing;
using System.Drawing.Drawing2D;

namespace EldaLix.SVG.Interface.Paths
{
    /// <summary>
    /// Base of the straight line segments. A horizontal line uses only X and a vertical line only
    /// Y; the other coordinate comes from the previous segment.
    /// </summary>
    public abstract class SVGPathSegLine : SVGPathSeg
    {
        #region ** variables
        private float x;
        private float y;
        #endregion

        #region ** constructor and destructor
        protected SVGPathSegLine(float x, float y)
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

        public override GraphicsPath GetGDIPath(SVGPathSegList svgPathList)
        {
            GraphicsPath path = new GraphicsPath();
            path.AddLine(GetStartPoint(svgPathList), GetLastPoint(svgPathList));
            return path;
        }
        #endregion
    }
}
