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
    public partial class SVGPoint
    {
        public SVGPoint(float p0, float p1) { } // SKEL
        public float X { get; private set; } // SKEL
        public float Y { get; private set; } // SKEL
    }
}
