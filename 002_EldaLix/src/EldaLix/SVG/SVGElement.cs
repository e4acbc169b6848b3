using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using Drawing;
using EldaLix.SVG.BasicShapes;
using EldaLix.SVG.Document;
using EldaLix.SVG.Interface;
using EldaLix.SVG.Interface.DataType;
using EldaLix.SVG.Text;

namespace EldaLix.SVG
{
    /// <summary>
    /// An element of an SVG document. Every element the document creates derives from it; an
    /// element whose tag has no class of its own is a plain SVGElement.
    /// </summary>
    public partial class SVGElement : XmlElement, ISVGElement
    {
        /// <summary>
        /// The element's application data, kept with the element and never written to the
        /// document.
        /// </summary>
        private object tag;

        /// <summary>
        /// Creates an element; only the document creates elements.
        /// </summary>
        public SVGElement(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        #region Tree
        /// <summary>
        /// The document this element belongs to.
        /// </summary>
        public new SVGDocument OwnerDocument
        {
            get { return base.OwnerDocument as SVGDocument; }
        }

        /// <summary>
        /// The value of the id attribute.
        /// </summary>
        public string ID
        {
            get { return GetAttribute("id"); }
            set { SetAttribute("id", value); }
        }

        /// <summary>
        /// Application data of the element.
        /// </summary>
        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        /// <summary>
        /// The parent node when it is an element of the document, otherwise null.
        /// </summary>
        public SVGElement ParentElement
        {
            get { return ParentNode as SVGElement; }
        }

        /// <summary>
        /// The first child that is an element, skipping text and comments.
        /// </summary>
        public SVGElement FirstChildElement
        {
            get
            {
                for (XmlNode node = FirstChild; node != null; node = node.NextSibling)
                {
                    if (node is SVGElement)
                    {
                        return (SVGElement)node;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The next sibling that is an element.
        /// </summary>
        public SVGElement NextElement
        {
            get
            {
                for (XmlNode node = NextSibling; node != null; node = node.NextSibling)
                {
                    if (node is SVGElement)
                    {
                        return (SVGElement)node;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The previous sibling that is an element.
        /// </summary>
        public XmlNode PreviousElement
        {
            get
            {
                for (XmlNode node = PreviousSibling; node != null; node = node.PreviousSibling)
                {
                    if (node is SVGElement)
                    {
                        return node;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The nearest enclosing svg element, or null for an element outside any: the viewport
        /// that percentages of the element's lengths refer to.
        /// </summary>
        public ISVGElement ViewPortElement
        {
            get
            {
                for (XmlNode node = ParentNode; node != null; node = node.ParentNode)
                {
                    if (node is DocumentStructure.SVGSVGElement)
                    {
                        return (ISVGElement)node;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Whether the element stands in the document's tree, so that it is drawn with its
        /// ancestors. A detached element, or one under a detached subtree, is not active.
        /// </summary>
        public bool IsActive
        {
            get
            {
                XmlNode node = this;
                while (node.ParentNode != null)
                {
                    node = node.ParentNode;
                }
                return node is XmlDocument;
            }
        }
        #endregion

        #region Attributes
        /// <summary>
        /// The element's reference: its xlink:href, or a plain href.
        /// </summary>
        internal string Href
        {
            get
            {
                string href = GetAttribute("href", SVGDocument.XlinkNamespaceUri);
                if (href.Length == 0)
                {
                    href = GetAttribute("href");
                }
                return href;
            }
        }

        /// <summary>
        /// Called by the document when an attribute of this element is set, changed or removed
        /// (removal passes an empty value).
        /// </summary>
        public void OnAttributeValueChanged(string attributeName, string attributeValue)
        {
            SetSVGAttribute(attributeName, attributeValue);
            InvalidateOutlines();
            NotifyChanged();
        }

        /// <summary>
        /// Tells the document that the element changed, so the canvas draws it again: at once,
        /// or at the end of the action in progress. The enclosing group is told as well, since
        /// its area holds where the element stood before the change.
        /// </summary>
        internal void NotifyChanged()
        {
            SVGDocument document = OwnerDocument;
            if (document == null || !IsActive)
            {
                return;
            }
            bool immediate = !document.IsMuted();
            document.QueueOrNotify(this, immediate);
            DocumentStructure.SVGGElement group = ParentNode as DocumentStructure.SVGGElement;
            if (group != null && group != document.DocumentElement)
            {
                document.QueueOrNotify(group, immediate);
            }
        }

        /// <summary>
        /// Marks the cached outlines of this element's groups, itself included, for rebuilding.
        /// </summary>
        internal void InvalidateOutlines()
        {
            for (XmlNode node = this; node != null; node = node.ParentNode)
            {
                DocumentStructure.SVGGElement group = node as DocumentStructure.SVGGElement;
                if (group != null)
                {
                    group.m_rebuildaltGraphicspath = true;
                }
            }
        }

        /// <summary>
        /// Brings the element's typed state in line with a changed attribute. Elements that keep
        /// typed values override it and call the base.
        /// </summary>
        internal virtual void SetSVGAttribute(string attributeName, string attributeValue)
        {
        }

        /// <summary>
        /// What a change of the named attribute affects.
        /// </summary>
        internal virtual AttributeChangeFlags AttributeChangeTest(string attributeName)
        {
            return AttributeChangeFlags.None;
        }

        /// <summary>
        /// Sets an attribute as an edit of the document.
        /// </summary>
        public void SetSvgAttribute(string name, string value)
        {
            SetAttribute(name, value);
        }

        /// <summary>
        /// Removes an attribute as an edit of the document.
        /// </summary>
        public void RemoveSvgAttribute(string name)
        {
            RemoveAttribute(name);
        }

        /// <summary>
        /// Sets an attribute directly on the node.
        /// </summary>
        public void InternalSetAttribute(string name, string value)
        {
            base.SetAttribute(name, value);
        }

        /// <summary>
        /// Sets a namespaced attribute directly on the node.
        /// </summary>
        public void InternalSetAttributeNS(string localName, string namespaceUri, string value)
        {
            base.SetAttribute(localName, namespaceUri, value);
        }

        /// <summary>
        /// Removes an attribute directly from the node.
        /// </summary>
        public void InternalRemoveAttribute(string name)
        {
            base.RemoveAttribute(name);
        }

        /// <summary>
        /// Sets an attribute; the undo history replays changes through it.
        /// </summary>
        public void WriteAttribute(string name, string value)
        {
            SetAttribute(name, value);
        }

        /// <summary>
        /// Removes an attribute; the undo history replays changes through it.
        /// </summary>
        public void DeleteAttribute(string name)
        {
            RemoveAttribute(name);
        }

        /// <summary>
        /// Sets a style attribute on the element, and on the elements of a container, where the
        /// element's tag is one of <paramref name="elementNames"/>. A value equal to
        /// <paramref name="defaultValue"/> removes the attribute, so the default applies again.
        /// Returns whether any element changed.
        /// </summary>
        public static bool SetStyleAttribute(SVGElement element, string defaultValue, string attributeName, string attributeValue, ArrayList elementNames, Graphics graphics)
        {
            if (element == null)
            {
                return false;
            }
            bool changed = false;
            if (element is ContainerElement)
            {
                foreach (SVGElement child in ((ContainerElement)element).ChildElements.ToArray())
                {
                    changed = SetStyleAttribute(child, defaultValue, attributeName, attributeValue, elementNames, graphics) || changed;
                }
            }
            if (elementNames != null && !elementNames.Contains(element.LocalName))
            {
                return changed;
            }
            if (attributeValue == null || attributeValue == defaultValue)
            {
                if (element.HasAttribute(attributeName))
                {
                    element.RemoveAttribute(attributeName);
                    changed = true;
                }
            }
            else if (element.GetAttribute(attributeName) != attributeValue)
            {
                element.SetAttribute(attributeName, attributeValue);
                changed = true;
            }
            return changed;
        }
        #endregion

        #region Children
        /// <summary>
        /// The outlines of the drawn children, each moved by its own transform, in this
        /// element's coordinates.
        /// </summary>
        internal GraphicsPath GetChildOutlines()
        {
            GraphicsPath result = new GraphicsPath();
            for (XmlNode node = FirstChild; node != null; node = node.NextSibling)
            {
                IPathProvider provider = node as IPathProvider;
                SVGTransformableElement child = node as SVGTransformableElement;
                if (provider == null || child == null || provider.GPath == null || provider.GPath.PointCount == 0)
                {
                    continue;
                }
                using (GraphicsPath childPath = (GraphicsPath)provider.GPath.Clone())
                using (Matrix matrix = child.GetTransformMatrix())
                {
                    childPath.Transform(matrix);
                    result.AddPath(childPath, false);
                }
            }
            return result;
        }

        public override XmlNode AppendChild(XmlNode newChild)
        {
            XmlNode result = base.AppendChild(newChild);
            InvalidateOutlines();
            return result;
        }

        public override XmlNode PrependChild(XmlNode newChild)
        {
            XmlNode result = base.PrependChild(newChild);
            InvalidateOutlines();
            return result;
        }

        public override XmlNode InsertBefore(XmlNode newChild, XmlNode refChild)
        {
            XmlNode result = base.InsertBefore(newChild, refChild);
            InvalidateOutlines();
            return result;
        }

        public override XmlNode InsertAfter(XmlNode newChild, XmlNode refChild)
        {
            XmlNode result = base.InsertAfter(newChild, refChild);
            InvalidateOutlines();
            return result;
        }

        public override XmlNode RemoveChild(XmlNode oldChild)
        {
            XmlNode result = base.RemoveChild(oldChild);
            InvalidateOutlines();
            return result;
        }

        public override XmlNode ReplaceChild(XmlNode newChild, XmlNode oldChild)
        {
            XmlNode result = base.ReplaceChild(newChild, oldChild);
            InvalidateOutlines();
            return result;
        }

        public override void RemoveAll()
        {
            base.RemoveAll();
            InvalidateOutlines();
        }

        /// <summary>
        /// Appends a child directly to the node.
        /// </summary>
        public XmlNode InternalAppendChild(XmlLinkedNode node)
        {
            return AppendChild(node);
        }

        /// <summary>
        /// Inserts a child directly at the start of the node's children.
        /// </summary>
        public SVGElement InternalPrependChild(XmlLinkedNode node)
        {
            return PrependChild(node) as SVGElement;
        }

        /// <summary>
        /// Inserts an element directly before one of this node's children.
        /// </summary>
        public void InternalInsertBefore(SVGElement element, SVGTransformableElement reference)
        {
            InsertBefore(element, reference);
        }

        /// <summary>
        /// Inserts a text node directly after one of this node's children.
        /// </summary>
        public void InternalInsertAfter(XmlText text, SVGElement reference)
        {
            InsertAfter(text, reference);
        }

        /// <summary>
        /// Appends a child.
        /// </summary>
        public SVGElement AppendNode(XmlNode node)
        {
            return AppendChild(node) as SVGElement;
        }

        /// <summary>
        /// Inserts a child before <paramref name="next"/>.
        /// </summary>
        public void InsertNodeBefore(XmlNode node, XmlNode next)
        {
            InsertBefore(node, next);
        }

        /// <summary>
        /// Inserts a child after <paramref name="previous"/>.
        /// </summary>
        public void InsertNodeAfter(XmlNode node, XmlNode previous)
        {
            InsertAfter(node, previous);
        }

        /// <summary>
        /// Removes a child.
        /// </summary>
        public void RemoveNode(XmlNode node)
        {
            RemoveChild(node);
        }

        /// <summary>
        /// Appends a child node.
        /// </summary>
        public SVGTSpanElement AppendChildNode(XmlLinkedNode node)
        {
            return AppendChild(node) as SVGTSpanElement;
        }

        /// <summary>
        /// Inserts a child node at the start of the children.
        /// </summary>
        public void PrependChildNode(XmlLinkedNode node)
        {
            PrependChild(node);
        }

        /// <summary>
        /// Inserts an element at the start of the children.
        /// </summary>
        public SVGElement PrependChild(SVGElement element)
        {
            return PrependChild((XmlNode)element) as SVGElement;
        }

        /// <summary>
        /// Inserts a text node after one of the children.
        /// </summary>
        public void InsertChildNodeAfter(XmlText text, SVGElement reference)
        {
            InsertAfter(text, reference);
        }

        /// <summary>
        /// Inserts a span before <paramref name="next"/>, or appends it when there is none.
        /// </summary>
        public SVGTSpanElement InsertChildBefore(SVGTSpanElement span, XmlNode next)
        {
            return InsertBefore(span, next) as SVGTSpanElement;
        }

        /// <summary>
        /// Removes a child element.
        /// </summary>
        public void RemoveChild(SVGElement element)
        {
            RemoveChild((XmlNode)element);
        }

        /// <summary>
        /// Removes a child node.
        /// </summary>
        public void RemoveChildNode(XmlNode node)
        {
            RemoveChild(node);
        }

        /// <summary>
        /// Puts <paramref name="element"/> where the connector <paramref name="connection"/>
        /// stands.
        /// </summary>
        public void ReplaceChildElement(SVGElement element, SVGConnectionElement connection)
        {
            ReplaceChild(element, connection);
        }
        #endregion
    }
}
