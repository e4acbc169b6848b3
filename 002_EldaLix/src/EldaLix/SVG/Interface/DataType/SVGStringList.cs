namespace EldaLix.SVG.Interface.DataType
{
    /// <summary>
    /// Splits list attribute values into their items.
    /// </summary>
    public static class SVGStringList
    {
        /// <summary>
        /// Splits the text at every separator character. Empty pieces are kept (two separators in
        /// a row give an empty item), so callers skip the blank ones themselves; null text gives
        /// no items.
        /// </summary>
        public static string[] ParseListStr(string listText, char[] separators)
        {
            if (listText == null)
            {
                return new string[0];
            }
            return listText.Split(separators);
        }
    }
}
