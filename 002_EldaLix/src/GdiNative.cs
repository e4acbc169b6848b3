using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

/// <summary>
/// Raw GDI drawing on a device context taken from <see cref="Graphics.GetHdc"/>. The text
/// editors draw their selection highlight through it with a raster operation such as R2_NOT,
/// which GDI+ cannot do: drawing the same highlight twice gives back the pixels under it.
/// All coordinates are device pixels; the transform of the Graphics does not apply.
/// </summary>
internal static class GdiNative
{
    /// <summary>
    /// GDI polygon fill mode for <see cref="FillMode.Alternate"/> (even-odd).
    /// </summary>
    private const int ALTERNATE = 1;

    /// <summary>
    /// GDI polygon fill mode for <see cref="FillMode.Winding"/> (non-zero).
    /// </summary>
    private const int WINDING = 2;

    /// <summary>
    /// PolyDraw point type: the point starts a new figure.
    /// </summary>
    private const byte PT_MOVETO = 0x06;

    /// <summary>
    /// PolyDraw point type: a line to the point.
    /// </summary>
    private const byte PT_LINETO = 0x02;

    /// <summary>
    /// PolyDraw point type: the point is part of a cubic Bezier (two control points, then the end).
    /// </summary>
    private const byte PT_BEZIERTO = 0x04;

    /// <summary>
    /// PolyDraw flag: the figure is closed after the point.
    /// </summary>
    private const byte PT_CLOSEFIGURE = 0x01;

    /// <summary>
    /// Sets the binary raster operation (R2_*) of the device context, used by the fills that
    /// follow on it.
    /// </summary>
    /// <param name="hdc">Device context from <see cref="Graphics.GetHdc"/>.</param>
    /// <param name="mode">R2_* code, for example 6 (R2_NOT) to invert the destination.</param>
    public static void SetRop2(IntPtr hdc, int mode)
    {
        SetROP2(hdc, mode);
    }

    /// <summary>
    /// Fills the path on the device context with the current brush and raster operation. The
    /// path's fill mode becomes the polygon fill mode of the device context.
    /// </summary>
    /// <param name="hdc">Device context from <see cref="Graphics.GetHdc"/>.</param>
    /// <param name="path">Path in device coordinates.</param>
    public static void FillPath(IntPtr hdc, GraphicsPath path)
    {
        if (path.PointCount == 0)
        {
            return;
        }
        PointF[] pathPoints = path.PathPoints;
        byte[] pathTypes = path.PathTypes;
        POINT[] points = new POINT[pathPoints.Length];
        byte[] types = new byte[pathTypes.Length];
        for (int i = 0; i < pathPoints.Length; i++)
        {
            Point point = Point.Round(pathPoints[i]);
            points[i].x = point.X;
            points[i].y = point.Y;
            switch ((PathPointType)pathTypes[i] & PathPointType.PathTypeMask)
            {
                case PathPointType.Start:
                    types[i] = PT_MOVETO;
                    break;
                case PathPointType.Bezier:
                    types[i] = PT_BEZIERTO;
                    break;
                default:
                    types[i] = PT_LINETO;
                    break;
            }
            if (((PathPointType)pathTypes[i] & PathPointType.CloseSubpath) != 0)
            {
                types[i] |= PT_CLOSEFIGURE;
            }
        }
        SetPolyFillMode(hdc, path.FillMode == FillMode.Alternate ? ALTERNATE : WINDING);
        BeginPath(hdc);
        PolyDraw(hdc, points, types, points.Length);
        EndPath(hdc);
        FillPath(hdc);
    }

    /// <summary>
    /// A GDI point.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct POINT
    {
        public int x;
        public int y;
    }

    /// <summary>
    /// Sets the binary raster operation of a device context; returns the one before.
    /// </summary>
    [DllImport("gdi32.dll", ExactSpelling = true)]
    private static extern int SetROP2(IntPtr hdc, int mode);

    /// <summary>
    /// Sets the polygon fill mode (ALTERNATE or WINDING) of a device context; returns the one before.
    /// </summary>
    [DllImport("gdi32.dll", ExactSpelling = true)]
    private static extern int SetPolyFillMode(IntPtr hdc, int mode);

    /// <summary>
    /// Opens a path bracket on a device context.
    /// </summary>
    [DllImport("gdi32.dll", ExactSpelling = true)]
    private static extern bool BeginPath(IntPtr hdc);

    /// <summary>
    /// Adds lines and Bezier curves to the open path of a device context.
    /// </summary>
    [DllImport("gdi32.dll", ExactSpelling = true)]
    private static extern bool PolyDraw(IntPtr hdc, POINT[] points, byte[] types, int count);

    /// <summary>
    /// Closes the path bracket of a device context.
    /// </summary>
    [DllImport("gdi32.dll", ExactSpelling = true)]
    private static extern bool EndPath(IntPtr hdc);

    /// <summary>
    /// Fills the path of a device context and discards it.
    /// </summary>
    [DllImport("gdi32.dll", ExactSpelling = true)]
    private static extern bool FillPath(IntPtr hdc);
}
