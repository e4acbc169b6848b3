using System.Drawing;
using System.Drawing.Drawing2D;
using EldaLix.SVG.DataType;
using TextRendering;

namespace EldaLix.SVG.Text
{
    /// <summary>
    /// The text block: text that flows in the box given by its x, y, width and height, with
    /// line breaks where the text has them. A text block inside a shape is the shape's label and
    /// takes the shape as its viewport. Its text is the element's own text content.
    /// </summary>
    public partial class SVGTextBlockElement : Interface.ExtendedStyleElement, Drawing.IPathProvider
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "textblock";

        /// <summary>
        /// The outline, filled again each time it is asked for.
        /// </summary>
        private GraphicsPath outline;

        private TextBlockView renderer;

        private bool selected;

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        public SVGTextBlockElement(string prefix, string localName, string ns, Document.SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
            outline = new GraphicsPath();
        }

        #region Box
        /// <summary>
        /// The left edge of the box.
        /// </summary>
        public SVGLength X
        {
            get { return new SVGLength(GetAttribute("x"), this, LengthDirection.Hori); }
        }

        /// <summary>
        /// The top edge of the box.
        /// </summary>
        public SVGLength Y
        {
            get { return new SVGLength(GetAttribute("y"), this, LengthDirection.Vect); }
        }

        /// <summary>
        /// The width of the box.
        /// </summary>
        public SVGLength Width
        {
            get { return new SVGLength(GetAttribute("width"), this, LengthDirection.Hori); }
        }

        /// <summary>
        /// The height of the box.
        /// </summary>
        public SVGLength Height
        {
            get { return new SVGLength(GetAttribute("height"), this, LengthDirection.Vect); }
        }

        /// <summary>
        /// The shape the text block labels, which serves as its viewport: its parent element,
        /// unless the parent is a container (a group or an svg element); then the nearest
        /// enclosing svg element.
        /// </summary>
        public new SVGElement ViewPortElement
        {
            get
            {
                SVGElement parent = ParentElement;
                if (parent != null && !(parent is ContainerElement))
                {
                    return parent;
                }
                return base.ViewPortElement as SVGElement;
            }
        }

        /// <summary>
        /// The outline of the text block in its own coordinates: its box joined with the box of
        /// its text as the renderer lays it out, turned with the text. Measuring it also brings
        /// the renderer's layout up to date.
        /// </summary>
        public GraphicsPath GPath
        {
            get
            {
                outline.Reset();
                TextBlockView view = SVGRenderer as TextBlockView;
                if (view != null)
                {
                    view.AddTextToPath(this, outline);
                }
                else
                {
                    outline.AddRectangle(new RectangleF(X.Value, Y.Value, Width.Value, Height.Value));
                }
                return outline;
            }
        }

        /// <summary>
        /// The matrix from the text block's coordinates to the document's user space, including
        /// the transforms of the shape it labels and of the enclosing groups and viewports.
        /// </summary>
        public Matrix GetTransformIncludingViewbox()
        {
            return GetTotalMatrix();
        }
        #endregion

        #region Text
        /// <summary>
        /// The text of the block.
        /// </summary>
        public override string Label
        {
            get { return InnerText; }
        }

        /// <summary>
        /// The text changed: the outlines of the enclosing groups are built again.
        /// </summary>
        public override void UpdateText()
        {
            InvalidateOutlines();
        }

        /// <summary>
        /// Whether the text block is the one a text editing tool works on.
        /// </summary>
        public bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }

        /// <summary>
        /// Whether the text block stands in the document's tree.
        /// </summary>
        public bool IsInDocument()
        {
            return IsActive;
        }

        /// <summary>
        /// The renderer that lays out and draws the text, and answers caret and hit-test queries.
        /// </summary>
        internal override Elements.TextLayout SVGRenderer
        {
            get
            {
                if (renderer == null)
                {
                    renderer = new TextBlockView(this);
                }
                return renderer;
            }
        }
        #endregion
    }
}
