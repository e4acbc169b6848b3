using System;

namespace ConnectionTools
{
    internal abstract partial class ShapeToolBase
    {
        /// <summary>
        /// The edges and centre lines of a bounding box that a snap may align. The snap search
        /// tests the alignment names (<see cref="LeftAlignment"/> …, and the two visual centres),
        /// while the tools that consume a snap compare the side it reports with the short names
        /// (<see cref="Left"/> …, <see cref="Center"/>, <see cref="Middle"/>); each short name is
        /// therefore the same flag as its alignment name. <see cref="Center"/> and
        /// <see cref="HorizontalCenter"/> are the vertical centre line (a snap along x);
        /// <see cref="Middle"/> and <see cref="VerticalCenter"/> are the horizontal centre line
        /// (a snap along y).
        /// </summary>
        [Flags]
        internal enum SnapSides
        {
            /// <summary>
            /// Nothing is aligned; a snap search with it returns no result.
            /// </summary>
            None = 0,

            /// <summary>
            /// The left edge.
            /// </summary>
            Left = 1,

            /// <summary>
            /// The left edge, as the snap search names it.
            /// </summary>
            LeftAlignment = Left,

            /// <summary>
            /// The right edge.
            /// </summary>
            Right = 2,

            /// <summary>
            /// The right edge, as the snap search names it.
            /// </summary>
            RightAlignment = Right,

            /// <summary>
            /// The top edge.
            /// </summary>
            Top = 4,

            /// <summary>
            /// The top edge, as the snap search names it.
            /// </summary>
            TopAlignment = Top,

            /// <summary>
            /// The bottom edge.
            /// </summary>
            Bottom = 8,

            /// <summary>
            /// The bottom edge, as the snap search names it.
            /// </summary>
            BottomAlignment = Bottom,

            /// <summary>
            /// The vertical centre line of the box; its snaps move along x.
            /// </summary>
            HorizontalCenter = 16,

            /// <summary>
            /// The vertical centre line, as the shape tools name it.
            /// </summary>
            Center = HorizontalCenter,

            /// <summary>
            /// The vertical centre line compared with the centre of another element, as the snap
            /// search names it.
            /// </summary>
            VisualCenterYWithAnchorTarget = HorizontalCenter,

            /// <summary>
            /// The horizontal centre line of the box; its snaps move along y.
            /// </summary>
            VerticalCenter = 32,

            /// <summary>
            /// The horizontal centre line, as the shape tools name it.
            /// </summary>
            Middle = VerticalCenter,

            /// <summary>
            /// The horizontal centre line compared with the centre of another element, as the
            /// snap search names it.
            /// </summary>
            VisualCenterXWithAnchorTarget = VerticalCenter,

            /// <summary>
            /// Every edge and both centre lines.
            /// </summary>
            All = Left | Right | Top | Bottom | HorizontalCenter | VerticalCenter,

            /// <summary>
            /// Whichever side snaps: used when a dragged symbol is only moved, so no side is
            /// preferred and every side may align.
            /// </summary>
            Ignore = All
        }
    }
}
