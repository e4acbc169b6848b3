using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using EldaLix.SVG.Document;
using EldaLix.SVG.Paint;

namespace EldaLix.SVG.GradientsAndPatterns
{
    /// <summary>
    /// The linearGradient element: colours that change along the line from (x1, y1) to (x2, y2).
    /// </summary>
    public class SVGLinearGradientElement : SVGPaintTransformElement
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "linearGradient";

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        public SVGLinearGradientElement(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        protected override string TransformAttributeName
        {
            get { return "gradientTransform"; }
        }

        /// <summary>
        /// A linear gradient brush along the gradient line moved to the device. With the pad
        /// spread method (the default) the line is stretched to reach every corner of the bounds,
        /// and the first and last colours fill the stretched ends; reflect and repeat tile the
        /// gradient. A gradient with one stop paints that colour; one without stops paints
        /// nothing.
        /// </summary>
        public override Brush GetBrush(SVGTransformableElement element, Rectangle bounds, float opacity)
        {
            List<KeyValuePair<float, Color>> stops = GetStops(opacity);
            if (stops.Count == 0)
            {
                return null;
            }
            if (stops.Count == 1)
            {
                return new SolidBrush(stops[0].Value);
            }
            bool boundingBox = UsesBoundingBoxUnits("gradientUnits", true);
            PointF[] line = new PointF[]
            {
                new PointF(ReadCoordinate("x1", "0%", boundingBox, LengthDirection.Hori), ReadCoordinate("y1", "0%", boundingBox, LengthDirection.Vect)),
                new PointF(ReadCoordinate("x2", "100%", boundingBox, LengthDirection.Hori), ReadCoordinate("y2", "0%", boundingBox, LengthDirection.Vect))
            };
            using (Matrix toDevice = GetPaintToDevice(element, bounds, boundingBox))
            {
                toDevice.TransformPoints(line);
            }
            float dx = line[1].X - line[0].X;
            float dy = line[1].Y - line[0].Y;
            float lengthSquared = dx * dx + dy * dy;
            if (lengthSquared < 1e-6f)
            {
                return new SolidBrush(stops[stops.Count - 1].Value);
            }
            string spread = GetInheritedAttribute("spreadMethod");
            float start = 0f;
            float end = 1f;
            WrapMode wrap = WrapMode.Tile;
            if (spread == "reflect")
            {
                wrap = WrapMode.TileFlipXY;
            }
            else if (spread != "repeat")
            {
                // Each corner is projected onto the gradient line; the line is stretched from
                // the lowest to the highest projection so that no corner falls outside it.
                PointF[] corners = new PointF[]
                {
                    new PointF(bounds.Left, bounds.Top), new PointF(bounds.Right, bounds.Top),
                    new PointF(bounds.Right, bounds.Bottom), new PointF(bounds.Left, bounds.Bottom)
                };
                foreach (PointF corner in corners)
                {
                    float t = ((corner.X - line[0].X) * dx + (corner.Y - line[0].Y) * dy) / lengthSquared;
                    start = Math.Min(start, t);
                    end = Math.Max(end, t);
                }
            }
            PointF from = new PointF(line[0].X + dx * start, line[0].Y + dy * start);
            PointF to = new PointF(line[0].X + dx * end, line[0].Y + dy * end);
            LinearGradientBrush brush = new LinearGradientBrush(from, to, stops[0].Value, stops[stops.Count - 1].Value);
            brush.InterpolationColors = CreateBlend(stops, start, end);
            brush.WrapMode = wrap;
            return brush;
        }
    }
}
