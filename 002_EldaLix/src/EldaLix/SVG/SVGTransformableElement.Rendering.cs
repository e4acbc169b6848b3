using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml;
using Drawing;
using EldaLix.SVG.BasicShapes;
using EldaLix.SVG.ClipAndMask;
using EldaLix.SVG.DataType;
using EldaLix.SVG.Document;
using EldaLix.SVG.DocumentStructure;
using EldaLix.SVG.Paint;
using EldaLix.SVG.Paths;
using EldaLix.SVG.Text;
using Rendering;

namespace EldaLix.SVG
{
    public partial class SVGTransformableElement
    {
        /// <summary>
        /// Splits a list of numbers written with commas or white space between them.
        /// </summary>
        private static readonly Regex ListSeparator = new Regex(@"[\s,]+");

        private Elements.TextLayout renderer;
        private GraphicsPath textBlockPath = new GraphicsPath();
        private bool connectionPointsChanged = true;
        private string markerStartReference = string.Empty;
        private string markerEndReference = string.Empty;
        private string clipPathReference = string.Empty;

        #region Renderer
        /// <summary>
        /// The renderer that draws the element, made on first use: a text block view for a text
        /// block, a text content renderer for text, and a path renderer for shapes, groups and
        /// everything else. The svg element hands out its own renderer.
        /// </summary>
        internal virtual Elements.TextLayout SVGRenderer
        {
            get
            {
                if (renderer == null)
                {
                    if (this is SVGTextBlockElement)
                    {
                        renderer = new TextRendering.TextBlockView((SVGTextBlockElement)this);
                    }
                    else if (this is SVGTextContentElement)
                    {
                        renderer = new SvgTextRendering.SvgTextContentRenderer((SVGTextContentElement)this);
                    }
                    else
                    {
                        renderer = new SvgRendering.SvgPathRenderer(this);
                    }
                }
                return renderer;
            }
        }

        /// <summary>
        /// Gets the element ready to be drawn and tells whether the renderer draws the element's
        /// own shape. A group or the svg root draws its children here (text blocks excepted,
        /// which the renderer draws after this) and has no shape of its own; a use element draws
        /// the element it names; a text element switched off for editing is not drawn; an image
        /// hands its bitmap to its renderer. Any other element is drawn when it meets the area
        /// the pass draws.
        /// </summary>
        internal bool PrepareToRender(Graphics graphics, RenderContext context)
        {
            SVGTextElement text = this as SVGTextElement;
            if (text != null && !text.RenderEnabled)
            {
                return false;
            }
            if (this is ContainerElement)
            {
                RenderChildren(graphics, context);
                return false;
            }
            SVGUseElement use = this as SVGUseElement;
            if (use != null)
            {
                RenderInstance(use, graphics, context);
                return false;
            }
            SVGImageElement image = this as SVGImageElement;
            if (image != null)
            {
                SVGRenderer.ClipImage = image.GetImage();
            }
            return context.IsInRenderingArea(this);
        }

        /// <summary>
        /// Draws the children of a container in document order, with the container's style in
        /// force and its clip path applied. Text blocks are left to the renderer, which draws
        /// them after the other children; elements that are not drawn (definitions, style
        /// elements, paint servers) are skipped. A child that fails to draw is reported to the
        /// document as a warning.
        /// </summary>
        private void RenderChildren(Graphics graphics, RenderContext context)
        {
            SmoothingMode smoothingMode = graphics.SmoothingMode;
            InterpolationMode interpolationMode = graphics.InterpolationMode;
            System.Drawing.Text.TextRenderingHint textRenderingHint = graphics.TextRenderingHint;
            // The container goes into the pass's lists before its children, so that a hit test
            // walking the list from its end finds a child before the group around it.
            SvgRendering.SvgPathRenderer pathRenderer = SVGRenderer as SvgRendering.SvgPathRenderer;
            if (pathRenderer != null)
            {
                pathRenderer.TrackRenderedElement(context);
            }
            context.PushElement(this);
            GraphicsContainer container = graphics.BeginContainer();
            graphics.SmoothingMode = smoothingMode;
            graphics.InterpolationMode = interpolationMode;
            graphics.TextRenderingHint = textRenderingHint;
            try
            {
                ApplyClipPath(graphics, context);
                foreach (SVGElement child in ChildElements)
                {
                    SVGTransformableElement drawn = child as SVGTransformableElement;
                    if (drawn == null || drawn is SVGTextBlockElement || drawn.SVGRenderer == null)
                    {
                        continue;
                    }
                    try
                    {
                        drawn.SVGRenderer.Render(graphics, context);
                    }
                    catch (Exception ex)
                    {
                        // A child that fails to draw becomes a warning on the document, as a
                        // failing shape does in its renderer, and its siblings are still drawn.
                        if (OwnerDocument != null)
                        {
                            OwnerDocument.OnLoadError(new Messages.ObjectsEventArgs(new object[] { ex.Message }, Messages.ErrorSeverity.Warning));
                        }
                    }
                }
            }
            finally
            {
                context.PopElement(this);
                graphics.EndContainer(container);
            }
        }

        /// <summary>
        /// Draws the element a use element names, moved by the use element's offset and total
        /// matrix. A symbol draws its content, fitted from its viewBox onto the use element's
        /// width and height when both are given. An element that contains the use element is not
        /// drawn, as it would draw itself without end.
        /// </summary>
        private static void RenderInstance(SVGUseElement use, Graphics graphics, RenderContext context)
        {
            EldaLix.SVG.Interface.DataType.SVGElementInstance instance = use.InstanceRoot;
            SVGElement target = instance != null ? instance.CorrespondingElement : null;
            SVGTransformableElement referenced = target as SVGTransformableElement;
            SVGSymbolElement symbol = target as SVGSymbolElement;
            if (symbol == null && (referenced == null || referenced.SVGRenderer == null))
            {
                return;
            }
            for (XmlNode node = use; node != null; node = node.ParentNode)
            {
                if (node == target)
                {
                    return;
                }
            }
            PointF offset = use.Offset;
            using (Matrix placement = new Matrix())
            using (Matrix useMatrix = use.GetDeviceMatrix(null))
            {
                placement.Translate(offset.X, offset.Y);
                placement.Multiply(useMatrix, MatrixOrder.Append);
                if (symbol == null)
                {
                    RenderPlaced(referenced, placement, graphics, context);
                    return;
                }
                SVGRect viewBox = new SVGRect(symbol.GetAttribute("viewBox"));
                float width = use.GetLengthAttribute("width", LengthDirection.Hori, 0f);
                float height = use.GetLengthAttribute("height", LengthDirection.Vect, 0f);
                if (viewBox.Width > 0f && viewBox.Height > 0f && width > 0f && height > 0f)
                {
                    placement.Scale(width / viewBox.Width, height / viewBox.Height, MatrixOrder.Prepend);
                    placement.Translate(-viewBox.X, -viewBox.Y, MatrixOrder.Prepend);
                }
                for (XmlNode child = symbol.FirstChild; child != null; child = child.NextSibling)
                {
                    SVGTransformableElement drawn = child as SVGTransformableElement;
                    if (drawn != null && drawn.SVGRenderer != null)
                    {
                        RenderPlaced(drawn, placement, graphics, context);
                    }
                }
            }
        }

        /// <summary>
        /// Draws an element with its extra matrix set to <paramref name="placement"/> for the
        /// time of the drawing.
        /// </summary>
        private static void RenderPlaced(SVGTransformableElement element, Matrix placement, Graphics graphics, RenderContext context)
        {
            Matrix local = element.GetLocalTransform();
            float[] saved = local.Elements;
            try
            {
                local.Reset();
                local.Multiply(placement);
                element.SVGRenderer.Render(graphics, context);
            }
            finally
            {
                local.Reset();
                using (Matrix restored = new Matrix(saved[0], saved[1], saved[2], saved[3], saved[4], saved[5]))
                {
                    local.Multiply(restored);
                }
            }
        }
        #endregion

        #region Matrices and clip
        /// <summary>
        /// A new matrix from the element's coordinates to the device: the total matrix, then the
        /// extra matrices set on the element and its ancestors (innermost first), then the
        /// context's view transform when a context is given.
        /// </summary>
        internal Matrix GetDeviceMatrix(RenderContext context)
        {
            Matrix matrix = GetTotalMatrix();
            for (XmlNode node = this; node is SVGTransformableElement; node = node.ParentNode)
            {
                Matrix local = ((SVGTransformableElement)node).GetLocalTransform();
                if (!local.IsIdentity)
                {
                    matrix.Multiply(local, MatrixOrder.Append);
                }
            }
            if (context != null)
            {
                matrix.Multiply(context.ViewTransform, MatrixOrder.Append);
            }
            return matrix;
        }

        /// <summary>
        /// Moves a path from the element's coordinates to the device. When the document draws
        /// with the element transforms set on the Graphics, the matrix goes onto the Graphics
        /// instead and the path stays as it is; a null path then only sets the Graphics.
        /// </summary>
        internal void TransformPath(Graphics graphics, GraphicsPath path, RenderContext context)
        {
            using (Matrix matrix = GetDeviceMatrix(context))
            {
                if (OwnerDocument != null && OwnerDocument.HasGraphicsTransform())
                {
                    graphics.MultiplyTransform(matrix, MatrixOrder.Prepend);
                }
                else if (path != null)
                {
                    path.Transform(matrix);
                }
            }
        }

        /// <summary>
        /// Limits drawing on the Graphics to the element's clip path, when its clip-path names a
        /// clipPath element: the outlines of the clip path's children, in the element's
        /// coordinates (or in its bounding box for objectBoundingBox units), moved to the device.
        /// The context keeps the earlier clip so that ResetClip gives it back.
        /// </summary>
        internal void ApplyClipPath(Graphics graphics, RenderContext context)
        {
            EnsureStyleReferences();
            SVGClipPathElement clip = ResolveReference(clipPathReference) as SVGClipPathElement;
            if (clip == null)
            {
                return;
            }
            using (GraphicsPath clipPath = clip.GetClipPath(GetBBox().GDIRect))
            using (Matrix matrix = GetDeviceMatrix(context))
            {
                clipPath.Transform(matrix);
                using (Region region = new Region(clipPath))
                {
                    context.SetClip(graphics, region, this);
                }
            }
        }
        #endregion

        #region Style values
        /// <summary>
        /// The fill part of the element's style snapshot.
        /// </summary>
        internal StyleModel.StyleProperties GetPaintValues()
        {
            return StyleContainer.GetStyle();
        }

        /// <summary>
        /// The shadow part of the element's style snapshot: whether the element is drawn with a
        /// shadow and how far the shadow is moved from it.
        /// </summary>
        internal Counters.CounterInfo GetRenderState()
        {
            return StyleContainer.GetCounterInfo() ?? Counters.CounterInfo.CreateDefault();
        }

        /// <summary>
        /// The colour and opacity the element's label text is drawn in: the text colour of its
        /// style, or its fill colour when the style sets no text colour, with its fill opacity.
        /// </summary>
        public Fill GetLabelFill()
        {
            App.Session.SessionState state = StyleContainer;
            StyleModel.StyleProperties fill = state.GetStyle();
            Options.FontAttributes font = state.GetFontAttributes();
            SVGPaint paint = fill.GetFill();
            if (font != null && !font.Fill.IsEmpty && font.Fill.Value.Trim().Length > 0)
            {
                paint = new SVGPaint(font.Fill.Value, this, string.Empty);
            }
            SVGNumber fillOpacity = (SVGNumber)fill.GetOpacity();
            float opacity = fillOpacity.IsEmpty ? 1f : fillOpacity.Value;
            return new Fill(paint.RgbColor.GDIColor, opacity);
        }

        /// <summary>
        /// The colour the element is outlined in when shapes are drawn as outlines: its stroke
        /// colour when it is stroked with a plain colour, otherwise its fill colour when it is
        /// filled with one, otherwise black.
        /// </summary>
        public Color GetOutlineColor()
        {
            App.Session.SessionState state = StyleContainer;
            SVGPaint stroke = state.GetSvgStyle().Paint;
            if (stroke.PaintType == SVGPaint.PaintTypeRgbColor)
            {
                return stroke.RgbColor.GDIColor;
            }
            SVGPaint fill = state.GetStyle().GetFill();
            if (fill.PaintType == SVGPaint.PaintTypeRgbColor)
            {
                return fill.RgbColor.GDIColor;
            }
            return Color.Black;
        }

        /// <summary>
        /// Whether the element's shadow is filled as well as outlined: true when the element is
        /// filled with anything but none.
        /// </summary>
        public bool FillShadow
        {
            get
            {
                SVGPaint fill = GetPaintValues().GetFill();
                return !fill.IsEmpty && fill.PaintType != SVGPaint.PaintTypeNone && fill.PaintType != SVGPaint.PaintTypeUnknown;
            }
        }

        /// <summary>
        /// Takes the marker and clip path references of the element's style, once its style has
        /// been worked out.
        /// </summary>
        internal void TakeStyleReferences(Headers.Parsing.ValueCollection values)
        {
            markerStartReference = values.Contains("marker-start") ? values.GetAttribute("marker-start").Trim() : string.Empty;
            markerEndReference = values.Contains("marker-end") ? values.GetAttribute("marker-end").Trim() : string.Empty;
            clipPathReference = values.Contains("clip-path") ? values.GetAttribute("clip-path").Trim() : string.Empty;
        }

        /// <summary>
        /// Works the element's style out when it has none yet, so that the references are known.
        /// </summary>
        private void EnsureStyleReferences()
        {
            EnsureStyleContainer();
        }

        /// <summary>
        /// The element a reference names: url(#id), #id or a bare id; null for none, a blank
        /// reference or an id that names nothing.
        /// </summary>
        private XmlElement ResolveReference(string reference)
        {
            if (OwnerDocument == null || reference == null)
            {
                return null;
            }
            string id = reference.Trim();
            if (id.StartsWith("url("))
            {
                int end = id.IndexOf(')');
                id = end > 4 ? id.Substring(4, end - 4) : string.Empty;
            }
            id = id.Trim().Trim('"', '\'').TrimStart('#');
            if (id.Length == 0 || id == "none")
            {
                return null;
            }
            return OwnerDocument.FindElementById(id);
        }
        #endregion

        #region Markers
        /// <summary>
        /// Whether the element can carry markers: lines, polylines, polygons, paths and
        /// connectors.
        /// </summary>
        public bool SupportMarker
        {
            get
            {
                return this is SVGLineElement || this is SVGPointsElement || this is SVGPathElement || this is SVGBranchElement;
            }
        }

        /// <summary>
        /// The marker drawn at the start of the element, named by its marker-start; null when
        /// there is none or the element carries no markers.
        /// </summary>
        public SVGMarkerElement MarkerStart
        {
            get
            {
                if (!SupportMarker)
                {
                    return null;
                }
                EnsureStyleReferences();
                return ResolveReference(markerStartReference) as SVGMarkerElement;
            }
        }

        /// <summary>
        /// The marker drawn at the end of the element, named by its marker-end; null when there
        /// is none or the element carries no markers.
        /// </summary>
        public SVGMarkerElement MarkerEnd
        {
            get
            {
                if (!SupportMarker)
                {
                    return null;
                }
                EnsureStyleReferences();
                return ResolveReference(markerEndReference) as SVGMarkerElement;
            }
        }
        #endregion

        #region Connection points
        /// <summary>
        /// Whether connectors can be attached to the element: every shape with an outline, but
        /// not groups, the svg root, connectors or text.
        /// </summary>
        public bool Connectable
        {
            get
            {
                return this is IPathProvider && !(this is ContainerElement) && !(this is SVGBranchElement)
                    && !(this is SVGTextContentElement) && !(this is SVGTextBlockElement);
            }
        }

        /// <summary>
        /// The element's connection points in its own coordinates, worked out again after its
        /// geometry changed; null when the element has no renderer.
        /// </summary>
        public PointF[] ConnectionPoints
        {
            get
            {
                return SVGRenderer != null ? SVGRenderer.Outline : null;
            }
        }

        /// <summary>
        /// Whether the element's geometry changed since its connection points were last worked
        /// out.
        /// </summary>
        internal bool ConnectionPointsChanged()
        {
            return connectionPointsChanged;
        }

        /// <summary>
        /// Marks the connection points as worked out (false) or as to be worked out again (true).
        /// </summary>
        internal void SetConnectionPointsChanged(bool value)
        {
            connectionPointsChanged = value;
        }

        /// <summary>
        /// Whether the element uses the middles of the sides of its bounding box as connection
        /// points, because it names none of its own in its connection-x and connection-y
        /// attributes.
        /// </summary>
        internal bool UseDefaultConnectedPoint
        {
            get { return BaseConnectionPoints.NumberOfItems == 0; }
        }

        /// <summary>
        /// The connection points the element names: its connection-x and connection-y attributes
        /// are lists of percentages of the bounding box, taken in pairs.
        /// </summary>
        internal SVGPointList BaseConnectionPoints
        {
            get
            {
                string[] xs = SplitList(GetAttribute(EldaLixAttributes.SymbolConnectionXAttribute));
                string[] ys = SplitList(GetAttribute(EldaLixAttributes.SymbolConnectionYAttribute));
                int count = Math.Min(xs.Length, ys.Length);
                SVGPoint[] points = new SVGPoint[count];
                int used = 0;
                for (int i = 0; i < count; i++)
                {
                    float x;
                    float y;
                    if (float.TryParse(xs[i].TrimEnd('%'), NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                        && float.TryParse(ys[i].TrimEnd('%'), NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                    {
                        points[used++] = new SVGPoint(x, y);
                    }
                }
                Array.Resize(ref points, used);
                return new SVGPointList(points);
            }
        }

        /// <summary>
        /// The items of a list attribute; none for a missing or blank attribute.
        /// </summary>
        private static string[] SplitList(string text)
        {
            text = text == null ? string.Empty : text.Trim();
            return text.Length == 0 ? new string[0] : ListSeparator.Split(text);
        }
        #endregion

        #region Text blocks and geometry
        /// <summary>
        /// The outlines of the element's text blocks, each moved by the block's total matrix, as
        /// gathered by the last render.
        /// </summary>
        public GraphicsPath GraphicsPathIncludingTextBlock
        {
            get { return textBlockPath; }
        }

        /// <summary>
        /// Empties <see cref="GraphicsPathIncludingTextBlock"/> before the text blocks are drawn
        /// and gathered again.
        /// </summary>
        public void ResetTextBlockPath()
        {
            textBlockPath.Reset();
        }

        /// <summary>
        /// Takes every attribute of the element again, so that its outline, style and connection
        /// points are worked out anew, and tells the document the element changed.
        /// </summary>
        public void UpdatePath()
        {
            UpdatePath(true);
        }

        /// <summary>
        /// Takes every attribute of the element again, so that its outline, style and connection
        /// points are worked out anew at the next render. With <paramref name="notify"/> the
        /// document is told the element changed, so the canvas repaints it.
        /// </summary>
        public void UpdatePath(bool notify)
        {
            UpdateElement();
            attributesLoaded = true;
            connectionPointsChanged = true;
            InvalidateOutlines();
            if (notify && OwnerDocument != null)
            {
                OwnerDocument.QueueNotification(this);
            }
        }
        #endregion
    }
}
