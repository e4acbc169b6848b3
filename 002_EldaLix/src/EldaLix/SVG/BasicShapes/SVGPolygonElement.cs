using EldaLix.SVG.Document;

namespace EldaLix.SVG.BasicShapes
{
    /// <summary>
    /// The polygon element.
    /// </summary>
    public class SVGPolygonElement : SVGPointsElement
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "polygon";

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        public SVGPolygonElement(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        /// <summary>
        /// Whether the last point joins the first.
        /// </summary>
        protected override bool IsClosed
        {
            get { return true; }
        }
    }
}
