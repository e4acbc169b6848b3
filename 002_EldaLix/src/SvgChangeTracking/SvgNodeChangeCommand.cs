/*
 * Records one node change and replays it in both directions. The constructor captures the node,
 * the action, the old and new parents, the neighbouring siblings and the node's current Value, so
 * it must run while the node still sits at that position. Elements are moved in and out of the
 * tree, and on removal so is an element's text node, placed by the recorded siblings. Attributes
 * and text inside attributes are applied through ownerElement's WriteAttribute and
 * DeleteAttribute.
 */
namespace SvgChangeTracking
{
    using System.Xml;
	using EldaLix.SVG;
	using EldaLix.SVG.Document;
	using System;
	
	/// <summary>
	/// Undo or redo record for one XML node change: insert, change or remove, for elements,
	/// attributes, or text inside attributes; a removed text node of an element is put back too.
	/// </summary>
	internal class SvgNodeChangeCommand : SvgUndoRedo.EditBase
	{

		private SVGDocument document;
		private XmlNode node;
		/// <summary>
		/// Attribute-level edits go through this element; when it is null, those branches do
		/// nothing.
		/// </summary>
		private SVGElement ownerElement = null;
		private XmlNodeChangedAction action = XmlNodeChangedAction.Change;
		private XmlNode oldParent = null;
		private XmlNode newParent = null;
		private XmlNode previousSibling = null;
		/// <summary>
		/// Elements record neighbouring elements (NextElement and PreviousElement); other nodes
		/// record raw XML siblings.
		/// </summary>
		private XmlNode nextSibling = null;
		private string newValue = string.Empty;
		private string capturedValue = string.Empty;
		internal System.DateTime timestamp = System.DateTime.MaxValue;

		/// <summary>
		/// changedNode must be non-null, since its siblings and Value are read here.
		/// </summary>
		internal SvgNodeChangeCommand(SVGDocument ownerDocument, XmlNode changedNode, XmlNodeChangedAction changeAction, XmlNode oldParentNode, XmlNode newParentNode, SVGElement element, string value)
		{
			document = ownerDocument;
			node = changedNode;
			action = changeAction;
			ownerElement = element;
			oldParent = oldParentNode;
			newParent = newParentNode;
			if (node is SVGElement)
				nextSibling = (node as SVGElement).NextElement; 
			else
				nextSibling = node.NextSibling;
			if (node is SVGElement)
				previousSibling = (node as SVGElement).PreviousElement;
			else
				previousSibling = node.PreviousSibling;
			newValue = value;
			// For an element, XmlNode.Value is null.
			capturedValue = node.Value;

		}
		internal SVGElement GetOwnerElement()
		{
			return ownerElement;
		}
		public void Redo()
		{
			switch (action)
			{
				case XmlNodeChangedAction.Insert:
					if (node is SVGElement)
					{
						// The anchor order is the next sibling, then the previous sibling, then
						// append. For example, with recorded neighbours A before and C after: if C
						// has left newParent but A remains, the node goes after A. If both have
						// left, it is appended at the end.
						bool isAfterNextSibling = (nextSibling != null);
						if (nextSibling != null)
							isAfterNextSibling = isAfterNextSibling && (nextSibling.ParentNode == newParent);
						bool isBeforeNextSibling = (previousSibling != null);
						if (previousSibling != null)
							isBeforeNextSibling = isBeforeNextSibling && (previousSibling.ParentNode == newParent);
						if (isAfterNextSibling)
							(newParent as SVGElement).InsertNodeBefore(node, nextSibling);
						else
							if (isBeforeNextSibling)
							(newParent as SVGElement).InsertNodeAfter(node, previousSibling);
						else
							(newParent as SVGElement).AppendNode(node);
					}
					else
					{
						if (ownerElement != null)
						{
							// For text inside an attribute, newParent is that attribute, so the
							// attribute it names receives the text; this is checked before the
							// node-is-attribute case.
							if (newParent is XmlAttribute)
							{
								ownerElement.WriteAttribute(newParent.Name, node.Value);
							}
							else if (node is XmlAttribute)
							{
								ownerElement.WriteAttribute(node.Name, node.Value);
							}
						}
					}
					break;
				case XmlNodeChangedAction.Change:
					if (ownerElement != null)
					{
						// Redo writes the value captured at construction, and Undo writes the
						// value passed to the constructor.
						if (node is XmlAttribute)
						{
							ownerElement.WriteAttribute(node.Name, capturedValue);
						}
						else
							if (node is XmlText && newParent is XmlAttribute)
						{
							ownerElement.WriteAttribute(newParent.Name, capturedValue);
						}
					}
					break;
				case XmlNodeChangedAction.Remove:
					// && binds tighter than ||, so this means an element, or a text node whose old
					// parent is an element.
					if (node is SVGElement || node is XmlText && oldParent is SVGElement)
					{
						// The node is removed only when it is still under its recorded old
						// parent, so a repeat Redo does nothing.
						if (node.ParentNode == oldParent)
							(oldParent as SVGElement).RemoveNode(node);
					}
					else
						if (ownerElement != null)
					{
						// Removing text inside an attribute deletes the whole attribute.
						if (oldParent is XmlAttribute)
						{
							ownerElement.DeleteAttribute(oldParent.Name);
						}
						else if (node is XmlAttribute)
						{
							ownerElement.DeleteAttribute(node.Name);
						}
					}
					break;
				default:
					return;
			}
		}
		public void Undo()
		{
			switch (action)
			{
				case XmlNodeChangedAction.Insert:
					// The element is removed only while it still hangs under an SVGElement, so a
					// repeated Undo does nothing. A non-element node with no owner element is
					// detached from an SVGElement parent instead.
					if (node is SVGElement)
					{
						if (node.ParentNode is SVGElement)
							(node.ParentNode as SVGElement).RemoveNode(node);
					}
					else
						if (ownerElement != null)
					{
						if (newParent is XmlAttribute)
						{
							ownerElement.DeleteAttribute(newParent.Name);
						}
						else if (node is XmlAttribute)
						{
							ownerElement.DeleteAttribute(node.Name);
						}
					}
					else
						if (node != null)
						if (node.ParentNode is SVGElement)
						(node.ParentNode as SVGElement).RemoveNode(node);
					break;
				case XmlNodeChangedAction.Change:
					if (ownerElement != null)
					{
						if (node is XmlAttribute)
						{
							ownerElement.WriteAttribute(node.Name, newValue);
						}
						else
							if (node is XmlText && oldParent is XmlAttribute)
						{
							ownerElement.WriteAttribute(oldParent.Name, newValue);
						}
					}
					break;
				case XmlNodeChangedAction.Remove:
					// Undo of a removal reinserts the element, or the text node of an element, using
					// the same anchor rules as Redo of an insert, applied to the old parent.
					if (node is SVGElement || node is XmlText && oldParent is SVGElement)
					{
						// Same anchor order as Redo's insert, checked against oldParent.
						bool isAfterNextSibling = (nextSibling != null);
						if (nextSibling != null)
							isAfterNextSibling = isAfterNextSibling && (nextSibling.ParentNode == oldParent);
						bool isBeforeNextSibling = (previousSibling != null);
						if (previousSibling != null)
							isBeforeNextSibling = isBeforeNextSibling && (previousSibling.ParentNode == oldParent);
						if (isAfterNextSibling)
							(oldParent as SVGElement).InsertNodeBefore(node, nextSibling);
						else
							if (isBeforeNextSibling)
							(oldParent as SVGElement).InsertNodeAfter(node, previousSibling);
						else
							(oldParent as SVGElement).AppendNode(node);
					}
					else
					{
						// Restores the attribute from node.Value as read now; for text inside an
						// attribute, the attribute named by oldParent is written.
						if (ownerElement != null)
						{
							if (oldParent is XmlAttribute)
							{
								ownerElement.WriteAttribute(oldParent.Name, node.Value);
							}
							else if (node is XmlAttribute)
							{
								ownerElement.WriteAttribute(node.Name, node.Value);
							}
						}
					}
					break;
				default:
					return;
			}
		}
}
}
