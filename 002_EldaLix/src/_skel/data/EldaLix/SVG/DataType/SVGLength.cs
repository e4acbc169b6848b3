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
    public partial class SVGLength : global::EldaLix.SVG.Interface.DataType.ISVGLength
    {
        public SVGLength(string p0, global::EldaLix.SVG.Interface.ISVGElement p1, global::EldaLix.SVG.LengthDirection p2) { } // SKEL
        public SVGLength(string p0, global::EldaLix.SVG.DocumentStructure.SVGSVGElement p1, global::EldaLix.SVG.LengthDirection p2, string p3) { } // SKEL
        public SVGLength(float p0) { } // SKEL
        public SVGLength(float p0, global::EldaLix.SVG.Interface.ISVGElement p1, global::EldaLix.SVG.LengthDirection p2) { } // SKEL
        public static global::EldaLix.SVG.DataType.SVGLength Empty { get; set; } // SKEL
        public global::EldaLix.SVG.Interface.ISVGElement IkaCwVRDb7 { get; private set; } // SKEL
        public global::EldaLix.SVG.LengthDirection ImWCmbIelW { get; private set; } // SKEL
        public bool IsEmpty { get; private set; } // SKEL
        public string OriValueStr { get; private set; } // SKEL
        public global::EldaLix.Forms.Adorners.LengthType UnitType { get; private set; } // SKEL
        public float Value { get; private set; } // SKEL
        public char ValueAsString { get; private set; } // SKEL
    }
}
