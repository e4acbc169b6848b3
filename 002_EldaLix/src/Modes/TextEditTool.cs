/*
 * Canvas tool that creates and edits SVG text. Mouse moves hit-test selected text elements first,
 * then direct children of the root, storing any hit in hoveredText and switching the cursor. A
 * left click on hovered text opens a SvgTextEditor on it. A click elsewhere, with no editor open,
 * creates a text element styled from the canvas TextStyle. While an editor exists, mouse, paint
 * and key input reach it first and it may consume them.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using EldaLix.Forms;

using EldaLix.SVG;
using EldaLix.SVG.Text;


namespace Modes {
	class TextEditTool : ConnectionTools.ShapeToolBase {
		SVGTextElement hoveredText;
		TextEditor.SvgTextEditor editor;
		internal bool IsReady = true;
		
		internal TextEditTool(VectorControl control)
			: base(control) {
			canvas = control;
		}

		/// <summary>
		/// Starts editing the given text at once by passing the editor a left-button event at the
		/// cursor's current client position.
		/// </summary>
		internal TextEditTool(VectorControl control, SVGTextElement textElement)
			: base(control) {
			if(editor != null) {
				editor.Dispose();
			}
			hoveredText = textElement;
			hoveredText.ShowSelection = false;
			editor = new TextEditor.SvgTextEditor(hoveredText, canvas, this);
			Point location = canvas.PointToClient(Control.MousePosition);
			editor.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 0, location.X, location.Y, 4));
		}

		public override void Dispose() {
			if(editor != null) {
				editor.Dispose();
			}
			base.Dispose();
		}

		internal bool HasEditor() {
			return editor != null;
		}

		/// <summary>
		/// Prefers the editor's element, since hoveredText is overwritten on every unconsumed mouse
		/// move.
		/// </summary>
		internal SVGTextElement GetCurrentText() {
			if(editor != null) {
				return editor.TextElement();
			}
			return hoveredText;
		}

		internal override bool IsSelectionOnly() {
			return HasEditor();
		}
		protected override void OnMouseDown(object sender, MouseEventArgs e) {
			try {
				if(!CheckCursorTarget()) {
					return;
				}
				// The open editor gets the event first; if it handles it, the tool does nothing
				// more.
				if(editor != null && editor.OnMouseDown(e)) {
					return;
				}
				if(e.Button == MouseButtons.Left) {
					// Clicking hovered text replaces any open editor and makes that text the
					// document's selection.
					if(this.hoveredText != null) {
						if(editor != null) {
							editor.Dispose();
						}
						hoveredText.ShowSelection = false;
						canvas.GetDocument().SetSelection(hoveredText);
						editor = new TextEditor.SvgTextEditor(hoveredText, canvas, this);
						editor.OnMouseDown(e);
					}
					else if(editor == null) {
						EldaLix.SVG.Document.SVGDocument document = canvas.GetDocument();
						SVGTextElement newText = (SVGTextElement)document.CreateElement(document.Prefix, Resources2.StringTable.GetLiteral(2738), document.NamespaceURI);
						// Attributes are set with recording off; recording is on only for
						// ImportElement, so just the import is recorded, and the earlier state is
						// restored afterwards.
						bool wasRecording = document.IsRecording();
						document.SetRecording(false);
						PointF location = canvas.PointClientToView(new PointF(e.X, e.Y));
						// Invariant culture keeps a period as the decimal separator in the written
						// coordinates.
						newText.SetAttributeValue(Resources2.StringTable.GetLiteral(1018), location.X.ToString(CultureInfo.InvariantCulture));
						newText.SetAttributeValue(Resources2.StringTable.GetLiteral(1038), location.Y.ToString(CultureInfo.InvariantCulture));
						newText.SetAttributeValue(Resources2.StringTable.GetLiteral(3804), Resources2.StringTable.GetLiteral(7294));
						ApplyTextStyle(newText);
						newText.ShowSelection = false;
						document.SetRecording(true);
						// The editor is built on the element ImportElement returns, not on the one
						// created above.
						newText = (SVGTextElement)canvas.ImportElement(newText);
						document.SetRecording(wasRecording);
						if(editor != null) {
							editor.Dispose();
						}
						editor = new TextEditor.SvgTextEditor(newText, canvas, this);
						canvas.Invalidate();
						editor.OnMouseDown(e);
					}
				}
			}
			catch { }
		}

		protected override void OnMouseMove(object sender, MouseEventArgs e) {
			try {
				if(!CheckCursorTarget()) {
					return;
				}
				if(editor != null && editor.OnMouseMove(e)) {
					return;
				}
				// Cleared on each move the editor does not consume, so a hover ends as soon as the
				// pointer leaves the text.
				hoveredText = null;
				PointF mousePoint = new PointF(e.X, e.Y);
				SVGElementCollection selection = canvas.GetDocument().GetSelection();
				foreach(SVGElement element in selection) {
					if(element is SVGTextElement) {
						SVGTextElement selectedText = (SVGTextElement)element;
						// The path is cloned so the Dispose calls below do not touch the element's
						// own path.
						GraphicsPath selectedPath = (GraphicsPath)((Drawing.IPathProvider)selectedText).GPath.Clone();
						Matrix selectedMatrix = canvas.GetElementMatrix(selectedText);
						// The inverted element matrix maps the mouse point into the element's
						// local space, where the path bounds are measured.
						selectedMatrix.Invert();
						PointF[] selectedPoints = new PointF[] { mousePoint };
						selectedMatrix.TransformPoints(selectedPoints);
						PointF selectedLocal = selectedPoints[0];
						RectangleF selectedBounds = selectedPath.GetBounds();
						// A hit means the bounds overlap a 4 by 4 square centred on the point, for
						// example bounds at x 10 to 60 and a point at x 8.5 give a square from 6.5
						// to 10.5, which overlaps.
						if(selectedBounds.IntersectsWith(new RectangleF(selectedLocal.X - 2, selectedLocal.Y - 2, 4, 4)) || selectedBounds.Contains(selectedLocal)) {
							hoveredText = selectedText;
							selectedPath.Dispose();
							selectedMatrix.Dispose();
							canvas.Cursor = UICursors.CursorCatalog.CustomCursor27;
							return;
						}
						selectedPath.Dispose();
						selectedMatrix.Dispose();
					}
				}
				{
					// Only direct children of the root are tested here; nested text is found only
					// while it is selected.
					XmlNodeList rootChildren = canvas.GetDocument().GetRootElement().ChildNodes;
					foreach(XmlNode node in rootChildren) {
						if(node is SVGTextElement) {
							SVGTextElement childText = (SVGTextElement)node;
							GraphicsPath childPath = (GraphicsPath)((Drawing.IPathProvider)childText).GPath.Clone();
							Matrix childMatrix = canvas.GetElementMatrix(childText);
							childMatrix.Invert();
							PointF[] childPoints = new PointF[] { mousePoint };
							childMatrix.TransformPoints(childPoints);
							PointF childLocal = childPoints[0];
							RectangleF childBounds = childPath.GetBounds();
							if(childBounds.IntersectsWith(new RectangleF(childLocal.X - 2, childLocal.Y - 2, 4, 4)) || childBounds.Contains(childLocal)) {
								childPath.Dispose();
								hoveredText = childText;
								canvas.Cursor = UICursors.CursorCatalog.CustomCursor27;
								childMatrix.Dispose();
								return;
							}
							childPath.Dispose();
							childMatrix.Dispose();
						}
					}
					// With no hit, the canvas's current cursor is restored.
					canvas.Cursor = canvas.GetCurrentCursor();
				}
			}
			catch { }
		}

		protected override void OnMouseUp(object sender, MouseEventArgs e) {
			if(!CheckCursorTarget()) {
				return;
			}
			if(editor != null) {
				editor.OnMouseUp(e);
			}
		}

		protected override void OnPaint(object sender, PaintEventArgs e) {
			if(!CheckCursorTarget()) {
				return;
			}
			if(editor != null) {
				editor.OnPaint(e);
			}
		}
		protected override void OnToolEvent(object sender, EventArguments.ElementValueEventArgs e) {
		}
		/// <summary>
		/// Without an editor this returns false, so the key goes on to normal processing.
		/// </summary>
		public override bool ProcessDialogKey(Keys keyData) {
			return editor != null && editor.TryExecuteKeyCommand(keyData);
		}

		/// <summary>
		/// Nulling the editor makes HasEditor false, so the next click can open or create text
		/// again.
		/// </summary>
		internal override void Reset() {
			if(editor != null) {
				editor.Dispose();
			}
			editor = null;
			base.Reset();
		}

		/// <summary>
		/// Copies the canvas TextStyle onto a new element: font name and size are always written
		/// (size in invariant culture), italic, bold and underline only when set, so unset flags
		/// add no attribute.
		/// </summary>
		void ApplyTextStyle(SVGTextElement textElement) {
			if(textElement == null) {
				return;
			}
			string value;
			TextStyle fontStyle = canvas.TextStyle;
			value = fontStyle.FontName;
			textElement.SetAttributeValue(Resources2.StringTable.GetLiteral(1874), value);
			TextStyle sizeStyle = canvas.TextStyle;
			value = sizeStyle.Size.ToString(CultureInfo.InvariantCulture);
			textElement.SetAttributeValue(Resources2.StringTable.GetLiteral(1900), value);
			{
				TextStyle italicStyle = canvas.TextStyle;
				if(italicStyle.Italic) {
					textElement.SetAttributeValue(Resources2.StringTable.GetLiteral(1976), Resources2.StringTable.GetLiteral(2000));
				}
				{
					TextStyle boldStyle = canvas.TextStyle;
					if(boldStyle.Bold) {
						textElement.SetAttributeValue(Resources2.StringTable.GetLiteral(1922), Resources2.StringTable.GetLiteral(1964));
					}
					if(canvas.TextStyle.Underline) {
						textElement.SetAttributeValue(Resources2.StringTable.GetLiteral(2016), Resources2.StringTable.GetLiteral(2050));
					}
				}
			}
		}
		internal override void ResetState() {
			Reset();
		}

		/// <summary>
		/// With no editor every behaviour is allowed; otherwise the editor decides.
		/// </summary>
		internal override bool SupportsBehavior(Behavior behavior) {
			return editor == null || editor.IsBehaviorEnabled(behavior);
		}

	}
}
