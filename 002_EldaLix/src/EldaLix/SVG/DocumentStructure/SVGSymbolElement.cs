using EldaLix.SVG.Document;

namespace EldaLix.SVG.DocumentStructure
{
    /// <summary>
    /// The symbol element: a template that is drawn only where a use element names it.
    /// </summary>
    public class SVGSymbolElement : SVGElement
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "symbol";

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        public SVGSymbolElement(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }
    }
}
