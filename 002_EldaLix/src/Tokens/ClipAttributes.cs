using EldaLix.SVG.DataType;
using StyleMerging;

namespace Tokens
{
    /// <summary>
    /// The compositing part of an element's style snapshot: the opacity of the element together
    /// with its groups, whether content may spill out of its box (overflow) and whether text may
    /// wrap (white-space). A field that the element does not set is Empty and takes the
    /// inherited value when the snapshot is built, so the opacity of a group reaches the
    /// elements in it.
    /// </summary>
    internal class ClipAttributes
    {
        /// <summary>
        /// The opacity, from 0 (transparent) to 1 (opaque).
        /// </summary>
        internal SVGNumber Opacity;

        /// <summary>
        /// The overflow keyword.
        /// </summary>
        internal SVGString Overflow;

        /// <summary>
        /// The white-space keyword.
        /// </summary>
        internal SVGString WhiteSpace;

        /// <summary>
        /// Creates attributes in which every field is Empty.
        /// </summary>
        internal ClipAttributes()
        {
        }

        /// <summary>
        /// Copies every field of <paramref name="source"/>. A null source gives attributes in
        /// which every field is Empty.
        /// </summary>
        internal ClipAttributes(ClipAttributes source)
        {
            if (source != null)
            {
                Opacity = source.Opacity;
                Overflow = source.Overflow;
                WhiteSpace = source.WhiteSpace;
            }
        }

        /// <summary>
        /// The attributes of an element that inherits nothing: opaque, content is shown outside
        /// its box and text wraps.
        /// </summary>
        internal static ClipAttributes CreateDefault()
        {
            ClipAttributes attributes = new ClipAttributes();
            attributes.Opacity = new SVGNumber(1f);
            attributes.Overflow = new SVGString("visible");
            attributes.WhiteSpace = new SVGString("normal");
            return attributes;
        }

        /// <summary>
        /// Fills or replaces each field with the matching field of <paramref name="own"/>: a set
        /// field of own wins, an Empty one leaves this field as it is. Returns this instance.
        /// </summary>
        internal ClipAttributes Merge(ClipAttributes own)
        {
            Opacity = SvgValueMerger.MergeNumber(Opacity, own.Opacity);
            Overflow = SvgValueMerger.MergeString(Overflow, own.Overflow);
            WhiteSpace = SvgValueMerger.MergeString(WhiteSpace, own.WhiteSpace);
            return this;
        }
    }
}
