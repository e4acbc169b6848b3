using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Xml;
using EldaLix.SVG.DataType;
using EldaLix.SVG.Document;
using EldaLix.SVG.GradientsAndPatterns;

namespace EldaLix.SVG.Paint
{
    /// <summary>
    /// A paint server: an element that a fill or stroke names with url(#id) and that gives the
    /// brush the shape is painted with. Linear and radial gradients and patterns derive from it.
    /// It reads the attributes they share (units, paint transform, the element an href names
    /// to inherit from) and works out where the paint lands on the device.
    /// </summary>
    public abstract class SVGPaintTransformElement : SVGElement
    {
        /// <summary>
        /// How many paint servers an href chain may pass through before the lookup stops, so that
        /// servers naming each other do not loop.
        /// </summary>
        private const int MaxReferenceDepth = 16;

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        protected SVGPaintTransformElement(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        /// <summary>
        /// The brush that paints <paramref name="element"/>, whose painted outline covers
        /// <paramref name="bounds"/> on the device, with every colour's alpha multiplied by
        /// <paramref name="opacity"/>; null when the server paints nothing.
        /// </summary>
        public abstract Brush GetBrush(SVGTransformableElement element, Rectangle bounds, float opacity);

        /// <summary>
        /// The name of the attribute holding the paint transform (gradientTransform or
        /// patternTransform).
        /// </summary>
        protected abstract string TransformAttributeName { get; }

        #region Attributes
        /// <summary>
        /// The paint server the element's href names, or null.
        /// </summary>
        internal SVGPaintTransformElement ReferencedServer
        {
            get
            {
                string href = Href;
                href = href.Trim();
                if (href.Length == 0 || OwnerDocument == null)
                {
                    return null;
                }
                SVGPaintTransformElement server = OwnerDocument.FindElementById(href) as SVGPaintTransformElement;
                return server != this ? server : null;
            }
        }

        /// <summary>
        /// The value of an attribute of the element or, when the element does not set it, of the
        /// paint servers its href chain names; empty when none sets it.
        /// </summary>
        protected string GetInheritedAttribute(string name)
        {
            SVGPaintTransformElement server = this;
            for (int depth = 0; server != null && depth < MaxReferenceDepth; depth++)
            {
                if (server.HasAttribute(name))
                {
                    return server.GetAttribute(name).Trim();
                }
                server = server.ReferencedServer;
            }
            return string.Empty;
        }

        /// <summary>
        /// Whether the coordinates named by <paramref name="unitsAttribute"/> are fractions of the
        /// painted element's bounding box; otherwise they are in the element's user space.
        /// </summary>
        protected bool UsesBoundingBoxUnits(string unitsAttribute, bool boundingBoxByDefault)
        {
            string units = GetInheritedAttribute(unitsAttribute);
            if (units.Length == 0)
            {
                return boundingBoxByDefault;
            }
            return units == "objectBoundingBox";
        }

        /// <summary>
        /// A coordinate of the paint server: a fraction of the bounding box (a percentage or a
        /// plain number) in bounding box units, or a length in user units.
        /// </summary>
        protected float ReadCoordinate(string name, string defaultValue, bool boundingBoxUnits, LengthDirection direction)
        {
            string text = GetInheritedAttribute(name);
            if (text.Length == 0)
            {
                text = defaultValue;
            }
            if (boundingBoxUnits)
            {
                float number;
                bool percent = text.EndsWith("%");
                if (float.TryParse(percent ? text.Substring(0, text.Length - 1) : text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    return percent ? number / 100f : number;
                }
                return ReadCoordinate(name, defaultValue, false, direction);
            }
            SVGLength length = new SVGLength(text, this, direction);
            if (length.UnitType == EldaLix.Forms.Adorners.LengthType.SVG_LENGTHTYPE_UNKNOWN)
            {
                length = new SVGLength(defaultValue, this, direction);
            }
            return length.Value;
        }

        /// <summary>
        /// The paint transform of the server (or of the server its href names), as a new matrix.
        /// </summary>
        protected Matrix GetPaintTransform()
        {
            return new SVGTransformList(GetInheritedAttribute(TransformAttributeName)).FinalMatrix.GetGDIMatrix();
        }
        #endregion

        #region Placement
        /// <summary>
        /// A new matrix from the paint server's coordinate space to the device: the paint
        /// transform, then the bounding box (in bounding box units), then the painted element's
        /// matrices down to the device. The element's own outline is fitted onto
        /// <paramref name="bounds"/> to find the view the element is drawn with.
        /// </summary>
        protected Matrix GetPaintToDevice(SVGTransformableElement element, Rectangle bounds, bool boundingBoxUnits)
        {
            Matrix matrix = GetPaintTransform();
            RectangleF box = element != null ? element.GetBBox().GDIRect : RectangleF.Empty;
            if (boundingBoxUnits)
            {
                using (Matrix unit = new Matrix(box.Width, 0f, 0f, box.Height, box.X, box.Y))
                {
                    matrix.Multiply(unit, MatrixOrder.Append);
                }
            }
            using (Matrix toDevice = GetElementToDevice(element, box, bounds))
            {
                matrix.Multiply(toDevice, MatrixOrder.Append);
            }
            return matrix;
        }

        /// <summary>
        /// A new matrix from the painted element's coordinates to the device. The renderer hands
        /// the paint server only the device bounds of the painted outline, so the view is the
        /// scale and offset that fit the outline, moved to the document's user space, onto those
        /// bounds.
        /// </summary>
        private static Matrix GetElementToDevice(SVGTransformableElement element, RectangleF box, Rectangle bounds)
        {
            Matrix matrix = element != null ? element.GetDeviceMatrix(null) : new Matrix();
            RectangleF user = TransformBounds(box, matrix);
            float scaleX = user.Width > 0f ? bounds.Width / user.Width : 1f;
            float scaleY = user.Height > 0f ? bounds.Height / user.Height : 1f;
            if (user.Width <= 0f)
            {
                scaleX = scaleY;
            }
            if (user.Height <= 0f)
            {
                scaleY = scaleX;
            }
            using (Matrix view = new Matrix(scaleX, 0f, 0f, scaleY, bounds.X - user.X * scaleX, bounds.Y - user.Y * scaleY))
            {
                matrix.Multiply(view, MatrixOrder.Append);
            }
            return matrix;
        }

        /// <summary>
        /// The bounds of a rectangle moved by a matrix.
        /// </summary>
        protected static RectangleF TransformBounds(RectangleF rectangle, Matrix matrix)
        {
            PointF[] corners = new PointF[]
            {
                new PointF(rectangle.Left, rectangle.Top),
                new PointF(rectangle.Right, rectangle.Top),
                new PointF(rectangle.Right, rectangle.Bottom),
                new PointF(rectangle.Left, rectangle.Bottom)
            };
            matrix.TransformPoints(corners);
            float left = Math.Min(Math.Min(corners[0].X, corners[1].X), Math.Min(corners[2].X, corners[3].X));
            float top = Math.Min(Math.Min(corners[0].Y, corners[1].Y), Math.Min(corners[2].Y, corners[3].Y));
            float right = Math.Max(Math.Max(corners[0].X, corners[1].X), Math.Max(corners[2].X, corners[3].X));
            float bottom = Math.Max(Math.Max(corners[0].Y, corners[1].Y), Math.Max(corners[2].Y, corners[3].Y));
            return RectangleF.FromLTRB(left, top, right, bottom);
        }
        #endregion

        #region Stops
        /// <summary>
        /// The colour stops of a gradient, in order, with offsets clamped to 0..1 and never
        /// decreasing, and each colour's alpha multiplied by <paramref name="opacity"/>. A
        /// gradient without stops of its own takes those of the gradient its href names.
        /// </summary>
        protected List<KeyValuePair<float, Color>> GetStops(float opacity)
        {
            List<KeyValuePair<float, Color>> stops = new List<KeyValuePair<float, Color>>();
            SVGPaintTransformElement server = this;
            for (int depth = 0; server != null && depth < MaxReferenceDepth && stops.Count == 0; depth++)
            {
                float last = 0f;
                for (XmlNode node = server.FirstChild; node != null; node = node.NextSibling)
                {
                    SVGStopElement stop = node as SVGStopElement;
                    if (stop == null)
                    {
                        continue;
                    }
                    float offset = Math.Max(last, Math.Min(1f, Math.Max(0f, stop.Offset)));
                    last = offset;
                    Color color = stop.StopColor;
                    int alpha = (int)Math.Round(color.A * Math.Max(0f, Math.Min(1f, stop.StopOpacity * opacity)));
                    stops.Add(new KeyValuePair<float, Color>(offset, Color.FromArgb(alpha, color)));
                }
                server = server.ReferencedServer;
            }
            return stops;
        }

        /// <summary>
        /// A colour blend of the stops, with the stop offsets mapped through
        /// <c>position = (offset - start) / (end - start)</c>, so that a gradient stretched past
        /// its own ends keeps its first and last colours there. Positions start at 0, end at 1 and
        /// rise strictly, as GDI+ needs.
        /// </summary>
        protected static ColorBlend CreateBlend(List<KeyValuePair<float, Color>> stops, float start, float end)
        {
            List<float> positions = new List<float>();
            List<Color> colors = new List<Color>();
            float span = end - start;
            positions.Add(0f);
            colors.Add(stops[0].Value);
            foreach (KeyValuePair<float, Color> stop in stops)
            {
                float position = span > 0f ? (stop.Key - start) / span : 0f;
                position = Math.Max(positions[positions.Count - 1], Math.Min(1f, position));
                positions.Add(position);
                colors.Add(stop.Value);
            }
            positions.Add(1f);
            colors.Add(stops[stops.Count - 1].Value);
            for (int i = 1; i < positions.Count; i++)
            {
                if (positions[i] <= positions[i - 1])
                {
                    positions[i] = positions[i - 1] + 1e-5f;
                }
            }
            // The nudges may push the end past 1, so the positions are scaled back into 0..1.
            float last = positions[positions.Count - 1];
            ColorBlend blend = new ColorBlend(positions.Count);
            for (int i = 0; i < positions.Count; i++)
            {
                blend.Positions[i] = positions[i] / last;
                blend.Colors[i] = colors[i];
            }
            return blend;
        }
        #endregion
    }
}
