namespace EldaLix.SVG.Interface
{
    /// <summary>
    /// A rectangle in user units, such as a view box.
    /// </summary>
    public interface ISVGRect
    {
        /// <summary>
        /// Left edge.
        /// </summary>
        float X { get; }

        /// <summary>
        /// Top edge.
        /// </summary>
        float Y { get; }

        /// <summary>
        /// Width.
        /// </summary>
        float Width { get; }

        /// <summary>
        /// Height.
        /// </summary>
        float Height { get; }
    }
}
