/*
 * Editing commands for an SVG drawing control: ungrouping, reordering elements among their
 * siblings, clipboard copy, cut and paste, undo and redo, select all or none, and alignment, all
 * working on the control's svgDocument. The public entry points Paste, UpdateElementsLayer and
 * Align run their work through svgDocument.DoAction with true, while Copy passes false. The
 * private workers check ExecuteBehaviorPresent and first give the active tool a chance to act or
 * reset. They save the document's recording flag, edit the XML tree, then restore the flag and
 * commit undo records. Copy and paste share a clipboard format named by
 * StringTable.GetLiteral(2428), and paste also fills the clipboardElements field.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;
using System.Xml;
using EldaLix.SVG;
using EldaLix.SVG.DocumentStructure;
using EldaLix.SVG.Document;
using System.Collections;
using EldaLix.SVG.BasicShapes;
using EldaLix.SVG.Interface;
using EldaLix.SVG.Interface.DataType;
using ConnectionTools;
using Modes;
using Drawing;
using Resources2;

namespace EldaLix.Forms
{
    /// <summary>
    /// Displays SVG graphics
    /// </summary>
    public partial class VectorControl : ScrollableControl
    {
        #region Methods

        /// <summary>
        /// Replaces the single selected group with its children, placed in the group's parent at
        /// the group's position. The group's final transform is folded into each child, and group
        /// attributes the child lacks are copied onto it. The ungrouped children become the new
        /// selection.
        /// </summary>
        private void UngroupSelected()
        {
            if (this.ExecuteBehaviorPresent(Behavior.UnGroup))
            {
                // Exactly one element must be selected and it must be a group; otherwise a warning
                // is shown and nothing in the document changes.
                if (svgDocument.GetSelection().Count != 1
                        || !(svgDocument.GetSelection()[0] is SVGGElement))
                {
                    MessageBox.Show(this, SVGConstants.UserSelectOnlyOneGroup, "", MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }
                if (this.ActiveTool != null)
                {
                    this.ActiveTool.Reset();
                }
                var doc = this.svgDocument;
                // The caller's recording setting is saved and recording is turned on, so every
                // remove and insert below is recorded. The setting is restored at the end.
                bool oldUpdateCache = doc.IsRecording();
                doc.SetRecording(true);
                var groupElement = svgDocument.GetSelection()[0] as SVGGElement;
                var cEl = groupElement.ParentElement;
                // Removes text nodes directly after the group. NextSibling is read again after
                // each removal because removing a node changes the group's neighbour. The loop
                // stops at the first non-text node or at the end of the parent.
                XmlNode node = groupElement.NextSibling;
                while (node is XmlText)
                {
                    if (node.ParentNode is SVGElement)
                    {
                        (node.ParentNode as SVGElement).RemoveChild(node);
                    }
                    node = (groupElement).NextSibling;
                }
                // Does the same for text nodes directly before the group.
                node = groupElement.PreviousSibling;
                while (node is XmlText)
                {
                    if (node.ParentNode is SVGElement)
                    {
                        (node.ParentNode as SVGElement).RemoveChild(node);
                    }
                    node = (groupElement).PreviousSibling;
                }
                // With the surrounding text stripped, node is the first non-text sibling after the
                // group, or null when the group is the parent's last child. Every child is
                // inserted in front of this node, so the children keep their order.
                node = groupElement.NextSibling;
                var children = groupElement.ChildElements.Clone();

                SVGElementCollection coll = new SVGElementCollection();

                // The matrix stays empty when the group is not ISVGTransformable. In that case the
                // children's transforms are left alone and no group attributes are copied, because
                // both steps sit inside the same check.
                var matrix = string.Empty;
                if (groupElement is ISVGTransformable)
                {
                    matrix = ((ISVGTransformable)groupElement).Transform.FinalMatrix.ToString();
                }
                for (int i = 0; i < children.Count; i++)
                {
                    var child = children[i];
                    if (matrix.Length>0 && child is ISVGTransformable)
                    {
                        // The group matrix is put in front of the child's own transform list. In
                        // SVG the leftmost transform is the outermost, so the child renders where
                        // it did inside the group. For example, a child with rotate(45) becomes
                        // "<group matrix> rotate(45)". A child with no transform attribute gets
                        // the matrix followed by a trailing space.
                        string transf = child.GetAttribute(SVGConstants.AttTransform).Trim();
                        transf = matrix + " " + transf;
                        child.SetAttribute(SVGConstants.AttTransform, transf);
                        // Every group attribute except id and transform is copied to the child,
                        // but only when the child has no attribute of that name and namespace. A
                        // value the child already has always wins over the group's value.
                        foreach (XmlAttribute attr in groupElement.Attributes)
                        {
                            if (attr.Name != SVGConstants.AttId && attr.Name != SVGConstants.AttTransform)
                            {
                                if (!child.HasAttribute(attr.Name, attr.NamespaceURI))
                                {
                                    child.SetAttribute(attr.LocalName, attr.NamespaceURI, attr.Value);
                                }
                            }
                        }
                        (child as SVGStyleable).UpdateElement();
                    }
                    // When the group was last in its parent, each child is appended and gets a
                    // line-break text node after it, unless text already follows it. Otherwise
                    // each child goes in front of node, which is not a text node after the
                    // stripping above, so each child is followed by a line break.
                    if (node == null)
                    {
                        child = cEl.AppendChild(child) as SVGElement;
                        if (!(child.NextSibling is XmlText))
                        {
                            cEl.InsertAfter(svgDocument.CreateTextNode(SVGConstants.STR_LINE_BREAK), child);
                        }
                    }
                    else
                    {
                        child = cEl.InsertBefore(child, node) as SVGElement;
                        if (!(node is XmlText))
                        {
                            cEl.InsertAfter(svgDocument.CreateTextNode(SVGConstants.STR_LINE_BREAK), child);
                        }
                    }
                    // coll gathers the moved children without duplicates and becomes the selection
                    // once the group is gone.
                    if (!coll.Contains(child))
                    {
                        coll.Add(child);
                    }
                }

                // Text nodes standing right before the group are removed along with it.
                node = groupElement.PreviousSibling;
                while (node is XmlText)
                {
                    cEl.RemoveChild(node);
                    node = (groupElement).PreviousSibling;
                }
                // The group is removed only after all its children have been moved out, so only
                // the empty group element leaves the tree.
                cEl.RemoveChild(groupElement);
                doc.SetSelectionFromCollection(coll);
                // The recording flag is restored first and the undo records are committed
                // afterwards, so the whole ungroup becomes one undo step.
                doc.SetRecording(oldUpdateCache);
                doc.CommitUndoRecords();
            }
        }



        /// <summary>
        /// Runs ApplyElementLayer inside DoAction with true, the same flag Paste and Align pass.
        /// </summary>
        public void UpdateElementsLayer(ElementLayer level)
        {
            this.svgDocument.DoAction(() =>
            {
                this.ApplyElementLayer(level);
            }, true);
            
        }

        /// <summary>
        /// Moves each selected element within its own parent. Top moves it to the end and Bottom to
        /// the start; Up moves it past its next element and Down in front of its previous one. SVG
        /// paints later siblings over earlier ones, so the end of the list is drawn on top.
        /// </summary>
        private void ApplyElementLayer(ElementLayer layer)
        {
            if (this.ExecuteBehaviorPresent(Behavior.AdjustLayer))
            {
                if (this.ActiveTool != null)
                {
                    this.ActiveTool.Reset();
                }
                // A copy of the selection: the document drops each element from its selection
                // while the element is taken out to be moved.
                var selectedElements = svgDocument.GetSelection().Clone();
                var doc = this.svgDocument;
                bool oldCacheUpdate = doc.IsRecording();
                doc.SetRecording(true);
                switch (layer)
                {
                    case ElementLayer.Top:
                        // Goes forward so repeated appends keep the selection's order: for a
                        // selection [A, B], appending A and then B leaves ..., A, B at the end. An
                        // element with no next sibling is already last and is skipped.
                        for (int i = 0; i < selectedElements.Count; i++)
                        {
                            var el = selectedElements[i];
                            var parent = el.ParentNode as SVGElement;
                            if (parent != null && el.NextSibling != null)
                            {
                                parent.RemoveChild(el);
                                el = parent.AppendChild(el) as SVGElement;
                            }
                        }
                        break;
                    case ElementLayer.Bottom:
                        // Goes backward so repeated prepends keep the selection's order:
                        // prepending B and then A leaves A, B, ... at the start. An element with
                        // no previous sibling is skipped.
                        for (int i = selectedElements.Count - 1; i >= 0; i--)
                        {
                            var el = selectedElements[i];
                            var parent = el.ParentNode as SVGElement;
                            if (parent != null && el.PreviousSibling != null)
                            {
                                parent.RemoveChild(el);
                                el = parent.PrependChild(el);
                            }
                        }
                        break;
                    case ElementLayer.Up:
                        // Goes backward so adjacent selected elements all move up. Example with
                        // siblings A, B, C and selection A, B: B moves after C giving A, C, B;
                        // then A moves after its next element C giving C, A, B.
                        for (int i = selectedElements.Count - 1; i >= 0; i--)
                        {
                            var el = selectedElements[i];
                            var parent = el.ParentElement;
                            var nextEl = el.NextElement;
                            if (parent != null && nextEl != null)
                            {
                                parent.RemoveChild(el);
                                parent.InsertAfter(el, nextEl);
                            }
                        }
                        break;
                    case ElementLayer.Down:
                        // Goes forward for the same reason. With siblings A, B, C and selection B,
                        // C: B moves before A giving B, A, C; then C moves before A giving B, C,
                        // A.
                        for (int i = 0; i < selectedElements.Count; i++)
                        {
                            var el = selectedElements[i];
                            var parent = el.ParentElement;
                            var prevEl = el.PreviousElement;
                            if (parent != null && prevEl != null)
                            {
                                parent.RemoveChild(el);
                                parent.InsertBefore(el, prevEl);
                            }
                        }
                        break;
                }
                // Here the undo records are committed before the recording flag is restored. The
                // selection is then rebuilt from the saved list, so the same elements stay
                // selected at their new positions.
                doc.CommitUndoRecords();
                doc.SetRecording(oldCacheUpdate);
                doc.SetSelectionFromCollection(selectedElements);
                // Asks the control to repaint the selection after the reorder.
                this.InvalidateSelection();
            }
        }

        /// <summary>
        /// Copies the selected elements to the clipboard
        /// </summary>
        public void Copy()
        {
            // Copy passes false to DoAction, where the commands that change the document pass
            // true.
            this.svgDocument.DoAction(() =>
            {
                CopyCommand();
            }, false);
        }

        /// <summary>
        /// Builds a clipboard fragment: a childless clone of the root svg element holding clones of
        /// the selected elements, each shifted by 20 units. It also holds a defs element for
        /// referenced use targets and markers. The fragment's OuterXml is stored on the clipboard
        /// under the shared format name.
        /// </summary>
        private void CopySelected()
        {
            if (this.ExecuteBehaviorPresent(Behavior.Copy))
            {
                if (this.ActiveTool != null)
                {
                    // The active tool gets Ctrl+C first; when it reports the key as handled,
                    // nothing is copied.
                    if (this.ActiveTool.ProcessDialogKey(System.Windows.Forms.Keys.C | Keys.Control))
                    {
                        return;
                    }
                    this.ActiveTool.ResetState();
                }
                
                var doc = this.svgDocument;
                // isRendering is set for the duration of the copy and restored at the end, whether
                // or not anything was selected.
                bool oldCacheUpdate = doc.isRendering;
                doc.isRendering = true;

                var selectedElements = this.GetDocument().GetSelection();
                if (selectedElements.Count > 0)
                {
                    var doc2 = this.GetDocument();
                    bool oldUpdateCache = doc2.IsRecording();
                    // Recording is off while the fragment is built. The clones share the owner
                    // document but are placed under the detached root copy, not in the document
                    // tree.
                    doc2.SetRecording(false);
                    // CloneNode(false) copies the root element with its attributes but without
                    // children, so only the selected elements end up inside it.
                    var copy = (SVGElement)(this.GetDocument().RootElement.CloneNode(false));
                    SVGElement defs = null;
                    for (int i = 0; i < selectedElements.Count; i++)
                    {
                        var el = selectedElements[i];
                        var cEl = copy.AppendChild((XmlElement)el.Clone()) as XmlElement;
                        // A connector is offset by moving both endpoints by 20 in x and in y, for
                        // example X1 of 100 becomes "120". Invariant culture keeps '.' as the
                        // decimal separator whatever the user's locale.
                        if (cEl is SVGConnectionElement)
                        {
                            var cel = cEl as SVGConnectionElement;
                            float val = cel.X1.Value;
                            cel.SetAttribute(SVGConstants.AttX1, (val + 20).ToString(CultureInfo.InvariantCulture));
                            val = cel.Y1.Value;
                            cel.SetAttribute(SVGConstants.AttY1, (val + 20).ToString(CultureInfo.InvariantCulture));
                            val = cel.X2.Value;
                            cel.SetAttribute(SVGConstants.AttX2, (val + 20).ToString(CultureInfo.InvariantCulture));
                            val = cel.Y2.Value;
                            cel.SetAttribute(SVGConstants.AttY2, (val + 20).ToString(CultureInfo.InvariantCulture));
                        }
                        else if (cEl is SVGTransformableElement)
                        {
                            (cEl as SVGElement).SetAttribute(SVGConstants.AttTransform,
                                string.Format("translate(20,20) {0}", cEl.GetAttribute(SVGConstants.AttTransform)));
                        }
                        // For a use element, the element it instances is cloned into defs so the
                        // fragment can stand alone. defs is created only when first needed. A
                        // target with an empty id is skipped, and so is one whose id defs already
                        // holds.
                        if (el is SVGUseElement)
                        {
                            var tempEl = (el as SVGUseElement).InstanceRoot.CorrespondingElement;
                            if (tempEl != null)
                            {
                                if (defs == null)
                                {
                                    defs = el.OwnerDocument.CreateElement(el.OwnerDocument.Prefix, SVGConstants.TagDefs,
                                        el.OwnerDocument.NamespaceURI) as SVGElement;
                                }
                                if (tempEl.ID.Length>0 && defs.SelectSingleNode(string.Format("//*[@id='{0}']", tempEl.ID)) == null)
                                {
                                    defs.AppendChild(tempEl.Clone());
                                }
                            }
                        }
                        // Start and end markers that are attached to a parent are cloned into
                        // defs. Unlike use targets, no id check is made, so a marker is added once
                        // for every copied element that references it.
                        if (el is SVGTransformableElement)
                        {
                            var transf = el as SVGTransformableElement;
                            if (transf.MarkerStart != null && transf.MarkerStart.ParentNode != null)
                            {
                                if (defs == null)
                                {
                                    defs = el.OwnerDocument.CreateElement(el.OwnerDocument.Prefix, SVGConstants.TagDefs,
                                        el.OwnerDocument.NamespaceURI) as SVGElement;
                                }
                                defs.AppendChild(transf.MarkerStart.Clone());
                            }
                            if (transf.MarkerEnd != null && transf.MarkerEnd.ParentNode != null)
                            {
                                if (defs == null)
                                {
                                    defs = el.OwnerDocument.CreateElement(el.OwnerDocument.Prefix, SVGConstants.TagDefs,
                                        el.OwnerDocument.NamespaceURI) as SVGElement;
                                }
                                defs.AppendChild(transf.MarkerEnd.Clone());
                            }
                        }
                    }
                    // defs is put first in the fragment; paste looks it up as a child of the
                    // fragment's root.
                    if (defs != null)
                    {
                        copy.PrependChild(defs);
                    }
                    doc2.SetRecording(oldUpdateCache);
                    // The same format name is checked by PasteFromClipboard, which only accepts
                    // data stored under it.
                    DataObject dataObject = new DataObject(StringTable.GetLiteral(2428), copy.OuterXml);
                    Clipboard.SetDataObject(dataObject);
                }
                doc.isRendering = oldCacheUpdate;
            }
        }

        /// <summary>
        /// Paste the copied elements to this control
        /// </summary>
        public void Paste()
        {
            this.svgDocument.DoAction(() =>
            {
                PasteCommand();
            }, true);
        }

        /// <summary>
        /// Parses the clipboard fragment into a separate document and gives connected elements
        /// fresh ids, rewriting the connectors to match. It then merges the fragment's definitions
        /// into this document and imports each top-level child. Finally the imported elements
        /// become the selection.
        /// </summary>
        private void PasteFromClipboard()
        {
            if (this.ExecuteBehaviorPresent(Behavior.Paste))
            {
                if (this.ActiveTool != null)
                {
                    // The active tool gets Ctrl+V first and can take over the paste.
                    if (this.ActiveTool.ProcessDialogKey(System.Windows.Forms.Keys.V | Keys.Control))
                    {
                        return;
                    }
                    this.ActiveTool.Reset();
                }

                // Nothing is pasted into a document that fails IsValid.
                if (!this.svgDocument.IsValid())
                {
                    return;
                }

                IDataObject iData = Clipboard.GetDataObject();
                try
                {
                    // Only data stored under the private format is pasted; other clipboard content
                    // is not.
                    if (iData.GetDataPresent(StringTable.GetLiteral(2428)))
                    {
                        string clipString = iData.GetData(StringTable.GetLiteral(2428)).ToString();
                        if (clipString.Length > 0)
                        {

                            if (this.ActiveTool != null)
                            {
                                this.ActiveTool.Reset();
                            }
                            var doc = this.GetDocument();
                            bool oldupdate = doc.IsRecording();
                            // Parsing and id remapping run with recording off. Recording is turned
                            // on only at the defs merge, so the undo records cover just what
                            // enters this document.
                            doc.SetRecording(false);
                            var ele = DocumentFactory.CreateDocument();
                            // With XmlResolver null the parser resolves no external resources
                            // while loading the clipboard text.
                            ele.XmlResolver = null;
                            ele.LoadXml(SVGConstants.STR_XML_INTRO + clipString);
                            var svg = ele.RootElement;
                            if (svg == null)
                            {
                                return;
                            }
                            // Each connector's from and to references are resolved inside the
                            // pasted fragment. Trim is used only to test for emptiness. The first
                            // character is then dropped and the value is cut at a single quote
                            // found after index 0; for example "#a1" becomes "a1".
                            XmlNodeList connections = svg.GetElementsByTagName(SVGConstants.TagConnector);
                            Hashtable changes = new Hashtable();
                            for (int i = 0; i < connections.Count; i++)
                            {
                                var cel = connections[i] as SVGConnectionElement;
                                if (cel != null)
                                {
                                    var from = cel.GetAttribute(SVGConstants.AttConnectorFrom);
                                    SVGElement el1 = null;
                                    string el1Id = string.Empty;
                                    SVGElement el2 = null;
                                    string el2Id = string.Empty;
                                    if (from.Trim().Length > 0)
                                    {
                                        from = from.Substring(1);
                                        int test = from.IndexOf(SVGConstants.STR_SINGLE_QUOTE);
                                        if (test > 0)
                                        {
                                            from = from.Substring(0, test);
                                        }
                                        el1 = svg.SelectSingleNode(SVGConstants.STR_ELEMENT_BY_ID_BEFORE + from + SVGConstants.STR_ELEMENT_BY_ID_AFTER) as SVGTransformableElement;
                                        if (el1 != null)
                                        {
                                            // Each connected element is recorded once in the
                                            // clipboardElements field, so the entry can be updated
                                            // after import.
                                            if (!this.clipboardElements.Contains(el1))
                                            {
                                                this.clipboardElements.Add(el1);
                                            }
                                            // changes maps each connected element to one new id
                                            // from GenerateUniqueId. An element referenced by
                                            // several connectors reuses its first id instead of
                                            // getting a new one each time.
                                            if (!changes.ContainsKey(el1))
                                            {
                                                el1Id = svgDocument.GenerateUniqueId(el1, this.svgDocument.RootElement, false);
                                                changes[el1] = el1Id;
                                            }
                                            else
                                            {
                                                el1Id = (string)changes[el1];
                                            }
                                        }
                                    }

                                    var to = cel.GetAttribute(SVGConstants.AttConnectorTo);
                                    if (to.Trim().Length > 0)
                                    {
                                        to = to.Substring(1);
                                        int test = to.IndexOf(SVGConstants.STR_SINGLE_QUOTE);
                                        if (test > 0)
                                        {
                                            to = to.Substring(0, test);
                                        }
                                        el2 = svg.SelectSingleNode(SVGConstants.STR_ELEMENT_BY_ID_BEFORE + to + SVGConstants.STR_ELEMENT_BY_ID_AFTER) as SVGTransformableElement;
                                        if (el2 != null)
                                        {
                                            if (!this.clipboardElements.Contains(el2))
                                            {
                                                this.clipboardElements.Add(el2);
                                            }
                                            if (!changes.ContainsKey(el2))
                                            {
                                                el2Id = svgDocument.GenerateUniqueId(el2, this.svgDocument.RootElement, false);
                                                changes[el2] = el2Id;
                                            }
                                            else
                                            {
                                                el2Id = changes[el2].ToString();
                                            }
                                        }

                                    }
                                    // Found ends are written back as "#" plus the new id. An end
                                    // that was empty or not found in the fragment is set to an
                                    // empty string.
                                    if (el1 != null)
                                    {
                                        el1Id = "#" + el1Id;
                                    }
                                    if (el2 != null)
                                    {
                                        el2Id = "#" + el2Id;
                                    }
                                    cel.SetAttribute(SVGConstants.AttConnectorFrom, el1Id);
                                    cel.SetAttribute(SVGConstants.AttConnectorTo, el2Id);
                                }
                            }
                            // New ids are applied only after all connectors are handled. Until
                            // then, later connectors can still find their ends by the old ids in
                            // the fragment.
                            foreach (var tel in changes.Keys)
                            {
                                (tel as SVGElement).SetAttribute(SVGConstants.AttId, changes[tel].ToString());
                            }

                            // Only a defs element that is a direct child of the pasted root is
                            // merged.
                            var defs = svg.SelectSingleNode(SVGConstants.TagDefs) as SVGElement;
                            doc.SetRecording(true);
                            if (defs != null && doc.DocumentElement is SVGElement)
                            {
                                for (int i = 0; i < defs.ChildNodes.Count; i++)
                                {
                                    var el = defs.ChildNodes[i] as SVGElement;
                                    if (el != null)
                                    {
                                        var elid = el.ID;
                                        // A definition is appended only if its id is non-empty and
                                        // no element with that id exists here, so existing
                                        // definitions take precedence over pasted ones.
                                        if (doc.FindElementById(elid) == null && elid.Trim().Length > 0)
                                        {
                                            doc.AppendToDefs(el);
                                        }
                                    }
                                }
                            }
                            List<SVGElement> newelems = new List<SVGElement>();
                            using (var graphics = CreateGraphics())
                            {
                                var children = (svg as ContainerElement).ChildElements;
                                for (int i = 0; i < children.Count; i++)
                                {
                                    var child = children[i];
                                    // A top-level child whose id is already used in this document
                                    // is given a new unique id before import.
                                    if (child.ID.Length > 0 && doc.RootElement.SelectSingleNode(string.Format("//*[@id='{0}']", child.ID)) != null)
                                    {
                                        child.ID = this.svgDocument.GenerateUniqueId(child, doc.RootElement);
                                    }
                                    var el = children[i] as IPathProvider;
                                    // The index is looked up before import because
                                    // ImportAndAppendElement returns a different element. The
                                    // clipboardElements entry and children[i] are then pointed at
                                    // the imported element.
                                    int index = this.clipboardElements.IndexOf(el as SVGElement);
                                    el = this.ImportAndAppendElement(el as SVGElement, false, false) as IPathProvider;
                                    children[i] = el as SVGElement;
                                    if (index >= 0)
                                    {
                                        this.clipboardElements[index] = el as SVGElement;
                                    }
                                    // A child that draws nothing, such as the defs imported
                                    // above, is not imported and does not join the selection.
                                    if (el != null)
                                    {
                                        newelems.Add(el as SVGElement);
                                    }
                                }
                            }
                            // The undo records are committed, the caller's recording flag is
                            // restored, and the imported elements become the selection.
                            doc.CommitUndoRecords();
                            doc.SetRecording(oldupdate);
                            doc.SetSelectionFromArray(newelems.ToArray());
                        }
                    }
                    else
                    {
                        iData.GetDataPresent(DataFormats.Text);
                    }
                }
                catch (Exception err)
                {
                    // Any exception during paste is reported through OnLoadError with its message
                    // and stack trace at Error severity, and is not rethrown.
                    this.svgDocument.OnLoadError(new Messages.ObjectsEventArgs(new object[] { err.Message, err.StackTrace }, Messages.ErrorSeverity.Error));
                }
            }
        }

        /// <summary>
        /// Copy the selected elements to the clipboard and delete them
        /// </summary>
        public void Cut()
        {
            // The active tool gets Ctrl+X first; if it does not handle the key, the tool is reset.
            if (this.ActiveTool != null)
            {
                if (this.ActiveTool.ProcessDialogKey(System.Windows.Forms.Keys.X | Keys.Control))
                {
                    return;
                }
                this.ActiveTool.Reset();
            }
            // Copy runs before DeleteSelection because the copy reads the current selection, which
            // the delete empties. The two run as separate actions.
            this.Copy();
            this.DeleteSelection();
        }

        /// <summary>
        /// Undo the last change
        /// </summary>
        public void Undo()
        {
            // Nothing happens without a document or with an empty undo history. The text edit tool
            // keeps its state across undo, while any other tool is reset.
            if (this.svgDocument != null && svgDocument.HasUndo())
            {
                if (ActiveTool != null && !(ActiveTool is TextEditTool))
                {
                    this.ActiveTool.ResetState();
                }
                this.Document.Undo();
                // After an undo or redo the control is marked as having a hit element and its
                // content is shown.
                this.HasHitElement = true;
                this.SetContentVisible(true);
            }
        }

        /// <summary>
        /// Redo the last change
        /// </summary>
        public void Redo()
        {
            // Same steps as Undo, driven by the redo history.
            if (this.svgDocument != null && svgDocument.HasRedo())
            {
                if (ActiveTool != null && !(ActiveTool is TextEditTool))
                {
                    this.ActiveTool.ResetState();
                }
                this.Document.Redo();
                this.HasHitElement = true;
                this.SetContentVisible(true);
            }
        }

        /// <summary>
        /// Selects all elements in the current graphics
        /// </summary>
        public void SelectAll()
        {
            // The active tool gets Ctrl+A first and can take it over.
            if (this.ActiveTool != null && this.ActiveTool.ProcessDialogKey(System.Windows.Forms.Keys.A | Keys.Control))
            {
                return;
            }
            if (this.ActiveTool != null)
            {
                this.ActiveTool.ProcessDialogKey(System.Windows.Forms.Keys.A | Keys.Control);
            }
            // Document selection runs only when the root element is a ContainerElement.
            var node = this.svgDocument.GetRootElement();
            if (node is ContainerElement)
            {
                // Only the root's direct children are selected, not the elements nested inside
                // groups, and of them only the drawn ones: definitions and style elements cannot
                // be moved, sized or grouped.
                GetDocument().SelectAll();
            }
        }

        public void SelectNone()
        {
            // The active tool gets Escape first and can take it over; otherwise passing null
            // clears the selection.
            if (this.ActiveTool != null && this.ActiveTool.ProcessDialogKey(System.Windows.Forms.Keys.Escape))
            {
                return;
            }
            if (this.ActiveTool != null)
            {
                this.ActiveTool.ProcessDialogKey(System.Windows.Forms.Keys.Escape);
            }
            this.svgDocument.SetSelectionFromArray(null);
        }

        public void ClearUndos()
        {
            // Clears the undo history by calling Rollback on the document.
            this.svgDocument.Rollback();
        }


        public void Align(AlignElementsType align)
        {
            // Runs AlignElements with the requested alignment inside DoAction with true.
            this.svgDocument.DoAction(() =>
            {
                this.AlignElements(align);
            }, true);
        }

        #endregion
    }
}
