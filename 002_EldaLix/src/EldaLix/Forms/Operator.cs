using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.Forms
{
    [Flags]
    public enum Operator
    {
        Arc,
        Browser,
        Connection,
        Ellipse,
        Image,
        Line,
        NodeEdit,
        None,
        Path,
        Pie,
        Polygon,
        Polyline,
        Rectangle,
        Roam,
        Shape,
        Star,
        Text,
        TextBlock,
        Transform,
        ZoomIn,
        ZoomOut
    }
}
