/*
 * Undo and redo of inserting text at a position in an SVG text block. While the editing behavior
 * is active, both directions act through it: Redo inserts the text and Undo calls ApplyRangeStyle
 * over the same span. Otherwise, if the block captured at construction is still in the tree, they
 * act through its SVGRenderer.
 */
namespace TextEditCommands
{
	using SvgChangeTracking;
	using StylesheetParsing;
	using EldaLix.SVG;
	using EldaLix.SVG.Document;

	internal class TextEditCommand :
		SvgUndoRedo.EditBase
	{
		private readonly SvgTextEditing2.TextEditBehavior behavior;
		private readonly int position;
		private readonly string text = string.Empty;
		private readonly SVGTransformableElement element;

		public TextEditCommand(SvgTextEditing2.TextEditBehavior behavior, int position, string text)
		{
			this.position = position;
			this.behavior = behavior;
			this.text = text;
			// Captured now so the command can still act once the behavior is inactive; behavior
			// must be non-null here.
			this.element = this.behavior.GetTextBlock();
		}

		public void Undo()
		{
			// The span starts at position and covers text.Length characters; for example, position
			// 5 and "abc" cover 5 to 7.
			if (this.behavior != null && !this.behavior.IsInactive())
			{
				this.behavior.ApplyRangeStyle(position, text.Length);
			}
			else if (this.element != null && this.element.ParentNode != null)
			{
				this.element.SVGRenderer.RemoveText(position, text.Length);
			}
		}

		public void Redo()
		{
			// A block with no ParentNode has left the tree, and then nothing happens.
			if (this.behavior != null && !this.behavior.IsInactive())
			{
				this.behavior.InsertText(position, text);
			}
			else if (this.element != null && this.element.ParentNode != null)
			{
				this.element.SVGRenderer.InsertText(position, text);
			}
		}
	}
}
