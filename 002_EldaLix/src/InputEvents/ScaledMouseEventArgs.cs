using System.Drawing;
using System.Windows.Forms;

namespace InputEvents
{
    /// <summary>
    /// Mouse event arguments whose position has been snapped or scaled by the canvas, while the
    /// raw client position travels alongside.
    /// </summary>
    public class ScaledMouseEventArgs : MouseEventArgs
    {
        private Point clientLocation;
        private bool normalized;

        /// <summary>
        /// Creates the arguments from the adjusted position and the raw client position.
        /// </summary>
        public ScaledMouseEventArgs(MouseButtons button, int clicks, int x, int y, int delta, int clientX, int clientY)
            : base(button, clicks, x, y, delta)
        {
            clientLocation = new Point(clientX, clientY);
        }

        /// <summary>
        /// The raw client position of the mouse.
        /// </summary>
        public Point J7dErufUO0()
        {
            return clientLocation;
        }

        /// <summary>
        /// Marks the arguments as read in unscaled client coordinates.
        /// </summary>
        public void Normalize()
        {
            normalized = true;
        }

        /// <summary>
        /// Whether Normalize was called.
        /// </summary>
        public bool IsNormalized
        {
            get { return normalized; }
        }
    }
}
