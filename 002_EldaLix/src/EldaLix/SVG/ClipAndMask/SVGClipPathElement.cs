using System.Drawing;
using System.Drawing.Drawing2D;
using EldaLix.SVG.DataType;
using EldaLix.SVG.Document;

namespace EldaLix.SVG.ClipAndMask
{
    /// <summary>
    /// The clipPath element: the outlines of its children limit where the elements that name it
    /// in their clip-path are drawn.
    /// </summary>
    public class SVGClipPathElement : SVGElement
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "clipPath";

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        public SVGClipPathElement(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        /// <summary>
        /// A new path of the clip region in the coordinates of the clipped element: the outlines
        /// of the children, each moved by its own transform, then by the clip path's transform,
        /// and, for objectBoundingBox clipPathUnits, fitted onto <paramref name="elementBox"/>,
        /// the clipped element's bounding box.
        /// </summary>
        internal GraphicsPath GetClipPath(RectangleF elementBox)
        {
            GraphicsPath result = GetChildOutlines();
            result.FillMode = FillMode.Winding;
            using (Matrix own = new SVGTransformList(GetAttribute("transform")).FinalMatrix.GetGDIMatrix())
            {
                if (GetAttribute("clipPathUnits").Trim() == "objectBoundingBox")
                {
                    using (Matrix box = new Matrix(elementBox.Width, 0f, 0f, elementBox.Height, elementBox.X, elementBox.Y))
                    {
                        own.Multiply(box, MatrixOrder.Append);
                    }
                }
                result.Transform(own);
            }
            return result;
        }
    }
}
