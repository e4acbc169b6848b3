namespace EldaLix.Forms.Design
{
    using System.Drawing;
    using System.Drawing.Design;
    using System.Windows.Forms;

    /// <summary>
    /// Drop-down list of stroke widths for StrokeWidthEditor. Each item is a float width, shown as
    /// its number followed by a line of that width drawn the way the editor previews a value.
    /// </summary>
    internal class ListStrokeWidth : ListBox
    {
        /// <summary>
        /// The widths offered, in ascending order so that FindString, which matches a prefix,
        /// finds "1" before "1.5" and "10".
        /// </summary>
        private static readonly float[] Widths = new float[] { 0.25f, 0.5f, 0.75f, 1f, 1.5f, 2f, 2.5f, 3f, 4f, 5f, 6f, 8f, 10f };

        private const int LabelWidth = 36;

        private readonly StrokeWidthEditor preview = new StrokeWidthEditor();

        public ListStrokeWidth()
        {
            this.DrawMode = DrawMode.OwnerDrawFixed;
            // Tall enough for the widest line with a little space above and below it.
            this.ItemHeight = 18;
            this.BorderStyle = BorderStyle.None;
            this.IntegralHeight = false;
            for (int i = 0; i < Widths.Length; i++)
            {
                this.Items.Add(Widths[i]);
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
