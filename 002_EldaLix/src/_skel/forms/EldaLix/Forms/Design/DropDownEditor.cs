using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.Forms.Design
{
    public partial class DropDownEditor
    {
        public DropDownEditor() { } // SKEL
        public System.Windows.Forms.Design.IWindowsFormsEditorService edSvc; // SKEL
        public virtual object EditValue(System.ComponentModel.ITypeDescriptorContext d, IServiceProvider e, object o) { throw new NotImplementedException("SKEL"); }
        public virtual bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context) { throw new NotImplementedException("SKEL"); }
        public virtual void PaintValue(System.Drawing.Design.PaintValueEventArgs args) { throw new NotImplementedException("SKEL"); }
    }
}
