/*
 * Holds one set of style values (fill, opacity, font family, color and filter) and combines two
 * such sets. Two shared instances serve as the empty style and the default style, and both are
 * handed out by value. Merge fills this set's empty entries from another set and passes entries
 * present on both sides to SvgValueMerger. Color is the exception: the other set's value wins
 * whenever it is set.
 */
using EldaLix.SVG.Paint;
using EldaLix.SVG.Interface.Paint;
using EldaLix.SVG.Interface.DataType;
using EldaLix.SVG.DataType;

namespace StyleModel
{
    /// <summary>
    /// Being a struct, each assignment, return or argument copies all five fields, so changing a
    /// copy through a setter leaves the original untouched.
    /// </summary>
    struct StyleProperties
    {
        SVGPaint fill;
        SVGNumber opacity;
        SVGString family;
        RGBColor color;
        SVGString filter;

        static StyleProperties emptyStyle = new StyleProperties(
            SVGPaint.Empty, 
            SVGNumber.Empty, 
            SVGString.Empty,
            RGBColor.Empty,
            SVGString.Empty);

        /// <summary>
        /// Uses the three-argument constructor, so its color and filter come from table literals
        /// rather than being empty.
        /// </summary>
        static StyleProperties defaultStyle =
            new StyleProperties(
                new SVGPaint(
                    Resources2.StringTable.GetLiteral(2806), 
                    null, 
                    Resources2.StringTable.GetLiteral(2806)),
                new SVGNumber(1f),
                new SVGString(Resources2.StringTable.GetLiteral(0)));

        /// <summary>
        /// Opacity and family are read through interface-typed getters and cast back to their
        /// concrete types.
        /// </summary>
        internal StyleProperties(StyleProperties source)
        {
            fill = source.GetFill();
            opacity = (SVGNumber)source.GetOpacity();
            family = (SVGString)source.GetFamily();
            color = source.color;
            filter = source.filter;
        }

        internal StyleProperties(
            SVGPaint paint,
            SVGNumber number,
            SVGString text)
        {
            fill = paint;
            family = text;
            opacity = number;
            color = new RGBColor(
                Resources2.StringTable.GetLiteral(2806));
            filter = new SVGString(
                Resources2.StringTable.GetLiteral(2788));
        }

        internal StyleProperties(
            SVGPaint paint,
            SVGNumber number,
            SVGString text,
            RGBColor rgbColor,
            SVGString filterText)
        {
            fill = paint;
            family = text;
            opacity = number;
            color = rgbColor;
            filter = filterText;
        }

        public static StyleProperties GetDefaultStyle()
        {
            return defaultStyle;
        }

        public static StyleProperties GetEmptyStyle()
        {
            return emptyStyle;
        }

        public void SetFill(SVGPaint paint)
        {
            fill = paint;
        }

        public SVGPaint GetFill()
        {
            return fill;
        }

        public void SetOpacity(ISVGNumber number)
        {
            // The cast means only an SVGNumber can be stored; any other ISVGNumber implementation
            // fails here.
            opacity = (SVGNumber)number;
        }

        public ISVGNumber GetOpacity()
        {
            return opacity;
        }

        public void SetFamily(ISVGString text)
        {
            family = (SVGString)text;
        }

        public ISVGString GetFamily()
        {
            return family;
        }

        public void SetColor(RGBColor rgbColor)
        {
            color = rgbColor;
        }

        public RGBColor GetColor()
        {
            return color;
        }

        public void SetFilter(SVGString filterText)
        {
            filter = filterText;
        }

        public SVGString GetFilter()
        {
            return filter;
        }

        /// <summary>
        /// Changes this struct in place and also returns a copy of the result. When it is called on
        /// a copy, such as a value from GetDefaultStyle, only the returned copy carries the merge.
        /// </summary>
        internal StyleProperties Merge(
            StyleProperties other)
        {
            //update with data from input
            if (opacity.IsEmpty)
            {
                opacity =
                    (SVGNumber)other.GetOpacity();
            }
            else
            {
                opacity =
                    StyleMerging.SvgValueMerger.MergeNumber(opacity,
                    (SVGNumber)other.GetOpacity());
            }

            if (fill.IsEmpty)
            {
                fill =
                    other.GetFill();
            }
            else
            {
                fill =
                    StyleMerging.SvgValueMerger.MergePaint(fill,
                    other.GetFill());
            }

            if (family.IsEmpty)
            {
                family = (SVGString)other.GetFamily();
            }
            else
            {
                family =
                    StyleMerging.SvgValueMerger.MergeString(family,
                    (SVGString)other.GetFamily());
            }

            // Color has the opposite precedence to the other entries. A non-empty color in other
            // replaces this one, while an empty color in other keeps the current one.
            if (!other.color.IsEmpty)
            {
                color = other.color;
            }

            if (filter.IsEmpty)
            {
                filter = other.filter;
            }
            else
            {
                filter =
                    StyleMerging.SvgValueMerger.MergeString(filter,
                    other.filter);
            }

            return this;
        }
    }
}
