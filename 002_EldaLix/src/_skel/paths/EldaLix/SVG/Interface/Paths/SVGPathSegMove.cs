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
    public partial class SVGPathSegMove : global::EldaLix.SVG.Interface.Paths.SVGPathSeg
    {
        public SVGPathSegMove(float p0, float p1) { } // SKEL
        public virtual string PathString { get; private set; } // SKEL
        public float X { get; set; } // SKEL
        public float Y { get; set; } // SKEL
        public bool isRelative; // SKEL
        public string pathLetter; // SKEL
        public int segmentType; // SKEL
        public void SetRelativePreControl(PointF p0) { throw new NotImplementedException("SKEL"); }
    }
}
