/*
 * Bundles an element's presentation values (id, style, width, opacity, fill, stroke, class name
 * and display) as a value type with public fields. Two shared instances are built once. The
 * default set has empty strings, a viewport length from empty text and opacity 1; the empty set is
 * built from each type's Empty value. Merge resolves inheritance field by field: it takes the
 * inherited value where the own one is empty, and otherwise combines both through SvgValueMerger.
 */
using EldaLix.SVG.DataType;
using EldaLix.SVG;
using StyleMerging;

namespace SvgPresentation
{
    struct SvgPresentationAttributes
    {
        #region ** variables

        /// <summary>
        /// Both instances are stored once; the getters return struct copies, so assigning a field
        /// on a returned value does not alter the shared instance.
        /// </summary>
        static SvgPresentationAttributes defaultAttributes, emptyAttributes;
        public SVGString Id, Style;
        public SVGLength Width;
        public SVGNumber Opacity;
        public SVGString Fill, Stroke, ClassName, Display;
        #endregion

        #region ** constructor and destructor

        static SvgPresentationAttributes()
        {
            defaultAttributes = new SvgPresentationAttributes(new SVGString(""), new SVGString(""), new SVGLength("", null, LengthDirection.Viewport), new SVGNumber(1f), new SVGString(""), new SVGString(""), new SVGString(""), new SVGString(""));
            emptyAttributes = new SvgPresentationAttributes(SVGString.Empty, SVGString.Empty, SVGLength.Empty, SVGNumber.Empty, SVGString.Empty, SVGString.Empty, SVGString.Empty, SVGString.Empty);
        }

        /// <summary>
        /// initialise the class
        /// </summary>
        /// <param name="source">the default text style.</param>
        internal SvgPresentationAttributes(SvgPresentationAttributes source)
        {
            // Copies each field one by one, giving the same result as plain struct assignment.
            Style = source.Style;
            Id = source.Id;
            Opacity = source.Opacity;
            Width = source.Width;
            Fill = source.Fill;
            Stroke = source.Stroke;
            Display = source.Display;
            ClassName = source.ClassName;
        }



        /// <summary>
        /// initialise the class.
        /// </summary>
        private SvgPresentationAttributes(SVGString id, SVGString style, SVGLength width, SVGNumber opacity, SVGString fill, SVGString stroke, SVGString className, SVGString display)
        {
            // The parameter order differs from the field order, so callers such as the static
            // constructor must pass id before style and class name before display.
            Style = style;
            ClassName = className;
            Id = id;
            Width = width;
            Opacity = opacity;
            Fill = fill;
            Stroke = stroke;
            Display = display;
        }
        #endregion

        #region ** properties

        #region Default
        static public SvgPresentationAttributes GetDefault()
        {
            return defaultAttributes;
        }
        #endregion

        #region Empty
        static public SvgPresentationAttributes GetEmpty()
        {
            return emptyAttributes;
        }
        #endregion
        #endregion

        #region ** methods

        #region JoinInherited
        /// <summary>
        /// join the properties of the specified parameter which inherted.
        /// </summary>
        /// <param name="inherited">the default text style.</param>
        internal SvgPresentationAttributes Merge(SvgPresentationAttributes inherited)
        {
            // Changes this instance and also returns a copy of it. Called on a temporary or a
            // read-only field, it changes only a copy, so callers should use the returned value.
            // For each field, an empty own value is replaced by the inherited one; for example, an
            // empty Fill takes the inherited fill. Field order does not matter, since each field
            // is handled on its own.
            if (Style.IsEmpty)
            {
                Style = inherited.Style;
            }
            else
            {
                Style = SvgValueMerger.MergeString(Style, inherited.Style);
            }
            if (Id.IsEmpty)
            {
                Id = inherited.Id;
            }
            else
            {
                Id = SvgValueMerger.MergeString(Id, inherited.Id);
            }
            if (Width.IsEmpty)
            {
                Width = inherited.Width;
            }
            else
            {
                Width = SvgValueMerger.MergeLength(Width, inherited.Width);
            }
            if (Opacity.IsEmpty)
            {
                Opacity = inherited.Opacity;
            }
            else
            {
                Opacity = SvgValueMerger.MergeNumber(Opacity, inherited.Opacity);
            }
            if (Fill.IsEmpty)
            {
                Fill = inherited.Fill;
            }
            else
            {
                Fill = SvgValueMerger.MergeString(Fill, inherited.Fill);
            }
            if (Stroke.IsEmpty)
            {
                Stroke = inherited.Stroke;
            }
            else
            {
                Stroke = SvgValueMerger.MergeString(Stroke, inherited.Stroke);
            }
            if (ClassName.IsEmpty)
            {
                ClassName = inherited.ClassName;
            }
            else
            {
                ClassName = SvgValueMerger.MergeString(ClassName, inherited.ClassName);
            }
            if (Display.IsEmpty)
            {
                Display = inherited.Display;
            }
            else
            {
                Display = SvgValueMerger.MergeString(Display, inherited.Display);
            }
            return this;
        }
        #endregion
        #endregion
    }
}
