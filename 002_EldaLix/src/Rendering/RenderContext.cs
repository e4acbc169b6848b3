using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace Rendering
{
    internal partial class RenderContext : IDisposable
    {
        public RenderContext() { } // SKEL
        public RenderContext(global::App.Session.SessionState p0) { } // SKEL
        public object ClipRegion { get; private set; } // SKEL
        public bool CollectRenderedElements { get; private set; } // SKEL
        public object ConnectableElements { get; private set; } // SKEL
        public Pen ConnectionMarkPen { get; private set; } // SKEL
        public int ConnectionMarkSize { get; private set; } // SKEL
        public object DisplayOptions { get; set; } // SKEL
        public bool DrawConnectionMarks { get; private set; } // SKEL
        public bool IsFinalPass { get; set; } // SKEL
        public Matrix Matrix { get; private set; } // SKEL
        public Pen OutlinePen { get; private set; } // SKEL
        public object RenderedElements { get; private set; } // SKEL
        public object RenderingArea { get; private set; } // SKEL
        public bool ShowConnectionPoints { get; private set; } // SKEL
        public Matrix Transform { get; private set; } // SKEL
        public object ViewMatrix { get; private set; } // SKEL
        public Matrix ViewTransform { get; set; } // SKEL
        public bool CanRender() { throw new NotImplementedException("SKEL"); }
        public object DisplayProperties() { throw new NotImplementedException("SKEL"); }
        public void Dispose() { throw new NotImplementedException("SKEL"); }
        public bool DrawCustomConnectionPoint(Graphics p0, object p1, PointF p2, int p3) { throw new NotImplementedException("SKEL"); }
        public object FillProperties() { throw new NotImplementedException("SKEL"); }
        public object FontProperties() { throw new NotImplementedException("SKEL"); }
        public object GetFillStyle() { throw new NotImplementedException("SKEL"); }
        public object GetGroupProperties() { throw new NotImplementedException("SKEL"); }
        public object GetShadow() { throw new NotImplementedException("SKEL"); }
        public object GetStrokeProperties() { throw new NotImplementedException("SKEL"); }
        public object GetStrokeStyle() { throw new NotImplementedException("SKEL"); }
        internal global::StyleModel.StyleProperties GetStyleProperties() { throw new NotImplementedException("SKEL"); }
        public bool IsOutlineMode() { throw new NotImplementedException("SKEL"); }
        public bool IsVisible() { throw new NotImplementedException("SKEL"); }
        public object J4WfVK2eKy() { throw new NotImplementedException("SKEL"); }
        public void PopElement(object p0) { throw new NotImplementedException("SKEL"); }
        public void PopStyle(global::EldaLix.SVG.SVGStyleable p0) { throw new NotImplementedException("SKEL"); }
        public void PushElement(global::EldaLix.SVG.Text.SVGTextElement p0) { throw new NotImplementedException("SKEL"); }
        public void PushStyle(global::EldaLix.SVG.SVGStyleable p0) { throw new NotImplementedException("SKEL"); }
        public bool ShadowsEnabled() { throw new NotImplementedException("SKEL"); }
        public object StrokeProperties() { throw new NotImplementedException("SKEL"); }
        public object TextProperties() { throw new NotImplementedException("SKEL"); }
        public object oPifyy0AeW() { throw new NotImplementedException("SKEL"); }
        public object xNYfgfcW1N() { throw new NotImplementedException("SKEL"); }
    }
}
