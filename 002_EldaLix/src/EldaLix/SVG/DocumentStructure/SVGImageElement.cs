using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using Drawing;
using EldaLix.SVG.Document;
using EldaLix.SVG.Interface.BasicShapes;
using ImageLoading;

namespace EldaLix.SVG.DocumentStructure
{
    /// <summary>
    /// The image element: a bitmap named by its href, drawn into the rectangle of its x, y,
    /// width and height.
    /// </summary>
    public class SVGImageElement : SVGTransformableElement, IPathProvider, RoundedRectEditor
    {
        /// <summary>
        /// The tag of the element.
        /// </summary>
        public const string DefaultName = "image";

        private GraphicsPath path;
        private Bitmap image;
        private bool imageLoaded;

        /// <summary>
        /// Creates the element; only the document creates elements.
        /// </summary>
        public SVGImageElement(string prefix, string localName, string ns, SVGDocument doc)
            : base(prefix, localName, ns, doc)
        {
        }

        internal override void SetSVGAttribute(string attributeName, string attributeValue)
        {
            path = null;
            if (attributeName.EndsWith("href"))
            {
                imageLoaded = false;
                image = null;
            }
            base.SetSVGAttribute(attributeName, attributeValue);
        }

        /// <summary>
        /// The rectangle the image is drawn into.
        /// </summary>
        internal RectangleF Bounds
        {
            get
            {
                return new RectangleF(GetLengthAttribute("x", LengthDirection.Hori, 0f), GetLengthAttribute("y", LengthDirection.Vect, 0f),
                    GetLengthAttribute("width", LengthDirection.Hori, 0f), GetLengthAttribute("height", LengthDirection.Vect, 0f));
            }
        }

        /// <summary>
        /// The bitmap named by the href, loaded once; null when it cannot be loaded.
        /// </summary>
        internal Bitmap GetImage()
        {
            if (!imageLoaded)
            {
                imageLoaded = true;
                string href = Href;
                image = href.Length > 0 ? ImageUtil.LoadImage(OwnerDocument, href) : null;
            }
            return image;
        }

        /// <summary>
        /// The image rectangle as a path in the element's own coordinates.
        /// </summary>
        public GraphicsPath GPath
        {
            get
            {
                if (path == null)
                {
                    path = new GraphicsPath();
                    RectangleF bounds = Bounds;
                    if (bounds.Width > 0f && bounds.Height > 0f)
                    {
                        path.AddRectangle(bounds);
                    }
                }
                return path;
            }
        }

        /// <summary>
        /// The handles: the corners clockwise from the top left.
        /// </summary>
        public override PointF[] GetAnchors()
        {
            RectangleF bounds = Bounds;
            return new PointF[] { bounds.Location, new PointF(bounds.Right, bounds.Top), new PointF(bounds.Right, bounds.Bottom), new PointF(bounds.Left, bounds.Bottom) };
        }

        /// <summary>
        /// Replaces the href with the image's data, so the document carries the picture itself.
        /// </summary>
        public void EmbedImageData()
        {
            Bitmap bitmap = GetImage();
            if (bitmap == null)
            {
                return;
            }
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                InternalSetAttributeNS("href", SVGDocument.XlinkNamespaceUri, GetBase64Href(stream));
            }
        }

        /// <summary>
        /// Moves a translate or scale transform into x, y, width and height and removes the
        /// transform attribute. A transform that rotates or skews is left in place.
        /// </summary>
        public void FlattenTransform()
        {
            using (Matrix matrix = GetTransformMatrix())
            {
                float[] m = matrix.Elements;
                if (matrix.IsIdentity || m[1] != 0f || m[2] != 0f)
                {
                    return;
                }
                RectangleF bounds = Bounds;
                PointF[] corners = new PointF[] { bounds.Location, new PointF(bounds.Right, bounds.Bottom) };
                matrix.TransformPoints(corners);
                float left = Math.Min(corners[0].X, corners[1].X);
                float top = Math.Min(corners[0].Y, corners[1].Y);
                SetSvgAttribute("x", left.ToString(CultureInfo.InvariantCulture));
                SetSvgAttribute("y", top.ToString(CultureInfo.InvariantCulture));
                SetSvgAttribute("width", Math.Abs(corners[1].X - corners[0].X).ToString(CultureInfo.InvariantCulture));
                SetSvgAttribute("height", Math.Abs(corners[1].Y - corners[0].Y).ToString(CultureInfo.InvariantCulture));
                RemoveSvgAttribute("transform");
            }
        }

        /// <summary>
        /// A data URI holding the image in the stream, with the MIME type its first bytes name.
        /// </summary>
        public static string GetBase64Href(MemoryStream stream)
        {
            byte[] data = stream.ToArray();
            string mime = "image/png";
            if (data.Length > 1 && data[0] == 0xFF && data[1] == 0xD8)
            {
                mime = "image/jpeg";
            }
            else if (data.Length > 2 && data[0] == (byte)'G' && data[1] == (byte)'I' && data[2] == (byte)'F')
            {
                mime = "image/gif";
            }
            else if (data.Length > 1 && data[0] == (byte)'B' && data[1] == (byte)'M')
            {
                mime = "image/bmp";
            }
            return "data:" + mime + ";base64," + Convert.ToBase64String(data);
        }
    }
}
