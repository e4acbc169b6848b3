using EldaLix.SVG.Interface;

namespace EldaLix.SVG.DataType
{
    /// <summary>
    /// A point in user units, as held by a points list.
    /// </summary>
    public struct SVGPoint : ISVGPoint
    {
        private float x;
        private float y;

        /// <summary>
        /// A point at the given coordinates.
        /// </summary>
        public SVGPoint(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Horizontal coordinate.
        /// </summary>
        public float X
        {
            get
            {
                return x;
            }
        }

        /// <summary>
        /// Vertical coordinate.
        /// </summary>
        public float Y
        {
            get
            {
                return y;
            }
        }
    }
}
