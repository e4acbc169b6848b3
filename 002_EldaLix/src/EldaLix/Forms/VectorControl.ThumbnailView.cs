/*
 * Draws a scaled-down image of the vector control's document, with a red rectangle marking the
 * area currently visible in that control, and lets the user drag inside it to scroll the control.
 * The rendered image is cached in a bitmap together with a document-to-thumbnail matrix. Document
 * loads, element removals and changes, scene changes and resizes drop the cache or set the
 * modified flag, and the next paint rebuilds the image through UpdateImage. Mouse handling inverts
 * the same matrix to turn a thumbnail point into document coordinates, and then into a scroll
 * position for the control.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using EldaLix.SVG;

namespace EldaLix.Forms {
  /// <summary>
  /// Represents thumbnail overview window.
  /// </summary>
  [
  System.ComponentModel.Browsable(false),
  System.ComponentModel.ToolboxItem(false),
  System.Runtime.InteropServices.ComVisible(false)
  ]
  public class ThumbnailView : Label {

    private System.ComponentModel.Container components = null;
    private VectorControl vectorControl;
    private SVG.Document.SVGDocument document;

    /// <summary>
    /// Maps document coordinates to thumbnail pixels: a scale by the fit ratio, then a translation
    /// to the page rectangle's corner. It is rebuilt in UpdateImage, applied in OnPaint and
    /// inverted in OnMouseMove.
    /// </summary>
    private Matrix imageTransformation = new Matrix();
    private float imageScale = 1.0f;
    /// <summary>
    /// Cached thumbnail sized to the client area; null means it must be created and rendered again
    /// on the next paint.
    /// </summary>
    private Bitmap bitmap = null;
    private bool leftMouseButton = false;
    /// <summary>
    /// True only from a mouse press until the first position update after it, so the drag start
    /// state is captured once per press.
    /// </summary>
    private bool updatePosition = false;
    /// <summary>
    /// Center of the control's visible area in document coordinates, taken when the drag starts;
    /// every later move is measured from it rather than from the previous move.
    /// </summary>
    private PointF documentCenter = PointF.Empty;
    /// <summary>
    /// AutoScrollPosition of the control when the drag starts; it is the base to which each move's
    /// offset is added.
    /// </summary>
    private PointF origin = PointF.Empty;
    /// <summary>
    /// Set by every change handler and cleared by UpdateImage when it renders; UpdateImage renders
    /// only while this is true.
    /// </summary>
    private bool modified = true;

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ThumbnailView"/> class.
    /// </summary>
    /// <param name="vectorControl">The vector control, whose document will be rendered.</param>
    internal ThumbnailView(VectorControl vectorControl) {
      InitializeComponent();

      this.vectorControl = vectorControl;
      // Binding the current document also runs the scene-changed handler, so the first paint
      // renders a fresh image.
      this.BindDocument(vectorControl.Document);
      this.vectorControl.ScaleChanged += new EventHandler(vectorControl_ScaleChanged);
      this.vectorControl.SceneChanged += new EventHandler(vectorControl_SceneChanged);

      // User painting with double buffering lets the bitmap and red rectangle be redrawn without
      // flicker while dragging, and ResizeRedraw repaints the whole control after each resize.
      this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
      this.Cursor = UICursors.CursorCatalog.CustomCursor10;
    }

    /// <summary>
    /// Releases the unmanaged resources used by the <see cref="ThumbnailView"/> control and its managed resources.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (components != null) {
          components.Dispose();
        }
      }

      // New delegate instances still remove the handlers because delegates compare equal by target
      // and method, so the vector control no longer calls into this disposed view.
      this.vectorControl.ScaleChanged -= new EventHandler(vectorControl_ScaleChanged);
      this.vectorControl.SceneChanged -= new EventHandler(vectorControl_SceneChanged);
      base.Dispose(disposing);
    }

    #endregion

    #region Initialization

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
    }

    #endregion

    /// <summary>
    /// Follows <paramref name="value"/>, the document the control now holds: the element events
    /// of the document followed so far are dropped, those of the new one taken, and the image is
    /// rendered again. A load into the document renders the image again too.
    /// </summary>
    internal void BindDocument(SVG.Document.SVGDocument value) {
      if (this.document == value)
        return;
      if (this.document != null) {
        this.document.ElementRemoved -= new SVGElementChangedEventHandler(vectorControl_ElementRemoved);
        this.document.ElementsChanged -= new Handlers.ElementEventHandler(vectorControl_ElementModified);
        this.document.Loaded -= new EventHandler(vectorControl_SceneChanged);
      }
      this.document = value;
      if (this.document != null) {
        this.document.ElementRemoved += new SVGElementChangedEventHandler(vectorControl_ElementRemoved);
        this.document.ElementsChanged += new Handlers.ElementEventHandler(vectorControl_ElementModified);
        this.document.Loaded += new EventHandler(vectorControl_SceneChanged);
      }
      vectorControl_SceneChanged(this, EventArgs.Empty);
    }

    internal VectorControl VectorControl {
      get { return this.vectorControl; }
    }

    #region Rendering

    /// <summary>
    /// Paints the thumbnail image.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e) {
      base.OnPaint(e);
      // The 20-pixel limit matches the margin UpdateImage subtracts when fitting the page; at 20
      // or less, that fit ratio would be zero or negative.
      if (this.Size.Width <= 20 || this.ClientSize.Height <= 20)
        return;
      if (this.vectorControl == null)
        return;

      SizeF documentSize = this.vectorControl.DocumentSize;
      if (documentSize.IsEmpty)
        return;

      UpdateImage();

      // {page background}
      if (bitmap != null)
        e.Graphics.DrawImageUnscaled(bitmap, 0, 0, this.ClientSize.Width, this.ClientSize.Height);

      // The bitmap was drawn untransformed in pixel coordinates; the rectangle is drawn afterwards
      // through the thumbnail matrix.
      e.Graphics.ResetTransform();
      e.Graphics.MultiplyTransform(imageTransformation);

      PointF[] points = new PointF[] {
        new PointF(0, 0),
        new PointF(vectorControl.ClientSize.Width, vectorControl.ClientSize.Height)
      };
      // The vector control's client corners are converted to view coordinates, and the graphics
      // matrix then maps them to thumbnail scale, so the red rectangle outlines what that control
      // currently shows.
      vectorControl.ConvertClientToView(points);

      e.Graphics.DrawRectangle(
        Pens.Red,
        points[0].X,
        points[0].Y,
        points[1].X - points[0].X,
        points[1].Y - points[0].Y);
    }

    /// <summary>
    /// Invalidates rendered thumbnail, if SVG element has been removed from rendered collection.
    /// </summary>
    private void vectorControl_ElementRemoved(object sender, SVGElementChangedEventArgs e) {
      OnRenderedCollectionChanged(new SVGElement[] { e.Element });
    }

    /// <summary>
    /// Invalidates rendered thumbnail, if SVG element has been modified.
    /// </summary>
    private void vectorControl_ElementModified(object sender, Events.ElementsEventArgs e) {
      OnRenderedCollectionChanged(e.Elements());
    }

    /// <summary>
    /// The vector control invalidates the changed elements' region on this view, using a copy of
    /// the matrix so the call cannot alter the field; the copy is disposed afterwards. Clearing the
    /// bitmap and setting modified make the next paint render the whole thumbnail again.
    /// </summary>
    private void OnRenderedCollectionChanged(SVGElement[] elements) {
      modified = true;

      using (Matrix transformation = imageTransformation.Clone()) {
        SVGElementCollection collection = new SVGElementCollection(elements);
        vectorControl.InvalidateElementRegion(this, collection, transformation);
      }

      bitmap = null;
    }

    #endregion

    #region Mouse events

    /// <summary>
    /// Raises the <see cref="Control.MouseDown"/> event.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e) {
      base.OnMouseDown(e);
      leftMouseButton = e.Button == MouseButtons.Left;
      updatePosition = true;
      // The press point is handled at once, so a click jumps the view there even without a move;
      // updatePosition makes this first call capture the drag start state.
      OnMouseMove(new Point(e.X, e.Y));
    }

    /// <summary>
    /// Raises the <see cref="Control.MouseMove"/> event.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e) {
      base.OnMouseMove(e);
      OnMouseMove(new Point(e.X, e.Y));
    }

    /// <summary>
    /// Raises the <see cref="Control.MouseUp"/> event.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e) {
      base.OnMouseUp(e);
      // The release point is applied before the left-button flag is cleared, because OnMouseMove
      // ignores points while that flag is false.
      OnMouseMove(new Point(e.X, e.Y));
      leftMouseButton = false;
    }

    /// <summary>
    /// Responds to mouse events over the thumbnail view.
    /// </summary>
    private void OnMouseMove(Point location) {
      if (!leftMouseButton)
        return;

      // Inverting a copy of the thumbnail matrix maps the pointer from thumbnail pixels back to
      // document coordinates without disturbing the field.
      using (Matrix transformation = imageTransformation.Clone()) {
        transformation.Invert();

        Point[] points = new Point[] { location };
        transformation.TransformPoints(points);
        location = points[0];

        if (updatePosition) {
          origin = vectorControl.AutoScrollPosition;
          PointF[] points2 = new PointF[] {
            new PointF(0, 0),
            new PointF(vectorControl.ClientSize.Width, vectorControl.ClientSize.Height)
          };
          vectorControl.ConvertClientToView(points2);
          documentCenter = new PointF(
            points2[0].X + (points2[1].X - points2[0].X) / 2,
            points2[0].Y + (points2[1].Y - points2[0].Y) / 2);
        }

        // The document distance from the start center is scaled by ScaleRatio into control pixels
        // and added to the start scroll offset. The offset is negated because AutoScrollPosition
        // reads back negative but is set with positive values. Example: origin (-100,-50), center
        // (200,150), pointer at document (250,150) and ScaleRatio 2 give offset (100,0) and
        // position (200,50).
        float offsetX = location.X - documentCenter.X;
        float offsetY = location.Y - documentCenter.Y;
        offsetX *= vectorControl.ScaleRatio;
        offsetY *= vectorControl.ScaleRatio;

        location = Point.Ceiling(new PointF(
          -origin.X + offsetX,
          -origin.Y + offsetY));

        this.SetViewPosition(location);
        updatePosition = false;
      }
    }

    /// <summary>
    /// Sets relative position of the image within scrollable viewport.
    /// </summary>
    private void SetViewPosition(Point position) {
      // When rulers are shown, the left ruler strip is invalidated if the vertical position
      // changes and the top strip if the horizontal position changes, so each repaints for the new
      // offset.
      Point currentPosition = vectorControl.AutoScrollPosition;
      if (vectorControl.ShowRule) {
        if (currentPosition.X != position.X || currentPosition.Y != position.Y) {
          if (currentPosition.Y != position.Y) {
            vectorControl.Invalidate(new Rectangle(0, 0, vectorControl.RulerSize, (vectorControl.Height - System.Windows.Forms.SystemInformation.HorizontalScrollBarHeight)));
          }
          if (currentPosition.X != position.X) {
            vectorControl.Invalidate(new Rectangle(0, 0, (vectorControl.Width - System.Windows.Forms.SystemInformation.VerticalScrollBarWidth), vectorControl.RulerSize));
          }
        }
      }

      // On an axis where the scrollable size is smaller than the control there is nothing to
      // scroll, so that coordinate is forced to 0.
      Size scrollSize = vectorControl.AutoScrollMinSize;
      if (scrollSize.Width < vectorControl.Width)
        position.X = 0;
      if (scrollSize.Height < vectorControl.Height)
        position.Y = 0;

      vectorControl.AutoScrollPosition = position;
      vectorControl.IsInteractive = true;
    }

    #endregion

    #region Image management

    /// <summary>
    /// Updates rendered thumbnail image.
    /// </summary>
    private void UpdateImage() {
      // The local flag shadows the field. Rendering happens only when the bitmap is missing or the
      // scale differs from imageScale, and the modified field is also set. Clearing the field
      // before drawing lets later paints reuse the bitmap until the next change.
      bool modified = (bitmap == null) || (imageScale != vectorControl.ScaleRatio);
      if (!modified)
        return;
      if (!this.modified)
        return;
      this.modified = false;

      if (bitmap == null)
        bitmap = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);

      using (Graphics graphics = Graphics.FromImage(bitmap)) {
        SizeF pageSize = vectorControl.DocumentSize;
        if (pageSize.IsEmpty)
          return;

        // Fits the page inside the control less a 20-pixel margin and centers it. Example: a
        // 220x120 control with a client area of the same size and a 400x200 page give ratio
        // min(200/400, 100/200) = 0.5, a 200x100 image and a rectangle at (10,10).
        float ratio = (float)(this.Width - 20) / pageSize.Width;
        ratio = (float)Math.Min(ratio, (float)(this.Height - 20) / pageSize.Height);

        int imageWidth = (int)(pageSize.Width * ratio);
        int imageHeight = (int)(pageSize.Height * ratio);

        int locationX = (this.ClientSize.Width / 2);
        int locationY = (this.ClientSize.Height / 2);

        RectangleF rectangle = new RectangleF(
          (float)locationX - (float)imageWidth / (float)2,
          (float)(locationY - imageHeight / 2),
          (float)imageWidth,
          (float)imageHeight);

        graphics.ResetTransform();
        // The page border is drawn in pixel coordinates before the matrix is set. Translate, then
        // Scale with the default prepend order, maps a document point p to p * ratio + rectangle
        // corner; OnPaint and the mouse code reuse this matrix.
        graphics.DrawRectangle(Pens.Black, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        imageTransformation.Reset();
        imageTransformation.Translate(rectangle.X, rectangle.Y);
        imageTransformation.Scale(ratio, ratio);
        graphics.MultiplyTransform(imageTransformation);

        vectorControl.Document.RenderToGraphics(graphics);
      }
    }

    #endregion

    #region Event handlers

    protected override void OnResize(EventArgs e) {
      base.OnResize(e);
      // The bitmap is sized to the client area, so any resize drops it and forces a new render.
      bitmap = null;
      this.modified = true;
    }

    private void vectorControl_ScaleChanged(object sender, EventArgs e) {
      vectorControl.IsInteractive = true;
    }

    /// <summary>
    /// Also bound to the document's Loaded event and called from BindDocument, so each new scene
    /// drops the cache and repaints.
    /// </summary>
    private void vectorControl_SceneChanged(object sender, EventArgs e) {
      bitmap = null;
      this.modified = true;
      this.Invalidate();
    }

    #endregion

  }
}
