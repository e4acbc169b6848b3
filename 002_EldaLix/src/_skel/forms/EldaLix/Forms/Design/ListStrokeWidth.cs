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
    public partial class ListStrokeWidth : Control
    {
        public ListStrokeWidth() { } // SKEL
        public int SelectedIndex { get; set; } // SKEL
        public object SelectedItem { get; private set; } // SKEL
        public int FindString(string p0) { throw new NotImplementedException("SKEL"); }
        public event EventHandler SelectedIndexChanged; // SKEL
    }
}
