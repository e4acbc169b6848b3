using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Threading;
using EldaLix.Forms.Adorners;
using EldaLix.SVG;
using EldaLix.SVG.BasicShapes;
using EldaLix.SVG.DataType;
using EldaLix.SVG.Document;
using EldaLix.SVG.Paint;
using Xunit;

namespace EldaLix.Tests
{
    /// <summary>
    /// Attribute values as the elements read them: lengths with units and percentages, point
    /// lists, transform lists and paints, and values in error.
    /// </summary>
    public class DataTypeTests
    {
        private static SVGDocument Load(string content)
        {
            SVGDocument document = new SVGDocument();
            document.LoadXml("<svg xmlns='http://www.w3.org/2000/svg'>" + content + "</svg>");
            return document;
        }

        private static PointF Map(Matrix matrix, float x, float y)
        {
            PointF[] points = { new PointF(x, y) };
            matrix.TransformPoints(points);
            return points[0];
        }

        private static void Near(PointF expected, PointF actual)
        {
            Assert.True(Math.Abs(expected.X - actual.X) < 1e-3 && Math.Abs(expected.Y - actual.Y) < 1e-3, "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void LengthsAndPointListsAreWrittenBackAsTheyWereRead()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Attribute text keeps its decimal point under a culture that writes a comma.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                foreach (string text in new[] { "2.5cm", "50%", "-3", "0.5in" })
                {
                    SVGLength length = new SVGLength(text, null, LengthDirection.Hori);
                    Assert.Equal(text, length.ValueAsString);
                    SVGLength again = new SVGLength(length.ValueAsString, null, LengthDirection.Hori);
                    Assert.Equal(length.UnitType, again.UnitType);
                    Assert.Equal(length.Value, again.Value);
                }

                SVGDocument document = Load("<polyline id='p' points='10,20 30.5 -4,50,60'/>");
                SVGPolylineElement polyline = (SVGPolylineElement)document.GetElementById("p");
                string written = polyline.Points.ToString();
                Assert.Equal("10,20 30.5,-4 50,60", written);
                // The point editor writes the list back into the attribute.
                polyline.SetAttribute("points", written);
                Assert.Equal(new[] { new PointF(10, 20), new PointF(30.5f, -4), new PointF(50, 60) }, polyline.Points.GetGDIPoints());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void LengthsConvertToUserUnitsAndPercentagesTakeTheViewportInTheirDirection()
        {
            SVGDocument document = Load("<g><rect id='r' y='50%' height='2.54cm'/></g>");
            SVGRectElement rect = (SVGRectElement)document.GetElementById("r");

            foreach (string inch in new[] { "1in", "2.54cm", "25.4mm", "72pt", "6pc", "90px", "90" })
            {
                Assert.Equal(90f, new SVGLength(inch, rect, LengthDirection.Hori).Value, 3);
            }
            Assert.Equal(90f, rect.Height.Value, 3);

            // Without a width and height of its own, the page is 800 by 600 until the control
            // gives it its size.
            Assert.Equal(300f, rect.Y.Value, 3);
            Assert.Equal(400f, new SVGLength("50%", rect, LengthDirection.Hori).Value, 3);
            Assert.Equal(0.5f * (float)Math.Sqrt((800.0 * 800 + 600.0 * 600) / 2), new SVGLength("50%", rect, LengthDirection.Viewport).Value, 3);

            document.RootElement.SetViewportSize(new Size(200, 100));
            Assert.Equal(50f, rect.Y.Value, 3);
            Assert.Equal(100f, new SVGLength("50%", rect, LengthDirection.Hori).Value, 3);
        }

        [Fact]
        public void SeveralTransformsInOneAttributeComposeIntoOneMatrix()
        {
            SVGDocument document = Load("<rect id='r' transform='translate(100) rotate(90, 10, 10),scale( 2 3 )'/>");
            SVGTransformableElement rect = (SVGTransformableElement)document.GetElementById("r");

            using (Matrix matrix = rect.GetTransformMatrix())
            {
                // The last transform applies first: (1,1) is scaled to (2,3), turned a quarter
                // about (10,10) to (17,2) and moved to (117,2).
                Near(new PointF(117, 2), Map(matrix, 1, 1));
                Near(new PointF(110, 10), Map(matrix, 5, 10f / 3));
            }
        }

        [Fact]
        public void PaintsAreNoneAColourOrAReference()
        {
            SVGDocument document = Load("<rect id='none' fill='none'/><rect id='colour' fill='#00ff00'/><rect id='url' fill='url(#g)'/>");

            SVGPaint none = ((SVGTransformableElement)document.GetElementById("none")).GetPaintValues().GetFill();
            SVGPaint colour = ((SVGTransformableElement)document.GetElementById("colour")).GetPaintValues().GetFill();
            SVGPaint url = ((SVGTransformableElement)document.GetElementById("url")).GetPaintValues().GetFill();

            Assert.Equal(101UL, none.PaintType);
            Assert.Equal(1UL, colour.PaintType);
            Assert.Equal(Color.FromArgb(0, 255, 0).ToArgb(), colour.RgbColor.GDIColor.ToArgb());
            Assert.Equal(107UL, url.PaintType);
            Assert.Equal("#g", url.Uri);
        }

        [Fact]
        public void WrongValuesAreReadAsTheCallersExpect()
        {
            SVGDocument document = Load("<rect id='open' transform='translate(10'/><rect id='count' transform='scale(2) rotate(1,2)'/>");
            SVGTransformableElement rect = (SVGTransformableElement)document.GetElementById("open");

            // Text that is not a length counts as 0, which the document size takes as "not
            // given"; the text itself is kept for writing back.
            SVGLength word = new SVGLength("abc", rect, LengthDirection.Hori);
            Assert.Equal(LengthType.SVG_LENGTHTYPE_UNKNOWN, word.UnitType);
            Assert.Equal(0f, word.Value);
            Assert.Equal("abc", word.ValueAsString);
            Assert.Equal(0f, new SVGLength(" ", rect, LengthDirection.Vect).Value);

            // A transform list in error is left out as a whole.
            using (Matrix open = rect.GetTransformMatrix())
            using (Matrix count = ((SVGTransformableElement)document.GetElementById("count")).GetTransformMatrix())
            {
                Assert.True(open.IsIdentity);
                Assert.True(count.IsIdentity);
            }
        }
    }
}
