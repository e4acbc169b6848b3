using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Xml;
using EldaLix.SVG.DataType;
using EldaLix.SVG.Document;
using EldaLix.SVG.Paint;
using Rendering;

namespace EldaLix.SVG.ClipAndMask
{
    /// <summary>
    /// The marker element: a small drawing, such as an arrow head, placed at the start or end of
    /// the lines that name it in their marker-start or marker-end, turned along the line.
    /// </summary>
    public class SVGMarkerElement : SVGElement
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "marker";

        private Matrix markerTransform = new Matrix();

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        public SVGMarkerElement(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        /// <summary>
        /// The children that are elements, in document order.
        /// </summary>
        public SVGElementCollection ChildElements
        {
            get
            {
                SVGElementCollection children = new SVGElementCollection();
                for (XmlNode node = FirstChild; node != null; node = node.NextSibling)
                {
                    if (node is SVGElement)
                    {
                        children.Add((SVGElement)node);
                    }
                }
                return children;
            }
        }

        /// <summary>
        /// Whether a shadow of the marker is filled: true when one of its children is filled.
        /// </summary>
        public bool FillShadow
        {
            get
            {
                for (XmlNode node = FirstChild; node != null; node = node.NextSibling)
                {
                    SVGTransformableElement child = node as SVGTransformableElement;
                    if (child != null && child.FillShadow)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The outlines of the marker's children, each moved by its own transform, in the
        /// marker's content coordinates; a new path on every call.
        /// </summary>
        public GraphicsPath MarkerPath
        {
            get
            {
                return GetChildOutlines();
            }
        }

        /// <summary>
        /// The matrix from the marker's content coordinates to the device at which the marker
        /// was drawn last; identity before it was drawn.
        /// </summary>
        public Matrix MarkerTransform
        {
            get { return markerTransform; }
        }

        /// <summary>
        /// Draws the marker at the first point of <paramref name="path"/> (device coordinates),
        /// turned along the path's first segment.
        /// </summary>
        internal void DrawStartMarker(Graphics graphics, GraphicsPath path, RenderContext context)
        {
            PointF point;
            float angle;
            if (FindVertex(path, true, out point, out angle))
            {
                DrawAt(graphics, point, angle, true, context);
            }
        }

        /// <summary>
        /// Draws the marker at the last point of <paramref name="path"/> (device coordinates),
        /// turned along the path's last segment.
        /// </summary>
        internal void DrawEndMarker(Graphics graphics, GraphicsPath path, RenderContext context)
        {
            PointF point;
            float angle;
            if (FindVertex(path, false, out point, out angle))
            {
                DrawAt(graphics, point, angle, false, context);
            }
        }

        /// <summary>
        /// The first (or last) point of a path and the direction, in degrees, of the segment that
        /// leaves it (or arrives at it); false for a path without points. Curves are flattened
        /// first, so the direction is that of the curve at its end. A path whose points all
        /// coincide gives direction 0.
        /// </summary>
        private static bool FindVertex(GraphicsPath path, bool start, out PointF point, out float angle)
        {
            point = PointF.Empty;
            angle = 0f;
            if (path == null || path.PointCount == 0)
            {
                return false;
            }
            PointF[] points;
            using (GraphicsPath flat = (GraphicsPath)path.Clone())
            {
                flat.Flatten();
                points = flat.PathPoints;
            }
            if (points.Length == 0)
            {
                return false;
            }
            if (start)
            {
                point = points[0];
                for (int i = 1; i < points.Length; i++)
                {
                    if (points[i] != point)
                    {
                        angle = (float)(Math.Atan2(points[i].Y - point.Y, points[i].X - point.X) * 180.0 / Math.PI);
                        break;
                    }
                }
            }
            else
            {
                point = points[points.Length - 1];
                for (int i = points.Length - 2; i >= 0; i--)
                {
                    if (points[i] != point)
                    {
                        angle = (float)(Math.Atan2(point.Y - points[i].Y, point.X - points[i].X) * 180.0 / Math.PI);
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Draws the children of the marker with the marker's reference point on
        /// <paramref name="point"/>. The content is fitted from the viewBox onto markerWidth by
        /// markerHeight (3 by 3 when not set), keeping its proportions; for strokeWidth
        /// markerUnits (the default) it is scaled by the stroke width of the line as drawn; it is
        /// turned by orient: the direction of the line for auto (reversed at the start for
        /// auto-start-reverse) or a fixed angle in degrees. The children take no style from the
        /// line.
        /// </summary>
        private void DrawAt(Graphics graphics, PointF point, float direction, bool start, RenderContext context)
        {
            float angle = 0f;
            string orient = GetAttribute("orient").Trim();
            if (orient == "auto")
            {
                angle = direction;
            }
            else if (orient == "auto-start-reverse")
            {
                angle = start ? direction + 180f : direction;
            }
            else
            {
                float.TryParse(orient.Replace("deg", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out angle);
            }

            using (Matrix matrix = new Matrix())
            {
                matrix.Translate(-ReadNumber("refX", 0f), -ReadNumber("refY", 0f));
                SVGRect viewBox = new SVGRect(GetAttribute("viewBox"));
                if (viewBox.Width > 0f && viewBox.Height > 0f)
                {
                    float width = ReadNumber("markerWidth", 3f);
                    float height = ReadNumber("markerHeight", 3f);
                    float fit = Math.Min(width / viewBox.Width, height / viewBox.Height);
                    matrix.Scale(fit, fit, MatrixOrder.Append);
                }
                if (GetAttribute("markerUnits").Trim() != "userSpaceOnUse")
                {
                    float strokeWidth = context.GetStrokeProperties().Width.IsEmpty ? 1f : context.GetStrokeProperties().Width.Value;
                    strokeWidth *= context.GetDeviceScale();
                    matrix.Scale(strokeWidth, strokeWidth, MatrixOrder.Append);
                }
                else
                {
                    float scale = context.GetDeviceScale();
                    matrix.Scale(scale, scale, MatrixOrder.Append);
                }
                matrix.Rotate(angle, MatrixOrder.Append);
                matrix.Translate(point.X, point.Y, MatrixOrder.Append);

                markerTransform.Reset();
                markerTransform.Multiply(matrix);

                SmoothingMode smoothingMode = graphics.SmoothingMode;
                GraphicsContainer container = graphics.BeginContainer();
                graphics.SmoothingMode = smoothingMode;
                try
                {
                    using (RenderContext markerContext = new RenderContext())
                    {
                        markerContext.DisplayOptions = context.DisplayOptions;
                        markerContext.ViewTransform = matrix;
                        for (XmlNode node = FirstChild; node != null; node = node.NextSibling)
                        {
                            SVGTransformableElement child = node as SVGTransformableElement;
                            if (child != null && child.SVGRenderer != null)
                            {
                                child.SVGRenderer.Render(graphics, markerContext);
                            }
                        }
                    }
                }
                finally
                {
                    graphics.EndContainer(container);
                }
            }
        }

        /// <summary>
        /// A number attribute; the default when it is missing or not a number.
        /// </summary>
        private float ReadNumber(string name, float defaultValue)
        {
            float value;
            if (float.TryParse(GetAttribute(name).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }
    }
}
