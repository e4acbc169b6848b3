using EldaLix.SVG.DataType;
using EldaLix.SVG.Interface;
using EldaLix.SVG.Interface.DataType;

namespace EldaLix.SVG.Paint
{
    /// <summary>
    /// A fill or stroke value: "none", "currentColor", a colour (a name, #rgb, #rrggbb or
    /// rgb(r, g, b)), or a reference to a paint server such as a gradient, "url(#id)", optionally
    /// followed by a fallback colour. <see cref="PaintType"/> uses the paint type codes of the
    /// SVG DOM. A value type: the default value is <see cref="Empty"/>, the only value that
    /// reports IsEmpty; "inherit" also gives an empty paint, which takes the inherited value when
    /// styles are merged.
    /// </summary>
    public struct SVGPaint : ISVGColor
    {
        /// <summary>
        /// The text is not a paint.
        /// </summary>
        internal const ulong PaintTypeUnknown = 0UL;

        /// <summary>
        /// A plain colour.
        /// </summary>
        internal const ulong PaintTypeRgbColor = 1UL;

        /// <summary>
        /// "none": nothing is painted.
        /// </summary>
        internal const ulong PaintTypeNone = 101UL;

        /// <summary>
        /// "currentColor": the value of the color property.
        /// </summary>
        private const ulong PaintTypeCurrentColor = 102UL;

        /// <summary>
        /// A paint server reference. A fallback colour after the reference does not change the
        /// type; it is kept in RgbColor.
        /// </summary>
        private const ulong PaintTypeUri = 107UL;

        private string paintText;
        private ISVGElement element;
        private string defaultValue;
        private ulong paintType;
        private RGBColor rgbColor;
        private string uri;
        private bool isSet;

        /// <summary>
        /// Reads the paint text of a fill or stroke that belongs to the element (which may be
        /// null). Blank text reads defaultValue instead. A colour is read as RGBColor reads it:
        /// an unknown colour name gives pink, a malformed rgb() raises an exception.
        /// </summary>
        public SVGPaint(string paintText, ISVGElement element, string defaultValue)
        {
            this.paintText = paintText ?? string.Empty;
            this.element = element;
            this.defaultValue = defaultValue ?? string.Empty;
            this.paintType = PaintTypeUnknown;
            this.rgbColor = RGBColor.Empty;
            this.uri = string.Empty;
            this.isSet = true;

            string text = this.paintText.Trim();
            if (text.Length == 0)
            {
                text = this.defaultValue.Trim();
            }
            if (text.Length == 0)
            {
                return;
            }
            if (text == "inherit")
            {
                this.isSet = false;
                return;
            }
            if (text.StartsWith("url("))
            {
                int end = text.IndexOf(')');
                if (end < 0)
                {
                    return;
                }
                this.uri = text.Substring(4, end - 4).Trim().Trim('"', '\'');
                this.paintType = PaintTypeUri;
                string fallback = text.Substring(end + 1).Trim();
                if (fallback.Length > 0 && fallback != "currentColor")
                {
                    this.rgbColor = new RGBColor(fallback);
                }
                return;
            }
            if (text == "none")
            {
                this.paintType = PaintTypeNone;
                this.rgbColor = new RGBColor(text);
                return;
            }
            if (text == "currentColor")
            {
                this.paintType = PaintTypeCurrentColor;
                return;
            }
            this.paintType = PaintTypeRgbColor;
            this.rgbColor = new RGBColor(text);
        }

        /// <summary>
        /// The paint that is not set.
        /// </summary>
        public static SVGPaint Empty
        {
            get
            {
                return new SVGPaint();
            }
        }

        /// <summary>
        /// True for <see cref="Empty"/> (and the default value) and for "inherit".
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return !isSet;
            }
        }

        /// <summary>
        /// 1 for a colour, 101 for "none", 102 for "currentColor", 107 for a paint server
        /// reference, 0 for an empty paint or text that is not a paint.
        /// </summary>
        public ulong PaintType
        {
            get
            {
                return paintType;
            }
        }

        /// <summary>
        /// The colour: the colour of a colour paint, transparent for "none", the fallback colour
        /// of a reference, and RGBColor.Empty otherwise. Never null.
        /// </summary>
        public RGBColor RgbColor
        {
            get
            {
                return rgbColor ?? RGBColor.Empty;
            }
        }

        /// <summary>
        /// The reference of a paint server, the text inside url(...), such as "#gradient1"; empty
        /// for other paints.
        /// </summary>
        public string Uri
        {
            get
            {
                return uri ?? string.Empty;
            }
        }

        /// <summary>
        /// The text read when the paint text is blank.
        /// </summary>
        public string DefaultValue
        {
            get
            {
                return defaultValue ?? string.Empty;
            }
        }

        /// <summary>
        /// The element the paint belongs to, or null.
        /// </summary>
        internal ISVGElement OwnerElement
        {
            get
            {
                return element;
            }
        }

        /// <summary>
        /// The paint text as given to the constructor.
        /// </summary>
        internal string GetPaintText()
        {
            return paintText ?? string.Empty;
        }
    }
}
