/*
 * Provides the shared base for canvas tools: it listens to a VectorControl's mouse, paint and
 * ScaleChanged3 events, keeps four GraphicsPath previews with their pens and brush, and supplies
 * connection-target lookup and snap computation. The constructor builds the paths and pens from
 * canvas colours and subscribes the handlers; Dispose unsubscribes them, disposes the pens and
 * makes canvas content visible again. Subclasses fill the preview paths in their mouse handlers,
 * and DrawPaths paints them only while the canvas content is hidden, a state InvalidatePath
 * switches on. FindConnectionTargetCore scans ConnectionSources for a nearby connection point or a
 * hit outline, and ComputeSnapsCore aligns a focus path to other elements first, then to guides,
 * then to the grid, filling only axes still unset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using EldaLix;
using EldaLix.SVG;
using EldaLix.SVG.BasicShapes;
using EldaLix.Forms;

namespace ConnectionTools
{
    internal abstract partial class ShapeToolBase : CanvasTool
    {

        #region Fields

        private float[] dashPattern;

        /// <summary>
        /// The control this tool subscribes to and invalidates; it also supplies colours,
        /// HandleSize, the view transform, alignment flags and the grid and guide snapping used
        /// below. The constructor dereferences it, so it must not be null there.
        /// </summary>
        protected EldaLix.Forms.VectorControl canvas;

        /// <summary>
        /// Read by DrawPaths: when this is false, or no mouse button is held, the previews are
        /// cleared instead of drawn unless one of the operator or type exceptions there applies.
        /// </summary>
        protected bool isDragging;

        /// <summary>
        /// Guards AttachHandlers so the six event subscriptions are made at most once per instance.
        /// </summary>
        protected bool handlersAttached;

        /// <summary>
        /// Outline drawn with primaryPen. Its FillMode starts as Alternate, but InvalidateRegion
        /// sets Winding on any path it invalidates, this one included.
        /// </summary>
        protected GraphicsPath primaryPath;

        /// <summary>
        /// Filled with fillBrush by DrawPaths, which switches it to Winding first so overlapping
        /// subpaths fill solid rather than leaving holes.
        /// </summary>
        protected GraphicsPath fillPath;

        /// <summary>
        /// Drawn with dashedPen; unlike the other previews, the idle reset in DrawPaths leaves it
        /// alone, and only OnMouseLeave clears it here.
        /// </summary>
        protected GraphicsPath dashedPath;

        /// <summary>
        /// Drawn with the 3-unit secondaryPen in the canvas snap colour.
        /// </summary>
        protected GraphicsPath secondaryPath;

        protected bool fillEnabled;

        /// <summary>
        /// Starts as DodgerBlue; SyncColors replaces its colour with the canvas centre pen colour.
        /// </summary>
        protected SolidBrush fillBrush;

        protected Pen secondaryPen;

        protected Pen primaryPen;

        protected Pen dashedPen;

        /// <summary>
        /// Starts true and OnMouseUp sets it true on every release; internal so code outside this
        /// class can read or clear it.
        /// </summary>
        internal bool mouseUpSeen;

        protected PointF lastPoint;

        /// <summary>
        /// Set at the end of Dispose; IsInactive returns it and CheckCursorTarget refuses all work
        /// once it is true.
        /// </summary>
        protected bool disposed;

        /// <summary>
        /// When true, DrawPaths resets the primary, fill and secondary previews whenever no drag is
        /// in progress, subject to the exceptions tested there.
        /// </summary>
        protected bool resetOnIdle;

        private Pen handlePen;

        #endregion

        /// <summary>
        /// Subclass handlers that AttachHandlers wires to the canvas MouseDown, MouseMove, Paint
        /// and ScaleChanged3 events and that Dispose unwires; DrawPaths is the shared painting step
        /// a Paint handler can use.
        /// </summary>
        protected abstract void OnMouseDown(object sender, MouseEventArgs e);
        protected abstract void OnMouseMove(object sender, MouseEventArgs e);
        protected abstract void OnPaint(object sender, PaintEventArgs e);
        protected abstract void OnToolEvent(object sender, global::EventArguments.ElementValueEventArgs e);

        /// <summary>
        /// Builds the preview paths and brush, stores the canvas, subscribes the event handlers,
        /// then creates the pens from canvas settings. The pens read HandleSize, CenterPen and
        /// SnapColor, so the canvas must be non-null; their colours are copied once here and only
        /// SyncColors refreshes them later.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ShapeToolBase(EldaLix.Forms.VectorControl canvas)
        {
            dashPattern = new float[] { 3.0f, 3.0f, 3.0f };
            this.primaryPath = new GraphicsPath();
            this.fillPath = new GraphicsPath();
            this.dashedPath = new GraphicsPath();
            this.secondaryPath = new GraphicsPath();
            this.fillEnabled = true;
            this.fillBrush = new SolidBrush(Color.DodgerBlue);
            // Starts in the same state OnMouseUp leaves, as if no button were pressed.
            this.mouseUpSeen = true;
            // Point.Empty converts implicitly to the PointF origin (0, 0).
            this.lastPoint = Point.Empty;
            this.resetOnIdle = true;

            this.canvas = canvas;

            this.primaryPath.FillMode = FillMode.Alternate;

            // Needs this.canvas assigned first; with a null canvas no handler is subscribed, but
            // the flag is still set.
            AttachHandlers();

            // The int HandleSize becomes the pen width.
            this.handlePen = new Pen(Color.White, (float)this.canvas.HandleSize);
            this.primaryPen = new Pen(this.canvas.CenterPen.Color, 1.0f);
            // Three units wide so the secondary preview stands out from the one-unit primary and
            // dashed outlines.
            this.secondaryPen = new Pen(this.canvas.SnapColor, 3.0f);
            this.dashedPen = new Pen(this.canvas.SnapColor, 1.0f);
            // GDI+ scales dash lengths by pen width, so with width 1 this gives a dash of 3, a gap
            // of 3 and a dash of 3, repeated along the path.
            this.dashedPen.DashPattern = new float[] { 3.0f, 3.0f, 3.0f };
        }

        /// <summary>
        /// Reverses the constructor's setup: unsubscribes the handlers, disposes the three main
        /// pens and the handle pen, clears DragOrigin, marks the tool disposed and shows canvas
        /// content again before the base class cleans up.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose()
        {
            if (this.canvas != null)
            {
                // A newly created delegate for the same instance and method compares equal to the
                // subscribed one, so each -= removes the handler AttachHandlers added.
                this.canvas.MouseDown -= new MouseEventHandler(this.OnMouseDown);
                this.canvas.MouseUp -= new MouseEventHandler(this.OnMouseUp);
                this.canvas.MouseMove -= new MouseEventHandler(this.OnMouseMove);
                this.canvas.MouseLeave -= new EventHandler(this.OnMouseLeave);
                this.canvas.Paint -= new PaintEventHandler(this.OnPaint);

                this.canvas.ScaleChanged3 -= new ScaleChangedHandler(this.OnToolEvent);

            }

            this.secondaryPen.Dispose();
            this.primaryPen.Dispose();
            this.dashedPen.Dispose();

            if (this.handlePen != null)
            {
                this.handlePen.Dispose();
            }

            this.canvas.DragOrigin = Point.Empty;
            // From here on IsInactive returns true and CheckCursorTarget returns false.
            this.disposed = true;
            // Undoes the hidden-content state that InvalidatePath sets while previews are shown.
            this.canvas.SetContentVisible(true);

            base.Dispose();
        }

        #region Condition

        /// <summary>
        /// True only when the Element bit is set in the canvas VisualAlignment flags;
        /// ComputeSnapsCore runs its element-alignment pass only then.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool HasElementAlignment()
        {
            return (this.canvas.VisualAlignment & VisualAlignment.Element) == VisualAlignment.Element;
        }

        #endregion

        #region Status

        #region IsSnapEnabled

        /// <summary>
        /// Default for tools without snapping; derived tools may override it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual bool IsSnapEnabled()
        {
            return false;
        }

        #endregion

        #region CheckCursorTarget

        /// <summary>
        /// Decides whether the tool may act at the cursor. A disposed tool returns false without
        /// touching the cursor. Otherwise the canvas needs a document that allows tool edits, and
        /// under the Shape operator also an active path element. On refusal the cursor becomes
        /// Cursors.No; on success the cursor is left as it was.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool CheckCursorTarget()
        {
            if (this.disposed == true)
            {
                return (false);
            }

            // The && stops before CanToolsEdit when there is no document, so a missing document
            // yields false rather than a null dereference.
            bool canProceed = (canvas.GetDocument() != null && canvas.GetDocument().CanToolsEdit());

            if (this.canvas.CurrentOperator == Operator.Shape)
            {
                // &= can only turn a true result false; other operators skip this extra
                // requirement.
                canProceed &= (this.canvas.ActivePathElement != null);
            }

            if (!canProceed)
            {
                this.canvas.Cursor = Cursors.No;
            }

            return (canProceed);
        }

        #endregion

        #region IsInactive

        /// <summary>
        /// Default inactivity is simply the disposed flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual bool IsInactive()
        {
            return this.disposed;
        }

        /// <summary>
        /// Default answer for tools that create or edit content.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual bool IsSelectionOnly()
        {
            return (false);
        }
        #endregion

        #endregion

        #region Shared

        #region AttachHandlers

        /// <summary>
        /// Subscribes the tool's handlers to six canvas events; once handlersAttached is true,
        /// later calls do nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void AttachHandlers()
        {
            if (this.canvas != null && !this.handlersAttached)
            {
                this.canvas.MouseDown += new MouseEventHandler(this.OnMouseDown);
                this.canvas.MouseUp += new MouseEventHandler(this.OnMouseUp);
                this.canvas.MouseMove += new MouseEventHandler(this.OnMouseMove);
                this.canvas.MouseLeave += new EventHandler(this.OnMouseLeave);
                this.canvas.Paint += new PaintEventHandler(this.OnPaint);
                this.canvas.ScaleChanged3 += new ScaleChangedHandler(this.OnToolEvent);
            }

            // Set outside the if, so after the first call this method never subscribes again, even
            // if the canvas was null then.
            this.handlersAttached = true;
        }

        #endregion

        #region @event

        #region OnMouseLeave

        /// <summary>
        /// Clears the primary, dashed and secondary previews when the pointer leaves the canvas;
        /// fillPath is not touched. Each path is invalidated before Reset because InvalidateRegion
        /// needs the path's bounds, and an emptied path has fewer than two points, so it would
        /// invalidate nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnMouseLeave(object sender, EventArgs e)
        {
            GraphicsPath[] gs = new GraphicsPath[3]
	        {
		        this.primaryPath, this.dashedPath, this.secondaryPath
	        };

            foreach (GraphicsPath path in gs)
            {
                if (path != null)
                {
                    // InvalidatePath also hides canvas content, which lets the following paint
                    // pass draw the previews.
                    this.InvalidatePath(path);

                    path.Reset();
                }
            }
        }

        #endregion

        #region OnMouseUp

        /// <summary>
        /// Only records the release; derived tools add their own handling by overriding.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnMouseUp(object sender, MouseEventArgs e)
        {
            this.mouseUpSeen = true;
        }

        #endregion

        #region OnPaint

        /// <summary>
        /// Paints the preview paths; meant to be called from a Paint handler. It needs a document
        /// and a current scene, clears stale previews when no drag is active, and draws nothing
        /// while canvas content is visible.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void DrawPaths(PaintEventArgs e)
        {
            if (this.canvas.GetDocument() == null || this.canvas.CurrentScene == null)
            {
                return;
            }

            // Idle means either no drag in progress or no mouse button physically down, even if
            // isDragging is still true.
            if (this.isDragging == false || Control.MouseButtons == MouseButtons.None)
            {
                // Pie or arc operators, the Image operator, tools with resetOnIdle false and
                // ConnectionDropHandler instances keep their previews while idle and go on to the
                // drawing step.
                if (global::Operators.OperatorClassifier.IsPieOrArc(this.canvas.CurrentOperator) == false &&
                    this.canvas.CurrentOperator != Operator.Image &&
                    this.resetOnIdle == true &&
                    (this is global::DragDropBehaviors.ConnectionDropHandler) == false)
                {
                    // dashedPath is left untouched by this reset.
                    this.primaryPath.Reset();
                    this.fillPath.Reset();
                    this.secondaryPath.Reset();

                    return;
                }
            }

            // Previews are drawn only while content is hidden; InvalidateRegion with false hides
            // it, and Dispose shows it again.
            if (this.canvas.GetContentVisible() == true)
            {
                return;
            }

            // Paint order is fill, primary, secondary, dashed, so later outlines lie on top of
            // earlier ones. Any exception GDI+ raises while drawing is swallowed, leaving the
            // paint handler to finish without throwing.
            try
            {
                // Each path needs at least two points; a path with zero or one point has nothing
                // to fill or stroke.
                if (this.fillPath.PointCount > 1)
                {
                    this.fillPath.FillMode = FillMode.Winding;
                    e.Graphics.FillPath(this.fillBrush, this.fillPath);
                }

                if (this.primaryPath.PointCount > 1)
                {
                    e.Graphics.DrawPath(this.primaryPen, this.primaryPath);
                }

                if (this.secondaryPath.PointCount > 1)
                {
                    e.Graphics.DrawPath(this.secondaryPen, this.secondaryPath);
                }

                if (this.dashedPath.PointCount > 1)
                {
                    e.Graphics.DrawPath(this.dashedPen, this.dashedPath);
                }
            }
            catch
            {
            }
        }

        #endregion

        #region ProcessDialogKey

        /// <summary>
        /// Default reports every key as unhandled; derived tools override this to consume keys.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool ProcessDialogKey(Keys keyData)
        {
            return (false);
        }


        #endregion


        #endregion

        #endregion

        #region Invalidate

        /// <summary>
        /// Invalidates around the path and hides canvas content so DrawPaths will paint the
        /// preview.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void InvalidatePath(GraphicsPath path)
        {
            InvalidateRegion(path, false);
        }

        /// <summary>
        /// Invalidates the path's bounds grown by HandleSize on every side and sets canvas content
        /// visibility to contentVisible. Paths with fewer than two points do nothing, visibility
        /// included. Example: bounds (10.6, 20.2, 30.9, 5.5) with HandleSize 4 give the rectangle X
        /// 10-4=6, Y 20-4=16, Width 30+8=38, Height 5+8=13, the float parts being truncated by the
        /// int casts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void InvalidateRegion(GraphicsPath path, bool contentVisible)
        {
            if (path != null && path.PointCount > 1)
            {
                // This changes the caller's path itself, so a path invalidated here keeps the
                // Winding mode afterwards.
                path.FillMode = FillMode.Winding;

                RectangleF dirtyArea0 = path.GetBounds();

                this.canvas.SetContentVisible(contentVisible);

                int handleSize = this.canvas.HandleSize;

                Rectangle area = new Rectangle(

                    (int)dirtyArea0.X - handleSize,
                    (int)dirtyArea0.Y - handleSize,

                    (int)dirtyArea0.Width + 2 * handleSize,
                    (int)dirtyArea0.Height + 2 * handleSize
                );

                // Rectangle.IsEmpty is true only when X, Y, Width and Height are all zero, so only
                // that exact rectangle is skipped.
                if (area.IsEmpty == false)
                {
                    this.canvas.Invalidate(area);
                }
            }
        }
        #endregion

        #region Reset

        /// <summary>
        /// Empty hook for derived tools.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void Reset()
        {

        }

        #endregion

        #region Helper

        #region CalcDistance

        /// <summary>
        /// Forwards both points to GeometryUtil.GetDirection and returns its result unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected float DistanceBetween(PointF first, PointF second)
        {
            return (EldaLix.Forms.Geometry.GeometryUtil.GetDirection(first, second));
        }

        #endregion

        #region ArePointsClose

        /// <summary>
        /// Euclidean distance compared strictly against 4. Example: (0,0) and (3,2) are about 3.61
        /// apart, so this returns true; (0,0) and (4,0) are exactly 4 apart, so it returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool IsNear(PointF first, PointF second)
        {
            double distance = Math.Sqrt(Math.Pow(second.X - first.X, 2) + Math.Pow(second.Y - first.Y, 2));

            return distance < 4;
        }

        #endregion

        #region ArePointsClose

        /// <summary>
        /// Same strict test with a caller-supplied tolerance; FindConnectionTargetCore uses 6.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool IsNear(PointF first, PointF second, float tolerance)
        {
            double distance = Math.Sqrt(Math.Pow(second.X - first.X, 2) + Math.Pow(second.Y - first.Y, 2));

            return distance < tolerance;
        }

        #endregion

        #region SyncColors

        /// <summary>
        /// The chained assignment gives primaryPen and fillBrush the canvas centre pen colour, and
        /// secondaryPen takes the snap colour. dashedPen keeps the colour it received in the
        /// constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void SyncColors()
        {
            this.primaryPen.Color = fillBrush.Color = canvas.CenterPen.Color;
            secondaryPen.Color = canvas.SnapColor;
        }

        #endregion

        #region FindConnectionTarget

        /// <summary>
        /// Convenience overload: the matched outline's bounds go into a local that is thrown away,
        /// and no connection is passed to RequestConnect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected global::Drawing.IPathProvider FindConnectionTarget(PointF point, ref PointF snappedPoint, ref int index, ConnectionTargetType targetType)
        {
            RectangleF dirtyArea0 = RectangleF.Empty;
            return FindConnectionTargetCore(point, ref snappedPoint, ref dirtyArea0, ref index, targetType, null);
        }

        /// <summary>
        /// Passes the caller's bounds through; they are written only when the match is an outline
        /// hit, not a connection point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected global::Drawing.IPathProvider FindConnectionTarget(PointF point, ref PointF snappedPoint, ref RectangleF bounds, ref int index, ConnectionTargetType targetType)
        {
            return FindConnectionTargetCore(point, ref snappedPoint, ref bounds, ref index, targetType, null);
        }

        /// <summary>
        /// Passes the connection through so RequestConnect can judge this particular connection;
        /// the bounds are discarded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected global::Drawing.IPathProvider FindConnectionTarget(PointF point, ref PointF snappedPoint, ref int index, ConnectionTargetType targetType, SVGConnectionElement connection)
        {
            RectangleF dirtyArea1 = RectangleF.Empty;
            return FindConnectionTargetCore(point, ref snappedPoint, ref dirtyArea1, ref index, targetType, connection);
        }

        /// <summary>
        /// Returns the first ConnectionSources item, scanning from the last one back, whose
        /// transformed connection point lies within 6 units of point or whose transformed outline
        /// contains point. Non-Source targets must also be accepted by RequestConnect. On a point
        /// match index is that point's position; on an outline match or no match it stays -1.
        /// snappedPoint is written as soon as a point is near, even when RequestConnect then
        /// rejects it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected global::Drawing.IPathProvider FindConnectionTargetCore(PointF point, ref PointF snappedPoint, ref RectangleF bounds, ref int index, ConnectionTargetType targetType, SVGConnectionElement connection)
        {
            SVGElementCollection items = this.canvas.ConnectionSources;
            index = -1;

            // Reverse order means that when several items qualify, the one nearer the end of
            // ConnectionSources is found first.
            for (int n = items.Count - 1; n >= 0; n--)
            {
                SVGTransformableElement item = items[n] as SVGTransformableElement;

                global::Drawing.IPathProvider pathProvider = item as global::Drawing.IPathProvider;

                // Items that are not transformable elements or do not provide a path are skipped.
                if (item != null && pathProvider != null)
                {
                    PointF[] points = item.ConnectionPoints;

                    // An item with null ConnectionPoints is skipped entirely, including the
                    // outline hit test.
                    if (points != null)
                    {
                        // Create actual geometry

                        points = points.Clone() as PointF[];

                        // Cloning the points array and the outline lets both be transformed by the
                        // element matrix without altering the element's own data; both using
                        // blocks dispose their objects on return or continue.
                        using (Matrix matrix = this.canvas.GetElementMatrix(item))
                        {
                            using (GraphicsPath gItemActualReferenceLine = pathProvider.GPath.Clone() as GraphicsPath)
                            {
                                gItemActualReferenceLine.Transform(matrix);

                                if (points.Length > 0)
                                {
                                    matrix.TransformPoints(points);

                                    // The first point within tolerance in array order wins, not
                                    // the nearest. Example: with point (0,0) and connection points
                                    // (5,0), (1,0), index 0 is chosen because 5 is already under
                                    // 6.
                                    for (int j = 0; j < points.Length; j++)
                                    {
                                        if (this.IsNear(point, points[j], 6.0f))
                                        {
                                            snappedPoint = points[j];

                                            // Source targets are accepted without asking the
                                            // canvas; other types pass the point index and point
                                            // count to RequestConnect.
                                            if (targetType != ConnectionTargetType.Source)
                                            {
                                                if (this.canvas.RequestConnect(item, j, points.Length, targetType, connection == null ? null : connection) == false)
                                                {
                                                    // This continue belongs to the inner loop, so a
                                                    // rejected point moves on to the next point of the
                                                    // same item.
                                                    continue;
                                                }
                                            }

                                            index = j;

                                            return (pathProvider);
                                        }
                                    }
                                }

                                // GraphicsPath.IsVisible tests whether point falls inside the
                                // filled area of the transformed outline.
                                if (gItemActualReferenceLine.IsVisible(point))
                                {
                                    if (targetType != ConnectionTargetType.Source)
                                    {
                                        // Index -1 asks about connecting to the element as a whole
                                        // rather than to one point.
                                        if (this.canvas.RequestConnect(item, -1, points.Length, targetType, connection == null ? null : connection) == false)
                                        {
                                            // This continue belongs to the outer loop: it leaves
                                            // both using blocks, which disposes the matrix and
                                            // path copy, and moves on to the next item.
                                            continue;
                                        }
                                    }

                                    // The caller receives the outline's bounds in transformed
                                    // coordinates; index stays -1.
                                    bounds = gItemActualReferenceLine.GetBounds();

                                    return (pathProvider);
                                }
                            }
                        }
                    }
                }
            }

            // Nothing matched: index is -1, and snappedPoint may still hold a point that
            // RequestConnect rejected.
            return (null);
        }

        #endregion

        #region OnTargetChanged

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnTargetChanged(SVGTransformableElement element)
        {
        }

        #endregion

        #endregion

        #region VirtualRegion

        #region CanConnect

        /// <summary>
        /// Default lets every tool connect; derived tools may override it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual bool CanConnect()
        {
            return true;
        }

        #endregion

        #region ResetState
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void ResetState()
        {
        }

        #endregion

        #region SupportsBehavior

        /// <summary>
        /// Default supports every behavior value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual bool SupportsBehavior(Behavior behavior)
        {
            return true;
        }

        #endregion

        #endregion

        #region GuidesBuilder

        #region ComputeSnaps

        /// <summary>
        /// Element, grid and guide snapping are all enabled, and nothing is excluded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected SnapResult[] ComputeSnaps(GraphicsPath guidePath, GraphicsPath focusPath, SnapSides sides)
        {
            return ComputeSnapsCore(guidePath, focusPath, sides, null, true, true, true);
        }

        /// <summary>
        /// Element snapping is always on here; the first excluded element is treated as the source
        /// being moved and is ignored along with its descendants.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected SnapResult[] ComputeSnapsWithElements(GraphicsPath guidePath, GraphicsPath focusPath, SnapSides sides, SVGElement[] excluded, bool useGrid, bool useGuides)
        {
            return ComputeSnapsCore(guidePath, focusPath, sides, excluded, true, useGrid, useGuides);
        }

        /// <summary>
        /// Computes at most one x snap and one y snap for focusPath and rebuilds guidePath with the
        /// guide lines to draw. Element alignment comes first, then guides, then the grid; the
        /// later passes only fill an axis still null. Returns null when no sides are requested,
        /// when focusPath is null, or when no snap is found; otherwise an array with the x result
        /// before the y result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected SnapResult[] ComputeSnapsCore(GraphicsPath guidePath, GraphicsPath focusPath, SnapSides sides, SVGElement[] excluded, bool useElements, bool useGrid, bool useGuides)
        {
            if (sides == SnapSides.None || focusPath == null)
            {
                return (null);
            }

            List<SnapResult> results = new List<SnapResult>();

            // xSnap holds x positions (IsHorizontal true, drawn as vertical guide lines) and ySnap
            // y positions (IsHorizontal false, drawn as horizontal lines).
            SnapResult? xSnap = null;
            SnapResult? ySnap = null;

            // The element pass needs at least two points in the focus path and the Element
            // alignment flag on the canvas.
            if (focusPath.PointCount > 1 && this.HasElementAlignment())
            {
                if (useElements == true)
                {
                    SVGElement sourceWillBecomeReference = null;

                    // Only the first excluded element is used; any others are not consulted.
                    if (excluded != null && excluded.Length > 0)
                    {
                        sourceWillBecomeReference = excluded[0];
                    }

                    RectangleF dirtyArea0 = focusPath.GetBounds();

                    // Bounds with both width and height zero skip the element pass; a zero-width
                    // but non-zero-height path still takes part.
                    if (dirtyArea0.Height > 0.0f || dirtyArea0.Width > 0.0f)
                    {
                        // guidePath is cleared only when the element pass runs, so if this block
                        // is skipped it keeps whatever the caller left in it.
                        guidePath.Reset();

                        float? bestVerticalDistance = null;
                        float? bestHorizontalDistance = null;

                        // Presetting the best distance to zero, instead of leaving it null, fixes
                        // the comparison at 1030 against zero for an axis with no centre or edge
                        // request. Candidates with a positive offset then never
                        // replace that axis's guide, though the snap result itself may still be
                        // set.
                        if ((sides & SnapSides.VisualCenterYWithAnchorTarget) != SnapSides.VisualCenterYWithAnchorTarget && (sides & SnapSides.LeftAlignment) != SnapSides.LeftAlignment && (sides & SnapSides.RightAlignment) != SnapSides.RightAlignment)
                        {
                            bestVerticalDistance = 0.0f;
                        }

                        if ((sides & SnapSides.VisualCenterXWithAnchorTarget) != SnapSides.VisualCenterXWithAnchorTarget && (sides & SnapSides.TopAlignment) != SnapSides.TopAlignment && (sides & SnapSides.BottomAlignment) != SnapSides.BottomAlignment)
                        {
                            bestHorizontalDistance = 0.0f;
                        }

                        // Collect the winning vertical lines (gGuideRight) and horizontal lines
                        // (gGuideBottom) across all targets before they are copied into guidePath.
                        GraphicsPath gGuideRight = new GraphicsPath();
                        GraphicsPath gGuideBottom = new GraphicsPath();

                        // The view matrix is cloned so the using block disposes only the copy and
                        // leaves the canvas's matrix alone.
                        using (Matrix viewMatrix = canvas.GetViewTransform().Clone())
                        {
                            using (GraphicsPath gTmp = new GraphicsPath())
                            {
                                // Candidates come from ConnectionTargets; the direct cast throws
                                // if an entry is not an SVGTransformableElement.
                                foreach (SVGElement item in canvas.ConnectionTargets)
                                {
                                    SVGTransformableElement element = (SVGTransformableElement)item;
                                    global::Drawing.IPathProvider pathItem = element as global::Drawing.IPathProvider;

                                    // Skips the source element itself, its descendants, and
                                    // targets whose path is missing or has fewer than two points.
                                    if (object.ReferenceEquals(element, sourceWillBecomeReference) || pathItem == null || pathItem.GPath == null || pathItem.GPath.PointCount < 2 || this.IsDescendantOf(element, sourceWillBecomeReference))
                                    {
                                        continue;
                                    }

                                    // A centre match on an axis suppresses the edge checks for
                                    // that axis on this target.
                                    bool centerXFound = false, centerYFound = false;

                                    // Signed offsets (target coordinate minus focus coordinate) of
                                    // this target's current best candidate per axis; null means no
                                    // candidate yet.
                                    float? itemHorizontalDistance = null;
                                    float? itemVerticalDistance = null;

                                    // Per-target scratch paths: gItemTmpGuides for vertical lines,
                                    // gItemTmpGuides2 for horizontal lines.
                                    GraphicsPath gItemTmpGuides = new GraphicsPath();
                                    GraphicsPath gItemTmpGuides2 = new GraphicsPath();

                                    gTmp.Reset();

                                    gTmp.AddPath(pathItem.GPath, false);

                                    // Maps the target path to user space and then to view space;
                                    // its bounds are compared directly with focusPath's bounds, so
                                    // the focus path is expected in those same view coordinates.
                                    gTmp.Transform(element.GetMatrixToUserSpace());
                                    gTmp.Transform(viewMatrix);

                                    RectangleF targetBounds = gTmp.GetBounds();

                                    // Compares vertical centres. Example: target Top 100 and
                                    // Height 40 give y 120; focus Top 110 and Bottom 126 give
                                    // centre 118, so the offset is +2. If that is under
                                    // ConnectablePointSize, a horizontal line at y 120 is added
                                    // and ySnap gets Position 120 and Distance 2.
                                    if ((sides & SnapSides.VisualCenterXWithAnchorTarget) == SnapSides.VisualCenterXWithAnchorTarget)
                                    {
                                        float[] yValues = new float[] { targetBounds.Top + targetBounds.Height / 2.0f };

                                        SnapSides[] types = new SnapSides[] { SnapSides.VisualCenterXWithAnchorTarget };

                                        // The value arrays hold one entry, so this loop runs at
                                        // most once and the n != 0 test below never breaks.
                                        for (int n = 0; n < yValues.Length; n++)
                                        {
                                            float y = yValues[n];
                                            
                                            float distance = Math.Abs(y - (dirtyArea0.Bottom + dirtyArea0.Top) / 2.0f);

                                            // Candidates at or beyond ConnectablePointSize away
                                            // are ignored.
                                            if (distance >= EldaLix.Forms.VectorControl.ConnectablePointSize)
                                            {
                                                continue;
                                            }

                                            float distanceDiff = y - (dirtyArea0.Bottom + dirtyArea0.Top) / 2.0f;

                                            // The guide spans from the leftmost to the rightmost
                                            // of the two boxes and is extended 20 units at both
                                            // ends.
                                            float newX = (targetBounds.Left < dirtyArea0.Left) ? targetBounds.Left : dirtyArea0.Left;
                                            float newX2 = (targetBounds.Right < dirtyArea0.Right) ? dirtyArea0.Right : targetBounds.Right;


                                            // GUIDE : Horizontal line

                                            if (itemHorizontalDistance.HasValue == false)
                                            {
                                                itemHorizontalDistance = distanceDiff;
                                            }

                                            // Within one target, a candidate with a larger signed
                                            // offset than the one already kept is dropped, a
                                            // smaller one replaces the kept lines, and an equal
                                            // one adds to them.
                                            if (itemHorizontalDistance.Value < distanceDiff)
                                            {
                                                break;
                                            }

                                            if (itemHorizontalDistance.Value > distanceDiff)
                                            {
                                                gItemTmpGuides2.Reset();
                                            }

                                            gItemTmpGuides2.StartFigure();
                                            gItemTmpGuides2.AddLine(newX - 20.0f, y, newX2 + 20.0f, y);

                                            itemHorizontalDistance = distanceDiff;

                                            // ySnap is overwritten by every target that yields a
                                            // candidate, so it reflects the last matching target
                                            // in ConnectionTargets, whereas the guide lines are
                                            // chosen by the comparison after the edge checks.
                                            ySnap = new SnapResult(SnapSides.VisualCenterXWithAnchorTarget, types[n], false, y, distanceDiff);

                                            if (n != 0)
                                            {
                                                break;
                                            }

                                            centerYFound = true;

                                            // When shifting by the offset also lines up the tops,
                                            // the heights are equal, so the target's top and
                                            // bottom lines are drawn too. Example: target Top 100
                                            // Height 40, focus Top 102 Height 40; the offset is -2
                                            // and 102-2=100, so three lines result.
                                            if (dirtyArea0.Top + distanceDiff != targetBounds.Top)
                                            {
                                                break;
                                            }

                                            gItemTmpGuides2.StartFigure();
                                            gItemTmpGuides2.AddLine(newX - 20.0f, targetBounds.Top, newX2 + 20.0f, targetBounds.Top);

                                            gItemTmpGuides2.StartFigure();
                                            gItemTmpGuides2.AddLine(newX - 20.0f, targetBounds.Bottom, newX2 + 20.0f, targetBounds.Bottom);

                                            break;
                                        }
                                    }

                                    // The horizontal counterpart of the block above: it compares
                                    // the horizontal centres of the two boxes and produces a
                                    // vertical guide line and xSnap.
                                    if ((sides & SnapSides.VisualCenterYWithAnchorTarget) == SnapSides.VisualCenterYWithAnchorTarget)
                                    {
                                        SnapSides[] types = new SnapSides[] { SnapSides.VisualCenterYWithAnchorTarget };

                                        float[] xValues = new float[] { targetBounds.Left + targetBounds.Width / 2.0f };

                                        for (int n = 0; n < xValues.Length; n++)
                                        {
                                            float x = xValues[n];

                                            float distance = Math.Abs(x - (dirtyArea0.Left + dirtyArea0.Right) / 2.0f);

                                            if (distance >= EldaLix.Forms.VectorControl.ConnectablePointSize)
                                            {
                                                continue;
                                            }

                                            float distanceDiff = x - (dirtyArea0.Left + dirtyArea0.Right) / 2.0f;

                                            float newY = (targetBounds.Top < dirtyArea0.Top) ? targetBounds.Top : dirtyArea0.Top;
                                            float newY2 = (targetBounds.Bottom < dirtyArea0.Bottom) ? dirtyArea0.Bottom : targetBounds.Bottom;


                                            // GUIDE : Vertical line

                                            if (itemVerticalDistance.HasValue == false)
                                            {
                                                itemVerticalDistance = distanceDiff;
                                            }

                                            if (itemVerticalDistance.Value < distanceDiff)
                                            {
                                                break;
                                            }

                                            if (itemVerticalDistance.Value > distanceDiff)
                                            {
                                                gItemTmpGuides.Reset();
                                            }

                                            gItemTmpGuides.StartFigure();
                                            gItemTmpGuides.AddLine(x, newY - 20.0f, x, newY2 + 20.0f);

                                            itemVerticalDistance = distanceDiff;

                                            xSnap = new SnapResult(SnapSides.VisualCenterYWithAnchorTarget, types[n], true, x, distanceDiff);

                                            if (n != 0)
                                            {
                                                break;
                                            }

                                            centerXFound = true;

                                            // Equal widths make the lefts line up as well, so the
                                            // target's left and right lines are added.
                                            if (dirtyArea0.Left + distanceDiff != targetBounds.Left)
                                            {
                                                break;
                                            }

                                            gItemTmpGuides.StartFigure();
                                            gItemTmpGuides.AddLine(targetBounds.Left, newY - 20.0f, targetBounds.Left, newY2 + 20.0f);

                                            gItemTmpGuides.StartFigure();
                                            gItemTmpGuides.AddLine(targetBounds.Right, newY - 20.0f, targetBounds.Right, newY2 + 20.0f);

                                            break;
                                        }
                                    }
                                    
                                    // Left and right edges are compared only when no
                                    // horizontal-centre match was found for this target.
                                    if (centerXFound == false)
                                    {
                                        // Compares left edges; the right-edge check that follows
                                        // competes with it through itemVerticalDistance.
                                        if ((sides & SnapSides.LeftAlignment) == SnapSides.LeftAlignment)
                                        {
                                            float[] xValues = new float[] { targetBounds.Left };

                                            SnapSides[] types = new SnapSides[] { SnapSides.LeftAlignment };

                                            for (int n = 0; n < xValues.Length; n++)
                                            {
                                                float x = xValues[n];

                                                float distance = Math.Abs(x - dirtyArea0.Left);

                                                if (distance >= EldaLix.Forms.VectorControl.ConnectablePointSize)
                                                {
                                                    continue;
                                                }

                                                float distanceDiff = x - dirtyArea0.Left;

                                                float newY = (targetBounds.Top < dirtyArea0.Top) ? targetBounds.Top : dirtyArea0.Top;
                                                float newY2 = (targetBounds.Bottom < dirtyArea0.Bottom) ? dirtyArea0.Bottom : targetBounds.Bottom;


                                                // GUIDE : Vertical line

                                                if (itemVerticalDistance.HasValue == false)
                                                {
                                                    itemVerticalDistance = distanceDiff;
                                                }

                                                if (itemVerticalDistance.Value < distanceDiff)
                                                {
                                                    break;
                                                }

                                                if (itemVerticalDistance.Value > distanceDiff)
                                                {
                                                    gItemTmpGuides.Reset();
                                                }

                                                gItemTmpGuides.StartFigure();
                                                gItemTmpGuides.AddLine(x, newY - 20.0f, x, newY2 + 20.0f);

                                                itemVerticalDistance = distanceDiff;

                                                xSnap = new SnapResult(SnapSides.LeftAlignment, types[n], true, x, distanceDiff);

                                                break;
                                            }
                                        }

                                        // Runs after the left check; by the signed comparison it
                                        // replaces a left match only when its offset is smaller,
                                        // and adds to it when the offsets are equal.
                                        if ((sides & SnapSides.RightAlignment) == SnapSides.RightAlignment)
                                        {
                                            float[] xValues = new float[] { targetBounds.Right };

                                            SnapSides[] types = new SnapSides[] { SnapSides.RightAlignment };

                                            for (int n = 0; n < xValues.Length; n++)
                                            {
                                                float x = xValues[n];

                                                float distance = Math.Abs(x - dirtyArea0.Right);

                                                if (distance >= EldaLix.Forms.VectorControl.ConnectablePointSize)
                                                {
                                                    continue;
                                                }

                                                float distanceDiff = x - dirtyArea0.Right;

                                                float newY = (targetBounds.Top < dirtyArea0.Top) ? targetBounds.Top : dirtyArea0.Top;
                                                float newY2 = (targetBounds.Bottom < dirtyArea0.Bottom) ? dirtyArea0.Bottom : targetBounds.Bottom;


                                                // GUIDE : Vertical line

                                                if (itemVerticalDistance.HasValue == false)
                                                {
                                                    itemVerticalDistance = distanceDiff;
                                                }

                                                if (itemVerticalDistance.Value < distanceDiff)
                                                {
                                                    break;
                                                }

                                                if (itemVerticalDistance.Value > distanceDiff)
                                                {
                                                    gItemTmpGuides.Reset();
                                                }

                                                gItemTmpGuides.StartFigure();
                                                gItemTmpGuides.AddLine(x, newY - 20.0f, x, newY2 + 20.0f);

                                                itemVerticalDistance = distanceDiff;

                                                xSnap = new SnapResult(SnapSides.RightAlignment, types[n], true, x, distanceDiff);

                                                break;
                                            }
                                        }
                                    }

                                    // Top and bottom edges are compared only when no
                                    // vertical-centre match was found for this target.
                                    if (centerYFound == false)
                                    {
                                        if ((sides & SnapSides.TopAlignment) == SnapSides.TopAlignment)
                                        {
                                            float[] yValues = new float[] { targetBounds.Top };

                                            SnapSides[] types = new SnapSides[] { SnapSides.TopAlignment };

                                            for (int n = 0; n < yValues.Length; n++)
                                            {
                                                float y = yValues[n];

                                                float distance = Math.Abs(y - dirtyArea0.Top);

                                                if (distance >= EldaLix.Forms.VectorControl.ConnectablePointSize)
                                                {
                                                    continue;
                                                }

                                                float distanceDiff = y - dirtyArea0.Top;

                                                float newX = (targetBounds.Left < dirtyArea0.Left) ? targetBounds.Left : dirtyArea0.Left;
                                                float newX2 = (targetBounds.Right < dirtyArea0.Right) ? dirtyArea0.Right : targetBounds.Right;


                                                // GUIDE : Horizontal line

                                                if (itemHorizontalDistance.HasValue == false)
                                                {
                                                    itemHorizontalDistance = distanceDiff;
                                                }

                                                if (itemHorizontalDistance.Value < distanceDiff)
                                                {
                                                    break;
                                                }

                                                if (itemHorizontalDistance.Value > distanceDiff)
                                                {
                                                    gItemTmpGuides2.Reset();
                                                }

                                                gItemTmpGuides2.StartFigure();
                                                gItemTmpGuides2.AddLine(newX - 20.0f, y, newX2 + 20.0f, y);

                                                itemHorizontalDistance = distanceDiff;

                                                ySnap = new SnapResult(SnapSides.TopAlignment, types[n], false, y, distanceDiff);

                                                break;
                                            }
                                        }

                                        // Competes with a top match through itemHorizontalDistance
                                        // in the same signed way as right competes with left.
                                        if ((sides & SnapSides.BottomAlignment) == SnapSides.BottomAlignment)
                                        {
                                            float[] yValues = new float[] { targetBounds.Bottom };

                                            SnapSides[] types = new SnapSides[] { SnapSides.BottomAlignment };

                                            for (int n = 0; n < yValues.Length; n++)
                                            {
                                                float y = yValues[n];

                                                float distance = Math.Abs(y - dirtyArea0.Bottom);

                                                if (distance >= EldaLix.Forms.VectorControl.ConnectablePointSize)
                                                {
                                                    continue;
                                                }

                                                float distanceDiff = y - dirtyArea0.Bottom;

                                                float newX = (targetBounds.Left < dirtyArea0.Left) ? targetBounds.Left : dirtyArea0.Left;
                                                float newX2 = (targetBounds.Right < dirtyArea0.Right) ? dirtyArea0.Right : targetBounds.Right;


                                                // GUIDE : Horizontal line

                                                if (itemHorizontalDistance.HasValue == false)
                                                {
                                                    itemHorizontalDistance = distanceDiff;
                                                }

                                                if (itemHorizontalDistance.Value < distanceDiff)
                                                {
                                                    break;
                                                }

                                                if (itemHorizontalDistance.Value > distanceDiff)
                                                {
                                                    gItemTmpGuides2.Reset();
                                                }

                                                gItemTmpGuides2.StartFigure();
                                                gItemTmpGuides2.AddLine(newX - 20.0f, y, newX2 + 20.0f, y);

                                                itemHorizontalDistance = distanceDiff;

                                                ySnap = new SnapResult(SnapSides.BottomAlignment, types[n], false, y, distanceDiff);

                                                break;
                                            }
                                        }
                                    }

                                    // Merges this target's vertical lines into gGuideRight: when
                                    // bestVerticalDistance is still null it is seeded from this
                                    // target, and the lines are copied whenever the target's
                                    // signed offset does not exceed bestVerticalDistance.
                                    if (itemVerticalDistance != null)
                                    {
                                        if (bestVerticalDistance == null)
                                        {
                                            bestVerticalDistance = itemVerticalDistance.Value;
                                        }

                                        if (bestVerticalDistance.Value >= itemVerticalDistance)
                                        {
                                            gGuideRight.Reset();
                                            gGuideRight.AddPath(gItemTmpGuides, false);
                                        }
                                    }

                                    // Same merge for horizontal lines into gGuideBottom, using
                                    // bestHorizontalDistance.
                                    if (itemHorizontalDistance != null)
                                    {
                                        if (bestHorizontalDistance == null)
                                        {
                                            bestHorizontalDistance = itemHorizontalDistance.Value;
                                        }

                                        if (bestHorizontalDistance.Value >= itemHorizontalDistance)
                                        {
                                            gGuideBottom.Reset();
                                            gGuideBottom.AddPath(gItemTmpGuides2, false);
                                        }
                                    }
                                }
                            }
                        }

                        // Each set is added as its own figure so the vertical and horizontal lines
                        // are not joined.
                        if (gGuideRight.PointCount > 1)
                        {
                            guidePath.StartFigure();
                            guidePath.AddPath(gGuideRight, false);
                        }

                        if (gGuideBottom.PointCount > 1)
                        {
                            guidePath.StartFigure();
                            guidePath.AddPath(gGuideBottom, false);
                        }
                    }
                }
            }

            // Guides run before the grid, and each fills only an axis still null, so element
            // matches take priority over guides and guides over the grid.
            if (useGuides == true)
            {
                if (ySnap == null || xSnap == null)
                {
                    this.ApplyGuideSnap(focusPath, sides, ref xSnap, ref ySnap);
                }
            }

            if (useGrid == true)
            {
                if (ySnap == null || xSnap == null)
                {
                    this.ApplyGridSnap(focusPath, sides, ref xSnap, ref ySnap);
                }
            }

            if (xSnap != null)
            {
                results.Add(xSnap.Value);
            }

            if (ySnap != null)
            {
                results.Add(ySnap.Value);
            }

            if (results.Count > 0)
            {
                return results.ToArray();
            }

            return (null);
        }

        #endregion

        #region ApplyGridSnap

        /// <summary>
        /// Fills xSnap or ySnap, whichever is still null, from the grid. It needs the Grid
        /// alignment flag, requested sides, a path of at least two points, and bounds wider than 1
        /// and taller than 0. Only Left, Right, Top and Bottom flags produce candidates; the centre
        /// flags are ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void ApplyGridSnap(GraphicsPath path, SnapSides sides, ref SnapResult? xSnap, ref SnapResult? ySnap)
        {
            if ((this.canvas.VisualAlignment & EldaLix.Forms.VisualAlignment.Grid) == EldaLix.Forms.VisualAlignment.Grid)
            {
                if (sides == SnapSides.None || path == null)
                {
                    return;
                }

                if (path.PointCount > 1)
                {
                    RectangleF dirtyArea0 = path.GetBounds();

                    if (dirtyArea0.Width > 1.0f && dirtyArea0.Height > 0.0f)
                    {
                        List<float> arrayX = new List<float>();
                        List<float> arrayY = new List<float>();

                        List<SnapSides> types = new List<SnapSides>();
                        List<SnapSides> types2 = new List<SnapSides>();

                        // Left is added before Right, and Top before Bottom, so on equal offsets
                        // the later edge wins because of the >= test below.
                        if ((sides & SnapSides.LeftAlignment) == SnapSides.LeftAlignment) { arrayX.Add(dirtyArea0.Left); types.Add(SnapSides.LeftAlignment); }
                        if ((sides & SnapSides.RightAlignment) == SnapSides.RightAlignment) { types.Add(SnapSides.RightAlignment); arrayX.Add(dirtyArea0.Right); }

                        if ((sides & SnapSides.TopAlignment) == SnapSides.TopAlignment) { types2.Add(SnapSides.TopAlignment); arrayY.Add(dirtyArea0.Top); }
                        if ((sides & SnapSides.BottomAlignment) == SnapSides.BottomAlignment) { types2.Add(SnapSides.BottomAlignment); arrayY.Add(dirtyArea0.Bottom); }

                        float distanceDiff = 0.0f;
                        float distanceDiff2 = 0.0f;

                        if (xSnap == null)
                        {
                            for (int n = 0; n < arrayX.Count; n++)
                            {
                                float x = arrayX[n];

                                // Only X is snapped here, so Y is a dummy 0 and SnapToGrid is
                                // asked for the x axis only.
                                PointF unsnappedPoint = new PointF(x, 0);

                                PointF snappedPoint = this.canvas.SnapToGrid(unsnappedPoint, true, false);

                                // An edge already exactly on the grid yields no candidate.
                                if (unsnappedPoint.X == snappedPoint.X)
                                {
                                    continue;
                                }

                                if (distanceDiff == 0.0f)
                                {
                                    distanceDiff = snappedPoint.X - unsnappedPoint.X;
                                }

                                // Keeps the smallest absolute offset. Example: if Left 12.4 snaps
                                // to 10 (offset -2.4) and Right 47.1 snaps to 50 (offset +2.9),
                                // Left is kept because 2.4 is below 2.9.
                                if (Math.Abs(distanceDiff) >= Math.Abs(snappedPoint.X - unsnappedPoint.X))
                                {

                                    distanceDiff = snappedPoint.X - unsnappedPoint.X;

                                    SnapSides currentType = types[n];

                                    // Position is the grid coordinate, and Distance is the signed
                                    // amount to move the edge to reach it.
                                    xSnap = new SnapResult(currentType, currentType, true, snappedPoint.X, distanceDiff);
                                }
                            }
                        }

                        if (ySnap == null)
                        {
                            for (int n = 0; n < arrayY.Count; n++)
                            {
                                float y = arrayY[n];

                                PointF unsnappedPoint = new PointF(0, y);

                                PointF snappedPoint = this.canvas.SnapToGrid(unsnappedPoint, false, true);

                                if (unsnappedPoint.Y == snappedPoint.Y)
                                {
                                    continue;
                                }

                                if (distanceDiff2 == 0.0f)
                                {
                                    distanceDiff2 = snappedPoint.Y - unsnappedPoint.Y;
                                }

                                if (Math.Abs(distanceDiff2) >= Math.Abs(snappedPoint.Y - unsnappedPoint.Y))
                                {
                                    distanceDiff2 = snappedPoint.Y - unsnappedPoint.Y;

                                    SnapSides currentType = types2[n];

                                    // The y result mirrors the x case, using Top and Bottom and
                                    // the y-only grid snap.
                                    ySnap = new SnapResult(currentType, currentType, false, snappedPoint.Y, distanceDiff2);
                                }
                            }
                        }
                    }
                }
            }

            return;
        }

        #endregion

        #region ApplyGuideSnap

        /// <summary>
        /// Fills xSnap or ySnap, whichever is still null, from the canvas guides, with the same
        /// preconditions and edge candidates as ApplyGridSnap. It also requires at least one
        /// vertical guide for x and one horizontal guide for y.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void ApplyGuideSnap(GraphicsPath path, SnapSides sides, ref SnapResult? xSnap, ref SnapResult? ySnap)
        {
            if ((this.canvas.VisualAlignment & EldaLix.Forms.VisualAlignment.Guide) == EldaLix.Forms.VisualAlignment.Guide)
            {
                if (sides == SnapSides.None || path == null)
                {
                    return;
                }

                if (path.PointCount > 1)
                {
                    RectangleF dirtyArea0 = path.GetBounds();

                    if (dirtyArea0.Width > 1.0f && dirtyArea0.Height > 0.0f)
                    {
                        List<float> arrayX = new List<float>();
                        List<float> arrayY = new List<float>();

                        List<SnapSides> types = new List<SnapSides>();
                        List<SnapSides> types2 = new List<SnapSides>();

                        if ((sides & SnapSides.LeftAlignment) == SnapSides.LeftAlignment) { arrayX.Add(dirtyArea0.Left); types.Add(SnapSides.LeftAlignment); }
                        if ((sides & SnapSides.RightAlignment) == SnapSides.RightAlignment) { types.Add(SnapSides.RightAlignment); arrayX.Add(dirtyArea0.Right); }

                        if ((sides & SnapSides.TopAlignment) == SnapSides.TopAlignment) { types2.Add(SnapSides.TopAlignment); arrayY.Add(dirtyArea0.Top); }
                        if ((sides & SnapSides.BottomAlignment) == SnapSides.BottomAlignment) { types2.Add(SnapSides.BottomAlignment); arrayY.Add(dirtyArea0.Bottom); }

                        float distanceDiff = 0.0f;
                        float distanceDiff2 = 0.0f;

                        if (xSnap == null && this.canvas.VerticalGuides.Count > 0)
                        {
                            for (int n = 0; n < arrayX.Count; n++)
                            {
                                float x = arrayX[n];

                                PointF unsnappedPoint = new PointF(x, 0);
                                PointF snappedPoint = unsnappedPoint;

                                // SnapToGuideAxes moves snappedPoint in place through ref and
                                // returns HitFlags.None when no guide was hit.
                                HitFlags snapResult = this.canvas.SnapToGuideAxes(ref snappedPoint, true, false);

                                float newDistanceDiff = snappedPoint.X - unsnappedPoint.X;

                                // A miss is skipped even though the offset was already computed,
                                // so only edges that actually hit a guide compete.
                                if (snapResult == HitFlags.None)
                                {
                                    continue;
                                }

                                if (distanceDiff == 0.0f)
                                {
                                    distanceDiff = newDistanceDiff;
                                }

                                // As with the grid, the smallest absolute offset wins, and ties go
                                // to the later edge.
                                if (Math.Abs(distanceDiff) >= Math.Abs(newDistanceDiff))
                                {
                                    distanceDiff = newDistanceDiff;

                                    SnapSides currentType = types[n];

                                    xSnap = new SnapResult(currentType, currentType, true, snappedPoint.X, distanceDiff);
                                }
                            }
                        }

                        if (ySnap == null && this.canvas.HorizontalGuides.Count > 0)
                        {
                            for (int n = 0; n < arrayY.Count; n++)
                            {
                                float y = arrayY[n];

                                PointF unsnappedPoint = new PointF(0, y);
                                
                                PointF snappedPoint = unsnappedPoint;

                                HitFlags snapResult = this.canvas.SnapToGuideAxes(ref snappedPoint, false, true);

                                float newDistanceDiff = snappedPoint.Y - unsnappedPoint.Y;

                                if (snapResult == HitFlags.None)
                                {
                                    continue;
                                }

                                if (distanceDiff2 == 0.0f)
                                {
                                    distanceDiff2 = newDistanceDiff;
                                }

                                if (Math.Abs(distanceDiff2) >= Math.Abs(newDistanceDiff))
                                {
                                    distanceDiff2 = newDistanceDiff;

                                    SnapSides currentType = types2[n];

                                    ySnap = new SnapResult(currentType, currentType, false, snappedPoint.Y, distanceDiff2);
                                }
                            }
                        }
                    }
                }
            }

            return;
        }

        #endregion

        #endregion

        #region IsDescendantOf

        /// <summary>
        /// Walks up the ParentElement chain from element and returns true when a parent equals
        /// container. It returns false when container is null or not a ContainerElement, or when
        /// the walk reaches a null parent. Example: element inside a group inside container: the
        /// group is not container, so it recurses with the group, whose parent is container, giving
        /// true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsDescendantOf(SVGElement element, SVGElement container)
        {
            if (container == null || element == null || !(container is ContainerElement))
            {
                return (false);
            }

            else
            {
                if (element.ParentElement == container)
                {
                    return (true);
                }
                else
                {
                    return this.IsDescendantOf(element.ParentElement, container);
                }
            }
        }


        #endregion

        #region SnapResult

        /// <summary>
        /// One snap along a single axis: Position is the coordinate to align to, and Distance is
        /// the signed offset (target minus focus edge or centre) to add to the focus path.
        /// IsHorizontal is true for x positions and false for y positions.
        /// </summary>
        protected struct SnapResult
        {
            public SnapSides Side;

            /// <summary>
            /// Every construction in this class passes the same value for Side and Edge.
            /// </summary>
            public SnapSides Edge;

            public bool IsHorizontal;

            public float Position;

            public float Distance;

            /// <summary>
            /// Always null from this constructor; nothing in this class sets it.
            /// </summary>
            public SVGElement Element;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public SnapResult(SnapSides side, SnapSides edge, bool isHorizontal, float position, float distance)
            {
                this.Side = side;
                this.Edge = edge;
                this.IsHorizontal = isHorizontal;
                this.Position = position;
                this.Distance = distance;
                this.Element = null;
            }
        }

        #endregion
    }
}
