using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using EldaLix.Forms;
using EldaLix.SVG;
using EldaLix.SVG.Document;
using EldaLix.SVG.Interface.Paths;
using EldaLix.SVG.Paths;
using Xunit;

using static EldaLix.Tests.Canvas;
using static EldaLix.Tests.Licence;
using static Resources2.StringTable;

namespace EldaLix.Tests
{
    /// <summary>
    /// Path data: the d parser, the segments writing it back, the outline drawn from it and the
    /// path element that holds it; and the node, path and polygon tools that edit them.
    /// </summary>
    [Collection("Licence")]
    public class PathTests
    {
        private static SVGDocument Load(string content)
        {
            SVGDocument document = new SVGDocument();
            document.LoadXml("<svg xmlns='http://www.w3.org/2000/svg'>" + content + "</svg>");
            return document;
        }

        private static RectangleF BBox(SVGDocument document, string id)
        {
            return ((SVGTransformableElement)document.GetElementById(id)).GetBBox().GDIRect;
        }

        private static void Near(PointF expected, PointF actual, double tolerance)
        {
            Assert.True(Math.Abs(expected.X - actual.X) < tolerance && Math.Abs(expected.Y - actual.Y) < tolerance, "expected " + expected + ", got " + actual);
        }

        private static void Near(RectangleF expected, RectangleF actual)
        {
            Near(expected.Location, actual.Location, 0.05);
            Near(new PointF(expected.Right, expected.Bottom), new PointF(actual.Right, actual.Bottom), 0.05);
        }

        private static void SameOutline(SVGPathSegList expected, SVGPathSegList actual)
        {
            using (GraphicsPath a = expected.GetGDIPath())
            using (GraphicsPath b = actual.GetGDIPath())
            {
                Assert.Equal(a.PathTypes, b.PathTypes);
                for (int i = 0; i < a.PointCount; i++)
                {
                    Near(a.PathPoints[i], b.PathPoints[i], 1e-3);
                }
            }
        }

        [Fact]
        public void EveryCommandLetterIsReadAndWrittenBack()
        {
            // h and q write their letter from the hidden string table; the next test draws them.
            const string Compact = "M10,20L30,40l5,5H50V60v-5C60,70,80,90,100,110c1 2 3 4 5 6S120,130,140,150s1,2,3,4"
                + "Q160,170,180,190T200,210t5,5A25,25,0,0,1,250,260a10,20,30,1,0,5,5Zm1,1z";
            const string Written = "M10 20 L30 40 l5 5 H50 V60 v-5 C60 70 80 90 100 110 c1,2,3,4,5,6 S120 130 140 150 s1 2 3 4"
                + " Q160 170 180 190 T200 210 t5 5 A25 25 0 0 1 250 260 a10 20 30 1 0 5 5 z m1 1 z";

            SVGPathSegList list = new SVGPathSegList(Compact);
            Assert.Equal(18, list.NumberOfItems);
            Assert.Equal(Written, list.PathString);
            Assert.Equal(Written, new SVGPathSegList(Written).PathString);
        }

        [Fact]
        public void RelativeCommandsDrawAsTheirAbsoluteTwins()
        {
            SVGPathSegList relative = new SVGPathSegList("m10 20 l20 20 h15 v-5 c1 2 3 4 5 6 s1 2 3 4 q3 3 6 0 t6 0 a5 5 0 0 1 10 0 z");
            SVGPathSegList absolute = new SVGPathSegList("M10 20 L30 40 H45 V35 C46 37 48 39 50 41 S51 43 53 45 Q56 48 59 45 T65 45 A5 5 0 0 1 75 45 Z");
            SameOutline(absolute, relative);

            // The smooth curves mirror the control before them: s through (50,41), t through (59,45).
            SVGPathSegList normal = (SVGPathSegList)relative.NormalSVGPathSegList;
            SVGPathSegCurve s = (SVGPathSegCurve)normal.GetItem(5);
            SVGPathSegCurve t = (SVGPathSegCurve)normal.GetItem(7);
            Near(new PointF(52, 43), new PointF(s.X1, s.Y1), 1e-3);
            Near(new PointF(61, 43), new PointF(t.X1, t.Y1), 1e-3);
            Near(new PointF(63, 43), new PointF(t.X2, t.Y2), 1e-3);

            // The absolute form, written and read again, draws the same.
            SameOutline(relative, new SVGPathSegList(normal.PathString));
        }

        [Fact]
        public void ArcBoundsFollowTheEllipse()
        {
            SVGDocument document = Load("<path id='half' d='M0 0 A50 50 0 0 1 100 0'/>"
                + "<path id='turned' d='M0 -100 A100 50 90 1 0 0 100 A100 50 90 1 0 0 -100'/>");

            Near(new RectangleF(0, -50, 100, 50), BBox(document, "half"));
            Near(new RectangleF(-50, -100, 100, 200), BBox(document, "turned"));
        }

        [Fact]
        public void MalformedDataKeepsTheSegmentsBeforeTheError()
        {
            Assert.Equal("M10 10 L20 20", new SVGPathSegList("M10 10 L20 20 L30").PathString);

            SVGDocument document = Load("<path id='p' d='M10 10 L20 20 X 5 5'/>");
            Near(new RectangleF(10, 10, 10, 10), BBox(document, "p"));
        }

        [Fact]
        public void PathElementFollowsAChangeOfD()
        {
            SVGDocument document = Load("<path id='p' d='M0 0 L10 10'/>");
            SVGPathElement path = (SVGPathElement)document.GetElementById("p");
            Near(new RectangleF(0, 0, 10, 10), path.GPath.GetBounds());

            path.SetAttribute("d", "M0 0 L50 20 L0 20");
            Assert.Equal(3, path.PathSegList.NumberOfItems);
            Near(new RectangleF(0, 0, 50, 20), path.GetBBox().GDIRect);
        }

        /// <summary>
        /// A shown canvas with its only element selected under <paramref name="tool"/>, after a
        /// repaint has shown the element's handles.
        /// </summary>
        private static Form ShowTool(string content, Operator tool, out VectorControl canvas)
        {
            return ShowWithTool("<svg xmlns='http://www.w3.org/2000/svg' width='400' height='400'>" + content + "</svg>", tool, out canvas);
        }

        [Fact]
        public void NodeToolDragsTheSideOfAPolygonPointAtTheOrigin()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowTool("<polygon id='p' points='0,0 160,80 80,160'/>", Operator.NodeEdit, out canvas))
                {
                    Drag(canvas, ToClient(canvas, 80, 40), ToClient(canvas, 80, 60));
                    Assert.Equal("0,20 160,100 80,160", ById(canvas, "p").GetAttribute(GetLiteral(2896)));
                }
            });
        }

        [Fact]
        public void NodeToolMovesOnlyTheDraggedPointNotOneHoveredBefore()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowTool("<polygon id='p' points='60,220 200,220 130,330'/>", Operator.NodeEdit, out canvas))
                {
                    Mouse(canvas, "OnMouseMove", MouseButtons.None, ToClient(canvas, 60, 220));
                    canvas.Refresh();
                    Mouse(canvas, "OnMouseMove", MouseButtons.None, ToClient(canvas, 200, 220));
                    canvas.Refresh();
                    Drag(canvas, ToClient(canvas, 200, 220), ToClient(canvas, 220, 240));
                    Assert.Equal("60,220 220,240 130,330", ById(canvas, "p").GetAttribute(GetLiteral(2896)));
                }
            });
        }

        [Fact]
        public void NodeToolDrawsTheHandlesOfACircleAtTheDraggedCentre()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowTool("<circle cx='100' cy='100' r='40' fill='none' stroke='black'/>", Operator.NodeEdit, out canvas))
                using (Bitmap bitmap = new Bitmap(canvas.Width, canvas.Height))
                {
                    Mouse(canvas, "OnMouseMove", MouseButtons.None, ToClient(canvas, 100, 100));
                    Mouse(canvas, "OnMouseDown", MouseButtons.Left, ToClient(canvas, 100, 100));
                    Mouse(canvas, "OnMouseMove", MouseButtons.Left, ToClient(canvas, 160, 100));
                    canvas.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
                    // A corner of the radius handle above the centre: gone from the old centre,
                    // drawn above the new one.
                    Point old = ToClient(canvas, 98, 58);
                    Point moved = ToClient(canvas, 158, 58);
                    Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(old.X, old.Y).ToArgb());
                    Assert.NotEqual(Color.White.ToArgb(), bitmap.GetPixel(moved.X, moved.Y).ToArgb());
                }
            });
        }

        [Fact]
        public void PathToolDeletesTheStartNodeOfAClosedPath()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowTool("<path id='p' d='M 60 60 L 160 60 L 160 140 Z'/>", Operator.Path, out canvas))
                {
                    Click(canvas, ToClient(canvas, 60, 60));
                    Assert.Equal("M160 60 L160 140 z", ById(canvas, "p").GetAttribute(GetLiteral(2912)));
                }
            });
        }

        [Fact]
        public void DeleteKeyRemovesTheStartNodeOfAnOpenPath()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowTool("<path id='p' d='M 260 220 L 360 220 L 360 300'/>", Operator.NodeEdit, out canvas))
                {
                    // The click is on the start node but off the line through it.
                    Click(canvas, ToClient(canvas, 258, 218));
                    Key(canvas, Keys.Delete);
                    Assert.Equal("M360 220 L360 300", ById(canvas, "p").GetAttribute(GetLiteral(2912)));
                }
            });
        }

        [Fact]
        public void NodesWinOverTheSegmentsThroughThem()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                const string Path = "<path id='p' d='M 260 320 L 360 320 L 360 370'/>";
                using (Form form = ShowTool(Path, Operator.Path, out canvas))
                {
                    Click(canvas, ToClient(canvas, 360, 320));
                    Assert.Equal("M260 320 L360 370", ById(canvas, "p").GetAttribute(GetLiteral(2912)));
                }
                using (Form form = ShowTool(Path, Operator.NodeEdit, out canvas))
                {
                    Drag(canvas, ToClient(canvas, 260, 320), ToClient(canvas, 240, 300));
                    Assert.Equal("M240 300 L360 320 L360 370", ById(canvas, "p").GetAttribute(GetLiteral(2912)));
                }
            });
        }

        [Fact]
        public void NodeToolTakesAReleaseOnePixelAwayDiagonallyAsAClick()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = ShowTool("<path id='p' d='M 40 40 L 140 40 L 90 120'/>", Operator.NodeEdit, out canvas))
                {
                    // The press is near the node (140,40), off the lines through it, so the drag
                    // starts at the node itself.
                    Point press = ToClient(canvas, 142, 38);
                    Mouse(canvas, "OnMouseMove", MouseButtons.None, press);
                    Mouse(canvas, "OnMouseDown", MouseButtons.Left, press);
                    Mouse(canvas, "OnMouseUp", MouseButtons.Left, ToClient(canvas, 141, 41));
                    Assert.Equal("M40 40 L140 40 L90 120", ById(canvas, "p").GetAttribute(GetLiteral(2912)));
                }
            });
        }
    }
}
