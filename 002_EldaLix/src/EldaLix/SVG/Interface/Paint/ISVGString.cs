namespace EldaLix.SVG.Interface.Paint
{
    /// <summary>
    /// A text attribute value.
    /// </summary>
    public interface ISVGString
    {
        /// <summary>
        /// The text.
        /// </summary>
        string Value { get; }
    }
}
