/*
 * Handles mouse and keyboard input for the vector editing control, and draws the selection's
 * center-point marker and the grid background. Mouse down, move and up events go through
 * ApplySnapping and are re-raised as ScaledMouseEventArgs, which carry both the snapped and the
 * raw coordinates. The isPressed, allowResize, DragOrigin and lastPanPoint fields link the three
 * mouse handlers and OnClick. Snapping either constrains Shift-drags to 45-degree steps from
 * DragOrigin, or tries guide lines first and the grid second. Delete removes the selection and the
 * arrow keys nudge it, unless the active tool handles the key first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EldaLix.SVG.DocumentStructure;
using EldaLix.SVG;
using EldaLix.SVG.BasicShapes;
using System.Drawing.Design;

using EldaLix.Forms;
using System.Drawing.Drawing2D;

using EldaLix.SVG.Document;

namespace EldaLix.Forms
{
    public partial class VectorControl : ScrollableControl
    {
        /// <summary>
        /// Skipped when the selection is exactly one connection element, and when nothing is
        /// selected. With no pending ClickLocation, CenterPoint (document coordinates) is mapped
        /// through ViewMatrix to get the on-screen AnchorPoint. Otherwise the click becomes the
        /// anchor, and its inverse-mapped position becomes the new CenterPoint.
        /// </summary>
        private void DrawCenterPoint(Graphics graphics)
        {                
            if ((this.svgDocument.GetSelection().Count == 1 && (this.svgDocument.GetSelection()[0] is SVGConnectionElement)) == false)
            {
                this.outlinePath.GetBounds();
                if (svgDocument.GetSelection().Count > 0)
                {
                    PointF pointCenter = PointF.Empty;
                    if (ClickLocation.IsEmpty)
                    {
                        var point = new[] { CenterPoint };
                        ViewMatrix.TransformPoints(point);
                        AnchorPoint = point[0];
                        pointCenter = point[0];
                    }
                    else
                    {
                        AnchorPoint = pointCenter = ClickLocation;

                        // Invert works in place, so it runs on a clone to leave ViewMatrix
                        // untouched; the using block disposes the clone.
                        using (var invert = ViewMatrix.Clone())
                        {
                            invert.Invert();
                            var point = new[] { (PointF)ClickLocation };
                            invert.TransformPoints(point);
                            CenterPoint = point[0];
                        }                    
                    }
                    // The click is consumed once. Later draws take the first branch, and since
                    // CenterPoint now holds the click's document position, the marker stays where
                    // it was placed.
                    ClickLocation = Point.Empty;

                    // The value 6 is the ellipse's full width and height. The integer division 6 /
                    // 2 = 3 offsets it, so the circle spans pointCenter ±3.
                    int elementSizeHalf = 6;

                    // The container scopes the SmoothingMode change, and EndContainer restores the
                    // caller's graphics state.
                    var state = graphics.BeginContainer();
                    graphics.SmoothingMode = SmoothingMode.HighQuality;
                    // Only the drawing depends on the tool and the flag; AnchorPoint and
                    // CenterPoint are updated either way.
                    if (ActiveTool is Tools.VectorTransformTool && this.ShowCenterPointGrap)
                    {
                        graphics.FillEllipse(this.BackgroundBrush,
                            (float)(pointCenter.X - elementSizeHalf / 2),
                            (float)(pointCenter.Y - elementSizeHalf / 2),
                            (float)elementSizeHalf,
                            (float)elementSizeHalf
                        );
                        graphics.DrawEllipse(this.CenterPen,
                            (float)(pointCenter.X - elementSizeHalf / 2),
                            (float)(pointCenter.Y - elementSizeHalf / 2),
                            (float)elementSizeHalf,
                            (float)elementSizeHalf
                        );
                        // A 1×1 ellipse marks the exact center pixel inside the ring.
                        graphics.DrawEllipse(this.CenterPen, pointCenter.X - 0.5f, pointCenter.Y - 0.5f, 1, 1);
                    }
                    graphics.EndContainer(state);
                }
            }
        }

        /// <summary>
        /// Input is ignored with no document or in the designer.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (this.GetDocument() == null || this.DesignMode)
            {
                return;
            }

            this.isPressed = true;
            this.Focus();
            this.ImeMode = ImeMode.On;

            // DragOrigin is cleared only when no tool is active or the tool has seen a mouse up. A
            // tool in a multi-click operation keeps its origin across presses.
            if (this.ActiveTool == null || this.ActiveTool.mouseUpSeen)
            {
                this.DragOrigin = Point.Empty;
            }
            // A right-click over the ruler opens the context menu and passes the raw, unsnapped
            // event to base handlers.
            if (e.Button == MouseButtons.Right && this.IsOverRuler(new Point(e.X, e.Y)) && this.contextMenu != null)
            {
                this.contextMenu.Show(this, new Point(e.X, e.Y));
                base.OnMouseDown(e);
                return;
            }
            if (this.ruler.Visible) // 座標ガイドスケールが表示されている場合
            {
                // Presses within RulerSize of the left or top edge fall on the ruler strip; they
                // skip snapping and the drag origin.
                if (e.X <= this.RulerSize || e.Y <= this.RulerSize)
                {
                    base.OnMouseDown(e);
                    return;
                }
            }
            // Snapping runs against the current DragOrigin. For an idle tool that origin was just
            // cleared, so the Shift 45-degree constraint cannot apply to the first press.
            var e2 = this.ApplySnapping(new PointF(e.X, e.Y), e.Button);
            if (e.Button == MouseButtons.Right && this.ActiveTool is Tools.VectorTransformTool)
            {
                // A right-click with the transform tool selects the element under the cursor
                // before base handlers see the event.
                this.SelectElementAt(new Point(e.X, e.Y));
            }
            if (this.ActiveTool == null || this.ActiveTool.mouseUpSeen)
            {
                // The rounded, snapped press point becomes the origin for later Shift-constrained
                // snapping.
                this.DragOrigin = Point.Round(e2);
            }
            if (e.Button == MouseButtons.Left)
            {
                // The raw press position is kept so OnMouseMove can tell a stationary press from a
                // drag; allowResize stays true until the pointer moves.
                this.lastPanPoint = new Point(e.X, e.Y);
                this.allowResize = true;
            }
            // X and Y carry the snapped point truncated to int; the trailing arguments keep the
            // raw position.
            base.OnMouseDown(new InputEvents.ScaledMouseEventArgs(e.Button, e.Clicks, (int)e2.X, (int)e2.Y, e.Delta, e.X, e.Y));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (this.GetDocument() == null || this.DesignMode)
            {
                return;
            }

            if (this.isPressed)
            {
                // Any move away from the press point while the left button is held clears
                // allowResize, so OnClick then does nothing.
                if (this.allowResize && e.Button == MouseButtons.Left)
                {
                    if (new Point(e.X, e.Y) != this.lastPanPoint)
                    {
                        this.allowResize = false;
                    }
                }
                // Only moves during a press are snapped; hover moves reach base handlers
                // unchanged.
                var e2 = this.ApplySnapping(new PointF(e.X, e.Y), e.Button);
                base.OnMouseMove(new InputEvents.ScaledMouseEventArgs(e.Button, e.Clicks, (int)e2.X, (int)e2.Y, e.Delta, e.X, e.Y));
            }
            else
            {
                base.OnMouseMove(e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (this.GetDocument() == null || this.DesignMode)
            {
                return;
            }

            // Content is made visible before the isPressed check, so it is restored even for a
            // release with no matching press.
            this.SetContentVisible(true);
            if (this.isPressed == false)
            {
                return;
            }
            var e2 = this.ApplySnapping(new PointF(e.X, e.Y), e.Button);
            base.OnMouseUp(new InputEvents.ScaledMouseEventArgs(e.Button, e.Clicks, (int)e2.X, (int)e2.Y, e.Delta, e.X, e.Y));
            this.SetContentVisible(true);
        }

        /// <summary>
        /// Acts only while allowResize is still true, that is, when the pointer did not move after
        /// a left press. The element is looked up at the current cursor position. If an
        /// ElementClick handler clears Bubble, the base Click event is suppressed.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            if (this.allowResize)
            {
                SVGElement se = null;
                se = this.GetElementAtLocation(this.PointToClient(MousePosition));
                if (se != null)
                {
                    var myEvent = new ElementClickEventArgs(se, MouseClickType.SingleClick, MouseButtons);
                    OnElementClick(myEvent);
                    if (!myEvent.Bubble)
                    {
                        return;
                    }
                }
                base.OnClick(e);
            }
        }

        /// <summary>
        /// Returns the point unchanged unless grid alignment is on. Otherwise it converts to view
        /// coordinates, rounds each enabled axis to the nearest multiple of the grid size, and
        /// converts back to client coordinates.
        /// </summary>
        internal PointF SnapToGrid(PointF point, bool xAlign, bool yAlign)
        {
            if ((this.VisualAlignment & VisualAlignment.Grid) != VisualAlignment.Grid)
            {
                return point;
            }
            var viewPoint = this.PointClientToView(point);
            var gridSize = this.gridSettings.Size;
            float height = gridSize;
            float width = gridSize;

            // Adding half a cell before flooring rounds to the nearest grid line on both sides of
            // zero; e.g. size 10, view x 14 gives 1, x 16 gives 2 and x -7 gives -1.
            var rx = (int)Math.Floor((viewPoint.X + width / 2) / width);
            var ry = (int)Math.Floor((viewPoint.Y + height / 2) / height);
            // The int casts make the snapped coordinate a whole number; an axis that is not
            // aligned keeps its exact view value.
            viewPoint = new PointF(xAlign ? (int)(rx * width) : viewPoint.X, yAlign ? (int)(ry * height) : viewPoint.Y);
            return this.PointViewToClient(viewPoint);
        }

        internal HitFlags SnapToGuides(ref PointF pointClient)
        {
            return this.SnapToGuideAxes(ref pointClient, true, true);
		}
		
        /// <summary>
        /// Vertical guides supply x positions and horizontal guides supply y positions. The
        /// returned flags say which axes matched, and 0 means none matched or guides are off.
        /// </summary>
        internal HitFlags SnapToGuideAxes(ref PointF pointClient, bool xAlign, bool yAlign)
        {
            if ((this.VisualAlignment & VisualAlignment.Guide) != VisualAlignment.Guide)
            {
                return 0;
            }
            var pointView = this.PointClientToView(pointClient);
            float px = pointView.X;
            float py = pointView.Y;

            HitFlags result = 0;

            if (this.VerticalGuides.Count > 0)
            {
                if (xAlign)
                {
                    // The guide values are copied into a new array because SnapToNearestValue
                    // sorts its argument in place.
                    var xes = new int[this.VerticalGuides.Count];
                    this.VerticalGuides.CopyTo(xes);

                    if (SnapToNearestValue(ref px, xes))
                    {
                        result |= HitFlags.X;
                        pointView = new PointF(px, pointView.Y);
                    }
                }
            }
            if (this.HorizontalGuides.Count > 0)
            {
                if (yAlign)
                {
                    var yes = new int[this.HorizontalGuides.Count];
                    this.HorizontalGuides.CopyTo(yes);

                    if (SnapToNearestValue(ref py, yes))
                    {
                        result |= HitFlags.Y;
                        pointView = new PointF(pointView.X, py);
                    }
                }
            }

            // The point is converted back to client coordinates even when no guide matched.
            pointClient = this.PointViewToClient(pointView);
            return result;
        }

        /// <summary>
        /// Text editing always gets the raw point.
        /// </summary>
        private PointF ApplySnapping(PointF point, MouseButtons button)
        {
            if (this.ActiveTool is Modes.TextEditTool)
            {
                return point;
            }

            // Shift plus a left drag, with a tool that can connect and a known drag origin,
            // constrains the point to 45-degree directions from the origin.
            if (button == MouseButtons.Left &&
                (ModifierKeys & Keys.Shift) == Keys.Shift &&
                this.ActiveTool != null&&
                this.ActiveTool.CanConnect() &&
                this.DragOrigin.IsEmpty == false)

            {
                // A pending point (view coordinates) overrides the origin, so the constraint runs
                // from that point.
                if (PendingPoint != null)
                {
                    DragOrigin = Point.Round(PointViewToClient((PointF)PendingPoint));
                }
                
                PointF PointF起点 = (PointF)DragOrigin;
                PointF PointFクリック = point;
                
                float fRadian = Geometry.GeometryUtil.DegreesFromPoints(PointF起点, PointFクリック);
                // The angle is quantized to a multiple of 45. For example, 50 gives 50/45 ≈ 1.11,
                // which rounds to 1, or 45. Math.Round uses banker's rounding here, so 22.5 (0.5)
                // becomes 0 and 67.5 (1.5) becomes 2.
                float fDegree = fRadian / 45;
                fDegree = (int)Math.Round(fDegree, 0);
                fDegree *= 45;

                fRadian = (float)((fDegree / 180) * Math.PI); // ラディアンを求める


                // The distance to the cursor is kept, so the result lies on the chosen direction
                // at the same length as the drag.
                float fLen = (float)Math.Sqrt(Math.Pow(PointFクリック.X - PointF起点.X, 2) + Math.Pow(PointFクリック.Y - PointF起点.Y, 2));						// 線の長さを求める

                float X = (float)PointF起点.X + (float)(fLen * Math.Cos(fRadian));
                float Y = (float)PointF起点.Y + (float)(fLen * Math.Sin(fRadian));


                // For axis-aligned directions the origin's coordinate is reused exactly. Cos and
                // sin of those angles do not give exact zeros in floating point.
                if (fDegree == 90 || fDegree == 270)
                {
                    return new PointF(PointF起点.X, Y);
                }
                else if (fDegree == 180 || fDegree == 0 || fDegree == 360)
                {
                    return new PointF(X, PointF起点.Y);
                }
                else
                {
                    return new PointF(X, Y);
                }
            }
            // A left button with neither grid nor guide alignment enabled returns the point
            // unchanged.
            if (button == MouseButtons.Left &&
                (this.VisualAlignment & VisualAlignment.Grid) != VisualAlignment.Grid &&
                (this.VisualAlignment & VisualAlignment.Guide) != VisualAlignment.Guide)
            {
                return point;
            }

            // Guides take priority, and the grid snaps only the axes no guide matched. Other
            // buttons, and tools with snapping disabled, return the point unchanged.
            if (button == MouseButtons.Left && this.ActiveTool != null && this.ActiveTool.IsSnapEnabled())
            {
                // The grid snaps each axis that no guide matched.
                HitFlags eFlag = this.SnapToGuides(ref point);
                point = this.SnapToGrid(point, (eFlag & HitFlags.X) != HitFlags.X, (eFlag & HitFlags.Y) != HitFlags.Y);
            }

            return point;
        }

        /// <summary>
        /// Sorts values in place, then binary-searches for a value within ConnectablePointSize of
        /// px and writes it into px. When the range collapses, both ends are checked. Example:
        /// values {0,100,200}, px 103, size 5. The middle value 100 is 3 away, so px becomes 100.
        /// With px 150, j moves to 1, the index collapses, and 100 and 200 are both 50 away, so the
        /// result is false.
        /// </summary>
        private bool SnapToNearestValue(ref float px, int[] values)
        {
            if (values == null || values.Length == 0)
            {
                return false;
            }

            Array.Sort(values);
            int j = 0;
            int i = values.Length - 1;
            int index = (j + i) / 2;
            int targetX;
            // With one value, j equals i, the loop is skipped, and the end checks below test that
            // value.
            while (j < i)
            {
                targetX = values[index];
                if (Math.Abs(targetX - px) < ConnectablePointSize)
                {
                    px = targetX;
                    return true;
                }
                else if (targetX > px)
                {
                    i = index;
                }
                else
                {
                    j = index;
                }

                index = (j + i) / 2;
                if (index == j || index == i)
                {
                    j = index;
                    break;
                }
            }
            {
                float dX = values[j];
                if (Math.Abs(px - dX) < ConnectablePointSize)
                {
                    px = values[j];
                    return true;
                }
            }
            {
                if (Math.Abs(px - values[i]) < ConnectablePointSize)
                {
                    px = values[i];
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The active tool gets the key first; if it handles it, nothing else runs.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (this.ActiveTool != null)
            {
                if (this.ActiveTool.ProcessDialogKey(keyData))
                {
                    return true;
                }
            }
            // Keyboard edits are applied only when no mouse button is down, so they cannot
            // interleave with a drag.
            if (MouseButtons == MouseButtons.None)
            {
                if (keyData == Keys.Delete)
                {
                    if (ActiveTool != null)
                    {
                        ActiveTool.Reset();
                    }
                    this.DeleteSelection();
                    return true;
                }

                using (Matrix matrix = new Matrix())
                {
                    switch (keyData)
                    {
                        // Tab is consumed, so it does not move focus out of the control.
                        case Keys.Tab:
                            return true;

                        case Keys.Left:
                            matrix.Translate(-1f, 0f);
                            break;

                        case Keys.Right:
                            matrix.Translate(1f, 0f);
                            break;

                        case Keys.Up:
                            matrix.Translate(0f, -1f);
                            break;

                        case Keys.Down:
                            matrix.Translate(0f, 1f);
                            break;
                    }
                    // Only arrow keys change the matrix. Other keys leave it as the identity and
                    // fall through to base processing. Any tool operation in progress is reset
                    // before the selection moves by one unit.
                    if (matrix.IsIdentity == false)
                    {
                        if (ActiveTool != null)
                        {
                            ActiveTool.Reset(); // Cancel
                        }

                        this.TransformSelection(matrix);
                        return true;
                    }
                }
            }

            return base.ProcessDialogKey(keyData);
        }


        /// <summary>
        /// The KeyPress event is raised only while autoSave is set.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (this.autoSave)
            {
                base.OnKeyPress(e);
            }
        }

        /// <summary>
        /// The active tool is offered Delete first. The Delete protection flag then blocks removal
        /// entirely.
        /// </summary>
        internal void DeleteSelection()
        {
            if (this.ActiveTool != null && this.ActiveTool.ProcessDialogKey(Keys.Delete))
            {
                return;
            }
            if ((this.protectionMode & ProtectType.Delete) == ProtectType.Delete)
            {
                return;
            }
            var doc = this.GetDocument();
            if (doc == null)
            {
                return;
            }


            if (doc.GetSelection().Count > 0)
            {
                // The prior recording flag is saved and recording is turned on. All removals are
                // then committed as undo records together, and the caller's recording state is
                // restored.
                var accEnableSelectionSVGElement = doc.IsRecording();
                doc.SetRecording(true);
                // The loop walks an array copy, so removals do not disturb the enumeration.
                foreach (var item in doc.GetSelection().ToArray())
                {
                    // The root element and elements without a parent are never removed.
                    if (item != this.GetDocument().RootElement && item.ParentElement != null)
                    {
                        item.ParentElement.RemoveChild(item);
                    }
                }
                doc.CommitUndoRecords();
                doc.SetRecording(accEnableSelectionSVGElement);
                doc.SetSelectionFromCollection(null);
            }
        }

        internal void InitializeMenuHandler()
        {
            // The drop handler receives this control.
            this.menuHandler = new DragDropBehaviors.ConnectionDropHandler(this);
        }

        private void RefreshView(bool genericsetting)
        {
            // Re-renders the back buffer for the whole client area.
            this.RenderBackBuffer(genericsetting, this.ClientRectangle);
        }

        /// <summary>
        /// Sets the root element's viewport to the client size, then reads its width and height. A
        /// zero dimension falls back to the control's own size; for example, a root Width of 0
        /// yields this.Width.
        /// </summary>
        private void UpdateDocumentSize()
        {
            if (svgDocument == null)
            {
                return;
            }
            SVGSVGElement element = svgDocument.RootElement;
            float width = 0f;
            float height = 0f;

            if (element != null)
            {
                element.SetViewportSize(this.ClientSize);
                if (element != null)
                {
                    width = element.Width.Value;
                    height = element.Height.Value;
                }
            }

            if (width == 0) width = this.Width;
            if (height == 0) height = this.Height;

            this.documentSize = new SizeF(width, height);
        }

        /// <summary>
        /// Draws one tile bitmap of grid lines and fills the target rectangle with it as a texture.
        /// Each scale is rounded to one decimal. A fractional scale makes the tile ten cells wide
        /// so its size is a whole pixel count. For example, scale 2.5 gives a 25-pixel tile with
        /// lines at 2.5, 5, …, 22.5, while scale 3.0 gives a 3-pixel tile.
        /// </summary>
        private void DrawGridBackground(Graphics graphics, RectangleF rect, SizeF scale)
        {
            if (!this.gridSettings.Visible)
            {
                return;
            }

            float goalSX = (float)Math.Round(scale.Width, 1);
            float goalSY = (float)Math.Round(scale.Height, 1);

            int backColorPictWidth = (int)(goalSX - (int)goalSX != 0 ? goalSX * 10 : goalSX);
            int backColorPictHeight = (int)(goalSY - (int)goalSY != 0 ? goalSY * 10 : goalSY);

            using (var backColorBitmap = new Bitmap(backColorPictWidth, backColorPictHeight))
            using (Pen pen = new Pen(gridSettings.Color))
            {
                pen.DashStyle = DashStyle.Dot;
                using (Graphics textureGraphics = Graphics.FromImage(backColorBitmap))
                {
                    // Non-normal grid types get a dash pattern of short dashes separated by gaps
                    // of the cell size, which draws dotted rather than continuous lines.
                    if (gridSettings.GridType != GridType.Normal)
                    {
                        pen.DashPattern = new[] { 0.2f, goalSX, 0.2f };
                    }

                    // At most nine interior lines are drawn per axis, and the loop stops once a
                    // line would fall past the tile edge.
                    for (int i = 1; i < 10; i++)
                    {
                        if (i * goalSX > backColorBitmap.Width)
                        {
                            break;
                        }
                        textureGraphics.DrawLine(pen, (i * goalSX), 0, (i * goalSX), backColorBitmap.Height);
                    }

                    for (int i = 1; i < 10; i++)
                    {
                        if (i * goalSY > backColorBitmap.Height)
                        {
                            break;
                        }

                        textureGraphics.DrawLine(pen, 0f, i * goalSY, (float)backColorBitmap.Width, i * goalSY);
                    }

                    // The border outlines the tile edges, so each repeated tile also contributes
                    // its boundary lines.
                    textureGraphics.DrawRectangle(pen, 0, 0, backColorBitmap.Width, backColorBitmap.Height);

                    using (TextureBrush backgroundBrush = new TextureBrush(backColorBitmap))
                    {
                        // TextureBrushの不具合でグラフィックコンテナを使用
                        var state = graphics.BeginContainer();
                        // Texture brushes tile from the graphics origin. Translating to the
                        // rectangle's corner aligns the pattern with its top-left point.
                        graphics.TranslateTransform(rect.X, rect.Y);
                        graphics.FillRectangle(backgroundBrush, 0, 0, rect.Width, rect.Height);
                        graphics.EndContainer(state);
                    }
                }
            }
        }
    }
}
