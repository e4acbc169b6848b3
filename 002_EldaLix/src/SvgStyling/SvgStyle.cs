/*
 * Carries ten SVG property values and combines two styles field by field. The static constructor
 * builds two shared instances once: a default with concrete values and an empty one made from each
 * field type's Empty member. GetDefault and GetEmpty return those instances by value. Merge fills
 * this style's empty fields from another style, resolves fields set on both through
 * SvgValueMerger, and returns the result.
 */
namespace SvgStyling
{
    using System.Security;
    using System.Runtime.CompilerServices;
    using Resources2;

    internal partial struct SvgStyle
    {
        /// <summary>
        /// Assigned only in the static constructor. The accessors return by value, so assigning
        /// fields on what they return leaves these shared instances unchanged.
        /// </summary>
        private static SvgStyle defaultStyle;
        private static SvgStyle emptyStyle;
        public EldaLix.SVG.Paint.SVGPaint Paint;
        public EldaLix.SVG.DataType.SVGNumber Opacity;
        public EldaLix.SVG.DataType.SVGNumber Width;
        public EldaLix.SVG.DataType.SVGString DashArray;
        public EldaLix.SVG.DataType.SVGLength DashOffset;
        public EldaLix.SVG.DataType.SVGString LineCap;
        public EldaLix.SVG.DataType.SVGString LineJoin;
        public EldaLix.SVG.DataType.SVGNumber MiterLimit;
        public EldaLix.SVG.DataType.RGBColor Color;
        public EldaLix.SVG.DataType.SVGString Extra;

        /// <summary>
        /// Copies each field from source. Any reference-typed field values end up shared between
        /// the two styles rather than duplicated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal SvgStyle(SvgStyle source)
        {
            Diagnostics2.Bootstrap.EnsureLoaded();
            Paint = source.Paint;
            Opacity = source.Opacity;
            Width = source.Width;
            DashArray = source.DashArray;
            LineCap = source.LineCap;
            LineJoin = source.LineJoin;
            DashOffset = source.DashOffset;
            MiterLimit = source.MiterLimit;
            Extra = source.Extra;
            Color = source.Color;
        }

        /// <summary>
        /// The static constructor uses this to build both shared instances. Arguments are assigned
        /// in parameter order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SvgStyle(EldaLix.SVG.Paint.SVGPaint paint, EldaLix.SVG.DataType.SVGNumber opacity, EldaLix.SVG.DataType.SVGNumber width, EldaLix.SVG.DataType.SVGString dashArray, EldaLix.SVG.DataType.SVGLength dashOffset, EldaLix.SVG.DataType.SVGString lineCap, EldaLix.SVG.DataType.SVGString lineJoin, EldaLix.SVG.DataType.SVGNumber miterLimit, EldaLix.SVG.DataType.RGBColor color, EldaLix.SVG.DataType.SVGString extra)
        {
            Diagnostics2.Bootstrap.EnsureLoaded();
            Paint = paint;
            Opacity = opacity;
            Width = width;
            DashArray = dashArray;
            DashOffset = dashOffset;
            LineCap = lineCap;
            LineJoin = lineJoin;
            MiterLimit = miterLimit;
            Color = color;
            Extra = extra;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public static SvgStyle GetDefault()
        {
            return defaultStyle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public static SvgStyle GetEmpty()
        {
            return emptyStyle;
        }

        /// <summary>
        /// Mutates this instance and also returns it. Because SvgStyle is a struct, calling Merge
        /// on a readonly field or on a method's return value changes only a temporary copy, so the
        /// returned value is what carries the result. Each field is resolved independently of the
        /// others, so the order of the blocks does not affect the outcome.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal SvgStyle Merge(SvgStyle other)
        {
            // For every field except Color, an empty field here takes other's value outright: an
            // empty Opacity merged with other's 0.5 becomes 0.5. A field that is set here is
            // combined with other's through SvgValueMerger instead.
            if (Opacity.IsEmpty)
            {
                Opacity = other.Opacity;
            }
            else
            {
                Opacity = StyleMerging.SvgValueMerger.MergeNumber(this.Opacity, other.Opacity);
            }
            if (Paint.IsEmpty)
            {
                Paint = other.Paint;
            }
            else
            {
                Paint = StyleMerging.SvgValueMerger.MergePaint(this.Paint, other.Paint);
            }
            if (Width.IsEmpty)
            {
                Width = other.Width;
            }
            else
            {
                Width = StyleMerging.SvgValueMerger.MergeNumber(this.Width, other.Width);
            }
            if (MiterLimit.IsEmpty)
            {
                MiterLimit = other.MiterLimit;
            }
            else
            {
                MiterLimit = StyleMerging.SvgValueMerger.MergeNumber(this.MiterLimit, other.MiterLimit);
            }
            if (LineJoin.IsEmpty)
            {
                LineJoin = other.LineJoin;
            }
            else
            {
                LineJoin = StyleMerging.SvgValueMerger.MergeString(this.LineJoin, other.LineJoin);
            }
            if (LineCap.IsEmpty)
            {
                LineCap = other.LineCap;
            }
            else
            {
                LineCap = StyleMerging.SvgValueMerger.MergeString(this.LineCap, other.LineCap);
            }
            if (DashArray.IsEmpty)
            {
                DashArray = other.DashArray;
            }
            else
            {
                DashArray = StyleMerging.SvgValueMerger.MergeString(this.DashArray, other.DashArray);
            }
            if (DashOffset.IsEmpty)
            {
                DashOffset = other.DashOffset;
            }
            else
            {
                DashOffset = StyleMerging.SvgValueMerger.MergeLength(this.DashOffset, other.DashOffset);
            }
            // Color reverses the precedence and uses no merger. A non-empty color on other always
            // replaces this one, and this color survives only when other's is empty.
            if (!other.Color.IsEmpty)
            {
                Color = other.Color;
            }
            if (Extra.IsEmpty)
            {
                Extra = other.Extra;
            }
            else
            {
                Extra = StyleMerging.SvgValueMerger.MergeString(this.Extra, other.Extra);
            }
            // The caller receives a copy of the updated state, and the instance Merge was called
            // on holds the same values.
            return this;
        }

        /// <summary>
        /// Runs once, before the first call to GetDefault, GetEmpty or an explicitly declared
        /// instance constructor, so both shared styles exist before any caller reads them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static SvgStyle()
        {
            Diagnostics2.Bootstrap.EnsureLoaded();
            // The default sets opacity and width to 1, a zero dash offset in the Viewport
            // direction, and a miter limit of 4, with string literals for paint, dash array, cap
            // and join. Its Color is Empty, so merging the default into a style never changes that
            // style's Color.
            defaultStyle = new SvgStyle(new EldaLix.SVG.Paint.SVGPaint(Resources2.StringTable.GetLiteral(2788), null, Resources2.StringTable.GetLiteral(2788)), new EldaLix.SVG.DataType.SVGNumber(1f), new EldaLix.SVG.DataType.SVGNumber(1f), new EldaLix.SVG.DataType.SVGString(Resources2.StringTable.GetLiteral(2788)), new EldaLix.SVG.DataType.SVGLength(0f, null, EldaLix.SVG.LengthDirection.Viewport), new EldaLix.SVG.DataType.SVGString(Resources2.StringTable.GetLiteral(5350)), new EldaLix.SVG.DataType.SVGString(Resources2.StringTable.GetLiteral(5336)), new EldaLix.SVG.DataType.SVGNumber(4f), EldaLix.SVG.DataType.RGBColor.Empty, EldaLix.SVG.DataType.SVGString.Empty);
            // Every argument is its type's Empty member. What Merge does with these values depends
            // on how each type reports IsEmpty.
            emptyStyle = new SvgStyle(EldaLix.SVG.Paint.SVGPaint.Empty, EldaLix.SVG.DataType.SVGNumber.Empty, EldaLix.SVG.DataType.SVGNumber.Empty, EldaLix.SVG.DataType.SVGString.Empty, EldaLix.SVG.DataType.SVGLength.Empty, EldaLix.SVG.DataType.SVGString.Empty, EldaLix.SVG.DataType.SVGString.Empty, EldaLix.SVG.DataType.SVGNumber.Empty, EldaLix.SVG.DataType.RGBColor.Empty, EldaLix.SVG.DataType.SVGString.Empty);
        }
    }
}
