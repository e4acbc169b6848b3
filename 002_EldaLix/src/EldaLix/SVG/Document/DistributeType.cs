namespace EldaLix.SVG.Document
{
    /// <summary>
    /// The edge or centre line that is spaced evenly when the selected elements are distributed.
    /// </summary>
    public enum DistributeType
    {
        /// <summary>
        /// Bottom edges are spaced evenly (elements move along y).
        /// </summary>
        Bottom,

        /// <summary>
        /// Horizontal centres are spaced evenly (elements move along x).
        /// </summary>
        HorizontalCenter,

        /// <summary>
        /// Left edges are spaced evenly (elements move along x).
        /// </summary>
        Left,

        /// <summary>
        /// Right edges are spaced evenly (elements move along x).
        /// </summary>
        Right,

        /// <summary>
        /// Top edges are spaced evenly (elements move along y).
        /// </summary>
        Top,

        /// <summary>
        /// Vertical centres are spaced evenly (elements move along y).
        /// </summary>
        VerticalCenter
    }
}
