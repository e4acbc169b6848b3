using System;
using System.Drawing;
using System.Windows.Forms;
using ConnectionTools;
using EldaLix.Forms;
using EventArguments;
using InputEvents;

namespace EldaLix.SVG.Coordinates
{
    /// <summary>
    /// The tool of the zoom and pan operators. A click zooms in (<see cref="Operator.ZoomIn"/>)
    /// or out (<see cref="Operator.ZoomOut"/>) about the clicked point, which stays under the
    /// pointer; with <see cref="Operator.Roam"/> a click does nothing. A drag with any of the
    /// three pans the view: the canvas follows the pointer.
    /// </summary>
    internal class ZoomRoamMonitor : ShapeToolBase
    {
        /// <summary>
        /// A click multiplies (zoom in) or divides (zoom out) the scale by this factor.
        /// </summary>
        private const float ZoomFactor = 2f;

        /// <summary>
        /// Where the left button went down, in client coordinates.
        /// </summary>
        private Point pressPoint;

        /// <summary>
        /// The scroll position when the left button went down.
        /// </summary>
        private Point pressScroll;

        /// <summary>
        /// Whether the pointer has left the drag rectangle since the press, which makes the
        /// gesture a pan instead of a click.
        /// </summary>
        private bool panning;

        /// <summary>
        /// Creates the tool for <paramref name="canvas"/>; the canvas keeps it while a zoom or
        /// pan operator is chosen.
        /// </summary>
        public ZoomRoamMonitor(VectorControl canvas)
            : base(canvas)
        {
        }

        /// <summary>
        /// The raw pointer position: the canvas may have moved the reported position onto the
        /// grid or a guide, which must not shift the view.
        /// </summary>
        private static Point GetClientPoint(MouseEventArgs e)
        {
            ScaledMouseEventArgs scaled = e as ScaledMouseEventArgs;
            return scaled != null ? scaled.GetClientLocation() : e.Location;
        }

        /// <summary>
        /// Starts a click or a pan with the left button.
        /// </summary>
        protected override void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (!this.CheckCursorTarget() || e.Button != MouseButtons.Left)
            {
                return;
            }

            this.isDragging = true;
            this.mouseUpSeen = false;
            this.panning = false;
            this.pressPoint = GetClientPoint(e);
            this.pressScroll = new Point(this.canvas.GetScrollX(), this.canvas.GetScrollY());
        }

        /// <summary>
        /// Pans the view while the left button is held, once the pointer has left the drag
        /// rectangle around the press.
        /// </summary>
        protected override void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!this.isDragging || e.Button != MouseButtons.Left || !this.CheckCursorTarget())
            {
                return;
            }

            Point point = GetClientPoint(e);
            int dx = point.X - this.pressPoint.X;
            int dy = point.Y - this.pressPoint.Y;
            if (!this.panning)
            {
                Size dragSize = SystemInformation.DragSize;
                if (Math.Abs(dx) <= dragSize.Width / 2 && Math.Abs(dy) <= dragSize.Height / 2)
                {
                    return;
                }
                this.panning = true;
            }

            // The content follows the pointer: moving the pointer right scrolls to the left.
            this.canvas.SetScrollPosition(new Point(Math.Max(0, this.pressScroll.X - dx), Math.Max(0, this.pressScroll.Y - dy)));
        }

        /// <summary>
        /// Ends the gesture: a click without panning zooms about the clicked point.
        /// </summary>
        protected override void OnMouseUp(object sender, MouseEventArgs e)
        {
            base.OnMouseUp(sender, e);
            if (!this.isDragging || e.Button != MouseButtons.Left)
            {
                return;
            }

            this.isDragging = false;
            bool wasPanning = this.panning;
            this.panning = false;
            if (wasPanning || !this.CheckCursorTarget())
            {
                return;
            }

            Point point = GetClientPoint(e);
            switch (this.canvas.CurrentOperator)
            {
                case Operator.ZoomIn:
                    this.canvas.ScaleAtCenter(this.canvas.ScaleRatio * ZoomFactor, point);
                    break;
                case Operator.ZoomOut:
                    this.canvas.ScaleAtCenter(this.canvas.ScaleRatio / ZoomFactor, point);
                    break;
            }
        }

        /// <summary>
        /// The tool draws no preview.
        /// </summary>
        protected override void OnPaint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// Tool events carry nothing this tool acts on: the zoom and scroll are read from the
        /// canvas at each gesture.
        /// </summary>
        protected override void OnToolEvent(object sender, ElementValueEventArgs e)
        {
        }
    }
}
