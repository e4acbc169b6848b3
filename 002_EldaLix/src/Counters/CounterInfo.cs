using System.Drawing;

namespace Counters
{
    /// <summary>
    /// The shadow part of an element's style snapshot: whether a shadow is drawn under the
    /// element, its colour and opacity, and how far it is moved from the element.
    /// </summary>
    internal class CounterInfo
    {
        private bool enabled;
        private Color color;
        private float opacity;
        private float offsetX;
        private float offsetY;

        private CounterInfo(bool enabled, Color color, float opacity, float offsetX, float offsetY)
        {
            this.enabled = enabled;
            this.color = color;
            this.opacity = opacity;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
        }

        /// <summary>
        /// Copies every field of <paramref name="source"/>. A null source gives the default
        /// shadow settings.
        /// </summary>
        internal CounterInfo(CounterInfo source)
        {
            CounterInfo from = source ?? CreateDefault();
            enabled = from.enabled;
            color = from.color;
            opacity = from.opacity;
            offsetX = from.offsetX;
            offsetY = from.offsetY;
        }

        /// <summary>
        /// Whether a shadow is drawn.
        /// </summary>
        internal bool Enabled
        {
            get { return enabled; }
        }

        /// <summary>
        /// The shadow colour.
        /// </summary>
        internal Color Color
        {
            get { return color; }
        }

        /// <summary>
        /// The shadow opacity, from 0 (transparent) to 1 (opaque).
        /// </summary>
        internal float Opacity
        {
            get { return opacity; }
        }

        /// <summary>
        /// How far the shadow is moved to the right, in the units of the element's drawing.
        /// </summary>
        internal float OffsetX
        {
            get { return offsetX; }
        }

        /// <summary>
        /// How far the shadow is moved down, in the units of the element's drawing.
        /// </summary>
        internal float OffsetY
        {
            get { return offsetY; }
        }

        /// <summary>
        /// The settings of an element without a shadow: none is drawn. Colour, opacity and
        /// offset are those a shadow takes when drawn: half-transparent grey, moved 4 units
        /// right and down.
        /// </summary>
        internal static CounterInfo CreateDefault()
        {
            return new CounterInfo(false, Color.Gray, 0.5f, 4f, 4f);
        }
    }
}
