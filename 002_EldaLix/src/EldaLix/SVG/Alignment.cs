namespace EldaLix.SVG
{
    /// <summary>
    /// Horizontal alignment of the text in a text block.
    /// </summary>
    public enum Alignment
    {
        /// <summary>
        /// Aligned to the left edge.
        /// </summary>
        Left,
        /// <summary>
        /// Centred.
        /// </summary>
        Center,
        /// <summary>
        /// Aligned to the right edge.
        /// </summary>
        Right
    }
}
