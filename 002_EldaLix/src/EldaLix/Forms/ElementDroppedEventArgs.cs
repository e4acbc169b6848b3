using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.Forms
{
    public partial class ElementDroppedEventArgs : EventArgs
    {
        public ElementDroppedEventArgs(global::EldaLix.SVG.SVGElement p0) { } // SKEL
        public global::EldaLix.SVG.SVGElement DroppedInstance { get; private set; } // SKEL
    }
}
