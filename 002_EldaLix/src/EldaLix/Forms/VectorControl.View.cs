/*
 * Implements the viewing and command side of a scrollable SVG editing control. It decides which
 * editor commands are available, applies matrix transforms to the selection around an anchor
 * point, maps points between client and view coordinates, and scrolls or zooms the view. All
 * coordinate work goes through GetViewTransform, whose inverse takes client points to view points,
 * so the scroll and zoom helpers build on it. Edits that change the document switch recording on,
 * restore the caller's recording flag, then call CommitUndoRecords; export instead switches
 * recording off while it sets an attribute. It also converts lengths between pixels and ruler
 * units at 90 pixels per inch, and watches scroll and keyboard messages to repaint rulers and
 * track IME characters.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using EldaLix.SVG;
using EldaLix.SVG.Document;
using EldaLix.SVG.DocumentStructure;
using PrintLayout;
using SvgExport;
using Rendering;
using Resources2;
using ColorFormatting;

namespace EldaLix.Forms
{
    /// <summary>
    /// Represents a form for managing SVG images and editing functionalities.
    /// </summary>
    public partial class VectorControl : System.Windows.Forms.ScrollableControl
    {
        /// <summary>
        /// Defines if a specified behavior is present
        /// </summary>
        /// <param name="behavior">The requesting behavior</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ExecuteBehaviorPresent(Behavior behavior)
        {
            // The answer starts false. With no active tool, any behavior the switch below does not
            // handle reports unavailable; with a tool that supports it, such a behavior stays
            // available.
            bool result = false;
            SVGSVGElement svgRoot = svgDocument.RootElement;
            
            // An empty document enables nothing, not even Paste or Undo.
            if (svgRoot == null)
                return false;

            // The active tool acts as a gate: a selection-only tool's answer is final, and a tool
            // that refuses the behavior ends the check. Only a supported behavior goes on to the
            // document checks.
            if (ActiveTool != null)
            {
                result = ActiveTool.SupportsBehavior(behavior);
                if (ActiveTool.IsSelectionOnly())
                    return result;

                //略去透過編輯器無法實作或實作之後不支援的功能
                if (result == false)
                    return result;
            }

            // Each case replaces the tool's answer with a count test on the selection or document.
            // For example, with two shapes selected, AlignElements and Group are available but
            // Distriute, which needs at least three, is not.
            switch (behavior)
            {
                case Behavior.AdjustLayer:
                    {
                        // Changing layer order needs something selected and at least two root
                        // children to reorder against.
                        result = svgDocument.GetSelection().Count > 0 && svgRoot.ChildElements.Count > 1;
                        break;
                    }
                case Behavior.AlignElements:
                    {
                        result = svgDocument.GetSelection().Count > 1;
                        break;
                    }
                case Behavior.Distriute:
                    {
                        result = svgDocument.GetSelection().Count > 2;
                        break;
                    }
                case Behavior.Group:
                    {
                        result = svgDocument.GetSelection().Count > 1;
                        break;
                    }
                case Behavior.UnGroup:
                    {
                        // Ungrouping applies only when exactly one element is selected and that
                        // element is a group element.
                        result = svgDocument.GetSelection().Count == 1 && svgDocument.GetSelection()[0] is SVGGElement;
                        break;
                    }
                case Behavior.AdjustSize:
                    {
                        result = svgDocument.GetSelection().Count > 1;
                        break;
                    }
                case Behavior.SelectNone:
                    {
                        result = svgDocument.GetSelection().Count > 0;
                        break;
                    }
                // Copy and Cut share the same test: at least one selected element.
                case Behavior.Copy:
                case Behavior.Cut:
                    {
                        result = svgDocument.GetSelection().Count > 0;
                        break;
                    }
                case Behavior.Paste:
                    {
                        IDataObject dataObject = Clipboard.GetDataObject();
                        // Paste depends only on whether the clipboard holds data in the format
                        // named by this literal, not on the selection.
                        result = dataObject.GetDataPresent(StringTable.GetLiteral(2428));
                        break;
                    }
                case Behavior.Undo:
                    {
                        result = svgDocument.HasUndo();
                        break;
                    }
                case Behavior.Redo:
                    {
                        result = svgDocument.HasRedo();
                        break;
                    }
                case Behavior.Delete:
                    {
                        result = svgDocument.GetSelection().Count > 0;
                        break;
                    }
                case Behavior.SelectAll:
                    {
                        // Select all needs at least one child of the root, whatever is currently
                        // selected.
                        result = svgRoot.ChildElements.Count > 0;
                        break;
                    }
                case Behavior.Transform:
                    {
                        result = svgDocument.GetSelection().Count > 0;
                        break;
                    }
            }
            return result;
        }

        /// <summary>
        /// Print current document
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Print()
        {
            try
            {
                // The layout dialog is modal and receives this control. Any exception while
                // creating or showing it is reported in a message box instead of propagating.
                PrintLayoutForm form = new PrintLayoutForm(this);
                form.ShowDialog(this);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, StringTable.GetLiteral(2554), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
        }

        /// <summary>
        /// Transform all selected shape with specified transformation matrix
        /// </summary>
        /// <param name="matrix">A transformation matrix</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TransformSelection(Matrix matrix)
        {
            // The transform runs inside DoAction with a true flag, so the document decides how the
            // work is wrapped. ApplyTransform itself records and commits the undo data.
            svgDocument.DoAction(() => ApplyTransform(matrix), true);
        }

        /// <summary>
        /// Applies the matrix to every selected element, pivoting around AnchorPoint. It does
        /// nothing unless ExecuteBehaviorPresent reports Transform as available.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyTransform(Matrix matrix)
        {
            Matrix m = matrix;
            if (ExecuteBehaviorPresent(Behavior.Transform))
            {
                // When ContainsBranch is set, a matrix whose second element (the rotation or skew
                // term) is nonzero is rejected and nothing changes.
                if (ContainsBranch == true)
                {
                    if ((m.Elements[1] != 0) || (m.Elements[1] != 0))
                        return;
                }

                SVGDocument doc = svgDocument;

                if (doc.GetSelection().Count > 0)
                {
                    // The tool is reset and the old selection bounds are invalidated before
                    // elements move, so the previous outline area is repainted.
                    if (ActiveTool != null)
                        ActiveTool.ResetState();
                    this.InvalidateSelection();

                    // Recording is forced on so each element change is captured. It is then
                    // restored to the caller's setting before the records are committed as one
                    // undo step.
                    bool oldOption = doc.IsRecording();
                    doc.SetRecording(true);
       
                    using (Matrix newMatrix = new Matrix())
                    {
                        // With the default prepend order, points are first shifted by minus the
                        // anchor, then mapped by the matrix, then shifted back, so the anchor
                        // stays fixed. Example: scaling by 2 with anchor (10,10) sends (20,10) to
                        // (10,0), then (20,0), then (30,10).
                        newMatrix.Translate(AnchorPoint.X, AnchorPoint.Y);
                        newMatrix.Multiply(m);
                        newMatrix.Translate(-AnchorPoint.X, -AnchorPoint.Y);
                        
                        SVGElementCollection collection = doc.GetSelection();
                        for (int i = 0; i < collection.Count; i++)
                        {
                            // A selected element that is not an SVGTransformableElement is passed
                            // on as null.
                            TransformElement(collection[i] as SVGTransformableElement, newMatrix); 
                        }
                    }
                    doc.SetRecording(oldOption);

                    doc.CommitUndoRecords();

                    // After the change the outline is rebuilt and the new selection bounds are
                    // invalidated, so the handles match the moved shapes.
                    HasHitElement = true;
                    this.RefreshOutline();
                    this.InvalidateSelection();
                 }
            }
        }


        /// <summary>
        /// Get current viewing position in client coordxinate
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point GetCurrentViewPosition()
        {
            // The mouse position is snapped as for a left-button drag, rounded to whole pixels,
            // then mapped into view coordinates.
            PointF first = ApplySnapping(this.PointToClient(Control.MousePosition), MouseButtons.Left);
            return PointClientToView(Point.Round(first));
        }

        /// <summary>
        /// Gets a topmost element identified at specified View coordinates
        /// </summary>
        /// <param name="clientPoint">A specified View coordinates at which to search for an element</param>
        /// <param name="excludeGroup">Gets a value indicates whether a search skips over objects that belongs to current scene</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SVGTransformableElement GetElementAtLocation(Point clientPoint, bool excludeGroup)
        {
            // With excludeGroup the search covers ConnectionTargets. Otherwise it covers the
            // children of the current scene, or an empty collection when the scene is not a
            // container, which yields null.
            SVGElementCollection collection = new SVGElementCollection();
            if (excludeGroup)
            { collection = ConnectionTargets; }
            else
            {
                if (CurrentScene is ContainerElement)
                    collection = (CurrentScene as ContainerElement).ChildElements;
            }
            // The client point is converted to view coordinates before hit testing; a miss returns
            // null.
            SVGTransformableElement hitElement = HitTestElement(PointClientToView(clientPoint), collection);
            if (hitElement != null)
                return hitElement;
            return null;
        }

        /// <summary>
        /// Gets a topmost element identified at specified Client coordinates
        /// </summary>
        /// <param name="clientPoint">A specified point at which to search for an element</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SVGTransformableElement GetElementAtLocation(Point clientPoint)
        {
            // This overload always searches ConnectionTargets.
            return GetElementAtLocation(clientPoint, true);
        }

        /// <summary>
        /// Export an SVG image to SVG file.
        /// </summary>
        /// <param name="convertSourceToBase64">Determines whether the referenced source is converted to embedded source</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ExportSVG(bool convertSourceToBase64)
        {
            // Delegates to the document; the flag decides whether referenced sources are embedded
            // as base64.
            return Document.ExportSVG(convertSourceToBase64);
        }

        /// <summary>
        /// Convert from Client coordinates to View coordinates
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point PointClientToView(Point clientPoint)
        {
            // The point is wrapped in an array because ConvertClientToView maps in place. The
            // result is rounded to the nearest integer point.
            PointF[] points = { clientPoint };
            ConvertClientToView(points);

            Point viewPoint = Point.Round(points[0]);
            return viewPoint;
        }

        /// <summary>
        /// Convert from Client coordinates to View coordinates
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PointF PointClientToView(PointF clientPoint)
        {
            PointF[] points = { clientPoint };
            ConvertClientToView(points);

            return points[0];
        }

        /// <summary>
        /// Maps points in place through the inverse of the view transform. Callers pass client
        /// points and read view points back from the same array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ConvertClientToView(PointF[] p2f)
        {
            using (Matrix m = GetViewTransform())
            {
                m.Invert();
                m.TransformPoints(p2f);
            }
        }

        /// <summary>
        /// Add a guide to specified location
        /// </summary>
        /// <param name="axis">The location of axis</param>
        /// <param name="isVertical">The guide is vertical or not</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddGuide(int axis, bool isVertical)
        {
            // Vertical guides go to VerticalGuides and the other axis to HorizontalGuides; both need a
            // repaint to show.
            if (isVertical)
            {
                VerticalGuides.Add(axis);
                this.Invalidate();
            }
            else
            {
                HorizontalGuides.Add(axis);
                this.Invalidate();    
            }
        }

        /// <summary>
        /// Scroll whole view to center
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ScrollToCenter()
        {
            // With AutoScroll, the scroll position is half the amount by which the scroll area
            // exceeds the control. For example, a 1000-wide area in a 600-wide control scrolls to
            // x 200. When the content is smaller, the difference is negative and is clamped to 0.
            if (this.AutoScroll)
            {
                int x, y;

                x = this.AutoScrollMinSize.Width - this.Width;
                y = this.AutoScrollMinSize.Height - this.Height;

                x = Math.Max(0, x / 2);
                y = Math.Max(0, y / 2);

                SetScrollPosition(new Point(x, y));
            }
            else
            {
                // Without AutoScroll the view simply returns to the origin.
                SetScrollPosition(Point.Empty);
            }
        }

        /// <summary>
        /// Zoom image at specified center point
        /// </summary>
        /// <param name="scale">A new scale to be set</param>
        /// <param name="centerPoint">The point to location to be center</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ScaleAtCenter(float scale, Point centerPoint)
        {
            // Appending the scroll offset, minus the canvas margin, and one over the old scale
            // gives a transform free of the current scroll, margin and zoom. This lets the new
            // zoom and margin be applied afterwards.
            using (Matrix m = this.GetViewTransform())
            {
                float oldScale = this.ScaleRatio;

                m.Translate(GetScrollX(), GetScrollY(), MatrixOrder.Append);
                Margin m2 = this.GetCanvasMargin();
                m.Translate(-m2.Left, -m2.Top, MatrixOrder.Append);
                m.Scale(1 / oldScale, 1 / oldScale, MatrixOrder.Append);

                // The point under centerPoint is captured in view coordinates with the old
                // transform, before ScaleRatio changes.
                Point viewPoint = PointClientToView(centerPoint);

                this.ScaleRatio = scale;

                // If setting ScaleRatio leaves it unchanged, no scrolling happens and
                // IsInteractive is not set.
                if (oldScale != this.ScaleRatio)
                {
                    m.Scale(this.ScaleRatio, this.ScaleRatio, MatrixOrder.Append);

                    m.Translate(m2.Left, m2.Top, MatrixOrder.Append);

                    PointF[] f = { viewPoint };
                    // The captured view point is mapped with the new scale and margin. Subtracting
                    // centerPoint gives a scroll position that keeps that view point under the
                    // same client location.
                    m.TransformPoints(f);

                    this.SetScrollPosition(new Point((int)(f[0].X - centerPoint.X), (int)(f[0].Y - centerPoint.Y)));
                    IsInteractive = true;
                }
            }
        }

        /// <summary>
        /// Scroll view to specified point in view
        /// </summary>
        /// <param name="viewPoint">A point in View</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ScrollToViewPoint(Point viewPoint)
        {
            // The view point is taken to client coordinates and then back through the inverse view
            // transform, giving its position in view space.
            PointF f = PointViewToClient((PointF)viewPoint);

            using (Matrix m = this.GetViewTransform())
            {
                m.Invert();
                PointF[] p = { f };
                m.TransformPoints(p);
                f = p[0];

            }

            Point origin = this.AutoScrollPosition;

            // The client rectangle's corners are mapped to view space; their midpoint is the view
            // point now at the center of the window.
            PointF[] p1 = new PointF[2] { new PointF(0, 0), new PointF(ClientSize.Width, ClientSize.Height) };
            ConvertClientToView(p1);

            PointF p2 = new PointF(p1[0].X + (p1[1].X - p1[0].X) / 2, p1[0].Y + (p1[1].Y - p1[0].Y) / 2);

            float p1x = f.X - p2.X;
            float p1y = f.Y - p2.Y;

            // The view-space offset from the visible center is multiplied by ScaleRatio to turn it
            // into client pixels for scrolling.
            p1x *= ScaleRatio;
            p1y *= ScaleRatio;

            // AutoScrollPosition is reported as negative, so its negation is the current scroll
            // amount. Adding the offset and rounding up gives the position that centers the point.
            origin = Point.Ceiling(new PointF(-origin.X + p1x, -origin.Y + p1y));

            SetScrollPosition(origin);
        }

        #region Internal Private Methods

        /// <summary>
        /// 取回物體的字串型態
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string ExportSelectionSvg(bool editing, bool rootOnly, bool selectedOnly, string charset)
        {
            // Returns an empty string when there is no document or it is not valid.
            if (svgDocument == null || !svgDocument.IsValid())
                return string.Empty;

            bool oldOption = svgDocument.IsRecording();
            // Recording is switched off so setting the charset attribute below does not enter the
            // undo history. The previous setting is restored before returning.
            svgDocument.SetRecording(false);

            SVGElement root = BuildExportElement(editing, rootOnly, selectedOnly);

            // For a selection export the attribute goes on the first element child of the built
            // root; otherwise it goes on the root itself.
            if (selectedOnly)
            {
                for (int i = 0; i < root.ChildNodes.Count; i++)
                {
                    if (root.ChildNodes[i] is SVGElement)
                    {
                        (root.ChildNodes[i] as SVGElement).SetAttribute(StringTable.GetLiteral(898), charset);
                        break;
                    }
                }
            }
            else if (root != null)
                root.SetAttribute(StringTable.GetLiteral(898), charset);

            string xml = string.Empty;
            if (root != null)
                xml = root.OuterXml;

            // A selection export gets this literal prefixed to the markup.
            if (selectedOnly)
            {
                xml = StringTable.GetLiteral(2564) + xml;
            }

            svgDocument.SetRecording(oldOption);

            return xml;
        }

        /// <summary>
        /// Preview image
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ShowSourceEditor(string xml)
        {
            try
            {
                // The export form is shown modally with this control and the markup. Failures show
                // the exception message instead of propagating.
                SvgExportForm preview = new SvgExportForm(this, xml);
                preview.ShowDialog(this);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return;
            }
        }

        /// <summary>
        /// Load xml from string source into memory
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void LoadXmlFromString(string xml)
        {
            if (svgDocument != null)
            {
                // The active tool is reset before the document content is replaced, and the
                // control is repainted afterwards.
                if (ActiveTool != null)
                    ActiveTool.Reset();
                svgDocument.LoadXml(xml);
                this.Invalidate();
            }           
        }

        /// <summary>
        /// Set source path
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetSourcePath(string path)
        {
            // The path is stored in SvgText.
            SvgText = path;
        }

        /// <summary>
        /// Draw current view to graphics output
        /// </summary>
        /// <param name="graphics">The graphics output</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawScene(Graphics graphics)
        {
            // A null graphics target draws nothing.
            if (graphics == null)
                return;

            // Content visibility is turned off for the duration of the render and back on
            // afterwards.
            SetContentVisible(false);

            if (svgDocument != null && svgDocument.DocumentElement != null)
            {
                SVGTransformableElement sceneObject = svgDocument.GetRootElement() as SVGTransformableElement;
                if (sceneObject != null)
                {
                    using (RenderContext context = svgDocument.CreateRenderContext())
                    {
                        // The rendering area is emptied and the root element's local transform is
                        // reset to identity before the root renders into the given graphics.
                        context.RenderingArea.MakeEmpty();
                        sceneObject.GetLocalTransform().Reset();
                        sceneObject.SVGRenderer.Render(graphics, context);
                    }
                }
            }

            SetContentVisible(true);
        }

        /// <summary>
        /// Called when ScaleChanged event is invoked
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnScaleChanged()
        {
            // The scale-changed event is raised only when a handler is attached.
            if (scaleChangedHandler != null)
                scaleChangedHandler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Repaints the rulers when the view is scrolled
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void WndProc(ref Message m)
        {
            // 0x0114 is the Win32 horizontal scroll message. It repaints the left strip of
            // RulerSize width, stopping above the horizontal scroll bar.
            if (m.Msg == 0x0114)
            {
                if (ruler.Visible)
                    this.Invalidate(new Rectangle(0, 0, RulerSize, this.Height - SystemInformation.HorizontalScrollBarHeight));
                IsInteractive = true;
            }
            else if (m.Msg == 0x0115 || m.Msg == 0x020A)
            {
                // For vertical scroll (0x0115) and mouse wheel (0x020A) messages, the top strip of
                // RulerSize height is repainted, stopping short of the vertical scroll bar.
                if (ruler.Visible)
                    this.Invalidate(new Rectangle(0, 0, this.Width - SystemInformation.VerticalScrollBarWidth, RulerSize));
                IsInteractive = true;
            }
            // Every message, handled or not, still goes to the base control so the scrolling
            // itself happens.
            base.WndProc(ref m);
        }

        /// <summary>
        /// Process Key Event Args
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool ProcessKeyEventArgs(ref Message m)
        {
            try
            {
                // autoSave is cleared only while the base class handles a character message that
                // repeats the oldest recorded IME character. The finally block sets it back to
                // true even if the base throws.
                autoSave = true;
                if (m.Msg == 0x00000100)
                {
                    // A key-down message (0x0100) starts a new sequence by dropping all recorded
                    // messages.
                    clipboardHistory.Clear();
                }
                if (m.Msg == 0x0286)
                {
                    // IME character messages (0x0286) are queued in clipboardHistory.
                    clipboardHistory.Add(m);
                }
                else if (m.Msg == 0x00000102 && clipboardHistory.Count > 0)
                {
                    // A character message (0x0102) that matches the oldest queued IME message on
                    // window, wParam and lParam consumes that entry; any mismatch discards the
                    // whole queue.
                    Message oldMessage = (Message)clipboardHistory[0];

                    if (oldMessage.HWnd == m.HWnd && oldMessage.LParam == m.LParam && oldMessage.WParam == m.WParam)
                    {
                        autoSave = false;
                        clipboardHistory.RemoveAt(0);
                    }
                    else
                        clipboardHistory.Clear();
                }
                return base.ProcessKeyEventArgs(ref m);
            }
            finally
            {
                autoSave = true;
            }
        }

        /// <summary>
        /// Convert length from specified units to pixel unit
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static float ToPixels(float length, LengthUnit unit)
        {
            // Lengths use 90 pixels per inch, so a centimeter is 90/2.54, about 35.43 pixels, a
            // millimeter is a tenth of that, and a point is 90/72 = 1.25 pixels. Example: 2 cm
            // gives about 70.87 pixels. Units not listed are returned unchanged.
            LengthUnit type = unit;
            switch (type)
            { 
                case LengthUnit.Centimeter:
                    {
                        length *= 35.43307f;
                        break;
                    }
                case LengthUnit.Millimeter:
                    {
                        length *= 3.543307f;
                        break;
                    }
                case LengthUnit.Inch:
                    {
                        length *= 90;
                        break;
                    }
                case LengthUnit.Point:
                    {
                        length *= 1.25f;
                        break;
                    }
            }
            return length;
        }

        /// <summary>
        /// Convert length from pixel unit to specified units
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static float FromPixels(float length, LengthUnit unit)
        {
            // The inverse of ToPixels, using the same factors; for example, 90 pixels in inches
            // gives 1. Units not listed pass through unchanged.
            LengthUnit type = unit;
            switch (type)
            {
                case LengthUnit.Centimeter:
                    {
                        length /= 35.43307f;
                        break;
                    }
                case LengthUnit.Millimeter:
                    {
                        length /= 3.543307f;
                        break;
                    }
                case LengthUnit.Inch:
                    {
                        length /= 90;
                        break;
                    }
                case LengthUnit.Point:
                    {
                        length /= 1.25f;
                        break;
                    }
            }
            return length;
        }

        #endregion

        #region Private Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ContextMenu CreateUnitMenu()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ContextMenu_Click(object sender, EventArgs e)
        {
            MenuItem mnu = sender as MenuItem;
            string menuText = mnu.Text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnUnitMenuPopup(object sender, EventArgs e)
        {
            // Checks the menu item whose text equals the label for the ruler's current unit and
            // unchecks the rest. A sender that is not a ContextMenu is ignored.
            ContextMenu menu = sender as ContextMenu;
            if (menu == null)
                return;

            string name = GetUnitLabel(ruler.UnitType);
            for (int i = 0; i < menu.MenuItems.Count; i++)
            {
                menu.MenuItems[i].Checked = menu.MenuItems[i].Text == name;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetUnitLabel(LengthUnit unit)
        {
            // Each listed unit maps to its own label literal; any other unit falls to the default
            // label.
            LengthUnit type = unit;
            switch (type)
            { 
                case LengthUnit.Inch:
                    {
                        return StringTable.GetLiteral(2658);
                    }
                case LengthUnit.Point:
                    {
                        return StringTable.GetLiteral(2652);
                    }
                case LengthUnit.Centimeter:
                    {
                        return StringTable.GetLiteral(2674);
                    }
                case LengthUnit.Millimeter:
                    {
                        return StringTable.GetLiteral(2666);
                    }
                default:
                    {
                        return StringTable.GetLiteral(2644);
                    }
            }
        }

        /// <summary>
        /// Determine whether the Client coordinate is located over a ruler
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsOverRuler(Point point)
        {
            // A point is over the ruler when the ruler is visible and the point lies within the
            // RulerSize-wide band on the left or along the top. With RulerSize 20, (10, 300) is
            // over it and (30, 30) is not.
            if (ruler.Visible == false || (point.X > RulerSize && point.Y > RulerSize))
                return false;
            return true;
        }

        /// <summary>
        /// Replace all fill-opacity and fill attribute from the object at each selected element
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyFillToSelection()
        {
            // With nothing selected the method returns before touching recording or undo.
            if (svgDocument.GetSelection().Count == 0)    
                return;

            bool oldStatus = svgDocument.IsRecording();
            svgDocument.SetRecording(true);

            // The fill color is written as a lowercase HTML color and the opacity with the
            // invariant culture, so the decimal separator does not depend on the user's locale.
            string color = ColorFormatter.ToHtml(fillStyle.Color).ToLower();
            string opacity = fillStyle.Opacity.ToString(System.Globalization.CultureInfo.InvariantCulture);

            // This list of literals is passed unchanged to every ApplyElementStyle call below.
            ArrayList list = new ArrayList(new string[]{ 
                StringTable.GetLiteral(2682),
                StringTable.GetLiteral(2694),
                StringTable.GetLiteral(2704),
                StringTable.GetLiteral(2722),
                StringTable.GetLiteral(2738),
                StringTable.GetLiteral(1004),
                StringTable.GetLiteral(2750),
                StringTable.GetLiteral(906),
                StringTable.GetLiteral(2768)});

            for (int i = 0; i < svgDocument.GetSelection().Count; i++)
            {
                SVGElement outof = svgDocument.GetSelection()[i];
                // Each selected element gets two style updates, one for the color and one for the
                // opacity, each named by its own pair of literals.
                ApplyElementStyle(outof, StringTable.GetLiteral(2788), StringTable.GetLiteral(1682), color, list, null);
                ApplyElementStyle(outof, StringTable.GetLiteral(2800), StringTable.GetLiteral(1694), opacity, list, null);
            }

            list.Clear();

            // Recording is restored to its earlier state and the changes are then committed as
            // undo records.
            svgDocument.SetRecording(oldStatus);

            svgDocument.CommitUndoRecords();
        }
        #endregion       
    }
}
