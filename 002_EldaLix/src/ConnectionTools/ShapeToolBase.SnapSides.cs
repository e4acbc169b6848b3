using System;

namespace ConnectionTools
{
    internal abstract partial class ShapeToolBase
    {
        /// <summary>
        /// The sides and centre lines of a bounding box that a snap can align.
        /// </summary>
        [Flags]
        internal enum SnapSides
        {
            None = 0,
            Left = 1,
            Right = 2,
            Top = 4,
            Bottom = 8,
            HorizontalCenter = 16,
            VerticalCenter = 32,
            Center = HorizontalCenter | VerticalCenter,
            Middle = 64,
            LeftAlignment = 128,
            RightAlignment = 256,
            TopAlignment = 512,
            BottomAlignment = 1024,
            VisualCenterXWithAnchorTarget = 2048,
            VisualCenterYWithAnchorTarget = 4096,
            Ignore = 8192,
            All = Left | Right | Top | Bottom | HorizontalCenter | VerticalCenter
        }
    }
}
