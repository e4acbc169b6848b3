using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using EldaLix.Forms;
using EldaLix.SVG;
using EldaLix.SVG.BasicShapes;
using EldaLix.SVG.Document;
using EldaLix.SVG.DocumentStructure;
using Xunit;

using static EldaLix.Tests.Canvas;
using static EldaLix.Tests.Licence;
using static Resources2.StringTable;

namespace EldaLix.Tests
{
    /// <summary>
    /// The editing commands a caller runs on a shown canvas: each changes the document as its
    /// name says and is undone in one step. Where a command writes attribute or tag names taken
    /// from the hidden string table, the tests check the placeholder names the code computes.
    /// </summary>
    [Collection("Licence")]
    public class CommandTests
    {
        /// <summary>
        /// Three rectangles: a (20,20 60x40), b (110,40 40x60), c (190,90 60x60). Together they
        /// span 20..250 across and 20..150 down.
        /// </summary>
        private const string ThreeRects =
            "<svg xmlns='http://www.w3.org/2000/svg' width='300' height='200'>"
            + "<rect id='a' x='20' y='20' width='60' height='40' fill='red'/>"
            + "<rect id='b' x='110' y='40' width='40' height='60' fill='green'/>"
            + "<rect id='c' x='190' y='90' width='60' height='60' fill='blue'/>"
            + "</svg>";

        /// <summary>
        /// A shown canvas with the transform tool and the document loaded, drawn once.
        /// </summary>
        private static Form Show(string svg, out VectorControl canvas)
        {
            Form form = Canvas.Show(svg, c => c.CanvasMargin = new Margin(0, 0, 0, 0), out canvas);
            canvas.CurrentOperator = Operator.Transform;
            canvas.Refresh();
            return form;
        }

        /// <summary>
        /// Selects the elements in the given order, as clicks with Shift would.
        /// </summary>
        private static void Select(VectorControl canvas, params string[] ids)
        {
            List<SVGElement> elements = new List<SVGElement>();
            foreach (string id in ids)
            {
                elements.Add(ById(canvas, id));
            }
            canvas.Document.SetSelectionFromArray(elements.ToArray());
            canvas.Refresh();
        }

        private static string[] Ids(SVGElementCollection elements)
        {
            string[] ids = new string[elements.Count];
            for (int i = 0; i < elements.Count; i++)
            {
                ids[i] = elements[i].ID;
            }
            return ids;
        }

        private static string[] ChildIds(SVGElement parent)
        {
            return Ids(((ContainerElement)parent).ChildElements);
        }

        /// <summary>
        /// The six numbers of the matrix the commands write as an element's transform, under the
        /// transform attribute name and matrix text pieces of the hidden table; null when the
        /// element carries none.
        /// </summary>
        private static float[] WrittenMatrix(XmlElement element)
        {
            string text = element.GetAttribute(GetLiteral(1522));
            if (text.Length == 0)
            {
                return null;
            }
            Assert.StartsWith(GetLiteral(834), text);
            Assert.EndsWith(GetLiteral(762), text);
            text = text.Substring(GetLiteral(834).Length, text.Length - GetLiteral(834).Length - GetLiteral(762).Length);
            string[] parts = text.Split(new string[] { GetLiteral(72) }, StringSplitOptions.None);
            Assert.Equal(6, parts.Length);
            float[] values = new float[6];
            for (int i = 0; i < 6; i++)
            {
                values[i] = float.Parse(parts[i], NumberStyles.Float, CultureInfo.CurrentCulture);
            }
            return values;
        }

        /// <summary>
        /// The move the commands wrote on an element: (0,0) when it carries no transform, and
        /// only for a written matrix that is a pure move.
        /// </summary>
        private static PointF Offset(VectorControl canvas, string id)
        {
            float[] m = WrittenMatrix(ById(canvas, id));
            if (m == null)
            {
                return PointF.Empty;
            }
            Assert.Equal(new float[] { 1f, 0f, 0f, 1f }, new float[] { m[0], m[1], m[2], m[3] });
            return new PointF(m[4], m[5]);
        }

        private static void AssertNoTransformWritten(VectorControl canvas, params string[] ids)
        {
            foreach (string id in ids)
            {
                Assert.False(ById(canvas, id).HasAttribute(GetLiteral(1522)), id + " was transformed");
            }
        }

        /// <summary>
        /// After a command: one Undo gives back the document as it was before, and one Redo the
        /// document as the command left it.
        /// </summary>
        private static void AssertOneUndoStep(VectorControl canvas, string before)
        {
            string after = canvas.Document.DocumentElement.OuterXml;
            Assert.NotEqual(before, after);
            canvas.Undo();
            Assert.Equal(before, canvas.Document.DocumentElement.OuterXml);
            Assert.False(canvas.ExecuteBehaviorPresent(Behavior.Undo));
            canvas.Redo();
            Assert.Equal(Normalized(after), Normalized(canvas.Document.DocumentElement.OuterXml));
        }

        /// <summary>
        /// The markup without the whitespace text nodes that some commands insert for layout and
        /// do not record.
        /// </summary>
        private static string Normalized(string xml)
        {
            return xml.Replace("\n", string.Empty).Replace(GetLiteral(998), string.Empty);
        }

        #region Delete and clear

        [Fact]
        public void DeleteIsUndoneAndRedone()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(ThreeRects, out canvas))
                {
                    string before = canvas.Document.DocumentElement.OuterXml;
                    Select(canvas, "c", "a");

                    canvas.Delete();

                    Assert.Equal(new[] { "b" }, ChildIds(canvas.Document.RootElement));
                    Assert.Equal(0, canvas.Selection.Count);
                    AssertOneUndoStep(canvas, before);
                    canvas.Undo();
                    Assert.Equal(new[] { "a", "b", "c" }, ChildIds(canvas.Document.RootElement));
                }
            });
        }

        [Fact]
        public void DeleteKeyRemovesTheSelectionUnlessTheControlProtectsAgainstDeleting()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(ThreeRects, out canvas))
                {
                    string before = canvas.Document.DocumentElement.OuterXml;
                    Select(canvas, "a", "c");

                    canvas.ProtectType = ProtectType.Delete;
                    Assert.True(Key(canvas, Keys.Delete));
                    Assert.Equal(before, canvas.Document.DocumentElement.OuterXml);

                    canvas.ProtectType = ProtectType.None;
                    Assert.True(Key(canvas, Keys.Delete));
                    Assert.Equal(new[] { "b" }, ChildIds(canvas.Document.RootElement));
                    AssertOneUndoStep(canvas, before);
                }
            });
        }

        [Fact]
        public void ClearRemovesEveryDrawnElementWhateverIsSelectedAndTheDefinitionsLeftUnused()
        {
            BehindLicence(() =>
            {
                const string withDefs =
                    "<svg xmlns='http://www.w3.org/2000/svg' width='300' height='200'>"
                    + "<defs><linearGradient id='used'/><linearGradient id='unused'/></defs>"
                    + "<rect id='a' x='20' y='20' width='60' height='40' fill='url(#used)'/>"
                    + "<rect id='b' x='110' y='40' width='40' height='60'/>"
                    + "<g id='g'><rect id='c' x='190' y='90' width='60' height='60'/></g>"
                    + "</svg>";
                VectorControl canvas;
                using (Form form = Show(withDefs, out canvas))
                {
                    string before = canvas.Document.DocumentElement.OuterXml;
                    Select(canvas, "b");

                    canvas.Clear();

                    SVGSVGElement root = canvas.Document.RootElement;
                    Assert.Equal(1, root.ChildElements.Count);
                    Assert.Equal("defs", root.ChildElements[0].LocalName);
                    Assert.Equal(0, root.ChildElements[0].ChildNodes.Count);
                    Assert.Equal(0, canvas.Selection.Count);
                    AssertOneUndoStep(canvas, before);

                    // With nothing selected Clear clears as well.
                    canvas.Undo();
                    canvas.SelectNone();
                    canvas.Clear();
                    Assert.Equal(1, canvas.Document.RootElement.ChildElements.Count);
                }
            });
        }

        #endregion

        #region Clipboard

        [Fact]
        public void PasteAddsTheCopiedElementsUnderNewIdsAsOneUndoStep()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(ThreeRects, out canvas))
                {
                    Select(canvas, "a");
                    canvas.Copy();
                    string before = canvas.Document.DocumentElement.OuterXml;

                    // Paste is offered once Copy has put its format on the clipboard.
                    Assert.True(canvas.ExecuteBehaviorPresent(Behavior.Paste));
                    canvas.Paste();

                    SVGElementCollection children = canvas.Document.RootElement.ChildElements;
                    Assert.Equal(4, children.Count);
                    SVGElement pasted = children[3];
                    Assert.Equal("rect", pasted.LocalName);
                    Assert.NotEqual("a", pasted.ID);
                    Assert.Equal(1, canvas.Document.SelectNodes("//*[@id='" + pasted.ID + "']").Count);
                    Assert.Equal("60", pasted.GetAttribute("width"));
                    // Copy puts the copy 20 units down and right.
                    Assert.Equal("translate(20,20)", pasted.GetAttribute("transform").Trim());
                    Assert.Equal(1, canvas.Selection.Count);
                    Assert.Same(pasted, canvas.Selection[0]);
                    AssertOneUndoStep(canvas, before);

                    // A second paste gives another id again.
                    canvas.Paste();
                    Assert.Equal(5, canvas.Document.RootElement.ChildElements.Count);
                    Assert.NotEqual(pasted.ID, canvas.Document.RootElement.ChildElements[4].ID);
                }
            });
        }

        [Fact]
        public void PastedConnectorKeepsItsEndsOnThePastedShapes()
        {
            BehindLicence(() =>
            {
                string connected =
                    "<svg xmlns='http://www.w3.org/2000/svg' width='300' height='200'>"
                    + "<rect id='a' x='20' y='20' width='60' height='40'/>"
                    + "<circle id='o' cx='200' cy='100' r='30'/>"
                    + "<connection id='k' " + GetLiteral(1722) + "='#a' " + GetLiteral(1794) + "='#o' "
                    + GetLiteral(2298) + "='80' " + GetLiteral(2306) + "='40' " + GetLiteral(2314) + "='170' " + GetLiteral(2322) + "='100' stroke='black'/>"
                    + "</svg>";
                VectorControl canvas;
                using (Form form = Show(connected, out canvas))
                {
                    SVGConnectionElement original = (SVGConnectionElement)ById(canvas, "k");
                    Assert.Equal("a", original.StartElement.ID);
                    Assert.Equal("o", original.EndElement.ID);
                    Select(canvas, "a", "o", "k");
                    canvas.Copy();

                    canvas.Paste();

                    SVGElementCollection children = canvas.Document.RootElement.ChildElements;
                    Assert.Equal(6, children.Count);
                    SVGConnectionElement pasted = (SVGConnectionElement)children[5];
                    Assert.Same(children[3], pasted.StartElement);
                    Assert.Same(children[4], pasted.EndElement);
                    Assert.Equal("#" + children[3].ID, pasted.GetAttribute(GetLiteral(1722)));
                    Assert.Equal("#" + children[4].ID, pasted.GetAttribute(GetLiteral(1794)));
                    Assert.DoesNotContain(children[3].ID, new[] { "a", "o", "k" });
                    Assert.DoesNotContain(children[4].ID, new[] { "a", "o", "k" });
                    // A connector is moved by its end coordinates, not by a transform.
                    Assert.Equal("100", pasted.GetAttribute(GetLiteral(2298)));
                    Assert.Equal("120", pasted.GetAttribute(GetLiteral(2322)));
                    // The original connector keeps its own ends.
                    Assert.Equal("a", original.StartElement.ID);
                    Assert.Equal("o", original.EndElement.ID);
                    Assert.Equal(3, canvas.Selection.Count);
                }
            });
        }

        [Fact]
        public void PastedUseBringsTheElementItUsesAlong()
        {
            BehindLicence(() =>
            {
                const string withUse =
                    "<svg xmlns='http://www.w3.org/2000/svg' xmlns:xlink='http://www.w3.org/1999/xlink' width='300' height='200'>"
                    + "<defs><rect id='src' width='30' height='20' fill='purple'/></defs>"
                    + "<use id='u' xlink:href='#src' x='50' y='50'/></svg>";
                VectorControl canvas;
                using (Form form = Show(withUse, out canvas))
                {
                    Select(canvas, "u");
                    canvas.Copy();

                    // Into the same document: the definition is there already and is not doubled.
                    canvas.Paste();
                    Assert.Equal(1, canvas.Document.SelectNodes("//*[@id='src']").Count);
                    Assert.Equal(1, canvas.Selection.Count);
                    Assert.Equal("use", canvas.Selection[0].LocalName);

                    // Into a document without it: the definition comes along, into the
                    // definitions element looked up under the hidden defs name.
                    canvas.Document.LoadXml(Sized(ThreeRects));
                    canvas.Paste();
                    XmlElement definition = (XmlElement)canvas.Document.SelectSingleNode("//*[@id='src']");
                    Assert.NotNull(definition);
                    Assert.Equal(GetLiteral(2384), definition.ParentNode.LocalName);
                    Assert.Equal(1, canvas.Selection.Count);
                    SVGElement use = canvas.Selection[0];
                    Assert.Equal("use", use.LocalName);
                    Assert.Same(canvas.Document.RootElement, use.ParentNode);
                    Assert.Equal("#src", use.GetAttribute("href", "http://www.w3.org/1999/xlink"));
                }
            });
        }

        [Fact]
        public void CutRemovesTheSelectionAndPasteBringsItBack()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(ThreeRects, out canvas))
                {
                    string before = canvas.Document.DocumentElement.OuterXml;
                    Select(canvas, "a", "b");

                    canvas.Cut();

                    Assert.Equal(new[] { "c" }, ChildIds(canvas.Document.RootElement));
                    Assert.Equal(0, canvas.Selection.Count);

                    // The ids are free again, so the pasted elements keep them.
                    canvas.Paste();
                    Assert.Equal(new[] { "c", "a", "b" }, ChildIds(canvas.Document.RootElement));
                    Assert.Equal(new[] { "a", "b" }, Ids(canvas.Selection));

                    canvas.Undo();
                    Assert.Equal(new[] { "c" }, ChildIds(canvas.Document.RootElement));
                    canvas.Undo();
                    Assert.Equal(before, canvas.Document.DocumentElement.OuterXml);
                }
            });
        }

        [Fact]
        public void PasteOfMalformedClipboardTextReportsTheErrorAndChangesNothing()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(ThreeRects, out canvas))
                {
                    string before = canvas.Document.DocumentElement.OuterXml;
                    int raised = 0;
                    canvas.Document.LoadError += (sender, e) => raised++;
                    Clipboard.SetData(GetLiteral(2428), "<rect");

                    canvas.Paste();

                    Assert.Equal(1, raised);
                    Assert.Equal(before, canvas.Document.DocumentElement.OuterXml);
                    // A later edit is still recorded, as the only undo step.
                    canvas.Document.DoAction(() => ById(canvas, "a").SetAttribute("x", "30"));
                    AssertOneUndoStep(canvas, before);
                }
            });
        }

        #endregion

        #region Undo and redo

        [Fact]
        public void DoActionMakesOneUndoStepOrNoneAndClearUndosForgetsThem()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(ThreeRects, out canvas))
                {
                    SVGElement a = ById(canvas, "a");
                    SVGElement b = ById(canvas, "b");
                    Assert.False(canvas.ExecuteBehaviorPresent(Behavior.Undo));
                    // Undo and Redo with nothing to undo or redo change nothing.
                    canvas.Undo();
                    canvas.Redo();

                    canvas.Document.DoAction(() =>
                    {
                        a.SetAttribute("x", "30");
                        b.SetAttribute("x", "120");
                    }, true);
                    canvas.Document.DoAction(() => a.SetAttribute("y", "5"), false);

                    Assert.True(canvas.ExecuteBehaviorPresent(Behavior.Undo));
                    canvas.Undo();
                    Assert.Equal("20", a.GetAttribute("x"));
                    Assert.Equal("110", b.GetAttribute("x"));
                    // The unrecorded change stays.
                    Assert.Equal("5", a.GetAttribute("y"));
                    Assert.False(canvas.ExecuteBehaviorPresent(Behavior.Undo));
                    Assert.True(canvas.ExecuteBehaviorPresent(Behavior.Redo));

                    canvas.Redo();
                    Assert.Equal("30", a.GetAttribute("x"));
                    Assert.Equal("120", b.GetAttribute("x"));

                    canvas.Undo();
                    canvas.ClearUndos();
                    Assert.False(canvas.ExecuteBehaviorPresent(Behavior.Undo));
                    Assert.False(canvas.ExecuteBehaviorPresent(Behavior.Redo));
                    canvas.Redo();
                    Assert.Equal("20", a.GetAttribute("x"));
                }
            });
        }

        #endregion

        #region Group

        [Fact]
        public void GroupPutsTheSelectionInOneGroupInDocumentOrder()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(ThreeRects, out canvas))
                {
                    string before = canvas.Document.DocumentElement.OuterXml;
                    Select(canvas, "c", "a");

                    canvas.Group();

                    SVGElementCollection children = canvas.Document.RootElement.ChildElements;
                    Assert.Equal(2, children.Count);
                    SVGGElement group = Assert.IsType<SVGGElement>(children[0]);
                    Assert.Equal(new[] { "a", "c" }, ChildIds(group));
                    Assert.Equal("b", children[1].ID);
                    Assert.Equal(1, canvas.Selection.Count);
                    Assert.Same(group, canvas.Selection[0]);
                    Assert.True(canvas.ExecuteBehaviorPresent(Behavior.UnGroup));
                    AssertOneUndoStep(canvas, before);
                }
            });
        }

        [Fact]
        public void GroupOfElementsUnderDifferentParentsWarnsAndChangesNothing()
        {
            BehindLicence(() =>
            {
                const string nested =
                    "<svg xmlns='http://www.w3.org/2000/svg' width='300' height='200'>"
                    + "<rect id='a' x='20' y='20' width='60' height='40'/>"
                    + "<g id='g'><rect id='b' x='110' y='40' width='40' height='60'/></g>"
                    + "</svg>";
                VectorControl canvas;
                using (Form form = Show(nested, out canvas))
                {
                    string before = canvas.Document.DocumentElement.OuterXml;
                    Select(canvas, "a", "b");
                    string warning = null;
                    using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
                    {
                        // The warning is a modal message box; it is read and closed from a timer.
                        timer.Interval = 200;
                        timer.Tick += (sender, e) =>
                        {
                            foreach (Form open in Application.OpenForms)
                            {
                                if (open != form)
                                {
                                    warning = open.GetType().Name;
                                    timer.Stop();
                                    open.Close();
                                    break;
                                }
                            }
                        };
                        timer.Start();

                        canvas.Group();
                    }

                    Assert.NotNull(warning);
                    Assert.Equal(before, canvas.Document.DocumentElement.OuterXml);
                    Assert.False(canvas.ExecuteBehaviorPresent(Behavior.Undo));
                }
            });
        }

        [Fact]
        public void UnGroupMovesTheChildrenOutWithTheGroupTransformAndInheritedAttributes()
        {
            BehindLicence(() =>
            {
                const string grouped =
                    "<svg xmlns='http://www.w3.org/2000/svg' width='300' height='200'>"
                    + "<g id='g' transform='translate(10,0)' fill='orange'>"
                    + "<rect id='a' x='20' y='20' width='60' height='40'/>"
                    + "<rect id='b' x='110' y='40' width='40' height='60' fill='green' transform='scale(2)'/></g>"
                    + "<rect id='c' x='190' y='90' width='60' height='60'/>"
                    + "</svg>";
                VectorControl canvas;
                using (Form form = Show(grouped, out canvas))
                {
                    string before = canvas.Document.DocumentElement.OuterXml;

                    // Only a single selected group is ungrouped.
                    Select(canvas, "a");
                    canvas.UnGroup();
                    Assert.Equal(before, canvas.Document.DocumentElement.OuterXml);

                    Select(canvas, "g");
                    canvas.UnGroup();

                    Assert.Equal(new[] { "a", "b", "c" }, ChildIds(canvas.Document.RootElement));
                    SVGElement a = ById(canvas, "a");
                    SVGElement b = ById(canvas, "b");
                    Assert.Equal("matrix(1,0,0,1,10,0)", a.GetAttribute("transform").Trim());
                    Assert.Equal("matrix(1,0,0,1,10,0) scale(2)", b.GetAttribute("transform"));
                    // Attributes of the group reach the children that have none of their own.
                    Assert.Equal("orange", a.GetAttribute("fill"));
                    Assert.Equal("green", b.GetAttribute("fill"));
                    Assert.False(a.HasAttribute("id", "g"));
                    Assert.Equal(new[] { "a", "b" }, Ids(canvas.Selection));
                    AssertOneUndoStep(canvas, before);
                }
            });
        }

        #endregion

        #region Align, distribute, same size

        [Theory]
        [InlineData(AlignElementsType.Left, 0f, 0f, -90f, 0f, -170f, 0f)]
        [InlineData(AlignElementsType.Right, 170f, 0f, 100f, 0f, 0f, 0f)]
        [InlineData(AlignElementsType.Top, 0f, 0f, 0f, -20f, 0f, -70f)]
        [InlineData(AlignElementsType.Bottom, 0f, 90f, 0f, 50f, 0f, 0f)]
        [InlineData(AlignElementsType.HorizontalCenter, 85f, 0f, 5f, 0f, -85f, 0f)]
        [InlineData(AlignElementsType.VerticalCenter, 0f, 45f, 0f, 15f, 0f, -35f)]
        public void AlignLinesTheSelectionUpWithItsOutline(AlignElementsType type, float ax, float ay, float bx, float by, float cx, float cy)
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(ThreeRects, out canvas))
                {
                    string before = canvas.Document.DocumentElement.OuterXml;
                    Select(canvas, "a", "b", "c");

                    canvas.Align(type);

                    Assert.Equal(new PointF(ax, ay), Offset(canvas, "a"));
                    Assert.Equal(new PointF(bx, by), Offset(canvas, "b"));
                    Assert.Equal(new PointF(cx, cy), Offset(canvas, "c"));
                    Assert.Equal(3, canvas.Selection.Count);
                    AssertOneUndoStep(canvas, before);
                }
            });
        }

        [Fact]
        public void AlignNeedsTwoSelectedElements()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(ThreeRects, out canvas))
                {
                    Select(canvas, "b");
                    canvas.Align(AlignElementsType.Left);
                    AssertNoTransformWritten(canvas, "a", "b", "c");
                    Assert.False(canvas.ExecuteBehaviorPresent(Behavior.Undo));
                }
            });
        }

        [Theory]
        [InlineData(DistributeType.Left, -5f, 0f)]
        [InlineData(DistributeType.Right, 15f, 0f)]
        [InlineData(DistributeType.HorizontalCenter, 5f, 0f)]
        [InlineData(DistributeType.Top, 0f, 15f)]
        [InlineData(DistributeType.Bottom, 0f, 5f)]
        [InlineData(DistributeType.VerticalCenter, 0f, 10f)]
        public void DistributeSpacesTheMiddleElementEvenlyBetweenTheOuterOnes(DistributeType type, float bx, float by)
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(ThreeRects, out canvas))
                {
                    string before = canvas.Document.DocumentElement.OuterXml;
                    // Selection order does not matter: the outer two are found by position.
                    Select(canvas, "c", "b", "a");

                    canvas.Distribute(type);

                    AssertNoTransformWritten(canvas, "a", "c");
                    PointF move = Offset(canvas, "b");
                    Assert.Equal(bx, move.X, 3);
                    Assert.Equal(by, move.Y, 3);
                    AssertOneUndoStep(canvas, before);
                }
            });
        }

        [Fact]
        public void DistributeNeedsThreeSelectedElements()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(ThreeRects, out canvas))
                {
                    Select(canvas, "a", "b");
                    canvas.Distribute(DistributeType.Left);
                    AssertNoTransformWritten(canvas, "a", "b", "c");
                    Assert.False(canvas.ExecuteBehaviorPresent(Behavior.Undo));
                }
            });
        }

        [Theory]
        [InlineData(ElementSizeAdjustment.Width, 1.5f, 1f, 1f, 1f)]
        [InlineData(ElementSizeAdjustment.Height, 1f, 2f / 3f, 1f, 2f / 3f)]
        [InlineData((ElementSizeAdjustment)2, 1.5f, 2f / 3f, 1f, 2f / 3f)]
        public void AdjustElementsSizeGivesTheOthersTheSizeOfTheFirstSelected(ElementSizeAdjustment type, float bsx, float bsy, float csx, float csy)
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(ThreeRects, out canvas))
                {
                    string before = canvas.Document.DocumentElement.OuterXml;
                    Select(canvas, "a", "b", "c");

                    canvas.AdjustElementsSize(type);

                    AssertNoTransformWritten(canvas, "a");
                    // Each element is scaled about its own top left corner.
                    float[] b = WrittenMatrix(ById(canvas, "b"));
                    Assert.Equal(new float[] { bsx, 0f, 0f, bsy }, new float[] { b[0], b[1], b[2], b[3] });
                    Assert.Equal(110f - 110f * bsx, b[4], 3);
                    Assert.Equal(40f - 40f * bsy, b[5], 3);
                    float[] c = WrittenMatrix(ById(canvas, "c"));
                    if (csx == 1f && csy == 1f)
                    {
                        Assert.Null(c);
                    }
                    else
                    {
                        Assert.Equal(new float[] { csx, 0f, 0f, csy }, new float[] { c[0], c[1], c[2], c[3] });
                        Assert.Equal(90f - 90f * csy, c[5], 3);
                    }
                    AssertOneUndoStep(canvas, before);
                }
            });
        }

        #endregion

        #region Layers

        [Theory]
        [InlineData(ElementLayer.Top, new[] { "a", "b" }, new[] { "c", "a", "b" })]
        [InlineData(ElementLayer.Bottom, new[] { "b", "c" }, new[] { "b", "c", "a" })]
        [InlineData(ElementLayer.Up, new[] { "a", "b" }, new[] { "c", "a", "b" })]
        [InlineData(ElementLayer.Down, new[] { "b", "c" }, new[] { "b", "c", "a" })]
        [InlineData(ElementLayer.Up, new[] { "a" }, new[] { "b", "a", "c" })]
        [InlineData(ElementLayer.Down, new[] { "c" }, new[] { "a", "c", "b" })]
        public void UpdateElementsLayerMovesTheSelectionAndKeepsItSelected(ElementLayer layer, string[] selected, string[] order)
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(ThreeRects, out canvas))
                {
                    string before = canvas.Document.DocumentElement.OuterXml;
                    Select(canvas, selected);

                    canvas.UpdateElementsLayer(layer);

                    Assert.Equal(order, ChildIds(canvas.Document.RootElement));
                    Assert.Equal(selected, Ids(canvas.Selection));
                    AssertOneUndoStep(canvas, before);
                }
            });
        }

        #endregion

        #region Selection and moving

        [Fact]
        public void SelectAllAndSelectNoneRaiseSelectionChangedAndSelectionIsACopy()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(ThreeRects, out canvas))
                {
                    int changes = 0;
                    canvas.SelectionChanged += (sender, e) => changes++;

                    canvas.SelectAll();
                    Assert.Equal(new[] { "a", "b", "c" }, Ids(canvas.Selection));
                    Assert.Equal(1, changes);

                    SVGElementCollection copy = canvas.Selection;
                    copy.Clear();
                    Assert.Equal(3, canvas.Selection.Count);

                    canvas.SelectNone();
                    Assert.Equal(0, canvas.Selection.Count);
                    Assert.Equal(2, changes);
                    Assert.False(canvas.ExecuteBehaviorPresent(Behavior.Undo));
                }
            });
        }

        [Fact]
        public void SelectAllTakesTheDrawnChildrenOfTheRootSoTheyCanBeMoved()
        {
            BehindLicence(() =>
            {
                const string withDefs =
                    "<svg xmlns='http://www.w3.org/2000/svg' width='300' height='200'>"
                    + "<defs><linearGradient id='used'/></defs><style>rect{}</style>"
                    + "<rect id='a' x='20' y='20' width='60' height='40' fill='url(#used)'/>"
                    + "<g id='g'><rect id='b' x='110' y='40' width='40' height='60'/></g>"
                    + "</svg>";
                VectorControl canvas;
                using (Form form = Show(withDefs, out canvas))
                {
                    canvas.SelectAll();
                    Assert.Equal(new[] { "a", "g" }, Ids(canvas.Selection));

                    Assert.True(Key(canvas, Keys.Down));
                    Assert.Equal(new PointF(0f, 1f), Offset(canvas, "a"));
                    Assert.Equal(new PointF(0f, 1f), Offset(canvas, "g"));
                    AssertNoTransformWritten(canvas, "b");

                    canvas.AdjustElementsSize(ElementSizeAdjustment.Width);
                    Assert.Equal(60f / 40f, WrittenMatrix(ById(canvas, "g"))[0], 3);
                }
            });
        }

        [Fact]
        public void TransformSelectionAppliesTheMatrixToEachSelectedElement()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(ThreeRects, out canvas))
                {
                    string before = canvas.Document.DocumentElement.OuterXml;
                    Select(canvas, "a", "c");
                    using (Matrix move = new Matrix())
                    {
                        move.Translate(30f, -10f);
                        canvas.TransformSelection(move);
                    }

                    Assert.Equal(new PointF(30f, -10f), Offset(canvas, "a"));
                    Assert.Equal(new PointF(30f, -10f), Offset(canvas, "c"));
                    AssertNoTransformWritten(canvas, "b");
                    AssertOneUndoStep(canvas, before);
                }
            });
        }

        [Theory]
        [InlineData(Keys.Left, -1f, 0f)]
        [InlineData(Keys.Right, 1f, 0f)]
        [InlineData(Keys.Up, 0f, -1f)]
        [InlineData(Keys.Down, 0f, 1f)]
        public void ArrowKeysMoveTheSelectionByOneUnit(Keys key, float x, float y)
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(ThreeRects, out canvas))
                {
                    string before = canvas.Document.DocumentElement.OuterXml;
                    Select(canvas, "b");

                    Assert.True(Key(canvas, key));

                    Assert.Equal(new PointF(x, y), Offset(canvas, "b"));
                    AssertOneUndoStep(canvas, before);
                }
            });
        }

        [Fact]
        public void LockedElementIsNotPickedByAClickSoTheCommandsPassItBy()
        {
            BehindLicence(() =>
            {
                const string locked =
                    "<svg xmlns='http://www.w3.org/2000/svg' width='300' height='200'>"
                    + "<rect id='a' x='20' y='20' width='60' height='40' fill='red' locked='true'/>"
                    + "<rect id='b' x='110' y='40' width='40' height='60' fill='green'/>"
                    + "</svg>";
                VectorControl canvas;
                using (Form form = Show(locked, out canvas))
                {
                    string before = canvas.Document.DocumentElement.OuterXml;

                    Click(canvas, ToClient(canvas, 50, 40));
                    Assert.Equal(0, canvas.Selection.Count);
                    canvas.Delete();
                    Key(canvas, Keys.Right);
                    Assert.Equal(before, canvas.Document.DocumentElement.OuterXml);

                    Click(canvas, ToClient(canvas, 130, 70));
                    Assert.Equal(new[] { "b" }, Ids(canvas.Selection));
                    canvas.Delete();
                    Assert.Equal(new[] { "a" }, ChildIds(canvas.Document.RootElement));
                }
            });
        }

        [Fact]
        public void WithNothingSelectedTheSelectionCommandsChangeNothing()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(ThreeRects, out canvas))
                {
                    string before = canvas.Document.DocumentElement.OuterXml;
                    List<Arrow> arrows = Arrows();
                    Action[] commands =
                    {
                        () => canvas.Delete(),
                        () => Key(canvas, Keys.Delete),
                        () => canvas.Cut(),
                        () => canvas.Group(),
                        () => canvas.UnGroup(),
                        () => canvas.Align(AlignElementsType.Left),
                        () => canvas.Distribute(DistributeType.Left),
                        () => canvas.AdjustElementsSize(ElementSizeAdjustment.Width),
                        () => canvas.UpdateElementsLayer(ElementLayer.Top),
                        () => canvas.TransformSelection(new Matrix(1f, 0f, 0f, 1f, 5f, 5f)),
                        () => Key(canvas, Keys.Left),
                        () => canvas.Stroke = new Stroke(Color.Navy),
                        () => canvas.Fill = new Fill(Color.Navy, 0.5f),
                        () => canvas.TextStyle = new TextStyle("Arial", 20f, true, true, true),
                        () => canvas.TextBlockStyle = new TextBlockStyle(Color.Navy, Alignment.Right, VerticalAlignment.Bottom),
                        () => canvas.StartArrow = arrows[0],
                        () => canvas.EndArrow = arrows[1],
                    };
                    foreach (Action command in commands)
                    {
                        command();
                        Assert.Equal(before, canvas.Document.DocumentElement.OuterXml);
                        Assert.False(canvas.ExecuteBehaviorPresent(Behavior.Undo));
                    }
                }
            });
        }

        #endregion

        #region Drawing styles and arrows

        /// <summary>
        /// Each style command writes to the selected elements whose tag is in its list of tag
        /// names; those names come from the hidden table, so the document here holds a rect and
        /// elements under the placeholder tag names, one inside a group.
        /// </summary>
        private static string Styled(params int[] tags)
        {
            string svg = "<svg xmlns='http://www.w3.org/2000/svg' width='300' height='200'>"
                + "<rect id='r' x='20' y='20' width='60' height='40'/>"
                + "<g id='g'>";
            foreach (int tag in tags)
            {
                svg += "<" + GetLiteral(tag) + " id='t" + tag + "'/>";
            }
            return svg + "</g></svg>";
        }

        private static List<Arrow> Arrows()
        {
            using (ArrowSelector selector = new ArrowSelector())
            {
                List<Arrow> arrows = new List<Arrow>();
                foreach (object item in selector.Items)
                {
                    arrows.Add((Arrow)item);
                }
                return arrows;
            }
        }

        [Fact]
        public void StrokeIsWrittenOnTheSelectedElementsOfItsTags()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Styled(2682, 906, 2494), out canvas))
                {
                    string before = canvas.Document.DocumentElement.OuterXml;
                    Select(canvas, "r", "g");
                    // Numbers are written with a dot under a culture with a decimal comma too.
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                    Stroke stroke = new Stroke(Color.FromArgb(0x12, 0x34, 0x56));
                    stroke.Width = 1.5f;
                    stroke.Opacity = 0.5f;
                    stroke.DashPattern = new float[] { 4f, 2f };

                    canvas.Stroke = stroke;

                    Assert.Same(stroke, canvas.Stroke);
                    foreach (int tag in new[] { 2682, 906, 2494 })
                    {
                        SVGElement element = ById(canvas, "t" + tag);
                        Assert.Equal("#123456", element.GetAttribute(GetLiteral(1544)));
                        Assert.Equal("0.5", element.GetAttribute(GetLiteral(1624)));
                        Assert.Equal("1.5", element.GetAttribute(GetLiteral(1596)));
                        Assert.Equal("4" + GetLiteral(24) + "2" + GetLiteral(24), element.GetAttribute(GetLiteral(1560)));
                    }
                    // The rect and the group are not among the tags.
                    Assert.Equal(5, ById(canvas, "r").Attributes.Count);
                    Assert.Equal(1, ById(canvas, "g").Attributes.Count);
                    AssertOneUndoStep(canvas, before);
                }
            });
        }

        [Fact]
        public void FillIsWrittenOnTheSelectedElementsOfItsTags()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Styled(2704, 2768, 2494), out canvas))
                {
                    string before = canvas.Document.DocumentElement.OuterXml;
                    Select(canvas, "g");
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");

                    canvas.Fill = new Fill(Color.FromArgb(0xAB, 0xCD, 0xEF), 0.25f);

                    foreach (int tag in new[] { 2704, 2768 })
                    {
                        SVGElement element = ById(canvas, "t" + tag);
                        Assert.Equal("#abcdef", element.GetAttribute(GetLiteral(1682)));
                        Assert.Equal("0.25", element.GetAttribute(GetLiteral(1694)));
                    }
                    // A connector tag gets a stroke but no fill.
                    Assert.Equal(1, ById(canvas, "t2494").Attributes.Count);
                    AssertOneUndoStep(canvas, before);
                }
            });
        }

        [Fact]
        public void TextStyleIsWrittenOnTheSelectedElementsOfItsTags()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Styled(2738, 2820, 1004), out canvas))
                {
                    string before = canvas.Document.DocumentElement.OuterXml;
                    Select(canvas, "g");

                    canvas.TextStyle = new TextStyle("Arial", 20f, true, true, true);

                    foreach (int tag in new[] { 2738, 2820 })
                    {
                        SVGElement element = ById(canvas, "t" + tag);
                        Assert.Equal("Arial", element.GetAttribute(GetLiteral(1874)));
                        Assert.Equal("20", element.GetAttribute(GetLiteral(1900)));
                        Assert.Equal(GetLiteral(1964), element.GetAttribute(GetLiteral(1922)));
                        Assert.Equal(GetLiteral(2000), element.GetAttribute(GetLiteral(1976)));
                        Assert.Equal(GetLiteral(2050), element.GetAttribute(GetLiteral(2016)));
                    }
                    // The text style list has no tspan tag.
                    Assert.Equal(1, ById(canvas, "t1004").Attributes.Count);
                    AssertOneUndoStep(canvas, before);

                    // Plain text takes the values off again.
                    canvas.TextStyle = new TextStyle("Arial", 20f, false, false, false);
                    Assert.False(ById(canvas, "t2738").HasAttribute(GetLiteral(1922)));
                    Assert.False(ById(canvas, "t2738").HasAttribute(GetLiteral(1976)));
                    Assert.False(ById(canvas, "t2738").HasAttribute(GetLiteral(2016)));
                }
            });
        }

        [Fact]
        public void TextBlockStyleIsWrittenOnTheSelectedElementsOfItsTagsWhenItChanges()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Styled(2820, 2738), out canvas))
                {
                    string before = canvas.Document.DocumentElement.OuterXml;
                    Select(canvas, "g");

                    // The value the control starts with changes nothing.
                    canvas.TextBlockStyle = canvas.TextBlockStyle;
                    Assert.Equal(before, canvas.Document.DocumentElement.OuterXml);

                    canvas.TextBlockStyle = new TextBlockStyle(Color.FromArgb(0x10, 0x20, 0x30), Alignment.Right, VerticalAlignment.Bottom);

                    SVGElement block = ById(canvas, "t2820");
                    Assert.Equal("#102030", block.GetAttribute(GetLiteral(2072)));
                    Assert.Equal(GetLiteral(1794), block.GetAttribute(GetLiteral(2096)));
                    Assert.Equal(GetLiteral(5594), block.GetAttribute(GetLiteral(2122)));
                    // Plain text is not among the text block style's tags.
                    Assert.Equal(1, ById(canvas, "t2738").Attributes.Count);
                    AssertOneUndoStep(canvas, before);
                }
            });
        }

        [Fact]
        public void ArrowSelectorHandsOutTheMarkersOfArrowSvg()
        {
            BehindLicence(() =>
            {
                List<Arrow> arrows = Arrows();
                Assert.Equal(new[] { "arrow", "openarrow", "circle", "diamond" }, arrows.ConvertAll(arrow => arrow.ToString()).ToArray());
                // The list is made once: every selector hands out the same Arrow objects.
                Assert.Same(arrows[0], Arrows()[0]);
                using (ArrowSelector selector = new ArrowSelector())
                {
                    Assert.Null(selector.SelectedArrow);
                    selector.SelectedIndex = 2;
                    Assert.Same(arrows[2], selector.SelectedArrow);
                }
            });
        }

        [Fact]
        public void StartArrowCopiesItsMarkerIntoTheDefinitionsAndRefersToItFromTheElementsOfItsTags()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Styled(1670, 2768, 2682), out canvas))
                {
                    string before = canvas.Document.DocumentElement.OuterXml;
                    Select(canvas, "r", "g");
                    Arrow arrow = Arrows()[0];

                    canvas.StartArrow = arrow;

                    Assert.Same(arrow, canvas.StartArrow);
                    // The marker's id is read under the hidden id name, so the reference holds
                    // the reference pieces around an empty id.
                    string reference = GetLiteral(1780) + arrow.Element().GetAttribute(GetLiteral(898)) + GetLiteral(762);
                    Assert.Equal(reference, ById(canvas, "t1670").GetAttribute(GetLiteral(1752)));
                    Assert.Equal(reference, ById(canvas, "t2768").GetAttribute(GetLiteral(1752)));
                    Assert.False(ById(canvas, "t2682").HasAttribute(GetLiteral(1752)));
                    Assert.False(ById(canvas, "r").HasAttribute(GetLiteral(1752)));
                    // The copy lands in the definitions element, looked up and made under the
                    // hidden defs name.
                    XmlNodeList markers = canvas.Document.GetElementsByTagName("marker");
                    Assert.Equal(1, markers.Count);
                    Assert.Equal(GetLiteral(2384), markers[0].ParentNode.LocalName);
                    Assert.Equal("arrow", ((XmlElement)markers[0]).GetAttribute("id"));
                    Assert.Equal(arrow.Element().InnerXml, markers[0].InnerXml);
                    Assert.Equal(Normalized(before), Normalized(UndoOnce(canvas)));

                    // The copy is looked up by the id read under the hidden name, which is empty,
                    // so it is never found and each setting copies the marker again.
                    canvas.StartArrow = arrow;
                    canvas.StartArrow = arrow;
                    Assert.Equal(2, canvas.Document.GetElementsByTagName("marker").Count);
                }
            });
        }

        [Fact]
        public void EndArrowCopiesItsMarkerUnderThePrefixedIdAndPrefixesItsChildTransforms()
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show(Styled(906, 2494), out canvas))
                {
                    string before = canvas.Document.DocumentElement.OuterXml;
                    Select(canvas, "g");
                    Arrow arrow = Arrows()[1];

                    canvas.EndArrow = arrow;

                    Assert.Same(arrow, canvas.EndArrow);
                    string markerId = GetLiteral(1794) + arrow.Element().GetAttribute(GetLiteral(898));
                    string reference = GetLiteral(1780) + markerId + GetLiteral(762);
                    Assert.Equal(reference, ById(canvas, "t906").GetAttribute(GetLiteral(1850)));
                    Assert.Equal(reference, ById(canvas, "t2494").GetAttribute(GetLiteral(1850)));
                    XmlNodeList markers = canvas.Document.GetElementsByTagName("marker");
                    Assert.Equal(1, markers.Count);
                    XmlElement marker = (XmlElement)markers[0];
                    Assert.Equal(markerId, marker.GetAttribute(GetLiteral(898)));
                    Assert.Equal(GetLiteral(2850), ((XmlElement)marker.SelectSingleNode("*")).GetAttribute(GetLiteral(1522)));
                    Assert.Equal(Normalized(before), Normalized(UndoOnce(canvas)));

                    // No arrow writes the empty reference.
                    canvas.Redo();
                    canvas.EndArrow = null;
                    Assert.Null(canvas.EndArrow);
                    Assert.False(ById(canvas, "t906").HasAttribute(GetLiteral(1850)));
                }
            });
        }

        private static string UndoOnce(VectorControl canvas)
        {
            canvas.Undo();
            Assert.False(canvas.ExecuteBehaviorPresent(Behavior.Undo));
            return canvas.Document.DocumentElement.OuterXml;
        }

        #endregion

        [Theory]
        [InlineData(1.5f, "11")]
        [InlineData(0.7f, "11")]
        [InlineData(1f, "10.5")]
        public void AlignMovesByTheExactDistanceAtAnyZoom(float zoom, string top)
        {
            BehindLicence(() =>
            {
                VectorControl canvas;
                using (Form form = Show("<svg xmlns='http://www.w3.org/2000/svg' width='300' height='200'>"
                    + "<rect id='a' x='30' y='" + top + "' width='40' height='30'/><rect id='b' x='201' y='20' width='40' height='30'/></svg>", out canvas))
                {
                    canvas.ScaleRatio = zoom;
                    Select(canvas, "a", "b");

                    canvas.Align(AlignElementsType.Top);

                    Assert.Equal(float.Parse(top, CultureInfo.InvariantCulture) - 20f, Offset(canvas, "b").Y, 3);
                }
            });
        }
    }
}
