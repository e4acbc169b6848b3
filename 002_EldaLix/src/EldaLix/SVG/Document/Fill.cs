using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.Document
{
    public partial class Fill
    {
        public Fill(Color p0, float p1) { } // SKEL
        public Color Color { get; private set; } // SKEL
        public float Opacity { get; private set; } // SKEL
    }
}
