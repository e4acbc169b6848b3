using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace InputEvents
{
    /// <summary>
    /// Mouse event arguments whose position has been snapped by the canvas (to the grid, a guide
    /// or a 45° direction), while the raw client position travels alongside.
    /// </summary>
    public class ScaledMouseEventArgs : MouseEventArgs
    {
        /// <summary>
        /// The position fields of the base arguments, which have no setter of their own.
        /// </summary>
        private static readonly FieldInfo xField = typeof(MouseEventArgs).GetField("x", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly FieldInfo yField = typeof(MouseEventArgs).GetField("y", BindingFlags.Instance | BindingFlags.NonPublic);

        private Point clientLocation;

        /// <summary>
        /// Creates the arguments from the snapped position and the raw client position.
        /// </summary>
        public ScaledMouseEventArgs(MouseButtons button, int clicks, int x, int y, int delta, int clientX, int clientY)
            : base(button, clicks, x, y, delta)
        {
            clientLocation = new Point(clientX, clientY);
        }

        /// <summary>
        /// The raw client position of the mouse.
        /// </summary>
        public Point GetClientLocation()
        {
            return clientLocation;
        }

        /// <summary>
        /// Drops the canvas snapping: from now on <see cref="MouseEventArgs.X"/>,
        /// <see cref="MouseEventArgs.Y"/> and <see cref="MouseEventArgs.Location"/> report the raw
        /// client position. A tool that does its own snapping calls this first, so that the sides
        /// it picks follow the pointer and not a grid line the canvas moved it to.
        /// </summary>
        public void Normalize()
        {
            if (xField != null && yField != null)
            {
                xField.SetValue(this, clientLocation.X);
                yField.SetValue(this, clientLocation.Y);
            }
        }
    }
}
