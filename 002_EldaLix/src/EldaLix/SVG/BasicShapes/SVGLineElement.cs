using System.Drawing;
using System.Drawing.Drawing2D;
using Drawing;
using EldaLix.SVG.DataType;
using EldaLix.SVG.Document;

namespace EldaLix.SVG.BasicShapes
{
    /// <summary>
    /// The line element.
    /// </summary>
    public class SVGLineElement : SVGTransformableElement, IPathProvider
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "line";

        private GraphicsPath path;

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        public SVGLineElement(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        /// <summary>
        /// The x1 attribute.
        /// </summary>
        public SVGLength X1
        {
            get { return new SVGLength(GetAttribute("x1"), this, LengthDirection.Hori); }
        }

        /// <summary>
        /// The y1 attribute.
        /// </summary>
        public SVGLength Y1
        {
            get { return new SVGLength(GetAttribute("y1"), this, LengthDirection.Vect); }
        }

        /// <summary>
        /// The x2 attribute.
        /// </summary>
        public SVGLength X2
        {
            get { return new SVGLength(GetAttribute("x2"), this, LengthDirection.Hori); }
        }

        /// <summary>
        /// The y2 attribute.
        /// </summary>
        public SVGLength Y2
        {
            get { return new SVGLength(GetAttribute("y2"), this, LengthDirection.Vect); }
        }

        internal override void SetSVGAttribute(string attributeName, string attributeValue)
        {
            path = null;
            base.SetSVGAttribute(attributeName, attributeValue);
        }

        /// <summary>
        /// The line as a path in its own coordinates.
        /// </summary>
        public GraphicsPath GPath
        {
            get
            {
                if (path == null)
                {
                    PointF[] ends = GetAnchors();
                    path = new GraphicsPath();
                    path.AddLine(ends[0], ends[1]);
                }
                return path;
            }
        }

        /// <summary>
        /// The handles: both ends.
        /// </summary>
        public override PointF[] GetAnchors()
        {
            return new PointF[]
            {
                new PointF(GetLengthAttribute("x1", LengthDirection.Hori, 0f), GetLengthAttribute("y1", LengthDirection.Vect, 0f)),
                new PointF(GetLengthAttribute("x2", LengthDirection.Hori, 0f), GetLengthAttribute("y2", LengthDirection.Vect, 0f))
            };
        }
    }
}
