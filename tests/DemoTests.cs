using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using EldaLix.Demo.Dashboard;
using EldaLix.Forms;
using EldaLix.SVG;
using Xunit;

using static EldaLix.Tests.Licence;

namespace EldaLix.Tests
{
    /// <summary>
    /// The demo's gauge dashboard, through Form1 as the program builds it.
    /// </summary>
    [Collection("Licence")]
    public class DemoTests
    {
        private static T Get<T>(Form1 form, string name)
        {
            return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static void Call(Form1 form, string name, params object[] arguments)
        {
            foreach (MethodInfo method in typeof(Form1).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (method.Name == name && method.GetParameters().Length == arguments.Length)
                {
                    method.Invoke(form, arguments);
                    return;
                }
            }
            throw new MissingMethodException(name);
        }

        private static XmlElement RootGroup(Form1 form)
        {
            return Get<VectorControl>(form, "vectorControl1").Document.RootElement.SelectSingleNode("*[@id='root']") as XmlElement;
        }

        [Fact]
        public void GridHoldsColumnsTimesRowsDialsLaidOut108Apart()
        {
            BehindLicence(() =>
            {
                using (Form1 form = new Form1())
                {
                    XmlElement root = RootGroup(form);
                    Assert.Equal(40 * 25, root.ChildNodes.Count);
                    SVGElement document = Get<VectorControl>(form, "vectorControl1").Document.GetElementById("id54");
                    // Column 2, row 3 of 25 rows.
                    Assert.Equal("translate(216,324)", document.GetAttribute("transform"));
                    Assert.NotNull(document.SelectSingleNode("*[@id='dir']"));
                    // Odd columns are clones of the funnel template.
                    Assert.Equal("loudou", Get<VectorControl>(form, "vectorControl1").Document.GetElementById("id26").GetAttribute("type"));
                }
            });
        }

        [Fact]
        public void AnimationTickStepsTheNeedleFiveDegreesTowardItsTarget()
        {
            BehindLicence(() =>
            {
                using (Form1 form = new Form1())
                {
                    Call(form, "vectorControl1_Loaded", form, EventArgs.Empty);
                    SVGElement dial = Get<VectorControl>(form, "vectorControl1").Document.GetElementById("id51");
                    Assert.Equal("highlight", ((XmlElement)dial.SelectSingleNode("*[@id='dir']")).GetAttribute("class"));
                    dial.SetAttribute("start", "100");
                    dial.SetAttribute("end", "40");
                    dial.Tag = true;

                    Call(form, "Animation", form, EventArgs.Empty);

                    Assert.Equal("95", dial.GetAttribute("start"));
                    Assert.Equal("translate(50,50) rotate(95) translate(-50,-50)", ((XmlElement)dial.SelectSingleNode("*[@id='dir']")).GetAttribute("transform"));
                    Assert.Equal(true, dial.Tag);
                }
            });
        }

        [Fact]
        public void ClearEmptiesTheRootAndCreateFallsBackToTheSmallestGrid()
        {
            BehindLicence(() =>
            {
                using (Form1 form = new Form1())
                {
                    Call(form, "toolStripButton1_Click", Get<ToolStripButton>(form, "toolStripButton1"), EventArgs.Empty);
                    Assert.Equal(0, RootGroup(form).ChildNodes.Count);

                    // Text that is not a number gives the smallest grid the getters allow.
                    Get<ToolStripComboBox>(form, "comboHori").Text = "many";
                    Get<ToolStripComboBox>(form, "comboVert").Text = "x";
                    Call(form, "toolStripButton1_Click", Get<ToolStripButton>(form, "toolStripButton2"), EventArgs.Empty);
                    VectorControl canvas = Get<VectorControl>(form, "vectorControl1");
                    Assert.Equal(5 * 4, canvas.Document.SelectNodes("//*[starts-with(@id,'id')]").Count);
                }
            });
        }

        [Fact]
        public void WithBothTogglesOffEveryIdleNeedleOfTheBlockJumpsToItsTargetEachTick()
        {
            BehindLicence(() =>
            {
                using (Form1 form = new Form1())
                {
                    Call(form, "vectorControl1_Loaded", form, EventArgs.Empty);
                    Get<ToolStripButton>(form, "btnRandom").Checked = false;
                    Get<ToolStripButton>(form, "btnAnimation").Checked = false;

                    Call(form, "timer_Tick", form, EventArgs.Empty);

                    int needles = 0;
                    foreach (SVGElement element in Get<List<SVGElement>>(form, "animations"))
                    {
                        XmlElement dir = element.SelectSingleNode("*[@id='dir']") as XmlElement;
                        if (dir != null)
                        {
                            needles++;
                            Assert.Equal("translate(50,50) rotate(" + element.GetAttribute("end") + ") translate(-50,-50)", dir.GetAttribute("transform"));
                        }
                    }
                    Assert.Equal(18, needles);
                }
            });
        }
    }
}
