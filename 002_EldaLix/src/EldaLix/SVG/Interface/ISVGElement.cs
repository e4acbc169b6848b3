namespace EldaLix.SVG.Interface
{
    /// <summary>
    /// An element of an SVG document as the attribute value types see it. Lengths given in
    /// percent are resolved against the viewport of the element they belong to.
    /// </summary>
    public interface ISVGElement
    {
        /// <summary>
        /// The nearest enclosing element that establishes a viewport (an svg element), or null for
        /// the outermost svg element and for an element outside any svg element.
        /// </summary>
        ISVGElement ViewPortElement { get; }
    }
}
