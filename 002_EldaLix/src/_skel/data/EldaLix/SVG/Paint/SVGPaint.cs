using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.Paint
{
    public partial class SVGPaint
    {
        public SVGPaint(global::EldaLix.SVG.Paint.SVGPaint p0) { } // SKEL
        public SVGPaint(string p0, object p1, string p2) { } // SKEL
        public string DefaultValue { get; private set; } // SKEL
        public static global::EldaLix.SVG.Paint.SVGPaint Empty { get; set; } // SKEL
        public bool HasValue { get; private set; } // SKEL
        public bool IsEmpty { get; private set; } // SKEL
        public object Ny1ehrPpx2 { get; private set; } // SKEL
        public ulong PaintType { get; private set; } // SKEL
        public global::EldaLix.SVG.DataType.RGBColor RgbColor { get; private set; } // SKEL
        public string Uri { get; private set; } // SKEL
        public object Value { get; private set; } // SKEL
        public string cdcSlupuLQ() { throw new NotImplementedException("SKEL"); }
    }
}
