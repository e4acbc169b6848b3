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
    public partial class SVGLengthList
    {
        public int NumberOfItems { get; private set; } // SKEL
        public global::EldaLix.SVG.DataType.SVGLength GetItem(int p0) { throw new NotImplementedException("SKEL"); }
    }
}
