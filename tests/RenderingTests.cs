using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EldaLix.Forms;
using EldaLix.SVG;
using EldaLix.SVG.Document;
using EldaLix.SVG.Text;
using Rendering;
using SvgTextEditing;
using SvgTextRendering;
using Xunit;

using static EldaLix.Tests.Licence;

namespace EldaLix.Tests
{
    /// <summary>
    /// Drawing a document: shapes, strokes, fills, inherited styles, transforms, clip paths,
    /// dashes, images and use elements, rendered through the document's own render call and
    /// through the canvas, checked at a few pixels. Every shape names its fill and stroke, since
    /// the default paints are decided by the hidden string table.
    /// </summary>
    [Collection("Licence")]
    public class RenderingTests
    {
        private static readonly int Red = Color.FromArgb(255, 255, 0, 0).ToArgb();
        private static readonly int Green = Color.FromArgb(255, 0, 255, 0).ToArgb();
        private static readonly int Blue = Color.FromArgb(255, 0, 0, 255).ToArgb();
        private static readonly int White = Color.White.ToArgb();

        private static Bitmap Render(string content, int width, int height)
        {
            string svg = "<svg xmlns='http://www.w3.org/2000/svg' xmlns:xlink='http://www.w3.org/1999/xlink' width='"
                + width + "' height='" + height + "'>" + content + "</svg>";
            SVGDocument document = new SVGDocument();
            document.LoadXml(svg);
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                document.RenderToGraphics(graphics);
            }
            return bitmap;
        }

        private static int At(Bitmap bitmap, int x, int y)
        {
            return bitmap.GetPixel(x, y).ToArgb();
        }

        [Fact]
        public void FillsAndStrokesArePainted()
        {
            string content = "<rect x='10' y='10' width='50' height='40' fill='#ff0000' stroke='none'/>"
                + "<circle cx='130' cy='50' r='30' fill='#0000ff' stroke='#00ff00' stroke-width='6'/>";
            using (Bitmap bitmap = Render(content, 200, 100))
            {
                Assert.Equal(Red, At(bitmap, 30, 30));
                Assert.Equal(Blue, At(bitmap, 130, 50));
                Assert.Equal(Green, At(bitmap, 130, 18));
                Assert.Equal(White, At(bitmap, 5, 95));
                Assert.Equal(White, At(bitmap, 80, 30));
            }
        }

        [Fact]
        public void GroupStyleIsInheritedAndOwnStyleWins()
        {
            string content = "<g fill='#00ff00' stroke='none'>"
                + "<rect x='10' y='10' width='30' height='30'/>"
                + "<rect x='60' y='10' width='30' height='30' fill='#ff0000'/>"
                + "<g><rect x='110' y='10' width='30' height='30'/></g>"
                + "</g>";
            using (Bitmap bitmap = Render(content, 160, 60))
            {
                Assert.Equal(Green, At(bitmap, 25, 25));
                Assert.Equal(Red, At(bitmap, 75, 25));
                Assert.Equal(Green, At(bitmap, 125, 25));
            }
        }

        [Fact]
        public void TransformsMoveTheShapes()
        {
            string content = "<g transform='translate(100,0)'>"
                + "<rect x='0' y='10' width='20' height='20' fill='#0000ff' stroke='none'/></g>"
                + "<rect x='0' y='0' width='20' height='20' fill='#ff0000' stroke='none' transform='scale(2)'/>";
            using (Bitmap bitmap = Render(content, 160, 60))
            {
                Assert.Equal(Blue, At(bitmap, 110, 20));
                Assert.Equal(White, At(bitmap, 10, 50));
                Assert.Equal(Red, At(bitmap, 35, 35));
            }
        }

        [Fact]
        public void ClipPathLimitsTheShape()
        {
            string content = "<defs><clipPath id='c'><circle cx='50' cy='50' r='20'/></clipPath></defs>"
                + "<rect x='10' y='10' width='80' height='80' fill='#ff0000' stroke='none' clip-path='url(#c)'/>";
            using (Bitmap bitmap = Render(content, 100, 100))
            {
                Assert.Equal(Red, At(bitmap, 50, 50));
                Assert.Equal(White, At(bitmap, 15, 15));
                Assert.Equal(White, At(bitmap, 85, 50));
            }
        }

        [Fact]
        public void DashesLeaveGaps()
        {
            string content = "<line x1='20' y1='20' x2='180' y2='20' fill='none' stroke='#0000ff' stroke-width='4' stroke-dasharray='10,5'/>";
            using (Bitmap bitmap = Render(content, 200, 40))
            {
                Assert.Equal(Blue, At(bitmap, 25, 20));
                Assert.Equal(White, At(bitmap, 32, 20));
                Assert.Equal(Blue, At(bitmap, 40, 20));
            }
        }

        [Fact]
        public void UseDrawsTheNamedElementAtItsOffset()
        {
            string content = "<defs><rect id='r' x='0' y='0' width='20' height='20' fill='#00ff00' stroke='none'/></defs>"
                + "<use xlink:href='#r' x='50' y='10'/>";
            using (Bitmap bitmap = Render(content, 100, 50))
            {
                Assert.Equal(Green, At(bitmap, 60, 20));
                Assert.Equal(White, At(bitmap, 10, 10));
            }
        }

        [Fact]
        public void CanvasDrawsASymbolWhereAUseNamesItFittedToTheUseSize()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Canvas.Show("<svg xmlns='http://www.w3.org/2000/svg' xmlns:xlink='http://www.w3.org/1999/xlink' width='200' height='100'>"
                    + "<defs><symbol id='s' viewBox='0 0 10 10'><rect width='10' height='10' fill='#00ff00' stroke='none'/></symbol></defs>"
                    + "<use xlink:href='#s' x='50' y='20' width='40' height='40'/></svg>", c => c.CanvasMargin = new Margin(0, 0, 0, 0), out canvas))
                using (Bitmap bitmap = new Bitmap(canvas.Width, canvas.Height))
                {
                    canvas.DrawToBitmap(bitmap, new Rectangle(0, 0, canvas.Width, canvas.Height));
                    Point inside = Canvas.ToClient(canvas, 85, 55);
                    Point outside = Canvas.ToClient(canvas, 45, 55);
                    Assert.Equal(Green, At(bitmap, inside.X, inside.Y));
                    Assert.NotEqual(Green, At(bitmap, outside.X, outside.Y));
                }
            });
        }

        [Fact]
        public void ImageIsDrawnIntoItsRectangle()
        {
            string path = Path.Combine(Path.GetTempPath(), "eldalix-rendering-" + Guid.NewGuid().ToString("N") + ".png");
            try
            {
                using (Bitmap image = new Bitmap(8, 8))
                {
                    using (Graphics graphics = Graphics.FromImage(image))
                    {
                        graphics.Clear(Color.Blue);
                    }
                    image.Save(path, ImageFormat.Png);
                }
                string content = "<image x='20' y='20' width='40' height='40' fill='none' stroke='none' xlink:href='" + path + "'/>";
                using (Bitmap bitmap = Render(content, 100, 100))
                {
                    Assert.Equal(Blue, At(bitmap, 40, 40));
                    Assert.Equal(White, At(bitmap, 80, 80));
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        private static int CountPixels(Bitmap bitmap, Rectangle area, int colour)
        {
            int count = 0;
            for (int x = area.Left; x < area.Right; x++)
            {
                for (int y = area.Top; y < area.Bottom; y++)
                {
                    if (At(bitmap, x, y) == colour)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        [Fact]
        public void TextIsDrawnInItsFillAndASpanInItsOwn()
        {
            string content = "<text x='10' y='30' font-size='20' fill='#0000ff' stroke='none'>Text "
                + "<tspan fill='#ff0000'>span</tspan></text>";
            using (Bitmap bitmap = Render(content, 200, 50))
            {
                Assert.True(CountPixels(bitmap, new Rectangle(10, 10, 40, 25), Blue) > 10);
                Assert.True(CountPixels(bitmap, new Rectangle(0, 0, 200, 50), Red) > 10);
                Assert.Equal(0, CountPixels(bitmap, new Rectangle(0, 35, 200, 15), Blue));
            }
        }

        [Fact]
        public void TextBlockDrawsItsTextInItsTextColourInsideItsShape()
        {
            // The text colour of a text block is the attribute the canvas writes it under.
            Type table = typeof(VectorControl).Assembly.GetType("Resources2.StringTable", true);
            string textColour = (string)table.GetMethod("GetLiteral", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public).Invoke(null, new object[] { 2072 });
            string content = "<rect x='10' y='10' width='120' height='40' fill='#00ff00' stroke='none'>"
                + "<textblock x='0' y='0' width='120' height='40' fill='none' stroke='none' " + textColour + "='#0000ff'>Block</textblock></rect>";
            using (Bitmap bitmap = Render(content, 140, 60))
            {
                Assert.Equal(Green, At(bitmap, 15, 15));
                Assert.True(CountPixels(bitmap, new Rectangle(10, 10, 120, 40), Blue) > 10);
            }
        }

        [Fact]
        public void SecondRenderShowsTheSameAndAChangedFillShowsTheNewColour()
        {
            SVGDocument document = new SVGDocument();
            document.LoadXml("<svg xmlns='http://www.w3.org/2000/svg' width='100' height='50'>"
                + "<rect id='r' x='10' y='10' width='30' height='30' fill='#ff0000' stroke='#0000ff' stroke-width='4'/></svg>");
            using (Bitmap first = new Bitmap(100, 50))
            using (Bitmap second = new Bitmap(100, 50))
            using (Bitmap third = new Bitmap(100, 50))
            {
                foreach (Bitmap bitmap in new Bitmap[] { first, second })
                {
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.Clear(Color.White);
                        document.RenderToGraphics(graphics);
                    }
                }
                Assert.Equal(Red, At(first, 25, 25));
                Assert.Equal(Red, At(second, 25, 25));
                Assert.Equal(Blue, At(second, 10, 25));

                ((System.Xml.XmlElement)document.DocumentElement.FirstChild).SetAttribute("fill", "#00ff00");
                using (Graphics graphics = Graphics.FromImage(third))
                {
                    graphics.Clear(Color.White);
                    document.RenderToGraphics(graphics);
                }
                Assert.Equal(Green, At(third, 25, 25));
            }
        }

        [Fact]
        public void TextLeftOutOfAPassByTheStyleInForceIsDrawnOnTheNextPass()
        {
            // The text takes its whole style from its group, so the load marks nothing of it as
            // changed.
            SVGDocument document = new SVGDocument();
            document.LoadXml("<svg xmlns='http://www.w3.org/2000/svg' width='200' height='100'>"
                + "<g fill='#0000ff' stroke='none' font-size='30' transform='translate(10,40)'><text>HHH</text></g>"
                + "<rect id='r' x='150' y='60' width='20' height='20' fill='#00ff00' stroke='none'/></svg>");
            SVGTextElement text = (SVGTextElement)document.GetElementsByTagName("text")[0];
            // A pass over the text's corner with the style of the rectangle, which lies outside
            // that corner, in force draws nothing of the text.
            using (Bitmap bitmap = new Bitmap(200, 100))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (RenderContext context = document.CreateRenderContext())
            {
                context.RenderingArea.MakeInfinite();
                context.RenderingArea.Intersect(new Rectangle(0, 0, 100, 50));
                context.PushStyle((SVGStyleable)document.GetElementById("r"));
                text.SVGRenderer.Render(graphics, context);
            }
            using (Bitmap bitmap = new Bitmap(200, 100))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    document.RenderToGraphics(graphics);
                }
                Assert.True(CountPixels(bitmap, new Rectangle(0, 0, 200, 100), Blue) > 10);
            }
        }

        [Fact]
        public void TextPathTakesTheFontSizeOfEachSpan()
        {
            SVGDocument document = new SVGDocument();
            document.LoadXml("<svg xmlns='http://www.w3.org/2000/svg' width='200' height='100'>"
                + "<text x='10' y='60' font-size='10' fill='#0000ff' stroke='none'>a<tspan font-size='40'>B</tspan></text></svg>");
            SVGTextElement text = (SVGTextElement)document.GetElementsByTagName("text")[0];
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (GraphicsPath path = new GraphicsPath())
            {
                ((SvgTextContentRenderer)text.SVGRenderer).BuildTextPath(graphics, path);
                Assert.True(path.GetBounds().Height > 20);
            }
        }

        [Fact]
        public void ChunkAtAPositionIsTheRunHoldingItWithThePositionInsideIt()
        {
            SVGDocument document = new SVGDocument();
            document.LoadXml("<svg xmlns='http://www.w3.org/2000/svg' width='200' height='100'>"
                + "<text x='10' y='60' font-size='20' fill='#0000ff' stroke='none'>ab<tspan>cd</tspan></text></svg>");
            SVGTextElement text = (SVGTextElement)document.GetElementsByTagName("text")[0];
            int position = 3;
            SvgTextLayout chunk = ((SvgTextContentRenderer)text.SVGRenderer).FindChunkAt(ref position);
            Assert.Same(text.TextChunks()[1], chunk);
            Assert.Equal(1, position);
        }

        [Fact]
        public void HiddenTextTakesItsStyleOffTheContextAgain()
        {
            // The value that hides an element is the one the hidden string table names.
            SVGDocument document = new SVGDocument();
            document.LoadXml("<svg xmlns='http://www.w3.org/2000/svg' width='200' height='100'>"
                + "<text x='10' y='60' font-size='20' fill='#0000ff' stroke='none' display='" + Resources2.StringTable.GetLiteral(7396) + "'>ab</text></svg>");
            SVGTextElement text = (SVGTextElement)document.GetElementsByTagName("text")[0];
            using (Bitmap bitmap = new Bitmap(200, 100))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (RenderContext context = document.CreateRenderContext())
            {
                string display = context.FontProperties().Display.Value;
                text.SVGRenderer.Render(graphics, context);
                Assert.Equal(display, context.FontProperties().Display.Value);
            }
        }

        [Fact]
        public void CanvasShowsTheDocument()
        {
            BehindLicence(() =>
            {
                using (Form form = new Form())
                using (VectorControl control = new VectorControl())
                {
                    form.ClientSize = new Size(300, 200);
                    control.Dock = DockStyle.Fill;
                    control.CanvasMargin = new Margin(40, 40, 40, 40);
                    form.Controls.Add(control);
                    control.Document.LoadXml("<svg xmlns='http://www.w3.org/2000/svg' width='100' height='60'>"
                        + "<rect x='0' y='0' width='100' height='60' fill='#ff0000' stroke='none'/></svg>");
                    form.Show();
                    Application.DoEvents();
                    using (Bitmap bitmap = new Bitmap(control.Width, control.Height))
                    {
                        control.DrawToBitmap(bitmap, new Rectangle(0, 0, control.Width, control.Height));
                        // The page starts at the canvas margin; its middle is red, and the
                        // backdrop around it is grey.
                        Point middle = Point.Round(control.PointViewToClient(new PointF(50f, 30f)));
                        Assert.Equal(Red, At(bitmap, middle.X, middle.Y));
                        Point outside = Point.Round(control.PointViewToClient(new PointF(150f, 100f)));
                        Assert.Equal(Color.LightGray.ToArgb(), At(bitmap, outside.X, outside.Y));
                    }
                }
            });
        }

        /// <summary>
        /// A canvas of 400 by 300 showing the content from its top left corner.
        /// </summary>
        private static Form Shown(string content, out VectorControl canvas)
        {
            return Canvas.Show("<svg xmlns='http://www.w3.org/2000/svg' width='400' height='300'>" + content + "</svg>",
                c => c.CanvasMargin = new Margin(0, 0, 0, 0), out canvas);
        }

        private static Bitmap Paint(VectorControl canvas)
        {
            Bitmap bitmap = new Bitmap(canvas.Width, canvas.Height);
            canvas.DrawToBitmap(bitmap, new Rectangle(0, 0, canvas.Width, canvas.Height));
            return bitmap;
        }

        [Fact]
        public void OpacityMakesTheFillTranslucentAsFillOpacityDoes()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Shown("<rect x='10' y='10' width='100' height='100' fill='red' opacity='0.4' stroke='blue'/>", out canvas))
                using (Bitmap bitmap = Paint(canvas))
                {
                    Point inside = Canvas.ToClient(canvas, 65, 65);
                    Color fill = bitmap.GetPixel(inside.X, inside.Y);
                    Assert.Equal(255, fill.R);
                    Assert.InRange(fill.G, 150, 156);
                    Assert.InRange(fill.B, 150, 156);
                }
            });
        }

        [Fact]
        public void StrokeOpacityOwnOrInheritedMakesTheStrokeTranslucentTimesOpacity()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Shown("<rect x='20' y='20' width='100' height='60' fill='none' stroke='blue' stroke-width='16' stroke-opacity='0.4'/>"
                    + "<rect x='180' y='20' width='100' height='60' fill='none' stroke='blue' stroke-width='16' opacity='0.5' stroke-opacity='0.5'/>"
                    + "<g stroke-opacity='0.4'><rect x='180' y='140' width='100' height='60' fill='none' stroke='blue' stroke-width='16'/></g>", out canvas))
                using (Bitmap bitmap = Paint(canvas))
                {
                    int[] expected = { 153, 191, 153 };
                    Point[] onStroke = { Canvas.ToClient(canvas, 16, 45), Canvas.ToClient(canvas, 184, 45), Canvas.ToClient(canvas, 184, 165) };
                    for (int i = 0; i < 3; i++)
                    {
                        Color stroke = bitmap.GetPixel(onStroke[i].X, onStroke[i].Y);
                        Assert.Equal(255, stroke.B);
                        Assert.InRange(stroke.R, expected[i] - 3, expected[i] + 3);
                        Assert.InRange(stroke.G, expected[i] - 3, expected[i] + 3);
                    }
                }
            });
        }

        [Fact]
        public void TextLooksTheSameOnTheFirstPaintAfterAnEditAndOnRepaints()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Shown("<text id='t' x='10' y='100' font-size='60' fill='#ff0000' stroke='#0000ff' stroke-width='8'>HHH</text>", out canvas))
                using (Bitmap repaint = Paint(canvas))
                {
                    ((System.Xml.XmlElement)Canvas.ById(canvas, "t")).SetAttribute("fill", "red");
                    using (Bitmap afterEdit = Paint(canvas))
                    {
                        Rectangle area = new Rectangle(0, 0, repaint.Width, repaint.Height);
                        Assert.True(CountPixels(repaint, area, Blue) > 100);
                        Assert.Equal(CountPixels(afterEdit, area, Red), CountPixels(repaint, area, Red));
                    }
                }
            });
        }

        [Fact]
        public void ClippedTextStaysClippedOnRepaints()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Shown("<defs><clipPath id='c'><rect x='0' y='0' width='200' height='300'/></clipPath></defs>"
                    + "<text x='10' y='100' font-size='40' fill='#0000ff' stroke='none' clip-path='url(#c)'>AAA<tspan>BBBBBBB</tspan></text>", out canvas))
                using (Bitmap bitmap = Paint(canvas))
                {
                    Point edge = Canvas.ToClient(canvas, 205, 0);
                    Assert.True(CountPixels(bitmap, new Rectangle(0, 0, edge.X, bitmap.Height), Blue) > 100);
                    Assert.Equal(0, CountPixels(bitmap, new Rectangle(edge.X, 0, bitmap.Width - edge.X, bitmap.Height), Blue));
                }
            });
        }

        /// <summary>
        /// The width of what is drawn in blue in a band of rows.
        /// </summary>
        private static int InkWidth(Bitmap bitmap, int top, int bottom)
        {
            int left = bitmap.Width, right = 0;
            for (int x = 0; x < bitmap.Width; x++)
            {
                if (CountPixels(bitmap, new Rectangle(x, top, 1, bottom - top), Blue) > 0)
                {
                    left = Math.Min(left, x);
                    right = x;
                }
            }
            return right - left;
        }

        [Fact]
        public void WordSpacingIsAddedOnlyAfterASpace()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Shown("<text x='10' y='50' font-size='30' fill='#0000ff' stroke='none'>ab cd</text>"
                    + "<text x='10' y='150' font-size='30' fill='#0000ff' stroke='none' word-spacing='30'>ab cd</text>", out canvas))
                using (Bitmap bitmap = Paint(canvas))
                {
                    int plain = InkWidth(bitmap, Canvas.ToClient(canvas, 0, 20).Y, Canvas.ToClient(canvas, 0, 60).Y);
                    int spaced = InkWidth(bitmap, Canvas.ToClient(canvas, 0, 120).Y, Canvas.ToClient(canvas, 0, 160).Y);
                    Assert.InRange(spaced - plain, 28, 32);
                }
            });
        }

        [Fact]
        public void RgbWithDecimalPercentagesGivesTheColour()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Shown("<rect x='10' y='10' width='100' height='100' fill='rgb(0%, 37.5%, 100%)' stroke='none'/>", out canvas))
                using (Bitmap bitmap = Paint(canvas))
                {
                    Point inside = Canvas.ToClient(canvas, 60, 60);
                    Assert.Equal(Color.FromArgb(0, 96, 255).ToArgb(), At(bitmap, inside.X, inside.Y));
                }
            });
        }
    }
}
