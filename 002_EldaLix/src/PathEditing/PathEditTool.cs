using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using EditModes;
using EventArguments;
using EldaLix.Forms;
using EldaLix.SVG;
using EldaLix.SVG.Document;
using EldaLix.SVG.Interface;
using EldaLix.SVG.Interface.Paths;
using EldaLix.SVG.Paths;
using Resources2;
using SvgEditing.Tools;
using UICursors;

namespace PathEditing
{
    /// <summary>
    /// Edits one path element through its normalised segment list. A node is identified by the
    /// segment that ends on it. Each gesture has three steps. Mouse move with no button picks an
    /// EditMode from what is under the cursor. Mouse down starts the gesture. Dragging builds a
    /// preview in primaryPath and fillPath. Mouse up applies the change to PathSegList and writes
    /// the "d" attribute back to the element.
    /// </summary>
    internal class PathEditTool : NodeEditTool
    {
        /// <summary>
        /// Path element that is being edited.
        /// </summary>
        internal ISVGPathSegListElement EditedElement = null;

        /// <summary>
        /// GDI+ outline of PathSegList. It is rebuilt after every change to the list.
        /// </summary>
        GraphicsPath PathGP = new GraphicsPath();

        private SVGPathSegList PathSegList = new SVGPathSegList(String.Empty);
        private SVGPathSeg CurrentPathSeg = null;

        /// <summary>
        /// True when the handle being dragged is the node's incoming (previous) control, false for
        /// the outgoing one. It is cleared on every mouse up.
        /// </summary>
        private bool IsPreControlEdit = false;
        private ArrayList SelectedItems = new ArrayList();
        /// <summary>
        /// Holds the curve parameter t where a Bend drag started, rounded to one decimal. It is -1
        /// when the segment has no predecessor.
        /// </summary>
        private float previousControlAngle = 0;

        private string PathString = String.Empty;
        /// <summary>
        /// Active undo index of the document as last seen. When OnPaint finds a different index,
        /// the document changed outside this tool, so it reloads PathSegList from the element.
        /// </summary>
        internal int LastDocumentVersion = -1;
        /// <summary>
        /// Distance below which a control point counts as lying on its anchor. Such a control is
        /// treated as absent and gets no handle.
        /// </summary>
        private float MinHitDistance = 0.5f;

        private GraphicsPath HitSegmentGP = new GraphicsPath();
        private bool isDragCopy = false;

        internal PathEditTool(VectorControl vectorControl) : base(vectorControl)
        {
            // With no element yet, the first click starts a new path.
            CurrentState = EditMode.Draw;
        }

        internal PathEditTool(VectorControl vectorControl, ISVGPathSegListElement element) : this(vectorControl)
        {
            this.EditedElement = element;
            // Refreshes the element's state before editing begins.
            if (EditedElement != null)
                ((SVGStyleable)EditedElement).UpdateElement();
            CurrentState = EditMode.Draw;
        }

        public override void Dispose()
        {
            this.PathGP.Dispose();
            this.PathGP = null;
            this.PathString = null;
            if (HitSegmentGP != null)
                HitSegmentGP.Dispose();
            this.HitSegmentGP = null;
            this.canvas.SetContentVisible(true);

            base.Dispose();
        }

        internal override bool CanDragHandles()
        {
            // Handles of a selected element are dragged only when no path is open for node
            // editing.
            return (EditedElement == null);
        }

        /// <summary>
        /// Sets the cursor for the new mode and stores the mode. Draw, DeleteNode and InsertNode
        /// apply only while the Path operator is active. Under any other operator they fall back to
        /// Idle, and mouse down and drag ignore Idle.
        /// </summary>
        private void setState(EditMode state)
        {
            switch (state)
            {
                case EditMode.Draw:
                    if (canvas.CurrentOperator == Operator.Path)
                        canvas.Cursor = CursorCatalog.CustomCursor13;
                    else
                        state = EditMode.Idle;
                    break;
                case EditMode.DeleteNode:
                    if (canvas.CurrentOperator == Operator.Path)
                        canvas.Cursor = CursorCatalog.CustomCursor12;
                    else
                        state = EditMode.Idle;
                    break;
                case EditMode.InsertNode:
                    if (canvas.CurrentOperator == Operator.Path)
                        canvas.Cursor = CursorCatalog.CustomCursor11;
                    else
                        state = EditMode.Idle;
                    break;
                case EditMode.BendSegment:
                    canvas.Cursor = CursorCatalog.CustomCursor37;
                    break;
                case EditMode.SelectNodes:
                case EditMode.MoveHandle:
                    canvas.Cursor = CursorCatalog.CustomCursor06;
                    // The cursor changes when the pointer is over a handle of a selected node.
                    if (CurrentPathSeg != null)
                        canvas.Cursor = CursorCatalog.CustomCursor27;
                    // Alt shows the convert cursor, because with Alt held a handle drag breaks the
                    // smooth link (see MirrorControlPoint).
                    if ((Control.ModifierKeys & Keys.Alt) == Keys.Alt)
                        canvas.Cursor = CursorCatalog.CustomCursor02;
                    break;
                case EditMode.MoveEndNode:
                    canvas.Cursor = CursorCatalog.CustomCursor38;
                    break;
                case EditMode.Marquee:
                    canvas.Cursor = CursorCatalog.CustomCursor16;
                    break;
                case EditMode.CloseSubpath:
                    canvas.Cursor = CursorCatalog.CloseSubpathCursor;
                    break;
                case EditMode.ConvertNode:
                    canvas.Cursor = CursorCatalog.CustomCursor03;
                    if (CurrentPathSeg != null)
                        canvas.Cursor = CursorCatalog.CustomCursor02;
                    break;
                case EditMode.Idle:
                    canvas.Cursor = CursorCatalog.CustomCursor13;
                    break;
                case EditMode.Sketch:
                    canvas.Cursor = CursorCatalog.CustomCursor13;
                    break;
                // Locked keeps whatever cursor is showing.
                case EditMode.Locked:
                    break;
                default:
                    canvas.Cursor = CursorCatalog.CustomCursor13;
                    break;
            }

            CurrentState = state;
        }

        protected override void OnMouseDown(Object o, MouseEventArgs e)
        {
            try
            {
                if (!CheckCursorTarget()) return;
                // An element with no parent has been removed from the document, for example by
                // undo. Drop it so the click starts a fresh path instead of editing a detached
                // node.
                if (EditedElement != null && ((object)EditedElement as SVGElement).ParentNode == null)
                {
                    EditedElement = null;
                    PathSegList.Clear();
                }
                if (EditedElement == null)
                    setState(EditMode.Draw);

                // Records the undo index now, so OnPaint does not treat this tool's own edits as a
                // change from outside.
                LastDocumentVersion = canvas.GetDocument().GetActiveIndex();
                if (e.Button == MouseButtons.Left && (CurrentState != EditMode.Idle))
                {
                    switch (CurrentState)
                    {
                        case EditMode.Draw:
                            if (EditedElement == null)
                            {
                                SVGDocument doc = canvas.GetDocument();
                                // The element is only created here. It is attached to the document
                                // by appendPathElementD, when the first segment has been written.
                                EditedElement = (SVGPathElement)doc.CreateElement(doc.Prefix,
                                    StringTable.GetLiteral(906), doc.NamespaceURI);
                            }
                            break;
                        case EditMode.SelectNodes:
                            // Clicking an unselected node replaces the selection unless isDragCopy
                            // is set, in which case the node is added. Clicking a selected node
                            // keeps the whole selection so that all of it can be dragged.
                            if (CurrentPathSeg != null)
                            {
                                if (!SelectedItems.Contains(CurrentPathSeg))
                                {
                                    if (!isDragCopy)
                                        SelectedItems.Clear();
                                    SelectedItems.Add(CurrentPathSeg);
                                }
                            }
                            else if (!isDragCopy)
                                SelectedItems.Clear();
                            canvas.Invalidate();
                            break;
                        case EditMode.DeleteNode:
                            if (CurrentPathSeg != null)
                            {
                                SelectedItems.Clear();
                                // RemovePathSeg may merge neighbours into a new segment. That
                                // segment becomes the selection, so the node that takes the
                                // removed node's place stays highlighted.
                                SVGPathSeg newPathSeg = RemovePathSeg(CurrentPathSeg);
                                if (newPathSeg != null)
                                    SelectedItems.Add(newPathSeg);
                                PathGP = PathSegList.GetGDIPath();
                                if (EditedElement is SVGPathElement)
                                    appendPathElementD();
                                canvas.Invalidate();
                            }
                            break;
                        case EditMode.InsertNode:
                            SelectedItems.Clear();
                            if (CurrentPathSeg != null)
                            {
                                // An InsertNode hit always lies on a drawn segment, so a previous
                                // segment exists to give the start point.
                                SVGPathSeg pathSegStart = (SVGPathSeg)PathSegList.PreviousSibling(CurrentPathSeg);
                                PointF pointStart = pathSegStart.GetLastPoint(PathSegList);
                                PointF pointEnd = CurrentPathSeg.GetLastPoint(PathSegList);
                                PointF pointInsert = GetMouseStandardPoint(new PointF(e.X, e.Y));
                                // A line is split by inserting a new line that ends at the click
                                // point. The old segment keeps its end point.
                                if (CurrentPathSeg is SVGPathSegLine)
                                {
                                    SVGPathSegLine newPathSeg = new SVGPathSegLinetoAbs(pointInsert.X, pointInsert.Y);
                                    PathSegList.InsertItemBefore(newPathSeg, PathSegList.IndexOf(CurrentPathSeg));
                                    PathGP = PathSegList.GetGDIPath();
                                    SelectedItems.Add(newPathSeg);
                                }
                                else if (CurrentPathSeg is SVGPathSegCurve)
                                {
                                    SVGPathSegCurve xCurve = ((SVGPathSegCurve)CurrentPathSeg);
                                    PointF ctrl1 = xCurve.GetFirstControl(PathSegList);
                                    PointF ctrl2 = xCurve.GetSecondControl(PathSegList);
                                    float t = 0;
                                    // Finds t and the de Casteljau points for the point on the
                                    // curve nearest to the click. The array is {A, D, F, E, C}: A
                                    // and D are the controls of the first half, F is the split
                                    // point, and E and C are the controls of the second half.
                                    PointF[] pointArray = SplitCurveAtPoint(
                                        pointStart, ctrl1, ctrl2, pointEnd, pointInsert, out t);
                                    // A miss returns an empty array with t = -1, and then the
                                    // curve is left unchanged.
                                    if (pointArray.Length == 5 && (t >= 0) && (t <= 1))
                                    {
                                        // First half: from the old start point to F
                                        // (pointArray[2]), with controls A and D.
                                        SVGPathSegCurve preCurve = new SVGPathSegCurvetoCubicAbs(pointArray[2].X, pointArray[2].Y,
                                            pointArray[0].X, pointArray[0].Y, pointArray[1].X, pointArray[1].Y);
                                        // Second half: keeps the old end point and uses controls E
                                        // and C.
                                        SVGPathSegCurve curve = new SVGPathSegCurvetoCubicAbs(
                                            pointEnd.X, pointEnd.Y, pointArray[3].X, pointArray[3].Y,
                                            pointArray[4].X, pointArray[4].Y);
                                        int index = PathSegList.IndexOf(xCurve);
                                        // The curve is replaced in place first and the first half
                                        // is inserted before it at the same index. The order must
                                        // stay preCurve, curve, because each segment starts where
                                        // the previous one ends.
                                        PathSegList.ReplaceItem(curve, index);
                                        PathSegList.InsertItemBefore(preCurve, index);
                                        PathGP = PathSegList.GetGDIPath();
                                        SelectedItems.Add(preCurve);
                                    }
                                }
                                if (EditedElement is SVGPathElement)
                                    appendPathElementD();
                                canvas.Invalidate();
                            }
                            break;
                        case EditMode.CloseSubpath:
                            // Closing needs at least a move and one more segment.
                            if (PathSegList.NumberOfItems > 1)
                            {
                                primaryPath.Reset();
                                ArrayList handleList = new ArrayList();
                                // Builds the first preview immediately, so the closing segment
                                // shows before the mouse moves.
                                Hit_GDIPathBySelectedItem(new PointF(e.X, e.Y), handleList);
                                Matrix matrix = canvas.GetElementMatrix(EditedElement as SVGTransformableElement);
                                try
                                {
                                    if (primaryPath.PointCount > 1)
                                        primaryPath.Transform(matrix);
                                    if (handleList.Count > 0)
                                    {
                                        PointF[] points = new PointF[handleList.Count];
                                        handleList.CopyTo(points);
                                        matrix.TransformPoints(points);
                                        for (int i = 0; i < points.Length; i++)
                                        {
                                            PointF p = points[i];
                                            // The small squares mark handle positions. They are
                                            // drawn in control space after the transform.
                                            primaryPath.AddRectangle(new RectangleF(p.X - 1, p.Y, 2, 2));
                                        }
                                    }
                                    handleList = null;
                                }
                                finally
                                {
                                    if (matrix != null)
                                        matrix.Dispose();
                                }

                                // Clears the drag origin so the draw rubber band does not show
                                // while closing.
                                canvas.DragOrigin = Point.Empty;
                                InvalidatePath(primaryPath);
                            }
                            break;
                        case EditMode.ConvertNode:
                            if (CurrentPathSeg != null)
                            {
                                primaryPath.Reset();
                                ArrayList handleList = new ArrayList();
                                Hit_GDIPathBySelectedItem(new PointF(e.X, e.Y), handleList);
                                Matrix matrix = canvas.GetElementMatrix(EditedElement as SVGTransformableElement);
                                try
                                {
                                    if (primaryPath.PointCount > 1)
                                        primaryPath.Transform(matrix);
                                    if (handleList.Count > 0)
                                    {
                                        PointF[] points = new PointF[handleList.Count];
                                        handleList.CopyTo(points);
                                        matrix.TransformPoints(points);
                                        for (int i = 0; i < points.Length; i++)
                                        {
                                            PointF p = points[i];
                                            primaryPath.AddRectangle(new RectangleF(p.X - 1, p.Y, 2, 2));
                                        }
                                    }
                                    handleList = null;
                                }
                                finally
                                {
                                    if (matrix != null)
                                        matrix.Dispose();
                                }
                                InvalidatePath(primaryPath);
                            }
                            break;
                        case EditMode.BendSegment:
                            if (CurrentPathSeg != null)
                            {
                                // For Bend, the segment is treated as a cubic from the previous
                                // node to this node. Its two inner controls are the previous
                                // node's outgoing control and this segment's incoming control.
                                SVGPathSeg preCurve = (SVGPathSeg)(PathSegList.PreviousSibling(CurrentPathSeg));
                                previousControlAngle = -1;
                                if (preCurve != null)
                                {
                                    PointF preStartPoint = preCurve.GetLastPoint(PathSegList);
                                    PointF preEndPoint = preCurve.GetRelativeNextControl(PathSegList);
                                    PointF nextStartPoint = CurrentPathSeg.GetRelativePreControl(PathSegList);
                                    PointF nextEndPoint = CurrentPathSeg.GetLastPoint(PathSegList);
                                    float t = 0;
                                    // Only t is needed here: the parameter of the grabbed point.
                                    // It fixes which blend of the two controls the drag moves.
                                    SplitCurveAtPoint(preStartPoint, preEndPoint, nextStartPoint, nextEndPoint,
                                        GetMouseStandardPoint(new PointF(e.X, e.Y)), out t);
                                    // Rounded to one decimal. The drag only bends curves for t
                                    // between 0.1 and 0.9, because the solve divides by terms that
                                    // reach 0 at t = 0 and t = 1.
                                    previousControlAngle = (float)Math.Round(t, 1);
                                }
                                SelectedItems.Clear();
                                canvas.Invalidate();
                            }
                            break;
                    }

                    primaryPath.Reset();
                    isDragging = true;
                    // lastPoint is set by the hover pass when the cursor is on a node. In that
                    // case the drag starts exactly at that node's screen position, not at the raw
                    // mouse position.
                    if (lastPoint.IsEmpty)
                        MouseDownPoint = new Point(e.X, e.Y);
                    else
                        MouseDownPoint = Point.Round(GetPointInElementSpace(lastPoint));
                    if (CurrentState == EditMode.Draw)
                    {
                        // In Draw mode the drag origin is left to the preview, which draws the
                        // rubber line from the previous node.
                        mouseUpSeen = false;
                    }
                    else
                    {
                        mouseUpSeen = true;
                        canvas.DragOrigin = Point.Round(MouseDownPoint);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// With no button pressed, this hit-tests the path and picks the next mode. With the left
        /// button held, it redraws the preview for the running gesture.
        /// </summary>
        protected override void OnMouseMove(Object o, MouseEventArgs e)
        {
            try
            {
                if (!CheckCursorTarget()) return;

                if (e.Button == MouseButtons.None)
                {
                    mouseUpSeen = true;
                    CurrentPathSeg = null;
                    PointF p = new PointF(e.X, e.Y);

                    PointF[] ctrlAnchors = PathSegList.GetAnchors();

                    // Anchors are brought to control space so they can be compared with the mouse
                    // position in pixels.
                    transformPoints(ctrlAnchors);

                    this.lastPoint = PointF.Empty;

                    using (GraphicsPath gp = new GraphicsPath())
                    {
                        // first, check if the mouse is over a control point of a selected node
                        if (((Control.ModifierKeys & Keys.Control) == Keys.Control) || ((Control.ModifierKeys & Keys.Alt) == Keys.Alt)
                            || canvas.CurrentOperator == Operator.NodeEdit)
                        {
                            foreach (SVGPathSeg pathSeg in SelectedItems)
                            {
                                PointF last = pathSeg.GetLastPoint(PathSegList);
                                PointF point = PointF.Empty;
                                PointF prePoint = PointF.Empty;
                                if (pathSeg is SVGPathSegArc)
                                {
                                    SVGPathSegArc xCurve = (pathSeg as SVGPathSegArc);
                                    ComputeArcControlPoints(xCurve, out prePoint, out point);
                                }
                                else
                                {
                                    point = pathSeg.GetRelativeNextControl(PathSegList);
                                    prePoint = pathSeg.GetRelativePreControl(PathSegList);
                                }
                                IsPreControlEdit = false;
                                // A control lying on its own anchor has no visible handle.
                                // Skipping it lets the click fall through to the node itself.
                                bool hitPrePoint = IsNear(last, prePoint, MinHitDistance);
                                bool hitPoint = IsNear(last, point, MinHitDistance);
                                if (!point.IsEmpty && IsNear(GetPointInElementSpace(point), p) && !hitPoint)
                                {
                                    CurrentPathSeg = pathSeg;
                                    setState(EditMode.MoveHandle);
                                    return;
                                }
                                if (!prePoint.IsEmpty && IsNear(GetPointInElementSpace(prePoint), p) && !hitPrePoint)
                                {
                                    CurrentPathSeg = pathSeg;
                                    setState(EditMode.MoveHandle);
                                    IsPreControlEdit = true;
                                    return;
                                }
                            }
                        }

                        SVGPathSeg preSelectItem = null;
                        SVGPathSeg endPoint = null;

                        int pathSegCount = 0;

                        Matrix matrix = canvas.GetElementMatrix(EditedElement as SVGTransformableElement);
                        try
                        {
                            // Walks from last to first so later segments win on overlap; nodes win
                            // over segments, as an outline near a node is passed over. The walk
                            // also lets each node know what follows it in its subpath.
                            // preSelectItem is the item after the current one. endPoint is
                            // non-null when a close path was seen later in the same subpath.
                            // pathSegCount counts the segments after the current move.
                            for (int i = ctrlAnchors.Length - 1; i >= 0; i--)
                            {
                                PointF anchor = ctrlAnchors[i];
                                SVGPathSeg xPathSeg = PathSegList.GetItem(i);
                                bool isMovePathSeg = xPathSeg is SVGPathSegMove;

                                if (IsNear(anchor, p))
                                {
                                    // The bound check is needed because GetAnchors may return more
                                    // points than there are segments.
                                    if (i < PathSegList.NumberOfItems)
                                        CurrentPathSeg = xPathSeg;
                                    lastPoint = xPathSeg.GetLastPoint(PathSegList);
                                    if (isMovePathSeg)
                                    {
                                        // A move node offers CloseSubpath only when its subpath
                                        // has no close path yet and has at least one further
                                        // segment.
                                        isMovePathSeg = endPoint == null;
                                        endPoint = null;
                                    }
                                    // True when the node ends its subpath: the next item is a move
                                    // or there is none. It is false for a close path. Such a node
                                    // drags its outgoing handle (MoveEndNode) so the path can be
                                    // continued smoothly.
                                    bool isStartPointMove = (preSelectItem is SVGPathSegMove) || preSelectItem == null;
                                    if (isStartPointMove)
                                        isStartPointMove = !(xPathSeg is SVGPathSegClosePath);

                                    if ((Control.ModifierKeys & Keys.Control) == Keys.Control || canvas.CurrentOperator == Operator.NodeEdit)
                                    {
                                        setState(EditMode.SelectNodes);
                                    }
                                    else if (isMovePathSeg && pathSegCount >= 1)
                                    {
                                        lastPoint = xPathSeg.GetLastPoint(PathSegList);
                                        mouseUpSeen = true;
                                        setState(EditMode.CloseSubpath);
                                    }
                                    else if (isStartPointMove && (!(xPathSeg is SVGPathSegMove)))
                                    {
                                        setState(EditMode.MoveEndNode);
                                    }
                                    else if ((Control.ModifierKeys & Keys.Alt) == Keys.Alt)
                                    {
                                        setState(EditMode.ConvertNode);
                                    }
                                    else
                                    {
                                        setState(EditMode.DeleteNode);
                                    }
                                    return;
                                }
                                // A move ends the subpath in this backward walk, so a close path
                                // seen later no longer applies.
                                if (isMovePathSeg)
                                    endPoint = null;
                                gp.Reset();
                                using (GraphicsPath gdiPath = xPathSeg.GetGDIPath(PathSegList))
                                {
                                    if (gdiPath != null && gdiPath.PointCount > 1)
                                        gp.AddPath(gdiPath, false);
                                }

                                // Alt disables the segment hit so Alt+click goes to ConvertNode.
                                if (gp != null && (gp.PointCount > 1) && ((Control.ModifierKeys & Keys.Alt) != Keys.Alt))
                                {
                                    gp.Transform(matrix);
                                    // The stroke test uses the canvas centre pen width as the
                                    // tolerance for hitting a segment.
                                    if (gp.IsOutlineVisible(p, canvas.CenterPen) && !Array.Exists(ctrlAnchors, a => IsNear(a, p)))
                                    {
                                        if (i < PathSegList.NumberOfItems)
                                            CurrentPathSeg = PathSegList.GetItem(i);
                                        if ((Control.ModifierKeys & Keys.Control) == Keys.Control || canvas.CurrentOperator == Operator.NodeEdit)
                                        {
                                            setState(EditMode.BendSegment);
                                        }
                                        else
                                        {
                                            setState(EditMode.InsertNode);
                                        }
                                        return;
                                    }
                                }
                                preSelectItem = xPathSeg;
                                if (xPathSeg is SVGPathSegMove)
                                {
                                    preSelectItem = null;
                                    pathSegCount = 0;
                                }
                                else
                                    pathSegCount++;
                                if (xPathSeg is SVGPathSegClosePath)
                                {
                                    endPoint = xPathSeg;
                                }
                            }
                            // Nothing was hit. The modifiers alone decide the mode, and plain Path
                            // means drawing continues.
                            if ((Control.ModifierKeys & Keys.Control) == Keys.Control || canvas.CurrentOperator == Operator.NodeEdit)
                            {
                                setState(EditMode.SelectNodes);
                            }
                            else if ((Control.ModifierKeys & Keys.Alt) == Keys.Alt)
                            {
                                setState(EditMode.ConvertNode);
                            }
                            else
                            {
                                setState(EditMode.Draw);
                                if (SelectedItems.Count > 0)
                                {
                                    // The rubber line starts from the last selected node, which is
                                    // where the next segment will attach.
                                    canvas.DragOrigin = Point.Round(GetPointInElementSpace(
                                        (SelectedItems[SelectedItems.Count - 1] as SVGPathSeg).GetLastPoint(PathSegList)));
                                }
                                mouseUpSeen = false;
                            }
                        }
                        finally
                        {
                            if (matrix != null)
                                matrix.Dispose();
                        }
                    }
                    return;
                }

                if (e.Button == MouseButtons.Left && isDragging && CurrentState != EditMode.Idle)
                {
                    canvas.Cursor = CursorCatalog.CustomCursor18;
                    PointF current = new PointF(e.X, e.Y);
                    // Ignores motion under one pixel, so a click does not flash a preview.
                    if (Math.Abs(e.X - MouseDownPoint.X) < 1 && Math.Abs(e.Y - MouseDownPoint.Y) < 1)
                        return;
                    // halfSize is half of HandleSize, the side of the square handle markers in the
                    // preview.
                    int halfSize = HandleSize / 2;
                    using (Matrix matrix = canvas.GetElementMatrix(EditedElement as SVGTransformableElement))
                    {
                        switch (CurrentState)
                        {
                            case EditMode.Draw:
                                {
                                    canvas.DragOrigin = Point.Round(MouseDownPoint);
                                    InvalidatePath(primaryPath);
                                    InvalidatePath(fillPath);
                                    primaryPath.Reset();
                                    fillPath.Reset();
                                    bool moveTo = false;
                                    // A new subpath starts when the list is empty, when nothing is
                                    // selected, or when the last subpath is closed. Otherwise the
                                    // new segment attaches to the last segment.
                                    if (PathSegList.NumberOfItems == 0 || SelectedItems.Count == 0)
                                        moveTo = true;
                                    else if (PathSegList.GetItem(PathSegList.NumberOfItems - 1) is SVGPathSegClosePath)
                                        moveTo = true;
                                    if (!moveTo)
                                    {
                                        SVGPathSeg pathSeg = PathSegList.GetItem(PathSegList.NumberOfItems - 1);
                                        PointF point = MouseDownPoint;
                                        PointF startPoint = pathSeg.GetLastPoint(PathSegList);
                                        PointF preControlPoint = pathSeg.GetRelativeNextControl(PathSegList);
                                        // A node with no outgoing control behaves as a straight
                                        // start. Its control is taken to be the node itself.
                                        if (preControlPoint.IsEmpty)
                                            preControlPoint = startPoint;
                                        PointF[] points = new PointF[] { startPoint, preControlPoint };
                                        matrix.TransformPoints(points);
                                        startPoint = points[0];
                                        preControlPoint = points[1];
                                        // The mouse mirrored through the press point gives the
                                        // incoming control of the new node, so dragging pulls a
                                        // symmetric handle. Example: press (10,10), mouse (14,12)
                                        // gives (6,8).
                                        PointF mirrorPoint = new PointF(2 * point.X - e.X, 2 * point.Y - e.Y);
                                        primaryPath.AddBezier(startPoint, preControlPoint, mirrorPoint, point);
                                        primaryPath.StartFigure();
                                        primaryPath.AddLine(mirrorPoint, current);
                                        fillPath.AddRectangle(new RectangleF(point.X - halfSize, point.Y - halfSize, 2 * halfSize, 2 * halfSize));
                                        fillPath.AddRectangle(new RectangleF(current.X - halfSize, current.Y - halfSize, 2 * halfSize, 2 * halfSize));
                                        fillPath.AddRectangle(new RectangleF(mirrorPoint.X - halfSize, mirrorPoint.Y - halfSize, 2 * halfSize, 2 * halfSize));
                                        points = null;
                                    }
                                    else
                                    {
                                        PointF point = MouseDownPoint;
                                        PointF mirrorPoint = new PointF(2 * point.X - e.X, 2 * point.Y - e.Y);
                                        fillPath.AddRectangle(new RectangleF(point.X - halfSize, point.Y - 1, 2 * halfSize, 2 * halfSize));
                                        fillPath.AddRectangle(new RectangleF(current.X - halfSize, current.Y - halfSize, 2 * halfSize, 2 * halfSize));
                                        fillPath.AddRectangle(new RectangleF(mirrorPoint.X - halfSize, mirrorPoint.Y - halfSize, 2 * halfSize, 2 * halfSize));
                                        primaryPath.AddLine(mirrorPoint, current);
                                    }
                                    InvalidatePath(primaryPath);
                                    InvalidatePath(fillPath);
                                }
                                break;
                            case EditMode.SelectNodes:
                                {
                                    InvalidatePath(primaryPath);
                                    InvalidatePath(fillPath);
                                    primaryPath.Reset();
                                    fillPath.Reset();
                                    ArrayList handleList = new ArrayList();
                                    Hit_GDIPathBySelectedItem(new PointF(e.X, e.Y), handleList);
                                    if (primaryPath.PointCount > 1)
                                        primaryPath.Transform(matrix);
                                    if (handleList.Count > 0)
                                    {
                                        PointF[] points = new PointF[handleList.Count];
                                        handleList.CopyTo(points);
                                        matrix.TransformPoints(points);
                                        for (int j = 0; j < points.Length; j++)
                                        {
                                            PointF h = points[j];
                                            fillPath.AddRectangle(new RectangleF(h.X - halfSize, h.Y - halfSize, HandleSize, HandleSize));
                                        }
                                        points = null;
                                    }
                                    handleList = null;
                                    // Shows the marquee rectangle when no node is selected, or
                                    // when Shift-style copy extends the selection. Otherwise the
                                    // preview is the moved selection.
                                    if (SelectedItems.Count == 0 || isDragCopy)
                                    {
                                        float left = Math.Min((float)e.X, MouseDownPoint.X);
                                        float top = Math.Min((float)e.Y, MouseDownPoint.Y);
                                        float right = Math.Max((float)e.X, MouseDownPoint.X);
                                        float bottom = Math.Max((float)e.Y, MouseDownPoint.Y);
                                        primaryPath.AddRectangle(new RectangleF(left, top, right - left, bottom - top));
                                    }
                                    InvalidatePath(primaryPath);
                                    InvalidatePath(fillPath);
                                }
                                break;
                            case EditMode.BendSegment:
                                if (CurrentPathSeg != null)
                                {
                                    InvalidatePath(primaryPath);
                                    InvalidatePath(fillPath);
                                    primaryPath.Reset();
                                    fillPath.Reset();
                                    SVGPathSeg preSeg = (SVGPathSeg)(PathSegList.PreviousSibling(CurrentPathSeg));
                                    if (preSeg != null)
                                    {
                                        PointF preEndPoint = preSeg.GetLastPoint(PathSegList);
                                        PointF preCtrl_point = preSeg.GetRelativeNextControl(PathSegList);
                                        PointF nextCtrl_point = CurrentPathSeg.GetRelativePreControl(PathSegList);
                                        PointF nextEndPoint = CurrentPathSeg.GetLastPoint(PathSegList);

                                        // Nudges by 0.1 on X so the handle-line slopes k1 and k2
                                        // below do not divide by zero.
                                        if (preCtrl_point.X == preEndPoint.X)
                                            preCtrl_point.X += 0.1f;
                                        if (nextCtrl_point.X == nextEndPoint.X)
                                            nextCtrl_point.X += 0.1f;
                                        if ((previousControlAngle >= 0.1) && (previousControlAngle <= 0.9)
                                            && CurrentPathSeg is SVGPathSegCurve)
                                        {
                                            bool isPreVirtical = (Math.Abs(preEndPoint.X - preCtrl_point.X) < 0.5f);
                                            bool isNextVirtical = (Math.Abs(nextEndPoint.X - nextCtrl_point.X) < 0.5f);

                                            PointF[] points = new PointF[]
                                            {
                                            preEndPoint, preCtrl_point, nextCtrl_point, nextEndPoint
                                            };

                                            matrix.TransformPoints(points);

                                            preEndPoint = points[0];
                                            preCtrl_point = points[1];
                                            nextCtrl_point = points[2];
                                            nextEndPoint = points[3];

                                            // Cubic point: B(t) = s·P0 + A·P1 + B·P2 + C·P3, with
                                            // s=(1-t)³, A=3(1-t)²t, B=3t²(1-t), C=t³. Each inner
                                            // control stays on its current handle line (P1 on
                                            // y=k1·x+b1 and P2 on y=k2·x+b2). The code solves for
                                            // the P1 and P2 that put B(t) at the mouse. Example
                                            // t=0.5: s=0.125, A=0.375, B=0.375, C=0.125.
                                            float t = previousControlAngle;
                                            float s = (float)Math.Pow(1 - previousControlAngle, 3);
                                            float A = 3 * (1 - t) * (1 - t) * t;
                                            float B = 3 * t * t * (1 - t);
                                            float C = t * t * t;

                                            float k1 = (float)(preCtrl_point.Y - preEndPoint.Y) /
                                                (float)(preCtrl_point.X - preEndPoint.X);
                                            float b1 = -k1 * preEndPoint.X + preEndPoint.Y;

                                            float k2 = (float)(nextCtrl_point.Y - nextEndPoint.Y) /
                                                (float)(nextCtrl_point.X - nextEndPoint.X);
                                            float b2 = -k2 * nextEndPoint.X + nextEndPoint.Y;

                                            // Moves the fixed terms to the left: x = A·P1x +
                                            // B·P2x, and y = A·k1·P1x + B·k2·P2x once the offsets
                                            // b1 and b2 are removed.
                                            float x = e.X - s * preEndPoint.X - C * nextEndPoint.X;
                                            float y = e.Y - s * preEndPoint.Y - C * nextEndPoint.Y - A * (b1) - B * (b2);

                                            float nextx = e.X;
                                            // With parallel handle lines the system has no unique
                                            // solution. The next control then keeps the mouse X.
                                            if ((B * (k1 - k2)) != 0)
                                                nextx = (k1 * x - y) / (B * (k1 - k2));
                                            float nexty = k2 * nextx + b2;
                                            // A is not zero here because t lies between 0.1 and
                                            // 0.9.
                                            float prex = (x - B * nextx) / A;
                                            float prey = k1 * prex + b1;

                                            // A near-vertical handle line has no usable slope. Its
                                            // control stays on that line and follows the mouse's
                                            // vertical movement.
                                            if (isPreVirtical)
                                            {
                                                prex = preEndPoint.X;
                                                prey = preCtrl_point.Y + e.Y - MouseDownPoint.Y;
                                            }
                                            if (isNextVirtical)
                                            {
                                                nexty = nextCtrl_point.Y + e.Y - MouseDownPoint.Y;
                                                nextx = nextEndPoint.X;
                                            }

                                            // preview the previous curve when its control point is synchronised
                                            if (((prex - preEndPoint.X) * (preCtrl_point.X - preEndPoint.X)) < 0 && preSeg is SVGPathSegCurve)
                                            {
                                                SVGPathSeg pprePathSeg = (SVGPathSeg)(PathSegList.PreviousSibling(preSeg));
                                                PointF startPoint = PointF.Empty;
                                                PointF ctrlPoint = PointF.Empty;
                                                if (pprePathSeg != null)
                                                {
                                                    startPoint = pprePathSeg.GetLastPoint(PathSegList);
                                                    ctrlPoint = pprePathSeg.GetRelativeNextControl(PathSegList);
                                                }
                                                if (!startPoint.IsEmpty)
                                                {
                                                    PointF endPoint = preSeg.GetRelativePreControl(PathSegList);
                                                    PointF[] pnts = new PointF[]
                                                    {
                                                    startPoint, ctrlPoint, endPoint
                                                    };

                                                    matrix.TransformPoints(pnts);

                                                    float angle_0 = (float)Math.Round(
                                                        Math.Atan2(pnts[2].Y - preEndPoint.Y, pnts[2].X - preEndPoint.X), 3);
                                                    float angle_1 = (float)Math.Round(
                                                        Math.Atan2(preEndPoint.Y - preCtrl_point.Y, preEndPoint.X - preCtrl_point.X), 3);
                                                    if (angle_0 == angle_1)
                                                    {
                                                        float endLine = (float)Math.Sqrt(
                                                            Math.Pow(pnts[2].X - preEndPoint.X, 2) + Math.Pow(pnts[2].Y - preEndPoint.Y, 2));
                                                        float baseLine = (float)Math.Sqrt(
                                                            Math.Pow(preEndPoint.X - prex, 2) + Math.Pow(preEndPoint.Y - prey, 2));
                                                        if (baseLine > 0)
                                                        {
                                                            float xRatio = (preEndPoint.X - prex) / baseLine;
                                                            float retX = preEndPoint.X + (xRatio * endLine);

                                                            float yRatio = (preEndPoint.Y - prey) / baseLine;
                                                            float retY = preEndPoint.Y + (yRatio * endLine);
                                                            primaryPath.StartFigure();
                                                            primaryPath.AddBezier(pnts[0], pnts[1], new PointF(retX, retY), preEndPoint);
                                                            primaryPath.StartFigure();
                                                            primaryPath.AddLine(preEndPoint, new PointF(retX, retY));
                                                            primaryPath.AddRectangle(new RectangleF(retX - 1, retY - 1, 2, 2));
                                                            primaryPath.StartFigure();
                                                            primaryPath.AddLine(pnts[0], pnts[1]);
                                                            primaryPath.AddRectangle(new RectangleF(pnts[1].X - 1, pnts[1].Y - 1, 2, 2));
                                                        }
                                                    }
                                                }
                                            }

                                            // preview the next curve when its control point is synchronised
                                            if (((nextx - nextEndPoint.X) * (nextCtrl_point.X - nextEndPoint.X)) < 0 && CurrentPathSeg is SVGPathSegCurve)
                                            {
                                                SVGPathSeg nextPathSeg = (SVGPathSeg)(PathSegList.NextSibling(CurrentPathSeg));
                                                PointF startPoint = PointF.Empty;
                                                PointF ctrlPoint = PointF.Empty;
                                                if (nextPathSeg != null)
                                                {
                                                    startPoint = nextPathSeg.GetLastPoint(PathSegList);
                                                    ctrlPoint = nextPathSeg.GetRelativePreControl(PathSegList);
                                                }
                                                if (!startPoint.IsEmpty)
                                                {
                                                    PointF endPoint = CurrentPathSeg.GetRelativeNextControl(PathSegList);
                                                    PointF[] pnts = new PointF[]
                                                    {
                                                    startPoint, ctrlPoint, endPoint
                                                    };

                                                    matrix.TransformPoints(pnts);

                                                    float angle_0 = (float)Math.Round(
                                                        Math.Atan2(pnts[2].Y - nextEndPoint.Y, pnts[2].X - nextEndPoint.X), 3);
                                                    float angle_1 = (float)Math.Round(
                                                        Math.Atan2(nextEndPoint.Y - nextCtrl_point.Y, nextEndPoint.X - nextCtrl_point.X), 3);

                                                    if (angle_0 == angle_1)
                                                    {
                                                        float endLine = (float)Math.Sqrt(
                                                            Math.Pow(pnts[2].X - nextEndPoint.X, 2) + Math.Pow(pnts[2].Y - nextEndPoint.Y, 2));
                                                        float baseLine = (float)Math.Sqrt(
                                                            Math.Pow(nextEndPoint.X - nextx, 2) + Math.Pow(nextEndPoint.Y - nexty, 2));
                                                        if (baseLine > 0)
                                                        {
                                                            float xRatio = (nextEndPoint.X - nextx) / baseLine;
                                                            float retX = nextEndPoint.X + (xRatio * endLine);

                                                            float yRatio = (nextEndPoint.Y - nexty) / baseLine;
                                                            float retY = nextEndPoint.Y + (yRatio * endLine);

                                                            primaryPath.StartFigure();
                                                            primaryPath.AddBezier(nextEndPoint, new PointF(retX, retY), pnts[1], pnts[0]);
                                                            primaryPath.StartFigure();
                                                            primaryPath.AddLine(nextEndPoint, new PointF(retX, retY));
                                                            primaryPath.AddRectangle(new RectangleF(retX - 1, retY - 1, 2, 2));
                                                            primaryPath.StartFigure();
                                                            primaryPath.AddLine(pnts[0], pnts[1]);
                                                            primaryPath.AddRectangle(new RectangleF(pnts[1].X - 1, pnts[1].Y - 1, 2, 2));
                                                        }
                                                    }
                                                    pnts = null;
                                                }
                                            }

                                            primaryPath.AddBezier(preEndPoint, new PointF(prex, prey), new PointF(nextx, nexty), nextEndPoint);
                                            primaryPath.StartFigure();
                                            primaryPath.AddLine(preEndPoint, new PointF(prex, prey));
                                            fillPath.AddRectangle(new RectangleF(prex - halfSize, prey - halfSize, 2 * halfSize, 2 * halfSize));
                                            primaryPath.StartFigure();
                                            primaryPath.AddLine(nextEndPoint, new PointF(nextx, nexty));
                                            fillPath.AddRectangle(new RectangleF(nextx - halfSize, nexty - halfSize, 2 * halfSize, 2 * halfSize));
                                        }
                                        else if (CurrentPathSeg is SVGPathSegLine || CurrentPathSeg is SVGPathSegClosePath)
                                        {
                                            // Bending a line or a close path does not curve it. It
                                            // drags the segment whole: both end nodes move by the
                                            // mouse delta in element space.
                                            PointF delta_point = GetMouseStandardPoint(current);
                                            PointF delta_point2 = GetMouseStandardPoint(MouseDownPoint);

                                            SVGPathSeg nextPathSeg = PathSegList.NextSibling(CurrentPathSeg) as SVGPathSeg;

                                            // The segment starts a closed subpath, so its start
                                            // node is also the end of the closing part. The
                                            // preview moves the segment before the close (or the
                                            // close itself) so the shape stays joined.
                                            if (preSeg is SVGPathSegMove)
                                            {
                                                SVGPathSeg prePathSeg = PathSegList.GetRelativeClosePathSeg(CurrentPathSeg);
                                                if (prePathSeg != null)
                                                {
                                                    SVGPathSeg preStartPathSeg = PathSegList.PreviousSibling(prePathSeg) as SVGPathSeg;
                                                    if (preStartPathSeg != null
                                                        && (prePathSeg.GetLastPoint(PathSegList) == preStartPathSeg.GetLastPoint(PathSegList)))
                                                    {
                                                        preSeg = preStartPathSeg;
                                                    }
                                                    else
                                                    {
                                                        preSeg = prePathSeg;
                                                    }
                                                }
                                            }

                                            // A close path ends on the subpath start, so the
                                            // segment that continues after the start is the one
                                            // that moves at its start.
                                            if (CurrentPathSeg is SVGPathSegClosePath)
                                            {
                                                nextPathSeg = PathSegList.GetRelativeStartPathSeg(CurrentPathSeg);
                                                nextPathSeg = PathSegList.NextSibling(nextPathSeg) as SVGPathSeg;
                                            }
                                            else if (nextPathSeg is SVGPathSegClosePath
                                                && nextPathSeg.GetLastPoint(PathSegList) == CurrentPathSeg.GetLastPoint(PathSegList))
                                            {
                                                nextPathSeg = PathSegList.GetRelativeStartPathSeg(CurrentPathSeg);
                                                nextPathSeg = PathSegList.NextSibling(nextPathSeg) as SVGPathSeg;
                                            }

                                            PointF point = CurrentPathSeg.GetLastPoint(PathSegList);
                                            point.X += delta_point.X - delta_point2.X;
                                            point.Y += delta_point.Y - delta_point2.Y;

                                            if (preSeg != null)
                                            {
                                                PointF preEnd = preSeg.GetLastPoint(PathSegList);
                                                preEnd.X += delta_point.X - delta_point2.X;
                                                preEnd.Y += delta_point.Y - delta_point2.Y;
                                                DrawAdjacentSegment(preSeg, false, preEnd);
                                                primaryPath.StartFigure();
                                                primaryPath.AddLine(preEnd, point);
                                                PointF[] ends = new PointF[] { preEnd, point };
                                                matrix.TransformPoints(ends);
                                                fillPath.AddRectangle(new RectangleF(ends[0].X - halfSize, ends[0].Y - halfSize, 2 * halfSize, 2 * halfSize));
                                                fillPath.AddRectangle(new RectangleF(ends[1].X - halfSize, ends[1].Y - halfSize, 2 * halfSize, 2 * halfSize));
                                            }
                                            if (nextPathSeg != null)
                                                DrawAdjacentSegment(nextPathSeg, true, point);
                                            // The geometry above is in element space. It is
                                            // transformed once at the end, unlike the curve
                                            // branch, which transformed its input points.
                                            primaryPath.Transform(matrix);
                                        }
                                    }
                                    InvalidatePath(primaryPath);
                                    InvalidatePath(fillPath);
                                }
                                break;
                            case EditMode.MoveEndNode:
                            case EditMode.MoveHandle:
                                if (CurrentPathSeg != null)
                                {
                                    InvalidatePath(primaryPath);
                                    InvalidatePath(fillPath);
                                    fillPath.Reset();
                                    primaryPath.Reset();
                                    ArrayList handleList = new ArrayList();
                                    // The preview comes from the shared builder, which works in
                                    // element space. It is then transformed, and the handles are
                                    // drawn as squares in control space.
                                    Hit_GDIPathBySelectedItem(new PointF(e.X, e.Y), handleList);
                                    if (primaryPath.PointCount > 1)
                                        primaryPath.Transform(matrix);
                                    if (handleList.Count > 0)
                                    {
                                        PointF[] points = new PointF[handleList.Count];
                                        handleList.CopyTo(points);
                                        matrix.TransformPoints(points);
                                        for (int j = 0; j < points.Length; j++)
                                        {
                                            PointF h = points[j];
                                            fillPath.StartFigure();
                                            fillPath.AddRectangle(new RectangleF(h.X - halfSize, h.Y - halfSize, 2 * halfSize, 2 * halfSize));
                                        }
                                        points = null;
                                    }
                                    handleList = null;
                                    InvalidatePath(primaryPath);
                                    InvalidatePath(fillPath);
                                }
                                break;
                            case EditMode.CloseSubpath:
                                {
                                    // Closing from a curve shows the mirrored incoming handle at
                                    // the start node. Without Alt it also shows the first curve of
                                    // the subpath with its outgoing handle mirrored, so the joined
                                    // node stays smooth.
                                    if (CurrentPathSeg is SVGPathSegCurve)
                                    {
                                        InvalidatePath(primaryPath);
                                        primaryPath.Reset();
                                        SVGPathSegCurve curve = (SVGPathSegCurve)CurrentPathSeg;
                                        PointF endPoint = curve.GetLastPoint(PathSegList);
                                        PointF endCtrl = curve.GetSecondControl(PathSegList);
                                        PointF startCtrl = curve.GetFirstControl(PathSegList);
                                        PointF prevPoint = PointF.Empty;
                                        PointF nextCtrl_0 = PointF.Empty;
                                        PointF nextCtrl_1 = PointF.Empty;
                                        PointF nextPoint_0 = PointF.Empty;

                                        SVGPathSeg startSeg = PathSegList.GetRelativeStartPathSeg(CurrentPathSeg);
                                        if (startSeg != null && (Control.ModifierKeys & Keys.Alt) != Keys.Alt)
                                        {
                                            SVGPathSeg nextSeg = (SVGPathSeg)PathSegList.NextSibling(startSeg);
                                            if (nextSeg is SVGPathSegCurve)
                                            {
                                                nextCtrl_0 = ((SVGPathSegCurve)nextSeg).GetFirstControl(PathSegList);
                                                nextCtrl_1 = ((SVGPathSegCurve)nextSeg).GetSecondControl(PathSegList);
                                                nextPoint_0 = ((SVGPathSegCurve)nextSeg).GetLastPoint(PathSegList);
                                            }
                                        }

                                        SVGPathSeg preSeg = (SVGPathSeg)PathSegList.PreviousSibling(CurrentPathSeg);
                                        if (preSeg != null)
                                        {
                                            prevPoint = preSeg.GetLastPoint(PathSegList);
                                        }

                                        PointF[] points = new PointF[]
                                        {
                                        endPoint, startCtrl, endCtrl, prevPoint, nextCtrl_0, nextCtrl_1, nextPoint_0
                                        };
                                        matrix.TransformPoints(points);
                                        // Mirror of the mouse through the node, in control space.
                                        PointF newCtrl = new PointF(2 * points[0].X - e.X, 2 * points[0].Y - e.Y);
                                        if (!prevPoint.IsEmpty)
                                        {
                                            primaryPath.AddBezier(points[3], points[1], newCtrl, points[0]);
                                        }
                                        primaryPath.StartFigure();
                                        primaryPath.AddLine(newCtrl, points[0]);
                                        primaryPath.AddRectangle(new RectangleF(newCtrl.X - 1, newCtrl.Y - 1, 2, 2));

                                        if (!nextPoint_0.IsEmpty && !nextCtrl_1.IsEmpty)
                                        {
                                            // The mirrored handle keeps the original length of the
                                            // first curve's first control and points opposite the
                                            // new handle.
                                            float length = (float)Math.Sqrt(
                                                Math.Pow(points[0].X - points[4].X, 2) + Math.Pow(points[0].Y - points[4].Y, 2));
                                            float dist0 = (float)Math.Sqrt(
                                                Math.Pow(points[0].X - newCtrl.X, 2) + Math.Pow(points[0].Y - newCtrl.Y, 2));
                                            if (dist0 > 0)
                                            {
                                                float xRatio = (points[0].X - newCtrl.X) / dist0;
                                                float retX = points[0].X + (xRatio * length);

                                                float yRatio = (points[0].Y - newCtrl.Y) / dist0;
                                                float retY = points[0].Y + (yRatio * length);

                                                primaryPath.AddBezier(points[0], new PointF(retX, retY), points[5], points[6]);
                                                primaryPath.StartFigure();
                                                primaryPath.AddLine(new PointF(retX, retY), points[0]);
                                                primaryPath.AddRectangle(new RectangleF(retX - 1, retY - 1, 2, 2));
                                            }
                                        }
                                        points = null;
                                        InvalidatePath(primaryPath);
                                    }
                                    InvalidatePath(primaryPath);
                                    InvalidatePath(fillPath);
                                    primaryPath.Reset();
                                    fillPath.Reset();
                                    ArrayList handleList = new ArrayList();
                                    Hit_GDIPathBySelectedItem(new PointF(e.X, e.Y), handleList);
                                    if (primaryPath.PointCount > 1)
                                        primaryPath.Transform(matrix);
                                    if (handleList.Count > 0)
                                    {
                                        PointF[] handles = new PointF[handleList.Count];
                                        handleList.CopyTo(handles);
                                        matrix.TransformPoints(handles);
                                        for (int j = 0; j < handles.Length; j++)
                                        {
                                            PointF h = handles[j];
                                            fillPath.AddRectangle(new RectangleF(h.X - halfSize, h.Y - halfSize, 2 * halfSize, 2 * halfSize));
                                        }
                                        handles = null;
                                    }
                                    handleList = null;
                                    InvalidatePath(primaryPath);
                                    InvalidatePath(fillPath);
                                }
                                break;
                            case EditMode.ConvertNode:
                                if (CurrentPathSeg != null)
                                {
                                    InvalidatePath(primaryPath);
                                    InvalidatePath(fillPath);
                                    fillPath.Reset();
                                    primaryPath.Reset();
                                    ArrayList handleList = new ArrayList();
                                    Hit_GDIPathBySelectedItem(new PointF(e.X, e.Y), handleList);
                                    if (primaryPath.PointCount > 1)
                                        primaryPath.Transform(matrix);
                                    if (handleList.Count > 0)
                                    {
                                        PointF[] points = new PointF[handleList.Count];
                                        handleList.CopyTo(points);
                                        matrix.TransformPoints(points);
                                        for (int j = 0; j < points.Length; j++)
                                        {
                                            PointF h = points[j];
                                            fillPath.AddRectangle(new RectangleF(h.X - halfSize, h.Y - halfSize, 2 * halfSize, 2 * halfSize));
                                        }
                                        points = null;
                                    }
                                    handleList = null;
                                    InvalidatePath(primaryPath);
                                    InvalidatePath(fillPath);
                                }
                                break;
                        }
                    }
                }
            }
            catch { }
        }

        protected override void OnMouseUp(Object o, MouseEventArgs e)
        {
            try
            {
                if (!CheckCursorTarget()) return;

                bool isPathChanged = false;
                if (e.Button == MouseButtons.Left && isDragging && (CurrentState != EditMode.Idle))
                {
                    // A release within one pixel of the press counts as a click. Snapping to the
                    // press point makes the mirrored handles collapse onto the node, so a click
                    // adds a sharp corner.
                    float cx = e.X;
                    float cy = e.Y;
                    if (Math.Abs(cx - MouseDownPoint.X) <= 1 && Math.Abs(cy - MouseDownPoint.Y) <= 1)
                    {
                        cx = MouseDownPoint.X;
                        cy = MouseDownPoint.Y;
                    }
                    PointF cp = GetMouseStandardPoint(new PointF(cx, cy));
                    PointF sp = GetMouseStandardPoint(MouseDownPoint);
                    switch (CurrentState)
                    {
                        case EditMode.Draw:
                            {
                                InvalidatePath(primaryPath);
                                InvalidatePath(fillPath);
                                bool moveTo = false;
                                if (PathSegList.NumberOfItems == 0 || SelectedItems.Count == 0)
                                {
                                    moveTo = true;
                                }
                                else
                                {
                                    if (PathSegList.GetItem(PathSegList.NumberOfItems - 1) is SVGPathSegClosePath)
                                        moveTo = true;
                                }

                                SelectedItems.Clear();
                                if (moveTo)
                                {
                                    PointF move = GetMouseStandardPoint(MouseDownPoint);
                                    // The start point and its mirrored incoming control are
                                    // rounded to whole units, as CreatePathBezier does for curve
                                    // points.
                                    PointF move2 = new PointF(
                                        (float)Math.Round(2 * move.X - cp.X, 0), (float)Math.Round(2 * move.Y - cp.Y, 0));
                                    SVGPathSegMove moveToAbs = new SVGPathSegMovetoAbs(
                                        (float)Math.Round(move.X, 0), (float)Math.Round(move.Y, 0));
                                    // The move stores the drag direction as its outgoing control.
                                    // The next segment drawn uses it as its first control.
                                    moveToAbs.SetRelativeNextControl(cp);
                                    moveToAbs.SetRelativePreControl(move2);
                                    PathSegList.AppendItem(moveToAbs);
                                    SelectedItems.Add(moveToAbs);
                                    PathGP = PathSegList.GetGDIPath();
                                    isPathChanged = true;
                                }
                                else
                                {
                                    PointF point = GetMouseStandardPoint(MouseDownPoint);
                                    PointF relativeControlPoint = new PointF(
                                        2 * point.X - cp.X, 2 * point.Y - cp.Y);
                                    SVGPathSeg pathSeg = PathSegList.GetItem(PathSegList.NumberOfItems - 1);
                                    PointF startPoint = pathSeg.GetLastPoint(PathSegList);
                                    PointF preControlPoint = pathSeg.GetRelativeNextControl(PathSegList);
                                    if (preControlPoint.IsEmpty)
                                        preControlPoint = startPoint;
                                    // The new segment's first control is the previous node's
                                    // stored outgoing control. Its second control is the mouse
                                    // mirrored through the new node.
                                    SVGPathSeg segment = CreatePathBezier(startPoint, preControlPoint, relativeControlPoint, point);
                                    if (segment != null)
                                    {
                                        PathSegList.AppendItem(segment);
                                        SelectedItems.Add(segment);
                                        PathGP = PathSegList.GetGDIPath();
                                        // Set after appending, so the next segment drawn from here
                                        // starts with this handle.
                                        segment.SetRelativeNextControl(cp);
                                        isPathChanged = true;
                                    }
                                }
                                canvas.DragOrigin = Point.Round(MouseDownPoint);
                            }
                            break;
                        case EditMode.SelectNodes:
                            {
                                InvalidatePath(primaryPath);
                                InvalidatePath(fillPath);
                                // Marquee selection. The rectangle and the anchors are both in
                                // element space. Anchors inside it are added to the current
                                // selection.
                                if (SelectedItems.Count == 0 || isDragCopy)
                                {
                                    float left = (float)Math.Min(cp.X, sp.X);
                                    float top = (float)Math.Min(cp.Y, sp.Y);
                                    float right = (float)Math.Max(cp.X, sp.X);
                                    float bottom = (float)Math.Max(cp.Y, sp.Y);
                                    RectangleF DragRect = new RectangleF(left, top, right - left, bottom - top);
                                    PointF[] controlPoints = PathSegList.GetAnchors();
                                    for (int i = controlPoints.Length - 1; i >= 0; i--)
                                    {
                                        PointF p = controlPoints[i];
                                        if (DragRect.Contains(p))
                                        {
                                            // Indexes of GetAnchors match the segment indexes, as
                                            // the hover loop also assumes.
                                            SelectedItems.Add(PathSegList.GetItem(i));
                                        }
                                    }
                                    canvas.Invalidate();
                                }
                                else
                                {
                                    // Dragging a selection moves it by the mouse delta.
                                    NewPoint(new PointF(e.X, e.Y));
                                    PathGP = PathSegList.GetGDIPath();
                                    isPathChanged = true;
                                }
                            }
                            break;
                        case EditMode.BendSegment:
                            if (CurrentPathSeg != null)
                            {
                                InvalidatePath(primaryPath);
                                InvalidatePath(fillPath);
                                SVGPathSeg preSeg = (SVGPathSeg)(PathSegList.PreviousSibling(CurrentPathSeg));
                                if (preSeg != null)
                                {
                                    PointF preEndPoint = preSeg.GetLastPoint(PathSegList);
                                    PointF preCtrl_point = preSeg.GetRelativeNextControl(PathSegList);
                                    PointF nextCtrl_point = CurrentPathSeg.GetRelativePreControl(PathSegList);
                                    PointF nextEndPoint = CurrentPathSeg.GetLastPoint(PathSegList);

                                    // Same solve as the drag preview, run on element-space points
                                    // (cp and sp) instead of control-space ones, so the result can
                                    // be stored.
                                    if (preCtrl_point.X == preEndPoint.X)
                                        preCtrl_point.X += 0.1f;
                                    if (nextCtrl_point.X == nextEndPoint.X)
                                        nextCtrl_point.X += 0.1f;
                                    if (CurrentPathSeg is SVGPathSegCurve)
                                    {
                                        bool isPreVirtical = (Math.Abs(preEndPoint.X - preCtrl_point.X) < 0.5f);
                                        bool isNextVirtical = (Math.Abs(nextEndPoint.X - nextCtrl_point.X) < 0.5f);
                                        if ((previousControlAngle >= 0.1) && (previousControlAngle <= 0.9))
                                        {
                                            float t = previousControlAngle;
                                            float s = (float)Math.Pow(1 - previousControlAngle, 3);
                                            float A = 3 * (1 - t) * (1 - t) * t;
                                            float B = 3 * t * t * (1 - t);
                                            float C = t * t * t;

                                            float k1 = (float)(preCtrl_point.Y - preEndPoint.Y) /
                                                (float)(preCtrl_point.X - preEndPoint.X);
                                            float b1 = -k1 * preEndPoint.X + preEndPoint.Y;

                                            float k2 = (float)(nextCtrl_point.Y - nextEndPoint.Y) /
                                                (float)(nextCtrl_point.X - nextEndPoint.X);
                                            float b2 = -k2 * nextEndPoint.X + nextEndPoint.Y;

                                            float x = cp.X - s * preEndPoint.X - C * nextEndPoint.X;
                                            float y = cp.Y - s * preEndPoint.Y - C * nextEndPoint.Y - A * (b1) - B * (b2);

                                            float nextx = cp.X;
                                            if ((B * (k1 - k2)) != 0)
                                                nextx = (k1 * x - y) / (B * (k1 - k2));
                                            float nexty = k2 * nextx + b2;
                                            float prex = (x - B * nextx) / A;
                                            float prey = k1 * prex + b1;

                                            if (isPreVirtical)
                                            {
                                                prex = preEndPoint.X;
                                                prey = preCtrl_point.Y + cp.Y - sp.Y;
                                            }
                                            if (isNextVirtical)
                                            {
                                                nexty = nextCtrl_point.Y + cp.Y - sp.Y;
                                                nextx = nextEndPoint.X;
                                            }

                                            int index = 0;

                                            // sync previous control point
                                            if (((prex - preEndPoint.X) * (preCtrl_point.X - preEndPoint.X)) < 0 && preSeg is SVGPathSegCurve)
                                            {
                                                SVGPathSeg pprePathSeg = (SVGPathSeg)(PathSegList.PreviousSibling(preSeg));
                                                PointF startPoint = PointF.Empty;
                                                PointF ctrlPoint = PointF.Empty;
                                                if (pprePathSeg != null)
                                                {
                                                    startPoint = pprePathSeg.GetLastPoint(PathSegList);
                                                    ctrlPoint = pprePathSeg.GetRelativeNextControl(PathSegList);
                                                }
                                                if (!startPoint.IsEmpty)
                                                {
                                                    PointF endPoint = preSeg.GetRelativePreControl(PathSegList);
                                                    PointF[] pnts = new PointF[]
                                                    {
                                                    startPoint, ctrlPoint, endPoint
                                                    };

                                                    float angle_0 = (float)Math.Round(
                                                        Math.Atan2(pnts[2].Y - preEndPoint.Y, pnts[2].X - preEndPoint.X), 3);
                                                    float angle_1 = (float)Math.Round(
                                                        Math.Atan2(preEndPoint.Y - preCtrl_point.Y, preEndPoint.X - preCtrl_point.X), 3);
                                                    if (angle_0 == angle_1)
                                                    {
                                                        float endLine = (float)Math.Sqrt(
                                                            Math.Pow(pnts[2].X - preEndPoint.X, 2) + Math.Pow(pnts[2].Y - preEndPoint.Y, 2));
                                                        float baseLine = (float)Math.Sqrt(
                                                            Math.Pow(preEndPoint.X - prex, 2) + Math.Pow(preEndPoint.Y - prey, 2));
                                                        if (baseLine > 0)
                                                        {
                                                            float xRatio = (preEndPoint.X - prex) / baseLine;
                                                            float retX = preEndPoint.X + (xRatio * endLine);

                                                            float yRatio = (preEndPoint.Y - prey) / baseLine;
                                                            float retY = preEndPoint.Y + (yRatio * endLine);
                                                            index = PathSegList.IndexOf(preSeg);
                                                            SVGPathSegCurve newSeg = new SVGPathSegCurvetoCubicAbs(
                                                                preEndPoint.X, preEndPoint.Y, ctrlPoint.X, ctrlPoint.Y, retX, retY);
                                                            PathSegList.ReplaceItem(newSeg, index);
                                                        }
                                                    }
                                                }
                                            }

                                            // sync next control point
                                            if (((nextx - nextEndPoint.X) * (nextCtrl_point.X - nextEndPoint.X)) < 0 && CurrentPathSeg is SVGPathSegCurve)
                                            {
                                                SVGPathSeg nextPathSeg = (SVGPathSeg)(PathSegList.NextSibling(CurrentPathSeg));
                                                PointF startPoint = PointF.Empty;
                                                PointF ctrlPoint = PointF.Empty;
                                                if (nextPathSeg != null)
                                                {
                                                    startPoint = nextPathSeg.GetLastPoint(PathSegList);
                                                    ctrlPoint = nextPathSeg.GetRelativePreControl(PathSegList);
                                                }
                                                if (!startPoint.IsEmpty)
                                                {
                                                    PointF endPoint = CurrentPathSeg.GetRelativeNextControl(PathSegList);
                                                    PointF[] pnts = new PointF[]
                                                    {
                                                    startPoint, ctrlPoint, endPoint
                                                    };

                                                    float angle_0 = (float)Math.Round(
                                                        Math.Atan2(pnts[2].Y - nextEndPoint.Y, pnts[2].X - nextEndPoint.X), 3);
                                                    float angle_1 = (float)Math.Round(
                                                        Math.Atan2(nextEndPoint.Y - nextCtrl_point.Y, nextEndPoint.X - nextCtrl_point.X), 3);

                                                    if (angle_0 == angle_1)
                                                    {
                                                        float endLine = (float)Math.Sqrt(
                                                            Math.Pow(pnts[2].X - nextEndPoint.X, 2) + Math.Pow(pnts[2].Y - nextEndPoint.Y, 2));
                                                        float baseLine = (float)Math.Sqrt(
                                                            Math.Pow(nextEndPoint.X - nextx, 2) + Math.Pow(nextEndPoint.Y - nexty, 2));
                                                        if (baseLine > 0)
                                                        {
                                                            float xRatio = (nextEndPoint.X - nextx) / baseLine;
                                                            float retX = nextEndPoint.X + (xRatio * endLine);

                                                            float yRatio = (nextEndPoint.Y - nexty) / baseLine;
                                                            float retY = nextEndPoint.Y + (yRatio * endLine);

                                                            index = PathSegList.IndexOf(nextPathSeg);
                                                            SVGPathSegCurve newSeg = new SVGPathSegCurvetoCubicAbs(
                                                                pnts[0].X, pnts[0].Y, retX, retY, pnts[1].X, pnts[1].Y);
                                                            PathSegList.ReplaceItem(newSeg, index);
                                                        }
                                                    }
                                                }
                                            }

                                            int curveIndex = PathSegList.IndexOf(CurrentPathSeg);
                                            SVGPathSegCurve segment = new SVGPathSegCurvetoCubicAbs(
                                                nextEndPoint.X, nextEndPoint.Y,
                                                prex, prey, nextx, nexty);
                                            // Keeps the node's stored outgoing control when the
                                            // segment is rebuilt.
                                            segment.SetRelativeNextControl(CurrentPathSeg.GetRelativeNextControl(PathSegList));
                                            PathSegList.ReplaceItem(segment, curveIndex);
                                            SelectedItems.Clear();
                                            SelectedItems.Add(segment);
                                            isPathChanged = true;
                                            PathGP = PathSegList.GetGDIPath();
                                        }
                                    }
                                    else if (CurrentPathSeg is SVGPathSegLine || CurrentPathSeg is SVGPathSegClosePath)
                                    {
                                        PointF targetPoint = cp;

                                        SVGPathSeg nextPathSeg = PathSegList.NextSibling(CurrentPathSeg) as SVGPathSeg;
                                        int curIndex = PathSegList.IndexOf(CurrentPathSeg);

                                        if (preSeg != null)
                                        {
                                            PointF preEnd = preSeg.GetLastPoint(PathSegList);
                                            preEnd.X += targetPoint.X - sp.X;
                                            preEnd.Y += targetPoint.Y - sp.Y;
                                            // The start node of this segment moves by the same
                                            // delta as its end.
                                            ResetPathSegCtrl(preSeg, preEnd);

                                            // If the start is a move that coincides with the last
                                            // drawn point before the close, that point moves too,
                                            // so the closed shape does not open.
                                            if (preSeg is SVGPathSegMove)
                                            {
                                                SVGPathSeg close = PathSegList.GetRelativeClosePathSeg(CurrentPathSeg);
                                                if (close != null)
                                                {
                                                    SVGPathSeg startSeg = PathSegList.PreviousSibling(close) as SVGPathSeg;
                                                    if (startSeg != null && preSeg.GetLastPoint(PathSegList) == startSeg.GetLastPoint(PathSegList))
                                                    {
                                                        ResetPathSegCtrl(startSeg, preEnd);
                                                    }
                                                }
                                            }
                                        }

                                        PointF point = CurrentPathSeg.GetLastPoint(PathSegList);
                                        point.X += targetPoint.X - sp.X;
                                        point.Y += targetPoint.Y - sp.Y;

                                        // a close segment has no own end point; move the start of its subpath instead
                                        if (CurrentPathSeg is SVGPathSegClosePath)
                                        {
                                            nextPathSeg = PathSegList.GetRelativeStartPathSeg(CurrentPathSeg);
                                            if (nextPathSeg != null)
                                                ResetPathSegCtrl(nextPathSeg, point);
                                        }
                                        else
                                        {
                                            // sync the start of the subpath if this segment ends on it
                                            if (nextPathSeg is SVGPathSegClosePath
                                                && nextPathSeg.GetLastPoint(PathSegList) == CurrentPathSeg.GetLastPoint(PathSegList))
                                            {
                                                nextPathSeg = PathSegList.GetRelativeStartPathSeg(nextPathSeg);
                                                if (nextPathSeg != null)
                                                    ResetPathSegCtrl(nextPathSeg, point);
                                            }
                                            ResetPathSegCtrl(CurrentPathSeg, point);
                                        }

                                        // ResetPathSegCtrl replaces segment objects, so the
                                        // selection is rebuilt from the index.
                                        if (curIndex >= 0 && curIndex < PathSegList.NumberOfItems)
                                        {
                                            SelectedItems.Clear();
                                            SelectedItems.Add(PathSegList.GetItem(curIndex));
                                        }

                                        isPathChanged = true;
                                        PathGP = PathSegList.GetGDIPath();
                                    }
                                }
                            }
                            break;
                        case EditMode.MoveEndNode:
                        case EditMode.MoveHandle:
                            if (CurrentPathSeg != null)
                            {
                                NewPoint(new PointF(e.X, e.Y));
                                PathGP = PathSegList.GetGDIPath();
                                isPathChanged = true;
                            }
                            // Dragging the end handle of a node selects that node. The check on
                            // the number of items skips a lone move.
                            if (CurrentState == EditMode.MoveEndNode && PathSegList.NumberOfItems > 1
                                && !SelectedItems.Contains(CurrentPathSeg))
                            {
                                SelectedItems.Clear();
                                SelectedItems.Add(CurrentPathSeg);
                            }
                            break;
                        case EditMode.CloseSubpath:
                            if (CurrentPathSeg != null)
                            {
                                InvalidatePath(primaryPath);
                                InvalidatePath(fillPath);
                                SelectedItems.Clear();
                                // The click point is passed, not e, so a short click closes with a
                                // sharp corner.
                                NewPoint(new PointF(cx, cy));
                                isPathChanged = true;
                                // NewPoint set CurrentPathSeg to the new close path, so that close
                                // path becomes the selection.
                                SelectedItems.Add(CurrentPathSeg);
                                PathGP = PathSegList.GetGDIPath();
                            }
                            break;
                        case EditMode.ConvertNode:
                            if (CurrentPathSeg != null)
                            {
                                InvalidatePath(primaryPath);
                                InvalidatePath(fillPath);
                                NewPoint(new PointF(e.X, e.Y));
                                if (!SelectedItems.Contains(CurrentPathSeg))
                                {
                                    SelectedItems.Clear();
                                    SelectedItems.Add(CurrentPathSeg);
                                }
                                isPathChanged = true;
                                PathGP = PathSegList.GetGDIPath();
                            }
                            break;
                    }
                }

                if (isPathChanged)
                {
                    if (EditedElement is SVGPathElement)
                        appendPathElementD();
                    canvas.Invalidate();
                }

                // Every gesture ends by clearing the hover target and the handle flag. The next
                // mouse move then recomputes the mode from scratch.
                CurrentPathSeg = null;
                IsPreControlEdit = false;
                primaryPath.Reset();
                isDragging = false;
                canvas.Cursor = canvas.GetCurrentCursor();
            }
            catch { }
            // Outside the try block, so copy mode ends even when handling threw.
            isDragCopy = false;
        }

        protected override void OnPaint(Object o, PaintEventArgs e)
        {
            try
            {
                DrawPaths(e);

                e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
                if (EditedElement != null)
                {
                    using (Matrix m_matrix = canvas.GetElementMatrix((EditedElement as SVGTransformableElement)))
                    {
                        using (GraphicsPath xGDIPath = new GraphicsPath())
                        {
                            GraphicsContainer myContainer = e.Graphics.BeginContainer();

                            // The undo index changed outside this tool, for example by undo or
                            // redo. The list is reloaded from the element. Old selected segment
                            // objects no longer belong to it, so the selection becomes the last
                            // segment, or nothing.
                            if (LastDocumentVersion != canvas.GetDocument().GetActiveIndex())
                            {
                                if (EditedElement != null && ((object)EditedElement as SVGElement).ParentNode == null)
                                {
                                    EditedElement = null;
                                }
                                if (EditedElement != null)
                                {
                                    this.PathSegList = (SVGPathSegList)EditedElement.SVGPathSegList.NormalSVGPathSegList;
                                    PathGP = this.PathSegList.GetGDIPath();
                                    if (PathSegList.NumberOfItems > 0 && SelectedItems.Count > 0)
                                    {
                                        SelectedItems.Clear();
                                        SelectedItems.Add(PathSegList.GetItem(PathSegList.NumberOfItems - 1));
                                    }
                                    else
                                    {
                                        SelectedItems.Clear();
                                    }
                                }
                                else
                                {
                                    this.PathSegList.Clear();
                                    PathGP.Reset();
                                    SelectedItems.Clear();
                                }
                            }
                            LastDocumentVersion = canvas.GetDocument().GetActiveIndex();
                            e.Graphics.Transform = m_matrix;
                            // Node markers are two thirds of the canvas handle size on each side
                            // of the centre.
                            int ctrlHalfWidth = canvas.HandleSize * 2 / 3;
                            using (Brush ctrlBrush = new SolidBrush(canvas.SnapColor))
                            {
                                using (Pen ctrPen = new Pen(ControlPaint.DarkDark(canvas.SnapColor), 1))
                                {
                                    ArrayList ctrledPoints = new ArrayList();

                                    for (int i = 0; i < SelectedItems.Count; i++)
                                    {
                                        SVGPathSeg pathSeg = SelectedItems[i] as SVGPathSeg;
                                        // Skips selected segments that have left the list, for
                                        // example after a reload.
                                        if (PathSegList.Contains(pathSeg))
                                        {
                                            PointF lastPoint = pathSeg.GetLastPoint(PathSegList);
                                            ctrledPoints.Add(lastPoint);
                                            ISVGPathSeg preAnchor, nextAnchor;
                                            ComputeAnchorControlNode(pathSeg, out preAnchor, out nextAnchor);
                                            Hit_SegmentVisibleControlpoint(preAnchor as SVGPathSeg, ctrledPoints, lastPoint, true,
                                                (preAnchor != nextAnchor), xGDIPath);
                                            Hit_SegmentVisibleControlpoint(nextAnchor as SVGPathSeg, ctrledPoints, lastPoint, false,
                                                (preAnchor != nextAnchor), xGDIPath);
                                        }
                                    }

                                    e.Graphics.EndContainer(myContainer);
                                    e.Graphics.Transform.Reset();
                                    if (xGDIPath.PointCount > 1)
                                    {
                                        // Control lines are collected in element space and
                                        // transformed once.
                                        xGDIPath.Transform(m_matrix);
                                        e.Graphics.DrawPath(canvas.CenterPen, xGDIPath);
                                    }

                                    // anchors
                                    PointF[] values = PathSegList.GetAnchors();
                                    if (values.Length > 1)
                                    {
                                        values.Clone();
                                        m_matrix.TransformPoints(values);
                                        for (int j = 0; j < values.Length; ++j)
                                        {
                                            PointF p = values[j];
                                            e.Graphics.DrawRectangle(ctrPen, p.X - ctrlHalfWidth, p.Y - ctrlHalfWidth, 2 * ctrlHalfWidth, 2 * ctrlHalfWidth);
                                            // Unselected anchors are outlined and filled with the
                                            // background. Selected ones (below) are filled with
                                            // the snap colour.
                                            e.Graphics.FillRectangle(canvas.BackgroundBrush,
                                                                p.X - ctrlHalfWidth, p.Y - ctrlHalfWidth,
                                                                2 * ctrlHalfWidth, 2 * ctrlHalfWidth);
                                        }
                                    }

                                    // selected points
                                    if (ctrledPoints.Count > 0)
                                    {
                                        PointF[] points = new PointF[ctrledPoints.Count];
                                        ctrledPoints.CopyTo(points);
                                        m_matrix.TransformPoints(points);
                                        for (int j = 0; j < points.Length; ++j)
                                        {
                                            PointF p = points[j];
                                            e.Graphics.DrawRectangle(ctrPen, p.X - ctrlHalfWidth, p.Y - ctrlHalfWidth, 2 * ctrlHalfWidth, 2 * ctrlHalfWidth);
                                            e.Graphics.FillRectangle(ctrlBrush,
                                                                p.X - ctrlHalfWidth, p.Y - ctrlHalfWidth,
                                                                2 * ctrlHalfWidth, 2 * ctrlHalfWidth);
                                        }
                                    }
                                    values = null;
                                    ctrledPoints = null;
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }

        protected override void OnToolEvent(Object o, ElementValueEventArgs e)
        {
        }

        /// <summary>
        /// Converts a point on the control surface into element space.
        /// </summary>
        private PointF GetMouseStandardPoint(PointF input)
        {
            PointF[] output = new PointF[] { input };
            using (Matrix matrix = canvas.GetElementMatrix((EditedElement as SVGTransformableElement)))
            {
                matrix.Invert();
                matrix.TransformPoints(output);
            }
            return output[0];
        }

        private void transformPoints(PointF[] input)
        {
            if (input == null || input.Length == 0)
                return;
            using (Matrix matrix = canvas.GetElementMatrix((EditedElement as SVGTransformableElement)))
            {
                matrix.TransformPoints(input);
            }
        }

        /// <summary>
        /// Applies the element matrix, mapping element coordinates to control-surface pixels. No
        /// inverse is taken.
        /// </summary>
        private PointF GetPointInElementSpace(PointF output)
        {
            PointF[] input = new PointF[] { output };
            using (Matrix matrix = canvas.GetElementMatrix((EditedElement as SVGTransformableElement)))
            {
                matrix.TransformPoints(input);
            }
            return input[0];
        }

        /// <summary>
        /// Splits a bezier curve at the point nearest to the input point.
        /// </summary>
        internal static PointF[] SplitCurveAtPoint(PointF p0, PointF p1,
            PointF p2, PointF p3, PointF input, out float t)
        {
            GraphicsPath gp = new GraphicsPath();
            gp.AddBezier(p0, p1, p2, p3);
            using (Pen pen = new Pen(Color.Black, 5))
            {
                if (!gp.IsOutlineVisible(input, pen))
                {
                    t = -1;
                    gp.Dispose();
                    return new PointF[0];
                }
                else
                {
                    // Searches t starting at 0.5. If the input lies on the part of the curve from
                    // p0 to the current split, t is halved. Otherwise t grows by half of itself.
                    // The loop ends only when the split point lies within 3 units of the input.
                    t = 0.5f;
                    PointF[] points = SubdivideBezier(p0, p1, p2, p3, t);
                    PointF ptx = points[2];
                    float distance = (float)Math.Sqrt(Math.Pow(ptx.X - input.X, 2) + Math.Pow(ptx.Y - input.Y, 2));
                    while (distance > 3)
                    {
                        gp = new GraphicsPath();
                        gp.AddBezier(p0, points[0], points[1], points[2]);
                        if (gp.IsOutlineVisible(input, pen))
                            t = t / 2.0f;
                        else
                            t = t + t / 2.0f;
                        points = SubdivideBezier(p0, p1, p2, p3, t);
                        ptx = points[2];
                        distance = (float)Math.Sqrt(Math.Pow(ptx.X - input.X, 2) + Math.Pow(ptx.Y - input.Y, 2));
                    }
                    gp.Dispose();
                    return points;
                }
            }
        }

        /// <summary>
        /// Subdivides a bezier curve at parameter t.
        /// </summary>
        internal static PointF[] SubdivideBezier(PointF p0, PointF p1,
               PointF p2, PointF p3, float t)
        {
            // De Casteljau at t. A, B and C interpolate the control polygon. D and E interpolate
            // those. F lies on the curve. The result {A, D, F, E, C} gives the controls of both
            // halves around F. Example with p0=(0,0), p1=(0,10), p2=(10,10), p3=(10,0) and t=0.5:
            // A=(0,5), B=(5,10), C=(10,5), D=(2.5,7.5), E=(7.5,7.5), F=(5,7.5).
            PointF A = PointF.Empty;
            PointF B = PointF.Empty;
            PointF C = PointF.Empty;
            PointF D = PointF.Empty;
            PointF E = PointF.Empty;
            PointF F = PointF.Empty;

            A = new PointF(p0.X * (1 - t) + p1.X * t, p0.Y * (1 - t) + p1.Y * t);
            B = new PointF(p1.X * (1 - t) + p2.X * t, p2.Y * t + p1.Y * (1 - t));
            C = new PointF(p3.X * t + p2.X * (1 - t), p3.Y * t + p2.Y * (1 - t));
            D = new PointF(A.X * (1 - t) + B.X * t, A.Y * (1 - t) + B.Y * t);
            E = new PointF(B.X * (1 - t) + C.X * t, B.Y * (1 - t) + C.Y * t);
            F = new PointF(D.X * (1 - t) + E.X * t, E.Y * t + D.Y * (1 - t));

            return new PointF[] { A, D, F, E, C };
        }

        /// <summary>
        /// Builds the segment from start to end with the given controls, with every point rounded
        /// to whole units. A curve whose controls both lie on their ends becomes a line. If the
        /// whole curve collapses to one point it returns null, and callers then append nothing.
        /// </summary>
        private SVGPathSeg CreatePathBezier(PointF startPoint,
            PointF ctrlPoint, PointF ctrlPoint2,
            PointF endPoint)
        {
            startPoint = new PointF((float)Math.Round(startPoint.X, 0), (float)Math.Round(startPoint.Y, 0));
            ctrlPoint = new PointF((float)Math.Round(ctrlPoint.X, 0), (float)Math.Round(ctrlPoint.Y, 0));
            ctrlPoint2 = new PointF((float)Math.Round(ctrlPoint2.X, 0), (float)Math.Round(ctrlPoint2.Y, 0));
            endPoint = new PointF((float)Math.Round(endPoint.X, 0), (float)Math.Round(endPoint.Y, 0));
            if (startPoint == ctrlPoint && ctrlPoint2 == endPoint)
            {
                if (ctrlPoint == ctrlPoint2)
                    return null;
                return new SVGPathSegLinetoAbs(ctrlPoint2.X, ctrlPoint2.Y);
            }
            return new SVGPathSegCurvetoCubicAbs(
                 endPoint.X, endPoint.Y, ctrlPoint.X, ctrlPoint.Y, ctrlPoint2.X, ctrlPoint2.Y);
        }

        /// <summary>
        /// Writes PathSegList to the element's path attribute as one undo step. Recording is forced
        /// on for the write and then set back to its earlier state. A new element is attached on
        /// its first write; later writes refresh its cached geometry.
        /// </summary>
        private void appendPathElementD()
        {
            if (EditedElement == null)
                return;
            SVGElement element = (SVGElement)EditedElement;
            string pathString = PathSegList.PathString;
            SVGDocument xDoc = canvas.GetDocument();
            bool autoUpdate = xDoc.IsRecording();
            xDoc.SetRecording(true);
            element.SetAttribute(StringTable.GetLiteral(2912), pathString.Trim());
            if (element.ParentNode == null)
            {
                EditedElement = (ISVGPathSegListElement)canvas.ImportElement(
                    (SVGElement)EditedElement);
            }
            else
            {
                if (EditedElement is SVGTransformableElement)
                {
                    ((SVGTransformableElement)EditedElement).UpdatePath();
                }
            }
            // Marks the element as hit so the canvas treats it as the current element.
            canvas.HasHitElement = true;
            xDoc.CommitUndoRecords();
            xDoc.SetRecording(autoUpdate);
            // PathString records the data last written.
            PathString = pathString;
        }

        internal override void Reset()
        {
            // Forgets the element and the selection. The next click starts a new path.
            EditedElement = null;
            SelectedItems.Clear();
            canvas.Invalidate();
            base.Reset();
        }

        /// <summary>
        /// Checks whether a point lies on the line through two other points.
        /// </summary>
        private bool controlPointInControlLine(PointF lineStart, PointF point, PointF lineEnd)
        {
            if ((int)lineStart.X == (int)lineEnd.X)
            {
                return ((int)Math.Abs(point.X - lineStart.X) <= 6);
            }
            else if ((int)lineStart.Y == (int)lineEnd.Y)
            {
                return ((int)Math.Abs(point.Y - lineStart.Y) <= 6);
            }
            else
            {
                float k = (lineEnd.Y - lineStart.Y) / (lineEnd.X - lineStart.X);
                float b = lineEnd.Y - k * lineEnd.X;
                float cy = k * point.X + b;
                cy = (float)Math.Abs(cy - point.Y);
                return cy <= 6f;
            }
        }

        /// <summary>
        /// Adds the visible control line of a segment to the given path.
        /// </summary>
        private void Hit_SegmentVisibleControlpoint(
            SVGPathSeg currentPathSeg, ArrayList ocontrolPoints,
            PointF opointAnchor, bool isPreAnchor, bool isSplit,
            GraphicsPath ocontrolPath)
        {
            if (currentPathSeg == null)
                return;
            short segType = currentPathSeg.PathSegType;

            PointF nextctrlPoint = PointF.Empty;

            if (!isSplit && !isPreAnchor)
            {
                nextctrlPoint = currentPathSeg.GetRelativeNextControl(PathSegList);
            }
            else
            {
                switch (segType)
                {
                    case (short)PathSegType.PATHSEG_CLOSEPATH:
                        break;
                    case (short)PathSegType.PATHSEG_MOVETO_ABS:
                    case (short)PathSegType.PATHSEG_MOVETO_REL:
                        if (isPreAnchor)
                            nextctrlPoint = currentPathSeg.GetRelativePreControl(PathSegList);
                        break;
                    case (short)PathSegType.PATHSEG_CURVETO_CUBIC_ABS:
                    case (short)PathSegType.PATHSEG_CURVETO_CUBIC_REL:
                    case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_ABS:
                    case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_REL:
                    case (short)PathSegType.PATHSEG_CURVETO_CUBIC_SMOOTH_ABS:
                    case (short)PathSegType.PATHSEG_CURVETO_CUBIC_SMOOTH_REL:
                    case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_SMOOTH_ABS:
                    case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_SMOOTH_REL:
                        if (!isPreAnchor)
                            nextctrlPoint = (currentPathSeg as SVGPathSegCurve).GetFirstControl(PathSegList);
                        else
                            nextctrlPoint = (currentPathSeg as SVGPathSegCurve).GetSecondControl(PathSegList);
                        break;
                    case (short)PathSegType.PATHSEG_ARC_ABS:
                    case (short)PathSegType.PATHSEG_ARC_REL:
                        SVGPathSegArc arcPathSeg = currentPathSeg as SVGPathSegArc;
                        // An arc has no Bezier handles. It shows its two radius handles from the
                        // end point instead.
                        if (arcPathSeg != null && isPreAnchor)
                        {
                            nextctrlPoint = arcPathSeg.GetLastPoint(PathSegList);
                            ocontrolPath.StartFigure();

                            PointF widthPoint = PointF.Empty;
                            PointF heightPoint = PointF.Empty;
                            ComputeArcControlPoints(arcPathSeg, out widthPoint, out heightPoint);
                            ocontrolPath.AddLine(nextctrlPoint, widthPoint);
                            ocontrolPath.StartFigure();
                            ocontrolPath.AddLine(nextctrlPoint, heightPoint);
                            ocontrolPoints.Add(widthPoint);
                            ocontrolPoints.Add(heightPoint);
                            nextctrlPoint = PointF.Empty;
                        }
                        break;
                }
            }
            // Controls lying on the anchor draw nothing.
            if (!nextctrlPoint.IsEmpty
                && !IsNear(opointAnchor, nextctrlPoint, MinHitDistance))
            {
                ocontrolPath.StartFigure();
                ocontrolPath.AddLine(nextctrlPoint, opointAnchor);
                ocontrolPoints.Add(nextctrlPoint);
            }
        }

        /// <summary>
        /// Gets the segments that hold the previous and the next control point of a node.
        /// </summary>
        /// <param name="currentPathSeg">current segment</param>
        /// <param name="preAnchorSeg"></param>
        /// <param name="nextAnchorSeg"></param>
        private void ComputeAnchorControlNode(
            SVGPathSeg currentPathSeg,
           out ISVGPathSeg preAnchorSeg,
           out ISVGPathSeg nextAnchorSeg)
        {
            preAnchorSeg = null;
            nextAnchorSeg = null;
            if (currentPathSeg == null)
                return;
            short segType = currentPathSeg.PathSegType;
            ISVGPathSeg preSeg;
            ISVGPathSeg nextPathSeg;
            bool merged;
            switch (segType)
            {
                case (short)PathSegType.PATHSEG_CLOSEPATH:
                    preAnchorSeg = currentPathSeg;
                    preSeg = PathSegList.PreviousSibling(currentPathSeg);
                    // A close path whose start coincides with the previous point shares that
                    // point's node, so that segment holds the incoming control.
                    if (preSeg != null
                        && IsNear(preSeg.GetLastPoint(PathSegList), currentPathSeg.GetLastPoint(PathSegList), MinHitDistance))
                    {
                        preAnchorSeg = preSeg;
                    }
                    // The outgoing side of a close node is the first segment after the subpath's
                    // move.
                    ISVGPathSeg startPathSeg = PathSegList.GetRelativeStartPathSeg(currentPathSeg);
                    if (startPathSeg != null)
                        nextAnchorSeg = PathSegList.NextSibling(startPathSeg);
                    break;
                case (short)PathSegType.PATHSEG_LINETO_ABS:
                case (short)PathSegType.PATHSEG_LINETO_REL:
                case (short)PathSegType.PATHSEG_LINETO_HORIZONTAL_ABS:
                case (short)PathSegType.PATHSEG_LINETO_HORIZONTAL_REL:
                case (short)PathSegType.PATHSEG_LINETO_VERTICAL_ABS:
                case (short)PathSegType.PATHSEG_LINETO_VERTICAL_REL:
                    preAnchorSeg = currentPathSeg;
                    nextAnchorSeg = currentPathSeg;
                    nextPathSeg = PathSegList.NextSibling(currentPathSeg);
                    if (nextPathSeg != null && !(nextPathSeg is SVGPathSegMove))
                    {
                        merged = IsNear(nextPathSeg.GetLastPoint(PathSegList), currentPathSeg.GetLastPoint(PathSegList), MinHitDistance);
                        // A following close path that ends on this same node draws no visible
                        // segment, so it does not count as the outgoing side.
                        if (merged)
                            merged = nextPathSeg is SVGPathSegClosePath;
                        if (!merged)
                            nextAnchorSeg = nextPathSeg;
                    }
                    break;
                case (short)PathSegType.PATHSEG_MOVETO_ABS:
                case (short)PathSegType.PATHSEG_MOVETO_REL:
                    preAnchorSeg = currentPathSeg;
                    nextAnchorSeg = currentPathSeg;
                    nextPathSeg = PathSegList.NextSibling(currentPathSeg);
                    if (nextPathSeg != null && !(nextPathSeg is SVGPathSegMove))
                    {
                        nextAnchorSeg = nextPathSeg;
                    }
                    // The start of a closed subpath is also reached by the last drawn segment.
                    // When that segment ends on the start, it holds the incoming control.
                    ISVGPathSeg closeSeg = PathSegList.GetRelativeClosePathSeg(currentPathSeg);
                    if (closeSeg != null)
                    {
                        preSeg = PathSegList.PreviousSibling(closeSeg);
                        // preSeg before a close path is assumed to exist, because a close path
                        // always follows at least a move.
                        if (IsNear(preSeg.GetLastPoint(PathSegList), closeSeg.GetLastPoint(PathSegList), MinHitDistance))
                        {
                            preAnchorSeg = preSeg;
                        }
                    }
                    break;
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_REL:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_REL:
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_SMOOTH_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_SMOOTH_REL:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_SMOOTH_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_SMOOTH_REL:
                    preAnchorSeg = currentPathSeg;
                    nextAnchorSeg = currentPathSeg;
                    nextPathSeg = PathSegList.NextSibling(currentPathSeg);
                    if (nextPathSeg != null && !(nextPathSeg is SVGPathSegMove))
                    {
                        merged = IsNear(nextPathSeg.GetLastPoint(PathSegList), currentPathSeg.GetLastPoint(PathSegList), MinHitDistance);
                        if (merged)
                            merged = nextPathSeg is SVGPathSegClosePath;
                        if (!merged)
                            nextAnchorSeg = nextPathSeg;
                    }
                    break;
                case (short)PathSegType.PATHSEG_ARC_ABS:
                case (short)PathSegType.PATHSEG_ARC_REL:
                    preAnchorSeg = currentPathSeg;
                    nextAnchorSeg = PathSegList.NextSibling(currentPathSeg);
                    break;
            }
        }

        /// <summary>
        /// Builds the drag preview for the current state into primaryPath; handle points go to contourPath.
        /// </summary>
        /// <param name="opoint">mouse point</param>
        /// <param name="contourPath">handle points</param>
        private void Hit_GDIPathBySelectedItem(PointF opoint, ArrayList contourPath)
        {
            switch (CurrentState)
            {
                case EditMode.SelectNodes:
                    {
                        // In copy mode only the marquee is shown.
                        if (isDragCopy)
                        {
                            return;
                        }
                        ArrayList allSeg = new ArrayList();
                        ArrayList anchors = new ArrayList();
                        for (int i = 0; i < SelectedItems.Count; i++)
                        {
                            SVGPathSeg pathSeg = SelectedItems[i] as SVGPathSeg;
                            if (pathSeg != null)
                            {
                                ISVGPathSeg preAnchor, nextAnchor;
                                ComputeAnchorControlNode(pathSeg, out preAnchor, out nextAnchor);
                                if (preAnchor != nextAnchor)
                                {
                                    if (!allSeg.Contains(nextAnchor))
                                    {
                                        allSeg.Add(nextAnchor);
                                    }
                                    if (!anchors.Contains(preAnchor))
                                    {
                                        anchors.Add(preAnchor);
                                    }
                                }
                                else
                                {
                                    if (!anchors.Contains(preAnchor))
                                    {
                                        anchors.Add(preAnchor);
                                    }
                                }
                            }
                        }
                        using (Matrix matrix = new Matrix())
                        {
                            PointF deltaPoint = GetMouseStandardPoint(MouseDownPoint);
                            PointF current = GetMouseStandardPoint(opoint);
                            // The drag delta is an element-space translation.
                            matrix.Translate(current.X - deltaPoint.X, current.Y - deltaPoint.Y);
                            for (int i = 0; i < anchors.Count; i++)
                            {
                                SVGPathSeg seg = anchors[i] as SVGPathSeg;
                                if (seg != null)
                                {
                                    if (allSeg.Contains(seg))
                                    {
                                        AddSegCross(seg, matrix, contourPath);
                                    }
                                    else
                                    {
                                        AddSegLine(seg, matrix, contourPath);
                                    }
                                }
                            }
                            for (int i = 0; i < allSeg.Count; i++)
                            {
                                SVGPathSeg seg = allSeg[i] as SVGPathSeg;
                                if (seg != null)
                                {
                                    if (anchors.Contains(seg))
                                    {
                                        AddSegCross(seg, matrix, contourPath);
                                    }
                                    else
                                    {
                                        CalcuteSegBackward(seg, matrix, contourPath);
                                    }
                                }
                            }
                        }
                    }
                    return;
                case EditMode.MoveEndNode:
                case EditMode.MoveHandle:
                    if (CurrentPathSeg != null)
                    {
                        if (CurrentPathSeg is SVGPathSegArc)
                        {
                            SVGPathSegArc arcSeg = CurrentPathSeg as SVGPathSegArc;
                            ISVGPathSeg preArcSeg = PathSegList.PreviousSibling(arcSeg);
                            if (preArcSeg == null)
                                return;
                            PointF prePoint = preArcSeg.GetLastPoint(PathSegList);
                            opoint = GetMouseStandardPoint(opoint);
                            PointF arcEnd = arcSeg.GetLastPoint(PathSegList);
                            PointF handle = PointF.Empty;
                            float angle = 0;
                            float radius = arcSeg.R2;
                            if (IsPreControlEdit)
                            {
                                // An arc handle drag sets one radius to the distance from the arc
                                // end and the rotation to the handle's direction. The other radius
                                // handle stays perpendicular to it.
                                float r1 = (float)Math.Sqrt(Math.Pow(opoint.X - arcEnd.X, 2) + Math.Pow(opoint.Y - arcEnd.Y, 2));
                                angle = DistanceBetween(arcEnd, opoint);
                                CalcuteArcPoints(arcSeg, prePoint, arcEnd, r1, arcSeg.R2, angle, contourPath);
                            }
                            else
                            {
                                float r2 = (float)Math.Sqrt(Math.Pow(opoint.X - arcEnd.X, 2) + Math.Pow(opoint.Y - arcEnd.Y, 2));
                                // The second radius lies 90° past the rotation, so 90 is
                                // subtracted to give the rotation angle.
                                angle = DistanceBetween(arcEnd, opoint) - 90;
                                CalcuteArcPoints(arcSeg, prePoint, arcEnd, arcSeg.R1, r2, angle, contourPath);
                                angle -= 90;
                                radius = arcSeg.R1;
                            }
                            primaryPath.StartFigure();
                            primaryPath.AddLine(arcEnd, opoint);
                            primaryPath.StartFigure();
                            angle = (float)((angle + 90) / 180 * Math.PI);
                            handle = new PointF((float)(arcEnd.X + radius * Math.Cos(angle)), (float)(arcEnd.Y + radius * Math.Sin(angle)));
                            primaryPath.AddLine(arcEnd, handle);
                            contourPath.Add(arcEnd);
                            contourPath.Add(handle);
                            return;
                        }

                        ISVGPathSeg preAnchor, nextAnchor;
                        ComputeAnchorControlNode(CurrentPathSeg, out preAnchor, out nextAnchor);
                        opoint = GetMouseStandardPoint(opoint);
                        PointF nextCtrl = PointF.Empty;
                        ISVGPathSeg beforeAnchor = PathSegList.PreviousSibling(preAnchor);
                        // A node without an incoming curve stores its controls on the segment
                        // itself: a move or a line.
                        if (!(preAnchor is SVGPathSegCurve) && (preAnchor is SVGPathSegMove || beforeAnchor != null))
                        {
                            PointF anchorPoint = preAnchor.GetLastPoint(PathSegList);
                            PointF preCtrl = ((SVGPathSeg)preAnchor).GetRelativePreControl(PathSegList);
                            if (IsPreControlEdit)
                            {
                                if (!preCtrl.IsEmpty)
                                {
                                    primaryPath.StartFigure();
                                    primaryPath.AddLine(opoint, anchorPoint);
                                    contourPath.Add(anchorPoint);
                                    contourPath.Add(opoint);
                                    nextCtrl = ((SVGPathSeg)preAnchor).GetRelativeNextControl(PathSegList);
                                    if (!nextCtrl.IsEmpty)
                                    {
                                        // Moving one side of a smooth node mirrors the other side
                                        // (see MirrorControlPoint).
                                        nextCtrl = MirrorControlPoint(anchorPoint, preCtrl, nextCtrl, opoint);
                                        primaryPath.StartFigure();
                                        primaryPath.AddLine(anchorPoint, nextCtrl);
                                        contourPath.Add(nextCtrl);
                                    }
                                }
                            }
                            else
                            {
                                nextCtrl = ((SVGPathSeg)preAnchor).GetRelativeNextControl(PathSegList);
                                if (!nextCtrl.IsEmpty)
                                {
                                    preCtrl = MirrorControlPoint(anchorPoint, nextCtrl, preCtrl, opoint);
                                    if (!preCtrl.IsEmpty)
                                    {
                                        primaryPath.StartFigure();
                                        primaryPath.AddLine(anchorPoint, preCtrl);
                                        contourPath.Add(preCtrl);
                                    }
                                    primaryPath.StartFigure();
                                    primaryPath.AddLine(anchorPoint, opoint);
                                    contourPath.Add(anchorPoint);
                                    contourPath.Add(nextCtrl);
                                    nextCtrl = opoint;
                                }
                            }
                        }
                        else if (beforeAnchor != null)
                        {
                            PointF startPoint = beforeAnchor.GetLastPoint(PathSegList);
                            SVGPathSegCurve curve = preAnchor as SVGPathSegCurve;
                            PointF endPoint = curve.GetLastPoint(PathSegList);
                            PointF firstCtrl = curve.GetFirstControl(PathSegList);
                            PointF secondCtrl = curve.GetSecondControl(PathSegList);
                            nextCtrl = curve.GetRelativeNextControl(PathSegList);
                            if (IsPreControlEdit)
                            {
                                primaryPath.StartFigure();
                                primaryPath.AddBezier(startPoint, firstCtrl, opoint, endPoint);
                                primaryPath.StartFigure();
                                primaryPath.AddLine(endPoint, opoint);
                                contourPath.Add(opoint);
                                contourPath.Add(endPoint);
                                if (!nextCtrl.IsEmpty)
                                {
                                    nextCtrl = MirrorControlPoint(endPoint, secondCtrl, nextCtrl, opoint);
                                    primaryPath.StartFigure();
                                    primaryPath.AddLine(endPoint, nextCtrl);
                                    contourPath.Add(nextCtrl);
                                }
                            }
                            else if (!nextCtrl.IsEmpty)
                            {
                                secondCtrl = MirrorControlPoint(endPoint, nextCtrl, secondCtrl, opoint);
                                primaryPath.StartFigure();
                                primaryPath.AddBezier(startPoint, firstCtrl, secondCtrl, endPoint);
                                primaryPath.StartFigure();
                                primaryPath.AddLine(secondCtrl, endPoint);
                                contourPath.Add(secondCtrl);
                                contourPath.Add(endPoint);
                                contourPath.Add(opoint);
                                primaryPath.StartFigure();
                                primaryPath.AddLine(endPoint, opoint);
                                nextCtrl = opoint;
                            }
                        }

                        // The outgoing control also shapes the next curve, whose first control is
                        // that point.
                        if (!nextCtrl.IsEmpty && nextAnchor is SVGPathSegCurve && nextAnchor != preAnchor)
                        {
                            SVGPathSegCurve nextCurve = nextAnchor as SVGPathSegCurve;
                            ISVGPathSeg beforeNext = PathSegList.PreviousSibling(nextCurve);
                            if (beforeNext == null)
                                return;
                            PointF startPoint = beforeNext.GetLastPoint(PathSegList);
                            PointF secondCtrl = nextCurve.GetSecondControl(PathSegList);
                            PointF endPoint = nextCurve.GetLastPoint(PathSegList);
                            primaryPath.StartFigure();
                            primaryPath.AddBezier(startPoint, nextCtrl, secondCtrl, endPoint);
                            return;
                        }
                    }
                    break;
                case EditMode.CloseSubpath:
                    if (CurrentPathSeg is SVGPathSegMove)
                    {
                        SVGPathSegMove moveSeg = CurrentPathSeg as SVGPathSegMove;
                        SVGPathSeg lastSeg = GetSubpathLastSeg(moveSeg);
                        if (lastSeg != null)
                        {
                            PointF lastEnd = lastSeg.GetLastPoint(PathSegList);
                            PointF lastCtrl = lastSeg.GetRelativeNextControl(PathSegList);
                            if (lastCtrl.IsEmpty)
                                lastCtrl = lastEnd;
                            primaryPath.StartFigure();
                            PointF movePoint = moveSeg.GetLastPoint(PathSegList);
                            opoint = GetMouseStandardPoint(opoint);
                            // The mouse is mirrored through the start node. Dragging away from it
                            // pulls the closing curve's incoming handle to the other side.
                            opoint = new PointF(2 * movePoint.X - opoint.X, 2 * movePoint.Y - opoint.Y);
                            primaryPath.AddBezier(lastEnd, lastCtrl, opoint, movePoint);
                            contourPath.Add(opoint);
                            contourPath.Add(movePoint);
                            primaryPath.StartFigure();
                            primaryPath.AddLine(movePoint, opoint);
                            // Without Alt, and when the handle is not collapsed, the first curve's
                            // first control is mirrored too so the closed node stays smooth.
                            if (!IsNear(movePoint, opoint, MinHitDistance) && (Control.ModifierKeys & Keys.Alt) != Keys.Alt)
                            {
                                SVGPathSeg nextSeg = PathSegList.NextSibling(moveSeg) as SVGPathSeg;
                                if (nextSeg is SVGPathSegCurve)
                                {
                                    SVGPathSegCurve nextCurve = nextSeg as SVGPathSegCurve;
                                    lastCtrl = nextCurve.GetFirstControl(PathSegList);
                                    PointF secondCtrl = nextCurve.GetSecondControl(PathSegList);
                                    PointF endPoint = nextCurve.GetLastPoint(PathSegList);
                                    PointF preCtrl = moveSeg.GetRelativePreControl(PathSegList);
                                    lastCtrl = MirrorControlPoint(movePoint, preCtrl, lastCtrl, opoint);
                                    primaryPath.StartFigure();
                                    primaryPath.AddBezier(movePoint, lastCtrl, secondCtrl, endPoint);
                                    primaryPath.StartFigure();
                                    primaryPath.AddLine(movePoint, lastCtrl);
                                    contourPath.Add(lastCtrl);
                                    return;
                                }
                            }
                        }
                    }
                    break;
                case EditMode.ConvertNode:
                    if (CurrentPathSeg != null)
                    {
                        ISVGPathSeg preAnchor, nextAnchor;
                        ComputeAnchorControlNode(CurrentPathSeg, out preAnchor, out nextAnchor);
                        opoint = GetMouseStandardPoint(opoint);
                        if (preAnchor is SVGPathSegCurve || preAnchor is SVGPathSegLine)
                        {
                            SVGPathSeg preSeg = PathSegList.PreviousSibling(preAnchor) as SVGPathSeg;
                            if (preSeg == null)
                                return;
                            PointF startPoint = preSeg.GetLastPoint(PathSegList);
                            PointF endPoint = preAnchor.GetLastPoint(PathSegList);
                            PointF firstCtrl = startPoint;
                            if (preAnchor is SVGPathSegCurve)
                            {
                                firstCtrl = (preAnchor as SVGPathSegCurve).GetFirstControl(PathSegList);
                            }
                            // Converting a node drags a symmetric handle pair. The incoming
                            // control is the mouse mirrored through the node, and the outgoing
                            // control is the mouse itself.
                            PointF mirrorPoint = new PointF(2 * endPoint.X - opoint.X, 2 * endPoint.Y - opoint.Y);
                            primaryPath.StartFigure();
                            primaryPath.AddBezier(startPoint, firstCtrl, mirrorPoint, endPoint);
                            primaryPath.StartFigure();
                            primaryPath.AddLine(endPoint, mirrorPoint);
                            contourPath.Add(endPoint);
                            contourPath.Add(mirrorPoint);
                        }
                        if (nextAnchor != preAnchor)
                        {
                            if (nextAnchor is SVGPathSegCurve || nextAnchor is SVGPathSegLine)
                            {
                                SVGPathSeg preSeg = PathSegList.PreviousSibling(nextAnchor) as SVGPathSeg;
                                if (preSeg == null)
                                    return;
                                PointF startPoint = preSeg.GetLastPoint(PathSegList);
                                PointF endPoint = nextAnchor.GetLastPoint(PathSegList);
                                PointF secondCtrl = endPoint;
                                if (nextAnchor is SVGPathSegCurve)
                                {
                                    secondCtrl = (nextAnchor as SVGPathSegCurve).GetSecondControl(PathSegList);
                                }
                                primaryPath.StartFigure();
                                primaryPath.AddBezier(startPoint, opoint, secondCtrl, endPoint);
                                primaryPath.StartFigure();
                                primaryPath.AddLine(startPoint, opoint);
                                contourPath.Add(opoint);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies the drag of the current state to the path.
        /// </summary>
        /// <param name="point">mouse point on the control surface</param>
        private void NewPoint(PointF point)
        {
            // 1.5 is above √2, so a release one pixel away diagonally still counts as a click
            // and changes nothing. CloseSubpath is exempt so that a click closes the subpath.
            if (IsNear(MouseDownPoint, point, 1.5f) && CurrentState != EditMode.CloseSubpath)
                return;

            switch (CurrentState)
            {
                case EditMode.SelectNodes:
                    {
                        ArrayList allSeg = new ArrayList();
                        ArrayList anchors = new ArrayList();
                        for (int i = 0; i < SelectedItems.Count; i++)
                        {
                            SVGPathSeg pathSeg = SelectedItems[i] as SVGPathSeg;
                            if (pathSeg != null)
                            {
                                ISVGPathSeg preAnchor, nextAnchor;
                                ComputeAnchorControlNode(pathSeg, out preAnchor, out nextAnchor);
                                if (preAnchor != nextAnchor)
                                {
                                    if (!allSeg.Contains(nextAnchor))
                                    {
                                        allSeg.Add(nextAnchor);
                                    }
                                    if (!anchors.Contains(preAnchor))
                                    {
                                        anchors.Add(preAnchor);
                                    }
                                }
                                else
                                {
                                    if (!anchors.Contains(preAnchor))
                                    {
                                        anchors.Add(preAnchor);
                                    }
                                }
                            }
                        }
                        using (Matrix matrix = new Matrix())
                        {
                            PointF deltaPoint = GetMouseStandardPoint(MouseDownPoint);
                            PointF current = GetMouseStandardPoint(point);
                            matrix.Translate(current.X - deltaPoint.X, current.Y - deltaPoint.Y);
                            // movedSegs records segments already shifted, including moves shifted
                            // as a side effect. No point is moved twice when nodes share segments.
                            ArrayList movedSegs = new ArrayList();
                            for (int i = 0; i < anchors.Count; i++)
                            {
                                SVGPathSeg seg = anchors[i] as SVGPathSeg;
                                if (seg != null && !movedSegs.Contains(seg))
                                {
                                    if (allSeg.Contains(seg))
                                    {
                                        ApplySegCross(seg, matrix, movedSegs);
                                    }
                                    else
                                    {
                                        SegSystemBackward(seg, matrix, movedSegs);
                                    }
                                    movedSegs.Add(seg);
                                }
                            }
                            for (int i = 0; i < allSeg.Count; i++)
                            {
                                SVGPathSeg seg = allSeg[i] as SVGPathSeg;
                                if (seg != null && !movedSegs.Contains(seg))
                                {
                                    if (anchors.Contains(seg))
                                    {
                                        ApplySegCross(seg, matrix, movedSegs);
                                    }
                                    else
                                    {
                                        ApplySegForward(seg, matrix, movedSegs);
                                    }
                                    movedSegs.Add(seg);
                                }
                            }
                        }
                    }
                    return;
                case EditMode.MoveEndNode:
                case EditMode.MoveHandle:
                    if (CurrentPathSeg != null)
                    {
                        if (CurrentPathSeg is SVGPathSegArc)
                        {
                            SVGPathSegArc arcSeg = CurrentPathSeg as SVGPathSegArc;
                            ISVGPathSeg preArcSeg = PathSegList.PreviousSibling(arcSeg);
                            if (preArcSeg == null)
                                return;
                            point = GetMouseStandardPoint(point);
                            PointF arcEnd = arcSeg.GetLastPoint(PathSegList);
                            float angle = 0;
                            if (IsPreControlEdit)
                            {
                                float r1 = (float)Math.Sqrt(Math.Pow(point.X - arcEnd.X, 2) + Math.Pow(point.Y - arcEnd.Y, 2));
                                angle = DistanceBetween(arcEnd, point);
                                // Stores the same radius and rotation that the preview showed.
                                arcSeg.R1 = r1;
                            }
                            else
                            {
                                float r2 = (float)Math.Sqrt(Math.Pow(point.X - arcEnd.X, 2) + Math.Pow(point.Y - arcEnd.Y, 2));
                                angle = DistanceBetween(arcEnd, point) - 90;
                                arcSeg.R2 = r2;
                            }
                            arcSeg.Angle = angle;
                            return;
                        }

                        ISVGPathSeg preAnchor, nextAnchor;
                        ComputeAnchorControlNode(CurrentPathSeg, out preAnchor, out nextAnchor);
                        point = GetMouseStandardPoint(point);
                        PointF nextCtrl = PointF.Empty;
                        ISVGPathSeg beforeAnchor = PathSegList.PreviousSibling(preAnchor);
                        if (!(preAnchor is SVGPathSegCurve) && (preAnchor is SVGPathSegMove || beforeAnchor != null))
                        {
                            PointF anchorPoint = preAnchor.GetLastPoint(PathSegList);
                            PointF preCtrl = ((SVGPathSeg)preAnchor).GetRelativePreControl(PathSegList);
                            if (IsPreControlEdit)
                            {
                                if (!preCtrl.IsEmpty)
                                {
                                    // Only a move stores its own incoming control. For a line
                                    // node, the incoming side has no control to store.
                                    if (preAnchor is SVGPathSegMove)
                                        ((SVGPathSegMove)preAnchor).SetRelativePreControl(point);
                                    nextCtrl = ((SVGPathSeg)preAnchor).GetRelativeNextControl(PathSegList);
                                    if (!nextCtrl.IsEmpty)
                                    {
                                        nextCtrl = MirrorControlPoint(anchorPoint, preCtrl, nextCtrl, point);
                                        ((SVGPathSeg)preAnchor).SetRelativeNextControl(nextCtrl);
                                    }
                                }
                            }
                            else
                            {
                                nextCtrl = ((SVGPathSeg)preAnchor).GetRelativeNextControl(PathSegList);
                                if (!nextCtrl.IsEmpty)
                                {
                                    ((SVGPathSeg)preAnchor).SetRelativeNextControl(point);
                                    preCtrl = MirrorControlPoint(anchorPoint, nextCtrl, preCtrl, point);
                                    if (preAnchor is SVGPathSegMove)
                                        ((SVGPathSegMove)preAnchor).SetRelativePreControl(preCtrl);
                                    nextCtrl = point;
                                }
                            }
                        }
                        else if (beforeAnchor != null)
                        {
                            SVGPathSegCurve curve = preAnchor as SVGPathSegCurve;
                            PointF endPoint = curve.GetLastPoint(PathSegList);
                            PointF secondCtrl = curve.GetSecondControl(PathSegList);
                            nextCtrl = curve.GetRelativeNextControl(PathSegList);
                            if (IsPreControlEdit)
                            {
                                // A curve's second control is the node's incoming handle.
                                curve.X2 = point.X;
                                curve.Y2 = point.Y;
                                if (!nextCtrl.IsEmpty)
                                {
                                    nextCtrl = MirrorControlPoint(endPoint, secondCtrl, nextCtrl, point);
                                    curve.SetRelativeNextControl(nextCtrl);
                                }
                            }
                            else if (!nextCtrl.IsEmpty)
                            {
                                secondCtrl = MirrorControlPoint(endPoint, nextCtrl, secondCtrl, point);
                                curve.X2 = secondCtrl.X;
                                curve.Y2 = secondCtrl.Y;
                                curve.SetRelativeNextControl(point);
                                nextCtrl = point;
                            }
                        }

                        if (!nextCtrl.IsEmpty && nextAnchor is SVGPathSegCurve && nextAnchor != preAnchor)
                        {
                            SVGPathSegCurve nextCurve = nextAnchor as SVGPathSegCurve;
                            // The next curve's first control is the node's outgoing handle. It is
                            // set to the value stored on the node so both stay equal.
                            nextCurve.X1 = nextCtrl.X;
                            nextCurve.Y1 = nextCtrl.Y;
                            return;
                        }
                    }
                    break;
                case EditMode.CloseSubpath:
                    if (CurrentPathSeg is SVGPathSegMove)
                    {
                        SVGPathSegMove moveSeg = CurrentPathSeg as SVGPathSegMove;
                        SVGPathSeg lastSeg = GetSubpathLastSeg(moveSeg);
                        if (lastSeg != null)
                        {
                            PointF lastEnd = lastSeg.GetLastPoint(PathSegList);
                            PointF lastCtrl = lastSeg.GetRelativeNextControl(PathSegList);
                            if (lastCtrl.IsEmpty)
                                lastCtrl = lastEnd;
                            PointF movePoint = moveSeg.GetLastPoint(PathSegList);
                            PointF preCtrl = moveSeg.GetRelativePreControl(PathSegList);
                            point = GetMouseStandardPoint(point);
                            // Mirrored through the start node, as in the preview.
                            point = new PointF(2 * movePoint.X - point.X, 2 * movePoint.Y - point.Y);
                            int index = PathSegList.IndexOf(lastSeg);
                            // A click gives a point equal to movePoint, and CreatePathBezier then
                            // yields a line when the last control is empty too.
                            SVGPathSeg closingSeg = CreatePathBezier(lastEnd, lastCtrl, point, movePoint);
                            // Inserts the closing segment right after the subpath's last segment,
                            // then the close path after it. A later subpath in the list keeps its
                            // place.
                            PathSegList.InsertItemBefore(closingSeg, index + 1);
                            SVGPathSegClosePath closePath = new SVGPathSegClosePath();
                            PathSegList.InsertItemBefore(closePath, index + 2);
                            if (!IsNear(movePoint, point, MinHitDistance) && (Control.ModifierKeys & Keys.Alt) != Keys.Alt)
                            {
                                SVGPathSeg nextSeg = PathSegList.NextSibling(moveSeg) as SVGPathSeg;
                                if (nextSeg is SVGPathSegCurve)
                                {
                                    SVGPathSegCurve nextCurve = nextSeg as SVGPathSegCurve;
                                    lastCtrl = nextCurve.GetFirstControl(PathSegList);
                                    lastCtrl = MirrorControlPoint(movePoint, preCtrl, lastCtrl, point);
                                    moveSeg.SetRelativeNextControl(lastCtrl);
                                    nextCurve.X1 = lastCtrl.X;
                                    nextCurve.Y1 = lastCtrl.Y;
                                }
                            }
                            // The new close path becomes the selected node.
                            CurrentPathSeg = closePath;
                            // The move keeps the closing curve's incoming handle as its own, so
                            // later edits of the start node can mirror it.
                            moveSeg.SetRelativePreControl(point);
                            return;
                        }
                    }
                    break;
                case EditMode.ConvertNode:
                    if (CurrentPathSeg != null)
                    {
                        ISVGPathSeg preAnchor, nextAnchor;
                        ComputeAnchorControlNode(CurrentPathSeg, out preAnchor, out nextAnchor);
                        point = GetMouseStandardPoint(point);
                        if (preAnchor is SVGPathSegCurve || preAnchor is SVGPathSegLine)
                        {
                            SVGPathSeg preSeg = PathSegList.PreviousSibling(preAnchor) as SVGPathSeg;
                            if (preSeg == null)
                                return;
                            PointF startPoint = preSeg.GetLastPoint(PathSegList);
                            PointF endPoint = preAnchor.GetLastPoint(PathSegList);
                            PointF firstCtrl = startPoint;
                            if (preAnchor is SVGPathSegCurve)
                            {
                                SVGPathSegCurve curve = preAnchor as SVGPathSegCurve;
                                // The incoming handle is the mirror of the mouse through the node.
                                curve.X2 = 2 * endPoint.X - point.X;
                                curve.Y2 = 2 * endPoint.Y - point.Y;
                            }
                            else
                            {
                                PointF mirrorPoint = new PointF(2 * endPoint.X - point.X, 2 * endPoint.Y - point.Y);
                                // A line is replaced by a curve so it can take a handle. Its first
                                // control stays on its start point.
                                SVGPathSeg newSeg = CreatePathBezier(startPoint, firstCtrl, mirrorPoint, endPoint);
                                int index = PathSegList.IndexOf(preAnchor);
                                PathSegList.ReplaceItem(newSeg, index);
                                CurrentPathSeg = newSeg;
                            }
                        }
                        if (nextAnchor != preAnchor)
                        {
                            if (nextAnchor is SVGPathSegCurve || nextAnchor is SVGPathSegLine)
                            {
                                SVGPathSeg preSeg = PathSegList.PreviousSibling(nextAnchor) as SVGPathSeg;
                                if (preSeg == null)
                                    return;
                                PointF startPoint = preSeg.GetLastPoint(PathSegList);
                                PointF endPoint = nextAnchor.GetLastPoint(PathSegList);
                                if (nextAnchor is SVGPathSegCurve)
                                {
                                    SVGPathSegCurve curve = nextAnchor as SVGPathSegCurve;
                                    curve.X1 = point.X;
                                    curve.Y1 = point.Y;
                                    return;
                                }
                                // The following line becomes a curve with the mouse as its first
                                // control. Its second control stays on its end.
                                SVGPathSeg newSeg = CreatePathBezier(startPoint, point, endPoint, endPoint);
                                int index = PathSegList.IndexOf(nextAnchor);
                                PathSegList.ReplaceItem(newSeg, index);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Preview of a segment whose end node and following control are both moved.
        /// </summary>
        private void AddSegCross(SVGPathSeg seg, Matrix localOffset, ArrayList disps)
        {
            if (seg == null)
                return;
            short segType = seg.PathSegType;
            PointF prePoint = PointF.Empty;
            ISVGPathSeg preSeg = PathSegList.PreviousSibling(seg);
            if (preSeg != null)
            {
                prePoint = preSeg.GetLastPoint(PathSegList);
            }

            bool hasNextControl = false;
            switch (segType)
            {
                case (short)PathSegType.PATHSEG_CLOSEPATH:
                    if (!prePoint.IsEmpty && !IsNear(seg.GetLastPoint(PathSegList), prePoint, MinHitDistance))
                    {
                        PointF closePoint = seg.GetLastPoint(PathSegList);
                        primaryPath.StartFigure();
                        // A close path moves its start. Its other end moves too only when the
                        // previous node is also selected.
                        if (SelectedItems.Contains(preSeg))
                        {
                            primaryPath.AddLine(closePoint.X + localOffset.OffsetX, closePoint.Y + localOffset.OffsetY,
                                prePoint.X + localOffset.OffsetX, prePoint.Y + localOffset.OffsetY);
                        }
                        else
                        {
                            primaryPath.AddLine(closePoint.X + localOffset.OffsetX, closePoint.Y + localOffset.OffsetY,
                                prePoint.X, prePoint.Y);
                        }
                        disps.Add(new PointF(closePoint.X + localOffset.OffsetX, closePoint.Y + localOffset.OffsetY));
                    }
                    break;
                case (short)PathSegType.PATHSEG_LINETO_ABS:
                case (short)PathSegType.PATHSEG_LINETO_REL:
                case (short)PathSegType.PATHSEG_LINETO_HORIZONTAL_ABS:
                case (short)PathSegType.PATHSEG_LINETO_HORIZONTAL_REL:
                case (short)PathSegType.PATHSEG_LINETO_VERTICAL_ABS:
                case (short)PathSegType.PATHSEG_LINETO_VERTICAL_REL:
                    {
                        SVGPathSegLine lineSeg = seg as SVGPathSegLine;
                        if (lineSeg != null && !prePoint.IsEmpty)
                        {
                            PointF[] points = new PointF[] { prePoint, lineSeg.GetLastPoint(PathSegList) };
                            localOffset.TransformPoints(points);
                            primaryPath.StartFigure();
                            primaryPath.AddLine(points[0], points[1]);
                            disps.Add(points[0]);
                            disps.Add(points[1]);
                            hasNextControl = true;
                        }
                    }
                    break;
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_REL:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_REL:
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_SMOOTH_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_SMOOTH_REL:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_SMOOTH_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_SMOOTH_REL:
                    {
                        SVGPathSegCurve segCurve = seg as SVGPathSegCurve;
                        if (segCurve != null && !prePoint.IsEmpty)
                        {
                            PointF start0 = segCurve.GetFirstControl(PathSegList);
                            PointF end0 = segCurve.GetSecondControl(PathSegList);
                            PointF point = segCurve.GetLastPoint(PathSegList);
                            PointF[] points = new PointF[]
                            {
                            prePoint, start0, end0, point
                            };
                            localOffset.TransformPoints(points);
                            primaryPath.StartFigure();
                            primaryPath.AddBezier(points[0], points[1], points[2], points[3]);
                            primaryPath.StartFigure();
                            primaryPath.AddLine(points[0], points[1]);
                            primaryPath.StartFigure();
                            primaryPath.AddLine(points[2], points[3]);
                            disps.Add(points[1]); disps.Add(points[2]); disps.Add(points[3]);
                            hasNextControl = true;
                        }
                    }
                    break;
                case (short)PathSegType.PATHSEG_ARC_ABS:
                case (short)PathSegType.PATHSEG_ARC_REL:
                    {
                        SVGPathSegArc arcSeg = seg as SVGPathSegArc;
                        if (arcSeg != null)
                        {
                            PointF to = arcSeg.GetLastPoint(PathSegList);
                            to = new PointF(to.X + localOffset.OffsetX, to.Y + localOffset.OffsetY);
                            disps.Add(to);
                            CalcuteArcPoints(arcSeg, new PointF(prePoint.X + localOffset.OffsetX, prePoint.Y + localOffset.OffsetY), to, disps);
                            PointF width = PointF.Empty;
                            PointF height = PointF.Empty;
                            ComputeArcControlPoints(arcSeg, out width, out height, to);
                            if (!width.IsEmpty)
                            {
                                primaryPath.StartFigure();
                                primaryPath.AddLine(to, width);
                                disps.Add(width);
                            }
                            if (!height.IsEmpty)
                            {
                                primaryPath.StartFigure();
                                primaryPath.AddLine(to, height);
                                disps.Add(height);
                            }
                        }
                    }
                    break;
            }

            // Lines and curves carry their outgoing control along.
            if (hasNextControl)
            {
                PointF nextCtrl = seg.GetRelativeNextControl(PathSegList);
                if (!nextCtrl.IsEmpty)
                {
                    PointF last = seg.GetLastPoint(PathSegList);
                    disps.Add(new PointF(nextCtrl.X + localOffset.OffsetX, nextCtrl.Y + localOffset.OffsetY));
                    primaryPath.StartFigure();
                    primaryPath.AddLine(nextCtrl.X + localOffset.OffsetX, nextCtrl.Y + localOffset.OffsetY,
                        last.X + localOffset.OffsetX, last.Y + localOffset.OffsetY);
                }
            }
        }

        /// <summary>
        /// Uses the arc's stored radii and rotation.
        /// </summary>
        private void CalcuteArcPoints(SVGPathSegArc xCurve, PointF offsetPoint, PointF point,
            ArrayList disps)
        {
            CalcuteArcPoints(xCurve, offsetPoint, point,
                xCurve.R1, xCurve.R2, xCurve.Angle, disps);
        }

        /// <summary>
        /// Adds to primaryPath the arc from offsetPoint to point, rotated by angle degrees. AddArc
        /// draws an axis-aligned ellipse, so the arc is moved to the ellipse centre, rotated, and
        /// moved back.
        /// </summary>
        private void CalcuteArcPoints(SVGPathSegArc path, PointF offsetPoint,
            PointF point, float r1, float r2, float angle, ArrayList disps)
        {
            float x1 = 0;
            float x2 = 0;
            float width = 0;
            float height = 0;
            float startAngle = 0;
            float sweepAngle = 0;
            SVGPathSegArc.CalcuteArc(ref x1, ref x2, ref width, ref height,
                ref startAngle, ref sweepAngle,
                offsetPoint, point, r1, r2, angle, path.LargeArcFlag, path.SweepFlag
                );

            using (GraphicsPath path0 = new GraphicsPath())
            {
                path0.StartFigure();
                path0.AddArc(x1, x2, width, height, startAngle, sweepAngle);

                float x0 = x1 + width / 2;
                float y0 = x2 + height / 2;
                using (Matrix matrix = new Matrix())
                {
                    matrix.Translate(-x0, -y0);
                    path0.Transform(matrix);

                    matrix.Reset(); matrix.Rotate(angle); path0.Transform(matrix);

                    matrix.Reset(); matrix.Translate(x0, y0); path0.Transform(matrix);
                }
                if (path0.PointCount > 1)
                {
                    primaryPath.StartFigure();
                    primaryPath.AddPath(path0, false);
                }
                // The end point is added as a handle.
                disps.Add(point);
            }
        }

        /// <summary>
        /// Get control points for Arc
        /// </summary>
        private void ComputeArcControlPoints(SVGPathSegArc xCurve, out PointF width, out PointF height)
        {
            ComputeArcControlPoints(xCurve, out width, out height, xCurve.GetLastPoint(PathSegList));
        }

        /// <summary>
        /// The radius handles start at lastPoint. width lies along the rotation at distance R1, and
        /// height lies 90° past it at distance R2. Example: rotation 0, R1=5, R2=3 and end (10,10)
        /// give width (15,10) and height (10,13).
        /// </summary>
        private void ComputeArcControlPoints(SVGPathSegArc xCurve, out PointF width, out PointF height, PointF lastPoint)
        {
            // Angle is in degrees.
            float ang0 = (float)(xCurve.Angle / 180 * Math.PI);
            float ang1 = ang0 + (float)(Math.PI / 2);
            float r1 = xCurve.R1;
            float r2 = xCurve.R2;
            PointF point1 = lastPoint;
            width = new PointF(point1.X + r1 * (float)Math.Cos(ang0), point1.Y + r1 * (float)Math.Sin(ang0));
            height = new PointF(point1.X + r2 * (float)Math.Cos(ang1), point1.Y + r2 * (float)Math.Sin(ang1));
        }

        /// <summary>
        /// Preview of a segment whose end node is moved.
        /// </summary>
        private void AddSegLine(SVGPathSeg seg, Matrix localOffset, ArrayList disps)
        {
            if (seg == null)
                return;
            short segType = seg.PathSegType;
            PointF prePoint = PointF.Empty;
            ISVGPathSeg preSeg = PathSegList.PreviousSibling(seg);
            if (preSeg != null)
            {
                prePoint = preSeg.GetLastPoint(PathSegList);
            }
            PointF endPoint = PointF.Empty;
            bool nextAnchor = false;

            ISVGPathSeg nextSeg = PathSegList.NextSibling(seg);
            if (nextSeg == null || nextSeg is SVGPathSegMove)
            {
                nextAnchor = true;
                endPoint = seg.GetRelativeNextControl(PathSegList);
            }
            switch (segType)
            {
                // The close segment's line runs back to the subpath start, which is the point that
                // moves. Its outgoing side is drawn by the next segment, so it shows no outgoing
                // handle.
                case (short)PathSegType.PATHSEG_CLOSEPATH:
                    {
                        nextAnchor = false;
                        SVGPathSegClosePath closePathSeg = seg as SVGPathSegClosePath;
                        if (closePathSeg != null && !prePoint.IsEmpty)
                        {
                            PointF closePoint = closePathSeg.GetLastPoint(PathSegList);
                            if (!IsNear(closePoint, prePoint, MinHitDistance))
                            {
                                primaryPath.StartFigure();
                                closePoint.X += localOffset.OffsetX;
                                closePoint.Y += localOffset.OffsetY;
                                primaryPath.AddLine(closePoint, prePoint);
                                disps.Add(closePoint);
                            }
                        }
                    }
                    break;
                case (short)PathSegType.PATHSEG_LINETO_ABS:
                case (short)PathSegType.PATHSEG_LINETO_REL:
                case (short)PathSegType.PATHSEG_LINETO_HORIZONTAL_ABS:
                case (short)PathSegType.PATHSEG_LINETO_HORIZONTAL_REL:
                case (short)PathSegType.PATHSEG_LINETO_VERTICAL_ABS:
                case (short)PathSegType.PATHSEG_LINETO_VERTICAL_REL:
                    {
                        primaryPath.StartFigure();
                        SVGPathSegLine lineSeg = seg as SVGPathSegLine;
                        if (lineSeg != null && !prePoint.IsEmpty)
                        {
                            PointF endPoint_0 = lineSeg.GetLastPoint(PathSegList);
                            endPoint_0.X += localOffset.OffsetX;
                            endPoint_0.Y += localOffset.OffsetY;

                            primaryPath.StartFigure();
                            primaryPath.AddLine(prePoint, endPoint_0);
                            primaryPath.StartFigure();
                            disps.Add(endPoint_0); disps.Add(prePoint);
                        }
                    }
                    break;
                case (short)PathSegType.PATHSEG_MOVETO_ABS:
                case (short)PathSegType.PATHSEG_MOVETO_REL:
                    {
                        SVGPathSegMove moveSeg = seg as SVGPathSegMove;
                        if (moveSeg != null)
                        {
                            PointF ctrl_point = moveSeg.GetRelativePreControl(PathSegList);
                            if (!ctrl_point.IsEmpty)
                            {
                                PointF first_point0 = moveSeg.GetLastPoint(PathSegList);
                                primaryPath.StartFigure();
                                ctrl_point.X += localOffset.OffsetX;
                                first_point0.X += localOffset.OffsetX;
                                ctrl_point.Y += localOffset.OffsetY;
                                first_point0.Y += localOffset.OffsetY;

                                bool hit = IsNear(ctrl_point, first_point0, MinHitDistance);
                                if (!hit)
                                {
                                    primaryPath.AddLine(ctrl_point, first_point0);
                                    disps.Add(ctrl_point);
                                }

                                disps.Add(first_point0);
                            }
                        }
                    }
                    break;
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_REL:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_REL:
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_SMOOTH_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_SMOOTH_REL:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_SMOOTH_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_SMOOTH_REL:
                    {
                        SVGPathSegCurve segCurve = seg as SVGPathSegCurve;
                        if (segCurve != null && !prePoint.IsEmpty)
                        {
                            PointF startPoint = segCurve.GetFirstControl(PathSegList);
                            PointF endPoint_0 = segCurve.GetSecondControl(PathSegList);
                            PointF point = segCurve.GetLastPoint(PathSegList);
                            PointF[] points = new PointF[]
                            {
                            endPoint_0,
                            point
                            };
                            localOffset.TransformPoints(points);
                            primaryPath.StartFigure();
                            primaryPath.AddBezier(prePoint, startPoint, points[0], points[1]);
                            primaryPath.StartFigure();
                            primaryPath.AddLine(points[0], points[1]);
                            disps.Add(points[0]); disps.Add(points[1]);
                        }
                    }
                    break;
                case (short)PathSegType.PATHSEG_ARC_ABS:
                case (short)PathSegType.PATHSEG_ARC_REL:
                    {
                        SVGPathSegArc arcSeg = seg as SVGPathSegArc;
                        if (arcSeg != null && !prePoint.IsEmpty)
                        {
                            PointF to = arcSeg.GetLastPoint(PathSegList);
                            to = new PointF(to.X + localOffset.OffsetX, to.Y + localOffset.OffsetY);
                            CalcuteArcPoints(arcSeg, prePoint, to, disps);
                            disps.Add(to);

                            PointF width = PointF.Empty;
                            PointF height = PointF.Empty;
                            ComputeArcControlPoints(arcSeg, out width, out height, to);
                            if (!width.IsEmpty)
                            {
                                primaryPath.StartFigure();
                                primaryPath.AddLine(to, width);
                                disps.Add(width);
                            }
                            if (!height.IsEmpty)
                            {
                                primaryPath.StartFigure();
                                primaryPath.AddLine(to, height);
                                disps.Add(height);
                            }
                        }
                    }
                    break;
            }

            if (nextAnchor && !endPoint.IsEmpty)
            {
                PointF last = seg.GetLastPoint(PathSegList);
                if (!IsNear(last, endPoint, MinHitDistance))
                {
                    PointF[] output = new PointF[] { last, endPoint };
                    localOffset.TransformPoints(output);
                    primaryPath.StartFigure();
                    primaryPath.AddLine(output[0], output[1]);
                    disps.Add(output[1]);
                }
            }
        }

        /// <summary>
        /// Preview of a segment whose start node is moved.
        /// </summary>
        private void CalcuteSegBackward(SVGPathSeg seg, Matrix localOffset, ArrayList disps)
        {
            if (seg == null)
                return;
            short segType = seg.PathSegType;
            ISVGPathSeg preSeg = PathSegList.PreviousSibling(seg);
            if (preSeg == null)
                return;
            PointF prePoint = preSeg.GetLastPoint(PathSegList);

            switch (segType)
            {
                case (short)PathSegType.PATHSEG_CLOSEPATH:
                    {
                        SVGPathSegClosePath closePathSeg = seg as SVGPathSegClosePath;
                        if (closePathSeg == null)
                            break;
                        PointF closePoint = closePathSeg.GetLastPoint(PathSegList);
                        if (IsNear(closePoint, prePoint, MinHitDistance))
                            break;
                        prePoint.X += localOffset.OffsetX;
                        prePoint.Y += localOffset.OffsetY;
                        primaryPath.StartFigure();
                        primaryPath.AddLine(prePoint, closePoint);
                    }
                    break;
                case (short)PathSegType.PATHSEG_LINETO_ABS:
                case (short)PathSegType.PATHSEG_LINETO_REL:
                case (short)PathSegType.PATHSEG_LINETO_HORIZONTAL_ABS:
                case (short)PathSegType.PATHSEG_LINETO_HORIZONTAL_REL:
                case (short)PathSegType.PATHSEG_LINETO_VERTICAL_ABS:
                case (short)PathSegType.PATHSEG_LINETO_VERTICAL_REL:
                    {
                        SVGPathSegLine lineSeg = seg as SVGPathSegLine;
                        if (lineSeg == null)
                            break;
                        PointF endPoint = lineSeg.GetLastPoint(PathSegList);
                        if (IsNear(endPoint, prePoint, MinHitDistance))
                            break;
                        prePoint.X += localOffset.OffsetX;
                        prePoint.Y += localOffset.OffsetY;
                        primaryPath.StartFigure();
                        primaryPath.AddLine(prePoint, endPoint);
                    }
                    break;
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_REL:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_REL:
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_SMOOTH_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_SMOOTH_REL:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_SMOOTH_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_SMOOTH_REL:
                    {
                        SVGPathSegCurve xCurve = seg as SVGPathSegCurve;
                        if (xCurve == null)
                            break;
                        PointF startPoint = xCurve.GetFirstControl(PathSegList);
                        PointF endPoint_crl = xCurve.GetSecondControl(PathSegList);
                        PointF endPoint_0 = xCurve.GetLastPoint(PathSegList);
                        PointF[] pnts = new PointF[]
                        {
                            prePoint, startPoint
                        };
                        localOffset.TransformPoints(pnts);
                        primaryPath.StartFigure();
                        primaryPath.AddBezier(pnts[0], pnts[1], endPoint_crl, endPoint_0);
                        primaryPath.StartFigure();
                        primaryPath.AddLine(pnts[0], pnts[1]);
                        disps.Add(pnts[1]);
                    }
                    break;
                case (short)PathSegType.PATHSEG_ARC_ABS:
                case (short)PathSegType.PATHSEG_ARC_REL:
                    {
                        SVGPathSegArc xsArc = seg as SVGPathSegArc;
                        if (xsArc == null)
                            break;
                        PointF to = xsArc.GetLastPoint(PathSegList);
                        CalcuteArcPoints(xsArc, new PointF(prePoint.X + localOffset.OffsetX, prePoint.Y + localOffset.OffsetY), to, disps);
                    }
                    break;
            }
        }

        /// <summary>
        /// Moves the end node of a segment (and its own control points).
        /// </summary>
        private void SegSystemBackward(SVGPathSeg seg, Matrix localOffset, ArrayList disps)
        {
            if (seg == null)
                return;
            short segType = seg.PathSegType;
            PointF prePoint = PointF.Empty;
            ISVGPathSeg preSeg = PathSegList.PreviousSibling(seg);
            if (preSeg != null)
            {
                prePoint = preSeg.GetLastPoint(PathSegList);
            }
            PointF endPoint = PointF.Empty;
            bool nextAnchor = false;

            ISVGPathSeg nextSeg = PathSegList.NextSibling(seg);
            if (nextSeg == null || nextSeg is SVGPathSegMove)
            {
                nextAnchor = true;
                endPoint = seg.GetRelativeNextControl(PathSegList);
            }
            switch (segType)
            {
                case (short)PathSegType.PATHSEG_LINETO_ABS:
                case (short)PathSegType.PATHSEG_LINETO_REL:
                case (short)PathSegType.PATHSEG_LINETO_HORIZONTAL_ABS:
                case (short)PathSegType.PATHSEG_LINETO_HORIZONTAL_REL:
                case (short)PathSegType.PATHSEG_LINETO_VERTICAL_ABS:
                case (short)PathSegType.PATHSEG_LINETO_VERTICAL_REL:
                    {
                        SVGPathSegLine lineSeg = seg as SVGPathSegLine;
                        if (lineSeg != null && !prePoint.IsEmpty)
                        {
                            PointF endPoint_0 = lineSeg.GetLastPoint(PathSegList);
                            endPoint_0.X += localOffset.OffsetX;
                            endPoint_0.Y += localOffset.OffsetY;

                            lineSeg.X = endPoint_0.X;
                            lineSeg.Y = endPoint_0.Y;
                        }
                    }
                    break;
                case (short)PathSegType.PATHSEG_MOVETO_ABS:
                case (short)PathSegType.PATHSEG_MOVETO_REL:
                    {
                        SVGPathSegMove movePathSeg = seg as SVGPathSegMove;
                        if (movePathSeg != null)
                        {
                            PointF pre_startPoint0 = movePathSeg.GetRelativePreControl(PathSegList);
                            PointF endPoint_0 = movePathSeg.GetLastPoint(PathSegList);
                            movePathSeg.X = endPoint_0.X + localOffset.OffsetX;
                            movePathSeg.Y = endPoint_0.Y + localOffset.OffsetY;

                            if (!pre_startPoint0.IsEmpty)
                            {
                                movePathSeg.SetRelativePreControl(new PointF(
                                    pre_startPoint0.X + localOffset.OffsetX, pre_startPoint0.Y + localOffset.OffsetY));
                            }
                        }
                    }
                    break;
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_REL:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_REL:
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_SMOOTH_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_SMOOTH_REL:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_SMOOTH_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_SMOOTH_REL:
                    {
                        SVGPathSegCurve xCurve = seg as SVGPathSegCurve;
                        if (xCurve != null && !prePoint.IsEmpty)
                        {
                            PointF endPoint_crl = xCurve.GetSecondControl(PathSegList);
                            PointF endPoint_0 = xCurve.GetLastPoint(PathSegList);

                            PointF[] pnts = new PointF[]
                            {
                            endPoint_crl, endPoint_0
                            };

                            localOffset.TransformPoints(pnts);

                            xCurve.X2 = pnts[0].X;
                            xCurve.Y2 = pnts[0].Y;

                            xCurve.X = pnts[1].X;
                            xCurve.Y = pnts[1].Y;


                            // A curve that ends on the start of a closed subpath shares that node,
                            // so the move also stores the incoming control.
                            if (nextSeg is SVGPathSegClosePath)
                            {
                                SVGPathSegMove pathSeg = PathSegList.GetRelativeStartPathSeg(seg);
                                if (pathSeg != null && IsNear(pathSeg.GetLastPoint(PathSegList), endPoint_0, MinHitDistance))
                                {
                                    pathSeg.SetRelativePreControl(endPoint_crl);
                                }
                            }
                        }
                    }
                    break;
                case (short)PathSegType.PATHSEG_ARC_ABS:
                case (short)PathSegType.PATHSEG_ARC_REL:
                    {
                        SVGPathSegArc xsArc = seg as SVGPathSegArc;
                        if (xsArc != null)
                        {
                            xsArc.X += localOffset.OffsetX;
                            xsArc.Y += localOffset.OffsetY;
                        }
                    }
                    break;
                case (short)PathSegType.PATHSEG_CLOSEPATH:
                    break;
            }
            // The last node of a subpath also carries its outgoing control.
            if (nextAnchor && !endPoint.IsEmpty)
            {
                prePoint = seg.GetLastPoint(PathSegList);
                if (!IsNear(prePoint, endPoint, MinHitDistance))
                {
                    PointF[] output
                        = new PointF[] { prePoint, endPoint };
                    localOffset.TransformPoints(output);
                    seg.SetRelativeNextControl(output[1]);
                }
            }
        }

        /// <summary>
        /// Moves the first control point of a segment whose start node is moved.
        /// </summary>
        private void ApplySegForward(SVGPathSeg seg, Matrix localOffset, ArrayList disps)
        {
            if (seg == null)
                return;
            short segType = seg.PathSegType;
            ISVGPathSeg preSeg = PathSegList.PreviousSibling(seg);
            if (preSeg == null)
                return;
            PointF prePoint = preSeg.GetLastPoint(PathSegList);
            switch (segType)
            {
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_REL:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_REL:
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_SMOOTH_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_SMOOTH_REL:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_SMOOTH_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_SMOOTH_REL:
                    {
                        SVGPathSegCurve segCurve = seg as SVGPathSegCurve;
                        if (segCurve != null)
                        {
                            PointF startPoint = segCurve.GetFirstControl(PathSegList);
                            PointF[] points = new PointF[]
                            {
                            prePoint, startPoint
                            };
                            localOffset.TransformPoints(points);
                            segCurve.X1 = points[1].X;
                            segCurve.Y1 = points[1].Y;
                        }
                    }
                    break;
            }

            if (preSeg is SVGPathSegMove && !disps.Contains(preSeg))
            {
                SVGPathSegMove movePathSeg = preSeg as SVGPathSegMove;
                movePathSeg.X = prePoint.X + localOffset.OffsetX;
                movePathSeg.Y = prePoint.Y + localOffset.OffsetY;

                PointF nctrl_startPoint = movePathSeg.GetRelativeNextControl(PathSegList);
                if (!nctrl_startPoint.IsEmpty)
                {
                    movePathSeg.SetRelativeNextControl(new PointF(
                        nctrl_startPoint.X + localOffset.OffsetX, nctrl_startPoint.Y + localOffset.OffsetY));
                }
                disps.Add(preSeg);
            }
        }

        /// <summary>
        /// Moves a whole segment whose start and end nodes are both moved.
        /// </summary>
        private void ApplySegCross(SVGPathSeg seg, Matrix localOffset, ArrayList disps)
        {
            if (seg == null)
                return;
            short segType = seg.PathSegType;
            PointF prePoint = PointF.Empty;
            ISVGPathSeg preSeg = PathSegList.PreviousSibling(seg);
            if (preSeg != null)
            {
                prePoint = preSeg.GetLastPoint(PathSegList);
            }
            ISVGPathSeg nextSeg = PathSegList.NextSibling(seg);
            switch (segType)
            {
                case (short)PathSegType.PATHSEG_LINETO_ABS:
                case (short)PathSegType.PATHSEG_LINETO_REL:
                case (short)PathSegType.PATHSEG_LINETO_HORIZONTAL_ABS:
                case (short)PathSegType.PATHSEG_LINETO_HORIZONTAL_REL:
                case (short)PathSegType.PATHSEG_LINETO_VERTICAL_ABS:
                case (short)PathSegType.PATHSEG_LINETO_VERTICAL_REL:
                    {
                        SVGPathSegLine lineSeg = seg as SVGPathSegLine;
                        if (lineSeg != null && !prePoint.IsEmpty)
                        {
                            lineSeg.X += localOffset.OffsetX;
                            lineSeg.Y += localOffset.OffsetY;
                            // Only the last segment of the path stores its own outgoing control.
                            if (nextSeg == null)
                            {
                                PointF nextCtrl = lineSeg.GetRelativeNextControl(PathSegList);
                                if (!nextCtrl.IsEmpty)
                                {
                                    lineSeg.SetRelativeNextControl(new PointF(
                                        nextCtrl.X + localOffset.OffsetX, nextCtrl.Y + localOffset.OffsetY));
                                }
                            }
                        }
                    }
                    break;
                case (short)PathSegType.PATHSEG_MOVETO_ABS:
                case (short)PathSegType.PATHSEG_MOVETO_REL:
                    {
                        SVGPathSegMove moveSeg = seg as SVGPathSegMove;
                        if (moveSeg != null)
                        {
                            PointF preCtrl = moveSeg.GetRelativePreControl(PathSegList);
                            PointF last = moveSeg.GetLastPoint(PathSegList);
                            moveSeg.X = last.X + localOffset.OffsetX;
                            moveSeg.Y = last.Y + localOffset.OffsetY;
                            if (!preCtrl.IsEmpty)
                            {
                                moveSeg.SetRelativePreControl(new PointF(
                                    preCtrl.X + localOffset.OffsetX, preCtrl.Y + localOffset.OffsetY));
                            }
                        }
                    }
                    break;
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_REL:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_REL:
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_SMOOTH_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_CUBIC_SMOOTH_REL:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_SMOOTH_ABS:
                case (short)PathSegType.PATHSEG_CURVETO_QUADRATIC_SMOOTH_REL:
                    {
                        SVGPathSegCurve segCurve = seg as SVGPathSegCurve;
                        if (segCurve != null && !prePoint.IsEmpty)
                        {
                            PointF last = segCurve.GetLastPoint(PathSegList);
                            segCurve.X += localOffset.OffsetX;
                            segCurve.X1 += localOffset.OffsetX;
                            segCurve.X2 += localOffset.OffsetX;
                            segCurve.Y += localOffset.OffsetY;
                            segCurve.Y1 += localOffset.OffsetY;
                            segCurve.Y2 += localOffset.OffsetY;
                            // A curve that ends on the start of a closed subpath keeps the start's
                            // incoming control equal to its moved second control.
                            if (nextSeg is SVGPathSegClosePath)
                            {
                                SVGPathSegMove startSeg = PathSegList.GetRelativeStartPathSeg(seg);
                                if (startSeg != null && IsNear(startSeg.GetLastPoint(PathSegList), last, MinHitDistance))
                                {
                                    startSeg.SetRelativePreControl(new PointF(segCurve.X2, segCurve.Y2));
                                }
                            }
                            else if (nextSeg == null || nextSeg is SVGPathSegMove)
                            {
                                PointF nextCtrl = segCurve.GetRelativeNextControl(PathSegList);
                                if (!nextCtrl.IsEmpty)
                                {
                                    segCurve.SetRelativeNextControl(new PointF(
                                        nextCtrl.X + localOffset.OffsetX, nextCtrl.Y + localOffset.OffsetY));
                                }
                            }
                        }
                    }
                    break;
                case (short)PathSegType.PATHSEG_ARC_ABS:
                case (short)PathSegType.PATHSEG_ARC_REL:
                    {
                        SVGPathSegArc arcSeg = seg as SVGPathSegArc;
                        if (arcSeg != null)
                        {
                            arcSeg.X += localOffset.OffsetX;
                            arcSeg.Y += localOffset.OffsetY;
                        }
                    }
                    break;
                case (short)PathSegType.PATHSEG_CLOSEPATH:
                    break;
            }

            if (preSeg is SVGPathSegMove && !disps.Contains(preSeg))
            {
                SVGPathSegMove movePathSeg = preSeg as SVGPathSegMove;
                movePathSeg.X = prePoint.X + localOffset.OffsetX;
                movePathSeg.Y = prePoint.Y + localOffset.OffsetY;

                PointF ctrlPoint = movePathSeg.GetRelativeNextControl(PathSegList);
                if (!ctrlPoint.IsEmpty)
                {
                    movePathSeg.SetRelativeNextControl(new PointF(
                        ctrlPoint.X + localOffset.OffsetX, ctrlPoint.Y + localOffset.OffsetY));
                }
                ctrlPoint = movePathSeg.GetRelativePreControl(PathSegList);
                if (!ctrlPoint.IsEmpty)
                {
                    movePathSeg.SetRelativePreControl(new PointF(
                        ctrlPoint.X + localOffset.OffsetX, ctrlPoint.Y + localOffset.OffsetY));
                }
                disps.Add(preSeg);
            }
        }

        /// <summary>
        /// Keeps the opposite control point in line with the moved one when the node is smooth.
        /// </summary>
        private PointF MirrorControlPoint(PointF anchor, PointF oldCtrl, PointF oppositeCtrl, PointF newCtrl)
        {
            bool isSmooth = controlPointInControlLine(oldCtrl, anchor, oppositeCtrl);
            if (isSmooth && (Control.ModifierKeys & Keys.Alt) != Keys.Alt)
            {
                float length = (float)Math.Sqrt(
                    Math.Pow(oppositeCtrl.X - anchor.X, 2) + Math.Pow(oppositeCtrl.Y - anchor.Y, 2));
                float baseLine = (float)Math.Sqrt(
                    Math.Pow(anchor.X - newCtrl.X, 2) + Math.Pow(anchor.Y - newCtrl.Y, 2));
                // A handle dropped on the anchor has no direction, so the opposite control is
                // kept.
                if (baseLine > 0)
                {
                    float xRatio = (anchor.X - newCtrl.X) / baseLine;
                    float retX = anchor.X + xRatio * length;
                    float yRatio = (anchor.Y - newCtrl.Y) / baseLine;
                    float retY = anchor.Y + yRatio * length;
                    return new PointF(retX, retY);
                }
            }
            return oppositeCtrl;
        }

        /// <summary>
        /// Gets the last segment of an open subpath, or null when the subpath is closed.
        /// </summary>
        private SVGPathSeg GetSubpathLastSeg(SVGPathSegMove moveSeg)
        {
            ISVGPathSeg seg = PathSegList.NextSibling(moveSeg);
            ISVGPathSeg lastSeg = null;
            while (seg != null && !(seg is SVGPathSegMove))
            {
                if (seg is SVGPathSegClosePath)
                {
                    lastSeg = null;
                    break;
                }
                lastSeg = seg;
                seg = PathSegList.NextSibling(seg);
            }
            return lastSeg as SVGPathSeg;
        }

        /// <summary>
        /// Draws a neighbouring segment with one of its end points moved.
        /// </summary>
        /// <param name="seg">neighbouring segment</param>
        /// <param name="isNext">true if the start point is moved, false if the end point is moved</param>
        /// <param name="point">moved point</param>
        private void DrawAdjacentSegment(SVGPathSeg seg, bool isNext, PointF point)
        {
            SVGPathSeg preSeg = PathSegList.PreviousSibling(seg) as SVGPathSeg;
            if (isNext && preSeg == null)
                return;
            PointF prePoint = preSeg != null ? preSeg.GetLastPoint(PathSegList) : PointF.Empty;
            // The other end is unchanged, and only the moved end uses point.
            if (seg is SVGPathSegLine)
            {
                primaryPath.StartFigure();
                if (isNext)
                    primaryPath.AddLine(point, seg.GetLastPoint(PathSegList));
                else
                    primaryPath.AddLine(prePoint, point);
                return;
            }
            if (seg is SVGPathSegCurve)
            {
                SVGPathSegCurve curve = seg as SVGPathSegCurve;
                PointF endPoint = curve.GetLastPoint(PathSegList);
                PointF firstCtrl = curve.GetFirstControl(PathSegList);
                PointF secondCtrl = curve.GetSecondControl(PathSegList);
                primaryPath.StartFigure();
                if (isNext)
                    primaryPath.AddBezier(point, firstCtrl, secondCtrl, endPoint);
                else
                    primaryPath.AddBezier(prePoint, firstCtrl, secondCtrl, point);
                return;
            }
            if (seg is SVGPathSegClosePath)
            {
                primaryPath.StartFigure();
                if (isNext)
                    primaryPath.AddLine(point, seg.GetLastPoint(PathSegList));
                else
                    primaryPath.AddLine(prePoint, point);
                return;
            }
            if (seg is SVGPathSegArc)
            {
                SVGPathSegArc arc = seg as SVGPathSegArc;
                PointF fromPoint = point;
                PointF toPoint = arc.GetLastPoint(PathSegList);
                if (!isNext)
                {
                    fromPoint = prePoint;
                    toPoint = point;
                }
                float x1 = 0;
                float y1 = 0;
                float width = 0;
                float height = 0;
                float startAngle = 0;
                float sweepAngle = 0;
                SVGPathSegArc.CalcuteArc(ref x1, ref y1, ref width, ref height, ref startAngle, ref sweepAngle,
                    fromPoint, toPoint, arc.R1, arc.R2, arc.Angle, arc.LargeArcFlag, arc.SweepFlag);
                using (GraphicsPath arcPath = new GraphicsPath())
                {
                    arcPath.StartFigure();
                    arcPath.AddArc(x1, y1, width, height, startAngle, sweepAngle);
                    float x0 = x1 + width / 2;
                    float y0 = y1 + height / 2;
                    using (Matrix matrix = new Matrix())
                    {
                        matrix.Translate(-x0, -y0);
                        arcPath.Transform(matrix);

                        matrix.Reset(); matrix.Rotate(arc.Angle); arcPath.Transform(matrix);

                        matrix.Reset(); matrix.Translate(x0, y0); arcPath.Transform(matrix);
                    }
                    if (arcPath.PointCount > 1)
                    {
                        primaryPath.StartFigure();
                        primaryPath.AddPath(arcPath, false);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces a segment by an absolute one that ends at the given point.
        /// </summary>
        private void ResetPathSegCtrl(SVGPathSeg seg, PointF point)
        {
            int index = PathSegList.IndexOf(seg);
            if (seg is SVGPathSegLine)
            {
                SVGPathSegLine lineSeg = new SVGPathSegLinetoAbs(point.X, point.Y);
                PathSegList.ReplaceItem(lineSeg, index);
            }
            else if (seg is SVGPathSegCurve)
            {
                SVGPathSegCurve curve = seg as SVGPathSegCurve;
                PointF firstCtrl = curve.GetFirstControl(PathSegList);
                PointF secondCtrl = curve.GetSecondControl(PathSegList);
                SVGPathSeg newSeg = new SVGPathSegCurvetoCubicAbs(point.X, point.Y, firstCtrl.X, firstCtrl.Y, secondCtrl.X, secondCtrl.Y);
                PathSegList.ReplaceItem(newSeg, index);
            }
            else if (seg is SVGPathSegClosePath)
            {
                return;
            }
            else if (seg is SVGPathSegArc)
            {
                SVGPathSegArc arc = seg as SVGPathSegArc;
                SVGPathSegArc newArc = new SVGPathSegArcAbs(point.X, point.Y, arc.R1, arc.R2, arc.Angle, arc.LargeArcFlag, arc.SweepFlag);
                PathSegList.ReplaceItem(newArc, index);
            }
            else if (seg is SVGPathSegMove)
            {
                SVGPathSegMove moveSeg = new SVGPathSegMovetoAbs(point.X, point.Y);
                PathSegList.ReplaceItem(moveSeg, index);
            }
        }

        internal override void ResetState()
        {
            // Forces the next paint to reload the list from the element.
            LastDocumentVersion = -1;
        }

        public override bool ProcessDialogKey(Keys keyData)
        {
            if (EditedElement != null && PathSegList != null)
            {
                // Ctrl+A selects every segment, which means every node.
                if (keyData == (Keys.A | Keys.Control))
                {
                    SelectedItems.Clear();
                    for (int i = 0; i < PathSegList.NumberOfItems; i++)
                    {
                        SelectedItems.Add(PathSegList.GetItem(i));
                    }
                    canvas.Invalidate();
                    return true;
                }
                if (keyData == Keys.Escape)
                {
                    SelectedItems.Clear();
                    canvas.Invalidate();
                    return true;
                }
                if (keyData == Keys.Delete && EditedElement != null)
                {
                    // Removes nodes one by one in selection order. Each removal reshapes its
                    // neighbours.
                    foreach (SVGPathSeg seg in SelectedItems)
                    {
                        RemovePathSeg(seg);
                    }
                    PathGP = PathSegList.GetGDIPath();
                    if (EditedElement is SVGPathElement)
                        appendPathElementD();
                    SelectedItems.Clear();
                    canvas.Invalidate();
                    return true;
                }
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Removes a node from the path and returns the segment that takes its place.
        /// </summary>
        private SVGPathSeg RemovePathSeg(SVGPathSeg pathSeg)
        {
            SVGPathSeg removeSeg = pathSeg;
            SVGPathSeg preSeg = null;
            SVGPathSeg nextSeg = null;
            SVGPathSeg result = null;
            if (!(removeSeg is SVGPathSegClosePath))
            {
                preSeg = (SVGPathSeg)PathSegList.PreviousSibling(removeSeg);
                PointF preNextCtrl = PointF.Empty;
                PointF prePreCtrl = PointF.Empty;
                if (preSeg != null)
                {
                    preNextCtrl = preSeg.GetRelativeNextControl(PathSegList);
                    prePreCtrl = preSeg.GetRelativePreControl(PathSegList);
                }
                nextSeg = (SVGPathSeg)PathSegList.NextSibling(removeSeg);
                int index = PathSegList.IndexOf(removeSeg);
                // Without its start node, the subpath begins at the next node (unless that node
                // is selected to go as well).
                if (removeSeg is SVGPathSegMove && nextSeg != null && !SelectedItems.Contains(nextSeg))
                {
                    PointF newStart = nextSeg.GetLastPoint(PathSegList);
                    nextSeg = new SVGPathSegMovetoAbs(newStart.X, newStart.Y);
                    PathSegList.ReplaceItem(nextSeg, index + 1);
                }
                PathSegList.RemoveItem(index);
                if (nextSeg is SVGPathSegCurve && preSeg != null)
                {
                    SVGPathSegCurve nextCurve = (SVGPathSegCurve)nextSeg;
                    PointF lastPoint = nextCurve.GetLastPoint(PathSegList);
                    PointF secondCtrl = nextCurve.GetSecondControl(PathSegList);
                    nextSeg = (SVGPathSeg)PathSegList.NextSibling(nextSeg);
                    // Only the move and the close would be left, so the curve and the close are
                    // removed and the move keeps its handles.
                    if (nextSeg is SVGPathSegClosePath && preSeg is SVGPathSegMove)
                    {
                        PathSegList.RemoveItem(PathSegList.IndexOf(nextCurve));
                        result = preSeg;
                        ((SVGPathSegMove)preSeg).SetRelativeNextControl(preNextCtrl);
                        ((SVGPathSegMove)preSeg).SetRelativePreControl(prePreCtrl);
                        index = PathSegList.IndexOf(nextSeg);
                        if (index >= 0)
                            PathSegList.RemoveItem(index);
                    }
                    else
                    {
                        if (preNextCtrl.IsEmpty)
                            preNextCtrl = preSeg.GetLastPoint(PathSegList);
                        SVGPathSegCurve newCurve = new SVGPathSegCurvetoCubicAbs(lastPoint.X, lastPoint.Y,
                            preNextCtrl.X, preNextCtrl.Y, secondCtrl.X, secondCtrl.Y);
                        PathSegList.ReplaceItem(newCurve, PathSegList.IndexOf(nextCurve));
                        result = newCurve;
                    }
                }
            }
            else
            {
                // The node of a close path is the start of its subpath.
                SVGPathSeg closeSeg = removeSeg;
                SVGPathSegMove startSeg = PathSegList.GetRelativeStartPathSeg(removeSeg);
                preSeg = (SVGPathSeg)PathSegList.PreviousSibling(removeSeg);
                if (preSeg != null)
                {
                    removeSeg = preSeg;
                    preSeg = (SVGPathSeg)PathSegList.PreviousSibling(removeSeg);
                }
                if (startSeg != null)
                {
                    nextSeg = startSeg;
                    PointF startPoint = nextSeg.GetLastPoint(PathSegList);
                    PointF endPoint = removeSeg.GetLastPoint(PathSegList);
                    // When the last drawn node coincides with the start, it goes with the start;
                    // otherwise the start alone goes. The subpath then begins at the next node.
                    if (Math.Abs(startPoint.X - endPoint.X) < 1 && Math.Abs(startPoint.Y - endPoint.Y) < 1)
                    {
                        nextSeg = (SVGPathSeg)PathSegList.NextSibling(startSeg);
                        PointF preCtrl = PointF.Empty;
                        if (preSeg != null)
                            preCtrl = preSeg.GetRelativeNextControl(PathSegList);
                        PointF newStart = nextSeg.GetLastPoint(PathSegList);
                        PointF newPreCtrl = nextSeg.GetRelativePreControl(PathSegList);
                        int index = PathSegList.IndexOf(startSeg);
                        SVGPathSegMove newMove = new SVGPathSegMovetoAbs(newStart.X, newStart.Y);
                        PathSegList.ReplaceItem(newMove, index);
                        index = PathSegList.IndexOf(nextSeg);
                        PathSegList.RemoveItem(index);
                        index = PathSegList.IndexOf(removeSeg);
                        preSeg = (SVGPathSeg)PathSegList.PreviousSibling(removeSeg);
                        PointF nextCtrl = nextSeg.GetRelativeNextControl(PathSegList);
                        // More than the new start remains: the segment before the close is rebuilt
                        // to end at the new start.
                        if (preSeg != newMove)
                        {
                            SVGPathSeg newCurve = new SVGPathSegCurvetoCubicAbs(newStart.X, newStart.Y,
                                preCtrl.X, preCtrl.Y, newPreCtrl.X, newPreCtrl.Y);
                            PathSegList.ReplaceItem(newCurve, index);
                            newCurve.SetRelativeNextControl(nextCtrl);
                            result = newCurve;
                        }
                        else
                        {
                            // Only the move would remain, so the last segment and the close are
                            // removed.
                            PathSegList.RemoveItem(index);
                            index = PathSegList.IndexOf(closeSeg);
                            if (index >= 0)
                                PathSegList.RemoveItem(index);
                            result = newMove;
                        }
                        newMove.SetRelativeNextControl(nextCtrl);
                        newMove.SetRelativePreControl(newPreCtrl);
                    }
                    else
                        result = RemovePathSeg(startSeg);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a new path element from the selected segments.
        /// </summary>
        internal SVGPathElement BuildPathElement()
        {
            if (SelectedItems != null)
            {
                SVGPathElement element = EditedElement.OwnerDocument.CreateElement(StringTable.GetLiteral(906)) as SVGPathElement;
                ArrayList indexes = new ArrayList();
                foreach (SVGPathSeg seg in SelectedItems)
                {
                    indexes.Add(PathSegList.IndexOf(seg));
                }
                SVGPathSeg[] segs = new SVGPathSeg[SelectedItems.Count];
                SelectedItems.CopyTo(segs, 0);
                int[] keys = new int[indexes.Count];
                indexes.CopyTo(keys);
                Array.Sort<int, SVGPathSeg>(keys, segs);
                string pathString = String.Empty;
                for (int i = 0; i < segs.Length; i++)
                {
                    SVGPathSeg seg = segs[i];
                    if (i == 0 && !(seg is SVGPathSegMove))
                    {
                        PointF start = PathSegList.PreviousSibling(seg).GetLastPoint(PathSegList);
                        pathString += String.Format(CultureInfo.InvariantCulture, StringTable.GetLiteral(23780), start.X, start.Y);
                    }
                    pathString += seg.ToString();
                }
                element.SetAttribute(StringTable.GetLiteral(2912), pathString);
                return element;
            }
            return null;
        }
    }
}
