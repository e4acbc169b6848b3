using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG
{
    public partial class SVGTransformableElement
    {
        public bool Connectable { get; private set; } // SKEL
        public PointF[] ConnectionPoints { get; private set; } // SKEL
        public bool FillShadow { get; private set; } // SKEL
        public GraphicsPath GraphicsPathIncludingTextBlock { get; private set; } // SKEL
        public global::EldaLix.SVG.ClipAndMask.SVGMarkerElement MarkerEnd { get; private set; } // SKEL
        public global::EldaLix.SVG.ClipAndMask.SVGMarkerElement MarkerStart { get; private set; } // SKEL
        internal virtual global::Elements.TextLayout SVGRenderer { get { throw new NotImplementedException("SKEL"); } }
        public bool SupportMarker { get; private set; } // SKEL
        internal void ApplyClipPath(Graphics p0, global::Rendering.RenderContext p1) { throw new NotImplementedException("SKEL"); }
        public Color GetOutlineColor() { throw new NotImplementedException("SKEL"); }
        public object GetPaintValues() { throw new NotImplementedException("SKEL"); }
        public object GetRenderState() { throw new NotImplementedException("SKEL"); }
        public object GetStyle() { throw new NotImplementedException("SKEL"); }
        public object HGsBO4OuBm() { throw new NotImplementedException("SKEL"); }
        public void ResetTextBlockPath() { throw new NotImplementedException("SKEL"); }
        internal bool RjvQ804OfG(Graphics p0, global::Rendering.RenderContext p1) { throw new NotImplementedException("SKEL"); }
        public void SetUpdateState(int p0) { throw new NotImplementedException("SKEL"); }
        internal void TransformPath(Graphics p0, GraphicsPath p1, global::Rendering.RenderContext p2) { throw new NotImplementedException("SKEL"); }
        public void UpdatePath(bool p0) { throw new NotImplementedException("SKEL"); }
        public void UpdatePath() { throw new NotImplementedException("SKEL"); }
    }
}
