using System;

namespace EldaLix.Forms
{
    /// <summary>
    /// The two-dimensional transforms the selection handles allow, one bit per transform.
    /// </summary>
    [Flags]
    public enum TransformBehavior
    {
        /// <summary>
        /// Moving.
        /// </summary>
        Translate = 1,
        /// <summary>
        /// Scaling with the corner and middle handles.
        /// </summary>
        Scale = 2,
        /// <summary>
        /// Rotating.
        /// </summary>
        Rotate = 4,
        /// <summary>
        /// Skewing.
        /// </summary>
        Skew = 8,
        /// <summary>
        /// Every transform. The value is 47, the value the designer stores for the default; bit
        /// 32 is set in it as well and no handle tests it.
        /// </summary>
        All = 47
    }
}
