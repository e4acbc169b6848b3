namespace EldaLix.Forms.Adorners
{
    /// <summary>
    /// Unit of an SVG length as written in the attribute, with the unit type codes of the SVG
    /// DOM.
    /// </summary>
    public enum LengthType
    {
        /// <summary>
        /// The text is not a valid length.
        /// </summary>
        SVG_LENGTHTYPE_UNKNOWN = 0,

        /// <summary>
        /// A plain number, in user units.
        /// </summary>
        SVG_LENGTHTYPE_NUMBER = 1,

        /// <summary>
        /// A percentage of the viewport ("%").
        /// </summary>
        SVG_LENGTHTYPE_PERCENTAGE = 2,

        /// <summary>
        /// Multiples of the font size ("em").
        /// </summary>
        SVG_LENGTHTYPE_EMS = 3,

        /// <summary>
        /// Multiples of the x-height ("ex").
        /// </summary>
        SVG_LENGTHTYPE_EXS = 4,

        /// <summary>
        /// Pixels ("px"), the same as user units.
        /// </summary>
        SVG_LENGTHTYPE_PX = 5,

        /// <summary>
        /// Centimeters ("cm").
        /// </summary>
        SVG_LENGTHTYPE_CM = 6,

        /// <summary>
        /// Millimeters ("mm").
        /// </summary>
        SVG_LENGTHTYPE_MM = 7,

        /// <summary>
        /// Inches ("in").
        /// </summary>
        SVG_LENGTHTYPE_IN = 8,

        /// <summary>
        /// Points ("pt").
        /// </summary>
        SVG_LENGTHTYPE_PT = 9,

        /// <summary>
        /// Picas ("pc"), 12 points each.
        /// </summary>
        SVG_LENGTHTYPE_PC = 10
    }
}
