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
    public partial class HatchPicker : Control
    {
        public HatchPicker() { } // SKEL
        public Color GetBackColor() { throw new NotImplementedException("SKEL"); }
        public Color GetForeColor() { throw new NotImplementedException("SKEL"); }
        public global::EldaLix.SVG.HatchStyle GetStyle() { throw new NotImplementedException("SKEL"); }
        public void SetBackColor(Color p0) { throw new NotImplementedException("SKEL"); }
        public void SetForeColor(Color p0) { throw new NotImplementedException("SKEL"); }
        public void SetStyle(global::EldaLix.SVG.HatchStyle p0) { throw new NotImplementedException("SKEL"); }
        public event EventHandler SelectedIndexChanged; // SKEL
    }
}
