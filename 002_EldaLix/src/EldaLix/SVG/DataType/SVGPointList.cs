using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using EldaLix.SVG.Interface.DataType;

namespace EldaLix.SVG.DataType
{
    /// <summary>
    /// The points of a polyline or polygon, read from and written as "x,y x,y ..." text.
    /// </summary>
    public class SVGPointList : SVGType
    {
        /// <summary>
        /// One coordinate: an SVG number.
        /// </summary>
        private static readonly Regex coordinatePattern = new Regex(@"[+-]?(\d+(\.\d*)?|\.\d+)([eE][+-]?\d+)?", RegexOptions.Compiled);

        private List<SVGPoint> points;

        /// <summary>
        /// A list holding copies of the given points, in their order.
        /// </summary>
        public SVGPointList(SVGPoint[] points)
        {
            this.points = new List<SVGPoint>(points);
        }

        /// <summary>
        /// A list read from points attribute text: coordinates separated by white space and/or one
        /// comma, taken in x,y pairs. As SVG asks for a list in error, reading stops at the first
        /// text that is not a coordinate and the points before it are kept; an odd coordinate at
        /// the end is dropped.
        /// </summary>
        public SVGPointList(string pointsText)
        {
            points = new List<SVGPoint>();
            List<float> coordinates = new List<float>();
            string text = pointsText ?? string.Empty;
            int position = 0;
            while (true)
            {
                bool comma = false;
                while (position < text.Length && (char.IsWhiteSpace(text[position]) || (text[position] == ',' && !comma && coordinates.Count > 0)))
                {
                    comma = comma || text[position] == ',';
                    position++;
                }
                if (position >= text.Length)
                {
                    break;
                }
                Match match = coordinatePattern.Match(text, position);
                if (!match.Success || match.Index != position)
                {
                    break;
                }
                coordinates.Add(SVGNumber.ParseNumberStr(match.Value));
                position += match.Length;
            }
            for (int i = 0; i + 1 < coordinates.Count; i += 2)
            {
                points.Add(new SVGPoint(coordinates[i], coordinates[i + 1]));
            }
        }

        /// <summary>
        /// Number of points.
        /// </summary>
        public int NumberOfItems
        {
            get
            {
                return points.Count;
            }
        }

        /// <summary>
        /// Removes every point.
        /// </summary>
        public void Clear()
        {
            points.Clear();
        }

        /// <summary>
        /// The point at the index (0 to NumberOfItems - 1).
        /// </summary>
        public SVGPoint GetItem(int index)
        {
            return points[index];
        }

        /// <summary>
        /// Adds the point at the end.
        /// </summary>
        public void AppendItem(SVGPoint newItem)
        {
            points.Add(newItem);
        }

        /// <summary>
        /// Inserts the point before the one at the index. An index of NumberOfItems or more
        /// appends the point at the end.
        /// </summary>
        public void InsertItemBefore(SVGPoint newItem, int index)
        {
            if (index >= points.Count)
            {
                points.Add(newItem);
            }
            else
            {
                points.Insert(index, newItem);
            }
        }

        /// <summary>
        /// Puts the point in place of the one at the index (0 to NumberOfItems - 1).
        /// </summary>
        public void ReplaceItem(SVGPoint newItem, int index)
        {
            points[index] = newItem;
        }

        /// <summary>
        /// Removes the point at the index (0 to NumberOfItems - 1).
        /// </summary>
        public void RemoveItem(int index)
        {
            points.RemoveAt(index);
        }

        /// <summary>
        /// A new array with the points; changing it does not change the list.
        /// </summary>
        public SVGPoint[] GetPoints()
        {
            return points.ToArray();
        }

        /// <summary>
        /// A new array with the points as GDI+ points.
        /// </summary>
        public PointF[] GetGDIPoints()
        {
            PointF[] result = new PointF[points.Count];
            for (int i = 0; i < points.Count; i++)
            {
                result[i] = new PointF(points[i].X, points[i].Y);
            }
            return result;
        }

        /// <summary>
        /// Points attribute text for the points: "x,y " for each, so that two such texts can be
        /// joined into one list. For example, (1, 2) and (3.5, 4) give "1,2 3.5,4 ".
        /// </summary>
        public static string GetPointsString(PointF[] points)
        {
            StringBuilder builder = new StringBuilder();
            foreach (PointF point in points)
            {
                builder.Append(SVGNumber.FormatNumber(point.X));
                builder.Append(',');
                builder.Append(SVGNumber.FormatNumber(point.Y));
                builder.Append(' ');
            }
            return builder.ToString();
        }

        /// <summary>
        /// The points as points attribute text, "x,y x,y ...".
        /// </summary>
        public override string ToString()
        {
            return GetPointsString(GetGDIPoints()).TrimEnd();
        }
    }
}
