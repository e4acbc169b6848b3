namespace EldaLix.SVG
{
    /// <summary>
    /// Vertical alignment of the text in a text block.
    /// </summary>
    public enum VerticalAlignment
    {
        /// <summary>
        /// Aligned to the top edge.
        /// </summary>
        Top,
        /// <summary>
        /// Centred.
        /// </summary>
        Middle,
        /// <summary>
        /// Aligned to the bottom edge.
        /// </summary>
        Bottom
    }
}
