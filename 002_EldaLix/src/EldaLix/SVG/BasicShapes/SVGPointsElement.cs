using System.Drawing;
using System.Drawing.Drawing2D;
using Drawing;
using EldaLix.SVG.DataType;
using EldaLix.SVG.Document;

namespace EldaLix.SVG.BasicShapes
{
    /// <summary>
    /// An element drawn through the list of points in its points attribute: the base of the
    /// polyline and polygon elements.
    /// </summary>
    public abstract class SVGPointsElement : SVGTransformableElement, IPathProvider, ViewportElements.IViewportElement
    {
        private SVGPointList points;
        private GraphicsPath path;

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        protected SVGPointsElement(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        /// <summary>
        /// Whether the last point joins the first.
        /// </summary>
        protected abstract bool IsClosed { get; }

        /// <summary>
        /// The points attribute, parsed.
        /// </summary>
        public SVGPointList Points
        {
            get
            {
                if (points == null)
                {
                    points = new SVGPointList(GetAttribute("points"));
                }
                return points;
            }
        }

        internal override void SetSVGAttribute(string attributeName, string attributeValue)
        {
            if (attributeName == "points")
            {
                points = null;
            }
            path = null;
            base.SetSVGAttribute(attributeName, attributeValue);
        }

        /// <summary>
        /// The points joined by lines, in the element's own coordinates.
        /// </summary>
        public GraphicsPath GPath
        {
            get
            {
                if (path == null)
                {
                    path = new GraphicsPath();
                    PointF[] gdiPoints = Points.GetGDIPoints();
                    if (gdiPoints.Length > 1)
                    {
                        path.AddLines(gdiPoints);
                        if (IsClosed)
                        {
                            path.CloseFigure();
                        }
                    }
                }
                return path;
            }
        }

        /// <summary>
        /// The handles: the points.
        /// </summary>
        public override PointF[] GetAnchors()
        {
            return Points.GetGDIPoints();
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
