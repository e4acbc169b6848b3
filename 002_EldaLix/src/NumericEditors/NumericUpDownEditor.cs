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

        public override object EditValue(ITypeDescriptorContext d, IServiceProvider e, object o)
        {
            // Without a context, an instance or a service provider, the value is returned
            // unchanged.
            if (d != null && d.Instance != null && e != null)
            {
                this.edSvc = (IWindowsFormsEditorService)e.GetService(typeof(IWindowsFormsEditorService));
                if (this.edSvc != null)
                {
                    NumericUpDown nud = new NumericUpDown();
                    nud.Height = 40;
                    nud.BorderStyle = BorderStyle.None;
                    try
                    {
                        // A value that fails to parse, or a null value, is caught and leaves the
                        // box at 0. The default range is 0 to 100, so setting Maximum below clamps
                        // anything above 1 down to 1.
                        nud.Value = decimal.Parse(o.ToString());
                    }
                    catch { }
                        
                    nud.Minimum = 0;
                    nud.Maximum = 1;
                    nud.DecimalPlaces = 2;
                    nud.Increment = 0.1M;
                    edSvc.DropDownControl(nud);
                    // The result is always a float, whatever type came in; 0.30M becomes 0.3f.
                    o = (float)nud.Value;
                }
            }
            return o;
        }
        #endregion
    }
}
