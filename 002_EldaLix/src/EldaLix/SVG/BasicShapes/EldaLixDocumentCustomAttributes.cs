namespace EldaLix.SVG.BasicShapes
{
    /// <summary>
    /// Names of the attributes the document searches for dropped symbols.
    /// </summary>
    public static class EldaLixDocumentCustomAttributes
    {
        /// <summary>
        /// The attribute a symbol already imported into the definitions is found by: its id.
        /// </summary>
        public const string SymbolIDAttribute = EldaLixAttributes.IDAttribute;
    }
}
