using System.Drawing;
using System.Globalization;

namespace ColorFormatting
{
    /// <summary>
    /// Writes GDI+ colours as SVG colour text. The alpha part is not written: opacity goes into
    /// the separate opacity attributes.
    /// </summary>
    public static class ColorFormatter
    {
        /// <summary>
        /// The colour as "#RRGGBB" in upper-case hex, whatever its alpha. For example, red gives
        /// "#FF0000".
        /// </summary>
        public static string ToHexString(Color color)
        {
            return "#" + color.R.ToString("X2", CultureInfo.InvariantCulture)
                + color.G.ToString("X2", CultureInfo.InvariantCulture)
                + color.B.ToString("X2", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The colour as SVG colour text: "#RRGGBB", "none" for a fully transparent colour (the
        /// colour that RGBColor reads from "none"), and an empty string for Color.Empty, which
        /// stands for no colour at all.
        /// </summary>
        public static string ToHtml(Color color)
        {
            if (color.IsEmpty)
            {
                return string.Empty;
            }
            if (color.A == 0)
            {
                return "none";
            }
            return ToHexString(color);
        }

        /// <summary>
        /// The colour as the value of a fill or stroke attribute: "#RRGGBB", or "none" when the
        /// colour is empty or fully transparent, so that the element is not painted.
        /// </summary>
        internal static string ToPaintString(Color color)
        {
            if (color.IsEmpty || color.A == 0)
            {
                return "none";
            }
            return ToHexString(color);
        }
    }
}
