namespace EldaLix.SVG.Document
{
    /// <summary>
    /// The edge or centre line on which the selected elements are lined up.
    /// </summary>
    public enum AlignElementsType
    {
        /// <summary>
        /// Bottom edges on the bottom edge of the selection.
        /// </summary>
        Bottom,

        /// <summary>
        /// Horizontal centres on the horizontal centre of the selection (elements move along x).
        /// </summary>
        HorizontalCenter,

        /// <summary>
        /// Left edges on the left edge of the selection.
        /// </summary>
        Left,

        /// <summary>
        /// Right edges on the right edge of the selection.
        /// </summary>
        Right,

        /// <summary>
        /// Top edges on the top edge of the selection.
        /// </summary>
        Top,

        /// <summary>
        /// Vertical centres on the vertical centre of the selection (elements move along y).
        /// </summary>
        VerticalCenter
    }
}
