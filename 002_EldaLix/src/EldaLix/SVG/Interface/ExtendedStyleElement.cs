namespace EldaLix.SVG.Interface
{
    /// <summary>
    /// An element whose content is text held in its own text nodes: the text content elements
    /// (text, tspan, tref) and the text block. A text node of the document tells its parent
    /// through <see cref="UpdateText"/> when its value has changed.
    /// </summary>
    public abstract partial class ExtendedStyleElement : SVGTransformableElement
    {
        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        protected ExtendedStyleElement(string prefix, string localName, string ns, Document.SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        /// <summary>
        /// Takes in the new value of one of the element's text nodes: the element's text and the
        /// geometry measured from it are out of date.
        /// </summary>
        public abstract void UpdateText();
    }
}
