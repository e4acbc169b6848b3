using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using EldaLix.SVG.DataType;
using SvgTextEditing;
using SvgTextRendering;

namespace EldaLix.SVG.Text
{
    /// <summary>
    /// The text element. It keeps the laid out runs of its text: one layout for each text node
    /// inside it and its spans, in document order. The runs follow the element's text nodes on
    /// their own (see <see cref="AutoUpdate"/>); a text editor that changes the nodes may keep
    /// the runs itself. The outline of the text is measured from the font attributes of the
    /// element and its spans, so a text has a bounding box even before it is drawn or while it
    /// is outside the document's tree; drawing lays the runs out again with the full style.
    /// </summary>
    public partial class SVGTextElement : SVGTextContentElement, Interface.ISVGElement, Drawing.IPathProvider
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "text";

        /// <summary>
        /// The runs of the text; null until first asked for.
        /// </summary>
        private List<SvgTextLayout> layouts;

        /// <summary>
        /// Set when text nodes or spans were added or removed, or a text node changed from
        /// outside, so the runs must be taken from the tree again.
        /// </summary>
        private bool runsChanged;

        /// <summary>
        /// Set when the outline and the places of the characters must be measured again.
        /// </summary>
        private bool geometryChanged;

        /// <summary>
        /// The outline of all characters in the element's coordinates.
        /// </summary>
        private GraphicsPath outline;

        private SvgTextContentRenderer renderer;

        private bool autoUpdate;
        private bool inEdit;
        private bool renderEnabled;
        private bool showSelection;

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        public SVGTextElement(string prefix, string localName, string ns, Document.SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
            outline = new GraphicsPath();
            geometryChanged = true;
            autoUpdate = true;
            renderEnabled = true;
            showSelection = true;
        }

        #region State
        /// <summary>
        /// Whether the runs follow the tree of the text on their own (true unless changed): with
        /// it off, text nodes and spans that are added or removed leave the runs as they are, for
        /// an editor that inserts and removes the runs itself.
        /// </summary>
        public bool AutoUpdate
        {
            get { return autoUpdate; }
            set { autoUpdate = value; }
        }

        /// <summary>
        /// Whether a text editor is working on the element, so that every drawing lays the text
        /// out anew instead of drawing the paths kept from the last pass.
        /// </summary>
        public bool InEdit
        {
            get { return inEdit; }
            set { inEdit = value; }
        }

        /// <summary>
        /// Whether the document's drawing pass draws the element (true unless changed). A text
        /// editor turns it off while it draws the element itself.
        /// </summary>
        public bool RenderEnabled
        {
            get { return renderEnabled; }
            set { renderEnabled = value; }
        }

        /// <summary>
        /// Whether the element shows the selection marks when selected (true unless changed); a
        /// text editor turns them off on the text it edits.
        /// </summary>
        public bool ShowSelection
        {
            get { return showSelection; }
            set { showSelection = value; }
        }

        /// <summary>
        /// The selection display state of <see cref="ShowSelection"/>; an import of the element
        /// carries it over to the imported copy.
        /// </summary>
        public bool SelectionShown
        {
            get { return showSelection; }
            set { showSelection = value; }
        }
        #endregion

        #region Rendering
        /// <summary>
        /// The renderer that draws the text.
        /// </summary>
        internal override Elements.TextLayout SVGRenderer
        {
            get
            {
                if (renderer == null)
                {
                    renderer = new SvgTextContentRenderer(this);
                }
                return renderer;
            }
        }

        /// <summary>
        /// The text renderer, which works out the font family and size of the text in a render
        /// context.
        /// </summary>
        internal SvgTextContentRenderer GetFontStyle()
        {
            return SVGRenderer as SvgTextContentRenderer;
        }

        /// <summary>
        /// The outline of the characters in the element's coordinates, measured again after the
        /// text changed. The text renderer refills the same path when it draws.
        /// </summary>
        public GraphicsPath GPath
        {
            get
            {
                EnsureLayout();
                return outline;
            }
        }
        #endregion

        #region Runs
        /// <summary>
        /// The runs of the text in document order. The list is the element's own: an editor
        /// inserts and removes runs in it, and it is brought in line with the tree in place.
        /// </summary>
        internal List<SvgTextLayout> GetLayouts()
        {
            if (layouts == null)
            {
                layouts = new List<SvgTextLayout>();
                runsChanged = true;
            }
            if (runsChanged)
            {
                runsChanged = false;
                SyncLayouts();
            }
            return layouts;
        }

        /// <summary>
        /// The runs of the text, as the caret walks them: the same list as GetLayouts.
        /// </summary>
        internal List<SvgTextLayout> Lines()
        {
            return GetLayouts();
        }

        /// <summary>
        /// Puts a run into the list at the index; the text is measured again.
        /// </summary>
        internal void InsertLayout(int index, SvgTextLayout layout)
        {
            GetLayouts().Insert(index, layout);
            geometryChanged = true;
        }

        /// <summary>
        /// Takes a run out of the list; a run that is not in it is ignored.
        /// </summary>
        internal void RemoveLayout(SvgTextLayout layout)
        {
            GetLayouts().Remove(layout);
            geometryChanged = true;
        }

        /// <summary>
        /// The run that holds the character at the index counted over the whole text, with the
        /// index turned into one inside that run. An index at or past the end gives the last run.
        /// Null when the text has no runs.
        /// </summary>
        internal SvgTextLayout GetLayoutAtChar(ref int index)
        {
            List<SvgTextLayout> runs = GetLayouts();
            int offset = 0;
            for (int i = 0; i < runs.Count; i++)
            {
                SvgTextLayout run = runs[i];
                if (offset + run.Text.Length > index || i == runs.Count - 1)
                {
                    index -= offset;
                    return run;
                }
                offset += run.Text.Length;
            }
            return null;
        }

        /// <summary>
        /// Finds the run nearest to a point in the element's coordinates (the one whose box holds
        /// it, or the one whose box is closest) and returns the caret offset in that run the
        /// point stands for; the run is given back in <paramref name="layout"/>. Without runs,
        /// <paramref name="layout"/> is left as it is and 0 is returned.
        /// </summary>
        internal int HitTest(SVGPoint point, ref SvgTextLayout layout)
        {
            EnsureLayout();
            SvgTextLayout nearest = null;
            float nearestDistance = float.MaxValue;
            foreach (SvgTextLayout run in GetLayouts())
            {
                RectangleF bounds = run.Bounds;
                float dx = Math.Max(0f, Math.Max(bounds.Left - point.X, point.X - bounds.Right));
                float dy = Math.Max(0f, Math.Max(bounds.Top - point.Y, point.Y - bounds.Bottom));
                float distance = dx * dx + dy * dy;
                if (distance < nearestDistance)
                {
                    nearest = run;
                    nearestDistance = distance;
                }
            }
            if (nearest == null)
            {
                return 0;
            }
            layout = nearest;
            return nearest.FindCharIndexAt(point);
        }

        /// <summary>
        /// The box of the character at the index counted over the whole text: from where the
        /// character starts to where the next one starts, one line high. An index at the end
        /// gives an empty-width box after the last character; a text without runs an empty box.
        /// </summary>
        public SVGRect GetExtentOfChar(int index)
        {
            EnsureLayout();
            SvgTextLayout run = GetLayoutAtChar(ref index);
            if (run == null)
            {
                return new SVGRect(RectangleF.Empty);
            }
            return new SVGRect(run.GetCharBounds(index));
        }

        /// <summary>
        /// Notes a change of the text: its outline is measured again, and when the runs may no
        /// longer match the tree and the runs follow the tree (<see cref="AutoUpdate"/>), they
        /// are taken from it again.
        /// </summary>
        internal void OnTextChanged(bool runsMayDiffer)
        {
            geometryChanged = true;
            if (runsMayDiffer && autoUpdate)
            {
                runsChanged = true;
            }
            InvalidateOutlines();
        }

        /// <summary>
        /// Brings the runs in line with the text nodes of the element and its spans, in place: a
        /// run whose node is still there with the same text stays, a run whose node is gone is
        /// dropped, and a node without a run gets a new one.
        /// </summary>
        private void SyncLayouts()
        {
            List<XmlText> nodes = new List<XmlText>();
            CollectTextNodes(this, nodes);
            List<SvgTextLayout> runs = new List<SvgTextLayout>(nodes.Count);
            foreach (XmlText node in nodes)
            {
                SVGTextContentElement owner = (SVGTextContentElement)node.ParentNode;
                SvgTextLayout run = layouts.Find(delegate(SvgTextLayout candidate)
                {
                    return candidate.TextNode == node;
                });
                if (run == null || run.Text != node.Value || run.ContentElement != owner)
                {
                    run = new SvgTextLayout(node.Value, owner.CreateLayoutFont(), owner.CreateLayoutFormat(), owner);
                    run.TextNode = node;
                }
                runs.Add(run);
            }
            layouts.Clear();
            layouts.AddRange(runs);
            geometryChanged = true;
        }

        /// <summary>
        /// Adds the text nodes of an element and of its text content children, in document
        /// order.
        /// </summary>
        private static void CollectTextNodes(SVGTextContentElement element, List<XmlText> nodes)
        {
            for (XmlNode child = element.FirstChild; child != null; child = child.NextSibling)
            {
                if (child is XmlText)
                {
                    nodes.Add((XmlText)child);
                }
                else if (child is SVGTextContentElement)
                {
                    CollectTextNodes((SVGTextContentElement)child, nodes);
                }
            }
        }

        /// <summary>
        /// Lays the runs out again when the text changed since the last time: each run gets the
        /// font, format and position lists of its element, as the text renderer gives them, and
        /// the outline collects the runs' paths.
        /// </summary>
        private void EnsureLayout()
        {
            List<SvgTextLayout> runs = GetLayouts();
            if (!geometryChanged)
            {
                return;
            }
            geometryChanged = false;
            outline.Reset();
            Dictionary<SVGTextContentElement, Font> fonts = new Dictionary<SVGTextContentElement, Font>();
            List<SVGTextContentElement> visited = new List<SVGTextContentElement>();
            visited.Add(this);
            SVGLengthList xList = X;
            SVGLengthList yList = Y;
            SVGLengthList dxList = Dx;
            SVGLengthList dyList = Dy;
            int xIndex = 0;
            int yIndex = 0;
            int dxIndex = 0;
            int dyIndex = 0;
            PointF position = PointF.Empty;
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                foreach (SvgTextLayout run in runs)
                {
                    SVGTextContentElement owner = run.ContentElement;
                    // A span's own position lists replace the running ones, from their start, at
                    // its first run only; a later run of the same span goes on where the last
                    // one stopped.
                    if (!visited.Contains(owner))
                    {
                        visited.Add(owner);
                        if (owner.X.NumberOfItems > 0)
                        {
                            xList = owner.X;
                            xIndex = 0;
                        }
                        if (owner.Y.NumberOfItems > 0)
                        {
                            yList = owner.Y;
                            yIndex = 0;
                        }
                        if (owner.Dx.NumberOfItems > 0)
                        {
                            dxList = owner.Dx;
                            dxIndex = 0;
                        }
                        if (owner.Dy.NumberOfItems > 0)
                        {
                            dyList = owner.Dy;
                            dyIndex = 0;
                        }
                    }
                    Font font;
                    if (!fonts.TryGetValue(owner, out font))
                    {
                        font = owner.CreateLayoutFont();
                        fonts.Add(owner, font);
                    }
                    run.DisplayFont = font;
                    run.LayoutFormat = owner.CreateLayoutFormat();
                    run.XPositions = xList;
                    run.YPositions = yList;
                    run.XShifts = dxList;
                    run.YShifts = dyList;
                    // The letter and word spacing come from a render context; measured without
                    // one, the characters get no extra spacing.
                    using (GraphicsPath path = run.BuildPath(graphics, owner.GetBaselineOffset(), ref position, ref xIndex, ref yIndex, ref dxIndex, ref dyIndex, null))
                    {
                        if (path.PointCount > 0)
                        {
                            outline.AddPath(path, false);
                        }
                    }
                }
            }
            // Each run keeps a copy of its font.
            foreach (Font font in fonts.Values)
            {
                font.Dispose();
            }
        }
        #endregion

        #region Attributes
        /// <summary>
        /// Sets an attribute in a namespace; used to copy the attributes of a text onto a new
        /// one.
        /// </summary>
        public void SetNamespacedAttribute(string localName, string namespaceURI, string value)
        {
            SetAttribute(localName, namespaceURI, value);
        }
        #endregion
    }
}
