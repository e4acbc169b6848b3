using EldaLix.SVG.DataType;
using StyleMerging;

namespace Labels
{
    /// <summary>
    /// The text layout part of an element's style snapshot: text-anchor, dominant-baseline,
    /// writing-mode, text-decoration, baseline-shift, letter-spacing and word-spacing. A field
    /// that the element does not set is Empty and takes the inherited value when the snapshot
    /// is built.
    /// </summary>
    internal class LabelInfo
    {
        /// <summary>
        /// The text-anchor keyword.
        /// </summary>
        internal SVGString TextAnchor;

        /// <summary>
        /// The dominant-baseline keyword.
        /// </summary>
        internal SVGString DominantBaseline;

        /// <summary>
        /// The writing-mode keyword.
        /// </summary>
        internal SVGString WritingMode;

        /// <summary>
        /// The text-decoration keyword.
        /// </summary>
        internal SVGString TextDecoration;

        /// <summary>
        /// The baseline-shift keyword or length, as written.
        /// </summary>
        internal SVGString BaselineShift;

        /// <summary>
        /// The letter-spacing length or keyword, as written.
        /// </summary>
        internal SVGString LetterSpacing;

        /// <summary>
        /// The word-spacing length or keyword, as written.
        /// </summary>
        internal SVGString WordSpacing;

        /// <summary>
        /// Creates a label style in which every field is Empty.
        /// </summary>
        internal LabelInfo()
        {
        }

        /// <summary>
        /// Copies every field of <paramref name="source"/>. A null source gives a label style in
        /// which every field is Empty.
        /// </summary>
        internal LabelInfo(LabelInfo source)
        {
            if (source != null)
            {
                TextAnchor = source.TextAnchor;
                DominantBaseline = source.DominantBaseline;
                WritingMode = source.WritingMode;
                TextDecoration = source.TextDecoration;
                BaselineShift = source.BaselineShift;
                LetterSpacing = source.LetterSpacing;
                WordSpacing = source.WordSpacing;
            }
        }

        /// <summary>
        /// The label style of an element that inherits nothing: every field Empty, so that the
        /// text renderers use their own defaults.
        /// </summary>
        internal static LabelInfo CreateDefault()
        {
            return new LabelInfo();
        }

        /// <summary>
        /// Fills or replaces each field with the matching field of <paramref name="own"/>: a set
        /// field of own wins, an Empty one leaves this field as it is. Returns this instance.
        /// </summary>
        internal LabelInfo Merge(LabelInfo own)
        {
            TextAnchor = SvgValueMerger.MergeString(TextAnchor, own.TextAnchor);
            DominantBaseline = SvgValueMerger.MergeString(DominantBaseline, own.DominantBaseline);
            WritingMode = SvgValueMerger.MergeString(WritingMode, own.WritingMode);
            TextDecoration = SvgValueMerger.MergeString(TextDecoration, own.TextDecoration);
            BaselineShift = SvgValueMerger.MergeString(BaselineShift, own.BaselineShift);
            LetterSpacing = SvgValueMerger.MergeString(LetterSpacing, own.LetterSpacing);
            WordSpacing = SvgValueMerger.MergeString(WordSpacing, own.WordSpacing);
            return this;
        }
    }
}
