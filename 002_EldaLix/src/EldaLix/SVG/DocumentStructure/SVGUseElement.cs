using System.Drawing;
using System.Drawing.Drawing2D;
using Drawing;
using EldaLix.SVG.Document;
using EldaLix.SVG.Interface.DataType;

namespace EldaLix.SVG.DocumentStructure
{
    /// <summary>
    /// The use element: draws the element its href names, moved by its x and y.
    /// </summary>
    public class SVGUseElement : SVGTransformableElement, IPathProvider
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "use";

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        public SVGUseElement(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        /// <summary>
        /// The instance of the referenced element, or null when the href names no element.
        /// </summary>
        public SVGElementInstance InstanceRoot
        {
            get
            {
                string href = Href;
                if (href.Length == 0 || OwnerDocument == null)
                {
                    return null;
                }
                SVGElement referenced = OwnerDocument.FindElementById(href) as SVGElement;
                return referenced != null ? new SVGElementInstance(referenced) : null;
            }
        }

        /// <summary>
        /// The offset the referenced element is drawn at.
        /// </summary>
        internal PointF Offset
        {
            get { return new PointF(GetLengthAttribute("x", LengthDirection.Hori, 0f), GetLengthAttribute("y", LengthDirection.Vect, 0f)); }
        }

        /// <summary>
        /// The referenced element's outline, moved by its transform and the offset.
        /// </summary>
        public GraphicsPath GPath
        {
            get
            {
                GraphicsPath result = new GraphicsPath();
                SVGElementInstance instance = InstanceRoot;
                IPathProvider provider = instance != null ? instance.CorrespondingElement as IPathProvider : null;
                if (provider == null || provider.GPath == null)
                {
                    return result;
                }
                result.AddPath(provider.GPath, false);
                using (Matrix matrix = (instance.CorrespondingElement as SVGTransformableElement).GetTransformMatrix())
                {
                    PointF offset = Offset;
                    matrix.Translate(offset.X, offset.Y, MatrixOrder.Append);
                    result.Transform(matrix);
                }
                return result;
            }
        }
    }
}
