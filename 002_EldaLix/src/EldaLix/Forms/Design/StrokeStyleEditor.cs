/*
 * Backs a property-grid drop-down editor for a stroke style string and paints a preview of it.
 * EditValue shows a ListStrokeStyle list in the editor service's drop-down, preselects the entry
 * that matches the normalized current value, and returns the picked item's text only when the user
 * actually chose one. PaintValue normalizes the value the same way, parses its space-separated
 * tokens as a dash pattern and draws a sample line. The valueSelected flag links EditValue to the
 * SelectedIndexChanged handler and is reset after each drop-down closes.
 */
namespace EldaLix.Forms.Design
{
    using System.Drawing;
    using System.Drawing.Design;
    using System.Text.RegularExpressions;
    using System.Windows.Forms.Design;
    using Resources2;
    using System.ComponentModel;
    using System;
    using System.Drawing.Drawing2D;

    public class StrokeStyleEditor : DropDownEditor
    {
        /// <summary>
        /// Set by OnSelectedIndexChanged while the drop-down is open; EditValue reads it after
        /// DropDownControl returns to tell a real pick from a dismissal.
        /// </summary>
        bool valueSelected;
        /// <summary>
        /// Built once for the type and used by both EditValue and PaintValue, so the list lookup
        /// and the preview see the same normalized text.
        /// </summary>
        static readonly Regex cleanupPattern = new Regex(StringTable.GetLiteral(13952));

        public StrokeStyleEditor()
        {
        }


        /// <summary>
        /// Returns value unchanged when context, its Instance, provider or the editor service is
        /// missing, or when the drop-down closes without a pick.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if ((context != null) && (context.Instance != null) && (provider != null))
            {
                edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

                if (edSvc != null)
                {
                    ListStrokeStyle listStyle = new ListStrokeStyle();

                    listStyle.Height = 150;

					// Convert.ToString turns a null value into an empty string, so normalization
					// does not throw; the lookup below skips the search for null.
					string svalue = Convert.ToString(value).Replace(StringTable.GetLiteral(72), StringTable.GetLiteral(24));

					svalue = cleanupPattern.Replace(svalue, StringTable.GetLiteral(24));
					int index = (value != null) ? listStyle.FindString(svalue) : -1;
					svalue = null;
					// The preselection happens before the handler is attached, so it is not taken
					// as a user pick that would close the drop-down at once.
					listStyle.SelectedIndex = index;
					listStyle.SelectedIndexChanged += new EventHandler(OnSelectedIndexChanged);

					// Blocks until CloseDropDown is called or the user dismisses the drop-down.
					edSvc.DropDownControl(listStyle);

                    if (valueSelected && (listStyle.SelectedItem != null))
                    {
                        value = listStyle.SelectedItem.ToString();
                    }

                    // Cleared so the next edit does not reuse this pick.
                    valueSelected = false;
                }
            }

            return value;
        }


        /// <summary>
        /// Any selection change ends the edit: it records the pick and closes the drop-down, which
        /// lets the blocked DropDownControl call return.
        /// </summary>
        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            valueSelected = true;
            edSvc.CloseDropDown();
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            if (e.Value != null)
            {
                string v = e.Value.ToString();

				v = v.Replace(StringTable.GetLiteral(72), StringTable.GetLiteral(24));
				v = cleanupPattern.Replace(v, StringTable.GetLiteral(24));

				// For example, "4 2" splits into ["4", "2"] and yields dashes {4, 2}.
				string[] arr = v.Split(new char[] { ' ' });

                bool convertible = false;
                float[] dashes = null;

                // Fewer than two tokens keep a solid pen.
                if (arr.Length > 1)
                {
                    dashes = new float[arr.Length];

                    convertible = true;

                    // If any token fails float.Parse, such as an empty token from two adjacent
                    // spaces, the whole pattern is dropped and the pen stays solid.
                    try
                    {
                        for (int i = 0; i < dashes.Length; i++)
                        {
                            dashes[i] = float.Parse(arr[i]);
                        }
                    }
                    catch
                    {
                        convertible = false;
                    }
                }

                using (Pen p = new Pen(Color.Black, 1))
                {
                    p.Alignment = PenAlignment.Center;

                    if (convertible)
                    {
                        p.DashPattern = dashes;
                    }


                    // Vertical middle of the cell; for example, Y = 10 and Height = 15 give 17.5.
                    float centre = e.Bounds.Y + (e.Bounds.Height / 2f);

                    // The line is inset one pixel from each side of the bounds.
                    e.Graphics.DrawLine(p, e.Bounds.X + 1, centre, e.Bounds.Right - 1, centre);
                }
            }
        }
    }
}
