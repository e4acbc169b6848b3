using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace TextEditor
{
    /// <summary>
    /// The composition window of the input method editor of a window: where the characters being
    /// composed are shown, and in which font. A text editor moves it to its caret. Where the
    /// system has no input method manager, there is no composition window to place.
    /// </summary>
    public class CompositionWindow
    {
        /// <summary>
        /// COMPOSITIONFORM style: the window's top left corner is given by a point.
        /// </summary>
        private const int CFS_POINT = 0x0002;

        /// <summary>
        /// Cleared when the input method manager cannot be called on this system.
        /// </summary>
        private static bool available = true;

        private readonly IntPtr windowHandle;
        private Font font;

        /// <summary>
        /// The composition window of the window with the handle, showing its text in the font.
        /// </summary>
        public CompositionWindow(IntPtr windowHandle, Font font)
        {
            this.windowHandle = windowHandle;
            Font = font;
        }

        /// <summary>
        /// The font of the composed text; setting it passes it to the input method.
        /// </summary>
        public Font Font
        {
            get
            {
                return font;
            }
            set
            {
                font = value;
                if (font == null)
                {
                    return;
                }
                WithContext(delegate(IntPtr context)
                {
                    LOGFONT logFont = new LOGFONT();
                    font.ToLogFont(logFont);
                    ImmSetCompositionFont(context, logFont);
                });
            }
        }

        /// <summary>
        /// Places the top left corner of the composition window at the point, in the window's
        /// client coordinates.
        /// </summary>
        public void SetPosition(int x, int y)
        {
            COMPOSITIONFORM form = new COMPOSITIONFORM();
            form.dwStyle = CFS_POINT;
            form.ptCurrentPos.x = x;
            form.ptCurrentPos.y = y;
            WithContext(delegate(IntPtr context)
            {
                ImmSetCompositionWindow(context, ref form);
            });
        }

        /// <summary>
        /// Runs the action on the input context of the window, and releases the context.
        /// </summary>
        private void WithContext(Action<IntPtr> action)
        {
            if (!available || windowHandle == IntPtr.Zero)
            {
                return;
            }
            try
            {
                IntPtr context = ImmGetContext(windowHandle);
                if (context == IntPtr.Zero)
                {
                    return;
                }
                try
                {
                    action(context);
                }
                finally
                {
                    ImmReleaseContext(windowHandle, context);
                }
            }
            catch (DllNotFoundException)
            {
                available = false;
            }
            catch (EntryPointNotFoundException)
            {
                available = false;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct COMPOSITIONFORM
        {
            public int dwStyle;
            public POINT ptCurrentPos;
            public RECT rcArea;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class LOGFONT
        {
            public int lfHeight;
            public int lfWidth;
            public int lfEscapement;
            public int lfOrientation;
            public int lfWeight;
            public byte lfItalic;
            public byte lfUnderline;
            public byte lfStrikeOut;
            public byte lfCharSet;
            public byte lfOutPrecision;
            public byte lfClipPrecision;
            public byte lfQuality;
            public byte lfPitchAndFamily;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string lfFaceName;
        }

        [DllImport("imm32.dll")]
        private static extern IntPtr ImmGetContext(IntPtr hWnd);

        [DllImport("imm32.dll")]
        private static extern bool ImmReleaseContext(IntPtr hWnd, IntPtr hIMC);

        [DllImport("imm32.dll")]
        private static extern bool ImmSetCompositionWindow(IntPtr hIMC, ref COMPOSITIONFORM lpCompForm);

        [DllImport("imm32.dll", CharSet = CharSet.Unicode)]
        private static extern bool ImmSetCompositionFont(IntPtr hIMC, LOGFONT lplf);
    }
}
