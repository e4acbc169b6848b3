/*
 * Draws a text block element and supports editing its text. The element's path is drawn with fill,
 * stroke and shadow, and the string is then drawn with GDI+ DrawString inside rotated bounds.
 * UpdateLayout, reached through AddTextToPath and BuildTextPath, sets the font, alignment,
 * Rotation, Origin and Bounds. Drawing, character measuring and hit testing all read those values
 * afterwards. Per-character rectangles come from MeasureCharacterRanges and are cached by index,
 * and the caret, anchor, range and hit-test methods all build on that cache. Setting IsDirty to
 * true may swap in a style copy with a different fill, and clearing it puts the saved copy back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Session;
using Rendering;
using EldaLix.SVG.BasicShapes;
using EldaLix.SVG.DataType;
using EldaLix.SVG.DocumentStructure;
using EldaLix.SVG.Interface.DataType;
using EldaLix.SVG.Paint;
using EldaLix.SVG.Text;
using EldaLix.SVG;
using Options;
using System.Drawing;
using ViewportElements;
using System.Drawing.Drawing2D;
using System.Collections;
using Messages;
using Resources2;
using System.Windows.Forms;
using EldaLix.Forms.Geometry;
using SvgRendering;

namespace TextRendering
{
	class TextBlockView : SvgPathRenderer
	{
		/// <summary>
		/// Distance from either end of a path geometry at which Near- and Far-aligned text is
		/// anchored; the static constructor sets it to 5.
		/// </summary>
		static float anchorMargin;
		/// <summary>
		/// One Label shared by every instance, used only to obtain a Graphics for measuring in
		/// BuildTextPath and UpdateLayout.
		/// </summary>
		static Label measureLabel;
		/// <summary>
		/// Brush from the last CreateTextBrush call; each non-editing DrawText replaces it, and
		/// editing draws reuse it.
		/// </summary>
		Brush textBrush;
		/// <summary>
		/// Label text that the character cache was built for; GetCharacterBounds clears the cache
		/// when the label no longer matches.
		/// </summary>
		string cachedText;
		/// <summary>
		/// Maps a clamped character index to its measured RectangleF in unrotated layout
		/// coordinates; UpdateLayout and each full Render clear it.
		/// </summary>
		Hashtable characterBoundsCache;
		/// <summary>
		/// Starts as a 13-point font and is replaced by a clone of the context font on each
		/// UpdateLayout.
		/// </summary>
		Font font;
		StringFormat stringFormat;
		RectangleF layoutBounds;
		/// <summary>
		/// Copy of the style container taken before the dirty-state swap; it is non-null only while
		/// that swap is in effect.
		/// </summary>
		SessionState savedStyleContainer;

		public TextBlockView(SVGTextBlockElement element)
			: base(element)
		{
			cachedText = System.String.Empty;
			characterBoundsCache = new Hashtable();
			font = new Font(StringTable.GetLiteral(1174), 13f);
			stringFormat = new StringFormat(System.Drawing.StringFormat.GenericTypographic);
			layoutBounds = System.Drawing.RectangleF.Empty;
		}

		internal override bool IsDirty
		{
			get
			{
				return base.IsDirty;
			}
			set
			{
				// Acts only on a real change, so setting the same value twice neither notifies nor
				// swaps styles again.
				if (base.IsDirty != value)
				{
					base.IsDirty = value;
					OwnerDocument.NotifyElementChanged(Element);
					if (value)
					{
						var fill = Element.StyleContainer.GetFontAttributes().Fill;
						// The style swap happens only when the fill value equals this table
						// literal; otherwise marking dirty only notifies the document.
						if (fill.Value == StringTable.GetLiteral(7396))
						{
							savedStyleContainer = new SessionState(Element.StyleContainer);
							// Two separate copies are made: one is kept for restoring, and the
							// other is edited and installed.
							SessionState styleState = new SessionState(Element.StyleContainer);
							FontAttributes attributes = new FontAttributes(styleState.GetFontAttributes());
							attributes.Fill = new SVGString(StringTable.GetLiteral(2954));
							styleState.SetFontAttributes(attributes);
							Element.StyleContainer = styleState;
							// The path is rebuilt under the newly installed style before the
							// element is queued, and the restore branch keeps the same order.
							Element.UpdatePath(false);
							OwnerDocument.QueueOrNotify(Element, true);
						}
					}
					else
					{
						if (savedStyleContainer != null)
						{
							Element.StyleContainer = savedStyleContainer;
							savedStyleContainer = null;
							Element.UpdatePath(false);
							OwnerDocument.QueueOrNotify(Element, true);
						}
					}
				}
			}
		}

		public override string Text
		{
			get
			{
				return Element.InnerText;
			}
			set
			{
				Element.InnerText = value;
			}
		}

		public override void Render(System.Drawing.Graphics graphics, RenderContext context)
		{
			// A muted document returns before any style is pushed, so the finally block that pops
			// styles is never reached.
			if (OwnerDocument.IsMuted())
			{
				return;
			}

			SVGTextBlockElement textBlock = Element as SVGTextBlockElement;

			context.PushStyle(textBlock);

			System.Drawing.Drawing2D.GraphicsPath path = textBlock.GPath;

			System.Drawing.Drawing2D.SmoothingMode smoothingMode = graphics.SmoothingMode;
			System.Drawing.Drawing2D.InterpolationMode interpolationMode = graphics.InterpolationMode;
			System.Drawing.Text.TextRenderingHint textRenderingHint = graphics.TextRenderingHint;

			// The caller's quality settings are copied into the new container so they apply to
			// everything drawn inside it; EndContainer in finally restores the outer state.
			System.Drawing.Drawing2D.GraphicsContainer container = graphics.BeginContainer();

			graphics.SmoothingMode = smoothingMode;
			graphics.TextRenderingHint = textRenderingHint;
			graphics.InterpolationMode = interpolationMode;

			try
			{
				// Returning here still runs the finally block, so the styles are popped and the
				// update state is recorded.
				if (!TryRenderElement(graphics, context))
				{
					return;
				}
				// Styled elements take the RenderWithoutFill path, which uses the cached Style
				// brushes and draws the text in editing mode.
				if (OwnerDocument.ShouldApplyStyle(Element))
				{
					RenderWithoutFill(graphics, context);
					return;
				}
				Element.attributesLoaded = false;
				if (context.CanRender())
				{
					var display = StyleSheet.GetFontAttributes().Display;
					// Drawing is skipped when the display or the visibility value equals its table
					// literal.
					if (display.Value != StringTable.GetLiteral(7396))
					{
						var visibility = StyleSheet.GetFontAttributes().Visibility;
						if (visibility.Value != StringTable.GetLiteral(2788))
						{
							Element.ApplyClipPath(graphics, context);
							// Works on a clone so that transforming it leaves the element's stored
							// GPath untouched; the clone is disposed in finally.
							System.Drawing.Drawing2D.GraphicsPath transformedPath = path.Clone() as System.Drawing.Drawing2D.GraphicsPath;
							try
							{
								Element.TransformPath(graphics, transformedPath, context);
								DrawShadow(context, graphics, transformedPath);
								if (!context.IsOutlineMode())
								{
									SVGPaint fillPaint = context.GetStyleProperties().GetFill();
									// Fill is applied only when the path has more than two points.
									if (!fillPaint.IsEmpty && transformedPath.PointCount > 2)
									{
										FillWithPaint(graphics, fillPaint, transformedPath, Element, context);
									}
									SVGPaint strokePaint = context.GetStrokeProperties().Paint;
									if (!strokePaint.IsEmpty)
									{
										StrokeWithPaint(graphics, strokePaint, transformedPath, Element, context);
									}
								}
								else 
								{
									graphics.DrawPath(context.OutlinePen, transformedPath);
								}
							}
							finally
							{
								if (transformedPath != null)
								{
									transformedPath.Dispose();
								}
							}
							// The text is drawn after the shape so it appears on top, and the
							// cache is cleared so the next caret query measures again.
							DrawText(graphics, context.ViewTransform, false, context);
							characterBoundsCache.Clear();
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				// Exceptions are reported to the document as error events and are not rethrown.
				OwnerDocument.OnLoadError(new ObjectsEventArgs(new object[] { ex.Message }, ErrorSeverity.Error));
			}
			finally
			{
				context.PopStyle(Element);
				PopParentStyle(context);
				Element.SetUpdateState(OwnerDocument.GetActiveIndex());
				graphics.EndContainer(container);
			}
		}

		/// <summary>
		/// Draws only the string, in non-editing mode, with a fresh context built from StyleSheet.
		/// </summary>
		internal void DrawWithTransform(Graphics graphics, System.Drawing.Drawing2D.Matrix transform, bool editing)
		{
			DrawText(graphics, transform, editing, null);
		}

		/// <summary>
		/// Rotates the text about Origin by Rotation and then applies the caller's transform.
		/// Outline mode uses the outline pen's brush. Otherwise a dirty element draws in black, and
		/// a clean one uses textBrush.
		/// </summary>
		internal void DrawText(Graphics graphics, System.Drawing.Drawing2D.Matrix transform, bool editing, RenderContext context)
		{
			System.Drawing.Drawing2D.SmoothingMode smoothingMode = graphics.SmoothingMode;
			System.Drawing.Text.TextRenderingHint textRenderingHint = graphics.TextRenderingHint;
			System.Drawing.Drawing2D.InterpolationMode interpolationMode = graphics.InterpolationMode;

			System.Drawing.Drawing2D.GraphicsContainer container = graphics.BeginContainer();

			graphics.SmoothingMode = smoothingMode;
			graphics.InterpolationMode = interpolationMode;
			graphics.TextRenderingHint = textRenderingHint;

			using (System.Drawing.Drawing2D.Matrix matrix = CreateRotationMatrix())
			{
				if (context == null)
				{
					context = new RenderContext(StyleSheet);
				}

				// Append order applies the rotation first and the view transform after it, so the
				// text turns about its own origin before it is moved into view.
				matrix.Multiply(transform, System.Drawing.Drawing2D.MatrixOrder.Append);
				// This replaces the graphics transform inside the container; EndContainer later
				// restores the outer one.
				graphics.Transform = matrix;
				if (context.IsOutlineMode())
				{
					graphics.DrawString(Element.InnerText, font, context.OutlinePen.Brush, Bounds, stringFormat);
				}
				else if (editing)
				{
					if (IsDirty)
					{
						graphics.DrawString(Element.InnerText, font, System.Drawing.Brushes.Black, Bounds, stringFormat);
					}
					else 
					{
						// The editing path reuses the brush built by the last non-editing draw; it
						// creates one only when no normal draw has built one yet.
						if (textBrush == null)
						{
							textBrush = CreateTextBrush(context);
						}
						graphics.DrawString(Element.InnerText, font, textBrush, Bounds, stringFormat);
					}
				}
				else 
				{
					// Non-editing draws rebuild the brush every time, so fill changes are picked
					// up here.
					textBrush = CreateTextBrush(context);
					if (IsDirty)
					{
						graphics.DrawString(Element.InnerText, font, System.Drawing.Brushes.Black, Bounds, stringFormat);
					}
					else 
					{
						graphics.DrawString(Element.InnerText, font, textBrush, Bounds, stringFormat);
					}
				}
			}
			graphics.EndContainer(container);
		}

		/// <summary>
		/// The fill brush of the text, from the current fill paint and bounds.
		/// </summary>
		private Brush CreateTextBrush(RenderContext context)
		{
			// Builds the brush from the stylesheet's fill value, sized to the current Bounds.
			return CreatePaintBrush(new SVGPaint(StyleSheet.GetFontAttributes().Fill.Value, Element, string.Empty), Bounds, context, Element, 1f);
		}

		/// <summary>
		/// Always refreshes the layout before adding the outline.
		/// </summary>
		internal void AddTextToPath(SVGTextBlockElement textBlock, System.Drawing.Drawing2D.GraphicsPath path)
		{
			BuildTextPath(textBlock, path, true);
		}

		/// <summary>
		/// Adds one rectangle that covers both Bounds and the measured text placed by alignment.
		/// The rectangle is then rotated and has the element transform removed. A null block adds
		/// nothing.
		/// </summary>
		internal void BuildTextPath(SVGTextBlockElement textBlock, System.Drawing.Drawing2D.GraphicsPath path, bool updateLayout)
		{
			if (textBlock == null)
			{
				return;
			}

			string text = textBlock.InnerText;

			if (updateLayout)
			{
				UpdateLayout(textBlock);
			}

			System.Drawing.RectangleF bounds = Bounds;

			using (Graphics measureGraphics = measureLabel.CreateGraphics())
			{
				using (System.Drawing.Drawing2D.Matrix matrix = CreateRotationMatrix())
				{
					System.Drawing.SizeF textSize = measureGraphics.MeasureString(text, font, bounds.Size, stringFormat);

					// The width is never narrower than the bounds, so Center and Far alignment
					// give left equal to bounds.X unless the text is wider. Example: bounds
					// (10,20,100,40) and text 60x50 with centred lines give width 100 and top
					// 20+20-25=15, so the union is (10,15,100,50).
					textSize.Width = textSize.Width < bounds.Width ? bounds.Width : textSize.Width;

					float top = 0F;

					switch (stringFormat.LineAlignment)
					{
						case System.Drawing.StringAlignment.Center:
							top = bounds.Y + bounds.Height / 2F - textSize.Height / 2F;
							break;

						case System.Drawing.StringAlignment.Near:
							top = bounds.Y;
							break;

						case System.Drawing.StringAlignment.Far:
							top = bounds.Y + bounds.Height - textSize.Height;
							break;
					}

					float left = 0F;

					switch (stringFormat.Alignment)
					{
						case System.Drawing.StringAlignment.Center:
							left = bounds.X + bounds.Width / 2F - textSize.Width / 2F;
							break;

						case System.Drawing.StringAlignment.Near:
							left = bounds.X;
							break;

						case System.Drawing.StringAlignment.Far:
							left = bounds.X + bounds.Width - textSize.Width;
							break;
					}

					float minX = bounds.X < left ? bounds.X : left;
					float minY = bounds.Y < top ? bounds.Y : top;
					float maxX = bounds.Right > left + textSize.Width ? bounds.Right : left + textSize.Width;
					float maxY = bounds.Bottom > top + textSize.Height ? bounds.Bottom : top + textSize.Height;

					path.AddRectangle(new System.Drawing.RectangleF(minX, minY, maxX - minX, maxY - minY));

					// The path is rotated about Origin first; then the inverse of the element
					// transform is applied, because UpdateLayout has already folded that transform
					// into Bounds and Rotation.
					path.Transform(matrix);
					matrix.Reset();
					matrix.Multiply(Element.GetTransformMatrix());
					if (!matrix.IsIdentity)
					{
						matrix.Invert();
						path.Transform(matrix);
					}
				}
			}
		}

		/// <summary>
		/// Returns the start of the caret line and writes its other end to endPoint, both in
		/// rotated coordinates. If the character cannot be measured, it returns PointF.Empty and
		/// leaves endPoint unchanged.
		/// </summary>
		internal override System.Drawing.PointF GetRotatedAnchor(int index, Graphics graphics, ref System.Drawing.PointF endPoint)
		{
			System.Drawing.RectangleF charBounds = GetCharacterBounds(index, graphics);
			if (!charBounds.IsEmpty)
			{
				string text = Element.Label;
				int originalIndex = index;

				index = index >= text.Length ? text.Length - 1 : index;
				index = index < 0 ? 0 : index;
				// The caret goes after the character when the index is past the end of non-empty
				// text without Far alignment, or is the last character with Far alignment.
				// Otherwise it goes after the character only when that character is a newline. A
				// newline is measured as the visible character before it, so the caret lands at
				// that character's end.
				bool afterCharacter = ((originalIndex < text.Length || stringFormat.Alignment == StringAlignment.Far || text.Length <= 0) && (originalIndex != text.Length - 1 || stringFormat.Alignment != StringAlignment.Far)) ? index < text.Length && text[index] == '\n' : true;
				System.Drawing.PointF[] points = new System.Drawing.PointF[] { charBounds.Location, new System.Drawing.PointF(charBounds.Left, charBounds.Y + charBounds.Height) };
				// In vertical text the caret runs across the character instead of down it, along
				// its top edge or, when placed after, its bottom edge.
				bool vertical = (stringFormat.FormatFlags & System.Drawing.StringFormatFlags.DirectionVertical) == System.Drawing.StringFormatFlags.DirectionVertical;
				if (vertical)
				{
					points = new System.Drawing.PointF[] { charBounds.Location, new System.Drawing.PointF(charBounds.Right, charBounds.Y) };
				}
				if (afterCharacter)
				{
					points = new System.Drawing.PointF[] { new System.Drawing.PointF(charBounds.Right, charBounds.Y), new System.Drawing.PointF(charBounds.Right, charBounds.Y+charBounds.Height) };
					if (vertical)
					{
						points = new System.Drawing.PointF[] { new System.Drawing.PointF(charBounds.X, charBounds.Bottom), new System.Drawing.PointF(charBounds.Right, charBounds.Bottom) };
					}
				}
				using (System.Drawing.Drawing2D.Matrix matrix = CreateRotationMatrix())
				{
					matrix.TransformPoints(points);
					endPoint = points[1];
					return points[0];
				}
			}
			return System.Drawing.PointF.Empty;
		}

		internal override float GetCaretOffset(int index, Graphics graphics)
		{
			System.Drawing.RectangleF charBounds = GetCharacterBounds(index, graphics);
			// Returns the horizontal centre of the character, or float.MaxValue when it cannot be
			// measured.
			return !charBounds.IsEmpty ? charBounds.X + charBounds.Width / 2 : float.MaxValue;
		}

		/// <summary>
		/// Probes one character height above or below the current character's middle, at caretX,
		/// and hit-tests that point. The index is unchanged when the character has no bounds.
		/// </summary>
		internal override int MoveCaret(bool up, Graphics graphics, int index, float caretX)
		{
			System.Drawing.RectangleF charBounds = GetCharacterBounds(index, graphics);
			if (!charBounds.IsEmpty)
			{
				System.Drawing.PointF point = new System.Drawing.PointF(caretX, charBounds.Y + charBounds.Height / 2);
				if (up)
				{
					point.Y -= charBounds.Height;
				}
				else 
				{
					point.Y += charBounds.Height;
				}
				return HitTestIndex(point, graphics);
			}
			return index;
		}

		/// <summary>
		/// Returns up to three rectangles: the first line of the selection, the full lines between,
		/// and the last line. A zero length gives null, and so does a failure.
		/// </summary>
		internal override RectangleF[] GetRangeBounds(int index, int length, Graphics graphics)
		{
			if (length == 0)
			{
				return null;
			}
			try
			{
				SVGTextBlockElement textBlock = Element as SVGTextBlockElement;
				if (textBlock != null)
				{
					string text = textBlock.Label;

					index = index >= text.Length ? text.Length - 1 : index;
					index = index < 0 ? 0 : index;

					// Leading newlines move the start back while length grows, so the end of the
					// range stays where it was.
					while (index > 0 && text[index] == '\n')
					{
						index--;
						length++;
					}

					while (length > 2 && text[index + length - 1] == '\n')
					{
						length--;
					}

					List<CharacterRange> ranges = new List<CharacterRange>();
					// The end is clamped to the text length. Example: on "abcdef", index 4 with
					// length 10 gives count 2 and the ranges (4,1) and (5,1).
					int count = index + length;
					count = count > text.Length ? text.Length : count;
					count -= index;
					ranges.Add(new CharacterRange(index, 1));
					if (count > 1)
					{
						// The left side reduces to count-1, so a middle range exists only when
						// more than two characters are selected. Example: index 1 with count 4
						// gives (1,1), (2,2) and (4,1).
						if (index + count - 1 - index > 1)
						{
							ranges.Add(new CharacterRange(index + 1, index + count - 1 - index - 1));
						}
						ranges.Add(new CharacterRange(index + count - 1, 1));
					}

					// These ranges remain set on the shared stringFormat after this call.
					stringFormat.SetMeasurableCharacterRanges(ranges.ToArray());

					Region[] regions = graphics.MeasureCharacterRanges(text, font, Bounds, stringFormat);
					bool vertical = (stringFormat.FormatFlags & System.Drawing.StringFormatFlags.DirectionVertical) == System.Drawing.StringFormatFlags.DirectionVertical;

					List<RectangleF> result = new List<RectangleF>();
					if (regions != null && regions.Length > 0)
					{
						Region region = regions[0];

						RectangleF bounds = region.GetBounds(graphics);
						float firstLeft = bounds.Left;
						float firstTop = bounds.Top;
						float firstBottom = bounds.Bottom;
						float firstRight = bounds.Right;
						float lastTop = bounds.Top;
						float lastLeft = bounds.Left;
						float lastRight = bounds.Right;
						float lastBottom = bounds.Bottom;
						// With a single region, the last-character edges equal the first-character
						// edges.
						if (regions.Length>=2)
						{
							region = regions.Last();
							bounds = region.GetBounds(graphics);
							lastRight = bounds.Right;
							lastLeft = bounds.Left;
							lastTop = bounds.Top;
							lastBottom = bounds.Bottom;
						}
						float middleLeft = firstLeft;
						float middleRight = lastRight;
						float middleTop = firstTop;
						float middleBottom = lastBottom;
						// Only a three-region result has a separate middle; otherwise the middle
						// spans from the first character's left to the last character's right.
						if (regions.Length == 3)
						{
							region = regions[1];
							bounds = region.GetBounds(graphics);
							middleLeft = bounds.Left;
							middleRight = bounds.Right;
							middleTop = bounds.Top;
							middleBottom = bounds.Bottom;
						}
						
						bounds = new RectangleF(firstLeft, firstTop, middleRight - firstLeft, firstBottom - firstTop);
						if (vertical)
						{
							bounds = new RectangleF(firstLeft, firstTop, firstRight - firstLeft, middleBottom - firstTop);
						}
						if (!bounds.IsEmpty)
						{
							result.Add(bounds);
						}
						// Middle band between the bottom of the first line and the top of the
						// last.
						bounds = new RectangleF(middleLeft, firstBottom, middleRight - middleLeft, lastTop - firstBottom);
						if (vertical)
						{
							bounds = new RectangleF(firstRight, middleTop, lastLeft - firstRight, middleBottom - middleTop);
						}
						// A negative height means the last line starts above the first line's
						// bottom, as on a single line. The band is then flipped. Example:
						// firstBottom 20 and lastTop 5 give top 5 and height 15.
						if (!vertical && bounds.Height < 0)
						{
							bounds = new RectangleF(middleLeft, lastTop, middleRight - middleLeft, firstBottom - lastTop);
						}
						else if (vertical && bounds.Width < 0)
						{
							bounds = new RectangleF(lastLeft, middleTop, firstRight - lastLeft, middleBottom - middleTop);
						}
						// RectangleF.IsEmpty is true for zero or negative width or height, so
						// degenerate pieces are left out.
						if (!bounds.IsEmpty)
						{
							result.Add(bounds);
						}
						bounds = new RectangleF(middleLeft, lastTop, lastRight - middleLeft, lastBottom - lastTop);
						if (vertical)
						{
							bounds = new RectangleF(lastLeft, middleTop, lastRight - lastLeft, lastBottom - middleTop);
						}
						if (!bounds.IsEmpty)
						{
							result.Add(bounds);
						}
					}

					return result.ToArray();
				}
			}
			catch (System.Exception ex)
			{
				OwnerDocument.OnLoadError(new ObjectsEventArgs(new object[] { ex.Message, ex.StackTrace }, ErrorSeverity.Error));
			}
			return null;
		}

		internal override void InsertText(int index, string value)
		{
			if (value.Length == 0)
			{
				return;
			}

			string text = Text;
			// An index outside the text, including a negative one, appends instead of inserting.
			// Example: "abc" at index 3 becomes "abc" followed by value.
			if (index >= 0 && index < text.Length)
			{
				text = text.Insert(index, value);
			}
			else 
			{
				text += value;
			}
			Element.InnerText = text;
		}

		internal override void RemoveText(int index, int length)
		{
			if (length == 0)
			{
				return;
			}

			string text = Text;
			// An out-of-range start leaves the text unchanged, but InnerText is still reassigned.
			if (index >= 0 && index < text.Length)
			{
				text = text.Remove(index, length);
			}
			Element.InnerText = text;
		}

		/// <summary>
		/// Returns the caret index nearest the point, text.Length when the point lies past every
		/// character, or -1 when the element is not a text block.
		/// </summary>
		internal override int HitTestIndex(System.Drawing.PointF point, Graphics graphics)
		{
			// Undoes the layout rotation so the point can be compared with unrotated character
			// bounds.
			using (System.Drawing.Drawing2D.Matrix matrix = CreateRotationMatrix())
			{
				matrix.Invert();
				System.Drawing.PointF[] points = new System.Drawing.PointF[] { point };
				matrix.TransformPoints(points);
				point = points[0];
			}

			SVGTextBlockElement textBlock = Element as SVGTextBlockElement;

			if (textBlock != null)
			{
				string text = textBlock.Label;
				int i = 0;
				bool vertical = (stringFormat.FormatFlags & System.Drawing.StringFormatFlags.DirectionVertical) == System.Drawing.StringFormatFlags.DirectionVertical;

				System.Drawing.RectangleF previousBounds = System.Drawing.RectangleF.Empty;
				for (i = 0; i < text.Length; i++)
				{
					System.Drawing.RectangleF charBounds = GetCharacterBounds(i, graphics);

					// A point before the character's leading edge, and not below it, puts the
					// caret before that character.
					if ((!vertical && point.X <= charBounds.X && point.Y <= charBounds.Bottom) || (vertical && point.Y <= charBounds.Y && point.X <= charBounds.Right))
					{
						return i;
					}
					if (!previousBounds.IsEmpty)
					{
						// Character i starts a new line, because its top is past the previous
						// character's middle. A point on the previous line that is beyond
						// character i's far edge therefore puts the caret at index i, which is the
						// end of that earlier line.
						if ((!vertical && point.X >= charBounds.Right && point.Y <= charBounds.Bottom && charBounds.Y > previousBounds.Y + previousBounds.Height / 2F && point.Y >= previousBounds.Top && point.Y <= previousBounds.Bottom) || (vertical && point.Y >= charBounds.Bottom && point.X <= charBounds.Right && charBounds.X > previousBounds.X + previousBounds.Width / 2F && point.X >= previousBounds.X && point.X <= previousBounds.Right))
						{
							return i;
						}
					}

					if (charBounds.Contains(point))
					{
						// Inside a character, the nearer edge decides between i and i+1. On the
						// last character with Far alignment the result is always i+1.
						if ((!vertical && Math.Abs(charBounds.Left - point.X) < Math.Abs(charBounds.Right - point.X))
							|| (vertical && Math.Abs(charBounds.Top - point.Y) < Math.Abs(charBounds.Bottom - point.Y)))
						{
							return (i < text.Length - 1 || (i == text.Length - 1 && stringFormat.Alignment != StringAlignment.Far)) ? i : i + 1;
						}
						return i + 1; 
					}
					// Empty bounds do not replace previousBounds, so the line-wrap test still
					// compares against the last character that was measured.
					if (!charBounds.IsEmpty)
					{
						previousBounds = charBounds;
					}
				}
				return i;
			}
			return -1;
		}

		/// <summary>
		/// Draws a clone of GPath with the cached Style brush and pen, then draws the text in
		/// editing mode.
		/// </summary>
		internal override void RenderWithoutFill(Graphics graphics, RenderContext context)
		{
			System.Drawing.Drawing2D.SmoothingMode smoothingMode = graphics.SmoothingMode;
			System.Drawing.Text.TextRenderingHint textRenderingHint = graphics.TextRenderingHint;
			System.Drawing.Drawing2D.InterpolationMode interpolationMode = graphics.InterpolationMode;

			System.Drawing.Drawing2D.GraphicsContainer container = graphics.BeginContainer();

			graphics.SmoothingMode = smoothingMode;
			graphics.InterpolationMode = interpolationMode;
			graphics.TextRenderingHint = textRenderingHint;

			SVGTextBlockElement textBlock = Element as SVGTextBlockElement;
			
			Element.ApplyClipPath(graphics, context);

			using (System.Drawing.Drawing2D.GraphicsPath path = textBlock.GPath.Clone() as GraphicsPath)
			{
				Element.TransformPath(graphics, path, context);

				DrawShadow(context, graphics, path);

				if (!context.IsOutlineMode())
				{
					if (Style.FillBrush != null)
					{
						// A path gradient is first backed by a solid fill in its first
						// interpolation colour, and the gradient is then painted over it.
						if (Style.FillBrush as PathGradientBrush != null)
						{
							ColorBlend blend = (Style.FillBrush as PathGradientBrush).InterpolationColors;
							if (blend.Colors.Length > 0)
							{
								using (SolidBrush solidBrush = new SolidBrush(blend.Colors[0]))
								{
									graphics.FillPath(solidBrush, path);
								}
							}
						}
						graphics.FillPath(Style.FillBrush, path);
					}
					if (Style.StrokePen != null)
					{
						graphics.DrawPath(Style.StrokePen, path);
					}
				}
				else
				{
					graphics.DrawPath(context.OutlinePen, path);
				}
			}
			DrawText(graphics, context.ViewTransform, true, context);

			graphics.EndContainer(container);
		}

		RectangleF GetCharacterBounds(int index, Graphics graphics)
		{
			string text = Element.Label;

			// A changed label clears the cache before any lookup, so old rectangles are never
			// returned for new text.
			if (text != cachedText)
			{
				characterBoundsCache.Clear();
			}
			cachedText = text;

			System.Drawing.RectangleF bounds = System.Drawing.RectangleF.Empty;
			if (characterBoundsCache.ContainsKey(index))
			{
				bounds = (System.Drawing.RectangleF)characterBoundsCache[index];
				return bounds;
			}

			// Empty text is measured as this table literal, so an empty block still has a
			// character to give caret bounds.
			if (text.Length == 0)
			{
				text = StringTable.GetLiteral(7428);
			}

			// Works on a copy so the measurable ranges set here do not change the shared format.
			using (System.Drawing.StringFormat format = new System.Drawing.StringFormat(stringFormat))
			{
				index = index >= text.Length ? text.Length - 1 : index;
				index = index < 0 ? 0 : index;

				int charIndex = index;
				// Walks back over newlines so that a newline reports the bounds of the last
				// visible character before it; a newline at index 0 stays as it is.
				for (; charIndex > 0 && text[charIndex] == '\n'; charIndex--){;}
				List<CharacterRange> ranges = new List<CharacterRange>();
				if (charIndex > 0)
				{
					ranges.Add(new CharacterRange(0, charIndex));
				}

				// The target range is index 0 when there is no prefix range, and index 1
				// otherwise. Example: "ab\n" at index 2 gives charIndex 1, the ranges (0,1), (1,1)
				// and (2,1), and target 1.
				int targetRange = ranges.Count;

				ranges.Add(new CharacterRange(charIndex, 1));
				if (charIndex + 1 < text.Length)
				{
					ranges.Add(new CharacterRange(charIndex + 1, text.Length - charIndex - 1));
				}

				format.SetMeasurableCharacterRanges(ranges.ToArray());

				Region[] regions = graphics.MeasureCharacterRanges(text, font, Bounds, format);
				if (regions != null)
				{
					if (regions.Length > targetRange)
					{
						bounds = regions[targetRange].GetBounds(graphics);
						// The entry is stored under the clamped index, while the lookup above uses
						// the index as passed.
						characterBoundsCache[index] = bounds;
					}
				}
			}
			return bounds;
		}

		/// <summary>
		/// Recomputes font, alignment, Rotation, Origin and Bounds from the element's style,
		/// geometry, viewport and transform, and clears the character cache.
		/// </summary>
		void UpdateLayout(SVGTextBlockElement textBlock)
		{
			characterBoundsCache.Clear();
			float rotation = 0;

			System.Drawing.PointF origin = System.Drawing.PointF.Empty;

			using (measureLabel.CreateGraphics())
			{
				using (RenderContext context = new RenderContext(textBlock.StyleContainer))
				{
					// An inactive element also takes its parent's style; pushes and pops are
					// paired in reverse order below.
					if (!Element.IsActive && Element.ParentElement as SVGStyleable != null)
					{
						context.PushStyle(Element.ParentElement as SVGStyleable);
					}
					context.PushStyle(Element);

					using (System.Drawing.Font baseFont = CreateFont(context))
					{
						// A clone is kept because baseFont is disposed when the using block ends.
						font = baseFont.Clone() as System.Drawing.Font;
						ApplyAlignment(context, stringFormat);

						string text = textBlock.InnerText;

						float x = textBlock.X.Value;
						float y = textBlock.Y.Value;
						float width = textBlock.Width.Value;
						float height = textBlock.Height.Value;

						origin = new PointF(x + width / 2, y + height / 2);
						rotation = 0;

						RectangleF bounds = RectangleF.Empty;

						if (text != null)
						{
							SVGElement viewportElement = textBlock.ViewPortElement;

							IViewportElement viewport = viewportElement as IViewportElement;
							bounds = new RectangleF(x, y, width, height);

							PointF[] baseline = new PointF[] { PointF.Empty,PointF.Empty};

							if (viewport != null)
							{
								var pathElement = viewport as PathGeometryElement;
								if (pathElement != null)
								{
									// The anchor offset along the path depends on alignment. Near
									// uses anchorMargin, Center uses half the distance, and Far
									// uses the distance minus the margin. Example: a distance of
									// 200 gives 5, 100 and 195.
									float offset = anchorMargin;
									float distance = pathElement.Distance;
									if (stringFormat.Alignment == StringAlignment.Center)
									{
										offset = distance/2;
									}
									else if(stringFormat.Alignment == StringAlignment.Far)
									{
										offset = distance - anchorMargin;
									}

									var anchors = pathElement.GetAnchorsWithDistance(offset);
									if (anchors != null && anchors.Length>=3)
									{
										PointF start = anchors[0];
										PointF direction = anchors[1];
										PointF center = anchors[2];
										baseline = new PointF[] { start, new PointF(start.X+2, start.Y) };
										rotation = GeometryUtil.GetAngle(start, direction);
										origin = center;
										// On a path, the bounds shrink to a zero-size rectangle at
										// the anchor centre.
										bounds = new RectangleF(origin.X, origin.Y, 0, 0);

										if (viewport is SVGBranchElement)
										{
											rotation = 0;
										}
									}
								}
								else
								{
									ScaledViewport scaledViewport = viewport.Viewport;

									// Other viewports shift the bounds by the viewport's position
									// and take its angle, with the origin at the viewport's
									// centre.
									bounds = new RectangleF(scaledViewport.Rect.X + bounds.X, scaledViewport.Rect.Y + bounds.Y, bounds.Width, bounds.Height);

									RectangleF viewportRect = scaledViewport.Rect.GDIRect;
									rotation = scaledViewport.Angle;
									baseline = new PointF[] { bounds.Location, new PointF(bounds.Right, bounds.Top) };
									origin = new PointF(viewportRect.X + viewportRect.Width / 2, viewportRect.Y + viewportRect.Height / 2);
								}
							}

							Matrix elementTransform = Element.GetTransformMatrix();
							if (!elementTransform.IsIdentity)
							{
								using (Matrix matrix = new Matrix())
								{
									matrix.RotateAt(rotation, origin);
									matrix.Multiply(elementTransform, MatrixOrder.Append);
									// The four corners and the centre are transformed. The new
									// width and height are the lengths of the transformed top and
									// right edges, and the transformed centre becomes the origin.
									PointF[] corners = new PointF[] { bounds.Location, new PointF(bounds.Right, bounds.Top), new PointF(bounds.Right, bounds.Bottom), new PointF(bounds.Left, bounds.Bottom), new PointF(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2) };
									matrix.TransformPoints(corners);
									matrix.TransformPoints(baseline);
									float newWidth = GeometryUtil.GetDistance(corners[0], corners[1]);
									float newHeight = GeometryUtil.GetDistance(corners[1], corners[2]);
									origin = corners[corners.Length - 1];
									// Identical baseline points give no direction, so the earlier
									// rotation is kept; without a viewport both baseline points
									// are empty.
									if (baseline[0] != baseline[1])
									{
										rotation = GeometryUtil.GetAngle(baseline[0], baseline[1]);
									}
									bounds = new RectangleF(origin.X - newWidth / 2, origin.Y - newHeight / 2, newWidth, newHeight);
								}
							}

							// Rotation, Origin and Bounds are assigned only when the text is
							// non-null.
							Rotation = rotation;
							Origin = origin;
							Bounds = bounds;
						}
					}

					context.PopStyle(Element);
					if (!Element.IsActive && Element.ParentElement as SVGStyleable != null)
					{
						context.PopStyle(Element.ParentElement as SVGStyleable);
					}
				}
			}
		}

		internal override void PopParentStyle(RenderContext context)
		{
			// Render calls this after popping its own style, and the base pop runs only when the
			// parent is a group element.
			if (Element.ParentElement as SVGGElement != null)
			{
				base.PopParentStyle(context);
			}
		}

		/// <summary>
		/// Sets the shared anchor margin and creates the measuring label once for the type.
		/// </summary>
		static TextBlockView()
		{
			anchorMargin = 5;
			measureLabel = new Label();
		}
	}
}
