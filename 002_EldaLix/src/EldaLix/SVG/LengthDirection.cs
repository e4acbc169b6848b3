namespace EldaLix.SVG
{
    /// <summary>
    /// Which size of the viewport a percentage length refers to.
    /// </summary>
    public enum LengthDirection
    {
        /// <summary>
        /// Horizontal lengths (x, width): a percentage of the viewport width.
        /// </summary>
        Hori = 0,

        /// <summary>
        /// Vertical lengths (y, height): a percentage of the viewport height.
        /// </summary>
        Vect = 1,

        /// <summary>
        /// Lengths in no single direction (stroke widths, dashes, font sizes): a percentage of the
        /// viewport diagonal divided by the square root of 2.
        /// </summary>
        Viewport = 2
    }
}
