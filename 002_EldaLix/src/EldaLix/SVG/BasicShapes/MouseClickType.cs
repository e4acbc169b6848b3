namespace EldaLix.SVG.BasicShapes
{
    /// <summary>
    /// The kind of click reported by <see cref="ElementClickEventArgs"/>.
    /// </summary>
    public enum MouseClickType
    {
        /// <summary>
        /// A single click.
        /// </summary>
        SingleClick,
        /// <summary>
        /// A double click.
        /// </summary>
        DoubleClick
    }
}
