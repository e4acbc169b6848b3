using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace Counters
{
    public partial class CounterInfo
    {
        public CounterInfo(global::Counters.CounterInfo p0) { } // SKEL
        public Color Color { get; private set; } // SKEL
        public bool Enabled { get; private set; } // SKEL
        public object OffsetX { get; private set; } // SKEL
        public object OffsetY { get; private set; } // SKEL
        public object Opacity { get; private set; } // SKEL
        public static global::Counters.CounterInfo CreateDefault() { throw new NotImplementedException("SKEL"); }
    }
}
