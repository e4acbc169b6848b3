namespace EldaLix.SVG.Interface
{
    /// <summary>
    /// A point in user units.
    /// </summary>
    public interface ISVGPoint
    {
        /// <summary>
        /// Horizontal coordinate.
        /// </summary>
        float X { get; }

        /// <summary>
        /// Vertical coordinate.
        /// </summary>
        float Y { get; }
    }
}
