using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using Drawing;
using EldaLix.SVG.DataType;
using EldaLix.SVG.Interface;
using EldaLix.SVG.Paths;

namespace EldaLix.SVG.BasicShapes
{
    /// <summary>
    /// A connector: a line from a start point to an end point, each free or attached to an
    /// element, routed after the connection's type. It is the root of a tree of branches, its
    /// child elements, which split off its line.
    /// </summary>
    public partial class SVGConnectionElement : SVGBranchElement, IPathConvertible
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public new const string DefaultName = "connection";

        /// <summary>
        /// The other tag that makes a connector.
        /// </summary>
        public const string DefaultName_Next = "connector";

        /// <summary>
        /// The element the start reference was last resolved to, and the reference it came from.
        /// </summary>
        private SVGTransformableElement resolvedStart;
        private string resolvedStartReference;

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        public SVGConnectionElement(string prefix, string localName, string ns, global::EldaLix.SVG.Document.SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        #region Ends
        /// <summary>
        /// The element the start is attached to, or null for a free start.
        /// </summary>
        public SVGTransformableElement StartElement
        {
            get
            {
                int index;
                return GetStartElement(out index);
            }
        }

        internal override bool HasStartReference
        {
            get { return true; }
        }

        internal override SVGTransformableElement GetStartElement(out int index)
        {
            return ResolveReference(AttributeStartReference, ref resolvedStartReference, ref resolvedStart, out index);
        }

        /// <summary>
        /// The stored x of the start point.
        /// </summary>
        public SVGLength X1
        {
            get { return new SVGLength(GetAttribute(AttributeX1), this, LengthDirection.Hori); }
        }

        /// <summary>
        /// The stored y of the start point.
        /// </summary>
        public SVGLength Y1
        {
            get { return new SVGLength(GetAttribute(AttributeY1), this, LengthDirection.Vect); }
        }

        /// <summary>
        /// The stored x of the end point.
        /// </summary>
        public SVGLength X2
        {
            get { return new SVGLength(GetAttribute(AttributeX2), this, LengthDirection.Hori); }
        }

        /// <summary>
        /// The stored y of the end point.
        /// </summary>
        public SVGLength Y2
        {
            get { return new SVGLength(GetAttribute(AttributeY2), this, LengthDirection.Vect); }
        }

        /// <summary>
        /// Stores the current ends of the line as its start and end points, so that moving them
        /// starts from where the line is drawn and not from where it was first stored.
        /// </summary>
        private void StoreCurrentEnds()
        {
            PointF[] route = GetRoutePoints();
            WritePoint(AttributeX1, AttributeY1, route[0]);
            WritePoint(AttributeX2, AttributeY2, route[route.Length - 1]);
        }
        #endregion

        #region Transforms
        /// <summary>
        /// Gives the connector the transform <paramref name="matrix"/> (its present transform
        /// followed by a change) by moving its points instead of writing a transform: every stored
        /// point of the connector and of its branches is mapped so that it lands where the matrix
        /// would draw it. Ends attached to elements keep following them.
        /// </summary>
        public void TransformConnection(Matrix matrix)
        {
            using (Matrix change = matrix.Clone())
            {
                using (Matrix own = GetTransformMatrix())
                {
                    if (own.IsInvertible)
                    {
                        own.Invert();
                        change.Multiply(own, MatrixOrder.Append);
                    }
                }
                StoreCurrentEnds();
                TransformStoredPoints(change);
            }
        }

        /// <summary>
        /// Maps the two end points of the connector through <paramref name="matrix"/>, a matrix
        /// in the connector's coordinates; the bend points stay.
        /// </summary>
        public void TransformEndpoints(Matrix matrix)
        {
            PointF[] route = GetRoutePoints();
            PointF[] ends = new PointF[] { route[0], route[route.Length - 1] };
            matrix.TransformPoints(ends);
            WritePoint(AttributeX1, AttributeY1, ends[0]);
            WritePoint(AttributeX2, AttributeY2, ends[1]);
        }

        /// <summary>
        /// Moves the whole connector, its branches included, by (<paramref name="dx"/>,
        /// <paramref name="dy"/>) in the document's user space, then attaches its start to
        /// <paramref name="startTarget"/> and its end to <paramref name="endTarget"/> (at the
        /// given connection points, -1 for the element as a whole), or leaves an end free when
        /// its target is null. The move is one undo step.
        /// </summary>
        internal void MoveAndReattach(float dx, float dy, IPathProvider startTarget, int startIndex, IPathProvider endTarget, int endIndex)
        {
            PointF[] delta = new PointF[] { new PointF(dx, dy) };
            using (Matrix toLocal = GetUserToLocal())
            {
                toLocal.TransformVectors(delta);
            }

            StoreCurrentEnds();
            using (Matrix move = new Matrix())
            {
                move.Translate(delta[0].X, delta[0].Y);
                TransformStoredPoints(move);
            }

            SVGTransformableElement start = startTarget as SVGTransformableElement;
            if (start != null && !(start is SVGBranchElement))
            {
                WriteAttribute(AttributeStartReference, BuildReference(start, startIndex));
            }
            else if (HasAttribute(AttributeStartReference))
            {
                DeleteAttribute(AttributeStartReference);
            }

            SVGTransformableElement end = endTarget as SVGTransformableElement;
            if (end != null && !(end is SVGBranchElement))
            {
                WriteAttribute(AttributeEndReference, BuildReference(end, endIndex));
            }
            else if (HasAttribute(AttributeEndReference))
            {
                DeleteAttribute(AttributeEndReference);
            }

            CommitChanges();
        }
        #endregion

        #region IPathConvertible
        /// <summary>
        /// A path element that draws the connector and its branches: it carries the connector's
        /// attributes and, as its path data, the lines of the whole tree. The path is not part of
        /// the document yet.
        /// </summary>
        public SVGElement ConvertToPath()
        {
            SVGElement result = OwnerDocument.CreateElement(Prefix, SVGPathElement.DefaultName, NamespaceURI) as SVGElement;
            if (result == null)
            {
                return null;
            }

            foreach (XmlAttribute attribute in Attributes)
            {
                if (attribute.NamespaceURI.Length > 0 && attribute.Prefix.Length > 0)
                {
                    result.InternalSetAttributeNS(attribute.LocalName, attribute.NamespaceURI, attribute.Value);
                }
                else
                {
                    result.InternalSetAttribute(attribute.Name, attribute.Value);
                }
            }

            using (GraphicsPath lines = new GraphicsPath())
            {
                AddTreeLines(lines, this);
                result.InternalSetAttribute("d", SVGPathElement.GetPathString(lines));
            }
            return result;
        }

        /// <summary>
        /// Adds the line of <paramref name="branch"/> and of every branch below it, each as a
        /// figure of its own.
        /// </summary>
        private static void AddTreeLines(GraphicsPath lines, SVGBranchElement branch)
        {
            lines.StartFigure();
            lines.AddLines(branch.GetRoutePoints());
            foreach (SVGElement child in branch.ChildElements)
            {
                SVGBranchElement childBranch = child as SVGBranchElement;
                if (childBranch != null)
                {
                    AddTreeLines(lines, childBranch);
                }
            }
        }
        #endregion
    }
}
