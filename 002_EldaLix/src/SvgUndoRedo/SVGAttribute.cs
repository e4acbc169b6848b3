using System.Xml;
using EldaLix.SVG.Document;

namespace SvgUndoRedo
{
    /// <summary>
    /// The attribute node of an SVG document. The document creates every attribute as this type,
    /// which is how its change handler tells attribute changes apart from other node changes.
    /// </summary>
    public class SVGAttribute : XmlAttribute
    {
        /// <summary>
        /// Creates an attribute; only the document creates attributes.
        /// </summary>
        /// <param name="prefix">The namespace prefix.</param>
        /// <param name="localName">The local name.</param>
        /// <param name="namespaceURI">The namespace.</param>
        /// <param name="document">The owning document.</param>
        public SVGAttribute(string prefix, string localName, string namespaceURI, SVGDocument document)
            : base(prefix, localName, namespaceURI, document)
        {
        }
    }
}
