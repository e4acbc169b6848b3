using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.Text
{
    public partial class PathGeometryElement
    {
        public float Distance { get; private set; } // SKEL
        public object GetAnchorsWithDistance(float p0) { throw new NotImplementedException("SKEL"); }
    }
}
