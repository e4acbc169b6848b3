using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Xml;
using EldaLix.Forms.Adorners;
using EldaLix.SVG.DataType;
using EldaLix.SVG.Interface;
using SvgTextEditing;

namespace EldaLix.SVG.Text
{
    /// <summary>
    /// An element that holds characters of a text: the text element itself and the tspan and
    /// tref elements inside it. Its x, y, dx and dy attributes place its characters one by one;
    /// a list that is empty leaves the characters where the text before them ends. The laid out
    /// runs of characters belong to the text element at the root of the text.
    /// </summary>
    public partial class SVGTextContentElement : ExtendedStyleElement, ISVGElement
    {
        /// <summary>
        /// Font size of a text that sets none, as the text renderer takes it.
        /// </summary>
        internal const float DefaultFontSize = 12f;

        private SVGLengthList x;
        private SVGLengthList y;
        private SVGLengthList dx;
        private SVGLengthList dy;

        /// <summary>
        /// Whether the text layouts follow a change of the element's text nodes.
        /// </summary>
        private bool layoutFollowsText;

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        protected SVGTextContentElement(string prefix, string localName, string ns, Document.SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
            layoutFollowsText = true;
        }

        #region Positions
        /// <summary>
        /// The absolute x positions of the element's characters, in user units.
        /// </summary>
        public SVGLengthList X
        {
            get
            {
                if (x == null)
                {
                    x = new SVGLengthList(GetAttribute("x"), this, LengthDirection.Hori);
                }
                return x;
            }
        }

        /// <summary>
        /// The absolute y positions of the element's characters, in user units.
        /// </summary>
        public SVGLengthList Y
        {
            get
            {
                if (y == null)
                {
                    y = new SVGLengthList(GetAttribute("y"), this, LengthDirection.Vect);
                }
                return y;
            }
        }

        /// <summary>
        /// The shifts along x added to the position of each of the element's characters.
        /// </summary>
        public SVGLengthList Dx
        {
            get
            {
                if (dx == null)
                {
                    dx = new SVGLengthList(GetAttribute("dx"), this, LengthDirection.Hori);
                }
                return dx;
            }
        }

        /// <summary>
        /// The shifts along y added to the position of each of the element's characters.
        /// </summary>
        public SVGLengthList Dy
        {
            get
            {
                if (dy == null)
                {
                    dy = new SVGLengthList(GetAttribute("dy"), this, LengthDirection.Vect);
                }
                return dy;
            }
        }
        #endregion

        #region Text and layout
        /// <summary>
        /// Whether a new value of one of the element's text nodes is taken into the text's
        /// layouts (true unless changed). A layout clears it while it writes its own text into
        /// the node, since it holds that text already.
        /// </summary>
        public bool LayoutFollowsText
        {
            get { return layoutFollowsText; }
            set { layoutFollowsText = value; }
        }

        /// <summary>
        /// Whether the text has runs of characters to lay out, so that it has an outline; the
        /// outline and the places of the characters are measured whenever they are asked for.
        /// False for an element outside a text element.
        /// </summary>
        public bool IsLayoutReady
        {
            get
            {
                SVGTextElement root = GetTextRoot() as SVGTextElement;
                return root != null && root.GetLayouts().Count > 0;
            }
        }

        /// <summary>
        /// The text element this element belongs to: the element itself for a text element, the
        /// nearest enclosing text element for a span. An element outside any text element gives
        /// its outermost enclosing text content element, or itself.
        /// </summary>
        public SVGElement GetTextRoot()
        {
            SVGElement root = this;
            for (XmlNode node = this; node is SVGTextContentElement; node = node.ParentNode)
            {
                root = (SVGElement)node;
                if (node is SVGTextElement)
                {
                    break;
                }
            }
            return root;
        }

        /// <summary>
        /// The laid out runs of the text this element belongs to, in document order: one for
        /// each text node inside the text element and its spans. Empty outside a text element.
        /// </summary>
        internal List<SvgTextLayout> TextChunks()
        {
            SVGTextElement root = GetTextRoot() as SVGTextElement;
            if (root == null)
            {
                return new List<SvgTextLayout>();
            }
            return root.GetLayouts();
        }

        /// <summary>
        /// Marks the text's outline and the places of its characters as out of date, so they
        /// are measured again, and has the text drawn again where it was and where it is now:
        /// called before and after the text of a run is replaced.
        /// </summary>
        public void InvalidateTextLayout()
        {
            OnContentChanged(false);
            SVGElement root = GetTextRoot();
            if (OwnerDocument != null && root.IsActive)
            {
                OwnerDocument.QueueOrNotify(root, true);
            }
        }

        /// <summary>
        /// A text node of the element has a new value: the text must be measured again, and
        /// unless a layout wrote the value itself, the layouts take the new text.
        /// </summary>
        public override void UpdateText()
        {
            OnContentChanged(LayoutFollowsText);
        }

        /// <summary>
        /// Tells the text element at the root that the text or its structure changed.
        /// </summary>
        /// <param name="runsChanged">Whether the runs of text (text nodes and spans) may differ
        /// from the layouts.</param>
        internal void OnContentChanged(bool runsChanged)
        {
            SVGTextElement root = GetTextRoot() as SVGTextElement;
            if (root != null)
            {
                root.OnTextChanged(runsChanged);
            }
        }

        internal override void SetSVGAttribute(string attributeName, string attributeValue)
        {
            switch (attributeName)
            {
                case "x":
                    x = null;
                    break;
                case "y":
                    y = null;
                    break;
                case "dx":
                    dx = null;
                    break;
                case "dy":
                    dy = null;
                    break;
            }
            // Every attribute may change the place or the font of the characters.
            OnContentChanged(false);
            base.SetSVGAttribute(attributeName, attributeValue);
        }
        #endregion

        #region Children
        public override XmlNode AppendChild(XmlNode newChild)
        {
            XmlNode result = base.AppendChild(newChild);
            OnContentChanged(true);
            return result;
        }

        public override XmlNode PrependChild(XmlNode newChild)
        {
            XmlNode result = base.PrependChild(newChild);
            OnContentChanged(true);
            return result;
        }

        public override XmlNode InsertBefore(XmlNode newChild, XmlNode refChild)
        {
            XmlNode result = base.InsertBefore(newChild, refChild);
            OnContentChanged(true);
            return result;
        }

        public override XmlNode InsertAfter(XmlNode newChild, XmlNode refChild)
        {
            XmlNode result = base.InsertAfter(newChild, refChild);
            OnContentChanged(true);
            return result;
        }

        public override XmlNode RemoveChild(XmlNode oldChild)
        {
            XmlNode result = base.RemoveChild(oldChild);
            OnContentChanged(true);
            return result;
        }

        public override XmlNode ReplaceChild(XmlNode newChild, XmlNode oldChild)
        {
            XmlNode result = base.ReplaceChild(newChild, oldChild);
            OnContentChanged(true);
            return result;
        }

        public override void RemoveAll()
        {
            base.RemoveAll();
            OnContentChanged(true);
        }
        #endregion

        #region Style
        /// <summary>
        /// The distance the baseline of characters is raised by a baseline-shift value, for a
        /// font of the given size: sub lowers it by a fifth of the font size and super raises it
        /// by a third, a percentage is taken of the font size, and a length (em and ex in the
        /// given font) is used as it is. A blank, baseline or unreadable value gives 0.
        /// </summary>
        public static float GetReferencedShiftBy(float fontSize, string baselineShift)
        {
            string value = (baselineShift ?? string.Empty).Trim();
            if (value.Length == 0 || value == "baseline")
            {
                return 0f;
            }
            if (value == "sub")
            {
                return -fontSize / 5f;
            }
            if (value == "super")
            {
                return fontSize / 3f;
            }
            float number;
            if (value.EndsWith("%"))
            {
                if (float.TryParse(value.Substring(0, value.Length - 1), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    return fontSize * number / 100f;
                }
                return 0f;
            }
            if (value.EndsWith("em") || value.EndsWith("ex"))
            {
                if (float.TryParse(value.Substring(0, value.Length - 2), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    return value.EndsWith("em") ? number * fontSize : number * fontSize / 2f;
                }
                return 0f;
            }
            SVGLength length = new SVGLength(value, null, LengthDirection.Viewport);
            if (length.UnitType == LengthType.SVG_LENGTHTYPE_UNKNOWN)
            {
                return 0f;
            }
            return length.Value;
        }

        /// <summary>
        /// The value of a style property for this element: from its style attribute or its
        /// presentation attribute, otherwise inherited from the nearest ancestor that sets it.
        /// Null when no element sets it.
        /// </summary>
        internal string GetInheritedStyle(string property)
        {
            for (XmlNode node = this; node is SVGElement; node = node.ParentNode)
            {
                string value = GetOwnStyle((SVGElement)node, property);
                if (value != null)
                {
                    return value;
                }
            }
            return null;
        }

        /// <summary>
        /// The value of a style property set on the element itself, by a declaration of its
        /// style attribute (which wins) or by its presentation attribute; null when it sets none
        /// or sets inherit.
        /// </summary>
        internal static string GetOwnStyle(SVGElement element, string property)
        {
            string value = null;
            string style = element.GetAttribute("style");
            if (style.Length > 0)
            {
                foreach (string declaration in style.Split(';'))
                {
                    int colon = declaration.IndexOf(':');
                    if (colon > 0 && declaration.Substring(0, colon).Trim() == property)
                    {
                        value = declaration.Substring(colon + 1).Trim();
                    }
                }
            }
            if (value == null && element.HasAttribute(property))
            {
                value = element.GetAttribute(property).Trim();
            }
            if (value == null || value.Length == 0 || value == "inherit")
            {
                return null;
            }
            return value;
        }

        /// <summary>
        /// The font size of the element's characters in user units: its font-size (em and
        /// percentages of the enclosing font size, the named sizes from medium = 12), otherwise
        /// that of its parent, otherwise 12.
        /// </summary>
        internal float GetComputedFontSize()
        {
            return ComputeFontSize(this);
        }

        private static float ComputeFontSize(SVGElement element)
        {
            SVGElement parent = element.ParentNode as SVGElement;
            string value = GetOwnStyle(element, "font-size");
            if (value == null)
            {
                return parent != null ? ComputeFontSize(parent) : DefaultFontSize;
            }
            float parentSize = parent != null ? ComputeFontSize(parent) : DefaultFontSize;
            float number;
            switch (value)
            {
                case "xx-small":
                    return 7f;
                case "x-small":
                    return 8f;
                case "small":
                    return 10f;
                case "medium":
                    return 12f;
                case "large":
                    return 14f;
                case "x-large":
                    return 18f;
                case "xx-large":
                    return 24f;
                case "smaller":
                    return parentSize / 1.2f;
                case "larger":
                    return parentSize * 1.2f;
            }
            if (value.EndsWith("%"))
            {
                if (float.TryParse(value.Substring(0, value.Length - 1), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    return parentSize * number / 100f;
                }
                return parentSize;
            }
            if (value.EndsWith("em") || value.EndsWith("ex"))
            {
                if (float.TryParse(value.Substring(0, value.Length - 2), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    return value.EndsWith("em") ? number * parentSize : number * parentSize / 2f;
                }
                return parentSize;
            }
            SVGLength length = new SVGLength(value, element, LengthDirection.Viewport);
            if (length.UnitType == LengthType.SVG_LENGTHTYPE_UNKNOWN || length.Value <= 0f)
            {
                return parentSize;
            }
            return length.Value;
        }

        /// <summary>
        /// The font of the element's characters, from its font-family (the first installed
        /// family of the list; serif, sans-serif and monospace give the generic families),
        /// font-size, font-weight, font-style and text-decoration. The size is given as the font's
        /// em size, as the text renderer does.
        /// </summary>
        internal Font CreateLayoutFont()
        {
            FontStyle style = FontStyle.Regular;
            string weight = GetInheritedStyle("font-weight");
            if (weight == "bold" || weight == "bolder" || weight == "600" || weight == "700" || weight == "800" || weight == "900")
            {
                style |= FontStyle.Bold;
            }
            string fontStyle = GetInheritedStyle("font-style");
            if (fontStyle == "italic" || fontStyle == "oblique")
            {
                style |= FontStyle.Italic;
            }
            string decoration = GetInheritedStyle("text-decoration");
            if (decoration == "underline")
            {
                style |= FontStyle.Underline;
            }
            else if (decoration == "line-through")
            {
                style |= FontStyle.Strikeout;
            }
            FontFamily family = GetLayoutFontFamily(GetInheritedStyle("font-family"));
            try
            {
                return new Font(family, GetComputedFontSize(), style);
            }
            catch (ArgumentException)
            {
                // The family has no face in the requested style.
                return new Font(family, GetComputedFontSize());
            }
        }

        private static FontFamily GetLayoutFontFamily(string families)
        {
            if (families != null)
            {
                foreach (string item in families.Split(','))
                {
                    string name = item.Trim(' ', '\'', '"');
                    switch (name)
                    {
                        case "serif":
                            return FontFamily.GenericSerif;
                        case "sans-serif":
                            return FontFamily.GenericSansSerif;
                        case "monospace":
                            return FontFamily.GenericMonospace;
                    }
                    if (name.Length == 0)
                    {
                        continue;
                    }
                    try
                    {
                        return new FontFamily(name);
                    }
                    catch (ArgumentException)
                    {
                        // Not installed: the next family of the list is tried.
                    }
                }
            }
            return FontFamily.GenericSansSerif;
        }

        /// <summary>
        /// The format the element's characters are laid out with: its text-anchor aligns them
        /// (a span or tref only when it gives x positions of its own, as the text renderer
        /// does), its writing-mode turns them vertical (tb, tb-rl) or right to left (rl, rl-tb),
        /// and trailing spaces are measured.
        /// </summary>
        internal StringFormat CreateLayoutFormat()
        {
            StringFormat format = new StringFormat(StringFormat.GenericTypographic);
            format.LineAlignment = StringAlignment.Near;
            if (this is SVGTextElement || X.NumberOfItems > 0)
            {
                switch (GetInheritedStyle("text-anchor"))
                {
                    case "middle":
                        format.Alignment = StringAlignment.Center;
                        break;
                    case "end":
                        format.Alignment = StringAlignment.Far;
                        break;
                    case "start":
                        format.Alignment = StringAlignment.Near;
                        break;
                }
            }
            switch (GetInheritedStyle("writing-mode"))
            {
                case "tb":
                case "tb-rl":
                    format.FormatFlags |= StringFormatFlags.DirectionVertical;
                    break;
                case "rl":
                case "rl-tb":
                    format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                    break;
            }
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            return format;
        }

        /// <summary>
        /// How far the element's characters are raised above the baseline of the text: the
        /// baseline-shift of the element and of each enclosing span up to the text element,
        /// added up, each taken in the font size of the element that sets it.
        /// </summary>
        internal float GetBaselineOffset()
        {
            float offset = 0f;
            for (XmlNode node = this; node is SVGTextContentElement; node = node.ParentNode)
            {
                SVGTextContentElement element = (SVGTextContentElement)node;
                string shift = GetOwnStyle(element, "baseline-shift");
                if (shift != null)
                {
                    offset += GetReferencedShiftBy(element.GetComputedFontSize(), shift);
                }
                if (node is SVGTextElement)
                {
                    break;
                }
            }
            return offset;
        }
        #endregion
    }
}
