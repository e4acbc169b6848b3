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
    public partial class SVGTypeList
    {
        public SVGTypeList() { } // SKEL
        public void AppendItem(global::EldaLix.SVG.Interface.Paths.SVGPathSegList p0) { throw new NotImplementedException("SKEL"); }
        public virtual bool ValidType(global::EldaLix.SVG.Interface.DataType.ISVGType svgType) { throw new NotImplementedException("SKEL"); }
    }
}
