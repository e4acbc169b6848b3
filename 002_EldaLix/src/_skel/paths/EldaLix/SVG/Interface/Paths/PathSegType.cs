using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.Interface.Paths
{
    public enum PathSegType
    {
        PATHSEG_ARC_ABS,
        PATHSEG_ARC_REL,
        PATHSEG_CLOSEPATH,
        PATHSEG_CURVETO_CUBIC_ABS,
        PATHSEG_CURVETO_CUBIC_REL,
        PATHSEG_CURVETO_CUBIC_SMOOTH_ABS,
        PATHSEG_CURVETO_CUBIC_SMOOTH_REL,
        PATHSEG_CURVETO_QUADRATIC_ABS,
        PATHSEG_CURVETO_QUADRATIC_REL,
        PATHSEG_CURVETO_QUADRATIC_SMOOTH_ABS,
        PATHSEG_CURVETO_QUADRATIC_SMOOTH_REL,
        PATHSEG_LINETO_ABS,
        PATHSEG_LINETO_HORIZONTAL_ABS,
        PATHSEG_LINETO_HORIZONTAL_REL,
        PATHSEG_LINETO_REL,
        PATHSEG_LINETO_VERTICAL_ABS,
        PATHSEG_LINETO_VERTICAL_REL,
        PATHSEG_MOVETO_ABS,
        PATHSEG_MOVETO_REL
    }
}
