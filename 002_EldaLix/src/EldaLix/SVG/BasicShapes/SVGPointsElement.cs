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
    public partial class SVGPointsElement : global::EldaLix.SVG.SVGTransformableElement
    {
        public global::EldaLix.SVG.DataType.SVGPointList Points { get; private set; } // SKEL
    }
}
