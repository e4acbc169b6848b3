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
    public partial class SVGPathSegLinetoAbs : global::EldaLix.SVG.Interface.Paths.SVGPathSegLine
    {
        public SVGPathSegLinetoAbs(float p0, float p1) { } // SKEL
    }
}
