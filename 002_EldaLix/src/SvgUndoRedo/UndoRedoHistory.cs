using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace SvgUndoRedo
{
    public partial class UndoRedoHistory
    {
        public UndoRedoHistory(global::EldaLix.SVG.Document.SVGDocument p0) { } // SKEL
        public bool CanRedo { get; private set; } // SKEL
        public bool CanUndo { get; private set; } // SKEL
        public bool IsTracking { get; private set; } // SKEL
        public void RecordState(global::SvgUndoRedo.EditBase[] p0) { throw new NotImplementedException("SKEL"); }
        public void Redo() { throw new NotImplementedException("SKEL"); }
        public void Reset() { throw new NotImplementedException("SKEL"); }
        public void Undo() { throw new NotImplementedException("SKEL"); }
    }
}
