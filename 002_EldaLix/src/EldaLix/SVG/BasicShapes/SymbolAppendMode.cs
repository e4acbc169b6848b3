namespace EldaLix.SVG.BasicShapes
{
    /// <summary>
    /// How a dropped symbol is added to the document; read by name, ignoring case, from the
    /// symbol's <see cref="EldaLixAttributes.SymbolAppendModeAttribute"/>.
    /// </summary>
    public enum SymbolAppendMode
    {
        /// <summary>
        /// The symbol goes into the definitions once and the drop adds a use element that refers
        /// to it.
        /// </summary>
        UseRef,
        /// <summary>
        /// The symbol's content is copied into the drawing.
        /// </summary>
        DirectAppend
    }
}
