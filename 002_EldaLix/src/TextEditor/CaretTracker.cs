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
    internal partial class CaretTracker
    {
        public CaretTracker(global::TextEditor.SvgTextEditor p0) { } // SKEL
        internal global::SvgTextEditing.SvgTextLayout EndLine() { throw new NotImplementedException("SKEL"); }
        public int EndPosition() { throw new NotImplementedException("SKEL"); }
        public bool IsVisible() { throw new NotImplementedException("SKEL"); }
        internal global::SvgTextEditing.SvgTextLayout Layout() { throw new NotImplementedException("SKEL"); }
        internal void MoveTo(global::SvgTextEditing.SvgTextLayout p0, int p1) { throw new NotImplementedException("SKEL"); }
        public int Offset() { throw new NotImplementedException("SKEL"); }
        internal void SetCursor(global::SvgTextEditing.SvgTextLayout p0, int p1) { throw new NotImplementedException("SKEL"); }
        public void SetVisible(bool p0) { throw new NotImplementedException("SKEL"); }
        public void UserSetsCursor(bool p0) { throw new NotImplementedException("SKEL"); }
        public event global::DataEvents.DataChangedHandler CaretMoved; // SKEL
    }
}
