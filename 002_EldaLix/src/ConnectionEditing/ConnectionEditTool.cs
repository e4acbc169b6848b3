/*
 * Implements a canvas tool that draws new connections, drags whole connections, and edits the
 * nodes and segment midpoints of a selected connection and its nested branches. OnPaint draws
 * handles for a single selected connection and fills a cache of its branches. While the button is
 * up, OnMouseMove hit-tests that cache to pick a node or segment and a drag mode; while dragging,
 * it builds preview geometry in the primary, secondary and dashed paths. OnMouseDown fixes the
 * start point and start target, and OnMouseUp turns the last preview into document changes: a node
 * update, a move with reattachment, a new connection, or a split branch. The fields carry state
 * from handler to handler, so a gesture relies on down, move and up arriving in that order.
 */
using System;
using System.Linq;

            namespace ConnectionEditing
            {
                internal partial class ConnectionEditTool : ConnectionTools.ShapeToolBase
                {
                    /// <summary>
                    /// Set false on mouse down and latched true once the pointer gets more than 5
                    /// view units from startPoint; mouse up ignores gestures where it stayed false.
                    /// </summary>
                    private bool isMouseMoved;
                    /// <summary>
                    /// View-space point where the current drag began: a snapped target point, the
                    /// canvas pending point, or the raw pointer. Move previews and the final move
                    /// delta are measured from it.
                    /// </summary>
                    private System.Drawing.PointF startPoint = System.Drawing.PointF.Empty;
                    /// <summary>
                    /// Element found under the pointer at mouse down, or under the first point of a
                    /// moved connection; it becomes the start attachment of a new or moved
                    /// connection.
                    /// </summary>
                    private Drawing.IPathProvider startElement;
                    private Drawing.IPathProvider endElement;
                    /// <summary>
                    /// Connection-point index on startElement, -1 when the snap is to the element
                    /// as a whole or there is no start target. It is passed by ref into
                    /// FindConnectionTarget so the search writes it directly.
                    /// </summary>
                    private int startTargetPointIndex = -1;
                    /// <summary>
                    /// Connection-point index on endElement found during a MoveConnection preview,
                    /// -1 when none; mouse up hands it to MoveAndReattach.
                    /// </summary>
                    private int targetPointIndex = -1;
                    /// <summary>
                    /// Client-space point where the start of the drag snapped to a target, recorded
                    /// for the start highlight.
                    /// </summary>
                    private System.Drawing.PointF startTargetPoint = System.Drawing.PointF.Empty;
                    private System.Drawing.PointF[] originalPoints;
                    /// <summary>
                    /// The connection whose handles are drawn and edited. OnPaint sets it through
                    /// SetActiveConnection when exactly one connection is selected, and mouse down
                    /// sets it when a hovered connection is selected.
                    /// </summary>
                    private EldaLix.SVG.BasicShapes.SVGConnectionElement activeConnection;
                    /// <summary>
                    /// Connection under the pointer while the button is up and layout is suspended;
                    /// mouse down selects it when a MoveConnection drag starts.
                    /// </summary>
                    private EldaLix.SVG.BasicShapes.SVGConnectionElement hoverConnection;
                    /// <summary>
                    /// Encodes the hovered handle of activeBranch. A value from 0 to PointCount-1
                    /// is a vertex. PointCount+k is the midpoint of segment k, between points k and
                    /// k+1. With 4 points, nodeIndex 5 means segment 1. Set to -1 while no handle
                    /// is hovered.
                    /// </summary>
                    private int nodeIndex;
                    protected DragMode dragMode;
                    private System.Drawing.PointF endTargetPoint = System.Drawing.PointF.Empty;
                    /// <summary>
                    /// Set true on mouse down, then replaced by the result of GetUpdatePath on each
                    /// UpdateConnection preview. If it is false at mouse up while the root
                    /// connection is edited, one attribute of the connection is deleted before
                    /// UpdateConnect.
                    /// </summary>
                    private bool needUpdateGeometry;
                    /// <summary>
                    /// Last pointer position that was processed; moves of under one pixel on both
                    /// axes from it are ignored.
                    /// </summary>
                    private System.Drawing.PointF lastMousePoint = System.Drawing.PointF.Empty;
                    /// <summary>
                    /// Requests a rebuild of cacheAllBranches at the end of the next paint, set
                    /// when the active connection changes or a new connection is created.
                    /// </summary>
                    private bool needUpdateBounds;
                    /// <summary>
                    /// Branch of another connection under the pointer that the dragged start (or
                    /// the new connection's end) would join. It is cleared on every move and read
                    /// by mouse up to decide whether to split a branch.
                    /// </summary>
                    private EldaLix.SVG.BasicShapes.SVGBranchElement branchForSnap;
                    /// <summary>
                    /// Flat list of the active connection's branches, used for handle hit-testing
                    /// while hovering. DrawBranchHandles and CollectBranches fill it in depth-first
                    /// order, parent before children.
                    /// </summary>
                    private System.Collections.Generic.List<EldaLix.SVG.BasicShapes.SVGBranchElement> cacheAllBranches;
                    /// <summary>
                    /// Branch owning the handle that nodeIndex refers to; null when no handle is
                    /// hovered.
                    /// </summary>
                    private EldaLix.SVG.BasicShapes.SVGBranchElement activeBranch;
                    /// <summary>
                    /// Cleared on mouse down and turned on by SnapNodePosition once the pointer
                    /// aligns with nothing. Guides therefore stay hidden at the start of a drag
                    /// until the node has once left every alignment.
                    /// </summary>
                    private bool snapGuidesEnabled;

                    #region Constructor
                    /// <summary>
                    /// Creates the tool on the given canvas with all target indices at -1, and
                    /// subscribes to the canvas wheel event so previews can be dropped on scroll or
                    /// zoom.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    internal ConnectionEditTool(EldaLix.Forms.VectorControl control)
                        : base(control)
                    {
                        this.startPoint = System.Drawing.PointF.Empty;
                        this.startTargetPointIndex = -1;
                        this.targetPointIndex = -1;
                        this.startTargetPoint = System.Drawing.PointF.Empty;
                        this.endTargetPoint = System.Drawing.PointF.Empty;
                        this.lastMousePoint = System.Drawing.PointF.Empty;
                        this.cacheAllBranches = new System.Collections.Generic.List<EldaLix.SVG.BasicShapes.SVGBranchElement>();

                        // Keeps the base tool from resetting itself when the canvas goes idle, so
                        // drag and hover state survive between events.
                        this.resetOnIdle = false;
                        // The handler is removed again in Dispose; without that the canvas would
                        // keep a reference to a disposed tool.
                        this.canvas.MouseWheel += this.OnCanvasMouseWheel;
                    }
                    #endregion

                    #region Methods
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public override void Dispose()
                    {
                        // Disposes base resources first, then detaches the wheel handler added in
                        // the constructor.
                        base.Dispose();
                        this.canvas.MouseWheel -= this.OnCanvasMouseWheel;
                    }

                    /// <summary>
                    /// Determine whether the selection only contains one connection.
                    /// </summary>
                    /// <returns>If the selection only contains one connection return true.
                    /// Otherwise return false.</returns>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    protected bool IsConnectionSelected()
                    {
                        // Reads the selection twice; the second read is only reached when the
                        // count is exactly 1, so index 0 exists.
                        return this.canvas.GetDocument().GetSelection().Count == 1 && this.canvas.GetDocument().GetSelection()[0] is EldaLix.SVG.BasicShapes.SVGConnectionElement;
                    }

                    // Refresh the connection.
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    private void SetActiveConnection(EldaLix.SVG.BasicShapes.SVGConnectionElement connection)
                    {
                        // Only a real change marks the branch cache for rebuild. Repaints with the
                        // same selection therefore keep the cached branches.
                        if (this.activeConnection != connection)
                        {
                            this.activeConnection = connection;
                            this.needUpdateBounds = true;
                        }
                    }

                    /// <summary>
                    /// Set the drag mode and the matching cursor.
                    /// </summary>
                    /// <param name="mode">Mode data.</param>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    private void SetDragMode(DragMode mode)
                    {
                        // Setting the same mode again does nothing, cursor included.
                        if (this.dragMode != mode)
                        {
                            this.dragMode = mode;
                            // Leaving drag mode restores whatever cursor the canvas reports as
                            // current.
                            if (this.dragMode == DragMode.None)
                            {
                                this.canvas.Cursor = this.canvas.GetCurrentCursor();
                                return;
                            }

                            // In UpdateConnection the cursor depends on what is hovered. A vertex
                            // gets the four-way cursor. A segment midpoint gets a cursor across
                            // the segment, because dragging a segment moves it sideways.
                            if (this.dragMode == DragMode.UpdateConnection && this.activeBranch != null)
                            {
                                // nodeIndex below PointCount addresses a vertex handle.
                                if (this.nodeIndex >= 0 && this.nodeIndex < this.activeBranch.GetLinePath().PointCount)
                                {
                                    this.canvas.Cursor = System.Windows.Forms.Cursors.SizeAll;
                                }
                                else if (this.nodeIndex >= this.activeBranch.GetLinePath().PointCount)
                                {
                                    // Decodes the midpoint encoding. With PointCount 4 and
                                    // nodeIndex 6, segmentIndex is 2, the segment between points 2
                                    // and 3. Valid segments run from 0 to PointCount-2.
                                    int segmentIndex = this.nodeIndex - this.activeBranch.GetLinePath().PointCount;
                                    if (segmentIndex >= 0 && segmentIndex < this.activeBranch.GetLinePath().PointCount - 1)
                                    {
                                        System.Drawing.PointF start = this.activeBranch.GetLinePath().PathPoints[segmentIndex];
                                        System.Drawing.PointF end = this.activeBranch.GetLinePath().PathPoints[segmentIndex + 1];
                                        // Both ends share X within 0.01, so the segment is
                                        // vertical and can only move left or right; a horizontal
                                        // segment can only move up or down; a slanted one gets the
                                        // four-way cursor.
                                        if (Math.Abs(start.X - end.X) < 0.01f)
                                        {
                                            this.canvas.Cursor = UICursors.CursorCatalog.SizeWECursor;
                                        }
                                        else if (Math.Abs(start.Y - end.Y) < 0.01f)
                                        {
                                            this.canvas.Cursor = UICursors.CursorCatalog.SizeNSCursor;
                                        }
                                        else
                                        {
                                            this.canvas.Cursor = System.Windows.Forms.Cursors.SizeAll;
                                        }

                                        return;
                                    }
                                }
                            }
                            else
                            {
                                // MoveConnection, and UpdateConnection with no active branch, use
                                // the four-way cursor.
                                this.canvas.Cursor = System.Windows.Forms.Cursors.SizeAll;
                            }
                        }
                    }

                    /// <summary>
                    /// Handles the OnMouseDown event of the VectorControl control.
                    /// </summary>
                    /// <param name="sender">Object who sends the event.</param>
                    /// <param name="e">Mouse event.</param>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    protected override void OnMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
                    {
                        // Ignores presses that the base tool does not route to this tool.
                        if (!this.CheckCursorTarget())
                        {
                            return;
                        }

                        // Each press starts a new gesture: the moved flag is reset here, and only
                        // a left press starts a drag.
                        this.isMouseMoved = false;
                        // Right and middle presses still record lastMousePoint below but set no
                        // drag state.
                        this.isDragging = e.Button == System.Windows.Forms.MouseButtons.Left;

                        this.lastMousePoint = new System.Drawing.PointF(e.X, e.Y);
                        // A connection protected against node edits takes no drag state beyond the
                        // flags above.
                        EldaLix.Forms.ProtectType index = this.canvas.GetProtectType(this.activeConnection);
                        if ((index & EldaLix.Forms.ProtectType.NodeEdit) == EldaLix.Forms.ProtectType.NodeEdit)
                        {
                            return;
                        }

                        // Resolves the start point in priority order. A connection target under
                        // the pointer wins. Otherwise the pending point left by a hovered handle
                        // is used. Otherwise the pointer itself is converted to view space.
                        if (this.isDragging)
                        {
                            // Guides are withheld until SnapNodePosition sees the pointer leave
                            // all alignments in this drag.
                            this.snapGuidesEnabled = false;
                            System.Drawing.PointF start = System.Drawing.PointF.Empty;
                            this.startTargetPointIndex = -1;
                            // Search any kind of target; the search writes the snapped client
                            // point into start and the connection-point index into the field.
                            Drawing.IPathProvider target = this.FindConnectionTarget(new System.Drawing.PointF(e.X, e.Y), ref start, ref this.startTargetPointIndex, EldaLix.Forms.ConnectionTargetType.Any);
                            if (target != null)
                            {
                                this.startTargetPoint = start;
                                this.startPoint = this.canvas.PointClientToView(start);
                            }
                            else if (this.canvas.PendingPoint.HasValue)
                            {
                                // PendingPoint is already in view space, because hover stores
                                // line-path points there.
                                this.startPoint = this.canvas.PendingPoint.Value;
                            }
                            else
                            {
                                this.startPoint = this.canvas.PointClientToView(new System.Drawing.PointF(e.X, e.Y));
                            }

                            // Null when no target was found, which leaves the start free.
                            this.startElement = target;
                            // Starting a move on a connection that is not the sole selection makes
                            // it the sole selection, so the drag acts on exactly that connection.
                            if (this.dragMode == DragMode.MoveConnection && this.hoverConnection != null)
                            {
                                if (!this.canvas.GetDocument().GetSelection().Contains(this.hoverConnection) || this.canvas.GetDocument().GetSelection().Count != 1)
                                {
                                    this.canvas.GetDocument().SetSelection(this.hoverConnection);
                                    this.activeConnection = this.hoverConnection;
                                }
                            }

                            // Marks geometry as needing update until the first drag preview
                            // reports otherwise.
                            this.needUpdateGeometry = true;
                        }
                    }

                    /// <summary>
                    /// Handles the OnMouseMove event of the VectorControl control.
                    /// </summary>
                    /// <param name="sender">Object who sends this event.</param>
                    /// <param name="e">Mouse event.</param>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    protected override void OnMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
                    {
                        if (!this.CheckCursorTarget())
                        {
                            return;
                        }

                        try
                        {
                            // Filters sub-pixel jitter, so previews are not rebuilt for moves of
                            // under one pixel on both axes.
                            if (Math.Abs(e.X - this.lastMousePoint.X) < 1 && Math.Abs(e.Y - this.lastMousePoint.Y) < 1)
                            {
                                return;
                            }

                            // Scaled events carry a separate client location. That location, not
                            // e.Location, is used for target searches and some hit tests below.
                            System.Drawing.Point mouseClientPos = e.Location;
                            if (e is InputEvents.ScaledMouseEventArgs)
                            {
                                mouseClientPos = (e as InputEvents.ScaledMouseEventArgs).GetClientLocation();
                            }

                            this.lastMousePoint = new System.Drawing.PointF(e.X, e.Y);
                            int snapSize = 10;
                            // Old previews are invalidated before the paths are reset, so their
                            // screen area is repainted without them.
                            if (this.secondaryPath.PointCount > 1)
                            {
                                this.InvalidatePath(this.secondaryPath);
                            }

                            this.InvalidatePath(this.dashedPath);
                            this.dashedPath.Reset();
                            this.secondaryPath.Reset();
                            System.Drawing.PointF pointOnDrag = new System.Drawing.PointF(e.X, e.Y);
                            // Pointer in view space from the raw event coordinates; vertex handles
                            // and the move delta use this one.
                            System.Drawing.Point viewCurrentMousePoint = this.canvas.PointClientToView(new System.Drawing.Point(e.X, e.Y));
                            // View-space point from the scaled client location; segment midpoint
                            // handles are tested against this one.
                            System.Drawing.Point viewPreviousMousePoint = this.canvas.PointClientToView(mouseClientPos);
                            int pinIndex = -1;
                            this.secondaryPath.Reset();
                            System.Drawing.RectangleF shapeBound = System.Drawing.RectangleF.Empty;
                            Drawing.IPathProvider pinnedPar = null;
                            // Once the pointer has gone more than 5 view units from the start
                            // point, the flag stays set for the rest of the gesture. Mouse up uses
                            // it to treat a simple click as no edit.
                            this.isMouseMoved = this.isMouseMoved || EldaLix.Forms.Geometry.GeometryUtil.GetDistance(viewCurrentMousePoint, this.startPoint) > 5f;
                            // Set only in the drag cases where the dragged end is free; it allows
                            // the search for a branch of another connection to join.
                            bool tryAddBranch = false;
                            if (this.isDragging)
                            {
                                // Node-edit protection stops the preview entirely, and the paths
                                // reset above stay empty.
                                EldaLix.Forms.ProtectType index = this.canvas.GetProtectType(this.activeConnection);
                                if ((index & EldaLix.Forms.ProtectType.NodeEdit) == EldaLix.Forms.ProtectType.NodeEdit)
                                {
                                    return;
                                }

                                this.InvalidatePath(this.primaryPath);
                                this.primaryPath.Reset();

                                // The primary path is rebuilt from scratch for each preview, so
                                // the drawn shape always reflects the current pointer only.
                                switch (this.dragMode)
                                {
                                    case DragMode.UpdateConnection:
                                        // Edits a vertex or segment of the hovered branch; needs
                                        // both the branch and the active connection from hover and
                                        // paint.
                                        if (this.nodeIndex >= 0 && this.activeBranch != null && this.activeConnection != null)
                                        {
                                            EldaLix.Forms.ConnectionTargetType connectionType = EldaLix.Forms.ConnectionTargetType.None;
                                            // Only the two ends of a branch can attach to targets.
                                            // Node 0 looks for a start element and the last node
                                            // for an end element; inner nodes and segments search
                                            // nothing.
                                            if (this.nodeIndex == 0)
                                            {
                                                connectionType = EldaLix.Forms.ConnectionTargetType.StartElement;
                                            }
                                            else if (this.nodeIndex == this.activeBranch.GetLinePath().PointCount - 1)
                                            {
                                                connectionType = EldaLix.Forms.ConnectionTargetType.EndElement;
                                            }

                                            // Only the root's first point, or the last point of a
                                            // branch with no child branches, may snap to a shape.
                                            // Other ends are tied to the connection structure.
                                            if (this.nodeIndex == 0 && this.activeBranch == this.activeConnection || this.nodeIndex == this.activeBranch.GetLinePath().PointCount - 1 && this.activeBranch.ChildElements.Count == 0)
                                            {
                                                pinnedPar = this.FindConnectionTargetCore(
                                                    mouseClientPos,
                                                    ref pointOnDrag,
                                                    ref shapeBound,
                                                    ref pinIndex,
                                                    connectionType,
                                                    this.activeConnection);
                                            }

                                            // Copy because GetUpdatePath takes the index by ref;
                                            // the copy absorbs any change and nodeIndex stays
                                            // untouched.
                                            int tempMovingGeomPointIndex = this.nodeIndex;
                                            System.Drawing.PointF snappedPoint = this.SnapNodePosition(
                                                this.activeBranch,
                                                new System.Drawing.PointF(e.X, e.Y),
                                                this.nodeIndex,
                                                this.dashedPath);
                                            // Builds the edited path into primaryPath from the
                                            // aligned pointer position and the optional pinned
                                            // target.
                                            this.needUpdateGeometry = this.activeBranch.GetUpdatePath(
                                                this.primaryPath,
                                                ref tempMovingGeomPointIndex,
                                                this.canvas.PointClientToView(snappedPoint),
                                                pinnedPar as EldaLix.SVG.SVGTransformableElement,
                                                pinIndex);
                                            // Maps the preview with the connection's element
                                            // matrix, so it draws where the connection is shown.
                                            this.primaryPath.Transform(this.canvas.GetElementMatrix(this.activeConnection));
                                            this.InvalidatePath(this.primaryPath);
                                            // Only a free start point of the root connection may
                                            // merge into another connection's branch.
                                            tryAddBranch = pinnedPar == null
                                                        && this.nodeIndex == 0
                                                        && this.activeBranch == this.activeConnection;
                                        }

                                        break;

                                    case DragMode.None:
                                        // With no drag mode and the connection operator active,
                                        // the drag draws a brand-new connection from startPoint.
                                        if (this.canvas.CurrentOperator == EldaLix.Forms.Operator.Connection)
                                        {
                                            // Searches for an end target under the pointer; when
                                            // one is found, pointOnDrag is moved to the snapped
                                            // position.
                                            pinnedPar = this.FindConnectionTarget(mouseClientPos, ref pointOnDrag, ref shapeBound, ref pinIndex, EldaLix.Forms.ConnectionTargetType.EndElement);
                                            // Routes the preview with the canvas connection type
                                            // between the start and end elements and their
                                            // connection-point indices; -1 means the whole
                                            // element.
                                            EldaLix.SVG.BasicShapes.SVGBranchElement.BuildRoute(
                                                    this.primaryPath,
                                                    null,
                                                    this.startPoint,
                                                    this.canvas.PointClientToView(pointOnDrag),
                                                    this.canvas.ConnectionType,
                                                    this.startElement as EldaLix.SVG.SVGTransformableElement,
                                                    pinnedPar as EldaLix.SVG.SVGTransformableElement,
                                                    this.startTargetPointIndex,
                                                    pinIndex,
                                                    null);
                                            // BuildRoute works in view space, so the preview is
                                            // mapped to client space for drawing.
                                            this.primaryPath.Transform(this.canvas.GetViewTransform());
                                            this.InvalidatePath(this.primaryPath);
                                            // An unattached end may instead join a branch of
                                            // another connection.
                                            tryAddBranch = pinnedPar == null;
                                        }

                                        break;

                                    case DragMode.MoveConnection:
                                        // Copies the connection's whole path, then offsets the
                                        // copy by the pointer delta from startPoint.
                                        this.primaryPath.AddPath(((Drawing.IPathProvider)this.activeConnection).GPath, false);
                                        this.secondaryPath.Reset();
                                        using (System.Drawing.Drawing2D.Matrix minMatrix = this.canvas.GetElementMatrix(this.activeConnection))
                                        {
                                            // Appended after the element matrix, so the offset is
                                            // applied in the matrix's output space.
                                            minMatrix.Translate(viewCurrentMousePoint.X - this.startPoint.X, viewCurrentMousePoint.Y - this.startPoint.Y, System.Drawing.Drawing2D.MatrixOrder.Append);
                                            this.primaryPath.Transform(minMatrix);
                                        }

                                        // Both ends of the moved copy are searched for targets so
                                        // the highlight shows where the connection would reattach.
                                        if (this.primaryPath.PointCount > 1)
                                        {
                                            System.Drawing.PointF first = this.primaryPath.PathPoints[0];
                                            System.Drawing.PointF last = this.primaryPath.PathPoints[this.primaryPath.PointCount - 1];

                                            snapSize = 10;
                                            // Writes the start index straight into the field read
                                            // by mouse up. An earlier value of startElement is
                                            // replaced even when nothing is found.
                                            this.startElement = this.FindConnectionTarget(first, ref pointOnDrag, ref shapeBound, ref this.startTargetPointIndex, EldaLix.Forms.ConnectionTargetType.StartElement);
                                            if (this.startElement != null)
                                            {
                                                // A specific connection point, or a target with no
                                                // bounds, gets a small square of side snapSize
                                                // centred on it: with snapSize 10 it spans 5 pixels
                                                // each way. A whole-shape target shows its bounds.
                                                if (this.startTargetPointIndex >= 0 || shapeBound.IsEmpty)
                                                {
                                                    this.secondaryPath.AddRectangle(new System.Drawing.RectangleF(pointOnDrag.X - snapSize / 2, pointOnDrag.Y - snapSize / 2, snapSize, snapSize));
                                                }
                                                else
                                                {
                                                    this.secondaryPath.AddRectangle(shapeBound);
                                                }

                                                this.startTargetPoint = pointOnDrag;
                                            }

                                            // Reset before the search, so a miss leaves -1 rather
                                            // than the index from a previous move.
                                            this.targetPointIndex = -1;
                                            this.endElement = this.FindConnectionTarget(last, ref pointOnDrag, ref shapeBound, ref this.targetPointIndex, EldaLix.Forms.ConnectionTargetType.EndElement);
                                            if (this.endElement != null)
                                            {
                                                if (this.targetPointIndex >= 0 || shapeBound.IsEmpty)
                                                {
                                                    this.secondaryPath.AddRectangle(new System.Drawing.RectangleF(pointOnDrag.X - snapSize / 2, pointOnDrag.Y - snapSize / 2, snapSize, snapSize));
                                                }
                                                else
                                                {
                                                    this.secondaryPath.AddRectangle(shapeBound);
                                                }

                                                this.endTargetPoint = pointOnDrag;
                                            }
                                        }

                                        // Both the moved outline and the target highlights are
                                        // repainted.
                                        this.InvalidatePath(this.primaryPath);
                                        this.InvalidatePath(this.secondaryPath);
                                        break;
                                }
                            }
                            else
                            {
                                // Hover clears all handle state first. Whichever check below hits
                                // sets it again; when none hits, everything stays cleared.
                                this.canvas.PendingPoint = null;
                                this.hoverConnection = null;
                                this.activeBranch = null;
                                this.nodeIndex = -1;
                                int handleSize = this.canvas.HandleSize;
                                // Branches are scanned from last to first, so branches collected
                                // later, deeper in the tree, win over their parents where handles
                                // overlap.
                                for (int branchIndex = this.cacheAllBranches.Count - 1; branchIndex >= 0; branchIndex--)
                                {
                                    EldaLix.SVG.BasicShapes.SVGBranchElement cachedBranch = this.cacheAllBranches[branchIndex];
                                    if (cachedBranch != null && cachedBranch.GetLinePath() != null)
                                    {
                                        // Vertex handles are squares of side 2*HandleSize centred
                                        // on each point. With HandleSize 4 the pointer must be
                                        // within 4 view units on each axis.
                                        for (int pointIndex = cachedBranch.GetLinePath().PointCount - 1; pointIndex >= 0; pointIndex--)
                                        {
                                            System.Drawing.PointF point = cachedBranch.GetLinePath().PathPoints[pointIndex];
                                            // Within one branch every vertex is tested before any
                                            // midpoint, so a vertex wins over a nearby midpoint.
                                            System.Drawing.RectangleF handle = new System.Drawing.RectangleF(point.X - handleSize, point.Y - handleSize, 2 * handleSize, 2 * handleSize);
                                            if (handle.Contains(viewCurrentMousePoint))
                                            {
                                                this.nodeIndex = pointIndex;
                                                this.canvas.PendingPoint = point;
                                                this.activeBranch = cachedBranch;
                                                this.SetDragMode(DragMode.UpdateConnection);
                                                return;
                                            }
                                        }

                                        // Second pass over the same branch for segment midpoints,
                                        // pairing each point with the one before it.
                                        for (int pointIndex = cachedBranch.GetLinePath().PointCount - 1; pointIndex >= 0; pointIndex--)
                                        {
                                            System.Drawing.PointF point = cachedBranch.GetLinePath().PathPoints[pointIndex];
                                            if (pointIndex - 1 >= 0)
                                            {
                                                float middleX = (point.X + cachedBranch.GetLinePath().PathPoints[pointIndex - 1].X) / 2f;
                                                float middleY = (point.Y + cachedBranch.GetLinePath().PathPoints[pointIndex - 1].Y) / 2f;
                                                System.Drawing.RectangleF handle = new System.Drawing.RectangleF(middleX - handleSize, middleY - handleSize, 2 * handleSize, 2 * handleSize);
                                                if (handle.Contains(viewPreviousMousePoint))
                                                {
                                                    // Encodes the segment between points pointIndex-1
                                                    // and pointIndex. With 5 points and pointIndex 3,
                                                    // nodeIndex becomes 5+2 = 7, which SetDragMode and
                                                    // SnapNodePosition decode back to segment 2.
                                                    this.nodeIndex = cachedBranch.GetLinePath().PointCount + pointIndex - 1;
                                                    this.canvas.PendingPoint = new System.Drawing.PointF(middleX, middleY);
                                                    this.activeBranch = cachedBranch;
                                                    this.SetDragMode(DragMode.UpdateConnection);
                                                    return;
                                                }
                                            }
                                        }
                                    }
                                }

                                // Only reached when no handle is hovered; a connection body under
                                // the pointer takes precedence over target highlighting.
                                EldaLix.SVG.BasicShapes.SVGConnectionElement hoveredConnection = this.FindConnectionAt(mouseClientPos);
                                if (hoveredConnection != null)
                                {
                                    // Whole connections can only be dragged while canvas layout is
                                    // suspended; otherwise hovering a connection just clears the
                                    // drag mode.
                                    if (this.canvas.GetLayoutSuspended())
                                    {
                                        this.SetDragMode(DragMode.MoveConnection);
                                        this.hoverConnection = hoveredConnection;
                                    }
                                    else
                                    {
                                        this.SetDragMode(DragMode.None);
                                    }

                                    return;
                                }

                                // With the connection operator, the target under the pointer is
                                // found so it can be highlighted before drawing starts.
                                if (this.canvas.CurrentOperator == EldaLix.Forms.Operator.Connection)
                                {
                                    pinnedPar = this.FindConnectionTarget(mouseClientPos, ref pointOnDrag, ref shapeBound, ref pinIndex, EldaLix.Forms.ConnectionTargetType.Any);
                                }

                                this.SetDragMode(DragMode.None);
                            }

                            // MoveConnection already drew its own highlights above.
                            if (this.dragMode != DragMode.MoveConnection)
                            {
                                if (this.dragMode == DragMode.UpdateConnection)
                                {
                                    // Inner vertices and segment midpoints never attach to
                                    // targets, so no target highlight is drawn for them.
                                    if (this.nodeIndex > 0 && this.nodeIndex < this.activeBranch.GetLinePath().PointCount - 1 || this.nodeIndex >= this.activeBranch.GetLinePath().PointCount)
                                    {
                                        return;
                                    }
                                }

                                // Highlights targets while drawing connections, or during an
                                // end-point drag on a selected connection.
                                if (this.canvas.CurrentOperator == EldaLix.Forms.Operator.Connection || this.isDragging && this.IsConnectionSelected())
                                {
                                    if (pinnedPar != null)
                                    {
                                        this.secondaryPath.Reset();
                                        // Same sizing as in the move case: a square for a point
                                        // target or unbounded shape, otherwise the shape bounds.
                                        if (pinIndex >= 0 || shapeBound.IsEmpty)
                                        {
                                            this.secondaryPath.AddRectangle(new System.Drawing.RectangleF(pointOnDrag.X - snapSize / 2, pointOnDrag.Y - snapSize / 2, snapSize, snapSize));
                                        }
                                        else
                                        {
                                            this.secondaryPath.AddRectangle(shapeBound);
                                        }
                                    }
                                }
                            }

                            // Cleared every move, so mouse up only sees a branch found on the
                            // latest move.
                            this.branchForSnap = null;
                            // Looks for a connection under the raw event location, then for the
                            // branch of it the pointer lies on.
                            if (tryAddBranch && this.canvas.BranchSupport)
                            {
                                EldaLix.SVG.BasicShapes.SVGConnectionElement connectionUnderMouse = this.FindConnectionAt(e.Location);
                                if (connectionUnderMouse != null)
                                {
                                    // The selected branch is passed through to RequestConnect so
                                    // the canvas can accept or refuse a join to it.
                                    this.branchForSnap = this.FindBranchAt(
                                        connectionUnderMouse,
                                        this.canvas.PointClientToView(e.Location),
                                        this.canvas.Document.GetSelection().Count == 1 ? this.canvas.Document.GetSelection()[0] as EldaLix.SVG.BasicShapes.SVGBranchElement : null);
                                    if (this.branchForSnap != null)
                                    {
                                        this.secondaryPath.Reset();
                                        this.secondaryPath.AddPath(this.branchForSnap.GetLinePath(), false);
                                        this.secondaryPath.Transform(this.canvas.GetViewTransform());
                                    }
                                }
                            }

                            // A secondary path with one point or none has nothing worth
                            // repainting.
                            if (this.secondaryPath.PointCount > 1)
                            {
                                this.InvalidatePath(this.secondaryPath);
                            }

                            this.InvalidatePath(this.dashedPath);
                        }
                        catch (Exception exp)
                        {
                            // Errors during preview are reported through the document's error
                            // event as message and stack trace, and are not rethrown.
                            this.canvas.GetDocument().OnLoadError(new Messages.ObjectsEventArgs(new object[] { exp.Message, exp.StackTrace }, Messages.ErrorSeverity.Error));
                        }
                    }

                    /// <summary>
                    /// Handles the OnMouseUp event of the VectorControl control.
                    /// </summary>
                    /// <param name="sender">Object who sends the event.</param>
                    /// <param name="e">Mouse event.</param>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    protected override void OnMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
                    {
                        // Everything sits inside try so the finally block always ends the drag and
                        // clears previews, even on early returns.
                        try
                        {
                            if (!this.CheckCursorTarget())
                            {
                                return;
                            }

                            // Releases that did not start a left-button drag change nothing.
                            if (!this.isDragging)
                            {
                                return;
                            }

                            // A protected connection is left as it was; the finally block still
                            // resets drag state.
                            EldaLix.Forms.ProtectType index = this.canvas.GetProtectType(this.activeConnection);
                            if ((index & EldaLix.Forms.ProtectType.NodeEdit) == EldaLix.Forms.ProtectType.NodeEdit)
                            {
                                return;
                            }

                            // Removes the preview from screen before the document is changed.
                            this.InvalidatePath(this.primaryPath);
                            this.InvalidatePath(this.secondaryPath);
                            this.secondaryPath.Reset();
                            this.primaryPath.Reset();
                            System.Drawing.Point mouseClientPos = e.Location;
                            if (e is InputEvents.ScaledMouseEventArgs)
                            {
                                mouseClientPos = (e as InputEvents.ScaledMouseEventArgs).GetClientLocation();
                            }

                            this.canvas.SetContentVisible(true);
                            // A press and release without real movement is treated as a click and
                            // leaves the document alone.
                            if (!this.isMouseMoved)
                            {
                                return;
                            }

                            // Client coordinates despite the name; each branch below converts to
                            // view space where needed.
                            System.Drawing.PointF mousePointView = new System.Drawing.PointF(e.X, e.Y);
                            switch (this.dragMode)
                            {
                                case DragMode.UpdateConnection:
                                    {
                                        // A node update needs the hovered node and branch together
                                        // with an active connection.
                                        if (this.nodeIndex < 0 || this.activeConnection == null || this.activeBranch == null)
                                        {
                                            break;
                                        }

                                        // The dragged root start was dropped on another
                                        // connection's branch, so the dragged connection is merged
                                        // into it as a new branch.
                                        if (this.branchForSnap != null && this.canvas.BranchSupport)
                                        {
                                            EldaLix.SVG.Document.SVGDocument branchDocument = this.canvas.GetDocument();
                                            // Recording is paused while the new elements are
                                            // built. SplitBranchAt switches it back on before
                                            // editing the existing branch, so only those edits
                                            // enter the undo history.
                                            bool wasRecording = branchDocument.IsRecording();
                                            branchDocument.SetRecording(false);

                                            // Splits the target branch at the drop point and
                                            // returns an unattached new branch that starts at the
                                            // junction.
                                            EldaLix.SVG.SVGElement newBranch = this.SplitBranchAt(this.branchForSnap, this.canvas.PointClientToView(mousePointView), null);
                                            if (newBranch == null)
                                            {
                                                break;
                                            }

                                            // Four attributes are carried from the dragged
                                            // connection to the new branch when present, so it
                                            // keeps the dragged connection's stored end and inner
                                            // points.
                                            if (this.activeConnection.HasAttribute(Resources2.StringTable.GetLiteral(1794)))
                                            {
                                                newBranch.WriteAttribute(Resources2.StringTable.GetLiteral(1794), this.activeConnection.GetAttribute(Resources2.StringTable.GetLiteral(1794)));
                                            }

                                            if (this.activeConnection.HasAttribute(Resources2.StringTable.GetLiteral(2314)))
                                            {
                                                newBranch.WriteAttribute(Resources2.StringTable.GetLiteral(2314), this.activeConnection.GetAttribute(Resources2.StringTable.GetLiteral(2314)));
                                            }

                                            if (this.activeConnection.HasAttribute(Resources2.StringTable.GetLiteral(2322)))
                                            {
                                                newBranch.WriteAttribute(Resources2.StringTable.GetLiteral(2322), this.activeConnection.GetAttribute(Resources2.StringTable.GetLiteral(2322)));
                                            }

                                            if (this.activeConnection.HasAttribute(Resources2.StringTable.GetLiteral(2912)))
                                            {
                                                newBranch.WriteAttribute(Resources2.StringTable.GetLiteral(2912), this.activeConnection.GetAttribute(Resources2.StringTable.GetLiteral(2912)));
                                            }

                                            // Restores the caller's recording state before the
                                            // tree changes, so the append and removal below follow
                                            // it.
                                            this.canvas.InvalidateSelection();
                                            branchDocument.SetRecording(wasRecording);

                                            // The new branch joins the target branch, and the
                                            // dragged connection is removed from its parent. It
                                            // now exists only as that branch.
                                            this.branchForSnap.AppendNode(newBranch);
                                            if (this.activeConnection.ParentElement != null)
                                            {
                                                this.activeConnection.ParentElement.RemoveNode(this.activeConnection);
                                            }

                                            // Selects the branch that received the join and closes
                                            // the undo group.
                                            this.canvas.GetDocument().SetSelection(this.branchForSnap);
                                            branchDocument.CommitUndoRecords();

                                            break;
                                        }

                                        // The end search fills this with the connection-point
                                        // index; it stays -1 when there is no target or no
                                        // specific point.
                                        int geomPointIndexTemp = -1;

                                        EldaLix.Forms.ConnectionTargetType needCheckConnectionTargetType = EldaLix.Forms.ConnectionTargetType.None;
                                        if (this.nodeIndex == 0)
                                        {
                                            needCheckConnectionTargetType = EldaLix.Forms.ConnectionTargetType.StartElement;
                                        }
                                        else if (this.nodeIndex == this.activeBranch.GetLinePath().PointCount - 1)
                                        {
                                            needCheckConnectionTargetType = EldaLix.Forms.ConnectionTargetType.EndElement;
                                        }

                                        // Only the dragged end is checked against the matching
                                        // target kind; for inner nodes and segments the kind stays
                                        // None.
                                        Drawing.IPathProvider snappedElement = this.FindConnectionTarget(
                                            new System.Drawing.PointF(e.X, e.Y),
                                            ref mousePointView,
                                            ref geomPointIndexTemp,
                                            needCheckConnectionTargetType);

                                        this.canvas.SetContentVisible(true);
                                        this.canvas.InvalidateSelection();

                                        // One attribute is dropped from the root connection when
                                        // the last preview reported no geometry update.
                                        if (!this.needUpdateGeometry && this.activeBranch == this.activeConnection)
                                        {
                                            this.activeConnection.DeleteAttribute(Resources2.StringTable.GetLiteral(2912));
                                        }

                                        // The aligned position replaces the point written by the
                                        // target search; only the found element and index are kept
                                        // from that search.
                                        mousePointView = this.SnapNodePosition(
                                            this.activeBranch,
                                            new System.Drawing.PointF(e.X, e.Y),
                                            this.nodeIndex,
                                            null);
                                        // Commits the edit at the same nodeIndex encoding used by
                                        // hover, in view coordinates, with the optional target and
                                        // its connection-point index.
                                        this.activeBranch.UpdateConnect(this.nodeIndex, this.canvas.PointClientToView(mousePointView), snappedElement, geomPointIndexTemp);

                                        this.canvas.InvalidateSelection();

                                        this.canvas.HasHitElement = true;
                                        this.canvas.RefreshOutline();
                                        this.canvas.InvalidateSelection();
                                        // Repaints a square of side 4*SnapTolerance around the
                                        // original start point. With SnapTolerance 5 that is 20
                                        // pixels, reaching 10 to each side, so the old handle
                                        // there is erased.
                                        mousePointView = this.canvas.PointViewToClient(this.startPoint);
                                        int pointFrameSize = this.canvas.SnapTolerance;
                                        this.canvas.Invalidate(new System.Drawing.Rectangle((int)mousePointView.X - (2 * pointFrameSize), (int)mousePointView.Y - (2 * pointFrameSize), 4 * pointFrameSize, 4 * pointFrameSize));

                                        break;
                                    }

                                case DragMode.MoveConnection:
                                    {
                                        // The comparison is done in client space, matching
                                        // mousePointView at this point.
                                        System.Drawing.PointF startClientPoint = this.canvas.PointViewToClient(this.startPoint);
                                        // Nothing to move when no connection is active or the
                                        // pointer ended where it started.
                                        if (this.activeConnection == null || EldaLix.Forms.Geometry.GeometryUtil.NearlyEqual(startClientPoint.X, mousePointView.X) && EldaLix.Forms.Geometry.GeometryUtil.NearlyEqual(startClientPoint.Y, mousePointView.Y))
                                        {
                                            break;
                                        }

                                        // Converted so the delta to startPoint is in view units.
                                        mousePointView = this.canvas.PointClientToView(mousePointView);
                                        // Indices come from the last move preview, so reattachment
                                        // matches what was highlighted.
                                        int startIndex = this.startTargetPointIndex;
                                        int endIndex = this.targetPointIndex;
                                        this.canvas.SetContentVisible(true);
                                        this.canvas.InvalidateSelection();
                                        // Anchors are invalidated before and after the move,
                                        // repainting both their old and their new screen areas.
                                        this.InvalidateAnchors(this.activeConnection);
                                        // Offsets the connection by the view delta and reattaches
                                        // its ends to the elements found in the last preview, null
                                        // when none.
                                        this.activeConnection.MoveAndReattach(mousePointView.X - this.startPoint.X, mousePointView.Y - this.startPoint.Y, this.startElement, startIndex, this.endElement, endIndex);
                                        this.canvas.InvalidateSelection();
                                        this.canvas.HasHitElement = true;
                                        this.canvas.RefreshOutline();
                                        this.canvas.InvalidateSelection();
                                        this.InvalidateAnchors(this.activeConnection);

                                        break;
                                    }

                                case DragMode.None:
                                    // A release with no drag mode only creates something when the
                                    // connection operator is active.
                                    if (this.canvas.CurrentOperator == EldaLix.Forms.Operator.Connection)
                                    {
                                        mousePointView = this.canvas.PointClientToView(mousePointView);
                                        // Zero-length connections are not created.
                                        if (this.startPoint != mousePointView)
                                        {
                                            EldaLix.SVG.Document.SVGDocument document = this.canvas.GetDocument();
                                            EldaLix.SVG.SVGElement me = null;

                                            // Recording is off while the new element is assembled,
                                            // so its attribute writes do not become separate undo
                                            // steps.
                                            bool wasRecording = document.IsRecording();
                                            document.SetRecording(false);

                                            // Captured before the end search below, so the end
                                            // coordinates written later are the raw drop point and
                                            // not the snapped one.
                                            System.Drawing.PointF sourcePoint = this.startPoint;
                                            System.Drawing.PointF targetPoint = mousePointView;
                                            // Dropping on another connection's branch makes a
                                            // branch that starts at the junction and ends at the
                                            // drag start.
                                            if (this.branchForSnap != null)
                                            {
                                                me = this.SplitBranchAt(this.branchForSnap, mousePointView, sourcePoint);
                                            }
                                            else
                                            {
                                                // Without a branch to join, a stand-alone connection
                                                // element is built with start and end coordinates
                                                // plus an optional end-target reference.
                                                int targetIndex = -1;
                                                Drawing.IPathProvider target = this.FindConnectionTarget(mouseClientPos, ref mousePointView, ref targetIndex, EldaLix.Forms.ConnectionTargetType.EndElement);
                                                // Literal 2494 names the element type created here.
                                                me = document.CreateElement(Resources2.StringTable.GetLiteral(2494)) as EldaLix.SVG.SVGElement;
                                                me.WriteAttribute(Resources2.StringTable.GetLiteral(2298), sourcePoint.X.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                                me.WriteAttribute(Resources2.StringTable.GetLiteral(2306), sourcePoint.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                                // The target must carry a non-blank value under key
                                                // 898. One is generated and written when missing, so
                                                // the reference has something to point at.
                                                if (target != null)
                                                {
                                                    EldaLix.SVG.SVGTransformableElement targetElement = target as EldaLix.SVG.SVGTransformableElement;
                                                    string markerEndXPath = targetElement.GetAttribute(Resources2.StringTable.GetLiteral(898));
                                                    if (markerEndXPath == null || markerEndXPath.Trim().Length == 0)
                                                    {
                                                        markerEndXPath = this.canvas.GetDocument().GenerateUniqueId(targetElement, this.canvas.GetDocument().RootElement);
                                                        targetElement.WriteAttribute(Resources2.StringTable.GetLiteral(898), markerEndXPath);
                                                    }

                                                    // The reference is a prefix plus that value, with a
                                                    // separator and the connection-point index appended
                                                    // when a specific point was hit.
                                                    markerEndXPath = Resources2.StringTable.GetLiteral(2548) + markerEndXPath;

                                                    // Index -1 means the whole element, so no suffix is
                                                    // added.
                                                    if (targetIndex >= 0)
                                                    {
                                                        markerEndXPath += Resources2.StringTable.GetLiteral(2512) + targetIndex.ToString();
                                                    }

                                                    me.WriteAttribute(Resources2.StringTable.GetLiteral(1794), markerEndXPath);
                                                }

                                                // Records the canvas connection type so the element
                                                // is routed like its preview.
                                                me.WriteAttribute(Resources2.StringTable.GetLiteral(9150), this.canvas.ConnectionType.ToString());
                                                me.WriteAttribute(Resources2.StringTable.GetLiteral(2314), targetPoint.X.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                                me.WriteAttribute(Resources2.StringTable.GetLiteral(2322), targetPoint.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                            }

                                            // The start element gets the same kind of reference,
                                            // generating its key 898 value when blank.
                                            if (this.startElement != null)
                                            {
                                                EldaLix.SVG.SVGTransformableElement startTransformable = this.startElement as EldaLix.SVG.SVGTransformableElement;

                                                string startXPath = startTransformable.GetAttribute(Resources2.StringTable.GetLiteral(898));
                                                if (startXPath == null || startXPath.Trim().Length == 0)
                                                {
                                                    startXPath = this.canvas.GetDocument().GenerateUniqueId(startTransformable, this.canvas.GetDocument().RootElement);
                                                    startTransformable.WriteAttribute(Resources2.StringTable.GetLiteral(898), startXPath);
                                                }

                                                startXPath = Resources2.StringTable.GetLiteral(2548) + startXPath;

                                                // The element matrix is disposed in the finally
                                                // block whether or not the clone and transform
                                                // succeed.
                                                System.Drawing.Drawing2D.Matrix startMatrix = this.canvas.GetElementMatrix(startTransformable);
                                                try
                                                {
                                                    // The index suffix is only added when the start
                                                    // element has at least one connection point and one
                                                    // was hit.
                                                    System.Drawing.PointF[] connectionPoints = startTransformable.ConnectionPoints.Clone() as System.Drawing.PointF[];
                                                    if (connectionPoints.Length > 0)
                                                    {
                                                        startMatrix.TransformPoints(connectionPoints);
                                                        if (this.startTargetPointIndex >= 0)
                                                        {
                                                            startXPath += Resources2.StringTable.GetLiteral(2512) + this.startTargetPointIndex.ToString();
                                                        }
                                                    }
                                                }
                                                finally
                                                {
                                                    if (startMatrix != null)
                                                    {
                                                        startMatrix.Dispose();
                                                    }
                                                }

                                                // A new branch ends at the drag start, so the start
                                                // reference goes under the same key used above for
                                                // an end target. A stand-alone connection stores it
                                                // under its start key.
                                                if (this.branchForSnap != null)
                                                {
                                                    me.WriteAttribute(Resources2.StringTable.GetLiteral(1794), startXPath);
                                                }
                                                else
                                                {
                                                    me.WriteAttribute(Resources2.StringTable.GetLiteral(1722), startXPath);
                                                }
                                            }

                                            // Recording is on for the insertion, so adding the
                                            // element becomes the undoable step.
                                            document.SetRecording(true);
                                            if (this.branchForSnap != null)
                                            {
                                                this.branchForSnap.AppendNode(me);
                                            }
                                            else
                                            {
                                                me = this.canvas.ImportAndAppendElement(me, true, false);
                                            }

                                            document.SetRecording(wasRecording);
                                            document.CommitUndoRecords();

                                            // Selects the joined branch or the new connection, so
                                            // handles appear for what was just made.
                                            if (this.branchForSnap != null)
                                            {
                                                this.canvas.GetDocument().SetSelection(this.branchForSnap);
                                            }
                                            else
                                            {
                                                this.canvas.GetDocument().SetSelection(me);
                                            }

                                            // Forces the branch cache to be rebuilt on the next
                                            // paint, since the structure changed.
                                            this.needUpdateBounds = true;
                                        }
                                    }

                                    break;
                            }
                        }
                        catch (Exception exp)
                        {
                            // Commit errors are reported through the document's error event
                            // instead of propagating out of the mouse handler.
                            this.canvas.GetDocument().OnLoadError(new Messages.ObjectsEventArgs(new object[] { exp.Message, exp.StackTrace }, Messages.ErrorSeverity.Error));
                        }
                        finally
                        {
                            // Always runs: it ends the drag, clears both previews and restores
                            // content visibility, whatever path the release took.
                            this.isDragging = false;
                            this.primaryPath.Reset();
                            this.secondaryPath.Reset();
                            this.SyncColors();
                            this.canvas.SetContentVisible(true);
                        }
                    }

                    #region Add branch
                    /// <summary>
                    /// Cuts branch at the point nearest to point and returns an unattached element
                    /// starting there. The branch keeps its head up to the cut. A second new
                    /// element takes the tail and the existing child branches and is appended under
                    /// the branch. endPoint, when given, becomes the returned element's end. With
                    /// points P0..P4 and a cut Q on segment 2, the branch keeps inner points P1, P2
                    /// plus Q and now ends at Q. The tail element starts at Q, keeps P3 as its
                    /// inner point, and takes over the old end values.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    private EldaLix.SVG.SVGElement SplitBranchAt(EldaLix.SVG.BasicShapes.SVGBranchElement branch, System.Drawing.PointF point, System.Nullable<System.Drawing.PointF> endPoint)
                    {
                        if (branch == null)
                        {
                            return null;
                        }

                        System.Drawing.PointF mousePointView = point;

                        EldaLix.SVG.Document.SVGDocument document = this.canvas.GetDocument();
                        int index = -1;
                        // index receives the vertex or segment the point fell on, or stays -1 when
                        // the point is not on the branch.
                        System.Drawing.PointF minputPoint = this.ProjectOnBranch(
                            branch,
                            mousePointView,
                            ref index);
                        // Both new elements use literal 12628 as their element type.
                        EldaLix.SVG.SVGElement element = document.CreateElement(Resources2.StringTable.GetLiteral(12628)) as EldaLix.SVG.SVGElement;

                        EldaLix.SVG.SVGElement sourceElement = null;
                        // The tail element takes over the branch's end reference and end
                        // coordinates, so the original end of the line is preserved past the cut.
                        sourceElement = document.CreateElement(Resources2.StringTable.GetLiteral(12628)) as EldaLix.SVG.SVGElement;
                        if (branch.GetAttribute(Resources2.StringTable.GetLiteral(1794)).Length > 0)
                        {
                            sourceElement.WriteAttribute(Resources2.StringTable.GetLiteral(1794), branch.GetAttribute(Resources2.StringTable.GetLiteral(1794)));
                        }

                        if (branch.GetAttribute(Resources2.StringTable.GetLiteral(2314)).Length > 0)
                        {
                            sourceElement.WriteAttribute(Resources2.StringTable.GetLiteral(2314), branch.GetAttribute(Resources2.StringTable.GetLiteral(2314)));
                        }

                        if (branch.GetAttribute(Resources2.StringTable.GetLiteral(2322)).Length > 0)
                        {
                            sourceElement.WriteAttribute(Resources2.StringTable.GetLiteral(2322), branch.GetAttribute(Resources2.StringTable.GetLiteral(2322)));
                        }

                        // The tail begins at the cut point.
                        sourceElement.WriteAttribute(Resources2.StringTable.GetLiteral(2298), minputPoint.X.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        sourceElement.WriteAttribute(Resources2.StringTable.GetLiteral(2306), minputPoint.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));

                        // Without endPoint the returned element has only a start; the caller
                        // supplies the rest.
                        if (endPoint.HasValue)
                        {
                            element.WriteAttribute(Resources2.StringTable.GetLiteral(2314), endPoint.Value.X.ToString(System.Globalization.CultureInfo.InvariantCulture));
                            element.WriteAttribute(Resources2.StringTable.GetLiteral(2322), endPoint.Value.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        }

                        element.WriteAttribute(Resources2.StringTable.GetLiteral(2298), minputPoint.X.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        element.WriteAttribute(Resources2.StringTable.GetLiteral(2306), minputPoint.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));

                        // Everything before this point builds unattached elements; from here on
                        // the edits to the existing branch are recorded.
                        document.SetRecording(true);

                        // The head's inner point list, built from the branch's points, with the
                        // cut point appended last.
                        string gPath = string.Empty;
                        string gPoint = EldaLix.SVG.DataType.SVGPointList.GetPointsString(new System.Drawing.PointF[] { minputPoint });

                        string gPathEndSuffix = string.Empty;

                        // With no hit the head keeps only the cut point as its inner point, and
                        // the tail gets none.
                        if (index >= 0)
                        {
                            System.Drawing.Drawing2D.GraphicsPath path = branch.GetLinePath();
                            System.Drawing.PointF[] input = path.PathPoints;
                            Func<System.Drawing.PointF, System.Drawing.PointF> selector = l => l;

                            // Identity projection; the sequence is only used to slice the path
                            // points.
                            var ptAitNew = input.Select(selector);
                            // Skips the start point and takes the next index points. With index 2
                            // that is P1 and P2, the points before the cut segment's end.
                            var mysetgPath = ptAitNew.Skip(1).Take(index).ToArray();
                            gPath = EldaLix.SVG.DataType.SVGPointList.GetPointsString(mysetgPath);
                            // Takes the points after the cut up to, but not including, the last
                            // point. With 5 points and index 2 this is Skip(3).Take(1), which is
                            // P3.
                            mysetgPath = ptAitNew.Skip(index + 1).Take(path.PointCount - index - 2).ToArray();
                            gPathEndSuffix = EldaLix.SVG.DataType.SVGPointList.GetPointsString(mysetgPath);
                        }

                        // The cut point closes the head's inner list.
                        gPath += gPoint;
                        branch.WriteAttribute(Resources2.StringTable.GetLiteral(2912), gPath);
                        branch.WriteAttribute(Resources2.StringTable.GetLiteral(2314), minputPoint.X.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        branch.WriteAttribute(Resources2.StringTable.GetLiteral(2322), minputPoint.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        // The branch now ends at the cut, so its old end reference is dropped; the
                        // tail element carries it instead.
                        branch.DeleteAttribute(Resources2.StringTable.GetLiteral(1794));

                        // Always true here, since the element was just created.
                        if (sourceElement != null)
                        {
                            // Copied to an array first, because moving nodes while enumerating the
                            // live child collection would change it mid-loop.
                            EldaLix.SVG.SVGElement[] children = branch.ChildElements.ToArray();
                            foreach (var la in children)
                            {
                                if (la is EldaLix.SVG.BasicShapes.SVGBranchElement)
                                {
                                    sourceElement.AppendNode(la);
                                }
                            }

                            // The tail receives the inner points that followed the cut.
                            sourceElement.WriteAttribute(Resources2.StringTable.GetLiteral(2912), gPathEndSuffix);

                            branch.AppendNode(sourceElement);
                        }

                        // The caller appends the returned element; it is not attached here.
                        return element;
                    }
                    #endregion

                    /// <summary>
                    /// Handles the tool event of the VectorControl control.
                    /// </summary>
                    /// <param name="sender">The sender object of the event.</param>
                    /// <param name="e">The Vector event args correlated with the event.</param>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    protected override void OnToolEvent(object sender, EventArguments.ElementValueEventArgs e)
                    {
                    }

                    /// <summary>
                    /// Handles the OnPaint event of the VectorControl control.
                    /// </summary>
                    /// <param name="sender">Object who sends the event.</param>
                    /// <param name="e">Paint event argument.</param>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    protected override void OnPaint(object sender, System.Windows.Forms.PaintEventArgs e)
                    {
                        // Base previews are drawn first, and the handles are drawn after smoothing
                        // is switched to high quality.
                        this.DrawPaths(e);
                        e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        // Handles are only drawn for a single selected connection.
                        if (this.canvas.GetDocument().GetSelection().Count == 1 && this.canvas.GetDocument().GetSelection()[0] is EldaLix.SVG.BasicShapes.SVGConnectionElement)
                        {
                            EldaLix.SVG.BasicShapes.SVGConnectionElement connection = this.canvas.GetDocument().GetSelection()[0] as EldaLix.SVG.BasicShapes.SVGConnectionElement;
                            EldaLix.Forms.ProtectType index = this.canvas.GetProtectType(connection);
                            if ((index & EldaLix.Forms.ProtectType.NodeEdit) == EldaLix.Forms.ProtectType.NodeEdit)
                            {
                                return;
                            }

                            // A protected connection, or one with no anchors, returns early.
                            // SetActiveConnection and the cache rebuild below are then skipped, so
                            // the active connection and branch cache keep their previous values.
                            System.Drawing.PointF[] anchors = (System.Drawing.PointF[])connection.GetAnchors().Clone();
                            if (anchors.Length == 0)
                            {
                                return;
                            }

                            this.originalPoints = (System.Drawing.PointF[])anchors.Clone();
                            this.canvas.GetViewTransform().TransformPoints(anchors);
                            // Drawing refills the cache from scratch with every branch that has at
                            // least two points.
                            this.cacheAllBranches.Clear();
                            this.DrawBranchHandles(e.Graphics, connection);

                            // Set after drawing; a change here triggers the cache rebuild just
                            // below.
                            this.SetActiveConnection(connection);
                        }
                        else
                        {
                            this.SetActiveConnection(null);
                        }

                        // The rebuild walks the whole tree again and skips duplicates. Branches
                        // with fewer than two points are therefore included here, which
                        // DrawBranchHandles leaves out.
                        if (this.needUpdateBounds)
                        {
                            this.cacheAllBranches.Clear();
                            this.CollectBranches(this.activeConnection);
                        }

                        this.needUpdateBounds = false;
                    }

                    /// <summary>
                    /// Draw the node handles of a branch and its child branches.
                    /// </summary>
                    /// <param name="graphics">Graphics context when draw.</param>
                    /// <param name="branch">Branch parameter.</param>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    private void DrawBranchHandles(System.Drawing.Graphics graphics, EldaLix.SVG.BasicShapes.SVGBranchElement branch)
                    {
                        // Branches with fewer than two points have no segment to draw, and their
                        // children are skipped as well.
                        if (branch == null || branch.GetLinePath() == null || branch.GetLinePath().PointCount < 2)
                        {
                            return;
                        }

                        // Adds the branch to the hover cache as it is drawn, parent before
                        // children.
                        this.cacheAllBranches.Add(branch);

                        // Half the snap tolerance: with SnapTolerance 8 this is 4, giving midpoint
                        // dots of diameter 8 and vertex dots of diameter 9.6.
                        float gSizeV = (this.canvas.SnapTolerance * 2) / 4.0f;

                        using (System.Drawing.SolidBrush pointColorBrush = new System.Drawing.SolidBrush(this.canvas.SelectionColor))
                        {
                            using (System.Drawing.Pen pen = new System.Drawing.Pen(pointColorBrush))
                            {
                                // Clone one path to calculate the connection points to view
                                System.Drawing.PointF[] geomPoints = branch.GetLinePath().PathPoints.Clone() as System.Drawing.PointF[];
                                this.canvas.GetViewTransform().TransformPoints(geomPoints);

                                // Starts at 1, so each step handles one segment and its end
                                // vertex. Point 0 only gets a marker below, and only on the root
                                // connection.
                                for (int i = 1; i < branch.GetLinePath().PointCount; i++)
                                {
                                    float cpOSizeX = (geomPoints[i].X + geomPoints[i - 1].X) / 2;
                                    float cpOSizeY = (geomPoints[i].Y + geomPoints[i - 1].Y) / 2;
                                    System.Drawing.PointF ptcur = geomPoints[i];
                                    pointColorBrush.Color = this.canvas.SelectionColor;

                                    // Draw connection point shapes
                                    if (branch.OwnerConnection != null && branch.OwnerConnection.Type == EldaLix.SVG.ConnectionType.Dynamic)
                                    {
                                        // Midpoint handles appear only on dynamic connections.
                                        graphics.FillEllipse(pointColorBrush, cpOSizeX - gSizeV, cpOSizeY - gSizeV, 2 * gSizeV, 2 * gSizeV);
                                    }

                                    if (i < geomPoints.Length)
                                    {
                                        // An end vertex where further branches begin is marked
                                        // with a 4 by 4 square in the snap color instead of a dot.
                                        if (i == geomPoints.Length - 1 && branch.HasBranchesAtEnd())
                                        {
                                            pointColorBrush.Color = this.canvas.SnapColor;
                                            graphics.FillRectangle(pointColorBrush, new System.Drawing.RectangleF(ptcur.X - 2, ptcur.Y - 2, 4, 4));
                                        }
                                        else
                                        {
                                            // Ordinary vertices are drawn 1.2 times the base size.
                                            graphics.FillEllipse(pointColorBrush, ptcur.X - (1.2f * gSizeV), ptcur.Y - (1.2f * gSizeV), 2.4f * gSizeV, 2.4f * gSizeV);
                                        }
                                    }
                                }

                                // Draw inner
                                gSizeV = (this.canvas.SnapTolerance * 2) / 3.0f;

                                // Only leaf branches draw an end marker; a branch with children
                                // already marked its end as a junction above.
                                if (branch.ChildElements.Count == 0)
                                {
                                    // An attached end is a white disk of radius 1.8 times
                                    // two-thirds of SnapTolerance with a darker outline, plus a
                                    // smaller snap-colored disk inside. A free end is an outlined
                                    // square.
                                    if (branch.EndElement != null)
                                    {
                                        System.Drawing.PointF end = geomPoints.Last();
                                        pointColorBrush.Color = this.canvas.SnapColor;
                                        // With SnapTolerance 6: the inner size is 4, so the outer
                                        // radius is 7.2.
                                        gSizeV = 1.8f * gSizeV;
                                        System.Drawing.RectangleF rect = new System.Drawing.RectangleF(end.X - gSizeV, end.Y - gSizeV, 2 * gSizeV, 2 * gSizeV);
                                        graphics.FillEllipse(System.Drawing.Brushes.White, rect);
                                        pointColorBrush.Color = System.Windows.Forms.ControlPaint.Dark(pointColorBrush.Color);
                                        pen.Brush = pointColorBrush;
                                        graphics.DrawEllipse(pen, rect);

                                        // Back to half the snap tolerance for the inner disk.
                                        gSizeV = (this.canvas.SnapTolerance * 2) / 4.0f;
                                        pointColorBrush.Color = this.canvas.SnapColor;
                                        rect = new System.Drawing.RectangleF(end.X - gSizeV, end.Y - gSizeV, 2 * gSizeV, 2 * gSizeV);
                                        graphics.FillEllipse(pointColorBrush, rect);
                                        pen.Brush = pointColorBrush;
                                        graphics.DrawEllipse(pen, rect);
                                    }
                                    else
                                    {
                                        // A free end is outlined and then filled with the backdrop
                                        // color.
                                        System.Drawing.PointF end = geomPoints.Last();
                                        pointColorBrush.Color = System.Windows.Forms.ControlPaint.DarkDark(pointColorBrush.Color);
                                        pen.Brush = pointColorBrush;
                                        graphics.DrawRectangle(pen, end.X - gSizeV, end.Y - gSizeV, 2 * gSizeV, 2 * gSizeV);
                                        pointColorBrush.Color = this.canvas.BackdropColor;
                                        graphics.FillRectangle(pointColorBrush, end.X - gSizeV, end.Y - gSizeV, 2 * gSizeV, 2 * gSizeV);
                                    }
                                }

                                // Only the root connection has a start marker; child branches
                                // begin on their parent.
                                if (branch is EldaLix.SVG.BasicShapes.SVGConnectionElement)
                                {
                                    EldaLix.SVG.BasicShapes.SVGConnectionElement con = branch as EldaLix.SVG.BasicShapes.SVGConnectionElement;
                                    if (con.StartElement != null)
                                    {
                                        pointColorBrush.Color = System.Windows.Forms.ControlPaint.Dark(pointColorBrush.Color);
                                        pen.Brush = pointColorBrush;
                                        graphics.DrawEllipse(pen, geomPoints[0].X - gSizeV, geomPoints[0].Y - gSizeV, 2 * gSizeV, 2 * gSizeV);
                                        pointColorBrush.Color = this.canvas.SnapColor;
                                        graphics.FillEllipse(pointColorBrush, geomPoints[0].X - gSizeV, geomPoints[0].Y - gSizeV, 2 * gSizeV, 2 * gSizeV);
                                    }
                                    else
                                    {
                                        pointColorBrush.Color = System.Windows.Forms.ControlPaint.DarkDark(pointColorBrush.Color);
                                        pen.Brush = pointColorBrush;
                                        graphics.DrawRectangle(pen, geomPoints[0].X - gSizeV, geomPoints[0].Y - gSizeV, 2 * gSizeV, 2 * gSizeV);
                                        pointColorBrush.Color = this.canvas.BackdropColor;
                                        graphics.FillRectangle(System.Drawing.Brushes.White, geomPoints[0].X - gSizeV, geomPoints[0].Y - gSizeV, 2 * gSizeV, 2 * gSizeV);
                                    }
                                }
                            }
                        }

                        // Recurses into child branches; non-branch children are ignored.
                        foreach (EldaLix.SVG.SVGElement ichild in branch.ChildElements)
                        {
                            if (ichild is EldaLix.SVG.BasicShapes.SVGBranchElement)
                            {
                                this.DrawBranchHandles(graphics, ichild as EldaLix.SVG.BasicShapes.SVGBranchElement);
                            }
                        }
                    }

                    /// <summary>
                    /// Any wheel action clears both preview paths. The whole canvas is repainted
                    /// only when a highlight was showing, so it does not linger.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    private void OnCanvasMouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
                    {
                        if (this.secondaryPath.PointCount > 1)
                        {
                            this.canvas.Invalidate();
                        }

                        this.secondaryPath.Reset();
                        this.primaryPath.Reset();
                    }

                    /// <summary>
                    /// Returns the connection hit at a client point, or null when the hit is
                    /// missing or is not a connection. When the current scene is a container, only
                    /// its direct children are tested.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    internal EldaLix.SVG.BasicShapes.SVGConnectionElement FindConnectionAt(System.Drawing.Point point)
                    {
                        EldaLix.SVG.SVGElementCollection elements = new EldaLix.SVG.SVGElementCollection();
                        // A scene that is not a container is tested by itself.
                        if (this.canvas.CurrentScene is EldaLix.SVG.ContainerElement)
                        {
                            elements = (this.canvas.CurrentScene as EldaLix.SVG.ContainerElement).ChildElements;
                        }
                        else
                        {
                            elements.Add(this.canvas.CurrentScene);
                        }

                        // Hit testing takes view coordinates, so the client point is converted
                        // first.
                        EldaLix.SVG.SVGElement element = this.canvas.HitTestElement(this.canvas.PointClientToView(point), elements);
                        return element as EldaLix.SVG.BasicShapes.SVGConnectionElement;
                    }

                    /// <summary>
                    /// Depth-first search for the branch whose drawn line passes under a view
                    /// point. The first hit is kept, and its own children are not searched. The
                    /// canvas must approve a join to the hit branch's owner connection, or null is
                    /// returned for that subtree.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    private EldaLix.SVG.BasicShapes.SVGBranchElement FindBranchAt(EldaLix.SVG.BasicShapes.SVGBranchElement branch, System.Drawing.PointF point, EldaLix.SVG.BasicShapes.SVGBranchElement selectedBranch)
                    {
                        if (branch == null)
                        {
                            return null;
                        }

                        EldaLix.SVG.BasicShapes.SVGBranchElement result = null;
                        // The line is widened by the connector pen for the test, so points near
                        // the line count as on it.
                        if (branch.GetLinePath().IsOutlineVisible(point, EldaLix.Forms.VectorControl.ConnectorPen))
                        {
                            result = branch;
                        }

                        // Stops at the first child subtree that returns a branch; a child refused
                        // by RequestConnect returns null and the search moves on.
                        foreach (EldaLix.SVG.SVGElement je in branch.ChildElements)
                        {
                            if (result != null)
                            {
                                break;
                            }

                            if (je is EldaLix.SVG.BasicShapes.SVGBranchElement)
                            {
                                result = this.FindBranchAt(je as EldaLix.SVG.BasicShapes.SVGBranchElement, point, selectedBranch);
                            }
                        }

                        // Passes index -1 and the Branch target kind together with the currently
                        // selected branch; a refusal hides the hit.
                        if (result != null && this.canvas.RequestConnect(result.OwnerConnection, -1, 0, EldaLix.Forms.ConnectionTargetType.Branch, selectedBranch))
                        {
                            return result;
                        }

                        return null;
                    }

                    /// <summary>
                    /// Repaints a small area around every anchor of the connection in client space,
                    /// covering the handles drawn there.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    private void InvalidateAnchors(EldaLix.SVG.BasicShapes.SVGConnectionElement connection)
                    {
                        if (connection == null)
                        {
                            return;
                        }

                        System.Drawing.PointF[] points = (connection.GetAnchors().Clone() as System.Drawing.PointF[]);
                        if (points.Length < 1)
                        {
                            return;
                        }

                        // Anchors are cloned before mapping to client space, so the connection's
                        // own array is not changed.
                        this.canvas.GetElementMatrix(connection).TransformPoints(points);

                        // Two-thirds of twice SnapTolerance: with SnapTolerance 6 the square is 8
                        // by 8, grown to 12 by 12 by the 2-pixel margin and rounded outward.
                        float pointViewSize = (this.canvas.SnapTolerance * 2) / 3.0f;
                        for (int i = 0; i < points.Length; i++)
                        {
                            System.Drawing.PointF p = points[i];
                            System.Drawing.RectangleF r = new System.Drawing.RectangleF(p.X - pointViewSize, p.Y - pointViewSize, 2 * pointViewSize, 2 * pointViewSize);
                            System.Drawing.Rectangle r1 = System.Drawing.Rectangle.Ceiling(r);
                            this.canvas.Invalidate(new System.Drawing.Rectangle(r1.X - 2, r1.Y - 2, r1.Width + 4, r1.Height + 4));
                        }
                    }

                    /// <summary>
                    /// Maps a view point onto the branch. A path vertex within PenWidth wins first
                    /// and reports its own index. Otherwise the first segment whose widened outline
                    /// contains the point gives a projected point, and its segment index is
                    /// reported. When nothing is hit the point is returned unchanged and index is
                    /// left as passed.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    private System.Drawing.PointF ProjectOnBranch(EldaLix.SVG.BasicShapes.SVGBranchElement branch, System.Drawing.PointF viewPoint, ref int index)
                    {
                        if (branch != null)
                        {
                            System.Drawing.Drawing2D.GraphicsPath path = ((Drawing.IPathProvider)branch).GPath;
                            System.Collections.Generic.IEnumerable<System.Drawing.PointF> nearPoints;
                            // Deferred query: Count and First below each run the distance test
                            // again.
                            nearPoints =
                                from t in path.PathPoints
                                where EldaLix.Forms.Geometry.GeometryUtil.GetDistance(t, viewPoint) < EldaLix.Forms.VectorControl.PenWidth
                                select t;

                            // The earliest near vertex in path order wins; IndexOf finds its first
                            // equal entry.
                            if (nearPoints.Count() > 0)
                            {
                                index = System.Array.IndexOf(path.PathPoints, nearPoints.First());
                                return nearPoints.First();
                            }

                            // Each segment is tested as its own one-line path with the connector
                            // pen width.
                            using (System.Drawing.Drawing2D.GraphicsPath segmentPath = new System.Drawing.Drawing2D.GraphicsPath())
                            {
                                for (int i = 1; i < path.PointCount; i++)
                                {
                                    segmentPath.Reset();
                                    System.Drawing.PointF segmentStart = path.PathPoints[i - 1];
                                    System.Drawing.PointF segmentEnd = path.PathPoints[i];

                                    segmentPath.AddLine(segmentStart, segmentEnd);
                                    // Inside the segment's widened outline, the point is projected
                                    // either straight up/down or straight sideways onto it.
                                    if (segmentPath.IsOutlineVisible(viewPoint, EldaLix.Forms.VectorControl.ConnectorPen))
                                    {
                                        System.Nullable<System.Drawing.PointF> verticalHit = default(System.Nullable<System.Drawing.PointF>);
                                        System.Nullable<System.Drawing.PointF> horizontalHit = default(System.Nullable<System.Drawing.PointF>);
                                        // Strictly between the endpoints' X values, the vertical
                                        // projection lands on the segment. For (0,0)-(100,0) and
                                        // point (40,3): 40 times -60 is negative, giving (40,0).
                                        if ((viewPoint.X - segmentStart.X) * (viewPoint.X - segmentEnd.X) < 0)
                                        {
                                            verticalHit = new System.Drawing.PointF(viewPoint.X, segmentStart.Y + (viewPoint.X - segmentStart.X) / (segmentEnd.X - segmentStart.X) * (segmentEnd.Y - segmentStart.Y));
                                        }

                                        // Same test for Y; a horizontal segment never passes it,
                                        // because the product is a square and cannot be negative.
                                        if ((viewPoint.Y - segmentStart.Y) * (viewPoint.Y - segmentEnd.Y) < 0)
                                        {
                                            horizontalHit = new System.Drawing.PointF(segmentStart.X + (viewPoint.Y - segmentStart.Y) / (segmentEnd.Y - segmentStart.Y) * (segmentEnd.X - segmentStart.X), viewPoint.Y);
                                        }

                                        // Reports the segment by the index of its start point.
                                        index = i - 1;
                                        // When exactly one projection exists it is used directly.
                                        if (verticalHit.HasValue != horizontalHit.HasValue)
                                        {
                                            return horizontalHit.HasValue ? horizontalHit.Value : verticalHit.Value;
                                        }
                                        else if (verticalHit.HasValue)
                                        {
                                            // When both exist, the one with the smaller summed
                                            // distance to the segment ends is chosen, with the
                                            // horizontal projection on a tie.
                                            return EldaLix.Forms.Geometry.GeometryUtil.GetDistance(verticalHit.Value, segmentStart) + EldaLix.Forms.Geometry.GeometryUtil.GetDistance(verticalHit.Value, segmentEnd) < EldaLix.Forms.Geometry.GeometryUtil.GetDistance(horizontalHit.Value, segmentStart) + EldaLix.Forms.Geometry.GeometryUtil.GetDistance(horizontalHit.Value, segmentEnd) ? verticalHit.Value : horizontalHit.Value;
                                        }

                                        // With no projection inside the segment's extent, the
                                        // segment end is used.
                                        return segmentEnd;
                                    }
                                }
                            }
                        }

                        // No vertex or segment hit: the point is returned unchanged.
                        return viewPoint;
                    }

                    /// <summary>
                    /// Walks the branch tree depth-first, adding each branch that has a line path
                    /// once, in the same order as drawing.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    private void CollectBranches(EldaLix.SVG.BasicShapes.SVGBranchElement branch)
                    {
                        if (branch == null || branch.GetLinePath() == null)
                        {
                            return;
                        }

                        // Protects against duplicates, because the cache may already hold branches
                        // added by drawing in the same paint.
                        if (!this.cacheAllBranches.Contains(branch))
                        {
                            this.cacheAllBranches.Add(branch);
                        }

                        foreach (EldaLix.SVG.SVGElement ichild in branch.ChildElements)
                        {
                            if (ichild is EldaLix.SVG.BasicShapes.SVGBranchElement)
                            {
                                this.CollectBranches(ichild as EldaLix.SVG.BasicShapes.SVGBranchElement);
                            }
                        }
                    }

                    /// <summary>
                    /// Aligns a dragged node with other vertices of the same branch, in client
                    /// pixels. An X within ConnectablePointSize of a vertex that sits directly
                    /// above or below its predecessor is preferred. Otherwise the first vertex
                    /// within range is used, otherwise the pointer itself; Y works the same way.
                    /// Guide lines go into guidePath only while snapGuidesEnabled. With a vertex at
                    /// X 100 whose predecessor is at X 100.4, a pointer at X 103 snaps to X 100
                    /// whenever 3 is within the snap size.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    private System.Drawing.PointF SnapNodePosition(EldaLix.SVG.BasicShapes.SVGBranchElement branch, System.Drawing.PointF point, int index, System.Drawing.Drawing2D.GraphicsPath guidePath)
                    {
                        if (branch != null && branch.GetLinePath() != null && branch.GetLinePath().PointCount > 1)
                        {
                            if (guidePath != null)
                            {
                                guidePath.Reset();
                            }

                            // Aligned values, from vertices that end a vertical or horizontal
                            // segment, take priority over the fallback values below.
                            System.Nullable<float> alignedX = default(System.Nullable<float>);
                            System.Nullable<float> alignedY = default(System.Nullable<float>);
                            int pointIndex = index;

                            // The line path is in view space; mapping a clone with the view
                            // transform puts it in client pixels like the pointer, and the branch
                            // itself is left unchanged.
                            System.Drawing.Drawing2D.GraphicsPath viewPath = branch.GetLinePath().Clone() as System.Drawing.Drawing2D.GraphicsPath;
                            viewPath.Transform(this.canvas.GetViewTransform());

                            // A midpoint drag can only move a segment across its own direction, so
                            // only that axis may snap.
                            bool snapX = true;
                            bool snapY = true;
                            // Decodes the midpoint encoding to the segment's start vertex. A
                            // vertical segment snaps only X and a horizontal one only Y.
                            if (pointIndex >= viewPath.PointCount)
                            {
                                pointIndex -= viewPath.PointCount;
                                if (pointIndex >= 0 && pointIndex < branch.GetLinePath().PointCount - 1)
                                {
                                    System.Drawing.PointF segmentStart = branch.GetLinePath().PathPoints[pointIndex];
                                    System.Drawing.PointF segmentEnd = branch.GetLinePath().PathPoints[pointIndex + 1];
                                    if (Math.Abs(segmentStart.X - segmentEnd.X) < 0.01f)
                                    {
                                        snapY = false;
                                    }
                                    else if (Math.Abs(segmentStart.Y - segmentEnd.Y) < 0.01f)
                                    {
                                        snapX = false;
                                    }
                                }
                            }

                            // current, previous and next bound the guide lines; at the ends of the
                            // path the missing neighbour is replaced by current.
                            System.Drawing.PointF current = viewPath.PathPoints[pointIndex];
                            System.Drawing.PointF previous = pointIndex - 1 >= 0 ? viewPath.PathPoints[pointIndex - 1] : current;
                            System.Drawing.PointF next = pointIndex + 1 < viewPath.PointCount ? viewPath.PathPoints[pointIndex + 1] : current;

                            // Guides extend 20 pixels beyond the box spanned by these three points
                            // and the matching candidate.
                            float minX = Math.Min(current.X, Math.Min(previous.X, next.X));
                            float maxX = Math.Max(current.X, Math.Max(previous.X, next.X));

                            float minY = Math.Min(current.Y, Math.Min(previous.Y, next.Y));
                            float maxY = Math.Max(current.Y, Math.Max(previous.Y, next.Y));

                            // The first vertex within range, used when no aligned vertex is found.
                            System.Nullable<float> fallbackX = default(System.Nullable<float>);
                            System.Nullable<float> fallbackY = default(System.Nullable<float>);
                            // Scans backward from the node, including its stored position, so
                            // earlier vertices are tried first. The scan stops once both axes have
                            // aligned values.
                            for (int i = pointIndex; i >= 0; i--)
                            {
                                System.Drawing.PointF candidate = viewPath.PathPoints[i];

                                // Snap range is strictly less than ConnectablePointSize pixels.
                                if (snapX && Math.Abs(candidate.X - point.X) < EldaLix.Forms.VectorControl.ConnectablePointSize)
                                {
                                    // Aligned only when this vertex and the one before it differ
                                    // by less than one pixel on this axis, so the vertex ends a
                                    // straight vertical run. Only the first such vertex counts.
                                    if (!alignedX.HasValue && i - 1 >= 0 && Math.Abs(candidate.X - viewPath.PathPoints[i - 1].X) < 1)
                                    {
                                        alignedX = candidate.X;

                                        if (guidePath != null && this.snapGuidesEnabled)
                                        {
                                            guidePath.StartFigure();
                                            guidePath.AddLine(candidate.X, Math.Min(candidate.Y, minY) - 20f, candidate.X, Math.Max(candidate.Y, maxY) + 20f);
                                        }
                                    }
                                    else if (!fallbackX.HasValue)
                                    {
                                        fallbackX = candidate.X;
                                    }
                                }

                                if (snapY && Math.Abs(candidate.Y - point.Y) < EldaLix.Forms.VectorControl.ConnectablePointSize)
                                {
                                    if (!alignedY.HasValue && i - 1 >= 0 && Math.Abs(candidate.Y - viewPath.PathPoints[i - 1].Y) < 1)
                                    {
                                        alignedY = candidate.Y;
                                        if (guidePath != null && this.snapGuidesEnabled)
                                        {
                                            guidePath.StartFigure();
                                            guidePath.AddLine(Math.Min(candidate.X, minX) - 20f, candidate.Y, Math.Max(candidate.X, maxX) + 20f, candidate.Y);
                                        }
                                    }
                                    else if (!fallbackY.HasValue)
                                    {
                                        fallbackY = candidate.Y;
                                    }
                                }

                                if (alignedX.HasValue && alignedY.HasValue)
                                {
                                    break;
                                }
                            }

                            // Then scans forward past the node, with the same rules, for any axis
                            // still unaligned.
                            for (int i = pointIndex + 1; i < viewPath.PointCount; i++)
                            {
                                if (alignedX.HasValue && alignedY.HasValue)
                                {
                                    break;
                                }

                                System.Drawing.PointF candidate = viewPath.PathPoints[i];

                                if (snapX && Math.Abs(candidate.X - point.X) < EldaLix.Forms.VectorControl.ConnectablePointSize)
                                {
                                    if (!alignedX.HasValue && i - 1 >= 0 && Math.Abs(candidate.X - viewPath.PathPoints[i - 1].X) < 1)
                                    {
                                        alignedX = candidate.X;

                                        if (guidePath != null && this.snapGuidesEnabled)
                                        {
                                            guidePath.StartFigure();
                                            guidePath.AddLine(candidate.X, Math.Min(candidate.Y, minY) - 20f, candidate.X, Math.Max(candidate.Y, maxY) + 20f);
                                        }
                                    }
                                    else if (!fallbackX.HasValue)
                                    {
                                        fallbackX = candidate.X;
                                    }
                                }

                                if (snapY && Math.Abs(candidate.Y - point.Y) < EldaLix.Forms.VectorControl.ConnectablePointSize)
                                {
                                    if (!alignedY.HasValue && i - 1 >= 0 && Math.Abs(candidate.Y - viewPath.PathPoints[i - 1].Y) < 1)
                                    {
                                        alignedY = candidate.Y;
                                        if (guidePath != null && this.snapGuidesEnabled)
                                        {
                                            guidePath.StartFigure();
                                            guidePath.AddLine(Math.Min(candidate.X, minX) - 20f, candidate.Y, Math.Max(candidate.X, maxX) + 20f, candidate.Y);
                                        }
                                    }
                                    else if (!fallbackY.HasValue)
                                    {
                                        fallbackY = candidate.Y;
                                    }
                                }
                            }

                            // Guides built while still disabled are thrown away.
                            if (!this.snapGuidesEnabled && guidePath != null)
                            {
                                guidePath.Reset();
                            }

                            // Once a position aligns with nothing, guides turn on for the rest of
                            // the drag; mouse down turns them off again.
                            if (!this.snapGuidesEnabled && !alignedX.HasValue && !alignedY.HasValue)
                            {
                                this.snapGuidesEnabled = true;
                            }

                            // Per axis: aligned value, else fallback, else the pointer. Mouse
                            // handlers convert the result to view space.
                            return new System.Drawing.PointF(alignedX.HasValue ? alignedX.Value : (fallbackX.HasValue ? fallbackX.Value : point.X), alignedY.HasValue ? alignedY.Value : (fallbackY.HasValue ? fallbackY.Value : point.Y));
                        }

                        // A branch with no path or a single point cannot align, so the pointer is
                        // returned unchanged.
                        return point;
                    }

                    #endregion
                }
            }
