/*
 * Lays out one run of SVG text character by character into a GraphicsPath, records where each
 * character starts and ends, and edits the run's text with undo records. BuildPath does the
 * layout. It reads per-character absolute positions and shifts through indices passed by ref, so a
 * caller can carry the same lists on into the next run, and it fills the three hashtables and the
 * bounds. GetCharLocation, GetCharEndLocation, GetCharBounds, FindCharIndexAt and
 * CreateCharElements read those tables, so their answers reflect the most recent BuildPath call.
 * The four edit methods change the text and write it to the XML text node while the element's
 * LayoutFollowsText flag is held false. They restore the flag afterwards and do not refill the
 * tables themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization;
using System.Xml;
using Rendering;
using Editing.Undo;
using EldaLix.SVG;
using EldaLix.SVG.Document;
using EldaLix.SVG.Interface;
using EldaLix.SVG.Text;
using EldaLix.SVG.DataType;

namespace SvgTextEditing
{
    /// <summary>
    /// Holds the layout state of one text run. The font and StringFormat it holds are disposed in
    /// Dispose, whether they came from the constructor or from the field initializers.
    /// </summary>
    class SvgTextLayout : IDisposable 
    {
        string text = string.Empty;
        /// <summary>
        /// Default font at size 12, used until the constructor or DisplayFont replaces it.
        /// </summary>
        internal Font FontInstance = new Font(Resources2.StringTable.GetLiteral(934), 12);
        /// <summary>
        /// Built from GenericTypographic so the default layout starts from typographic measuring,
        /// not the generic default format.
        /// </summary>
        StringFormat format = new StringFormat( StringFormat.GenericTypographic );
        SVGTextContentElement contentElement;
        /// <summary>
        /// Maps a character's index in text (a boxed int) to the PointF passed to AddString for it,
        /// which is the glyph's top-left origin, not its baseline point.
        /// </summary>
        Hashtable charLocations = new Hashtable();
        /// <summary>
        /// Maps a character index to the pen position after that character, which is where a caret
        /// after it belongs.
        /// </summary>
        Hashtable charEndLocations = new Hashtable();
        RectangleF bounds = RectangleF.Empty;
        XmlText textNode;
        /// <summary>
        /// The four length lists must be assigned before BuildPath, which reads their NumberOfItems
        /// without a null check.
        /// </summary>
        internal SVGLengthList XPositions;
        internal SVGLengthList YPositions;
        internal SVGLengthList XShifts;
        internal SVGLengthList YShifts; 
        /// <summary>
        /// Maps a character index to the float distance (ascent plus baseline offset) that
        /// CreateCharElements adds back to the stored y.
        /// </summary>
        Hashtable charDescents = new Hashtable();
        /// <summary>
        /// Drawn and measured in place of each tab character, so a tab advances the pen by this
        /// string's measured size.
        /// </summary>
        string tabReplacement = Resources2.StringTable.GetLiteral(24);

        
        public SvgTextLayout()
        { }

        /// <summary>
        /// The font and format are kept as given, not copied, so the caller must not dispose them
        /// while this layout is in use; Dispose disposes them.
        /// </summary>
        public SvgTextLayout(string value, Font font, StringFormat stringFormat, SVGTextContentElement element)
        {
            text = value;
            FontInstance = font;
            format = stringFormat;
            contentElement = element;
        }

        /// <summary>
        /// After this call FontInstance and format are null; GetCharBounds then returns
        /// RectangleF.Empty, and BuildPath can no longer be called.
        /// </summary>
        public void Dispose()
        {
            FontInstance.Dispose();
            FontInstance = null;

            format.Dispose();
            format = null;

            GC.SuppressFinalize(this);
            GC.Collect(0);
        }


        /// <summary>
        /// Filled by BuildPath, and returned by the character lookups for an index they hold no
        /// entry for.
        /// </summary>
        public RectangleF Bounds
        {
            get
            {
                return bounds;
            }
            set
            {
                bounds = value;
            }
        }

        /// <summary>
        /// Read-only from outside; only the edit methods below change the text.
        /// </summary>
        public string Text
        {
            get
            {
                return text;
            }
        }

        public XmlText TextNode
        {
            get
            {
                return textNode;
            }
            set
            {
                textNode = value;
            }
        }

        public Font DisplayFont
        {
            get
            {
                return FontInstance;
            }
            set
            {
                // The layout keeps a font of its own: the text renderer disposes the font and
                // family it lays a pass out with once the pass is over.
                FontInstance = value == null ? null : new Font(value.FontFamily.Name, value.Size, value.Style, value.Unit);
            }
        }

        public StringFormat LayoutFormat
        {
            get
            {
                return format;
            }
            set
            {
                format = value;
            }
        }

        public SVGTextContentElement ContentElement
        {
            get
            {
                return contentElement;
            }
            set
            {
                contentElement = value;
            }
        }

        /// <summary>
        /// Adds each character as its own string at a computed point, so per-character x, y, dx and
        /// dy values and spacing can be honoured. position is the pen and is left after the last
        /// character; the four indices advance once per character, so a following run continues at
        /// the next list items. Each character's origin, end point and descent are stored in the
        /// hashtables, and bounds is set. The caller owns the returned path.
        /// </summary>
        public GraphicsPath BuildPath(Graphics graphics, float baselineOffset, ref PointF position, ref int xIndex, ref int yIndex, ref int dxIndex, ref int dyIndex, RenderContext context)
        {
            PointF start;
            string content;
            FontFamily family;
            FontStyle style;
            float size;
            StringFormat layout;
            float spacing, ascent, firstSpacing, secondSpacing, lineHeight;
            string firstValue, secondValue;
            float verticalAdvance, horizontalAdvance;
            float width, height, length, thickness;
            int index;

            start = new PointF(position.X, position.Y);

            charLocations.Clear();         // the point of each character
            charEndLocations.Clear();      // the next point of each characters (where the next character will be rendered)
            charDescents.Clear();          // descend of each characters

            GraphicsPath path = new GraphicsPath();
            path.StartFigure();

            content = text;
            // DisplayFont returns FontInstance, so family, style and size all come from the same
            // font.
            family = DisplayFont.FontFamily;

            style = FontInstance.Style;             // style
            size = FontInstance.Size;               // size
            layout = format;                        // format

            #region Gets the extra spacing added after each character
            
            spacing = 0;
            firstSpacing = 0;
            secondSpacing = 0;
            
            // The letter spacing is added after each character and the word spacing after each
            // space; each one is skipped when it is blank or one of the two excluded keywords. Any
            // parse exception is swallowed: spacing keeps whatever was parsed before the failure,
            // or zero.
            try
            {
                SVGString firstString = context.TextProperties().LetterSpacing;
                firstValue = firstString.Value.Trim();

                if (firstValue.Length > 0 && firstValue != Resources2.StringTable.GetLiteral(5372) && firstValue != Resources2.StringTable.GetLiteral(3988))
                {
                    firstSpacing = new SVGLength(firstValue, contentElement, LengthDirection.Viewport).Value;

                    spacing = firstSpacing;
                }

                SVGString secondString = context.TextProperties().WordSpacing;

                secondValue = secondString.Value.Trim();
                if (secondValue.Length > 0 && secondValue != Resources2.StringTable.GetLiteral(5372) && secondValue != Resources2.StringTable.GetLiteral(3988))
                {
                    secondSpacing = new SVGLength(secondValue, contentElement, LengthDirection.Viewport).Value;
                }
            }
            catch { ; }

            #endregion

            // Gets the ascend of the font

            ascent = (float)family.GetCellAscent(FontStyle.Regular) / (float)family.GetEmHeight(FontStyle.Regular) * size;

            // The ascent above is the cell ascent scaled from design units to the font size: cell
            // ascent 1600 in an em of 2048 at size 12 gives 9.375.
            bool vertical;
            vertical = ((layout.FormatFlags & StringFormatFlags.DirectionVertical) == StringFormatFlags.DirectionVertical);


            // Same scaling with the line spacing: 2304 in an em of 2048 at size 12 gives 13.5.
            // This value later replaces the path's height (or width when vertical).
            lineHeight = (float)FontInstance.FontFamily.GetLineSpacing(FontStyle.Regular) / (float)FontInstance.FontFamily.GetEmHeight(FontStyle.Regular) * FontInstance.Size;

            // Empty text still pulls the pen from the lists at the current indices, so a caret in
            // an empty run lands on the given x and y. The indices are not advanced here.
            if (text.Length > 0)
            {
                // Right-to-left text is walked from the last character to the first, moving the
                // pen leftward. The tables are still keyed by string index, so each entry refers
                // to the same character as in the other branch. This branch does not apply the
                // vertical ascent reduction.
                if ((layout.FormatFlags & StringFormatFlags.DirectionRightToLeft) == StringFormatFlags.DirectionRightToLeft)
                {
                    for (index = text.Length - 1; index >= 0; index--)
                    {
                        // An absolute x or y replaces the pen coordinate only while its list still
                        // has an item at this index, and a dx or dy is then added: x 10 with dx 2
                        // puts the pen at 12. Once a list runs out, the pen simply continues from
                        // the previous advance.
                        if (xIndex < XPositions.NumberOfItems)
                        {
                            position.X = XPositions.GetItem(xIndex).Value;
                        }
                        if (yIndex < YPositions.NumberOfItems)
                        {
                            position.Y = YPositions.GetItem(yIndex).Value;
                        }
                        if (dxIndex < XShifts.NumberOfItems)
                        {
                            position.X = position.X + XShifts.GetItem(dxIndex).Value;
                        }
                        if (dyIndex < YShifts.NumberOfItems)
                        {
                            position.Y = position.Y + YShifts.GetItem(dyIndex).Value;
                        }

                        PointF location;
                        // AddString places the top of the layout box at the point, so the pen is
                        // moved up by ascent plus baseline offset (left when vertical) to put the
                        // baseline on the pen. For example, pen (5, 20), ascent 9.375 and offset 0
                        // give (5, 10.625).
                        location = new PointF(position.X - (!vertical ? 0 : ascent + baselineOffset), position.Y - (vertical ? 0 : ascent + baselineOffset));


                        string curChar;
                        curChar = text[index].ToString();

                        if (text[index] == '\t')
                        {
                            // replaces a tab
                            curChar = tabReplacement;
                        }

                        path.AddString(curChar, family, (int)style, size, location, layout);

                        // All four indices advance for every character, whether or not the lists
                        // had items, which keeps list items aligned with character positions.
                        xIndex++;
                        yIndex++;
                        dxIndex++;
                        dyIndex++;

                        // saves the position
                        charLocations.Add(index, location);

                        SizeF charSize;
                        charSize = graphics.MeasureString(curChar, FontInstance, 280000, layout);
                        // The advance is the measured width scaled by 0.75, plus the letter
                        // spacing, plus the word spacing for a space. Width 8 and letter spacing 1
                        // move the pen left by 7; a space with word spacing 3 moves it by 10.
                        position.X -= charSize.Width * 0.75f + spacing + (text[index] == ' ' ? secondSpacing : 0);
                        
                        // The end point keeps the glyph origin's y and takes the pen's new x.
                        charEndLocations.Add(index, new PointF(position.X, location.Y));
                        charDescents.Add(index, ascent + baselineOffset);
                    }
                }
                else
                {
                    if (vertical)
                    {
                        // For vertical text the ascent is cut to 55%, which shrinks the sideways
                        // offset of each glyph as well as the stored descents and the empty-bounds
                        // box below.
                        ascent *= 0.55f;
                    }

                    for (int j = 0; j < text.Length; j++)
                    {
                        if (xIndex < XPositions.NumberOfItems)
                        {
                            position.X = XPositions.GetItem(xIndex).Value;
                        }
                        if (yIndex < YPositions.NumberOfItems)
                        {
                            position.Y = YPositions.GetItem(yIndex).Value;
                        }
                        if (dxIndex < XShifts.NumberOfItems)
                        {
                            position.X = position.X + XShifts.GetItem(dxIndex).Value;
                        }
                        if (dyIndex < YShifts.NumberOfItems)
                        {
                            position.Y = position.Y + YShifts.GetItem(dyIndex).Value;
                        }

                        PointF location;
                        location = new PointF(position.X - (!vertical ? 0 : ascent + baselineOffset), position.Y - (vertical ? 0 : ascent + baselineOffset));

                        string curChar;
                        curChar = text[j].ToString();

                        if (text[j] == '\t')
                        {
                            // replaces a tab
                            curChar = tabReplacement;
                        }

                        path.AddString(curChar, family, (int)style, size, location, layout);

                        xIndex++;
                        yIndex++;
                        dxIndex++;
                        dyIndex++;

                        // saves the position
                        charLocations.Add(j, location);


                        // Vertical text advances along y using the measured height; horizontal
                        // text advances along x using the width. Both use the same 0.75 scale and
                        // spacing rules.
                        if ((layout.FormatFlags & StringFormatFlags.DirectionVertical) == StringFormatFlags.DirectionVertical)
                        {
                            SizeF verticalSize;
                            verticalSize = graphics.MeasureString(curChar, FontInstance, 280000, layout);
                            verticalAdvance = verticalSize.Height * 0.75f + spacing + (text[j] == ' ' ? secondSpacing : 0);
                            position.Y = position.Y + verticalAdvance;
                            // location is a struct copy, so moving it here leaves the value
                            // already stored in charLocations unchanged; the moved value becomes
                            // the end point stored below.
                            location.Y = location.Y + verticalAdvance;
                            // Storing ascent plus offset lets CreateCharElements turn the glyph
                            // origin back into the pen's baseline position.
                            charDescents.Add(j, ascent + baselineOffset);
                        }
                        else
                        {
                            SizeF horizontalSize;
                            horizontalSize = graphics.MeasureString(curChar, FontInstance, 280000, layout);
                            horizontalAdvance = horizontalSize.Width * 0.75f + spacing + (text[j] == ' ' ? secondSpacing : 0);
                            position.X += horizontalAdvance;
                            location.X = location.X + horizontalAdvance;
                            charDescents.Add(j, ascent + baselineOffset);
                        }


                        charEndLocations.Add(j, location);
                    }
                }
            }
            else
            {
                if (xIndex < XPositions.NumberOfItems)
                {
                    position.X = XPositions.GetItem(xIndex).Value;
                }
                if (yIndex < YPositions.NumberOfItems)
                {
                    position.Y = YPositions.GetItem(yIndex).Value;
                }
                if (dxIndex < XShifts.NumberOfItems)
                {
                    position.X = position.X + XShifts.GetItem(dxIndex).Value;
                }
                if (dyIndex < YShifts.NumberOfItems)
                {
                    position.Y = position.Y + YShifts.GetItem(dyIndex).Value;
                }
            }

            // The path's own extent is kept along the writing direction, but its cross size is
            // replaced by the line height, so the box covers a full line whatever the glyph shapes
            // are.
            bounds = path.GetBounds();

            if (!vertical)
            {
                bounds.Height = lineHeight;
            }
            else
            {
                bounds.Width = lineHeight;
            }


            // RectangleF.IsEmpty is true when width or height is not positive, which happens for
            // empty text or text that draws nothing. A caret-sized box is then placed at the pen's
            // current position: with width 0 and line height 13.5 it becomes 2 by 13.5, its top
            // raised by ascent plus offset.
            if (bounds.IsEmpty)
            {
                if (!vertical)
                {
                    width = (float)Math.Max(2, bounds.Width);
                    height = bounds.Height;
                    if (bounds.Height == 0)
                    {
                        height = (float)FontInstance.FontFamily.GetLineSpacing(FontStyle.Regular) / (float)FontInstance.FontFamily.GetEmHeight(FontStyle.Regular) * FontInstance.Size * 0.75f;
                    }
                    bounds = new RectangleF(new PointF(position.X, position.Y - ascent - baselineOffset), new SizeF(width, height));
                }
                else
                {
                    length = (float)Math.Max(2, bounds.Height);
                    thickness = bounds.Width;
                    if (bounds.Width == 0)
                    {
                        thickness = (float)FontInstance.FontFamily.GetLineSpacing(FontStyle.Regular) / (float)FontInstance.FontFamily.GetEmHeight(FontStyle.Regular) * FontInstance.Size * 0.75f;
                    }

                    bounds = new RectangleF(new PointF(position.X - ascent - baselineOffset, position.Y), new SizeF(thickness, length));
                }
            }

            return path;
        }

        /// <summary>
        /// Returns the stored origin. For an index at or past the end of the text it returns the
        /// last character's end point, where a caret after the text goes. In every other case, such
        /// as empty text, a negative index or no layout yet, it falls back to the top-left of
        /// bounds.
        /// </summary>
        public PointF GetCharLocation(int index)
        {
            if (charLocations.ContainsKey(index))
            {
                return (PointF)charLocations[index];
            }

            if (index >= text.Length && charEndLocations.ContainsKey(text.Length - 1))
            {
                return (PointF)charEndLocations[text.Length - 1];
            }

            return bounds.Location;
        }

        /// <summary>
        /// Uses the same fallbacks as GetCharLocation. At or past the end, both methods return the
        /// same point, so GetCharBounds gives a zero-length box there.
        /// </summary>
        public PointF GetCharEndLocation(int index)
        {
            if (charEndLocations.ContainsKey(index))
            {
                return (PointF)charEndLocations[index];
            }

            if (index >= text.Length && charEndLocations.ContainsKey(text.Length - 1))
            {
                return (PointF)charEndLocations[text.Length - 1];
            }

            return bounds.Location;
        }

        /// <summary>
        /// Builds a box from the character's origin to its end point along the writing direction,
        /// with the line height as its thickness. For example, origin x 7 and end x 14 give a box 7
        /// wide. The vertical length is floored at 1, so a zero advance still yields a visible box.
        /// </summary>
        public RectangleF GetCharBounds(int index)
        {
            RectangleF result;
            float lineHeight, x, y, length;

            if (FontInstance != null && format != null)
            {
                PointF location, endLocation;
                location = GetCharLocation(index);
                endLocation = GetCharEndLocation(index);


                lineHeight = (float)FontInstance.FontFamily.GetLineSpacing(FontStyle.Regular) / (float)FontInstance.FontFamily.GetEmHeight(FontStyle.Regular) * FontInstance.Size;

                if ((format.FormatFlags & StringFormatFlags.DirectionVertical) != StringFormatFlags.DirectionVertical)
                {
                    x = location.X;
                    y = location.Y;
                    length = endLocation.X - location.X;
                    
                    result = new RectangleF(x, y, length, lineHeight);
                }
                else
                {
                    x = location.X;
                    y = location.Y;
                    length = (float)Math.Max(1, endLocation.Y - location.Y);
                    result = new RectangleF(x, y, lineHeight, length);
                }

                return result;
            }
            return RectangleF.Empty;
        }

        /// <summary>
        /// Returns the first character whose origin is at or beyond the point along the writing
        /// axis, which is the caret index before it. With origins at x 0, 7 and 14, a point at x 10
        /// gives 2; a point beyond every origin gives text.Length. It expects BuildPath to have
        /// stored an origin for every index.
        /// </summary>
        public int FindCharIndexAt(ISVGPoint point)
        {
            PointF target;
            int index;
            PointF location;
            target = new PointF(point.X, point.Y);

            for (index = 0; index < text.Length; index++)
            {
                location = (PointF)charLocations[index];

                if ((format.FormatFlags & StringFormatFlags.DirectionVertical) == StringFormatFlags.DirectionVertical)
                {
                    if (location.Y >= target.Y)
                    {
                        return index;
                    }
                }
                else
                {
                    if (location.X >= target.X)
                    {
                        return index;
                    }
                }
            }

            return text.Length;
        }

        /// <summary>
        /// Only an index inside the text, from 0 to Length-1, inserts; any other index, including
        /// Length and negative values, appends through AppendText. The undo record is created
        /// before the text changes and pushed after the node is written.
        /// </summary>
        public string InsertText(int index, string value)
        {
            bool previousFlag;
            Editing.Undo.PendingEdit edit;
            if (index >= 0 && index < text.Length)
            {
                previousFlag = contentElement.LayoutFollowsText;
                try
                {
                    edit = new Editing.Undo.PendingEdit(this, index, 0, string.Empty, value);

                    text = text.Insert(index, value);

                    // LayoutFollowsText is held false while the node is written and restored in
                    // finally, even if the write or the undo push throws.
                    contentElement.LayoutFollowsText = false;

                    // The node is written only when the element's value differs from the new text,
                    // so an unchanged value causes no write.
                    if (contentElement.Value != text)
                    {
                        textNode.Value = text;
                    }
                    contentElement.OwnerDocument.PushUndoRecord(edit);
                }
                finally
                {
                    contentElement.LayoutFollowsText = previousFlag;
                }
            }
            else
            {
                AppendText(value);
            }

            return text;
        }

        /// <summary>
        /// Records an insertion at the old end of the text, then appends. The flag and node-write
        /// rules match InsertText.
        /// </summary>
        public string AppendText(string value)
        {
            bool previousFlag;
            Editing.Undo.PendingEdit edit;
            previousFlag = contentElement.LayoutFollowsText;
            try
            {
                edit = new Editing.Undo.PendingEdit(this, Text.Length, 0, string.Empty, value);

                text += value;

                contentElement.LayoutFollowsText = false;

                if (contentElement.Value != text)
                {
                    textNode.Value = text;
                }
                ContentElement.OwnerDocument.PushUndoRecord(edit);
            }
            finally
            {
                contentElement.LayoutFollowsText = previousFlag;
            }
            return text;
        }

        /// <summary>
        /// Removes only when the whole range lies inside the text; for example, index 3 with count
        /// 2 on a 5-character text is accepted, but count 3 is not. Out of range, no undo record is
        /// made, yet the node is still rewritten with the unchanged text.
        /// </summary>
        public string RemoveText(int index, int count)
        {
            bool previousFlag;
            Editing.Undo.PendingEdit edit;
            previousFlag = contentElement.LayoutFollowsText;
           
            try
            {
                if ((index >= 0) && ((index < text.Length) && ((index + count) <= text.Length)))
                {
                    edit = new Editing.Undo.PendingEdit(this, index, count, text.Substring(index, count), string.Empty);
                    text = text.Substring(0, index) + text.Substring(index + count);
                    contentElement.OwnerDocument.PushUndoRecord(edit);
                }

                contentElement.LayoutFollowsText = false;
                textNode.Value = text;
            }
            finally
            {
                contentElement.LayoutFollowsText = previousFlag;
            }

            return text;
        }

        /// <summary>
        /// Replaces a range without an undo record. The index is clamped into 0..Length and the
        /// count to what remains. On "hello", index 9 with count 3 becomes index 5 and appends;
        /// index 1 with count 10 becomes count 4 and leaves "h" plus the value.
        /// </summary>
        internal void ReplaceText(int index, int count, string value)
        {
            bool previousFlag;

            previousFlag = contentElement.LayoutFollowsText;
            try
            {
                if (contentElement != null)
                {
                    // The element's layout is invalidated and its path and element updated before
                    // the text changes, and the layout is invalidated again once the new text is
                    // written.
                    contentElement.InvalidateTextLayout();
                    contentElement.UpdatePath();
                    contentElement.UpdateElement();
                }

                index = Math.Max(0, Math.Min(index, text.Length));
                count = Math.Min(text.Length - index, count);

                if (index < text.Length)
                {
                    text = text.Remove(index, count);
                    text = text.Insert(index, value);
                }
                else
                {
                    text = text + value;
                }

                contentElement.LayoutFollowsText = false;

                if (textNode != null)
                {
                    textNode.Value = text;
                }
            }
            finally
            {
                contentElement.LayoutFollowsText = previousFlag;
            }

            if (contentElement != null)
            {
                contentElement.InvalidateTextLayout();
            }
        }




        /// <summary>
        /// Returns one text element per non-whitespace character, each a shallow clone of the
        /// template carrying that character and its stored position. Whitespace is skipped, so the
        /// count can be less than text.Length, but positions are still looked up by the original
        /// index. Layout must have run for positions to be written.
        /// </summary>
        internal SVGElementCollection CreateCharElements()
        {
        SVGElementCollection elements;
        SVGTextElement template;
        SVGDocument document;
        bool wasRecording, wasParsing;
        SVGTextElement charElement;
        PointF location;
        float descent;

            elements = new SVGElementCollection();

            template = CreateTemplateElement();
            if (template != null)
            {
                document = contentElement.OwnerDocument;
                wasRecording = document.IsRecording();
                
                // Recording is turned off and isParsing set to true while the clones are built,
                // and both are restored after the loop.
                document.SetRecording(false);

                wasParsing = document.isParsing;
                document.isParsing = true;

                for (int charIndex = 0; charIndex < text.Length; charIndex++)
                {
                    if (!char.IsWhiteSpace(text, charIndex))
                    {
                        // A shallow clone copies the template's attributes but no children;
                        // InnerText then supplies the single character.
                        charElement = template.CloneNode(false) as SVGTextElement;
                        charElement.InnerText = text[charIndex].ToString();

                        if (charLocations.ContainsKey(charIndex))
                        {
                            location = (PointF)charLocations[charIndex];
                            descent = 0.0f;
                            
                            if (charDescents.ContainsKey(charIndex))
                            {
                                descent = (float)charDescents[charIndex];
                            }
                            charElement.WriteAttribute(Resources2.StringTable.GetLiteral(1018), location.X.ToString(CultureInfo.InvariantCulture));
                            // Adding the descent back to the stored origin gives the pen's
                            // baseline y: 10.625 plus 9.375 gives 20 in the horizontal example
                            // above. The values are formatted with the invariant culture so
                            // decimals always use a point.
                            charElement.WriteAttribute(Resources2.StringTable.GetLiteral(1038), (location.Y + descent).ToString(CultureInfo.InvariantCulture));
                        }

                        elements.Add(charElement);
                        
                    }
                }
                document.SetRecording(wasRecording);
                document.isParsing = wasParsing;
            }

            return elements;
        }

        /// <summary>
        /// Builds one text element that carries the run's inherited attributes. It walks from the
        /// content element up through its parents while they are text content elements and stops
        /// after the first SVGTextElement. The four named attributes are skipped. Because an
        /// attribute already set is never overwritten, the nearest element's value wins. It returns
        /// null when there is no element or no owner document.
        /// </summary>
        private SVGTextElement CreateTemplateElement()
        {
        SVGDocument document;
        bool wasRecording, wasParsing;
        SVGTextElement element;

            if (contentElement != null)
            {
                if (contentElement.OwnerDocument != null)
                {
                    document = contentElement.OwnerDocument;

                    wasRecording = document.IsRecording();
                    wasParsing = document.isParsing;
                    document.isParsing = true;

                    // CreateCharElements calls this before changing these settings itself, so each
                    // method saves and restores its own copy of the recording and parsing state.
                    document.SetRecording(false);

                    element = (SVGTextElement)document.CreateElement(document.Prefix, Resources2.StringTable.GetLiteral(2738), document.NamespaceURI);

                    SVGTextContentElement current;
                    for (current = contentElement; current != null; current = current.ParentElement as SVGTextContentElement)
                    {
                        foreach (XmlAttribute attribute in current.Attributes)
                        {
                            if (attribute.Name != Resources2.StringTable.GetLiteral(1018) && attribute.Name != Resources2.StringTable.GetLiteral(1038) && attribute.Name != Resources2.StringTable.GetLiteral(1044) && attribute.Name != Resources2.StringTable.GetLiteral(1030))
                            {
                                if (!element.HasAttribute(attribute.LocalName, attribute.NamespaceURI))
                                {
                                    element.SetNamespacedAttribute(attribute.LocalName, attribute.NamespaceURI, attribute.Value);
                                }
                            }
                        }
                        if (current is SVGTextElement)
                        {
                            break;
                        }
                    }
                    document.SetRecording(wasRecording);
                    document.isParsing = wasParsing;

                    return element;
                }
            }
            
            return null;
        }


        
    }
}
