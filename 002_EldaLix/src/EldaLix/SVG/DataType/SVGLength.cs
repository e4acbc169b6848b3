using System;
using System.Drawing;
using System.Text.RegularExpressions;
using EldaLix.Forms.Adorners;
using EldaLix.SVG.DocumentStructure;
using EldaLix.SVG.Interface;
using EldaLix.SVG.Interface.DataType;

namespace EldaLix.SVG.DataType
{
    /// <summary>
    /// A length attribute value: a number with an optional unit (px, pt, pc, mm, cm, in, em, ex
    /// or %). <see cref="Value"/> gives it in user units (pixels). A percentage is taken of the
    /// viewport of the element the length belongs to, in the length's direction. A value type:
    /// the default value is <see cref="Empty"/>, the only value that reports IsEmpty.
    /// </summary>
    public struct SVGLength : ISVGLength
    {
        /// <summary>
        /// A number, then an optional unit; white space around either is allowed. Units are
        /// matched in any letter case.
        /// </summary>
        private static readonly Regex lengthPattern = new Regex(@"^\s*([+-]?(?:\d+(?:\.\d*)?|\.\d+)(?:[eE][+-]?\d+)?)\s*(px|pt|pc|mm|cm|in|em|ex|%)?\s*$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Pixels per absolute unit, at 90 pixels per inch as in VectorControl.ToPixels.
        /// </summary>
        private const float PixelsPerInch = 90f;
        private const float PixelsPerCentimeter = 35.43307f;
        private const float PixelsPerMillimeter = 3.543307f;
        private const float PixelsPerPoint = 1.25f;
        private const float PixelsPerPica = 15f;

        /// <summary>
        /// Font size that em and ex lengths refer to: the default font size of the text
        /// renderer. An ex is taken as half an em.
        /// </summary>
        private const float DefaultFontSize = 12f;

        /// <summary>
        /// Viewport that percentages refer to when the element has none: the default viewport of
        /// an svg element, 800 by 600 pixels.
        /// </summary>
        private const float DefaultViewportWidth = 800f;
        private const float DefaultViewportHeight = 600f;

        private float number;
        private LengthType unitType;
        private ISVGElement element;
        private LengthDirection direction;
        private string originalText;
        private bool isSet;

        /// <summary>
        /// A length of the given number of user units, with no element.
        /// </summary>
        public SVGLength(float value)
            : this(value, null, LengthDirection.Viewport)
        {
        }

        /// <summary>
        /// A length of the given number of user units that belongs to the element, in the given
        /// direction.
        /// </summary>
        public SVGLength(float value, ISVGElement element, LengthDirection direction)
        {
            this.number = value;
            this.unitType = LengthType.SVG_LENGTHTYPE_NUMBER;
            this.element = element;
            this.direction = direction;
            this.originalText = SVGNumber.FormatNumber(value);
            this.isSet = true;
        }

        /// <summary>
        /// A length read from attribute text. Blank text gives 0. Text that is not a length keeps
        /// the unit type SVG_LENGTHTYPE_UNKNOWN, and its <see cref="Value"/> is 0.
        /// </summary>
        public SVGLength(string lengthText, ISVGElement element, LengthDirection direction)
        {
            this.number = 0f;
            this.unitType = LengthType.SVG_LENGTHTYPE_NUMBER;
            this.element = element;
            this.direction = direction;
            this.originalText = lengthText ?? string.Empty;
            this.isSet = true;
            if (this.originalText.Trim().Length > 0)
            {
                Parse(this.originalText, out this.number, out this.unitType);
            }
        }

        /// <summary>
        /// A length read from attribute text, with the text to read instead when the attribute
        /// text is blank or not a length (for example "100%" for the width of an svg element).
        /// </summary>
        public SVGLength(string lengthText, ISVGElement element, LengthDirection direction, string defaultValue)
            : this(lengthText, element, direction)
        {
            if (lengthText == null || lengthText.Trim().Length == 0 || unitType == LengthType.SVG_LENGTHTYPE_UNKNOWN)
            {
                this = new SVGLength(defaultValue, element, direction);
            }
        }

        /// <summary>
        /// A length of the given number of user units, so that a float can be assigned where a
        /// length is expected.
        /// </summary>
        public static implicit operator SVGLength(float value)
        {
            return new SVGLength(value);
        }

        /// <summary>
        /// The value that is not set.
        /// </summary>
        public static SVGLength Empty
        {
            get
            {
                return new SVGLength();
            }
        }

        /// <summary>
        /// True only for <see cref="Empty"/> (and the default value).
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return !isSet;
            }
        }

        /// <summary>
        /// The unit the length was written in; SVG_LENGTHTYPE_UNKNOWN for text that is not a
        /// length and for <see cref="Empty"/>.
        /// </summary>
        public LengthType UnitType
        {
            get
            {
                return unitType;
            }
        }

        /// <summary>
        /// The length in user units, converted at 90 pixels per inch; 0 for <see cref="Empty"/>.
        /// A percentage is worked out each time from the current viewport. Text that is not a
        /// length gives 0.
        /// </summary>
        public float Value
        {
            get
            {
                if (!isSet)
                {
                    return 0f;
                }
                switch (unitType)
                {
                    case LengthType.SVG_LENGTHTYPE_NUMBER:
                    case LengthType.SVG_LENGTHTYPE_PX:
                        return number;
                    case LengthType.SVG_LENGTHTYPE_PT:
                        return number * PixelsPerPoint;
                    case LengthType.SVG_LENGTHTYPE_PC:
                        return number * PixelsPerPica;
                    case LengthType.SVG_LENGTHTYPE_MM:
                        return number * PixelsPerMillimeter;
                    case LengthType.SVG_LENGTHTYPE_CM:
                        return number * PixelsPerCentimeter;
                    case LengthType.SVG_LENGTHTYPE_IN:
                        return number * PixelsPerInch;
                    case LengthType.SVG_LENGTHTYPE_EMS:
                        return number * DefaultFontSize;
                    case LengthType.SVG_LENGTHTYPE_EXS:
                        return number * DefaultFontSize / 2f;
                    case LengthType.SVG_LENGTHTYPE_PERCENTAGE:
                        return number / 100f * GetPercentageBase();
                    default:
                        // Text that is not a length counts as 0, which callers such as the
                        // document size read as "not given" and replace with their own default.
                        return 0f;
                }
            }
        }

        /// <summary>
        /// The length as attribute text: the number in the unit it was written in, followed by
        /// that unit, for example "2.5cm" or "50%"; a plain number has no unit. Text that is not
        /// a length is given back as it was; <see cref="Empty"/> gives an empty text.
        /// </summary>
        public string ValueAsString
        {
            get
            {
                if (!isSet)
                {
                    return string.Empty;
                }
                if (unitType == LengthType.SVG_LENGTHTYPE_UNKNOWN)
                {
                    return originalText;
                }
                return SVGNumber.FormatNumber(number) + GetUnitSuffix(unitType);
            }
        }

        /// <summary>
        /// The text the length was read from (the default text when that was used); for a
        /// length made from a number, that number as text.
        /// </summary>
        public string OriValueStr
        {
            get
            {
                return originalText ?? string.Empty;
            }
        }

        /// <summary>
        /// The element the length belongs to, or null.
        /// </summary>
        internal ISVGElement OwnerElement
        {
            get
            {
                return element;
            }
        }

        /// <summary>
        /// The direction the length is measured in.
        /// </summary>
        internal LengthDirection Direction
        {
            get
            {
                return direction;
            }
        }

        /// <summary>
        /// Splits length text into its number and unit; a failed match gives 0 and
        /// SVG_LENGTHTYPE_UNKNOWN.
        /// </summary>
        private static void Parse(string text, out float number, out LengthType unitType)
        {
            number = 0f;
            unitType = LengthType.SVG_LENGTHTYPE_UNKNOWN;
            Match match = lengthPattern.Match(text);
            if (!match.Success)
            {
                return;
            }
            number = SVGNumber.ParseNumberStr(match.Groups[1].Value);
            switch (match.Groups[2].Value.ToLowerInvariant())
            {
                case "":
                    unitType = LengthType.SVG_LENGTHTYPE_NUMBER;
                    break;
                case "%":
                    unitType = LengthType.SVG_LENGTHTYPE_PERCENTAGE;
                    break;
                case "px":
                    unitType = LengthType.SVG_LENGTHTYPE_PX;
                    break;
                case "pt":
                    unitType = LengthType.SVG_LENGTHTYPE_PT;
                    break;
                case "pc":
                    unitType = LengthType.SVG_LENGTHTYPE_PC;
                    break;
                case "mm":
                    unitType = LengthType.SVG_LENGTHTYPE_MM;
                    break;
                case "cm":
                    unitType = LengthType.SVG_LENGTHTYPE_CM;
                    break;
                case "in":
                    unitType = LengthType.SVG_LENGTHTYPE_IN;
                    break;
                case "em":
                    unitType = LengthType.SVG_LENGTHTYPE_EMS;
                    break;
                case "ex":
                    unitType = LengthType.SVG_LENGTHTYPE_EXS;
                    break;
            }
        }

        private static string GetUnitSuffix(LengthType unitType)
        {
            switch (unitType)
            {
                case LengthType.SVG_LENGTHTYPE_PERCENTAGE:
                    return "%";
                case LengthType.SVG_LENGTHTYPE_PX:
                    return "px";
                case LengthType.SVG_LENGTHTYPE_PT:
                    return "pt";
                case LengthType.SVG_LENGTHTYPE_PC:
                    return "pc";
                case LengthType.SVG_LENGTHTYPE_MM:
                    return "mm";
                case LengthType.SVG_LENGTHTYPE_CM:
                    return "cm";
                case LengthType.SVG_LENGTHTYPE_IN:
                    return "in";
                case LengthType.SVG_LENGTHTYPE_EMS:
                    return "em";
                case LengthType.SVG_LENGTHTYPE_EXS:
                    return "ex";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The size 100% stands for: the width of the viewport for horizontal lengths, its height
        /// for vertical ones, and otherwise the diagonal divided by the square root of 2, as SVG
        /// defines. The viewport is that of the element's enclosing svg element. The outermost
        /// svg element (whose own percentages refer to the host window) and an element outside
        /// any svg element use the default 800 by 600 viewport; the outermost svg element's own
        /// viewport is not used, because that viewport is worked out from these lengths.
        /// </summary>
        private float GetPercentageBase()
        {
            float width = DefaultViewportWidth;
            float height = DefaultViewportHeight;
            SVGSVGElement viewportElement = null;
            if (element != null)
            {
                viewportElement = element.ViewPortElement as SVGSVGElement;
            }
            if (viewportElement != null)
            {
                RectangleF viewport = viewportElement.Viewport.GDIRect;
                width = viewport.Width;
                height = viewport.Height;
            }
            switch (direction)
            {
                case LengthDirection.Hori:
                    return width;
                case LengthDirection.Vect:
                    return height;
                default:
                    return (float)Math.Sqrt((width * width + height * height) / 2.0);
            }
        }
    }
}
