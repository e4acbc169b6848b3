namespace EldaLix.SVG.BasicShapes
{
    /// <summary>
    /// The part of the selection handles under the mouse.
    /// </summary>
    public enum HitArea
    {
        /// <summary>
        /// Nothing.
        /// </summary>
        None,
        /// <summary>
        /// The body of the selection, for moving.
        /// </summary>
        Translate,
        /// <summary>
        /// The rotation centre.
        /// </summary>
        CenterPoint,
        /// <summary>
        /// The label of a text block.
        /// </summary>
        LabelPoint,
        /// <summary>
        /// A rotation handle.
        /// </summary>
        Rotate,
        /// <summary>
        /// The top left scale handle.
        /// </summary>
        ScaleTopLeft,
        /// <summary>
        /// The top middle scale handle.
        /// </summary>
        ScaleTopMiddle,
        /// <summary>
        /// The top right scale handle.
        /// </summary>
        ScaleTopRight,
        /// <summary>
        /// The middle left scale handle.
        /// </summary>
        ScaleMiddleLeft,
        /// <summary>
        /// The middle right scale handle.
        /// </summary>
        ScaleMiddleRight,
        /// <summary>
        /// The bottom left scale handle.
        /// </summary>
        ScaleBottomLeft,
        /// <summary>
        /// The bottom middle scale handle.
        /// </summary>
        ScaleBottomMiddle,
        /// <summary>
        /// The bottom right scale handle.
        /// </summary>
        ScaleBottomRight,
        /// <summary>
        /// The skew handle on the top edge.
        /// </summary>
        SkewXTop,
        /// <summary>
        /// The skew handle on the bottom edge.
        /// </summary>
        SkewXBottom,
        /// <summary>
        /// The skew handle on the left edge.
        /// </summary>
        SkewYLeft,
        /// <summary>
        /// The skew handle on the right edge.
        /// </summary>
        SkewYRight
    }
}
