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
    public partial class SVGString
    {
        public SVGString(string p0) { } // SKEL
        public static global::EldaLix.SVG.DataType.SVGString Empty { get; set; } // SKEL
        public bool IsEmpty { get; private set; } // SKEL
        public string Value { get; private set; } // SKEL
    }
}
