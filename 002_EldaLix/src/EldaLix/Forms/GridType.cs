namespace EldaLix.Forms
{
    /// <summary>
    /// How the canvas grid is drawn.
    /// </summary>
    public enum GridType
    {
        /// <summary>
        /// Marks at the crossings of the grid lines.
        /// </summary>
        Line,
        /// <summary>
        /// Dotted grid lines.
        /// </summary>
        Normal
    }
}
