using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace Positioning
{
    internal partial class NodePosition
    {
        public NodePosition(global::SvgTextEditing.SvgTextLayout p0, int p1) { } // SKEL
        internal global::SvgTextEditing.SvgTextLayout Node { get; private set; } // SKEL
        public int Offset { get; private set; } // SKEL
    }
}
