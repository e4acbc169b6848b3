using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace Cursors2
{
    public partial class CursorInfo
    {
        public CursorInfo(global::Cursors2.CursorInfo p0) { } // SKEL
        public static global::Cursors2.CursorInfo CreateDefault() { throw new NotImplementedException("SKEL"); }
    }
}
