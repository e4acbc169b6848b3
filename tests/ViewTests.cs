using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EldaLix.Forms;
using EldaLix.SVG;
using EldaLix.SVG.BasicShapes;
using Xunit;

using static EldaLix.Tests.Canvas;
using static EldaLix.Tests.Licence;
using static Resources2.StringTable;

namespace EldaLix.Tests
{
    /// <summary>
    /// The view of the canvas as a user and a caller work it: zoom, scroll and fit, the grid,
    /// guides and rulers, hit testing and coordinate queries, element clicks and the painting of
    /// connection points, on a shown control with a loaded document.
    /// </summary>
    [Collection("Licence")]
    public class ViewTests
    {
        private const string Shapes =
            "<svg xmlns='http://www.w3.org/2000/svg' width='300' height='200'>"
            + "<rect id='a' x='20' y='20' width='60' height='40' fill='red'/>"
            + "<ellipse id='e' cx='200' cy='60' rx='40' ry='25' fill='blue'/>"
            + "<line id='l' x1='40' y1='150' x2='260' y2='170' stroke='green' stroke-width='4'/>"
            + "</svg>";

        private const string Grouped =
            "<svg xmlns='http://www.w3.org/2000/svg' width='300' height='200'>"
            + "<rect id='a' x='20' y='20' width='60' height='40' fill='red'/>"
            + "<g id='g'><ellipse id='e' cx='200' cy='60' rx='40' ry='25' fill='blue'/>"
            + "<line id='l' x1='40' y1='150' x2='260' y2='170' stroke='green' stroke-width='4'/></g>"
            + "</svg>";

        /// <summary>
        /// A canvas whose page starts 40 pixels in from the top left corner.
        /// </summary>
        private static Form ShowWithMargin(string svg, out VectorControl canvas)
        {
            return Show(svg, c => c.CanvasMargin = new Margin(40, 40, 40, 40), out canvas);
        }

        private static Point Scroll(VectorControl canvas)
        {
            return new Point(-canvas.AutoScrollPosition.X, -canvas.AutoScrollPosition.Y);
        }

        private static void Near(PointF expected, PointF actual, float tolerance)
        {
            Assert.InRange(actual.X, expected.X - tolerance, expected.X + tolerance);
            Assert.InRange(actual.Y, expected.Y - tolerance, expected.Y + tolerance);
        }

        private static void Raise(VectorControl canvas, string name, EventArgs e)
        {
            typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(canvas, new object[] { e });
        }

        /// <summary>
        /// A press and release of the left button at one place with the pointer there, followed
        /// by the Click the window raises for it.
        /// </summary>
        private static void Click(VectorControl canvas, Point point)
        {
            Cursor.Position = canvas.PointToScreen(point);
            Canvas.Click(canvas, point);
            Raise(canvas, "OnClick", EventArgs.Empty);
        }

        /// <summary>
        /// The canvas as it shows on the screen.
        /// </summary>
        private static Bitmap Picture(VectorControl canvas)
        {
            canvas.Refresh();
            Bitmap bitmap = new Bitmap(canvas.Width, canvas.Height);
            canvas.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
            return bitmap;
        }

        /// <summary>
        /// How many pixels of <paramref name="area"/> pass <paramref name="test"/>.
        /// </summary>
        private static int Count(Bitmap bitmap, Rectangle area, Func<Color, bool> test)
        {
            int count = 0;
            for (int y = Math.Max(0, area.Top); y < Math.Min(bitmap.Height, area.Bottom); y++)
            {
                for (int x = Math.Max(0, area.Left); x < Math.Min(bitmap.Width, area.Right); x++)
                {
                    if (test(bitmap.GetPixel(x, y)))
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        private static bool IsDark(Color color)
        {
            return color.R < 100 && color.G < 100 && color.B < 100;
        }

        private static float Number(SVGElement element, string name)
        {
            return float.Parse(element.GetAttribute(name), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture);
        }

        [Fact]
        public void ScaleRatioIsClampedAndRoundedAndEachChangeIsReported()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowWithMargin(Shapes, out canvas))
                {
                    int changes = 0;
                    canvas.ScaleChanged += (sender, e) => changes++;

                    canvas.ScaleRatio = 2f;
                    Assert.Equal(2f, canvas.ScaleRatio);
                    Assert.Equal(1, changes);
                    Assert.Equal(new Size(680, 480), canvas.AutoScrollMinSize);
                    Assert.Equal(new Point(40 + 100, 40 + 120), ToClient(canvas, 50, 60));

                    canvas.ScaleRatio = 30f;
                    Assert.Equal(25f, canvas.ScaleRatio);
                    canvas.ScaleRatio = 40f;
                    Assert.Equal(2, changes);

                    canvas.ScaleRatio = 0.05f;
                    Assert.Equal(0.1f, canvas.ScaleRatio);
                    canvas.ScaleRatio = 1.234f;
                    Assert.Equal(1.23f, canvas.ScaleRatio);
                    Assert.Equal(4, changes);
                }
            });
        }

        [Fact]
        public void ScaleAtCenterKeepsTheDocumentPointUnderTheGivenPoint()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowWithMargin(Shapes, out canvas))
                {
                    Point point = ToClient(canvas, 150, 100);
                    canvas.ScaleAtCenter(2f, point);
                    Assert.Equal(2f, canvas.ScaleRatio);
                    Near(point, canvas.PointViewToClient(new PointF(150, 100)), 1f);
                }

                // A page sized in percent has no canvas margin: the zoom strips the margin the
                // view really has, so the point stays under the pointer here too.
                using (Form form = Show(Shapes.Replace("width='300' height='200'", "width='100%' height='100%'"), null, out canvas))
                {
                    canvas.ScaleRatio = 1.5f;
                    Point point = ToClient(canvas, 200, 60);
                    canvas.ScaleAtCenter(3f, point);
                    Assert.Equal(3f, canvas.ScaleRatio);
                    Near(point, canvas.PointViewToClient(new PointF(200, 60)), 1f);
                }
            });
        }

        [Fact]
        public void ZoomToolKeepsTheClickedPointUnderThePointer()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowWithMargin(Shapes, out canvas))
                {
                    canvas.CurrentOperator = Operator.ZoomIn;
                    Point point = ToClient(canvas, 150, 100);
                    Click(canvas, point);
                    Assert.Equal(2f, canvas.ScaleRatio);
                    Near(point, canvas.PointViewToClient(new PointF(150, 100)), 1f);

                    canvas.CurrentOperator = Operator.ZoomOut;
                    point = ToClient(canvas, 120, 80);
                    Click(canvas, point);
                    Assert.Equal(1f, canvas.ScaleRatio);
                    Assert.Equal(Point.Empty, Scroll(canvas));
                }
            });
        }

        [Fact]
        public void MouseWheelZoomsAboutThePointerOnlyWhenZoomWhenMouseWheelIsSet()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowWithMargin(Shapes, out canvas))
                {
                    canvas.ScaleRatio = 2f;
                    canvas.ScrollToViewPoint(new Point(150, 100));
                    Point point = ToClient(canvas, 200, 60);
                    Cursor.Position = canvas.PointToScreen(point);
                    int notch = SystemInformation.MouseWheelScrollDelta;

                    canvas.ZoomWhenMouseWheel = true;
                    Raise(canvas, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, point.X, point.Y, notch));
                    Assert.Equal(2.1f, canvas.ScaleRatio);
                    Near(point, canvas.PointViewToClient(new PointF(200, 60)), 1.5f);
                    Raise(canvas, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, point.X, point.Y, -2 * notch));
                    Assert.Equal(1.9f, canvas.ScaleRatio);
                    Near(point, canvas.PointViewToClient(new PointF(200, 60)), 1.5f);

                    // Without the setting the wheel scrolls and leaves the zoom alone.
                    canvas.ZoomWhenMouseWheel = false;
                    Point scroll = Scroll(canvas);
                    Raise(canvas, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, point.X, point.Y, -notch));
                    Assert.Equal(1.9f, canvas.ScaleRatio);
                    Assert.True(Scroll(canvas).Y > scroll.Y, "the wheel did not scroll down");
                }
            });
        }

        [Fact]
        public void ScrollToCenterAndScrollToViewPointScrollTheLoadedPage()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                // The default margin of 400 pixels: the page lies beyond the client area until
                // the view is scrolled, and the scroll area counts the margin on each side.
                using (Form form = Show(Shapes, null, out canvas))
                {
                    Assert.Equal(new Size(300 + 800, 200 + 800), canvas.AutoScrollMinSize);
                    Assert.Equal(new Point(400, 400), ToClient(canvas, 0, 0));

                    canvas.ScrollToCenter();
                    Assert.Equal(new Point((1100 - canvas.Width) / 2, (1000 - canvas.Height) / 2), Scroll(canvas));

                    canvas.ScrollToViewPoint(new Point(200, 60));
                    Near(new PointF(canvas.ClientSize.Width / 2f, canvas.ClientSize.Height / 2f), canvas.PointViewToClient(new PointF(200, 60)), 1f);

                    // A new document sets the scroll area for its own size.
                    canvas.Document.LoadXml(Sized(Shapes.Replace("width='300' height='200'", "width='500' height='400'")));
                    Assert.Equal(new Size(500 + 800, 400 + 800), canvas.AutoScrollMinSize);
                }
            });
        }

        [Fact]
        public void BringElementsIntoViewFitsThemWithAFiftyPixelBorder()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Shapes, null, out canvas))
                {
                    // The rectangle and the ellipse span 20..240 across and 20..85 down.
                    canvas.BringElementsIntoView(new SVGElement[] { ById(canvas, "a"), ById(canvas, "e") });

                    float scale = Math.Min((canvas.Width - 100) / 220f, (canvas.Height - 100) / 65f);
                    Assert.Equal((float)Math.Round(scale, 2), canvas.ScaleRatio);
                    Near(new PointF(50, 50), canvas.PointViewToClient(new PointF(20, 20)), 1f);
                    Near(new PointF(canvas.Width - 50, 50 + 65 * scale), canvas.PointViewToClient(new PointF(240, 85)), 1.5f);

                    // Nothing to show leaves the view as it is.
                    Point scroll = Scroll(canvas);
                    canvas.BringElementsIntoView(new SVGElement[0]);
                    Assert.Equal(scroll, Scroll(canvas));
                }
            });
        }

        [Fact]
        public void AutoFitWindowWhenFirstLoadingFitsThePageOnTheFirstPaint()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                int changes = 0;
                using (Form form = Show(Shapes, c =>
                {
                    c.AutoFitWindowWhenFirstLoading = true;
                    c.ScaleChanged += (sender, e) => changes++;
                }, out canvas))
                {
                    // The page less 40 pixels of padding on every side fits the client area.
                    float scale = Math.Min((canvas.ClientSize.Width - 80) / 300f, (canvas.ClientSize.Height - 80) / 200f);
                    Assert.Equal((float)Math.Round(scale, 2), canvas.ScaleRatio);
                    Assert.Equal(1, changes);
                    PointF topLeft = canvas.PointViewToClient(PointF.Empty);
                    PointF bottomRight = canvas.PointViewToClient(new PointF(300, 200));
                    Assert.InRange(topLeft.X, 0f, canvas.Width / 2f);
                    Assert.InRange(topLeft.Y, 0f, canvas.Height / 2f);
                    Assert.InRange(bottomRight.X, canvas.Width / 2f, canvas.Width);
                    Assert.InRange(bottomRight.Y, canvas.Height / 2f, canvas.Height);

                    // Later paints leave a zoom the user chose.
                    canvas.ScaleRatio = 3f;
                    canvas.Refresh();
                    Assert.Equal(3f, canvas.ScaleRatio);
                }
            });
        }

        [Fact]
        public void CanvasMarginPlacesThePageAndSetsTheScrollArea()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Shapes, null, out canvas))
                {
                    canvas.CanvasMargin = new Margin(10, 20, 30, 40);
                    Assert.Equal(new Point(10, 20), ToClient(canvas, 0, 0));
                    Assert.Equal(new Size(10 + 300 + 30, 20 + 200 + 40), canvas.AutoScrollMinSize);

                    using (Bitmap picture = Picture(canvas))
                    {
                        // The rectangle at 20,20 is drawn inside the margin.
                        Assert.Equal(Color.Red.ToArgb(), picture.GetPixel(10 + 50, 20 + 40).ToArgb());
                    }
                }
            });
        }

        [Fact]
        public void ScrollableFalseTakesTheScrollBarsAway()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Shapes, null, out canvas))
                {
                    canvas.ScrollToCenter();
                    Assert.NotEqual(Point.Empty, Scroll(canvas));

                    canvas.Scrollable = false;
                    Assert.False(canvas.Scrollable);
                    Assert.False(canvas.AutoScroll);
                    canvas.ScrollToCenter();
                    Assert.Equal(Point.Empty, Scroll(canvas));

                    canvas.Scrollable = true;
                    Assert.True(canvas.AutoScroll);
                    canvas.ScrollToCenter();
                    Assert.NotEqual(Point.Empty, Scroll(canvas));
                }
            });
        }

        [Fact]
        public void DocumentSizeSetsThePageAndContentBoundsCoversTheDrawnShapes()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowWithMargin(Shapes, out canvas))
                {
                    canvas.Grid = new Grid(false, 10, Color.LightGray, true);
                    Assert.Equal(new Size(300, 200), canvas.DocumentSize);
                    // The shapes span 20..260 across and 20..170 down (strokes aside).
                    Assert.Equal(new RectangleF(40 + 20, 40 + 20, 240, 150), canvas.ContentBounds);

                    canvas.ScaleRatio = 2f;
                    canvas.Refresh();
                    Assert.Equal(new RectangleF(40 + 40, 40 + 40, 480, 300), canvas.ContentBounds);
                    canvas.ScaleRatio = 1f;

                    Point beyondOldPage = ToClient(canvas, 350, 250);
                    using (Bitmap before = Picture(canvas))
                    {
                        Assert.NotEqual(Color.White.ToArgb(), before.GetPixel(beyondOldPage.X, beyondOldPage.Y).ToArgb());
                    }
                    canvas.DocumentSize = new Size(400, 300);
                    Assert.Equal(new Size(400, 300), canvas.DocumentSize);
                    Assert.Equal(new Size(400 + 80, 300 + 80), canvas.AutoScrollMinSize);
                    using (Bitmap after = Picture(canvas))
                    {
                        Assert.Equal(Color.White.ToArgb(), after.GetPixel(beyondOldPage.X, beyondOldPage.Y).ToArgb());
                    }
                }
            });
        }

        [Fact]
        public void GridIsDrawnWhenShownAndSnapsTheShapeToolWhenAligned()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowWithMargin(Shapes, out canvas))
                {
                    // An empty part of the page, between the shapes.
                    Point from = ToClient(canvas, 100, 80);
                    Rectangle empty = new Rectangle(from, new Size(40, 40));
                    Func<Color, bool> gridColoured = c => c.G > 150 && c.R < 100 && c.B < 100;

                    canvas.Grid = new Grid(true, 10, Color.Lime, true, GridType.Normal);
                    using (Bitmap picture = Picture(canvas))
                    {
                        Assert.True(Count(picture, empty, gridColoured) > 20, "no grid drawn");
                    }
                    canvas.Grid = new Grid(false, 10, Color.Lime, true, GridType.Normal);
                    using (Bitmap picture = Picture(canvas))
                    {
                        Assert.Equal(0, Count(picture, empty, gridColoured));
                    }

                    // The rectangle tool snaps both corners to the grid when the alignment asks
                    // for it, and follows the pointer otherwise.
                    canvas.CurrentOperator = Operator.Rectangle;
                    canvas.VisualAlignment = VisualAlignment.Grid;
                    Drag(canvas, ToClient(canvas, 103, 117), ToClient(canvas, 156, 172));
                    SVGElement rect = LastChild(canvas);
                    Assert.IsType<SVGRectElement>(rect);
                    Assert.Equal(new float[] { 100, 120, 60, 50 }, new float[] { Number(rect, "x"), Number(rect, "y"), Number(rect, "width"), Number(rect, "height") });

                    canvas.VisualAlignment = 0;
                    Drag(canvas, ToClient(canvas, 103, 117), ToClient(canvas, 156, 172));
                    rect = LastChild(canvas);
                    Assert.Equal(new float[] { 103, 117, 53, 55 }, new float[] { Number(rect, "x"), Number(rect, "y"), Number(rect, "width"), Number(rect, "height") });
                }
            });
        }

        [Fact]
        public void GuidesAreDrawnSnapTheShapeToolAndClearGuidesRemovesThem()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowWithMargin(Shapes, out canvas))
                {
                    canvas.Guide = new Guide(true, false, Color.Magenta);
                    canvas.AddGuide(120, true);
                    canvas.AddGuide(100, false);
                    Assert.Equal(new int[] { 120 }, canvas.VerticalGuides.ToArray(typeof(int)));
                    Assert.Equal(new int[] { 100 }, canvas.HorizontalGuides.ToArray(typeof(int)));

                    Func<Color, bool> guideColoured = c => c.R > 150 && c.B > 150 && c.G < 100;
                    int x = ToClient(canvas, 120, 0).X;
                    int y = ToClient(canvas, 0, 100).Y;
                    Rectangle column = new Rectangle(x, 0, 1, canvas.Height);
                    Rectangle row = new Rectangle(0, y, canvas.Width, 1);
                    using (Bitmap picture = Picture(canvas))
                    {
                        // The dashed lines cross the whole canvas, the margins too.
                        Assert.True(Count(picture, column, guideColoured) > canvas.Height / 3, "no vertical guide");
                        Assert.True(Count(picture, row, guideColoured) > canvas.Width / 3, "no horizontal guide");
                    }
                    canvas.Guide = new Guide(false, false, Color.Magenta);
                    using (Bitmap picture = Picture(canvas))
                    {
                        Assert.Equal(0, Count(picture, column, guideColoured));
                    }

                    // A corner dragged near the guides lands on them.
                    canvas.CurrentOperator = Operator.Rectangle;
                    canvas.VisualAlignment = VisualAlignment.Guide;
                    Drag(canvas, ToClient(canvas, 117, 103), ToClient(canvas, 160, 150));
                    SVGElement rect = LastChild(canvas);
                    Assert.Equal(new float[] { 120, 100 }, new float[] { Number(rect, "x"), Number(rect, "y") });

                    canvas.Guide = new Guide(true, false, Color.Magenta);
                    canvas.ClearGuides();
                    Assert.Empty(canvas.VerticalGuides);
                    Assert.Empty(canvas.HorizontalGuides);
                    using (Bitmap picture = Picture(canvas))
                    {
                        Assert.Equal(0, Count(picture, column, guideColoured));
                    }
                    Drag(canvas, ToClient(canvas, 117, 103), ToClient(canvas, 160, 150));
                    rect = LastChild(canvas);
                    Assert.Equal(new float[] { 117, 103 }, new float[] { Number(rect, "x"), Number(rect, "y") });
                }
            });
        }

        [Fact]
        public void ShowRuleDrawsRulersAlongTheTopAndLeftEdges()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowWithMargin(Shapes, out canvas))
                {
                    // At zoom 1 a long tick marks every hundred units, from the page origin on.
                    int x = ToClient(canvas, 100, 0).X;
                    int y = ToClient(canvas, 0, 100).Y;
                    Rectangle topTick = new Rectangle(x, 0, 1, canvas.RulerSize);
                    Rectangle leftTick = new Rectangle(0, y, canvas.RulerSize, 1);
                    using (Bitmap picture = Picture(canvas))
                    {
                        Assert.Equal(0, Count(picture, topTick, IsDark));
                        Assert.Equal(0, Count(picture, leftTick, IsDark));
                    }

                    canvas.ShowRule = true;
                    Assert.True(canvas.ShowRule);
                    using (Bitmap picture = Picture(canvas))
                    {
                        Assert.True(Count(picture, topTick, IsDark) >= canvas.RulerSize - 2, "no tick on the top ruler");
                        Assert.True(Count(picture, leftTick, IsDark) >= canvas.RulerSize - 2, "no tick on the left ruler");
                        // The strips are white between the ticks, over the backdrop.
                        Assert.Equal(Color.White.ToArgb(), picture.GetPixel(x + 3, 2).ToArgb());
                        Assert.Equal(Color.White.ToArgb(), picture.GetPixel(2, y + 3).ToArgb());
                    }
                }
            });
        }

        [Fact]
        public void TransformToolDragsGuidesOutOfTheRulersMovesAndRemovesThem()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowWithMargin(Shapes, out canvas))
                {
                    canvas.ShowRule = true;
                    canvas.CurrentOperator = Operator.Transform;
                    canvas.Refresh();

                    Point to = ToClient(canvas, 150, 40);
                    Drag(canvas, new Point(to.X, 8), to);
                    Assert.Equal(new int[] { 40 }, canvas.HorizontalGuides.ToArray(typeof(int)));
                    Assert.Empty(canvas.VerticalGuides);

                    to = ToClient(canvas, 250, 120);
                    Drag(canvas, new Point(8, to.Y), to);
                    Assert.Equal(new int[] { 250 }, canvas.VerticalGuides.ToArray(typeof(int)));
                    // Pulling a guide out selects nothing.
                    Assert.Equal(0, canvas.Selection.Count);

                    // A guide dragged sideways moves; one dragged off the canvas goes.
                    Point from = new Point(ToClient(canvas, 250, 0).X, ToClient(canvas, 0, 190).Y);
                    Drag(canvas, from, new Point(ToClient(canvas, 280, 0).X, from.Y));
                    Assert.Equal(new int[] { 280 }, canvas.VerticalGuides.ToArray(typeof(int)));
                    from = new Point(ToClient(canvas, 100, 0).X, ToClient(canvas, 0, 40).Y);
                    Drag(canvas, from, new Point(from.X, -30));
                    Assert.Empty(canvas.HorizontalGuides);
                    Assert.Single(canvas.VerticalGuides);
                }
            });
        }

        [Fact]
        public void HitTestingFindsDrawnElementsAndCoordinatesConvertBothWays()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowWithMargin(Grouped, out canvas))
                {
                    canvas.ScaleRatio = 1.5f;
                    canvas.Refresh();
                    SVGElement a = ById(canvas, "a");
                    SVGElement g = ById(canvas, "g");

                    // One argument: any drawn element, inside groups too. Two arguments, false:
                    // the child of the scene that holds it.
                    Assert.Same(a, canvas.GetElementAtLocation(ToClient(canvas, 50, 40)));
                    Assert.Same(ById(canvas, "e"), canvas.GetElementAtLocation(ToClient(canvas, 200, 60)));
                    Assert.Same(ById(canvas, "l"), canvas.GetElementAtLocation(ToClient(canvas, 150, 160)));
                    Assert.Null(canvas.GetElementAtLocation(ToClient(canvas, 150, 100)));
                    Assert.Same(a, canvas.GetElementAtLocation(ToClient(canvas, 50, 40), false));
                    Assert.Same(g, canvas.GetElementAtLocation(ToClient(canvas, 200, 60), false));
                    Assert.Same(g, canvas.GetElementAtLocation(ToClient(canvas, 150, 160), false));
                    Assert.Null(canvas.GetElementAtLocation(ToClient(canvas, 150, 100), false));

                    canvas.ScrollToViewPoint(new Point(250, 150));
                    PointF client = canvas.PointViewToClient(new PointF(210.5f, 130.25f));
                    Near(new PointF(40 + 210.5f * 1.5f - Scroll(canvas).X, 40 + 130.25f * 1.5f - Scroll(canvas).Y), client, 0.01f);
                    Near(new PointF(210.5f, 130.25f), canvas.PointClientToView(client), 0.01f);
                    Assert.Equal(new Point(211, 130), canvas.PointClientToView(Point.Round(client)));
                }
            });
        }

        [Fact]
        public void GetCurrentViewPositionFollowsThePointerAndTheGrid()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowWithMargin(Shapes, out canvas))
                {
                    Cursor.Position = canvas.PointToScreen(ToClient(canvas, 103, 117));
                    Assert.Equal(new Point(103, 117), canvas.GetCurrentViewPosition());

                    // With the shape tool and the grid the position is the nearest grid point.
                    canvas.CurrentOperator = Operator.Rectangle;
                    canvas.VisualAlignment = VisualAlignment.Grid;
                    Assert.Equal(new Point(100, 120), canvas.GetCurrentViewPosition());
                }
            });
        }

        [Fact]
        public void AClickWithoutMovementRaisesElementClickForTheElementUnderThePointer()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowWithMargin(Grouped, out canvas))
                {
                    canvas.CurrentOperator = Operator.Browser;
                    List<ElementClickEventArgs> seen = new List<ElementClickEventArgs>();
                    int clicks = 0;
                    canvas.ElementClick += (sender, e) => seen.Add(e);
                    canvas.Click += (sender, e) => clicks++;

                    Click(canvas, ToClient(canvas, 200, 60));
                    Assert.Single(seen);
                    Assert.Same(ById(canvas, "e"), seen[0].Element);
                    Assert.Equal(MouseClickType.SingleClick, seen[0].ClickType);
                    Assert.Equal(1, clicks);

                    // No element: only the control's Click.
                    Click(canvas, ToClient(canvas, 150, 100));
                    Assert.Single(seen);
                    Assert.Equal(2, clicks);

                    // A press that moves before the release is no click.
                    Drag(canvas, ToClient(canvas, 50, 40), ToClient(canvas, 70, 50));
                    Raise(canvas, "OnClick", EventArgs.Empty);
                    Assert.Single(seen);
                    Assert.Equal(2, clicks);

                    // A handler that clears Bubble keeps the control's Click from firing.
                    canvas.ElementClick += (sender, e) => e.Bubble = false;
                    Click(canvas, ToClient(canvas, 50, 40));
                    Assert.Equal(2, seen.Count);
                    Assert.Same(ById(canvas, "a"), seen[1].Element);
                    Assert.Equal(2, clicks);

                    Raise(canvas, "OnDoubleClick", EventArgs.Empty);
                    Assert.Equal(3, seen.Count);
                    Assert.Same(ById(canvas, "a"), seen[2].Element);
                    Assert.Equal(MouseClickType.DoubleClick, seen[2].ClickType);
                }
            });
        }

        [Fact]
        public void MousePipelineSelectsWithTheRightButtonAndSendsRulerPressesToTheTool()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowWithMargin(Shapes, out canvas))
                {
                    canvas.CurrentOperator = Operator.Transform;
                    Point point = ToClient(canvas, 200, 60);
                    Mouse(canvas, "OnMouseMove", MouseButtons.None, point);
                    Mouse(canvas, "OnMouseDown", MouseButtons.Right, point);
                    Mouse(canvas, "OnMouseUp", MouseButtons.Right, point);
                    Assert.Equal(1, canvas.Selection.Count);
                    Assert.Same(ById(canvas, "e"), canvas.Selection[0]);

                    // With the rulers shown a press on a strip reaches the tool unsnapped: the
                    // grid does not move the guide it starts.
                    canvas.ShowRule = true;
                    canvas.VisualAlignment = VisualAlignment.Grid;
                    canvas.Document.SetSelection(null);
                    Point to = ToClient(canvas, 150, 47);
                    Drag(canvas, new Point(to.X, 6), to);
                    Assert.Equal(0, canvas.Selection.Count);
                    Assert.Single(canvas.HorizontalGuides);
                }
            });
        }

        [Fact]
        public void ConnectionPointsArePaintedThroughPaintConnectablePoint()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowWithMargin(Shapes, out canvas))
                {
                    canvas.Grid = new Grid(false, 10, Color.LightGray, true);
                    List<EldaLix.SVG.Paint.PaintConnectablePointEventArgs> seen = new List<EldaLix.SVG.Paint.PaintConnectablePointEventArgs>();
                    canvas.PaintConnectablePoint += (sender, e) =>
                    {
                        EldaLix.SVG.Paint.PaintConnectablePointEventArgs args = (EldaLix.SVG.Paint.PaintConnectablePointEventArgs)e;
                        seen.Add(args);
                        if (args.Element.GetAttribute("id") == "e")
                        {
                            args.Graphics.FillRectangle(Brushes.Orange, args.Point.X - 3, args.Point.Y - 3, 7, 7);
                            args.Handled = true;
                        }
                    };

                    // Other tools draw no connection points.
                    canvas.CurrentOperator = Operator.Transform;
                    canvas.Refresh();
                    Assert.Empty(seen);

                    canvas.CurrentOperator = Operator.Connection;
                    Assert.True(canvas.ShowConnectablePoint);
                    Bitmap picture = Picture(canvas);
                    using (picture)
                    {
                        SVGTransformableElement ellipse = (SVGTransformableElement)ById(canvas, "e");
                        List<PointF> points = new List<PointF>();
                        foreach (EldaLix.SVG.Paint.PaintConnectablePointEventArgs args in seen)
                        {
                            if (args.Element == ellipse)
                            {
                                points.Add(args.Point);
                            }
                        }
                        Assert.NotEmpty(points);
                        Assert.Contains(seen, args => args.Element == ById(canvas, "a"));
                        // Each point lies on the ellipse's box in the client, and is drawn by
                        // the handler.
                        RectangleF box = RectangleF.FromLTRB(ToClient(canvas, 160, 35).X, ToClient(canvas, 160, 35).Y, ToClient(canvas, 240, 85).X, ToClient(canvas, 240, 85).Y);
                        box.Inflate(1, 1);
                        foreach (PointF point in points)
                        {
                            Assert.True(box.Contains(point), point + " lies off the ellipse");
                            Assert.Equal(Color.Orange.ToArgb(), picture.GetPixel((int)Math.Round(point.X), (int)Math.Round(point.Y)).ToArgb());
                        }
                    }

                    seen.Clear();
                    canvas.ShowConnectablePoint = false;
                    canvas.Refresh();
                    Assert.Empty(seen);
                }
            });
        }

        [Fact]
        public void GridSnapsShapesLeftOfAndAboveThePageToTheNearestLine()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowWithMargin(Shapes, out canvas))
                {
                    canvas.Grid = new Grid(false, 10, Color.LightGray, true);
                    canvas.CurrentOperator = Operator.Rectangle;
                    canvas.VisualAlignment = VisualAlignment.Grid;
                    Drag(canvas, ToClient(canvas, -7, -33), ToClient(canvas, 48, 88));
                    SVGElement rect = LastChild(canvas);
                    Assert.Equal(new float[] { -10, -30, 60, 120 }, new float[] { Number(rect, "x"), Number(rect, "y"), Number(rect, "width"), Number(rect, "height") });
                }
            });
        }

        [Fact]
        public void GridSnapsTheAxisAGuideDidNotTake()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowWithMargin(Shapes, out canvas))
                {
                    canvas.Grid = new Grid(false, 10, Color.LightGray, true);
                    canvas.AddGuide(103, true);
                    canvas.CurrentOperator = Operator.Rectangle;
                    canvas.VisualAlignment = VisualAlignment.Grid | VisualAlignment.Guide;
                    Drag(canvas, ToClient(canvas, 101, 57), ToClient(canvas, 148, 88));
                    SVGElement rect = LastChild(canvas);
                    Assert.Equal(new float[] { 103, 60 }, new float[] { Number(rect, "x"), Number(rect, "y") });
                }
            });
        }

        [Fact]
        public void AStrokeWidthOfOneOrLessIsWrittenOnNewShapes()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowWithMargin(Shapes, out canvas))
                {
                    canvas.Stroke.Width = 0.5f;
                    canvas.CurrentOperator = Operator.Rectangle;
                    Drag(canvas, ToClient(canvas, 100, 80), ToClient(canvas, 140, 120));
                    Assert.Equal(0.5f, Number(LastChild(canvas), GetLiteral(1596)));
                }
            });
        }

        [Fact]
        public void APressWithAFewPixelsOfJitterMakesNoConnector()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowWithMargin(Shapes, out canvas))
                {
                    canvas.CurrentOperator = Operator.Connection;
                    int before = canvas.Document.RootElement.ChildElements.Count;
                    Point from = ToClient(canvas, 120, 100);
                    Drag(canvas, from, new Point(from.X + 3, from.Y));
                    Assert.Equal(before, canvas.Document.RootElement.ChildElements.Count);
                }
            });
        }

        [Fact]
        public void ElementAlignmentSnapsFromBothSides()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowWithMargin(Shapes.Replace("<ellipse", "<rect id='b' x='120' y='60' width='30' height='60'/><ellipse"), out canvas))
                {
                    canvas.CurrentOperator = Operator.Transform;
                    canvas.VisualAlignment = VisualAlignment.Element;
                    // b's left edge 3 units right of a's, its centre 3 units below a's: both
                    // snap onto a's.
                    Drag(canvas, ToClient(canvas, 135, 90), ToClient(canvas, 38, 43));
                    string[] matrix = ById(canvas, "b").GetAttribute(GetLiteral(1522)).Replace(GetLiteral(762), "").Split(new string[] { GetLiteral(72) }, StringSplitOptions.None);
                    Assert.Equal(new string[] { "-100", "-50" }, new string[] { matrix[4], matrix[5] });
                }
            });
        }

        [Fact]
        public void ADroppedSymbolLandsWhereItsPreviewStood()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowWithMargin(Shapes, out canvas))
                {
                    canvas.VisualAlignment = VisualAlignment.Element;
                    EldaLix.SVG.Document.SVGDocument source = new EldaLix.SVG.Document.SVGDocument();
                    source.LoadXml("<svg xmlns='http://www.w3.org/2000/svg'><symbol id='s'><rect width='40' height='40'/></symbol></svg>");
                    DataObject data = new DataObject(DragDropObject.DataFormat, source.SelectSingleNode("//*[@id='s']"));
                    Func<float, float, DragEventArgs> at = (x, y) =>
                    {
                        Point screen = canvas.PointToScreen(ToClient(canvas, x, y));
                        return new DragEventArgs(data, 0, screen.X, screen.Y, DragDropEffects.Copy, DragDropEffects.None);
                    };
                    Raise(canvas, "OnDragEnter", at(120, 120));
                    // The preview of the entering drag stands centred on the pointer.
                    using (Bitmap picture = Picture(canvas))
                    {
                        Assert.True(Count(picture, new Rectangle(ToClient(canvas, 95, 95), new Size(50, 50)), c => c.B > 200 && c.G > 100 && c.R < 100) > 100, "no preview at the pointer");
                    }
                    // A drag-over that snaps the symbol's left edge 3 units onto a's, then one
                    // with no snap: the drop lands centred on the pointer.
                    Raise(canvas, "OnDragOver", at(37, 120));
                    Raise(canvas, "OnDragOver", at(120, 120));
                    Raise(canvas, "OnDragDrop", at(120, 120));
                    Assert.Equal("translate(100 100)", LastChild(canvas).GetAttribute("transform"));
                }
            });
        }
    }
}
