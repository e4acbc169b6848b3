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
    public partial class SVGNumber
    {
        public SVGNumber(float p0) { } // SKEL
        public SVGNumber(string p0, string p1) { } // SKEL
        public static global::EldaLix.SVG.DataType.SVGNumber Empty { get; set; } // SKEL
        public bool IsEmpty { get; private set; } // SKEL
        public float Value { get; private set; } // SKEL
        public static float ParseNumberStr(string p0) { throw new NotImplementedException("SKEL"); }
    }
}
