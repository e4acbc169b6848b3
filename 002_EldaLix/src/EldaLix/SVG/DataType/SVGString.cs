using EldaLix.SVG.Interface.Paint;

namespace EldaLix.SVG.DataType
{
    /// <summary>
    /// A text attribute value, such as a dash array or a line cap keyword. A value type: the
    /// default value is <see cref="Empty"/>, the only value that reports IsEmpty; an empty text
    /// given to the constructor is a set value.
    /// </summary>
    public struct SVGString : ISVGString
    {
        private string value;
        private bool isSet;

        /// <summary>
        /// A text value; null is kept as an empty text.
        /// </summary>
        public SVGString(string value)
        {
            this.value = value;
            this.isSet = true;
        }

        /// <summary>
        /// The value that is not set.
        /// </summary>
        public static SVGString Empty
        {
            get
            {
                return new SVGString();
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
        /// The text; never null, an empty text for <see cref="Empty"/>.
        /// </summary>
        public string Value
        {
            get
            {
                return value ?? string.Empty;
            }
        }
    }
}
