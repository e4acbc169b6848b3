/*
 * Selects and interactively transforms SVG elements on the vector canvas, and lets the user
 * create, move and delete ruler guides. A mouse move with no button held hit-tests the pointer and
 * records the handle, hovered element or guide under it. A press then picks a mode: creating a
 * guide from the ruler strip, translating the hovered element, or working with a handle or guide
 * found by the hover pass. Left-button moves draw a preview into the inherited primaryPath,
 * fillPath and dashedPath and build transformMatrix, snapping it to nearby geometry. The release
 * writes transformMatrix into every selected element's transform, or commits the guide, rotation
 * center or rubber-band selection, and its finally block resets the shared drag state. Selection
 * changes and OnPaint draw a dashed frame around the parent group whenever the single selected
 * element sits inside a group.
 */
namespace Tools
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using System.Xml;
    using ConnectionEditing;
    using ConnectionTools;
    using Drawing;
    using EventArguments;
    using Events;
    using Messages;
    using Handlers;
    using Messages;
    using Operators;
    using EldaLix.Forms;
    using EldaLix.SVG;
    using EldaLix.SVG.BasicShapes;
    using EldaLix.SVG.DataType;
    using EldaLix.SVG.Document;
    using EldaLix.SVG.DocumentStructure;
    using EldaLix.SVG.Text;
    using Resources2;
    using InputEvents;
    using SvgRendering;
    using UICursors;

    internal class VectorTransformTool : ConnectionEditTool
    {
        /// <summary>
        /// Assigned in the constructor and read nowhere in the code shown.
        /// </summary>
        private Size grabSize;
        /// <summary>
        /// Dashed pen that OnPaint uses to outline the parent group of a selected nested element;
        /// created in the constructor and released in Dispose.
        /// </summary>
        private Pen groupPen;
        /// <summary>
        /// Client-space point of the last left press. It is the start of rubber-band rectangles and
        /// translations, and the reference for the double-click distance checks.
        /// </summary>
        private PointF mouseDownPoint;
        /// <summary>
        /// Position of the first selected element, captured at press time when resizing is allowed;
        /// a LabelPoint drag adds the pointer's view-space travel to it.
        /// </summary>
        private PointF labelOrigin;
        /// <summary>
        /// Effective handle under the pointer after ActiveHitArea has filtered it against the
        /// canvas transform behavior. It can be None even when requestedHitArea holds a handle.
        /// </summary>
        private HitArea hitArea;
        /// <summary>
        /// Topmost element under the pointer from the last hover pass, or null. A press on it with
        /// no handle selects it and starts a translation.
        /// </summary>
        private IPathProvider hoverElement;
        /// <summary>
        /// Outline of the hovered element or of the selection content, kept so a later drag has a
        /// path to work from.
        /// </summary>
        private GraphicsPath hoverPath;
        /// <summary>
        /// Element-to-client matrix of the hovered element, stored apart from hoverPath, which the
        /// hover pass leaves in element coordinates.
        /// </summary>
        private Matrix hoverMatrix;
        private SVGElementCollection selectionAtMouseDown;
        /// <summary>
        /// Transformation being dragged. For translate, scale and skew it is in content coordinates
        /// and sits before the view matrix; for rotate it is in client coordinates and sits after
        /// it. OnMouseUp and canvas.ApplyTransform rely on this split.
        /// </summary>
        private Matrix transformMatrix;
        /// <summary>
        /// Last rotation angle in degrees, recorded during a rotate drag.
        /// </summary>
        private float rotationAngle;
        /// <summary>
        /// Set by a press on the ruler strip; together with the two flags below it tells the move
        /// and release handlers which guide lines to preview and add. A press in the ruler corner
        /// sets both directions.
        /// </summary>
        private bool isCreatingGuide;
        private bool createHorizontalGuide;
        private bool createVerticalGuide;
        /// <summary>
        /// Time of the last left press; a release or move that comes within the system double-click
        /// time and distance of it is not treated as a transform.
        /// </summary>
        private DateTime mouseDownTime;
        /// <summary>
        /// Index into canvas.VerticalGuides of the guide under the pointer, or -1. While this or
        /// horizontalGuideIndex is set, a press starts a guide drag instead of a selection.
        /// </summary>
        private int verticalGuideIndex;
        private int horizontalGuideIndex;
        private bool refreshOnClick;
        /// <summary>
        /// Handle index; -1 means none. A press returns early while it is 0 or more, and the
        /// release resets it to -1.
        /// </summary>
        private int handleIndex;
        private IPathProvider sourceElement;
        private IPathProvider targetElement;
        /// <summary>
        /// Fixed point of the current handle, taken from the canvas when ActiveHitArea is set;
        /// Empty after a plain hover pass.
        /// </summary>
        private PointF anchorPoint;
        /// <summary>
        /// Cleared when a press has just added the hovered element to the selection, so the Click
        /// event that follows the same press does not remove it again or drill into a group.
        /// </summary>
        private bool canToggleSelection;
        /// <summary>
        /// Hit area exactly as requested, before transform-behavior filtering. A drag draws a
        /// rubber band only when this is None, and a Shift-click removes an element only when this
        /// is Translate.
        /// </summary>
        private HitArea requestedHitArea;
        /// <summary>
        /// Time the last transform was committed; hover processing is skipped for 2 ms after it.
        /// </summary>
        private DateTime lastTransformTime;
        private PointF dragStart;
        private PointF dragEnd;
        private bool mouseDownHandled;
        /// <summary>
        /// Group whose dashed frame was last drawn, kept so its area can be invalidated once the
        /// selection leaves it.
        /// </summary>
        private SVGGElement highlightedGroup;
        /// <summary>
        /// Nested tool managed through the ChildTool setter, which disposes the previous instance.
        /// </summary>
        private ShapeToolBase childTool;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal VectorTransformTool(VectorControl control)
            : base(control)
        {
            this.grabSize = new Size(5, 5);
            this.mouseDownPoint = Point.Empty;
            this.labelOrigin = PointF.Empty;
            this.hitArea = HitArea.None;
            this.hoverPath = new GraphicsPath();
            this.hoverMatrix = new Matrix();
            this.selectionAtMouseDown = new SVGElementCollection();
            this.transformMatrix = new Matrix();
            this.verticalGuideIndex = -1;
            this.horizontalGuideIndex = -1;
            this.handleIndex = -1;
            this.anchorPoint = PointF.Empty;
            this.canToggleSelection = true;
            this.requestedHitArea = HitArea.None;
            // Starts two minutes in the past so the 2 ms hover throttle in OnMouseMove never
            // blocks the first mouse moves.
            this.lastTransformTime = DateTime.Now.AddMinutes(-2);
            this.dragStart = PointF.Empty;
            this.dragEnd = PointF.Empty;
            // These three subscriptions are removed in Dispose; without that the canvas and the
            // selection collection would keep calling into a disposed tool.
            this.canvas.DoubleClick += new EventHandler(this.OnCanvasDoubleClick);
            this.canvas.Click += new EventHandler(this.OnCanvasClick);
            this.canvas.GetDocument().GetSelection().CollectionChanged += new ElementEventHandler(this.OnSelectionChanged);
            // Uses the canvas center-pen color at 1 pixel width, with a short dash pattern, so the
            // group frame stands out from solid selection outlines.
            this.groupPen = new Pen(this.canvas.CenterPen.Color, 1F);
            this.groupPen.DashPattern = new float[] {3F, 3F, 3F};
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose()
        {
            // Detaches the handlers added in the constructor, then releases the GDI+ objects this
            // tool owns; fields are set to null so the null checks skip resources already freed.
            this.canvas.DoubleClick -= new EventHandler(this.OnCanvasDoubleClick);
            this.canvas.GetDocument().GetSelection().CollectionChanged -= new ElementEventHandler(this.OnSelectionChanged);
            this.canvas.Click -= new EventHandler(this.OnCanvasClick);
            if (this.hoverPath != null)
            {
                this.hoverPath.Dispose();
            }

            this.hoverPath = null;
            this.groupPen.Dispose();
            if (this.hoverMatrix != null)
            {
                this.hoverMatrix.Dispose();
            }

            this.hoverMatrix = null;
            if (this.transformMatrix != null)
            {
                this.transformMatrix.Dispose();
            }

            this.transformMatrix = null;
            // The base class is disposed last, after this tool has stopped listening to the
            // canvas.
            base.Dispose();
        }


        /// <summary>
        /// Write-only. Assigning a different instance disposes the old one first; assigning the
        /// same instance does nothing; assigning null disposes the current tool and clears the
        /// field.
        /// </summary>
        private ShapeToolBase ChildTool
        {
            set
            {
                if (this.childTool != value)
                {
                    if (this.childTool != null)
                    {
                        this.childTool.Dispose();
                    }

                    this.childTool = value;
                }
            }
        }


        /// <summary>
        /// Setting a hit area sets the matching cursor, stores the raw value in requestedHitArea
        /// and stores the allowed value in hitArea. The cursor changes even when the canvas
        /// TransformBehavior flags forbid the operation; only hitArea drops to None. For example,
        /// with only Translate allowed, hovering a corner shows the resize cursor but hitArea
        /// becomes None.
        /// </summary>
        private HitArea ActiveHitArea
        {
            set
            {
                this.requestedHitArea = value;
                bool canScale = (this.canvas.TransformBehavior & EldaLix.Forms.TransformBehavior.Scale) == EldaLix.Forms.TransformBehavior.Scale;
                bool canTranslate = (this.canvas.TransformBehavior & EldaLix.Forms.TransformBehavior.Translate) == EldaLix.Forms.TransformBehavior.Translate;
                bool canSkew = (this.canvas.TransformBehavior & EldaLix.Forms.TransformBehavior.Skew) == EldaLix.Forms.TransformBehavior.Skew;
                bool canRotate = (this.canvas.TransformBehavior & EldaLix.Forms.TransformBehavior.Rotate) == EldaLix.Forms.TransformBehavior.Rotate;
                // Scale handles are numbered for canvas.GetAnchorPoint clockwise from top-left: 0
                // top-left, 1 top-middle, 2 top-right, 3 middle-right, 4 bottom-right, 5
                // bottom-middle, 6 bottom-left, 7 middle-left. Other areas leave -1 and keep the
                // current anchorPoint.
                int anchorIndex = -1;
                switch (value)
                {
                    // The center handle takes the canvas anchor directly and is never filtered by
                    // TransformBehavior; neither is LabelPoint.
                    case HitArea.CenterPoint:
                        this.canvas.Cursor = CursorCatalog.CustomCursor26;
                        this.anchorPoint = this.canvas.AnchorPoint;
                        break;

                    case HitArea.LabelPoint:
                        this.canvas.Cursor = Cursors.SizeAll;
                        break;

                    case HitArea.Translate:
                        this.canvas.Cursor = CursorCatalog.CustomCursor18;
                        if (!canTranslate)
                        {
                            value = HitArea.None;
                        }

                        break;

                    case HitArea.ScaleBottomLeft:
                        anchorIndex = 6;
                        this.canvas.Cursor = CursorCatalog.SizeNESWCursor;
                        if (!canScale)
                        {
                            value = HitArea.None;
                        }

                        break;

                    case HitArea.ScaleTopRight:
                        anchorIndex = 2;
                        this.canvas.Cursor = CursorCatalog.SizeNESWCursor;
                        if (!canScale)
                        {
                            value = HitArea.None;
                        }

                        break;

                    case HitArea.ScaleTopMiddle:
                        this.canvas.Cursor = CursorCatalog.SizeNSCursor;
                        anchorIndex = 1;
                        if (!canScale)
                        {
                            value = HitArea.None;
                        }

                        break;

                    case HitArea.ScaleBottomMiddle:
                        anchorIndex = 5;
                        this.canvas.Cursor = CursorCatalog.SizeNSCursor;
                        if (!canScale)
                        {
                            value = HitArea.None;
                        }

                        break;

                    case HitArea.ScaleTopLeft:
                        anchorIndex = 0;
                        this.canvas.Cursor = CursorCatalog.SizeNWSECursor;
                        if (!canScale)
                        {
                            value = HitArea.None;
                        }

                        break;

                    case HitArea.ScaleBottomRight:
                        anchorIndex = 4;
                        this.canvas.Cursor = CursorCatalog.SizeNWSECursor;
                        if (!canScale)
                        {
                            value = HitArea.None;
                        }

                        break;

                    case HitArea.ScaleMiddleLeft:
                        anchorIndex = 7;
                        this.canvas.Cursor = CursorCatalog.SizeWECursor;
                        if (!canScale)
                        {
                            value = HitArea.None;
                        }

                        break;

                    case HitArea.ScaleMiddleRight:
                        anchorIndex = 3;
                        this.canvas.Cursor = CursorCatalog.SizeWECursor;
                        if (!canScale)
                        {
                            value = HitArea.None;
                        }

                        break;

                    case HitArea.SkewXTop:
                    case HitArea.SkewXBottom:
                        this.canvas.Cursor = CursorCatalog.CustomCursor23;
                        if (!canSkew)
                        {
                            value = HitArea.None;
                        }

                        break;

                    case HitArea.SkewYLeft:
                    case HitArea.SkewYRight:
                        this.canvas.Cursor = CursorCatalog.CustomCursor24;
                        if (!canSkew)
                        {
                            value = HitArea.None;
                        }

                        break;

                    case HitArea.Rotate:
                        this.canvas.Cursor = CursorCatalog.CustomCursor25;
                        if (!canRotate)
                        {
                            value = HitArea.None;
                        }

                        break;

                    // Clearing the hit area restores whatever cursor the canvas reports as current
                    // for its mode.
                    case HitArea.None:
                        this.canvas.Cursor = this.canvas.GetCurrentCursor();
                        break;
                }

                this.hitArea = value;
                // Runs even when the scale was downgraded to None, so anchorPoint still follows
                // the hovered handle.
                if (anchorIndex >= 0)
                {
                    this.anchorPoint = this.canvas.GetAnchorPoint(anchorIndex);
                }
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private HitArea GetActiveHitArea()
        {
            return this.hitArea;
        }


        /// <summary>
        /// A left press picks the interaction mode for the drag that follows. It either starts
        /// guide creation from the ruler, defers to a guide or handle found by the hover pass, or
        /// selects the hovered element and starts a translation. Any exception is caught and not
        /// rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnMouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // The press is ignored unless the cursor check of the base tool passes.
                if (!this.CheckCursorTarget())
                {
                    return;
                }

                // The base tool may start a connection drag; when it does, dragMode is set and
                // this tool leaves the press to it.
                base.OnMouseDown(sender, e);
                if (this.dragMode != DragMode.None)
                {
                    return;
                }

                this.canToggleSelection = true;
                if (e.Button == MouseButtons.Left)
                {
                    this.isDragging = e.Button == MouseButtons.Left;
                    this.mouseDownPoint = new Point(e.X, e.Y);
                    // The press is in the ruler band if either coordinate is within RulerSize. For
                    // example, with RulerSize 20, (100, 10) is in the top strip and creates a
                    // horizontal guide, (10, 100) creates a vertical one, and (10, 10) in the
                    // corner creates both. If rulers are hidden the press falls through to normal
                    // selection.
                    if ((e.X <= this.canvas.RulerSize) || (this.canvas.RulerSize >= e.Y))
                    {
                        if (this.canvas.ShowRule)
                        {
                            this.createVerticalGuide = this.createHorizontalGuide = this.isDragging = false;
                            if (e.X > this.canvas.RulerSize)
                            {
                                this.isCreatingGuide = true;
                                this.createHorizontalGuide = true;
                                this.isDragging = true;
                            }
                            else if (e.Y > this.canvas.RulerSize)
                            {
                                this.isCreatingGuide = true;
                                this.createVerticalGuide = true;
                                this.isDragging = true;
                            }
                            else
                            {
                                this.isCreatingGuide = true;
                                this.createVerticalGuide = this.createHorizontalGuide = true;
                                this.isDragging = true;
                            }

                            return;
                        }
                    }

                    // When the hover pass found a guide or handle, the press only records the drag
                    // start; the move and release handlers use the stored index.
                    if ((this.verticalGuideIndex >= 0) || (this.horizontalGuideIndex >= 0) || (this.handleIndex >= 0))
                    {
                        return;
                    }

                    this.mouseDownHandled = true;
                    this.selectionAtMouseDown = this.canvas.GetDocument().GetSelection();
                    // A press on an element without a handle becomes a translate drag. The outline
                    // is rebuilt in client coordinates from the element's path and matrix.
                    if ((this.hitArea == HitArea.None) && (this.hoverElement != null))
                    {
                        this.ActiveHitArea = HitArea.Translate;
                        this.hoverPath.Reset();
                        this.hoverPath.AddPath(this.hoverElement.GPath, false);
                        this.hoverPath.Transform(this.canvas.GetElementMatrix((SVGTransformableElement)this.hoverElement));
                        SVGElementCollection selection = this.canvas.GetDocument().GetSelection();
                        // An unselected element is added to the selection with Shift held and
                        // replaces it otherwise. canToggleSelection is then cleared so the Click
                        // event of this same press does not toggle it back out.
                        if (!selection.Contains((SVGElement)this.hoverElement) && (this.hoverElement != null))
                        {
                            if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                            {
                                selection.Add((SVGElement)this.hoverElement);
                            }
                            else
                            {
                                this.canvas.GetDocument().SetSelection((SVGElement)this.hoverElement);
                            }

                            this.canToggleSelection = false;
                        }

                        this.canvas.Cursor = CursorCatalog.CustomCursor18;
                    }

                    this.primaryPath.Reset();
                    if (this.canvas.GetAllowResize())
                    {
                        // Reads item 0 of the selection; an empty selection or a first item that
                        // is not transformable throws, and the catch below absorbs the exception.
                        this.labelOrigin = (this.canvas.GetDocument().GetSelection()[0] as SVGTransformableElement).GetPosition();
                    }

                    this.mouseDownTime = DateTime.Now;
                }
                else
                {
                    // Any other button drops the hover element so a right press cannot start a
                    // translation.
                    this.hoverElement = null;
                }
            }
            catch (Exception exception)
            {
                Trace.Assert(true, exception.Message);
            }
        }


        /// <summary>
        /// Handles three cases. With no button held it hit-tests and sets the cursor. With the left
        /// button held during a drag it previews the guide, rotation center, label move, transform
        /// or rubber band. Exceptions are swallowed, so a failed preview leaves the last one on
        /// screen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (!this.CheckCursorTarget())
                {
                    return;
                }

                if (e.Button == MouseButtons.None)
                {
                    // Hover processing is skipped for 2 ms after a committed transform, so a move
                    // arriving at once after the release does not rerun the hit test.
                    TimeSpan elapsed = DateTime.Now - this.lastTransformTime;
                    if (elapsed.TotalMilliseconds < 2)
                    {
                        return;
                    }

                    base.OnMouseMove(sender, e);
                    if (this.dragMode != DragMode.None)
                    {
                        return;
                    }

                    // Every hover pass starts from a clean state: no guide, no anchor, no handle
                    // and no hovered element. Whichever test below matches first sets only its own
                    // part.
                    this.horizontalGuideIndex = this.verticalGuideIndex = -1;
                    this.anchorPoint = PointF.Empty;
                    this.hitArea = HitArea.None;
                    Point viewPoint = this.canvas.PointClientToView(new Point(e.X, e.Y));
                    this.hoverPath.Reset();
                    this.hoverElement = null;
                    using (Pen pen = new Pen(Color.Black, (float)VectorControl.PenWidth))
                    {
                        pen.Alignment = PenAlignment.Center;
                        // Handles are hit-tested only when something is selected and the current
                        // operator is a transform operator. A handle hit ends the pass, so handles
                        // take priority over elements and guides.
                        if (this.canvas.GetDocument().GetSelection().Count > 0)
                        {
                            if (OperatorClassifier.IsTransform(this.canvas.CurrentOperator))
                            {
                                this.ActiveHitArea = this.HitTestPoint(new Point(e.X, e.Y));
                                if (this.hitArea != HitArea.None)
                                {
                                    this.hoverPath = (GraphicsPath)this.canvas.GetContentPath().Clone();
                                    if (this.hitArea == HitArea.Translate)
                                    {
                                        this.canvas.Cursor = CursorCatalog.CustomCursor18;
                                    }

                                    return;
                                }
                            }
                        }

                        // Without a handle the topmost element under the point is taken. Its path
                        // stays in element coordinates, with the matrix kept separately in
                        // hoverMatrix.
                        IPathProvider element = this.FindElementAt(viewPoint) as IPathProvider;
                        if (element != null)
                        {
                            this.canvas.Cursor = CursorCatalog.CustomCursor19;
                            this.hoverElement = element;
                            this.hoverPath.Reset();
                            this.hoverPath.AddPath(element.GPath, false);
                            this.hoverMatrix.Reset();
                            this.hoverMatrix.Multiply(this.canvas.GetElementMatrix((SVGTransformableElement)element));
                            return;
                        }
                    }

                    // Guides are tested only when nothing else was hit, and only when they are
                    // visible and unlocked.
                    this.ActiveHitArea = HitArea.None;
                    Guide guide = this.canvas.Guide;
                    if (!guide.Visible)
                    {
                        return;
                    }

                    if (this.canvas.Guide.Lock)
                    {
                        return;
                    }

                    if (this.canvas.VerticalGuides.Count > 0)
                    {
                        // Vertical guides are tested before horizontal ones, and the first within
                        // ConnectablePointSize view units wins. With a tolerance of T, a guide at
                        // x = 100 is caught for view X strictly between 100 − T and 100 + T.
                        for (int i = 0; i < this.canvas.VerticalGuides.Count; i++)
                        {
                            int guideX = (int)this.canvas.VerticalGuides[i];
                            if (Math.Abs(viewPoint.X - guideX) < VectorControl.ConnectablePointSize)
                            {
                                this.verticalGuideIndex = i;
                                this.canvas.Cursor = CursorCatalog.CustomCursor40;
                                return;
                            }
                        }
                    }

                    if (this.canvas.HorizontalGuides.Count > 0)
                    {
                        for (int j = 0; j < this.canvas.HorizontalGuides.Count; j++)
                        {
                            int guideY = (int)this.canvas.HorizontalGuides[j];
                            if (Math.Abs(viewPoint.Y - guideY) < VectorControl.ConnectablePointSize)
                            {
                                this.horizontalGuideIndex = j;
                                this.canvas.Cursor = CursorCatalog.CustomCursor41;
                                return;
                            }
                        }
                    }
                }
                else if ((e.Button == MouseButtons.Left) && this.isDragging)
                {
                    // A connection drag started by the base tool keeps receiving moves here until
                    // it ends.
                    if (this.dragMode != DragMode.None)
                    {
                        base.OnMouseMove(sender, e);
                    }
                    else
                    {
                        if (this.isCreatingGuide && this.isDragging)
                        {
                            // Each preview step first invalidates the old paths so the last frame
                            // is erased, then rebuilds them and invalidates again so the new frame
                            // is drawn.
                            this.InvalidatePath(this.primaryPath);
                            this.InvalidatePath(this.fillPath);
                            this.primaryPath.Reset();
                            this.fillPath.Reset();
                            Point guidePoint = this.canvas.PointClientToView(new Point(e.X, e.Y));
                            this.fillEnabled = false;
                            if (this.createHorizontalGuide)
                            {
                                // The preview line spans the whole control at the pointer's client
                                // position, and fillPath holds the guide's view coordinate as text
                                // 14 pixels beside the pointer. With both flags set from a corner
                                // press, both lines and both labels are drawn.
                                this.primaryPath.AddLine(0, e.Y, this.canvas.Width, e.Y);
                                this.fillPath.AddString(guidePoint.Y.ToString(), SystemInformation.MenuFont.FontFamily, 0, 12F, new Point(e.X + 14, e.Y), StringFormat.GenericTypographic);
                            }

                            if (this.createVerticalGuide)
                            {
                                this.primaryPath.StartFigure();
                                this.primaryPath.AddLine(e.X, 0, e.X, this.canvas.Height);
                                this.fillPath.AddString(guidePoint.X.ToString(), SystemInformation.MenuFont.FontFamily, 0, 12F, new Point(e.X, e.Y - 14), StringFormat.GenericTypographic);
                            }

                            this.InvalidatePath(this.primaryPath);
                            this.InvalidatePath(this.fillPath);
                            return;
                        }

                        // Dragging an existing guide shows the same line and label preview; the
                        // guide list itself changes only on release.
                        if ((this.verticalGuideIndex >= 0) || (this.horizontalGuideIndex >= 0))
                        {
                            this.InvalidatePath(this.primaryPath);
                            this.InvalidatePath(this.fillPath);
                            this.fillPath.Reset();
                            this.primaryPath.Reset();
                            Point guidePoint = this.canvas.PointClientToView(new Point(e.X, e.Y));
                            if (this.horizontalGuideIndex >= 0)
                            {
                                this.fillPath.AddString(guidePoint.Y.ToString(), SystemInformation.MenuFont.FontFamily, 0, 12F, new Point(e.X + 14, e.Y), StringFormat.GenericTypographic);
                                this.primaryPath.AddLine(0, e.Y, this.canvas.Width, e.Y);
                            }
                            else if (this.verticalGuideIndex >= 0)
                            {
                                this.primaryPath.AddLine(e.X, 0, e.X, this.canvas.Height);
                                this.fillPath.AddString(guidePoint.X.ToString(), SystemInformation.MenuFont.FontFamily, 0, 12F, new Point(e.X, e.Y - 14), StringFormat.GenericTypographic);
                            }

                            this.InvalidatePath(this.primaryPath);
                            this.InvalidatePath(this.fillPath);
                            return;
                        }

                        if (this.hitArea == HitArea.CenterPoint)
                        {
                            // A lone selected connection cannot have its rotation center moved, so
                            // the preview is skipped.
                            if ((this.canvas.GetDocument().GetSelection().Count == 1) && (this.canvas.GetDocument().GetSelection()[0] is SVGConnectionElement))
                            {
                                return;
                            }

                            this.InvalidatePath(this.fillPath);
                            this.fillPath.Reset();
                            // Draws a 4×4 dot centered on the pointer as the new rotation center
                            // preview; the center is set on release.
                            this.fillPath.AddEllipse(e.X - 2, e.Y - 2, 4, 4);
                            this.InvalidatePath(this.fillPath);
                            return;
                        }

                        if (this.hitArea == HitArea.LabelPoint)
                        {
                            // Recording is switched off while the two position attributes are
                            // written on every move, then restored, and pending undo records are
                            // committed.
                            bool recording = this.canvas.GetDocument().IsRecording();
                            this.canvas.GetDocument().SetRecording(false);
                            PointF startPoint = this.canvas.PointClientToView(this.mouseDownPoint);
                            Point currentPoint = this.canvas.PointClientToView(new Point(e.X, e.Y));
                            SVGTransformableElement labelElement = this.canvas.GetDocument().GetSelection()[0] as SVGTransformableElement;
                            // The new position is labelOrigin plus the view-space pointer travel
                            // since the press. For example, with labelOrigin (10, 20), press at
                            // view (50, 50) and pointer at view (60, 45), the values written are
                            // 20 and 15.
                            labelElement.SetAttributeValue(StringTable.GetLiteral(13078), (this.labelOrigin.X + currentPoint.X - startPoint.X).ToString(CultureInfo.InvariantCulture));
                            labelElement.SetAttributeValue(StringTable.GetLiteral(13094), (this.labelOrigin.Y + currentPoint.Y - startPoint.Y).ToString(CultureInfo.InvariantCulture));
                            this.canvas.GetDocument().SetRecording(recording);
                            this.canvas.GetDocument().CommitUndoRecords();
                            return;
                        }

                        if ((this.hitArea != HitArea.None) && (this.hoverPath != null))
                        {
                            // A lone selected connection is not transformed by handles here.
                            if ((this.canvas.GetDocument().GetSelection().Count == 1) && (this.canvas.GetDocument().GetSelection()[0] is SVGConnectionElement))
                            {
                                return;
                            }

                            TimeSpan sinceDown = DateTime.Now - this.mouseDownTime;
                            // Movement within the system double-click time and rectangle of the
                            // press draws no preview, so a jittery click does not show as a
                            // transform. With a 4×4 double-click size, a 3-pixel move within the
                            // time is ignored.
                            if ((sinceDown.TotalMilliseconds <= SystemInformation.DoubleClickTime) && ((Math.Abs(e.X - this.mouseDownPoint.X) < SystemInformation.DoubleClickSize.Width) && (Math.Abs(e.Y - this.mouseDownPoint.Y) < SystemInformation.DoubleClickSize.Height)))
                            {
                                return;
                            }

                            this.InvalidatePath(this.primaryPath);
                            this.InvalidatePath(this.fillPath);
                            this.InvalidatePath(this.dashedPath);
                            this.primaryPath.Reset();
                            this.fillPath.Reset();
                            this.dashedPath.Reset();
                            Matrix viewMatrix = this.canvas.GetViewMatrix();
                            RectangleF bounds = this.canvas.GetContentPath().GetBounds();
                            float minWidth = 0F;
                            float minHeight = 0F;
                            // Pushes unit vectors along x and y through the view matrix; each
                            // resulting length is the number of pixels per content unit, and its
                            // reciprocal is the content size of one pixel. At 200% zoom the x unit
                            // maps to length 2, so minWidth is 0.5.
                            PointF[] unitPoints = new PointF[] {new PointF(0F, 0F), new PointF(0F, 1F), new PointF(1F, 0F)};
                            viewMatrix.TransformPoints(unitPoints);
                            minWidth = (float)Math.Sqrt(Math.Pow((double)(unitPoints[2].X - unitPoints[0].X), 2.0) + Math.Pow((double)(unitPoints[2].Y - unitPoints[0].Y), 2.0));
                            minWidth = 1F / minWidth;
                            minHeight = (float)Math.Sqrt(Math.Pow((double)(unitPoints[1].Y - unitPoints[0].Y), 2.0) + Math.Pow((double)(unitPoints[1].X - unitPoints[0].X), 2.0));
                            minHeight = 1F / minHeight;
                            unitPoints = null;
                            // A selection thinner than one pixel, such as a horizontal line, is
                            // widened about its center to that minimum. Scale factors then never
                            // divide by a zero width or height.
                            if (bounds.Width < minWidth)
                            {
                                bounds.X = (bounds.X + (bounds.Width / 2F)) - (minWidth / 2F);
                                bounds.Width = minWidth;
                            }

                            if (bounds.Height < minHeight)
                            {
                                bounds.Y = (bounds.Y + (bounds.Height / 2F)) - (minHeight / 2F);
                                bounds.Height = minHeight;
                            }

                            // Handle positions in content coordinates: 0 top-left, 1 middle-left,
                            // 2 bottom-left, 3 top-middle, 4 top-right, 5 middle-right, 6
                            // bottom-right, 7 bottom-middle, 8 box center, 9 canvas CenterPoint.
                            // This order differs from the GetAnchorPoint numbering in
                            // ActiveHitArea.
                            PointF[] handlePoints = new PointF[] {new PointF(bounds.X, bounds.Y), new PointF(bounds.X, bounds.Y + (bounds.Height / 2F)), new PointF(bounds.X, bounds.Bottom), new PointF(bounds.X + (bounds.Width / 2F), bounds.Y), new PointF(bounds.Right, bounds.Y), new PointF(bounds.Right, bounds.Y + (bounds.Height / 2F)), new PointF(bounds.Right, bounds.Bottom), new PointF(bounds.X + (bounds.Width / 2F), bounds.Bottom), new PointF(bounds.X + (bounds.Width / 2F), bounds.Y + (bounds.Height / 2F)), this.canvas.CenterPoint};
                            // Press point, current pointer and canvas anchor, all in client
                            // coordinates. They are mapped to content coordinates below for every
                            // mode except rotate.
                            PointF[] dragPoints = new PointF[] {this.mouseDownPoint, new Point(e.X, e.Y), this.canvas.AnchorPoint};
                            ShapeToolBase.SnapSides snapSides = default(ShapeToolBase.SnapSides);
                            PointF startPoint = PointF.Empty;
                            PointF anchor = PointF.Empty;
                            bool scaleHorizontal = true;
                            bool scaleVertical = true;
                            bool? preferHorizontal = null;
                            // With a non-invertible view matrix no transform is built and
                            // primaryPath stays empty, so nothing is previewed.
                            if (viewMatrix.IsInvertible)
                            {
                                Matrix inverse = viewMatrix.Clone();
                                inverse.Invert();
                                // Rotation is computed in client coordinates and later appended
                                // after the view matrix, so its points are not inverted.
                                if (this.hitArea != HitArea.Rotate)
                                {
                                    inverse.TransformPoints(dragPoints);
                                }

                                startPoint = dragPoints[0];
                                PointF currentPoint = dragPoints[1];
                                anchor = dragPoints[2];
                                float factorX = 0F;
                                float factorY = 0F;
                                switch (this.hitArea)
                                {
                                    // Translation is the content-space pointer travel since the
                                    // press; all sides may snap.
                                    case HitArea.Translate:
                                        this.transformMatrix.Reset();
                                        this.transformMatrix.Translate(currentPoint.X - startPoint.X, currentPoint.Y - startPoint.Y);
                                        snapSides = ShapeToolBase.SnapSides.All;
                                        break;

                                    case HitArea.ScaleTopLeft:
                                    case HitArea.ScaleTopMiddle:
                                    case HitArea.ScaleTopRight:
                                    case HitArea.ScaleMiddleLeft:
                                    case HitArea.ScaleMiddleRight:
                                    case HitArea.ScaleBottomLeft:
                                    case HitArea.ScaleBottomMiddle:
                                    case HitArea.ScaleBottomRight:
                                    {
                                        // Each handle scales about the opposite handle, and the
                                        // start is the handle's own position rather than the press
                                        // point. A pointer that grabbed a corner slightly off
                                        // still scales from the exact corner.
                                        if (this.hitArea == HitArea.ScaleTopLeft)
                                        {
                                            anchor = handlePoints[6];
                                            startPoint = handlePoints[0];
                                        }
                                        else if (this.hitArea == HitArea.ScaleTopRight)
                                        {
                                            anchor = handlePoints[2];
                                            startPoint = handlePoints[4];
                                        }
                                        else if (this.hitArea == HitArea.ScaleBottomLeft)
                                        {
                                            anchor = handlePoints[4];
                                            startPoint = handlePoints[2];
                                        }
                                        else if (this.hitArea == HitArea.ScaleBottomRight)
                                        {
                                            anchor = handlePoints[0];
                                            startPoint = handlePoints[6];
                                        }
                                        else if (this.hitArea == HitArea.ScaleMiddleLeft)
                                        {
                                            anchor = handlePoints[5];
                                            startPoint = handlePoints[1];
                                            scaleVertical = false;
                                        }
                                        else if (this.hitArea == HitArea.ScaleMiddleRight)
                                        {
                                            anchor = handlePoints[1];
                                            startPoint = handlePoints[5];
                                            scaleVertical = false;
                                        }
                                        else if (this.hitArea == HitArea.ScaleTopMiddle)
                                        {
                                            anchor = handlePoints[7];
                                            startPoint = handlePoints[3];
                                            scaleHorizontal = false;
                                        }
                                        else if (this.hitArea == HitArea.ScaleBottomMiddle)
                                        {
                                            anchor = handlePoints[3];
                                            startPoint = handlePoints[7];
                                            scaleHorizontal = false;
                                        }

                                        // Factor is (pointer − anchor) / (handle − anchor) per
                                        // axis. Example: box x 0..100, dragging the middle-right
                                        // handle: anchor x 0, start x 100, pointer at x 150 gives
                                        // factorX 1.5. Crossing the anchor gives a negative
                                        // factor, which mirrors the shape.
                                        bool scaled = false;
                                        factorX = (factorY = 1F);
                                        bool horizontalEdge = (this.hitArea == HitArea.ScaleMiddleLeft) || (this.hitArea == HitArea.ScaleMiddleRight);
                                        bool verticalEdge = (this.hitArea == HitArea.ScaleTopMiddle) || (this.hitArea == HitArea.ScaleBottomMiddle);
                                        // Edge handles scale one axis only. Each branch requires a
                                        // non-zero start distance and a pointer off the anchor
                                        // line so the ratio is defined and non-zero.
                                        if (horizontalEdge && (startPoint.X - anchor.X != 0F) && (currentPoint.X != anchor.X))
                                        {
                                            scaled = true;
                                            factorX = (currentPoint.X - anchor.X) / (startPoint.X - anchor.X);
                                            factorY = 1F;
                                        }
                                        else if (verticalEdge && (startPoint.Y - anchor.Y != 0F) && (currentPoint.Y != anchor.Y))
                                        {
                                            scaled = true;
                                            factorY = (currentPoint.Y - anchor.Y) / (startPoint.Y - anchor.Y);
                                            factorX = 1F;
                                        }
                                        else if (((startPoint.X != anchor.X) && (startPoint.Y != anchor.Y)) && ((currentPoint.X != anchor.X) && (currentPoint.Y != anchor.Y)))
                                        {
                                            scaled = true;
                                            factorX = (currentPoint.X - anchor.X) / (startPoint.X - anchor.X);
                                            factorY = (currentPoint.Y - anchor.Y) / (startPoint.Y - anchor.Y);
                                            // Shift keeps proportions by using the smaller factor
                                            // for both axes and remembers which axis it came from
                                            // for snapping. Example: factorX 1.2 and factorY 1.5
                                            // give 1.2 for both, with preferHorizontal true.
                                            if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                                            {
                                                preferHorizontal = new bool?(factorX < factorY);
                                                factorX = factorY = Math.Min(factorX, factorY);
                                            }
                                        }

                                        // Factors are rounded to two decimals, so 1.234 becomes
                                        // 1.23.
                                        factorX = (float)Math.Round((double)factorX, 2);
                                        factorY = (float)Math.Round((double)factorY, 2);
                                        // When no branch applied, for instance the pointer sits
                                        // exactly on the anchor line, transformMatrix keeps
                                        // whatever it held from the previous move.
                                        if (scaled)
                                        {
                                            // Translate, scale, translate back makes the anchor
                                            // the fixed point of the scale.
                                            this.transformMatrix.Reset();
                                            this.transformMatrix.Translate(anchor.X, anchor.Y);
                                            this.transformMatrix.Scale(factorX, factorY);
                                            this.transformMatrix.Translate(-anchor.X, -anchor.Y);
                                        }

                                        break;
                                    }
                                    case HitArea.SkewXTop:
                                    case HitArea.SkewXBottom:
                                    case HitArea.SkewYLeft:
                                    case HitArea.SkewYRight:
                                        // Shear factor is pointer travel divided by the box size
                                        // across the sheared direction: horizontal travel over the
                                        // height (bottom − top) and vertical travel over the width
                                        // (right − left). For a 50-unit-tall box, dragging a
                                        // horizontal-skew handle 25 units gives 0.5. The top and
                                        // left handles negate their factor, and the other axis is
                                        // zeroed.
                                        factorX = (currentPoint.X - startPoint.X) / (handlePoints[6].Y - handlePoints[4].Y);
                                        factorY = (currentPoint.Y - startPoint.Y) / (handlePoints[6].X - handlePoints[2].X);
                                        if ((this.hitArea == HitArea.SkewXTop) || (this.hitArea == HitArea.SkewXBottom))
                                        {
                                            factorY = 0F;
                                            if (this.hitArea == HitArea.SkewXTop)
                                            {
                                                factorX = -factorX;
                                            }
                                        }
                                        else if ((this.hitArea == HitArea.SkewYLeft) || (this.hitArea == HitArea.SkewYRight))
                                        {
                                            if (this.hitArea == HitArea.SkewYLeft)
                                            {
                                                factorY = -factorY;
                                            }

                                            factorX = 0F;
                                        }

                                        // Clamps each shear factor to magnitude 3 while keeping
                                        // its sign, so 4.2 becomes 3 and −5 becomes −3; zero stays
                                        // zero.
                                        factorX = (factorX == 0F) ? 0F : ((factorX / Math.Abs(factorX)) * Math.Min(Math.Abs(factorX), 3F));
                                        factorY = (factorY == 0F) ? 0F : ((factorY / Math.Abs(factorY)) * Math.Min(Math.Abs(factorY), 3F));
                                        this.transformMatrix.Reset();
                                        this.transformMatrix.Translate(anchor.X, anchor.Y);
                                        this.transformMatrix.Shear(factorX, factorY);
                                        this.transformMatrix.Translate(-anchor.X, -anchor.Y);
                                        break;

                                    case HitArea.Rotate:
                                    {
                                        float angle = 0F;
                                        // Angle between the press and current pointer as seen from
                                        // the anchor, converted from radians to degrees. A quarter
                                        // turn gives 90.
                                        float startAngle = (float)Math.Atan2(startPoint.Y - anchor.Y, startPoint.X - anchor.X);
                                        float currentAngle = (float)Math.Atan2(currentPoint.Y - anchor.Y, currentPoint.X - anchor.X);
                                        angle = ((float)((currentAngle - startAngle) / Math.PI)) * 180F;

                                        if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) && (angle != 0F))
                                        {
                                            // Shift snaps the magnitude to a multiple of 45 and
                                            // keeps the sign. For example, 30 becomes (30 + 23) /
                                            // 45 = 1, so 45; 20 gives 0; 67 gives 90; −30 gives
                                            // −45.
                                            angle = (angle / Math.Abs(angle)) * ((int)(Math.Abs(angle) + 23F) / 45 * 45);
                                        }

                                        this.rotationAngle = angle;
                                        this.transformMatrix.Reset();
                                        this.transformMatrix.RotateAt(angle, anchor);
                                        break;
                                    }
                                }

                                // Rotation is in client space, so it is appended after the view
                                // matrix. The other transforms are in content space and are
                                // prepended before the view.
                                if (this.hitArea == HitArea.Rotate)
                                {
                                    viewMatrix.Multiply(this.transformMatrix, MatrixOrder.Append);
                                }
                                else
                                {
                                    viewMatrix.Multiply(this.transformMatrix);
                                }

                                // The preview is the selection content plus, optionally, its
                                // bounding rectangle, both pushed through the combined view and
                                // transform matrix.
                                this.primaryPath.AddPath(this.canvas.GetContentPath(), false);
                                if (this.canvas.ShowSelectedBounds)
                                {
                                    this.primaryPath.StartFigure();
                                    this.primaryPath.AddRectangle(bounds);
                                }

                                this.primaryPath.Transform(viewMatrix);
                                // The anchor is mapped to client coordinates so snapping below can
                                // compare it with pointer positions.
                                PointF[] anchorPoints = new PointF[] {anchor};
                                viewMatrix.TransformPoints(anchorPoints);
                                anchor = anchorPoints[0];
                            }

                            RectangleF transformedBounds = RectangleF.Empty;
                            // Works on a copy of the content path in client coordinates after the
                            // transform, so snapping sees the shape where the preview shows it.
                            using (GraphicsPath snapPath = this.canvas.GetContentPath().Clone() as GraphicsPath)
                            {
                                snapPath.Transform(viewMatrix);
                                transformedBounds = snapPath.GetBounds();
                                if (this.canvas.GetDocument().GetSelection().Count > 0)
                                {
                                    // Snapping is skipped for a selection with no extent in either
                                    // direction.
                                    if ((transformedBounds.Width > 0F) || (transformedBounds.Height > 0F))
                                    {
                                        if (e is ScaledMouseEventArgs)
                                        {
                                            ((ScaledMouseEventArgs)e).Normalize();
                                        }

                                        ShapeToolBase.SnapResult[] snaps = null;
                                        using (Matrix snapMatrix = new Matrix())
                                        {
                                            // Only translate and the eight scale handles snap;
                                            // skew and rotate fall through the default branch
                                            // without snapping.
                                            switch (this.hitArea)
                                            {
                                                default:
                                                    if (this.hitArea != HitArea.Translate)
                                                    {
                                                        break;
                                                    }

                                                    // Each snap result moves the translation along its
                                                    // axis by the reported distance; several results add
                                                    // up in snapMatrix.
                                                    snaps = this.ComputeSnapsCore(this.dashedPath, snapPath, snapSides, this.canvas.GetDocument().GetSelection().ToArray(), this.canvas.GetDocument().GetSelection().Count == 1, true, true);
                                                    if (snaps != null)
                                                    {
                                                        foreach (ShapeToolBase.SnapResult snap in snaps)
                                                        {
                                                            if (snap.IsHorizontal)
                                                            {
                                                                snapMatrix.Translate(snap.Distance, 0F, MatrixOrder.Append);
                                                            }
                                                            else
                                                            {
                                                                snapMatrix.Translate(0F, snap.Distance, MatrixOrder.Append);
                                                            }
                                                        }
                                                    }

                                                    break;

                                                case HitArea.ScaleTopLeft:
                                                case HitArea.ScaleTopMiddle:
                                                case HitArea.ScaleTopRight:
                                                case HitArea.ScaleMiddleLeft:
                                                case HitArea.ScaleMiddleRight:
                                                case HitArea.ScaleBottomLeft:
                                                case HitArea.ScaleBottomMiddle:
                                                case HitArea.ScaleBottomRight:
                                                {
                                                    snapSides = default(ShapeToolBase.SnapSides);
                                                    // Horizontal sides snap when the drag scales
                                                    // horizontally and Shift set no preference, or when
                                                    // Shift chose the horizontal factor; the vertical
                                                    // block below follows the same rule. The pointer's
                                                    // side of the anchor decides whether the right or
                                                    // left edge is the one that snaps.
                                                    if ((scaleHorizontal && !preferHorizontal.HasValue) || (preferHorizontal.HasValue && preferHorizontal.Value))
                                                    {
                                                        snapSides |= ShapeToolBase.SnapSides.HorizontalCenter;
                                                        if (e.X > anchor.X)
                                                        {
                                                            snapSides |= ShapeToolBase.SnapSides.Right;
                                                        }
                                                        else
                                                        {
                                                            snapSides |= ShapeToolBase.SnapSides.Left;
                                                        }
                                                    }

                                                    if ((scaleVertical && !preferHorizontal.HasValue) || (preferHorizontal.HasValue && !preferHorizontal.Value))
                                                    {
                                                        snapSides |= ShapeToolBase.SnapSides.VerticalCenter;
                                                        if (e.Y > anchor.Y)
                                                        {
                                                            snapSides |= ShapeToolBase.SnapSides.Bottom;
                                                        }
                                                        else
                                                        {
                                                            snapSides |= ShapeToolBase.SnapSides.Top;
                                                        }
                                                    }

                                                    snaps = this.ComputeSnapsCore(this.dashedPath, snapPath, snapSides, this.canvas.GetDocument().GetSelection().ToArray(), this.canvas.GetDocument().GetSelection().Count == 1, true, true);
                                                    // The snap scale is built about the client-space
                                                    // anchor: shift the anchor to the origin, apply the
                                                    // scales, then shift back.
                                                    snapMatrix.Translate(-anchor.X, -anchor.Y);
                                                    if (snaps != null)
                                                    {
                                                        foreach (ShapeToolBase.SnapResult snap in snaps)
                                                        {
                                                            float snapScaleX = 1F;
                                                            float snapScaleY = 1F;
                                                            // Converts a snap position into a scale of the
                                                            // transformed bounds. For a right-edge snap, new
                                                            // width is position − left; for a left-edge snap,
                                                            // right − position; for a center snap, twice the
                                                            // distance to the anchor. Example: left 100, width
                                                            // 200, right edge snapping at 320 gives width 220
                                                            // and scale 1.1.
                                                            if (snap.IsHorizontal && (transformedBounds.Width > 0F))
                                                            {
                                                                float position = snap.Position;
                                                                float newWidth = position - transformedBounds.Left;
                                                                if (snap.Side == ShapeToolBase.SnapSides.Left)
                                                                {
                                                                    newWidth = transformedBounds.Right - position;
                                                                }
                                                                else if (snap.Side == ShapeToolBase.SnapSides.HorizontalCenter)
                                                                {
                                                                    newWidth = 2F * Math.Abs(position - anchor.X);
                                                                }

                                                                snapScaleX = newWidth / transformedBounds.Width;
                                                            }
                                                            else if (transformedBounds.Height > 0F)
                                                            {
                                                                float position = snap.Position;
                                                                float newHeight = position - transformedBounds.Top;
                                                                if (snap.Side == ShapeToolBase.SnapSides.Top)
                                                                {
                                                                    newHeight = transformedBounds.Bottom - position;
                                                                }
                                                                else if (snap.Side == ShapeToolBase.SnapSides.VerticalCenter)
                                                                {
                                                                    newHeight = 2F * Math.Abs(position - anchor.Y);
                                                                }

                                                                snapScaleY = newHeight / transformedBounds.Height;
                                                            }

                                                            // Tested with equality, so only Shift alone, not
                                                            // Shift with other modifiers, keeps proportions
                                                            // during snapping. The proportional scale copies the
                                                            // axis Shift preferred; without a preference the
                                                            // snap is dropped.
                                                            if (Control.ModifierKeys == Keys.Shift)
                                                            {
                                                                if (!preferHorizontal.HasValue)
                                                                {
                                                                    snapScaleX = snapScaleY = 1F;
                                                                }
                                                                else if (preferHorizontal.Value)
                                                                {
                                                                    snapScaleY = snapScaleX;
                                                                }
                                                                else
                                                                {
                                                                    snapScaleX = snapScaleY;
                                                                }
                                                            }

                                                            snapMatrix.Scale(snapScaleX, snapScaleY, MatrixOrder.Append);
                                                        }
                                                    }

                                                    snapMatrix.Translate(anchor.X, anchor.Y, MatrixOrder.Append);
                                                    break;
                                                }
                                            }

                                            // The preview paths are moved by the snap adjustment
                                            // so the drawn outline matches the snapped result.
                                            this.primaryPath.Transform(snapMatrix);
                                            this.fillPath.Transform(snapMatrix);
                                            // When a snap applied, the total client-space
                                            // transform is recomputed as transform, view, snap and
                                            // inverse view. transformMatrix stays in content space
                                            // and OnMouseUp applies exactly the snapped result.
                                            // Rotate never reaches this point, so its client-space
                                            // convention is not affected.
                                            if (!snapMatrix.IsIdentity)
                                            {
                                                viewMatrix.Multiply(snapMatrix, MatrixOrder.Append);
                                                snapMatrix.Reset();
                                                snapMatrix.Multiply(this.canvas.GetViewMatrix());
                                                snapMatrix.Invert();
                                                this.transformMatrix = viewMatrix.Clone();
                                                this.transformMatrix.Multiply(snapMatrix, MatrixOrder.Append);
                                            }
                                        }
                                    }
                                }
                            }

                            viewMatrix.Dispose();
                            viewMatrix = null;
                            this.InvalidatePath(this.primaryPath);
                            this.InvalidatePath(this.fillPath);
                            this.InvalidatePath(this.dashedPath);
                            return;
                        }

                        // With no handle requested, the drag draws a rubber-band rectangle in
                        // client coordinates between the press and the pointer, normalized so any
                        // drag direction gives a positive width and height.
                        if (this.requestedHitArea == HitArea.None)
                        {
                            this.InvalidatePath(this.primaryPath);
                            this.primaryPath.Reset();
                            float left = Math.Min((float)e.X, this.mouseDownPoint.X);
                            float right = Math.Max((float)e.X, this.mouseDownPoint.X);
                            float top = Math.Min((float)e.Y, this.mouseDownPoint.Y);
                            float bottom = Math.Max((float)e.Y, this.mouseDownPoint.Y);
                            RectangleF rect = new RectangleF(left, top, right - left, bottom - top);
                            this.primaryPath.AddRectangle(rect);
                            this.InvalidatePath(this.primaryPath);
                        }
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Finishes whatever the drag started: adds or moves a guide, sets the rotation center,
        /// commits a transform to every selected element, or selects elements inside the rubber
        /// band. The finally block resets all drag state, even after an exception, which is
        /// reported through the document's error event.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnMouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                if (!this.CheckCursorTarget())
                {
                    return;
                }

                // Both buttons reach the commit logic, but isDragging is only set by a left press,
                // so a right release normally falls straight through to the reset.
                if ((e.Button == MouseButtons.Left) || (e.Button == MouseButtons.Right))
                {
                    if (this.isDragging)
                    {
                        if (this.dragMode != DragMode.None)
                        {
                            base.OnMouseUp(sender, e);
                        }
                        else if (this.isCreatingGuide && this.isDragging)
                        {
                            this.InvalidatePath(this.primaryPath);
                            this.InvalidatePath(this.fillPath);
                            // A new guide is kept only if released inside the canvas past the
                            // ruler, and a guide already at that view coordinate is not added
                            // twice. With RulerSize 20, a horizontal guide released at client y 15
                            // is discarded.
                            if (this.createHorizontalGuide && (e.Y > this.canvas.RulerSize) && (e.Y <= this.canvas.Height))
                            {
                                Point viewPoint = this.canvas.PointClientToView(new Point(e.X, e.Y));
                                if (this.canvas.HorizontalGuides.IndexOf(viewPoint.Y) < 0)
                                {
                                    this.canvas.HorizontalGuides.Add(viewPoint.Y);
                                }
                            }

                            if (this.createVerticalGuide && (e.X >= this.canvas.RulerSize) && (e.X <= this.canvas.Width))
                            {
                                Point viewPoint = this.canvas.PointClientToView(new Point(e.X, e.Y));
                                if (this.canvas.VerticalGuides.IndexOf(viewPoint.X) < 0)
                                {
                                    this.canvas.VerticalGuides.Add(viewPoint.X);
                                }
                            }
                        }
                        else if ((this.verticalGuideIndex >= 0) || (this.horizontalGuideIndex >= 0))
                        {
                            PointF clientPoint;
                            this.InvalidatePath(this.primaryPath);
                            this.InvalidatePath(this.fillPath);
                            Point viewPoint = this.canvas.PointClientToView(new Point(e.X, e.Y));
                            // The 2-pixel strip at the old guide position is invalidated to erase
                            // it. Dropping the guide outside the control removes it; otherwise it
                            // moves to the view coordinate of the release.
                            if (this.horizontalGuideIndex >= 0)
                            {
                                int y = (int)this.canvas.HorizontalGuides[this.horizontalGuideIndex];
                                clientPoint = this.canvas.PointViewToClient(new PointF(0F, (float)y));
                                this.canvas.Invalidate(new Rectangle(0, ((int)clientPoint.Y) - 1, this.canvas.Width, 2));
                                if ((e.Y < 0) || (e.Y > this.canvas.Height))
                                {
                                    this.canvas.HorizontalGuides.RemoveAt(this.horizontalGuideIndex);
                                }
                                else
                                {
                                    this.canvas.HorizontalGuides[this.horizontalGuideIndex] = viewPoint.Y;
                                }
                            }
                            else if (this.verticalGuideIndex >= 0)
                            {
                                int x = (int)this.canvas.VerticalGuides[this.verticalGuideIndex];
                                clientPoint = this.canvas.PointViewToClient(new PointF((float)x, 0F));
                                this.canvas.Invalidate(new Rectangle(((int)clientPoint.X) - 1, 0, 2, this.canvas.Height));
                                if ((e.X < 0) || (e.X > this.canvas.Width))
                                {
                                    this.canvas.VerticalGuides.RemoveAt(this.verticalGuideIndex);
                                }
                                else
                                {
                                    this.canvas.VerticalGuides[this.verticalGuideIndex] = viewPoint.X;
                                }
                            }
                        }
                        else if (this.hitArea == HitArea.CenterPoint)
                        {
                            // Same exclusion as the preview: a lone connection has no movable
                            // rotation center.
                            if ((this.canvas.GetDocument().GetSelection().Count == 1) && (this.canvas.GetDocument().GetSelection()[0] is SVGConnectionElement))
                            {
                                return;
                            }

                            this.InvalidatePath(this.fillPath);
                            PointF oldCenter = this.canvas.AnchorPoint;
                            // Invalidates a 14×14 area around the old center and a 10×10 area
                            // around the new one so both marker positions repaint.
                            this.canvas.Invalidate(new Rectangle(((int)oldCenter.X) - 6, ((int)oldCenter.Y) - 6, 14, 14));
                            using (Matrix matrix = this.canvas.GetViewMatrix().Clone())
                            {
                                // The release point is mapped through the inverse view matrix into
                                // content coordinates; the Point array truncates it to whole units
                                // before it becomes the rotation center.
                                matrix.Invert();
                                Point[] points = new Point[] {new Point(e.X, e.Y)};
                                matrix.TransformPoints(points);
                                this.canvas.SetRotationCenter(points[0]);
                                this.canvas.Invalidate(new Rectangle(e.X - 5, e.Y - 5, 10, 10));
                                points = null;
                            }
                        }
                        else if (this.hitArea == HitArea.LabelPoint)
                        {
                            this.InvalidatePath(this.primaryPath);
                            if ((this.canvas.GetDocument().GetSelection().Count == 1) && (this.canvas.GetDocument().GetSelection()[0] is SVGTransformableElement))
                            {
                                SVGTransformableElement element = this.canvas.GetDocument().GetSelection()[0] as SVGTransformableElement;
                                PointF[] points = new PointF[] {new PointF((float)e.X, (float)e.Y)};
                                using (Matrix matrix = element.GetTransformMatrix().Clone())
                                {
                                    matrix.Invert();
                                    matrix.TransformPoints(points);
                                    bool recording = this.canvas.GetDocument().IsRecording();
                                    this.canvas.GetDocument().SetRecording(true);
                                    this.canvas.GetDocument().SetRecording(recording);
                                    // Commits any pending undo records from the label drag; the
                                    // position attributes were already written during the moves.
                                    this.canvas.GetDocument().CommitUndoRecords();
                                }
                            }
                        }
                        else if ((this.hitArea != HitArea.None) && ((this.hoverPath != null) && (this.isDragging && (e.Button == MouseButtons.Left))))
                        {
                            if ((this.canvas.GetDocument().GetSelection().Count == 1) && (this.canvas.GetDocument().GetSelection()[0] is SVGConnectionElement))
                            {
                                return;
                            }

                            this.InvalidatePath(this.primaryPath);
                            this.InvalidatePath(this.fillPath);
                            this.InvalidatePath(this.dashedPath);
                            TimeSpan sinceDown = DateTime.Now - this.mouseDownTime;
                            // A release within double-click time and distance of the press is
                            // treated as a click, so no transform is applied.
                            if ((sinceDown.TotalMilliseconds <= SystemInformation.DoubleClickTime) && ((Math.Abs(e.X - this.mouseDownPoint.X) < SystemInformation.DoubleClickSize.Width) && (Math.Abs(e.Y - this.mouseDownPoint.Y) < SystemInformation.DoubleClickSize.Height)))
                            {
                                return;
                            }

                            // A release exactly at the press point applies nothing and only
                            // refreshes the selection when refreshOnClick is set.
                            if ((e.X == this.mouseDownPoint.X) && (e.Y == this.mouseDownPoint.Y))
                            {
                                if (this.refreshOnClick)
                                {
                                    this.canvas.InvalidateSelection();
                                }

                                this.primaryPath.Reset();
                                return;
                            }

                            this.canvas.InvalidateSelection();
                            if (this.IsInsideGroupSelection())
                            {
                                this.HighlightParentGroup();
                            }

                            Matrix viewMatrix = this.canvas.GetViewMatrix().Clone();
                            SVGElementCollection selection = this.canvas.GetDocument().GetSelection();
                            this.canvas.GetDocument().GetActiveIndex();
                            SVGDocument document = this.canvas.GetDocument();
                            Matrix elementToView = new Matrix();
                            bool recording = document.IsRecording();
                            // Every selected path element, and every descendant with the looked-up
                            // tag name, receives the transform. Index −1 stands for the selected
                            // element itself before its descendants are visited.
                            for (int i = 0; i < selection.Count; i++)
                            {
                                SVGElement selected = selection[i];
                                if (!(selected is IPathProvider))
                                {
                                    continue;
                                }

                                // Recording is off while descendants are queried and switched on
                                // just before each attribute write, so only the transform changes
                                // reach the undo history.
                                document.SetRecording(false);
                                XmlNodeList nested = selected.GetElementsByTagName(StringTable.GetLiteral(2494));
                                for (int j = -1; j < nested.Count; j++)
                                {
                                    IPathProvider target = null;
                                    if (j == -1)
                                    {
                                        target = selected as IPathProvider;
                                    }
                                    else
                                    {
                                        target = nested[j] as IPathProvider;
                                    }

                                    if (target == null)
                                    {
                                        continue;
                                    }

                                    SVGTransformableElement transformable = (SVGTransformableElement)target;
                                    using (Matrix elementMatrix = this.canvas.GetElementMatrix(transformable))
                                    using (Matrix originalMatrix = elementMatrix.Clone())
                                    {
                                        // GetElementMatrix maps element coordinates to client
                                        // coordinates. elementToView equals V followed by E⁻¹, and
                                        // its inverse, E followed by V⁻¹, is the element's mapping
                                        // into content space. Chaining that, transformMatrix and
                                        // elementToView conjugates the content-space transform
                                        // into the element's own frame.
                                        elementToView = elementMatrix.Clone();
                                        elementToView.Invert();
                                        elementToView.Multiply(this.canvas.GetViewMatrix());
                                        elementMatrix.Reset();
                                        elementMatrix.Multiply(elementToView);
                                        elementMatrix.Invert();
                                        if (this.hitArea != HitArea.Rotate)
                                        {
                                            elementMatrix.Multiply(this.transformMatrix, MatrixOrder.Append);
                                            elementMatrix.Multiply(elementToView, MatrixOrder.Append);
                                        }
                                        else
                                        {
                                            // A rotation was built in client space, so it is
                                            // conjugated with the element-to-client matrix
                                            // instead: map to client, rotate, map back.
                                            elementMatrix.Reset();
                                            elementMatrix.Multiply(originalMatrix);
                                            elementMatrix.Invert();
                                            elementMatrix.Multiply(this.transformMatrix);
                                            elementMatrix.Multiply(originalMatrix);
                                        }

                                        // The local delta is prepended to the element's existing
                                        // transform, so it acts on the element's own geometry
                                        // before its current transform.
                                        Matrix finalMatrix = transformable.Transform.FinalMatrix.GetGDIMatrix();
                                        finalMatrix.Multiply(elementMatrix);
                                        document.SetRecording(true);
                                        this.ApplyMatrixToElement((SVGStyleable)target, finalMatrix);
                                        finalMatrix.Dispose();
                                        finalMatrix = null;
                                    }
                                }
                            }

                            // One commit after the loop groups the changes to all elements into a
                            // single undo step.
                            this.canvas.GetDocument().CommitUndoRecords();
                            bool isRotation = this.hitArea == HitArea.Rotate;
                            // The canvas applies the same transform to its own selection state,
                            // appended for client-space rotation and prepended for content-space
                            // transforms, matching how the matrix was built.
                            this.canvas.ApplyTransform(this.transformMatrix, isRotation ? MatrixOrder.Append : MatrixOrder.Prepend);
                            document.SetRecording(recording);
                            if (this.hitArea == HitArea.Rotate)
                            {
                                viewMatrix.Multiply(this.transformMatrix, MatrixOrder.Append);
                            }
                            else
                            {
                                viewMatrix.Multiply(this.transformMatrix);
                            }

                            // The click location becomes the canvas center point after the
                            // transform, in client coordinates.
                            PointF[] centerPoints = new PointF[] {this.canvas.CenterPoint};
                            viewMatrix.TransformPoints(centerPoints);
                            this.canvas.ClickLocation = Point.Round(centerPoints[0]);
                            centerPoints = null;
                            viewMatrix.Dispose();
                            viewMatrix = null;
                            elementToView.Dispose();
                            elementToView = null;
                            this.canvas.HasHitElement = true;
                            // Starts the 2 ms window in which OnMouseMove ignores hover moves.
                            this.lastTransformTime = DateTime.Now;
                            if (this.IsInsideGroupSelection())
                            {
                                this.HighlightParentGroup();
                            }
                        }
                        else if (this.requestedHitArea == HitArea.None)
                        {
                            this.InvalidatePath(this.primaryPath);
                            // Rubber-band selection compares client-space bounds. Only direct
                            // children of the root are tested, so elements inside groups are never
                            // picked individually.
                            PointF current = new Point(e.X, e.Y);
                            PointF start = this.mouseDownPoint;
                            float left = Math.Min(current.X, start.X);
                            float right = Math.Max(current.X, start.X);
                            float top = Math.Min(current.Y, start.Y);
                            float bottom = Math.Max(current.Y, start.Y);
                            RectangleF selectionRect = new RectangleF(left, top, right - left, bottom - top);
                            SVGElement root = this.canvas.GetDocument().GetRootElement();
                            if (root is ContainerElement)
                            {
                                SVGElementCollection children = ((ContainerElement)root).ChildElements;
                                SVGElementCollection found = new SVGElementCollection();
                                this.canvas.GetDocument().GetSelection();
                                using (GraphicsPath path = new GraphicsPath())
                                {
                                    for (int k = 0; k < children.Count; k++)
                                    {
                                        IPathProvider child = children[k] as IPathProvider;
                                        // Locked elements and paths with fewer than two points are
                                        // skipped. A child is taken only when its flattened,
                                        // client-space bounds lie wholly inside the rectangle;
                                        // partial overlap does not count.
                                        if ((child != null) && ((child.GPath != null) && (child.GPath.PointCount >= 2)))
                                        {
                                            SVGStyleable styleable = child as SVGStyleable;
                                            if ((styleable.GetElementLink() & LinkTarget.Locked) != LinkTarget.Locked)
                                            {
                                                path.Reset();
                                                path.AddPath(child.GPath, false);
                                                path.Flatten();
                                                path.Transform(this.canvas.GetElementMatrix((SVGTransformableElement)child));
                                                RectangleF childBounds = path.GetBounds();
                                                if (selectionRect.Contains(childBounds))
                                                {
                                                    found.Add((SVGElement)child);
                                                }
                                            }
                                        }
                                    }
                                }

                                // An empty result clears the selection, so a rubber band over
                                // empty space deselects everything.
                                if (found.Count > 0)
                                {
                                    this.canvas.GetDocument().SetSelectionFromCollection(found);
                                }
                                else
                                {
                                    this.canvas.GetDocument().SetSelectionFromCollection(null);
                                }

                                this.canvas.HasHitElement = true;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                this.canvas.GetDocument().OnLoadError(new ObjectsEventArgs(new object[] {exception.Message, exception.StackTrace}, ErrorSeverity.Error));
            }
            finally
            {
                // Runs after every release, including early returns and exceptions, so the next
                // press starts with no guide, handle or preview left over.
                this.isDragging = false;
                this.fillEnabled = true;
                this.isCreatingGuide = false;
                this.createHorizontalGuide = false;
                this.createVerticalGuide = false;
                this.verticalGuideIndex = this.horizontalGuideIndex = -1;
                this.primaryPath.Reset();
                this.sourceElement = null;
                this.targetElement = null;
                this.fillPath.Reset();
                this.dashedPath.Reset();
                this.handleIndex = -1;
                this.canvas.SetContentVisible(true);
                // After a left release hitArea is kept, so the handle stays active until the next
                // hover pass recomputes it.
                if (e.Button != MouseButtons.Left)
                {
                    this.hitArea = HitArea.None;
                }
            }

            this.SyncColors();
        }


        /// <summary>
        /// After the base painting, frames the parent group of a lone nested selection with the
        /// dashed group pen. The rectangle is the group's path bounds grown by HandleSize2, mapped
        /// through the group's own transform and then the view transform. highlightedGroup is
        /// updated here as well, so a later selection change knows which area to erase.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPaint(object sender, PaintEventArgs e)
        {
            base.OnPaint(sender, e);
            if (this.IsInsideGroupSelection())
            {
                SVGGElement group = this.canvas.Selection[0].ParentElement as SVGGElement;
                IPathProvider provider = group;
                this.highlightedGroup = group;
                if ((group != null) && (provider != null))
                {
                    e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
                    RectangleF bounds = provider.GPath.GetBounds();
                    using (GraphicsPath path = new GraphicsPath())
                    {
                        bounds.Inflate(VectorControl.HandleSize2);
                        path.AddRectangle(bounds);
                        path.Transform(group.GetTransformMatrix());
                        path.Transform(this.canvas.GetViewTransform());
                        e.Graphics.DrawPath(this.groupPen, path);
                    }
                }
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnToolEvent(object sender, ElementValueEventArgs e)
        {
        }


        /// <summary>
        /// Delegates to the canvas hit test and discards the index it returns through the ref
        /// argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private HitArea HitTestPoint(Point point)
        {
            int index = 0;
            return this.canvas.HitTest(point, ref index);
        }


        /// <summary>
        /// Opens the editing operator for the element under a double-click. Groups are drilled
        /// through level by level until an element drawn by SvgPathRenderer is reached. For such an
        /// element a text block, either the element itself or a child under the pointer, is
        /// preferred. Drilling stops at the first element that is neither such an element nor a
        /// group.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCanvasDoubleClick(object sender, EventArgs e)
        {
            Point viewPoint = this.canvas.PointClientToView(this.canvas.PointToClient(Control.MousePosition));
            SVGTransformableElement element = this.FindElementAt(viewPoint) as SVGTransformableElement;
            SVGTextBlockElement textBlock = null;
            while ((textBlock == null) && (element != null))
            {
                if (element.SVGRenderer is SvgPathRenderer)
                {
                    textBlock = element as SVGTextBlockElement;
                    if (textBlock == null)
                    {
                        textBlock = this.FindChildElementAt(viewPoint, element) as SVGTextBlockElement;
                    }

                    if (textBlock != null)
                    {
                        this.canvas.CreateOperatorForElement(textBlock, new PointF?(viewPoint));
                    }
                    else
                    {
                        this.canvas.CreateOperatorForElement(element, new PointF?(viewPoint));
                    }

                    return;
                }

                if (element is SVGGElement)
                {
                    element = this.FindChildElementAt(viewPoint, element) as SVGTransformableElement;
                }
                else
                {
                    break;
                }
            }
        }


        /// <summary>
        /// Writes the six matrix values as the element's transform attribute. The string is formed
        /// from table literals and each value in invariant culture, so 1.5 is written as "1.5" in
        /// every locale. Connection elements are transformed through their own method instead of
        /// getting an attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyMatrixToElement(SVGStyleable element, Matrix matrix)
        {
            if (!(element is SVGConnectionElement))
            {
                string value = StringTable.GetLiteral(19516) + matrix.Elements[0].ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(72) + matrix.Elements[1].ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(72) + matrix.Elements[2].ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(72) + matrix.Elements[3].ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(72) + matrix.Elements[4].ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(72) + matrix.Elements[5].ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(762);
                element.SetAttributeValue(StringTable.GetLiteral(1522), value.Trim());
            }
            else
            {
                ((SVGConnectionElement)element).TransformConnection(matrix);
            }
        }


        /// <summary>
        /// Moves the endpoints of every descendant connection with the given matrix. The query runs
        /// with recording switched off and the previous recording state restored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TransformConnections(SVGStyleable element, Matrix matrix)
        {
            bool recording = element.OwnerDocument.IsRecording();
            element.OwnerDocument.SetRecording(false);
            XmlNodeList list = element.GetElementsByTagName(StringTable.GetLiteral(2494));
            element.OwnerDocument.SetRecording(recording);
            foreach (SVGConnectionElement connection in list)
            {
                connection.TransformEndpoints(matrix);
            }
        }


        /// <summary>
        /// True for the eight scale handles only.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsScaleArea(HitArea area)
        {
            switch (area)
            {
                case HitArea.ScaleTopLeft:
                case HitArea.ScaleTopMiddle:
                case HitArea.ScaleTopRight:
                case HitArea.ScaleMiddleLeft:
                case HitArea.ScaleMiddleRight:
                case HitArea.ScaleBottomLeft:
                case HitArea.ScaleBottomMiddle:
                case HitArea.ScaleBottomRight:
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Connections are offered only while the active handle is a translation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool CanConnect()
        {
            return this.hitArea == HitArea.Translate;
        }


        /// <summary>
        /// Two click behaviors. Shift-click during a translate removes the topmost selected element
        /// under the pointer. A plain click on a lone selected group that was already selected
        /// before the press narrows the selection to the child under the pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCanvasClick(object sender, EventArgs e)
        {
            if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) && (this.canToggleSelection && (this.requestedHitArea == HitArea.Translate)))
            {
                SVGElementCollection selection = this.canvas.GetDocument().GetSelection();
                Point clickPoint = this.canvas.PointToClient(Control.MousePosition);
                float width = this.canvas.CenterPen.Width;
                // The shared center pen is widened for outline hit tests and restored before each
                // exit. Per element the width becomes the element's stroke width plus 2, so a
                // 1-unit stroke is caught within a 3-unit band.
                this.canvas.CenterPen.Width = 5F;
                this.canvas.CenterPen.Alignment = PenAlignment.Center;
                // Iterates from last to first so the most recently added selection entry is tested
                // first, and only that one is removed.
                for (int i = selection.Count - 1; i >= 0; i--)
                {
                    IPathProvider provider = selection[i] as IPathProvider;
                    if (provider == null)
                    {
                        continue;
                    }

                    using (GraphicsPath path = provider.GPath.Clone() as GraphicsPath)
                    {
                        path.Transform(this.canvas.GetElementMatrix(provider as SVGTransformableElement));
                        Pen pen = this.canvas.CenterPen;
                        SVGNumber strokeWidth = (provider as SVGStyleable).GetPresentationValues().Width;
                        pen.Width = strokeWidth.Value + 2F;
                        if (path.IsVisible(clickPoint) || path.IsOutlineVisible(clickPoint, this.canvas.CenterPen))
                        {
                            selection.Remove((SVGElement)provider);
                            this.canvas.CenterPen.Width = width;
                            return;
                        }
                    }
                }

                this.canvas.CenterPen.Width = width;
            }
            else if ((this.canToggleSelection && (this.canvas.GetDocument().GetSelection().Count == 1)) && (this.canvas.GetDocument().GetSelection()[0] is SVGGElement))
            {
                Point viewPoint = this.canvas.PointClientToView(this.canvas.PointToClient(Control.MousePosition));
                SVGGElement group = this.canvas.GetDocument().GetSelection()[0] as SVGGElement;
                using (GraphicsPath path = new GraphicsPath())
                {
                    // Tests children in document order with view-space coordinates and each
                    // child's own transform; the first child whose fill or outline contains the
                    // point becomes the selection. Children with one point or fewer are skipped.
                    foreach (SVGElement child in group.ChildElements)
                    {
                        SVGTransformableElement transformable = child as SVGTransformableElement;
                        IPathProvider provider = child as IPathProvider;
                        if ((transformable == null) || (provider == null) || (provider.GPath.PointCount <= 1))
                        {
                            continue;
                        }

                        path.Reset();
                        path.AddPath(provider.GPath, false);
                        path.Transform(transformable.GetTransformMatrix());
                        if (path.IsVisible(viewPoint) || path.IsOutlineVisible(viewPoint, this.canvas.CenterPen))
                        {
                            this.canvas.GetDocument().SetSelection(transformable);
                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Keeps the group frame in step with the selection: it is redrawn when the new selection
        /// sits inside a group, and the old frame area is invalidated once the selection leaves it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSelectionChanged(object sender, ElementsEventArgs e)
        {
            if (this.IsInsideGroupSelection())
            {
                this.HighlightParentGroup();
            }
            else if (this.highlightedGroup != null)
            {
                this.InvalidateGroupBounds(this.highlightedGroup);
                this.highlightedGroup = null;
            }
        }


        /// <summary>
        /// True when exactly one element is selected and its parent is not the document root. The
        /// parent is not required to be a group, so callers cast it with "as" and may get null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsInsideGroupSelection()
        {
            return (this.canvas.Selection.Count == 1) && (this.canvas.Selection[0].ParentElement != this.canvas.GetDocument().GetRootElement());
        }


        /// <summary>
        /// Invalidates the parent group's area so OnPaint draws its dashed frame, and records the
        /// group so the frame can be erased later.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HighlightParentGroup()
        {
            if (this.IsInsideGroupSelection())
            {
                SVGGElement group = this.canvas.Selection[0].ParentElement as SVGGElement;
                this.InvalidateGroupBounds(group);
                this.highlightedGroup = group;
            }
            else
            {
                this.highlightedGroup = null;
            }
        }


        /// <summary>
        /// Invalidates two areas: the bounds grown by HandleSize + 1 on every side, in the group's
        /// untransformed coordinates, and a 3-pixel-wide outline of those bounds mapped through the
        /// group's transform and the view transform. The second area covers the frame where OnPaint
        /// actually draws it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InvalidateGroupBounds(SVGGElement group)
        {
            IPathProvider provider = group;
            if ((group != null) && (provider != null))
            {
                RectangleF bounds = provider.GPath.GetBounds();
                using (GraphicsPath path = new GraphicsPath())
                {
                    using (Pen pen = new Pen(Color.Black, 3F))
                    {
                        pen.Alignment = PenAlignment.Center;
                        int handleSize = this.canvas.HandleSize;
                        bounds.Inflate(new SizeF((float)(handleSize + 1), (float)(handleSize + 1)));
                        this.canvas.Invalidate(Rectangle.Round(bounds));
                        path.AddRectangle(bounds);
                        path.Widen(pen);
                        using (Region region = new Region(path))
                        {
                            region.Transform(group.GetTransformMatrix());
                            region.Transform(this.canvas.GetViewTransform());
                            this.canvas.Invalidate(region);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Searches the document root's children for the element under a view-space point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SVGElement FindElementAt(PointF point)
        {
            return this.FindChildElementAt(point, null);
        }


        /// <summary>
        /// Candidates are the children of the given container, or of the root when none is given.
        /// Later children are tested first, so the topmost drawn element wins. A match that is a
        /// path provider but not transformable returns null and ends the search.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SVGElement FindChildElementAt(PointF point, SVGElement container)
        {
            SVGElement parent = this.canvas.GetDocument().GetRootElement();
            if (container != null)
            {
                parent = container;
            }

            SVGElementCollection candidates = new SVGElementCollection();
            if (parent is ContainerElement)
            {
                candidates.AddRange(((ContainerElement)parent).ChildElements);
            }

            // With a lone nested selection, the selected element's parent is replaced by its
            // children, inserted at the front of the list. Because the loop runs from the end,
            // every other candidate is tested before those children.
            if (this.IsInsideGroupSelection())
            {
                SVGTransformableElement item = this.canvas.Selection[0].ParentElement as SVGTransformableElement;
                ContainerElement itemContainer = item as ContainerElement;
                if (candidates.Contains(item))
                {
                    candidates.Remove(item);
                }

                if (itemContainer != null)
                {
                    candidates.InsertRange(0, itemContainer.ChildElements);
                }
            }

            for (int i = candidates.Count - 1; i >= 0; i--)
            {
                if ((candidates[i] is IPathProvider) && this.canvas.IsPointOnElement(candidates[i] as SVGStyleable, point))
                {
                    return candidates[i] as SVGTransformableElement;
                }
            }

            return null;
        }
    }
}
