using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.Interface.DataType
{
    public partial class ScaledViewport
    {
        public ScaledViewport(global::EldaLix.SVG.DataType.SVGRect p0, float p1) { } // SKEL
        public float Angle { get; private set; } // SKEL
        public object Rect { get; private set; } // SKEL
    }
}
