/*
 * Keeps a text string split into line segments and turns text positions into geometry for an
 * editable, possibly rotated text label of an SVG element. Setting Text rebuilds the segments from
 * scratch, while InsertText and RemoveText patch them in place and shift the starts of later
 * lines. The position-to-geometry methods (GetLineIndex, GetCaretRectangle, HitTestIndex,
 * GetRangeBounds) all rely on the segments matching currentText. Sizes are measured with GDI+
 * against font and stringFormat, laid out relative to bounds, and mapped through a rotation of
 * rotation degrees around origin. ApplyAlignment and CreateFont read style from a render context,
 * and CreateTextElement writes the lines back to the document as a text element with tspans.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections;
using System.Linq;
using Microsoft.Win32;
using System.Runtime.Versioning;
using System.Management;
using System.Security;
using System.Security.AccessControl;
using System.Resources;
using System.Globalization;

namespace Elements
{
	internal class TextLayout : Abstractions.IRenderNode
	{
		/// <summary>
		/// One line of currentText. Start is the index of its first character, and Length counts
		/// its characters without the line break. LineEnding is how many break characters follow
		/// it: 1 for "\n" or a lone "\r", 2 for "\r\n", and 0 when none follows, as for the last
		/// segment SplitLines adds.
		/// </summary>
		internal class LineSegment
		{
			public PointF Location;

			private int start;

			private int length;

			private int lineEnding;

			public LineSegment(int start, int length)
			{
				Location = PointF.Empty;
				this.start = start;
				this.length = length;
				lineEnding = 0;
			}

			public int Start
			{
				get
				{
					return start;
				}
				set
				{
					start = value;
				}
			}

			public int Length
			{
				get
				{
					return length;
				}
				set
				{
					length = value;
				}
			}

			public int LineEnding
			{
				get
				{
					return lineEnding;
				}
				set
				{
					lineEnding = value;
				}
			}
		}

		/// <summary>
		/// Replaces "\n" in strings before they are measured or written into the SVG, so a newline
		/// is handled as this literal rather than as a break.
		/// </summary>
		private static string newlineReplacement = Resources2.StringTable.GetLiteral(7462);

		private bool isVertical;

		private string currentText;

		private bool splitOnChange;

		private StringFormat stringFormat;

		private RectangleF bounds;

		private float rotation;

		private Font font;

		private PointF origin;

		private EldaLix.SVG.SVGTransformableElement element;

		private EldaLix.SVG.Alignment alignment;

		private EldaLix.SVG.VerticalAlignment verticalAlignment;

		/// <summary>
		/// Segments of currentText in text order, rebuilt by RebuildLines or patched by InsertText
		/// and RemoveText. The list is empty when the text is empty, and after CopyStateTo it can
		/// be the same list object as another layout's.
		/// </summary>
		private List<LineSegment> lines;

		private RenderCaching.ElementStyle style;

		private Bitmap clipImage;

		/// <summary>
		/// Null until StrokePaint is set; DrawStroke does nothing while it is null.
		/// </summary>
		private EldaLix.SVG.Paint.SVGPaint? strokePaint;

		internal PointF[] outlinePoints;

		private bool isDirty;

		public TextLayout(EldaLix.SVG.SVGTransformableElement owner)
		{
			currentText = string.Empty;
			splitOnChange = true;
			// Copies the typographic format so the flag and alignment changes below don't alter
			// the shared GenericTypographic instance.
			stringFormat = new StringFormat(StringFormat.GenericTypographic);
			bounds = RectangleF.Empty;
			font = new Font("Arial", 12f);
			origin = PointF.Empty;
			alignment = EldaLix.SVG.Alignment.Center;
			verticalAlignment = EldaLix.SVG.VerticalAlignment.Middle;
			lines = new List<LineSegment>();
			style = new RenderCaching.ElementStyle();
			strokePaint = default(EldaLix.SVG.Paint.SVGPaint?);
			outlinePoints = new PointF[0];
			element = owner;
			// MeasureTrailingSpaces makes trailing spaces count toward measured widths, so a caret
			// after "ab " sits past the space. NoWrap keeps each segment on one measured line.
			stringFormat.FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
			stringFormat.LineAlignment = StringAlignment.Center;
			stringFormat.Alignment = StringAlignment.Center;
		}

		internal EldaLix.SVG.SVGTransformableElement Element
		{
			get
			{
				return element;
			}
		}

		internal RenderCaching.ElementStyle Style
		{
			get
			{
				return style;
			}
			set
			{
				style = value;
			}
		}

		internal App.Session.SessionState StyleSheet
		{
			get
			{
				return element.StyleContainer;
			}
		}

		internal EldaLix.SVG.Document.SVGDocument OwnerDocument
		{
			get
			{
				return element.OwnerDocument;
			}
		}

		internal virtual bool IsDirty
		{
			get
			{
				return isDirty;
			}
			set
			{
				isDirty = value;
			}
		}

		public virtual string Text
		{
			get
			{
				return currentText;
			}
			set
			{
				// Only a real change rebuilds the segments; assigning the same string keeps them,
				// including any that InsertText or RemoveText patched.
				if (currentText != value)
				{
					currentText = value;
					RebuildLines();
				}
			}
		}

		public RectangleF Bounds
		{
			get
			{
				return bounds;
			}
			internal set
			{
				bounds = value;
			}
		}

		public PointF Origin
		{
			get
			{
				return origin;
			}
			internal set
			{
				origin = value;
			}
		}

		internal float Rotation
		{
			get
			{
				return rotation;
			}
			set
			{
				rotation = value;
			}
		}

		public Font TextFont
		{
			get
			{
				return font;
			}
		}

		internal virtual void Draw(Graphics graphics, Rendering.RenderContext context)
		{
			DrawLines(graphics, context, null);
		}

		internal void DrawLines(Graphics graphics, Rendering.RenderContext context, Font overrideFont)
		{
		}

		/// <summary>
		/// Maps text-anchor, dominant-baseline, overflow, writing-mode and white-space from the
		/// context onto format. It also sets the alignment fields that GetCaretRectangle reads, so
		/// caret geometry follows the last call.
		/// </summary>
		internal void ApplyAlignment(Rendering.RenderContext context, StringFormat format)
		{
			alignment = EldaLix.SVG.Alignment.Center;
			format.Alignment = StringAlignment.Center;
			// The anchor is lowercased, so "Start" matches too, and anything not listed, "middle"
			// included, centres. dominant-baseline below is compared as given, so its case
			// matters.
			string anchor = context.TextProperties().TextAnchor.Value.ToLower();
			if (anchor == "start" || anchor == "left")
			{
				format.Alignment = StringAlignment.Near;
				alignment = EldaLix.SVG.Alignment.Left;
			}
			else if (anchor == "end" || anchor == "right")
			{
				format.Alignment = StringAlignment.Far;
				alignment = EldaLix.SVG.Alignment.Right;
			}
			else
			{
				alignment = EldaLix.SVG.Alignment.Center;
				format.Alignment = StringAlignment.Center;
			}
			verticalAlignment = EldaLix.SVG.VerticalAlignment.Middle;
			format.LineAlignment = StringAlignment.Center;
			string baseline = context.TextProperties().DominantBaseline.Value;
			if (baseline == "text-before-edge")
			{
				verticalAlignment = EldaLix.SVG.VerticalAlignment.Top;
				format.LineAlignment = StringAlignment.Near;
			}
			else if (baseline == "text-after-edge")
			{
				verticalAlignment = EldaLix.SVG.VerticalAlignment.Bottom;
				format.LineAlignment = StringAlignment.Far;
			}
			else
			{
				format.LineAlignment = StringAlignment.Center;
				verticalAlignment = EldaLix.SVG.VerticalAlignment.Middle;
			}
			// This assigns rather than ORs, so it drops any flags format carried in. A value other
			// than "hidden" gives NoClip, "hidden" gives FitBlackBox, and the lines below only add
			// to this.
			if (context.GetGroupProperties().Overflow.Value != "hidden")
			{
				format.FormatFlags = StringFormatFlags.NoClip;
			}
			else
			{
				format.FormatFlags = StringFormatFlags.FitBlackBox;
			}
			string writingMode = string.Empty;
			if (!context.TextProperties().WritingMode.IsEmpty)
			{
				writingMode = context.TextProperties().WritingMode.Value.Trim();
			}
			// Only the trimmed values "tb" and "tb-rl" make the format vertical. This changes the
			// format only, not isVertical.
			if (writingMode == "tb" || writingMode == "tb-rl")
			{
				format.FormatFlags |= StringFormatFlags.DirectionVertical;
			}
			if (context.GetGroupProperties().WhiteSpace.Value == "nowrap")
			{
				format.FormatFlags |= StringFormatFlags.NoWrap;
			}
			// Added last so trailing spaces are measured whichever branches ran above.
			format.FormatFlags = StringFormatFlags.MeasureTrailingSpaces | format.FormatFlags;
		}

		/// <summary>
		/// Builds a new Font from the context's font properties, starting from Arial at 12. Each
		/// call returns a new Font, which the caller must dispose.
		/// </summary>
		internal Font CreateFont(Rendering.RenderContext context)
		{
			string familyName = "Arial";
			float size = 12f;
			FontStyle fontStyle = FontStyle.Regular;
			// Only "bold" and "700" give bold, so weights such as "600" or "800" stay regular.
			// Likewise only "italic" adds italic, and only an exact "underline" decoration adds
			// underline.
			if (context.FontProperties().FontWeight.Value == "bold" || context.FontProperties().FontWeight.Value == "700")
			{
				fontStyle |= FontStyle.Bold;
			}
			if (context.FontProperties().FontStyle.Value == "italic")
			{
				fontStyle |= FontStyle.Italic;
			}
			if (context.TextProperties().TextDecoration.Value == "underline")
			{
				fontStyle |= FontStyle.Underline;
			}
			if (!context.FontProperties().FontFamily.IsEmpty)
			{
				familyName = context.FontProperties().FontFamily.Value;
			}
			if (!context.FontProperties().FontSize.IsEmpty)
			{
				// The Font constructor used below takes this value as an em size in points.
				size = context.FontProperties().FontSize.Value;
			}
			return new Font(familyName, size, fontStyle);
		}

		/// <summary>
		/// Lines are rebuilt while splitOnChange is true, which it is except while InsertText or
		/// RemoveText update the segments themselves.
		/// </summary>
		private void RebuildLines()
		{
			if (!splitOnChange)
			{
				return;
			}
			lines.Clear();
			SplitLines(currentText, lines);
		}

		/// <summary>
		/// Appends one segment per line of value, with starts relative to value. An empty value
		/// adds nothing. Otherwise a last segment is always added, even an empty one after a
		/// trailing break. Example: "a\r\nb\n" gives (0,1,ending 2), (3,1,ending 1) and (5,0,ending
		/// 0).
		/// </summary>
		private void SplitLines(string value, List<LineSegment> list)
		{
			string text = value;
			if (text.Length <= 0)
			{
				return;
			}
			int lineStart = 0;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c != '\n')
				{
					if (c == '\r')
					{
						// A "\r" followed by "\n" is one two-character break; i++ skips the "\n"
						// so it doesn't also end an empty line.
						if (i + 1 < text.Length && text[i + 1] == '\n')
						{
							LineSegment crlfLine = new LineSegment(lineStart, i - lineStart);
							list.Add(crlfLine);
							crlfLine.LineEnding = 2;
							lineStart = i + 2;
							i++;
						}
						else
						{
							LineSegment crLine = new LineSegment(lineStart, i - lineStart);
							list.Add(crLine);
							crLine.LineEnding = 1;
							lineStart = i + 1;
						}
					}
				}
				else
				{
					LineSegment lfLine = new LineSegment(lineStart, i - lineStart);
					list.Add(lfLine);
					lfLine.LineEnding = 1;
					lineStart = i + 1;
				}
			}
			LineSegment lastLine = new LineSegment(lineStart, text.Length - lineStart);
			list.Add(lastLine);
		}

		private string GetLineText(LineSegment line)
		{
			if (line.Length > 0)
			{
				int start = line.Start;
				// The end is clamped to the text, so a segment that runs past currentText yields
				// only the part that exists instead of throwing.
				int length = Math.Min(start + line.Length, currentText.Length) - start;
				return currentText.Substring(start, length);
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns the top of the caret at index and sets bottom to its foot, both rotated by
		/// rotation degrees around origin. The caret x is the Right edge of GetCaretRectangle,
		/// which is the end of the text before index. If any step throws, it returns PointF.Empty
		/// and leaves bottom unchanged.
		/// </summary>
		internal virtual PointF GetRotatedAnchor(int index, Graphics graphics, ref PointF bottom)
		{
			try
			{
				RectangleF rectangleF = GetCaretRectangle(index, graphics);
				PointF point = new PointF(rectangleF.Right, rectangleF.Top);
				PointF point2 = new PointF(point.X, point.Y + rectangleF.Height);
				PointF[] array = new PointF[2] { point, point2 };
				using (Matrix matrix = new Matrix())
				{
					matrix.RotateAt(rotation, origin);
					matrix.TransformPoints(array);
				}
				bottom = array[1];
				point = array[0];
				return point;
			}
			catch (Exception)
			{
				return PointF.Empty;
			}
		}

		/// <summary>
		/// Inserts value at index and patches the segments instead of re-splitting: value's own
		/// lines are spliced into the line that holds index. Example: "ab\ncd" has (0,2,1) and
		/// (3,2,0). Inserting "X\nY" at 1 gives (0,2,1) "aX", (3,2,1) "Yb" and (6,2,0) "cd" for
		/// "aX\nYb\ncd". An empty value changes nothing.
		/// </summary>
		internal virtual void InsertText(int index, string value)
		{
			if (value.Length == 0)
			{
				return;
			}
			bool previousSplit = splitOnChange;
			// Stops RebuildLines from re-splitting while the segments are patched here; the
			// previous value is put back at the end.
			splitOnChange = false;
			int lineIndex = GetLineIndex(index);
			List<LineSegment> newLines = new List<LineSegment>();
			SplitLines(value, newLines);
			if (newLines.Count == 0)
			{
				return;
			}
			if (lineIndex >= 0 && lineIndex < lines.Count)
			{
				LineSegment line = lines[lineIndex];
				int insertedLength = value.Length;
				// A value without breaks just lengthens the line it lands in.
				if (newLines.Count == 1)
				{
					line.Length = line.Length + insertedLength;
				}
				else
				{
					LineSegment segment;
					// New lines after the first get absolute starts by adding index. The last one
					// also takes over the old line's text after index, plus its line ending.
					for (int i = 1; i < newLines.Count; i++)
					{
						segment = newLines[i];
						segment.Start = segment.Start + index;
						if (i == newLines.Count - 1)
						{
							segment.LineEnding = line.LineEnding;
							segment.Length = segment.Length + (line.Start + line.Length - index);
						}
						lines.Insert(lineIndex + i, segment);
					}
					segment = newLines[0];
					// The old line now ends at index plus value's first piece, and ends with that
					// piece's break.
					line.Length = index + segment.Length - line.Start;
					line.LineEnding = segment.LineEnding;
				}
				// Lines after the spliced ones move right by the whole inserted length, since
				// every character of value now lies before them.
				ShiftLineStarts(lineIndex + newLines.Count, insertedLength);
			}
			else
			{
				// Reached when there are no segments, as for an empty text. There the string
				// insert below goes at 0, so value's relative starts are already absolute.
				lines.AddRange(newLines);
			}
			string updated = currentText;
			// The string insert clamps index into [0, text length].
			index = Math.Max(0, Math.Min(index, updated.Length));
			updated = updated.Insert(index, value);
			element.WriteAttribute("id", updated);
			currentText = updated;
			splitOnChange = previousSplit;
		}

		/// <summary>
		/// Removes count characters from index and patches the segments: lines touched by the range
		/// merge into the first one, and later lines shift left by count. Example: with (0,2,1) and
		/// (3,2,0) for "ab\ncd", removing 3 from 1 ("b\nc") leaves one segment (0,2,0) for "ad".
		/// </summary>
		internal virtual void RemoveText(int index, int count)
		{
			if (count == 0)
			{
				return;
			}
			bool previousSplit = splitOnChange;
			splitOnChange = false;
			string updated = currentText;
			// Index is clamped into [0, length-1] and count to what remains after it, so an
			// over-long count removes up to the end.
			index = Math.Max(0, Math.Min(updated.Length - 1, index));
			count = Math.Max(0, Math.Min(updated.Length - index, count));
			int firstLine = GetLineIndex(index);
			// Finds the line holding the end of the range. Because GetLineIndex includes a line's
			// end, an end just after a line's text belongs to that line.
			int lastLine = GetLineIndex(index + count);
			updated = updated.Remove(index, count);
			LineSegment line = lines[firstLine];
			// The removal reaches into the first line's break, so that break is gone.
			if (index + count > line.Start + line.Length)
			{
				line.LineEnding = 0;
			}
			if (firstLine == lastLine)
			{
				line.Length = line.Length - count;
			}
			else
			{
				LineSegment last = lines[lastLine];
				// Adds the kept part of the first line (index - line.Start) to the part of the
				// last line after the range (last.Start + last.Length - index - count). In the
				// example that is 1 + 1 = 2.
				line.Length = index - line.Start + last.Start + last.Length - index - count;
				line.LineEnding = last.LineEnding;
			}
			ShiftLineStarts(lastLine + 1, -count);
			// Each pass removes the segment right after firstLine, so lastLine - firstLine passes
			// remove all merged lines.
			for (int i = firstLine + 1; i <= lastLine; i++)
			{
				LineSegment removed = lines[firstLine + 1];
				lines.Remove(removed);
			}
			currentText = updated;
			splitOnChange = previousSplit;
		}

		/// <summary>
		/// Returns the first segment whose range Start..Start+Length, both ends included, holds
		/// index, so a caret at a line's end belongs to that line. An index in no range, such as
		/// inside a "\r\n" or past the text, gives the last line. With no segments the result is
		/// -1.
		/// </summary>
		internal int GetLineIndex(int index)
		{
			for (int i = 0; i < lines.Count; i++)
			{
				LineSegment line = lines[i];
				if (index >= line.Start && index <= line.Start + line.Length)
				{
					return i;
				}
			}
			return lines.Count - 1;
		}

		/// <summary>
		/// Same lookup as GetLineIndex, but gives null instead of -1 when there are no segments.
		/// </summary>
		internal LineSegment GetLine(int index)
		{
			int lineIndex = GetLineIndex(index);
			if (lineIndex >= 0 && lineIndex < lines.Count)
			{
				return lines[lineIndex];
			}
			return null;
		}

		/// <summary>
		/// Adds delta to Start of every line from fromLine on; Length and LineEnding stay as they
		/// are.
		/// </summary>
		private void ShiftLineStarts(int fromLine, int delta)
		{
			for (int i = fromLine; i < lines.Count; i++)
			{
				LineSegment line = lines[i];
				int start = line.Start;
				line.Start = start + delta;
			}
		}

		/// <summary>
		/// Maps a point to a text index. The point is first rotated back around origin. The row, or
		/// the column when isVertical, is then found from a line size measured on "M", with the
		/// block of lines centred in bounds. Example: bounds.Y 0, height 100, line height 20 and 3
		/// lines give top 20, so y 45 falls in row (45-20)/20 = 1. Returns -1 when there are no
		/// lines or measuring throws.
		/// </summary>
		internal virtual int HitTestIndex(PointF point, Graphics graphics)
		{
			RectangleF area = bounds;
			if (lines.Count > 0)
			{
				try
				{
					using (Matrix matrix = new Matrix())
					{
						matrix.RotateAt(rotation, origin);
						matrix.Invert();
						PointF[] points = new PointF[1] { point };
						matrix.TransformPoints(points);
						point = points[0];
						if (!isVertical)
						{
							float lineHeight = graphics.MeasureString("M", font, 20000, stringFormat).Height;
							float top = area.Y + area.Height / 2f - lineHeight * (float)lines.Count / 2f;
							// The int cast truncates toward zero and the next line clamps, so
							// points above or below the text pick the first or last row.
							int row = (int)((point.Y - top) / lineHeight);
							row = Math.Max(0, Math.Min(row, lines.Count - 1));
							LineSegment line = lines[row];
							string lineText = GetLineText(line);
							// The row's left edge comes from GetCaretRectangle at the line start,
							// so it follows the alignment set by ApplyAlignment.
							float left = GetCaretRectangle(line.Start, graphics).X;
							return line.Start + GetCharIndexAtOffset(lineText, point.X - left, graphics);
						}
						float columnWidth = graphics.MeasureString("M", font, 20000, stringFormat).Width;
						float leftEdge = area.X + area.Width / 2f - columnWidth * (float)lines.Count / 2f;
						int column = (int)((point.X - leftEdge) / columnWidth);
						column = Math.Max(0, Math.Min(column, lines.Count - 1));
						LineSegment columnLine = lines[column];
						string columnText = GetLineText(columnLine);
						float columnHeight = graphics.MeasureString(columnText.Replace("\n", newlineReplacement), font, 2000000, stringFormat).Height;
						float topEdge = area.Y + area.Height / 2f - columnHeight / 2f;
						return columnLine.Start + GetCharIndexAtOffset(columnText, point.Y - topEdge, graphics);
					}
				}
				catch (Exception)
				{
				}
			}
			return -1;
		}

		/// <summary>
		/// Counts how many leading characters of value fit within offset by measuring prefixes one
		/// character longer each time until one is wider. The result is the boundary left of the
		/// point, not the nearest. Example: widths 7, 14 and 21 for "a", "ab" and "abc" with offset
		/// 10 give 1. An offset of zero or less gives 0, and one past the full width gives
		/// value.Length.
		/// </summary>
		private int GetCharIndexAtOffset(string value, float offset, Graphics graphics)
		{
			if (offset <= 0f)
			{
				return 0;
			}
			for (int i = 1; i <= value.Length; i++)
			{
				string prefix = value.Substring(0, i);
				float width = graphics.MeasureString(prefix.Replace("\n", newlineReplacement), font, 2000000, stringFormat).Width;
				if (width > offset)
				{
					return i - 1;
				}
			}
			return value.Length;
		}

		internal int FindAdjacentIndex(float offset, LineSegment line, bool up, Graphics graphics)
		{
			int lineIndex = lines.IndexOf(line);
			if (lineIndex < 0)
			{
				return -1;
			}
			if (up)
			{
				lineIndex--;
			}
			else
			{
				lineIndex++;
			}
			if (lineIndex >= 0 && lineIndex < lines.Count)
			{
				LineSegment target = lines[lineIndex];
				string text = GetLineText(target);
				float width = graphics.MeasureString(text.Replace("\n", newlineReplacement), font, 2000000, stringFormat).Width;
				float left = -width / 2f;
				int charIndex = GetCharIndexAtOffset(text.Replace("\n", newlineReplacement), offset - left, graphics);
				return target.Start + charIndex;
			}
			return -1;
		}

		/// <summary>
		/// Returns the caret x relative to the centre of its line: minus half the line width, plus
		/// the width of the text before index. Example: a 40-wide line with 30 before the caret
		/// gives 10. index must lie within its line, or Substring throws. With no lines the result
		/// is float.MaxValue.
		/// </summary>
		internal virtual float GetCaretOffset(int index, Graphics graphics)
		{
			int lineIndex = GetLineIndex(index);
			if (lineIndex >= 0 && lineIndex < lines.Count)
			{
				LineSegment line = lines[lineIndex];
				string text = GetLineText(line);
				float width = graphics.MeasureString(text.Replace("\n", newlineReplacement), font, 200000, stringFormat).Width;
				text = text.Substring(0, index - line.Start);
				float prefixWidth = graphics.MeasureString(text.Replace("\n", newlineReplacement), font, 200000, stringFormat).Width;
				return 0f - width / 2f + prefixWidth;
			}
			return float.MaxValue;
		}

		/// <summary>
		/// offset is read in the same centred frame that GetCaretOffset returns, so a value taken
		/// from it keeps the caret's horizontal place across lines. With no lines, GetLine gives
		/// null and the result is -1.
		/// </summary>
		internal virtual int MoveCaret(bool up, Graphics graphics, int index, float offset)
		{
			LineSegment line = GetLine(index);
			return FindAdjacentIndex(offset, line, up, graphics);
		}

		/// <summary>
		/// Returns a rectangle from the start of index's line to the caret. Its Right edge is the
		/// caret, its Width is the width of the text before index, and its Height is the "M" line
		/// size. Lines stack down from bounds.Y, and x follows alignment. Example: bounds X 0 and
		/// width 100, centred, a 40-wide line with 10 before the caret give X 30, Width 10, Right
		/// 40.
		/// </summary>
		private RectangleF GetCaretRectangle(int index, Graphics graphics)
		{
			index = Math.Max(0, Math.Min(index, currentText.Length));
			RectangleF area = bounds;
			float lineSize = 0f;
			if (!isVertical)
			{
				lineSize = graphics.MeasureString("M", font, 20000, stringFormat).Height;
			}
			else
			{
				lineSize = graphics.MeasureString("M", font, 20000, stringFormat).Width;
			}
			int lineIndex = GetLineIndex(index);
			float x = area.X;
			float width = 0f;
			float y = area.Y;
			if (lineIndex >= 0 && lineIndex < lines.Count)
			{
				if (!isVertical)
				{
					y += (float)lineIndex * lineSize;
					LineSegment line = lines[lineIndex];
					string text = GetLineText(line);
					float lineWidth = 0f;
					float prefixWidth = 0f;
					// At the line start the prefix is empty, so its width stays 0 without
					// measuring.
					if (index > line.Start)
					{
						string prefix = text.Substring(0, index - line.Start);
						prefixWidth = graphics.MeasureString(prefix.Replace("\n", newlineReplacement), font, 2000000, stringFormat).Width;
					}
					switch (alignment)
					{
					case EldaLix.SVG.Alignment.Left:
						x = area.X;
						break;
					case EldaLix.SVG.Alignment.Right:
						lineWidth = graphics.MeasureString(text.Replace("\n", newlineReplacement), font, 2000000, stringFormat).Width;
						x = area.Right - lineWidth;
						break;
					default:
						x = area.X + area.Width / 2f;
						lineWidth = graphics.MeasureString(text.Replace("\n", newlineReplacement), font, 2000000, stringFormat).Width;
						x -= lineWidth / 2f;
						break;
					}
					width = prefixWidth;
				}
				else
				{
					x += (float)lineIndex * lineSize;
					LineSegment column = lines[lineIndex];
					string columnText = GetLineText(column);
					float columnHeight = graphics.MeasureString(columnText.Replace("\n", newlineReplacement), font, 2000000, stringFormat).Height;
					float prefixHeight = 0f;
					if (index > column.Start)
					{
						columnText = columnText.Substring(0, index - column.Start);
						prefixHeight = graphics.MeasureString(columnText.Replace("\n", newlineReplacement), font, 2000000, stringFormat).Height;
					}
					// Vertical text: the column is centred on bounds.Y and the caret moves down by
					// the height of the text before it, with width 0.
					y = y - columnHeight / 2f + prefixHeight;
				}
			}
			else
			{
				// With no lines the caret is zero-width at bounds.X, centred vertically in bounds.
				y = y + area.Height / 2f - lineSize / 2f;
			}
			return new RectangleF(x, y, width, lineSize);
		}

		/// <summary>
		/// Builds a new text element for the owner document, or returns null when Text is empty or
		/// only whitespace. It copies the font attributes, defaulting family to Arial and weight to
		/// normal. The first line goes in the element and each further line in a tspan. Three
		/// attributes, "id" among them, are then deleted from the owner element. The document's
		/// recording flag is off while this runs and is restored at the end.
		/// </summary>
		internal virtual EldaLix.SVG.Text.SVGTextElement CreateTextElement(Graphics graphics)
		{
			if (Text.Trim().Length > 0)
			{
				bool wasRecording = OwnerDocument.IsRecording();
				OwnerDocument.SetRecording(false);
				EldaLix.SVG.Text.SVGTextElement textElement = OwnerDocument.CreateElement(element.Prefix, "text", element.NamespaceURI) as EldaLix.SVG.Text.SVGTextElement;
				if (element.HasAttribute("font-family"))
				{
					textElement.WriteAttribute("font-family", element.GetAttribute("font-family"));
				}
				else
				{
					textElement.WriteAttribute("font-family", "Arial");
				}
				if (element.HasAttribute("font-weight"))
				{
					textElement.WriteAttribute("font-weight", element.GetAttribute("font-weight"));
				}
				else
				{
					textElement.WriteAttribute("font-weight", "normal");
				}
				if (element.HasAttribute("font-style"))
				{
					textElement.WriteAttribute("font-style", element.GetAttribute("font-style"));
				}
				if (element.HasAttribute("font-variant"))
				{
					textElement.WriteAttribute("font-variant", element.GetAttribute("font-variant"));
				}
				if (element.HasAttribute("font-stretch"))
				{
					textElement.WriteAttribute("font-stretch", element.GetAttribute("font-stretch"));
				}
				if (element.HasAttribute("font-size"))
				{
					textElement.WriteAttribute("font-size", element.GetAttribute("font-size"));
				}
				float x = bounds.X;
				float y = bounds.Y;
				// Anchor: top centre of bounds for horizontal text, top left for vertical.
				PointF[] points = new PointF[1]
				{
					new PointF(x + bounds.Width / 2f, y)
				};
				if (isVertical)
				{
					points = new PointF[1] { new PointF(x, y) };
				}
				// Maps the anchor out of the element's user space with the inverse of
				// GetMatrixToUserSpace, then through the element's final transform. Inverting the
				// clone leaves the element's own matrix unchanged.
				using (Matrix matrix = element.GetMatrixToUserSpace().Clone())
				{
					matrix.Invert();
					matrix.Multiply(element.Transform.FinalMatrix.GetGDIMatrix(), MatrixOrder.Append);
					matrix.TransformPoints(points);
					x = points[0].X;
					y = points[0].Y;
				}
				// Horizontal lines share the bounds height equally. Example: bounds
				// (10,20,100,40), two lines and identity transforms give anchor (60,20) and
				// lineHeight 20. A 30-wide first line then sits at x 45, y 30, and the tspan steps
				// dy 20 lower.
				float lineHeight = bounds.Height / (float)lines.Count;
				textElement.WriteAttribute("fill", ColorFormatting.ColorFormatter.ToPaintString(element.GetLabelFill().Color));
				if (!isVertical)
				{
					LineSegment line = lines[0];
					string text = GetLineText(line).Replace("\n", newlineReplacement);
					float width = graphics.MeasureString(text, font, 2000000, stringFormat).Width;
					// Anchor x minus half the line width centres each line on the anchor.
					float left = x - width / 2f;
					textElement.WriteAttribute("x", left.ToString(CultureInfo.InvariantCulture));
					textElement.WriteAttribute("y", (y + lineHeight / 2f).ToString(CultureInfo.InvariantCulture));
					textElement.AppendNode(OwnerDocument.CreateTextNode(text));
					if (rotation != 0f)
					{
						// The rotation is in degrees about the transformed anchor, as SVG rotate(a
						// cx cy) expects.
						textElement.WriteAttribute("transform", "rotate(" + rotation.ToString(CultureInfo.InvariantCulture) + " " + x.ToString(CultureInfo.InvariantCulture) + " " + y.ToString(CultureInfo.InvariantCulture) + ")");
					}
					for (int i = 1; i < lines.Count; i++)
					{
						line = lines[i];
						EldaLix.SVG.SVGElement span = OwnerDocument.CreateElement(element.Prefix, "tspan", element.NamespaceURI) as EldaLix.SVG.SVGElement;
						text = GetLineText(line).Replace("\n", newlineReplacement);
						width = graphics.MeasureString(text, font, 2000000, stringFormat).Width;
						left = x - width / 2f;
						span.WriteAttribute("x", left.ToString(CultureInfo.InvariantCulture));
						span.WriteAttribute("dy", lineHeight.ToString(CultureInfo.InvariantCulture));
						// Empty lines still get a tspan, so their dy step keeps the following
						// lines in place.
						if (text.Length > 0)
						{
							span.InnerText = text;
						}
						textElement.AppendNode(span);
					}
				}
				else
				{
					// Vertical columns share the bounds width. Each column is centred on y by its
					// own measured height, and each tspan steps dx one column to the right.
					float columnWidth = bounds.Width / (float)lines.Count;
					LineSegment column = lines[0];
					string columnText = GetLineText(column).Replace("\n", newlineReplacement);
					lineHeight = graphics.MeasureString(columnText, font, 2000000, stringFormat).Height;
					float top = y - lineHeight / 2f;
					textElement.WriteAttribute("x", (x + columnWidth / 2f).ToString(CultureInfo.InvariantCulture));
					textElement.WriteAttribute("y", top.ToString(CultureInfo.InvariantCulture));
					textElement.AppendNode(OwnerDocument.CreateTextNode(columnText));
					if (rotation != 0f)
					{
						textElement.WriteAttribute("transform", "rotate(" + rotation.ToString(CultureInfo.InvariantCulture) + " " + x.ToString(CultureInfo.InvariantCulture) + " " + y.ToString(CultureInfo.InvariantCulture) + ")");
					}
					for (int j = 1; j < lines.Count; j++)
					{
						column = lines[j];
						EldaLix.SVG.SVGElement span = OwnerDocument.CreateElement(element.Prefix, "tspan", element.NamespaceURI) as EldaLix.SVG.SVGElement;
						columnText = GetLineText(column).Replace("\n", newlineReplacement);
						lineHeight = graphics.MeasureString(columnText, font, 2000000, stringFormat).Height;
						top = y - lineHeight / 2f;
						span.WriteAttribute("dx", columnWidth.ToString(CultureInfo.InvariantCulture));
						span.WriteAttribute("y", top.ToString(CultureInfo.InvariantCulture));
						if (columnText.Length > 0)
						{
							span.InnerText = columnText;
						}
						textElement.AppendNode(span);
					}
				}
				// Keeps runs of spaces as written instead of letting SVG whitespace handling
				// collapse them.
				textElement.WriteAttribute("xml:space", "preserve");
				element.DeleteAttribute(Resources2.StringTable.GetLiteral(7440));
				element.DeleteAttribute("id");
				element.DeleteAttribute(Resources2.StringTable.GetLiteral(7036));
				OwnerDocument.SetRecording(wasRecording);
				return textElement;
			}
			return null;
		}

		/// <summary>
		/// Returns one rectangle per line touched by [start, start+length), each covering that
		/// line's selected text, or null when length is 0. Lines before the last end at their text
		/// end, and the last ends at start+length. Example: with 10 before start and 30 before the
		/// end on one line, the rectangle starts 10 in and is 20 wide.
		/// </summary>
		internal virtual RectangleF[] GetRangeBounds(int start, int length, Graphics graphics)
		{
			if (length == 0)
			{
				return null;
			}
			int firstLine = GetLineIndex(start);
			int lastLine = GetLineIndex(start + length);
			ArrayList rectangles = new ArrayList();
			for (int i = firstLine; i <= lastLine; i++)
			{
				LineSegment line = lines[i];
				int end = start + length;
				if (i < lastLine)
				{
					end = line.Start + line.Length;
				}
				RectangleF rect = GetCaretRectangle(end, graphics);
				if (i == firstLine)
				{
					RectangleF startRect = GetCaretRectangle(start, graphics);
					// GetCaretRectangle spans from the line start to its index, so subtracting the
					// start caret's width keeps only the selected part.
					rect = new RectangleF(startRect.Right, rect.Top, rect.Width - startRect.Width, rect.Height);
				}
				rectangles.Add(rect);
			}
			if (rectangles.Count > 0)
			{
				RectangleF[] array = new RectangleF[rectangles.Count];
				rectangles.CopyTo(array);
				return array;
			}
			return null;
		}

		/// <summary>
		/// Same rotation that HitTestIndex and GetRotatedAnchor use. Each call returns a new
		/// Matrix, which the caller must dispose.
		/// </summary>
		internal virtual Matrix CreateRotationMatrix()
		{
			Matrix matrix = new Matrix();
			matrix.RotateAt(rotation, origin);
			return matrix;
		}

		public Bitmap ClipImage
		{
			set
			{
				clipImage = value;
			}
		}

		/// <summary>
		/// Paints clipImage stretched to the rounded bounds of path and clipped to path; the
		/// container restores the previous clip and state afterwards. Nothing happens if path or
		/// clipImage is null.
		/// </summary>
		internal virtual void ApplyClipImage(GraphicsPath path, Graphics graphics)
		{
			if (path != null && clipImage != null)
			{
				GraphicsContainer gs = graphics.BeginContainer();
				graphics.SetClip(path);
				Rectangle destRect = Rectangle.Round(path.GetBounds());
				graphics.DrawImage(clipImage, destRect);
				graphics.EndContainer(gs);
			}
		}

		public EldaLix.SVG.Paint.SVGPaint StrokePaint
		{
			set
			{
				strokePaint = new EldaLix.SVG.Paint.SVGPaint?(value);
			}
		}

		/// <summary>
		/// Draws an outline at distance width/2 around path. A clone is widened with a pen of the
		/// given width, and the widened shape's edge is then drawn with a 1-unit, round-joined pen.
		/// Runs only when width is above 1 and StrokePaint has been set, and leaves the caller's
		/// path unaltered.
		/// </summary>
		internal virtual void DrawStroke(Graphics graphics, GraphicsPath path, float width)
		{
			if (!(width > 1f) || !strokePaint.HasValue)
			{
				return;
			}
			Pen pen = new Pen(strokePaint.Value.RgbColor.GDIColor, width);
			try
			{
				GraphicsPath graphicsPath = path.Clone() as GraphicsPath;
				try
				{
					graphicsPath.Widen(pen);
					pen.Width = 1f;
					pen.LineJoin = LineJoin.Round;
					graphics.DrawPath(pen, graphicsPath);
				}
				finally
				{
					if (graphicsPath != null)
					{
						graphicsPath.Dispose();
					}
				}
			}
			finally
			{
				if (pen != null)
				{
					pen.Dispose();
				}
			}
		}

		/// <summary>
		/// Copies layout state into target. lines and font are assigned by reference, so both
		/// layouts then share one segment list, and InsertText or RemoveText on either changes the
		/// other's segments. isVertical is copied only when true; otherwise target keeps its own
		/// value.
		/// </summary>
		public void CopyStateTo(TextLayout target)
		{
			target.bounds = bounds;
			target.lines = lines;
			target.currentText = Text;
			target.rotation = rotation;
			target.font = font;
			if (isVertical)
			{
				target.isVertical = isVertical;
			}
		}

		public virtual PointF[] Outline
		{
			get
			{
				return outlinePoints;
			}
		}

		public virtual void Render(Graphics graphics, Rendering.RenderContext context)
		{
		}

		/// <summary>
		/// Delegates to element.PrepareToRender and returns its result.
		/// </summary>
		internal virtual bool TryRenderElement(Graphics graphics, Rendering.RenderContext context)
		{
			return element.PrepareToRender(graphics, context);
		}

		/// <summary>
		/// Where the element's label stands in the document's user space: the element's label
		/// position moved by its total matrix.
		/// </summary>
		internal PointF CalcLabelPoint()
		{
			PointF[] points = new PointF[] { element.GetPosition() };
			using (Matrix matrix = element.GetTotalMatrix())
			{
				matrix.TransformPoints(points);
			}
			return points[0];
		}

		/// <summary>
		/// Gives the Graphics the clip it had before the element's clip path was applied, and
		/// takes the element's clip path out of the context.
		/// </summary>
		internal virtual void ResetClip(Rendering.RenderContext context)
		{
			context.RestoreClip(element);
		}
	}
}
