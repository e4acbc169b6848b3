namespace EldaLix.SVG.BasicShapes
{
    /// <summary>
    /// The part of the selection frame under the pointer, which decides what a drag with the
    /// transform tool does.
    /// </summary>
    public enum HitArea
    {
        /// <summary>
        /// Nothing of the frame: a drag draws a rubber band.
        /// </summary>
        None,

        /// <summary>
        /// Inside the selection: a drag moves it.
        /// </summary>
        Translate,

        /// <summary>
        /// The top-left grip: scales about the bottom-right corner.
        /// </summary>
        ScaleTopLeft,

        /// <summary>
        /// The top-middle grip: scales vertically about the bottom edge.
        /// </summary>
        ScaleTopMiddle,

        /// <summary>
        /// The top-right grip: scales about the bottom-left corner.
        /// </summary>
        ScaleTopRight,

        /// <summary>
        /// The middle-left grip: scales horizontally about the right edge.
        /// </summary>
        ScaleMiddleLeft,

        /// <summary>
        /// The middle-right grip: scales horizontally about the left edge.
        /// </summary>
        ScaleMiddleRight,

        /// <summary>
        /// The bottom-left grip: scales about the top-right corner.
        /// </summary>
        ScaleBottomLeft,

        /// <summary>
        /// The bottom-middle grip: scales vertically about the top edge.
        /// </summary>
        ScaleBottomMiddle,

        /// <summary>
        /// The bottom-right grip: scales about the top-left corner.
        /// </summary>
        ScaleBottomRight,

        /// <summary>
        /// The top edge: skews along x.
        /// </summary>
        SkewXTop,

        /// <summary>
        /// The bottom edge: skews along x.
        /// </summary>
        SkewXBottom,

        /// <summary>
        /// The left edge: skews along y.
        /// </summary>
        SkewYLeft,

        /// <summary>
        /// The right edge: skews along y.
        /// </summary>
        SkewYRight,

        /// <summary>
        /// A rotation grip: rotates about the rotation centre.
        /// </summary>
        Rotate,

        /// <summary>
        /// The rotation centre: a drag moves it.
        /// </summary>
        CenterPoint,

        /// <summary>
        /// The label position of the selected element: a drag moves the label.
        /// </summary>
        LabelPoint
    }
}
