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
    public partial class ElementConnectEventArgs : EventArgs
    {
        public ElementConnectEventArgs(global::EldaLix.SVG.SVGTransformableElement p0, int p1, int p2, global::EldaLix.Forms.ConnectionTargetType p3, global::EldaLix.SVG.BasicShapes.SVGBranchElement p4) { } // SKEL
    }
}
