namespace EldaLix.SVG.Interface.DataType
{
    /// <summary>
    /// The renderer of an svg element. It draws the element as a path renderer draws a group:
    /// the svg element has no shape of its own, so the render draws its children and then its
    /// text blocks, and registers the element with the pass.
    /// </summary>
    internal class ElementRenderer : global::SvgRendering.SvgPathRenderer
    {
        /// <summary>
        /// Creates the renderer of <paramref name="element"/>.
        /// </summary>
        internal ElementRenderer(global::EldaLix.SVG.DocumentStructure.SVGSVGElement element)
            : base(element)
        {
        }
    }
}
