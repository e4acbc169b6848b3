using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using Drawing;
using EldaLix.SVG.Document;
using EldaLix.SVG.Interface;

namespace EldaLix.SVG.DocumentStructure
{
    /// <summary>
    /// The g element: a group of elements drawn with the group's transform and style. The svg
    /// element derives from it.
    /// </summary>
    public class SVGGElement : SVGTransformableElement, IPathProvider, ContainerElement
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "g";

        /// <summary>
        /// Set when the group's outline must be built again before its next use.
        /// </summary>
        internal bool m_rebuildaltGraphicspath;

        private GraphicsPath outline;

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        internal SVGGElement(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
            m_rebuildaltGraphicspath = true;
        }

        /// <summary>
        /// The outlines of the children, each moved by its own transform, in the group's
        /// coordinates.
        /// </summary>
        public GraphicsPath GPath
        {
            get { return getAdaptedGraphicsPath(); }
        }

        /// <summary>
        /// The outlines of the children, each moved by its own transform, in the group's
        /// coordinates. The path is built again after any child changed.
        /// </summary>
        public GraphicsPath getAdaptedGraphicsPath()
        {
            if (outline != null && !m_rebuildaltGraphicspath)
            {
                return outline;
            }
            outline = GetChildOutlines();
            m_rebuildaltGraphicspath = false;
            return outline;
        }

        /// <summary>
        /// Marks the outline for rebuilding; called by the document when the group or a
        /// descendant changed.
        /// </summary>
        internal override void SetSVGAttribute(string attributeName, string attributeValue)
        {
            m_rebuildaltGraphicspath = true;
            base.SetSVGAttribute(attributeName, attributeValue);
        }

        /// <summary>
        /// Whether the element may be placed in the group: any element but an svg root.
        /// </summary>
        public bool ValidChild(SVGElement element)
        {
            return element != null && element != this && !(element is SVGSVGElement);
        }

        /// <summary>
        /// The bounding box of a path.
        /// </summary>
        public static RectangleF ComputeGPathBoundingBox(GraphicsPath path)
        {
            if (path == null || path.PointCount == 0)
            {
                return RectangleF.Empty;
            }
            return path.GetBounds();
        }
    }
}
