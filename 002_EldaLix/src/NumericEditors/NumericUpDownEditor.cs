/*
 * Shows a 0-to-1 spinner in a property-grid drop-down and returns the chosen number as a float, or
 * the incoming value unchanged when no editor service is available.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Design;
using EldaLix.Forms.Design;

namespace NumericEditors
{
	internal class NumericUpDownEditor : DropDownEditor
	{

        #region <ct>

        public NumericUpDownEditor()
        {
        }
        #endregion
        #region <methods>

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context != null && context.Instance != null && provider != null)
            {
                this.edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (this.edSvc != null)
                {
                    NumericUpDown nud = new NumericUpDown();
                    nud.Height = 40;
                    nud.BorderStyle = BorderStyle.None;
                    try
                    {
                        // A null or unparsable value is swallowed here and the control keeps 0.
                        nud.Value = decimal.Parse(value.ToString());
                    }
                    catch { }
                        
                    nud.Minimum = 0;
                    // Setting the range after the value clamps it, so 0.5 stays 0.5 but 5 becomes
                    // 1.
                    nud.Maximum = 1;
                    nud.DecimalPlaces = 2;
                    nud.Increment = 0.1M;
                    // Blocks until the drop-down closes.
                    edSvc.DropDownControl(nud);
                    // The result is always a float, whatever type came in.
                    value = (float)nud.Value;
                }
            }
            return value;
        }
        #endregion
    }
}
