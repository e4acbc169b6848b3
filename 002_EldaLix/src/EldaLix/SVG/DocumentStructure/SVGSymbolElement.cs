using System.Drawing.Drawing2D;
using EldaLix.SVG.BasicShapes;
using EldaLix.SVG.Document;

namespace EldaLix.SVG.DocumentStructure
{
    /// <summary>
    /// The symbol element: a template that is drawn only where a use element names it, or
    /// copied where it is dropped on the canvas.
    /// </summary>
    public class SVGSymbolElement : SVGElement, IPathElement
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "symbol";

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        public SVGSymbolElement(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        /// <summary>
        /// The outlines of the symbol's drawn children, each moved by its own transform.
        /// </summary>
        public GraphicsPath GPath
        {
            get { return GetChildOutlines(); }
        }
    }
}
