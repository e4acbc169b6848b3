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
    public partial class SVGTransformList
    {
        public SVGTransformList(string p0) { } // SKEL
        public object FinalMatrix { get; private set; } // SKEL
    }
}
