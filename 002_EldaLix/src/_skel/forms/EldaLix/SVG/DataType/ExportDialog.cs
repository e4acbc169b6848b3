using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.DataType
{
    public partial class ExportDialog
    {
        public ExportDialog(global::EldaLix.Forms.VectorControl p0) { } // SKEL
        public void ShowDialog(global::EldaLix.Forms.VectorControl p0) { throw new NotImplementedException("SKEL"); }
    }
}
