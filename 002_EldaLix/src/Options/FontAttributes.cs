using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace Options
{
    public partial class FontAttributes
    {
        public FontAttributes(global::Options.FontAttributes p0) { } // SKEL
        public object Display { get; private set; } // SKEL
        public global::EldaLix.SVG.DataType.SVGString Fill { get; set; } // SKEL
        public object Visibility { get; private set; } // SKEL
        public static global::Options.FontAttributes CreateDefault() { throw new NotImplementedException("SKEL"); }
    }
}
