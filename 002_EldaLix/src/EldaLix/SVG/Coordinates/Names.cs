namespace EldaLix.SVG.Coordinates
{
    /// <summary>
    /// Names of the size attributes of an svg element.
    /// </summary>
    public static class Names
    {
        /// <summary>
        /// The width attribute.
        /// </summary>
        public const string NAME_WIDTH = "width";

        /// <summary>
        /// The height attribute.
        /// </summary>
        public const string NAME_HEIGHT = "height";
    }
}
