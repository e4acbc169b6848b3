using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

namespace EldaLix.SVG.Document
{
    /// <summary>
    /// Selection, definition and registration services of the document that the canvas, the
    /// tools and the text nodes call.
    /// </summary>
    public partial class SVGDocument
    {
        /// <summary>
        /// Finds the id in a paint reference such as url(#grad1) or url('#grad1').
        /// </summary>
        private static readonly Regex UrlReferenceRegex = new Regex(@"url\(\s*['""]?#([^'""\)\s]+)");

        #region Selection
        /// <summary>
        /// Selects every drawn element directly under the current graphic (shapes, groups, text,
        /// images, connectors). Definitions, style elements and other non-drawn children are left
        /// out, so removing the selection keeps them.
        /// </summary>
        internal void SelectAll()
        {
            ContainerElement container = GetRootElement() as ContainerElement;
            if (container == null)
            {
                SetSelectionFromCollection(null);
                return;
            }

            SVGElementCollection elements = new SVGElementCollection();
            foreach (SVGElement child in container.ChildElements)
            {
                if (child is SVGTransformableElement)
                {
                    elements.Add(child);
                }
            }
            SetSelectionFromCollection(elements);
        }

        /// <summary>
        /// Removes the selected elements from their parents and empties the selection. The root
        /// and elements that are not attached to a parent element are never removed. The removals
        /// are recorded like any other edit, so inside DoAction they form one undo step.
        /// </summary>
        internal void RemoveSelectedElements()
        {
            // The selection is copied first, because each removal also drops the element from the
            // selection.
            SVGElement[] elements = selection.ToArray();
            foreach (SVGElement element in elements)
            {
                if (element != RootElement && element.ParentElement != null)
                {
                    element.ParentElement.RemoveChild(element);
                }
            }
            ClearSelection();
        }
        #endregion

        #region Definitions
        /// <summary>
        /// Brings the definitions in line with the content: every definition (a child of a defs
        /// element that carries an id) that nothing outside the definitions refers to, directly or
        /// through other used definitions, is removed. References are url(#id) values, as in fill,
        /// stroke, marker and clip-path, and href values of the form #id. Definitions without an id
        /// cannot be referred to and are kept. The removals are recorded like any other edit.
        /// </summary>
        internal void RebuildDefs()
        {
            if (DocumentElement == null)
            {
                return;
            }

            List<XmlElement> defsElements = new List<XmlElement>();
            HashSet<string> referenced = new HashSet<string>();
            CollectReferences(DocumentElement, defsElements, referenced);

            Dictionary<string, XmlElement> definitions = new Dictionary<string, XmlElement>();
            foreach (XmlElement defs in defsElements)
            {
                for (XmlNode node = defs.FirstChild; node != null; node = node.NextSibling)
                {
                    XmlElement definition = node as XmlElement;
                    if (definition != null && definition.GetAttribute("id").Trim().Length > 0)
                    {
                        string id = definition.GetAttribute("id").Trim();
                        if (!definitions.ContainsKey(id))
                        {
                            definitions.Add(id, definition);
                        }
                    }
                }
            }

            // A used definition can itself refer to others, as a gradient does through href or a
            // marker through the fill of its content, so the used set grows until nothing new is
            // found.
            HashSet<XmlElement> used = new HashSet<XmlElement>();
            Queue<string> pending = new Queue<string>(referenced);
            while (pending.Count > 0)
            {
                XmlElement definition;
                if (definitions.TryGetValue(pending.Dequeue(), out definition) && used.Add(definition))
                {
                    HashSet<string> inner = new HashSet<string>();
                    CollectReferences(definition, null, inner);
                    foreach (string id in inner)
                    {
                        pending.Enqueue(id);
                    }
                }
            }

            foreach (XmlElement definition in definitions.Values)
            {
                if (!used.Contains(definition) && definition.ParentNode != null)
                {
                    definition.ParentNode.RemoveChild(definition);
                }
            }
        }

        /// <summary>
        /// Collects the ids that the attributes of <paramref name="node"/> and its descendants
        /// refer to. When <paramref name="defsElements"/> is given, defs elements are gathered into
        /// it and their content is not searched.
        /// </summary>
        private static void CollectReferences(XmlElement node, List<XmlElement> defsElements, HashSet<string> ids)
        {
            if (defsElements != null && node.LocalName == "defs")
            {
                defsElements.Add(node);
                return;
            }

            foreach (XmlAttribute attribute in node.Attributes)
            {
                string value = attribute.Value;
                if (attribute.LocalName == "href")
                {
                    string href = value.Trim();
                    if (href.StartsWith("#") && href.Length > 1)
                    {
                        ids.Add(href.Substring(1));
                    }
                }
                foreach (Match match in UrlReferenceRegex.Matches(value))
                {
                    ids.Add(match.Groups[1].Value);
                }
            }

            for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
            {
                XmlElement element = child as XmlElement;
                if (element != null)
                {
                    CollectReferences(element, defsElements, ids);
                }
            }
        }
        #endregion

        #region Tool and renderer checks
        /// <summary>
        /// Whether a tool may work on the document; the tools test it before every action. It is
        /// the document's editing permission, <see cref="AllowsEditing"/>.
        /// </summary>
        /// <returns>True when the document may be edited.</returns>
        internal bool CanToolsEdit()
        {
            return AllowsEditing();
        }

        /// <summary>
        /// Whether the element transforms are already set on the Graphics that the renderers draw
        /// on. The document hands the renderers a Graphics that carries only the view, and every
        /// renderer applies the element and context matrices to its own path, so this is false.
        /// </summary>
        /// <returns>False.</returns>
        internal bool HasGraphicsTransform()
        {
            return false;
        }
        #endregion

        #region Registered elements
        /// <summary>
        /// Adds an element to the registered elements of the document; an element is held once,
        /// and the list is emptied when a document is loaded. A text node takes its element out
        /// before its text changes and registers it again once the element has taken the new
        /// text, if the element is still in the document.
        /// </summary>
        /// <param name="element">The element.</param>
        internal void RegisterElement(SVGTransformableElement element)
        {
            if (element != null && !elementList.Contains(element))
            {
                elementList.Add(element);
            }
        }

        /// <summary>
        /// Takes an element out of the registered elements.
        /// </summary>
        /// <param name="element">The element.</param>
        internal void UnregisterElement(SVGTransformableElement element)
        {
            elementList.Remove(element);
        }
        #endregion
    }
}
