using System.Xml;
using EldaLix.SVG.Interface.Paths;

namespace EldaLix.SVG.Interface
{
    /// <summary>
    /// An element whose geometry is a path segment list parsed from its path data, such as the
    /// path element. The path edit tool works through this interface.
    /// </summary>
    public interface ISVGPathSegListElement
    {
        /// <summary>
        /// Document that owns the element; new elements built from its segments are created there.
        /// </summary>
        XmlDocument OwnerDocument { get; }

        /// <summary>
        /// Segments parsed from the element's path data.
        /// </summary>
        SVGPathSegList SVGPathSegList { get; }
    }
}
