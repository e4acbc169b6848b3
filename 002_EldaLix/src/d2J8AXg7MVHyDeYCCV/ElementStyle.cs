using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace d2J8AXg7MVHyDeYCCV
{
    public partial class ElementStyle
    {
        public ElementStyle() { } // SKEL
        public Brush FillBrush { get; private set; } // SKEL
        public Pen StrokePen { get; private set; } // SKEL
    }
}
