namespace EditModes
{
    /// <summary>
    /// What a node, path or points editing tool is doing: the state it is in between presses, and
    /// the edit a drag carries out.
    /// </summary>
    public enum EditMode
    {
        /// <summary>
        /// No edit.
        /// </summary>
        None,

        /// <summary>
        /// The pointer is over nothing editable; the tool waits.
        /// </summary>
        Idle,

        /// <summary>
        /// The tool refuses edits, for example on a protected element.
        /// </summary>
        Locked,

        /// <summary>
        /// Selecting: a press picks an element or a node.
        /// </summary>
        SELECT,

        /// <summary>
        /// The pointer is on the element outline: a drag moves the whole element.
        /// </summary>
        MOVE,

        /// <summary>
        /// A drag copies the element.
        /// </summary>
        COPY,

        /// <summary>
        /// The pointer is on a handle: a drag reshapes the element.
        /// </summary>
        RESHAPE,

        /// <summary>
        /// Drawing a new path: each press adds a node.
        /// </summary>
        Draw,

        /// <summary>
        /// Drawing a freehand stroke.
        /// </summary>
        Sketch,

        /// <summary>
        /// A rubber band selects the nodes inside it.
        /// </summary>
        Marquee,

        /// <summary>
        /// The pointer is on a node: a press selects it and a drag moves the selected nodes.
        /// </summary>
        SelectNodes,

        /// <summary>
        /// A drag moves a control handle of a curve.
        /// </summary>
        MoveHandle,

        /// <summary>
        /// A drag moves the end node of an open sub-path.
        /// </summary>
        MoveEndNode,

        /// <summary>
        /// A press on the first node closes the sub-path.
        /// </summary>
        CloseSubpath,

        /// <summary>
        /// A press turns a node between corner and smooth.
        /// </summary>
        ConvertNode,

        /// <summary>
        /// A press removes a node.
        /// </summary>
        DeleteNode,

        /// <summary>
        /// A press adds a node on a segment.
        /// </summary>
        InsertNode,

        /// <summary>
        /// A drag bends a segment into a curve.
        /// </summary>
        BendSegment,

        /// <summary>
        /// A drag moves a whole segment.
        /// </summary>
        SegmentDrag,

        /// <summary>
        /// A press adds a point to a new polygon or polyline.
        /// </summary>
        PointCreation,

        /// <summary>
        /// A press selects a point of a polygon or polyline.
        /// </summary>
        PointSelect,

        /// <summary>
        /// A drag moves a point of a polygon or polyline.
        /// </summary>
        PointDrag,

        /// <summary>
        /// A press inserts a point on a polygon or polyline edge.
        /// </summary>
        PointInsert,

        /// <summary>
        /// A press removes a point of a polygon or polyline.
        /// </summary>
        PointRemove
    }
}
