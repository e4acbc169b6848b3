namespace EldaLix.SVG.Interface.DataType
{
    /// <summary>
    /// A colour given by its red, green and blue parts.
    /// </summary>
    public interface IRgbColor
    {
        /// <summary>
        /// Red part, 0 to 255.
        /// </summary>
        short R { get; }

        /// <summary>
        /// Green part, 0 to 255.
        /// </summary>
        short G { get; }

        /// <summary>
        /// Blue part, 0 to 255.
        /// </summary>
        short B { get; }
    }
}
