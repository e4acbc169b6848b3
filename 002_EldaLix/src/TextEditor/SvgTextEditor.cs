/*
 * Edits one SVG text element in place on a vector canvas control. The constructor hooks caret,
 * selection and key press events and starts a background thread that toggles the caret every 400
 * ms. Mouse handlers map control points back into element space to find a layout run and character
 * offset, which drive the caret and the selection. Typing, pasting, deleting and splitting change
 * the per-run layouts and the XML nodes behind them, then push an undo record holding the caret
 * position. OnPaint draws the element, then the caret, then the selection overlay; Dispose hands
 * rendering back to the element and detaches the handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
namespace TextEditor
{
	using System.Runtime.CompilerServices;
	using Editor.Commands.PreviousCharacter;

	/// <summary>
	/// Holds the editing state for one text element. The caret and selection objects get a back
	/// reference to this editor, and each key command handler receives this editor when it runs.
	/// </summary>
	internal class SvgTextEditor : CanvasTool
	{
		/// <summary>
		/// Splits pasted clipboard text into lines in PasteText; it is built once in the static
		/// constructor from a string table entry.
		/// </summary>
		internal static System.Text.RegularExpressions.Regex LineBreakPattern;
		/// <summary>
		/// Set to null in Dispose, which is why most methods test it before use.
		/// </summary>
		private EldaLix.SVG.Text.SVGTextElement textElement;
		private EldaLix.Forms.VectorControl control;
		private CaretTracker caret;
		private SelectionModel selection;
		/// <summary>
		/// Runs BlinkCaret until Dispose stops it.
		/// </summary>
		private Thread blinkThread;
		/// <summary>
		/// Gives the fallback line height in GetCharPoint when a character's extent has zero
		/// height.
		/// </summary>
		private System.Drawing.Font defaultFont;
		/// <summary>
		/// Maps a Keys value, with any modifier flags OR'ed in, to the handler that
		/// TryExecuteKeyCommand runs.
		/// </summary>
		private Hashtable keyCommands;
		/// <summary>
		/// Set on a mouse press and cleared on release; while it is false, mouse moves do not
		/// change the selection.
		/// </summary>
		private Boolean isDragging;
		private CompositionWindow compositionWindow;
		/// <summary>
		/// Fixed end of the selection during a drag; OnMouseMove and OnMouseUp extend the range
		/// from here to the point under the pointer.
		/// </summary>
		private Positioning.NodePosition dragAnchor;
		/// <summary>
		/// Reset from OnPaint once the edited element has been detached from the document.
		/// </summary>
		private Modes.TextEditTool ownerTool;
		/// <summary>
		/// Set first in Dispose so that a paint arriving during teardown draws nothing.
		/// </summary>
		private Boolean disposed;
		/// <summary>
		/// Decided once in the constructor from an attribute of the element; it sets the
		/// orientation of the caret line, the caret invalidation strip and the line offsets of new
		/// runs.
		/// </summary>
		private Boolean isVertical;

		/// <summary>
		/// Takes over the element for editing: it suppresses the element's normal rendering,
		/// resolves the element's font, starts the caret blink, wires the events and places the
		/// caret at the start of the first run when one exists.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal SvgTextEditor(EldaLix.SVG.Text.SVGTextElement element, EldaLix.Forms.VectorControl vectorControl, Modes.TextEditTool tool)
		{
			// A placeholder font from the string table; it is replaced below once the element's
			// own family and size are known.
			this.defaultFont = new System.Drawing.Font(Resources2.StringTable.GetLiteral(934), 12);
			this.keyCommands = new Hashtable();
			this.dragAnchor = new Positioning.NodePosition(null, 0);
			this.textElement = element;
			// With rendering off, the element is drawn only by OnPaint, which switches rendering
			// on just for its own draw call.
			this.textElement.RenderEnabled = false;
			this.selection = new SelectionModel(this);
			this.control = vectorControl;
			this.caret = new CaretTracker(this);
			// The attribute value is trimmed before the check, and the flag is set when it equals
			// either of two string table values.
			string direction = this.textElement.GetAttribute(Resources2.StringTable.GetLiteral(948)).Trim();
			this.isVertical = direction == Resources2.StringTable.GetLiteral(976) | direction == Resources2.StringTable.GetLiteral(984);
			// The element is pushed onto the context so that the font size and family resolve
			// through the element's own style.
			Rendering.RenderContext context = this.textElement.OwnerDocument.CreateRenderContext();
			context.PushElement(this.textElement);
			float fontSize = this.textElement.GetFontStyle().GetFontSize(context, this.textElement);
			System.Drawing.FontFamily fontFamily = this.textElement.GetFontStyle().GetFontFamily(context);
			this.defaultFont = new System.Drawing.Font(fontFamily, fontSize);
			this.blinkThread = new Thread(this.BlinkCaret);
			// A background thread does not keep the process alive if the editor is never disposed.
			this.blinkThread.IsBackground = true;
			this.blinkThread.Start();
			// Both handlers are removed again in Dispose.
			this.caret.CaretMoved += this.OnCaretMoved;
			this.selection.SelectionChanged += this.OnSelectionChanged;
			this.RegisterKeyCommands();
			this.control.KeyPress += this.OnKeyPress;
			this.control.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.control.ImeMode = System.Windows.Forms.ImeMode.On;
			this.control.SetContentVisible(true);
			// The context is needed only to resolve the font, so it is disposed once the font
			// exists.
			context.Dispose();
			this.ownerTool = tool;
			// An element with no layouts gets no caret position and is not marked as being edited.
			if (this.textElement != null && this.textElement.GetLayouts().Count > 0)
			{
				this.textElement.InEdit = true;
				this.Caret().MoveTo(this.textElement.GetLayouts()[0], 0);
			}
		}

		/// <summary>
		/// Tears down in a set order. The disposed flag goes up first so OnPaint stops drawing, and
		/// the blink thread is stopped. When the control is rendering, the element is drawn once
		/// into the back buffer as a final pass, so the committed text appears there without the
		/// caret or selection. The handlers are then detached and the references cleared.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Dispose()
		{
			this.disposed = true;
			this.blinkThread.Abort();
			this.blinkThread = null;
			this.defaultFont.Dispose();
			this.control.SetContentVisible(true);
			// The back buffer is drawn only while the control reports that it is rendering.
			if (this.control.IsRendering)
			{
				System.Drawing.Bitmap backBuffer = this.control.GetBackBuffer();
				using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(backBuffer))
				{
					if (this.textElement != null)
					{
						this.textElement.InEdit = false;
						graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
						this.textElement.RenderEnabled = true;
						using (Rendering.RenderContext context = new Rendering.RenderContext(this.textElement.StyleContainer))
						{
							// The final-pass flag and the control's display options make this the
							// element's normal, non-editing look.
							context.IsFinalPass = true;
							context.DisplayOptions = this.control.DisplayOptions;
							this.textElement.SVGRenderer.Draw(graphics, context);
						}
					}
				}
			}
			// Detached before the element reference is cleared, so a late key press cannot reach
			// InsertText.
			this.control.KeyPress -= this.OnKeyPress;
			if (this.textElement != null)
			{
				this.textElement.RenderEnabled = true;
				this.textElement.InEdit = false;
			}
			this.selection.SelectionChanged -= this.OnSelectionChanged;
			this.caret.CaretMoved -= this.OnCaretMoved;
			this.textElement = null;
			this.selection = null;
			this.caret = null;
			base.Dispose();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EldaLix.SVG.Text.SVGTextElement TextElement()
		{
			return this.textElement;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		internal CaretTracker Caret()
		{
			return this.caret;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Boolean IsDisposed()
		{
			return this.disposed;
		}

		/// <summary>
		/// Gives OnPaint the element matrix only while the owner document is updating, and null
		/// otherwise. DrawCaret works the other way and transforms its points itself only when the
		/// document is not updating, so the caret is transformed exactly once in either state.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private System.Drawing.Drawing2D.Matrix GetPaintTransform()
		{
			if (this.textElement != null && this.textElement.OwnerDocument.IsUpdating())
			{
				return this.control.GetElementMatrix(this.textElement);
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal SelectionModel Selection()
		{
			return this.selection;
		}

		/// <summary>
		/// Starts a click or a drag. The control point is mapped into element space with the
		/// inverted element matrix, and HitTest returns the offset and fills in the layout through
		/// its ref argument. A hit sets the anchor, collapses the selection onto it and moves the
		/// caret there. Any exception is swallowed, and the method returns true in each path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Boolean OnMouseDown(System.Windows.Forms.MouseEventArgs args)
		{
			try
			{
				if (args.Button == System.Windows.Forms.MouseButtons.Left || args.Button == System.Windows.Forms.MouseButtons.Right)
				{
					System.Drawing.PointF[] points = new[] { new System.Drawing.PointF(args.X, args.Y) };
					System.Drawing.Drawing2D.Matrix matrix = this.control.GetElementMatrix(this.textElement);
					try
					{
						// Invert changes this matrix in place, so the matrix is disposed in the
						// finally block after use.
						matrix.Invert();
						matrix.TransformPoints(points);
						System.Drawing.PointF point = points[0];
						SvgTextEditing.SvgTextLayout layout = null;
						int offset = this.textElement.HitTest(new EldaLix.SVG.DataType.SVGPoint(point.X, point.Y), ref layout);
						if (layout != null)
						{
							this.dragAnchor = new Positioning.NodePosition(layout, offset);
							this.selection.SetRange(this.dragAnchor, this.dragAnchor);
							this.Caret().MoveTo(layout, offset);
						}
						// Set even when no run was hit, so a drag that starts in empty space can
						// still pick up a run later.
						this.isDragging = true;
					}
					finally
					{
						if (matrix != null)
						{
							matrix.Dispose();
						}
					}
				}
			}
			catch
			{
			}
			return true;
		}

		/// <summary>
		/// Extends the selection while the left button drags. The range runs from the fixed anchor
		/// to the run and offset under the pointer, and the caret follows the moving end.
		/// Exceptions are swallowed and the result is true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Boolean OnMouseMove(System.Windows.Forms.MouseEventArgs args)
		{
			try
			{
				if (args.Button == System.Windows.Forms.MouseButtons.Left && this.isDragging)
				{
					System.Drawing.PointF[] points = new[] { new System.Drawing.PointF(args.X, args.Y) };
					System.Drawing.Drawing2D.Matrix matrix = this.control.GetElementMatrix(this.textElement);
					try
					{
						matrix.Invert();
						matrix.TransformPoints(points);
						System.Drawing.PointF point = points[0];
						SvgTextEditing.SvgTextLayout layout = null;
						int offset = this.textElement.HitTest(new EldaLix.SVG.DataType.SVGPoint(point.X, point.Y), ref layout);
						if (layout != null)
						{
							this.selection.SetRange(this.dragAnchor, new Positioning.NodePosition(layout, offset));
							this.Caret().MoveTo(layout, offset);
						}
					}
					finally
					{
						if (matrix != null)
						{
							matrix.Dispose();
						}
					}
				}
			}
			catch
			{
			}
			return true;
		}

		/// <summary>
		/// Sets the final selection end in the same way as OnMouseMove. isDragging is then cleared
		/// for any button and even after an exception, so a later move without a new press changes
		/// nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Boolean OnMouseUp(System.Windows.Forms.MouseEventArgs args)
		{
			try
			{
				if (args.Button == System.Windows.Forms.MouseButtons.Left && this.isDragging)
				{
					System.Drawing.PointF[] points = new[] { new System.Drawing.PointF(args.X, args.Y) };
					System.Drawing.Drawing2D.Matrix matrix = this.control.GetElementMatrix(this.textElement);
					try
					{
						matrix.Invert();
						matrix.TransformPoints(points);
						System.Drawing.PointF point = points[0];
						SvgTextEditing.SvgTextLayout layout = null;
						int offset = this.textElement.HitTest(new EldaLix.SVG.DataType.SVGPoint(point.X, point.Y), ref layout);
						if (layout != null)
						{
							this.selection.SetRange(this.dragAnchor, new Positioning.NodePosition(layout, offset));
							this.Caret().MoveTo(layout, offset);
						}
					}
					finally
					{
						if (matrix != null)
						{
							matrix.Dispose();
						}
					}
				}
			}
			catch
			{
			}
			this.isDragging = false;
			return true;
		}

		/// <summary>
		/// Draws the live editing view. BeginContainer saves the graphics state and the finally
		/// block restores it, so the transform and smoothing set here do not leak into other
		/// painting.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void OnPaint(System.Windows.Forms.PaintEventArgs args)
		{
			System.Drawing.Graphics graphics = args.Graphics;
			System.Drawing.Drawing2D.GraphicsContainer container = graphics.BeginContainer();
			graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			try
			{
				if (this.disposed)
				{
					return;
				}
				if (this.textElement != null)
				{
					// A detached element cannot be edited any more, so the owning tool is reset
					// instead of drawing.
					if (this.textElement.ParentNode == null)
					{
						this.ownerTool.Reset();
						return;
					}
					// Hides the control's own copy of the content while this tool draws the
					// element; the constructor and Dispose set it visible again.
					this.control.SetContentVisible(false);
					// Rendering is switched on only around this draw call and switched off again
					// below, which keeps the element hidden from every other render path.
					this.textElement.RenderEnabled = true;
					if (this.GetPaintTransform() != null)
					{
						graphics.Transform = this.GetPaintTransform().Clone();
					}
					using (Rendering.RenderContext context = new Rendering.RenderContext(this.textElement.StyleContainer))
					{
						context.ViewTransform = this.control.GetViewTransform();
						this.textElement.SVGRenderer.Draw(graphics, context);
					}
					// The caret and selection are drawn after the text, so they sit on top of it.
					this.DrawCaret(graphics);
					this.DrawSelection(graphics);
					this.textElement.RenderEnabled = false;
				}
			}
			catch
			{
			}
			finally
			{
				graphics.EndContainer(container);
			}
		}

		/// <summary>
		/// Draws the caret as a line one text line long, and only while the blink flag is on and
		/// the selection is empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DrawCaret(System.Drawing.Graphics graphics)
		{
			if (this.caret.IsVisible() && this.selection.IsEmpty())
			{
				SvgTextEditing.SvgTextLayout layout = this.Caret().Layout();
				// The caret's layout may have been removed by an edit. The caret then moves to the
				// start of the first run.
				if (!this.textElement.GetLayouts().Contains(layout))
				{
					layout = null;
					if (this.TextElement().GetLayouts().Count > 0)
					{
						layout = this.TextElement().GetLayouts()[0];
						this.caret.MoveTo(layout, 0);
					}
				}
				System.Drawing.PointF location = layout.GetCharLocation(this.Caret().Offset());
				// Line height is line spacing divided by em height, times the font size. For
				// example, spacing 2355 and em height 2048 at size 12 give about 13.8. When the
				// layout has no display font, 100 is used.
				float lineHeight = 100f;
				if (layout.DisplayFont != null)
				{
					lineHeight = (float)layout.FontInstance.FontFamily.GetLineSpacing(System.Drawing.FontStyle.Regular) / (float)layout.FontInstance.FontFamily.GetEmHeight(System.Drawing.FontStyle.Regular) * layout.FontInstance.Size;
				}
				System.Drawing.PointF[] line = new[] { new System.Drawing.PointF(location.X, location.Y), new System.Drawing.PointF(location.X, location.Y + lineHeight) };
				// In vertical text the caret becomes a horizontal segment of the same length.
				if (this.isVertical)
				{
					line = new[] { new System.Drawing.PointF(location.X, location.Y), new System.Drawing.PointF(location.X + lineHeight, location.Y) };
				}
				if (this.textElement.OwnerDocument.IsUpdating() == false)
				{
					this.control.GetElementMatrix(this.textElement).TransformPoints(line);
				}
				graphics.DrawLine(System.Drawing.Pens.Black, line[0], line[1]);
			}
		}

		/// <summary>
		/// Gives the element-space position of a character's caret, transformed into control
		/// coordinates.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private System.Drawing.Point GetCaretPoint(int charIndex)
		{
			return this.GetCharPoint(charIndex, true);
		}

		/// <summary>
		/// Finds where a character starts from its extent box, optionally mapped through the
		/// element matrix, and returns the first point rounded to whole pixels.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private System.Drawing.Point GetCharPoint(int charIndex, Boolean transform)
		{
			EldaLix.SVG.DataType.SVGRect extent = this.textElement.GetExtentOfChar(charIndex);
			float x = extent.X;
			float y = extent.Y;
			float height = extent.Height;
			System.Drawing.RectangleF rect = extent.GDIRect;
			// A zero-height extent has no usable position. The element's first x plus its first
			// dx, and its first y plus its first dy, are used instead; for example, x 10 and dx 5
			// give 15. Height then comes from the default font's line metrics.
			if (rect.Height == 0)
			{
				EldaLix.SVG.Text.SVGTextElement element = this.textElement;
				if (element.X.NumberOfItems > 0)
				{
					EldaLix.SVG.DataType.SVGLength xLength = element.X.GetItem(0);
					x = xLength.Value;
				}
				if (element.Dx.NumberOfItems > 0)
				{
					x = x + element.Dx.GetItem(0).Value;
				}
				if (element.Y.NumberOfItems > 0)
				{
					EldaLix.SVG.DataType.SVGLength yLength = element.Y.GetItem(0);
					y = yLength.Value;
				}
				if (element.Dy.NumberOfItems > 0)
				{
					y = y + element.Dy.GetItem(0).Value;
				}
				height = this.defaultFont.FontFamily.GetLineSpacing(System.Drawing.FontStyle.Regular) / this.defaultFont.FontFamily.GetEmHeight(System.Drawing.FontStyle.Regular) * this.defaultFont.Size;
			}
			System.Drawing.PointF[] points = new[] { new System.Drawing.PointF(x, y), new System.Drawing.PointF(x, y + height) };
			// GetLayoutAtChar takes the index by ref, so charIndex may differ after this call.
			SvgTextEditing.SvgTextLayout layout = this.textElement.GetLayoutAtChar(ref charIndex);
			if (layout != null && (layout.LayoutFormat.FormatFlags & System.Drawing.StringFormatFlags.DirectionVertical) == System.Drawing.StringFormatFlags.DirectionVertical)
			{
				height = extent.Width;
				points = new[] { new System.Drawing.PointF(x, y), new System.Drawing.PointF(x + height, y) };
			}
			if (transform)
			{
				this.control.GetElementMatrix(this.textElement).TransformPoints(points);
			}
			System.Drawing.PointF result = points[0];
			return System.Drawing.Point.Round(result);
		}

		/// <summary>
		/// Flips the caret's visibility and invalidates the caret area every 400 ms. The loop has
		/// no exit of its own and runs until Dispose stops the thread. Invalidation from this
		/// thread goes through InvalidateRegion, which hands the call to the control's thread.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BlinkCaret()
		{
			if (this.textElement == null)
			{
				return;
			}
			while (true)
			{
				this.caret.SetVisible(!this.caret.IsVisible());
				this.InvalidateCaretAt(this.Caret().Layout(), this.Caret().Offset());
				Thread.Sleep(400);
			}
		}

		/// <summary>
		/// Highlights the selection run by run, from the start run to the end run. Each run gets
		/// one rectangle from the start offset's location to the end offset's location, with the
		/// run's bounds height as the band thickness. The rectangle is mapped through the element
		/// matrix and filled with a native call on the device context, using the raster operation
		/// set below.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DrawSelection(System.Drawing.Graphics graphics)
		{
			if (this.textElement == null)
			{
				return;
			}
			if (this.selection.IsEmpty() == false)
			{
				Positioning.NodePosition start = this.selection.Start();
				Positioning.NodePosition end = this.selection.End();
				List<SvgTextEditing.SvgTextLayout> layouts = this.textElement.GetLayouts();
				// For example, start (run 1, offset 3) and end (run 2, offset 4) cover run 1 from
				// 3 to its end and run 2 from 0 to 4; runs in between are covered in full.
				int first = layouts.IndexOf(start.Node);
				int last = layouts.IndexOf(end.Node);
				// The device context locks the Graphics object until ReleaseHdc below; no managed
				// drawing can happen on it in between.
				IntPtr hdc = graphics.GetHdc();
				GdiNative.SetRop2(hdc, 6);
				using (System.Drawing.Drawing2D.Matrix matrix = this.control.GetElementMatrix(this.textElement))
				{
					using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
					{
						for (int index = first; index <= last; index++)
						{
							if (index < layouts.Count)
							{
								SvgTextEditing.SvgTextLayout layout = layouts[index];
								System.Drawing.RectangleF bounds = layout.Bounds;
								int from = 0;
								int to = layout.Text.Length;
								if (index == first)
								{
									from = start.Offset;
								}
								if (index == last)
								{
									to = end.Offset;
								}
								System.Drawing.PointF fromPoint = layout.GetCharLocation(from);
								System.Drawing.PointF toPoint = layout.GetCharLocation(to);
								// The path is reset for each run, so only that run's rectangle is
								// filled.
								path.Reset();
								if ((layout.LayoutFormat.FormatFlags & System.Drawing.StringFormatFlags.DirectionVertical) != System.Drawing.StringFormatFlags.DirectionVertical)
								{
									path.AddRectangle(new System.Drawing.RectangleF(fromPoint.X, fromPoint.Y, toPoint.X - fromPoint.X, bounds.Height));
								}
								else
								{
									path.AddRectangle(new System.Drawing.RectangleF(fromPoint.X, fromPoint.Y, bounds.Height, toPoint.Y - fromPoint.Y));
								}
								path.Transform(matrix);
								GdiNative.FillPath(hdc, path);
							}
						}
					}
				}
				graphics.ReleaseHdc(hdc);
			}
		}


		/// <summary>
		/// Invalidates the old range so its highlight is erased, and the new range so it is drawn.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnSelectionChanged(object sender, SelectionChangedEventArgs args)
		{
			this.InvalidateSelectionRange(args.OldStart, args.OldEnd);
			this.InvalidateSelectionRange(args.NewStart, args.NewEnd);
		}

		/// <summary>
		/// Repaints a narrow strip around a caret position. The strip is 3 units wide and one line
		/// height plus 4 long, starting 1 unit before the caret; in vertical text the two sizes
		/// swap. For example, a caret at (20, 30) with line height 14 gives the rectangle (19, 29,
		/// 3, 18) before transformation. Layouts that are no longer in the element are ignored, and
		/// exceptions are swallowed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void InvalidateCaretAt(SvgTextEditing.SvgTextLayout layout, int offset)
		{
			try
			{
				if (layout != null && this.textElement != null && this.textElement.GetLayouts().Contains(layout))
				{
					System.Drawing.PointF location = layout.GetCharLocation(offset);
					float lineHeight = 100f;
					if (layout.DisplayFont != null)
					{
						lineHeight = (float)layout.FontInstance.FontFamily.GetLineSpacing(System.Drawing.FontStyle.Regular) / (float)layout.FontInstance.FontFamily.GetEmHeight(System.Drawing.FontStyle.Regular) * layout.FontInstance.Size;
					}
					using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
					{
						if (this.isVertical)
						{
							path.AddRectangle(new System.Drawing.RectangleF(location.X - 1, location.Y - 1, lineHeight + 4, 3));
						}
						else
						{
							path.AddRectangle(new System.Drawing.RectangleF(location.X - 1, location.Y - 1, 3, lineHeight + 4));
						}
						path.Transform(this.control.GetElementMatrix(this.textElement));
						using (System.Drawing.Region region = new System.Drawing.Region(path))
						{
							this.InvalidateRegion(region);
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Repaints the area that newly inserted text may cover. The area starts at the insertion
		/// point and runs to the right edge of whichever is wider, the run's bounds or the
		/// element's path bounds, plus room for the new characters. It is padded on every side by
		/// the control's handle size. The run's stored bounds are also widened by that room, so
		/// later invalidations reach the inserted text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void InvalidateInsertedRange(SvgTextEditing.SvgTextLayout layout, int start, int length)
		{
			try
			{
				if (this.textElement != null && layout != null && this.textElement.GetLayouts().Contains(layout) && length > 0)
				{
					System.Drawing.RectangleF bounds = layout.Bounds;
					float lineHeight = 100f;
					float extra = 100f;
					if (layout.DisplayFont != null)
					{
						// For example, a run 14 units high with one inserted character gets extra
						// 28 and line height 28.
						extra = layout.Bounds.Height * (length + 1);
						lineHeight = layout.Bounds.Height * 2;
						// Bounds this small suggest the run has not been measured yet. Font
						// metrics are used instead: extra becomes line height times length, and
						// line height becomes twice the font line height.
						if (extra <= 3)
						{
							extra = (float)layout.FontInstance.FontFamily.GetLineSpacing(System.Drawing.FontStyle.Regular) / (float)layout.FontInstance.FontFamily.GetEmHeight(System.Drawing.FontStyle.Regular) * layout.FontInstance.Size;
							lineHeight = extra * 2;
							extra = extra * length;
						}
					}
					System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
					try
					{
						System.Drawing.RectangleF area = ((Drawing.IPathProvider)this.textElement).GPath.GetBounds();
						// An element with an empty path falls back to the run's bounds.
						if (area.IsEmpty)
						{
							area = bounds;
						}
						int startIndex = Math.Max(0, start);
						System.Drawing.PointF origin = layout.GetCharLocation(startIndex);
						area.Width = (float)Math.Max(bounds.Right, area.Right) - origin.X + extra;
						area.X = origin.X;
						area.Height = lineHeight;
						bounds.Width += extra;
						// In vertical text the area grows downward instead: its width is the extra
						// room, and its height runs from the insertion point past the lower of the
						// two bottoms by one line height plus 1.
						if (this.isVertical)
						{
							area.Y = origin.Y;
							area.Width = extra;
							area.Height = (float)Math.Max(bounds.Bottom, area.Bottom) - origin.Y + lineHeight + 1;
							bounds.Height += lineHeight;
						}
						layout.Bounds = bounds;
						path.AddRectangle(new System.Drawing.RectangleF(origin.X - this.control.HandleSize, origin.Y - this.control.HandleSize, area.Width + 2 * this.control.HandleSize, area.Height + 2 * this.control.HandleSize));
						path.Transform(this.control.GetElementMatrix(this.textElement));
						using (System.Drawing.Region region = new System.Drawing.Region(path))
						{
							this.InvalidateRegion(region);
						}
					}
					finally
					{
						if (path != null)
						{
							path.Dispose();
						}
					}
				}
			}
			catch (Exception ex)
			{
				Console.Write(ex.Message);
			}
		}

		/// <summary>
		/// Repaints the runs between two positions without drawing anything. It does nothing when
		/// the positions are equal or either has no run. The run indices are put in ascending order
		/// if the start run comes after the end run. Each run's rectangle is padded by half the
		/// handle size, so for a handle size of 7 the integer division gives a 3-unit margin.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void InvalidateSelectionRange(Positioning.NodePosition start, Positioning.NodePosition end)
		{
			try
			{
				if (start == end || start.Node == null || end.Node == null)
				{
					return;
				}
				List<SvgTextEditing.SvgTextLayout> layouts = this.textElement.GetLayouts();
				int first = layouts.IndexOf(start.Node);
				int last = layouts.IndexOf(end.Node);
				if (first > last)
				{
					int swap = first;
					first = last;
					last = swap;
				}
				using (System.Drawing.Drawing2D.Matrix matrix = this.control.GetElementMatrix(this.textElement))
				{
					using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
					{
						for (int index = first; index <= last; index++)
						{
							// IndexOf returns -1 for a run that is not in the element, and such
							// indices are skipped.
							if (index >= 0 && index < layouts.Count)
							{
								SvgTextEditing.SvgTextLayout layout = layouts[index];
								System.Drawing.RectangleF bounds = layout.Bounds;
								int from = 0;
								int to = layout.Text.Length;
								if (index == first)
								{
									from = start.Offset;
								}
								if (index == last)
								{
									to = end.Offset;
								}
								System.Drawing.PointF fromPoint = layout.GetCharLocation(from);
								System.Drawing.PointF toPoint = layout.GetCharLocation(to);
								int margin = this.control.HandleSize / 2;
								if ((layout.LayoutFormat.FormatFlags & System.Drawing.StringFormatFlags.DirectionVertical) != System.Drawing.StringFormatFlags.DirectionVertical)
								{
									path.AddRectangle(new System.Drawing.RectangleF(fromPoint.X - margin, fromPoint.Y - margin, toPoint.X - fromPoint.X + 2 * margin, bounds.Height + 2 * margin));
								}
								else
								{
									path.AddRectangle(new System.Drawing.RectangleF(fromPoint.X - margin, fromPoint.Y - margin, bounds.Width + margin * 2, toPoint.Y - fromPoint.Y + 2 * margin));
								}
								path.Transform(matrix);
								using (System.Drawing.Region region = new System.Drawing.Region(path))
								{
									this.InvalidateRegion(region);
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Console.Write(ex.Message);
			}
		}


		/// <summary>
		/// Invalidation must run on the control's thread. Off that thread, the method calls itself
		/// again through Invoke, which waits until the control's thread has handled it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InvalidateRegion(System.Drawing.Region region)
		{
			if (this.control.InvokeRequired == false)
			{
				this.control.Invalidate(region);
				return;
			}
			RegionInvoker invoker = new RegionInvoker(this.InvalidateRegion);
			this.control.Invoke(invoker, new object[] { region });
		}

		private delegate void RegionInvoker(System.Drawing.Region rg);

		/// <summary>
		/// Fills the command table. Modified keys are stored as the key OR'ed with Shift or
		/// Control, so lookups must pass the same combined value. Up and Down use the same handler
		/// types as Left and Right, and Return maps to a selection collapse command.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RegisterKeyCommands()
		{
			this.keyCommands[System.Windows.Forms.Keys.Left] = new PreviousCharacterCommand();
			this.keyCommands[System.Windows.Forms.Keys.Right] = new Editor.Commands.NextCharacter.NextCharacterCommand();
			this.keyCommands[System.Windows.Forms.Keys.Home] = new Editor.Commands.FirstLine.FirstLineCommand();
			this.keyCommands[System.Windows.Forms.Keys.End] = new Editor.Commands.LineEnd.LineEndCommand();
			this.keyCommands[System.Windows.Forms.Keys.Up] = new PreviousCharacterCommand();
			this.keyCommands[System.Windows.Forms.Keys.Down] = new Editor.Commands.NextCharacter.NextCharacterCommand();
			this.keyCommands[System.Windows.Forms.Keys.Left | System.Windows.Forms.Keys.Shift] = new ShiftSelectCommand();
			this.keyCommands[System.Windows.Forms.Keys.Right | System.Windows.Forms.Keys.Shift] = new ShiftRightSelectCommand();
			this.keyCommands[System.Windows.Forms.Keys.Home | System.Windows.Forms.Keys.Shift] = new MiddleShiftCommand();
			this.keyCommands[System.Windows.Forms.Keys.End | System.Windows.Forms.Keys.Shift] = new LeftRightShiftCommand();
			this.keyCommands[System.Windows.Forms.Keys.A | System.Windows.Forms.Keys.Control] = new SelectAllCommand();
			this.keyCommands[System.Windows.Forms.Keys.Delete] = new DeleteKeyCommand();
			this.keyCommands[System.Windows.Forms.Keys.Back] = new BackspaceKeyCommand();
			this.keyCommands[System.Windows.Forms.Keys.Tab] = new TabKeyCommand();
			this.keyCommands[System.Windows.Forms.Keys.Escape] = new EscapeKeyCommand();
			this.keyCommands[System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Control] = new CopyCommand();
			this.keyCommands[System.Windows.Forms.Keys.X | System.Windows.Forms.Keys.Control] = new CutCommand();
			this.keyCommands[System.Windows.Forms.Keys.V | System.Windows.Forms.Keys.Control] = new PasteCommand();
			this.keyCommands[System.Windows.Forms.Keys.Clear] = new ClearKeyCommand();
			this.keyCommands[System.Windows.Forms.Keys.Return] = new Editor.Commands.Collapse.CollapseSelectionCommand();
		}

		/// <summary>
		/// The Hashtable indexer returns null for a key it lacks. An unmapped key therefore yields
		/// false and is left to the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Boolean TryExecuteKeyCommand(System.Windows.Forms.Keys keys)
		{
			ActionHandling.ActionHandler handler = (ActionHandling.ActionHandler)this.keyCommands[keys];
			if (handler != null)
			{
				handler.Handle(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Types one printable character, then commits the undo records that the insert produced.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnKeyPress(System.Object Sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			Char keyChar = e.KeyChar;
			// Characters below 32 are control codes. Back, Tab, Return and Escape are handled
			// through the key command table instead.
			if (keyChar < 32)
			{
				return;
			}
			this.InsertText(keyChar.ToString());
			this.TextElement().OwnerDocument.CommitUndoRecords();
		}

		/// <summary>
		/// Replaces the selection with the given text at the caret. Recording is switched on for
		/// the edit and restored to its earlier state afterwards. Nothing happens while the element
		/// is detached or the caret has no run.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void InsertText(string text)
		{
			if (this.textElement != null && this.textElement.ParentNode != null)
			{
				Boolean wasRecording = this.control.GetDocument().IsRecording();
				this.control.GetDocument().SetRecording(true);
				// Deleting first makes typing over a selection replace it, and it moves the caret
				// to the selection start before the offset is read.
				this.DeleteSelection();
				int start = this.caret.Offset();
				int offset = start;
				SvgTextEditing.SvgTextLayout layout = this.Caret().Layout();
				if (layout != null)
				{
					layout.InsertText(start, text);
					offset += text.Length;
					// The undo record is pushed before the caret moves, so it holds the insertion
					// point. For example, with the caret at 5, inserting "ab" records offset 5,
					// and the caret then goes to 7.
					this.PushUndoState();
					this.Caret().MoveTo(this.Caret().Layout(), offset);
					this.InvalidateInsertedRange(layout, start, text.Length);
				}
				this.control.GetDocument().SetRecording(wasRecording);
			}
		}

		/// <summary>
		/// Removes the selected text across one or more runs, then collapses both the selection and
		/// the caret to the selection start. Recording is switched on for the edit and restored
		/// afterwards. An empty selection does nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DeleteSelection()
		{
			if (this.selection.IsEmpty() == false)
			{
				Boolean wasRecording = this.control.GetDocument().IsRecording();
				this.control.GetDocument().SetRecording(true);
				int startOffset = this.selection.Start().Offset;
				int endOffset = this.selection.End().Offset;
				SvgTextEditing.SvgTextLayout startLayout = this.selection.Start().Node;
				SvgTextEditing.SvgTextLayout endLayout = this.selection.End().Node;
				int first = this.textElement.GetLayouts().IndexOf(startLayout);
				int last = this.textElement.GetLayouts().IndexOf(endLayout);
				List<SvgTextEditing.SvgTextLayout> layouts = this.textElement.GetLayouts();
				// The repaint area is marked before the text changes, because text after the
				// deletion shifts. A single-run selection repaints to the end of that run; a
				// multi-run selection repaints to the end of the element's last run.
				if (first == last)
				{
					this.InvalidateSelectionRange(this.selection.Start(), new Positioning.NodePosition(this.selection.End().Node, this.selection.End().Node.Text.Length));
				}
				else
				{
					SvgTextEditing.SvgTextLayout lastLayout = layouts[layouts.Count - 1];
					this.InvalidateSelectionRange(this.selection.Start(), new Positioning.NodePosition(lastLayout, lastLayout.Text.Length));
				}
				// Trims the runs from the start run up to, but not including, the end run. A run
				// left empty, other than the start run, loses its text node, its span if it has
				// one, and its layout. Both last and index then step back, because the following
				// runs have moved down one place.
				for (int index = first; index < last; index++)
				{
					if (index >= 0 && index < layouts.Count)
					{
						SvgTextEditing.SvgTextLayout layout = layouts[index];
						int from = 0;
						int to = layout.Text.Length;
						if (index == first)
						{
							from = startOffset;
						}
						if (index == last)
						{
							to = endOffset;
						}
						string remaining = layout.RemoveText(from, to - from);
						if (remaining.Length == 0 && index != first)
						{
							if (layout.TextNode != null && layout.TextNode.ParentNode != null)
							{
								((EldaLix.SVG.SVGElement)layout.TextNode.ParentNode).RemoveChildNode(layout.TextNode);
							}
							if (layout.ContentElement is EldaLix.SVG.Text.SVGTSpanElement && layout.ContentElement.ParentNode != null)
							{
								((EldaLix.SVG.SVGElement)layout.ContentElement.ParentNode).RemoveChildNode(layout.ContentElement);
							}
							this.textElement.RemoveLayout(layout);
							last--;
							index--;
						}
					}
				}
				// If the range crossed runs, the end run's text after endOffset moves onto the
				// start run, and the end run's text node, its span if it has one, and its layout
				// are dropped.
				if (last > first)
				{
					// For example, a selection from offset 2 of "Hello" to offset 2 of "world"
					// leaves "He" and appends "rld", giving "Herld".
					string tail = endLayout.Text.Substring(endOffset);
					if (tail.Length > 0)
					{
						startLayout.AppendText(tail);
					}
					if (endLayout.TextNode != null && endLayout.TextNode.ParentNode != null)
					{
						((EldaLix.SVG.SVGElement)endLayout.TextNode.ParentNode).RemoveChildNode(endLayout.TextNode);
					}
					if (endLayout.ContentElement is EldaLix.SVG.Text.SVGTSpanElement && endLayout.ContentElement.ParentNode != null)
					{
						((EldaLix.SVG.SVGElement)endLayout.ContentElement.ParentNode).RemoveChildNode(endLayout.ContentElement);
					}
					this.textElement.RemoveLayout(endLayout);
				}
				else
				{
					startLayout.RemoveText(startOffset, endOffset - startOffset);
				}
				this.Caret().MoveTo(startLayout, startOffset);
				this.selection.SetRange(this.selection.Start(), this.selection.Start());
				this.control.GetDocument().SetRecording(wasRecording);
			}
		}

		/// <summary>
		/// Reports which canvas commands stay available while text is being edited. Commands that
		/// arrange or transform whole elements are off, Copy and Cut need a non-empty selection,
		/// and Paste needs text on the clipboard. Behaviors not listed here fall through as
		/// enabled.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Boolean IsBehaviorEnabled(EldaLix.Forms.Behavior behavior)
		{
			Boolean enabled = true;
			System.Windows.Forms.IDataObject data;
			switch (behavior)
			{
				case EldaLix.Forms.Behavior.AdjustLayer:
					enabled = false;
					break;
				case EldaLix.Forms.Behavior.AlignElements:
					enabled = false;
					break;
				case EldaLix.Forms.Behavior.Distriute:
					enabled = false;
					break;
				case EldaLix.Forms.Behavior.Group:
					enabled = false;
					break;
				case EldaLix.Forms.Behavior.UnGroup:
					enabled = false;
					break;
				case EldaLix.Forms.Behavior.AdjustSize:
					enabled = false;
					break;
				case EldaLix.Forms.Behavior.SelectNone:
					enabled = true;
					break;
				case EldaLix.Forms.Behavior.Copy:
					enabled = this.selection.IsEmpty() == false;
					break;
				case EldaLix.Forms.Behavior.Cut:
					enabled = this.selection.IsEmpty() == false;
					break;
				case EldaLix.Forms.Behavior.Paste:
					data = System.Windows.Forms.Clipboard.GetDataObject();
					enabled = data.GetDataPresent(System.Windows.Forms.DataFormats.Text);
					break;
				case EldaLix.Forms.Behavior.Undo:
					enabled = true;
					break;
				case EldaLix.Forms.Behavior.Redo:
					enabled = true;
					break;
				case EldaLix.Forms.Behavior.Delete:
					enabled = true;
					break;
				case EldaLix.Forms.Behavior.SelectAll:
					enabled = true;
					break;
				case EldaLix.Forms.Behavior.Transform:
					enabled = false;
					break;
			}
			return enabled;
		}

		/// <summary>
		/// Puts the selected text on the clipboard as plain text. It joins the selected part of
		/// each run from the start run to the end run. Nothing is placed on the clipboard when the
		/// result is empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void CopySelection()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			SvgTextEditing.SvgTextLayout startLayout = this.selection.Start().Node;
			SvgTextEditing.SvgTextLayout endLayout = this.selection.End().Node;
			int first = this.textElement.GetLayouts().IndexOf(startLayout);
			int last = this.textElement.GetLayouts().IndexOf(endLayout);
			for (int index = first; index <= last; index++)
			{
				SvgTextEditing.SvgTextLayout layout = this.textElement.GetLayouts()[index];
				int from = 0;
				int to = layout.Text.Length;
				if (index == first)
				{
					from = this.selection.Start().Offset;
				}
				if (index == last)
				{
					to = this.selection.End().Offset;
				}
				EldaLix.SVG.Text.SVGTSpanElement span = layout.ContentElement as EldaLix.SVG.Text.SVGTSpanElement;
				if (span != null)
				{
					// A run after the first whose span has a line offset, dy in horizontal text or
					// dx in vertical text, starts a new line. A string table separator is written
					// before it.
					if (span.Dy.NumberOfItems > 0 && this.isVertical == false || this.isVertical && span.Dx.NumberOfItems > 0)
					{
						if (index > first)
						{
							builder.Append(Resources2.StringTable.GetLiteral(998));
						}
					}
				}
				builder.Append(layout.Text.Substring(from, to - from));
			}
			if (builder.Length > 0)
			{
				System.Windows.Forms.DataObject data = new System.Windows.Forms.DataObject(System.Windows.Forms.DataFormats.Text, builder.ToString());
				System.Windows.Forms.Clipboard.SetDataObject(data);
			}
		}

		/// <summary>
		/// Removes the full text of every run. When the string that RemoveText returns is empty,
		/// the run's text node and layout are dropped, and the counters step back so the run that
		/// moved into this index is not skipped. Any run left afterwards gets the caret and a
		/// collapsed selection at its start, and the caret is made visible.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RemoveEmptyRuns()
		{
			int start = 0;
			for (int last = this.textElement.GetLayouts().Count - 1, index = start; index <= last; index++)
			{
				SvgTextEditing.SvgTextLayout layout = this.textElement.GetLayouts()[index];
				int from = 0;
				int to = layout.Text.Length;
				string remaining = layout.RemoveText(from, to - from);
				if (remaining.Length == 0)
				{
					((EldaLix.SVG.SVGElement)layout.TextNode.ParentNode).RemoveChildNode(layout.TextNode);
					this.textElement.RemoveLayout(layout);
					last--;
					index--;
				}
			}
			if (this.textElement.GetLayouts().Count > 0)
			{
				SvgTextEditing.SvgTextLayout firstLayout = this.textElement.GetLayouts()[0];
				Positioning.NodePosition position = new Positioning.NodePosition(firstLayout, 0);
				this.selection.SetRange(position, position);
				this.Caret().MoveTo(firstLayout, 0);
			}
			this.caret.SetVisible(true);
		}


		/// <summary>
		/// Breaks a run into two spans at a position, so the text after the position starts a new
		/// line. The head span keeps the text before the offset. The tail span gets the rest, plus
		/// line start attributes: one copied from the element or set to a default, and one set to
		/// the line height, negated for vertical text. The new layouts replace the old one at its
		/// index, the caret moves to the start of the tail, and an undo record is pushed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SplitRunAt(Positioning.NodePosition position)
		{
			Boolean wasRecording = this.control.GetDocument().IsRecording();
			this.control.GetDocument().SetRecording(true);
			SvgTextEditing.SvgTextLayout layout = position.Node;
			if (layout != null)
			{
				// The offset is read before DeleteSelection runs, so it refers to the text as it
				// was before any selected text is removed.
				int offset = position.Offset;
				this.DeleteSelection();
				// Automatic updates stay off while nodes and layouts are rebuilt, and the earlier
				// setting is restored at the end.
				Boolean autoUpdate = this.textElement.AutoUpdate;
				this.textElement.AutoUpdate = false;
				// For example, "Hello" split at 2 gives the head "He" and the tail "llo".
				string headText = layout.Text.Substring(0, offset);
				string tailText = layout.Text.Substring(offset);
				System.Xml.XmlText headNode = this.control.GetDocument().CreateTextNode(headText);
				System.Xml.XmlText tailNode = this.control.GetDocument().CreateTextNode(tailText);
				EldaLix.SVG.Text.SVGTSpanElement template = null;
				System.Xml.XmlNode parent = null;
				System.Xml.XmlNode replaced = null;
				EldaLix.SVG.Document.SVGDocument document = this.control.GetDocument();
				// A run inside a tspan is replaced by two shallow clones of that tspan. A bare
				// text node is replaced inside its content element by two new tspans.
				if (layout.ContentElement is EldaLix.SVG.Text.SVGTSpanElement)
				{
					template = (EldaLix.SVG.Text.SVGTSpanElement)layout.ContentElement;
					parent = layout.ContentElement.ParentNode;
					replaced = layout.ContentElement;
				}
				else
				{
					template = (EldaLix.SVG.Text.SVGTSpanElement)document.CreateElement(document.Prefix, Resources2.StringTable.GetLiteral(1004), document.NamespaceURI);
					parent = layout.ContentElement;
					replaced = layout.TextNode;
				}
				if (parent != null && replaced != null)
				{
					System.Xml.XmlNode nextSibling = replaced.NextSibling;
					// Recording is off while the detached spans are built and filled, and it is
					// switched back on before they are inserted into the document.
					document.SetRecording(false);
					EldaLix.SVG.Text.SVGTSpanElement headSpan = (EldaLix.SVG.Text.SVGTSpanElement)template.CloneNode(false);
					headSpan.AppendChildNode(headNode);
					EldaLix.SVG.Text.SVGTSpanElement tailSpan = (EldaLix.SVG.Text.SVGTSpanElement)template.CloneNode(false);
					float lineHeight = (float)layout.DisplayFont.FontFamily.GetLineSpacing(System.Drawing.FontStyle.Regular) / (float)layout.DisplayFont.FontFamily.GetEmHeight(System.Drawing.FontStyle.Regular) * layout.DisplayFont.Size;
					// The invariant culture writes the number with a dot, such as 13.8, whatever
					// the user's locale is.
					string lineHeightText = lineHeight.ToString(System.Globalization.CultureInfo.InvariantCulture);
					if (this.isVertical == false)
					{
						tailSpan.SetAttributeValue(Resources2.StringTable.GetLiteral(1018), this.textElement.HasAttribute(Resources2.StringTable.GetLiteral(1018)) ? this.textElement.GetAttribute(Resources2.StringTable.GetLiteral(1018)) : Resources2.StringTable.GetLiteral(1024));
						tailSpan.SetAttributeValue(Resources2.StringTable.GetLiteral(1030), lineHeightText);
					}
					else
					{
						tailSpan.SetAttributeValue(Resources2.StringTable.GetLiteral(1038), this.textElement.HasAttribute(Resources2.StringTable.GetLiteral(1038)) ? this.textElement.GetAttribute(Resources2.StringTable.GetLiteral(1038)) : Resources2.StringTable.GetLiteral(1024));
						tailSpan.SetAttributeValue(Resources2.StringTable.GetLiteral(1044), (-lineHeight).ToString(System.Globalization.CultureInfo.InvariantCulture));
					}
					tailSpan.AppendChildNode(tailNode);
					document.SetRecording(true);
					int layoutIndex = this.textElement.GetLayouts().IndexOf(layout);
					// Both new spans are inserted before the replaced node's old next sibling, or
					// appended when there is none, so they take its place in order.
					if (nextSibling != null)
					{
						headSpan = ((EldaLix.SVG.SVGElement)parent).InsertChildBefore(headSpan, nextSibling);
					}
					else
					{
						headSpan = ((EldaLix.SVG.SVGElement)parent).AppendChildNode(headSpan);
					}
					// The insert call returns the span that is now in the document, and the layout
					// is built from that span's text child.
					headNode = (System.Xml.XmlText)headSpan.FirstChild;
					// The new layouts get fresh copies of the run's font and format.
					System.Drawing.Font font = new System.Drawing.Font(layout.DisplayFont.FontFamily.Name, layout.DisplayFont.Size, layout.DisplayFont.Style);
					System.Drawing.StringFormat format = new System.Drawing.StringFormat(layout.LayoutFormat);
					SvgTextEditing.SvgTextLayout headLayout = new SvgTextEditing.SvgTextLayout(headNode.Value, font, format, headSpan);
					headLayout.TextNode = headNode;
					this.textElement.InsertLayout(layoutIndex, headLayout);
					layoutIndex = layoutIndex + 1;
					if (nextSibling != null)
					{
						tailSpan = ((EldaLix.SVG.SVGElement)parent).InsertChildBefore(tailSpan, nextSibling);
					}
					else
					{
						tailSpan = ((EldaLix.SVG.SVGElement)parent).AppendChildNode(tailSpan);
					}
					tailNode = (System.Xml.XmlText)tailSpan.FirstChild;
					SvgTextEditing.SvgTextLayout tailLayout = new SvgTextEditing.SvgTextLayout(tailNode.Value, font, format, tailSpan);
					tailLayout.TextNode = tailNode;
					this.textElement.InsertLayout(layoutIndex, tailLayout);
					if (replaced.ParentNode is EldaLix.SVG.SVGElement)
					{
						((EldaLix.SVG.SVGElement)replaced.ParentNode).RemoveChildNode(replaced);
					}
					this.textElement.RemoveLayout(layout);
					this.textElement.AutoUpdate = autoUpdate;
					this.PushUndoState();
					this.Caret().MoveTo(tailLayout, 0);
					this.control.Invalidate();
				}
			}
			this.control.GetDocument().SetRecording(wasRecording);
		}

		/// <summary>
		/// Keeps the input method's composition window next to the caret. The window is created
		/// with the control's handle on the first caret move; after that only its font is
		/// refreshed. It is placed 2 pixels right of the caret's top point in control coordinates.
		/// Then the old and new caret spots are both invalidated so the caret is redrawn in its new
		/// place.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnCaretMoved(object sender, CaretUpdateEventArgs args)
		{
			if (this.compositionWindow == null)
			{
				this.compositionWindow = new CompositionWindow(this.control.Handle, this.control.Font);
			}
			else
			{
				this.compositionWindow.Font = this.control.Font;
			}
			SvgTextEditing.SvgTextLayout layout = this.Caret().Layout();
			if (layout != null && layout.DisplayFont != null)
			{
				System.Drawing.PointF location = layout.GetCharLocation(this.Caret().Offset());
				float lineHeight = 100f;
				if (layout.DisplayFont != null)
				{
					lineHeight = (float)layout.DisplayFont.FontFamily.GetLineSpacing(System.Drawing.FontStyle.Regular) / (float)layout.DisplayFont.FontFamily.GetEmHeight(System.Drawing.FontStyle.Regular) * layout.DisplayFont.Size;
				}
				System.Drawing.PointF[] line = new[] { new System.Drawing.PointF(location.X, location.Y), new System.Drawing.PointF(location.X, location.Y + lineHeight) };
				if (this.isVertical)
				{
					line = new[] { new System.Drawing.PointF(location.X, location.Y), new System.Drawing.PointF(location.X + lineHeight, location.Y) };
				}
				this.control.GetElementMatrix(this.textElement).TransformPoints(line);
				System.Drawing.PointF point = line[0];
				this.compositionWindow.SetPosition((int)(point.X) + 2, (int)point.Y);
			}
			this.InvalidateCaretAt(args.OldLayout(), args.OldOffset());
			this.InvalidateCaretAt(args.NewLayout(), args.NewOffset());
		}

		/// <summary>
		/// Walks back from a run while the earlier runs pass CanMergeRun and returns the earliest
		/// such run. A run not found in the element is returned as it is, because the loop starts
		/// below 0. Returns null once the editor has no element.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal SvgTextEditing.SvgTextLayout GetMergeStart(SvgTextEditing.SvgTextLayout layout)
		{
			if (this.textElement != null)
			{
				List<SvgTextEditing.SvgTextLayout> layouts = this.textElement.GetLayouts();
				int position = layouts.IndexOf(layout);
				SvgTextEditing.SvgTextLayout result = layout;
				for (int index = position - 1; index >= 0; index--)
				{
					SvgTextEditing.SvgTextLayout candidate = layouts[index];
					if (this.CanMergeRun(candidate) == false)
					{
						break;
					}
					result = candidate;
				}
				return result;
			}
			return null;
		}

		/// <summary>
		/// Walks forward from a run while the later runs pass CanMergeRun and returns the last such
		/// run. For a run not found in the element, IndexOf gives -1, so the walk starts at the
		/// element's first run.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal SvgTextEditing.SvgTextLayout GetMergeEnd(SvgTextEditing.SvgTextLayout layout)
		{
			if (this.textElement != null)
			{
				List<SvgTextEditing.SvgTextLayout> layouts = this.textElement.GetLayouts();
				int position = layouts.IndexOf(layout);
				SvgTextEditing.SvgTextLayout result = layout;
				for (int index = position + 1; index < layouts.Count; index++)
				{
					SvgTextEditing.SvgTextLayout candidate = layouts[index];
					if (this.CanMergeRun(candidate) == false)
					{
						break;
					}
					result = candidate;
				}
				return result;
			}
			return null;
		}

		/// <summary>
		/// A run can merge only when its content element has none of four attributes set to a
		/// non-empty value. SplitRunAt and PasteText set some of these on the spans they create, so
		/// those spans end a merge walk.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Boolean CanMergeRun(SvgTextEditing.SvgTextLayout layout)
		{
			EldaLix.SVG.SVGElement element = layout.ContentElement;
			string value = element.GetAttribute(Resources2.StringTable.GetLiteral(1018));
			if (value.Length > 0)
			{
				return false;
			}
			value = element.GetAttribute(Resources2.StringTable.GetLiteral(1038));
			if (value.Length > 0)
			{
				return false;
			}
			value = element.GetAttribute(Resources2.StringTable.GetLiteral(1044));
			if (value.Length > 0)
			{
				return false;
			}
			value = element.GetAttribute(Resources2.StringTable.GetLiteral(1030));
			if (value.Length > 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Records the caret position in an undo action tied to this editor and commits it at once.
		/// Recording is switched on just for this and then restored.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void PushUndoState()
		{
			Boolean wasRecording = this.control.GetDocument().IsRecording();
			this.control.GetDocument().SetRecording(true);
			EditUndoAction action = new EditUndoAction(this, new Positioning.NodePosition(this.caret.Layout(), this.caret.Offset()));
			this.control.GetDocument().PushUndoRecord(action);
			this.control.GetDocument().CommitUndoRecords();
			this.control.GetDocument().SetRecording(wasRecording);
		}

		/// <summary>
		/// Inserts clipboard text at the caret. A single line goes through InsertText. Several
		/// lines replace the caret's run with one new span per line: the first holds the text
		/// before the caret plus the first line, and each later span carries a line start attribute
		/// from the element plus the line height. Exceptions are written to the console.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void PasteText()
		{
			if (this.textElement == null)
			{
				return;
			}
			System.Windows.Forms.IDataObject data = System.Windows.Forms.Clipboard.GetDataObject();
			if (data.GetDataPresent(System.Windows.Forms.DataFormats.Text))
			{
				string text = data.GetData(System.Windows.Forms.DataFormats.Text).ToString();
				if (text.Length > 0)
				{
					Boolean wasRecording = this.control.GetDocument().IsRecording();
					this.control.GetDocument().SetRecording(true);
					// For example, if the pattern splits "ab" and "cd" out of the clipboard text
					// while the caret sits at offset 2 of "Hello", the new runs read "Heab" and
					// "cdllo".
					string[] lines = SvgTextEditor.LineBreakPattern.Split(text);
					try
					{
						if (lines.Length <= 1)
						{
							this.InsertText(text);
						}
						else
						{
							this.DeleteSelection();
							SvgTextEditing.SvgTextLayout layout = this.caret.Layout();
							if (this.textElement.GetLayouts().Contains(layout) == false)
							{
								return;
							}
							int offset = this.caret.Offset();
							// The offset is clamped into the run's text range, so the Substring
							// calls below stay in bounds.
							offset = Math.Max(0, Math.Min(offset, layout.Text.Length));
							string firstLine = layout.Text.Substring(0, offset) + lines[0];
							lines[lines.Length - 1] = lines[lines.Length - 1] + layout.Text.Substring(offset);
							System.Xml.XmlText firstNode = this.control.GetDocument().CreateTextNode(firstLine);
							EldaLix.SVG.Text.SVGTSpanElement template = null;
							System.Xml.XmlNode parent = null;
							System.Xml.XmlNode replaced = null;
							EldaLix.SVG.Document.SVGDocument document = this.control.GetDocument();
							if (layout.ContentElement is EldaLix.SVG.Text.SVGTSpanElement)
							{
								template = (EldaLix.SVG.Text.SVGTSpanElement)layout.ContentElement;
								parent = layout.ContentElement.ParentNode;
								replaced = layout.ContentElement;
							}
							else
							{
								template = (EldaLix.SVG.Text.SVGTSpanElement)document.CreateElement(document.Prefix, Resources2.StringTable.GetLiteral(1004), document.NamespaceURI);
								parent = layout.ContentElement;
								replaced = layout.TextNode;
							}
							if (parent != null && replaced != null)
							{
								System.Xml.XmlNode nextSibling = replaced.NextSibling;
								// The old node is removed before the new spans go in. They are all
								// inserted before its old next sibling, so they keep their order.
								if (replaced.ParentNode is EldaLix.SVG.SVGElement)
								{
									((EldaLix.SVG.SVGElement)replaced.ParentNode).RemoveChildNode(replaced);
								}
								int layoutIndex = this.textElement.GetLayouts().IndexOf(layout);
								EldaLix.SVG.Text.SVGTSpanElement span = (EldaLix.SVG.Text.SVGTSpanElement)template.CloneNode(false);
								span.AppendChildNode(firstNode);
								System.Drawing.Font font = new System.Drawing.Font(layout.FontInstance.FontFamily.Name, layout.FontInstance.Size, layout.FontInstance.Style);
								System.Drawing.StringFormat format = new System.Drawing.StringFormat(layout.LayoutFormat);
								SvgTextEditing.SvgTextLayout newLayout = new SvgTextEditing.SvgTextLayout(firstNode.Value, font, format, span);
								newLayout.TextNode = firstNode;
								if (nextSibling != null)
								{
									((EldaLix.SVG.SVGElement)parent).InsertChildBefore(span, nextSibling);
								}
								else
								{
									((EldaLix.SVG.SVGElement)parent).AppendChildNode(span);
								}
								this.textElement.InsertLayout(layoutIndex, newLayout);
								layoutIndex = layoutIndex + 1;
								string lineX = this.textElement.GetAttribute(Resources2.StringTable.GetLiteral(1018));
								float lineHeight = (float)layout.FontInstance.FontFamily.GetLineSpacing(System.Drawing.FontStyle.Regular) / (float)layout.FontInstance.FontFamily.GetEmHeight(System.Drawing.FontStyle.Regular) * layout.FontInstance.Size;
								string lineHeightText = lineHeight.ToString(System.Globalization.CultureInfo.InvariantCulture);
								// Every further line reuses the same next sibling and takes the
								// next layout index, so the nodes and layouts stay in line order.
								for (int index = 1; index < lines.Length; index++)
								{
									System.Xml.XmlText lineNode = this.control.GetDocument().CreateTextNode(lines[index]);
									span = (EldaLix.SVG.Text.SVGTSpanElement)template.CloneNode(false);
									span.SetAttributeValue(Resources2.StringTable.GetLiteral(1018), lineX);
									span.SetAttributeValue(Resources2.StringTable.GetLiteral(1030), lineHeightText);
									span.AppendChildNode(lineNode);
									font = new System.Drawing.Font(layout.FontInstance.FontFamily.Name, layout.FontInstance.Size, layout.FontInstance.Style);
									format = new System.Drawing.StringFormat(layout.LayoutFormat);
									newLayout = new SvgTextEditing.SvgTextLayout(lineNode.Value, font, format, span);
									newLayout.TextNode = lineNode;
									if (nextSibling != null)
									{
										((EldaLix.SVG.SVGElement)parent).InsertChildBefore(span, nextSibling);
									}
									else
									{
										((EldaLix.SVG.SVGElement)parent).AppendChildNode(span);
									}
									this.textElement.InsertLayout(layoutIndex, newLayout);
									layoutIndex = layoutIndex + 1;
								}
								this.textElement.RemoveLayout(layout);
								this.PushUndoState();
								if (newLayout != null)
								{
									// The caret goes to the end of the last new run, which is
									// after the carried-over tail rather than after the pasted
									// text.
									this.Caret().MoveTo(newLayout, newLayout.Text.Length);
								}
								this.control.Invalidate();
							}
						}
						this.control.GetDocument().SetRecording(wasRecording);
					}
					catch (Exception ex)
					{
						Console.Write(ex.Message);
					}
				}
			}
		}

		/// <summary>
		/// Builds the line break pattern once, from a string table entry, before the first use of
		/// the class.
		/// </summary>
		static SvgTextEditor()
		{
			SvgTextEditor.LineBreakPattern = new System.Text.RegularExpressions.Regex(Resources2.StringTable.GetLiteral(1052));
		}
	}

}
