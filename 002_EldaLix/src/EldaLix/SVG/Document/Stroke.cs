using System.Drawing;

namespace EldaLix.SVG.Document
{
    /// <summary>
    /// The outline the canvas gives to the shapes it draws: colour, width, opacity and dash
    /// pattern. The canvas writes them as the stroke attributes of new and selected shapes.
    /// </summary>
    public class Stroke
    {
        private Color color;
        private float width;
        private float opacity;
        private float[] dashPattern;

        /// <summary>
        /// Creates a solid, opaque stroke one unit wide.
        /// </summary>
        /// <param name="color">The stroke colour.</param>
        public Stroke(Color color)
        {
            this.color = color;
            this.width = 1f;
            this.opacity = 1f;
            this.dashPattern = null;
        }

        /// <summary>
        /// The stroke colour.
        /// </summary>
        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// The stroke width in user units.
        /// </summary>
        public float Width
        {
            get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// The opacity, from 0 (transparent) to 1 (opaque).
        /// </summary>
        public float Opacity
        {
            get { return opacity; }
            set { opacity = value; }
        }

        /// <summary>
        /// Lengths of the dashes and gaps in turn, or null for a solid line.
        /// </summary>
        public float[] DashPattern
        {
            get { return dashPattern; }
            set { dashPattern = value; }
        }
    }
}
