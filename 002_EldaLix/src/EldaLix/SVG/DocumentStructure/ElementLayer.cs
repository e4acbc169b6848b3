namespace EldaLix.SVG.DocumentStructure
{
    /// <summary>
    /// Where <see cref="EldaLix.Forms.VectorControl.UpdateElementsLayer"/> moves the selection in
    /// the stacking order of its parent.
    /// </summary>
    public enum ElementLayer
    {
        /// <summary>
        /// To the top, above every sibling.
        /// </summary>
        Top,
        /// <summary>
        /// To the bottom, below every sibling.
        /// </summary>
        Bottom,
        /// <summary>
        /// One step up, above the next sibling.
        /// </summary>
        Up,
        /// <summary>
        /// One step down, below the previous sibling.
        /// </summary>
        Down
    }
}
