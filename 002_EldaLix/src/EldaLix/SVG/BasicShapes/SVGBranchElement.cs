using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Xml;
using Drawing;
using EldaLix.SVG.DataType;
using EldaLix.SVG.Interface.BasicShapes;
using Resources2;

namespace EldaLix.SVG.BasicShapes
{
    /// <summary>
    /// A branch of a connector: a polyline that starts on the line of its parent connector (or
    /// branch) and ends at a free point or at an element it is attached to. A connection is the
    /// branch at the root of the tree; the branches of a connection are its child elements and
    /// share its coordinates.
    /// </summary>
    /// <remarks>
    /// The line is stored in attributes: the start and end points, the bend points in between
    /// (a points list) and, for an attached end, a reference to the element: the reference prefix,
    /// the element's id and, when the end sits on one of the element's connection points, the
    /// separator and the point's index. An attached end follows its element: its point is worked
    /// out from the element each time the line is read. The route between the ends depends on
    /// the connection's type: <see cref="ConnectionType.Dynamic"/> draws right-angled lines whose
    /// segments can be dragged sideways, any other type draws straight segments through the bend
    /// points.
    /// </remarks>
    public partial class SVGBranchElement : SVGTransformableElement, IPathProvider, IPathElement, ISVGConnectElement
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "branch";

        /// <summary>
        /// Two points closer than this are one point of the line.
        /// </summary>
        private const float Tolerance = 0.01f;

        /// <summary>
        /// The line last built, kept while the points it was built from do not change.
        /// </summary>
        private GraphicsPath path;
        private PointF[] pathPoints;

        /// <summary>
        /// The element the end reference was last resolved to, and the reference it came from.
        /// </summary>
        private SVGTransformableElement resolvedEnd;
        private string resolvedEndReference;

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        public SVGBranchElement(string prefix, string localName, string ns, global::EldaLix.SVG.Document.SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        #region Attribute names
        /// <summary>
        /// The x of the start point.
        /// </summary>
        internal static string AttributeX1
        {
            get { return StringTable.GetLiteral(2298); }
        }

        /// <summary>
        /// The y of the start point.
        /// </summary>
        internal static string AttributeY1
        {
            get { return StringTable.GetLiteral(2306); }
        }

        /// <summary>
        /// The x of the end point.
        /// </summary>
        internal static string AttributeX2
        {
            get { return StringTable.GetLiteral(2314); }
        }

        /// <summary>
        /// The y of the end point.
        /// </summary>
        internal static string AttributeY2
        {
            get { return StringTable.GetLiteral(2322); }
        }

        /// <summary>
        /// The reference to the element the start is attached to.
        /// </summary>
        internal static string AttributeStartReference
        {
            get { return StringTable.GetLiteral(1722); }
        }

        /// <summary>
        /// The reference to the element the end is attached to.
        /// </summary>
        internal static string AttributeEndReference
        {
            get { return StringTable.GetLiteral(1794); }
        }

        /// <summary>
        /// The bend points between the start and the end.
        /// </summary>
        internal static string AttributePoints
        {
            get { return StringTable.GetLiteral(2912); }
        }

        /// <summary>
        /// The id attribute that references name.
        /// </summary>
        internal static string AttributeId
        {
            get { return StringTable.GetLiteral(898); }
        }

        /// <summary>
        /// What a reference starts with, before the id.
        /// </summary>
        internal static string ReferencePrefix
        {
            get { return StringTable.GetLiteral(2548); }
        }

        /// <summary>
        /// What separates the id from the connection point index in a reference.
        /// </summary>
        internal static string ReferenceSeparator
        {
            get { return StringTable.GetLiteral(2512); }
        }
        #endregion

        #region Tree
        /// <summary>
        /// The connection this branch belongs to: the connection itself, or the nearest
        /// connection above a branch.
        /// </summary>
        public SVGTransformableElement OwnerConnection
        {
            get
            {
                for (XmlNode node = this; node != null; node = node.ParentNode)
                {
                    if (node is SVGConnectionElement)
                    {
                        return (SVGConnectionElement)node;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// How the line is routed: the type of the owning connection.
        /// </summary>
        internal ConnectionType RouteType
        {
            get
            {
                SVGTransformableElement owner = OwnerConnection;
                return owner != null ? owner.Type : Type;
            }
        }

        /// <summary>
        /// Whether the line of this element is the one a reference attaches at its start. Only a
        /// connection has a start of its own; a branch starts on its parent's line.
        /// </summary>
        internal virtual bool HasStartReference
        {
            get { return false; }
        }

        /// <summary>
        /// Whether child branches start at the end of this branch: after a branch is split, its
        /// end is the junction the split-off parts start from.
        /// </summary>
        public bool HasBranchesAtEnd()
        {
            PointF[] points = GetRoutePoints();
            PointF end = points[points.Length - 1];
            foreach (SVGElement child in ChildElements)
            {
                SVGBranchElement branch = child as SVGBranchElement;
                if (branch != null && Near(branch.GetStoredStart(), end))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Ends
        /// <summary>
        /// The element the end is attached to, or null for a free end.
        /// </summary>
        public SVGTransformableElement EndElement
        {
            get
            {
                int index;
                return ResolveReference(AttributeEndReference, ref resolvedEndReference, ref resolvedEnd, out index);
            }
        }

        /// <summary>
        /// The connection point index the end is attached to, or -1 when it is free or attached
        /// to the element as a whole.
        /// </summary>
        internal int EndPointIndex
        {
            get
            {
                int index;
                ResolveReference(AttributeEndReference, ref resolvedEndReference, ref resolvedEnd, out index);
                return index;
            }
        }

        /// <summary>
        /// The stored start point, in the element's coordinates.
        /// </summary>
        internal PointF GetStoredStart()
        {
            return new PointF(GetLengthAttribute(AttributeX1, LengthDirection.Hori, 0f), GetLengthAttribute(AttributeY1, LengthDirection.Vect, 0f));
        }

        /// <summary>
        /// The stored end point, in the element's coordinates.
        /// </summary>
        internal PointF GetStoredEnd()
        {
            return new PointF(GetLengthAttribute(AttributeX2, LengthDirection.Hori, 0f), GetLengthAttribute(AttributeY2, LengthDirection.Vect, 0f));
        }

        /// <summary>
        /// The stored bend points, in the element's coordinates.
        /// </summary>
        internal PointF[] GetStoredPoints()
        {
            string text = GetAttribute(AttributePoints);
            if (text.Trim().Length == 0)
            {
                return new PointF[0];
            }
            return new SVGPointList(text).GetGDIPoints();
        }

        /// <summary>
        /// The element the start is attached to; a branch has none.
        /// </summary>
        internal virtual SVGTransformableElement GetStartElement(out int index)
        {
            index = -1;
            return null;
        }

        /// <summary>
        /// Resolves the reference in the named attribute to an element of the document. The last
        /// element found is kept while the reference stays the same and the element is still in
        /// the document under the same id.
        /// </summary>
        protected SVGTransformableElement ResolveReference(string attributeName, ref string cachedReference, ref SVGTransformableElement cachedElement, out int index)
        {
            string reference = GetAttribute(attributeName).Trim();
            string id;
            if (!ParseReference(reference, out id, out index))
            {
                cachedReference = null;
                cachedElement = null;
                return null;
            }

            bool cached = cachedElement != null && cachedReference == reference && cachedElement.OwnerDocument == OwnerDocument && cachedElement.ID == id;
            if (cached && cachedElement.ParentNode != null)
            {
                return cachedElement;
            }

            SVGTransformableElement element = null;
            if (OwnerDocument != null)
            {
                element = OwnerDocument.FindElementById(id) as SVGTransformableElement;
            }

            // An element just taken out of the document stays the end's element until the
            // document detaches the end from it, unless another element now has its id.
            if (element == null && cached)
            {
                return cachedElement;
            }

            // A connector never attaches to another connector, nor to an element it lies inside
            // of, whose outline would then depend on the connector's own line.
            if (element is SVGBranchElement)
            {
                element = null;
            }
            for (XmlNode node = ParentNode; node != null && element != null; node = node.ParentNode)
            {
                if (node == element)
                {
                    element = null;
                }
            }

            cachedReference = reference;
            cachedElement = element;
            return element;
        }

        /// <summary>
        /// Splits a reference into the id and the connection point index (-1 when there is none).
        /// </summary>
        internal static bool ParseReference(string reference, out string id, out int index)
        {
            id = string.Empty;
            index = -1;
            if (reference == null)
            {
                return false;
            }

            string text = reference.Trim();
            string prefix = ReferencePrefix;
            if (prefix.Length > 0 && text.StartsWith(prefix, StringComparison.Ordinal))
            {
                text = text.Substring(prefix.Length);
            }
            else if (text.StartsWith("#", StringComparison.Ordinal))
            {
                text = text.Substring(1);
            }

            string separator = ReferenceSeparator;
            int at = separator.Length > 0 ? text.LastIndexOf(separator, StringComparison.Ordinal) : -1;
            if (at > 0)
            {
                int value;
                if (int.TryParse(text.Substring(at + separator.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) && value >= 0)
                {
                    index = value;
                    text = text.Substring(0, at);
                }
            }

            id = text.Trim();
            return id.Length > 0;
        }

        /// <summary>
        /// The reference that attaches a line end to <paramref name="element"/> (and to its
        /// connection point <paramref name="index"/> when it is not negative). An element without
        /// an id is given a unique one.
        /// </summary>
        internal string BuildReference(SVGTransformableElement element, int index)
        {
            string id = element.GetAttribute(AttributeId).Trim();
            if (id.Length == 0)
            {
                id = element.ID.Trim();
            }
            if (id.Length == 0 && OwnerDocument != null)
            {
                id = OwnerDocument.GenerateUniqueId(element, OwnerDocument.RootElement);
            }

            string reference = ReferencePrefix + id;
            PointF[] points = element.ConnectionPoints;
            if (index >= 0 && points != null && index < points.Length)
            {
                reference += ReferenceSeparator + index.ToString(CultureInfo.InvariantCulture);
            }
            return reference;
        }

        /// <summary>
        /// Detaches the start (<paramref name="isStart"/> true, connections only) or the end from
        /// the element it is attached to, because that element leaves the document. The line
        /// keeps the point it had there.
        /// </summary>
        public void ResetConnectElement(bool isStart)
        {
            if (isStart && !HasStartReference)
            {
                return;
            }

            PointF[] points = GetRoutePoints();
            if (isStart)
            {
                WritePoint(AttributeX1, AttributeY1, points[0]);
                DeleteAttribute(AttributeStartReference);
            }
            else
            {
                WritePoint(AttributeX2, AttributeY2, points[points.Length - 1]);
                DeleteAttribute(AttributeEndReference);
            }
        }
        #endregion

        #region Geometry
        /// <summary>
        /// The matrix from the document's user space to this element's coordinates.
        /// </summary>
        internal Matrix GetUserToLocal()
        {
            Matrix matrix = GetTotalMatrix();
            if (matrix.IsInvertible)
            {
                matrix.Invert();
            }
            else
            {
                matrix.Reset();
            }
            return matrix;
        }

        /// <summary>
        /// The points of the line, from the start to the end, in the element's coordinates:
        /// attached ends follow their elements and the route between them follows the
        /// connection's type. There are always at least two points.
        /// </summary>
        internal PointF[] GetRoutePoints()
        {
            int startIndex;
            SVGTransformableElement startElement = GetStartElement(out startIndex);
            SVGTransformableElement endElement = EndElement;
            int endIndex = EndPointIndex;
            using (Matrix toLocal = GetUserToLocal())
            {
                return ComputeRoute(GetStoredPoints(), GetStoredStart(), GetStoredEnd(), RouteType, startElement, endElement, startIndex, endIndex, toLocal, true);
            }
        }

        /// <summary>
        /// The line in the element's coordinates; the line of the branch itself, without its
        /// child branches.
        /// </summary>
        public GraphicsPath GPath
        {
            get { return GetLinePath(); }
        }

        /// <summary>
        /// The line in the element's coordinates, as a polyline whose points are the nodes the
        /// connection tool edits.
        /// </summary>
        public GraphicsPath GetLinePath()
        {
            PointF[] points = GetRoutePoints();
            if (path == null || pathPoints == null || !SamePoints(pathPoints, points))
            {
                GraphicsPath result = new GraphicsPath();
                result.AddLines(points);
                path = result;
                pathPoints = points;
            }
            return path;
        }

        /// <summary>
        /// The nodes of the line, in the element's coordinates.
        /// </summary>
        public override PointF[] GetAnchors()
        {
            return GetRoutePoints();
        }

        /// <summary>
        /// Builds the route of a connector into <paramref name="path"/>. The ends are
        /// <paramref name="start"/> and <paramref name="end"/>; an end given with an element and
        /// no connection point index (<c>-1</c>) is attached to the element as a whole and lies
        /// on the element's outline, on the side facing the rest of the line.
        /// <paramref name="points"/> are bend points the route passes through (null for none);
        /// without them a <see cref="ConnectionType.Dynamic"/> route is made of right angles.
        /// All points are in the coordinates of <paramref name="toPathSpace"/>, the matrix from
        /// the document's user space (null: user space itself), which also places the elements.
        /// </summary>
        public static void BuildRoute(GraphicsPath path, PointF[] points, PointF start, PointF end, ConnectionType type, SVGTransformableElement startElement, SVGTransformableElement endElement, int startIndex, int endIndex, Matrix toPathSpace)
        {
            if (path == null)
            {
                return;
            }

            PointF[] route = ComputeRoute(points, start, end, type, startElement, endElement, startIndex, endIndex, toPathSpace, false);
            path.StartFigure();
            path.AddLines(route);
        }

        /// <summary>
        /// The points of a route (see <see cref="BuildRoute"/>). With
        /// <paramref name="resolvePoints"/> an end attached to a connection point takes that
        /// point's position from its element; otherwise the given end point is used as it is.
        /// </summary>
        internal static PointF[] ComputeRoute(PointF[] points, PointF start, PointF end, ConnectionType type, SVGTransformableElement startElement, SVGTransformableElement endElement, int startIndex, int endIndex, Matrix toPathSpace, bool resolvePoints)
        {
            RectangleF startBounds = RectangleF.Empty;
            RectangleF endBounds = RectangleF.Empty;
            bool startFloating = false;
            bool endFloating = false;

            if (startElement != null)
            {
                PointF? point = resolvePoints ? GetConnectionPoint(startElement, startIndex, toPathSpace) : null;
                if (point.HasValue)
                {
                    start = point.Value;
                }
                else if (startIndex < 0 || resolvePoints)
                {
                    startBounds = GetElementBounds(startElement, toPathSpace);
                    if (startBounds.Width > 0f || startBounds.Height > 0f)
                    {
                        startFloating = true;
                        start = Centre(startBounds);
                    }
                }
            }

            if (endElement != null)
            {
                PointF? point = resolvePoints ? GetConnectionPoint(endElement, endIndex, toPathSpace) : null;
                if (point.HasValue)
                {
                    end = point.Value;
                }
                else if (endIndex < 0 || resolvePoints)
                {
                    endBounds = GetElementBounds(endElement, toPathSpace);
                    if (endBounds.Width > 0f || endBounds.Height > 0f)
                    {
                        endFloating = true;
                        end = Centre(endBounds);
                    }
                }
            }

            List<PointF> route = new List<PointF>();
            route.Add(start);
            if (points != null && points.Length > 0)
            {
                route.AddRange(points);
            }
            else if (type == ConnectionType.Dynamic)
            {
                route.AddRange(Elbow(start, end));
            }
            route.Add(end);

            // A floating end leaves its element where the first (or last) segment crosses the
            // element's outline.
            if (startFloating && route.Count > 1)
            {
                route[0] = ExitPoint(startBounds, route[0], route[1]);
            }
            if (endFloating && route.Count > 1)
            {
                route[route.Count - 1] = ExitPoint(endBounds, route[route.Count - 1], route[route.Count - 2]);
            }

            return Simplify(route);
        }

        /// <summary>
        /// The bend points of a right-angled route from <paramref name="start"/> to
        /// <paramref name="end"/>: the longer direction is split in the middle.
        /// </summary>
        internal static PointF[] Elbow(PointF start, PointF end)
        {
            float dx = end.X - start.X;
            float dy = end.Y - start.Y;
            if (Math.Abs(dx) < Tolerance || Math.Abs(dy) < Tolerance)
            {
                return new PointF[0];
            }
            if (Math.Abs(dx) >= Math.Abs(dy))
            {
                float middle = start.X + dx / 2f;
                return new PointF[] { new PointF(middle, start.Y), new PointF(middle, end.Y) };
            }
            else
            {
                float middle = start.Y + dy / 2f;
                return new PointF[] { new PointF(start.X, middle), new PointF(end.X, middle) };
            }
        }

        /// <summary>
        /// The connection point <paramref name="index"/> of <paramref name="element"/>, in the
        /// coordinates of <paramref name="toPathSpace"/>; null when the element has no such point.
        /// </summary>
        internal static PointF? GetConnectionPoint(SVGTransformableElement element, int index, Matrix toPathSpace)
        {
            PointF[] points = element.ConnectionPoints;
            if (index < 0 || points == null || index >= points.Length)
            {
                return null;
            }

            PointF[] point = new PointF[] { points[index] };
            using (Matrix matrix = element.GetTotalMatrix())
            {
                if (toPathSpace != null)
                {
                    matrix.Multiply(toPathSpace, MatrixOrder.Append);
                }
                matrix.TransformPoints(point);
            }
            return point[0];
        }

        /// <summary>
        /// The bounds of the element's outline in the coordinates of
        /// <paramref name="toPathSpace"/>.
        /// </summary>
        internal static RectangleF GetElementBounds(SVGTransformableElement element, Matrix toPathSpace)
        {
            IPathProvider provider = element as IPathProvider;
            if (provider == null || provider.GPath == null || provider.GPath.PointCount == 0)
            {
                return RectangleF.Empty;
            }

            using (GraphicsPath outline = (GraphicsPath)provider.GPath.Clone())
            {
                using (Matrix matrix = element.GetTotalMatrix())
                {
                    if (toPathSpace != null)
                    {
                        matrix.Multiply(toPathSpace, MatrixOrder.Append);
                    }
                    outline.Transform(matrix);
                }
                return outline.GetBounds();
            }
        }

        /// <summary>
        /// Where the segment from <paramref name="inside"/> towards <paramref name="toward"/>
        /// leaves <paramref name="bounds"/>; <paramref name="inside"/> itself when the other point
        /// is inside the bounds too.
        /// </summary>
        internal static PointF ExitPoint(RectangleF bounds, PointF inside, PointF toward)
        {
            bool degenerate = bounds.Width <= 0f || bounds.Height <= 0f;
            if ((bounds.Width <= 0f && bounds.Height <= 0f) || (!degenerate && bounds.Contains(toward)))
            {
                return inside;
            }

            float dx = toward.X - inside.X;
            float dy = toward.Y - inside.Y;
            float t = 1f;
            if (dx > 0f)
            {
                t = Math.Min(t, (bounds.Right - inside.X) / dx);
            }
            else if (dx < 0f)
            {
                t = Math.Min(t, (bounds.Left - inside.X) / dx);
            }
            if (dy > 0f)
            {
                t = Math.Min(t, (bounds.Bottom - inside.Y) / dy);
            }
            else if (dy < 0f)
            {
                t = Math.Min(t, (bounds.Top - inside.Y) / dy);
            }
            t = Math.Max(0f, t);
            return new PointF(inside.X + dx * t, inside.Y + dy * t);
        }

        /// <summary>
        /// The route without repeated points and without points in the middle of a straight run;
        /// a route of one point gets it twice, so a line can be built from it.
        /// </summary>
        internal static PointF[] Simplify(List<PointF> route)
        {
            List<PointF> result = new List<PointF>();
            foreach (PointF point in route)
            {
                if (result.Count > 0 && Near(result[result.Count - 1], point))
                {
                    continue;
                }
                if (result.Count > 1)
                {
                    PointF a = result[result.Count - 2];
                    PointF b = result[result.Count - 1];
                    bool sameX = Math.Abs(a.X - b.X) < Tolerance && Math.Abs(b.X - point.X) < Tolerance;
                    bool sameY = Math.Abs(a.Y - b.Y) < Tolerance && Math.Abs(b.Y - point.Y) < Tolerance;
                    bool forward = (b.X - a.X) * (point.X - b.X) + (b.Y - a.Y) * (point.Y - b.Y) > 0f;
                    if ((sameX || sameY) && forward)
                    {
                        result[result.Count - 1] = point;
                        continue;
                    }
                }
                result.Add(point);
            }
            if (result.Count == 1)
            {
                result.Add(result[0]);
            }
            else if (result.Count == 0)
            {
                result.Add(PointF.Empty);
                result.Add(PointF.Empty);
            }
            return result.ToArray();
        }

        private static PointF Centre(RectangleF bounds)
        {
            return new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
        }

        internal static bool Near(PointF a, PointF b)
        {
            return Math.Abs(a.X - b.X) < Tolerance && Math.Abs(a.Y - b.Y) < Tolerance;
        }

        private static bool SamePoints(PointF[] a, PointF[] b)
        {
            if (a.Length != b.Length)
            {
                return false;
            }
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region Editing
        /// <summary>
        /// The line as it would be after dragging node <paramref name="index"/> (or, for an index
        /// of the point count and above, the segment starting at node index minus the point
        /// count) to <paramref name="point"/>, a point in the document's user space. A dragged end
        /// attaches to <paramref name="target"/> (at its connection point
        /// <paramref name="targetIndex"/>, or as a whole for -1). The preview is added to
        /// <paramref name="path"/> in the element's coordinates and <paramref name="index"/>
        /// becomes the index of the dragged node in the new line. The result tells whether the
        /// new line needs its bend points stored: false when a connection of the right-angled
        /// type gets a new end and is routed again from its ends.
        /// </summary>
        public bool GetUpdatePath(GraphicsPath path, ref int index, PointF point, SVGTransformableElement target, int targetIndex)
        {
            bool keepPoints;
            PointF[] points = EditRoute(ref index, point, target, targetIndex, out keepPoints);
            if (path != null)
            {
                path.StartFigure();
                path.AddLines(points);
            }
            return keepPoints;
        }

        /// <summary>
        /// Drags node (or segment) <paramref name="index"/> to <paramref name="point"/>, a point
        /// in the document's user space, as <see cref="GetUpdatePath"/> previews it, and stores
        /// the result: the ends, the element a dragged end is attached to (or none) and the bend
        /// points. The change is one undo step.
        /// </summary>
        internal void UpdateConnect(int index, PointF point, IPathProvider target, int targetIndex)
        {
            int nodeCount = GetRoutePoints().Length;
            if (index < 0)
            {
                return;
            }

            SVGTransformableElement element = target as SVGTransformableElement;
            if (element == this || element is SVGBranchElement)
            {
                element = null;
            }

            int editedIndex = index;
            bool keepPoints;
            PointF[] points = EditRoute(ref editedIndex, point, element, targetIndex, out keepPoints);

            bool movesStart = index == 0;
            bool movesEnd = index == nodeCount - 1;

            if (movesStart)
            {
                WritePoint(AttributeX1, AttributeY1, points[0]);
                if (HasStartReference)
                {
                    if (element != null)
                    {
                        WriteAttribute(AttributeStartReference, BuildReference(element, targetIndex));
                    }
                    else
                    {
                        DeleteAttribute(AttributeStartReference);
                    }
                }
            }

            if (movesEnd)
            {
                WritePoint(AttributeX2, AttributeY2, points[points.Length - 1]);
                if (element != null)
                {
                    WriteAttribute(AttributeEndReference, BuildReference(element, targetIndex));
                }
                else
                {
                    DeleteAttribute(AttributeEndReference);
                }
            }

            if (keepPoints)
            {
                WritePoints(points);
            }

            CommitChanges();
        }

        /// <summary>
        /// The edited line of <see cref="GetUpdatePath"/>, in the element's coordinates.
        /// </summary>
        private PointF[] EditRoute(ref int index, PointF userPoint, SVGTransformableElement target, int targetIndex, out bool keepPoints)
        {
            PointF[] points = GetRoutePoints();
            int count = points.Length;
            keepPoints = true;

            PointF point;
            using (Matrix toLocal = GetUserToLocal())
            {
                PointF[] converted = new PointF[] { userPoint };
                toLocal.TransformPoints(converted);
                point = converted[0];
            }

            bool dynamic = RouteType == ConnectionType.Dynamic;
            List<PointF> result = new List<PointF>(points);

            if (index >= 0 && index < count)
            {
                bool isStart = index == 0;
                bool isEnd = index == count - 1;
                if (isStart || isEnd)
                {
                    if (target is SVGBranchElement || target == this)
                    {
                        target = null;
                    }

                    if (dynamic && this is SVGConnectionElement)
                    {
                        // A right-angled connection is routed again from its new ends.
                        keepPoints = false;
                        int startIndex = -1;
                        SVGTransformableElement startElement = null;
                        SVGTransformableElement endElement = null;
                        int endIndex = -1;
                        PointF start = points[0];
                        PointF end = points[count - 1];
                        if (isStart)
                        {
                            start = point;
                            startElement = target;
                            startIndex = targetIndex;
                            endElement = EndElement;
                            endIndex = EndPointIndex;
                        }
                        else
                        {
                            end = point;
                            endElement = target;
                            endIndex = targetIndex;
                            startElement = GetStartElement(out startIndex);
                        }
                        using (Matrix toLocal = GetUserToLocal())
                        {
                            PointF[] route = ComputeRoute(null, start, end, ConnectionType.Dynamic, startElement, endElement, startIndex, endIndex, toLocal, true);
                            index = isStart ? 0 : route.Length - 1;
                            return route;
                        }
                    }

                    PointF newEnd = point;
                    if (target != null)
                    {
                        using (Matrix toLocal = GetUserToLocal())
                        {
                            PointF? attached = GetConnectionPoint(target, targetIndex, toLocal);
                            if (attached.HasValue)
                            {
                                newEnd = attached.Value;
                            }
                            else
                            {
                                RectangleF bounds = GetElementBounds(target, toLocal);
                                PointF neighbour = isStart ? points[1] : points[count - 2];
                                newEnd = ExitPoint(bounds, Centre(bounds), neighbour);
                            }
                        }
                    }

                    int neighbourIndex = isStart ? 1 : count - 2;
                    if (dynamic && count > 2 && neighbourIndex > 0 && neighbourIndex < count - 1)
                    {
                        // The segment next to the moved end keeps its direction.
                        PointF old = points[index];
                        PointF neighbour = points[neighbourIndex];
                        if (Math.Abs(old.X - neighbour.X) < Tolerance)
                        {
                            result[neighbourIndex] = new PointF(newEnd.X, neighbour.Y);
                        }
                        else if (Math.Abs(old.Y - neighbour.Y) < Tolerance)
                        {
                            result[neighbourIndex] = new PointF(neighbour.X, newEnd.Y);
                        }
                    }
                    result[index] = newEnd;
                }
                else
                {
                    PointF old = points[index];
                    result[index] = point;
                    if (dynamic)
                    {
                        // The segments on both sides keep their directions; an end node does not
                        // move, so the segment to it may turn.
                        AlignNeighbour(result, points, index, index - 1, old, point);
                        AlignNeighbour(result, points, index, index + 1, old, point);
                    }
                }
            }
            else if (index >= count && index - count < count - 1)
            {
                int segment = index - count;
                PointF a = points[segment];
                PointF b = points[segment + 1];
                bool vertical = Math.Abs(a.X - b.X) < Tolerance;
                bool horizontal = Math.Abs(a.Y - b.Y) < Tolerance;
                if (dynamic && (vertical || horizontal))
                {
                    // A vertical segment moves sideways, a horizontal one up or down. Where the
                    // segment starts or ends at an end node, a new bend keeps the end in place.
                    PointF newA = vertical ? new PointF(point.X, a.Y) : new PointF(a.X, point.Y);
                    PointF newB = vertical ? new PointF(point.X, b.Y) : new PointF(b.X, point.Y);
                    result.Clear();
                    for (int i = 0; i < segment; i++)
                    {
                        result.Add(points[i]);
                    }
                    if (segment == 0)
                    {
                        result.Add(a);
                    }
                    result.Add(newA);
                    result.Add(newB);
                    if (segment + 1 == count - 1)
                    {
                        result.Add(b);
                    }
                    for (int i = segment + 2; i < count; i++)
                    {
                        result.Add(points[i]);
                    }
                    index = result.IndexOf(newA);
                }
                else
                {
                    // Any other segment gets a new bend point where it is dragged to.
                    result.Insert(segment + 1, point);
                    index = segment + 1;
                }
            }

            return Simplify(result);
        }

        /// <summary>
        /// Keeps the segment between a moved interior node and its neighbour horizontal or
        /// vertical, when it was, by moving the neighbour with it; an end node stays.
        /// </summary>
        private static void AlignNeighbour(List<PointF> result, PointF[] points, int index, int neighbourIndex, PointF old, PointF moved)
        {
            if (neighbourIndex <= 0 || neighbourIndex >= points.Length - 1)
            {
                return;
            }
            PointF neighbour = points[neighbourIndex];
            if (Math.Abs(old.X - neighbour.X) < Tolerance)
            {
                result[neighbourIndex] = new PointF(moved.X, neighbour.Y);
            }
            else if (Math.Abs(old.Y - neighbour.Y) < Tolerance)
            {
                result[neighbourIndex] = new PointF(neighbour.X, moved.Y);
            }
        }

        /// <summary>
        /// Stores the bend points of <paramref name="route"/> (all but its ends); a route without
        /// bends has the attribute removed.
        /// </summary>
        internal void WritePoints(PointF[] route)
        {
            if (route.Length <= 2)
            {
                if (HasAttribute(AttributePoints))
                {
                    DeleteAttribute(AttributePoints);
                }
                return;
            }
            PointF[] bends = new PointF[route.Length - 2];
            Array.Copy(route, 1, bends, 0, bends.Length);
            WriteAttribute(AttributePoints, SVGPointList.GetPointsString(bends).Trim());
        }

        /// <summary>
        /// Writes a point into a pair of coordinate attributes.
        /// </summary>
        internal void WritePoint(string xName, string yName, PointF point)
        {
            WriteAttribute(xName, SVGNumber.FormatNumber(point.X));
            WriteAttribute(yName, SVGNumber.FormatNumber(point.Y));
        }

        /// <summary>
        /// Maps every stored point of this branch and of the branches below it through
        /// <paramref name="matrix"/>, a matrix in the element's coordinates.
        /// </summary>
        internal void TransformStoredPoints(Matrix matrix)
        {
            PointF[] ends = new PointF[] { GetStoredStart(), GetStoredEnd() };
            matrix.TransformPoints(ends);
            WritePoint(AttributeX1, AttributeY1, ends[0]);
            WritePoint(AttributeX2, AttributeY2, ends[1]);

            PointF[] bends = GetStoredPoints();
            if (bends.Length > 0)
            {
                matrix.TransformPoints(bends);
                WriteAttribute(AttributePoints, SVGPointList.GetPointsString(bends).Trim());
            }

            foreach (SVGElement child in ChildElements)
            {
                SVGBranchElement branch = child as SVGBranchElement;
                if (branch != null)
                {
                    branch.TransformStoredPoints(matrix);
                }
            }
        }

        /// <summary>
        /// Commits the recorded changes as one undo step.
        /// </summary>
        internal void CommitChanges()
        {
            if (OwnerDocument != null)
            {
                OwnerDocument.CommitUndoRecords();
            }
        }
        #endregion
    }
}
