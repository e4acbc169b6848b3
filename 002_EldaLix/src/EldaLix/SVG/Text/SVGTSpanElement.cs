namespace EldaLix.SVG.Text
{
    /// <summary>
    /// The tspan element: a part of a text with its own position lists and style. A text editor
    /// starts a new line with a span that carries x and dy.
    /// </summary>
    public partial class SVGTSpanElement : SVGTextContentElement
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "tspan";

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        public SVGTSpanElement(string prefix, string localName, string ns, Document.SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }
    }
}
