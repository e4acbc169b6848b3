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
    public partial class SVGPathSegLine : global::EldaLix.SVG.Interface.Paths.SVGPathSeg
    {
        public SVGPathSegLine(float p0, float p1) { } // SKEL
        public virtual string PathString { get; private set; } // SKEL
        public float X { get; set; } // SKEL
        public float Y { get; set; } // SKEL
        public int aojeKRHRn; // SKEL
        public string lWPXfFuvc; // SKEL
        public bool ue05GQk3v; // SKEL
        public virtual PointF GetLastPoint(global::EldaLix.SVG.Interface.Paths.ISVGPathSegList svgPathList) { throw new NotImplementedException("SKEL"); }
    }
}
