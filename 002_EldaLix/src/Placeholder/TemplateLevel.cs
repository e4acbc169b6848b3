namespace Placeholder
{
    /// <summary>
    /// Nesting level of a parsed style sheet item.
    /// </summary>
    internal enum TemplateLevel : byte
    {
        /// <summary>
        /// The item stands on its own line of the sheet.
        /// </summary>
        Line
    }
}
