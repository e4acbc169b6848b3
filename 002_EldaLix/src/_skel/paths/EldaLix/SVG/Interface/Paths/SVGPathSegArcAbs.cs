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
    public partial class SVGPathSegArcAbs : global::EldaLix.SVG.Interface.Paths.SVGPathSegArc
    {
        public SVGPathSegArcAbs(float p0, float p1, float p2, float p3, float p4, bool p5, bool p6) { } // SKEL
    }
}
