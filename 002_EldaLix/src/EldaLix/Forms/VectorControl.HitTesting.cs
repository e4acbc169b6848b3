/*
 * Serves a vector drawing canvas control. The mouse wheel zooms around the cursor, and a set of
 * elements can be fitted into view by scaling and scrolling. Invalidated rectangles are tracked,
 * and edge strips are repainted when the scroll position changes. Hit testing maps a point against
 * element paths in user space, checking the fill, an extra path and a widened outline according to
 * element type and paint. Event handlers react to selection, scene and root resets by clearing
 * state and repainting, and text-style application wraps its edits in the document's undo
 * recording. Small nested context classes each bind the control to one argument for a
 * parameterless call.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Design;

using Microsoft.Win32;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Management;
using EldaLix.Forms;
using EldaLix.SVG;
using EldaLix.SVG.Document;
using EldaLix.SVG.DocumentStructure;
using EldaLix.SVG.Text;
using EldaLix.SVG.Paint;
using EldaLix.SVG.DataType;
using Drawing;
using StyleModel;
using PathEditing;
using Events;
using EnumNames;
using Resources2;
using ColorFormatting;

namespace EldaLix.Forms
{
    /// <summary>
    /// VectorControl
    /// </summary>
    public partial class VectorControl : ScrollableControl
    {

        /// <summary>
        /// Fixes shared drawing sizes once for all instances; PenWidth is also the starting width
        /// of the outline pen in IsPointOnElement, and ConnectorPen is created once and shared.
        /// </summary>
        static VectorControl()
        {
            HandleSize2 = new Size(5, 5);
            PenWidth = 3;
            ConnectablePointSize = 6;
            ConnectorPen = new Pen(Color.White, (float)PenWidth);
            HighlightWidth = 3;
        }

        /// <summary>
        /// With ZoomOnWheel off, the wheel falls through to the base class; otherwise zoom centres
        /// on the cursor, or on the control's middle when the cursor lies outside the control.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (!this.ZoomOnWheel)
            {
                base.OnMouseWheel(e);
                return;
            }

            Point zoomCenter = this.PointToClient(System.Windows.Forms.Control.MousePosition);

            if (!new Rectangle(Point.Empty, this.Size).Contains(zoomCenter))
            {
                zoomCenter = new Point(this.Width / 2, this.Height / 2);            
            }

            // One standard notch changes zoom by a tenth: Delta 120 with a MouseWheelScrollDelta
            // of 120 gives 120 / 1200 = 0.1, so a zoomFactor of 1.0 becomes 1.1, and a notch the
            // other way gives 0.9.
            float diff = (float)(e.Delta) / (float)(SystemInformation.MouseWheelScrollDelta * 10);
            diff += zoomFactor;  
        
            this.ScaleAtCenter(diff, zoomCenter);         
        }

        #region BringElementsIntoView

        /// <summary>
        /// Bring the elements into view.
        /// </summary>
        /// <param name="elements"></param>
        public void BringElementsIntoView(SVGElement[] elements)
        {

            // Null or empty input leaves zoom and scroll unchanged.
            if (elements == null || elements.Length == 0)
            {
                return;
            }
           

            using (GraphicsPath unionPath = new GraphicsPath())
            {
               

                // Only IPathProvider elements contribute. Each path is cloned so that transforming
                // it with GetElementMatrix leaves the element's own path untouched, and
                // StartFigure keeps each piece a separate figure.
                for (int i = 0; i < elements.Length; i++)
                {
                    SVGElement iterElement = elements[i];

                    if (iterElement is IPathProvider)
                    {
                        IPathProvider idc = iterElement as IPathProvider;
                        using (GraphicsPath gpath = idc.GPath.Clone() as GraphicsPath)
                        {
                            gpath.Transform(GetElementMatrix(idc as SVGTransformableElement));

                            unionPath.StartFigure();
                            unionPath.AddPath(gpath, false);
                        }
                    }

                }


                // Inverting the view transform maps the union back out of view coordinates, so the
                // bounds do not depend on the current zoom and scroll; the clone keeps the
                // control's own matrix from being inverted in place.
                using (var bindingMatrix = this.GetViewTransform().Clone())
                {

                    bindingMatrix.Invert();

                    unionPath.Transform(bindingMatrix);
                    RectangleF unionBounds = unionPath.GetBounds();

                    if (!unionBounds.IsEmpty)
                    {
                        // Fits the bounds into the control minus 100 pixels per axis and takes the
                        // tighter axis: a 600x400 control and 250x100 bounds give min(500 / 250,
                        // 300 / 100) = 2.
                        float scaleRatio = (float)(this.Width - 100) / unionBounds.Width;
                        scaleRatio = (float)Math.Min(scaleRatio, (float)(this.Height - 100) / unionBounds.Height);

                        this.ScaleRatio = scaleRatio;

                        float x, y;

                        // The scroll offset puts the scaled top-left of the bounds after the
                        // canvas margin, backed off 50 pixels so that half of the reserved
                        // 100-pixel padding sits before the content.
                        Margin p = this.GetCanvasMargin();

                        x = p.Left + unionBounds.X * scaleRatio - 50;
                        y = this.GetCanvasMargin().Top + unionBounds.Y * scaleRatio - 50;                                              

                        this.AutoScrollPosition = Point.Round(new PointF(x,y));
 
                    }
                }
            }

        }

        #endregion

        /// <summary>
        /// Accumulates every invalidated rectangle in DirtyRegions; an identical rectangle is
        /// recorded only once.
        /// </summary>
        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            base.OnInvalidated(e);

            Rectangle r = e.InvalidRect;

            if (!DirtyRegions.Contains(r))
            {
                DirtyRegions.Add(r);                                                           
            }
        }

        internal void SetScrollPosition(Point pos)
        {
            Point oldPos = AutoScrollPosition;
            Size min = AutoScrollMinSize;

            // An axis whose minimum scroll size is smaller than the control cannot scroll, so its
            // requested offset is forced to 0.
            if (min.Width < Width)
            {
                pos.X = 0;
            }

            if (min.Height < Height)
            {
                pos.Y = 0;
            }
            // When the clamped position equals the current one, nothing is invalidated and
            // ScrollChanged is not set.
            if (oldPos != pos)
            {
                // A horizontal change repaints the strip RulerSize pixels wide down the left edge,
                // ending above the horizontal scroll bar. A vertical change repaints the strip
                // RulerSize pixels tall across the top, ending before the vertical scroll bar.
                if (oldPos.X != pos.X)
                {
                    Invalidate(new Rectangle(0, 0, RulerSize, Height - SystemInformation.HorizontalScrollBarHeight));
                }

                if (oldPos.Y != pos.Y)
                {
                    Invalidate(new Rectangle(0, 0, Width - SystemInformation.VerticalScrollBarWidth, RulerSize));
                }

                AutoScrollPosition = pos;

                ScrollChanged = true;
            }
        }

        /// <summary>
        /// Yields a new path element built from the path editing tool's current state, or null when
        /// another tool is active or the tool builds nothing.
        /// </summary>
        internal SVGElement GetSelectedPathElement()
        {

            if (this.ActiveTool is PathEditTool)
            {
                SVG.Paths.SVGPathElement pathElm = ((PathEditTool)this.ActiveTool).BuildPathElement();

                if (pathElm != null)
                {
                    return pathElm;
                }
            }

            return null;
        }


        private void OnSelectionChanged(object sender, ElementsEventArgs e)
        {
            // While the document is busy, selection changes are ignored entirely, including the
            // repaint.
            if (this.svgDocument.IsIdle() == false)
            {
                return;
            }

            // Repainting happens even when content is hidden; only the HasHitElement update
            // depends on visibility.
            this.InvalidateElements(new SVGElementCollection(e.Elements()));

            if (this.GetContentVisible() == false)
            {
                return;
            }

            // HasHitElement is only set here, never cleared. It turns true once any changed
            // element, or a descendant reached through nested groups, is in the current selection.
            if (this.HasHitElement == false)
            {
                foreach (SVGElement iterElm in e.Elements())
                {
                    if (ContainsElementRecursive(iterElm, false) == true)
                    {
                        this.HasHitElement = true;
                        break;
                    }
                }

            }

        }

        /// <summary>
        /// Recursion descends only through SVGGElement children; any other element counts only if
        /// it is itself in the selection, and null counts as not selected.
        /// </summary>
        private bool ContainsElementRecursive(SVGElement element, bool hasMarker)
        {
            if (element ==  null)
            {
                return false;
            }

            bool isMarker = this.svgDocument.GetSelection().Contains(element);

            if (isMarker == true)
            {
                return isMarker;
            }

            if (element is SVGGElement)
            {
                foreach (SVGElement iterChildElm in (element as SVGGElement).ChildElements)
                {
                    bool b = ContainsElementRecursive(iterChildElm, false);
                    if (b == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
     
        /// <summary>
        /// Matrix.Multiply prepends by default, so the element's user-space transform applies first
        /// and the view transform second, taking element coordinates into view coordinates.
        /// </summary>
        internal Matrix GetElementMatrix(SVGTransformableElement element)
        {
            Matrix modifiedMatrix = this.GetViewTransform();                  
            modifiedMatrix.Multiply(element.GetMatrixToUserSpace());

            return modifiedMatrix;
        }

        /// <summary>
        /// The connectable-point paint event is raised only when a handler is attached.
        /// </summary>
        protected virtual void OnPaintConnectablePoint(PaintConnectablePointEventArgs args)
        {
            if (paintConnectablePointHandler != null)
            {
                paintConnectablePointHandler(this, args);
            }

        }

        /// <summary>
        /// LoadedRaised is set even when no handler is attached, so Loaded2 fires at most once, and
        /// a handler added after the first call never receives it.
        /// </summary>
        protected virtual void OnLoaded()
        {
            if (this.Loaded2 != null && this.LoadedRaised == false)
            {
                Loaded2(this, EventArgs.Empty);
            }

            this.LoadedRaised = true;
        }

        private void HandleSceneChanged(object sender, EventArgs e)
        {
            this.OnSceneChanged();
        }

        private void HandleRootReset(object sender, EventArgs e)
        {

            // Dirty rectangles are dropped before the full invalidate, which then records the
            // whole client area through OnInvalidated.
            DirtyRegions.Clear();

            this.Invalidate();

            this.NeedsRefresh = true;

            this.UpdateDocumentSize();
            this.UpdateScrollBounds();
        }

        /// <summary>
        /// Clears the selection and the connection source and target lists, resets IsDetached and
        /// repaints before raising SceneChanged2, so subscribers see the already-cleared state.
        /// </summary>
        protected virtual void OnSceneChanged()
        {
            this.svgDocument.SetSelection(null);
            this.IsDetached = false;

            this.ConnectionTargets.Clear();
            this.ConnectionSources.Clear();

            this.Invalidate();

            if (this.SceneChanged2 != null)
            {
                this.SceneChanged2(this, EventArgs.Empty);
            }
        }

        protected internal virtual void OnElementDropped(ElementDroppedEventArgs e)
        {
            if (this.elementDroppedHandler != null)
            {
                this.elementDroppedHandler(this, e);
            }        
        }

        #region ApplyTextStyle

        /// <summary>
        /// Applies the most recently used text style to the selected elements.
        /// </summary>
        private void ApplyStyleToAll()
        {
            this.ApplyStyle(this.svgDocument.GetSelection(), true);
        }

        private void ApplyStyle(SVGElementCollection elements, bool post)
        {
            if (elements == null || elements.Count == 0)
            {
                return;
            }

            // The document's recording state is saved, switched to post for these edits and
            // restored afterwards; recorded undo entries are committed only when post is true, as
            // ApplyStyleToAll requests.
            bool isImportFlag = this.svgDocument.IsRecording();
            this.svgDocument.SetRecording(post);

            // Colour and both alignments are formatted once from TextStyle2 and reused for every
            // element; the colour string is lower-cased.
            string textColor = ColorFormatter.ToPaintString(this.TextStyle2.TextColor).ToLower();
            string align = EnumHelper.AlignmentText(TextStyle2.Alignment);
            string verticalAlign = EnumHelper.VerticalAlignmentText(this.TextStyle2.VerticalAlignment);

            // The same name list is handed to every ApplyElementStyle call and cleared only after
            // all elements are done.
            ArrayList notifyValueNameList =
                    new ArrayList(new string[] {
                                        StringTable.GetLiteral(2682),
                                        StringTable.GetLiteral(2694),
                                        StringTable.GetLiteral(2704),
                                        StringTable.GetLiteral(2722),
                                        StringTable.GetLiteral(2820),
                                        StringTable.GetLiteral(2750),
                                        StringTable.GetLiteral(906),
                                        StringTable.GetLiteral(1670),
                                        StringTable.GetLiteral(2768),
                                        StringTable.GetLiteral(1656)
                                    });


            // Each element gets three ApplyElementStyle calls, one per formatted value.
            for (int i = 0; i < elements.Count; i++)
            {

                SVGElement element = elements[i];

                this.ApplyElementStyle(element, StringTable.GetLiteral(2806), StringTable.GetLiteral(2072), textColor,
                                    notifyValueNameList, null);

                this.ApplyElementStyle(element, StringTable.GetLiteral(1722),
                                    StringTable.GetLiteral(2096), align, notifyValueNameList, null);

                this.ApplyElementStyle(element, StringTable.GetLiteral(2990),
                                    StringTable.GetLiteral(2122), verticalAlign, notifyValueNameList, null);

            }

            notifyValueNameList.Clear();

            this.svgDocument.SetRecording(isImportFlag);

            if (post)
            {
                this.svgDocument.CommitUndoRecords();
            }
        }

        #endregion                 

        /// <summary>
        /// Adds a custom property to all elements contained in its document
        /// </summary>
        public void AddCustomPropertyForAllElements(EldaLix.Forms.Property.CustomPropertyItem propertyItem)
        {
            this.svgDocument.AddGlobalProperty(propertyItem);
        }

        /// <summary>
        /// Adds a custom property for an element specified by the tagName.
        /// </summary>
        public void AddCustomPropertyForElement(string tagName, EldaLix.Forms.Property.CustomPropertyItem propertyItem)
        {
            this.svgDocument.AddElementProperty(tagName, propertyItem);
        }

        internal SVGTransformableElement HitTestElement(PointF ptDown, SVGElementCollection targetcollection)
        {

            using (GraphicsPath gp = new GraphicsPath())
            {

                // Scans from the end of the collection, so when several elements contain the
                // point, the one latest in the collection is returned; elements that are not
                // IPathProvider are skipped.
                for (int i = targetcollection.Count - 1; i >= 0; i--)
                {
                    if (targetcollection[i] is IPathProvider &&
                            IsPointOnElement(targetcollection[i] as SVGStyleable, ptDown) == true)
                    {
                        return targetcollection[i] as SVGTransformableElement;                        
                    }
                }
            }


            return null;
        }

        internal bool IsPointOnElement(SVGStyleable element, PointF ptDown)
        {
            if (element is IPathProvider)
            {
                using (Pen outlinePen = new Pen(Color.Black, (float)PenWidth))
                {
                    outlinePen.Alignment = PenAlignment.Center;

                    // Locked elements, inactive elements, elements that are not transformable and
                    // paths with fewer than two points are never hit.
                    LinkTarget options = element.GetElementLink();

                    if ((options & LinkTarget.Locked) == LinkTarget.Locked)
                    {
                        return false;
                    }

                    IPathProvider drawComponent = (IPathProvider)element;

                    if (!(drawComponent as SVGElement).IsActive)
                    {
                        return false;
                    }

                    SVGTransformableElement transformalbeElm = drawComponent as SVGTransformableElement;

                    if (transformalbeElm == null)
                    {
                        return false;
                    }

                    GraphicsPath gp = drawComponent.GPath;
                    int pointCount = gp == null ? 0 : gp.PointCount;

                    if (gp == null || pointCount <= 1)
                    {
                        return false;
                    }

                    GraphicsPath mtxPath = new GraphicsPath();

                    try
                    {

                        // Text and paths with more than 1000 points are tested against their
                        // bounding rectangle instead of the exact outline. The copy is moved into
                        // user space with Winding fill, so areas enclosed by overlapping subpaths
                        // count as inside.
                        bool isIncludeText = (drawComponent is SVGTextContentElement);

                        if (isIncludeText == true || pointCount > 1000)                        
                        {
                            mtxPath.AddRectangle(gp.GetBounds());
                        }
                        else
                        {
                            mtxPath.AddPath(gp, false);
                        }

                        mtxPath.FillMode = FillMode.Winding;
                        mtxPath.Transform(transformalbeElm.GetMatrixToUserSpace());

                        // Text blocks are hit by their filled area alone; every other element
                        // passes through the fill, extra-path and outline checks below, and any of
                        // them can make it a hit.
                        bool isVisible = false;

                        //Text block
                        if (transformalbeElm is SVGTextBlockElement)
                        {
                            isVisible = mtxPath.IsVisible(ptDown);
                        }
                        else
                        {                           

                            // PathGeometryElement skips the fill check; groups are hit anywhere
                            // inside their path whatever their paint; other shapes need nonzero
                            // opacity and a fill paint other than none.
                            if (!(transformalbeElm is PathGeometryElement))
                            {
                                if (transformalbeElm is SVGGElement)
                                {
                                    isVisible = mtxPath.IsVisible(ptDown);
                                }
                                else
                                {
                                    StyleProperties fillStyle = transformalbeElm.GetPaintValues();
                                    if (fillStyle.GetOpacity().Value != 0)
                                    {

                                        SVGPaint paintStyle = transformalbeElm.GetPaintValues().GetFill();
                                        if (paintStyle.PaintType != SVGPaint.PaintTypeNone)
                                        {
                                            isVisible = mtxPath.IsVisible(ptDown);
                                        }
                                    }
                                }
                            }


                            // GraphicsPathIncludingTextBlock is tested without the user-space
                            // transform and can only add a hit, never cancel one.
                            gp = transformalbeElm.GraphicsPathIncludingTextBlock;

                            if (gp != null && gp.PointCount > 1)
                            {
                                isVisible = isVisible || gp.IsVisible(ptDown);
                            }

                            // Outline tolerance is the presentation width plus 2, with a floor of
                            // 5: width 1 gives 3, raised to 5; width 8 gives 10. It is tried only
                            // when nothing has hit yet, the element is not text, and the style
                            // container has a nonzero width and a paint other than none.
                            SVGNumber canvasSize = ((SVGStyleable)drawComponent).GetPresentationValues().Width;
                            float floatValue = canvasSize.Value + 2;

                            floatValue = floatValue < 5 ? 5 : floatValue;

                            outlinePen.Width = floatValue;
                            if (!isVisible && !isIncludeText
                                    && transformalbeElm.StyleContainer != null)
                            {
                                SVGNumber outlineThickness = transformalbeElm.StyleContainer.GetSvgStyle().Width;
                                if (outlineThickness.Value != 0)
                                {
                                    SVGPaint paintStyle = transformalbeElm.StyleContainer.GetSvgStyle().Paint;

                                    if (paintStyle.PaintType != SVGPaint.PaintTypeNone)
                                    {
                                        isVisible = mtxPath.IsOutlineVisible(ptDown, outlinePen);
                                    }
                                }
                            }
                        }

                        return isVisible;
                    }
                    finally
                    {
                        // Only the temporary transformed copy is disposed, on every return path.
                        if (mtxPath != null)
                        {
                            mtxPath.Dispose();
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The command methods forward straight to the matching selection operations.
        /// </summary>
        private void DeleteSelectionCommand()
        {
            this.DeleteSelection();
        }

        private void GroupCommand()
        {
            this.GroupSelected();
        }

        private void UngroupCommand()
        {
            this.UngroupSelected();
        }

        private void CopyCommand()
        {
            this.CopySelected();
        }

        private void PasteCommand()
        {
            this.PasteFromClipboard();
        }

        private sealed class ChildRefreshContext
        {
            public SVGDocument doc;
            public VectorControl Owner;

            /// <summary>
            /// The child list is cloned first because removing nodes changes the live collection.
            /// All removals are recorded on doc and committed together, and then doc's earlier
            /// recording state is restored; the root comes from Owner's document.
            /// </summary>
            public void RefreshChildren()
            {
                SVGElement root = Owner.svgDocument.RootElement;

                if (root is ContainerElement)
                {
                    SVGElementCollection children = ((ContainerElement)root).ChildElements.Clone();
                    bool isRecording = doc.IsRecording();
                    doc.SetRecording(true);

                    for (int i = 0; i < children.Count; i++)
                    {
                        root.RemoveNode(children[i]);
                    }

                    doc.CommitUndoRecords();
                    doc.SetRecording(isRecording);
                }
            }
        }

        /// <summary>
        /// This and the following context classes each pair the owning control with one argument,
        /// so that a parameterless method can pass that argument on to the control.
        /// </summary>
        private sealed class LayerActionContext
        {
            public VectorControl Owner;
            public ElementLayer level;

            public void MoveToLayer()
            {
                Owner.ApplyElementLayer(level);
            }
        }

        private sealed class AlignContext
        {
            public VectorControl Owner;
            public AlignElementsType align;

            public void AlignElements()
            {
                Owner.AlignElements(align);
            }
        }

        private sealed class DistributeContext
        {
            public VectorControl Owner;
            public DistributeType type;

            public void DistributeElements()
            {
                Owner.DistributeElements(type);
            }
        }

        private sealed class SizeAdjustContext
        {
            public VectorControl Owner;
            public ElementSizeAdjustment type;

            public void AdjustSize()
            {
                Owner.ResizeElements(type);
            }
        }

        private sealed class MatrixContext
        {
            public VectorControl Owner;
            public Matrix matrix;

            public void ApplyMatrix()
            {
                Owner.ApplyTransform(matrix);
            }
        }

    }
}
