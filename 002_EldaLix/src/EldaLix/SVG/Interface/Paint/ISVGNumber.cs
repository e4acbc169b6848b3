namespace EldaLix.SVG.Interface.Paint
{
    /// <summary>
    /// A number attribute value.
    /// </summary>
    public interface ISVGNumber
    {
        /// <summary>
        /// The number.
        /// </summary>
        float Value { get; }
    }
}
