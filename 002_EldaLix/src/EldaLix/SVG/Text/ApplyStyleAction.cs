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
    internal partial class ApplyStyleAction
    {
        public ApplyStyleAction(global::SvgTextEditing2.TextEditBehavior p0, int p1, int p2) { } // SKEL
    }
}
