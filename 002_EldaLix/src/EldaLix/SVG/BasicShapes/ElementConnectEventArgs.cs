using System;
using EldaLix.Forms;

namespace EldaLix.SVG.BasicShapes
{
    /// <summary>
    /// Arguments of the control's ElementConnecting event, raised before a connection end is
    /// attached to an element. The handler returns false to refuse the connection.
    /// </summary>
    public class ElementConnectEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for a connection request.
        /// </summary>
        /// <param name="element">The element the connection end would attach to.</param>
        /// <param name="pointIndex">The index of the connection point hit, or -1 for the element
        /// as a whole.</param>
        /// <param name="pointCount">The number of connection points of the element.</param>
        /// <param name="targetType">Which end of the connection is being attached.</param>
        /// <param name="branch">The connection or branch being attached, or null for a new
        /// one.</param>
        public ElementConnectEventArgs(SVGTransformableElement element, int pointIndex, int pointCount, ConnectionTargetType targetType, SVGBranchElement branch)
        {
            this.Element = element;
            this.PointIndex = pointIndex;
            this.PointCount = pointCount;
            this.TargetType = targetType;
            this.Branch = branch;
        }

        /// <summary>
        /// The element the connection end would attach to.
        /// </summary>
        public SVGTransformableElement Element { get; private set; }

        /// <summary>
        /// The index of the connection point hit, or -1 when the element is hit as a whole.
        /// </summary>
        public int PointIndex { get; private set; }

        /// <summary>
        /// The number of connection points of the element.
        /// </summary>
        public int PointCount { get; private set; }

        /// <summary>
        /// Which end of the connection is being attached.
        /// </summary>
        public ConnectionTargetType TargetType { get; private set; }

        /// <summary>
        /// The connection or branch being attached, or null when a new connection is drawn.
        /// </summary>
        public SVGBranchElement Branch { get; private set; }
    }
}
