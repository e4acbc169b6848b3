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
    public partial class SVGPathSegCurve : global::EldaLix.SVG.Interface.Paths.SVGPathSeg
    {
        public SVGPathSegCurve(float p0, float p1, float p2, float p3, float p4, float p5) { } // SKEL
        public virtual string PathString { get; private set; } // SKEL
        public bool RelativeNotation { get; set; } // SKEL
        public float X { get; set; } // SKEL
        public float X1 { get; set; } // SKEL
        public float X2 { get; set; } // SKEL
        public float Y { get; set; } // SKEL
        public float Y1 { get; set; } // SKEL
        public float Y2 { get; set; } // SKEL
        public string displayName; // SKEL
        public bool isRelative; // SKEL
        public int parameterCount; // SKEL
        public string pathLetter; // SKEL
        public object pathSegType; // SKEL
        public string pathSegTypeAsLetter; // SKEL
        public int unitType; // SKEL
        public virtual PointF GetFirstControl(global::EldaLix.SVG.Interface.Paths.ISVGPathSegList svgPathList) { throw new NotImplementedException("SKEL"); }
        public virtual PointF GetSecondControl(global::EldaLix.SVG.Interface.Paths.ISVGPathSegList svgPathList) { throw new NotImplementedException("SKEL"); }
    }
}
