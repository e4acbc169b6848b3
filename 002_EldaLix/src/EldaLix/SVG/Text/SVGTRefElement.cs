namespace EldaLix.SVG.Text
{
    /// <summary>
    /// The tref element: a part of a text that refers to the characters of another element.
    /// </summary>
    public partial class SVGTRefElement : SVGTextContentElement
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "tref";

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        public SVGTRefElement(string prefix, string localName, string ns, Document.SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }
    }
}
