using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.Paint
{
    public partial class SVGPaintTransformElement
    {
        public object GetBrush(object p0, Rectangle p1, float p2) { throw new NotImplementedException("SKEL"); }
    }
}
