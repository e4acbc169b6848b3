namespace Stubs.Placeholder
{
    /// <summary>
    /// Unit of an angle value, with the angle unit codes of the SVG DOM.
    /// </summary>
    public enum AngleUnit
    {
        /// <summary>
        /// A number without a unit, read as degrees.
        /// </summary>
        Unspecified = 1,

        /// <summary>
        /// Degrees ("deg").
        /// </summary>
        Deg = 2,

        /// <summary>
        /// Radians ("rad").
        /// </summary>
        Rad = 3,

        /// <summary>
        /// Grads ("grad"), 400 to the full turn.
        /// </summary>
        Grad = 4
    }
}
