using System;
using System.Globalization;
using System.Text.RegularExpressions;
using EldaLix.SVG.Interface.DataType;
using EldaLix.SVG.Interface.Paint;

namespace EldaLix.SVG.DataType
{
    /// <summary>
    /// A number attribute value, such as an opacity or a stroke width. A value type: the default
    /// value is <see cref="Empty"/>, the only value that reports IsEmpty (a style field that is
    /// not set and so takes the inherited value).
    /// </summary>
    public struct SVGNumber : ISVGNumber
    {
        /// <summary>
        /// An SVG number: optional sign, digits with an optional fraction (or a fraction alone),
        /// optional exponent. No unit, no thousands separator, always "." as decimal mark.
        /// </summary>
        private static readonly Regex numberPattern = new Regex(@"^[+-]?(\d+(\.\d*)?|\.\d+)([eE][+-]?\d+)?$", RegexOptions.Compiled);

        private float value;
        private bool isSet;
        private string invalidText;

        /// <summary>
        /// A number with the given value.
        /// </summary>
        public SVGNumber(float value)
        {
            this.value = value;
            this.isSet = true;
            this.invalidText = null;
        }

        /// <summary>
        /// A number read from text. Text that is blank or not a number (a keyword, for example)
        /// gives the number read from defaultValue instead. When that is not a number either, the
        /// value is invalid and reading <see cref="Value"/> raises an SVGException.
        /// </summary>
        public SVGNumber(string numberText, string defaultValue)
        {
            this.isSet = true;
            this.invalidText = null;
            if (!TryParseNumber(numberText, out this.value) && !TryParseNumber(defaultValue, out this.value))
            {
                this.value = 0f;
                this.invalidText = numberText;
            }
        }

        /// <summary>
        /// The value that is not set.
        /// </summary>
        public static SVGNumber Empty
        {
            get
            {
                return new SVGNumber();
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
        /// The number; 0 for <see cref="Empty"/>. An invalid number raises an SVGException of type
        /// SVG_INVALID_VALUE_ERR.
        /// </summary>
        public float Value
        {
            get
            {
                if (invalidText != null)
                {
                    throw new SVGException("Not a number: \"" + invalidText + "\"", SVGExceptionType.SVG_INVALID_VALUE_ERR, null);
                }
                return value;
            }
        }

        /// <summary>
        /// Reads an SVG number such as "12", "-0.5", ".5" or "1e3"; surrounding white space is
        /// ignored. Anything else, units included, raises an SVGException of type
        /// SVG_INVALID_VALUE_ERR.
        /// </summary>
        public static float ParseNumberStr(string numberText)
        {
            float result;
            if (!TryParseNumber(numberText, out result))
            {
                throw new SVGException("Not a number: \"" + numberText + "\"", SVGExceptionType.SVG_INVALID_VALUE_ERR, null);
            }
            return result;
        }

        /// <summary>
        /// Reads an SVG number; false for null, blank or malformed text.
        /// </summary>
        internal static bool TryParseNumber(string numberText, out float result)
        {
            result = 0f;
            if (numberText == null)
            {
                return false;
            }
            string text = numberText.Trim();
            if (!numberPattern.IsMatch(text))
            {
                return false;
            }
            result = (float)double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            return true;
        }

        /// <summary>
        /// Writes a number the way SVG reads it back: invariant culture, "." as decimal mark, the
        /// shortest text that gives the same float.
        /// </summary>
        internal static string FormatNumber(float number)
        {
            return number.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
