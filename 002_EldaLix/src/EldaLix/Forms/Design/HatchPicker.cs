namespace EldaLix.Forms.Design
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Windows.Forms;

    /// <summary>
    /// Drop-down list of hatch styles for HatchEditor. Each item is an EldaLix.SVG.HatchStyle,
    /// shown as a swatch filled the way the editor previews a Hatch, in the picker's back and fore
    /// colors, followed by the style name. The colors are carried through unchanged; only the
    /// style is picked.
    /// </summary>
    internal class HatchPicker : ListBox
    {
        private const int SwatchWidth = 40;

        private readonly HatchEditor preview = new HatchEditor();
        private Color backColor;
        private Color foreColor;
        private EldaLix.SVG.HatchStyle style;

        public HatchPicker()
        {
            this.backColor = Color.White;
            this.foreColor = Color.Black;
            this.style = EldaLix.SVG.HatchStyle.None;
            this.DrawMode = DrawMode.OwnerDrawFixed;
            this.ItemHeight = 20;
            this.BorderStyle = BorderStyle.None;
            this.IntegralHeight = false;
            // Every style the enum defines, once each and in value order, even where two names
            // share a value.
            List<int> seen = new List<int>();
            foreach (EldaLix.SVG.HatchStyle value in Enum.GetValues(typeof(EldaLix.SVG.HatchStyle)))
            {
                if (!seen.Contains((int)value))
                {
                    seen.Add((int)value);
                    this.Items.Add(value);
                }
            }
        }

        internal Color GetBackColor()
        {
            return this.backColor;
        }

        internal void SetBackColor(Color value)
        {
            this.backColor = value;
            this.Invalidate();
        }

        internal Color GetForeColor()
        {
            return this.foreColor;
        }

        internal void SetForeColor(Color value)
        {
            this.foreColor = value;
            this.Invalidate();
        }

        /// <summary>
        /// The selected style, or the style last set when nothing is selected.
        /// </summary>
        internal EldaLix.SVG.HatchStyle GetStyle()
        {
            if (this.SelectedItem is EldaLix.SVG.HatchStyle)
            {
                return (EldaLix.SVG.HatchStyle)this.SelectedItem;
            }
            return this.style;
        }

        /// <summary>
        /// Selects the style in the list; a style the list does not hold leaves no selection.
        /// </summary>
        internal void SetStyle(EldaLix.SVG.HatchStyle value)
        {
            this.style = value;
            this.SelectedIndex = this.Items.IndexOf(value);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < this.Items.Count)
            {
                EldaLix.SVG.HatchStyle value = (EldaLix.SVG.HatchStyle)this.Items[e.Index];
                Rectangle bounds = e.Bounds;
                Rectangle swatch = new Rectangle(bounds.X + 3, bounds.Y + 2, SwatchWidth, bounds.Height - 4);
                this.preview.PaintValue(new PaintValueEventArgs(null, new Hatch(this.backColor, value, this.foreColor), e.Graphics, swatch));
                e.Graphics.DrawRectangle(Pens.Black, swatch);
                Rectangle label = new Rectangle(swatch.Right + 6, bounds.Y, bounds.Right - swatch.Right - 6, bounds.Height);
                TextRenderer.DrawText(e.Graphics, value.ToString(), e.Font, label, e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }
}
