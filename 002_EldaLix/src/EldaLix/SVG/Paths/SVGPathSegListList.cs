/*
 * Provides two path types: a list of path segment lists parsed from one string, and the relative
 * quadratic curve segment. The list splits its input on the given separators and parses each
 * non-blank piece as its own segment list. The quadratic segment converts its single control point
 * into two cubic control points, reading the previous segment's last point through the containing
 * list.
 */
using System;
using EldaLix.SVG.Interface.DataType;
using EldaLix.SVG.Interface.Paths;
using EldaLix.SVG.DataType;
using EldaLix.SVG.Paths;
using EldaLix.SVG.Interface.Paint;
using System.Drawing;

namespace EldaLix.SVG.Paths
{
    public class SVGPathSegListList: SVGTypeList
    {
        public SVGPathSegListList(
            string pathstr, 
            char[] seperators)
        {
            string[] ss = SVGStringList.ParseListStr(
                pathstr, 
                seperators);
            foreach (string s in ss)
            {
                // Pieces that are empty or only whitespace after splitting are skipped rather than
                // parsed.
                if (s.Trim().Length > 0)
                {
                    AppendItem(new SVGPathSegList(s));
                }
            }
        }

        public override bool ValidType(
            ISVGType svgType)
        {
            // Rejects any item that is not a path segment list, so the collection holds only
            // segment lists.
            return svgType is ISVGPathSegList;
        }
    }

    public class SVGPathSegCurvetoQuadraticRel : 
        SVGPathSegCurve, 
        ISVGPathSegCurvetoQuadraticRel
    {
        public SVGPathSegCurvetoQuadraticRel(
            float x, float y, float x1, float y1)
            : base(x, y, x1, y1, 0, 0)
        {
            pathSegType = 9;
            pathLetter = 
                Resources2.StringTable.GetLiteral(14494);
            isRelative = true;
        }

        /// <summary>
        /// The quadratic control Q sits at the previous end point plus (X1, Y1), and the first
        /// cubic control lies two thirds of the way from that end point to Q. With the previous
        /// point at (0,0) and (X1, Y1) = (3,6), this gives (2,4). A segment with no previous
        /// sibling has no start point and throws.
        /// </summary>
        public override PointF GetFirstControl(
            ISVGPathSegList svgPathList)
        {
            ISVGPathSeg prev = svgPathList.PreviousSibling(this);
            if (prev == null)
                throw new SVGException(
                    "", 
                    SVGExceptionType.SVG_INVALID_VALUE_ERR, 
                    null);
            PointF lp = prev.GetLastPoint(svgPathList);

            float firstx = 
                lp.X + X1 * 2 / 3;
            float firsty = 
                lp.Y + Y1 * 2 / 3;

            PointF pp = 
                new PointF(firstx, firsty);

            return pp;
        }

        /// <summary>
        /// The second cubic control lies two thirds of the way from the end point (previous point
        /// plus X, Y) back toward Q, which simplifies to the form below. With previous (0,0),
        /// control (3,6) and end (6,0), it gives (3 + 1, 6 - 2) = (4,4).
        /// </summary>
        public override PointF GetSecondControl(
            ISVGPathSegList svgPathList)
        {
            ISVGPathSeg prev = 
                svgPathList.PreviousSibling(this);
            if (prev == null)
                throw new SVGException(
                    "", 
                    SVGExceptionType.SVG_INVALID_VALUE_ERR, 
                    null);

            PointF lp = prev.GetLastPoint(svgPathList);

            float secondx = 
                lp.X + X1 + (X - X1) / 3;
            float secondy = 
                lp.Y + Y1 + (Y - Y1) / 3;

            PointF pp = new PointF( secondx,  secondy);
            return pp;
        }

        /// <summary>
        /// Unlike the two cubic control methods, this one does not throw for a first segment. It
        /// falls back to (0,0) as the start, so the result is just (X1, Y1).
        /// </summary>
        public PointF GetQuadraticControl(
            ISVGPathSegList svgPathList)
        {
            ISVGPathSeg prev =
                svgPathList.PreviousSibling(this);

            PointF last = PointF.Empty;

            if (prev != null)
            {
                last = prev.GetLastPoint(svgPathList);
            }

            return new PointF(last.X + X1, last.Y + Y1);
        }

        public override string PathString
        {
            get
            {
                // FormatNumber uses the invariant culture, so the decimal mark never changes.
                return 
                    Resources2.StringTable.GetLiteral(14494) + 
                    FormatNumber(X1) +
                    Resources2.StringTable.GetLiteral(24) + 
                    FormatNumber(Y1) +
                    Resources2.StringTable.GetLiteral(24) + 
                    FormatNumber(X) +
                    Resources2.StringTable.GetLiteral(24) + 
                    FormatNumber(Y);
            }
        }
    }
}
