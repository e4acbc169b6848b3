using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using EldaLix.Forms;
using EldaLix.SVG;
using EldaLix.SVG.BasicShapes;
using EldaLix.SVG.Text;
using Xunit;

using static EldaLix.Tests.Canvas;
using static EldaLix.Tests.Licence;
using static Resources2.StringTable;

namespace EldaLix.Tests
{
    /// <summary>
    /// The canvas tools, driven as a user drives them: mouse events sent to a control that shows
    /// a loaded document, with the operator that picks the tool.
    /// </summary>
    [Collection("Licence")]
    public class ToolTests
    {
        private const string Shapes =
            "<svg xmlns='http://www.w3.org/2000/svg' width='300' height='200'>"
            + "<rect id='a' x='20' y='20' width='60' height='40' fill='red'/>"
            + "<line id='l' x1='150' y1='30' x2='250' y2='90' stroke='black' stroke-width='3'/>"
            + "</svg>";

        /// <summary>
        /// A shown canvas whose document starts at its top left corner, where the tests point.
        /// </summary>
        private static Form Show(string svg, out VectorControl canvas)
        {
            return Canvas.Show(svg, c => c.CanvasMargin = new Margin(0, 0, 0, 0), out canvas);
        }

        private static object Call(object target, string name, params object[] args)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == name && method.GetParameters().Length == args.Length)
                    {
                        ParameterInfo[] parameters = method.GetParameters();
                        bool fits = true;
                        for (int i = 0; i < args.Length; i++)
                        {
                            if (args[i] != null && !parameters[i].ParameterType.IsInstanceOfType(args[i]))
                            {
                                fits = false;
                            }
                        }
                        if (fits)
                        {
                            return method.Invoke(target, args);
                        }
                    }
                }
            }
            throw new MissingMethodException(target.GetType().Name, name);
        }

        private static float Number(XmlElement element, string name)
        {
            return float.Parse(element.GetAttribute(name), NumberStyles.Float, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The six numbers of the matrix the transform tool writes into the transform attribute.
        /// </summary>
        private static float[] WrittenMatrix(XmlElement element)
        {
            string text = element.GetAttribute(GetLiteral(1522)).Trim();
            Assert.False(text.Length == 0, "no transform was written");
            string prefix = GetLiteral(19516);
            string suffix = GetLiteral(762);
            if (text.StartsWith(prefix, StringComparison.Ordinal))
            {
                text = text.Substring(prefix.Length);
            }
            if (text.EndsWith(suffix, StringComparison.Ordinal))
            {
                text = text.Substring(0, text.Length - suffix.Length);
            }
            string[] parts = text.Split(new string[] { GetLiteral(72) }, StringSplitOptions.None);
            Assert.Equal(6, parts.Length);
            float[] values = new float[6];
            for (int i = 0; i < 6; i++)
            {
                values[i] = float.Parse(parts[i].Trim(), NumberStyles.Float, CultureInfo.CurrentCulture);
            }
            return values;
        }

        [Fact]
        public void TransformToolMovesTheElementUnderTheDragInOneUndoStep()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Shapes, out canvas))
                {
                    canvas.CurrentOperator = Operator.Transform;
                    SVGElement rect = ById(canvas, "a");
                    Point from = ToClient(canvas, 50, 40);
                    Point to = new Point(from.X + 30, from.Y + 20);
                    PointF viewFrom = canvas.PointClientToView((PointF)from);
                    PointF viewTo = canvas.PointClientToView((PointF)to);

                    Drag(canvas, from, to);

                    Assert.Equal(1, canvas.Selection.Count);
                    Assert.Same(rect, canvas.Selection[0]);
                    float[] matrix = WrittenMatrix(rect);
                    Assert.Equal(1f, matrix[0], 3);
                    Assert.Equal(0f, matrix[1], 3);
                    Assert.Equal(0f, matrix[2], 3);
                    Assert.Equal(1f, matrix[3], 3);
                    Assert.Equal(viewTo.X - viewFrom.X, matrix[4], 1);
                    Assert.Equal(viewTo.Y - viewFrom.Y, matrix[5], 1);

                    canvas.Undo();
                    Assert.Equal(string.Empty, rect.GetAttribute(GetLiteral(1522)));
                }
            });
        }

        /// <summary>
        /// A canvas with the transform tool and rectangle a (20,20 to 80,60) selected by a click,
        /// repainted so that its grips are shown.
        /// </summary>
        private static Form ShowWithRectSelected(out VectorControl canvas, out SVGElement rect)
        {
            Form form = Show(Shapes, out canvas);
            canvas.TransformBehavior = TransformBehavior.All;
            canvas.CurrentOperator = Operator.Transform;
            rect = ById(canvas, "a");
            Click(canvas, ToClient(canvas, 50, 40));
            Assert.Same(rect, canvas.Selection[0]);
            canvas.Refresh();
            return form;
        }

        [Fact]
        public void TransformToolScalesAboutTheOppositeCornerWithTheCornerGrip()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                SVGElement rect;
                using (Form form = ShowWithRectSelected(out canvas, out rect))
                {
                    Drag(canvas, ToClient(canvas, 80, 60), ToClient(canvas, 110, 80));

                    float[] matrix = WrittenMatrix(rect);
                    Assert.InRange(matrix[0], 1.45f, 1.55f);
                    Assert.InRange(matrix[3], 1.45f, 1.55f);
                    Assert.Equal(0f, matrix[1], 3);
                    Assert.Equal(0f, matrix[2], 3);
                    // The top left corner stays where it was.
                    Assert.InRange(matrix[0] * 20f + matrix[4], 19f, 21f);
                    Assert.InRange(matrix[3] * 20f + matrix[5], 19f, 21f);
                }
            });
        }

        [Fact]
        public void TransformToolSkewsWithTheEdgeGrip()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                SVGElement rect;
                using (Form form = ShowWithRectSelected(out canvas, out rect))
                {
                    Drag(canvas, ToClient(canvas, 35, 20), ToClient(canvas, 55, 20));

                    float[] matrix = WrittenMatrix(rect);
                    Assert.Equal(1f, matrix[0], 3);
                    Assert.Equal(0f, matrix[1], 3);
                    Assert.InRange(matrix[2], -0.55f, -0.45f);
                    Assert.Equal(1f, matrix[3], 3);
                }
            });
        }

        [Fact]
        public void TransformToolRotatesAboutTheRotationCentreWhichItsGripMoves()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                SVGElement rect;
                using (Form form = ShowWithRectSelected(out canvas, out rect))
                {
                    // A quarter turn about the centre (50,40), from beside the top right corner.
                    Drag(canvas, ToClient(canvas, 88, 20), ToClient(canvas, 70, 78));

                    float[] matrix = WrittenMatrix(rect);
                    Assert.InRange(matrix[0], -0.05f, 0.05f);
                    Assert.InRange(matrix[1], 0.95f, 1.05f);
                    Assert.InRange(matrix[2], -1.05f, -0.95f);
                    Assert.InRange(matrix[3], -0.05f, 0.05f);
                    Assert.InRange(matrix[0] * 50f + matrix[2] * 40f + matrix[4], 48f, 52f);
                    Assert.InRange(matrix[1] * 50f + matrix[3] * 40f + matrix[5], 38f, 42f);

                    canvas.Undo();
                    canvas.ShowCenterPointGrap = true;
                    canvas.Refresh();
                    // The tool ignores hovers in the 2 ms after a transform; a person's come later.
                    Thread.Sleep(5);
                    Drag(canvas, ToClient(canvas, 50, 40), ToClient(canvas, 100, 120));
                    PointF centre = (PointF)typeof(VectorControl).GetField("CenterPoint", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(canvas);
                    PointF expected = canvas.PointClientToView((PointF)ToClient(canvas, 100, 120));
                    Assert.InRange(centre.X, expected.X - 1f, expected.X + 1f);
                    Assert.InRange(centre.Y, expected.Y - 1f, expected.Y + 1f);
                }
            });
        }

        [Fact]
        public void TransformToolRubberBandSelectsTheElementsInside()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Shapes, out canvas))
                {
                    canvas.CurrentOperator = Operator.Transform;
                    Drag(canvas, ToClient(canvas, 5, 5), ToClient(canvas, 120, 100));

                    Assert.Equal(1, canvas.Selection.Count);
                    Assert.Same(ById(canvas, "a"), canvas.Selection[0]);
                }
            });
        }

        [Fact]
        public void TransformToolSelectsAGroupAndThenTheChildClickedInIt()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(
                    "<svg xmlns='http://www.w3.org/2000/svg' width='300' height='200'>"
                    + "<g id='g'><rect id='r' x='20' y='20' width='60' height='40'/>"
                    + "<rect id='s' x='120' y='20' width='60' height='40'/></g></svg>", out canvas))
                {
                    canvas.CurrentOperator = Operator.Transform;
                    Point point = ToClient(canvas, 150, 40);

                    Click(canvas, point);
                    Assert.Equal(1, canvas.Selection.Count);
                    Assert.Same(ById(canvas, "g"), canvas.Selection[0]);

                    // The second click, on the selected group, drills into it: the canvas raises
                    // Click after a press and release without movement.
                    Click(canvas, point);
                    Cursor.Position = canvas.PointToScreen(point);
                    typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(canvas, new object[] { EventArgs.Empty });
                    Assert.Equal(1, canvas.Selection.Count);
                    Assert.Same(ById(canvas, "s"), canvas.Selection[0]);
                }
            });
        }

        [Fact]
        public void ShapeToolDrawsARectangleOverTheDragInOneUndoStep()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Shapes, out canvas))
                {
                    canvas.CurrentOperator = Operator.Rectangle;
                    int before = canvas.Document.RootElement.ChildElements.Count;
                    Point from = ToClient(canvas, 100, 120);
                    Point to = ToClient(canvas, 180, 170);
                    PointF viewFrom = canvas.PointClientToView((PointF)from);
                    PointF viewTo = canvas.PointClientToView((PointF)to);

                    Drag(canvas, from, to);

                    SVGElementCollection children = canvas.Document.RootElement.ChildElements;
                    Assert.Equal(before + 1, children.Count);
                    SVGRectElement rect = Assert.IsType<SVGRectElement>(children[children.Count - 1]);
                    Assert.Equal(viewFrom.X, Number(rect, "x"), 1);
                    Assert.Equal(viewFrom.Y, Number(rect, "y"), 1);
                    Assert.Equal(viewTo.X - viewFrom.X, Number(rect, "width"), 1);
                    Assert.Equal(viewTo.Y - viewFrom.Y, Number(rect, "height"), 1);

                    canvas.Undo();
                    Assert.Equal(before, canvas.Document.RootElement.ChildElements.Count);
                }
            });
        }

        [Fact]
        public void ShapeToolDrawsEllipsesLinesAndStars()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Shapes, out canvas))
                {
                    Point from = ToClient(canvas, 100, 120);
                    Point to = ToClient(canvas, 160, 160);
                    PointF viewFrom = canvas.PointClientToView((PointF)from);
                    PointF viewTo = canvas.PointClientToView((PointF)to);

                    canvas.CurrentOperator = Operator.Ellipse;
                    Drag(canvas, from, to);
                    SVGElementCollection children = canvas.Document.RootElement.ChildElements;
                    SVGEllipseElement ellipse = Assert.IsType<SVGEllipseElement>(children[children.Count - 1]);
                    Assert.Equal((viewFrom.X + viewTo.X) / 2f, Number(ellipse, "cx"), 1);
                    Assert.Equal((viewFrom.Y + viewTo.Y) / 2f, Number(ellipse, "cy"), 1);
                    Assert.Equal((viewTo.X - viewFrom.X) / 2f, Number(ellipse, "rx"), 1);
                    Assert.Equal((viewTo.Y - viewFrom.Y) / 2f, Number(ellipse, "ry"), 1);

                    canvas.CurrentOperator = Operator.Line;
                    Drag(canvas, from, to);
                    children = canvas.Document.RootElement.ChildElements;
                    SVGLineElement line = Assert.IsType<SVGLineElement>(children[children.Count - 1]);
                    Assert.Equal(viewFrom.X, Number(line, "x1"), 1);
                    Assert.Equal(viewFrom.Y, Number(line, "y1"), 1);
                    Assert.Equal(viewTo.X, Number(line, "x2"), 1);
                    Assert.Equal(viewTo.Y, Number(line, "y2"), 1);

                    canvas.CurrentOperator = Operator.Star;
                    Drag(canvas, from, to);
                    children = canvas.Document.RootElement.ChildElements;
                    SVGPolygonElement star = Assert.IsType<SVGPolygonElement>(children[children.Count - 1]);
                    PointF[] points = new EldaLix.SVG.DataType.SVGPointList(star.GetAttribute("points")).GetGDIPoints();
                    Assert.Equal(canvas.Star.Indent < 1 ? 2 * canvas.Star.NumberOfVertexes : canvas.Star.NumberOfVertexes, points.Length);
                    // The first vertex lies where the drag ended, at the star's radius.
                    Assert.InRange(points[0].X, viewTo.X - 1.5f, viewTo.X + 1.5f);
                    Assert.InRange(points[0].Y, viewTo.Y - 1.5f, viewTo.Y + 1.5f);
                }
            });
        }

        [Fact]
        public void ShapeToolDrawsAPieInTwoGestures()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Shapes, out canvas))
                {
                    canvas.CurrentOperator = Operator.Pie;
                    int before = canvas.Document.RootElement.ChildElements.Count;
                    Drag(canvas, ToClient(canvas, 100, 100), ToClient(canvas, 180, 180));
                    Assert.Equal(before, canvas.Document.RootElement.ChildElements.Count);

                    // The click turns the ray from 45 to about 143 degrees: a sweep of 98.
                    Mouse(canvas, "OnMouseMove", MouseButtons.None, ToClient(canvas, 120, 180));
                    Click(canvas, ToClient(canvas, 100, 170));

                    SVGElementCollection children = canvas.Document.RootElement.ChildElements;
                    Assert.Equal(before + 1, children.Count);
                    // The pie starts at the centre of the ellipse the first drag drew.
                    string data = children[children.Count - 1].GetAttribute("d").Trim();
                    Assert.StartsWith("M", data);
                    string[] centre = data.Substring(1, data.IndexOf('L') - 1).Trim().Split(',');
                    Assert.InRange(float.Parse(centre[0], NumberStyles.Float, CultureInfo.CurrentCulture), 139f, 141f);
                    Assert.InRange(float.Parse(centre[1], NumberStyles.Float, CultureInfo.CurrentCulture), 139f, 141f);
                    // Radii, rotation, then the large-arc flag, clear for a sweep under 180.
                    string[] arc = data.Substring(data.IndexOf('A') + 1).Split(' ');
                    Assert.Equal("0", arc[2]);
                }
            });
        }

        /// <summary>
        /// A double-click where the pointer stands, as the canvas reads it.
        /// </summary>
        private static void DoubleClick(VectorControl canvas, Point point)
        {
            Click(canvas, point);
            Cursor.Position = canvas.PointToScreen(point);
            typeof(Control).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(canvas, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void DoubleClickOnAShapeAddsATextBlockInsideItAndTypesIntoIt()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Shapes, out canvas))
                {
                    canvas.CurrentOperator = Operator.Transform;
                    DoubleClick(canvas, ToClient(canvas, 50, 40));

                    SVGElement rect = ById(canvas, "a");
                    SVGTextBlockElement block = Assert.IsType<SVGTextBlockElement>(rect.FirstChild);
                    Assert.Equal(Operator.TextBlock, canvas.CurrentOperator);
                    Type(canvas, 'H');
                    Type(canvas, 'i');
                    Assert.Equal("Hi", block.InnerText);
                    // The block is laid out in the shape's box.
                    RectangleF bounds = block.GPath.GetBounds();
                    Assert.InRange(bounds.X, 19f, 81f);
                    Assert.InRange(bounds.Y, 19f, 61f);

                    // Back on the shape, a double-click edits the block it holds.
                    canvas.CurrentOperator = Operator.Transform;
                    DoubleClick(canvas, ToClient(canvas, 50, 40));
                    Assert.Equal(Operator.TextBlock, canvas.CurrentOperator);
                    Type(canvas, '!');
                    Assert.Equal(1, rect.ChildNodes.Count);
                    Assert.Equal("Hi", block.InnerText.Replace("!", string.Empty));
                }
            });
        }

        [Fact]
        public void TypingOverSelectedTextInABlockIsUndoneInOneStep()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(
                    "<svg xmlns='http://www.w3.org/2000/svg' width='300' height='200'>"
                    + "<rect id='a' x='20' y='20' width='120' height='40' fill='red'><textblock x='0' y='0' width='120' height='40'>r-eel</textblock></rect></svg>", out canvas))
                {
                    canvas.CurrentOperator = Operator.Transform;
                    DoubleClick(canvas, ToClient(canvas, 50, 40));
                    SVGTextBlockElement block = Assert.IsType<SVGTextBlockElement>(ById(canvas, "a").FirstChild);

                    Assert.True(Key(canvas, Keys.A | Keys.Control));
                    Type(canvas, 'Q');
                    Assert.Equal("Q", block.InnerText);
                    canvas.Undo();
                    Assert.Equal("r-eel", block.InnerText);
                    canvas.Redo();
                    Assert.Equal("Q", block.InnerText);
                }
            });
        }

        [Fact]
        public void TextBlockToolMakesABlockOfTheDraggedSize()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Shapes, out canvas))
                {
                    canvas.CurrentOperator = Operator.TextBlock;
                    int before = canvas.Document.RootElement.ChildElements.Count;
                    Drag(canvas, ToClient(canvas, 60, 100), ToClient(canvas, 260, 180));

                    SVGElementCollection children = canvas.Document.RootElement.ChildElements;
                    Assert.Equal(before + 1, children.Count);
                    Assert.Equal(200f, Number(children[children.Count - 1], GetLiteral(2154)), 0);
                    Assert.Equal(80f, Number(children[children.Count - 1], GetLiteral(2168)), 0);
                }
            });
        }

        [Fact]
        public void ZoomToolZoomsOnAClickAndPansOnADrag()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Shapes, out canvas))
                {
                    float scale = canvas.ScaleRatio;
                    Point point = ToClient(canvas, 100, 80);

                    canvas.CurrentOperator = Operator.ZoomIn;
                    Click(canvas, point);
                    Assert.Equal(scale * 2f, canvas.ScaleRatio, 2);

                    canvas.CurrentOperator = Operator.ZoomOut;
                    Click(canvas, point);
                    Assert.Equal(scale, canvas.ScaleRatio, 2);

                    canvas.ScaleRatio = 4f;
                    canvas.CurrentOperator = Operator.Roam;
                    Point scroll = canvas.AutoScrollPosition;
                    Drag(canvas, new Point(300, 200), new Point(240, 160));
                    Assert.Equal(scroll.X - 60, canvas.AutoScrollPosition.X);
                    Assert.Equal(scroll.Y - 40, canvas.AutoScrollPosition.Y);
                    Assert.Equal(4f, canvas.ScaleRatio, 2);
                }
            });
        }

        [Fact]
        public void NodeToolDragsALineEndUnlessTheLineIsProtected()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(
                    "<svg xmlns='http://www.w3.org/2000/svg' width='300' height='200'>"
                    + "<line id='l' x1='150' y1='30' x2='250' y2='90' stroke='black'/></svg>", out canvas))
                {
                    SVGElement line = ById(canvas, "l");
                    canvas.SelectAll();
                    canvas.CurrentOperator = Operator.NodeEdit;
                    canvas.Refresh();

                    Point end = ToClient(canvas, 250, 90);
                    Point target = ToClient(canvas, 200, 150);
                    PointF viewTarget = canvas.PointClientToView((PointF)target);
                    Drag(canvas, end, target);

                    Assert.Equal(150f, Number(line, "x1"), 1);
                    Assert.Equal(viewTarget.X, Number(line, "x2"), 1);
                    Assert.Equal(viewTarget.Y, Number(line, "y2"), 1);

                    canvas.Undo();
                    Assert.Equal(250f, Number(line, "x2"), 1);
                    Assert.Equal(90f, Number(line, "y2"), 1);

                    canvas.ProtectType = ProtectType.NodeEdit;
                    canvas.Refresh();
                    Drag(canvas, end, target);
                    Assert.Equal(250f, Number(line, "x2"), 1);
                }
            });
        }

        /// <summary>
        /// The numbers written in an attribute, in order.
        /// </summary>
        private static float[] Numbers(XmlElement element, string name)
        {
            System.Text.RegularExpressions.MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(element.GetAttribute(name), @"-?\d+(\.\d+)?");
            float[] values = new float[matches.Count];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = float.Parse(matches[i].Value, CultureInfo.InvariantCulture);
            }
            return values;
        }

        /// <summary>
        /// Of the three points 20,20 120,20 120,80 only the middle one moved, to
        /// <paramref name="view"/>.
        /// </summary>
        private static void AssertMiddlePointMovedTo(float[] numbers, PointF view)
        {
            Assert.Equal(6, numbers.Length);
            Assert.Equal(new float[] { 20, 20 }, new float[] { numbers[0], numbers[1] });
            Assert.InRange(numbers[2], view.X - 0.5f, view.X + 0.5f);
            Assert.InRange(numbers[3], view.Y - 0.5f, view.Y + 0.5f);
            Assert.Equal(new float[] { 120, 80 }, new float[] { numbers[4], numbers[5] });
        }

        [Fact]
        public void PathEditorMovesTheDraggedNodeInOneUndoStep()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowWithTool(
                    "<svg xmlns='http://www.w3.org/2000/svg' width='300' height='200'>"
                    + "<path id='p' d='M 20 20 L 120 20 L 120 80' stroke='black' fill='none'/></svg>", Operator.NodeEdit, out canvas))
                {
                    SVGElement path = ById(canvas, "p");
                    // The press is near the node (120,20) but off the two lines through it. The
                    // node lands under the pointer.
                    Point from = ToClient(canvas, 122, 18);
                    Point to = ToClient(canvas, 150, 40);
                    PointF view = canvas.PointClientToView((PointF)to);
                    Drag(canvas, from, to);

                    AssertMiddlePointMovedTo(Numbers(path, GetLiteral(2912)), view);

                    canvas.Undo();
                    Assert.Equal(string.Empty, path.GetAttribute(GetLiteral(2912)));
                }
            });
        }

        [Fact]
        public void PointsEditorMovesTheDraggedPointInOneUndoStep()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowWithTool(
                    "<svg xmlns='http://www.w3.org/2000/svg' width='300' height='200'>"
                    + "<polyline id='p' points='20,20 120,20 120,80' stroke='black' fill='none'/></svg>", Operator.NodeEdit, out canvas))
                {
                    SVGElement polyline = ById(canvas, "p");
                    Point to = ToClient(canvas, 150, 40);
                    PointF view = canvas.PointClientToView((PointF)to);
                    Drag(canvas, ToClient(canvas, 120, 20), to);

                    AssertMiddlePointMovedTo(Numbers(polyline, GetLiteral(2896)), view);

                    canvas.Undo();
                    Assert.Equal(string.Empty, polyline.GetAttribute(GetLiteral(2896)));
                }
            });
        }

        [Fact]
        public void ConnectionToolDrawsAConnectorBetweenTheDraggedPoints()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Shapes, out canvas))
                {
                    canvas.CurrentOperator = Operator.Connection;
                    int before = canvas.Document.RootElement.ChildElements.Count;
                    Point from = ToClient(canvas, 100, 150);
                    Point to = ToClient(canvas, 200, 180);
                    PointF viewFrom = canvas.PointClientToView((PointF)from);
                    PointF viewTo = canvas.PointClientToView((PointF)to);

                    Drag(canvas, from, to);

                    SVGElementCollection children = canvas.Document.RootElement.ChildElements;
                    Assert.Equal(before + 1, children.Count);
                    SVGElement connector = children[children.Count - 1];
                    Assert.Equal(viewFrom.X, Number(connector, GetLiteral(2298)), 1);
                    Assert.Equal(viewFrom.Y, Number(connector, GetLiteral(2306)), 1);
                    Assert.Equal(viewTo.X, Number(connector, GetLiteral(2314)), 1);
                    Assert.Equal(viewTo.Y, Number(connector, GetLiteral(2322)), 1);
                    Assert.Equal(canvas.ConnectionType.ToString(), connector.GetAttribute(GetLiteral(9150)));

                    canvas.Undo();
                    Assert.Equal(before, canvas.Document.RootElement.ChildElements.Count);
                }
            });
        }

        [Fact]
        public void ConnectionToolAttachesTheEndsToTheElementsUnderThem()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(
                    "<svg xmlns='http://www.w3.org/2000/svg' width='300' height='200'>"
                    + "<rect id='a' x='20' y='20' width='60' height='40' fill='red'/>"
                    + "<rect id='b' x='160' y='100' width='60' height='40' fill='blue'/></svg>", out canvas))
                {
                    canvas.CurrentOperator = Operator.Connection;
                    SVGElement start = ById(canvas, "a");
                    SVGElement end = ById(canvas, "b");
                    Drag(canvas, ToClient(canvas, 50, 40), ToClient(canvas, 190, 120));

                    SVGElementCollection children = canvas.Document.RootElement.ChildElements;
                    Assert.Equal(3, children.Count);
                    SVGElement connector = children[2];
                    // Each end refers to its element by the id the tool gave it.
                    Assert.NotEqual(string.Empty, start.GetAttribute(GetLiteral(898)));
                    Assert.NotEqual(string.Empty, end.GetAttribute(GetLiteral(898)));
                    Assert.Equal(GetLiteral(2548) + start.GetAttribute(GetLiteral(898)), connector.GetAttribute(GetLiteral(1722)));
                    Assert.Equal(GetLiteral(2548) + end.GetAttribute(GetLiteral(898)), connector.GetAttribute(GetLiteral(1794)));
                }
            });
        }

        [Fact]
        public void ConnectionToolMovesTheEndOfTheSelectedConnectorInOneUndoStep()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(string.Format(
                    "<svg xmlns='http://www.w3.org/2000/svg' width='300' height='200'>"
                    + "<connection id='c' {0}='20' {1}='20' {2}='120' {3}='80'/></svg>",
                    GetLiteral(2298), GetLiteral(2306), GetLiteral(2314), GetLiteral(2322)), out canvas))
                {
                    SVGConnectionElement connection = (SVGConnectionElement)ById(canvas, "c");
                    canvas.SelectAll();
                    canvas.CurrentOperator = Operator.Connection;
                    canvas.Refresh();

                    Point to = ToClient(canvas, 160, 120);
                    PointF view = canvas.PointClientToView((PointF)to);
                    Drag(canvas, ToClient(canvas, 120, 80), to);

                    Assert.Equal(view.X, Number(connection, GetLiteral(2314)), 1);
                    Assert.Equal(view.Y, Number(connection, GetLiteral(2322)), 1);
                    PointF[] route = connection.GetAnchors();
                    Assert.Equal(new PointF(20, 20), route[0]);
                    Assert.Equal(view, route[route.Length - 1]);

                    canvas.Undo();
                    Assert.Equal(120f, Number(connection, GetLiteral(2314)), 1);
                    Assert.Equal(80f, Number(connection, GetLiteral(2322)), 1);
                }
            });
        }

        [Fact]
        public void DroppedConnectorLandsCentredOnTheDropPoint()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Shapes, out canvas))
                {
                    EldaLix.SVG.Document.SVGDocument source = new EldaLix.SVG.Document.SVGDocument();
                    source.LoadXml(string.Format(
                        "<svg xmlns='http://www.w3.org/2000/svg' width='100' height='100'>"
                        + "<connection id='d' {0}='0' {1}='0' {2}='40' {3}='30'/></svg>",
                        GetLiteral(2298), GetLiteral(2306), GetLiteral(2314), GetLiteral(2322)));
                    SVGConnectionElement dragged = (SVGConnectionElement)source.SelectSingleNode("//*[@id='d']");
                    DataObject data = new DataObject(DragDropObject.DataFormat, dragged);
                    Point drop = ToClient(canvas, 150, 120);
                    PointF view = canvas.PointClientToView((PointF)drop);
                    Point screen = canvas.PointToScreen(drop);
                    int before = canvas.Document.RootElement.ChildElements.Count;
                    SVGElement dropped = null;
                    canvas.ElementDropped += (sender, e) => dropped = e.DroppedInstance;

                    foreach (string kind in new string[] { "OnDragEnter", "OnDragOver", "OnDragDrop" })
                    {
                        DragEventArgs e = new DragEventArgs(data, 0, screen.X, screen.Y, DragDropEffects.Copy, DragDropEffects.None);
                        typeof(Control).GetMethod(kind, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(canvas, new object[] { e });
                    }

                    SVGElementCollection children = canvas.Document.RootElement.ChildElements;
                    Assert.Equal(before + 1, children.Count);
                    SVGConnectionElement connection = Assert.IsType<SVGConnectionElement>(children[children.Count - 1]);
                    Assert.NotNull(dropped);
                    Assert.InRange(Number(connection, GetLiteral(2298)), view.X - 21f, view.X - 19f);
                    Assert.InRange(Number(connection, GetLiteral(2306)), view.Y - 16f, view.Y - 14f);
                    Assert.InRange(Number(connection, GetLiteral(2314)), view.X + 19f, view.X + 21f);
                    Assert.InRange(Number(connection, GetLiteral(2322)), view.Y + 14f, view.Y + 16f);
                }
            });
        }

        [Fact]
        public void EveryToolTakesTheCanvasToolEvent()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Shapes, out canvas))
                {
                    Assembly library = typeof(VectorControl).Assembly;
                    Type argsType = library.GetType("EventArguments.ElementValueEventArgs", true);
                    FieldInfo eventField = typeof(VectorControl).GetField("ScaleChanged3", BindingFlags.Instance | BindingFlags.NonPublic);
                    Operator[] operators = new Operator[]
                    {
                        Operator.Transform, Operator.Rectangle, Operator.Path, Operator.Polygon, Operator.NodeEdit,
                        Operator.ZoomIn, Operator.Connection
                    };
                    foreach (Operator value in operators)
                    {
                        canvas.CurrentOperator = value;
                        Delegate handlers = (Delegate)eventField.GetValue(canvas);
                        Assert.NotNull(handlers);
                        object args = Activator.CreateInstance(argsType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { "scale", "2", null }, null);
                        handlers.DynamicInvoke(canvas, args);
                    }
                }
            });
        }

        private const string Connected =
            "<svg xmlns='http://www.w3.org/2000/svg' width='300' height='200'>"
            + "<rect id='a' x='10' y='10' width='40' height='20'/>"
            + "<rect id='b' x='110' y='70' width='40' height='20'/>"
            + "<connection id='c' {0}='#a' {1}='#b' {2}='0' {3}='0' {4}='0' {5}='0'/></svg>";

        private static string ConnectedDocument()
        {
            return string.Format(Connected, GetLiteral(1722), GetLiteral(1794), GetLiteral(2298), GetLiteral(2306), GetLiteral(2314), GetLiteral(2322));
        }

        [Fact]
        public void ConnectorRoutesAtRightAnglesBetweenTheElementsItIsAttachedTo()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(ConnectedDocument(), out canvas))
                {
                    SVGConnectionElement connection = Assert.IsType<SVGConnectionElement>(ById(canvas, "c"));
                    Assert.Same(ById(canvas, "a"), connection.StartElement);
                    Assert.Same(ById(canvas, "b"), connection.EndElement);
                    Assert.Same(connection, connection.OwnerConnection);
                    Assert.Equal(ConnectionType.Dynamic, connection.Type);

                    PointF[] expected = new PointF[] { new PointF(50, 20), new PointF(80, 20), new PointF(80, 80), new PointF(110, 80) };
                    Assert.Equal(expected, connection.GetAnchors());
                    Assert.Equal(expected, connection.GPath.PathPoints);

                    // The attached end follows its element.
                    ById(canvas, "b").SetAttribute("y", "110");
                    Assert.Equal(new PointF(110, 120), connection.GetAnchors()[3]);
                }
            });
        }

        [Fact]
        public void ConnectorSegmentsMoveSidewaysAndStoreTheirBends()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(ConnectedDocument(), out canvas))
                {
                    SVGConnectionElement connection = (SVGConnectionElement)ById(canvas, "c");
                    int count = connection.GetAnchors().Length;

                    // Segment 1 is the vertical one at x = 80.
                    int index = count + 1;
                    using (GraphicsPath preview = new GraphicsPath())
                    {
                        Assert.True(connection.GetUpdatePath(preview, ref index, new PointF(95, 50), null, -1));
                        Assert.Equal(new PointF[] { new PointF(50, 20), new PointF(95, 20), new PointF(95, 80), new PointF(110, 80) }, preview.PathPoints);
                    }

                    Call(connection, "UpdateConnect", count + 1, new PointF(95, 50), null, -1);
                    Assert.Equal(new PointF[] { new PointF(50, 20), new PointF(95, 20), new PointF(95, 80), new PointF(110, 80) }, connection.GetAnchors());
                    Assert.NotEqual(string.Empty, connection.GetAttribute(GetLiteral(2912)));

                    canvas.Undo();
                    Assert.Equal(string.Empty, connection.GetAttribute(GetLiteral(2912)));
                    Assert.Equal(new PointF(80, 20), connection.GetAnchors()[1]);
                }
            });
        }

        [Fact]
        public void ConnectorDetachesFromAnElementTakenOutOfTheDocumentAndConvertsToAPath()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(ConnectedDocument(), out canvas))
                {
                    SVGConnectionElement connection = (SVGConnectionElement)ById(canvas, "c");
                    PointF end = connection.GetAnchors()[3];
                    SVGElement target = ById(canvas, "b");
                    target.ParentNode.RemoveChild(target);
                    Assert.Equal(string.Empty, connection.GetAttribute(GetLiteral(1794)));
                    Assert.Null(connection.EndElement);
                    Assert.Equal(end, connection.GetAnchors()[connection.GetAnchors().Length - 1]);

                    SVGElement path = ((EldaLix.SVG.Interface.IPathConvertible)connection).ConvertToPath();
                    Assert.IsType<EldaLix.SVG.Paths.SVGPathElement>(path);
                    Assert.StartsWith("M", path.GetAttribute("d").Trim());
                }
            });
        }

        [Fact]
        public void TransformToolGoesOnAfterADoubleClickOnALine()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Shapes, out canvas))
                {
                    canvas.CurrentOperator = Operator.Transform;
                    DoubleClick(canvas, ToClient(canvas, 200, 60));
                    Assert.Same(ById(canvas, "l"), canvas.Selection[0]);

                    Click(canvas, ToClient(canvas, 50, 40));
                    Drag(canvas, ToClient(canvas, 50, 40), ToClient(canvas, 80, 60));
                    Assert.Same(ById(canvas, "a"), canvas.Selection[0]);
                    Assert.Equal(30f, WrittenMatrix(ById(canvas, "a"))[4], 0);
                }
            });
        }

        [Fact]
        public void TransformToolRotatesThroughTheCentresPixelColumn()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                SVGElement rect;
                using (Form form = ShowWithRectSelected(out canvas, out rect))
                {
                    // From beside the top right corner to straight above the centre (50,40): -62°.
                    Drag(canvas, ToClient(canvas, 88, 20), ToClient(canvas, 50, 5));
                    float[] matrix = WrittenMatrix(rect);
                    Assert.InRange(matrix[0], 0.44f, 0.49f);
                    Assert.InRange(matrix[1], -0.9f, -0.87f);

                    // From straight above the top middle grip 20 pixels right: 35.5°.
                    canvas.Undo();
                    canvas.Refresh();
                    Thread.Sleep(5);
                    Drag(canvas, ToClient(canvas, 50, 12), ToClient(canvas, 70, 12));
                    matrix = WrittenMatrix(rect);
                    Assert.InRange(matrix[0], 0.8f, 0.83f);
                    Assert.InRange(matrix[1], 0.57f, 0.6f);
                }
            });
        }

        /// <summary>
        /// Runs <paramref name="body"/> with modifier keys held, as Control.ModifierKeys reads them.
        /// </summary>
        private static void Holding(Keys keys, Action body)
        {
            object keyboard = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("Keyboard", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            byte[] table = (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(keyboard);
            table[16] = (byte)((keys & Keys.Shift) != 0 ? 0x80 : 0);
            table[17] = (byte)((keys & Keys.Control) != 0 ? 0x80 : 0);
            try
            {
                body();
            }
            finally
            {
                table[16] = table[17] = 0;
            }
        }

        private static SVGElement DrawnLast(VectorControl canvas, Operator tool, Point from, Point to)
        {
            canvas.CurrentOperator = tool;
            Drag(canvas, from, to);
            return LastChild(canvas);
        }

        [Fact]
        public void EllipseToolWithControlDrawnUpAndLeftFromItsCentre()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Shapes, out canvas))
                {
                    Holding(Keys.Control, () =>
                    {
                        SVGElement ellipse = DrawnLast(canvas, Operator.Ellipse, ToClient(canvas, 200, 150), ToClient(canvas, 160, 120));
                        Assert.Equal("40", ellipse.GetAttribute("rx"));
                        Assert.Equal("30", ellipse.GetAttribute("ry"));
                    });
                }
            });
        }

        [Fact]
        public void RectangleToolClampsTheRadiusToHalfTheSides()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Shapes, out canvas))
                {
                    canvas.RadiusOfRectangle = 40;
                    SVGElement rect = DrawnLast(canvas, Operator.Rectangle, ToClient(canvas, 100, 100), ToClient(canvas, 160, 140));
                    Assert.Equal(30f, Number(rect, "rx"), 1);
                    Assert.Equal(20f, Number(rect, "ry"), 1);
                }
            });
        }

        [Fact]
        public void PieEndsOnTheCircleStraightAboveItsCentre()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Shapes, out canvas))
                {
                    canvas.CurrentOperator = Operator.Pie;
                    Drag(canvas, ToClient(canvas, 100, 100), ToClient(canvas, 180, 180));
                    Click(canvas, ToClient(canvas, 140, 90));

                    SVGElementCollection children = canvas.Document.RootElement.ChildElements;
                    Assert.Contains("140,100" + GetLiteral(2984), children[children.Count - 1].GetAttribute("d"));
                }
            });
        }

        [Fact]
        public void LineToolWithShiftDrawnStraightUpKeepsItsColumn()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Shapes, out canvas))
                {
                    Holding(Keys.Shift, () =>
                    {
                        SVGElement line = DrawnLast(canvas, Operator.Line, ToClient(canvas, 100, 180), ToClient(canvas, 100, 20));
                        Assert.Equal(100f, Number(line, "x2"), 1);
                        Assert.Equal(20f, Number(line, "y2"), 1);
                    });
                }
            });
        }
    }
}
