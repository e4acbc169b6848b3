using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;

namespace EldaLix.SVG.Interface.Paths
{
    /// <summary>
    /// Base of all path segments. A segment stores the numbers of its command as written; the
    /// absolute points are resolved through the list that holds it, because relative and smooth
    /// segments depend on the segments before them.
    /// </summary>
    public abstract class SVGPathSeg : ISVGPathSeg
    {
        #region ** type codes
        public const short SVG_PATHSEG_UNKNOWN = 0;
        public const short SVG_PATHSEG_CLOSEPATH = 1;
        public const short SVG_PATHSEG_MOVETO_ABS = 2;
        public const short SVG_PATHSEG_MOVETO_REL = 3;
        public const short SVG_PATHSEG_LINETO_ABS = 4;
        public const short SVG_PATHSEG_LINETO_REL = 5;
        public const short SVG_PATHSEG_CURVETO_CUBIC_ABS = 6;
        public const short SVG_PATHSEG_CURVETO_CUBIC_REL = 7;
        public const short SVG_PATHSEG_CURVETO_QUADRATIC_ABS = 8;
        public const short SVG_PATHSEG_CURVETO_QUADRATIC_REL = 9;
        public const short SVG_PATHSEG_ARC_ABS = 10;
        public const short SVG_PATHSEG_ARC_REL = 11;
        public const short SVG_PATHSEG_LINETO_HORIZONTAL_ABS = 12;
        public const short SVG_PATHSEG_LINETO_HORIZONTAL_REL = 13;
        public const short SVG_PATHSEG_LINETO_VERTICAL_ABS = 14;
        public const short SVG_PATHSEG_LINETO_VERTICAL_REL = 15;
        public const short SVG_PATHSEG_CURVETO_CUBIC_SMOOTH_ABS = 16;
        public const short SVG_PATHSEG_CURVETO_CUBIC_SMOOTH_REL = 17;
        public const short SVG_PATHSEG_CURVETO_QUADRATIC_SMOOTH_ABS = 18;
        public const short SVG_PATHSEG_CURVETO_QUADRATIC_SMOOTH_REL = 19;
        #endregion

        #region ** variables
        /// <summary>
        /// Type code of the segment, one of the SVG_PATHSEG_* values.
        /// </summary>
        protected short pathSegType = SVG_PATHSEG_UNKNOWN;

        /// <summary>
        /// Command letter of the segment in path data.
        /// </summary>
        protected string pathLetter = string.Empty;

        /// <summary>
        /// True when the coordinates are offsets from the end point of the previous segment.
        /// </summary>
        protected bool isRelative = false;

        /// <summary>
        /// Outgoing control of the node at the end of this segment, kept for the time no curve
        /// follows the node (while a path is drawn, or at the end of a subpath).
        /// </summary>
        private PointF relativeNextControl = PointF.Empty;
        #endregion

        #region ** properties
        /// <summary>
        /// Type code of the segment, one of the SVG_PATHSEG_* (PathSegType) values.
        /// </summary>
        public short PathSegType
        {
            get
            {
                return pathSegType;
            }
        }

        /// <summary>
        /// The segment in path data syntax: its letter followed by its numbers.
        /// </summary>
        public abstract string PathString { get; }
        #endregion

        #region ** methods
        /// <summary>
        /// Absolute end point of the segment.
        /// </summary>
        public abstract PointF GetLastPoint(ISVGPathSegList svgPathList);

        /// <summary>
        /// Outline of this segment alone, from the end point of the previous segment to its own
        /// end point. A move draws nothing, so its path is empty.
        /// </summary>
        public virtual GraphicsPath GetGDIPath(SVGPathSegList svgPathList)
        {
            return new GraphicsPath();
        }

        /// <summary>
        /// Incoming control of the node at the end of this segment. A straight segment has its
        /// control on the node itself.
        /// </summary>
        public virtual PointF GetRelativePreControl(SVGPathSegList svgPathList)
        {
            return GetLastPoint(svgPathList);
        }

        /// <summary>
        /// Outgoing control of the node at the end of this segment: the first control of the curve
        /// that follows, or the node itself when a straight segment follows. When nothing follows
        /// in the subpath, the control stored by SetRelativeNextControl is returned (PointF.Empty
        /// if none was stored).
        /// </summary>
        public PointF GetRelativeNextControl(SVGPathSegList svgPathList)
        {
            ISVGPathSeg next = svgPathList.NextSibling(this);
            if (next == null || next is SVGPathSegMove)
            {
                return relativeNextControl;
            }
            if (next is SVGPathSegCurve)
            {
                return ((SVGPathSegCurve)next).GetFirstControl(svgPathList);
            }
            return GetLastPoint(svgPathList);
        }

        /// <summary>
        /// Stores the outgoing control of the node at the end of this segment.
        /// </summary>
        public void SetRelativeNextControl(PointF point)
        {
            relativeNextControl = point;
        }

        /// <summary>
        /// Start point of the segment: the end point of the previous segment, or the origin when
        /// there is none.
        /// </summary>
        protected PointF GetStartPoint(ISVGPathSegList svgPathList)
        {
            ISVGPathSeg prev = svgPathList.PreviousSibling(this);
            return prev == null ? PointF.Empty : prev.GetLastPoint(svgPathList);
        }

        /// <summary>
        /// Writes a number for path data, with a dot as decimal mark whatever the culture.
        /// </summary>
        protected static string FormatNumber(float value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return PathString;
        }
        #endregion
    }
}
