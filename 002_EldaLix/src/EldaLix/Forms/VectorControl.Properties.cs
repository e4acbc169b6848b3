/*
 * Exposes the editor control's public properties and commands, and maps each setter onto the
 * shared SVG document, the active tool and repainting. Setters that change what is drawn call
 * Invalidate, and those that change size or zoom also recompute the scroll bounds. The
 * CurrentOperator setter decides how editing works: it disposes the previous tool, builds the one
 * that matches the chosen operator and sets that tool's cursor. Document changes such as resizing,
 * deleting, clearing and grouping run with the document's recording switched on, or inside its
 * DoAction wrapper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;
using System.IO;
using System.Management;
using System.Security.Permissions;
using System.Security;
using System.Runtime.InteropServices;
using EldaLix.SVG;
using EldaLix.SVG.Document;
using EldaLix.SVG.Coordinates;
using EldaLix.SVG.Interface;
using EldaLix.SVG.Events;
using EldaLix.SVG.Paths;
using UICursors;
using Tools;
using ConnectionEditing;
using PathEditing;
using SvgShapeTools;
using Operators;
using Modes;
using App.PointEditing;
using SvgEditing.Tools;
using ConnectionTools;
using SvgTextEditing2;
using Drawing;


namespace EldaLix.Forms
{
    public partial class VectorControl : ScrollableControl
    {
        #region public symbol

        [Browsable(false)]
        public Size DocumentSize
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get 
            {
                // The stored size is fractional, so it is rounded to whole units here; for example
                // 300.6 by 200.4 is reported as 301 by 200.
                return Size.Round(this.documentSize);
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                // The comparison uses the rounded size, so a value that only differs from the
                // stored size by rounding changes nothing.
                if (Size.Round(this.documentSize) != value)
                {
                    // Without a root element the call is ignored entirely, and the cached size and
                    // the scroll bounds keep their old values.
                    SVGElement rootNode = this.svgDocument.RootElement;
                    if (rootNode != null)
                    {
                        // The previous recording state is saved so that the width and height
                        // writes are always recorded and committed as undo records, and the
                        // caller's setting is then restored afterwards.
                        bool eventsEnabled = this.svgDocument.IsRecording();
                        this.svgDocument.SetRecording(true);
                        rootNode.SetAttribute(Names.NAME_WIDTH, value.Width.ToString());
                        rootNode.SetAttribute(Names.NAME_HEIGHT, value.Height.ToString());
                        this.svgDocument.CommitUndoRecords();
                        this.svgDocument.SetRecording(eventsEnabled);
                        // The cached size is updated only after the attributes are written, so
                        // UpdateScrollBounds sees the new extent.
                        this.documentSize = value;
                        this.UpdateScrollBounds();
                        this.Invalidate();
                    }
                }
            }
        }

        [Browsable(false)]
        public Arrow StartArrow
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.startArrow;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                // The field is stored before ApplyStartArrow runs, because that method works from
                // the current arrow settings.
                this.startArrow = value;
                this.ApplyStartArrow();
            }
        }

        [Browsable(false)]
        public Arrow EndArrow
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.endArrow;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                // The field is stored first, and ApplyEndArrow then applies it, just as the
                // StartArrow setter does.
                this.endArrow = value;
                this.ApplyEndArrow();
            }
        }

        [Category("显示")]
        [Description("获取或设置图像的呈现质量")]
        public SmoothingMode SmoothingMode
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.renderSmoothing;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                if (SmoothingMode.Invalid == value)
                {
                    MessageBox.Show(Application.StartupPath);
                }
                // Repainting happens only on a real change, so setting the same mode again costs
                // nothing.
                if (this.renderSmoothing != value)
                {
                    this.renderSmoothing = value;
                    this.Invalidate();
                }
            }
        }

        [Category("显示")]
        [Description("获取或设置文本的呈现质量")]
        public System.Drawing.Text.TextRenderingHint TextRenderingHint
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.RenderTextHint;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                // Like SmoothingMode, this triggers a repaint only when the hint actually differs.
                if (this.RenderTextHint != value)
                {
                    this.RenderTextHint = value;
                    this.Invalidate();
                }
            }
        }

        [Browsable(false)]
        public PropertyGrid PropertyGrid
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                // The handler is detached from the old grid and its selection is emptied, so a
                // grid that is no longer attached stops feeding edits back into this control.
                if (this.propertyGrid != null)
                {
                    this.propertyGrid.PropertyValueChanged -= new PropertyValueChangedEventHandler(OnPropertyValueChanged);
                    this.propertyGrid.SelectedObjects = null;
                }
                // Reassigning the same grid also works, because it is unsubscribed first and then
                // subscribed again, which leaves exactly one handler.
                this.propertyGrid = value;
                if (this.propertyGrid != null)
                {
                    this.propertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(OnPropertyValueChanged);
                }
            }
        }

        [Browsable(false)]
        internal string SvgText
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                // The new text is compared with and stored into documentTitle. Passing the same
                // text twice therefore does not reload, and this holds even if the first load
                // failed.
                if (this.documentTitle != value)
                {
                    this.documentTitle = value;
                    if (this.ActiveTool != null)
                    {
                        // Any tool that is in progress is reset before the document it edits is
                        // replaced.
                        this.ActiveTool.Reset();
                    }
                    try
                    {
                        // Parse errors are caught and shown in a message box. The current document
                        // then stays in place, while the stored text already holds the new value.
                        SVGDocument doc = DocumentFactory.Create(value);
                        this.SetDocument(doc);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.Message);
                    }
                    // A refresh is requested whether or not the parse succeeded.
                    this.NeedsRefresh = true;
                }
            }
        }

        [Browsable(false)]
        public bool HasElementsSelected
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                // This is true when the document's selection holds at least one element.
                return this.svgDocument.GetSelection().Count > 0;
            }
        }

        [Category("显示")]
        [Description("在文档第一次导入时，是否自动适应窗口")]
        public bool AutoFitWindowWhenFirstLoading
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.autoFitOnLoad;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.autoFitOnLoad = value;
            }
        }

        [Category("显示")]
        [Description("获取或设置默认操作")]
        public Operator CurrentOperator
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.ActiveOperator;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                // Any nonzero value whose set bits all fall inside operatorMask is rejected
                // without effect, so only values outside that mask, or zero, can become the
                // operator.
                if ((value & operatorMask) == value && value != 0)
                {
                    return;
                }
                // Everything below runs only on a change, so reselecting the current operator does
                // not rebuild its tool.
                if (this.ActiveOperator != value)
                {
                    this.ActiveOperator = value;
                    this.Invalidate();
                    // At design time only the operator value is kept. No tool is created and the
                    // cursor stays unchanged.
                    if (DesignMode)
                    {
                        return;
                    }
                    // In each branch below, an existing tool of the right type is kept. Otherwise
                    // the old tool is disposed before the new one is assigned, so two tools are
                    // never live at once.
                    if (this.ActiveOperator == Operator.Path)
                    {
                        if (!(this.ActiveTool is PathEditTool))
                        {
                            if (this.ActiveTool != null)
                            {
                                this.ActiveTool.Dispose();
                            }
                            // When exactly one path-segment element is selected, the path tool
                            // starts by editing it. Otherwise it starts with no target.
                            if (this.svgDocument.GetSelection().Count == 1 && this.svgDocument.GetSelection()[0] is ISVGPathSegListElement)
                            {
                                this.ActiveTool = new PathEditTool(this, this.svgDocument.GetSelection()[0] as ISVGPathSegListElement);
                            }
                            else
                            {
                                this.ActiveTool = new PathEditTool(this);
                            }
                        }
                        // The cursor is set even when the existing tool was kept, so it always
                        // matches the operator.
                        SetCurrentCursor(CursorCatalog.CustomCursor13);
                    }
                    else if (this.ActiveOperator == Operator.Text)
                    {
                        if (!(this.ActiveTool is TextEditTool))
                        {
                            if (this.ActiveTool != null)
                            {
                                this.ActiveTool.Dispose();
                            }
                            // This branch and the TextBlock one below use different tool types, so
                            // switching between them always replaces the tool.
                            this.ActiveTool = new TextEditTool(this);
                        }
                        SetCurrentCursor(CursorCatalog.TextCursor);
                    }
                    else if (this.ActiveOperator == Operator.TextBlock)
                    {
                        if (!(this.ActiveTool is TextEditBehavior))
                        {
                            if (this.ActiveTool != null)
                            {
                                this.ActiveTool.Dispose();
                            }
                            // The TextBlock operator gets its own behaviour object and cursor,
                            // separate from the plain text tool.
                            this.ActiveTool = new TextEditBehavior(this);
                        }
                        SetCurrentCursor(CursorCatalog.CustomCursor42);
                    }
                    else if (OperatorClassifier.IsPolygonOrPolyline(this.ActiveOperator))
                    {
                        // Polygon and polyline share a single PointsEditTool, which stays alive
                        // when switching between them.
                        if (!(this.ActiveTool is PointsEditTool))
                        {
                            if (this.ActiveTool != null)
                            {
                                this.ActiveTool.Dispose();
                            }
                            this.ActiveTool = new PointsEditTool(this);
                        }
                        // When the polygon or polyline choice differs from the last sub-operator,
                        // the shared tool is detached, so the next points start a new shape
                        // instead of extending the previous one.
                        if (this.lastSubOperator != value)
                        {
                            (this.ActiveTool as PointsEditTool).Detach();
                        }
                        // lastSubOperator remembers which shape-related operator ran last. The
                        // node-edit branch below compares against it as well.
                        this.lastSubOperator = value;
                        SetCurrentCursor(CursorCatalog.CustomCursor39);
                    }
                    else if (this.ActiveOperator == Operator.NodeEdit)
                    {
                        // The node tool is rebuilt when the current tool is of another type, when
                        // it reports that handles can be dragged, or when a different sub-operator
                        // ran last. In these cases it starts fresh.
                        if ((!(this.ActiveTool is NodeEditTool))
                            || ((this.ActiveTool as NodeEditTool).CanDragHandles())
                            || (this.lastSubOperator != value))
                        {
                            if (this.ActiveTool != null)
                            {
                                this.ActiveTool.Dispose();
                            }
                            this.ActiveTool = new NodeEditTool(this);
                            // A newly built node tool is bound to the selection when exactly one
                            // transformable element is selected.
                            if (this.svgDocument.GetSelection().Count == 1 && this.svgDocument.GetSelection()[0] is SVGTransformableElement)
                            {
                                (this.ActiveTool as NodeEditTool).SetSelectedElement(this.svgDocument.GetSelection()[0] as SVGTransformableElement);
                            }
                        }
                        this.lastSubOperator = value;
                        SetCurrentCursor(CursorCatalog.CustomCursor06);
                    }
                    else if (OperatorClassifier.IsShape(this.ActiveOperator))
                    {
                        // All shape operators share a single ShapeTool, which is kept when
                        // switching among them.
                        if (!(this.ActiveTool is ShapeTool))
                        {
                            if (this.ActiveTool != null)
                            {
                                this.ActiveTool.Dispose();
                            }
                            this.ActiveTool = new ShapeTool(this);
                        }
                        SetCurrentCursor(CursorCatalog.CustomCursor04);
                    }
                    else if (OperatorClassifier.IsUnsupported(this.ActiveOperator) || OperatorClassifier.IsTransform(this.ActiveOperator))
                    {
                        // Transform operators, and those the classifier treats as unsupported,
                        // both fall back to the transform tool.
                        if (!(this.ActiveTool is VectorTransformTool))
                        {
                            if (this.ActiveTool != null)
                            {
                                this.ActiveTool.Dispose();
                            }
                            this.ActiveTool = new VectorTransformTool(this);
                        }
                        SetCurrentCursor(CursorCatalog.CustomCursor05);
                    }
                    else if (OperatorClassifier.IsZoomOrRoam(this.ActiveOperator))
                    {
                        if (!(this.ActiveTool is ZoomRoamMonitor))
                        {
                            if (this.ActiveTool != null)
                            {
                                this.ActiveTool.Dispose();
                            }
                            this.ActiveTool = new ZoomRoamMonitor(this);
                        }
                        // The zoom-in, zoom-out and roam operators share a single ZoomRoamMonitor
                        // and differ only in cursor. Any other value in this group keeps the
                        // previous cursor.
                        switch (value)
                        {
                            case Operator.ZoomIn:
                                SetCurrentCursor(CursorCatalog.CustomCursor07);
                                break;
                            case Operator.ZoomOut:
                                SetCurrentCursor(CursorCatalog.CustomCursor08);
                                break;
                            case Operator.Roam:
                                SetCurrentCursor(CursorCatalog.CustomCursor10);
                                break;
                        }
                    }
                    else if (ActiveOperator == Operator.Connection)
                    {
                        // Unlike the other branches, the connection tool is always recreated, even
                        // when a connection tool is already active.
                        if (this.ActiveTool != null) this.ActiveTool.Dispose();
                        this.ActiveTool = new ConnectionEditTool(this);
                        SetCurrentCursor(CursorCatalog.CustomCursor05);
                    }
                    else
                    {
                        // Any other operator leaves no active tool. The cursor is not changed
                        // here.
                        if (this.ActiveTool != null)
                        {
                            this.ActiveTool.Dispose();
                        }
                        this.ActiveTool = null;
                    }
                    // Listeners are told about the change only after the tool and the cursor are
                    // in place.
                    this.OnOperatorChanged();
                }
            }
        }

        [Category("环境")]
        [Description("获取或设置网格信息")]
        public Grid Grid
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.gridSettings;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                // A repaint is requested only when a different Grid object is assigned. Changes
                // made inside the same object are not repainted by this setter.
                if (this.gridSettings != value)
                {
                    this.Invalidate();
                }
                this.gridSettings = value;
            }
        }

        [Category("环境")]
        [Description("是否显示标尺")]
        [ComVisible(false)]
        public bool ShowRule
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.ruler.Visible;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                if (this.ruler.Visible != value)
                {
                    // The top strip and the left strip, each RulerSize thick, are invalidated so
                    // that the ruler area is redrawn when it is shown or hidden.
                    this.Invalidate(new Rectangle(0, 0, Width, this.RulerSize));
                    this.Invalidate(new Rectangle(0, 0, this.RulerSize, Height));
                    this.ruler.Visible = value;
                    // maxZoomPercent is computed as 100 pixels converted to the ruler's unit,
                    // truncated to a whole number, and then converted back to pixels. The result
                    // depends on the ruler's current unit type.
                    this.maxZoomPercent = (int)VectorControl.FromPixels(100f, this.ruler.UnitType);
                    this.maxZoomPercent = VectorControl.ToPixels(this.maxZoomPercent, this.ruler.UnitType);
                }
                // Visibility is assigned again outside the check, which has no effect when the
                // value was already equal.
                this.ruler.Visible = value;
            }
        }

        [Category("环境")]
        [Description("获取或设置辅助线信息")]
        public Guide Guide
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.guideSettings;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                // Only a change in visibility or colour triggers a repaint. Other guide settings
                // are stored without redrawing.
                if (this.guideSettings.Visible != value.Visible || this.guideSettings.Color != value.Color)
                {
                    this.Invalidate();
                }
                this.guideSettings = value;
            }
        }

        [Category("显示")]
        [Description("获取或设置当前视图缩放比例")]
        public float ScaleRatio
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.zoomFactor;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                // The zoom is clamped to the range 0.1 to 25 and then rounded to two decimals. For
                // example, 30 becomes 25, 0.05 becomes 0.1, and 1.234 becomes 1.23.
                value = (float)Math.Round(Math.Max(0.1f, Math.Min(25f, value)), 2);
                // The comparison uses the clamped value, so requests beyond a limit do nothing
                // once the zoom already sits at that limit.
                if (this.zoomFactor != value)
                {
                    this.zoomFactor = value;
                    // The scroll bounds depend on the zoom, so they are recomputed before
                    // repainting and before ScaleChanged is raised.
                    this.UpdateScrollBounds();
                    this.Invalidate();
                    this.OnScaleChanged();
                }
            }
        }

        [Browsable(false)]
        [Category("绘制")]
        [Description("获取或设置绘制形状边缘的对象")]
        public Stroke Stroke
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.strokeStyle;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.strokeStyle = value;
                // The stroke is applied immediately on every assignment, even when the same object
                // is assigned again.
                this.ApplyStroke();
            }
        }

        [Browsable(false)]
        public TextStyle TextStyle
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.fontStyle;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.fontStyle = value;
                // Every assignment is pushed through ApplyTextStyleToAll, with no equality check.
                this.ApplyTextStyleToAll();
            }
        }

        [Browsable(false)]
        [Category("绘制")]
        [Description("获取或设置填充形状内部的对象")]
        public Fill Fill
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.fillStyle;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.fillStyle = value;
                // The new fill is applied to the current selection on every assignment.
                this.ApplyFillToSelection();
            }
        }

        [Category("绘制")]
        [Description("在编辑TextBlock时，获取或设置TextBlock的相关属性")]
        [Browsable(false)]
        public TextBlockStyle TextBlockStyle
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.TextStyle2;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                // ApplyStyleToAll runs only when a different style object is assigned.
                if (this.TextStyle2 != value)
                {
                    this.TextStyle2 = value;
                    this.ApplyStyleToAll();
                }
            }
        }

        [Category("绘制")]
        [Description("当构造矩形形状时，获取或设置矩形的圆角角度，以角度表示")]
        [Browsable(false)]
        public int RadiusOfRectangle
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.cornerRadius;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                // Negative radii are stored as 0, so -5 becomes 0 and 8 stays 8.
                value = Math.Max(0, value);
                this.cornerRadius = value;
            }
        }

        [Category("绘制")]
        [Description("当绘制星形或者正多边形时，获取或者设置其相关参数")]
        [Browsable(false)]
        public Star Star
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.starSettings;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                // The value is only stored here. Nothing is repainted or applied.
                this.starSettings = value;
            }
        }

        [Browsable(false)]
        public SVGPathElement TemplateShape
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                // This only forwards the element to ActivePathElement. There is no getter.
                this.ActivePathElement = value;
            }
        }

        #endregion

        #region public methods
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Delete()
        {
            // Deleting is allowed only when the Delete behaviour is present.
            if (this.ExecuteBehaviorPresent(Behavior.Delete))
            {
                if (this.ActiveTool != null)
                {
                    // The active tool gets the Delete key first. If the tool handles it, for
                    // example by deleting something inside its own edit, the selection is left
                    // untouched.
                    if (this.ActiveTool.ProcessDialogKey(Keys.Delete))
                    {
                        return;
                    }
                    // The tool is reset so it drops any references to the elements that are about
                    // to be removed.
                    this.ActiveTool.Reset();
                }
                this.svgDocument.DoAction(delegate()
                {
                    // Removal runs inside DoAction, passing true, together with the other document
                    // commands.
                    this.svgDocument.RemoveSelectedElements();
                }, true);
            }
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Clear()
        {
            if (this.ActiveTool != null)
            {
                // As in Delete, an active tool that handles the Clear key stops the whole
                // operation.
                if (this.ActiveTool.ProcessDialogKey(Keys.Clear))
                {
                    return;
                }
                this.ActiveTool.Reset();
            }
            SVGDocument doc = this.svgDocument;
            // The whole clear runs as one DoAction call, so selecting, removing and rebuilding the
            // defs happen together.
            doc.DoAction(delegate()
            {
                // Everything is selected first unless the selection already covers as many
                // elements as the current graphic has child nodes, so Clear removes all elements
                // whatever was selected.
                if (doc.GetRootElement() != null && doc.GetSelection().Count < doc.GetRootElement().ChildNodes.Count)
                {
                    doc.SelectAll();
                }
                doc.RemoveSelectedElements();
                // The defs are rebuilt after the elements are removed, so the definitions follow
                // what remains in the document.
                doc.RebuildDefs();
            }, true);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ClearGuides()
        {
            // Nothing is repainted when both guide lists are already empty.
            if (this.VerticalGuides.Count > 0 || this.HorizontalGuides.Count > 0)
            {
                this.VerticalGuides.Clear();
                this.HorizontalGuides.Clear();
                this.Invalidate();
            }
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Group()
        {
            SVGDocument doc = this.svgDocument;
            // Grouping is handed to GroupCommand and runs through DoAction, passing true.
            doc.DoAction(this.GroupCommand, true);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void GroupSelected()
        {
            // Grouping needs the Group behaviour, and at least one selected element. Without a
            // selection a warning is shown and nothing changes.
            if (this.ExecuteBehaviorPresent(Behavior.Group))
            {
                SVGElementCollection elements = this.GetDocument().GetSelection();
                if (elements.Count < 1)
                {
                    MessageBox.Show(this, "请选择可进行分组的元素!", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                SVGDocument doc = this.svgDocument;
                bool eventsEnabled = doc.IsRecording();
                XmlNode parentNode = null;
                XmlNode refChild = null;
                ArrayList processed = new ArrayList();
                ArrayList refIndex = new ArrayList();
                // Only elements that provide a path are grouped. The first of them fixes the
                // parent node, and the last one fixes the sibling that the new group is inserted
                // before.
                for (int i = 0; i < elements.Count; i++)
                {
                    SVGElement element = elements[i];
                    if (element is IPathProvider)
                    {
                        if (i == 0)
                        {
                            parentNode = element.ParentNode;
                        }
                        if (i == elements.Count - 1)
                        {
                            refChild = element.NextSibling;
                        }
                        // A processed element under a different parent aborts with a warning. This
                        // happens before any recording or insertion, so the document is unchanged.
                        if (element.ParentNode != parentNode)
                        {
                            MessageBox.Show(this, "只有位于同一节点之下的元素才可进行分组!", "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                        processed.Add(element);
                        // Each element's position under its container is recorded as a sort key.
                        // The selection index is used only when the parent is not a
                        // ContainerElement.
                        int index = i;
                        if (element.ParentElement is ContainerElement)
                        {
                            index = (element.ParentElement as ContainerElement).ChildElements.IndexOf(element);
                        }
                        refIndex.Add(index);
                    }
                }
                if (this.ActiveTool != null)
                {
                    this.ActiveTool.Reset();
                }
                // The new g element is created with the document's own prefix and namespace.
                SVGElement g = doc.CreateElement(doc.Prefix, ElementNames.NAME_g, doc.NamespaceURI) as SVGElement;
                // The group is inserted only when the shared parent is an SVG element. Otherwise
                // nothing is moved, and only the commit below runs.
                if (parentNode is SVGElement)
                {
                    doc.SetRecording(true);
                    // Inserting before the sibling after the last selected element places the
                    // group where that element sat. When it has no next sibling, the group goes at
                    // the end.
                    if (refChild != null)
                    {
                        (parentNode as SVGElement).InsertBefore(g, refChild);
                    }
                    else
                    {
                        (parentNode as SVGElement).AppendChild(g);
                    }
                    SVGElement[] elementsToProceed = new SVGElement[processed.Count];
                    processed.CopyTo(elementsToProceed);
                    int[] indexesToRef = new int[refIndex.Count];
                    refIndex.CopyTo(indexesToRef);
                    // Sorting the elements by their recorded positions keeps their original
                    // stacking order inside the group. For example, a selection whose indices are
                    // 5 and 2 is moved in the order 2, then 5.
                    Array.Sort(indexesToRef, elementsToProceed);
                    for (int i = 0; i < elementsToProceed.Length; i++)
                    {
                        SVGElement element = elementsToProceed[i];
                        // Each element is detached from its parent before it is appended to the
                        // group, so it ends up in the group only.
                        element.ParentElement.RemoveChild(element);
                        g.AppendChild(element);
                    }
                    // The new group replaces the previous selection.
                    doc.SetSelection(g);
                }
                // The caller's recording state is restored and the recorded moves are then
                // committed as undo records.
                doc.SetRecording(eventsEnabled);
                doc.CommitUndoRecords();
            }
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UnGroup()
        {
            // Ungrouping is handed to UngroupCommand through DoAction, in the same way as Group.
            this.svgDocument.DoAction(this.UngroupCommand, true);
        }

        #endregion
    }
}
