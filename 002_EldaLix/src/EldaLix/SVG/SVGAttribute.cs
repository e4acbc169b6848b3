using System.Xml;
using EldaLix.SVG.Document;

namespace EldaLix.SVG
{
    /// <summary>
    /// An attribute of an SVG document; the document creates every attribute as one, so that
    /// its changes can be told from other nodes'.
    /// </summary>
    public class SVGAttribute : XmlAttribute
    {
        /// <summary>
        /// Creates an attribute; only the document creates attributes.
        /// </summary>
        public SVGAttribute(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }
    }
}
