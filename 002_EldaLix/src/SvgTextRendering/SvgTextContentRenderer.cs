/*
 * Draws SVG text elements by turning each text chunk into a GDI+ path and painting it with the
 * element's shadow, fill and stroke, or with an outline pen in outline mode. A full pass walks the
 * element's chunks in order. For each nested content element it pushes and pops styles on the
 * render context and chooses the font, format, baseline shift and x/y/dx/dy lists. Each chunk then
 * builds its path, and all chunks share running position indices. Every painted chunk is cached in
 * pathStore, and once the element's update state matches the document's active index, later passes
 * replay that cache through RenderWithoutFill instead of laying the text out again. BuildTextPath
 * repeats the same layout walk to collect geometry only, and FindChunkAt maps a character offset
 * to a chunk.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Drawing;
using Messages;
using EldaLix.SVG;
using EldaLix.SVG.DataType;
using EldaLix.SVG.Interface;
using EldaLix.SVG.Interface.DataType;
using EldaLix.SVG.Paint;
using EldaLix.SVG.Text;
using Rendering;
using Resources2;
using SvgRendering;
using SvgTextEditing;

#endregion

namespace SvgTextRendering
{
    internal class SvgTextContentRenderer :
        SvgPathRenderer
    {
        /// <summary>
        /// Compiled once and shared by every instance; ParseFontSize uses a match to decide whether
        /// the text is resolved through SVGLength rather than SVGNumber.
        /// </summary>
        private static readonly Regex lengthPattern =
            new(StringTable.GetLiteral(7344), RegexOptions.Compiled);

        /// <summary>
        /// Chunk list last read from the element by FindChunkAt; Render and BuildTextPath call
        /// TextChunks() directly instead of reading this field.
        /// </summary>
        private List<SvgTextLayout> textChunks;

        /// <summary>
        /// Holds the entries recorded by the last full Render pass; Render clears it before laying
        /// the text out again, and RenderWithoutFill replays it.
        /// </summary>
        private PathStore pathStore;

        /// <summary>
        /// When false, Render only applies the element's transform and lays out or paints nothing.
        /// </summary>
        private bool convertToPath;

        /// <summary>
        /// Set true at construction; within this class it is only read back through GetIsReady.
        /// </summary>
        private bool isReady;

        /// <summary>
        /// Both flags start true, so a new renderer takes the full path-drawing route in Render.
        /// </summary>
        public SvgTextContentRenderer(SVGTextContentElement element) : base(element)
        {
            textChunks = new();
            pathStore = new PathStore();
            SetIsReady(true);
            SetConvertToPath(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetConvertToPath(bool value)
        {
            convertToPath = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool GetConvertToPath()
        {
            return convertToPath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetIsReady(bool value)
        {
            isReady = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool GetIsReady()
        {
            return isReady;
        }

        /// <summary>
        /// Runs a full pass: it walks the text chunks, builds, paints and caches each chunk's path,
        /// or hands off to RenderWithoutFill when the element is already up to date for the active
        /// index. It returns without drawing for a non-text element, disabled path conversion, a
        /// muted document, a missing GPath or a refused TryRenderElement.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Render(Graphics graphics, RenderContext context)
        {
            SVGTextElement textElement = Element as SVGTextElement;
            if (textElement == null)
            {
                return;
            }

            if (!GetConvertToPath())
            {
                Element.TransformPath(graphics, null, context);
                return;
            }

            // A muted document returns before anything is reset, so the cache and GPath keep their
            // last contents.
            if (OwnerDocument.IsMuted())
            {
                return;
            }

            // GPath on the element collects every chunk's geometry below; when it is null there is
            // nowhere to gather it, so nothing is drawn.
            GraphicsPath gPath = ((IPathProvider)textElement).GPath;
            if (gPath == null || !TryRenderElement(graphics, context))
            {
                return;
            }

            try
            {
                // An invisible context returns before any state is cleared, and the finally block
                // still resets the clip.
                if (!context.IsVisible())
                {
                    return;
                }

                // Fast path: a style sheet exists, the element's update state already equals the
                // document's active index, the element is not being edited and no attributes were
                // newly loaded. In that case the cached entries are replayed instead of laying the
                // text out again.
                if (StyleSheet != null && Element.GetUpdateState() == OwnerDocument.GetActiveIndex() &&
                    !textElement.InEdit && !Element.attributesLoaded)
                {
                    RenderWithoutFill(graphics, context);
                    return;
                }

                // Clearing the flag, the cache and GPath together makes this pass the single
                // source of both the cached entries and the element's collected geometry.
                textElement.attributesLoaded = false;
                pathStore.Entries.Clear();
                gPath.Reset();
                // Quality settings are read before BeginContainer and written back inside the
                // container, so the text uses the caller's settings; EndContainer later restores
                // the outer state.
                SmoothingMode smoothingMode = graphics.SmoothingMode;
                TextRenderingHint textRenderingHint = graphics.TextRenderingHint;
                GraphicsContainer graphicsContainer = graphics.BeginContainer();

                graphics.TextRenderingHint = textRenderingHint;
                // pushedElements mirrors the styles pushed on the context, and every element still
                // listed after the loop is popped there. visitedElements records which content
                // elements have already had their position lists taken.
                ArrayList pushedElements = new();
                ISVGElement currentElement = null;
                context.PushStyle(Element);
                pushedElements.Add(textElement);
                graphics.SmoothingMode = smoothingMode;
                SVGElementCollection visitedElements = new();
                // Display and visibility are read after the element's style is pushed, so its own
                // values decide. When either equals its literal, the chunk loop is skipped, but
                // the container is still ended, styles are popped and the update state is set.
                string display = context.FontProperties().Display.Value;
                string visibility = context.FontProperties().Visibility.Value;
                if (display != StringTable.GetLiteral(7396) &&
                    visibility != StringTable.GetLiteral(2788))
                {
                    currentElement = textElement;
                    PointF pathStartPoint = PointF.Empty;
                    string baselineShift = string.Empty;
                    if (!context.TextProperties().BaselineShift.IsEmpty)
                    {
                        baselineShift = context.TextProperties().BaselineShift.Value.Trim();
                    }

                    // Font, format and baseline shift start from the text element's own style.
                    // They are recomputed whenever the loop reaches a chunk owned by a different
                    // content element.
                    float fontSizeValue = GetFontSize(context, textElement);
                    FontStyle fontStyle = GetFontStyle(context);
                    FontFamily fontFamily = GetFontFamily(context);
                    StringFormat stringFormat = GetStringFormat(context);
                    Font currentFont = new(fontFamily, fontSizeValue, fontStyle);
                    float referencedShiftBy =
                        SVGTextContentElement.GetReferencedShiftBy(fontSizeValue, baselineShift);
                    if (!visitedElements.Contains(textElement))
                    {
                        visitedElements.Add(textElement);
                    }

                    Element.ApplyClipPath(graphics, context);

                    SVGLengthList workingXData = null;
                    SVGLengthList workingYData = null;
                    SVGLengthList workingDxData = null;
                    SVGLengthList workingDyData = null;
                    int xIndex = 0;
                    int yIndex = 0;
                    int dxIndex = 0;
                    int dyIndex = 0;
                    // The text element's x, y, dx and dy lists start as the working lists at index
                    // zero. A nested element without its own list keeps consuming the same list
                    // where the previous chunk left off.
                    workingXData = textElement.X;
                    workingYData = textElement.Y;
                    workingDxData = textElement.Dx;
                    workingDyData = textElement.Dy;
                    Element.TransformPath(graphics, null, context);
                    // Chunks arrive in document order, each tied to the content element whose
                    // characters it holds.
                    for (int i = 0; i < textElement.TextChunks().Count; i++)
                    {
                        SvgTextLayout layout = textElement.TextChunks()[i];
                        SVGTextContentElement contentElement = layout.ContentElement;
                        // Styles change only when the owning element changes. If the new owner is
                        // not a child of the current one, the current element's style is popped
                        // first. The new owner's style is pushed only if it is not already listed,
                        // so a return to the parent reuses the style already pushed for it.
                        if (contentElement != currentElement)
                        {
                            if (contentElement.ParentNode != currentElement && pushedElements.Contains(currentElement))
                            {
                                context.PopStyle(currentElement as SVGStyleable);
                                pushedElements.Remove(currentElement);
                            }

                            if (!pushedElements.Contains(contentElement))
                            {
                                context.PushStyle(contentElement);
                                pushedElements.Add(contentElement);
                            }

                            currentElement = contentElement;
                            // The font size is read through the context against the text element,
                            // so it reflects whichever styles are pushed at this point.
                            fontSizeValue = GetFontSize(context, textElement);
                            fontStyle = GetFontStyle(context);
                            fontFamily = GetFontFamily(context);
                            stringFormat = GetStringFormat(context);
                            currentFont = new(fontFamily, fontSizeValue, fontStyle);
                            // When the current style has no baseline shift, the previous running
                            // shift carries over unchanged.
                            if (!context.TextProperties().BaselineShift.IsEmpty)
                            {
                                baselineShift = context.TextProperties().BaselineShift.Value.Trim();
                                // On the first visit to an element that carries the attribute
                                // itself, its shift is added to the running shift, so nested
                                // shifts accumulate; otherwise the running shift is replaced. For
                                // example, a running shift of 4 plus a first-visited child's 3
                                // gives 7 for the child's chunks, while a revisited element gets
                                // its own computed value alone.
                                if (contentElement.GetAttribute(StringTable.GetLiteral(4628)).Trim()
                                        .Length > 0 && !visitedElements.Contains(contentElement))
                                {
                                    referencedShiftBy +=
                                        SVGTextContentElement.GetReferencedShiftBy(fontSizeValue, baselineShift);
                                }
                                else
                                {
                                    referencedShiftBy =
                                        SVGTextContentElement.GetReferencedShiftBy(fontSizeValue, baselineShift);
                                }
                            }
                        }

                        // Position lists are taken only on an element's first visit. Each
                        // non-empty list replaces the working list and restarts its index at 0,
                        // while an empty list leaves the inherited list and index running. A
                        // second chunk from the same element therefore continues with the indices
                        // left by the first.
                        if (!visitedElements.Contains(contentElement))
                        {
                            SVGTextContentElement positionElement = contentElement;
                            if (positionElement != null)
                            {
                                if (positionElement.X.NumberOfItems > 0)
                                {
                                    xIndex = 0;
                                    workingXData = positionElement.X;
                                }

                                if (positionElement.Y.NumberOfItems > 0)
                                {
                                    yIndex = 0;
                                    workingYData = positionElement.Y;
                                }

                                if (positionElement.Dx.NumberOfItems > 0)
                                {
                                    dxIndex = 0;
                                    workingDxData = positionElement.Dx;
                                }

                                if (positionElement.Dy.NumberOfItems > 0)
                                {
                                    dyIndex = 0;
                                    workingDyData = positionElement.Dy;
                                }
                            }

                            visitedElements.Add(contentElement);
                        }

                        layout.DisplayFont = currentFont;
                        // Each chunk gets its own clone of the format, so disposing stringFormat
                        // after the loop leaves the copies held by the layouts in place.
                        layout.LayoutFormat = (StringFormat)stringFormat.Clone();
                        layout.XPositions = workingXData;
                        layout.YPositions = workingYData;
                        layout.XShifts = workingDxData;
                        layout.YShifts = workingDyData;
                        // BuildPath receives the start point and the four indices by reference, so
                        // whatever it advances carries into the next chunk's layout.
                        GraphicsPath graphicsPath = layout.BuildPath(graphics, referencedShiftBy, ref pathStartPoint,
                            ref xIndex, ref yIndex, ref dxIndex, ref dyIndex, context);
                        try
                        {
                            // An empty chunk path is skipped without caching, and the finally
                            // block still disposes it.
                            if (graphicsPath.PointCount == 0)
                            {
                                continue;
                            }

                            baselineShift = string.Empty;
                            // The geometry is added to GPath and cloned into the cache before the
                            // transforms below, so both hold untransformed coordinates, and
                            // RenderWithoutFill applies the transforms again on replay. The false
                            // argument keeps each chunk a separate figure.
                            gPath.AddPath(graphicsPath, false);

                            PathEntry dataItem = new();
                            dataItem.Path = graphicsPath.Clone() as GraphicsPath;
                            // The entry is handed to Style before painting, and Style is read back
                            // into the cache after painting.
                            Style = dataItem;

                            // When the document reports a graphics transform, the path stays in
                            // the element's own coordinates; otherwise the element's matrix and
                            // then the context matrix are applied to it.
                            if (!OwnerDocument.HasGraphicsTransform())
                            {
                                graphicsPath.Transform(textElement.GetTransformMatrix());
                                graphicsPath.Transform(context.Matrix);
                            }

                            if (!context.IsOutlineMode())
                            {
                                // The shadow is drawn first so that fill and stroke paint over it.
                                DrawShadow(context, graphics, graphicsPath);
                                SVGPaint fillPaint = context.GetStyleProperties().GetFill();
                                if (!fillPaint.IsEmpty)
                                {
                                    FillWithPaint(graphics, fillPaint, graphicsPath, textElement, context);
                                }

                                SVGPaint strokePaint = context.GetStrokeProperties().Paint;
                                if (!strokePaint.IsEmpty)
                                {
                                    StrokeWithPaint(graphics, strokePaint, graphicsPath, textElement, context);
                                }
                            }
                            else
                            {
                                // Outline mode skips shadow, fill and stroke and draws only the
                                // path with the context's outline pen.
                                graphics.DrawPath(context.OutlinePen, graphicsPath);
                            }

                            pathStore.Entries.Add(Style);
                        }
                        finally
                        {
                            graphicsPath?.Dispose();
                        }
                    }

                    fontFamily.Dispose();

                    currentFont.Dispose();

                    stringFormat.Dispose();
                }

                // Ends the container opened above, which restores the graphics state saved by
                // BeginContainer.
                graphics.EndContainer(graphicsContainer);
                foreach (SVGStyleable styleable in pushedElements)
                {
                    context.PopStyle(styleable);
                }

                // Only a pass that got this far marks the element as up to date, so the next pass
                // takes the fast path. An early return or an error leaves the state as it was.
                Element.SetUpdateState(OwnerDocument.GetActiveIndex());
            }
            catch (Exception ex)
            {
                // Errors go to the document's load-error handler with message and stack trace
                // instead of being thrown. The update state is left unchanged, so the next pass
                // tries a full render again.
                string[] messageArray =
                {
                    ex.Message,
                    ex.StackTrace
                };
                OwnerDocument.OnLoadError(new ObjectsEventArgs(messageArray, ErrorSeverity.LogWin));
            }
            finally
            {
                // ResetClip runs on every exit from the try block, including early returns and
                // errors.
                if (textElement != null)
                {
                    ResetClip(context);
                }
            }
        }

        /// <summary>
        /// Replays the entries cached by the last full pass without touching fonts or layout. Each
        /// cached path is cloned, transformed the way Render transforms a live chunk, and painted
        /// with the brush and pen stored in its entry, or in outline mode with a pen of the
        /// element's outline colour. Display and visibility come from StyleSheet here, not from the
        /// render context.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderWithoutFill(Graphics graphics, RenderContext context)
        {
            SmoothingMode smoothingMode = graphics.SmoothingMode;
            TextRenderingHint textRenderingHint = graphics.TextRenderingHint;
            GraphicsContainer graphicsContainer = graphics.BeginContainer();
            graphics.SmoothingMode = smoothingMode;
            graphics.TextRenderingHint = textRenderingHint;
            try
            {
                // If either property equals its literal, nothing is drawn, but the finally block
                // still marks the element up to date.
                string display = StyleSheet.GetFontAttributes().Display.Value;
                if (display != StringTable.GetLiteral(7396))
                {
                    string visibility = StyleSheet.GetFontAttributes().Visibility.Value;
                    if (visibility != StringTable.GetLiteral(2788))
                    {
                        Element.TransformPath(graphics, null, context);
                        Element.ApplyClipPath(graphics, context);
                        foreach (PathEntry dataItem in pathStore.Entries)
                        {
                            if (dataItem.Path != null)
                            {
                                // Cloning keeps the cached path untransformed; transforming it in
                                // place would shift it again on every replay.
                                GraphicsPath graphicsPath =
                                    dataItem.Path.Clone() as GraphicsPath;
                                try
                                {
                                    if (!OwnerDocument.HasGraphicsTransform())
                                    {
                                        graphicsPath.Transform(Element.GetTransformMatrix());
                                        graphicsPath.Transform(context.Matrix);
                                    }

                                    // The shadow layer is drawn before fill and stroke and, unlike
                                    // in Render, also in outline mode.
                                    DrawShadowLayer(context, graphics, graphicsPath);
                                    if (!context.IsOutlineMode())
                                    {
                                        // An entry without a brush or without a pen simply draws
                                        // nothing for that part.
                                        if (dataItem.FillBrush != null)
                                        {
                                            graphics.FillPath(dataItem.FillBrush, graphicsPath);
                                        }

                                        if (dataItem.StrokePen != null)
                                        {
                                            graphics.DrawPath(dataItem.StrokePen, graphicsPath);
                                        }
                                    }
                                    else
                                    {
                                        // A new pen is created for each path and disposed right
                                        // after drawing.
                                        Pen pen = new(Element.GetOutlineColor());
                                        try
                                        {
                                            graphics.DrawPath(pen, graphicsPath);
                                        }
                                        finally
                                        {
                                            pen.Dispose();
                                        }
                                    }
                                }
                                finally
                                {
                                    graphicsPath?.Dispose();
                                }
                            }
                        }

                        // The clip is reset only on the visible branch, where it was applied.
                        ResetClip(context);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is reported here, without the stack trace.
                OwnerDocument.OnLoadError(new ObjectsEventArgs(
                    new[]
                    {
                        ex.Message
                    }, ErrorSeverity.LogWin));
            }
            finally
            {
                // The update state is set even after an error, so later passes keep taking this
                // replay path until the state changes or the element is edited.
                Element.SetUpdateState(OwnerDocument.GetActiveIndex());
                graphics.EndContainer(graphicsContainer);
            }
        }

        /// <summary>
        /// Combines FontStyle flags from the current context. The weight, which falls back to a
        /// literal when unset and is compared untrimmed, adds Bold if it equals one of six listed
        /// values. The trimmed style adds Italic on a single value. The trimmed decoration adds
        /// either Strikeout or Underline, never both. Anything unmatched leaves Regular.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FontStyle GetFontStyle(RenderContext context)
        {
            FontStyle result = FontStyle.Regular;
            string fontWeight = StringTable.GetLiteral(1948);
            if (!context.FontProperties().FontWeight.IsEmpty)
            {
                fontWeight = context.FontProperties().FontWeight.Value;
            }

            if (fontWeight == StringTable.GetLiteral(1964) ||
                fontWeight == StringTable.GetLiteral(5568) ||
                fontWeight == StringTable.GetLiteral(12268) ||
                fontWeight == StringTable.GetLiteral(12278) ||
                fontWeight == StringTable.GetLiteral(12288) ||
                fontWeight == StringTable.GetLiteral(12298))
            {
                result |= FontStyle.Bold;
            }

            string fontStyle = StringTable.GetLiteral(1948);
            if (!context.FontProperties().FontStyle.IsEmpty)
            {
                fontStyle = context.FontProperties().FontStyle.Value;
            }

            if (fontStyle.Trim() == StringTable.GetLiteral(2000))
            {
                result |= FontStyle.Italic;
            }

            string decoration = string.Empty;
            if (!context.TextProperties().TextDecoration.IsEmpty)
            {
                decoration = context.TextProperties().TextDecoration.Value.Trim();
            }

            if (decoration == StringTable.GetLiteral(12308))
            {
                result |= FontStyle.Strikeout;
            }
            else if (decoration == StringTable.GetLiteral(2050))
            {
                result |= FontStyle.Underline;
            }

            return result;
        }

        /// <summary>
        /// Returns the first usable family from the context's comma-separated family list. Each
        /// name is trimmed of spaces and single quotes; three names map to the generic serif,
        /// sans-serif and monospace families, and any other name is constructed directly. A name
        /// GDI+ cannot resolve throws, the exception is swallowed and the next name is tried. If
        /// none works, a new family is built from the fallback literal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FontFamily GetFontFamily(RenderContext context)
        {
            string fontFamilyString = StringTable.GetLiteral(934);
            if (!context.FontProperties().FontFamily.IsEmpty)
            {
                fontFamilyString = context.FontProperties().FontFamily.Value;
            }

            string[] array;
            // An empty value uses the single fallback name instead of being split.
            if (fontFamilyString == "")
            {
                array =
                [
                    StringTable.GetLiteral(934)
                ];
            }
            else
            {
                array = fontFamilyString.Split(',');
            }

            // For example, with two names where the first is not installed, the first construction
            // throws and the second name's family is returned.
            foreach (string s in array)
            {
                try
                {
                    string familyName = s.Trim(' ', '\'');
                    FontFamily result;
                    if (familyName == StringTable.GetLiteral(12336))
                    {
                        result = FontFamily.GenericSerif;
                    }
                    else if (familyName == StringTable.GetLiteral(12350))
                    {
                        result = FontFamily.GenericSansSerif;
                    }
                    else if (familyName == StringTable.GetLiteral(12374))
                    {
                        result = FontFamily.GenericMonospace;
                    }
                    else
                    {
                        result = new FontFamily(familyName);
                    }

                    return result;
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            return new FontFamily(StringTable.GetLiteral(934));
        }

        /// <summary>
        /// Builds the format for this renderer's own element; the caller owns the result and
        /// disposes it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public StringFormat GetStringFormat(RenderContext context)
        {
            return CreateStringFormat(Element, context);
        }

        /// <summary>
        /// Starts from a copy of the generic typographic format with near line alignment. A tspan
        /// or tref without its own x list keeps the default alignment, so the text anchor applies
        /// only to elements that set absolute x positions. Otherwise the anchor maps to Center, Far
        /// or Near, and any other value leaves the default.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StringFormat CreateStringFormat(SVGTransformableElement element, RenderContext context)
        {
            StringFormat stringFormat = new(StringFormat.GenericTypographic);
            stringFormat.LineAlignment = StringAlignment.Near;
            bool applyAnchor = true;
            SVGTextContentElement positioningElement;
            if (element is SVGTSpanElement || element is SVGTRefElement)
            {
                positioningElement = (SVGTextContentElement)element;
                if (positioningElement.X.NumberOfItems == 0)
                {
                    applyAnchor = false;
                }
            }

            if (applyAnchor)
            {
                string anchor = string.Empty;
                if (!context.TextProperties().TextAnchor.IsEmpty)
                {
                    anchor = context.TextProperties().TextAnchor.Value;
                }

                if (anchor == StringTable.GetLiteral(2990))
                {
                    stringFormat.Alignment = StringAlignment.Center;
                }
                else if (anchor == StringTable.GetLiteral(1794))
                {
                    stringFormat.Alignment = StringAlignment.Far;
                }
                else if (anchor == StringTable.GetLiteral(1722))
                {
                    stringFormat.Alignment = StringAlignment.Near;
                }
            }

            string writingMode = string.Empty;
            if (!context.TextProperties().WritingMode.IsEmpty)
            {
                writingMode = context.TextProperties().WritingMode.Value.Trim();
            }

            // Two writing-mode values turn on vertical layout and two others right-to-left; any
            // other value keeps horizontal left-to-right.
            if (writingMode == StringTable.GetLiteral(976) ||
                writingMode == StringTable.GetLiteral(984))
            {
                stringFormat.FormatFlags |= StringFormatFlags.DirectionVertical;
            }
            else if (writingMode == StringTable.GetLiteral(12396) ||
                     writingMode == StringTable.GetLiteral(12404))
            {
                stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            }

            // Trailing spaces are always measured, so a run ending in spaces keeps their width
            // when chunks are placed one after another.
            stringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            return stringFormat;
        }

        /// <summary>
        /// Converts a raw font-size string to a number, starting from 12. Text ending in the
        /// literal suffix keeps 12, and text matching lengthPattern is resolved as a viewport
        /// length through SVGLength. The same two literals that GetFontSize maps to 45 and 8 also
        /// keep 12 here, and anything else is parsed as an SVGNumber. A null value throws at
        /// EndsWith.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public float ParseFontSize(string value, ISVGElement element)
        {
            string text = value;
            float result = 12f;
            if (!text.EndsWith(StringTable.GetLiteral(7314)))
            {
                if (lengthPattern.IsMatch(text))
                {
                    result = new SVGLength(text, element, LengthDirection.Viewport).Value;
                }
                else if (!(text == StringTable.GetLiteral(12418)) &&
                         !(text == StringTable.GetLiteral(12434)))
                {
                    result = new SVGNumber(text, StringTable.GetLiteral(2842)).Value;
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the font size already resolved on the context. When it is set, its original text
        /// is checked against two literals that give the fixed sizes 45 and 8, and any other text
        /// returns the parsed Value. When it is unset, the result is 12.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public float GetFontSize(RenderContext context, ISVGElement element)
        {
            string originProvidedText;
            SVGLength fontSizeVLength = context.FontProperties().FontSize;
            if (!fontSizeVLength.IsEmpty)
            {
                originProvidedText = context.FontProperties().FontSize.OriValueStr;

                if (originProvidedText == StringTable.GetLiteral(12418))
                {
                    return 45f;
                }

                if (originProvidedText == StringTable.GetLiteral(12434))
                {
                    return 8f;
                }

                return context.FontProperties().FontSize.Value;
            }

            return 12f;
        }

        /// <summary>
        /// Refreshes textChunks from the element, finds the chunk holding a character offset and
        /// rewrites position relative to that chunk. Chunk lengths are summed in order, an offset
        /// equal to a chunk's end belongs to the next chunk, and the last chunk takes any offset
        /// past the end. With lengths 3, 4 and 5, position 5 gives the second chunk with 2, and
        /// position 20 gives the third with 13. An empty list returns null with position unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SvgTextLayout FindChunkAt(ref int position)
        {
            textChunks = ((SVGTextContentElement)Element).TextChunks();
            SvgTextLayout result = null;
            int offset = 0;
            int index = 0;
            foreach (SvgTextLayout layout in textChunks)
            {
                if (offset + layout.Text.Length > position ||
                    index == textChunks.Count - 1)
                {
                    position -= offset;
                    result = layout;
                    break;
                }

                offset += layout.Text.Length;
                index++;
            }

            return result;
        }

        /// <summary>
        /// Rebuilds path with the geometry of every chunk without painting, using a fresh
        /// RenderContext over StyleSheet. Its style, font, baseline-shift and position-list walk
        /// matches Render's, so the two must change together to keep this path aligned with the
        /// drawn text. Unlike Render, chunks are joined with connect set to true, and no element or
        /// context transform is applied.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BuildTextPath(Graphics graphics, GraphicsPath path)
        {
            path.Reset();
            using RenderContext context =
                new(StyleSheet);
            ArrayList pushedElements = new();
            ISVGElement currentElement;
            context.PushStyle(Element);
            SVGElementCollection visitedElements = new();
            SVGTextContentElement textElement = (SVGTextContentElement)Element;
            pushedElements.Add(textElement);
            currentElement = textElement;
            PointF pathStartPoint = PointF.Empty;
            string baselineShift = string.Empty;
            if (context.TextProperties().BaselineShift.IsEmpty == false)
            {
                baselineShift = context.TextProperties().BaselineShift.Value.Trim();
            }

            float fontSizeValue = GetFontSize(context, textElement);
            FontStyle fontStyle = GetFontStyle(context);
            FontFamily fontFamily = GetFontFamily(context);
            StringFormat stringFormat = GetStringFormat(context);
            Font currentFont = new(fontFamily, fontSizeValue, fontStyle);
            float referencedShiftBy =
                SVGTextContentElement.GetReferencedShiftBy(fontSizeValue, baselineShift);
            if (!visitedElements.Contains(textElement))
            {
                visitedElements.Add(textElement);
            }

            SVGLengthList xList = null;
            SVGLengthList yList = null;
            SVGLengthList dxList = null;
            SVGLengthList dyList = null;
            int xIndex = 0;
            int yIndex = 0;
            int dxIndex = 0;
            int dyIndex = 0;
            xList = textElement.X;
            yList = textElement.Y;
            dxList = textElement.Dx;
            dyList = textElement.Dy;
            foreach (SvgTextLayout layout in textElement
                         .TextChunks())
            {
                SVGTextContentElement svgtextContentElement = layout.ContentElement;
                // Same owner-change handling as in Render: pop when leaving a non-parent owner,
                // push each owner only once, then recompute the font and baseline shift.
                if (svgtextContentElement != currentElement)
                {
                    if (svgtextContentElement.ParentNode != currentElement && pushedElements.Contains(currentElement))
                    {
                        context.PopStyle(currentElement as SVGStyleable);
                        pushedElements.Remove(currentElement);
                    }

                    if (!pushedElements.Contains(svgtextContentElement))
                    {
                        context.PushStyle(svgtextContentElement);
                        pushedElements.Add(svgtextContentElement);
                    }

                    currentElement = svgtextContentElement;
                    fontSizeValue = GetFontSize(context, textElement);
                    fontStyle = GetFontStyle(context);
                    fontFamily = GetFontFamily(context);
                    stringFormat = GetStringFormat(context);
                    currentFont = new(fontFamily, fontSizeValue, fontStyle);
                    if (!context.TextProperties().BaselineShift.IsEmpty)
                    {
                        baselineShift = context.TextProperties().BaselineShift.Value.Trim();
                        if (svgtextContentElement.GetAttribute(StringTable.GetLiteral(4628)).Trim().Length >
                            0 && !visitedElements.Contains(svgtextContentElement))
                        {
                            referencedShiftBy +=
                                SVGTextContentElement.GetReferencedShiftBy(fontSizeValue, baselineShift);
                        }
                        else
                        {
                            referencedShiftBy =
                                SVGTextContentElement.GetReferencedShiftBy(fontSizeValue, baselineShift);
                        }
                    }
                }

                // Same first-visit rule as Render: each non-empty list replaces the working list
                // and restarts its index at zero.
                if (!visitedElements.Contains(svgtextContentElement))
                {
                    if (svgtextContentElement is SVGTextContentElement positionElement)
                    {
                        if (positionElement.X.NumberOfItems > 0)
                        {
                            xIndex = 0;
                            xList = positionElement.X;
                        }

                        if (positionElement.Y.NumberOfItems > 0)
                        {
                            yIndex = 0;
                            yList = positionElement.Y;
                        }

                        if (positionElement.Dx.NumberOfItems > 0)
                        {
                            dxIndex = 0;
                            dxList = positionElement.Dx;
                        }

                        if (positionElement.Dy.NumberOfItems > 0)
                        {
                            dyIndex = 0;
                            dyList = positionElement.Dy;
                        }
                    }

                    visitedElements.Add(svgtextContentElement);
                }

                layout.DisplayFont = currentFont;
                layout.LayoutFormat = (StringFormat)stringFormat.Clone();
                layout.XPositions = xList;
                layout.YPositions = yList;
                layout.XShifts = dxList;
                layout.YShifts = dyList;
                GraphicsPath graphicsPath = layout.BuildPath(graphics, referencedShiftBy, ref pathStartPoint,
                    ref xIndex, ref yIndex, ref dxIndex, ref dyIndex, context);
                try
                {
                    // Empty chunk paths add nothing; the finally block still disposes them.
                    if (graphicsPath.PointCount == 0)
                    {
                        continue;
                    }

                    baselineShift = string.Empty;
                    // Passing true joins the chunk to the previous figure where possible, whereas
                    // Render keeps each chunk a separate figure in GPath.
                    path.AddPath(graphicsPath, true);
                }
                finally
                {
                    graphicsPath?.Dispose();
                }
            }
        }

        /// <summary>
        /// Draws the text element the way a render pass does. A text editor draws the element it
        /// edits through this call, after switching its rendering back on for the call.
        /// </summary>
        internal override void Draw(Graphics graphics, RenderContext context)
        {
            Render(graphics, context);
        }

        /// <summary>
        /// This renderer never supplies a separate text element; every call returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override SVGTextElement CreateTextElement(Graphics graphics)
        {
            return null;
        }
    }
}
