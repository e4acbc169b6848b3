using EldaLix.SVG.Document;

namespace EldaLix.SVG.BasicShapes
{
    /// <summary>
    /// The polyline element.
    /// </summary>
    public class SVGPolylineElement : SVGPointsElement
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "polyline";

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        public SVGPolylineElement(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        /// <summary>
        /// Whether the last point joins the first.
        /// </summary>
        protected override bool IsClosed
        {
            get { return false; }
        }
    }
}
