namespace EldaLix.SVG.Document
{
    /// <summary>
    /// Which extent of the selected elements is made equal to that of the reference element.
    /// </summary>
    public enum ElementSizeAdjustment
    {
        /// <summary>
        /// Only the height is matched; the width is kept.
        /// </summary>
        Height,

        /// <summary>
        /// Only the width is matched; the height is kept.
        /// </summary>
        Width
    }
}
