using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EldaLix.Forms;
using EldaLix.SVG;
using EldaLix.SVG.Document;
using Xunit;

using static EldaLix.Tests.Licence;

namespace EldaLix.Tests
{
    /// <summary>
    /// Documents in and out of the control: a control opened on a file, the SVG text and the
    /// image a document exports, and the thumbnail that follows the document the control holds.
    /// Every shape names its fill and stroke, since the default paints are decided by the hidden
    /// string table.
    /// </summary>
    [Collection("Licence")]
    public class DocumentIoTests
    {
        private static readonly int Red = Color.FromArgb(255, 255, 0, 0).ToArgb();
        private static readonly int Green = Color.FromArgb(255, 0, 255, 0).ToArgb();
        private static readonly int Blue = Color.FromArgb(255, 0, 0, 255).ToArgb();

        private static string TempPath(string extension)
        {
            return Path.Combine(Path.GetTempPath(), "eldalix-io-" + Guid.NewGuid().ToString("N") + extension);
        }

        [Fact]
        public void ControlOpenedOnAFileShowsItsDocument()
        {
            string path = TempPath(".svg");
            File.WriteAllText(path, "<svg xmlns='http://www.w3.org/2000/svg' width='100' height='60'>"
                + "<rect id='r' x='0' y='0' width='100' height='60' fill='#ff0000' stroke='none'/></svg>");
            try
            {
                BehindLicence(() =>
                {
                    using (Form form = new Form())
                    using (VectorControl control = new VectorControl(path))
                    {
                        Assert.NotNull(control.Document.GetElementById("r"));
                        Assert.Same(control.Document.RootElement, control.CurrentScene);

                        form.ClientSize = new Size(300, 200);
                        control.Dock = DockStyle.Fill;
                        control.CanvasMargin = new Margin(40, 40, 40, 40);
                        form.Controls.Add(control);
                        form.Show();
                        Application.DoEvents();
                        using (Bitmap bitmap = new Bitmap(control.Width, control.Height))
                        {
                            control.DrawToBitmap(bitmap, new Rectangle(0, 0, control.Width, control.Height));
                            Point middle = Point.Round(control.PointViewToClient(new PointF(50f, 30f)));
                            Assert.Equal(Red, bitmap.GetPixel(middle.X, middle.Y).ToArgb());
                        }
                    }
                });
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ExportedSvgInlinesImagesOnlyWhenAsked()
        {
            string picture = TempPath(".png");
            using (Bitmap bitmap = new Bitmap(4, 4))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.Lime);
                }
                bitmap.Save(picture, ImageFormat.Png);
            }
            try
            {
                BehindLicence(() =>
                {
                    using (VectorControl control = new VectorControl())
                    {
                        control.Document.LoadXml("<svg xmlns='http://www.w3.org/2000/svg' xmlns:xlink='http://www.w3.org/1999/xlink' width='100' height='60'>"
                            + "<rect id='r' x='5' y='5' width='20' height='10' fill='#ff0000' stroke='none'/>"
                            + "<image id='i' x='40' y='5' width='20' height='20' xlink:href='" + picture + "'/></svg>");

                        // The text starts with a hidden string (GetLiteral 2564) before the root.
                        string linked = control.ExportSVG(false);
                        SVGDocument plain = DocumentFactory.CreateFromString(linked.Substring(linked.IndexOf('<')));
                        Assert.Equal("20", plain.GetElementById("r").GetAttribute("width"));
                        Assert.Equal(picture, plain.GetElementById("i").GetAttribute("href", SVGDocument.XlinkNamespaceUri));

                        string embedded = control.ExportSVG(true);
                        SVGDocument inlined = DocumentFactory.CreateFromString(embedded.Substring(embedded.IndexOf('<')));
                        string href = inlined.GetElementById("i").GetAttribute("href", SVGDocument.XlinkNamespaceUri);
                        Assert.StartsWith("data:image/png;base64,", href);
                        using (Bitmap decoded = new Bitmap(new MemoryStream(Convert.FromBase64String(href.Substring(href.IndexOf(',') + 1)))))
                        {
                            Assert.Equal(Green, decoded.GetPixel(1, 1).ToArgb());
                        }

                        // Exporting works on a copy: the document keeps its link.
                        Assert.Equal(picture, control.Document.GetElementById("i").GetAttribute("href", SVGDocument.XlinkNamespaceUri));
                    }
                });
            }
            finally
            {
                File.Delete(picture);
            }
        }

        [Fact]
        public void ExportDialogWritesThePictureOfTheDocument()
        {
            string whole = TempPath(".png");
            string content = TempPath(".png");
            try
            {
                BehindLicence(() =>
                {
                    using (VectorControl control = new VectorControl())
                    using (ExportDialog dialog = new ExportDialog(control))
                    {
                        control.Document.LoadXml("<svg xmlns='http://www.w3.org/2000/svg' width='200' height='100'>"
                            + "<rect x='20' y='10' width='60' height='40' fill='#ff0000' stroke='none'/>"
                            + "<rect x='50' y='30' width='30' height='20' fill='#0000ff' stroke='none'/></svg>");

                        dialog.WholePage = true;
                        dialog.Export(whole);
                        dialog.WholePage = false;
                        dialog.Export(content);
                    }
                });

                using (Bitmap image = new Bitmap(whole))
                {
                    // The drawing's extent, grown by a pixel before and two after: 19,9 to 82,52.
                    Assert.Equal(new Size(63, 43), image.Size);
                    Assert.Equal(Red, image.GetPixel(30 - 19, 20 - 9).ToArgb());
                    Assert.Equal(Blue, image.GetPixel(70 - 19, 40 - 9).ToArgb());
                    // The format is chosen by comparing the extension with hidden strings, which
                    // match none: every file is written as a bitmap.
                    Assert.Equal(ImageFormat.Bmp, image.RawFormat);
                }
                using (Bitmap image = new Bitmap(content))
                {
                    // The content area from 20,10, one pixel larger than the drawing's extent.
                    Assert.Equal(new Size(61, 41), image.Size);
                    Assert.Equal(Red, image.GetPixel(0, 0).ToArgb());
                    Assert.Equal(Blue, image.GetPixel(59, 39).ToArgb());
                }
            }
            finally
            {
                File.Delete(whole);
                File.Delete(content);
            }
        }

        [Fact]
        public void ThumbnailFollowsTheDocumentTheControlHolds()
        {
            BehindLicence(() =>
            {
                using (VectorControl control = new VectorControl())
                {
                    control.Size = new Size(300, 200);
                    control.Document.LoadXml(Covered("#ff0000"));
                    ThumbnailView thumbnail = control.ThumbnailView;
                    thumbnail.Size = new Size(120, 100);
                    Assert.Equal(Red, Middle(thumbnail));

                    // A load into the same document is shown.
                    control.Document.LoadXml(Covered("#0000ff"));
                    Assert.Equal(Blue, Middle(thumbnail));

                    // A document set later is shown, and so are changes to its elements.
                    control.SetDocument(DocumentFactory.CreateFromString(Covered("#ff0000")));
                    Assert.Equal(Red, Middle(thumbnail));
                    control.Document.GetElementById("cover").SetAttribute("fill", "#00ff00");
                    Assert.Equal(Green, Middle(thumbnail));
                }
            });
        }

        /// <summary>
        /// A document whose one rectangle covers far more than any page size.
        /// </summary>
        private static string Covered(string fill)
        {
            return "<svg xmlns='http://www.w3.org/2000/svg' width='100' height='100'>"
                + "<rect id='cover' x='-1000' y='-1000' width='3000' height='3000' fill='" + fill + "' stroke='none'/></svg>";
        }

        /// <summary>
        /// The colour in the middle of the thumbnail as it paints now.
        /// </summary>
        private static int Middle(ThumbnailView thumbnail)
        {
            using (Bitmap bitmap = new Bitmap(thumbnail.Width, thumbnail.Height))
            {
                thumbnail.DrawToBitmap(bitmap, new Rectangle(0, 0, thumbnail.Width, thumbnail.Height));
                return bitmap.GetPixel(thumbnail.Width / 2, thumbnail.Height / 2).ToArgb();
            }
        }
    }
}
