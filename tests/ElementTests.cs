using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using EldaLix.SVG;
using EldaLix.SVG.BasicShapes;
using EldaLix.SVG.ClipAndMask;
using EldaLix.SVG.Document;
using EldaLix.SVG.DocumentStructure;
using EldaLix.SVG.GradientsAndPatterns;
using EldaLix.SVG.Paths;
using EldaLix.SVG.Text;
using Xunit;

namespace EldaLix.Tests
{
    /// <summary>
    /// The elements a loaded document is made of: their classes, bounding boxes and matrices.
    /// </summary>
    public class ElementTests
    {
        private static SVGDocument Load(string content)
        {
            SVGDocument document = new SVGDocument();
            document.LoadXml("<svg xmlns='http://www.w3.org/2000/svg' xmlns:xlink='http://www.w3.org/1999/xlink'>" + content + "</svg>");
            return document;
        }

        private static RectangleF BBox(SVGDocument document, string id)
        {
            return ((SVGTransformableElement)document.GetElementById(id)).GetBBox().GDIRect;
        }

        private static void Near(RectangleF expected, RectangleF actual)
        {
            Assert.True(Math.Abs(expected.X - actual.X) < 0.01 && Math.Abs(expected.Y - actual.Y) < 0.01
                && Math.Abs(expected.Width - actual.Width) < 0.01 && Math.Abs(expected.Height - actual.Height) < 0.01,
                "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void EachTagIsLoadedAsItsElementClassWithItsBoundingBox()
        {
            SVGDocument document = Load(
                "<defs><linearGradient id='lg'/><symbol id='sy'/><marker id='mk'/></defs>"
                + "<rect id='rect' x='10' y='20' width='30' height='40'/>"
                + "<circle id='circle' cx='50' cy='60' r='5'/>"
                + "<ellipse id='ellipse' cx='50' cy='60' rx='20' ry='10'/>"
                + "<line id='line' x1='5' y1='50' x2='25' y2='10'/>"
                + "<polyline id='polyline' points='0,0 10,5 4,20'/>"
                + "<polygon id='polygon' points='-5,0 10,-5 4,20'/>"
                + "<path id='path' d='M10 10 H40 V30 Z'/>"
                + "<image id='image' x='1' y='2' width='3' height='4'/>"
                + "<use id='use' xlink:href='#rect' x='100' y='5'/>"
                + "<g id='g'/><text id='text'>a<tspan id='tspan'>b</tspan></text>");

            Type[] types =
            {
                typeof(SVGLinearGradientElement), typeof(SVGSymbolElement), typeof(SVGMarkerElement), typeof(SVGRectElement),
                typeof(SVGCircleElement), typeof(SVGEllipseElement), typeof(SVGLineElement), typeof(SVGPolylineElement),
                typeof(SVGPolygonElement), typeof(SVGPathElement), typeof(SVGImageElement), typeof(SVGUseElement),
                typeof(SVGGElement), typeof(SVGTextElement), typeof(SVGTSpanElement)
            };
            string[] ids = { "lg", "sy", "mk", "rect", "circle", "ellipse", "line", "polyline", "polygon", "path", "image", "use", "g", "text", "tspan" };
            for (int i = 0; i < ids.Length; i++)
            {
                Assert.IsType(types[i], document.GetElementById(ids[i]));
            }
            Assert.IsType<SVGSVGElement>(document.RootElement);

            Near(new RectangleF(10, 20, 30, 40), BBox(document, "rect"));
            Near(new RectangleF(45, 55, 10, 10), BBox(document, "circle"));
            Near(new RectangleF(30, 50, 40, 20), BBox(document, "ellipse"));
            Near(new RectangleF(5, 10, 20, 40), BBox(document, "line"));
            Near(new RectangleF(0, 0, 10, 20), BBox(document, "polyline"));
            Near(new RectangleF(-5, -5, 15, 25), BBox(document, "polygon"));
            Near(new RectangleF(10, 10, 30, 20), BBox(document, "path"));
            Near(new RectangleF(1, 2, 3, 4), BBox(document, "image"));
            Near(new RectangleF(110, 25, 30, 40), BBox(document, "use"));
            Assert.True(BBox(document, "g").IsEmpty);
        }

        [Fact]
        public void GroupOutlineMovesChildrenByTheirTransformsAndMatricesChainThroughGroups()
        {
            SVGDocument document = Load(
                "<g id='outer' transform='translate(100,50)'>"
                + "<rect x='0' y='0' width='10' height='10' transform='translate(5,5)'/>"
                + "<g id='inner' transform='scale(2)'><circle id='c' cx='20' cy='20' r='5'/></g>"
                + "</g>");

            // In the outer group's own coordinates: the rect at 5..15, the circle at 30..50.
            Near(new RectangleF(5, 5, 45, 45), BBox(document, "outer"));

            SVGTransformableElement circle = (SVGTransformableElement)document.GetElementById("c");
            using (Matrix total = circle.GetTotalMatrix())
            {
                PointF[] centre = { new PointF(20, 20) };
                total.TransformPoints(centre);
                Assert.Equal(new PointF(140, 90), centre[0]);
            }

            // A changed child transform reaches the group's outline.
            document.GetElementById("inner").SetAttribute("transform", "scale(1)");
            Near(new RectangleF(5, 5, 20, 20), BBox(document, "outer"));
        }

        [Fact]
        public void DetachedTextIsMeasuredBeforeItIsPlaced()
        {
            SVGDocument document = new SVGDocument();
            // As the demo centres a dial's captions: created, filled and measured, not yet in the tree.
            SVGTransformableElement shortText = (SVGTransformableElement)document.CreateElement("text");
            shortText.InnerText = "km/h";
            shortText.SetAttribute("font-size", "10");
            SVGTransformableElement longText = (SVGTransformableElement)document.CreateElement("text");
            longText.InnerText = "km/h km/h";
            longText.SetAttribute("font-size", "10");

            RectangleF shortBox = shortText.GetBBox().GDIRect;
            Assert.True(shortBox.Width > 0 && shortBox.Height > 0, "text box " + shortBox);
            Assert.True(longText.GetBBox().GDIRect.Width > shortBox.Width);
        }

        [Fact]
        public void MalformedGeometryGivesAnEmptyOutline()
        {
            SVGDocument document = Load("<rect id='r' x='1' y='1' width='abc' height='10'/><polyline id='p' points='1,2 x 3,4'/>");

            Assert.Equal(0, ((SVGRectElement)document.GetElementById("r")).GPath.PointCount);
            Assert.True(BBox(document, "r").IsEmpty);
            Assert.True(BBox(document, "p").IsEmpty);
        }

        [Fact]
        public void EachNewTextOfALayoutIsSplitIntoItsLines()
        {
            SVGDocument document = Load("<rect id='r' width='10' height='10'/>");
            Elements.TextLayout layout = new Elements.TextLayout((SVGTransformableElement)document.GetElementById("r"));

            layout.Text = "ab\ncd";
            layout.Text = "x\ny\nz";

            Assert.Equal(2, layout.GetLineIndex(4));
            Assert.Equal(4, layout.GetLine(4).Start);
        }
    }
}
