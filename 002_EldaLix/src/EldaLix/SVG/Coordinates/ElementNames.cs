namespace EldaLix.SVG.Coordinates
{
    /// <summary>
    /// Element names the control creates.
    /// </summary>
    public static class ElementNames
    {
        /// <summary>
        /// The group element; the same name the document creates an SVGGElement for.
        /// </summary>
        public const string NAME_g = global::EldaLix.SVG.DocumentStructure.SVGGElement.DefaultName;
    }
}
