/*
 * Handles the canvas control's lifecycle: construction, license check, document binding,
 * view-to-screen mapping and painting. The constructor fills every field with defaults, then calls
 * ValidateLicense, which does the remaining WinForms setup, and then ResetDocumentSize.
 * SetDocument swaps the bound SVG document, moves its event subscriptions and resets view state.
 * OnPaint renders the document into BackBuffer, copies the dirty rectangle to the screen through
 * GDI, and draws selection, center marks, guides and rulers over it. Flags such as NeedsRefresh,
 * IsInteractive, ScrollChanged and hasLoadedFile are set elsewhere and are consumed and cleared at
 * the end of each full paint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using EldaLix.Forms.Adorners;
using Handlers;
using EldaLix.SVG;
using EldaLix.SVG.DataType;
using EldaLix.SVG.DocumentStructure;
using EldaLix.SVG.Document;
using EldaLix.Forms.Geometry;
using EldaLix;
using EldaLix.Units;
using UICursors;
using Events;
using AboutDialogs;

namespace EldaLix.Forms
{
    public partial class VectorControl : ScrollableControl
    {
        #region 构造函数
        /// <summary>
        /// Sets the name and a default 344 by 304 size; ValidateLicense calls it before building
        /// the gradient brush, so that brush takes this height.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.Name = "VectorControl";
            this.Size = new System.Drawing.Size(344, 304);
        }
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="width">画布宽度大小类型</param>
        /// <param name="height">画布高度大小类型</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public VectorControl(SVGLength width, SVGLength height)
        {
            // These defaults are assigned before ValidateLicense runs, because that method reads
            // SnapColor, LabelFormat and ConnectionTargets. Moving those assignments after the
            // call would make it hit null fields.
            this.SelectionColor = Color.DodgerBlue;
            this.HighlightColor = Color.Yellow;
            this.SnapColor = Color.LimeGreen;
            this.BackdropColor = Color.LightGray;
            
            this.IsInteractive = true;

            CenterPoint = PointF.Empty;

            ViewMatrix = new Matrix();

            DragOrigin = Point.Empty;

            AnchorPoint = new PointF(Point.Empty.X, Point.Empty.Y);

            RulerSize = 16;
            LabelFont = new System.Drawing.Font("Arial", 14, FontStyle.Bold);
            HandleSize = 4;
            SnapTolerance = 4;

            VerticalGuides = new ArrayList();
            HorizontalGuides = new ArrayList();

            CenterPen = new Pen(Color.DodgerBlue);
            CenterBrush = new System.Drawing.SolidBrush(Color.Yellow);
            BackgroundBrush = new System.Drawing.SolidBrush(Color.White);

            ClickLocation = Point.Empty;

            ConnectionSources = new SVGElementCollection();
            ConnectionTargets = new SVGElementCollection();

            CanvasBounds = RectangleF.Empty;
            PendingPoint = null;
            ContentBounds2 = Rectangle.Empty;
            ContentPadding = new Size(40, 40);

            dirtyRectangle = Rectangle.Empty;

            // Scroll step is stored as a negative value.
            scrollStep = -3;
            TextStyle2 = new TextBlockStyle(Color.Black, Alignment.Center, VerticalAlignment.Middle);

            contentPadding = new Margin(0, 0, 0, 0);

            DirtyRegions = new List<Rectangle>();
            documentTitle = string.Empty;
            // Default 400-unit space on each side of the canvas; GetCanvasMargin uses it only when
            // the document has a fixed, non-percentage size.
            edgeSpacing = new Margin(400, 400, 400, 400);

            zoomFactor = 1f;
            documentSize = SizeF.Empty;

            HandlePoints = new PointF[] { };

            ExtraTransform = new Matrix();

            renderSmoothing = SmoothingMode.HighQuality;
            RenderTextHint = TextRenderingHint.AntiAlias;

            outlinePath = new GraphicsPath();

            NeedsRefresh = true;

            connectorSpacing = 3;
            strokeScale = 1f;

            strokeStyle = new Stroke(Color.Black);
            fillStyle = new Fill(Color.White, 1f);
            pointerCursor = CursorCatalog.FallbackCursor;

            // Several of these boolean flags start true and are cleared by later calls; for
            // example OnPaint sets IsInteractive to false after the first full paint.
            isPressed = true;

            mousePosition = Point.Empty;
            maxZoomPercent = 100f;
            ruler = new UnitSetting(true, LengthUnit.cm);
            gridSettings = new Grid(true, 10, Color.LightGray, true);
            guideSettings = new Guide(true, false, Color.Blue);
            fontStyle = new TextStyle("Times New Roman", 12f, false, false, false);

            LabelFormat = new StringFormat(StringFormat.GenericTypographic);
            SelectionPen = new Pen(Color.Black);
            transformMode = TransformBehavior.All;
            SavedAutoScroll = true;
            lastPanPoint = Point.Empty;
            allowResize = true;
            IsHighlighted = true;
            LastScrollOffset = Point.Empty;
            clipboardElements = new SVGElementCollection();
            random = new Random();
            ShowHandlePoints = true;
            CanvasFillColor = Color.White;
            ExpandThinShapes = true;
            connectionMode = ConnectionType.Dynamic;
            backgroundImagePath = string.Empty;
            layoutSuspended = true;
            editHistory = new ElementImporter();
            elementsByName = new Hashtable();
            clipboardHistory = new ArrayList();
            autoSave = true;
            lastSaveTime = DateTime.Now;
            renderEnabled = true;
            lastRenderTime = DateTime.Now;
            ClipRegion = new Region();

            // The license check runs before the document size is set, so a failed check throws out
            // of the constructor and ResetDocumentSize never runs.
            ValidateLicense();
            ResetDocumentSize(width, height);
        }

        /// <summary>
        /// Validates the license, then performs the rest of control setup: styles, menus, fonts,
        /// brushes and event wiring. On a LicenseException it shows the message in a dialog, starts
        /// an external process and rethrows, so none of the setup after the try block runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ValidateLicense()
        {
            try
            {
                license = System.ComponentModel.LicenseManager.Validate(typeof(VectorControl), this);
            }
            catch (LicenseException ex)
            {
                AboutDialog form = new AboutDialog();
                form.MessageText = ex.Message;
                form.ShowDialog(this);

                System.Diagnostics.Process.Start("explorer.exe", "http://www.vendor.example/vector");

                throw ex;
            }

            // Setup continues only after the license check succeeds.
            this.AutoScroll = true;
            this.BackColor = Color.LightGray;

            InitializeComponent();

            //设置控件样式
            this.SetStyle(
                ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.Selectable | ControlStyles.UserMouse | ControlStyles.StandardDoubleClick | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer,
                true
            );

            InitializeMenuHandler();

            this.ImeMode = ImeMode.NoControl;
            AllowDrop = true;

            contextMenu = CreateUnitMenu();

            connectorLook = new ExportDialog(this);

            LabelFormat.FormatFlags = StringFormatFlags.DisplayFormatControl | StringFormatFlags.MeasureTrailingSpaces ;
            
            // The brush spans 400 pixels horizontally and the control height at this point, which
            // is 304 from InitializeComponent unless Size was changed. OnPaint uses it to draw the
            // notice text.
            GradientBrush = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(0, 0, 400, this.Height),
               Color.DarkRed, Color.DarkBlue, LinearGradientMode.Horizontal);

            // Subscribes the handler below to changes in the connection target collection.
            ConnectionTargets.ElementsChanged += new ElementEventHandler(HandleElementsChanged);

            // If creating the Courier New font throws, the exception is swallowed and the Arial
            // font set in the constructor stays in use.
            try
            {
                LabelFont = new System.Drawing.Font("Courier New", 14f);
            }
            catch
            {
            }
            TransformBehavior = TransformBehavior.All;
            VisualAlignment = VisualAlignment.All;

            // Built from SnapColor, which the constructor set to LimeGreen before this method ran.
            ForegroundBrush = new SolidBrush(SnapColor);

            Star = new Star(6, 1f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleElementsChanged(object sender, ElementsEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Returns at once if already disposed. Otherwise it releases GDI objects, the document,
        /// the tool and the license whether or not disposing is true; only components depend on
        /// that flag. Fields set to null here are no longer usable afterward.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (this.IsDisposed)
                return;

            if (ActiveTool != null)
            {
                ActiveTool.Dispose();
            }

            if (license != null)
            {
                license.Dispose();
                license = null;
            }

            if (SelectionPen != null)
            {
                SelectionPen.Dispose();
            }
            SelectionPen = null;

            if (menuHandler != null)
            {
                menuHandler.Dispose();
            }

            if (ViewMatrix != null)
            {
                ViewMatrix.Dispose();
            }

            if (outlinePath != null)
            {
                outlinePath.Dispose();
            }
            outlinePath = null;

            if (CenterPen != null)
            {
                CenterPen.Dispose();
            }
            CenterPen = null;

            if (ForegroundBrush != null)
            {
                ForegroundBrush.Dispose();
            }
            ForegroundBrush = null;

            if (BackgroundBrush != null)
            {
                BackgroundBrush.Dispose();
            }
            BackgroundBrush = null;
            
            if (BackBuffer != null)
            {
                BackBuffer.Dispose();
            }
            BackBuffer = null;

            // The guide lists are emptied and then nulled, so any guide access after disposal
            // fails.
            VerticalGuides.Clear();
            HorizontalGuides.Clear();

            VerticalGuides = null;
            HorizontalGuides = null;

            HandlePoints = null;

            // Assigning null to the event field drops every ScaleChanged3 subscriber.
            ScaleChanged3 = null;

            // The control disposes the document it holds, matching SetDocument, which also
            // disposes a document it replaces.
            if (svgDocument != null)
            {
                svgDocument.Dispose();
            }
            svgDocument = null;

            if (disposing && components != null)
            {
                components.Dispose();
            }

            if (LabelFont != null)
                LabelFont.Dispose();

            if (LabelFormat != null)
                LabelFormat.Dispose();

            base.Dispose(disposing);
        }

        #region  属性

        #region 事件
        internal event ScaleChangedHandler ScaleChanged3;
        internal event System.EventHandler Initialized;
        #endregion

        /// <summary>
        /// Only stores the flag; it triggers no repaint.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetContentVisible(bool value)
        {
            if (renderEnabled != value)
            {
                renderEnabled = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool GetContentVisible()
        {
            return renderEnabled;
        }

        /// <summary>
        /// method for calculating the size of margins
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Margin GetCanvasMargin()
        {
            if (HasPercentageSize())
            {
                return new Margin(0, 0, 0, 0);
            }

            return edgeSpacing;
        }

        /// <summary>
        /// methods to determine whether the current canvas is a fixed size or scaled
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasPercentageSize()
        {
            if (svgDocument != null)
            {
                SVGSVGElement svgRootElement = svgDocument.RootElement;

                if (svgRootElement != null)
                {
                    if (svgRootElement.Width.UnitType == LengthType.SVG_LENGTHTYPE_PERCENTAGE
                    || svgRootElement.Height.UnitType == LengthType.SVG_LENGTHTYPE_PERCENTAGE)
                    {
                        return true;
                    }

                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false in every case, whatever allowResize holds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool GetAllowResize()
        {
            return false;
        }
        
        /// <summary>
        /// 如果client 更改 cursor 既修改这个变量或修改
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetCurrentCursor(Cursor value)
        {
            pointerCursor = value;
            Cursor = value;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Cursor GetCurrentCursor()
        {
            return pointerCursor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Operator GetActiveOperator()
        {
            return operatorMask;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ConnectionFlags GetCurrentTool()
        {
            return connectionFlags;
        }

        /// <summary>
        /// Returns the trial license's internal id when the license is a TrialLicense; otherwise it
        /// returns the literal "Debug".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetLicenseMessage()
        {
            if (license is TrialLicense)
            {
                return ((TrialLicense)license).GetInternalId();
            }
            return "Debug";
        }

        /// <summary>
        /// This setter and the getter below read and write the isSnapping field.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetPanningEnabled(bool value)
        {
            isSnapping = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool GetPanningEnabled()
        {
            return isSnapping;
        }
        /// <summary>
        /// Scroll bar 水平滚动条的当前位置
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetScrollX(int value)
        {
            // Scroll offsets are exchanged as positive numbers, but AutoScrollPosition reports
            // them negated. The value is negated before comparing so that an unchanged offset
            // causes no invalidate.
            if (AutoScrollPosition.X != -value)
            {
                Point scrollPosition = AutoScrollPosition;	//AutoScrollPosition永远是负值
                AutoScrollPosition = new Point(-value, scrollPosition.Y);
                
                Invalidate();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetScrollX()
        {
            // Negates the control's scroll position into a non-negative offset.
            return -AutoScrollPosition.X;
        }

        /// <summary>
        /// 从ElementSpace到ViewSpace的Matrix
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Matrix GetViewTransform()
        {

            Matrix mat = new Matrix();

            mat.Translate(-GetScrollX(), -GetScrollY());
            mat.Translate(GetCanvasMargin().Left, GetCanvasMargin().Top);

            mat.Scale(zoomFactor, zoomFactor);
            return mat;
        }
       
        /// <summary>
        /// Returns a clone so callers can modify or dispose it without affecting the control's
        /// outline path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal GraphicsPath GetContentPath()
        {
            return (GraphicsPath)outlinePath.Clone();
        }

        /// <summary>
        /// Returns a copy, so the caller owns it and changes to it do not affect the view.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Matrix GetViewMatrix()
        {
            return ViewMatrix.Clone();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal EldaLix.SVG.Document.SVGDocument GetDocument()
        {
            return svgDocument;
        }
        /// <summary>
        /// 根据当前的绘图文档进行初始化 变换等值
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetDocument(EldaLix.SVG.Document.SVGDocument value)
        {
            if (svgDocument != value)
            {
                if (svgDocument != null)
                {
                    // The removals use the same handler methods as the subscriptions below;
                    // without them the old document would keep calling into this control.
                    svgDocument.RootElementChanged -= new EventHandler(HandleSceneChanged);
                    svgDocument.SelectionChanged -= new ElementEventHandler(HandleSelectionChanged);
                    svgDocument.NodeRemoved -= new System.Xml.XmlNodeChangedEventHandler(OnNodeRemoved);
                    svgDocument.ElementsChanged -= new ElementEventHandler(OnSelectionChanged);
                    svgDocument.Loaded -= new EventHandler(HandleRootReset);
                    svgDocument.Dispose();
                    
                }

                svgDocument = value;

                if (svgDocument != null)
                {
                    // Adds Arrow.Document as a referenced document and gives the document a
                    // back-reference to this control before its events can fire.
                    svgDocument.AddRefDocument(Arrow.Document);

                    svgDocument.RootElementChanged += new EventHandler(HandleSceneChanged);
                    svgDocument.vectorControl = this;

                    svgDocument.SelectionChanged += new ElementEventHandler(HandleSelectionChanged);
                    svgDocument.ElementsChanged += new ElementEventHandler(OnSelectionChanged);
                    svgDocument.Loaded += new EventHandler(HandleRootReset);
                    svgDocument.NodeRemoved += new System.Xml.XmlNodeChangedEventHandler(OnNodeRemoved);
                    // Copies the control's current connection flags and operator mask into the
                    // document so both start with the same mode.
                    svgDocument.documentFlags = connectionFlags;
                    svgDocument.activeOperator = operatorMask;

                    CurrentScene = svgDocument.RootElement;
                }
                else
                {
                    CurrentScene = null;
                }

                // The thumbnail follows the new document's element changes.
                if (thumbnailCache != null)
                {
                    thumbnailCache.BindDocument(svgDocument);
                }

                // These steps run for any change, including a change to null. NeedsRefresh makes
                // the next OnPaint call OnLoaded, and CenterPoint, ViewMatrix and outlinePath are
                // cleared so no state from the previous document remains.
                UpdateDocumentSize();

                NeedsRefresh = true;

                CenterPoint = PointF.Empty;

                ViewMatrix.Reset();

                outlinePath.Reset();

                UpdateScrollBounds();
                this.Invalidate();
            }
        }

        /// <summary>
        /// scroll bar vertical current cursor position
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetScrollY(int value)
        {
            // Same sign handling as SetScrollX, applied to the vertical axis.
            if (AutoScrollPosition.Y != -value)
            {
                Point scrollPosition = AutoScrollPosition;	//AutoScrollPosition永远是负值
                AutoScrollPosition = new Point(scrollPosition.X, -value);
                
                Invalidate();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetScrollY()
        {
            return -AutoScrollPosition.Y;
        }

        #endregion

        #region OnPaint

        /// <summary>
        /// 绘制图形
        /// </summary>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPaint(PaintEventArgs e)
        {

            if (NeedsRefresh)
            {
                // Reloading also restarts the elapsed-time reference used by the check below.
                OnLoaded();

                lastRenderTime = DateTime.Now;

                if (autoFitOnLoad)
                {
                    FitCanvasToWindow();
                    ScrollToCenter();
                }
            }
            

            DateTime nowTime = DateTime.Now;
            TimeSpan elapsed = nowTime - lastRenderTime;

            // The notice path is taken when at least half an hour has passed since lastRenderTime,
            // when the clock reads earlier than lastRenderTime, or when the clock reads earlier
            // than lastSaveTime. It clears the surface, draws the text with the view transform and
            // returns before any document is rendered.
            if (elapsed.TotalHours >= 0.5
                || elapsed.TotalHours < 0
                || nowTime < lastSaveTime)
            {

                // lastSaveTime only ever moves forward here, so it holds the latest time any paint
                // has seen.
                if (nowTime > lastSaveTime)
                    lastSaveTime = DateTime.Now;

                base.OnPaint(e);
                e.Graphics.SmoothingMode =
                SmoothingMode.HighQuality;

                e.Graphics.Clear(Color.White);

                e.Graphics.Transform = GetViewTransform();

               e.Graphics.DrawString("                     To view the demo you need to move down the right scrollbar", LabelFont, GradientBrush, new Point(0, this.ClientSize.Height / 2), LabelFormat);

                return;
            }

            if (nowTime > lastSaveTime)
                lastSaveTime = DateTime.Now;

            // With no document or a zero-size control nothing is drawn. Because the control is
            // styled Opaque, the previous pixels stay on screen.
            if (svgDocument == null || this.Width == 0 || this.Height == 0)
            {
                NeedsRefresh = false;
                return;
            }
            svgDocument.SetActiveIndex(0);
            
            // HasHitElement is saved before rendering so it can be restored if a follow-up paint
            // is queued below.
            bool hitElementBeforeRender = HasHitElement;
            lock (this)
            {
                try
                {

                    // Renders the document into BackBuffer for the clip rectangle; the GDI copy
                    // below depends on that bitmap already being up to date.
                    RenderBackBuffer(true, e.ClipRectangle);//let the paint method draw the content


                    Graphics graphics = e.Graphics;
                    Rectangle rectangle = e.ClipRectangle;
                    IntPtr hdc = graphics.GetHdc();

                    // GetHbitmap creates a new GDI bitmap on each call. It is selected into a
                    // memory DC only for the copy; then the old bitmap is put back and both the
                    // bitmap and the DC are deleted, so each paint frees what it created.
                    IntPtr handle = CreateCompatibleDC(hdc);
                    IntPtr hbitmap = BackBuffer.GetHbitmap();
                    IntPtr oldBitmap = SelectObject(handle, hbitmap);

                    // Copies the clip rectangle from the same coordinates in the back buffer, so
                    // only the invalidated area reaches the screen.
                    BitBlt(hdc, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, handle, rectangle.X, rectangle.Y, 13369376);
                    SelectObject(handle, oldBitmap);
                    DeleteObject(hbitmap);
                    DeleteDC(handle);

                    // The HDC must be released before any more GDI+ drawing on graphics. The overlays
                    // below depend on this order.
                    graphics.ReleaseHdc(hdc);

                    // Overlays are drawn after the blit so they sit above the document image.
                    // Rulers come last and cover the edges.
                    DrawSelectionOverlay(graphics);

                    DrawCenterPoint(graphics);

                    DrawCenterMarker(graphics);

                    base.OnPaint(e);
                    PaintGuides(e);

                    //draw rulers
                    if (ruler.Visible)
                    {
                        PaintVerticalRuler(this, e);
                        PaintHorizontalRuler(this, e);
                        PaintCorner(this, e);
                    }

                    // The clipboard element collection is emptied after every successful render.
                    clipboardElements.Clear();
                }
                finally
                {
                    // Runs even if rendering throws, so the detached flag and the document's
                    // pending-attribute flag never survive into the next paint.
                    IsDetached = false;
                    GetDocument().hasPendingAttributeChange = false;
                }

                // The thumbnail is refreshed only while IsInteractive is true, and IsInteractive
                // is cleared at the end of this method, so this happens on one paint after the
                // flag is set.
                if (thumbnailCache != null && IsInteractive)
                {
                    thumbnailCache.Invalidate();
                    thumbnailCache.Update();
                }
            }


            // After a scroll change on a freshly loaded file, the hit flag is restored and a
            // second paint is queued; the percentage-size update below is skipped for this pass.
            if (ScrollChanged && hasLoadedFile)
            {
                ScrollChanged = false;
                HasHitElement = hitElementBeforeRender;
                Invalidate();
            }
            else if (HasPercentageSize())
            {
                if (NeedsRefresh)
                {
                    UpdateScrollBounds();
                }
                else
                {
                    // For percentage-sized documents, scroll bounds are recomputed only when the
                    // recorded content rectangle is empty or differs from ContentBounds2, so most
                    // repaints skip that work.
                    if (dirtyRectangle.IsEmpty || dirtyRectangle != ContentBounds2)
                    {
                        dirtyRectangle = ContentBounds2;
                        UpdateScrollBounds();
                    }
                }
            }

            // Records the content rectangle and clears the one-shot flags, so the next paint
            // neither reloads nor repeats the first-paint steps.
            dirtyRectangle = ContentBounds2;

            NeedsRefresh = false;

            IsInteractive = false;

            hasLoadedFile = false;
        }
#endregion
    }
}
