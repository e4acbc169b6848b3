using Resources2;

namespace EldaLix.SVG.BasicShapes
{
    /// <summary>
    /// Names of the attributes that dropped symbols and connections carry. The connection
    /// attributes are the ones the connection tool writes, so connections made by drag and drop
    /// and connections drawn with the tool read the same.
    /// </summary>
    public static class EldaLixAttributes
    {
        /// <summary>
        /// The id attribute.
        /// </summary>
        public const string IDAttribute = "id";

        /// <summary>
        /// The local name of the xlink reference a use element gets (in the xlink namespace).
        /// </summary>
        public const string XLinkNamespace = "href";

        /// <summary>
        /// How a dropped symbol is added (<see cref="SymbolAppendMode"/>, by name).
        /// </summary>
        public const string SymbolAppendModeAttribute = "symbol-append-mode";

        /// <summary>
        /// The offset a symbol carries over to the element created from it.
        /// </summary>
        public const string SymbolOffsetAttribute = "symbol-offset";

        /// <summary>
        /// The x position of the connection point of a symbol.
        /// </summary>
        public const string SymbolConnectionXAttribute = "connection-x";

        /// <summary>
        /// The y position of the connection point of a symbol.
        /// </summary>
        public const string SymbolConnectionYAttribute = "connection-y";

        /// <summary>
        /// A grouping attribute of the symbol library; not copied onto the dropped element.
        /// </summary>
        public const string AP3GROUP = "ap3group";

        /// <summary>
        /// A grouping attribute of the symbol library; not copied onto the dropped element.
        /// </summary>
        public const string APFGROUP = "apfgroup";

        /// <summary>
        /// The library id of a symbol; not copied onto the dropped element.
        /// </summary>
        public const string APSymbolID = "apsymbolid";

        /// <summary>
        /// The reference of a connection to the element at its start.
        /// </summary>
        public static readonly string SourceObjectIDAttribute = StringTable.GetLiteral(1722);

        /// <summary>
        /// The reference of a connection to the element at its end.
        /// </summary>
        public static readonly string TargetObjectIDAttribute = StringTable.GetLiteral(1794);

        /// <summary>
        /// Put between the element id and the connection point index in a connection reference.
        /// </summary>
        public static readonly string SPECIFIC_CONNECTOR_CONNECTOR_POINT_DESIGNATOR = StringTable.GetLiteral(2512);

        /// <summary>
        /// The x coordinate of the start of a connection.
        /// </summary>
        public static readonly string x1Attribute = StringTable.GetLiteral(2298);

        /// <summary>
        /// The y coordinate of the start of a connection.
        /// </summary>
        public static readonly string y1Attribute = StringTable.GetLiteral(2306);

        /// <summary>
        /// The x coordinate of the end of a connection.
        /// </summary>
        public static readonly string x2Attribute = StringTable.GetLiteral(2314);

        /// <summary>
        /// The y coordinate of the end of a connection.
        /// </summary>
        public static readonly string y2Attribute = StringTable.GetLiteral(2322);
    }
}
