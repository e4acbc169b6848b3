using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.Coordinates
{
    internal partial class ZoomRoamMonitor : global::ConnectionTools.ShapeToolBase
    {
        public ZoomRoamMonitor(global::EldaLix.Forms.VectorControl p0) { } // SKEL
        protected override void OnMouseDown(object sender, MouseEventArgs e) { throw new NotImplementedException("SKEL"); }
        protected override void OnMouseMove(object sender, MouseEventArgs e) { throw new NotImplementedException("SKEL"); }
        protected override void OnPaint(object sender, PaintEventArgs e) { throw new NotImplementedException("SKEL"); }
        protected override void OnToolEvent(object sender, global::EventArguments.ElementValueEventArgs e) { throw new NotImplementedException("SKEL"); }
    }
}
