/*
 * Builds the control's ruler brushes and ruler step, and exposes its events and designer-visible
 * settings, most of which pass straight through to private fields or to the SVG document held in
 * svgDocument. The two ruler methods paint one repeating tile of ticks into a bitmap and wrap it
 * in a TextureBrush, while CalculateRulerStep picks a 1-2-5 style step from the zoom scale. Every
 * event keeps its handlers in a private delegate field that is updated with a compare-and-swap
 * loop, so handlers added or removed from different threads do not overwrite each other. Setters
 * that change what is drawn call Invalidate or InvalidateSelection, in most cases only when the
 * value really changes; plain mode settings such as ProtectType or ConnectionType are stored
 * without any repaint.
 */
using EldaLix.SVG;
using EldaLix.SVG.Document;
using EldaLix.Units;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace EldaLix.Forms
{
    public partial class VectorControl : ScrollableControl
    {
        /// <summary>
        /// Builds a tile that is RulerSize pixels wide and ten tick spacings tall, with its ticks
        /// drawn as horizontal lines stacked down its height, so a TextureBrush can repeat it along
        /// a vertical strip.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private TextureBrush CreateHorizontalRuler(float tickSpacing)
        {
            // The tile covers ten minor ticks. For example, tickSpacing = 3.7 gives a 37-pixel tile. If tickSpacing
            // rounds to zero or below, no bitmap is made and null is returned, so callers must
            // handle a null brush.
            int tileLength = (int)Math.Round((double)(10f * tickSpacing), 0);
            // Stays null unless a bitmap is actually drawn.
            TextureBrush brush = null;
            if (tileLength > 0)
            {
                // The bitmap, pen and graphics are all disposed when their using blocks end; the
                // brush is created while they are still alive.
                using (Bitmap image = new Bitmap(this.RulerSize, tileLength))
                {
                    using (Pen pen = new Pen(Color.Black))
                    {
                        using (Graphics graphics = Graphics.FromImage(image))
                        {
                            graphics.Clear(Color.White);
                            // Runs from 0 to 10 inclusive. The last line falls at 10 * tickSpacing, which is
                            // at or just beyond the tile edge, so the next tile's major line at 0
                            // gives the visible repeat.
                            for (int i = 0; i <= 10; i++)
                            {
                                // Tick lengths by index: i = 0 and 10 span the full RulerSize,
                                // even i (2, 4, 6, 8) are 6 pixels long, and odd i are 4 pixels
                                // long, with every tick measured in from the far edge at
                                // RulerSize. With RulerSize = 20, a 6-pixel tick runs from x = 14
                                // to x = 20.
                                if ((i % 10) == 0)
                                {
                                    graphics.DrawLine(pen, 0f, (float)(i * tickSpacing), (float)this.RulerSize, (float)(i * tickSpacing));
                                    continue;
                                }
                                if ((i % 2) == 0)
                                {
                                    graphics.DrawLine(pen, (float)(this.RulerSize - 6), (float)(i * tickSpacing), (float)this.RulerSize, (float)(i * tickSpacing));
                                    continue;
                                }
                                graphics.DrawLine(pen, (float)(this.RulerSize - 4), (float)(i * tickSpacing), (float)this.RulerSize, (float)(i * tickSpacing));
                            }
                            // The brush is made after all eleven lines are drawn, so it tiles the
                            // finished image.
                            brush = new TextureBrush(image);
                        }
                    }
                }
            }
            return brush;
        }

        /// <summary>
        /// Mirror of CreateHorizontalRuler with the axes swapped: the tile is tileLength wide and
        /// RulerSize tall, and the ticks are vertical lines placed at x = i * tickSpacing. It has
        /// the same 10-spacing tile, the same tick lengths and the same null result when the tile
        /// rounds to zero pixels or fewer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private TextureBrush CreateVerticalRuler(float tickSpacing)
        {
            TextureBrush brush = null;
            int tileLength = (int)Math.Round((double)(10f * tickSpacing), 0);
            if (tileLength > 0)
            {
                using (Bitmap image = new Bitmap(tileLength, this.RulerSize))
                {
                    using (Pen pen = new Pen(Color.Black))
                    {
                        using (Graphics graphics = Graphics.FromImage(image))
                        {
                            graphics.Clear(Color.White);
                            // Index 0 and index 10 both draw full-height lines, so a tile's end
                            // line lands where the next tile's start line is drawn.
                            for (int i = 0; i <= 10; i++)
                            {
                                if ((i % 10) == 0)
                                {
                                    graphics.DrawLine(pen, (float)(i * tickSpacing), 0f, (float)(i * tickSpacing), (float)this.RulerSize);
                                    continue;
                                }
                                if ((i % 2) == 0)
                                {
                                    graphics.DrawLine(pen, (float)(i * tickSpacing), (float)(this.RulerSize - 6), (float)(i * tickSpacing), (float)this.RulerSize);
                                    continue;
                                }
                                graphics.DrawLine(pen, (float)(i * tickSpacing), (float)(this.RulerSize - 4), (float)(i * tickSpacing), (float)this.RulerSize);
                            }
                            brush = new TextureBrush(image);
                        }
                    }
                }
            }
            return brush;
        }

        /// <summary>
        /// Turns a zoom scale into a whole-number ruler step: it divides maxZoomPercent by the
        /// scale, keeps the power of ten, and rounds the leading digits down to 1, 2, 5 or 10. The
        /// step is then raised to at least one unit of the ruler's UnitType in pixels, and the
        /// fraction is dropped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private float CalculateRulerStep(float scale)
        {
            float rawStep = this.maxZoomPercent / scale;
            // The cast truncates toward zero instead of flooring. For rawStep = 350, Log10 is
            // about 2.54, so exponent = 2 and mantissa = 3.5. For rawStep = 0.5, Log10 is about
            // -0.30, which truncates to 0, so mantissa = 0.5.
            float exponent = (int)Math.Log10((double)rawStep);
            float mantissa = (float)(rawStep / Math.Pow(10d, (double)exponent));
            float step = 1f;
            // Mantissas below 2, including values under 1 that come from truncating a negative
            // logarithm, keep the step of 1. The mantissa == 10 case can only be hit through float
            // rounding in the division above.
            if (mantissa >= 2f && mantissa < 5f)
            {
                step = 2f;
            }
            else if (mantissa >= 5f && mantissa < 10f)
            {
                step = 5f;
            }
            else if (mantissa == 10f)
            {
                step = 10f;
            }
            // The step is scaled by powers of 10. With exponent 2, a step of 2 becomes
            // 2 * 10^2 = 200.
            float baseValue = 10f;
            step = (float)(step * Math.Pow((double)baseValue, (double)(int)exponent));
            // Floor on the step: it can never be smaller than the pixel length of one ruler unit.
            // For example, a computed step of 1 gives way to a larger one-unit pixel length.
            float minimum = VectorControl.ToPixels(1f, this.ruler.UnitType);
            if (step < minimum)
            {
                step = minimum;
            }
            // The int cast drops any fraction, so a step of 37.8 becomes 37.
            return (float)((int)step);
        }

        /// <summary>
        /// Plain accessor pair for the layoutSuspended flag; nothing is recalculated or repainted
        /// when it is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetLayoutSuspended(bool value)
        {
            this.layoutSuspended = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool GetLayoutSuspended()
        {
            return this.layoutSuspended;
        }

        /// <summary>
        /// Plain accessor pair for dirtyFlag; setting it neither raises an event nor invalidates
        /// the control.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetDirty(bool value)
        {
            this.dirtyFlag = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool GetDirty()
        {
            return this.dirtyFlag;
        }

        /// <summary>
        /// Handlers are stored in SceneChanged2, so any code that raises this event has to invoke
        /// that field.
        /// </summary>
        [Description("当前绘制的场景发生变化时发生"), Category("VectorControl事件")]
        public event EventHandler SceneChanged
        {
            // Lock-free subscribe: read the current delegate, build a combined one, and publish it
            // with CompareExchange only if the field still holds the value that was read. If
            // another thread changed the field in between, CompareExchange returns that newer
            // value and the loop tries again with it, so no concurrent subscription is lost.
            add
            {
                EventHandler handler;
                EventHandler sceneChanged = this.SceneChanged2;
                do
                {
                    handler = sceneChanged;
                    EventHandler handler3 = (EventHandler) Delegate.Combine(handler, value);
                    sceneChanged = Interlocked.CompareExchange<EventHandler>(ref this.SceneChanged2, handler3, handler);
                }
                while (sceneChanged != handler);
            }
            // Same retry loop using Delegate.Remove. Removing a handler that is not subscribed
            // leaves the list as it was, and removing the last one sets the field to null.
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                EventHandler handler;
                EventHandler sceneChanged = this.SceneChanged2;
                do
                {
                    handler = sceneChanged;
                    EventHandler handler3 = (EventHandler) Delegate.Remove(handler, value);
                    sceneChanged = Interlocked.CompareExchange<EventHandler>(ref this.SceneChanged2, handler3, handler);
                }
                while (sceneChanged != handler);
            }
        }

        /// <summary>
        /// Handlers are stored in Loaded2 and use the same compare-and-swap add and remove loop as
        /// SceneChanged.
        /// </summary>
        [Description("当控件第一次变为可见时触发"), Category("VectorControl事件")]
        public event EventHandler Loaded
        {
            add
            {
                EventHandler handler;
                EventHandler loaded = this.Loaded2;
                do
                {
                    handler = loaded;
                    EventHandler handler3 = (EventHandler) Delegate.Combine(handler, value);
                    loaded = Interlocked.CompareExchange<EventHandler>(ref this.Loaded2, handler3, handler);
                }
                while (loaded != handler);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                EventHandler handler;
                EventHandler loaded = this.Loaded2;
                do
                {
                    handler = loaded;
                    EventHandler handler3 = (EventHandler) Delegate.Remove(handler, value);
                    loaded = Interlocked.CompareExchange<EventHandler>(ref this.Loaded2, handler3, handler);
                }
                while (loaded != handler);
            }
        }

        /// <summary>
        /// Backed by elementDroppedHandler and uses the same lock-free add and remove loop; the
        /// handler type carries the element-specific event arguments.
        /// </summary>
        [Description("当图元被拖拽进入控件并加入到Dom树时触发"), Category("VectorControl事件")]
        public event ElementDroppedEventHandler ElementDropped
        {
            add
            {
                ElementDroppedEventHandler handler;
                ElementDroppedEventHandler elementDropped = this.elementDroppedHandler;
                do
                {
                    handler = elementDropped;
                    ElementDroppedEventHandler handler3 = (ElementDroppedEventHandler) Delegate.Combine(handler, value);
                    elementDropped = Interlocked.CompareExchange<ElementDroppedEventHandler>(ref this.elementDroppedHandler, handler3, handler);
                }
                while (elementDropped != handler);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                ElementDroppedEventHandler handler;
                ElementDroppedEventHandler elementDropped = this.elementDroppedHandler;
                do
                {
                    handler = elementDropped;
                    ElementDroppedEventHandler handler3 = (ElementDroppedEventHandler) Delegate.Remove(handler, value);
                    elementDropped = Interlocked.CompareExchange<ElementDroppedEventHandler>(ref this.elementDroppedHandler, handler3, handler);
                }
                while (elementDropped != handler);
            }
        }

        /// <summary>
        /// Backed by paintConnectablePointHandler; subscription follows the same compare-and-swap
        /// pattern as the other events.
        /// </summary>
        [Description("绘制连接点时触发"), Category("VectorControl事件")]
        public event PaintConnectablePointEventHandler PaintConnectablePoint
        {
            add
            {
                PaintConnectablePointEventHandler handler;
                PaintConnectablePointEventHandler paintConnectablePoint = this.paintConnectablePointHandler;
                do
                {
                    handler = paintConnectablePoint;
                    PaintConnectablePointEventHandler handler3 = (PaintConnectablePointEventHandler) Delegate.Combine(handler, value);
                    paintConnectablePoint = Interlocked.CompareExchange<PaintConnectablePointEventHandler>(ref this.paintConnectablePointHandler, handler3, handler);
                }
                while (paintConnectablePoint != handler);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                PaintConnectablePointEventHandler handler;
                PaintConnectablePointEventHandler paintConnectablePoint = this.paintConnectablePointHandler;
                do
                {
                    handler = paintConnectablePoint;
                    PaintConnectablePointEventHandler handler3 = (PaintConnectablePointEventHandler) Delegate.Remove(handler, value);
                    paintConnectablePoint = Interlocked.CompareExchange<PaintConnectablePointEventHandler>(ref this.paintConnectablePointHandler, handler3, handler);
                }
                while (paintConnectablePoint != handler);
            }
        }

        /// <summary>
        /// Handlers are stored in SelectionChanged2 and added or removed with the same retry loop.
        /// </summary>
        [Category("VectorControl事件"), Description("当选区发生改变时触发")]
        public event EventHandler SelectionChanged
        {
            add
            {
                EventHandler handler;
                EventHandler selectionChanged = this.SelectionChanged2;
                do
                {
                    handler = selectionChanged;
                    EventHandler handler3 = (EventHandler) Delegate.Combine(handler, value);
                    selectionChanged = Interlocked.CompareExchange<EventHandler>(ref this.SelectionChanged2, handler3, handler);
                }
                while (selectionChanged != handler);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                EventHandler handler;
                EventHandler selectionChanged = this.SelectionChanged2;
                do
                {
                    handler = selectionChanged;
                    EventHandler handler3 = (EventHandler) Delegate.Remove(handler, value);
                    selectionChanged = Interlocked.CompareExchange<EventHandler>(ref this.SelectionChanged2, handler3, handler);
                }
                while (selectionChanged != handler);
            }
        }

        /// <summary>
        /// Backed by scaleChangedHandler, with the same lock-free add and remove.
        /// </summary>
        [Category("VectorControl事件"), Description("当视图缩放比例变化时触发")]
        public event EventHandler ScaleChanged
        {
            add
            {
                EventHandler handler;
                EventHandler scaleChanged = this.scaleChangedHandler;
                do
                {
                    handler = scaleChanged;
                    EventHandler handler3 = (EventHandler) Delegate.Combine(handler, value);
                    scaleChanged = Interlocked.CompareExchange<EventHandler>(ref this.scaleChangedHandler, handler3, handler);
                }
                while (scaleChanged != handler);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                EventHandler handler;
                EventHandler scaleChanged = this.scaleChangedHandler;
                do
                {
                    handler = scaleChanged;
                    EventHandler handler3 = (EventHandler) Delegate.Remove(handler, value);
                    scaleChanged = Interlocked.CompareExchange<EventHandler>(ref this.scaleChangedHandler, handler3, handler);
                }
                while (scaleChanged != handler);
            }
        }

        /// <summary>
        /// OperatorChanged is stored in guideChangedHandler, so code that raises it must read that
        /// field and not one named after the event.
        /// </summary>
        [Category("VectorControl事件"), Description("当操作方式发生变化时触发")]
        public event EventHandler OperatorChanged
        {
            add
            {
                EventHandler handler;
                EventHandler operatorChanged = this.guideChangedHandler;
                do
                {
                    handler = operatorChanged;
                    EventHandler handler3 = (EventHandler) Delegate.Combine(handler, value);
                    operatorChanged = Interlocked.CompareExchange<EventHandler>(ref this.guideChangedHandler, handler3, handler);
                }
                while (operatorChanged != handler);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                EventHandler handler;
                EventHandler operatorChanged = this.guideChangedHandler;
                do
                {
                    handler = operatorChanged;
                    EventHandler handler3 = (EventHandler) Delegate.Remove(handler, value);
                    operatorChanged = Interlocked.CompareExchange<EventHandler>(ref this.guideChangedHandler, handler3, handler);
                }
                while (operatorChanged != handler);
            }
        }

        /// <summary>
        /// Backed by elementClickHandler with the same compare-and-swap subscription.
        /// </summary>
        [Category("VectorControl事件"), Description("当控件内对象被鼠标单击或双击时触发")]
        public event ElementClickEventHandler ElementClick
        {
            add
            {
                ElementClickEventHandler handler;
                ElementClickEventHandler elementClick = this.elementClickHandler;
                do
                {
                    handler = elementClick;
                    ElementClickEventHandler handler3 = (ElementClickEventHandler) Delegate.Combine(handler, value);
                    elementClick = Interlocked.CompareExchange<ElementClickEventHandler>(ref this.elementClickHandler, handler3, handler);
                }
                while (elementClick != handler);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                ElementClickEventHandler handler;
                ElementClickEventHandler elementClick = this.elementClickHandler;
                do
                {
                    handler = elementClick;
                    ElementClickEventHandler handler3 = (ElementClickEventHandler) Delegate.Remove(handler, value);
                    elementClick = Interlocked.CompareExchange<ElementClickEventHandler>(ref this.elementClickHandler, handler3, handler);
                }
                while (elementClick != handler);
            }
        }

        /// <summary>
        /// ElementConnecting is stored in the ElementConnect field; subscribers are added and
        /// removed with the same retry loop.
        /// </summary>
        [Description("当试图建立连接线时触发"), Category("VectorControl事件")]
        public event ElementConnectEventHandler ElementConnecting
        {
            add
            {
                ElementConnectEventHandler handler;
                ElementConnectEventHandler elementConnecting = this.ElementConnect;
                do
                {
                    handler = elementConnecting;
                    ElementConnectEventHandler handler3 = (ElementConnectEventHandler) Delegate.Combine(handler, value);
                    elementConnecting = Interlocked.CompareExchange<ElementConnectEventHandler>(ref this.ElementConnect, handler3, handler);
                }
                while (elementConnecting != handler);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                ElementConnectEventHandler handler;
                ElementConnectEventHandler elementConnecting = this.ElementConnect;
                do
                {
                    handler = elementConnecting;
                    ElementConnectEventHandler handler3 = (ElementConnectEventHandler) Delegate.Remove(handler, value);
                    elementConnecting = Interlocked.CompareExchange<ElementConnectEventHandler>(ref this.ElementConnect, handler3, handler);
                }
                while (elementConnecting != handler);
            }
        }

        /// <summary>
        /// Returns exactly what the document's IsValid reports; it adds no logic of its own.
        /// </summary>
        [Browsable(false)]
        internal bool IsEmptyScene
        {
            get
            {
                return this.svgDocument.IsValid();
            }
        }

        /// <summary>
        /// Shares its storage with IsConnectorSnapEnabled, so setting one changes the other. The
        /// repaint is requested only when the value changes; Invalidate only queues a paint, so
        /// storing the value after it still takes effect before the repaint.
        /// </summary>
        [Description("获取或设置一个值，指示当连接线交叉时是否桥接"), Browsable(true), Category("显示")]
        internal bool ConnectorBridging
        {
            get
            {
                return this.IsConnectorSnapEnabled;
            }
            set
            {
                if (this.IsConnectorSnapEnabled != value)
                {
                    this.Invalidate();
                }
                this.IsConnectorSnapEnabled = value;
            }
        }

        /// <summary>
        /// Counts the document's live selection directly, without going through the Clone that the
        /// Selection property uses.
        /// </summary>
        [Browsable(false)]
        internal int SelectionCount
        {
            get
            {
                return this.svgDocument.GetSelection().Count;
            }
        }

        /// <summary>
        /// Hands out the result of Clone on the document's selection rather than the document's own
        /// collection object.
        /// </summary>
        [Browsable(false)]
        public SVGElementCollection Selection
        {
            get
            {
                return this.svgDocument.GetSelection().Clone();
            }
        }

        /// <summary>
        /// Stored only; the setter does not repaint or check the value.
        /// </summary>
        [Browsable(true), Category("环境"), Description("获取或设置控件的保护类型")]
        public ProtectType ProtectType
        {
            get
            {
                return this.protectionMode;
            }
            set
            {
                this.protectionMode = value;
            }
        }

        /// <summary>
        /// Reads and writes go straight to the document's property category, so the value lives in
        /// svgDocument and not in the control.
        /// </summary>
        [Browsable(false)]
        public PropertyCategory DefaultProperties
        {
            get
            {
                return this.svgDocument.GetPropertyCategory();
            }
            set
            {
                this.svgDocument.SetPropertyCategory(value);
            }
        }

        /// <summary>
        /// Backed by ZoomOnWheel; the setter just stores the flag.
        /// </summary>
        [Category("环境"), Browsable(true), Description("鼠标滚轮是否进行缩放")]
        public bool ZoomWhenMouseWheel
        {
            get
            {
                return this.ZoomOnWheel;
            }
            set
            {
                this.ZoomOnWheel = value;
            }
        }

        /// <summary>
        /// Created lazily and cached in thumbnailCache. While the DisableThumbnail bit is set in
        /// connectionFlags, the getter returns null even if a cached view already exists.
        /// </summary>
        [Browsable(false)]
        public ThumbnailView ThumbnailView
        {
            get
            {
                if ((this.connectionFlags & ConnectionFlags.DisableThumbnail) == ConnectionFlags.DisableThumbnail)
                {
                    return null;
                }
                if (this.thumbnailCache == null)
                {
                    this.thumbnailCache = new ThumbnailView(this);
                }
                // The back color is reapplied on every get, so a CanvasColor change made since the
                // last read shows up the next time the view is fetched.
                this.thumbnailCache.BackColor = this.CanvasFillColor;
                return this.thumbnailCache;
            }
        }

        /// <summary>
        /// Backed by labelAlignment; stored with no repaint.
        /// </summary>
        [Browsable(false)]
        public VisualAlignment VisualAlignment
        {
            get
            {
                return this.labelAlignment;
            }
            set
            {
                this.labelAlignment = value;
            }
        }

        /// <summary>
        /// The 'as' cast yields null whenever the document's root is not an
        /// SVGTransformableElement, so callers must handle null even when a root exists.
        /// </summary>
        [Browsable(false)]
        public SVGTransformableElement CurrentScene
        {
            get
            {
                SVGTransformableElement element = this.svgDocument.GetRootElement() as SVGTransformableElement;
                if (element != null)
                {
                    return element;
                }
                return null;
            }
            set
            {
                // Both branches hand the value to SetRootElement, and null is passed on unchanged.
                if (value != null)
                {
                    this.svgDocument.SetRootElement(value);
                }
                else
                {
                    this.svgDocument.SetRootElement(null);
                }
            }
        }

        /// <summary>
        /// Backed by connectionMode; it only records the connector type and draws nothing.
        /// </summary>
        [Category("环境"), Description("获取或设置当前绘制连接线的类型"), Browsable(true)]
        public ConnectionType ConnectionType
        {
            get
            {
                return this.connectionMode;
            }
            set
            {
                this.connectionMode = value;
            }
        }

        /// <summary>
        /// Backed by CanvasFillColor. Setting the same color again does not repaint.
        /// </summary>
        [Browsable(true), Description("获取或设置画布的颜色"), Category("环境")]
        public Color CanvasColor
        {
            get
            {
                return this.CanvasFillColor;
            }
            set
            {
                if (this.CanvasFillColor != value)
                {
                    this.CanvasFillColor = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Setting a new path first clears CanvasImage and then tries to load a Bitmap from it. Any
        /// failure, such as a missing file, a null path or an unreadable format, is caught and
        /// ignored, which leaves CanvasImage null, but the path is still stored and the control
        /// still repaints.
        /// </summary>
        [Browsable(true), Category("环境"), Description("获取获指定填充画布的背景图片"), Editor("Design.ImageEditor", typeof(UITypeEditor))]
        public string CanvasBackgroudImage
        {
            get
            {
                return this.backgroundImagePath;
            }
            set
            {
                if (this.backgroundImagePath != value)
                {
                    this.backgroundImagePath = value;
                    this.CanvasImage = null;
                    try
                    {
                        this.CanvasImage = new Bitmap(value);
                    }
                    catch
                    {
                    }
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Only the selection area is invalidated, and only when the flag actually changes.
        /// </summary>
        [Category("环境"), Browsable(true), Description("获取或指定一个值，改值指定是否显示中心点拖动句柄")]
        public bool ShowCenterPointGrap
        {
            get
            {
                return this.showCenterPointGrap;
            }
            set
            {
                if (this.showCenterPointGrap != value)
                {
                    this.showCenterPointGrap = value;
                    this.InvalidateSelection();
                }
            }
        }

        /// <summary>
        /// Stored in ExpandThinShapes; a change causes a selection repaint.
        /// </summary>
        [Category("环境"), Browsable(true)]
        public bool ShowSelectedBounds
        {
            get
            {
                return this.ExpandThinShapes;
            }
            set
            {
                if (this.ExpandThinShapes != value)
                {
                    this.ExpandThinShapes = value;
                    this.InvalidateSelection();
                }
            }
        }

        /// <summary>
        /// Stored in ShowHandlePoints; a change causes a selection repaint.
        /// </summary>
        [Browsable(true), Category("环境")]
        public bool ShowResizeGrap
        {
            get
            {
                return this.ShowHandlePoints;
            }
            set
            {
                if (this.ShowHandlePoints != value)
                {
                    this.ShowHandlePoints = value;
                    this.InvalidateSelection();
                }
            }
        }

        /// <summary>
        /// Returns the control's own svgDocument field.
        /// </summary>
        [ComVisible(false), Browsable(false)]
        public SVGDocument Document
        {
            get
            {
                return this.svgDocument;
            }
        }

        /// <summary>
        /// Backed by IsHighlighted; a change repaints the whole control.
        /// </summary>
        [Category("环境"), Description("设置一个值，该值指示在编辑环境中，是否显示连接点")]
        public bool ShowConnectablePoint
        {
            get
            {
                return this.IsHighlighted;
            }
            set
            {
                if (this.IsHighlighted != value)
                {
                    this.IsHighlighted = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Backed by branchSupport; stored with no repaint.
        /// </summary>
        [Category("环境"), Description("设置一个值，该值指示在编辑环境中，是否允许建立分支连接线")]
        public bool BranchSupport
        {
            get
            {
                return this.branchSupport;
            }
            set
            {
                this.branchSupport = value;
            }
        }

        /// <summary>
        /// Scroll bounds are recalculated only at run time and only when the margin differs by the
        /// != operator. Invalidate runs on every set, even when the value is unchanged.
        /// </summary>
        [Description("指定编辑环境中，编辑视图离控件边界之间的距离"), Category("环境")]
        public Margin CanvasMargin
        {
            get
            {
                return this.edgeSpacing;
            }
            set
            {
                if (this.edgeSpacing != value)
                {
                    this.edgeSpacing = value;
                    if (!this.DesignMode)
                    {
                        this.UpdateScrollBounds();
                    }
                }
                this.Invalidate();
            }
        }

        /// <summary>
        /// The setter writes SavedAutoScroll as well as AutoScroll, but the getter reads
        /// AutoScroll. If other code later changes AutoScroll, this property reports that new value
        /// while SavedAutoScroll keeps the one last set here.
        /// </summary>
        [Category("环境"), Description("指定编辑环境中是否显示滚动条")]
        public bool Scrollable
        {
            get
            {
                return this.AutoScroll;
            }
            set
            {
                this.SavedAutoScroll = value;
                this.AutoScroll = value;
            }
        }

        /// <summary>
        /// Backed by transformMode; stored with no repaint.
        /// </summary>
        [Browsable(false), Description("指定控件可以进行的二维变换操作"), Category("环境")]
        public TransformBehavior TransformBehavior
        {
            get
            {
                return this.transformMode;
            }
            set
            {
                this.transformMode = value;
            }
        }

        /// <summary>
        /// Backed by ShowSelection. ToggleActiveIndex flips document state, so it runs once per
        /// real change; setting the same value twice leaves the document alone. When svgDocument is
        /// null the flag is still stored and the control still repaints.
        /// </summary>
        [Description("指定是否以轮廓线的方式显示当前绘制内容"), Category("显示")]
        public bool OutLine
        {
            get
            {
                return this.ShowSelection;
            }
            set
            {
                if (this.ShowSelection != value)
                {
                    if (this.svgDocument != null)
                    {
                        this.svgDocument.ToggleActiveIndex();
                    }
                    this.ShowSelection = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Read-only view of ContentBounds2; this getter does not compute or refresh the bounds.
        /// </summary>
        [Browsable(false)]
        public RectangleF ContentBounds
        {
            get
            {
                return this.ContentBounds2;
            }
        }
    }
}
