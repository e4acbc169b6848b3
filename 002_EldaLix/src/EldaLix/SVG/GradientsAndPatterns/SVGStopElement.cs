using System.Drawing;
using System.Globalization;
using EldaLix.SVG.DataType;
using EldaLix.SVG.Document;
using Headers.Parsing;

namespace EldaLix.SVG.GradientsAndPatterns
{
    /// <summary>
    /// The stop element: one colour of a gradient, at an offset along it.
    /// </summary>
    public class SVGStopElement : SVGElement
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "stop";

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        public SVGStopElement(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        /// <summary>
        /// Where the stop stands along the gradient, from 0 to 1: the offset attribute as a
        /// number or a percentage; 0 when it is missing or not a number.
        /// </summary>
        public float Offset
        {
            get
            {
                string text = GetAttribute("offset").Trim();
                bool percent = text.EndsWith("%");
                float value;
                if (!float.TryParse(percent ? text.Substring(0, text.Length - 1) : text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    return 0f;
                }
                return percent ? value / 100f : value;
            }
        }

        /// <summary>
        /// The colour of the stop: its stop-color, from the style attribute or the attribute of
        /// that name; black when neither sets a colour that can be read.
        /// </summary>
        public Color StopColor
        {
            get
            {
                string text = GetProperty("stop-color");
                if (text.Length == 0 || text == "inherit")
                {
                    return Color.Black;
                }
                try
                {
                    return new RGBColor(text).GDIColor;
                }
                catch (System.Exception)
                {
                    return Color.Black;
                }
            }
        }

        /// <summary>
        /// The opacity of the stop, from 0 to 1: its stop-opacity, from the style attribute or the
        /// attribute of that name; 1 when neither sets a number.
        /// </summary>
        public float StopOpacity
        {
            get
            {
                float value;
                if (!float.TryParse(GetProperty("stop-opacity"), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    return 1f;
                }
                return System.Math.Max(0f, System.Math.Min(1f, value));
            }
        }

        /// <summary>
        /// A property of the stop: a declaration of its style attribute wins over the attribute
        /// of the same name.
        /// </summary>
        private string GetProperty(string name)
        {
            string style = GetAttribute("style").Trim();
            if (style.Length > 0)
            {
                ValueCollection declarations = new ValueCollection(style);
                if (declarations.Contains(name))
                {
                    return declarations.GetAttribute(name).Trim();
                }
            }
            return GetAttribute(name).Trim();
        }
    }
}
