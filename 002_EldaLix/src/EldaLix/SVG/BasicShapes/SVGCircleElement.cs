using System.Drawing;
using System.Drawing.Drawing2D;
using Drawing;
using EldaLix.SVG.Document;

namespace EldaLix.SVG.BasicShapes
{
    /// <summary>
    /// The circle element.
    /// </summary>
    public class SVGCircleElement : SVGTransformableElement, IPathProvider, ViewportElements.IViewportElement
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "circle";

        private GraphicsPath path;

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        public SVGCircleElement(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        internal override void SetSVGAttribute(string attributeName, string attributeValue)
        {
            path = null;
            base.SetSVGAttribute(attributeName, attributeValue);
        }

        /// <summary>
        /// The outline of the circle in its own coordinates.
        /// </summary>
        public GraphicsPath GPath
        {
            get
            {
                if (path == null)
                {
                    path = new GraphicsPath();
                    float r = GetLengthAttribute("r", LengthDirection.Viewport, 0f);
                    if (r > 0f)
                    {
                        PointF centre = GetCentre();
                        path.AddEllipse(centre.X - r, centre.Y - r, r * 2f, r * 2f);
                    }
                }
                return path;
            }
        }

        /// <summary>
        /// The handles: the centre and the point on the circle to its right.
        /// </summary>
        public override PointF[] GetAnchors()
        {
            PointF centre = GetCentre();
            float r = GetLengthAttribute("r", LengthDirection.Viewport, 0f);
            return new PointF[] { centre, new PointF(centre.X + r, centre.Y) };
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
