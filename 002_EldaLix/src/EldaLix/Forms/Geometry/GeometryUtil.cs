using System;
using System.Drawing;

namespace EldaLix.Forms.Geometry
{
    /// <summary>
    /// Plane geometry helpers shared by the canvas and its tools.
    /// </summary>
    public static class GeometryUtil
    {
        /// <summary>
        /// The direction from <paramref name="start"/> to <paramref name="end"/> in degrees,
        /// measured from the positive x axis towards the positive y axis, from 0 to 360.
        /// </summary>
        public static float DegreesFromPoints(PointF start, PointF end)
        {
            return (GetAngle(start, end) + 360) % 360;
        }

        /// <summary>
        /// The direction from <paramref name="start"/> to <paramref name="end"/> in degrees.
        /// </summary>
        public static float GetAngle(PointF start, PointF end)
        {
            return (float)(Math.Atan2(end.Y - start.Y, end.X - start.X) * 180.0 / Math.PI);
        }

        /// <summary>
        /// The distance between two points.
        /// </summary>
        public static float GetDistance(PointF first, PointF second)
        {
            float dx = second.X - first.X;
            float dy = second.Y - first.Y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// The direction from <paramref name="first"/> to <paramref name="second"/> in degrees.
        /// </summary>
        public static float GetDirection(PointF first, PointF second)
        {
            return GetAngle(first, second);
        }

        /// <summary>
        /// The distance between two points.
        /// </summary>
        public static float GetPointDistance(PointF first, PointF second)
        {
            return GetDistance(first, second);
        }

        /// <summary>
        /// Whether two coordinates are equal within a small tolerance.
        /// </summary>
        public static bool NearlyEqual(float first, float second)
        {
            return Math.Abs(first - second) < 0.0001f;
        }
    }
}
