/*
 * Implements a text-editing tool for a vector canvas. It creates a text block from a dragged
 * rectangle, then places a caret, selects ranges with the mouse or Shift+keys, types, cuts,
 * copies, pastes and records undo steps. OnMouseDown, OnMouseMove and OnMouseUp draw a rubber-band
 * rectangle while no text block is active, and hit-test character indices when one is. The caret
 * index lives in a ValueModel and the selected range in a TextSelection; their change events
 * invalidate the affected screen areas. A background thread flips caret visibility every 400 ms.
 * Edits are applied to the renderer at once and queued while the document is recording, then
 * FlushUndoActions commits them as one undo step; Dispose must run to stop the thread and unhook
 * the event handlers.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using CollapseCommands;
using ConnectionTools;
using Drawing;
using TextEditCommands;
using Editor.Commands.CaretUndo;
using EventArguments;
using ExpandCommands;
using ObservableModels;
using EldaLix.Forms;
using EldaLix.SVG;
using EldaLix.SVG.Document;
using EldaLix.SVG.DocumentStructure;
using EldaLix.SVG.Text;
using Resources2;
using SelectionCommands;
using SvgUndoRedo;
using TextRendering;

namespace SvgTextEditing2
{

    /// <summary>
    /// Its state is shared between the UI thread and the caret blink thread. When textBlock is
    /// null, a left drag creates a new block instead of editing text.
    /// </summary>
    internal class TextEditBehavior : ShapeToolBase
    {

        #region ... Fields ...

        /// <summary>
        /// 動作モード
        /// </summary>
        private Operator _operator;

        /// <summary>
        /// Only SetTransformTarget writes this and only GetTransformTarget reads it; nothing else
        /// here uses it.
        /// </summary>
        private SVGTransformableElement baseElement;

        /// <summary>
        /// Element under the pointer, recorded by OnMouseMove while no button is held. OnMouseDown
        /// compares it with textBlock to decide whether a click leaves the block. It is cleared on
        /// every mouse up and whenever SetTextBlock finds a valid block.
        /// </summary>
        private SVGTransformableElement selectionElement;

        /// <summary>
        /// 最後にマウスを押下した座標
        /// </summary>
        private PointF firstDownPoint;

        /// <summary>
        /// ドラッグ中の現在の座標
        /// </summary>
        private PointF dragEndPoint;

        /// <summary>
        /// 最後にマウスを押下した日時
        /// </summary>
        private DateTime mouseDownDateTime;

        /// <summary>
        /// カーソルを管理するテキストブロック
        /// </summary>
        private SVGTextBlockElement textBlock;

        /// <summary>
        /// カーソルの位置を管理するクラス
        /// </summary>
        private ValueModel cursor;

        /// <summary>
        /// カーソルの表示開始位置
        /// </summary>
        private PointF cursorBasePointInControl;

        /// <summary>
        /// カーソルの表示終了位置
        /// </summary>
        private PointF cursorBasePointInControlTail;

        /// <summary>
        /// カーソルを点滅表示させるためのスレッド
        /// </summary>
        private Thread cursorDrawThread;

        /// <summary>
        /// ショートカットキー登録用のテーブル
        /// </summary>
        private Hashtable ShortCutKeyTable;

        /// <summary>
        /// カーソルの表示状態を管理するフラグ
        /// </summary>
        private bool hideCursor;

        /// <summary>
        /// 上下キーで行を移動中かどうか
        /// </summary>
        private bool isVerticalMove;

        /// <summary>
        /// マウスを押下したときのインデックス
        /// </summary>
        private int pendingIndexOfMouseDown;

        /// <summary>
        /// 範囲選択状態を管理
        /// </summary>
        private TextSelection rangeMan;

        /// <summary>
        /// 方向キーやマウスからの移動を管理するフラグ
        /// </summary>
        private bool disableUpdateTextAndCursorPointInArrowKeyPress;

        /// <summary>
        /// 記録待ちの編集操作のリスト
        /// </summary>
        private ArrayList pendingAction;

        /// <summary>
        /// Set once by Dispose; the mouse handlers check it so events arriving after disposal do
        /// nothing.
        /// </summary>
        private bool isDisposed;

        #endregion
        #region コンストラクタ
        /// <summary>
        /// Operator.None is passed on, so SetTextBlock never triggers the transform-mode reset for
        /// this instance.
        /// </summary>
        public TextEditBehavior(VectorControl control)
            : this(control, Operator.None)//オペレーターの指定がない場合は使用できる機能全部を実行可
        {
        }

        /// <summary>
        /// Sets up the state every other member relies on. The blink thread is started before the
        /// caret's ValueChanged handler is attached, and the canvas content stays hidden until the
        /// next mouse up or Dispose makes it visible again.
        /// </summary>
        public TextEditBehavior(VectorControl control, Operator _operator)
            : base(control)
        {
            firstDownPoint = PointF.Empty;
            dragEndPoint = PointF.Empty;
            cursorBasePointInControl = PointF.Empty;
            cursorBasePointInControlTail = PointF.Empty;
            ShortCutKeyTable = new Hashtable();
            // -1 means no pending press index; OnMouseMove and OnMouseUp only build a range from
            // it when it is 0 or more.
            pendingIndexOfMouseDown = -1;
            rangeMan = new TextSelection();
            pendingAction = new ArrayList();

            // Both subscriptions are removed again in Dispose; adding one here without removing it
            // there would leave this tool reacting after it is gone.
            canvas.KeyPress += OnKeyPress;
            canvas.GetDocument().NodeRemoved += OnNodeRemoved;

            cursor = new ValueModel();
            // IsBackground keeps the endless blink loop from holding the process open; in the
            // shown code, only Dispose stops the thread.
            cursorDrawThread = new Thread(BlinkCursor);
            cursorDrawThread.IsBackground = true;
            cursorDrawThread.Start();
            cursor.ValueChanged += OnCaretChanged;
            rangeMan.SelectionChanged += OnSelectionChanged;

            // OnMouseUp and Dispose both set the content visible again.
            canvas.SetContentVisible(false);
            RegisterShortcutKeys();

            // Stored after the base setup; SetTextBlock reads it to decide whether losing the
            // block resets the canvas to the transform operator.
            this._operator = _operator;

        }

        /// <summary>
        /// Opens editing on a given block. When a view point is passed, it simulates a left press
        /// there so the caret lands on the matching character.
        /// </summary>
        public TextEditBehavior(VectorControl control, SVGTextBlockElement elementToBeSelected, Operator _operator, PointF? viewPoint)
            : this(control, _operator)
        {
            SetTextBlock(elementToBeSelected);
            if (viewPoint.HasValue)
            {
                // MouseEventArgs takes integer client coordinates, so the view point is converted
                // and rounded first.
                Point point = Point.Round(canvas.PointViewToClient(viewPoint.Value));
                MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0);
                // A null sender makes OnMouseDown skip the hover-based logic that could deselect
                // the block just set.
                this.OnMouseDown(null, e);
                // Cleared so the next mouse move does not extend a selection and the next mouse up
                // does not hit-test again for a drag that never happened.
                this.isDragging = false;
            }
        }

        #endregion
        #region マルチスレッド
        /// <summary>
        /// Tears down in a set order: base cleanup, the blink thread, caret visibility, then the
        /// event handlers, then the selection and visibility state on the canvas.
        /// </summary>
        public override void Dispose()
        {
            // A second call returns at once, so the thread is aborted and the handlers are removed
            // only once.
            if (isDisposed)
                return;

            base.Dispose();

            //スレッド開放
            cursorDrawThread.Abort();
            cursor.Visible = false;
            isDisposed = true;

            //イベント遮断
            cursor.ValueChanged -= OnCaretChanged;
            rangeMan.SelectionChanged -= OnSelectionChanged;
            if (textBlock != null)
            {
                // A block whose parent is not a group hands the document selection to that parent
                // element when editing ends.
                if (!(textBlock.ParentElement is SVGGElement))
                {
                    canvas.GetDocument().SetSelection(textBlock.ParentElement);
                    canvas.IsDetached = false;
                }
                // DrawTextBlockOutline paints only while the renderer is dirty, so this clears the
                // editing outline.
                textBlock.SVGRenderer.IsDirty = false;
            }
            canvas.SetContentVisible(true);
            canvas.IsDetached = false;
            // The document can be gone at this point, so the null check guards the unsubscribe.
            if (canvas.GetDocument() != null)
                canvas.GetDocument().NodeRemoved -= OnNodeRemoved;
            canvas.KeyPress -= OnKeyPress;
        }

        /// <summary>
        /// エレメント削除時にテキストブロックがドキュメントから外れた場合にリセットするためのデリゲート
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNodeRemoved(object sender, XmlNodeChangedEventArgs e)
        {
            // Any removal of an SVG element triggers the check, but only a block that has left the
            // document causes a reset. Reset switches the canvas to the transform operator and
            // then runs the base reset.
            if (e.Node is SVGElement && textBlock != null && !textBlock.IsInDocument())
            {
                Reset();
            }
        }

        /// <summary>
        /// テキストブロック当たり判定時のエレメントの参照を設定
        /// </summary>
        internal void SetTransformTarget(SVGTransformableElement element)
        {
            // Only stores the reference; no hit-testing in this class reads it.
            baseElement = element;
        }

        /// <summary>
        /// テキストブロック当たり判定時のエレメントの参照を取得
        /// </summary>
        internal SVGTransformableElement GetTransformTarget()
        {
            return baseElement;
        }

        /// <summary>
        /// 行列の変換処理
        /// </summary>
        private Matrix elementTransform
        {
            get
            {
                // While the owner document is updating, the text block's own element matrix is
                // used; otherwise the view transform. ToElementPoint inverts whichever one comes
                // back.
                if (textBlock != null && textBlock.OwnerDocument.IsUpdating())
                    return canvas.GetElementMatrix(textBlock);
                return canvas.GetViewTransform();
            }
        }

        /// <summary>
        /// テキストが有効であることを確認する
        /// </summary>
        /// <returns></returns>
        internal override bool IsSelectionOnly()
        {
            // The field is read once: the caret thread calls this while a click on the UI thread
            // can set the text block to null.
            SVGTextBlockElement block = textBlock;
            // Almost every editing path checks this first, so a block that has been detached from
            // its parent makes typing, painting and hit-testing do nothing.
            return (block != null && block.ParentNode != null);
        }


        /// <summary>
        /// テキストブロック
        /// </summary>
        internal SVGTextBlockElement GetTextBlock()
        {
            return textBlock;
        }

        /// <summary>
        /// テキストブロックを設定
        /// </summary>
        /// <param name="element"></param>
        internal void SetTextBlock(SVGTextBlockElement element)
        {
            // Nothing happens when the same block is set again, except the hover reset at the end.
            // The old block is deselected and its dirty flag cleared so its outline stops drawing.
            if (textBlock != element)
            {
                if (textBlock != null)
                {
                    textBlock.Selected = false;
                    textBlock.SVGRenderer.IsDirty = false;
                }

                textBlock = element;

                if (textBlock != null)
                {
                    //テキストブロックだけを選択状態にする
                    if (textBlock.OwnerDocument.GetSelection().Count > 1 || textBlock.OwnerDocument.GetSelection()[0] != textBlock)
                        textBlock.OwnerDocument.SetSelection(textBlock);
                    // Dirty marks the block whose outline and viewport DrawTextBlockOutline
                    // paints.
                    textBlock.SVGRenderer.IsDirty = true;
                }

                //変形モードでテキストブロックが外れたら操作をリセット
                if (textBlock == null && _operator == Operator.Transform)
                    ResetOperator();
                canvas.Invalidate();
            }
            // This runs even when the block did not change: once the block is valid, the stale
            // hover target is dropped so the next click is not read as leaving the block.
            if (this.IsSelectionOnly())
                selectionElement = null;
        }

        /// <summary>
        /// カーソル管理クラスを取得するメソッド
        /// </summary>
        internal ValueModel GetCaret()
        {
            return cursor;
        }

        /// <summary>
        /// 範囲選択管理クラスを取得するメソッド
        /// </summary>
        internal TextSelection GetSelection()
        {
            return rangeMan;
        }

        /// <summary>
        /// 描画メソッド
        /// </summary>
        protected override void OnPaint(object sender, PaintEventArgs e)
        {
            // The base paths are drawn outside the try. The outline, caret and selection are drawn
            // in that order so the selection highlight ends up on top; an exception from any of
            // those three is swallowed.
            DrawPaths(e);
            try
            {
                if (IsSelectionOnly())
                {
                    DrawTextBlockOutline(e.Graphics);   //テキストブロックをアウトライン表示する
                    DrawCaret(e.Graphics);   //カーソルを描画する
                    DrawSelection(e.Graphics);      //選択状態を描画する
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// テキストブロックのアウトラインを表示しているメソッド
        /// </summary>
        private void DrawTextBlockOutline(Graphics graphics)
        {

            // The outline is painted only for an attached block whose renderer is dirty, which
            // SetTextBlock and OnMouseDown set.
            if (IsSelectionOnly() && textBlock != null && textBlock.ParentNode != null)
            {
                using (Matrix matrix = canvas.GetViewTransform())
                {
                    graphics.SmoothingMode = SmoothingMode.HighQuality;
                    SVGTextBlockElement element = textBlock;

                    if (element.SVGRenderer.IsDirty)
                    {
                        using (Pen outlinePen = new Pen(Color.White, 0.5f))
                        {

                            if (element.GPath != null && element.GPath.PointCount > 1)
                            {
                                // The path is cloned so the transforms below do not change the
                                // element's own geometry.
                                using (GraphicsPath outlinePath = element.GPath.Clone() as GraphicsPath)
                                {
                                    // The element's own transform, including its viewbox, is
                                    // applied first, then the view transform. The reverse order
                                    // would place the outline wrongly whenever either transform is
                                    // not a plain offset.
                                    outlinePath.Transform(element.GetTransformIncludingViewbox());
                                    outlinePath.Transform(matrix);
                                    // The white fill covers the canvas content behind the block,
                                    // and the dashed gray outline is drawn over it.
                                    graphics.FillPath(Brushes.White, outlinePath);
                                    outlinePen.DashStyle = DashStyle.Dash;
                                    outlinePen.Color = Color.Gray;
                                    graphics.DrawPath(outlinePen, outlinePath);
                                }
                            }

                        }

                        //ビューポートのアウトラインを表面に出す
                        (element.SVGRenderer as TextBlockView).DrawWithTransform(graphics, canvas.GetViewTransform(), true);

                    }
                }
            }
        }

        /// <summary>
        /// マウスを押したときのメソッド処理
        /// </summary>
        protected override void OnMouseDown(object sender, MouseEventArgs e)
        {
            // Calls that come in after Dispose are ignored.
            if (isDisposed)
                return;

            // Other buttons fall through and leave the drag state untouched.
            if (e.Button == MouseButtons.Left)
            {
                isDragging = true;
                // Both points start in client coordinates; a single click therefore gives a
                // zero-size rectangle, which OnMouseUp widens.
                dragEndPoint = firstDownPoint = new PointF(e.X, e.Y);

                // A null sender comes from the constructor's simulated press, which must not run
                // the leave-the-block logic.
                if (sender != null)
                {
                    // The hovered element is something other than the block or its viewport, so
                    // the click ends editing. That element is selected first if the document has
                    // not selected it yet.
                    if (textBlock != null && selectionElement != textBlock
                         && selectionElement != textBlock.ViewPortElement)
                    //選択中のエレメントと実際選択しているエレメントが違う
                    {
                        if (selectionElement != null && !canvas.GetDocument().GetSelection().Contains(selectionElement))
                        {
                            canvas.InvalidateSelection();
                            canvas.GetDocument().SetSelection(selectionElement);
                        }

                        //テキストブロックを非選択状態にする
                        SetTextBlock(null);
                    }
                    else if (selectionElement == null && textBlock != null && !(textBlock.ParentElement is SVGGElement))
                    {
                        ResetOperator();
                    }

                }

                //テキストエレメントのときのみ
                if (IsSelectionOnly())
                {
                    using (Graphics graphics = canvas.CreateGraphics())
                    {
                        //対象座標のインデックスを取得
                        PointF viewPoint = canvas.PointClientToView(new PointF(e.X, e.Y));
                        textBlock.SVGRenderer.IsDirty = true;
                        int indexInText = textBlock.SVGRenderer.HitTestIndex(viewPoint, graphics);
                        pendingIndexOfMouseDown = indexInText;

                        if (indexInText >= 0)
                        {
                            // This flag makes OnCaretChanged treat the coming caret move as a
                            // pointer or arrow move, where a held Shift extends the range instead
                            // of moving the anchor.
                            this.disableUpdateTextAndCursorPointInArrowKeyPress = true;
                            //SHIFTキーが指定されていなければ選択範囲を解除
                            if ((Control.ModifierKeys & Keys.Shift) != Keys.Shift)
                            {
                                // Without Shift, the range collapses to an empty range at the
                                // clicked index and the anchor follows the caret.
                                rangeMan.Set(indexInText, 0);
                                cursor.SetCurrentValue(indexInText);
                            }
                            else
                            {
                                //選択始端を取得
                                pendingIndexOfMouseDown = cursor.GetSelectedIndex();
                                cursor.SetCurrentValue(indexInText);
                            }
                        }
                    }
                }
                else  //テキストエレメントがnullのときは矩形選択処理
                {
                    PointF point = new PointF(e.X, e.Y);
                    // Guides take priority. Only when no guide is hit does the point snap to the
                    // grid, and then the flags are empty, so both axes snap.
                    HitFlags flags = canvas.SnapToGuides(ref point);
                    if (flags == HitFlags.None)
                        point = canvas.SnapToGrid(point, (flags & HitFlags.Horizontal) != HitFlags.Horizontal, (flags & HitFlags.Vertical) != HitFlags.Vertical);
                    dragEndPoint = firstDownPoint = point;
                }
                // The press time is stored, but no shown member reads it.
                mouseDownDateTime = DateTime.Now;
            }

        }

        /// <summary>
        /// マウスを移動させたときのメソッド処理
        /// </summary>
        protected override void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (isDisposed)
                return;

            //パン操作の状態を取得
            bool panning = canvas.GetPanningEnabled();

            //マウスを動かしたときのカーソル変更
            if (e.Button == MouseButtons.None)
            {
                // The hover target is recomputed on every move without a button, so it always
                // reflects the element under the pointer right now.
                selectionElement = null;

                SVGTransformableElement element = HitTestElement(new PointF(e.X, e.Y), true);
                if (element != null)
                {
                    // Another element under the pointer while panning is on gets SizeAll, but only
                    // if its Label is non-empty. The block itself or its viewport gets the I-beam.
                    if ((element != textBlock || textBlock == null) && panning)
                    {
                        if (element.Label.Length > 0)
                            canvas.Cursor = Cursors.SizeAll;
                    }
                    else if (element == textBlock || textBlock != null && element == textBlock.ViewPortElement)
                        canvas.Cursor = Cursors.IBeam;

                    // The block itself can also become the hover target; OnMouseDown treats that
                    // as staying in the block.
                    selectionElement = element;
                }
                else
                    canvas.Cursor = canvas.GetCurrentCursor();
            }
            else if (e.Button == MouseButtons.Left)
            {
                // Only the text-selection branch below uses this view-space point.
                PointF pointInView = canvas.PointClientToView(new PointF(e.X, e.Y));
                //テキストブロック以外で矩形選択処理実行中
                if (textBlock == null && isDragging)
                {
                    InvalidatePath(primaryPath);
                    InvalidatePath(dashedPath);
                    dashedPath.Reset();
                    // Min and max normalize the rectangle, so dragging in any direction gives a
                    // positive width and height.
                    float left = Math.Min(firstDownPoint.X, e.X);
                    float top = Math.Min(firstDownPoint.Y, e.Y);
                    float right = Math.Max(firstDownPoint.X, e.X);
                    float bottom = Math.Max(firstDownPoint.Y, e.Y);
                    primaryPath.Reset();
                    primaryPath.AddRectangle(new RectangleF(left, top, right - left, bottom - top));
                    RectangleF bounds = primaryPath.GetBounds();
                    // Snap candidates against other elements; null means nothing to snap to, and
                    // the drag end stays at the pointer.
                    SnapResult[] snaps = ComputeSnapsWithElements(dashedPath, primaryPath, SnapSides.All, null, true, true);
                    // With no snap the drag ends at the pointer.
                    dragEndPoint = new PointF(e.X, e.Y);

                    if (snaps != null)
                    //吸着先がある場合は矩形の大きさを合わせる
                    {
                        // The matrix scales about the press point: translate it to the origin,
                        // scale, then translate back. The press corner therefore stays fixed and
                        // only the far edges move.
                        using (Matrix matrix = new Matrix())
                        {
                            matrix.Translate(-firstDownPoint.X, -firstDownPoint.Y);
                            foreach (SnapResult boundInfo in snaps)
                            {
                                if (boundInfo.IsHorizontal && (bounds.Width > 0f))
                                {
                                    float position = boundInfo.Position;
                                    // Example: the press point is at X 10 and the rectangle runs
                                    // 10..50 (width 40). A snap position of 60 gives size 50 and
                                    // sx 1.25, so the right edge lands on 60. With a Right side
                                    // the size is right minus the snap position; with Center it is
                                    // twice the distance from the press point.
                                    float size = position - bounds.Left;
                                    if (boundInfo.Side == SnapSides.Right)
                                        size = bounds.Right - position;
                                    else if (boundInfo.Side == SnapSides.Center)
                                        size = 2f * Math.Abs(position - firstDownPoint.X);

                                    float sx = size / bounds.Width;
                                    matrix.Scale(sx, 1f, MatrixOrder.Append);
                                }
                                else if (bounds.Height > 0f)
                                {
                                    float position = boundInfo.Position;
                                    // Same sizing rule on the vertical axis: Top is the default,
                                    // Bottom measures from the bottom edge, and Middle doubles the
                                    // distance from the press point.
                                    float size = position - bounds.Top;
                                    if (boundInfo.Side == SnapSides.Bottom)
                                        size = bounds.Bottom - position;
                                    else if (boundInfo.Side == SnapSides.Middle)
                                        size = 2f * Math.Abs(position - firstDownPoint.Y);

                                    float sy = size / bounds.Height;
                                    matrix.Scale(1f, sy, MatrixOrder.Append);
                                }
                            }

                            matrix.Translate(firstDownPoint.X, firstDownPoint.Y, MatrixOrder.Append);
                            primaryPath.Transform(matrix);
                            bounds = primaryPath.GetBounds();
                            // The drag end becomes the corner of the snapped rectangle opposite
                            // the press point, matching the drag direction. OnMouseUp then
                            // rebuilds the same snapped rectangle from the two points.
                            float x = bounds.Right;
                            float y = bounds.Bottom;
                            if (e.Y <= firstDownPoint.Y)
                                y = bounds.Top;

                            if (e.X <= firstDownPoint.X)
                                x = bounds.Left;

                            dragEndPoint = new PointF(x, y);
                        }
                    }
                    //マウスを動かしてからのエリアを再描画
                    InvalidatePath(primaryPath);
                }

                else if (isDragging && IsSelectionOnly())
                {
                    using (Graphics graphics = canvas.CreateGraphics())
                    {
                        // Dragging inside the block: every move hit-tests again and extends the
                        // range from the press index.
                        int indexInText = textBlock.SVGRenderer.HitTestIndex(pointInView, graphics);
                        if (indexInText >= 0)
                        {
                            //最初にマウスを押下したインデックスとマウスを移動させたインデックスの間を選択状態にする
                            if (pendingIndexOfMouseDown >= 0)
                            {
                                //ソートしておく
                                int max = Math.Max(indexInText, pendingIndexOfMouseDown);
                                indexInText = Math.Min(indexInText, pendingIndexOfMouseDown);
                                rangeMan.Set(indexInText, max - indexInText);
                            }
                            cursor.SetCurrentValue(indexInText);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// マウスを離したときのメソッド処理
        /// </summary>
        protected override void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (isDisposed)
                return;
            //ドラッグで矩形選択してテキストブロックを生成する
            if (isDragging)
            {
                // Releasing a rubber band while no block is active creates a new text element from
                // the dragged rectangle.
                if (textBlock == null)
                {

                    InvalidatePath(primaryPath);
                    InvalidatePath(dashedPath);
                    dashedPath.Reset();
                    primaryPath.Reset();

                    SVGDocument owner = canvas.GetDocument();
                    owner.IsRecording();
                    // Recording is off while the new element and its attributes are built. It is
                    // switched back on only for the import, and CommitUndoRecords closes that as
                    // the undo step.
                    owner.SetRecording(false);
                    SVGElement element = canvas.GetDocument().CreateElement(StringTable.GetLiteral(2820)) as SVGElement;
                    // The rectangle is stored in view coordinates, so both client points are
                    // converted before sizing.
                    PointF startPoint = canvas.PointClientToView(firstDownPoint);
                    PointF endPoint = canvas.PointClientToView(dragEndPoint);
                    float left = Math.Min(startPoint.X, endPoint.X);
                    float top = Math.Min(startPoint.Y, endPoint.Y);
                    float right = Math.Max(startPoint.X, endPoint.X);
                    float bottom = Math.Max(startPoint.Y, endPoint.Y);
                    float width = right - left;
                    // A click or a drag under 2 units wide gets a default width of 100. With
                    // centered text it is shifted so the click sits in the middle. Example: a
                    // click at X 300 gives left 250, width 100.
                    if (width < 2f)
                    {
                        width = 100f;
                        if (canvas.TextBlockStyle.Alignment == Alignment.Center)
                            left -= width / 2f;
                    }
                    float height = bottom - top;
                    // A flat drag takes the line height of a font made from the canvas text style.
                    if (height < 2f)
                    {
                        TextStyle textStyle = canvas.TextStyle;
                        using (Font font = new Font(textStyle.FontName, canvas.TextStyle.Size))
                            height = font.GetHeight();
                    }

                    // InvariantCulture keeps the decimal separator a '.', whatever the user's
                    // locale.
                    element.SetSvgAttribute(StringTable.GetLiteral(1018), left.ToString(CultureInfo.InvariantCulture));
                    element.SetSvgAttribute(StringTable.GetLiteral(1038), top.ToString(CultureInfo.InvariantCulture));
                    element.SetSvgAttribute(StringTable.GetLiteral(2154), width.ToString(CultureInfo.InvariantCulture));
                    element.SetSvgAttribute(StringTable.GetLiteral(2168), height.ToString(CultureInfo.InvariantCulture));

                    owner.SetRecording(true);
                    // If the import does not yield a text block element, the cast gives null and
                    // no block becomes active.
                    this.SetTextBlock(canvas.ImportElement(element) as SVGTextBlockElement);
                    owner.CommitUndoRecords();
                }
                else if (IsSelectionOnly())
                {
                    // The Graphics is released in finally, even if hit-testing throws.
                    Graphics graphics = canvas.CreateGraphics();
                    try
                    {
                        PointF point = canvas.PointClientToView(new PointF(e.X, e.Y));
                        int index = textBlock.SVGRenderer.HitTestIndex(point, graphics);
                        if (index >= 0)
                        {
                            // The caret moves to the release index first.
                            this.cursor.SetCurrentValue(index);

                            //マウスをクリックした場所からマウスを離した場所までの範囲を選択状態にする
                            if (pendingIndexOfMouseDown >= 0)
                            {
                                //ソートしておく
                                int max = Math.Max(index, pendingIndexOfMouseDown);
                                index = Math.Min(index, pendingIndexOfMouseDown);
                                //SHIFTキーが指定されていなければ選択範囲を設定
                                if ((Control.ModifierKeys & Keys.Shift) != Keys.Shift)
                                {
                                    rangeMan.Set(index, max - index);
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (graphics != null)
                            graphics.Dispose();
                    }
                }
            }
            // State for each gesture is reset whatever branch ran: hover target, content
            // visibility, drag flag, and the pointer-move flag that OnCaretChanged reads.
            selectionElement = null;
            canvas.SetContentVisible(true);
            isDragging = false;
            disableUpdateTextAndCursorPointInArrowKeyPress = false;
        }

        /// <summary>
        /// ツールイベントの処理
        /// </summary>
        protected override void OnToolEvent(object sender, ElementValueEventArgs e)
        {

        }

        /// <summary>
        /// 指定した座標にあるエレメントを返します。
        /// </summary>
        private SVGTransformableElement HitTestElement(PointF point)
        {
            // This overload skips the outline test; only the bounding rectangle counts.
            return HitTestElement(point, false);
        }

        /// <summary>
        /// 指定した座標にあるエレメントを返します。
        /// </summary>
        private SVGTransformableElement HitTestElement(PointF point, bool includeOutline)
        {
            // The incoming point is in client coordinates; all tests run in view coordinates.
            point = canvas.PointClientToView(point);
            // The active block is tested first against its own path and transform, so it wins over
            // any element beneath it.
            if (textBlock != null)
            {
                using (GraphicsPath textPath = textBlock.GPath.Clone() as GraphicsPath)
                {
                    textPath.Transform(textBlock.GetTransformIncludingViewbox());
                    if (textPath.IsVisible(point))
                        return textBlock;
                }
            }

            using (Graphics graphics = canvas.CreateGraphics())
            {
                SVGElementCollection elementList = canvas.ConnectionTargets;
                using (GraphicsPath graphicsPath = new GraphicsPath())
                {
                    using (Matrix matrix = new Matrix())
                    {
                        // Walks the connection targets from the end of the collection backward and
                        // returns the first hit. Text content elements are skipped.
                        for (int i = elementList.Count - 1; i >= 0; i--)
                        {
                            SVGTransformableElement svgtransformableElement = elementList[i] as SVGTransformableElement;
                            if (svgtransformableElement != null && !(svgtransformableElement is SVGTextContentElement))
                            {
                                graphicsPath.Reset();
                                // Only paths with at least two points are tested, and only by
                                // their bounding rectangle.
                                if (svgtransformableElement.GraphicsPathIncludingTextBlock != null && svgtransformableElement.GraphicsPathIncludingTextBlock.PointCount > 1)
                                {
                                    //外接矩形で当たり判定する
                                    graphicsPath.AddRectangle(svgtransformableElement.GraphicsPathIncludingTextBlock.GetBounds());
                                    if (graphicsPath.IsVisible(point))
                                        return svgtransformableElement;
                                }
                                // When asked, an element whose rectangle was missed can still
                                // match on its outline through the canvas test.
                                if (includeOutline && canvas.IsPointOnElement(svgtransformableElement, point))
                                {
                                    return svgtransformableElement;
                                }
                            }
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// ドラッグした分だけ選択中のエレメントを移動するメソッド
        /// </summary>
        private void MoveSelectionElement()
        {
            // Maps both drag points through the inverse element matrix, so the move is measured in
            // the element's own space. Recording is forced on for the two attribute writes, then
            // restored and committed.
            if (selectionElement != null)
            {
                using (Matrix matrix = canvas.GetElementMatrix(selectionElement))
                {
                    matrix.Invert();
                    PointF[] points = new PointF[] { firstDownPoint, dragEndPoint };
                    matrix.TransformPoints(points);
                    (selectionElement as IPathProvider).GPath.GetBounds();
                    bool recording = canvas.GetDocument().IsRecording();
                    canvas.GetDocument().SetRecording(true);
                    // Example: a drag that covers (30, 20) in element space on an element at (5,
                    // 5) writes 35 and 25.
                    float x = points[1].X - points[0].X;
                    float y = points[1].Y - points[0].Y;
                    x += selectionElement.GetLocation().X;
                    y += selectionElement.GetLocation().Y;
                    selectionElement.SetSvgAttribute(StringTable.GetLiteral(13078), x.ToString(CultureInfo.InvariantCulture));
                    selectionElement.SetSvgAttribute(StringTable.GetLiteral(13094), y.ToString(CultureInfo.InvariantCulture));
                    canvas.GetDocument().SetRecording(recording);
                    canvas.GetDocument().CommitUndoRecords();
                }

            }
        }

        /// <summary>
        /// カーソルを描画するメソッド
        /// </summary>
        private void DrawCaret(Graphics graphics)
        {
            // The caret is drawn only while the range is empty, the blink phase is visible and
            // editing has not hidden it.
            if (IsSelectionOnly() && textBlock.ParentNode != null && rangeMan.IsEmpty() && cursor.Visible && !hideCursor)
            {
                int index = cursor.GetCurrentValue();
                // The caret's anchor ends are computed in view space, then mapped to client space.
                // They are kept in fields so the blink thread can invalidate the same area.
                cursorBasePointInControl = textBlock.SVGRenderer.GetRotatedAnchor(index, graphics, ref cursorBasePointInControlTail);
                PointF[] points = new PointF[] { cursorBasePointInControl, cursorBasePointInControlTail };
                canvas.GetViewTransform().TransformPoints(points);
                cursorBasePointInControl = points[0];
                cursorBasePointInControlTail = points[1];
                graphics.DrawLine(Pens.Black, points[0], cursorBasePointInControlTail);
            }
        }

        /// <summary>
        /// 選択範囲を描画するメソッド
        /// </summary>
        private void DrawSelection(Graphics graphics)
        {
            // The range rectangles come from the renderer, then the block's rotation and the view
            // transform are applied to them, in that order.
            if (IsSelectionOnly() && !rangeMan.IsEmpty())
            {
                RectangleF[] rects = textBlock.SVGRenderer.GetRangeBounds(rangeMan.GetStart(), rangeMan.GetLength(), graphics);
                if (rects == null || rects.Length == 0)
                    return;

                // The container restores the smoothing mode after this method changes it.
                GraphicsContainer container = graphics.BeginContainer();
                graphics.SmoothingMode = SmoothingMode.HighSpeed;
                using (Matrix matrix = new Matrix())
                {
                    matrix.Multiply(textBlock.SVGRenderer.CreateRotationMatrix());
                    matrix.Multiply(canvas.GetViewTransform(), MatrixOrder.Append);
                    using (GraphicsPath gp = new GraphicsPath())
                    {
                        // Filling goes through the raw device context with GdiNative calls. The
                        // Graphics must not be used until ReleaseHdc, so that call has to come
                        // after the loop and before EndContainer.
                        IntPtr hdc = graphics.GetHdc();
                        GdiNative.SetRop2(hdc, 6);
                        for (int i = 0; i < rects.Length; i++)
                        {
                            gp.Reset();
                            gp.AddRectangle(rects[i]);
                            gp.Transform(matrix);
                            GdiNative.FillPath(hdc, gp);
                        }
                        graphics.ReleaseHdc(hdc);
                    }
                }
                graphics.EndContainer(container);
            }
        }

        /// <summary>
        /// カーソルの点滅をするメソッド
        /// </summary>
        private void BlinkCursor()
        {
            // The loop never exits on its own. Each pass, it flips the caret's visibility while
            // editing is possible and not hidden, then sleeps.
            while (true)
            {
                if (IsSelectionOnly())
                {
                    if (!hideCursor)
                    {
                        cursor.Visible = !cursor.Visible;

                        using (GraphicsPath gp = new GraphicsPath())
                        {
                            gp.AddLine(cursorBasePointInControl, cursorBasePointInControlTail);
                            RectangleF region = gp.GetBounds();

                            // Pads the caret's bounds so the repaint covers the whole line.
                            // Example: a caret from (50, 10) to (50, 30) has bounds (50, 10, 0,
                            // 20), which gives the area (49, 9, 4, 24).
                            canvas.Invalidate(new Rectangle((int)region.X - 1, (int)region.Y - 1, (int)region.Width + 4, (int)region.Height + 4));
                        }
                    }
                }
                Thread.Sleep(400);
            }
        }

        /// <summary>
        /// キーを押したときのメソッド処理
        /// </summary>
        private void OnKeyPress(object sender, KeyPressEventArgs e)
        {
            if (IsSelectionOnly())
            {
                char keyChar = e.KeyChar;
                // Control characters are not typed here; Back, Tab and Return have their own
                // commands in the shortcut table.
                if (keyChar < ' ') //スペース未満の制御文字ははじく
                    return;
                InsertText(cursor.GetCurrentValue(), keyChar.ToString());
                // Each typed character is flushed at once, so it becomes its own undo step
                // together with a caret record.
                FlushUndoActions();
            }
        }

        /// <summary>
        /// 指定した範囲の文字列を削除
        /// </summary>
        internal void ApplyRangeStyle(int rangeIndex, int rangeLength)
        {
            // Removes the given span of text. The index is clamped to 0 through the label length;
            // the length is passed on as given. Example: index 12 in a 10-character label becomes
            // 10.
            if (IsSelectionOnly())
            {
                // Blinking is paused while the text changes and resumed afterward.
                HideCaret();
                canvas.SelectElement(textBlock);
                rangeIndex = Math.Max(0, Math.Min(textBlock.Label.Length, rangeIndex));
                // The action is queued before the removal and only while the document records;
                // FlushUndoActions commits it later.
                if (canvas.GetDocument().IsRecording())
                {
                    ApplyStyleAction action = new ApplyStyleAction(this, rangeIndex, rangeLength);
                    pendingAction.Add(action);
                }
                textBlock.SVGRenderer.RemoveText(rangeIndex, rangeLength);

                // The caret lands at the start of the removed span.
                cursor.SetCurrentValue(rangeIndex);
                canvas.SelectElement(textBlock);

                ShowCaret();
            }
        }

        /// <summary>
        /// ショートカットキーの処理
        /// </summary>
        public override bool ProcessDialogKey(Keys keyData)
        {
            Keys key = keyData;
            // Table commands run with the pointer-move flag set, so a held Shift extends the range
            // through OnCaretChanged.
            if (ShortCutKeyTable.ContainsKey(key))
            {
                disableUpdateTextAndCursorPointInArrowKeyPress = true;
                EditorCommand command = ShortCutKeyTable[key] as EditorCommand;
                // For the Up and Down commands, OnCaretChanged keeps the stored value that
                // MoveCaretLine uses as its column.
                isVerticalMove = command is CollapseCommand || command is ExpandCommand;
                command.Execute(this);
                isVerticalMove = false;
                disableUpdateTextAndCursorPointInArrowKeyPress = false;
                // Every table command is flushed, so each key press is one undo step.
                FlushUndoActions();
                return true;
            }
            switch (keyData)
            {
                case Keys.A | Keys.Control:
                    SelectAllText();
                    return true;
                case Keys.Escape:
                    ClearSelection();
                    return true;
                case Keys.C | Keys.Control:
                    CopySelection();
                    return true;
                // Cut copies to the clipboard first, then removes the range.
                case Keys.X | Keys.Control:
                    CopySelection();
                    CutSelection();
                    FlushUndoActions();
                    return true;
                case Keys.V | Keys.Control:
                    PasteText();
                    FlushUndoActions();
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// ショートカットキーを登録
        /// </summary>
        private void RegisterShortcutKeys()
        {
            // The Shift variants reuse the same command types. Range extension comes from
            // OnCaretChanged reading the Shift state, not from these entries.
            ShortCutKeyTable[Keys.Delete] = new DeleteKeyCommand();
            ShortCutKeyTable[Keys.Back] = new BackspaceKeyCommand();
            ShortCutKeyTable[Keys.Left] = new LeftKeyCommand();
            ShortCutKeyTable[Keys.Right] = new RightKeyCommand();
            ShortCutKeyTable[Keys.Tab] = new TabKeyCommand();
            ShortCutKeyTable[Keys.Return] = new EnterKeyCommand();
            ShortCutKeyTable[Keys.Up] = new ExpandCommand();
            ShortCutKeyTable[Keys.Down] = new CollapseCommand();
            ShortCutKeyTable[Keys.Home] = new HomeKeyCommand();
            ShortCutKeyTable[Keys.End] = new SelectNodeCommand();
            ShortCutKeyTable[Keys.End | Keys.Shift] = new SelectNodeCommand();
            ShortCutKeyTable[Keys.Home | Keys.Shift] = new HomeKeyCommand();
            ShortCutKeyTable[Keys.Left | Keys.Shift] = new LeftKeyCommand();
            ShortCutKeyTable[Keys.Right | Keys.Shift] = new RightKeyCommand();
            ShortCutKeyTable[Keys.Up | Keys.Shift] = new ExpandCommand();
            ShortCutKeyTable[Keys.Down | Keys.Shift] = new CollapseCommand();
        }

        /// <summary>
        /// カーソルポイントを変更した時のデリゲート
        /// </summary>
        private void OnCaretChanged(object sender, EventArgs e)
        {
            // Except during Up and Down moves, the stored value is reset to float.MaxValue, which
            // MoveCaretLine treats as "recompute from the current position".
            if (!isVerticalMove)
                cursor.SetScaleFactor(float.MaxValue);

            // Outside a Shift pointer or arrow move, the anchor follows the caret. With Shift, the
            // range spans from anchor to caret. Example: anchor 4 and caret 9 give (4, 5); the
            // caret moving on to 2 gives (2, 2).
            if (!disableUpdateTextAndCursorPointInArrowKeyPress || (Control.ModifierKeys & Keys.Shift) != Keys.Shift)
            {
                cursor.SetSelectedIndex(cursor.GetCurrentValue());
            }
            else
            {
                //SHIFTキーでの範囲指定
                int anchor = cursor.GetSelectedIndex();
                int current = cursor.GetCurrentValue();
                int start = Math.Min(anchor, current);
                int end = Math.Max(anchor, current);
                rangeMan.Set(start, end - start);
            }

            // Repaints two characters around the old and the new caret position. Visible is set so
            // the moved caret shows at once instead of waiting for the blink.
            InvalidateRange(cursor.GetPreviousValue(), 2);
            cursor.Visible = true;
            InvalidateRange(cursor.GetCurrentValue(), 2);
            cursor.Visible = true;
        }

        /// <summary>
        /// カーソルの位置を指定して再描画
        /// </summary>
        /// <param name="targetPointIndex">描画したいカーソルの位置</param>
        private void InvalidateCaret(int targetPointIndex)
        {
            // Invalidates the padded bounds of the caret at the given index, in client
            // coordinates, the same way the blink loop does.
            using (Graphics graphics = canvas.CreateGraphics())
            {
                if (IsSelectionOnly())
                {
                    PointF tail = PointF.Empty;
                    PointF head = textBlock.SVGRenderer.GetRotatedAnchor(targetPointIndex, graphics, ref tail);
                    PointF[] points = new PointF[] { tail, head };
                    canvas.GetViewTransform().TransformPoints(points);
                    tail = points[0];
                    head = points[1];
                    using (GraphicsPath gp = new GraphicsPath())
                    {
                        gp.AddLine(tail, head);
                        RectangleF region = gp.GetBounds();
                        canvas.Invalidate(new Rectangle((int)region.X - 1, (int)region.Y - 1, (int)region.Width + 4, (int)region.Height + 4));
                    }
                }
            }
        }

        /// <summary>
        /// テキストブロックに文字を追加
        /// </summary>
        /// <param name="addIndex"></param>
        /// <param name="addString"></param>
        internal void InsertText(int addIndex, string addString)
        {
            if (!IsSelectionOnly())
                return;

            // Typing over a selection removes it first; the insertion point becomes the caret,
            // which now sits at the range start.
            if (!rangeMan.IsEmpty())
            {
                CutSelection();
                addIndex = cursor.GetCurrentValue();
            }

            HideCaret();
            canvas.SelectElement(textBlock);
            // The index is clamped to 0 through the label length.
            addIndex = Math.Max(0, Math.Min(addIndex, textBlock.Label.Length));

            // Queued before the insert, and only while the document records.
            if (canvas.GetDocument().IsRecording())
            {
                TextEditCommand action = new TextEditCommand(this, addIndex, addString);
                pendingAction.Add(action);
            }

            textBlock.SVGRenderer.InsertText(addIndex, addString);
            // Example: inserting "ab" at index 3 leaves the caret at 5.
            cursor.SetCurrentValue(addIndex + addString.Length);
            canvas.SelectElement(textBlock);
            ShowCaret();
            canvas.OnScaleChanged2(addString);
        }

        /// <summary>
        /// カーソルの点滅を止める
        /// </summary>
        private void HideCaret()
        {
            // While set, the blink loop stops toggling and DrawCaret draws nothing.
            hideCursor = true;
        }

        /// <summary>
        /// カーソルの点滅を再開する
        /// </summary>
        private void ShowCaret()
        {
            // Lets the blink loop and DrawCaret show the caret again.
            hideCursor = false;
        }

        /// <summary>
        /// カーソルの横方向の位置を更新するメソッド
        /// </summary>
        internal void UpdateCaretPosition()
        {
            if (textBlock == null)
                return;

            using (Graphics graphics = canvas.CreateGraphics())
            {
                // Stores the caret's horizontal offset as the caret's scale factor, which
                // MoveCaretLine uses as the target column.
                cursor.SetScaleFactor(textBlock.SVGRenderer.GetCaretOffset(cursor.GetCurrentValue(), graphics));
            }
        }

        /// <summary>
        /// カーソルを上下の行に移動するメソッド
        /// </summary>
        internal void MoveCaretLine(bool forward)
        {
            if (IsSelectionOnly())
            {
                // Recomputed only when the value is still float.MaxValue. Repeated Up or Down
                // presses keep the first column: after a pass through a short line, the caret
                // returns near its old offset on a long one.
                if (cursor.GetScaleFactor() == float.MaxValue)
                    UpdateCaretPosition();

                using (Graphics graphics = canvas.CreateGraphics())
                {
                    int index = textBlock.SVGRenderer.MoveCaret(forward, graphics, cursor.GetCurrentValue(), cursor.GetScaleFactor());
                    // A negative result means there is no line to move to, and the caret stays
                    // where it is.
                    if (index >= 0)
                        cursor.SetCurrentValue(index);
                }
            }
        }

        /// <summary>
        /// 選択範囲を変更した時のデリゲート
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // Both the old and the new range are repainted, so the highlight is cleared and
            // redrawn.
            InvalidateRange(rangeMan.GetPreviousStart(), rangeMan.GetPreviousLength());
            InvalidateRange(rangeMan.GetStart(), rangeMan.GetLength());
        }

        /// <summary>
        /// 文字の範囲を指定して再描画
        /// </summary>
        private void InvalidateRange(int requestIndex, int requestCharLength)
        {
            // A zero length has nothing to repaint, so collapsing to or from an empty range
            // invalidates only the other side.
            if (requestCharLength == 0)
                return;

            if (IsSelectionOnly())
            {
                using (Graphics graphics = canvas.CreateGraphics())
                {
                    RectangleF[] bounds = textBlock.SVGRenderer.GetRangeBounds(requestIndex, requestCharLength, graphics);
                    if (bounds != null && bounds.Length > 0)
                    {
                        using (GraphicsPath gp = new GraphicsPath())
                        {
                            using (Matrix mixedTransform = new Matrix())
                            {
                                mixedTransform.Multiply(textBlock.SVGRenderer.CreateRotationMatrix());
                                mixedTransform.Multiply(canvas.GetViewTransform(), MatrixOrder.Append);
                                for (int i = 0; i < bounds.Length; i++)
                                {
                                    RectangleF rect = bounds[i];
                                    // Each rectangle grows by one unit on each side, in the text's
                                    // space before transforming.
                                    rect = new RectangleF(rect.X - 1f, rect.Y - 1f, rect.Width + 2f, rect.Height + 2f);
                                    gp.AddRectangle(rect);
                                }
                                // Winding fill makes overlapping rectangles merge into one region.
                                gp.FillMode = FillMode.Winding;
                                // The same rotation and view transform as DrawSelection, so
                                // exactly the highlighted area is repainted.
                                gp.Transform(mixedTransform);

                                using (Region region = new Region(gp))
                                {
                                    canvas.Invalidate(region);
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// カットするメソッド
        /// </summary>
        internal void CutSelection()
        {
            if (!rangeMan.IsEmpty())
            {
                // Removal goes through ApplyRangeStyle, which also queues the undo action. The
                // range then collapses at its start and the caret moves there. This does not copy;
                // Ctrl+X calls CopySelection first.
                ApplyRangeStyle(rangeMan.GetStart(), rangeMan.GetLength());
                rangeMan.Set(rangeMan.GetStart(), 0);
                cursor.SetCurrentValue(rangeMan.GetStart());
            }
        }

        /// <summary>
        /// クリップボードへコピーするメソッド
        /// </summary>
        internal void CopySelection()
        {
            if (IsSelectionOnly() && !rangeMan.IsEmpty())
            {
                // Copies the selected span of the label as plain text.
                string text = textBlock.Label.Substring(rangeMan.GetStart(), rangeMan.GetLength());
                DataObject data = new DataObject(DataFormats.Text, text);
                Clipboard.SetDataObject(data);
            }

        }

        /// <summary>
        /// クリップボードから貼り付けるメソッド
        /// </summary>
        internal void PasteText()
        {
            if (IsSelectionOnly())
            {
                IDataObject data = Clipboard.GetDataObject();
                // Only text-format data is pasted. InsertText replaces any selection and places
                // the caret after the pasted text.
                if (data.GetDataPresent(DataFormats.Text))
                {
                    string value = data.GetData(DataFormats.Text).ToString();
                    InsertText(cursor.GetCurrentValue(), value);
                }
            }
        }

        /// <summary>
        /// 全て選択するメソッド
        /// </summary>
        internal void SelectAllText()
        {
            if (IsSelectionOnly())
            {
                // The caret moves to 0 first, which also makes 0 the anchor; then the range covers
                // the whole label. Example: a 10-character label gives (0, 10).
                cursor.SetCurrentValue(0);
                rangeMan.Set(0, textBlock.Label.Length);
            }
        }
        /// <summary>
        /// 選択解除するメソッド
        /// </summary>
        internal void ClearSelection()
        {
            // Collapses the range to empty at the caret.
            if (IsSelectionOnly())
                rangeMan.Set(cursor.GetCurrentValue(), 0);
        }

        /// <summary>
        /// ユーザーが行いたいことが実行可能かどうか確認
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        internal override bool SupportsBehavior(Behavior task)
        {
            // With no active block, the base class decides. During editing, layout and transform
            // commands are off, Copy and Cut need a non-empty range, and Paste needs text on the
            // clipboard. Any behavior not listed stays enabled.
            if (textBlock == null)
                return base.SupportsBehavior(task);

            bool enabled = true;
            switch (task)
            {
                case Behavior.AdjustLayer:
                    enabled = false;
                    break;
                case Behavior.AlignElements:
                    enabled = false;
                    break;
                case Behavior.Distriute:
                    enabled = false;
                    break;
                case Behavior.Group:
                    enabled = false;
                    break;
                case Behavior.UnGroup:
                    enabled = false;
                    break;
                case Behavior.AdjustSize:
                    enabled = false;
                    break;
                case Behavior.SelectNone:
                    enabled = true;
                    break;
                case Behavior.Copy:
                    enabled = !rangeMan.IsEmpty();
                    break;
                case Behavior.Cut:
                    enabled = !rangeMan.IsEmpty();
                    break;
                case Behavior.Paste:

                    IDataObject data = Clipboard.GetDataObject();
                    enabled = data.GetDataPresent(DataFormats.Text);

                    break;
                case Behavior.Undo:
                    enabled = true;
                    break;
                case Behavior.Redo:
                    enabled = true;
                    break;
                case Behavior.Delete:
                    enabled = true;
                    break;
                case Behavior.SelectAll:
                    enabled = true;
                    break;
                case Behavior.Transform:
                    enabled = false;
                    break;
            }
            return enabled;
        }

        /// <summary>
        /// テキスト編集を記録
        /// </summary>
        internal void FlushUndoActions()
        {
            // All queued edits are pushed, followed by one caret record at the current caret, and
            // committed together as one undo step. Recording is forced on and then restored.
            if (pendingAction.Count > 0)
            {
                bool pre = canvas.GetDocument().IsRecording();
                canvas.GetDocument().SetRecording(true);

                CaretUndoAction action = new CaretUndoAction(this, cursor.GetCurrentValue());
                EditBase[] actionList = new EditBase[pendingAction.Count];
                // The records are copied to an array because the list is cleared just below.
                pendingAction.CopyTo(actionList);
                canvas.GetDocument().PushUndoRecords(actionList);
                canvas.GetDocument().PushUndoRecord(action);

                canvas.GetDocument().CommitUndoRecords();
                canvas.GetDocument().SetRecording(pre);
            }
            // Cleared even when nothing was queued, so stale actions never reach a later flush.
            pendingAction.Clear();
        }

        /// <summary>
        /// 動作モードをリセットするメソッド
        /// </summary>
        private void ResetOperator()
        {
            // Switches the canvas to the transform operator and repaints the selection.
            canvas.ActivateTransformOperator();
            canvas.InvalidateSelection();
        }

        /// <summary>
        /// マウスのあるべき位置を計算して取得するメソッド
        /// </summary>
        private PointF ToElementPoint(PointF point)
        {
            // Starts from identity, multiplies in elementTransform, then inverts it, mapping the
            // point back through that transform.
            using (Matrix matrix = new Matrix())
            {
                if (elementTransform != null)
                    matrix.Multiply(elementTransform);
                matrix.Invert();
                PointF[] points = new PointF[] { point };
                matrix.TransformPoints(points);
                point = points[0];
            }
            return point;
        }

        #endregion

        #region ... メソッド ...

        /// <summary>
        /// リセットするメソッド
        /// </summary>
        internal override void Reset()
        {
            // The operator switch runs before the base reset.
            ResetOperator();
            base.Reset();
        }
        #endregion

    }

}
