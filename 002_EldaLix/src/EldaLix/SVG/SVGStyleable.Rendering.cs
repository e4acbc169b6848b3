using System;
using System.Globalization;
using System.Xml;
using App.Session;
using EldaLix.SVG.DataType;
using EldaLix.SVG.Paint;
using Headers.Parsing;

namespace EldaLix.SVG
{
    public partial class SVGStyleable
    {
        /// <summary>
        /// The property holding the colour a text block draws its text in: the attribute the
        /// canvas writes the text colour of its text block style under (VectorControl.ElementImport.cs and
        /// VectorControl.HitTesting.cs).
        /// </summary>
        private static readonly string TextColorProperty = Resources2.StringTable.GetLiteral(2072);

        /// <summary>
        /// The style properties an element's snapshot is built from, by the names they have as
        /// presentation attributes, in the style attribute and in style sheet rules.
        /// </summary>
        private static readonly string[] StylePropertyNames = new string[]
        {
            "fill", "fill-opacity", "fill-rule", "color",
            "stroke", "stroke-opacity", "stroke-width", "stroke-dasharray", "stroke-dashoffset",
            "stroke-linecap", "stroke-linejoin", "stroke-miterlimit",
            "opacity", "display", "visibility",
            "font-family", "font-size", "font-weight", "font-style",
            "text-anchor", "dominant-baseline", "writing-mode", "text-decoration", "baseline-shift",
            "letter-spacing", "word-spacing",
            "overflow", "white-space",
            "marker-start", "marker-end", "clip-path",
            TextColorProperty
        };

        /// <summary>
        /// The priority of the declarations of the style attribute, above that of any style
        /// sheet selector, so they win over rules that are not important.
        /// </summary>
        private const int StyleAttributePriority = 1000000;

        /// <summary>
        /// The update state of an element that was never drawn; no document update state equals
        /// it, so the first pass always draws the element in full.
        /// </summary>
        private const int NeverDrawn = int.MinValue;

        private SessionState styleContainer;
        private int updateState = NeverDrawn;

        /// <summary>
        /// Set when an attribute of the element, or of an ancestor, changed after the element was
        /// last drawn in full, so that the next pass works its style out again instead of
        /// redrawing from the cached pens and brushes. The renderers that redraw from a cache
        /// clear it after a full pass.
        /// </summary>
        public bool attributesLoaded;

        /// <summary>
        /// The element's style snapshot as worked out the last time its style was pushed on a
        /// render context, or set by a renderer. An element whose style was not worked out yet
        /// (one that was never drawn, or lay outside the area drawn) has it worked out on first
        /// use.
        /// </summary>
        internal SessionState StyleContainer
        {
            get { return styleContainer ?? ComputeStyleContainer(); }
            set { styleContainer = value; }
        }

        /// <summary>
        /// Works the element's style snapshot out when it has none yet.
        /// </summary>
        internal void EnsureStyleContainer()
        {
            if (styleContainer == null)
            {
                ComputeStyleContainer();
            }
        }

        /// <summary>
        /// The document update state in which the element was last drawn; int.MinValue before
        /// it was drawn.
        /// </summary>
        public int GetUpdateState()
        {
            return updateState;
        }

        /// <summary>
        /// Records the document update state in which the element has just been drawn.
        /// </summary>
        public void SetUpdateState(int value)
        {
            updateState = value;
        }

        /// <summary>
        /// The stroke part of the element's style snapshot, worked out first when the element has
        /// none yet.
        /// </summary>
        internal SvgStyling.SvgStyle GetPresentationValues()
        {
            return StyleContainer.GetSvgStyle();
        }

        /// <summary>
        /// Marks the style of the element and of its descendants as changed, and its connection
        /// points as to be worked out again, then lets the element take the attribute.
        /// </summary>
        internal override void SetSVGAttribute(string attributeName, string attributeValue)
        {
            MarkStyleChanged(this);
            SVGTransformableElement transformable = this as SVGTransformableElement;
            if (transformable != null)
            {
                transformable.SetConnectionPointsChanged(true);
            }
            base.SetSVGAttribute(attributeName, attributeValue);
        }

        /// <summary>
        /// Sets <see cref="attributesLoaded"/> on the node and on every styleable element below
        /// it, since they inherit from it.
        /// </summary>
        private static void MarkStyleChanged(XmlNode node)
        {
            SVGStyleable styleable = node as SVGStyleable;
            if (styleable != null)
            {
                styleable.attributesLoaded = true;
            }
            for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
            {
                if (child is SVGElement)
                {
                    MarkStyleChanged(child);
                }
            }
        }

        /// <summary>
        /// Works out the element's style snapshot and keeps it as <see cref="StyleContainer"/>.
        /// The snapshot starts as a copy of the parent's (worked out first when the parent has
        /// none, or the default style for an element without a styleable parent); the values the
        /// element sets then replace the inherited ones. The element's values come, from lowest
        /// to highest priority, from its presentation attributes, the rules of the document's
        /// style sheets and its style attribute.
        /// </summary>
        internal SessionState ComputeStyleContainer()
        {
            SessionState inherited = null;
            SVGStyleable parent = ParentNode as SVGStyleable;
            if (parent != null)
            {
                inherited = parent.styleContainer ?? parent.ComputeStyleContainer();
            }
            SessionState state = new SessionState(inherited ?? new SessionState(true));
            ValueCollection values = CollectStyleValues();

            StyleModel.StyleProperties fill = StyleModel.StyleProperties.GetEmptyStyle();
            SvgStyling.SvgStyle stroke = SvgStyling.SvgStyle.GetEmpty();
            SvgPresentation.SvgPresentationAttributes presentation = SvgPresentation.SvgPresentationAttributes.GetEmpty();
            Options.FontAttributes font = new Options.FontAttributes();
            Labels.LabelInfo label = new Labels.LabelInfo();
            Tokens.ClipAttributes clip = new Tokens.ClipAttributes();

            string value;
            if (TryGetValue(values, "fill", out value))
            {
                fill.SetFill(new SVGPaint(value, this, string.Empty));
                presentation.Fill = new SVGString(value);
            }
            if (TryGetValue(values, "fill-opacity", out value))
            {
                fill.SetOpacity(ReadNumber(value, 1f));
            }
            if (TryGetValue(values, "fill-rule", out value))
            {
                fill.SetFamily(new SVGString(value));
            }
            if (TryGetValue(values, "color", out value))
            {
                RGBColor color = ReadColor(value);
                if (color != null)
                {
                    fill.SetColor(color);
                    stroke.Color = color;
                }
            }
            if (TryGetValue(values, "stroke", out value))
            {
                stroke.Paint = new SVGPaint(value, this, string.Empty);
                presentation.Stroke = new SVGString(value);
            }
            if (TryGetValue(values, "stroke-opacity", out value))
            {
                stroke.Opacity = ReadNumber(value, 1f);
            }
            if (TryGetValue(values, "stroke-width", out value))
            {
                SVGLength width = ReadLength(value);
                if (!width.IsEmpty)
                {
                    stroke.Width = new SVGNumber(width.Value);
                    presentation.Width = width;
                }
            }
            if (TryGetValue(values, "stroke-dasharray", out value))
            {
                stroke.DashArray = new SVGString(value);
            }
            if (TryGetValue(values, "stroke-dashoffset", out value))
            {
                stroke.DashOffset = ReadLength(value);
            }
            if (TryGetValue(values, "stroke-linecap", out value))
            {
                stroke.LineCap = new SVGString(value);
            }
            if (TryGetValue(values, "stroke-linejoin", out value))
            {
                stroke.LineJoin = new SVGString(value);
            }
            if (TryGetValue(values, "stroke-miterlimit", out value))
            {
                stroke.MiterLimit = ReadNumber(value, 4f);
            }
            if (TryGetValue(values, "opacity", out value))
            {
                presentation.Opacity = ReadNumber(value, 1f);
                clip.Opacity = ReadNumber(value, 1f);
            }
            if (TryGetValue(values, "display", out value))
            {
                presentation.Display = new SVGString(value);
                font.Display = new SVGString(value);
            }
            if (TryGetValue(values, "visibility", out value))
            {
                font.Visibility = new SVGString(value);
            }
            if (TryGetValue(values, "font-family", out value))
            {
                font.FontFamily = new SVGString(value);
            }
            if (TryGetValue(values, "font-size", out value))
            {
                font.FontSize = ReadLength(value);
            }
            if (TryGetValue(values, "font-weight", out value))
            {
                font.FontWeight = new SVGString(value);
            }
            if (TryGetValue(values, "font-style", out value))
            {
                font.FontStyle = new SVGString(value);
            }
            if (TryGetValue(values, TextColorProperty, out value))
            {
                font.Fill = new SVGString(value);
            }
            if (TryGetValue(values, "text-anchor", out value))
            {
                label.TextAnchor = new SVGString(value);
            }
            if (TryGetValue(values, "dominant-baseline", out value))
            {
                label.DominantBaseline = new SVGString(value);
            }
            if (TryGetValue(values, "writing-mode", out value))
            {
                label.WritingMode = new SVGString(value);
            }
            if (TryGetValue(values, "text-decoration", out value))
            {
                label.TextDecoration = new SVGString(value);
            }
            if (TryGetValue(values, "baseline-shift", out value))
            {
                label.BaselineShift = new SVGString(value);
            }
            if (TryGetValue(values, "letter-spacing", out value))
            {
                label.LetterSpacing = new SVGString(value);
            }
            if (TryGetValue(values, "word-spacing", out value))
            {
                label.WordSpacing = new SVGString(value);
            }
            if (TryGetValue(values, "overflow", out value))
            {
                clip.Overflow = new SVGString(value);
            }
            if (TryGetValue(values, "white-space", out value))
            {
                clip.WhiteSpace = new SVGString(value);
            }
            if (HasAttribute("id"))
            {
                presentation.Id = new SVGString(GetAttribute("id"));
            }
            if (HasAttribute("class"))
            {
                presentation.ClassName = new SVGString(GetAttribute("class"));
            }
            if (HasAttribute("style"))
            {
                presentation.Style = new SVGString(GetAttribute("style"));
            }

            state.SetStyle(state.GetStyle().Merge(fill));
            state.SetSvgStyle(state.GetSvgStyle().Merge(stroke));
            state.SetPresentationAttributes(state.GetPresentationAttributes().Merge(presentation));
            state.SetFontAttributes(new Options.FontAttributes(state.GetFontAttributes()).Merge(font));
            state.SetLabelInfo(new Labels.LabelInfo(state.GetLabelInfo()).Merge(label));
            state.SetClipAttributes(new Tokens.ClipAttributes(state.GetClipAttributes()).Merge(clip));
            state.SetSpecified(true);
            SVGTransformableElement drawn = this as SVGTransformableElement;
            if (drawn != null)
            {
                drawn.TakeStyleReferences(values);
            }
            styleContainer = state;
            return state;
        }

        /// <summary>
        /// Gathers the style values that the element sets: its presentation attributes first,
        /// then the rules of the document's style sheets, which win over them, then the
        /// declarations of its style attribute, which win over the rules unless a rule is
        /// important.
        /// </summary>
        internal ValueCollection CollectStyleValues()
        {
            ValueCollection values = new ValueCollection();
            foreach (string name in StylePropertyNames)
            {
                if (HasAttribute(name))
                {
                    values.Set(name, GetAttribute(name), string.Empty, 0);
                }
            }
            if (OwnerDocument != null)
            {
                OwnerDocument.ApplyStyleRules(this, values);
            }
            string styleText = GetAttribute("style").Trim();
            if (styleText.Length > 0)
            {
                ValueCollection declarations = new ValueCollection(styleText);
                foreach (string name in declarations.Keys())
                {
                    values.Set(name, declarations.GetAttribute(name), declarations.GetValue(name), StyleAttributePriority);
                }
            }
            return values;
        }

        /// <summary>
        /// The value of a property in the collected values, trimmed; false when the property is
        /// not set or blank.
        /// </summary>
        private static bool TryGetValue(ValueCollection values, string name, out string value)
        {
            value = values.Contains(name) ? values.GetAttribute(name).Trim() : string.Empty;
            return value.Length > 0;
        }

        /// <summary>
        /// A number property; text that is not a number gives the default value of the
        /// property.
        /// </summary>
        private static SVGNumber ReadNumber(string text, float defaultValue)
        {
            return new SVGNumber(text, defaultValue.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// A length property in the element's viewport; text that is not a length gives Empty, so
        /// the inherited value stays.
        /// </summary>
        private SVGLength ReadLength(string text)
        {
            SVGLength length = new SVGLength(text, this, LengthDirection.Viewport);
            return length.UnitType == EldaLix.Forms.Adorners.LengthType.SVG_LENGTHTYPE_UNKNOWN ? SVGLength.Empty : length;
        }

        /// <summary>
        /// A colour property; a malformed colour gives null, so the inherited colour stays.
        /// </summary>
        private static RGBColor ReadColor(string text)
        {
            try
            {
                return new RGBColor(text);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
