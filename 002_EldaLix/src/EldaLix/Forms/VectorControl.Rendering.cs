using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using EldaLix.SVG;
using EldaLix.SVG.BasicShapes;
using EldaLix.SVG.DocumentStructure;
using Operators;
using Rendering;

namespace EldaLix.Forms
{
    public partial class VectorControl : ScrollableControl
    {
        #region Back buffer
        /// <summary>
        /// Draws the canvas into the back buffer, the bitmap that OnPaint copies onto the screen:
        /// the backdrop around the page, the page in the canvas colour with its background image
        /// tiled over it, the grid when <paramref name="showGrid"/> is set, and the document
        /// through its renderers, as the view transform places them. Only
        /// <paramref name="clipRectangle"/> is drawn again; a buffer made for a new size is drawn
        /// whole. While the canvas content is hidden (a tool or editor is drawing its preview
        /// over it) the buffer keeps what it holds, so the preview moves over an unchanged
        /// picture. The pass collects the drawn elements into ConnectionTargets and the
        /// connectable ones into ConnectionSources, in drawing order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RenderBackBuffer(bool showGrid, Rectangle clipRectangle)
        {
            Size size = this.ClientSize;
            if (size.Width <= 0 || size.Height <= 0)
            {
                return;
            }
            bool newBuffer = false;
            if (BackBuffer == null || BackBuffer.Size != size)
            {
                if (BackBuffer != null)
                {
                    BackBuffer.Dispose();
                }
                BackBuffer = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
                newBuffer = true;
            }
            if (!newBuffer && !GetContentVisible())
            {
                return;
            }
            Rectangle clip = newBuffer ? this.ClientRectangle : Rectangle.Intersect(clipRectangle, this.ClientRectangle);
            if (clip.IsEmpty)
            {
                return;
            }

            using (Graphics graphics = Graphics.FromImage(BackBuffer))
            using (Matrix view = GetViewTransform())
            {
                graphics.SetClip(clip);
                using (SolidBrush backdrop = new SolidBrush(BackdropColor))
                {
                    graphics.FillRectangle(backdrop, clip);
                }

                RectangleF canvas = TransformRectangle(new RectangleF(PointF.Empty, documentSize), view);
                CanvasBounds = canvas;
                using (SolidBrush canvasBrush = new SolidBrush(CanvasFillColor))
                {
                    graphics.FillRectangle(canvasBrush, canvas);
                }
                DrawTiledImage(graphics, CanvasImage, Rectangle.Round(canvas));
                if (showGrid && gridSettings.Size > 0)
                {
                    float step = gridSettings.Size * zoomFactor;
                    DrawGridBackground(graphics, canvas, new SizeF(step, step));
                }

                SVGSVGElement root = svgDocument != null ? svgDocument.RootElement : null;
                if (root != null && root.SVGRenderer != null)
                {
                    graphics.SmoothingMode = renderSmoothing;
                    graphics.TextRenderingHint = RenderTextHint;
                    using (RenderContext context = svgDocument.CreateRenderContext())
                    {
                        context.ViewTransform = view;
                        context.DisplayOptions = DisplayOptions;
                        context.RenderingArea.MakeInfinite();
                        context.RenderingArea.Intersect(clip);
                        ConnectionTargets.Clear();
                        ConnectionSources.Clear();
                        context.RenderedElements = ConnectionTargets;
                        context.ConnectableElements = ConnectionSources;
                        context.CollectRenderedElements = true;
                        root.SVGRenderer.Render(graphics, context);
                    }
                    ContentBounds2 = GetContentBounds(root, view);
                }
                else
                {
                    ContentBounds2 = Rectangle.Empty;
                }
            }
        }

        /// <summary>
        /// The back buffer the canvas is drawn into, made (and drawn) first when there is none
        /// yet.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Bitmap GetBackBuffer()
        {
            if (BackBuffer == null)
            {
                RenderBackBuffer(true, this.ClientRectangle);
            }
            return BackBuffer;
        }

        /// <summary>
        /// How the canvas draws the document: as outlines when <see cref="OutLine"/> is set, with
        /// shadows, with the connection points of connectable shapes collected and, while the
        /// connection tool is active and <see cref="ShowConnectablePoint"/> is set, marked with
        /// crosses in the selection colour. A handler of <see cref="PaintConnectablePoint"/> may
        /// draw a point instead. A new object on every call.
        /// </summary>
        internal DisplayOptions DisplayOptions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                DisplayOptions options = new DisplayOptions();
                options.OutlineMode = ShowSelection;
                options.ShowShadows = true;
                options.ShowConnectionPoints = true;
                options.DrawConnectionMarks = IsHighlighted && ActiveOperator == Operator.Connection;
                options.OutlinePen = new Pen(Color.Black, 1f);
                options.ConnectionMarkPen = new Pen(SelectionColor, 1f);
                options.ConnectionMarkSize = ConnectablePointSize;
                options.ConnectionPointPainter = PaintCustomConnectionPoint;
                return options;
            }
        }

        /// <summary>
        /// The client rectangle the document's content covers: the outline of the root's
        /// children moved to the client; empty when there is no content.
        /// </summary>
        private static Rectangle GetContentBounds(SVGSVGElement root, Matrix view)
        {
            GraphicsPath outline = root.GPath;
            if (outline == null || outline.PointCount == 0)
            {
                return Rectangle.Empty;
            }
            using (GraphicsPath path = (GraphicsPath)outline.Clone())
            using (Matrix matrix = root.GetDeviceMatrix(null))
            {
                matrix.Multiply(view, MatrixOrder.Append);
                path.Transform(matrix);
                return Rectangle.Ceiling(path.GetBounds());
            }
        }

        /// <summary>
        /// The bounds of a rectangle moved by a matrix.
        /// </summary>
        private static RectangleF TransformRectangle(RectangleF rectangle, Matrix matrix)
        {
            PointF[] corners = new PointF[] { rectangle.Location, new PointF(rectangle.Right, rectangle.Bottom) };
            matrix.TransformPoints(corners);
            return RectangleF.FromLTRB(Math.Min(corners[0].X, corners[1].X), Math.Min(corners[0].Y, corners[1].Y),
                Math.Max(corners[0].X, corners[1].X), Math.Max(corners[0].Y, corners[1].Y));
        }
        #endregion

        #region Overlays
        /// <summary>
        /// Draws the selection over the copied back buffer: the outline of the selected elements
        /// as a dashed line in the selection colour, their bounding box when
        /// <see cref="ShowSelectedBounds"/> is set, and, with the transform tool and
        /// <see cref="ShowResizeGrap"/>, the eight resize handles. The handle positions, in the
        /// outline's coordinates and clockwise from the top-left corner, are kept in HandlePoints
        /// for the handle hit test. A single selected connection gets no handles; an empty
        /// selection clears them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawSelectionOverlay(Graphics graphics)
        {
            SVGElementCollection selection = svgDocument != null ? svgDocument.GetSelection() : null;
            if (selection == null || selection.Count == 0)
            {
                HandlePoints = new PointF[0];
                return;
            }
            UpdateOutline(selection);
            if (outlinePath == null || outlinePath.PointCount < 2)
            {
                HandlePoints = new PointF[0];
                return;
            }
            RectangleF bounds = outlinePath.GetBounds();
            float middleX = bounds.X + bounds.Width / 2f;
            float middleY = bounds.Y + bounds.Height / 2f;
            HandlePoints = new PointF[]
            {
                new PointF(bounds.Left, bounds.Top),
                new PointF(middleX, bounds.Top),
                new PointF(bounds.Right, bounds.Top),
                new PointF(bounds.Right, middleY),
                new PointF(bounds.Right, bounds.Bottom),
                new PointF(middleX, bounds.Bottom),
                new PointF(bounds.Left, bounds.Bottom),
                new PointF(bounds.Left, middleY)
            };

            GraphicsContainer state = graphics.BeginContainer();
            try
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                using (Pen pen = new Pen(SelectionColor, 1f))
                {
                    pen.DashStyle = DashStyle.Dash;
                    using (GraphicsPath outline = (GraphicsPath)outlinePath.Clone())
                    {
                        outline.Transform(ViewMatrix);
                        graphics.DrawPath(pen, outline);
                    }

                    PointF[] handles = (PointF[])HandlePoints.Clone();
                    ViewMatrix.TransformPoints(handles);
                    if (ExpandThinShapes)
                    {
                        pen.DashStyle = DashStyle.Dot;
                        graphics.DrawPolygon(pen, new PointF[] { handles[0], handles[2], handles[4], handles[6] });
                    }

                    bool singleConnection = selection.Count == 1 && selection[0] is SVGConnectionElement;
                    if (ShowHandlePoints && !singleConnection && OperatorClassifier.IsTransform(ActiveOperator))
                    {
                        pen.DashStyle = DashStyle.Solid;
                        int half = HandleSize / 2;
                        foreach (PointF handle in handles)
                        {
                            RectangleF box = new RectangleF(handle.X - half, handle.Y - half, HandleSize, HandleSize);
                            graphics.FillRectangle(Brushes.White, box);
                            graphics.DrawRectangle(pen, box.X, box.Y, box.Width, box.Height);
                        }
                    }
                }
            }
            finally
            {
                graphics.EndContainer(state);
            }
        }

        /// <summary>
        /// Marks the point a tool has caught (a node, handle or connection point under the
        /// pointer, kept in PendingPoint in view coordinates) with a small filled circle, so the
        /// user sees where a click will land. Nothing is drawn while no point is caught.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawCenterMarker(Graphics graphics)
        {
            if (!PendingPoint.HasValue)
            {
                return;
            }
            PointF point = PointViewToClient(PendingPoint.Value);
            float size = HandleSize * 2f;
            GraphicsContainer state = graphics.BeginContainer();
            try
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                RectangleF box = new RectangleF(point.X - size / 2f, point.Y - size / 2f, size, size);
                graphics.FillEllipse(CenterBrush, box);
                graphics.DrawEllipse(CenterPen, box);
            }
            finally
            {
                graphics.EndContainer(state);
            }
        }
        #endregion

        #region View
        /// <summary>
        /// Converts a point from view coordinates (the document's user space) to client
        /// coordinates; the inverse of ConvertClientToView.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PointF PointViewToClient(PointF viewPoint)
        {
            PointF[] points = { viewPoint };
            using (Matrix matrix = GetViewTransform())
            {
                matrix.TransformPoints(points);
            }
            return points[0];
        }

        /// <summary>
        /// Sets the scrollable area to the page at the current zoom with the canvas margin around
        /// it. A page sized in percentages has no margin; its area also reaches as far as the
        /// content drawn outside the page.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdateScrollBounds()
        {
            if (svgDocument == null)
            {
                AutoScrollMinSize = Size.Empty;
                return;
            }
            Margin margin = GetCanvasMargin();
            int width = (int)Math.Ceiling(documentSize.Width * zoomFactor) + margin.Left + margin.Right;
            int height = (int)Math.Ceiling(documentSize.Height * zoomFactor) + margin.Top + margin.Bottom;
            if (HasPercentageSize() && !ContentBounds2.IsEmpty)
            {
                width = Math.Max(width, ContentBounds2.Right + GetScrollX());
                height = Math.Max(height, ContentBounds2.Bottom + GetScrollY());
            }
            Size minimum = new Size(Math.Max(0, width), Math.Max(0, height));
            if (AutoScrollMinSize != minimum)
            {
                AutoScrollMinSize = minimum;
            }
        }

        /// <summary>
        /// Zooms so that the whole page fits into the client area, less the content padding on
        /// every side and the rulers when they are shown. The zoom goes through ScaleRatio, which
        /// keeps it within its limits, updates the scroll bounds and raises ScaleChanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void FitCanvasToWindow()
        {
            if (svgDocument == null || documentSize.Width <= 0f || documentSize.Height <= 0f)
            {
                return;
            }
            int rulers = ruler.Visible ? RulerSize : 0;
            float available = ClientSize.Width - rulers - 2 * ContentPadding.Width;
            float availableHeight = ClientSize.Height - rulers - 2 * ContentPadding.Height;
            if (available <= 0f || availableHeight <= 0f)
            {
                return;
            }
            ScaleRatio = Math.Min(available / documentSize.Width, availableHeight / documentSize.Height);
        }
        #endregion
    }
}
