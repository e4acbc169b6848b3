/*
 * Extends XmlDocument so that every element, attribute and text node it creates, whether by
 * parsing or by a caller, is an SVG type, and keeps side state in step with the tree through the
 * XmlDocument node events. That state is the container child lists, the style element list, the
 * selection, the dirty and notification lists, and an id lookup cache. Undo works in two stages:
 * the node handlers push SvgNodeChangeCommand records into undoRecords while recording is on, and
 * CommitUndoRecords (reached through EndAction and DoAction) hands the batch to UndoRedoHistory as
 * one step. That history object is created only when Load succeeds. Export methods work on a clone
 * of the root: they push transforms down into children, add shadow copies, and turn hatch fills
 * into pattern or gradient defs before writing SVG text, or they render into raster and metafile
 * images.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text.RegularExpressions;
using EldaLix.SVG.Interface;
using EldaLix.SVG.Text;
using EldaLix.SVG.DataType;
using EldaLix.SVG.Paths;
using EldaLix.SVG.ClipAndMask;
using EldaLix.SVG.BasicShapes;
using EldaLix.SVG.Events;
using EldaLix.SVG.GradientsAndPatterns;
using EldaLix.SVG.DocumentStructure;
using EldaLix.Forms;
using EldaLix.Forms.Property;
using Handlers;
using Rendering;
using Counters;
using SvgUndoRedo;
using Headers.Parsing;
using Containers;
using SvgChangeTracking;
using StylesheetParsing;
using StyleSheetLists;
using Messages;
using ColorFormatting;
using Resources2;
using SvgText;
using ReferenceCollections;
using Editing;
using RemoteResources;
using ImageLoading;
using Drawing;
using ErrorEvents;
using Events;

namespace EldaLix.SVG.Document
{
    /// <summary>
    /// 文档类
    /// </summary>
    public partial class SVGDocument : XmlDocument, ISVGDocument
    {
        internal static string DefaultNamespaceUri = @"http://www.w3.org/2000/svg";
        internal static string XlinkNamespaceUri = @"http://www.w3.org/1999/xlink";
        internal static string LangNameSpace = @"http://www.w3.org/XML/1998/namespace";
        internal static string ExtraNamespaceUri = @"http://www.w3.org/2001/xml-events";
        internal static ArrayList ReservedElementNames = new ArrayList(
            new string[] { "Thumbnail.jpg", "Thumbnail.png", "thumbnail.jpg", "thumbnail.png" });
        /// <summary>
        /// Static, so a single list is shared by every SVGDocument in the process rather than held
        /// per instance.
        /// </summary>
        internal static ArrayList DocumentCache = new ArrayList();

        /// <summary>
        /// Group 1 takes the text before an equals sign and group 2 the value, with an optional
        /// quote on either side; the lookahead ends the value before the next name= pair or before
        /// a quote or '&gt;'. For href='a.css' title="x" the matches are (href, a.css) and (title,
        /// x). The same pattern, with named groups, is built inline in CreateProcessingInstruction.
        /// </summary>
        private static Regex _AttributeReg = new Regex(@"(\S+)=[""']?((?:.(?![""']?\s+(?:\S+)=|[>""']))+.)[""']?");
        /// <summary>
        /// One generator for the pattern and gradient ids of every export, so that ids made within
        /// the same clock tick still differ.
        /// </summary>
        private static readonly Random _ExportIdRandom = new Random();
        /// <summary>
        /// Set to an empty string in the constructor; Url returns it and Domain parses it.
        /// </summary>
        private string _Url;
        /// <summary>
        /// Maps the path-and-query text of a URI to the stream first downloaded for it.
        /// LoadResourceStream fills it, so repeated requests for one resource get back the same
        /// stream object. Dispose sets it to null.
        /// </summary>
        private Hashtable _InputInnerSVGFiles;
        /// <summary>
        /// 加载过程中锁住
        /// </summary>
        internal bool _IsLoadingLocked;
        /// <summary>
        /// 样式元素
        /// </summary>
        private SVGElementCollection styleElements;
        /// <summary>
        /// Cleared at the start of each Load.
        /// </summary>
        private ArrayList elementList;
        /// <summary>
        /// 当前临时目录或加载的文件名
        /// </summary>
        internal string _TempDir;
        private SVGElementCollection extraElements;
        /// <summary>
        /// Backs GetRootElement and SetRootElement. A null value or a detached element makes
        /// GetRootElement fall back to RootElement.
        /// </summary>
        private SVGElement _CurrentGraphElement;
        /// <summary>
        /// Keeps the reader given to Load(XmlReader), but only when that reader is an
        /// XmlTextReader; a reader of any other type leaves the previous value in place.
        /// </summary>
        private XmlTextReader textReader;
        /// <summary>
        /// AppendToDefs forces this true for the duration of its append and then restores the
        /// caller's value.
        /// </summary>
        private bool _AllowAppend;
        /// <summary>
        /// CreateProcessingInstruction adds to it every processing instruction whose href resolves.
        /// ApplyStyleRules walks it, and GetStylesheetLinks exposes it as an IStyleSheetList.
        /// </summary>
        private ReferenceCollection stylesheetReferences;
        /// <summary>
        /// 待提交的撤销记录
        /// </summary>
        private ArrayList undoRecords;
        /// <summary>
        /// Cache from base64 text to the MemoryStream decoded from it, filled by
        /// DecodeBase64Stream. The full text is the key, so identical data decodes only once.
        /// </summary>
        private Hashtable _BaseCodeFileGroup;
        /// <summary>
        /// Id cache for SelectElementById, keyed by the id without a leading '#'. A null value is
        /// stored for a miss; the next lookup finds that null, drops the entry and queries again,
        /// so a miss is never served from the cache.
        /// </summary>
        private Hashtable _MonitorIdChange;
        private SVGElementCollection unusedElements;
        /// <summary>
        /// Maps an element name to the ElementImporter holding the custom properties for that
        /// element type. AddElementProperty fills it and GetCustomProperties reads it.
        /// </summary>
        private Hashtable _ElementProperties;
        /// <summary>
        /// Custom properties that GetCustomProperties adds for every element, whatever its name,
        /// after the per-type ones.
        /// </summary>
        private ElementImporter _GlobalProperties;
        /// <summary>
        /// The first of the three gates in PushUndoRecord and PushUndoRecords; the constructor sets
        /// it true.
        /// </summary>
        private bool _UndoEnabled;
        /// <summary>
        /// Cleared whenever a connection element node changes, and set by ResolveConnections, which
        /// returns at once while it is true.
        /// </summary>
        private bool _ConnectionsResolved;
        /// <summary>
        /// Filled by RaiseElementsChanged through MarkDirty. It holds each changed element and all
        /// of its ancestors, without duplicates, until ClearDirty runs.
        /// </summary>
        private SVGElementCollection _DirtyElements;
        private List<SVGElement> _ElementList;
        /// <summary>
        /// Documents registered through AddRefDocument. A document is added only if the list does
        /// not already hold that same instance.
        /// </summary>
        private List<SVGDocument> _RefDocuments;
        /// <summary>
        /// ImportNode sets this only while base.ImportNode runs and then restores the outer value.
        /// While it is set, OnNodeChanged stops after updating the container lists, and
        /// IsInternalLoading is true.
        /// </summary>
        internal bool isImporting;
        internal bool isParsing;
        internal bool isRendering;
        /// <summary>
        /// OnNodeChanged sets this on every notification that gets past the suspension and disposal
        /// check, before any of the per-node handling.
        /// </summary>
        internal bool hasPendingAttributeChange;
        internal VectorControl vectorControl;
        internal Operator activeOperator;
        /// <summary>
        /// Only the Marker bit is tested here, by IsMarkerFlagClear. While that bit is set,
        /// ApplyStyleRules applies nothing.
        /// </summary>
        internal ConnectionFlags documentFlags;
        /// <summary>
        /// Built in the constructor on this document's NameTable. It binds the default namespace to
        /// SVG and adds three prefixed namespaces. parserContext passes it on, so LoadXml text can
        /// use those prefixes without declaring them.
        /// </summary>
        internal XmlNamespaceManager namespaceManager;
        internal XmlParserContext parserContext;
        internal bool isSaving;
        /// <summary>
        /// When false, OnNodeChanged neither records undo nor raises element events through its
        /// recording branch. It is separate from the _IsLoaded recording switch.
        /// </summary>
        internal bool recordChanges;
        /// <summary>
        /// 当前选中的元素
        /// </summary>
        private SVGElementCollection selection;
        /// <summary>
        /// 是否记录修改
        /// </summary>
        private bool _IsLoaded;
        /// <summary>
        /// Created anew by each successful Load. Undo, Redo, Rollback, HasUndo, HasRedo and
        /// IsUndoLocked dereference it, and so does CommitUndoRecords when records are waiting, so
        /// all of them need a document that has finished a Load.
        /// </summary>
        private UndoRedoHistory _History;
        /// <summary>
        /// Set by Dispose. Both node handlers return at once once it is set.
        /// </summary>
        private bool _Disposed;
        /// <summary>
        /// Targets already reported by NotifyElementChanged since the last flush. It makes each
        /// element report at most once per flush cycle.
        /// </summary>
        private List<SVGElement> _NotifiedElements;
        /// <summary>
        /// Targets queued by QueueOrNotify. FlushNotifications sends them all in one
        /// ElementsChanged event.
        /// </summary>
        private List<SVGElement> _PendingElements;
        /// <summary>
        /// False unless changed. When true, PrepareForExport writes each transformable element's
        /// connection points into an attribute.
        /// </summary>
        private bool _ExportConnectionPoints;
        /// <summary>
        /// DrawWatermark draws nothing while this is false; the constructor sets it true.
        /// </summary>
        internal bool showWatermark;


        #region 77-基类的方法

        #region CurrentGraphElement
        /// <summary>
        /// 是绘图设计界面中的当前图形
        /// </summary>
        /// <returns>默认返回RootElement属性</returns>
        internal SVGElement GetRootElement()
        {
            // A current graphic that is unset, or whose ParentNode is null (it has been removed
            // from the tree), is replaced by RootElement. A detached element is therefore never
            // returned, and the fallback is stored so that later calls find it. RootElement's own
            // ParentNode is the document, so it never triggers the fallback.
            if (_CurrentGraphElement == null)
            {
                _CurrentGraphElement = RootElement;
            }
            else if (_CurrentGraphElement.ParentNode == null)
            {
                _CurrentGraphElement = RootElement;
            }
            return _CurrentGraphElement;
        }

        /// <summary>
        /// 是绘图设计界面中的当前图形
        /// </summary>
        /// <param name="value">当前图形</param>
        internal void SetRootElement(SVGElement value)
        {
            // Only a real change calls OnRootElementChanged, which also clears the selection;
            // passing the current element again leaves the selection as it is.
            if (_CurrentGraphElement != value)
            {
                _CurrentGraphElement = value;
                OnRootElementChanged();
            }
        }
        #endregion

        #region event
        /// <summary>
        /// 元素被删除
        /// </summary>
        public event SVGElementChangedEventHandler ElementRemoved;

        /// <summary>
        /// 元素被插入
        /// </summary>
        public event SVGElementChangedEventHandler ElementInserted;

        /// <summary>
        /// 元素发生改变
        /// </summary>
        public event AttributeChangedEventHandler ElementChanged;

        /// <summary>
        /// 连接发生激活
        /// </summary>
        public event ConnectionChangedEventHandler ConnectionChanged;

        /// <summary>
        /// 当前图形发生改变
        /// </summary>
        internal event EventHandler RootElementChanged;

        /// <summary>
        /// 修改状态发生改变
        /// </summary>
        internal event EventHandler Modified;

        /// <summary>
        /// 加载出错
        /// </summary>
        internal event ErrorRaisedHandler LoadError;

        /// <summary>
        /// 选择发生改变
        /// </summary>
        internal event ElementEventHandler SelectionChanged;

        /// <summary>
        /// 元素集合发生改变
        /// </summary>
        internal event ElementEventHandler ElementsChanged;

        /// <summary>
        /// 加载完毕
        /// </summary>
        public event EventHandler Loaded;
        #endregion

        #region Caching
        /// <summary>
        /// 是否启用
        /// </summary>
        private bool _AllowCaching;

        /// <summary>
        /// 是否启用
        /// </summary>
        /// <returns>_AllowCaching参数值</returns>
        internal bool GetIsEnabled()
        {
            return _AllowCaching;
        }

        /// <summary>
        /// 设置是否启用
        /// </summary>
        /// <param name="value">开关</param>
        internal void SetIsEnabled(bool value)
        {
            // ShouldApplyStyle returns false for every element while this switch is off.
            _AllowCaching = value;
        }

        /// <summary>
        /// 是否允许编辑
        /// </summary>
        /// <returns>总是返回true</returns>
        internal bool AllowsEditing()
        {
            return true;
        }
        #endregion

        #region Create
        /// <summary>
        /// 从文件创建文档
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>文档</returns>
        public static SVGDocument Create(string filePath)
        {
            return DocumentFactory.CreateFromFile(filePath);
        }

        /// <summary>
        /// 创建指定大小的文档
        /// </summary>
        /// <param name="size">大小</param>
        /// <returns>文档</returns>
        public static SVGDocument CreateDocumentWithSize(Size size)
        {
            // Each pixel dimension is turned into an SVGLength and the call goes on to the
            // length-based overload.
            return CreateDocumentWithSize(new SVGLength((float)size.Width), new SVGLength((float)size.Height));
        }

        /// <summary>
        /// 创建指定宽高的文档
        /// </summary>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <returns>文档</returns>
        public static SVGDocument CreateDocumentWithSize(SVGLength width, SVGLength height)
        {
            // The template is a string resource kept with VectorControl's resources. Replace swaps
            // every occurrence of the two placeholder literals for the width and height text, and
            // DocumentFactory parses the result.
            System.Resources.ResourceManager manager = new System.Resources.ResourceManager(Type.GetType("EldaLix.Forms.VectorControl"));
            string template = manager.GetString(StringTable.GetLiteral(20998));
            template = template.Replace(StringTable.GetLiteral(21024), width.ValueAsString).Replace(StringTable.GetLiteral(21042), height.ValueAsString);
            return DocumentFactory.CreateFromString(template);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public SVGDocument()
        {
            // Field set-up has to come first: the node event handlers wired below, and later
            // loads, use these collections and flags.
            _Url = string.Empty;
            _InputInnerSVGFiles = new Hashtable();
            // The store mode starts at -1, which SetActiveIndex can never produce because it
            // clamps to zero. ToggleActiveIndex turns -1 into (-1 + 1) % 2 = 0.
            preStoreMode = -1;
            styleElements = new SVGElementCollection();
            elementList = new ArrayList();
            _TempDir = string.Empty;
            extraElements = new SVGElementCollection();
            _AllowAppend = true;
            stylesheetReferences = new ReferenceCollection();
            undoRecords = new ArrayList();
            // A new document counts as valid (IsValid) before any load has run.
            _SupportSVGEvent = true;
            _BaseCodeFileGroup = new Hashtable();
            _MonitorIdChange = new Hashtable();
            unusedElements = new SVGElementCollection();
            _ElementProperties = new Hashtable();
            _GlobalProperties = new ElementImporter();
            _PropertyCategory = PropertyCategory.All;
            _UndoEnabled = true;
            _AllowCaching = true;
            _DirtyElements = new SVGElementCollection();
            _ElementList = new List<SVGElement>();
            _RefDocuments = new List<SVGDocument>();
            recordChanges = true;
            selection = new SVGElementCollection();
            _NotifiedElements = new List<SVGElement>();
            _PendingElements = new List<SVGElement>();
            showWatermark = true;

            // The manager uses the document's own NameTable, so the names it adds are atomized in
            // the same table as the document's nodes. PushScope opens the scope that the default
            // namespace and the three prefixes are added to.
            namespaceManager = new XmlNamespaceManager(NameTable);
            namespaceManager.PushScope();
            namespaceManager.AddNamespace(string.Empty, DefaultNamespaceUri);
            namespaceManager.AddNamespace(StringTable.GetLiteral(12884), XlinkNamespaceUri);
            namespaceManager.AddNamespace(StringTable.GetLiteral(7428), LangNameSpace);
            namespaceManager.AddNamespace(StringTable.GetLiteral(21062), ExtraNamespaceUri);

            // Insert, change and remove all go to OnNodeChanged. NodeRemoving goes to
            // OnNodeRemoving, which records removals while the node is still attached.
            NodeChanged += new XmlNodeChangedEventHandler(OnNodeChanged);
            NodeInserted += new XmlNodeChangedEventHandler(OnNodeChanged);
            NodeRemoved += new XmlNodeChangedEventHandler(OnNodeChanged);
            NodeRemoving += new XmlNodeChangedEventHandler(OnNodeRemoving);

            // LoadXml parses with this context, so fragments resolve the bound prefixes and are
            // read as UTF-8.
            parserContext = new XmlParserContext(NameTable, namespaceManager, "", StringTable.GetLiteral(9114),
                StringTable.GetLiteral(21086), StringTable.GetLiteral(21136), BaseURI,
                StringTable.GetLiteral(21236), XmlSpace.None, Encoding.UTF8);

            // Notifications on the selection are switched on here. SetSelection and
            // SetSelectionFromCollection switch them off for a moment to avoid reporting a clear
            // that is followed at once by an add.
            selection.CollectionChanged += new ElementEventHandler(OnSelectionCollectionChanged);
            selection.SetNotifyChanges(true);
            PreserveWhitespace = false;
            _TempDir = Path.GetTempPath();
        }
        #endregion

        #region Stylesheet
        /// <summary>
        /// 获取样式表链接
        /// </summary>
        /// <returns>样式表链接集合</returns>
        internal IStyleSheetList GetStylesheetLinks()
        {
            return stylesheetReferences;
        }
        #endregion

        /// <summary>
        /// 获取打印时的标题名称
        /// </summary>
        public string Title { get; set; }

        #region Recording
        /// <summary>
        /// 设置是否记录修改
        /// </summary>
        /// <param name="value">是否记录</param>
        internal void SetRecording(bool value)
        {
            // This writes the same flag that Load and Undo switch, so a caller can turn recording
            // off around internal edits and then restore the value IsRecording returned.
            _IsLoaded = value;
        }

        /// <summary>
        /// 是否记录修改
        /// </summary>
        /// <returns>是否记录</returns>
        internal bool IsRecording()
        {
            return _IsLoaded;
        }

        /// <summary>
        /// 获取当前选择
        /// </summary>
        /// <returns>选中的元素</returns>
        internal SVGElementCollection GetSelection()
        {
            return selection;
        }

        /// <summary>
        /// 撤销是否被锁定
        /// </summary>
        /// <returns>是否锁定</returns>
        internal bool IsUndoLocked()
        {
            // The history's IsTracking flag is also the third gate in PushUndoRecord, so while
            // this returns true no record is queued.
            return !_History.IsTracking;
        }
        #endregion

        #region Undo
        /// <summary>
        /// 加载之前
        /// </summary>
        internal virtual void OnBeforeLoad()
        {
        }

        /// <summary>
        /// 撤销
        /// </summary>
        internal virtual void Undo()
        {
            // Recording stays off while the history replays so that the node events it causes push
            // no new records. Afterwards recording is set on whatever it was before; Redo restores
            // the earlier value instead.
            _IsLoaded = false;
            _History.Undo();
            _IsLoaded = true;
            // Records pushed but not yet committed are dropped, so they cannot become a step on
            // top of the undone state.
            undoRecords.Clear();
            // Notifications queued during the replay go out now, in one ElementsChanged event.
            FlushPendingNotifications();
        }

        /// <summary>
        /// 重做
        /// </summary>
        internal virtual void Redo()
        {
            // Recording is saved, switched off for the replay and then restored, as in Undo but
            // without forcing it on.
            bool recording = _IsLoaded;
            _IsLoaded = false;
            _History.Redo();
            _IsLoaded = recording;
            undoRecords.Clear();
            FlushPendingNotifications();
        }

        /// <summary>
        /// 回滚
        /// </summary>
        internal void Rollback()
        {
            // The history is reset with recording off. undoRecords and the pending notifications
            // are left untouched, unlike in Undo and Redo.
            bool recording = _IsLoaded;
            _IsLoaded = false;
            _History.Reset();
            _IsLoaded = recording;
        }
        #endregion

        #region Selection
        /// <summary>
        /// 清空选择
        /// </summary>
        internal void ClearSelection()
        {
            SetSelection(null);
        }

        private void OnSelectionCollectionChanged(object sender, ElementsEventArgs e)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, e);
            }
        }

        /// <summary>
        /// 设置选择
        /// </summary>
        /// <param name="element">元素</param>
        internal void SetSelection(SVGElement element)
        {
            // The clear raises a notification only when the new selection is empty. A non-null
            // element therefore produces a single notification, from the add, rather than one for
            // the clear and one for the add.
            selection.SetNotifyChanges(element == null);
            selection.Clear();
            selection.SetNotifyChanges(true);
            if (element != null && !selection.Contains(element))
            {
                selection.Add(element);
            }
        }

        /// <summary>
        /// 设置选择
        /// </summary>
        /// <param name="elements">元素集合</param>
        internal void SetSelectionFromCollection(SVGElementCollection elements)
        {
            // The same rule as SetSelection: a null collection gives one notification, from the
            // clear, while a real collection gives one from AddRange.
            selection.SetNotifyChanges(elements == null);
            selection.Clear();
            if (elements != null)
            {
                selection.SetNotifyChanges(true);
                selection.AddRange(elements);
            }
        }

        /// <summary>
        /// 设置选择
        /// </summary>
        /// <param name="elements">元素数组</param>
        internal void SetSelectionFromArray(SVGElement[] elements)
        {
            // Notifications are on for the clear as well here, so listeners can see both the clear
            // and the add.
            selection.SetNotifyChanges(true);
            selection.Clear();
            if (elements != null)
            {
                selection.SetNotifyChanges(true);
                selection.AddRange(elements);
            }
        }
        #endregion

        #region UndoRecords
        /// <summary>
        /// 记录一次修改
        /// </summary>
        /// <param name="record">修改记录</param>
        internal void PushUndoRecord(EditBase record)
        {
            // All three gates must hold: undo enabled, recording on and the history tracking. Each
            // record goes to the front, so edits A then B leave the list as [B, A].
            if (_UndoEnabled && _IsLoaded && _History.IsTracking)
            {
                undoRecords.Insert(0, record);
            }
        }

        /// <summary>
        /// 记录多次修改
        /// </summary>
        /// <param name="records">修改记录</param>
        internal void PushUndoRecords(EditBase[] records)
        {
            if (_UndoEnabled && _IsLoaded && _History.IsTracking)
            {
                // The batch comes oldest first; each record goes to the front as PushUndoRecord
                // puts it, so the list stays newest first.
                foreach (EditBase record in records)
                {
                    // For a batch [A, B, C] the list becomes [C, B, A, ...] followed by whatever
                    // was already queued.
                    undoRecords.Insert(0, record);
                }
            }
        }
        #endregion

        #region OnLoaded
        /// <summary>
        /// 加载完毕时
        /// </summary>
        internal virtual void OnLoaded()
        {
            // Load calls this after the history exists and recording is on, so Loaded handlers can
            // edit the document and have the edits recorded.
            if (Loaded != null)
            {
                Loaded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 加载出错时
        /// </summary>
        /// <param name="e">错误信息</param>
        internal virtual void OnLoadError(ObjectsEventArgs e)
        {
            // Load calls this from its catch block after marking the document invalid and before
            // rethrowing, with the exception message as the only object.
            if (LoadError != null)
            {
                LoadError(this, e);
            }
        }
        #endregion

        #region 是否为内部加载
        /// <summary>
        /// 是否为内部加载
        /// </summary>
        /// <returns>正在加载、导入或解析时为true</returns>
        private bool IsInternalLoading()
        {
            // True during Load, ImportNode or parsing. OnElementChanged, OnConnectionChanged and
            // RaiseNodeEvents stay silent while it holds.
            return (_IsLoadingLocked || isImporting || isParsing) ? true : false;
        }
        #endregion

        #region EditMode
        /// <summary>
        /// 水印文字
        /// </summary>
        /// <returns></returns>
        internal string GetWatermarkText()
        {
            return "Design";
        }

        internal bool IsIdle()
        {
            // The exact negation of IsInternalLoading.
            return !_IsLoadingLocked && !isParsing && !isImporting;
        }
        #endregion

        #region PeroperyStoreMode
        /// <summary>
        /// 属性储存模式
        /// </summary>
        private int preStoreMode;

        /// <summary>
        /// 属性储存模式 -SetAtrributeStoreMode
        /// </summary>
        /// <param name="value">属性储存模式</param>
        internal void SetActiveIndex(int value)
        {
            // Negative input is clamped, so SetActiveIndex(-3) stores 0. The equality test only
            // skips an assignment that would store the same value.
            value = Math.Max(0, value);
            if (preStoreMode != value)
            {
                preStoreMode = value;
            }
        }

        /// <summary>
        /// 属性储存模式-Check AttributeStoreMode
        /// </summary>
        /// <returns></returns>
        internal int GetActiveIndex()
        {
            // Returns -1 until the first set or toggle. ShouldApplyStyle compares this value with
            // each element's update state.
            return preStoreMode;
        }
        #endregion

        #region 属性提取
        /// <summary>
        /// 更新标志
        /// </summary>
        private bool _PropertySolved;

        /// <summary>
        /// 设置更新标志
        /// </summary>
        /// <param name="value"></param>
        internal void SetUpdating(bool value)
        {
            // Only this setter changes the flag, and IsUpdating reads it back.
            _PropertySolved = value;
        }

        /// <summary>
        /// 是否处于更新中
        /// </summary>
        /// <returns></returns>
        internal bool IsUpdating()
        {
            return _PropertySolved;
        }
        #endregion

        #region PropertyCategory
        /// <summary>
        /// 获取或设置属性显示控制
        /// </summary>
        private PropertyCategory _PropertyCategory;

        /// <summary>
        /// 设置属性显示级别
        /// </summary>
        /// <param name="value">显示级别</param>
        internal void SetPropertyCategory(PropertyCategory value)
        {
            _PropertyCategory = value;
        }

        /// <summary>
        /// 获取属性显示级别
        /// </summary>
        /// <returns>显示级别</returns>
        internal PropertyCategory GetPropertyCategory()
        {
            return _PropertyCategory;
        }
        #endregion

        #region MarkerFlag
        /// <summary>
        /// 文档标志中是否未设置标记位
        /// </summary>
        /// <returns></returns>
        internal bool IsMarkerFlagClear()
        {
            // For flags holding Marker together with any other bits, the masked value equals
            // Marker and this returns false.
            return ((documentFlags & ConnectionFlags.Marker) != ConnectionFlags.Marker);
        }
        #endregion

        #region Muted
        /// <summary>
        /// 是否处于批量操作中（暂停通知）
        /// </summary>
        private bool _BypassingStyle;

        /// <summary>
        /// 是否处于批量操作中
        /// </summary>
        /// <returns></returns>
        internal bool IsMuted()
        {
            // True between BeginAction and EndAction. While it holds, CommitUndoRecords returns
            // early, and RaiseSelectionChanged and RaiseElementsChanged drop their events instead
            // of queuing them.
            return _BypassingStyle;
        }
        #endregion

        #region Modified
        /// <summary>
        /// 是否已修改
        /// </summary>
        private bool _Modified;

        /// <summary>
        /// 设置修改状态，改变时触发Modified事件
        /// </summary>
        /// <param name="value">是否已修改</param>
        internal void SetModified(bool value)
        {
            // Modified fires only on a real transition, so setting the same state twice raises it
            // once.
            if (_Modified != value)
            {
                _Modified = value;
                OnModified();
            }
        }

        /// <summary>
        /// 是否已修改
        /// </summary>
        /// <returns>是否已修改</returns>
        internal bool IsModified()
        {
            return _Modified;
        }
        #endregion

        #region CacheRecycleMode
        /// <summary>
        /// 由LockUndo和UnlockUndo切换的标志
        /// </summary>
        private bool _CacheRecycleMode;

        /// <summary>
        /// 获取标志 -_CacheRecycleMode
        /// </summary>
        /// <returns></returns>
        internal bool IsCacheRecycleMode()
        {
            // LockUndo sets this false and UnlockUndo sets it true; this getter is the only read
            // of it here.
            return _CacheRecycleMode;
        }
        #endregion

        #region IsValid
        /// <summary>
        /// 文档是否有效，加载失败时为false
        /// </summary>
        private bool _SupportSVGEvent = true;

        /// <summary>
        /// 文档是否有效
        /// </summary>
        /// <returns></returns>
        internal bool IsValid()
        {
            // Load sets this true before parsing and false if parsing throws. ExportSVG returns an
            // empty string while it is false.
            return _SupportSVGEvent;
        }
        #endregion

        #region 通知挂起
        /// <summary>
        /// 是否挂起节点变化通知
        /// </summary>
        private bool _SupportSVGAction;

        /// <summary>
        /// 是否挂起节点变化通知
        /// </summary>
        /// <returns></returns>
        internal bool IsNotificationSuspended()
        {
            // A plain flag, not a counter: any ResumeNotifications clears it, including one made
            // inside another suspended section. While it is set, OnNodeChanged returns at once, so
            // container lists, style lists and undo records are not updated.
            return _SupportSVGAction;
        }
        #endregion

        #region RecordChanges
        /// <summary>
        /// 设置是否记录修改
        /// </summary>
        /// <param name="value">是否允许</param>
        internal void SetRecordChanges(bool value)
        {
            recordChanges = value;
        }

        /// <summary>
        /// 是否记录修改
        /// </summary>
        /// <returns></returns>
        internal bool GetRecordChanges()
        {
            return recordChanges;
        }
        #endregion
        #endregion

        #region 获取Web响应页
        /// <summary>
        /// 提供此URI的请求页引用，也叫来源页面引用
        /// </summary>
        public string Referrer
        {
            // Always returns an empty string.
            get { return ""; }
        }

        /// <summary>
        /// 获取域名
        /// </summary>
        public string Domain
        {
            get
            {
                string pattern = @"(?:https?|ftp|file).*?([^/:]+)";
                // 正则匹配域名
                Regex tr = new Regex(pattern);
                string domain = string.Empty;
                if (tr.IsMatch(Url))
                {
                    Match mt = tr.Match(Url);
                    domain = mt.Groups[1].Value;
                }
                else
                {
                    domain = string.Empty;
                }
                return domain;
            }
        }

        /// <summary>
        /// 获取当前地址
        /// </summary>
        public string Url
        {
            get { return _Url; }
        }
        #endregion

        #region RootElement
        /// <summary>
        /// 获取根属性
        /// </summary>
        public SVGSVGElement RootElement
        {
            get
            {
                // Null when the document element is missing or is not an SVGSVGElement, for
                // example before a load.
                return DocumentElement is SVGSVGElement ? (SVGSVGElement)DocumentElement : null;
            }
        }
        #endregion

        #region GetSVGGraphElementById
        /// <summary>
        /// 根据Id返回元素 -返回ID元素
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>XML元素</returns>
        internal XmlElement FindElementById(string id)
        {
            return SelectElementById(id, null);
        }

        /// <summary>
        /// 根据Id返回元素，同时过滤图形类型
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="elementNames">元素类型数组</param>
        /// <returns>Xml元素</returns>
        internal XmlElement SelectElementById(string id, string[] elementNames)
        {
            // A leading '#' is stripped, so "#a" and "a" share one cache entry and one query.
            string s = id;
            if (id.StartsWith(@"#"))
            {
                s = id.Substring(1);
            }

            // Cached hits are trusted only if the element still carries the same id and is still
            // in the document. Otherwise the entry is dropped and the tree is searched again.
            if (_MonitorIdChange.ContainsKey(s))
            {
                SVGElement tempe = _MonitorIdChange[s] as SVGElement;
                if (tempe != null && tempe.ID == s && IsInDocument(tempe))
                {
                    return tempe;
                }
                else
                {
                    // This branch also drops the null entries stored for earlier misses, so a
                    // missing id is looked up again every time.
                    _MonitorIdChange.Remove(s);
                }
            }

            // The recording switch is saved here and put back after the query.
            bool wasLoaded = _IsLoaded;
            // 临时停用实时计算，降低性能消耗
            SuspendNotifications();
            XmlElement element = null;

            //  "//svg[@id='abc']"，//*[@id="main"]
            if (elementNames == null || elementNames.Length == 0)
            {
                string s1 = "//*[@id='" + s + "']";
                element = SelectSingleNode(s1) as XmlElement;
            }
            else
            {
                StringBuilder sb = new StringBuilder("//*[");
                if (elementNames.Length > 1)
                {
                    sb.Append("(");
                }

                for (int i = 0; i < elementNames.Length; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(@" or ");
                    }

                    sb.Append(@"name()='" + elementNames[i] + @"'");
                }
                if (elementNames.Length > 1)
                {
                    sb.Append(")");
                }

                sb.Append(@" and @id='");
                sb.Append(s);
                sb.Append(@"'");
                sb.Append(@"]");
                string s0 = sb.ToString();
                element = SelectSingleNode(s0) as XmlElement;
            }
            ResumeNotifications();
            _IsLoaded = wasLoaded;
            // The result is cached even when it is null; such an entry is discarded on the next
            // lookup.
            _MonitorIdChange[s] = element;
            return element;
        }
        #endregion

        #region ImportXMLSegmentTo
        /// <summary>
        /// 在指定元素下按引用查找节点
        /// </summary>
        /// <param name="txt">引用文本，如 url(#id) 或 #id</param>
        /// <param name="group">查找起点元素</param>
        /// <returns>XML节点，找不到时返回null</returns>
        internal XmlNode SelectNodeFrom(string txt, SVGElement group)
        {
            txt = txt.Trim();
            while (txt.EndsWith("\t"))
            {
                txt = txt.Substring(0, txt.Length - 1);
            }

            string ref_mark = txt;
            // For "url(#g2)" the text between the '#' and the first ')' is taken, giving "g2".
            if (ref_mark.Trim().StartsWith(@"url("))
            {
                int u1 = ref_mark.Trim().IndexOf("#", 0, ref_mark.Trim().Length);
                int u2 = ref_mark.Trim().IndexOf(")", 0, ref_mark.Trim().Length);
                ref_mark = ref_mark.Trim().Substring(u1 + 1, u2 - u1 - 1);
            }

            // A plain "#g2" reference becomes "g2". After this step both accepted forms have been
            // reduced to the bare id.
            if (ref_mark.Trim().StartsWith(@"#"))
            {
                ref_mark = ref_mark.Trim().Substring(1, ref_mark.Trim().Length - 1);
            }

            // The start element itself is returned when it carries the id, without running a
            // query.
            if (group.ID == ref_mark)
            {
                return group;
            }

            // An expression that starts with // is resolved from the document root even when it is
            // evaluated on group, so the search covers the whole document. It matches only
            // elements whose name equals group's own name: with group named "g" and id "a" it is
            // //g[@id='a'].
            string txt_path = @"//" + group.Name + @"[@id='" + ref_mark + @"']";

            // Recording is switched off on group's owner document, while suspension is set on this
            // document; the two are different objects when group belongs to another document.
            bool wasLoaded = group.OwnerDocument._IsLoaded;
            group.OwnerDocument._IsLoaded = false;
            SuspendNotifications();

            XmlNode node = group.SelectSingleNode(txt_path);
            ResumeNotifications();
            group.OwnerDocument._IsLoaded = wasLoaded;
            return node;
        }
        #endregion

        #region GetWebStream
        /// <summary>
        /// 获取资源流
        /// </summary>
        /// <param name="uri">资源</param>
        /// <returns>流</returns>
        internal Stream LoadResourceStream(Uri uri)
        {
            // A hit returns the cached stream object itself, so its position is wherever the
            // previous reader left it.
            string s = RemoteResourceLoader.GetPathAndQuery(uri);

            if (_InputInnerSVGFiles.Contains(s))
            {
                return (Stream)_InputInnerSVGFiles[s];
            }

            Stream view = RemoteResourceLoader.DownloadStream(uri);
            _InputInnerSVGFiles[s] = view;
            return view;
        }
        #endregion

        #region GetBase64Stream
        /// <summary>
        /// 获取资源流
        /// </summary>
        /// <param name="txt">base64文本</param>
        /// <returns>流</returns>
        internal Stream DecodeBase64Stream(string txt)
        {
            // Invalid base64 makes FromBase64String throw; the exception is swallowed and nothing
            // is stored. Hashtable's indexer then yields null for the missing key, so the caller
            // gets null.
            try
            {
                if (!_BaseCodeFileGroup.ContainsKey(txt))
                {
                    _BaseCodeFileGroup[txt] = new MemoryStream(Convert.FromBase64String(txt));
                }
            }
            catch { }
            return _BaseCodeFileGroup[txt] as Stream;
        }
        #endregion

        #region CreateProcessingInstruction
        /// <summary>
        /// 创建处理说明 -CreateProcessingInstruction
        /// </summary>
        /// <param name="target">目标名称</param>
        /// <param name="data">内容</param>
        /// <returns>XML处理说明</returns>
        public override XmlProcessingInstruction CreateProcessingInstruction(string target, string data)
        {
            // Every processing instruction the document creates, including the ones the parser
            // creates while loading, passes through here. Only data holding an href in single or
            // double quotes is scanned further.
            XmlProcessingInstruction instruction = base.CreateProcessingInstruction(target, data);
            if (Regex.IsMatch(instruction.Data, @"href\s*=\s*'([^']+)'|href\s*=\s*""([^""]+)"""))
            {
                // The same name=value pattern as _AttributeReg, with named groups. For data
                // href="s.css" type="text/css" media="print" it yields three pairs; type is
                // ignored and media becomes "print".
                Regex Re = new Regex(@"(?<attrname>\S+)=[""']?(?<attrvalue>(?:.(?![""']?\s+(?:\S+)=|[>""']))+.)[""']?");
                Match mt = Re.Match(instruction.Data);
                Uri uri = null;
                string txt = string.Empty;
                string media = string.Empty;
                while (mt.Success)
                {
                    string attrName = mt.Groups["attrname"].Value;
                    string attrValue = mt.Groups["attrvalue"].Value;
                    try
                    {
                        switch (attrName)
                        {
                            case "href":
                                {
                                    // A relative href is resolved against the document's BaseURI.
                                    // new Uri throws on an empty or relative BaseURI; the catch
                                    // below then skips the pair, and no reference is added.
                                    Uri url = new Uri(BaseURI);
                                    uri = new Uri(url, attrValue);
                                    break;
                                }

                            case "title":
                                {
                                    txt = attrValue;
                                    break;
                                }

                            case "media":
                                {
                                    media = attrValue;
                                    break;
                                }
                        }
                    }
                    catch
                    {
                        // A pair that throws is skipped but the scan goes on, so a bad title or
                        // media does not cost the href. When several hrefs appear, the last one
                        // that resolves wins.
                        mt = mt.NextMatch();
                        continue;
                    }
                    mt = mt.NextMatch();
                }

                // A reference is registered only when an href resolved; title and media default to
                // empty strings.
                if (uri != null)
                {
                    stylesheetReferences.AddReference(uri, txt, media);
                }
            }
            return instruction;
        }
        #endregion

        #region CreateTextNode
        /// <summary>
        /// 创建文本 -CreateTextNode text
        /// </summary>
        /// <param name="text">文本内容</param>
        /// <returns>XML文本</returns>
        public override XmlText CreateTextNode(string text)
        {
            // XmlDocument calls this factory for every text node, parsed ones included, so each
            // text node in the tree is an SvgTextNode tied to this document.
            return new SvgTextNode(text, this);
        }
        #endregion

        #region CreateElement
        /// <summary>
        /// 创建指定名称和命名空间的新属性节点 -CreateElement
        /// </summary>
        /// <param name="prefix">前缀</param>
        /// <param name="localName">名称</param>
        /// <param name="ns">命名空间</param>
        /// <returns></returns>
        public override XmlElement CreateElement(string prefix, string localName, string ns)
        {
            SVGElement element = null;

            // The switch looks only at localName; prefix and namespace are passed through to the
            // element without being checked. Names not listed become a plain SVGElement. Two
            // mappings differ from their names: the anchor name creates an SVGGElement, and both
            // connection names create an SVGConnectionElement.
            switch (localName)
            {
                case SVG.ClipAndMask.SVGClipPathElement.DefaultName:
                    element = new SVGClipPathElement(prefix, localName, ns, this);
                    break;
                case SVG.BasicShapes.SVGRectElement.DefaultName:
                    element = new SVGRectElement(prefix, localName, ns, this);
                    break;
                case SVG.Paths.SVGPathElement.DefaultName:
                    element = new SVGPathElement(prefix, localName, ns, this);
                    break;
                case SVG.BasicShapes.SVGPolylineElement.DefaultName:
                    element = new SVGPolylineElement(prefix, localName, ns, this);
                    break;
                case SVG.BasicShapes.SVGPolygonElement.DefaultName:
                    element = new SVGPolygonElement(prefix, localName, ns, this);
                    break;
                case SVG.BasicShapes.SVGCircleElement.DefaultName:
                    element = new SVGCircleElement(prefix, localName, ns, this);
                    break;
                case SVG.BasicShapes.SVGEllipseElement.DefaultName:
                    element = new SVGEllipseElement(prefix, localName, ns, this);
                    break;
                case SVG.ClipAndMask.SVGMarkerElement.DefaultName:
                    element = new SVGMarkerElement(prefix, localName, ns, this);
                    break;
                case SVG.BasicShapes.SVGLineElement.DefaultName:
                    element = new SVGLineElement(prefix, localName, ns, this);
                    break;
                case SVGGElement.DefaultName:
                    element = new SVGGElement(prefix, localName, ns, this);
                    break;
                case SVGSVGElement.DefaultName:
                    element = new SVGSVGElement(prefix, localName, ns, this);
                    break;
                case SVG.Text.SVGTextElement.DefaultName:
                    element = new SVG.Text.SVGTextElement(prefix, localName, ns, this);
                    break;
                case SVGTextBlockElement.DefaultName:
                    element = new SVGTextBlockElement(prefix, localName, ns, this);
                    break;
                case SVG.Text.SVGTSpanElement.DefaultName:
                    element = new SVG.Text.SVGTSpanElement(prefix, localName, ns, this);
                    break;
                case SVG.Text.SVGTRefElement.DefaultName:
                    element = new SVG.Text.SVGTRefElement(prefix, localName, ns, this);
                    break;
                case SVGLinearGradientElement.DefaultName:
                    element = new SVGLinearGradientElement(prefix, localName, ns, this);
                    break;
                case SVGRadialGradientElement.DefaultName:
                    element = new SVGRadialGradientElement(prefix, localName, ns, this);
                    break;
                case SVGStopElement.DefaultName:
                    element = new SVGStopElement(prefix, localName, ns, this);
                    break;
                case SVG.DocumentStructure.SVGSymbolElement.DefaultName:
                    element = new SVG.DocumentStructure.SVGSymbolElement(prefix, localName, ns, this);
                    break;
                case SVG.DocumentStructure.SVGImageElement.DefaultName:
                    element = new SVG.DocumentStructure.SVGImageElement(prefix, localName, ns, this);
                    break;
                case SVG.DocumentStructure.SVGAElement.DefaultName:
                    element = new SVGGElement(prefix, localName, ns, this);
                    break;
                case SVG.DocumentStructure.SVGUseElement.DefaultName:
                    element = new SVG.DocumentStructure.SVGUseElement(prefix, localName, ns, this);
                    break;
                case SVGPatternElement.DefaultName:
                    element = new SVGPatternElement(prefix, localName, ns, this);
                    break;
                case SVG.DocumentStructure.SVGStyleElement.DefaultName:
                    element = new SVG.DocumentStructure.SVGStyleElement(prefix, localName, ns, this);
                    break;
                case SVGConnectionElement.DefaultName:
                    element = new SVGConnectionElement(prefix, localName, ns, this);
                    break;
                case SVGConnectionElement.DefaultName_Next:
                    element = new SVGConnectionElement(prefix, localName, ns, this);
                    break;
                case SVGBranchElement.DefaultName:
                    element = new SVGBranchElement(prefix, localName, ns, this);
                    break;
                default:
                    element = new SVGElement(prefix, localName, ns, this);
                    break;
            }

            return element;
        }
        #endregion

        #region CreateAttribute
        /// <summary>
        /// 创建属性 -CreateAttribute
        /// </summary>
        /// <param name="prefix">前缀</param>
        /// <param name="localName">名称</param>
        /// <param name="namespaceURI">命名空间</param>
        /// <returns></returns>
        public override XmlAttribute CreateAttribute(string prefix, string localName, string namespaceURI)
        {
            // Every attribute, parsed or created, is an SVGAttribute. OnNodeChanged depends on
            // this when it routes attribute changes to their owners.
            return new SVGAttribute(prefix, localName, namespaceURI, this);
        }
        #endregion

        #region OnCurrentGraphElementChanged
        /// <summary>
        /// 核心图形发生改变时，清空选择
        /// </summary>
        internal virtual void OnRootElementChanged()
        {
            // The selection is cleared before RootElementChanged fires, so handlers see an empty
            // selection.
            selection.Clear();
            if (RootElementChanged != null)
            {
                RootElementChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Load
        /// <summary>
        /// 从读取器加载文档
        /// </summary>
        /// <param name="reader">读取器</param>
        public override void Load(XmlReader reader)
        {
            // Passing null clears the selection with a notification. Recording goes off until the
            // load succeeds, and the style list, element list, current graphic and id cache are
            // reset because the old nodes are about to disappear.
            SetSelectionFromCollection(null);
            _IsLoaded = false;
            styleElements.Clear();
            elementList.Clear();
            _CurrentGraphElement = null;
            // With no resolver, the base load fetches no external DTDs or entities.
            XmlResolver = null;
            PreserveWhitespace = false;
            // The lock keeps the parsed nodes from being recorded as undo and, through
            // IsInternalLoading, from raising element events.
            _IsLoadingLocked = true;
            _SupportSVGEvent = true;
            _MonitorIdChange.Clear();
            if (reader is XmlTextReader)
            {
                textReader = (XmlTextReader)reader;
            }

            try
            {
                base.Load(reader);
                _IsLoadingLocked = false;
                // Each successful load gets a fresh history, so undo can never reach back across a
                // load.
                _History = new UndoRedoHistory(this);
                _IsLoaded = true;
                OnLoaded();
            }
            catch (Exception ex)
            {
                // The document is marked invalid and LoadError is raised before the exception goes
                // back to the caller. _IsLoadingLocked stays set and no new history is created.
                _SupportSVGEvent = false;
                OnLoadError(new ObjectsEventArgs(new object[] { ex.Message }, ErrorSeverity.Error));
                throw ex;
            }
        }

        /// <summary>
        /// 从文本加载文档
        /// </summary>
        /// <param name="svgfragment">SVG文本</param>
        public override void LoadXml(string svgfragment)
        {
            // The shared parserContext binds the SVG default namespace and the three prefixes, so
            // fragments that do not declare them still parse.
            XmlTextReader reader = new XmlTextReader(svgfragment, XmlNodeType.Document, parserContext);
            reader.XmlResolver = null;
            Load(reader);
            reader.Close();
        }

        /// <summary>
        /// 从文件或地址加载文档
        /// </summary>
        /// <param name="filename">文件名</param>
        public override void Load(string filename)
        {
            Stream stream = null;
            XmlTextReader reader = null;
            try
            {
                // The file name is resolved against the application's base directory, so relative
                // names are looked up there. An absolute path or URI is used as it stands.
                Uri uri = new Uri(AppDomain.CurrentDomain.BaseDirectory);
                uri = new Uri(uri, filename, true);
                stream = RemoteResourceLoader.DownloadStream(uri);
                // The reader is given the address, which becomes the document's BaseURI: linked
                // style sheets and images resolve their relative hrefs against it.
                reader = new XmlTextReader(uri.AbsoluteUri, stream);
                reader.XmlResolver = null;
                // _TempDir keeps the name as the caller passed it, not the resolved address.
                _TempDir = filename;
                Load(reader);
            }
            finally
            {
                // Both the stream and the reader are closed whether the load succeeds or throws.
                if (stream != null)
                {
                    stream.Close();
                }
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }
        #endregion

        #region NodeChanged
        /// <summary>
        /// 节点插入、删除或改变时
        /// </summary>
        private void OnNodeChanged(object sender, XmlNodeChangedEventArgs e)
        {
            // A suspended or disposed document ignores the event entirely: no attribute callbacks,
            // no list updates, no undo and no events.
            if (IsNotificationSuspended() || _Disposed)
            {
                return;
            }

            SVGElement oldParent = null;
            SVGElement newParent = null;
            if (e.OldParent is SVGElement)
            {
                oldParent = (SVGElement)e.OldParent;
            }
            if (e.NewParent is SVGElement)
            {
                newParent = (SVGElement)e.NewParent;
            }

            hasPendingAttributeChange = true;
            // Attribute nodes report to their owning element. Insert and change pass the new
            // value; removal passes an empty string, so removing "fill" calls
            // OnAttributeValueChanged("fill", "") on the old parent.
            if (e.Node is SVGAttribute)
            {
                XmlAttribute attribute = (XmlAttribute)e.Node;
                if (e.Action == XmlNodeChangedAction.Insert || e.Action == XmlNodeChangedAction.Change)
                {
                    if (newParent != null)
                    {
                        newParent.OnAttributeValueChanged(attribute.Name, attribute.Value);
                    }
                }
                if (e.Action == XmlNodeChangedAction.Remove && oldParent != null)
                {
                    oldParent.OnAttributeValueChanged(attribute.Name, string.Empty);
                }
            }
            else if (e.Node is XmlText)
            {
                // An attribute's value can also change through the text node inside the attribute;
                // the same insert, change and remove routing is applied using the attribute's
                // owner element.
                if (e.NewParent is SVGAttribute || e.OldParent is SVGAttribute)
                {
                    if (e.Action == XmlNodeChangedAction.Insert || e.Action == XmlNodeChangedAction.Change)
                    {
                        SVGElement owner = (e.NewParent as SVGAttribute).OwnerElement as SVGElement;
                        if (owner != null)
                        {
                            owner.OnAttributeValueChanged(e.NewParent.Name, e.Node.Value);
                        }
                    }
                    else if (e.Action == XmlNodeChangedAction.Remove)
                    {
                        SVGElement owner = (e.OldParent as SVGAttribute).OwnerElement as SVGElement;
                        if (owner != null)
                        {
                            owner.OnAttributeValueChanged(e.OldParent.Name, string.Empty);
                        }
                    }
                }
            }

            // The flag is read again after the attribute callbacks above, so a suspension set
            // while they ran stops the rest of the handling.
            if (_SupportSVGAction || IsNotificationSuspended())
            {
                return;
            }

            // Container bookkeeping: an element inserted into a ContainerElement is registered
            // through ContainerHelper.AddChild. A removed element leaves the selection and its old
            // container's ChildElements.
            if (e.Node is SVGElement)
            {
                if (e.Action == XmlNodeChangedAction.Insert)
                {
                    if (e.NewParent is ContainerElement)
                    {
                        ContainerHelper.AddChild((ContainerElement)e.NewParent, (ISVGElement)e.Node);
                    }
                }
                else if (e.Action == XmlNodeChangedAction.Remove)
                {
                    if (selection.Contains((SVGElement)e.Node))
                    {
                        selection.Remove((SVGElement)e.Node);
                    }
                    ContainerElement container = e.OldParent as ContainerElement;
                    if (container != null && container.ChildElements.Contains((SVGElement)e.Node))
                    {
                        container.ChildElements.Remove((SVGElement)e.Node);
                    }
                }
            }

            // Imports stop here. Container lists are kept current, but imported nodes do not touch
            // the style list, push undo records or raise events.
            if (isImporting)
            {
                return;
            }

            // Any change to a connection element forces the next ResolveConnections call to do its
            // pass again.
            if (e.Node is SVGConnectionElement)
            {
                _ConnectionsResolved = false;
            }

            if (e.Node is SVGStyleElement)
            {
                if (e.Action == XmlNodeChangedAction.Insert)
                {
                    styleElements.Add((SVGElement)e.Node);
                }
                else if (e.Action == XmlNodeChangedAction.Remove)
                {
                    styleElements.Remove((SVGElement)e.Node);
                }
            }

            // Undo is recorded only once the load lock is released and recordChanges is on. With
            // recording (_IsLoaded) off, element events are still raised, but no record is pushed.
            if (!_IsLoadingLocked && recordChanges)
            {
                if (!_IsLoaded)
                {
                    RaiseNodeEvents(e);
                    return;
                }

                // Removals are skipped here because OnNodeRemoving already recorded them while the
                // node was still in place.
                if (e.Action != XmlNodeChangedAction.Remove)
                {
                    SVGElement owner = null;
                    bool isAttribute = false;
                    if (e.Node is XmlAttribute)
                    {
                        owner = (e.Node as XmlAttribute).OwnerElement as SVGElement;
                        isAttribute = true;
                    }
                    else if (e.Node is XmlText && e.NewParent is XmlAttribute)
                    {
                        owner = (e.NewParent as XmlAttribute).OwnerElement as SVGElement;
                        isAttribute = true;
                    }

                    // A record is pushed for an element-level insert or change, for an attribute
                    // change whose owner is an SVGElement, and never for a text node placed
                    // directly in an SVGTextElement (its owner stays null). An attribute on a
                    // non-SVG owner is not recorded either.
                    if (((!(e.Node is XmlText) || !(e.NewParent is SVGTextElement)) && !isAttribute) || owner != null)
                    {
                        SvgNodeChangeCommand command = new SvgNodeChangeCommand(this, e.Node, e.Action, e.OldParent, e.NewParent, owner, e.OldValue);
                        PushUndoRecord(command);
                    }
                }
            }
            // Events are raised whether or not a record was pushed.
            RaiseNodeEvents(e);
        }

        /// <summary>
        /// 节点即将删除时，记录撤销信息
        /// </summary>
        private void OnNodeRemoving(object sender, XmlNodeChangedEventArgs e)
        {
            // This handler does not check the suspension flag or recordChanges; only disposal and
            // PushUndoRecord's own gates keep a removal from being recorded.
            if (_Disposed)
            {
                return;
            }

            // Attribute events that arrive here with the Insert action are skipped.
            if (e.Node is XmlAttribute && e.Action == XmlNodeChangedAction.Insert)
            {
                return;
            }

            SVGElement owner = null;
            bool isAttribute = false;
            if (e.Node is XmlAttribute)
            {
                owner = (e.Node as XmlAttribute).OwnerElement as SVGElement;
                isAttribute = true;
            }
            if (e.Node is XmlText && e.NewParent is XmlAttribute)
            {
                owner = (e.NewParent as XmlAttribute).OwnerElement as SVGElement;
                isAttribute = true;
            }

            // A text node inside an SVGTextContentElement is not recorded. An attribute removal is
            // recorded only when its owner is an SVGElement.
            if (!(e.Node is XmlText) || !(e.NewParent is SVGTextContentElement))
            {
                if (!isAttribute || owner != null)
                {
                    SvgNodeChangeCommand command = new SvgNodeChangeCommand(this, e.Node, e.Action, e.OldParent, e.NewParent, owner, e.OldValue);
                    PushUndoRecord(command);
                }
            }
        }
        #endregion

        #region ImportNode
        /// <summary>
        /// 导入节点
        /// </summary>
        /// <param name="node">节点</param>
        /// <param name="deep">是否深复制</param>
        /// <returns>导入后的节点</returns>
        public override XmlNode ImportNode(XmlNode node, bool deep)
        {
            // A node that already belongs to this document is returned as it is and not copied, so
            // deep has no effect in that case.
            if (node.OwnerDocument == this)
            {
                return node;
            }

            // The outer value is restored afterwards, so a nested import leaves an enclosing
            // import still flagged.
            bool importing = isImporting;
            isImporting = true;
            XmlNode result = base.ImportNode(node, deep);
            isImporting = importing;
            return result;
        }
        #endregion

        #region Style
        /// <summary>
        /// 创建绘制上下文
        /// </summary>
        /// <returns>绘制上下文</returns>
        internal RenderContext CreateRenderContext()
        {
            // The clip region starts empty.
            RenderContext context = new RenderContext();
            context.ClipRegion.MakeEmpty();
            return context;
        }

        /// <summary>
        /// 应用样式表与style元素中的规则
        /// </summary>
        /// <param name="target">目标元素</param>
        /// <param name="values">样式值</param>
        internal void ApplyStyleRules(SVGStyleable target, ValueCollection values)
        {
            // With the Marker flag set, neither linked style sheets nor style elements are
            // applied.
            if (!IsMarkerFlagClear())
            {
                return;
            }

            // Linked style sheets are applied first, in the order of the reference collection, and
            // the document's style elements after them in insertion order.
            ReferenceCollection.ReferenceEnumerator enumerator = stylesheetReferences.GetReferenceEnumerator();
            try
            {
                while (enumerator.Advance())
                {
                    ParsedStylesheetReference reference = (ParsedStylesheetReference)enumerator.CurrentReference();
                    reference.RenderTo(target, values);
                }
            }
            finally
            {
                // The enumerator is disposed only when it implements IDisposable.
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            foreach (SVGElement element in styleElements)
            {
                // The cast holds because OnNodeChanged adds only SVGStyleElement nodes to this
                // list.
                SVGStyleElement styleElement = (SVGStyleElement)element;
                styleElement.EvaluateStylesOf(target, values);
            }
        }
        #endregion

        #region AppendToDefs
        /// <summary>
        /// 将元素追加到defs中，没有defs时创建
        /// </summary>
        /// <param name="element">元素</param>
        /// <returns>追加后的节点</returns>
        internal XmlNode AppendToDefs(SVGElement element)
        {
            // Recording is off while the element is imported and defs is looked up. An element
            // from another document is imported deep, so the defs entry is this document's copy of
            // it.
            bool recording = _IsLoaded;
            _IsLoaded = false;
            if (element.OwnerDocument != this)
            {
                element = (SVGElement)ImportNode(element, true);
            }

            if (DocumentElement == null)
            {
                return null;
            }

            SuspendNotifications();
            // The existing defs element is found with a stored XPath expression evaluated on the
            // document element, with node notifications suspended.
            SVGElement defs = DocumentElement.SelectSingleNode(StringTable.GetLiteral(2384)) as SVGElement;
            ResumeNotifications();
            _IsLoaded = recording;

            // When there is no defs element, one is created and prepended to the root, with
            // literal text nodes placed before it, after it and inside it. Recording is off only
            // for the creation; it is forced on for the three insertions.
            if (defs == null)
            {
                _IsLoaded = false;
                defs = CreateElement(Prefix, StringTable.GetLiteral(2384), NamespaceURI) as SVGElement;
                _IsLoaded = true;
                defs = RootElement.InternalPrependChild(defs);
                RootElement.InternalPrependChild(CreateTextNode(StringTable.GetLiteral(998)));
                RootElement.InternalInsertAfter(CreateTextNode(StringTable.GetLiteral(998)), defs);
                defs.InternalAppendChild(CreateTextNode(StringTable.GetLiteral(998)));
            }

            // The caller's recording state is restored before the element itself is appended.
            _IsLoaded = recording;
            bool allowAppend = _AllowAppend;
            _AllowAppend = true;
            if (defs != null)
            {
                // The element is appended followed by another literal text node, and _AllowAppend
                // goes back to the caller's value.
                XmlNode node = defs.InternalAppendChild(element);
                defs.InternalAppendChild(CreateTextNode(StringTable.GetLiteral(998)));
                _AllowAppend = allowAppend;
                return node;
            }
            return null;
        }
        #endregion

        #region RaiseEvents
        /// <summary>
        /// 通知选择发生改变
        /// </summary>
        internal void RaiseSelectionChanged(ElementsEventArgs args)
        {
            // While muted the event is dropped, not queued.
            if (SelectionChanged != null && !_BypassingStyle)
            {
                SelectionChanged(this, args);
            }
        }

        /// <summary>
        /// 通知元素发生改变，并标记为脏
        /// </summary>
        internal void RaiseElementsChanged(ElementsEventArgs args)
        {
            // Dirty marks are set only when a listener exists and the document is not muted. Each
            // element is marked along with every ancestor, so a rect inside a g inside the root
            // marks all three.
            if (ElementsChanged != null && !_BypassingStyle)
            {
                foreach (SVGElement element in args.Elements())
                {
                    MarkDirty(element, true);
                }
                ElementsChanged(this, args);
            }
        }
        #endregion

        #region UniqueId
        /// <summary>
        /// 生成唯一ID并写入元素
        /// </summary>
        internal string GenerateUniqueId(XmlNode node, SVGElement parent)
        {
            return GenerateUniqueId(node, parent, true);
        }

        /// <summary>
        /// 生成唯一ID
        /// </summary>
        /// <param name="node">节点</param>
        /// <param name="parent">查找范围</param>
        /// <param name="apply">是否写入元素</param>
        /// <returns>ID</returns>
        internal string GenerateUniqueId(XmlNode node, SVGElement parent, bool apply)
        {
            // Only SVGStyleable nodes get an id; any other node gets an empty string and is left
            // unchanged. The base name is the current id attribute, trimmed, or the node's name
            // when it has none. DocumentFactory.CreateUniqueId derives the final value within the
            // parent's scope.
            if (node is SVGStyleable)
            {
                SVGElement element = (SVGElement)node;
                string id = node.Name;
                if (element.GetAttribute(StringTable.GetLiteral(898)).Length > 0)
                {
                    id = element.GetAttribute(StringTable.GetLiteral(898)).Trim();
                }

                // Recording is off while the id is written, so assigning it does not become an
                // undo step.
                bool recording = IsRecording();
                SetRecording(false);
                id = DocumentFactory.CreateUniqueId(parent, id, element);
                if (apply)
                {
                    element.InternalSetAttribute(StringTable.GetLiteral(898), id);
                }
                SetRecording(recording);
                return id;
            }
            return string.Empty;
        }
        #endregion

        #region CommitUndoRecords
        /// <summary>
        /// 提交撤销记录
        /// </summary>
        internal void CommitUndoRecords()
        {
            // While muted, records keep accumulating; EndAction clears the mute flag before
            // calling this method, so the whole batch is committed then.
            if (_BypassingStyle)
            {
                return;
            }

            // Queued notifications go out before the records are committed.
            FlushPendingNotifications();
            int count = undoRecords.Count;
            if (count > 0)
            {
                // The copy keeps the list order, newest first, and the whole array becomes one
                // history state: three queued records undo together as one step.
                EditBase[] records = new EditBase[undoRecords.Count];
                undoRecords.CopyTo(records);
                _History.RecordState(records);
            }
            // The list is emptied even when it held nothing.
            undoRecords.Clear();
        }

        /// <summary>
        /// 挂起节点变化通知
        /// </summary>
        internal void SuspendNotifications()
        {
            _SupportSVGAction = true;
        }

        /// <summary>
        /// 恢复节点变化通知
        /// </summary>
        internal void ResumeNotifications()
        {
            _SupportSVGAction = false;
        }
        #endregion

        #region Render
        /// <summary>
        /// 绘制到指定画布
        /// </summary>
        /// <param name="graphics">画布</param>
        public void RenderToGraphics(Graphics graphics)
        {
            // Draws the current graphic from GetRootElement, which need not be the document root.
            // Nothing is drawn when it is not transformable or has no renderer, and each call uses
            // a new render context.
            SVGTransformableElement root = GetRootElement() as SVGTransformableElement;
            if (root != null && root.SVGRenderer != null)
            {
                root.SVGRenderer.Render(graphics, CreateRenderContext());
            }
        }
        #endregion

        #region UndoState
        /// <summary>
        /// 是否可以撤销
        /// </summary>
        internal bool HasUndo()
        {
            return _History.CanUndo;
        }

        /// <summary>
        /// 是否可以重做
        /// </summary>
        internal bool HasRedo()
        {
            return _History.CanRedo;
        }

        internal void LockUndo()
        {
            // Only _CacheRecycleMode changes here and in UnlockUndo; the history's tracking state
            // is left alone.
            _CacheRecycleMode = false;
        }

        internal void UnlockUndo()
        {
            _CacheRecycleMode = true;
        }
        #endregion

        #region Dispose
        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            // Once the flag is set both node handlers return at once. Listeners of Loaded and
            // SelectionChanged are dropped, and so are the two stream caches, without closing the
            // streams they hold.
            _Disposed = true;
            Loaded = null;
            SelectionChanged = null;
            _BaseCodeFileGroup = null;
            _InputInnerSVGFiles = null;
            GC.SuppressFinalize(this);
            GC.ReRegisterForFinalize(this);
            GC.Collect();
        }
        #endregion

        #region Action
        /// <summary>
        /// 切换属性储存模式
        /// </summary>
        internal void ToggleActiveIndex()
        {
            // Cycles the store mode between 0 and 1: -1 becomes 0, 0 becomes 1 and 1 becomes 0.
            preStoreMode = (preStoreMode + 1) % 2;
        }

        /// <summary>
        /// 修改状态改变时
        /// </summary>
        internal virtual void OnModified()
        {
            if (Modified != null)
            {
                Modified(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 开始批量操作
        /// </summary>
        internal void BeginAction()
        {
            _BypassingStyle = true;
        }

        /// <summary>
        /// 结束批量操作并提交撤销记录
        /// </summary>
        internal void EndAction()
        {
            // The mute flag has to be cleared first, because CommitUndoRecords returns without
            // committing while it is set.
            _BypassingStyle = false;
            CommitUndoRecords();
        }
        #endregion

        #region CustomProperties
        /// <summary>
        /// 获取元素的自定义属性
        /// </summary>
        /// <param name="element">元素</param>
        /// <returns>自定义属性，没有时返回null</returns>
        internal ElementImporter GetCustomProperties(SVGElement element)
        {
            // Returns null only when the element's type has no entry and there are no global
            // items.
            ElementImporter specific = _ElementProperties[element.Name] as ElementImporter;
            if (specific != null || _GlobalProperties.Count > 0)
            {
                ElementImporter result = new ElementImporter();
                // Per-type items are filtered by IsMatch, while global items are added for every
                // element. Each item goes in as a copy made by CreateFor for this element;
                // per-type items come first.
                if (specific != null)
                {
                    ElementImporter.PropertyEnumerator specificItems = specific.GetPropertyEnumerator();
                    try
                    {
                        while (specificItems.MoveNext())
                        {
                            CustomPropertyItem item = specificItems.CurrentItem();
                            if (item.IsMatch(element))
                            {
                                result.AddItem(item.CreateFor(element));
                            }
                        }
                    }
                    finally
                    {
                        IDisposable disposable = specificItems as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }

                ElementImporter.PropertyEnumerator globalItems = _GlobalProperties.GetPropertyEnumerator();
                try
                {
                    while (globalItems.MoveNext())
                    {
                        CustomPropertyItem item = globalItems.CurrentItem();
                        result.AddItem(item.CreateFor(element));
                    }
                }
                finally
                {
                    IDisposable disposable = globalItems as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                return result;
            }
            return null;
        }

        /// <summary>
        /// 添加全局自定义属性
        /// </summary>
        internal void AddGlobalProperty(CustomPropertyItem item)
        {
            _GlobalProperties.AddItem(item);
        }

        /// <summary>
        /// 添加指定元素类型的自定义属性
        /// </summary>
        internal void AddElementProperty(string elementName, CustomPropertyItem item)
        {
            // The bucket for an element name is created when the first property for that name is
            // added.
            if (!_ElementProperties.ContainsKey(elementName))
            {
                _ElementProperties.Add(elementName, new ElementImporter());
            }
            ElementImporter items = _ElementProperties[elementName] as ElementImporter;
            items.AddItem(item);
        }

        /// <summary>
        /// 是否需要应用样式
        /// </summary>
        internal bool ShouldApplyStyle(SVGStyleable styleable)
        {
            // All four must hold: caching on, a style container present, an element update state
            // equal to the active index, and attributes not yet loaded. Because the index starts
            // at -1, an element matches only if its state is also -1 until the index is set.
            return _AllowCaching && styleable.StyleContainer != null && styleable.GetUpdateState() == GetActiveIndex() && !styleable.attributesLoaded;
        }
        #endregion

        #region Connections
        /// <summary>
        /// 解析所有连接线的起止元素
        /// </summary>
        internal void ResolveConnections()
        {
            // Does nothing while connections are marked resolved; OnNodeChanged clears that mark
            // when a connection node changes.
            if (_ConnectionsResolved)
            {
                return;
            }

            // With notifications suspended, the loop reads StartElement and EndElement of every
            // element carrying the connection tag name. Afterwards the set stays marked resolved
            // until a connection node changes again.
            SuspendNotifications();
            XmlNodeList nodes = GetElementsByTagName(StringTable.GetLiteral(2494));
            foreach (XmlNode node in nodes)
            {
                SVGConnectionElement connection = node as SVGConnectionElement;
                if (connection != null)
                {
                    SVGTransformableElement start = connection.StartElement;
                    SVGTransformableElement end = connection.EndElement;
                }
            }
            ResumeNotifications();
            _ConnectionsResolved = true;
        }
        #endregion

        #region Dirty
        private void AddDirty(SVGElement element)
        {
            // A null element is ignored and an element already present is not added twice.
            if (element == null)
            {
                return;
            }
            if (!_DirtyElements.Contains(element))
            {
                _DirtyElements.Add(element);
            }
        }

        private void MarkDirty(SVGElement element, bool includeParents)
        {
            if (element == null)
            {
                return;
            }
            AddDirty(element);
            // The recursion climbs ParentElement until it reaches null, marking every ancestor on
            // the way.
            if (includeParents)
            {
                SVGElement parent = element.ParentElement;
                MarkDirty(parent, true);
            }
        }

        /// <summary>
        /// 元素是否为脏
        /// </summary>
        internal bool IsDirty(SVGElement element)
        {
            if (element == null)
            {
                return false;
            }
            return _DirtyElements.Contains(element);
        }

        /// <summary>
        /// 清除脏标记与待通知元素
        /// </summary>
        internal void ClearDirty()
        {
            // Clears the dirty set and both notification lists at once.
            _DirtyElements.Clear();
            _PendingElements.Clear();
            _NotifiedElements.Clear();
        }
        #endregion

        #region Notifications
        /// <summary>
        /// 立即通知元素改变，每个元素只通知一次
        /// </summary>
        internal void NotifyElementChanged(SVGElement element)
        {
            // A text content element is replaced by its text root, so changes in two spans of one
            // text element report the text element once. A target already reported stays silent
            // until the next flush clears the list.
            SVGElement target = element;
            if (element is SVGTextContentElement)
            {
                target = (element as SVGTextContentElement).GetTextRoot();
            }
            if (!_NotifiedElements.Contains(target))
            {
                _NotifiedElements.Add(target);
                RaiseElementsChanged(new ElementsEventArgs(target, NotificationKind.Changed));
            }
        }

        internal void QueueNotification(SVGElement element)
        {
            // Queues without notifying; the change is reported at the next FlushNotifications.
            QueueOrNotify(element, false);
        }

        /// <summary>
        /// 立即通知或排队等待通知
        /// </summary>
        internal void QueueOrNotify(SVGElement element, bool immediate)
        {
            // The same text-root mapping as NotifyElementChanged. An immediate call raises at once
            // and is not added to either list, so it also bypasses the once-per-flush check.
            SVGElement target = element;
            if (element is SVGTextContentElement)
            {
                target = (element as SVGTextContentElement).GetTextRoot();
            }
            if (immediate)
            {
                RaiseElementsChanged(new ElementsEventArgs(target, NotificationKind.Changed));
                return;
            }
            // A target is queued at most once, however often it changes before the flush.
            if (!_PendingElements.Contains(target))
            {
                _PendingElements.Add(target);
            }
        }

        internal void FlushPendingNotifications()
        {
            // Flushes with raising enabled; Undo, Redo and CommitUndoRecords call this.
            FlushNotifications(true);
        }

        /// <summary>
        /// 发出排队的通知并清空
        /// </summary>
        internal void FlushNotifications(bool raise)
        {
            // All queued targets go out in a single event. With raise false they are dropped
            // silently, and both lists are cleared either way, so NotifyElementChanged can report
            // the same element again afterwards.
            if (_PendingElements.Count > 0)
            {
                if (raise)
                {
                    RaiseElementsChanged(new ElementsEventArgs(_PendingElements.ToArray(), NotificationKind.Changed));
                }
            }
            _NotifiedElements.Clear();
            _PendingElements.Clear();
        }
        #endregion

        #region DoAction
        /// <summary>
        /// 执行一组操作并记录撤销
        /// </summary>
        public void DoAction(Action action)
        {
            // Records undo by default.
            DoAction(action, true);
        }

        /// <summary>
        /// 执行一组操作
        /// </summary>
        /// <param name="action">操作</param>
        /// <param name="record">是否记录撤销</param>
        public void DoAction(Action action, bool record)
        {
            // A null action is a no-op; recording and the mute flag stay untouched.
            if (action == null)
            {
                return;
            }
            // The previous recording state is saved and restored afterwards, also when the action
            // throws. A nested DoAction leaves the mute flag and the commit to the outer call, so
            // the outer call stays one undo step.
            bool recording = IsRecording();
            bool muted = IsMuted();
            SetRecording(record);
            BeginAction();
            try
            {
                action();
            }
            finally
            {
                if (!muted)
                {
                    EndAction();
                }
                SetRecording(recording);
            }
        }
        #endregion

        #region ExportSVG
        /// <summary>
        /// 导出为独立的SVG文本
        /// </summary>
        /// <param name="convertSourceToBase64">是否将图片内嵌为base64</param>
        /// <returns>SVG文本</returns>
        public string ExportSVG(bool convertSourceToBase64)
        {
            string result = string.Empty;
            // Returns an empty string for an invalid document or one with no document element.
            if (IsValid() && DocumentElement != null)
            {
                // A 2 by 2 Button supplies a screen Graphics. The document is rendered into it
                // first, and the same Graphics is passed on to PrepareForExport for the elements
                // that renderers add.
                using (System.Windows.Forms.Button button = new System.Windows.Forms.Button())
                {
                    button.Size = new Size(2, 2);
                    using (Graphics graphics = button.CreateGraphics())
                    {
                        RenderToGraphics(graphics);
                        ArrayList defs = new ArrayList();
                        // Clone copies the whole root, so every export change below is made on the
                        // copy and the live tree stays as it is. The copy belongs to this document
                        // but is detached from it.
                        SVGSVGElement root = DocumentElement.Clone() as SVGSVGElement;
                        if (root != null)
                        {
                            // Notifications are suspended and recording is off, so the edits to
                            // the copy raise no events and push no undo records.
                            SuspendNotifications();
                            bool recording = IsRecording();
                            SetRecording(false);
                            graphics.ResetTransform();
                            PrepareForExport(root, convertSourceToBase64, defs, graphics, root.GetTotalMatrix().Clone());
                            // The collected defs are gathered into a new defs element. Each one is
                            // prepended, so the order is reversed: a list [p1, p2] ends up as p2
                            // then p1. The defs element is then prepended to the root.
                            if (defs.Count > 0)
                            {
                                SVGElement defsElement = CreateElement(Prefix, StringTable.GetLiteral(2384), NamespaceURI) as SVGElement;
                                for (int i = 0; i < defs.Count; i++)
                                {
                                    defsElement.InternalPrependChild(defs[i] as SVGElement);
                                }
                                root.InternalPrependChild(defsElement);
                            }
                            SetRecording(recording);
                            ResumeNotifications();
                            // The result is a stored literal followed by the root's outer markup.
                            result = StringTable.GetLiteral(2564);
                            result += root.OuterXml;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 导出前整理元素：阴影、变换、连接线、填充图案等
        /// </summary>
        private void PrepareForExport(SVGElement element, bool embedImages, ArrayList defs, Graphics graphics, Matrix rootMatrix)
        {
            // The one shared generator serves every pattern and gradient id, also across the
            // recursive calls, so calls made within one clock tick do not draw the same numbers.
            Random random = _ExportIdRandom;
            // accumulated collects only the element's own transform, and only in the fallback
            // branch below. The hatch pattern export uses it to build a pattern transform.
            using (Matrix accumulated = new Matrix())
            {
                // 阴影
                if (element is SVGTransformableElement)
                {
                    // When the style container's counter info is enabled, a shadow copy is styled
                    // and inserted before the shape, so it comes before the shape in document
                    // order. When the shape supports markers, shadows are also made for its start
                    // and end markers.
                    SVGTransformableElement shape = element as SVGTransformableElement;
                    if (shape.StyleContainer != null)
                    {
                        CounterInfo shadow = shape.StyleContainer.GetCounterInfo();
                        if (shadow.Enabled)
                        {
                            SVGElement shadowElement = CreateShadowElement(shape, rootMatrix);
                            ApplyShadowStyle(shadowElement, shadow, shape.FillShadow);
                            shape.ParentElement.InternalInsertBefore(shadowElement, shape);
                            if (shape.SupportMarker)
                            {
                                SVGMarkerElement marker = shape.MarkerStart;
                                shadowElement = CreateMarkerShadow(marker, rootMatrix);
                                if (shadowElement != null)
                                {
                                    ApplyShadowStyle(shadowElement, shadow, marker.FillShadow);
                                    shape.ParentElement.InternalInsertBefore(shadowElement, shape);
                                }
                                marker = shape.MarkerEnd;
                                shadowElement = CreateMarkerShadow(marker, rootMatrix);
                                if (shadowElement != null)
                                {
                                    ApplyShadowStyle(shadowElement, shadow, marker.FillShadow);
                                    shape.ParentElement.InternalInsertBefore(shadowElement, shape);
                                }
                            }
                        }
                    }
                }

                // 渲染器附加的导出元素
                if (element is SVGTransformableElement)
                {
                    // The renderer may provide an extra element, which is inserted right after
                    // this one with recording off.
                    SVGTransformableElement shape = element as SVGTransformableElement;
                    SVGElement extra = shape.SVGRenderer.CreateTextElement(graphics);
                    if (extra != null)
                    {
                        bool recording = element.OwnerDocument.IsRecording();
                        element.OwnerDocument.SetRecording(false);
                        if (element.ParentNode != null)
                        {
                            element.ParentNode.InsertAfter(extra, element);
                        }
                        element.OwnerDocument.SetRecording(recording);
                    }
                }

                // 变换处理
                if (element is SVGGElement)
                {
                    // A group's transform text is appended to each child's transform, after a
                    // stored separator, and the group's own attribute is then removed. A child
                    // with "scale(2)" under a group with "translate(10,0)" gets "scale(2)" plus
                    // the separator plus "translate(10,0)". Each child is then prepared
                    // recursively.
                    string transform = element.GetAttribute(StringTable.GetLiteral(1522));
                    SVGElementCollection children = (element as SVGGElement).ChildElements;
                    for (int i = 0; i < children.Count; i++)
                    {
                        if (transform.Trim().Length > 0)
                        {
                            string childTransform = children[i].GetAttribute(StringTable.GetLiteral(1522)) + StringTable.GetLiteral(24) + transform;
                            children[i].InternalSetAttribute(StringTable.GetLiteral(1522), childTransform);
                        }
                        PrepareForExport(children[i], embedImages, defs, graphics, rootMatrix);
                    }
                    element.InternalRemoveAttribute(StringTable.GetLiteral(1522));
                }
                else if (element is SVGPointsElement)
                {
                    // Points are baked in only when the matrix is not the identity and its x or y
                    // scale element exceeds 1. scale(2) is baked into the points, while a pure
                    // translate (both scale elements equal 1), scale(0.5) or a 90-degree rotation
                    // (x scale element 0) keeps its transform attribute.
                    string transform = element.GetAttribute(StringTable.GetLiteral(1522));
                    bool changed = false;
                    if (transform.Trim().Length > 0)
                    {
                        SVGTransformList list = new SVGTransformList(transform);
                        using (Matrix matrix = list.FinalMatrix.GetGDIMatrix())
                        {
                            if (!matrix.IsIdentity && (matrix.Elements[0] > 1f || matrix.Elements[3] > 1f))
                            {
                                PointF[] points = (element as SVGPointsElement).Points.GetGDIPoints();
                                if (points != null && points.Length > 0)
                                {
                                    matrix.TransformPoints(points);
                                    // The transformed points are written through FormatPoints, and
                                    // the transform attribute is removed only when they were
                                    // rewritten.
                                    element.InternalSetAttribute(StringTable.GetLiteral(2896), FormatPoints(points));
                                    changed = true;
                                }
                            }
                        }
                        if (changed)
                        {
                            element.InternalRemoveAttribute(StringTable.GetLiteral(1522));
                        }
                    }
                }
                else if (element is SVGLineElement)
                {
                    // The same scale test as for point lists; both end points are transformed and
                    // written to the four coordinate attributes in invariant culture.
                    SVGLineElement line = element as SVGLineElement;
                    string transform = element.GetAttribute(StringTable.GetLiteral(1522));
                    bool changed = false;
                    if (transform.Trim().Length > 0)
                    {
                        SVGTransformList list = new SVGTransformList(transform);
                        using (Matrix matrix = list.FinalMatrix.GetGDIMatrix())
                        {
                            if (!matrix.IsIdentity && (matrix.Elements[0] > 1f || matrix.Elements[3] > 1f))
                            {
                                PointF[] points = new PointF[]
                                {
                                    new PointF(line.X1.Value, line.Y1.Value),
                                    new PointF(line.X2.Value, line.Y2.Value)
                                };
                                matrix.TransformPoints(points);
                                line.InternalSetAttribute(StringTable.GetLiteral(2298), points[0].X.ToString(CultureInfo.InvariantCulture));
                                line.InternalSetAttribute(StringTable.GetLiteral(2306), points[0].Y.ToString(CultureInfo.InvariantCulture));
                                line.InternalSetAttribute(StringTable.GetLiteral(2314), points[1].X.ToString(CultureInfo.InvariantCulture));
                                line.InternalSetAttribute(StringTable.GetLiteral(2322), points[1].Y.ToString(CultureInfo.InvariantCulture));
                                changed = true;
                            }
                        }
                    }
                    if (changed)
                    {
                        element.InternalRemoveAttribute(StringTable.GetLiteral(1522));
                    }
                }
                else if (element is SVGConnectionElement)
                {
                    // The connection is swapped for its path form; one attribute is set to a
                    // stored literal and eight connection-specific attributes, including the
                    // transform, are removed from the path.
                    SVGConnectionElement connection = element as SVGConnectionElement;
                    SVGElement path = ((IPathConvertible)connection).ConvertToPath();
                    if (path != null)
                    {
                        connection.ParentNode.ReplaceChild(path, connection);
                        path.InternalSetAttribute(StringTable.GetLiteral(1682), StringTable.GetLiteral(2788));
                        path.InternalRemoveAttribute(StringTable.GetLiteral(2298));
                        path.InternalRemoveAttribute(StringTable.GetLiteral(2314));
                        path.InternalRemoveAttribute(StringTable.GetLiteral(2306));
                        path.InternalRemoveAttribute(StringTable.GetLiteral(2322));
                        path.InternalRemoveAttribute(StringTable.GetLiteral(1722));
                        path.InternalRemoveAttribute(StringTable.GetLiteral(1794));
                        path.InternalRemoveAttribute(StringTable.GetLiteral(9150));
                        path.InternalRemoveAttribute(StringTable.GetLiteral(1522));
                    }
                }
                else if (element is SVGPathElement)
                {
                    // The same scale test; the path geometry itself is transformed and its new
                    // path string is written out.
                    SVGPathElement path = element as SVGPathElement;
                    string transform = element.GetAttribute(StringTable.GetLiteral(1522));
                    bool changed = false;
                    if (transform.Trim().Length > 0)
                    {
                        SVGTransformList list = new SVGTransformList(transform);
                        using (Matrix matrix = list.FinalMatrix.GetGDIMatrix())
                        {
                            if (!matrix.IsIdentity && (matrix.Elements[0] > 1f || matrix.Elements[3] > 1f))
                            {
                                path.TransformPath(matrix);
                                path.InternalSetAttribute(StringTable.GetLiteral(2912), path.PathSegList.PathString);
                                changed = true;
                            }
                        }
                    }
                    if (changed)
                    {
                        element.InternalRemoveAttribute(StringTable.GetLiteral(1522));
                    }
                }
                else if (element is SVGImageElement)
                {
                    // Image data is embedded only when the caller asked for it.
                    if (embedImages)
                    {
                        (element as SVGImageElement).EmbedImageData();
                    }
                }
                else
                {
                    // Any other element with a transform keeps it, but a scale above 1 reduces the
                    // stroke width so the drawn width stays about the same. A stroke of 0 counts
                    // as 1. Stroke 2 with scale(4,3) becomes 2 / 4 = 0.5, and stroke 1 with scale
                    // 40 gives 0.025, which is raised to the 0.03 floor.
                    string transform = element.GetAttribute(StringTable.GetLiteral(1522));
                    if (transform.Trim().Length > 0)
                    {
                        using (Matrix matrix = (element as SVGTransformableElement).Transform.FinalMatrix.GetGDIMatrix())
                        {
                            if (matrix.Elements[0] > 1f || matrix.Elements[3] > 1f)
                            {
                                SVGNumber strokeNumber = (element as SVGTransformableElement).GetPresentationValues().Width;
                                float strokeWidth = strokeNumber.Value;
                                if (strokeWidth == 0f)
                                {
                                    strokeWidth = 1f;
                                }
                                float scale = Math.Max(matrix.Elements[0], matrix.Elements[3]);
                                strokeWidth /= scale;
                                strokeWidth = Math.Max(0.03f, strokeWidth);
                                element.InternalSetAttribute(StringTable.GetLiteral(1596), strokeWidth.ToString(CultureInfo.InvariantCulture));
                            }
                            // Only this branch adds to accumulated, so groups, points, lines and
                            // paths reach the hatch export with an identity matrix.
                            accumulated.Multiply(matrix);
                        }
                    }
                }

                // 填充图案
                if (element is SVGTransformableElement && !(element is SVGImageElement) && !(element is SVGLineElement))
                {
                    // The hatch name is read from the style's filter value and parsed only when it
                    // names a defined HatchStyle member exactly, case included. Members below 56
                    // become a bitmap pattern, the rest a gradient.
                    SVGTransformableElement shape = element as SVGTransformableElement;
                    string hatchName = shape.StyleContainer.GetStyle().GetFilter().Value;
                    HatchStyle hatch = HatchStyle.None;
                    if (hatchName != null && Enum.IsDefined(typeof(HatchStyle), hatchName))
                    {
                        hatch = (HatchStyle)Enum.Parse(typeof(HatchStyle), hatchName, false);
                    }

                    if (hatch != HatchStyle.None)
                    {
                        Color foreColor = shape.StyleContainer.GetStyle().GetColor().GDIColor;
                        // The background is white unless the fill is a plain RGB color, in which
                        // case the fill color is used.
                        Color backColor = Color.White;
                        if (shape.GetPaintValues().GetFill().PaintType == Paint.SVGPaint.PaintTypeRgbColor)
                        {
                            backColor = shape.StyleContainer.GetStyle().GetFill().RgbColor.GDIColor;
                        }

                        if ((int)hatch < 56)
                        {
                            ExportHatchPattern(element, hatch, foreColor, backColor, accumulated, defs, random);
                        }
                        else
                        {
                            ExportHatchGradient(element, hatch, foreColor, backColor, defs, random);
                        }
                    }
                }
            }

            // Runs after the using block, for each element this method visits.
            if (_ExportConnectionPoints && element is SVGTransformableElement)
            {
                PointF[] points = (element as SVGTransformableElement).ConnectionPoints;
                if (points != null)
                {
                    element.InternalSetAttribute(StringTable.GetLiteral(21920), SVGPointList.GetPointsString(points));
                }
            }
        }

        /// <summary>
        /// 将阴影线填充导出为位图图案
        /// </summary>
        private void ExportHatchPattern(SVGElement element, HatchStyle hatch, Color foreColor, Color backColor, Matrix accumulated, ArrayList defs, Random random)
        {
            // The hatch is exported as an 8 by 8 pixel tile.
            float width = 8f;
            float height = 8f;
            string patternTransform = string.Empty;
            // When the accumulated transform is neither the identity nor singular, it is inverted
            // and only the four linear elements of the inverse are written, without the offsets.
            // scale(2) gives 0.5, 0, 0, 0.5 between the stored literals.
            if (accumulated.IsInvertible && !accumulated.IsIdentity)
            {
                accumulated.Invert();
                patternTransform = StringTable.GetLiteral(834) + accumulated.Elements[0].ToString(CultureInfo.InvariantCulture)
                    + StringTable.GetLiteral(72) + accumulated.Elements[1].ToString(CultureInfo.InvariantCulture)
                    + StringTable.GetLiteral(72) + accumulated.Elements[2].ToString(CultureInfo.InvariantCulture)
                    + StringTable.GetLiteral(72) + accumulated.Elements[3].ToString(CultureInfo.InvariantCulture)
                    + StringTable.GetLiteral(21746);
            }

            using (Bitmap bitmap = new Bitmap((int)width, (int)height))
            {
                // The hatch is mapped to the GDI HatchStyle member of the same name, and Cross is
                // used when no such member exists.
                System.Drawing.Drawing2D.HatchStyle gdiHatch = System.Drawing.Drawing2D.HatchStyle.Cross;
                if (Enum.IsDefined(typeof(System.Drawing.Drawing2D.HatchStyle), hatch.ToString()))
                {
                    gdiHatch = (System.Drawing.Drawing2D.HatchStyle)Enum.Parse(typeof(System.Drawing.Drawing2D.HatchStyle), hatch.ToString(), false);
                }

                using (HatchBrush brush = new HatchBrush(gdiHatch, foreColor, backColor))
                using (Graphics bitmapGraphics = Graphics.FromImage(bitmap))
                {
                    bitmapGraphics.FillRectangle(brush, 0, 0, bitmap.Width, bitmap.Height);
                }

                MemoryStream stream = new MemoryStream();
                // The tile is encoded as JPEG and becomes a base64 href for the image inside the
                // pattern.
                bitmap.Save(stream, ImageFormat.Jpeg);
                string href = SVGImageElement.GetBase64Href(stream);

                SVGElement pattern = element.OwnerDocument.CreateElement(element.Prefix, StringTable.GetLiteral(7538), element.NamespaceURI) as SVGElement;
                SVGElement image = element.OwnerDocument.CreateElement(element.Prefix, StringTable.GetLiteral(1656), element.NamespaceURI) as SVGElement;
                // Recording is off while the pattern and its image are filled in.
                bool recording = element.OwnerDocument.IsRecording();
                element.OwnerDocument.SetRecording(false);

                image.InternalSetAttribute(StringTable.GetLiteral(2154), width.ToString(CultureInfo.InvariantCulture));
                image.InternalSetAttribute(StringTable.GetLiteral(2168), height.ToString(CultureInfo.InvariantCulture));
                image.InternalSetAttributeNS(StringTable.GetLiteral(3070), XlinkNamespaceUri, href);
                pattern.InternalAppendChild(image);

                // Random.Next's upper bound is exclusive, so the number runs from 1000 to 9998;
                // the id joins a stored prefix, the hatch name, a separator and that number.
                int number = random.Next(1000, 9999);
                string patternId = StringTable.GetLiteral(21760) + hatch.ToString() + StringTable.GetLiteral(11566) + number.ToString();
                pattern.InternalSetAttribute(StringTable.GetLiteral(898), patternId);
                pattern.InternalSetAttribute(StringTable.GetLiteral(2154), width.ToString(CultureInfo.InvariantCulture));
                pattern.InternalSetAttribute(StringTable.GetLiteral(2168), height.ToString(CultureInfo.InvariantCulture));
                pattern.InternalSetAttribute(StringTable.GetLiteral(8958), StringTable.GetLiteral(21780) + width.ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(24) + height.ToString(CultureInfo.InvariantCulture));
                pattern.InternalSetAttribute(StringTable.GetLiteral(9012), StringTable.GetLiteral(9082));
                if (patternTransform.Length > 0)
                {
                    pattern.InternalSetAttribute(StringTable.GetLiteral(8976), patternTransform);
                }

                // The element's paint attribute is pointed at the pattern by its id, and the
                // pattern goes into the defs list that ExportSVG adds to the root.
                element.InternalSetAttribute(StringTable.GetLiteral(1682), StringTable.GetLiteral(1780) + patternId + StringTable.GetLiteral(762));
                defs.Add(pattern);
                element.OwnerDocument.SetRecording(recording);
            }
        }

        /// <summary>
        /// 将渐变类阴影线填充导出为渐变
        /// </summary>
        private void ExportHatchGradient(SVGElement element, HatchStyle hatch, Color foreColor, Color backColor, ArrayList defs, Random random)
        {
            // Recording is off while the gradient is built and the element's paint is repointed.
            bool recording = element.OwnerDocument.IsRecording();
            element.OwnerDocument.SetRecording(false);
            SVGElement gradient = null;

            // Only the seven listed styles produce a gradient. Center uses its own element name
            // with two stops, fore to back; the three-stop cases put the fore color in the middle
            // between two back-color stops, and several of them also set a stored orientation
            // attribute.
            switch (hatch)
            {
                case HatchStyle.Center:
                    gradient = element.OwnerDocument.CreateElement(element.Prefix, StringTable.GetLiteral(7506), element.NamespaceURI) as SVGElement;
                    AppendGradientStop(element, gradient, foreColor, StringTable.GetLiteral(1024));
                    AppendGradientStop(element, gradient, backColor, StringTable.GetLiteral(2800));
                    break;
                case HatchStyle.VerticalCenter:
                    gradient = element.OwnerDocument.CreateElement(element.Prefix, StringTable.GetLiteral(7474), element.NamespaceURI) as SVGElement;
                    AppendGradientStop(element, gradient, backColor, StringTable.GetLiteral(1024));
                    AppendGradientStop(element, gradient, foreColor, StringTable.GetLiteral(5512));
                    AppendGradientStop(element, gradient, backColor, StringTable.GetLiteral(2800));
                    gradient.InternalSetAttribute(StringTable.GetLiteral(14506), StringTable.GetLiteral(21792));
                    break;
                case HatchStyle.HorizontalCenter:
                    gradient = element.OwnerDocument.CreateElement(element.Prefix, StringTable.GetLiteral(7474), element.NamespaceURI) as SVGElement;
                    AppendGradientStop(element, gradient, backColor, StringTable.GetLiteral(1024));
                    AppendGradientStop(element, gradient, foreColor, StringTable.GetLiteral(5512));
                    AppendGradientStop(element, gradient, backColor, StringTable.GetLiteral(2800));
                    break;
                case HatchStyle.DiagonalLeft:
                    gradient = element.OwnerDocument.CreateElement(element.Prefix, StringTable.GetLiteral(7474), element.NamespaceURI) as SVGElement;
                    AppendGradientStop(element, gradient, backColor, StringTable.GetLiteral(1024));
                    AppendGradientStop(element, gradient, foreColor, StringTable.GetLiteral(5512));
                    AppendGradientStop(element, gradient, backColor, StringTable.GetLiteral(2800));
                    gradient.InternalSetAttribute(StringTable.GetLiteral(14506), StringTable.GetLiteral(21816));
                    break;
                case HatchStyle.DiagonalRight:
                    gradient = element.OwnerDocument.CreateElement(element.Prefix, StringTable.GetLiteral(7474), element.NamespaceURI) as SVGElement;
                    AppendGradientStop(element, gradient, backColor, StringTable.GetLiteral(1024));
                    AppendGradientStop(element, gradient, foreColor, StringTable.GetLiteral(5512));
                    AppendGradientStop(element, gradient, backColor, StringTable.GetLiteral(2800));
                    gradient.InternalSetAttribute(StringTable.GetLiteral(14506), StringTable.GetLiteral(21856));
                    break;
                case HatchStyle.LeftRight:
                    gradient = element.OwnerDocument.CreateElement(element.Prefix, StringTable.GetLiteral(7474), element.NamespaceURI) as SVGElement;
                    AppendGradientStop(element, gradient, backColor, StringTable.GetLiteral(1024));
                    AppendGradientStop(element, gradient, foreColor, StringTable.GetLiteral(2800));
                    break;
                case HatchStyle.TopBottom:
                    gradient = element.OwnerDocument.CreateElement(element.Prefix, StringTable.GetLiteral(7474), element.NamespaceURI) as SVGElement;
                    AppendGradientStop(element, gradient, backColor, StringTable.GetLiteral(1024));
                    AppendGradientStop(element, gradient, foreColor, StringTable.GetLiteral(2800));
                    gradient.InternalSetAttribute(StringTable.GetLiteral(14506), StringTable.GetLiteral(21792));
                    break;
            }

            defs.Add(gradient);
            // The id is formed like the pattern id, with its own prefix and a number from 1000 to
            // 9998.
            int number = random.Next(1000, 9999);
            string gradientId = StringTable.GetLiteral(21898) + hatch.ToString() + StringTable.GetLiteral(11566) + number.ToString();
            gradient.InternalSetAttribute(StringTable.GetLiteral(898), gradientId);
            element.InternalSetAttribute(StringTable.GetLiteral(1682), StringTable.GetLiteral(1780) + gradientId + StringTable.GetLiteral(762));
            element.OwnerDocument.SetRecording(recording);
        }

        /// <summary>
        /// 向渐变追加一个色标
        /// </summary>
        private void AppendGradientStop(SVGElement element, SVGElement gradient, Color color, string offset)
        {
            // The color is written as hex text and the offset exactly as passed, in the order the
            // stops are appended.
            SVGElement stop = element.OwnerDocument.CreateElement(element.Prefix, StringTable.GetLiteral(21710), element.NamespaceURI) as SVGElement;
            stop.InternalSetAttribute(StringTable.GetLiteral(14286), ColorFormatter.ToHexString(color));
            stop.InternalSetAttribute(StringTable.GetLiteral(14310), offset);
            gradient.InternalAppendChild(stop);
        }

        /// <summary>
        /// 创建图形的阴影元素
        /// </summary>
        private SVGElement CreateShadowElement(SVGTransformableElement shape, Matrix matrix)
        {
            // A null shape gives a null shadow.
            if (shape == null)
            {
                return null;
            }

            SVGElement shadow = null;
            // A shape that converts to a path uses that path. An image or use element gets a new
            // element of a stored name that copies every attribute except five stored names. Any
            // other shape is cloned with three attributes removed.
            if (shape is IPathConvertible)
            {
                shadow = (shape as IPathConvertible).ConvertToPath();
            }
            else if (shape is SVGImageElement || shape is SVGUseElement)
            {
                shadow = shape.OwnerDocument.CreateElement(StringTable.GetLiteral(906)) as SVGElement;
                foreach (XmlAttribute attribute in shape.Attributes)
                {
                    string name = attribute.Name;
                    string value = attribute.Value;
                    if (name != StringTable.GetLiteral(1018) && name != StringTable.GetLiteral(1038)
                        && name != StringTable.GetLiteral(2154) && name != StringTable.GetLiteral(2168)
                        && name != StringTable.GetLiteral(898))
                    {
                        shadow.InternalSetAttribute(name, value);
                    }
                }
            }
            else
            {
                shadow = shape.Clone() as SVGElement;
                shadow.InternalRemoveAttribute(StringTable.GetLiteral(1682));
                shadow.InternalRemoveAttribute(StringTable.GetLiteral(1544));
                shadow.InternalRemoveAttribute(StringTable.GetLiteral(4832));
            }

            // A connection's shadow also loses its transform. Eight more attributes are then
            // removed from every shadow.
            if (shape is SVGConnectionElement)
            {
                shadow.InternalRemoveAttribute(StringTable.GetLiteral(1522));
            }
            shadow.InternalRemoveAttribute(StringTable.GetLiteral(5222));
            shadow.InternalRemoveAttribute(StringTable.GetLiteral(5238));
            shadow.InternalRemoveAttribute(StringTable.GetLiteral(5264));
            shadow.InternalRemoveAttribute(StringTable.GetLiteral(5282));
            shadow.InternalRemoveAttribute(StringTable.GetLiteral(5300));
            shadow.InternalRemoveAttribute(StringTable.GetLiteral(1752));
            shadow.InternalRemoveAttribute(StringTable.GetLiteral(1850));
            shadow.InternalRemoveAttribute(StringTable.GetLiteral(5104));
            return shadow;
        }

        /// <summary>
        /// 创建标记的阴影元素
        /// </summary>
        private SVGElement CreateMarkerShadow(SVGMarkerElement marker, Matrix matrix)
        {
            // A null marker gives a null shadow, and the caller skips it.
            if (marker == null)
            {
                return null;
            }

            SVGElement shadow = marker.OwnerDocument.CreateElement(StringTable.GetLiteral(906)) as SVGElement;
            // The marker path is cloned, moved by the marker's own transform and then by the
            // inverse of the root matrix, and its path string becomes the shadow's geometry. Both
            // the clone and the inverted matrix are disposed here.
            using (GraphicsPath path = marker.MarkerPath.Clone() as GraphicsPath)
            using (Matrix inverse = matrix.Clone())
            {
                path.Transform(marker.MarkerTransform);
                inverse.Invert();
                path.Transform(inverse);
                shadow.InternalSetAttribute(StringTable.GetLiteral(2912), SVGPathElement.GetPathString(path));
            }
            return shadow;
        }

        /// <summary>
        /// 为阴影元素设置偏移和样式
        /// </summary>
        private void ApplyShadowStyle(SVGElement element, CounterInfo shadow, bool fillShadow)
        {
            // The shadow's X and Y offsets are placed ahead of the existing transform text,
            // wrapped in stored literals.
            string transform = element.GetAttribute(StringTable.GetLiteral(1522));
            transform = StringTable.GetLiteral(738) + shadow.OffsetX.ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(24) + shadow.OffsetY.ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(21946) + transform;
            element.InternalSetAttribute(StringTable.GetLiteral(1522), transform);

            // The shadow color and opacity are appended to the existing style text. The fill gets
            // the shadow color when fillShadow is true and a stored literal otherwise.
            string style = element.GetAttribute(StringTable.GetLiteral(5194));
            style = style + StringTable.GetLiteral(21954) + ColorFormatter.ToHexString(shadow.Color) + StringTable.GetLiteral(21974) + shadow.Opacity.ToString(CultureInfo.InvariantCulture);
            style = style + StringTable.GetLiteral(21996) + (fillShadow ? ColorFormatter.ToHexString(shadow.Color) : StringTable.GetLiteral(2788));
            element.InternalSetAttribute(StringTable.GetLiteral(5194), style);
        }

        /// <summary>
        /// 点列表转为文本
        /// </summary>
        private string FormatPoints(PointF[] points)
        {
            // Each point is written as separator, X, separator, Y in invariant culture, so (1, 2)
            // and (3.5, 4) produce four numbers each preceded by the separator.
            StringBuilder builder = new StringBuilder(100);
            for (int i = 0; i < points.Length; i++)
            {
                builder.Append(StringTable.GetLiteral(24) + points[i].X.ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(24) + points[i].Y.ToString(CultureInfo.InvariantCulture));
            }
            return builder.ToString();
        }
        #endregion

        #region ExportImage
        /// <summary>
        /// 导出整个根元素为图片
        /// </summary>
        /// <param name="imageName">图片文件名</param>
        public void ExportWholeImage(string imageName)
        {
            if (DocumentElement is SVGSVGElement)
            {
                SVGSVGElement root = RootElement;
                // The document is rendered once into a 1 by 1 Button's Graphics before the bounds
                // are read.
                System.Windows.Forms.Button button = new System.Windows.Forms.Button();
                button.Size = new Size(1, 1);
                using (Graphics graphics = button.CreateGraphics())
                {
                    RenderToGraphics(graphics);
                }
                button.Dispose();

                // The root path's bounds, moved by the root transform, are rounded up and padded.
                // Bounds (10.2, 5.5, 100.3, 50) become (11, 6, 101, 50) under Ceiling, then (10,
                // 5, 104, 53).
                using (GraphicsPath path = ((IPathProvider)root).GPath.Clone() as GraphicsPath)
                {
                    path.Transform(root.Transform.FinalMatrix.GetGDIMatrix());
                    RectangleF bounds = path.GetBounds();
                    Rectangle area = Rectangle.Ceiling(bounds);
                    area = new Rectangle(area.X - 1, area.Y - 1, area.Width + 3, area.Height + 3);
                    SaveImage(imageName, area.Size, area.Location);
                }
            }
        }

        /// <summary>
        /// 导出内容区域为图片
        /// </summary>
        /// <param name="imageName">图片文件名</param>
        public void ExportContentAsImage(string imageName)
        {
            if (RootElement != null)
            {
                // Uses the total matrix. A fractional size rounds up to the next integer, with a
                // minimum of 1, and then gets 1 more: a width of 100.3 gives 102 and 0.4 gives 2.
                // The location is truncated toward zero, so (-2.7, 3.9) becomes (-2, 3).
                using (GraphicsPath path = ((IPathProvider)RootElement).GPath.Clone() as GraphicsPath)
                {
                    path.Transform(RootElement.GetTotalMatrix());
                    RectangleF bounds = path.GetBounds();
                    float width = bounds.Width;
                    float height = bounds.Height;
                    if ((int)width != width)
                    {
                        width = (int)width + 1;
                    }
                    if ((int)height != height)
                    {
                        height = (int)height + 1;
                    }
                    width = width < 1f ? 1f : width;
                    height = height < 1f ? 1f : height;
                    SaveImage(imageName, Size.Ceiling(new SizeF(width + 1f, height + 1f)), Point.Truncate(bounds.Location));
                }
            }
        }

        /// <summary>
        /// 按扩展名选择格式并保存图片
        /// </summary>
        private void SaveImage(string fileName, Size size, PointF offset)
        {
            float width = size.Width;
            float height = size.Height;
            // A zero or negative size writes no file at all.
            if (width > 0f && height > 0f)
            {
                ImageFormat format = ImageFormat.Bmp;
                FileInfo file = new FileInfo(fileName);
                ImageCodecInfo encoder = null;
                Color background = Color.White;

                // The lowercased extension is compared with stored literals to choose the format
                // and encoder; an unknown extension falls back to BMP saved without an encoder.
                // Only PNG uses a transparent background.
                string extension = file.Extension.ToLower();
                if (extension == StringTable.GetLiteral(22012))
                {
                    format = ImageFormat.Jpeg;
                    encoder = ImageUtil.FindImageEncoder(StringTable.GetLiteral(22098));
                }
                else if (extension == StringTable.GetLiteral(22024))
                {
                    format = ImageFormat.Gif;
                    encoder = ImageUtil.FindImageEncoder(StringTable.GetLiteral(22122));
                }
                else if (extension == StringTable.GetLiteral(22036))
                {
                    format = ImageFormat.Tiff;
                    encoder = ImageUtil.FindImageEncoder(StringTable.GetLiteral(22144));
                }
                else if (extension == StringTable.GetLiteral(22050))
                {
                    format = ImageFormat.Png;
                    background = Color.Transparent;
                    encoder = ImageUtil.FindImageEncoder(StringTable.GetLiteral(22168));
                }
                else if (extension == StringTable.GetLiteral(22062))
                {
                    format = ImageFormat.Emf;
                }
                else if (extension == StringTable.GetLiteral(8946))
                {
                    format = ImageFormat.Wmf;
                }
                else if (extension == StringTable.GetLiteral(22074))
                {
                    format = ImageFormat.Bmp;
                    encoder = ImageUtil.FindImageEncoder(StringTable.GetLiteral(22190));
                }
                else if (extension == StringTable.GetLiteral(22086))
                {
                    format = ImageFormat.Icon;
                    encoder = ImageUtil.FindImageEncoder(StringTable.GetLiteral(22212));
                }

                using (Bitmap bitmap = new Bitmap((int)width, (int)height))
                {
                    if (format != ImageFormat.Emf && format != ImageFormat.Wmf)
                    {
                        using (Graphics graphics = Graphics.FromImage(bitmap))
                        {
                            graphics.Clear(background);
                            graphics.SmoothingMode = SmoothingMode.HighQuality;
                            graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                            // Translating by minus the offset puts the top-left corner of the
                            // exported area at the bitmap origin.
                            graphics.TranslateTransform(-offset.X, -offset.Y);
                            RenderToGraphics(graphics);
                        }

                        // Quality 75 is passed only when an encoder was found; otherwise the
                        // bitmap is saved with the plain format.
                        EncoderParameters parameters = new EncoderParameters(1);
                        EncoderParameter quality = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 75L);
                        parameters.Param[0] = quality;
                        if (encoder != null)
                        {
                            bitmap.Save(fileName, encoder, parameters);
                        }
                        else
                        {
                            bitmap.Save(fileName, format);
                        }
                    }
                    else
                    {
                        try
                        {
                            // The bitmap's Graphics supplies a device context for the metafile,
                            // which is written straight to fileName. Any exception while the
                            // metafile is created or drawn is swallowed.
                            using (Graphics reference = Graphics.FromImage(bitmap))
                            using (Metafile metafile = new Metafile(fileName, reference.GetHdc()))
                            using (Graphics graphics = Graphics.FromImage(metafile))
                            {
                                graphics.Clear(Color.White);
                                graphics.TranslateTransform(-offset.X, -offset.Y);
                                RenderToGraphics(graphics);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
        #endregion

        #region Watermark
        internal void RaiseConnectionChanged(ConnectionChangedEventArgs args)
        {
            // Unlike OnConnectionChanged, this raises even during loading, import or parsing.
            if (ConnectionChanged != null)
            {
                ConnectionChanged(this, args);
            }
        }

        /// <summary>
        /// 在随机位置绘制水印
        /// </summary>
        internal void DrawWatermarkAtRandom(Graphics graphics)
        {
            // Math.Max(100, 400) is 400 and Next's upper bound is exclusive, so x and y each fall
            // in 0 to 399. The generator is seeded with the low 32 bits of the current tick count.
            Random random = new Random((int)DateTime.Now.Ticks);
            Size size = new Size(100, 100);
            int x = Math.Max(size.Width, 400);
            int y = Math.Max(size.Height, 400);
            x = random.Next(0, x);
            y = random.Next(0, y);
            DrawWatermark(graphics, new Point(x, y));
        }

        /// <summary>
        /// 在指定位置绘制水印
        /// </summary>
        internal void DrawWatermark(Graphics graphics, PointF location)
        {
            if (!showWatermark)
            {
                return;
            }
            // Draws the fixed watermark text at 12 points in black, in a font named by a stored
            // literal.
            graphics.DrawString(GetWatermarkText(), new Font(StringTable.GetLiteral(7354), 12f), Brushes.Black, location, StringFormat.GenericTypographic);
        }
        #endregion

        #region ElementEvents
        /// <summary>
        /// 元素属性改变时
        /// </summary>
        internal virtual void OnElementChanged(AttributeChangedEventArgs e)
        {
            // Suppressed during loading, import and parsing.
            if (ElementChanged != null && !IsInternalLoading())
            {
                ElementChanged(this, e);
            }
        }

        internal void RaiseElementChanged(AttributeChangedEventArgs e)
        {
            OnElementChanged(e);
        }

        /// <summary>
        /// 元素被删除时，同时通知相关连接
        /// </summary>
        internal virtual void OnElementRemoved(SVGElementChangedEventArgs e)
        {
            // A removed connection reports each attached end with that end as the old element and
            // null as the new one.
            if (e.Element is SVGConnectionElement)
            {
                SVGConnectionElement connection = e.Element as SVGConnectionElement;
                SVGTransformableElement start = connection.StartElement;
                SVGTransformableElement end = connection.EndElement;
                if (start != null)
                {
                    RaiseConnectionChanged(new ConnectionChangedEventArgs(connection, start, null, ConnectionChangedType.StartElement));
                }
                if (end != null)
                {
                    RaiseConnectionChanged(new ConnectionChangedEventArgs(connection, end, null, ConnectionChangedType.EndElement));
                }
            }
            else if (e.Element is SVGTransformableElement)
            {
                // A removed shape resets, on every branch attached to it, the end that refers to
                // it: the end side when EndElement is the shape, otherwise the start side. A
                // change event is then raised for that branch.
                SVGBranchElement[] branches = (e.Element as SVGTransformableElement).GetBranches();
                if (branches != null && branches.Length > 0)
                {
                    for (int i = 0; i < branches.Length; i++)
                    {
                        SVGBranchElement branch = branches[i];
                        ConnectionChangedType type = ConnectionChangedType.StartElement;
                        bool isStart = true;
                        if (branch.EndElement == e.Element)
                        {
                            type = ConnectionChangedType.EndElement;
                            isStart = false;
                        }
                        branch.ResetConnectElement(isStart);
                        RaiseConnectionChanged(new ConnectionChangedEventArgs(branch, e.Element, null, type));
                    }
                }
            }

            // ElementRemoved fires after all connection events.
            if (ElementRemoved != null)
            {
                ElementRemoved(this, e);
            }
        }

        /// <summary>
        /// 元素被插入时，同时通知相关连接
        /// </summary>
        internal virtual void OnElementInserted(SVGElementChangedEventArgs e)
        {
            // Mirrors OnElementRemoved, with null as the old element and the inserted element as
            // the new one. Branches are not reset on insertion.
            if (e.Element is SVGConnectionElement)
            {
                SVGConnectionElement connection = e.Element as SVGConnectionElement;
                SVGTransformableElement start = connection.StartElement;
                SVGTransformableElement end = connection.EndElement;
                if (start != null)
                {
                    RaiseConnectionChanged(new ConnectionChangedEventArgs(connection, null, start, ConnectionChangedType.StartElement));
                }
                if (end != null)
                {
                    RaiseConnectionChanged(new ConnectionChangedEventArgs(connection, null, end, ConnectionChangedType.EndElement));
                }
            }
            else if (e.Element is SVGTransformableElement)
            {
                SVGBranchElement[] branches = (e.Element as SVGTransformableElement).GetBranches();
                if (branches != null && branches.Length > 0)
                {
                    for (int i = 0; i < branches.Length; i++)
                    {
                        SVGBranchElement branch = branches[i];
                        ConnectionChangedType type = ConnectionChangedType.StartElement;
                        if (branch.EndElement == e.Element)
                        {
                            type = ConnectionChangedType.EndElement;
                        }
                        RaiseConnectionChanged(new ConnectionChangedEventArgs(branch, null, e.Element, type));
                    }
                }
            }

            if (ElementInserted != null)
            {
                ElementInserted(this, e);
            }
        }

        /// <summary>
        /// 连接改变时
        /// </summary>
        internal virtual void OnConnectionChanged(ConnectionChangedEventArgs e)
        {
            // Suppressed during loading, import and parsing.
            if (IsInternalLoading())
            {
                return;
            }
            if (ConnectionChanged != null)
            {
                ConnectionChanged(this, e);
            }
        }

        /// <summary>
        /// 将节点变化转换为元素事件
        /// </summary>
        private void RaiseNodeEvents(XmlNodeChangedEventArgs e)
        {
            // Nothing is raised during loading, import or parsing.
            if (IsInternalLoading())
            {
                return;
            }

            // Element events are raised only for transformable elements and groups. A removal is
            // reported only if the old parent is still attached to the document, and an insertion
            // only if the new parent is, so building a detached subtree raises no events.
            if (e.Node is SVGTransformableElement || e.Node is SVGGElement)
            {
                SVGElement element = e.Node as SVGElement;
                SVGElement oldParent = null;
                SVGElement newParent = null;
                if (e.OldParent is SVGElement)
                {
                    oldParent = e.OldParent as SVGElement;
                }
                if (e.NewParent is SVGElement)
                {
                    newParent = e.NewParent as SVGElement;
                }

                SVGElementChangedAction action = SVGElementChangedAction.Insert;
                if (e.Action == XmlNodeChangedAction.Remove)
                {
                    if (!IsInDocument(e.OldParent))
                    {
                        return;
                    }
                    action = SVGElementChangedAction.Remove;
                }
                else if (!IsInDocument(e.NewParent))
                {
                    return;
                }

                SVGElementChangedEventArgs args = new SVGElementChangedEventArgs(element, oldParent, newParent, action);
                if (e.Action == XmlNodeChangedAction.Remove)
                {
                    OnElementRemoved(args);
                }
                else if (e.Action == XmlNodeChangedAction.Insert)
                {
                    OnElementInserted(args);
                }
            }

            // Attribute changes, whether made directly or through the text node inside an
            // attribute, are reported as ElementChanged on the owning SVGElement, together with
            // the attribute's name.
            if (e.Node is SVGAttribute)
            {
                XmlAttribute attribute = (XmlAttribute)e.Node;
                if (e.Action == XmlNodeChangedAction.Insert || e.Action == XmlNodeChangedAction.Change)
                {
                    if (e.NewParent is SVGElement)
                    {
                        OnElementChanged(new AttributeChangedEventArgs(e.NewParent as SVGElement, attribute.Name));
                    }
                }
                if (e.Action == XmlNodeChangedAction.Remove && e.OldParent is SVGElement)
                {
                    OnElementChanged(new AttributeChangedEventArgs(e.OldParent as SVGElement, attribute.Name));
                }
            }
            else if (e.Node is XmlText)
            {
                if (e.NewParent is SVGAttribute || e.OldParent is SVGAttribute)
                {
                    if (e.Action == XmlNodeChangedAction.Insert || e.Action == XmlNodeChangedAction.Change)
                    {
                        SVGElement owner = (e.NewParent as SVGAttribute).OwnerElement as SVGElement;
                        if (owner != null)
                        {
                            OnElementChanged(new AttributeChangedEventArgs(owner, e.NewParent.Name));
                        }
                    }
                    else if (e.Action == XmlNodeChangedAction.Remove)
                    {
                        SVGElement owner = (e.OldParent as SVGAttribute).OwnerElement as SVGElement;
                        if (owner != null)
                        {
                            OnElementChanged(new AttributeChangedEventArgs(owner, e.OldParent.Name));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 节点是否挂在文档上
        /// </summary>
        private bool IsInDocument(XmlNode node)
        {
            // Walks up the parents until it reaches one whose parent is an XmlDocument. A rect
            // inside a g inside the root returns true, because the root's ParentNode is the
            // document. The document node itself and an attribute, whose ParentNode is null,
            // return false.
            if (node == null)
            {
                return false;
            }
            if (node.ParentNode is XmlDocument)
            {
                return true;
            }
            if (node.ParentNode == null)
            {
                return false;
            }
            return IsInDocument(node.ParentNode);
        }
        #endregion

        #region CreateSVGElements
        public SVGRectElement CreateSVGRectElement()
        {
            // The base single-name overload goes through the CreateElement override above. Each
            // name comes from a stored literal, and the 'as' cast yields null if the mapping
            // produces a different type.
            return base.CreateElement(StringTable.GetLiteral(2682)) as SVGRectElement;
        }

        public SVGCircleElement CreateSVGCircleElement()
        {
            return base.CreateElement(StringTable.GetLiteral(2722)) as SVGCircleElement;
        }

        public SVGEllipseElement CreateSVGEllipseElement()
        {
            return base.CreateElement(StringTable.GetLiteral(2750)) as SVGEllipseElement;
        }

        public SVGPolylineElement CreateSVGPolylineElement()
        {
            return base.CreateElement(StringTable.GetLiteral(2768)) as SVGPolylineElement;
        }

        public SVGPolygonElement CreateSVGPolygonElement()
        {
            return base.CreateElement(StringTable.GetLiteral(2704)) as SVGPolygonElement;
        }

        public SVGConnectionElement CreateSVGConnectionElement()
        {
            return base.CreateElement(StringTable.GetLiteral(2494)) as SVGConnectionElement;
        }

        public SVGLineElement CreateSVGLineElement()
        {
            return base.CreateElement(StringTable.GetLiteral(1670)) as SVGLineElement;
        }

        public SVGUseElement CreateSVGUseElement()
        {
            return base.CreateElement(StringTable.GetLiteral(2694)) as SVGUseElement;
        }

        public SVGImageElement CreateSVGImageElement()
        {
            return base.CreateElement(StringTable.GetLiteral(1656)) as SVGImageElement;
        }

        public SVG.Text.SVGTextElement CreateSVGTextElement()
        {
            return base.CreateElement(StringTable.GetLiteral(2738)) as SVG.Text.SVGTextElement;
        }

        public SVGTextBlockElement CreateSVGTextBlockElement()
        {
            return base.CreateElement(StringTable.GetLiteral(2820)) as SVGTextBlockElement;
        }
        #endregion

        #region GetElementById
        /// <summary>
        /// 根据ID获取元素
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>元素</returns>
        public new SVGElement GetElementById(string id)
        {
            // Hides the base method and goes through the cached id lookup; an element that is not
            // an SVGElement comes back as null.
            return FindElementById(id) as SVGElement;
        }
        #endregion

        #region RefDocuments
        /// <summary>
        /// 添加引用文档
        /// </summary>
        public void AddRefDocument(SVGDocument doc)
        {
            // The Contains test compares document references, so the same document is never added
            // twice.
            if (!_RefDocuments.Contains(doc))
            {
                _RefDocuments.Add(doc);
            }
        }

        /// <summary>
        /// 清空引用文档
        /// </summary>
        public void ClearRefDocuments()
        {
            _RefDocuments.Clear();
        }
        #endregion
    }
}
