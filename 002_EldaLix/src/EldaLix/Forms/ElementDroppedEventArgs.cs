using System;

namespace EldaLix.Forms
{
    /// <summary>
    /// Arguments of <see cref="VectorControl.ElementDropped"/>: the element a drag and drop created.
    /// </summary>
    public class ElementDroppedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for a dropped element.
        /// </summary>
        /// <param name="droppedInstance">The element created by the drop.</param>
        public ElementDroppedEventArgs(global::EldaLix.SVG.SVGElement droppedInstance)
        {
            this.DroppedInstance = droppedInstance;
        }

        /// <summary>
        /// The element created by the drop.
        /// </summary>
        public global::EldaLix.SVG.SVGElement DroppedInstance { get; private set; }
    }
}
