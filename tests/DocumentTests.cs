using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using EldaLix.Forms;
using EldaLix.SVG;
using EldaLix.SVG.Document;
using Xunit;

using static EldaLix.Tests.Canvas;
using static EldaLix.Tests.Licence;

namespace EldaLix.Tests
{
    [Collection("Licence")]
    public class DocumentTests
    {
        private const string Drawing =
            "<svg xmlns='http://www.w3.org/2000/svg' width='200' height='100'>"
            + "<defs><linearGradient id='used'/><linearGradient id='unused'/></defs>"
            + "<rect id='r' x='1' y='2' width='30' height='40' fill='url(#used)'/>"
            + "<circle id='c' cx='50' cy='50' r='10'/>"
            + "</svg>";

        private static int PendingRecords(SVGDocument document)
        {
            FieldInfo field = typeof(SVGDocument).GetField("undoRecords", BindingFlags.Instance | BindingFlags.NonPublic);
            return ((ArrayList)field.GetValue(document)).Count;
        }

        [Fact]
        public void LoadsFromString()
        {
            SVGDocument document = DocumentFactory.CreateFromString(Drawing);

            Assert.NotNull(document.RootElement);
            Assert.Equal("svg", document.RootElement.LocalName);
            SVGElement rect = document.GetElementById("r");
            Assert.NotNull(rect);
            Assert.Equal("30", rect.GetAttribute("width"));
            Assert.True(document.IsValid());
            Assert.False(document.HasUndo());
        }

        [Fact]
        public void LoadsFromFile()
        {
            string path = Path.Combine(Path.GetTempPath(), "eldalix-document-" + Guid.NewGuid().ToString("N") + ".svg");
            File.WriteAllText(path, Drawing);
            try
            {
                SVGDocument document = DocumentFactory.CreateFromFile(path);
                Assert.Equal("10", document.GetElementById("c").GetAttribute("r"));

                SVGDocument loaded = DocumentFactory.Load(path);
                Assert.NotNull(loaded.GetElementById("r"));

                SVGDocument direct = new SVGDocument();
                direct.Load(path);
                Assert.NotNull(direct.GetElementById("c"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AttributeChangeIsOneRecordThatUndoAndRedoRestoreAndReapply()
        {
            SVGDocument document = DocumentFactory.CreateFromString(Drawing);
            SVGElement rect = document.GetElementById("r");

            rect.SetAttribute("width", "55");
            Assert.Equal(1, PendingRecords(document));
            document.CommitUndoRecords();
            Assert.Equal(0, PendingRecords(document));
            Assert.True(document.HasUndo());
            Assert.False(document.HasRedo());

            document.Undo();
            Assert.Equal("30", rect.GetAttribute("width"));
            Assert.False(document.HasUndo());
            Assert.True(document.HasRedo());

            document.Redo();
            Assert.Equal("55", rect.GetAttribute("width"));
            Assert.True(document.HasUndo());
            Assert.False(document.HasRedo());
        }

        [Fact]
        public void DoActionGroupsSeveralChangesIntoOneStep()
        {
            SVGDocument document = DocumentFactory.CreateFromString(Drawing);
            SVGElement rect = document.GetElementById("r");
            SVGElement circle = null;

            document.DoAction(() =>
            {
                rect.SetAttribute("width", "50");
                rect.SetAttribute("height", "60");
                rect.SetAttribute("width", "70");
                circle = (SVGElement)document.CreateElement(string.Empty, "circle", SVGDocument.DefaultNamespaceUri);
                document.RootElement.AppendChild(circle);
                circle.SetAttribute("r", "5");
            });

            Assert.True(document.HasUndo());
            document.Undo();
            Assert.Equal("30", rect.GetAttribute("width"));
            Assert.Equal("40", rect.GetAttribute("height"));
            Assert.Null(circle.ParentNode);
            // The whole action was one step.
            Assert.False(document.HasUndo());

            document.Redo();
            Assert.Equal("70", rect.GetAttribute("width"));
            Assert.Equal("60", rect.GetAttribute("height"));
            Assert.Same(document.RootElement, circle.ParentNode);
            Assert.Equal("5", circle.GetAttribute("r"));
        }

        [Fact]
        public void NestedDoActionStaysInsideTheOuterStep()
        {
            SVGDocument document = DocumentFactory.CreateFromString(Drawing);
            SVGElement rect = document.GetElementById("r");

            document.DoAction(() =>
            {
                document.DoAction(() => rect.SetAttribute("width", "50"));
                rect.SetAttribute("height", "60");
            });

            document.Undo();
            Assert.Equal("30", rect.GetAttribute("width"));
            Assert.Equal("40", rect.GetAttribute("height"));
            Assert.False(document.HasUndo());
        }

        [Fact]
        public void DoActionThatThrowsLeavesTheDocumentUnmutedAndRecordingAsBefore()
        {
            SVGDocument document = DocumentFactory.CreateFromString(Drawing);
            SVGElement rect = document.GetElementById("r");
            Assert.True(document.IsRecording());

            Assert.Throws<InvalidOperationException>(() => document.DoAction(() => throw new InvalidOperationException(), false));

            Assert.False(document.IsMuted());
            Assert.True(document.IsRecording());
            // A later edit is recorded and committed as a step again.
            rect.SetAttribute("width", "55");
            document.CommitUndoRecords();
            Assert.True(document.HasUndo());
        }

        [Fact]
        public void ClearingRemovesDrawnElementsAndUnusedDefinitionsAsOneStep()
        {
            SVGDocument document = DocumentFactory.CreateFromString(Drawing);

            document.DoAction(() =>
            {
                document.SelectAll();
                Assert.Equal(2, document.GetSelection().Count);
                document.RemoveSelectedElements();
                document.RebuildDefs();
            });

            Assert.Null(document.GetElementById("r"));
            Assert.Null(document.GetElementById("c"));
            Assert.Null(document.GetElementById("used"));
            Assert.Null(document.GetElementById("unused"));
            Assert.Equal(0, document.GetSelection().Count);

            document.Undo();
            Assert.NotNull(document.GetElementById("r"));
            Assert.NotNull(document.GetElementById("c"));
            Assert.NotNull(document.GetElementById("used"));
            Assert.NotNull(document.GetElementById("unused"));
        }

        [Fact]
        public void RebuildDefsKeepsReferencedDefinitions()
        {
            SVGDocument document = DocumentFactory.CreateFromString(Drawing);

            document.RebuildDefs();

            Assert.NotNull(document.GetElementById("used"));
            Assert.Null(document.GetElementById("unused"));
        }

        [Fact]
        public void UniqueIdsAvoidTakenIds()
        {
            SVGDocument document = DocumentFactory.CreateFromString(Drawing);
            SVGElement rect = document.GetElementById("r");
            SVGElement circle = document.GetElementById("c");

            Assert.Equal("r", DocumentFactory.CreateUniqueId(document.RootElement, "r", rect));
            Assert.Equal("r1", DocumentFactory.CreateUniqueId(document.RootElement, "r", circle));
            Assert.Equal("circle", DocumentFactory.CreateUniqueId(document.RootElement, "circle", circle));
        }

        [Fact]
        public void MalformedDocumentRaisesLoadErrorAndThrows()
        {
            SVGDocument document = DocumentFactory.CreateDocument();
            int raised = 0;
            document.LoadError += (sender, e) => raised++;

            Assert.Throws<XmlException>(() => document.LoadXml("<svg xmlns='http://www.w3.org/2000/svg'><rect></svg>"));
            Assert.Equal(1, raised);
            Assert.False(document.IsValid());

            Assert.Throws<XmlException>(() => DocumentFactory.CreateFromString("<svg><g></svg>"));
        }

        [Fact]
        public void ElementDeletedWithItsGroupIsNoLongerFoundByIdNorDrawnThroughUse()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show("<svg xmlns='http://www.w3.org/2000/svg' xmlns:xlink='http://www.w3.org/1999/xlink' width='400' height='300'>"
                    + "<g id='g'><rect id='r' x='20' y='20' width='60' height='40' fill='red'/></g><use xlink:href='#r' x='150'/></svg>",
                    c => c.CanvasMargin = new Margin(0, 0, 0, 0), out canvas))
                {
                    canvas.CurrentOperator = Operator.Transform;
                    Point point = ToClient(canvas, 50, 40);
                    Click(canvas, point);
                    Assert.Same(ById(canvas, "g"), canvas.Selection[0]);
                    Key(canvas, Keys.Delete);

                    Assert.Null(ById(canvas, "r"));
                    using (Bitmap bitmap = new Bitmap(canvas.Width, canvas.Height))
                    {
                        canvas.DrawToBitmap(bitmap, new Rectangle(0, 0, canvas.Width, canvas.Height));
                        Point used = ToClient(canvas, 200, 40);
                        Assert.NotEqual(Color.Red.ToArgb(), bitmap.GetPixel(used.X, used.Y).ToArgb());
                    }
                }
            });
        }
    }
}
