/*
 * Represents a relative cubic Bézier path segment whose end point and two control points are
 * offsets from the end of the preceding segment. The control getters turn these offsets into
 * absolute points by asking the owning path list for the previous sibling and its last point.
 */
using System;
using System.Drawing;
using System.Globalization;
using EldaLix.SVG.Interface;
using EldaLix.SVG.Interface.Paths;
using EldaLix.SVG.Document;

namespace EldaLix.SVG.Paths
{
	/// <summary>
	/// a relative cubic bezier curve path segment.
	/// </summary>
	public class SVGPathSegCurvetoCubicRel : SVGPathSegCurve, ISVGPathSegCurvetoCubicRel
	{
		#region ** constructor and destructor

		/// <summary>
		/// Initializes a new instance of the SVGPathSegCurvetoCubicRel class.
		/// </summary>
		public SVGPathSegCurvetoCubicRel(float x,float y, float x1, float y1, float x2, float y2) : base(x, y, x1, y1, x2, y2)
		{
			// The letter "c" and the relative segment type identify this subclass; the base class
			// receives the six offsets as given.
			pathLetter = "c";
			pathSegType = SVGPathSeg.SVG_PATHSEG_CURVETO_CUBIC_REL;
			isRelative = true;
		}
        #endregion

		#region ** overrided methods
        public override PointF GetFirstControl(ISVGPathSegList svgPathList)
        {
            // With no previous segment the offset is measured from the origin. If the previous
            // segment ends at (10, 20) and X1, Y1 are 5, -5, the first control point is (15, 15).
            PointF firstpt = PointF.Empty;
            ISVGPathSeg prevSeg = svgPathList.PreviousSibling(this);
            if (prevSeg != null)
            {
                firstpt = prevSeg.GetLastPoint(svgPathList);
            }
            return new PointF(firstpt.X + X1, firstpt.Y + Y1);
        }
        public override PointF GetSecondControl(ISVGPathSegList svgPathList)
        {
            // Uses the same base point as the first control, combined with X2 and Y2 instead.
            PointF firstpt = PointF.Empty;
            ISVGPathSeg prevSeg = svgPathList.PreviousSibling(this);
            if (prevSeg != null)
            {
                firstpt = prevSeg.GetLastPoint(svgPathList);
            }
            return new PointF(firstpt.X + X2, firstpt.Y + Y2);
        }
        #endregion

        #region ** properties

        #region PathString
        public override String PathString
        {
            get
            {
                // order follows path syntax: first control, second control, then end point;
                // numbers use the invariant culture's format.
                return "c" + X1.ToString(CultureInfo.InvariantCulture) + "," + Y1.ToString(CultureInfo.InvariantCulture) + "," + X2.ToString(CultureInfo.InvariantCulture) + "," + Y2.ToString(CultureInfo.InvariantCulture) + "," + X.ToString(CultureInfo.InvariantCulture) + "," + Y.ToString(CultureInfo.InvariantCulture);
            }
        }
        #endregion
        #endregion
    }
}
