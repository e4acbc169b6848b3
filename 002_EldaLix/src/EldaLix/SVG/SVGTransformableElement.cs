using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Xml;
using Drawing;
using EldaLix.SVG.BasicShapes;
using EldaLix.Forms.Adorners;
using EldaLix.SVG.DataType;
using EldaLix.SVG.Document;
using EldaLix.SVG.Interface;
using EldaLix.SVG.Text;

namespace EldaLix.SVG
{
    /// <summary>
    /// An element that is drawn and can carry a transform attribute: shapes, groups, text, images
    /// and connectors. Its matrices give its place in the document's user space.
    /// </summary>
    public partial class SVGTransformableElement : SVGStyleable, ISVGTransformable
    {
        /// <summary>
        /// The parsed transform attribute, read again after the attribute changes.
        /// </summary>
        private SVGTransformList transformList;

        /// <summary>
        /// An extra matrix the drawing code may set on the element; it is not part of the
        /// element's attributes or of its total matrix.
        /// </summary>
        private Matrix localTransform = new Matrix();

        /// <summary>
        /// Creates a transformable element.
        /// </summary>
        public SVGTransformableElement(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        internal override void SetSVGAttribute(string attributeName, string attributeValue)
        {
            if (attributeName == "transform")
            {
                transformList = null;
            }
            base.SetSVGAttribute(attributeName, attributeValue);
        }

        #region Children
        /// <summary>
        /// The children that are elements, in document order.
        /// </summary>
        public SVGElementCollection ChildElements
        {
            get
            {
                SVGElementCollection children = new SVGElementCollection();
                for (XmlNode node = FirstChild; node != null; node = node.NextSibling)
                {
                    if (node is SVGElement)
                    {
                        children.Add((SVGElement)node);
                    }
                }
                return children;
            }
        }

        /// <summary>
        /// Appends a text block to the element.
        /// </summary>
        public void AppendTextBlock(SVGTextBlockElement textBlock)
        {
            AppendChild(textBlock);
        }

        /// <summary>
        /// Creates a text block that covers the element's bounding box, ready to be appended to
        /// the element: its x and y are measured from the element's viewport, the bounding box.
        /// </summary>
        public SVGTextBlockElement CreateTextBlock()
        {
            SVGTextBlockElement textBlock = OwnerDocument.CreateElement(Prefix, SVGTextBlockElement.DefaultName, NamespaceURI) as SVGTextBlockElement;
            RectangleF bounds = GetBBox().GDIRect;
            textBlock.SetAttribute("x", "0");
            textBlock.SetAttribute("y", "0");
            textBlock.SetAttribute("width", bounds.Width.ToString(CultureInfo.InvariantCulture));
            textBlock.SetAttribute("height", bounds.Height.ToString(CultureInfo.InvariantCulture));
            return textBlock;
        }

        /// <summary>
        /// The text shown on the element: its first text block's text.
        /// </summary>
        public virtual string Label
        {
            get
            {
                for (XmlNode node = FirstChild; node != null; node = node.NextSibling)
                {
                    if (node is SVGTextBlockElement)
                    {
                        return ((SVGTextBlockElement)node).Label;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The connectors of the document that end at this element.
        /// </summary>
        public SVGBranchElement[] GetBranches()
        {
            List<SVGBranchElement> branches = new List<SVGBranchElement>();
            if (OwnerDocument == null || OwnerDocument.DocumentElement == null)
            {
                return branches.ToArray();
            }
            foreach (XmlNode node in OwnerDocument.DocumentElement.SelectNodes("//*"))
            {
                SVGBranchElement branch = node as SVGBranchElement;
                if (branch == null)
                {
                    continue;
                }
                SVGConnectionElement connection = branch as SVGConnectionElement;
                if (branch.EndElement == this || (connection != null && connection.StartElement == this))
                {
                    branches.Add(branch);
                }
            }
            return branches.ToArray();
        }
        #endregion

        #region Transforms
        /// <summary>
        /// The element's transform attribute, parsed.
        /// </summary>
        public SVGTransformList Transform
        {
            get
            {
                if (transformList == null)
                {
                    transformList = new SVGTransformList(GetAttribute("transform"));
                }
                return transformList;
            }
        }

        /// <summary>
        /// A copy of the matrix of the element's own transform attribute.
        /// </summary>
        public Matrix GetTransformMatrix()
        {
            return Transform.FinalMatrix.GetGDIMatrix();
        }

        /// <summary>
        /// The extra matrix the drawing code may set on the element; the returned matrix is the
        /// element's own, so changing it changes the element.
        /// </summary>
        public Matrix GetLocalTransform()
        {
            return localTransform;
        }

        /// <summary>
        /// The matrix from the element's coordinates to the document's user space: the element's
        /// transform combined with those of its ancestors.
        /// </summary>
        public Matrix GetTotalMatrix()
        {
            Matrix matrix = GetTransformMatrix();
            SVGTransformableElement parent = ParentNode as SVGTransformableElement;
            if (parent != null)
            {
                using (Matrix parentMatrix = parent.GetTotalMatrix())
                {
                    matrix.Multiply(parentMatrix, MatrixOrder.Append);
                }
            }
            return matrix;
        }

        /// <summary>
        /// The matrix from the element's coordinates to the document's user space.
        /// </summary>
        public Matrix GetTotalTransform()
        {
            return GetTotalMatrix();
        }

        /// <summary>
        /// The matrix from the element's coordinates to the document's user space.
        /// </summary>
        public Matrix GetMatrixToUserSpace()
        {
            return GetTotalMatrix();
        }
        #endregion

        #region Geometry
        /// <summary>
        /// The bounding box of the element's geometry in its own coordinates.
        /// </summary>
        public SVGRect GetBBox()
        {
            IPathProvider provider = this as IPathProvider;
            GraphicsPath path = provider != null ? provider.GPath : null;
            if (path == null || path.PointCount == 0)
            {
                return new SVGRect(RectangleF.Empty);
            }
            return new SVGRect(path.GetBounds());
        }

        /// <summary>
        /// The top left corner of the element's bounding box.
        /// </summary>
        public PointF GetLocation()
        {
            return GetBBox().GDIRect.Location;
        }

        /// <summary>
        /// Where the element's label stands: its label position attributes, or the centre of
        /// its bounding box when they are not set.
        /// </summary>
        public PointF GetPosition()
        {
            RectangleF bounds = GetBBox().GDIRect;
            float x = bounds.X + bounds.Width / 2f;
            float y = bounds.Y + bounds.Height / 2f;
            float value;
            if (float.TryParse(GetAttribute(Resources2.StringTable.GetLiteral(13078)), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                x = value;
            }
            if (float.TryParse(GetAttribute(Resources2.StringTable.GetLiteral(13094)), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                y = value;
            }
            return new PointF(x, y);
        }

        /// <summary>
        /// The points a node editor shows as handles, in the element's coordinates.
        /// </summary>
        public virtual PointF[] GetAnchors()
        {
            return new PointF[0];
        }

        /// <summary>
        /// Reads a length attribute in user units; a missing value, or one that is not a length, gives
        /// <paramref name="defaultValue"/>.
        /// </summary>
        internal float GetLengthAttribute(string name, LengthDirection direction, float defaultValue)
        {
            string text = GetAttribute(name).Trim();
            if (text.Length == 0)
            {
                return defaultValue;
            }
            SVGLength length = new SVGLength(text, this, direction);
            return length.UnitType == LengthType.SVG_LENGTHTYPE_UNKNOWN ? defaultValue : length.Value;
        }
        #endregion
    }
}
