namespace EldaLix.SVG.BasicShapes
{
    /// <summary>
    /// Local names of SVG elements that the library creates itself.
    /// </summary>
    public static class SVGTypes
    {
        /// <summary>
        /// The group element, "g".
        /// </summary>
        public static string GroupElement
        {
            get
            {
                return "g";
            }
        }

        /// <summary>
        /// The element that shows a copy of a referenced element, "use".
        /// </summary>
        public static string UseElement
        {
            get
            {
                return "use";
            }
        }
    }
}
