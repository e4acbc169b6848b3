using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.Text
{
    public partial class TextSelection
    {
        public TextSelection() { } // SKEL
        public int GetLength() { throw new NotImplementedException("SKEL"); }
        public int GetPreviousLength() { throw new NotImplementedException("SKEL"); }
        public int GetPreviousStart() { throw new NotImplementedException("SKEL"); }
        public int GetStart() { throw new NotImplementedException("SKEL"); }
        public bool IsEmpty() { throw new NotImplementedException("SKEL"); }
        public void Set(int p0, int p1) { throw new NotImplementedException("SKEL"); }
        public event EventHandler SelectionChanged; // SKEL
    }
}
