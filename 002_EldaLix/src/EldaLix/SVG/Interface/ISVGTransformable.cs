using EldaLix.SVG.DataType;

namespace EldaLix.SVG.Interface
{
    /// <summary>
    /// An element that carries a transform attribute.
    /// </summary>
    public interface ISVGTransformable
    {
        /// <summary>
        /// The element's transform attribute, parsed.
        /// </summary>
        SVGTransformList Transform { get; }
    }
}
