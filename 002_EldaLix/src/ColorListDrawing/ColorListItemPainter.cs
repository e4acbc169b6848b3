/*
 * Paints one row of an owner-drawn color combo box: an outlined color swatch with the color's
 * name, or an outlined "Automatic" label when the row's color is empty. The constructor keeps the
 * combo box whose Items supply each row's color and fixes that box's row height; DrawItem then
 * reads from it for every row it paints.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace ColorListDrawing
{
    #region Pragma statements

    #pragma warning disable 0169
    #pragma warning disable 0414

    #endregion

    internal class ColorListItemPainter
    {
        /// <param name="cbox"></param>
        public ColorListItemPainter(OwnerDrawComboBox cbox)
        {
            this.cbox = cbox;
            this.cbox.ItemHeight = ItemHeight;
        }

        internal static int DefaultWidth = 28,
                            DefaultHeight = 140;


        internal static readonly string AutomaticText = "Automatic",
                                        LastItemText = "Custom...";

        internal static readonly int ItemHeight = 18;


        private OwnerDrawComboBox cbox = null;

        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal void DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            System.Drawing.Graphics graphics = e.Graphics;
            System.Drawing.Color color = Color.Empty;
            int cX = 4;

            // The background is cleared for a selected item and for a plain one alike. The state
            // is a set of flags (a highlighted row also carries Focus), so it is not compared as
            // one value: a skipped background left the highlight-colored text on white.
            e.DrawBackground();
            // Index -1 is the edit area rather than a list row; it shows the first item's color
            // while nothing is selected and the highlight color once something is. An index at or
            // past the item count leaves the color empty and falls to the "Automatic" branch.
            if (e.Index == -1)
            {
                color = (cbox.SelectedIndex < 0 ? cbox.Items.GetColorAt(0) : System.Drawing.SystemColors.Highlight);
            }
            else if (e.Index < cbox.Items.Count)
            {
                color = cbox.Items.GetColorAt(e.Index);
            }

            // With the 18-pixel row height, this swatch is 30 wide and 14 tall, starting 4 pixels
            // from the left; an empty color has zero alpha and leaves no visible fill.
            graphics.FillRectangle(new SolidBrush(color), cX, e.Bounds.Top + 2, 30, e.Bounds.Height - 4); 

            System.Drawing.StringFormat format = new System.Drawing.StringFormat(System.Drawing.StringFormat.GenericTypographic);

            using (format)
            {
                // Far line alignment puts the text on the bottom of its rectangle.
                format.LineAlignment = System.Drawing.StringAlignment.Far;

                using (Brush brush = new SolidBrush(e.ForeColor))
                {
                    if (color.IsEmpty == true)
                    {
                        format.Alignment = System.Drawing.StringAlignment.Center;

                        System.Drawing.Rectangle noFillRect = new Rectangle(cX, e.Bounds.Top + 1, e.Bounds.Width - (2 * cX), e.Bounds.Height - 2);
                        graphics.DrawRectangle(System.Drawing.Pens.Black, noFillRect);
                        graphics.DrawString(AutomaticText, e.Font, brush, noFillRect, format);
                    }
                    else
                    {
                        graphics.DrawRectangle(System.Drawing.Pens.Black, cX, e.Bounds.Top + 2, 30, e.Bounds.Height - 4);
                        // The last row is labeled as the custom entry whatever its color; text
                        // starts at x 44, ten pixels right of the swatch's edge at 4 + 30.
                        graphics.DrawString(e.Index == cbox.Items.Count - 1 ? LastItemText : color.Name, e.Font, brush, new System.Drawing.Rectangle(44, e.Bounds.Top, e.Bounds.Width - 44, e.Bounds.Height), format);
                    }
                }
            }
        }
    }
}
