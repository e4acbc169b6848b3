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
    public partial class SVGPathSeg : global::EldaLix.SVG.Interface.Paths.ISVGPathSeg
    {
        public short PathSegType { get; private set; } // SKEL
        public static object SVG_PATHSEG_CURVETO_CUBIC_REL { get; set; } // SKEL
        public GraphicsPath GetGDIPath(global::EldaLix.SVG.Interface.Paths.SVGPathSegList p0) { throw new NotImplementedException("SKEL"); }
        public PointF GetLastPoint(global::EldaLix.SVG.Interface.Paths.ISVGPathSegList p0) { throw new NotImplementedException("SKEL"); }
        public PointF GetRelativeNextControl(global::EldaLix.SVG.Interface.Paths.SVGPathSegList p0) { throw new NotImplementedException("SKEL"); }
        public PointF GetRelativePreControl(global::EldaLix.SVG.Interface.Paths.SVGPathSegList p0) { throw new NotImplementedException("SKEL"); }
        public void SetRelativeNextControl(PointF p0) { throw new NotImplementedException("SKEL"); }
    }
}
