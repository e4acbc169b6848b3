namespace EldaLix.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Drop-down list of the arrow heads for ArrowEndEditor: one Arrow for each marker element of
    /// Arrow.Document. Each item is drawn the way the editor previews an arrow head, as a line
    /// with the marker at its start or, when EndArrow is set, at its end. Items are listed by
    /// their marker id, which is what FindString matches.
    /// </summary>
    internal class ArrowSelector : ListBox
    {
        private const int LabelWidth = 72;

        private static List<Arrow> arrows;

        private readonly ArrowDesign.ArrowEndEditor preview = new ArrowDesign.ArrowEndEditor();
        private bool endArrow;

        public ArrowSelector()
        {
            this.DrawMode = DrawMode.OwnerDrawFixed;
            this.ItemHeight = 22;
            this.BorderStyle = BorderStyle.None;
            this.IntegralHeight = false;
            List<Arrow> list = GetArrows();
            for (int i = 0; i < list.Count; i++)
            {
                this.Items.Add(list[i]);
            }
        }

        /// <summary>
        /// True when the list picks the arrow for the end of a line, false for its start. The
        /// previews put the marker at that end.
        /// </summary>
        public bool EndArrow
        {
            get
            {
                return this.endArrow;
            }
            set
            {
                this.endArrow = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// The selected arrow, or null when nothing is selected.
        /// </summary>
        public Arrow SelectedArrow
        {
            get
            {
                return this.SelectedItem as Arrow;
            }
        }

        /// <summary>
        /// The arrows are made once, in document order, and shared by every selector, so a picked
        /// arrow is the same object each time.
        /// </summary>
        private static List<Arrow> GetArrows()
        {
            if (arrows == null)
            {
                List<Arrow> list = new List<Arrow>();
                XmlNodeList markers = Arrow.Document.GetElementsByTagName("marker");
                for (int i = 0; i < markers.Count; i++)
                {
                    XmlElement element = markers[i] as XmlElement;
                    if (element != null)
                    {
                        list.Add(new Arrow(element));
                    }
                }
                arrows = list;
            }
            return arrows;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < this.Items.Count)
            {
                Arrow arrow = (Arrow)this.Items[e.Index];
                Rectangle bounds = e.Bounds;
                Rectangle line = new Rectangle(bounds.X + 8, bounds.Y + 2, bounds.Width - LabelWidth - 16, bounds.Height - 4);
                EldaLix.SVG.ClipAndMask.SVGMarkerElement marker = arrow.Element() as EldaLix.SVG.ClipAndMask.SVGMarkerElement;
                EldaLix.ArrowHeads.ArrowHead head = new EldaLix.ArrowHeads.ArrowHead(arrow, marker, this.endArrow, arrow.ToString());
                this.preview.PaintValue(new PaintValueEventArgs(null, head, e.Graphics, line));
                Rectangle label = new Rectangle(bounds.Right - LabelWidth, bounds.Y, LabelWidth - 2, bounds.Height);
                TextRenderer.DrawText(e.Graphics, this.GetItemText(arrow), e.Font, label, e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }
}
