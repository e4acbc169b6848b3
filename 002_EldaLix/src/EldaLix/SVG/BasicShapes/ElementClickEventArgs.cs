using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.BasicShapes
{
    public partial class ElementClickEventArgs : EventArgs
    {
        public ElementClickEventArgs(global::EldaLix.SVG.SVGElement p0, global::EldaLix.SVG.BasicShapes.MouseClickType p1, MouseButtons p2) { } // SKEL
        public bool Bubble { get; private set; } // SKEL
    }
}
