using System;
using System.Windows.Forms;

namespace EldaLix.SVG.BasicShapes
{
    /// <summary>
    /// Arguments of the control's ElementClick event: the element under the mouse, whether it was
    /// a single or a double click, and the buttons held.
    /// </summary>
    public class ElementClickEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for a click on an element. Bubble starts as true.
        /// </summary>
        /// <param name="element">The element under the mouse.</param>
        /// <param name="clickType">A single or a double click.</param>
        /// <param name="button">The mouse buttons held at the click.</param>
        public ElementClickEventArgs(SVGElement element, MouseClickType clickType, MouseButtons button)
        {
            this.Element = element;
            this.ClickType = clickType;
            this.Button = button;
            this.Bubble = true;
        }

        /// <summary>
        /// The element under the mouse.
        /// </summary>
        public SVGElement Element { get; private set; }

        /// <summary>
        /// A single or a double click.
        /// </summary>
        public MouseClickType ClickType { get; private set; }

        /// <summary>
        /// The mouse buttons held at the click.
        /// </summary>
        public MouseButtons Button { get; private set; }

        /// <summary>
        /// Whether the control goes on to raise its ordinary Click or DoubleClick event. A handler
        /// that sets it to false stops that event.
        /// </summary>
        public bool Bubble { get; set; }
    }
}
