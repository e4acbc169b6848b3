using EldaLix.SVG.BasicShapes;

namespace EldaLix.SVG.Interface.DataType
{
    /// <summary>
    /// Names and text pieces the control's edit commands (ungroup, copy, paste) use.
    /// </summary>
    public static class SVGConstants
    {
        /// <summary>
        /// The id attribute.
        /// </summary>
        public const string AttId = "id";

        /// <summary>
        /// The transform attribute.
        /// </summary>
        public const string AttTransform = "transform";

        /// <summary>
        /// The definitions element.
        /// </summary>
        public const string TagDefs = "defs";

        /// <summary>
        /// The connection element; the same name the document creates an SVGConnectionElement
        /// for.
        /// </summary>
        public const string TagConnector = SVGConnectionElement.DefaultName;

        /// <summary>
        /// The reference of a connection to the element at its start.
        /// </summary>
        public static readonly string AttConnectorFrom = EldaLixAttributes.SourceObjectIDAttribute;

        /// <summary>
        /// The reference of a connection to the element at its end.
        /// </summary>
        public static readonly string AttConnectorTo = EldaLixAttributes.TargetObjectIDAttribute;

        /// <summary>
        /// The x coordinate of the start of a connection.
        /// </summary>
        public static readonly string AttX1 = EldaLixAttributes.x1Attribute;

        /// <summary>
        /// The y coordinate of the start of a connection.
        /// </summary>
        public static readonly string AttY1 = EldaLixAttributes.y1Attribute;

        /// <summary>
        /// The x coordinate of the end of a connection.
        /// </summary>
        public static readonly string AttX2 = EldaLixAttributes.x2Attribute;

        /// <summary>
        /// The y coordinate of the end of a connection.
        /// </summary>
        public static readonly string AttY2 = EldaLixAttributes.y2Attribute;

        /// <summary>
        /// The whitespace put between elements moved out of a group.
        /// </summary>
        public const string STR_LINE_BREAK = "\n";

        /// <summary>
        /// Ends the id part of a connection reference.
        /// </summary>
        public const char STR_SINGLE_QUOTE = '\'';

        /// <summary>
        /// The XPath text before an id, to find the element with that id.
        /// </summary>
        public const string STR_ELEMENT_BY_ID_BEFORE = "//*[@" + AttId + "='";

        /// <summary>
        /// The XPath text after an id, to find the element with that id.
        /// </summary>
        public const string STR_ELEMENT_BY_ID_AFTER = "']";

        /// <summary>
        /// The XML declaration put before pasted text.
        /// </summary>
        public const string STR_XML_INTRO = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";

        /// <summary>
        /// The warning shown when ungrouping is asked for without exactly one group selected.
        /// </summary>
        public const string UserSelectOnlyOneGroup = "Select exactly one group to ungroup.";
    }
}
