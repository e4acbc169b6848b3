using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using EldaLix.Forms;
using EldaLix.Forms.Design;
using EldaLix.Forms.Property;
using EldaLix.SVG;
using EldaLix.Units;
using Xunit;

using static EldaLix.Tests.Licence;

namespace EldaLix.Tests
{
    /// <summary>
    /// The property grid of the control (selection, custom properties, edits), the type
    /// converters as a grid and the designer use them, and the value editors driven through an
    /// editor service the way a property grid drives them.
    /// </summary>
    [Collection("Licence")]
    public class PropertyTests
    {
        private const string TwoRects =
            "<svg xmlns='http://www.w3.org/2000/svg' width='200' height='100'>"
            + "<rect id='a' x='10' y='10' width='30' height='20'/>"
            + "<rect id='b' x='60' y='10' width='30' height='20'/></svg>";

        private static readonly BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// The grid row with the given label, looked for under every category.
        /// </summary>
        private static GridItem Row(PropertyGrid grid, string label)
        {
            GridItem root = grid.SelectedGridItem;
            while (root.Parent != null)
            {
                root = root.Parent;
            }
            foreach (GridItem category in root.GridItems)
            {
                foreach (GridItem item in category.GridItems)
                {
                    if (item.Label == label)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        [Fact]
        public void GridShowsTheSelectedElementWithItsCustomPropertiesAndAnEditChangesTheElement()
        {
            BehindLicence(() =>
            {
                using (Form form = new Form())
                {
                    form.ClientSize = new Size(700, 400);
                    VectorControl canvas = new VectorControl();
                    canvas.Dock = DockStyle.Fill;
                    PropertyGrid grid = new PropertyGrid();
                    grid.Dock = DockStyle.Right;
                    grid.Width = 300;
                    form.Controls.Add(canvas);
                    form.Controls.Add(grid);
                    canvas.PropertyGrid = grid;
                    canvas.Document.LoadXml(TwoRects);
                    canvas.AddCustomPropertyForElement("rect", new CustomPropertyItem("weight", typeof(int), 5, "Custom", "How heavy", "a"));
                    canvas.AddCustomPropertyForAllElements(new CustomPropertyItem("fill", typeof(string), "black", "Paint", "Fill paint"));
                    form.Show();
                    Application.DoEvents();

                    SVGElement a = canvas.Document.GetElementById("a") as SVGElement;
                    SVGElement b = canvas.Document.GetElementById("b") as SVGElement;
                    canvas.Document.SetSelection(a);
                    Application.DoEvents();
                    Assert.Same(a, grid.SelectedObject);
                    GridItem weight = Row(grid, "weight");
                    Assert.NotNull(weight);
                    Assert.Equal(5, weight.Value);
                    Assert.Equal("Custom", weight.PropertyDescriptor.Category);
                    Assert.Equal("How heavy", weight.PropertyDescriptor.Description);
                    Assert.NotNull(Row(grid, "ID"));

                    // A committed edit in the grid row (what the grid does when the text is
                    // entered) writes the element's attribute and is one undo step.
                    GridItem fill = Row(grid, "fill");
                    Assert.Equal("black", fill.Value);
                    MethodInfo setValue = fill.GetType().GetMethod("SetValue", AnyInstance, null, new[] { typeof(object), typeof(string).MakeByRefType() }, null);
                    object[] arguments = new object[] { "blue", null };
                    Assert.True((bool)setValue.Invoke(fill, arguments), (string)arguments[1]);
                    Assert.Equal("blue", a.GetAttribute("fill"));
                    Assert.Equal("blue", Row(grid, "fill").Value);
                    canvas.Undo();
                    Assert.False(a.HasAttribute("fill"));

                    // The element-specific property applies only to the element with its id.
                    canvas.Document.SetSelection(b);
                    Application.DoEvents();
                    Assert.Same(b, grid.SelectedObject);
                    Assert.Null(Row(grid, "weight"));
                    Assert.NotNull(Row(grid, "fill"));

                    canvas.Document.ClearSelection();
                    Application.DoEvents();
                    Assert.Null(grid.SelectedObject);
                }
            });
        }

        [Fact]
        public void GridConverterReadsTextAndWritesItsFieldsAndAnInstanceDescriptor()
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Grid));
            CultureInfo culture = CultureInfo.InvariantCulture;
            Grid grid = (Grid)converter.ConvertFromString(null, culture, "False,20,Red,False,Normal");
            Assert.Equal(new Grid(false, 20, Color.Red, false, GridType.Normal), grid);
            Assert.Equal(new Grid(false, 20, Color.LightGray, true, GridType.Line), converter.ConvertFromString(null, culture, "False,20"));
            Assert.Null(converter.ConvertFromString(null, culture, " "));

            // The text joins the fields with the list separator and a hidden string.
            string separator = culture.TextInfo.ListSeparator + Resources2.StringTable.GetLiteral(24);
            string text = converter.ConvertToString(null, culture, grid);
            Assert.Equal(new[] { "False", "20", "Red", "False", "Normal" }, text.Split(new[] { separator }, StringSplitOptions.None));

            InstanceDescriptor descriptor = (InstanceDescriptor)converter.ConvertTo(grid, typeof(InstanceDescriptor));
            Assert.Equal(grid, descriptor.Invoke());
            Assert.True(converter.GetCreateInstanceSupported(null));
            Assert.True(converter.GetPropertiesSupported(null));
            Assert.Equal(5, converter.GetProperties(null, grid, null).Count);
        }

        [Fact]
        public void GuideConverterRoundTripsThroughTextTheDesignerAndTheGridSubProperties()
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Guide));
            CultureInfo culture = CultureInfo.InvariantCulture;
            Guide guide = new Guide(false, true, Color.FromArgb(10, 20, 30));
            string text = converter.ConvertToString(null, culture, guide);
            Assert.Equal(guide, converter.ConvertFromString(null, culture, text));
            Assert.Equal(new Guide(false, false, Color.Blue), converter.ConvertFromString(null, culture, "False"));
            Assert.Null(converter.ConvertFromString(null, culture, ""));

            InstanceDescriptor descriptor = (InstanceDescriptor)converter.ConvertTo(guide, typeof(InstanceDescriptor));
            Assert.Equal(guide, descriptor.Invoke());

            // A grid edit of one sub-property makes a new value from all of them by name.
            PropertyDescriptorCollection properties = converter.GetProperties(null, guide, null);
            Assert.Equal(new[] { "Visible", "Lock", "Color" }, new[] { properties[0].Name, properties[1].Name, properties[2].Name });
            Hashtable values = new Hashtable();
            values["Visible"] = true;
            values["Lock"] = true;
            values["Color"] = Color.Red;
            Assert.Equal(new Guide(true, true, Color.Red), converter.CreateInstance(null, values));
        }

        [Fact]
        public void UnitSettingConverterReadsTextAndWritesItsFieldsAndAnInstanceDescriptor()
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(UnitSetting));
            CultureInfo culture = CultureInfo.InvariantCulture;
            UnitSetting setting = (UnitSetting)converter.ConvertFromString(null, culture, "False, Millimeter");
            Assert.Equal(new UnitSetting(false, LengthUnit.Millimeter), setting);
            Assert.Equal(new UnitSetting(true, LengthUnit.SVG_MEASURE_TYPE_UNKNOWN), converter.ConvertFromString(null, culture, "True,NoSuchUnit"));

            string separator = culture.TextInfo.ListSeparator + Resources2.StringTable.GetLiteral(24);
            Assert.Equal("False" + separator + "Millimeter", converter.ConvertToString(null, culture, setting));

            InstanceDescriptor descriptor = (InstanceDescriptor)converter.ConvertTo(setting, typeof(InstanceDescriptor));
            Assert.Equal(setting, descriptor.Invoke());
        }

        /// <summary>
        /// Stands in for the property grid: the context of the edited row and the editor service,
        /// which hands the drop-down control or dialog to a "user" that picks in it.
        /// </summary>
        private sealed class EditorHost : ITypeDescriptorContext, IWindowsFormsEditorService
        {
            private readonly Func<Control, bool> pick;
            private readonly Func<Form, DialogResult> answer;

            public EditorHost(Func<Control, bool> pick, Func<Form, DialogResult> answer)
            {
                this.pick = pick;
                this.answer = answer;
            }

            public Control Dropped;
            public bool Closed;

            public object Edit(UITypeEditor editor, object value)
            {
                return editor.EditValue(this, this, value);
            }

            public void DropDownControl(Control control)
            {
                this.Dropped = control;
                this.pick(control);
            }

            public void CloseDropDown()
            {
                this.Closed = true;
            }

            public DialogResult ShowDialog(Form dialog)
            {
                return this.answer(dialog);
            }

            public object GetService(Type serviceType)
            {
                return serviceType == typeof(IWindowsFormsEditorService) ? this : null;
            }

            public object Instance
            {
                get { return this; }
            }

            public IContainer Container
            {
                get { return null; }
            }

            public PropertyDescriptor PropertyDescriptor
            {
                get { return null; }
            }

            public bool OnComponentChanging()
            {
                return true;
            }

            public void OnComponentChanged()
            {
            }
        }

        /// <summary>
        /// A host whose user clicks the list entry shown as <paramref name="entry"/> (checking
        /// first which entry the editor selected for the old value).
        /// </summary>
        private static EditorHost Picking(string entry, int expectedSelection)
        {
            return new EditorHost(control =>
            {
                ListBox list = (ListBox)control;
                Assert.Equal(expectedSelection, list.SelectedIndex);
                list.SelectedIndex = list.FindStringExact(entry);
                return true;
            }, null);
        }

        private static UITypeEditor Editor(string typeName)
        {
            return (UITypeEditor)Activator.CreateInstance(typeof(VectorControl).Assembly.GetType(typeName, true), true);
        }

        [Fact]
        public void DesignListEditorsReturnThePickedHatchDashAndWidth()
        {
            BehindLicence(() =>
            {
                EditorHost host = Picking("ForwardDiagonal", 0);
                Hatch hatch = (Hatch)host.Edit(new HatchEditor(), new Hatch(Color.White, EldaLix.SVG.HatchStyle.None, Color.Navy));
                Assert.True(host.Closed);
                Assert.Equal(new Hatch(Color.White, EldaLix.SVG.HatchStyle.ForwardDiagonal, Color.Navy), hatch);

                host = Picking("4 2 1 2", 0);
                Assert.Equal("4 2 1 2", host.Edit(new StrokeStyleEditor(), "none"));
                Assert.True(host.Closed);

                host = Picking("2.5", 3);
                Assert.Equal(2.5f, host.Edit(new StrokeWidthEditor(), 1f));

                // Closing the list without a pick keeps the value.
                host = new EditorHost(control => true, null);
                Assert.Equal(1f, host.Edit(new StrokeWidthEditor(), 1f));
                Assert.IsType<ListStrokeWidth>(host.Dropped);
            });
        }

        [Fact]
        public void ArrowEndEditorReturnsThePickedArrowForTheSameEnd()
        {
            BehindLicence(() =>
            {
                EditorHost host = Picking("openarrow", -1);
                object picked = host.Edit(Editor("ArrowDesign.ArrowEndEditor"), new EldaLix.ArrowHeads.ArrowHead(null, null, true, "none"));
                EldaLix.ArrowHeads.ArrowHead head = (EldaLix.ArrowHeads.ArrowHead)picked;
                Assert.Equal("openarrow", head.GetArrow().ToString());
                Assert.True(head.EndArrow);
                Assert.True(((ArrowSelector)host.Dropped).EndArrow);
            });
        }

        [Fact]
        public void FontSizeAndFontFamilyEditorsReturnThePickedEntry()
        {
            BehindLicence(() =>
            {
                EditorHost host = Picking("24", 4);
                Assert.Equal(24f, host.Edit(Editor("FontSizeEditors.FontSizeEditor"), 12f));
                Assert.True(host.Closed);

                string family = FontFamily.Families[0].Name;
                host = Picking(family, -1);
                Assert.Equal(family, host.Edit(Editor("FontPicker.FontFamilyEditor"), "No such family"));
                Assert.True(host.Closed);
            });
        }

        [Fact]
        public void NumericUpDownEditorReturnsTheValueSetInItsBox()
        {
            BehindLicence(() =>
            {
                EditorHost host = new EditorHost(control =>
                {
                    NumericUpDown box = (NumericUpDown)control;
                    Assert.Equal(0.5m, box.Value);
                    Assert.Equal(1m, box.Maximum);
                    box.Value = 0.8m;
                    return true;
                }, null);
                Assert.Equal(0.8f, host.Edit(Editor("NumericEditors.NumericUpDownEditor"), 0.5f));
            });
        }

        [Fact]
        public void ActionDialogEditorReturnsTheActionSetInTheDialogOnOk()
        {
            BehindLicence(() =>
            {
                SvgParsing.TypedValue message = new SvgParsing.TypedValue(ActionModel.ActionKind.Message, "hello");
                EditorHost host = new EditorHost(null, dialog =>
                {
                    Type type = dialog.GetType();
                    Assert.True(((RadioButton)type.GetField("radioMessage", AnyInstance).GetValue(dialog)).Checked);
                    Assert.Equal("hello", ((TextBox)type.GetField("textMessage", AnyInstance).GetValue(dialog)).Text);
                    ((RadioButton)type.GetField("radioMail", AnyInstance).GetValue(dialog)).Checked = true;
                    ((TextBox)type.GetField("textMail", AnyInstance).GetValue(dialog)).Text = "someone@example.org";
                    return DialogResult.OK;
                });
                UITypeEditor editor = Editor("DialogEditors.FontDialogEditor");
                Assert.Equal(UITypeEditorEditStyle.Modal, editor.GetEditStyle(host));
                Assert.Equal(new SvgParsing.TypedValue(ActionModel.ActionKind.Mail, "someone@example.org"), host.Edit(editor, message));

                host = new EditorHost(null, dialog => DialogResult.Cancel);
                Assert.Equal(message, host.Edit(editor, message));
            });
        }

        [Fact]
        public void ColorListDrawsTheHighlightBehindAHighlightedRow()
        {
            BehindLicence(() =>
            {
                using (ColorListDrawing.OwnerDrawComboBox box = new ColorListDrawing.OwnerDrawComboBox())
                using (Bitmap bitmap = new Bitmap(200, 18))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    box.Items.AddUnique(Color.Red);
                    box.Items.AddUnique(Color.Green);
                    box.Items.AddUnique(Color.Blue);
                    graphics.Clear(Color.White);
                    ColorListDrawing.ColorListItemPainter painter = new ColorListDrawing.ColorListItemPainter(box);
                    DrawItemEventArgs args = new DrawItemEventArgs(graphics, SystemFonts.DefaultFont, new Rectangle(0, 0, 200, 18), 1,
                        DrawItemState.Selected | DrawItemState.Focus, SystemColors.HighlightText, SystemColors.Highlight);
                    painter.DrawItem(box, args);
                    // Between the swatch and the name the row shows the highlight colour.
                    Assert.Equal(SystemColors.Highlight.ToArgb(), bitmap.GetPixel(40, 9).ToArgb());
                }
            });
        }
    }
}
