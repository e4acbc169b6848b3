using System;
using System.Xml;
using EldaLix.SVG.Interface;

namespace SvgText
{
    /// <summary>
    /// text node that keeps its ExtendedStyleElement parent in sync when its value changes.
    /// </summary>
    class SvgTextNode : XmlText
    {
        #region ** constructor and destructor

        /// <summary>
        /// initialise the class
        /// </summary>
        /// <param name="text">the text content of this node.</param>
        /// <param name="document">the doc instance to which this text node belongs to.</param>
        internal SvgTextNode(String text, EldaLix.SVG.Document.SVGDocument document)
            : base(text, document)
        {
        }
        #endregion

        #region ** properties

        #region Value
        /// <summary>
        /// gets or sets the text content to be this node.
        /// </summary>
        public override String Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                // setting the same value does nothing, so no unregister or change event is raised.
                if (base.Value != value)
                {
                    if (ParentNode is ExtendedStyleElement)
                    {
                        EldaLix.SVG.SVGTransformableElement element = ParentNode as EldaLix.SVG.SVGTransformableElement;
                        if (element != null)
                        {
                            // the element is unregistered before the text changes and registered
                            // again afterwards.
                            element.OwnerDocument.UnregisterElement(element);
                        }
                    }


                    base.Value = value;

                    // if its parent node is an ExtendedStyleElement, update its content and notify the document
                    if (ParentNode is ExtendedStyleElement)
                    {
                        (ParentNode as ExtendedStyleElement).UpdateText();
                        EldaLix.SVG.SVGTransformableElement element = ParentNode as EldaLix.SVG.SVGTransformableElement;
                        // an inactive element is left unregistered and gets no change event.
                        if (element != null && element.IsActive)
                        {
                            element.OwnerDocument.OnElementChanged(new EldaLix.SVG.AttributeChangedEventArgs(element, "__image__text"));
                            element.OwnerDocument.RegisterElement(element);
                        }
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
