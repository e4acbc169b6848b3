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
    internal partial class EditUndoAction : global::SvgUndoRedo.EditBase
    {
        public void Undo() { throw new NotImplementedException("SKEL"); }
        public void Redo() { throw new NotImplementedException("SKEL"); }
        public EditUndoAction(global::TextEditor.SvgTextEditor p0, global::Positioning.NodePosition p1) { } // SKEL
    }
}
