/*
 * Declares the fields and the three public constructors of a partial scrollable Windows Forms
 * control that shows an SVGDocument. Each constructor runs the same sequence. It calls
 * Diagnostics2.Bootstrap.EnsureLoaded, assigns one identical long list of defaults for colors,
 * pens, brushes, margins, zoom, grid, guide and text styles, calls ValidateLicense, and only then
 * supplies content. The path constructor loads a document through DocumentFactory.Load. The
 * document constructor takes one directly and rejects null. The size constructor builds no
 * document and calls ResetDocumentSize instead. The gdi32 imports expose device-context,
 * compatible-bitmap and BitBlt calls to the rest of the class.
 */
namespace EldaLix.Forms
{
    using global::EldaLix.SVG;
    using global::EldaLix.SVG.DataType;
    using global::EldaLix.SVG.Document;
    using global::EldaLix.SVG.Paths;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Text;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// svg editor for designers
    /// </summary>
    [ToolboxBitmap(typeof(VectorControl), "Bitmap1.bmp"), DefaultProperty("AutoFitWindow"), ToolboxItem(true), DefaultEvent("ScaleChanged"), LicenseProvider(typeof(Licensing.TrialLicenseProvider))]
    public partial class VectorControl : ScrollableControl
    {
        /// <summary>
        /// These four colors start as DodgerBlue, Yellow, LimeGreen and LightGray. Every
        /// constructor repeats the full list of defaults, so a changed default has to be written
        /// into all three constructors or the control will behave differently depending on how it
        /// was created.
        /// </summary>
        internal Color SelectionColor;
        internal Color HighlightColor;
        internal Color SnapColor;
        internal Color BackdropColor;
        /// <summary>
        /// Starts true in every constructor.
        /// </summary>
        internal bool IsInteractive;
        /// <summary>
        /// None of the constructors shown assigns HandleSize2, PenWidth, ConnectablePointSize,
        /// ConnectorPen or HighlightWidth. The readonly ones among them can only be given a value
        /// by a static initializer or a static constructor of this class.
        /// </summary>
        internal static Size HandleSize2;
        internal static readonly int PenWidth;
        internal static readonly int ConnectablePointSize;
        internal static readonly Pen ConnectorPen;
        internal static int HighlightWidth;
        internal PointF CenterPoint;
        /// <summary>
        /// Each instance gets its own identity Matrix. Matrix, like the pens, brushes, fonts,
        /// GraphicsPath and Region built in the constructors, wraps a GDI+ handle and is
        /// disposable, so this control owns it.
        /// </summary>
        internal Matrix ViewMatrix;
        /// <summary>
        /// HasHitElement and IsSelecting are never assigned by the constructors, so both start
        /// false.
        /// </summary>
        internal bool HasHitElement;
        internal bool IsSelecting;
        internal Point DragOrigin;
        internal PointF AnchorPoint;
        /// <summary>
        /// Set to 16 by every constructor.
        /// </summary>
        internal int RulerSize;
        /// <summary>
        /// Built bold at 14 points, with the family name read from the string table. If that family
        /// is not installed, the GDI+ Font constructor substitutes a default family instead of
        /// failing.
        /// </summary>
        internal Font LabelFont;
        internal bool ContainsBranch;
        /// <summary>
        /// No constructor assigns this, so it holds the default value of Operator until other code
        /// sets it.
        /// </summary>
        private Operator ActiveOperator;
        /// <summary>
        /// HandleSize and SnapTolerance both start at 4.
        /// </summary>
        internal int HandleSize;
        internal int SnapTolerance;
        /// <summary>
        /// Both guide lists start as empty untyped ArrayLists, so any object can be added and
        /// readers must cast what they take out.
        /// </summary>
        internal ArrayList VerticalGuides;
        internal ArrayList HorizontalGuides;
        internal Pen CenterPen;
        internal SolidBrush CenterBrush;
        /// <summary>
        /// BackgroundBrush starts as solid white. ForegroundBrush is left null by every
        /// constructor.
        /// </summary>
        internal Brush BackgroundBrush;
        internal Brush ForegroundBrush;
        /// <summary>
        /// Left null by every constructor.
        /// </summary>
        internal SVGPathElement ActivePathElement;
        internal Point ClickLocation;
        /// <summary>
        /// ConnectionSources and ConnectionTargets each get their own new empty collection, so at
        /// construction the two never share one list.
        /// </summary>
        internal SVGElementCollection ConnectionSources;
        internal bool IsRendering;
        internal SVGElementCollection ConnectionTargets;
        /// <summary>
        /// Left null by every constructor.
        /// </summary>
        internal LinearGradientBrush GradientBrush;
        internal RectangleF CanvasBounds;
        /// <summary>
        /// Nullable so that an unset point is distinct from PointF.Empty at (0, 0). Every
        /// constructor sets it to null explicitly.
        /// </summary>
        internal PointF? PendingPoint;

        /// <summary>
        /// 公共容器
        /// </summary>
        private Container components;
        private Rectangle ContentBounds2;
        /// <summary>
        /// ContentPadding is a Size of 40 by 40. The contentPadding Margin field differs only in
        /// letter case and starts at zero on all four sides, so the two are easy to confuse.
        /// </summary>
        private Size ContentPadding;
        private Rectangle dirtyRectangle;
        /// <summary>
        /// Not assigned by any of the three constructors.
        /// </summary>
        private License license;
        /// <summary>
        /// Starts at -3, a negative value, in every constructor.
        /// </summary>
        private int scrollStep;
        /// <summary>
        /// Starts as black text, centered horizontally and middle-aligned vertically.
        /// </summary>
        private TextBlockStyle TextStyle2;

        private Margin contentPadding;

        /// <summary>
        /// Starts as an empty typed list of rectangles, separate from the single dirtyRectangle
        /// field above.
        /// </summary>
        private System.Collections.Generic.List<Rectangle> DirtyRegions;
        /// <summary>
        /// None of the constructors sets this directly, not even the path constructor that loads a
        /// file.
        /// </summary>
        private bool hasLoadedFile;
        private bool ScrollChanged;
        /// <summary>
        /// No constructor assigns this field directly. The path and document constructors hand
        /// their document to SetDocument, and the size constructor passes no document at all.
        /// </summary>
        private SVGDocument svgDocument;
        /// <summary>
        /// Empty by default. Only the path constructor overwrites it, storing the path string
        /// exactly as the caller passed it.
        /// </summary>
        private string documentTitle;
        /// <summary>
        /// Starts as a Margin of 400 on every side.
        /// </summary>
        private Margin edgeSpacing;
        /// <summary>
        /// Starts at 1.0, while maxZoomPercent starts at 100.
        /// </summary>
        private float zoomFactor;
        /// <summary>
        /// Starts empty. Only the size constructor goes on to call ResetDocumentSize.
        /// </summary>
        private SizeF documentSize;
        /// <summary>
        /// Starts as an empty array rather than null, so it can be enumerated without a null check.
        /// </summary>
        private PointF[] HandlePoints;
        /// <summary>
        /// A second identity Matrix, separate from ViewMatrix.
        /// </summary>
        private Matrix ExtraTransform;

        private bool ElementsResized;
        private Bitmap BackBuffer;
        /// <summary>
        /// Rendering starts with HighQuality smoothing and AntiAlias text.
        /// </summary>
        private SmoothingMode renderSmoothing;
        private TextRenderingHint RenderTextHint;
        private bool layoutPending;
        /// <summary>
        /// Starts as an empty GraphicsPath owned by the control.
        /// </summary>
        private GraphicsPath outlinePath;
        /// <summary>
        /// Starts true in every constructor.
        /// </summary>
        private bool NeedsRefresh;
        /// <summary>
        /// Never assigned by the constructors, so it starts at 0.
        /// </summary>
        private int cornerRadius;
        /// <summary>
        /// Starts at 3.
        /// </summary>
        private int connectorSpacing;
        /// <summary>
        /// Starts at 1.0.
        /// </summary>
        private float strokeScale;
        /// <summary>
        /// The stroke starts black. The fill starts white with 1.0F as its second argument.
        /// </summary>
        private Stroke strokeStyle;
        private Fill fillStyle;
        private bool autoFitOnLoad;
        private bool ZoomOnWheel;
        private ConnectionTools.ShapeToolBase ActiveTool;
        /// <summary>
        /// Taken from UICursors.CursorCatalog.FallbackCursor at construction.
        /// </summary>
        private Cursor pointerCursor;
        private bool isPressed;
        private DragDropBehaviors.ConnectionDropHandler menuHandler;
        private Operator lastSubOperator;
        private Point mousePosition;
        /// <summary>
        /// Left null by every constructor.
        /// </summary>
        private ContextMenu contextMenu;
        private float maxZoomPercent;
        /// <summary>
        /// Built with true and LengthUnit.Pixel.
        /// </summary>
        private EldaLix.Units.UnitSetting ruler;
        /// <summary>
        /// The grid is built with true, 10, LightGray and true, and the guide settings with true,
        /// false and Blue.
        /// </summary>
        private Grid gridSettings;
        private Guide guideSettings;
        /// <summary>
        /// Uses a family name from the string table at size 12, with three false flags.
        /// </summary>
        private TextStyle fontStyle;
        private Arrow startArrow;
        private Arrow endArrow;
        private ExportDialog connectorLook;
        /// <summary>
        /// Constructed from StringFormat.GenericTypographic as a new instance, so changing
        /// LabelFormat does not alter the shared GenericTypographic object.
        /// </summary>
        private StringFormat LabelFormat;
        private bool ShowSelection;
        private Pen SelectionPen;
        /// <summary>
        /// Starts as TransformBehavior.All.
        /// </summary>
        private TransformBehavior transformMode;
        private bool SavedAutoScroll;
        private Point lastPanPoint;
        /// <summary>
        /// allowResize and IsHighlighted both start true.
        /// </summary>
        private bool allowResize;
        private bool IsHighlighted;
        private Point LastScrollOffset;
        private float LastScale;
        /// <summary>
        /// Starts as its own empty collection. clipboardHistory starts as a separate empty
        /// ArrayList.
        /// </summary>
        private SVGElementCollection clipboardElements;
        private PropertyGrid propertyGrid;
        private Random random;
        private bool hasPendingChange;
        private bool ShowHandlePoints;
        /// <summary>
        /// Starts white, matching the initial BackgroundBrush color.
        /// </summary>
        private Color CanvasFillColor;
        private bool isSnapping;
        private bool ExpandThinShapes;
        /// <summary>
        /// Starts as ConnectionType.Dynamic.
        /// </summary>
        private ConnectionType connectionMode;
        private string backgroundImagePath;
        private Image CanvasImage;
        internal bool IsDetached;
        /// <summary>
        /// Starts true in every constructor.
        /// </summary>
        private bool layoutSuspended;
        private bool dirtyFlag;
        /// <summary>
        /// A new ElementImporter is created per control.
        /// </summary>
        private ElementImporter editHistory;
        private bool isUndoing;
        private ProtectType protectionMode;
        private ThumbnailView thumbnailCache;
        private bool IsLoaded;
        private Operator operatorMask;
        private ConnectionFlags connectionFlags;
        /// <summary>
        /// Starts as an empty Hashtable keyed by arbitrary objects.
        /// </summary>
        private Hashtable elementsByName;
        private ArrayList clipboardHistory;
        /// <summary>
        /// autoSave starts true. lastSaveTime and lastRenderTime take the local clock at
        /// construction, so both reflect when the control was built, not when anything was saved or
        /// drawn.
        /// </summary>
        private bool autoSave;
        private DateTime lastSaveTime;
        /// <summary>
        /// These delegate fields hold no handlers after construction, so each is null until a
        /// subscriber is attached.
        /// </summary>
        private ScaleChangedHandler pageSettings;
        private EventHandler ScaleChanged2;
        private bool renderEnabled;
        private bool LastPaintState;
        private DateTime lastRenderTime;
        /// <summary>
        /// A Region built with no arguments covers an infinite area, so starting here clips nothing
        /// until it is narrowed.
        /// </summary>
        private Region ClipRegion;
        private EventHandler SceneChanged2;
        private EventHandler Loaded2;
        private ElementDroppedEventHandler elementDroppedHandler;
        private PaintConnectablePointEventHandler paintConnectablePointHandler;
        private EventHandler SelectionChanged2;
        private EventHandler scaleChangedHandler;
        private EventHandler guideChangedHandler;
        private ElementClickEventHandler elementClickHandler;
        private ElementConnectEventHandler ElementConnect;
        /// <summary>
        /// These flags and the label and star settings are never assigned by the constructors, so
        /// they keep their language defaults of false, zero or null.
        /// </summary>
        private bool IsConnectorSnapEnabled;
        private bool LoadedRaised;
        private VisualAlignment labelAlignment;
        private bool branchSupport;
        private Star starSettings;

#pragma warning disable 0108
        /// <summary>
        /// Deletes a device context
        /// </summary>
        /// <returns>IntPtr</returns>
        [DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, EntryPoint = "DeleteDC", ExactSpelling = false, PreserveSig = true, SetLastError = false)]
        private static extern IntPtr DeleteDC(IntPtr p0);
#pragma warning restore 0108

#pragma warning disable 0108
        /// <summary>
        /// Deletes a GDI object
        /// </summary>
        /// <returns>IntPtr</returns>
        [DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, EntryPoint = "DeleteObject", ExactSpelling = false, PreserveSig = true, SetLastError = false)]
        private static extern IntPtr DeleteObject(IntPtr p0);
#pragma warning restore 0108

#pragma warning disable 0108
        /// <summary>
        /// block transfer as
        /// </summary>
        /// <returns>bool</returns>
        [DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, EntryPoint = "BitBlt", ExactSpelling = false, PreserveSig = true, SetLastError = false)]
        private static extern bool BitBlt(IntPtr p0, int p1, int p2, int p3, int p4, IntPtr p5, int p6, int p7, int p8);
#pragma warning restore 0108

#pragma warning disable 0108
        /// <summary>
        /// create compatible bitmap
        /// </summary>
        /// <returns>IntPtr</returns>
        [DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, EntryPoint = "CreateCompatibleBitmap", ExactSpelling = false, PreserveSig = true, SetLastError = false)]
        private static extern IntPtr CreateCompatibleBitmap(IntPtr p0, int p1, int p2);
#pragma warning restore 0108

#pragma warning disable 0108
        /// <summary>
        /// create Compatible DC
        /// </summary>
        /// <returns>IntPtr</returns>
        [DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, EntryPoint = "CreateCompatibleDC", ExactSpelling = false, PreserveSig = true, SetLastError = false)]
        private static extern IntPtr CreateCompatibleDC(IntPtr p0);
#pragma warning restore 0108

#pragma warning disable 0108
        /// <summary>
        /// select object
        /// </summary>
        /// <returns>IntPtr</returns>
        [DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, EntryPoint = "SelectObject", ExactSpelling = false, PreserveSig = true, SetLastError = false)]
        private static extern IntPtr SelectObject(IntPtr p0, IntPtr p1);
#pragma warning restore 0108

        /// <summary>
        /// Loads the document at filepath and keeps the path as documentTitle. Every default is
        /// assigned first and the license check runs next, so loading happens only once all fields
        /// the control reads are in place. Any exception from DocumentFactory.Load or SetDocument
        /// propagates out of this constructor, so no control object is returned to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public VectorControl(string filepath)
        {
            // Runs before any field is assigned, so it cannot depend on this instance's state.
            Diagnostics2.Bootstrap.EnsureLoaded();

            this.SelectionColor = Color.DodgerBlue;
            this.HighlightColor = Color.Yellow;
            this.SnapColor = Color.LimeGreen;
            this.BackdropColor = Color.LightGray;
            this.IsInteractive = true;
            this.CenterPoint = PointF.Empty;
            this.ViewMatrix = new Matrix();
            this.DragOrigin = Point.Empty;
            this.AnchorPoint = Point.Empty;
            this.RulerSize = 16;
            this.LabelFont = new Font(Resources2.StringTable.GetLiteral(1158), 14F,
                FontStyle.Bold);
            this.HandleSize = 4;
            this.SnapTolerance = 4;
            this.VerticalGuides = new ArrayList();
            this.HorizontalGuides = new ArrayList();
            this.CenterPen = new Pen(Color.DodgerBlue);
            this.CenterBrush = new SolidBrush(Color.Yellow);
            this.BackgroundBrush = new SolidBrush(Color.White);
            this.ClickLocation = Point.Empty;
            this.ConnectionSources = new SVGElementCollection();
            this.ConnectionTargets = new SVGElementCollection();
            this.CanvasBounds = RectangleF.Empty;
            this.PendingPoint = null;
            this.ContentBounds2 = Rectangle.Empty;
            this.ContentPadding = new Size(40, 40);
            this.dirtyRectangle = Rectangle.Empty;
            this.scrollStep = -3;
            this.TextStyle2 = new TextBlockStyle(Color.Black,
                global::EldaLix.SVG.Alignment.Center,
                global::EldaLix.SVG.VerticalAlignment.Middle);
            this.contentPadding = new Margin(0, 0, 0, 0);
            this.DirtyRegions = new System.Collections.Generic.List<Rectangle>();
            this.documentTitle = string.Empty;
            this.edgeSpacing = new Margin(400, 400, 400, 400);
            this.zoomFactor = 1.0F;
            this.documentSize = SizeF.Empty;
            this.HandlePoints = new PointF[] {  };
            this.ExtraTransform = new Matrix();
            this.renderSmoothing = SmoothingMode.HighQuality;
            this.RenderTextHint = TextRenderingHint.AntiAlias;
            this.outlinePath = new GraphicsPath();
            this.NeedsRefresh = true;
            this.connectorSpacing = 3;
            this.strokeScale = 1.0F;
            this.strokeStyle = new Stroke(Color.Black);
            this.fillStyle = new Fill(Color.White, 1.0F);
            this.pointerCursor = UICursors.CursorCatalog.FallbackCursor;
            this.isPressed = true;
            this.mousePosition = Point.Empty;
            this.maxZoomPercent = 100F;
            this.ruler = new EldaLix.Units.UnitSetting(true,
                LengthUnit.Pixel);
            this.gridSettings = new Grid(true, 10, Color.LightGray, true);
            this.guideSettings = new Guide(true, false, Color.Blue);
            this.fontStyle = new TextStyle(Resources2.StringTable.GetLiteral(1174), 12,
                false, false, false);
            this.LabelFormat = new StringFormat(StringFormat.GenericTypographic);
            this.SelectionPen = new Pen(Color.Black);
            this.transformMode = TransformBehavior.All;
            this.SavedAutoScroll = true;
            this.lastPanPoint = Point.Empty;
            this.allowResize = true;
            this.IsHighlighted = true;
            this.LastScrollOffset = Point.Empty;
            this.clipboardElements = new SVGElementCollection();
            this.random = new System.Random();
            this.ShowHandlePoints = true;
            this.CanvasFillColor = Color.White;
            this.ExpandThinShapes = true;
            this.connectionMode = global::EldaLix.SVG.ConnectionType.Dynamic;
            this.backgroundImagePath = string.Empty;
            this.layoutSuspended = true;
            this.editHistory = new ElementImporter();
            this.elementsByName = new Hashtable();
            this.clipboardHistory = new ArrayList();
            this.autoSave = true;
            this.lastSaveTime = DateTime.Now;
            this.renderEnabled = true;
            this.lastRenderTime = DateTime.Now;
            this.ClipRegion = new Region();

            // Runs after all defaults and before documentTitle or the document is set. If it
            // throws, none of the following lines run.
            this.ValidateLicense();
            // The path is stored unchanged, without being normalized.
            this.documentTitle = filepath;
            // Loading happens synchronously inside the constructor, so a large file delays the
            // creation of the control.
            this.SetDocument(DocumentFactory.Load(filepath));
        }

        /// <summary>
        /// Attaches an existing SVGDocument. Defaults are assigned exactly as in the other
        /// constructors, and documentTitle stays an empty string because no path is known.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public VectorControl(SVGDocument doc)
        {
            // Runs before any field is assigned, as in the other constructors.
            Diagnostics2.Bootstrap.EnsureLoaded();

            this.SelectionColor = Color.DodgerBlue;
            this.HighlightColor = Color.Yellow;
            this.SnapColor = Color.LimeGreen;
            this.BackdropColor = Color.LightGray;
            this.IsInteractive = true;
            this.CenterPoint = PointF.Empty;
            this.ViewMatrix = new Matrix();
            this.DragOrigin = Point.Empty;
            this.AnchorPoint = Point.Empty;
            this.RulerSize = 16;
            this.LabelFont = new Font(Resources2.StringTable.GetLiteral(1158), 14F,
                FontStyle.Bold);
            this.HandleSize = 4;
            this.SnapTolerance = 4;
            this.VerticalGuides = new ArrayList();
            this.HorizontalGuides = new ArrayList();
            this.CenterPen = new Pen(Color.DodgerBlue);
            this.CenterBrush = new SolidBrush(Color.Yellow);
            this.BackgroundBrush = new SolidBrush(Color.White);
            this.ClickLocation = Point.Empty;
            this.ConnectionSources = new SVGElementCollection();
            this.ConnectionTargets = new SVGElementCollection();
            this.CanvasBounds = RectangleF.Empty;
            this.PendingPoint = null;
            this.ContentBounds2 = Rectangle.Empty;
            this.ContentPadding = new Size(40, 40);
            this.dirtyRectangle = Rectangle.Empty;
            this.scrollStep = -3;
            this.TextStyle2 = new TextBlockStyle(Color.Black,
                global::EldaLix.SVG.Alignment.Center,
                global::EldaLix.SVG.VerticalAlignment.Middle);
            this.contentPadding = new Margin(0, 0, 0, 0);
            this.DirtyRegions = new System.Collections.Generic.List<Rectangle>();
            this.documentTitle = string.Empty;
            this.edgeSpacing = new Margin(400, 400, 400, 400);
            this.zoomFactor = 1.0F;
            this.documentSize = SizeF.Empty;
            this.HandlePoints = new PointF[] { };
            this.ExtraTransform = new Matrix();
            this.renderSmoothing = SmoothingMode.HighQuality;
            this.RenderTextHint = TextRenderingHint.AntiAlias;
            this.outlinePath = new GraphicsPath();
            this.NeedsRefresh = true;
            this.connectorSpacing = 3;
            this.strokeScale = 1.0F;
            this.strokeStyle = new Stroke(Color.Black);
            this.fillStyle = new Fill(Color.White, 1.0F);
            this.pointerCursor = UICursors.CursorCatalog.FallbackCursor;
            this.isPressed = true;
            this.mousePosition = Point.Empty;
            this.maxZoomPercent = 100F;
            this.ruler = new EldaLix.Units.UnitSetting(true,
                LengthUnit.Pixel);
            this.gridSettings = new Grid(true, 10, Color.LightGray, true);
            this.guideSettings = new Guide(true, false, Color.Blue);
            this.fontStyle = new TextStyle(Resources2.StringTable.GetLiteral(1174), 12,
                false, false, false);
            this.LabelFormat = new StringFormat(StringFormat.GenericTypographic);
            this.SelectionPen = new Pen(Color.Black);
            this.transformMode = TransformBehavior.All;
            this.SavedAutoScroll = true;
            this.lastPanPoint = Point.Empty;
            this.allowResize = true;
            this.IsHighlighted = true;
            this.LastScrollOffset = Point.Empty;
            this.clipboardElements = new SVGElementCollection();
            this.random = new System.Random();
            this.ShowHandlePoints = true;
            this.CanvasFillColor = Color.White;
            this.ExpandThinShapes = true;
            this.connectionMode =
                global::EldaLix.SVG.ConnectionType.Dynamic;
            this.backgroundImagePath = string.Empty;
            this.layoutSuspended = true;
            this.editHistory = new ElementImporter();
            this.elementsByName = new Hashtable();
            this.clipboardHistory = new ArrayList();
            this.autoSave = true;
            this.lastSaveTime = DateTime.Now;
            this.renderEnabled = true;
            this.lastRenderTime = DateTime.Now;
            this.ClipRegion = new Region();
            // The null check comes after all defaults are built but before ValidateLicense. A null
            // doc therefore never reaches the license check or SetDocument. It throws the base
            // Exception type, so a caller catching only ArgumentNullException will not catch it.
            if(doc == null)
            {
                throw new Exception(Resources2.StringTable.GetLiteral(1208));
            }

            // Same order as the path constructor: validate first, then hand the document over.
            this.ValidateLicense();
            this.SetDocument(doc);
        }

        /// <summary>
        /// Creates a control with no loaded document, sized from a pixel Size. Defaults are
        /// assigned as in the other constructors, and neither documentTitle nor SetDocument is
        /// touched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public VectorControl(Size size)
        {
            // Runs before any field is assigned.
            Diagnostics2.Bootstrap.EnsureLoaded();

            this.SelectionColor = Color.DodgerBlue;
            this.HighlightColor = Color.Yellow;
            this.SnapColor = Color.LimeGreen;
            this.BackdropColor = Color.LightGray;
            this.IsInteractive = true;
            this.CenterPoint = PointF.Empty;
            this.ViewMatrix = new Matrix();
            this.DragOrigin = Point.Empty;
            this.AnchorPoint = Point.Empty;
            this.RulerSize = 16;
            this.LabelFont = new Font(Resources2.StringTable.GetLiteral(1158), 14F,
                FontStyle.Bold);
            this.HandleSize = 4;
            this.SnapTolerance = 4;
            this.VerticalGuides = new ArrayList();
            this.HorizontalGuides = new ArrayList();
            this.CenterPen = new Pen(Color.DodgerBlue);
            this.CenterBrush = new SolidBrush(Color.Yellow);
            this.BackgroundBrush = new SolidBrush(Color.White);
            this.ClickLocation = Point.Empty;
            this.ConnectionSources = new SVGElementCollection();
            this.ConnectionTargets = new SVGElementCollection();
            this.CanvasBounds = RectangleF.Empty;
            this.PendingPoint = null;
            this.ContentBounds2 = Rectangle.Empty;
            this.ContentPadding = new Size(40, 40);
            this.dirtyRectangle = Rectangle.Empty;
            this.scrollStep = -3;
            this.TextStyle2 = new TextBlockStyle(Color.Black,
                global::EldaLix.SVG.Alignment.Center,
                global::EldaLix.SVG.VerticalAlignment.Middle);
            this.contentPadding = new Margin(0, 0, 0, 0);
            this.DirtyRegions = new System.Collections.Generic.List<Rectangle>();
            this.documentTitle = string.Empty;
            this.edgeSpacing = new Margin(400, 400, 400, 400);
            this.zoomFactor = 1.0F;
            this.documentSize = SizeF.Empty;
            this.HandlePoints = new PointF[] { };
            this.ExtraTransform = new Matrix();
            this.renderSmoothing = SmoothingMode.HighQuality;
            this.RenderTextHint = TextRenderingHint.AntiAlias;
            this.outlinePath = new GraphicsPath();
            this.NeedsRefresh = true;
            this.connectorSpacing = 3;
            this.strokeScale = 1.0F;
            this.strokeStyle = new Stroke(Color.Black);
            this.fillStyle = new Fill(Color.White, 1.0F);
            this.pointerCursor = UICursors.CursorCatalog.FallbackCursor;
            this.isPressed = true;
            this.mousePosition = Point.Empty;
            this.maxZoomPercent = 100F;
            this.ruler = new EldaLix.Units.UnitSetting(true,
                LengthUnit.Pixel);
            this.gridSettings = new Grid(true, 10, Color.LightGray, true);
            this.guideSettings = new Guide(true, false, Color.Blue);
            this.fontStyle = new TextStyle(Resources2.StringTable.GetLiteral(1174), 12,
                false, false, false);
            this.LabelFormat = new StringFormat(StringFormat.GenericTypographic);
            this.SelectionPen = new Pen(Color.Black);
            this.transformMode = TransformBehavior.All;
            this.SavedAutoScroll = true;
            this.lastPanPoint = Point.Empty;
            this.allowResize = true;
            this.IsHighlighted = true;
            this.LastScrollOffset = Point.Empty;
            this.clipboardElements = new SVGElementCollection();
            this.random = new System.Random();
            this.ShowHandlePoints = true;
            this.CanvasFillColor = Color.White;
            this.ExpandThinShapes = true;
            this.connectionMode =
                global::EldaLix.SVG.ConnectionType.Dynamic;
            this.backgroundImagePath = string.Empty;
            this.layoutSuspended = true;
            this.editHistory = new ElementImporter();
            this.elementsByName = new Hashtable();
            this.clipboardHistory = new ArrayList();
            this.autoSave = true;
            this.lastSaveTime = DateTime.Now;
            this.renderEnabled = true;
            this.lastRenderTime = DateTime.Now;
            this.ClipRegion = new Region();

            // Validation again precedes the first change to the document.
            this.ValidateLicense();
            // Each dimension is wrapped in an SVGLength as given. For example, Size(800, 600)
            // becomes SVGLength(800) by SVGLength(600). This code passes zero or negative sizes
            // through unchecked.
            this.ResetDocumentSize(new SVGLength(size.Width), new SVGLength(size.Height));
        }
    }
}
