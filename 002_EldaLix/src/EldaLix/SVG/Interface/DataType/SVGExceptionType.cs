namespace EldaLix.SVG.Interface.DataType
{
    /// <summary>
    /// What went wrong, with the exception codes of the SVG DOM.
    /// </summary>
    public enum SVGExceptionType
    {
        /// <summary>
        /// An object of the wrong type was given, for example an item a list does not accept.
        /// </summary>
        SVG_WRONG_TYPE_ERR = 0,

        /// <summary>
        /// A value is not valid, for example text that is not a number or a length.
        /// </summary>
        SVG_INVALID_VALUE_ERR = 1
    }
}
