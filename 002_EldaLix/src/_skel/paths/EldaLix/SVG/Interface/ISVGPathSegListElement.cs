using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.Interface
{
    public interface ISVGPathSegListElement
    {
        XmlDocument OwnerDocument { get; }
        global::EldaLix.SVG.Interface.Paths.SVGPathSegList SVGPathSegList { get; }
    }
}
