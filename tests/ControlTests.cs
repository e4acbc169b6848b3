using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EldaLix.Forms;
using EldaLix.SVG;
using Xunit;

using static EldaLix.Tests.Licence;

namespace EldaLix.Tests
{
    /// <summary>
    /// The control layer: construction behind the licence check, the designer's settings, and
    /// the edit commands on a loaded document.
    /// </summary>
    [Collection("Licence")]
    public class ControlTests
    {
        private const string TwoRects =
            "<svg xmlns='http://www.w3.org/2000/svg' width='200' height='100'>"
            + "<rect id='a' x='10' y='10' width='30' height='20'/>"
            + "<rect id='b' x='60' y='10' width='30' height='20'/></svg>";

        private static VectorControl CreateLoaded()
        {
            VectorControl control = new VectorControl();
            control.Document.LoadXml(TwoRects);
            return control;
        }

        [Fact]
        public void ParameterlessControlHoldsADocument()
        {
            BehindLicence(() =>
            {
                using (VectorControl control = new VectorControl())
                {
                    Assert.NotNull(control.Document);
                    Assert.Null(control.Document.RootElement);
                    Assert.False(control.ExecuteBehaviorPresent(Behavior.SelectAll));

                    control.Document.LoadXml(TwoRects);
                    Assert.NotNull(control.Document.RootElement);
                    Assert.Equal(2, control.Document.RootElement.ChildElements.Count);
                }
            });
        }

        [Fact]
        public void DesignerSettingsMeanWhatTheDemoIntends()
        {
            BehindLicence(() =>
            {
                using (VectorControl control = new VectorControl())
                {
                    // The values Form1.Designer.cs writes as casts.
                    control.ConnectionType = (ConnectionType)3;
                    control.CurrentOperator = (Operator)1;
                    control.DefaultProperties = (PropertyCategory)127;
                    control.TransformBehavior = (TransformBehavior)47;
                    control.VisualAlignment = (VisualAlignment)7;
                    control.ProtectType = (ProtectType)0;
                    control.DocumentSize = new System.Drawing.Size(744, 1052);

                    Assert.Equal(ConnectionType.Dynamic, control.ConnectionType);
                    Assert.Equal(Operator.Browser, control.CurrentOperator);
                    Assert.Equal(PropertyCategory.All, control.DefaultProperties);
                    Assert.Equal(TransformBehavior.All, control.TransformBehavior);
                    Assert.Equal(VisualAlignment.All, control.VisualAlignment);
                    Assert.Equal(ProtectType.None, control.ProtectType);
                    foreach (TransformBehavior part in new[] { TransformBehavior.Translate, TransformBehavior.Scale, TransformBehavior.Rotate, TransformBehavior.Skew })
                    {
                        Assert.Equal(part, control.TransformBehavior & part);
                    }
                }
            });
        }

        [Fact]
        public void BehaviorsFollowTheSelection()
        {
            BehindLicence(() =>
            {
                using (VectorControl control = CreateLoaded())
                {
                    SVGElement a = control.Document.GetElementById("a");
                    SVGElement b = control.Document.GetElementById("b");

                    Assert.True(control.ExecuteBehaviorPresent(Behavior.SelectAll));
                    Assert.False(control.ExecuteBehaviorPresent(Behavior.Delete));
                    Assert.False(control.ExecuteBehaviorPresent(Behavior.Copy));
                    Assert.False(control.ExecuteBehaviorPresent(Behavior.SelectNone));

                    control.Document.SetSelection(a);
                    Assert.True(control.ExecuteBehaviorPresent(Behavior.Delete));
                    Assert.True(control.ExecuteBehaviorPresent(Behavior.Copy));
                    Assert.True(control.ExecuteBehaviorPresent(Behavior.Cut));
                    Assert.True(control.ExecuteBehaviorPresent(Behavior.Transform));
                    Assert.True(control.ExecuteBehaviorPresent(Behavior.AdjustLayer));
                    Assert.False(control.ExecuteBehaviorPresent(Behavior.Group));
                    Assert.False(control.ExecuteBehaviorPresent(Behavior.UnGroup));

                    control.Document.SetSelectionFromArray(new[] { a, b });
                    Assert.True(control.ExecuteBehaviorPresent(Behavior.Group));
                    Assert.True(control.ExecuteBehaviorPresent(Behavior.AlignElements));
                    Assert.True(control.ExecuteBehaviorPresent(Behavior.AdjustSize));
                    Assert.False(control.ExecuteBehaviorPresent(Behavior.Distriute));
                }
            });
        }

        [Fact]
        public void DeleteRemovesTheSelectionAsOneUndoStep()
        {
            BehindLicence(() =>
            {
                using (VectorControl control = CreateLoaded())
                {
                    SVGElement a = control.Document.GetElementById("a");
                    control.Document.SetSelection(a);

                    control.Delete();

                    Assert.Null(control.Document.GetElementById("a"));
                    Assert.NotNull(control.Document.GetElementById("b"));
                    Assert.Equal(0, control.Document.GetSelection().Count);
                    Assert.True(control.ExecuteBehaviorPresent(Behavior.Undo));
                }
            });
        }

        [Fact]
        public void CopyPutsTheSelectionOnTheClipboard()
        {
            BehindLicence(() =>
            {
                using (VectorControl control = CreateLoaded())
                {
                    control.Document.SetSelection(control.Document.GetElementById("a"));

                    control.Copy();

                    IDataObject data = Clipboard.GetDataObject();
                    Assert.True(data.GetDataPresent(Resources2.StringTable.GetLiteral(2428)));
                    string text = data.GetData(Resources2.StringTable.GetLiteral(2428)).ToString();
                    Assert.Contains("id=\"a\"", text);
                    Assert.DoesNotContain("id=\"b\"", text);
                    Assert.Contains("translate(20,20)", text);

                }
            });
        }

        [Fact]
        public void RenderedElementsAreTheClickTargets()
        {
            BehindLicence(() =>
            {
                using (VectorControl control = CreateLoaded())
                {
                    control.Size = new System.Drawing.Size(400, 300);
                    SVGElement a = control.Document.GetElementById("a");
                    SVGElement b = control.Document.GetElementById("b");

                    // With the default 400-pixel margin the page lies outside the client area: the
                    // elements are listed though not drawn, and hit testing still works on them.
                    control.GetBackBuffer();
                    Assert.True(control.ConnectionTargets.Contains(a));
                    Assert.Same(a, control.GetElementAtLocation(System.Drawing.Point.Round(control.PointViewToClient(new System.Drawing.PointF(25, 20)))));

                    control.CanvasMargin = new Margin(10, 10, 10, 10);
                    control.RenderBackBuffer(true, control.ClientRectangle);
                    // Elements compare by reference here: xunit would compare them as node lists.
                    Assert.True(control.ConnectionTargets.Contains(a));
                    Assert.True(control.ConnectionTargets.Contains(b));

                    System.Drawing.PointF centreOfA = control.PointViewToClient(new System.Drawing.PointF(25, 20));
                    Assert.Same(a, control.GetElementAtLocation(System.Drawing.Point.Round(centreOfA)));
                    System.Drawing.PointF outside = control.PointViewToClient(new System.Drawing.PointF(150, 80));
                    Assert.Null(control.GetElementAtLocation(System.Drawing.Point.Round(outside)));

                    // A removed element stops being a target.
                    a.ParentNode.RemoveChild(a);
                    Assert.False(control.ConnectionTargets.Contains(a));
                    Assert.True(control.ConnectionTargets.Contains(b));
                }
            });
        }

        [Fact]
        public void ConnectionPointPaintingIsOfferedToTheHandler()
        {
            BehindLicence(() =>
            {
                using (VectorControl control = CreateLoaded())
                {
                    SVGTransformableElement a = (SVGTransformableElement)control.Document.GetElementById("a");
                    Assert.False(control.PaintCustomConnectionPoint(null, a, new System.Drawing.PointF(1, 2), 3));

                    EldaLix.SVG.Paint.PaintConnectablePointEventArgs seen = null;
                    control.PaintConnectablePoint += (sender, e) =>
                    {
                        seen = (EldaLix.SVG.Paint.PaintConnectablePointEventArgs)e;
                        seen.Handled = true;
                    };
                    Assert.True(control.PaintCustomConnectionPoint(null, a, new System.Drawing.PointF(1, 2), 3));
                    Assert.Same(a, seen.Element);
                    Assert.Equal(new System.Drawing.PointF(1, 2), seen.Point);
                    Assert.Equal(3, seen.Index);
                }
            });
        }

        [Fact]
        public void EnteredTextReachesTheToolsThroughScaleChanged3()
        {
            BehindLicence(() =>
            {
                using (VectorControl control = CreateLoaded())
                {
                    EventArguments.ElementValueEventArgs seen = null;
                    control.ScaleChanged3 += (sender, e) => seen = e;
                    control.CurrentOperator = Operator.TextBlock;

                    control.OnScaleChanged2("ab");

                    Assert.NotNull(seen);
                    Assert.Equal("ab", seen.Value);
                    Assert.Equal(ImeMode.On, control.ImeMode);
                }
            });
        }
    }
}
