using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using Drawing;
using EldaLix.SVG.DataType;
using EldaLix.SVG.Document;
using EldaLix.SVG.Interface.BasicShapes;

namespace EldaLix.SVG.BasicShapes
{
    /// <summary>
    /// The rect element: a rectangle, with corners rounded by rx and ry.
    /// </summary>
    public class SVGRectElement : SVGTransformableElement, IPathProvider, RoundedRectEditor, ViewportElements.IViewportElement
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "rect";

        private GraphicsPath path;

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        public SVGRectElement(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        /// <summary>
        /// The y attribute; setting it writes the attribute.
        /// </summary>
        public SVGLength Y
        {
            get { return new SVGLength(GetAttribute("y"), this, LengthDirection.Vect); }
            set { SetAttribute("y", value.Value.ToString(CultureInfo.InvariantCulture)); }
        }

        /// <summary>
        /// The height attribute; setting it writes the attribute.
        /// </summary>
        public SVGLength Height
        {
            get { return new SVGLength(GetAttribute("height"), this, LengthDirection.Vect); }
            set { SetAttribute("height", value.Value.ToString(CultureInfo.InvariantCulture)); }
        }

        internal override void SetSVGAttribute(string attributeName, string attributeValue)
        {
            path = null;
            base.SetSVGAttribute(attributeName, attributeValue);
        }

        /// <summary>
        /// The outline of the rectangle in its own coordinates.
        /// </summary>
        public GraphicsPath GPath
        {
            get
            {
                if (path == null)
                {
                    path = BuildPath();
                }
                return path;
            }
        }

        /// <summary>
        /// The handles: the corners clockwise from the top left, then the ends of the corner
        /// radii on the top and the right side.
        /// </summary>
        public override PointF[] GetAnchors()
        {
            RectangleF bounds = GetBounds();
            float rx;
            float ry;
            GetRadii(bounds, out rx, out ry);
            return new PointF[]
            {
                bounds.Location, new PointF(bounds.Right, bounds.Top), new PointF(bounds.Right, bounds.Bottom), new PointF(bounds.Left, bounds.Bottom),
                new PointF(bounds.Right - rx, bounds.Top), new PointF(bounds.Right, bounds.Top + ry)
            };
        }

        /// <summary>
        /// The corner radii: a missing rx or ry takes the other's value, as SVG says, and each is
        /// at most half the side it rounds.
        /// </summary>
        private void GetRadii(RectangleF bounds, out float rx, out float ry)
        {
            rx = GetLengthAttribute("rx", LengthDirection.Hori, -1f);
            ry = GetLengthAttribute("ry", LengthDirection.Vect, -1f);
            if (rx < 0f)
            {
                rx = ry;
            }
            if (ry < 0f)
            {
                ry = rx;
            }
            rx = System.Math.Min(System.Math.Max(rx, 0f), bounds.Width / 2f);
            ry = System.Math.Min(System.Math.Max(ry, 0f), bounds.Height / 2f);
        }

        private RectangleF GetBounds()
        {
            return new RectangleF(GetLengthAttribute("x", LengthDirection.Hori, 0f), GetLengthAttribute("y", LengthDirection.Vect, 0f),
                GetLengthAttribute("width", LengthDirection.Hori, 0f), GetLengthAttribute("height", LengthDirection.Vect, 0f));
        }

        private GraphicsPath BuildPath()
        {
            GraphicsPath result = new GraphicsPath();
            RectangleF bounds = GetBounds();
            if (bounds.Width <= 0f || bounds.Height <= 0f)
            {
                return result;
            }
            float rx;
            float ry;
            GetRadii(bounds, out rx, out ry);
            if (rx <= 0f || ry <= 0f)
            {
                result.AddRectangle(bounds);
                return result;
            }
            float w = rx * 2f;
            float h = ry * 2f;
            result.AddArc(bounds.Left, bounds.Top, w, h, 180f, 90f);
            result.AddArc(bounds.Right - w, bounds.Top, w, h, 270f, 90f);
            result.AddArc(bounds.Right - w, bounds.Bottom - h, w, h, 0f, 90f);
            result.AddArc(bounds.Left, bounds.Bottom - h, w, h, 90f, 90f);
            result.CloseFigure();
            return result;
        }

        /// <summary>
        /// The viewport of a text block the shape holds: the shape's bounding box.
        /// </summary>
        EldaLix.SVG.Interface.DataType.ScaledViewport ViewportElements.IViewportElement.Viewport
        {
            get { return new EldaLix.SVG.Interface.DataType.ScaledViewport(GetBBox(), 0f); }
        }
    }
}
