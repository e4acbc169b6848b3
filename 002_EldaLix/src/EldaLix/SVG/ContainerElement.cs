namespace EldaLix.SVG
{
    /// <summary>
    /// An element that holds child elements, such as a group or the svg root.
    /// </summary>
    public interface ContainerElement
    {
        /// <summary>
        /// The element children of the container.
        /// </summary>
        SVGElementCollection ChildElements { get; }

        /// <summary>
        /// Whether the element may be a child of this container.
        /// </summary>
        bool ValidChild(SVGElement element);
    }
}
