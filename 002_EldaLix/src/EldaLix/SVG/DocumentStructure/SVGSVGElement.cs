/*
 * Represents an SVG root or nested `svg` element: it holds the element's position, size,
 * aspect-ratio and viewBox values, and works out its viewport rectangle for layout.
 * `SetSVGAttribute` keeps typed `SVGLength`, `SVGPreserveAspectRatio` and `SVGRect` fields in step
 * with parsed attributes, then passes every attribute on to the base class. `Viewport` resolves
 * `x`, `y`, `width` and `height` against a reference size. That size comes from the enclosing
 * viewport element's own `Viewport`, resolved in turn up the chain, or from `pixelSize` when there
 * is no enclosing element. `ViewBox` falls back to a rectangle built from the `X`, `Y`, `Width`
 * and `Height` lengths when no viewBox has been set.
 */
using System;
using System.Drawing;
using EldaLix.SVG.DataType;
using EldaLix.SVG.Document;
using EldaLix.SVG.Interface.DataType;
using EldaLix.SVG.Interface;
using EldaLix.Rendering.SVG;
using System.Drawing.Drawing2D;
using Drawing;

namespace EldaLix.SVG.DocumentStructure
{
    public class SVGSVGElement : SVGGElement, ISVGSVGElement, ISVGTests, ISVGLangSpace, ISVGExternalResourcesRequired, ISVGStylable, ISVGLocatable, ISVGElement, ISVGFitToViewBox, ISVGZoomAndPan, IPathProvider, IViewportElement, ContainerElement
    {
        public new const string DefaultName = "svg";

        private SVGLength m_X;
        private SVGLength m_Y;
        private SVGLength m_Width;
        private SVGLength m_Height;
        private SVGPreserveAspectRatio m_PreserveAspectRatio;
        private SVGRect m_viewBox;
        /// <summary>
        /// Fallback reference size for `Viewport` when no enclosing viewport element exists, and
        /// the default width and height when those attributes are empty; starts at 800 by 600 and
        /// is replaced through `SetViewportSize`.
        /// </summary>
        private Size pixelSize;
        private ElementRenderer m_svgRDI;


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal SVGSVGElement(string prefix, string localname, string ns, SVGDocument doc)
            : base(prefix, localname, ns, doc)
        {
            // An empty rectangle here means no viewBox has been set, and the `ViewBox` getter
            // tests for exactly that case.
            m_viewBox = new SVGRect(RectangleF.Empty);
            pixelSize = new Size(800, 600);

            // Starts with the inherited rebuild flag set, so the first path request on this
            // element sees it as true.
            m_rebuildaltGraphicspath = true;

            // Defaults for the four lengths and the aspect ratio, used until `SetSVGAttribute`
            // replaces them; x and y share one literal, width and height another.
            m_X = new SVGLength(Resources2.StringTable.GetLiteral(1024), this, LengthDirection.Hori);
            m_Y = new SVGLength(Resources2.StringTable.GetLiteral(1024), this, LengthDirection.Vect);
            m_Width = new SVGLength(Resources2.StringTable.GetLiteral(9124), this, LengthDirection.Hori);
            m_Height = new SVGLength(Resources2.StringTable.GetLiteral(9124), this, LengthDirection.Vect);
            m_PreserveAspectRatio = new SVGPreserveAspectRatio(Resources2.StringTable.GetLiteral(12756));


            m_svgRDI = new ElementRenderer(this);

        }

        internal override Elements.TextLayout SVGRenderer
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return m_svgRDI; }
        }

        /// <summary>
        /// Built on every access by the inherited `getAdaptedGraphicsPath`; nothing is cached here.
        /// </summary>
        GraphicsPath IPathProvider.GPath
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return getAdaptedGraphicsPath(); }
        }



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void SetViewportSize(Size value)
        {
            // Only affects later `Viewport` reads; a viewBox already cached in `m_viewBox` is left
            // unchanged.
            pixelSize = value;
        }


        public ISVGRect ViewBox
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Lazy fallback: the rectangle built from the current lengths is cached, so later
                // changes to `X` or `Y` are not seen unless a viewBox attribute replaces it. If
                // the built rectangle is itself empty, it is rebuilt on the next read.
                if (this.m_viewBox.GDIRect.IsEmpty)
                {
                    RectangleF rect = new RectangleF(this.X.Value, this.Y.Value, this.Width.Value, this.Height.Value);
                    this.m_viewBox = new SVGRect(rect);
                }

                return this.m_viewBox;
            }
        }

        public ISVGPreserveAspectRatio PreserveAspectRatio
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_PreserveAspectRatio;
            }
        }

        public ISVGLength X
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_X;
            }
        }

        public ISVGLength Y
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_Y;
            }
        }

        public ISVGLength Width
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_Width;
            }
        }

        public ISVGLength Height
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return m_Height;
            }
        }


        public string ContentScriptType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetAttribute(Resources2.StringTable.GetLiteral(12786)); }
        }

        public string ContentStyleType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetAttribute(Resources2.StringTable.GetLiteral(12824)); }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private float GetLengthValueOrPercentage(string name, string attributeValue, float percentValue, double defaultValue, LengthDirection direction)
        {
            // After trimming, an empty value yields `defaultValue`. A value ending in the suffix
            // literal is taken as a fraction of `percentValue`. Any other value is parsed as an
            // `SVGLength` relative to this element in the given direction.
            attributeValue = attributeValue.Trim();
            if (attributeValue.Length > 0)
            {
                if (attributeValue.EndsWith(Resources2.StringTable.GetLiteral(7314)))
                {
                    // Drops the one-character suffix, then divides by 100. For example, "50" with
                    // the suffix and a `percentValue` of 800 gives 0.5 × 800 = 400.
                    double percent = SVGNumber.ParseNumberStr(attributeValue.Substring(0, attributeValue.Length - 1)) / 100.0f;
                    return (float)((double)percentValue * percent);
                }
                else
                {
                    return (float)(new SVGLength(attributeValue, this, direction).Value);
                }
            }
            return (float)defaultValue;
        }

        public SVGRect Viewport
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                float w;
                // A nested element takes its reference width and height from the enclosing
                // element's resolved viewport, which reads its own parent in turn. The outermost
                // element uses `pixelSize`.
                ISVGElement elem = ViewPortElement;
                if (elem != null) w = ((SVGSVGElement)elem).Viewport.Width;
                else w = pixelSize.Width;
                double fW = w;
                double fH = elem != null ? ((SVGSVGElement)elem).Viewport.Height : pixelSize.Height;
                // x and y default to 0 when empty. Width and height default to `pixelSize`, not to
                // the reference size, so an empty width on a nested element still gets the pixel
                // width.
                return new SVGRect(new RectangleF(GetLengthValueOrPercentage("x", GetAttribute(Resources2.StringTable.GetLiteral(1018)), (float)fW, 0.0f, LengthDirection.Hori),
                                                  GetLengthValueOrPercentage("y", GetAttribute(Resources2.StringTable.GetLiteral(1038)), (float)fH, 0.0f, LengthDirection.Vect),
                                                  GetLengthValueOrPercentage("width", GetWidthAttribute(), (float)fW, pixelSize.Width, LengthDirection.Hori),
                                                  GetLengthValueOrPercentage("height", GetHeightAttribute(), (float)fH, pixelSize.Height, LengthDirection.Vect)));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        private string GetWidthAttribute()
        {
            return GetAttribute(Resources2.StringTable.GetLiteral(2154));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        private string GetHeightAttribute()
        {
            return GetAttribute(Resources2.StringTable.GetLiteral(2168));
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override void SetSVGAttribute(string attributeName, string attributeValue)
        {
            // Only the matching cached field is replaced, and at most one branch runs. Width and
            // height get an extra literal argument that the x and y lengths do not.
            if (attributeName == Resources2.StringTable.GetLiteral(1018)) m_X = new SVGLength(attributeValue, this, LengthDirection.Hori);
            else if (attributeName == Resources2.StringTable.GetLiteral(1038)) m_Y = new SVGLength(attributeValue, this, LengthDirection.Vect);
            else if (attributeName == Resources2.StringTable.GetLiteral(2154)) m_Width = new SVGLength(attributeValue, this, LengthDirection.Hori, Resources2.StringTable.GetLiteral(9124));
            else if (attributeName == Resources2.StringTable.GetLiteral(2168)) m_Height = new SVGLength(attributeValue, this, LengthDirection.Vect, Resources2.StringTable.GetLiteral(9124));
            else if (attributeName == Resources2.StringTable.GetLiteral(3114)) m_PreserveAspectRatio = new SVGPreserveAspectRatio(attributeValue);
            else if (attributeName == Resources2.StringTable.GetLiteral(8958)) m_viewBox = new SVGRect(attributeValue);
            // Runs for every attribute, recognised or not, so the base class also stores the raw
            // value that `GetAttribute` reads back in `Viewport`.
            base.SetSVGAttribute(attributeName, attributeValue);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        internal override AttributeChangeFlags AttributeChangeTest(string attributeName)
        {
            // Width and height changes are reported with a narrower flag that covers only position
            // and size; every other name uses the base class decision.
            if (attributeName == Resources2.StringTable.GetLiteral(2154) || attributeName == Resources2.StringTable.GetLiteral(2168)) return AttributeChangeFlags.Affects_OnlyPositionAndSizePerSVGEleemnt;
            return base.AttributeChangeTest(attributeName);
        }


        /// <summary>
        /// Wraps the same rectangle as the public `Viewport` property, so it is recomputed on every
        /// access, with a fixed second argument of 0.
        /// </summary>
        ScaledViewport IViewportElement.Viewport
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return new ScaledViewport(this.Viewport, 0f); }
        }
    }
}
