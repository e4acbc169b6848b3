using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

public enum LengthUnit
{
    Centimeter,
        cm,
        Inch,
        Millimeter,
        Pixel,
        Point,
        SVG_MEASURE_TYPE_UNKNOWN
}
