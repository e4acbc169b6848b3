using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.Interface.DataType
{
    public partial class SVGException : Exception
    {
        public SVGException(string p0, global::EldaLix.SVG.Interface.DataType.SVGExceptionType p1, object p2) { } // SKEL
    }
}
