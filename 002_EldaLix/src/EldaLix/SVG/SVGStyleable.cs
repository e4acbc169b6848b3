using System.Xml;
using EldaLix.SVG.Document;
using EldaLix.SVG.Text;

namespace EldaLix.SVG
{
    /// <summary>
    /// An element that takes style: presentation attributes, the style attribute and the rules of
    /// the document's style sheets. Style rules are matched against it.
    /// </summary>
    public partial class SVGStyleable : SVGElement, ReferenceModel.RenderContext
    {
        /// <summary>
        /// Creates a styleable element.
        /// </summary>
        public SVGStyleable(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        /// <summary>
        /// The element a style rule is matched against.
        /// </summary>
        XmlElement ReferenceModel.RenderContext.TargetElement
        {
            get { return this; }
        }

        /// <summary>
        /// How the element takes part in editing: locked elements are neither hit nor selected
        /// by the rubber band. An element is locked by its locked attribute set to true.
        /// </summary>
        public LinkTarget GetElementLink()
        {
            LinkTarget result = LinkTarget.None;
            if (GetAttribute("locked") == "true")
            {
                result |= LinkTarget.Locked;
            }
            return result;
        }

        /// <summary>
        /// Sets an attribute as an edit of the document.
        /// </summary>
        public void SetAttributeValue(string name, string value)
        {
            SetAttribute(name, value);
        }

        /// <summary>
        /// Sets an attribute as an edit of the document.
        /// </summary>
        public void UpdateAttribute(string name, string value)
        {
            SetAttribute(name, value);
        }

        /// <summary>
        /// Takes every attribute again, after attributes were copied onto the element while it
        /// was not told of them.
        /// </summary>
        public void UpdateElement()
        {
            foreach (XmlAttribute attribute in Attributes)
            {
                SetSVGAttribute(attribute.Name, attribute.Value);
            }
        }
    }
}
