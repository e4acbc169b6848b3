using System.Xml;
using EldaLix.SVG;
using EldaLix.SVG.Interface;

namespace Containers
{
    /// <summary>
    /// Keeps the child element lists of containers in step with the XML tree.
    /// </summary>
    public static class ContainerHelper
    {
        /// <summary>
        /// Puts an element that was just inserted under a container into the container's child
        /// list, at the place it has among the container's child elements in the tree: before the
        /// first following sibling element that the list holds, or at the end. An element the
        /// list already holds is left where it is.
        /// </summary>
        /// <param name="container">The container the element was inserted into.</param>
        /// <param name="child">The inserted element.</param>
        public static void AddChild(ContainerElement container, ISVGElement child)
        {
            SVGElement element = child as SVGElement;
            if (container == null || element == null)
            {
                return;
            }

            SVGElementCollection children = container.ChildElements;
            if (children == null || children.Contains(element))
            {
                return;
            }

            for (XmlNode node = element.NextSibling; node != null; node = node.NextSibling)
            {
                SVGElement next = node as SVGElement;
                if (next == null)
                {
                    continue;
                }
                int index = children.IndexOf(next);
                if (index >= 0)
                {
                    children.InsertRange(index, new SVGElementCollection(new SVGElement[] { element }));
                    return;
                }
            }
            children.Add(element);
        }
    }
}
