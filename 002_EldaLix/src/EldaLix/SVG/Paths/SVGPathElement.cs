using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text;
using Drawing;
using EldaLix.SVG.BasicShapes;
using EldaLix.SVG.Document;
using EldaLix.SVG.Interface;
using EldaLix.SVG.Interface.Paths;

namespace EldaLix.SVG.Paths
{
    /// <summary>
    /// The path element: its geometry is the segment list of its d attribute.
    /// </summary>
    public class SVGPathElement : SVGTransformableElement, ISVGPathSegListElement, IPathProvider, IPathElement, ViewportElements.IViewportElement
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "path";

        private SVGPathSegList segments;
        private GraphicsPath path;

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        public SVGPathElement(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        internal override void SetSVGAttribute(string attributeName, string attributeValue)
        {
            if (attributeName == "d")
            {
                segments = null;
                path = null;
            }
            base.SetSVGAttribute(attributeName, attributeValue);
        }

        /// <summary>
        /// The segments of the d attribute.
        /// </summary>
        public SVGPathSegList PathSegList
        {
            get
            {
                if (segments == null)
                {
                    segments = new SVGPathSegList(GetAttribute("d"));
                }
                return segments;
            }
        }

        /// <summary>
        /// The segments of the d attribute.
        /// </summary>
        public SVGPathSegList PathData
        {
            get { return PathSegList; }
        }

        /// <summary>
        /// The segments of the d attribute.
        /// </summary>
        public SVGPathSegList SVGPathSegList
        {
            get { return PathSegList; }
        }

        /// <summary>
        /// The segments as a path in the element's own coordinates.
        /// </summary>
        public GraphicsPath GPath
        {
            get
            {
                if (path == null)
                {
                    path = PathSegList.GetGDIPath();
                }
                return path;
            }
        }

        /// <summary>
        /// The handles: the segments' anchor points.
        /// </summary>
        public override PointF[] GetAnchors()
        {
            return PathSegList.GetAnchors();
        }

        /// <summary>
        /// Moves the segments by a matrix. The d attribute is not written: the caller writes
        /// PathSegList.PathString when it wants the change kept.
        /// </summary>
        public void TransformSegments(Matrix matrix)
        {
            using (GraphicsPath transformed = (GraphicsPath)PathSegList.GetGDIPath().Clone())
            {
                transformed.Transform(matrix);
                segments = new SVGPathSegList(GetPathString(transformed));
                path = null;
            }
        }

        /// <summary>
        /// Moves the segments by a matrix; the caller writes the d attribute.
        /// </summary>
        public void TransformPath(Matrix matrix)
        {
            TransformSegments(matrix);
        }

        /// <summary>
        /// Path data that draws the given path: moves, lines, cubic curves and closes.
        /// </summary>
        public static string GetPathString(GraphicsPath graphicsPath)
        {
            StringBuilder builder = new StringBuilder();
            if (graphicsPath == null || graphicsPath.PointCount == 0)
            {
                return string.Empty;
            }
            PointF[] points = graphicsPath.PathPoints;
            byte[] types = graphicsPath.PathTypes;
            for (int i = 0; i < points.Length; i++)
            {
                int type = types[i] & (int)PathPointType.PathTypeMask;
                if (type == (int)PathPointType.Start)
                {
                    Append(builder, "M", points[i]);
                }
                else if (type == (int)PathPointType.Bezier && i + 2 < points.Length)
                {
                    Append(builder, "C", points[i]);
                    Append(builder, " ", points[i + 1]);
                    Append(builder, " ", points[i + 2]);
                    i += 2;
                }
                else
                {
                    Append(builder, "L", points[i]);
                }
                if ((types[i] & (int)PathPointType.CloseSubpath) != 0)
                {
                    builder.Append("Z");
                }
            }
            return builder.ToString();
        }

        private static void Append(StringBuilder builder, string command, PointF point)
        {
            builder.Append(command);
            builder.Append(point.X.ToString(CultureInfo.InvariantCulture));
            builder.Append(' ');
            builder.Append(point.Y.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The viewport of a text block the shape holds: the shape's bounding box.
        /// </summary>
        EldaLix.SVG.Interface.DataType.ScaledViewport ViewportElements.IViewportElement.Viewport
        {
            get { return new EldaLix.SVG.Interface.DataType.ScaledViewport(GetBBox(), 0f); }
        }
    }
}
