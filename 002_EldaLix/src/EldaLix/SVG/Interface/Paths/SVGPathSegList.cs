using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text;
using EldaLix.SVG.Paths;

namespace EldaLix.SVG.Interface.Paths
{
    /// <summary>
    /// The segments of one path data string, in order. Parsing follows the SVG path grammar: a
    /// command letter may be followed by several argument groups (the command repeats, and after a
    /// move the repeats are lines), and numbers need no separator where the next sign or dot ends
    /// them ("-.5.5" is -0.5 and 0.5). Parsing stops at the first error and keeps the segments that
    /// were complete before it, as SVG renderers draw a path up to its first error. Path data that
    /// does not begin with a move is read too; its first segment starts at the origin.
    /// </summary>
    public class SVGPathSegList : ISVGPathSegList
    {
        #region ** variables
        private readonly List<SVGPathSeg> items = new List<SVGPathSeg>();

        /// <summary>
        /// Index of each segment, built when first needed and dropped on every change of the list,
        /// so that sibling lookups do not search the list.
        /// </summary>
        private Dictionary<SVGPathSeg, int> indexes = null;
        #endregion

        #region ** constructor and destructor
        /// <summary>
        /// Parses path data. An empty or null string gives an empty list.
        /// </summary>
        public SVGPathSegList(string pathData)
        {
            Parse(pathData);
        }
        #endregion

        #region ** properties
        public int NumberOfItems
        {
            get
            {
                return items.Count;
            }
        }

        /// <summary>
        /// The segments written back as path data, separated by spaces.
        /// </summary>
        public string PathString
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                foreach (SVGPathSeg seg in items)
                {
                    if (builder.Length > 0)
                    {
                        builder.Append(' ');
                    }
                    builder.Append(seg.PathString);
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// A new list with one absolute segment for each segment of this list, at the same index:
        /// moves and lines (horizontal and vertical ones too) become absolute moves and lines,
        /// every cubic, smooth and quadratic curve an absolute cubic with the same shape, arcs
        /// absolute arcs, and close paths stay close paths. Changing the new list or its segments
        /// leaves this list as it is.
        /// </summary>
        public ISVGPathSegList NormalSVGPathSegList
        {
            get
            {
                SVGPathSegList list = new SVGPathSegList(string.Empty);
                PointF[] anchors;
                list.items.AddRange(Normalize(out anchors));
                return list;
            }
        }
        #endregion

        #region ** methods
        public void AppendItem(SVGPathSeg newItem)
        {
            if (newItem == null)
            {
                throw new ArgumentNullException("newItem");
            }
            items.Add(newItem);
            indexes = null;
        }

        public void Clear()
        {
            items.Clear();
            indexes = null;
        }

        public bool Contains(SVGPathSeg seg)
        {
            return IndexOf(seg) >= 0;
        }

        public SVGPathSeg GetItem(int index)
        {
            return items[index];
        }

        /// <summary>
        /// Inserts the segment before the one at index. An index at or past the end appends it.
        /// </summary>
        public void InsertItemBefore(SVGPathSeg newItem, int index)
        {
            if (newItem == null)
            {
                throw new ArgumentNullException("newItem");
            }
            if (index >= items.Count)
            {
                items.Add(newItem);
            }
            else
            {
                items.Insert(index, newItem);
            }
            indexes = null;
        }

        public void ReplaceItem(SVGPathSeg newItem, int index)
        {
            if (newItem == null)
            {
                throw new ArgumentNullException("newItem");
            }
            items[index] = newItem;
            indexes = null;
        }

        public void RemoveItem(int index)
        {
            items.RemoveAt(index);
            indexes = null;
        }

        /// <summary>
        /// Index of the segment in the list, or -1 when it is not in the list.
        /// </summary>
        public int IndexOf(ISVGPathSeg seg)
        {
            SVGPathSeg pathSeg = seg as SVGPathSeg;
            if (pathSeg == null)
            {
                return -1;
            }
            if (indexes == null)
            {
                indexes = new Dictionary<SVGPathSeg, int>();
                for (int i = 0; i < items.Count; i++)
                {
                    if (!indexes.ContainsKey(items[i]))
                    {
                        indexes.Add(items[i], i);
                    }
                }
            }
            int index;
            return indexes.TryGetValue(pathSeg, out index) ? index : -1;
        }

        public ISVGPathSeg PreviousSibling(ISVGPathSeg seg)
        {
            int index = IndexOf(seg);
            return index > 0 ? items[index - 1] : null;
        }

        public ISVGPathSeg NextSibling(ISVGPathSeg seg)
        {
            int index = IndexOf(seg);
            return (index >= 0 && index < items.Count - 1) ? items[index + 1] : null;
        }

        /// <summary>
        /// The move that starts the subpath of the segment: the segment itself when it is a move,
        /// otherwise the nearest move before it. Null when there is none or the segment is not in
        /// the list.
        /// </summary>
        public SVGPathSegMove GetRelativeStartPathSeg(SVGPathSeg seg)
        {
            for (int i = IndexOf(seg); i >= 0; i--)
            {
                if (items[i] is SVGPathSegMove)
                {
                    return (SVGPathSegMove)items[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The close path that ends the subpath of the segment: the segment itself when it is a
        /// close path, otherwise the first close path after it before the next move. Null when the
        /// subpath is open or the segment is not in the list.
        /// </summary>
        public SVGPathSeg GetRelativeClosePathSeg(SVGPathSeg seg)
        {
            int index = IndexOf(seg);
            if (index < 0)
            {
                return null;
            }
            if (seg is SVGPathSegClosePath)
            {
                return seg;
            }
            for (int i = index + 1; i < items.Count; i++)
            {
                if (items[i] is SVGPathSegMove)
                {
                    return null;
                }
                if (items[i] is SVGPathSegClosePath)
                {
                    return items[i];
                }
            }
            return null;
        }

        /// <summary>
        /// End point of every segment, in list order, so that the point at index i is the node of
        /// the segment at index i. The node of a close path is the start of its subpath.
        /// </summary>
        public PointF[] GetAnchors()
        {
            PointF[] anchors;
            Normalize(out anchors);
            return anchors;
        }

        /// <summary>
        /// Outline of the whole path. Each move starts a new figure, a close path closes the
        /// figure, and arcs are added as cubic Beziers.
        /// </summary>
        public GraphicsPath GetGDIPath()
        {
            GraphicsPath path = new GraphicsPath();
            PointF[] anchors;
            SVGPathSeg[] segs = Normalize(out anchors);
            PointF current = PointF.Empty;
            for (int i = 0; i < segs.Length; i++)
            {
                SVGPathSeg seg = segs[i];
                PointF end = anchors[i];
                if (seg is SVGPathSegMove)
                {
                    path.StartFigure();
                }
                else if (seg is SVGPathSegLine)
                {
                    path.AddLine(current, end);
                }
                else if (seg is SVGPathSegCurve)
                {
                    SVGPathSegCurve curve = (SVGPathSegCurve)seg;
                    path.AddBezier(current, new PointF(curve.X1, curve.Y1), new PointF(curve.X2, curve.Y2), end);
                }
                else if (seg is SVGPathSegArc)
                {
                    SVGPathSegArc arc = (SVGPathSegArc)seg;
                    SVGPathSegArc.AddArcBeziers(path, current, end, arc.R1, arc.R2, arc.Angle, arc.LargeArcFlag, arc.SweepFlag);
                }
                else if (seg is SVGPathSegClosePath)
                {
                    path.CloseFigure();
                }
                current = end;
            }
            return path;
        }

        public override string ToString()
        {
            return PathString;
        }

        /// <summary>
        /// Resolves every segment in one pass from the first to the last, keeping the current
        /// point, the start of the subpath and the last controls for smooth curves. Returns one
        /// absolute segment per segment (see NormalSVGPathSegList) and gives the end points.
        /// </summary>
        private SVGPathSeg[] Normalize(out PointF[] anchors)
        {
            SVGPathSeg[] result = new SVGPathSeg[items.Count];
            anchors = new PointF[items.Count];
            PointF current = PointF.Empty;
            PointF subpathStart = PointF.Empty;
            // Second control of the last cubic and control of the last quadratic; a smooth curve
            // reflects them when the segment before it is of its own kind.
            PointF lastCubicControl = PointF.Empty;
            PointF lastQuadraticControl = PointF.Empty;
            short previousType = SVGPathSeg.SVG_PATHSEG_UNKNOWN;

            for (int i = 0; i < items.Count; i++)
            {
                SVGPathSeg seg = items[i];
                short type = seg.PathSegType;
                // Codes from 2 on come in pairs, the absolute form even and the relative odd.
                bool relative = type >= SVGPathSeg.SVG_PATHSEG_MOVETO_ABS && (type % 2) == 1;
                float ox = relative ? current.X : 0;
                float oy = relative ? current.Y : 0;
                PointF end;
                SVGPathSeg normal;

                switch (type)
                {
                    case SVGPathSeg.SVG_PATHSEG_CLOSEPATH:
                        end = subpathStart;
                        normal = new SVGPathSegClosePath();
                        break;
                    case SVGPathSeg.SVG_PATHSEG_MOVETO_ABS:
                    case SVGPathSeg.SVG_PATHSEG_MOVETO_REL:
                        {
                            SVGPathSegMove move = (SVGPathSegMove)seg;
                            end = new PointF(ox + move.X, oy + move.Y);
                            subpathStart = end;
                            normal = new SVGPathSegMovetoAbs(end.X, end.Y);
                        }
                        break;
                    case SVGPathSeg.SVG_PATHSEG_LINETO_ABS:
                    case SVGPathSeg.SVG_PATHSEG_LINETO_REL:
                        {
                            SVGPathSegLine line = (SVGPathSegLine)seg;
                            end = new PointF(ox + line.X, oy + line.Y);
                            normal = new SVGPathSegLinetoAbs(end.X, end.Y);
                        }
                        break;
                    case SVGPathSeg.SVG_PATHSEG_LINETO_HORIZONTAL_ABS:
                    case SVGPathSeg.SVG_PATHSEG_LINETO_HORIZONTAL_REL:
                        end = new PointF(ox + ((SVGPathSegLine)seg).X, current.Y);
                        normal = new SVGPathSegLinetoAbs(end.X, end.Y);
                        break;
                    case SVGPathSeg.SVG_PATHSEG_LINETO_VERTICAL_ABS:
                    case SVGPathSeg.SVG_PATHSEG_LINETO_VERTICAL_REL:
                        end = new PointF(current.X, oy + ((SVGPathSegLine)seg).Y);
                        normal = new SVGPathSegLinetoAbs(end.X, end.Y);
                        break;
                    case SVGPathSeg.SVG_PATHSEG_CURVETO_CUBIC_ABS:
                    case SVGPathSeg.SVG_PATHSEG_CURVETO_CUBIC_REL:
                    case SVGPathSeg.SVG_PATHSEG_CURVETO_CUBIC_SMOOTH_ABS:
                    case SVGPathSeg.SVG_PATHSEG_CURVETO_CUBIC_SMOOTH_REL:
                        {
                            SVGPathSegCurve curve = (SVGPathSegCurve)seg;
                            PointF first;
                            if (type == SVGPathSeg.SVG_PATHSEG_CURVETO_CUBIC_ABS || type == SVGPathSeg.SVG_PATHSEG_CURVETO_CUBIC_REL)
                            {
                                first = new PointF(ox + curve.X1, oy + curve.Y1);
                            }
                            else if (IsCubic(previousType))
                            {
                                first = new PointF(2 * current.X - lastCubicControl.X, 2 * current.Y - lastCubicControl.Y);
                            }
                            else
                            {
                                first = current;
                            }
                            PointF second = new PointF(ox + curve.X2, oy + curve.Y2);
                            end = new PointF(ox + curve.X, oy + curve.Y);
                            lastCubicControl = second;
                            normal = new SVGPathSegCurvetoCubicAbs(end.X, end.Y, first.X, first.Y, second.X, second.Y);
                        }
                        break;
                    case SVGPathSeg.SVG_PATHSEG_CURVETO_QUADRATIC_ABS:
                    case SVGPathSeg.SVG_PATHSEG_CURVETO_QUADRATIC_REL:
                    case SVGPathSeg.SVG_PATHSEG_CURVETO_QUADRATIC_SMOOTH_ABS:
                    case SVGPathSeg.SVG_PATHSEG_CURVETO_QUADRATIC_SMOOTH_REL:
                        {
                            SVGPathSegCurve curve = (SVGPathSegCurve)seg;
                            PointF control;
                            if (type == SVGPathSeg.SVG_PATHSEG_CURVETO_QUADRATIC_ABS || type == SVGPathSeg.SVG_PATHSEG_CURVETO_QUADRATIC_REL)
                            {
                                control = new PointF(ox + curve.X1, oy + curve.Y1);
                            }
                            else if (IsQuadratic(previousType))
                            {
                                control = new PointF(2 * current.X - lastQuadraticControl.X, 2 * current.Y - lastQuadraticControl.Y);
                            }
                            else
                            {
                                control = current;
                            }
                            end = new PointF(ox + curve.X, oy + curve.Y);
                            lastQuadraticControl = control;
                            // The cubic with the same shape has its controls two thirds of the
                            // way from each end to the quadratic control.
                            normal = new SVGPathSegCurvetoCubicAbs(end.X, end.Y,
                                current.X + 2 * (control.X - current.X) / 3, current.Y + 2 * (control.Y - current.Y) / 3,
                                end.X + 2 * (control.X - end.X) / 3, end.Y + 2 * (control.Y - end.Y) / 3);
                        }
                        break;
                    case SVGPathSeg.SVG_PATHSEG_ARC_ABS:
                    case SVGPathSeg.SVG_PATHSEG_ARC_REL:
                        {
                            SVGPathSegArc arc = (SVGPathSegArc)seg;
                            end = new PointF(ox + arc.X, oy + arc.Y);
                            normal = new SVGPathSegArcAbs(end.X, end.Y, arc.R1, arc.R2, arc.Angle, arc.LargeArcFlag, arc.SweepFlag);
                        }
                        break;
                    default:
                        // A segment without a known type code is taken as a line to its end.
                        end = seg.GetLastPoint(this);
                        normal = new SVGPathSegLinetoAbs(end.X, end.Y);
                        break;
                }

                result[i] = normal;
                anchors[i] = end;
                current = end;
                previousType = type;
            }
            return result;
        }

        private static bool IsCubic(short type)
        {
            return type == SVGPathSeg.SVG_PATHSEG_CURVETO_CUBIC_ABS || type == SVGPathSeg.SVG_PATHSEG_CURVETO_CUBIC_REL
                || type == SVGPathSeg.SVG_PATHSEG_CURVETO_CUBIC_SMOOTH_ABS || type == SVGPathSeg.SVG_PATHSEG_CURVETO_CUBIC_SMOOTH_REL;
        }

        private static bool IsQuadratic(short type)
        {
            return type == SVGPathSeg.SVG_PATHSEG_CURVETO_QUADRATIC_ABS || type == SVGPathSeg.SVG_PATHSEG_CURVETO_QUADRATIC_REL
                || type == SVGPathSeg.SVG_PATHSEG_CURVETO_QUADRATIC_SMOOTH_ABS || type == SVGPathSeg.SVG_PATHSEG_CURVETO_QUADRATIC_SMOOTH_REL;
        }
        #endregion

        #region ** parsing
        /// <summary>
        /// Reads the path data into segments. Stops at the first character that does not fit the
        /// grammar, or at an argument group that is cut short, and keeps what came before.
        /// </summary>
        private void Parse(string pathData)
        {
            if (pathData == null)
            {
                return;
            }
            int pos = 0;
            char command = '\0';
            SkipWhitespace(pathData, ref pos);
            while (pos < pathData.Length)
            {
                char c = pathData[pos];
                if (IsCommand(c))
                {
                    command = c;
                    pos++;
                }
                else if (command == '\0' || command == 'z' || command == 'Z' || !IsNumberStart(c))
                {
                    // Numbers with no command before them, numbers after a close path, or a
                    // character that is neither a command nor a number.
                    return;
                }
                else if (command == 'M')
                {
                    command = 'L';
                }
                else if (command == 'm')
                {
                    command = 'l';
                }

                if (command == 'z' || command == 'Z')
                {
                    items.Add(new SVGPathSegClosePath());
                    SkipWhitespace(pathData, ref pos);
                    continue;
                }

                SkipWhitespace(pathData, ref pos);
                SVGPathSeg seg = ReadSegment(command, pathData, ref pos);
                if (seg == null)
                {
                    return;
                }
                items.Add(seg);

                // A comma may separate argument groups; then another group must follow.
                SkipWhitespace(pathData, ref pos);
                if (pos < pathData.Length && pathData[pos] == ',')
                {
                    pos++;
                    SkipWhitespace(pathData, ref pos);
                    if (pos >= pathData.Length || !IsNumberStart(pathData[pos]))
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the argument group of one command and builds its segment, or returns null when
        /// the group is incomplete or malformed.
        /// </summary>
        private static SVGPathSeg ReadSegment(char command, string s, ref int pos)
        {
            float x, y, x1, y1, x2, y2, r1, r2, angle;
            bool largeArc, sweep;
            switch (command)
            {
                case 'M':
                case 'm':
                case 'L':
                case 'l':
                case 'T':
                case 't':
                    if (!ReadNumber(s, ref pos, out x) || !ReadNext(s, ref pos, out y))
                    {
                        return null;
                    }
                    switch (command)
                    {
                        case 'M':
                            return new SVGPathSegMovetoAbs(x, y);
                        case 'm':
                            return new SVGPathSegMovetoRel(x, y);
                        case 'L':
                            return new SVGPathSegLinetoAbs(x, y);
                        case 'l':
                            return new SVGPathSegLinetoRel(x, y);
                        case 'T':
                            return new SVGPathSegCurvetoQuadraticSmoothAbs(x, y);
                        default:
                            return new SVGPathSegCurvetoQuadraticSmoothRel(x, y);
                    }
                case 'H':
                case 'h':
                    if (!ReadNumber(s, ref pos, out x))
                    {
                        return null;
                    }
                    return command == 'H' ? new SVGPathSegLinetoHorizontalAbs(x) : new SVGPathSegLinetoHorizontalRel(x);
                case 'V':
                case 'v':
                    if (!ReadNumber(s, ref pos, out y))
                    {
                        return null;
                    }
                    return command == 'V' ? new SVGPathSegLinetoVerticalAbs(y) : new SVGPathSegLinetoVerticalRel(y);
                case 'C':
                case 'c':
                    if (!ReadNumber(s, ref pos, out x1) || !ReadNext(s, ref pos, out y1)
                        || !ReadNext(s, ref pos, out x2) || !ReadNext(s, ref pos, out y2)
                        || !ReadNext(s, ref pos, out x) || !ReadNext(s, ref pos, out y))
                    {
                        return null;
                    }
                    return command == 'C'
                        ? new SVGPathSegCurvetoCubicAbs(x, y, x1, y1, x2, y2)
                        : new SVGPathSegCurvetoCubicRel(x, y, x1, y1, x2, y2);
                case 'S':
                case 's':
                    if (!ReadNumber(s, ref pos, out x2) || !ReadNext(s, ref pos, out y2)
                        || !ReadNext(s, ref pos, out x) || !ReadNext(s, ref pos, out y))
                    {
                        return null;
                    }
                    return command == 'S'
                        ? new SVGPathSegCurvetoCubicSmoothAbs(x, y, x2, y2)
                        : new SVGPathSegCurvetoCubicSmoothRel(x, y, x2, y2);
                case 'Q':
                case 'q':
                    if (!ReadNumber(s, ref pos, out x1) || !ReadNext(s, ref pos, out y1)
                        || !ReadNext(s, ref pos, out x) || !ReadNext(s, ref pos, out y))
                    {
                        return null;
                    }
                    return command == 'Q'
                        ? new SVGPathSegCurvetoQuadraticAbs(x, y, x1, y1)
                        : new SVGPathSegCurvetoQuadraticRel(x, y, x1, y1);
                case 'A':
                case 'a':
                    if (!ReadNumber(s, ref pos, out r1) || !ReadNext(s, ref pos, out r2)
                        || !ReadNext(s, ref pos, out angle)
                        || !ReadFlag(s, ref pos, out largeArc) || !ReadFlag(s, ref pos, out sweep)
                        || !ReadNext(s, ref pos, out x) || !ReadNext(s, ref pos, out y))
                    {
                        return null;
                    }
                    return command == 'A'
                        ? new SVGPathSegArcAbs(x, y, r1, r2, angle, largeArc, sweep)
                        : new SVGPathSegArcRel(x, y, r1, r2, angle, largeArc, sweep);
            }
            return null;
        }

        private static bool IsCommand(char c)
        {
            return "MmZzLlHhVvCcSsQqTtAa".IndexOf(c) >= 0;
        }

        private static bool IsNumberStart(char c)
        {
            return (c >= '0' && c <= '9') || c == '+' || c == '-' || c == '.';
        }

        private static void SkipWhitespace(string s, ref int pos)
        {
            while (pos < s.Length && (s[pos] == ' ' || s[pos] == '\t' || s[pos] == '\r' || s[pos] == '\n' || s[pos] == '\f'))
            {
                pos++;
            }
        }

        /// <summary>
        /// Skips the optional comma and white space between two arguments.
        /// </summary>
        private static void SkipSeparator(string s, ref int pos)
        {
            SkipWhitespace(s, ref pos);
            if (pos < s.Length && s[pos] == ',')
            {
                pos++;
                SkipWhitespace(s, ref pos);
            }
        }

        private static bool ReadNext(string s, ref int pos, out float value)
        {
            SkipSeparator(s, ref pos);
            return ReadNumber(s, ref pos, out value);
        }

        /// <summary>
        /// Reads a number at pos: an optional sign, digits with an optional fraction (or only a
        /// fraction), and an optional exponent.
        /// </summary>
        private static bool ReadNumber(string s, ref int pos, out float value)
        {
            value = 0;
            int start = pos;
            int i = pos;
            if (i < s.Length && (s[i] == '+' || s[i] == '-'))
            {
                i++;
            }
            int digits = 0;
            while (i < s.Length && s[i] >= '0' && s[i] <= '9')
            {
                i++;
                digits++;
            }
            if (i < s.Length && s[i] == '.')
            {
                i++;
                while (i < s.Length && s[i] >= '0' && s[i] <= '9')
                {
                    i++;
                    digits++;
                }
            }
            if (digits == 0)
            {
                return false;
            }
            if (i < s.Length && (s[i] == 'e' || s[i] == 'E'))
            {
                int e = i + 1;
                if (e < s.Length && (s[e] == '+' || s[e] == '-'))
                {
                    e++;
                }
                if (e < s.Length && s[e] >= '0' && s[e] <= '9')
                {
                    while (e < s.Length && s[e] >= '0' && s[e] <= '9')
                    {
                        e++;
                    }
                    i = e;
                }
            }
            double number;
            if (!double.TryParse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return false;
            }
            value = (float)number;
            pos = i;
            return true;
        }

        /// <summary>
        /// Reads an arc flag, the single character 0 or 1, which needs no separator after it.
        /// </summary>
        private static bool ReadFlag(string s, ref int pos, out bool flag)
        {
            flag = false;
            SkipSeparator(s, ref pos);
            if (pos < s.Length && (s[pos] == '0' || s[pos] == '1'))
            {
                flag = s[pos] == '1';
                pos++;
                return true;
            }
            return false;
        }
        #endregion
    }
}
