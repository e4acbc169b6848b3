namespace EldaLix.Forms.Design
{
    using System.Drawing;
    using System.Drawing.Design;
    using System.Windows.Forms;

    /// <summary>
    /// Drop-down list of stroke dash patterns for StrokeStyleEditor. Each item is a
    /// stroke-dasharray string with its lengths separated by single spaces ("none" for a solid
    /// line), shown as that text followed by a line drawn the way the editor previews a value.
    /// </summary>
    internal class ListStrokeStyle : ListBox
    {
        /// <summary>
        /// The patterns offered. A shorter pattern comes before every longer one that starts with
        /// it, so FindString, which matches a prefix, finds the exact pattern first.
        /// </summary>
        private static readonly string[] Patterns = new string[]
        {
            "none",
            "1 1",
            "2 2",
            "3 3",
            "4 4",
            "6 3",
            "8 4",
            "12 6",
            "4 2 1 2",
            "8 4 2 4",
            "8 4 2 4 2 4"
        };

        private const int LabelWidth = 72;

        private readonly StrokeStyleEditor preview = new StrokeStyleEditor();

        public ListStrokeStyle()
        {
            this.DrawMode = DrawMode.OwnerDrawFixed;
            this.ItemHeight = 18;
            this.BorderStyle = BorderStyle.None;
            this.IntegralHeight = false;
            for (int i = 0; i < Patterns.Length; i++)
            {
                this.Items.Add(Patterns[i]);
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < this.Items.Count)
            {
                object item = this.Items[e.Index];
                Rectangle bounds = e.Bounds;
                Rectangle label = new Rectangle(bounds.X + 2, bounds.Y, LabelWidth - 2, bounds.Height);
                TextRenderer.DrawText(e.Graphics, this.GetItemText(item), e.Font, label, e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
                Rectangle line = new Rectangle(bounds.X + LabelWidth, bounds.Y, bounds.Width - LabelWidth - 4, bounds.Height);
                this.preview.PaintValue(new PaintValueEventArgs(null, item, e.Graphics, line));
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }
}
