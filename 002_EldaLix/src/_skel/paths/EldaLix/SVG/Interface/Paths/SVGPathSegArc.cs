using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.Interface.Paths
{
    public partial class SVGPathSegArc : global::EldaLix.SVG.Interface.Paths.SVGPathSeg
    {
        public SVGPathSegArc(float p0, float p1, float p2, float p3, float p4, bool p5, bool p6) { } // SKEL
        public float Angle { get; set; } // SKEL
        public bool LargeArcFlag { get; private set; } // SKEL
        public virtual string PathString { get; private set; } // SKEL
        public float R1 { get; set; } // SKEL
        public float R2 { get; set; } // SKEL
        public bool Relative { get; set; } // SKEL
        public bool SweepFlag { get; private set; } // SKEL
        public float X { get; set; } // SKEL
        public float Y { get; set; } // SKEL
        public int parameterCount; // SKEL
        public string pathLetter; // SKEL
        public static void CalcuteArc(ref float p0, ref float p1, ref float p2, ref float p3, ref float p4, ref float p5, PointF p6, PointF p7, float p8, float p9, float p10, bool p11, bool p12) { throw new NotImplementedException("SKEL"); }
    }
}
