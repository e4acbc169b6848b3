using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using EldaLix.Forms;
using EldaLix.SVG;
using Resources2;

namespace EldaLix.Tests
{
    /// <summary>
    /// A canvas shown on a form as a user sees it, for the tests that drive it.
    /// </summary>
    internal static class Canvas
    {
        /// <summary>
        /// A shown canvas of 400 by 300 pixels with the document loaded and drawn once, no rulers
        /// and no snapping. <paramref name="setup"/> runs on the canvas before the document is
        /// loaded.
        /// </summary>
        internal static Form Show(string svg, Action<VectorControl> setup, out VectorControl canvas)
        {
            Form form = new Form();
            form.ClientSize = new Size(400, 300);
            canvas = new VectorControl();
            canvas.Dock = DockStyle.Fill;
            canvas.ShowRule = false;
            canvas.VisualAlignment = 0;
            if (setup != null)
            {
                setup(canvas);
            }
            form.Controls.Add(canvas);
            canvas.Document.LoadXml(Sized(svg));
            form.Show();
            // A user sees the canvas drawn before working on it.
            canvas.Refresh();
            return form;
        }

        /// <summary>
        /// The document with its root's width and height written once more under the attribute
        /// names the root reads them by, when those names are not the plain ones (so that the
        /// root has a size and its content is drawn).
        /// </summary>
        internal static string Sized(string svg)
        {
            string widthName = StringTable.GetLiteral(2154);
            string heightName = StringTable.GetLiteral(2168);
            if (widthName == "width" && heightName == "height")
            {
                return svg;
            }
            int end = svg.IndexOf('>');
            string root = svg.Substring(0, end);
            string width = System.Text.RegularExpressions.Regex.Match(root, "width='([^']*)'").Groups[1].Value;
            string height = System.Text.RegularExpressions.Regex.Match(root, "height='([^']*)'").Groups[1].Value;
            return root + " " + widthName + "='" + width + "' " + heightName + "='" + height + "'" + svg.Substring(end);
        }

        /// <summary>
        /// The client position of a point of the document, rounded to the pixel.
        /// </summary>
        internal static Point ToClient(VectorControl canvas, float x, float y)
        {
            return Point.Round(canvas.PointViewToClient(new PointF(x, y)));
        }

        /// <summary>
        /// Sends a mouse event (<paramref name="kind"/> names the handler, such as OnMouseDown)
        /// to the canvas at a client point.
        /// </summary>
        internal static void Mouse(VectorControl canvas, string kind, MouseButtons button, Point point)
        {
            MouseEventArgs e = new MouseEventArgs(button, kind == "OnMouseMove" ? 0 : 1, point.X, point.Y, 0);
            typeof(Control).GetMethod(kind, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(canvas, new object[] { e });
        }

        /// <summary>
        /// Hovers over <paramref name="from"/>, presses the left button, moves in steps to
        /// <paramref name="to"/> and releases there.
        /// </summary>
        internal static void Drag(VectorControl canvas, Point from, Point to)
        {
            Mouse(canvas, "OnMouseMove", MouseButtons.None, from);
            Mouse(canvas, "OnMouseDown", MouseButtons.Left, from);
            for (int step = 1; step <= 4; step++)
            {
                Point point = new Point(from.X + (to.X - from.X) * step / 4, from.Y + (to.Y - from.Y) * step / 4);
                Mouse(canvas, "OnMouseMove", MouseButtons.Left, point);
            }
            Mouse(canvas, "OnMouseUp", MouseButtons.Left, to);
        }

        /// <summary>
        /// A press and release of the left button at one place, with the pointer moved there first.
        /// </summary>
        internal static void Click(VectorControl canvas, Point point)
        {
            Mouse(canvas, "OnMouseMove", MouseButtons.None, point);
            Mouse(canvas, "OnMouseDown", MouseButtons.Left, point);
            Mouse(canvas, "OnMouseUp", MouseButtons.Left, point);
        }

        /// <summary>
        /// A key as the canvas receives it from the form.
        /// </summary>
        internal static bool Key(VectorControl canvas, Keys key)
        {
            MethodInfo method = typeof(VectorControl).GetMethod("ProcessDialogKey", BindingFlags.Instance | BindingFlags.NonPublic);
            return (bool)method.Invoke(canvas, new object[] { key });
        }

        /// <summary>
        /// A shown canvas whose document starts at its top left corner, with all its elements
        /// selected under <paramref name="tool"/> and repainted so that their handles show.
        /// </summary>
        internal static Form ShowWithTool(string svg, Operator tool, out VectorControl canvas)
        {
            Form form = Show(svg, c => c.CanvasMargin = new Margin(0, 0, 0, 0), out canvas);
            canvas.SelectAll();
            canvas.CurrentOperator = tool;
            canvas.Refresh();
            return form;
        }

        /// <summary>
        /// Types a character into the canvas, as a key press does.
        /// </summary>
        internal static void Type(VectorControl canvas, char character)
        {
            typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(canvas, new object[] { new KeyPressEventArgs(character) });
        }

        internal static SVGElement ById(VectorControl canvas, string id)
        {
            return canvas.Document.GetElementById(id);
        }

        internal static SVGElement LastChild(VectorControl canvas)
        {
            SVGElementCollection children = canvas.Document.RootElement.ChildElements;
            return children[children.Count - 1];
        }
    }
}
