using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using EldaLix.SVG.Document;
using EldaLix.SVG.Paint;

namespace EldaLix.SVG.GradientsAndPatterns
{
    /// <summary>
    /// The radialGradient element: colours that change from the focal point (fx, fy) out to the
    /// circle around (cx, cy) with radius r.
    /// </summary>
    public class SVGRadialGradientElement : SVGPaintTransformElement
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "radialGradient";

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        public SVGRadialGradientElement(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        protected override string TransformAttributeName
        {
            get { return "gradientTransform"; }
        }

        /// <summary>
        /// A path gradient brush over the gradient circle moved to the device, with its centre
        /// colour at the focal point. A path gradient runs from its boundary (position 0) to its
        /// centre (position 1), so the stops are laid out in reverse: the last stop's colour is
        /// the boundary colour and the first colour of the blend, which the renderer also fills
        /// outside the circle. A gradient with one stop paints that colour; one without stops
        /// paints nothing.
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
            float cx = ReadCoordinate("cx", "50%", boundingBox, LengthDirection.Hori);
            float cy = ReadCoordinate("cy", "50%", boundingBox, LengthDirection.Vect);
            float r = ReadCoordinate("r", "50%", boundingBox, LengthDirection.Viewport);
            float fx = GetInheritedAttribute("fx").Length > 0 ? ReadCoordinate("fx", "50%", boundingBox, LengthDirection.Hori) : cx;
            float fy = GetInheritedAttribute("fy").Length > 0 ? ReadCoordinate("fy", "50%", boundingBox, LengthDirection.Vect) : cy;
            if (r <= 0f)
            {
                return new SolidBrush(stops[stops.Count - 1].Value);
            }
            PointF[] focus = new PointF[] { new PointF(fx, fy) };
            using (GraphicsPath circle = new GraphicsPath())
            using (Matrix toDevice = GetPaintToDevice(element, bounds, boundingBox))
            {
                circle.AddEllipse(cx - r, cy - r, 2f * r, 2f * r);
                circle.Transform(toDevice);
                toDevice.TransformPoints(focus);
                List<KeyValuePair<float, Color>> reversed = new List<KeyValuePair<float, Color>>();
                for (int i = stops.Count - 1; i >= 0; i--)
                {
                    reversed.Add(new KeyValuePair<float, Color>(1f - stops[i].Key, stops[i].Value));
                }
                PathGradientBrush brush = new PathGradientBrush(circle);
                brush.InterpolationColors = CreateBlend(reversed, 0f, 1f);
                brush.CenterPoint = focus[0];
                brush.WrapMode = WrapMode.Clamp;
                return brush;
            }
        }
    }
}
