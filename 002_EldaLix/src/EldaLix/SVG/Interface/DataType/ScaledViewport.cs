namespace EldaLix.SVG.Interface.DataType
{
    /// <summary>
    /// The box an element lays its content out in, and the angle the box is turned by: an svg
    /// element's viewport, or the box a text block is placed in.
    /// </summary>
    public class ScaledViewport
    {
        private global::EldaLix.SVG.DataType.SVGRect rect;
        private float angle;

        /// <summary>
        /// Creates a viewport of the rectangle, turned by the angle in degrees.
        /// </summary>
        public ScaledViewport(global::EldaLix.SVG.DataType.SVGRect rect, float angle)
        {
            this.rect = rect;
            this.angle = angle;
        }

        /// <summary>
        /// The rectangle of the viewport in user units.
        /// </summary>
        public global::EldaLix.SVG.DataType.SVGRect Rect
        {
            get { return rect; }
        }

        /// <summary>
        /// The angle, in degrees clockwise, the viewport is turned by about its centre.
        /// </summary>
        public float Angle
        {
            get { return angle; }
        }
    }
}
