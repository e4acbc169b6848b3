namespace EldaLix.SVG.DocumentStructure
{
    /// <summary>
    /// The a element. The document builds it as a group, so only its tag is declared here.
    /// </summary>
    public static class SVGAElement
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "a";
    }
}
