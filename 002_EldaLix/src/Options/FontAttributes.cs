using EldaLix.SVG.DataType;
using StyleMerging;

namespace Options
{
    /// <summary>
    /// The font and visibility part of an element's style snapshot: font-family, font-size,
    /// font-weight and font-style, display and visibility, and the colour a text block draws
    /// its text in. A field that the element does not set is Empty and takes the inherited
    /// value when the snapshot is built.
    /// </summary>
    internal class FontAttributes
    {
        /// <summary>
        /// The font-family list as written, such as "Arial, sans-serif".
        /// </summary>
        internal SVGString FontFamily;

        /// <summary>
        /// The font-size.
        /// </summary>
        internal SVGLength FontSize;

        /// <summary>
        /// The font-weight keyword or number.
        /// </summary>
        internal SVGString FontWeight;

        /// <summary>
        /// The font-style keyword.
        /// </summary>
        internal SVGString FontStyle;

        /// <summary>
        /// The display keyword.
        /// </summary>
        internal SVGString Display;

        /// <summary>
        /// The visibility keyword.
        /// </summary>
        internal SVGString Visibility;

        /// <summary>
        /// The colour a text block draws its text in, as written.
        /// </summary>
        internal SVGString Fill;

        /// <summary>
        /// Creates attributes in which every field is Empty.
        /// </summary>
        internal FontAttributes()
        {
        }

        /// <summary>
        /// Copies every field of <paramref name="source"/>. A null source gives attributes in
        /// which every field is Empty.
        /// </summary>
        internal FontAttributes(FontAttributes source)
        {
            if (source != null)
            {
                FontFamily = source.FontFamily;
                FontSize = source.FontSize;
                FontWeight = source.FontWeight;
                FontStyle = source.FontStyle;
                Display = source.Display;
                Visibility = source.Visibility;
                Fill = source.Fill;
            }
        }

        /// <summary>
        /// The attributes of an element that inherits nothing: shown and visible, with the font
        /// fields Empty so that the text renderers use their own fallback font, and with the text
        /// colour the canvas writes as the default of a text block's text colour (literal 2806,
        /// the default of the fill as well).
        /// </summary>
        internal static FontAttributes CreateDefault()
        {
            FontAttributes attributes = new FontAttributes();
            attributes.Display = new SVGString("inline");
            attributes.Visibility = new SVGString("visible");
            attributes.Fill = new SVGString(Resources2.StringTable.GetLiteral(2806));
            return attributes;
        }

        /// <summary>
        /// Fills or replaces each field with the matching field of <paramref name="own"/>: a set
        /// field of own wins, an Empty one leaves this field as it is. Returns this instance.
        /// </summary>
        internal FontAttributes Merge(FontAttributes own)
        {
            FontFamily = SvgValueMerger.MergeString(FontFamily, own.FontFamily);
            FontSize = SvgValueMerger.MergeLength(FontSize, own.FontSize);
            FontWeight = SvgValueMerger.MergeString(FontWeight, own.FontWeight);
            FontStyle = SvgValueMerger.MergeString(FontStyle, own.FontStyle);
            Display = SvgValueMerger.MergeString(Display, own.Display);
            Visibility = SvgValueMerger.MergeString(Visibility, own.Visibility);
            Fill = SvgValueMerger.MergeString(Fill, own.Fill);
            return this;
        }
    }
}
