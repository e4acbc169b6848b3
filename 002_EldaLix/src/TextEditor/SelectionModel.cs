using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace TextEditor
{
    internal partial class SelectionModel
    {
        public SelectionModel(global::TextEditor.SvgTextEditor p0) { } // SKEL
        public global::Positioning.NodePosition End() { throw new NotImplementedException("SKEL"); }
        public bool IsEmpty() { throw new NotImplementedException("SKEL"); }
        public void SetRange(global::Positioning.NodePosition p0, global::Positioning.NodePosition p1) { throw new NotImplementedException("SKEL"); }
        public global::Positioning.NodePosition Start() { throw new NotImplementedException("SKEL"); }
        public global::Positioning.NodePosition StartPosition() { throw new NotImplementedException("SKEL"); }
        public event global::StatusEvents.StatusChangedHandler SelectionChanged; // SKEL
    }
}
