using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace Labels
{
    public partial class LabelInfo
    {
        public LabelInfo(global::Labels.LabelInfo p0) { } // SKEL
        public static global::Labels.LabelInfo CreateDefault() { throw new NotImplementedException("SKEL"); }
    }
}
