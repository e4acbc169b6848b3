using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace Containers
{
    public static class ContainerHelper
    {
        public static void AddChild(global::EldaLix.SVG.ContainerElement p0, global::EldaLix.SVG.Interface.ISVGElement p1) { throw new NotImplementedException("SKEL"); }
    }
}
