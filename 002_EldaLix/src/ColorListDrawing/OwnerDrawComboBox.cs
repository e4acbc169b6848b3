namespace ColorListDrawing
{
    using System;
    using System.Windows.Forms;
    using EldaLix.Forms;

    /// <summary>
    /// Color picker combo box. Its entries are the colors of <see cref="Items"/>, drawn by a
    /// ColorListItemPainter as a swatch and the color name; an empty color is the automatic entry
    /// and the last entry is the custom one, which a pick fills from a color dialog.
    /// </summary>
    internal class OwnerDrawComboBox : ComboBox
    {
        private readonly ColorCollecton colors;
        private readonly ColorListItemPainter painter;

        public OwnerDrawComboBox()
        {
            this.colors = new ColorCollecton();
            this.DrawMode = DrawMode.OwnerDrawFixed;
            this.DropDownStyle = ComboBoxStyle.DropDownList;
            this.DropDownHeight = ColorListItemPainter.DefaultHeight;
            // The painter sets the item height it draws at.
            this.painter = new ColorListItemPainter(this);
            this.DrawItem += new DrawItemEventHandler(this.painter.DrawItem);
        }

        /// <summary>
        /// The colors listed, in display order. It hides the combo box's own item list, which
        /// only mirrors the number of colors so that the box draws one entry per color.
        /// </summary>
        public new ColorCollecton Items
        {
            get
            {
                return this.colors;
            }
        }

        /// <summary>
        /// Makes the combo box hold one entry per color, keeping the selection when it is still
        /// in range.
        /// </summary>
        internal void SyncItems()
        {
            ComboBox.ObjectCollection entries = base.Items;
            if (entries.Count == this.colors.Count)
            {
                return;
            }
            int selected = this.SelectedIndex;
            this.BeginUpdate();
            while (entries.Count > this.colors.Count)
            {
                entries.RemoveAt(entries.Count - 1);
            }
            while (entries.Count < this.colors.Count)
            {
                entries.Add(entries.Count);
            }
            this.EndUpdate();
            this.SelectedIndex = selected < entries.Count ? selected : -1;
        }

        /// <summary>
        /// With no colors there is nothing for the painter to show, so only the background is
        /// drawn.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (this.colors.Count == 0)
            {
                e.DrawBackground();
                return;
            }
            base.OnDrawItem(e);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            this.SyncItems();
            base.OnHandleCreated(e);
        }

        protected override void OnDropDown(EventArgs e)
        {
            this.SyncItems();
            base.OnDropDown(e);
        }

        /// <summary>
        /// Picking the custom entry asks for its color, starting from the color it holds.
        /// </summary>
        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            int last = this.colors.Count - 1;
            if (this.SelectedIndex == last && last >= 0)
            {
                using (ColorDialog dialog = new ColorDialog())
                {
                    dialog.Color = this.colors.GetColorAt(last);
                    dialog.FullOpen = true;
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        this.colors.SetColorAt(last, dialog.Color);
                        this.Invalidate();
                    }
                }
            }
            base.OnSelectionChangeCommitted(e);
        }
    }
}
