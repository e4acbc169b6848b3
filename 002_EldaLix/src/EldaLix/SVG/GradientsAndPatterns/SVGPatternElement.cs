using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Xml;
using EldaLix.SVG.DataType;
using EldaLix.SVG.Document;
using EldaLix.SVG.Paint;
using Rendering;

namespace EldaLix.SVG.GradientsAndPatterns
{
    /// <summary>
    /// The pattern element: a tile of drawn elements repeated over the painted shape.
    /// </summary>
    public class SVGPatternElement : SVGPaintTransformElement
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "pattern";

        /// <summary>
        /// The largest tile side in pixels that a pattern is drawn at; larger tiles are drawn
        /// smaller and stretched.
        /// </summary>
        private const int MaxTileSize = 2048;

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        public SVGPatternElement(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        protected override string TransformAttributeName
        {
            get { return "patternTransform"; }
        }

        /// <summary>
        /// A texture brush of the tile. The tile rectangle (x, y, width, height, in the units of
        /// patternUnits) is drawn into a bitmap at the size it has on the device, with the
        /// pattern's children placed by patternContentUnits and the viewBox; the brush repeats the
        /// bitmap from the tile's corner and applies the opacity. A tile without area, or a
        /// pattern without children to draw, paints nothing.
        /// </summary>
        public override Brush GetBrush(SVGTransformableElement element, Rectangle bounds, float opacity)
        {
            SVGPaintTransformElement content = GetContentServer();
            if (content == null)
            {
                return null;
            }
            bool boundingBox = UsesBoundingBoxUnits("patternUnits", true);
            bool contentBoundingBox = UsesBoundingBoxUnits("patternContentUnits", false);
            RectangleF box = element != null ? element.GetBBox().GDIRect : RectangleF.Empty;
            float x = ReadCoordinate("x", "0", boundingBox, LengthDirection.Hori);
            float y = ReadCoordinate("y", "0", boundingBox, LengthDirection.Vect);
            float width = ReadCoordinate("width", "0", boundingBox, LengthDirection.Hori);
            float height = ReadCoordinate("height", "0", boundingBox, LengthDirection.Vect);
            if (boundingBox)
            {
                x = box.X + x * box.Width;
                y = box.Y + y * box.Height;
                width *= box.Width;
                height *= box.Height;
            }
            if (width <= 0f || height <= 0f)
            {
                return null;
            }
            // The tile is placed in the element's coordinates, so only the paint transform and
            // the element's matrices lead on to the device.
            using (Matrix toDevice = GetPaintToDevice(element, bounds, false))
            {
                PointF[] edges = new PointF[] { new PointF(0f, 0f), new PointF(width, 0f), new PointF(0f, height) };
                toDevice.TransformVectors(edges);
                int pixelWidth = (int)Math.Ceiling(Math.Sqrt(edges[1].X * edges[1].X + edges[1].Y * edges[1].Y));
                int pixelHeight = (int)Math.Ceiling(Math.Sqrt(edges[2].X * edges[2].X + edges[2].Y * edges[2].Y));
                pixelWidth = Math.Max(1, Math.Min(MaxTileSize, pixelWidth));
                pixelHeight = Math.Max(1, Math.Min(MaxTileSize, pixelHeight));

                Bitmap tile = new Bitmap(pixelWidth, pixelHeight, PixelFormat.Format32bppArgb);
                using (Graphics graphics = Graphics.FromImage(tile))
                using (RenderContext context = new RenderContext())
                using (Matrix contentToTile = GetContentMatrix(box, x, y, width, height, contentBoundingBox))
                {
                    graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    contentToTile.Scale(pixelWidth / width, pixelHeight / height, MatrixOrder.Append);
                    context.ViewTransform = contentToTile;
                    for (XmlNode node = content.FirstChild; node != null; node = node.NextSibling)
                    {
                        SVGTransformableElement child = node as SVGTransformableElement;
                        if (child != null && child.SVGRenderer != null)
                        {
                            child.SVGRenderer.Render(graphics, context);
                        }
                    }
                }

                ImageAttributes attributes = new ImageAttributes();
                ColorMatrix alpha = new ColorMatrix();
                alpha.Matrix33 = Math.Max(0f, Math.Min(1f, opacity));
                attributes.SetColorMatrix(alpha);
                TextureBrush brush = new TextureBrush(tile, new Rectangle(0, 0, pixelWidth, pixelHeight), attributes);
                using (Matrix tileToDevice = new Matrix(width / pixelWidth, 0f, 0f, height / pixelHeight, x, y))
                {
                    tileToDevice.Multiply(toDevice, MatrixOrder.Append);
                    brush.Transform = tileToDevice;
                }
                brush.WrapMode = WrapMode.Tile;
                return brush;
            }
        }

        /// <summary>
        /// The pattern whose children make the tile: this one, or the pattern its href names when
        /// it has no children of its own; null when no pattern in the chain has any.
        /// </summary>
        private SVGPaintTransformElement GetContentServer()
        {
            SVGPaintTransformElement server = this;
            for (int depth = 0; server != null && depth < 16; depth++)
            {
                for (XmlNode node = server.FirstChild; node != null; node = node.NextSibling)
                {
                    if (node is SVGTransformableElement)
                    {
                        return server;
                    }
                }
                server = server.ReferencedServer;
            }
            return null;
        }

        /// <summary>
        /// A new matrix from the tile content's coordinates to the tile, in the element's units
        /// with the tile corner (<paramref name="x"/>, <paramref name="y"/>) at the origin: the
        /// viewBox fitted onto the tile when there is one, otherwise the bounding box for
        /// objectBoundingBox content units, otherwise the user space moved by the tile corner.
        /// </summary>
        private Matrix GetContentMatrix(RectangleF box, float x, float y, float width, float height, bool contentBoundingBox)
        {
            Matrix matrix = new Matrix();
            string viewBoxText = GetInheritedAttribute("viewBox");
            if (viewBoxText.Length > 0)
            {
                SVGRect viewBox = new SVGRect(viewBoxText);
                if (viewBox.Width > 0f && viewBox.Height > 0f)
                {
                    matrix.Translate(-viewBox.X, -viewBox.Y);
                    matrix.Scale(width / viewBox.Width, height / viewBox.Height, MatrixOrder.Append);
                    return matrix;
                }
            }
            if (contentBoundingBox)
            {
                matrix.Scale(box.Width, box.Height);
                matrix.Translate(box.X - x, box.Y - y, MatrixOrder.Append);
                return matrix;
            }
            matrix.Translate(-x, -y);
            return matrix;
        }
    }
}
