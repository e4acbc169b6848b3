using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.Forms
{
    public partial class ArrowSelector : Control
    {
        public ArrowSelector() { } // SKEL
        public bool EndArrow { get; set; } // SKEL
        public global::EldaLix.Forms.Arrow SelectedArrow { get; private set; } // SKEL
        public int SelectedIndex { get; set; } // SKEL
        public int FindString(string p0) { throw new NotImplementedException("SKEL"); }
        public event EventHandler SelectedIndexChanged; // SKEL
    }
}
