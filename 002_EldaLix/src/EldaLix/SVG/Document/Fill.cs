using System.Drawing;

namespace EldaLix.SVG.Document
{
    /// <summary>
    /// The fill the canvas gives to the shapes it draws: a colour and its opacity. The canvas
    /// writes them as the fill and fill-opacity attributes of new and selected shapes.
    /// </summary>
    public class Fill
    {
        private Color color;
        private float opacity;

        /// <summary>
        /// Creates a fill.
        /// </summary>
        /// <param name="color">The fill colour.</param>
        /// <param name="opacity">The opacity, from 0 (transparent) to 1 (opaque).</param>
        public Fill(Color color, float opacity)
        {
            this.color = color;
            this.opacity = opacity;
        }

        /// <summary>
        /// The fill colour.
        /// </summary>
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// The opacity, from 0 (transparent) to 1 (opaque). The canvas clamps it into that
        /// range when it writes it.
        /// </summary>
        public float Opacity
        {
            get { return opacity; }
            set { opacity = value; }
        }
    }
}
