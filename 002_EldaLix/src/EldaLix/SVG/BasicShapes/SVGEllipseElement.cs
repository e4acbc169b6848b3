using System.Drawing;
using System.Drawing.Drawing2D;
using Drawing;
using EldaLix.SVG.Document;

namespace EldaLix.SVG.BasicShapes
{
    /// <summary>
    /// The ellipse element.
    /// </summary>
    public class SVGEllipseElement : SVGTransformableElement, IPathProvider, ViewportElements.IViewportElement
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "ellipse";

        private GraphicsPath path;

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        public SVGEllipseElement(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        internal override void SetSVGAttribute(string attributeName, string attributeValue)
        {
            path = null;
            base.SetSVGAttribute(attributeName, attributeValue);
        }

        /// <summary>
        /// The outline of the ellipse in its own coordinates.
        /// </summary>
        public GraphicsPath GPath
        {
            get
            {
                if (path == null)
                {
                    path = new GraphicsPath();
                    float rx = GetLengthAttribute("rx", LengthDirection.Hori, 0f);
                    float ry = GetLengthAttribute("ry", LengthDirection.Vect, 0f);
                    if (rx > 0f && ry > 0f)
                    {
                        PointF centre = GetCentre();
                        path.AddEllipse(centre.X - rx, centre.Y - ry, rx * 2f, ry * 2f);
                    }
                }
                return path;
            }
        }

        /// <summary>
        /// The handles: the centre, the top end of the y radius and the right end of the x
        /// radius.
        /// </summary>
        public override PointF[] GetAnchors()
        {
            PointF centre = GetCentre();
            float rx = GetLengthAttribute("rx", LengthDirection.Hori, 0f);
            float ry = GetLengthAttribute("ry", LengthDirection.Vect, 0f);
            return new PointF[] { centre, new PointF(centre.X, centre.Y - ry), new PointF(centre.X + rx, centre.Y) };
        }

        private PointF GetCentre()
        {
            return new PointF(GetLengthAttribute("cx", LengthDirection.Hori, 0f), GetLengthAttribute("cy", LengthDirection.Vect, 0f));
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
