/*
 * Builds a demo sheet of speed gauges in an SVG vector control and animates a block of them with
 * two WinForms timers. The constructor loads an embedded SVG template and fills its 'root' group
 * with a grid of cells: gauge groups on even columns and copies of the template's 'loudou' element
 * on odd columns. The control's Loaded event then restyles a rectangular block of those cells,
 * records them in the animations list and starts both timers. The slow timer picks target angles
 * and stores them in each element's 'end' attribute. The fast timer walks flagged needles from
 * 'start' toward 'end', with each element's Tag telling whether a move is pending (true) or the
 * element is idle (false).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;

using EldaLix.SVG;
using EldaLix.SVG.BasicShapes;
using EldaLix.SVG.Paths;
using EldaLix.SVG.Document;
using EldaLix.Forms;

using ArrayList = System.Collections.ArrayList;
using Point = EldaLix.SVG.DataType.SVGPoint;
using Math = System.Math;

namespace EldaLix.Demo.Dashboard
{
    /// <summary>
    /// 主窗体
    /// </summary>
    public partial class Form1 : Form
    {
        #region Member Variables
        /// <summary>
        /// 刻度盘缺口角度
        /// </summary>
        private int angle = 20;

        /// <summary>
        /// 刻度盘半径
        /// </summary>
        private int r = 50;

        /// <summary>
        /// 指针中心圆的半径
        /// </summary>
        private int innerR = 3;

        /// <summary>
        /// 刻度的长度
        /// </summary>
        private int edge = 5;

        /// <summary>
        /// 普通动画状态下每次旋转的增量
        /// </summary>
        private int step = 5;

        /// <summary>
        /// 保存所有动画元素
        /// </summary>
        private List<SVGElement> animations = new List<SVGElement>();
        #endregion

        #region 构造和销毁
        /// <summary>
        /// Slow timer: every 200 ms timer_Tick chooses new needle targets.
        /// </summary>
        private Timer totalTimer = new Timer();
        /// <summary>
        /// Fast timer: every 40 ms Animation advances flagged elements by one step, so a needle
        /// turns step degrees per tick.
        /// </summary>
        private Timer animationTimer = new Timer();
        /// <summary>
        /// 构造器
        /// </summary>
        public Form1()
        {
            InitializeComponent();

            // Builds the grid without starting the timers; the Loaded handler subscribed below
            // picks the animated block and starts them.
            this.InitSVGDocument();

            vectorControl1.CurrentOperator = Operator.Browser;

            vectorControl1.Loaded += new EventHandler(this.vectorControl1_Loaded);

            this.totalTimer.Interval = 200;
            this.totalTimer.Enabled = false;
            this.totalTimer.Tick += new EventHandler(this.timer_Tick);

            this.animationTimer.Interval = 40;
            this.animationTimer.Enabled = false;
            this.animationTimer.Tick += new EventHandler(this.Animation);
        }
        #endregion

        #region Properties

        private SVGTransformableElement rootElement;
        /// <summary>
        /// Looks up the child with id 'root' under the document's root element once and caches it;
        /// it stays null while the document has no root element. ClearElements resets the cache
        /// because reloading the template replaces the node it points at.
        /// </summary>
        private SVGTransformableElement RootElement
        {
            get
            {
                if (rootElement == null && vectorControl1.Document.RootElement != null)
                {
                    rootElement = vectorControl1.Document.RootElement.SelectSingleNode("*[@id='root']") as SVGTransformableElement;
                }
                return rootElement;
            }
        }

        private int HoriNumber
        {
            get
            {
                int count = 40;
                // int.TryParse sets count to 0 when the text is not a number, so the 40 above is
                // not kept and such text yields the minimum of 5.
                int.TryParse(this.comboHori.Text, out count);
                count = count < 5 ? 5 : count;
                return count;
            }
        }

        private int VertNumber
        {
            get
            {
                int count = 25;
                // Same parse rule, with a minimum of 4 rows.
                int.TryParse(this.comboVert.Text, out count);
                count = count < 4 ? 4 : count;
                return count;
            }
        }

        private int HoriAnimation
        {
            get
            {
                int count = 3;
                // Items such as '5 ' still parse, since the default integer style allows trailing
                // white space; anything below 1 becomes 1.
                int.TryParse(this.comboAnimationHori.Text, out count);
                count = count < 1 ? 1 : count;
                return count;
            }
        }

        private int VertAnimation
        {
            get
            {
                int count = 2;
                int.TryParse(this.comboAnimationVert.Text, out count);
                count = count < 1 ? 1 : count;
                return count;
            }
        }
        #endregion

        #region 公有方法
        /// <summary>
        ///  初始化文档
        /// </summary>
        private void InitSVGDocument()
        {
            SVGDocument doc = vectorControl1.Document;
            doc.LoadXml(this.GetTemplateString());

            // Fills the freshly loaded template without starting the timers.
            this.GenerateElements();
        }

        private void ClearElements()
        {
            // The list refers to nodes of the old document, so it is emptied before the template
            // is reloaded.
            this.animations.Clear();

            SVGDocument doc = vectorControl1.Document;
            doc.DocumentElement.RemoveAll();
            doc.LoadXml(this.GetTemplateString());

            // Forces RootElement to search the reloaded document again.
            this.rootElement = null;

            this.animationTimer.Enabled = false;
            this.totalTimer.Enabled = false;
        }

        private void GenerateElements()
        {
            this.GenerateElements(false);
        }

        private void GenerateElements(bool initTimer)
        {
            SVGElement root = this.RootElement;
            SVGDocument doc = vectorControl1.Document;

            // Grid pitch in user units: a gauge is 2 * r = 100 wide, so 8 units separate
            // neighbouring cells.
            int oneWidth = 108 * 1;
            XmlElement dashboardNode = this.CreateDashboardNode();
            // When the template has no 'loudou' element this is null and every cell becomes a
            // gauge.
            SVGElement loudou = doc.GetElementById("loudou");

            int cols = this.HoriNumber;
            int rows = this.VertNumber;
            for (int i = 0; i < cols; i++)
            {
                for (int j = 0; j < rows; j++)
                {
                    XmlElement node = null;
                    if (i % 2 != 0 && loudou != null)
                    {
                        node = loudou.Clone() as XmlElement;
                    }
                    else
                    {
                        node = dashboardNode.Clone() as XmlElement;
                    }
                    // Ids are numbered column by column from 1: with 25 rows, column 2, row 3 gets
                    // id54 and translate(216,324). vectorControl1_Loaded and timer_Tick rebuild
                    // ids with the same formula, so they rely on the row count being unchanged
                    // since the grid was built.
                    node.SetAttribute("id", "id" + (i * rows + j + 1).ToString());
                    string transform = "translate(" + (i * oneWidth) + "," + (j * oneWidth) + ")";
                    node.SetAttribute("transform", transform);
                    root.AppendChild(node);
                }
            }

            if (initTimer)
            {
                // Runs the same setup as the control's Loaded event, so the new cells are restyled
                // and the timers restart.
                this.vectorControl1_Loaded(vectorControl1, EventArgs.Empty);
            }
        }

        private string GetTemplateString()
        {
            // Reads the SVG template embedded in this assembly under the resource name below; if
            // that resource is absent the stream is null and the StreamReader constructor throws.
            Assembly assembly = Assembly.GetAssembly(Type.GetType("EldaLix.Demo.Dashboard.Form1"));
            if (assembly != null)
            {
                Stream stream = assembly.GetManifestResourceStream("EldaLix.Demo.Dashboard.base.svg");
                StreamReader sr = new StreamReader(stream);
                string templet = sr.ReadToEnd();
                stream.Position = 0;

                return templet;
            }
            return string.Empty;
        }

        private XmlElement CreateDashboardNode()
        {
            // 表盘
            SVGDocument doc = vectorControl1.Document;
            // Builds one gauge as an unattached 'g' group centred at (r, r): outer circle, a scale
            // arc with a gap at the bottom, major and minor ticks, two labels, the needle and a
            // hub circle. Angles are measured from straight down, growing toward the left and then
            // the top, through x = r - radius * sin and y = r + radius * cos.
            XmlElement g = doc.CreateElement("g");
            // 外边线
            XmlElement c = doc.CreateElement("circle");
            c.SetAttribute("cx", r.ToString());
            c.SetAttribute("cy", r.ToString());
            c.SetAttribute("r", r.ToString());
            c.SetAttribute("class", "outsideedge");
            g.AppendChild(c);

            // 缺口部分两条边线
            float theta = (float)(angle / 180f * Math.PI);
            XmlElement path = doc.CreateElement("path");
            path.SetAttribute("class", "normal");
            int rr = r - this.edge;
            // With angle 20 and rr 45 this is about (34.6, 92.3), the left end of the gap; x2
            // mirrors it at about 65.4 with the same y.
            float x = (float)(r - rr * Math.Sin(theta));
            float y = (float)(r + rr * Math.Cos(theta));
            float x2 = (float)(r + rr * Math.Sin(theta));
            // Large-arc and sweep flags of 1 take the long way round, so the arc covers 360 - 2 *
            // angle = 320 degrees and leaves a 40 degree gap centred at the bottom.
            path.SetAttribute("d", string.Format("M{0} {1}A{2} {3} 0 1 1 {4} {5}", x, y, rr, rr, x2, y));
            g.AppendChild(path);

            // 刻度
            x = 0;
            y = 0;
            // Four equal intervals over the 320 degree scale give aAngle = 80, so major ticks fall
            // at 20, 100, 180, 260 and 340 degrees.
            int aAngle = (360 - 2 * angle) / (6 - 2);
            for (int i = 0; i <= 6 - 2; i++)
            {
                double lineTheta = (angle + i * aAngle) / 180f * Math.PI;
                x = (float)(r - rr*Math.Sin(lineTheta));
                y = (float)(r + rr*Math.Cos(lineTheta));
                // Major ticks run inward from radius rr (45) to rr - edge (40).
                float ex = rr - this.edge;
                float ex2 = (float)(r - ex * Math.Sin(lineTheta));
                float ey = (float)(r + ex * Math.Cos(lineTheta));

                XmlElement line = doc.CreateElement("line");
                line.SetAttribute("x1", x.ToString());
                line.SetAttribute("y1", y.ToString());
                line.SetAttribute("x2", ex2.ToString());
                line.SetAttribute("y2", ey.ToString());
                line.SetAttribute("class", "normal");
                g.AppendChild(line);

                // A half-length tick, from radius 45 to 42.5, sits aAngle / 2 beyond each major
                // tick: at 60, 140, 220, 300 and 380 degrees.
                lineTheta = (float)(angle + i * aAngle + aAngle * 0.5f) / 180f * Math.PI;
                x = (float)(r - rr * Math.Sin(lineTheta));
                y = (float)(r + rr * Math.Cos(lineTheta));
                ex = rr - 0.5f * this.edge;
                ex2 = (float)(r - ex * Math.Sin(lineTheta));
                ey = (float)(r + ex * Math.Cos(lineTheta));

                line = doc.CreateElement("line");
                line.SetAttribute("id", "line");
                line.SetAttribute("x1", x.ToString());
                line.SetAttribute("y1", y.ToString());
                line.SetAttribute("x2", ex2.ToString());
                line.SetAttribute("y2", ey.ToString());
                line.SetAttribute("class", "normal");
                g.AppendChild(line);
            }

            // 文本
            string text = "时 速";
            XmlElement t = doc.CreateElement("text");
            t.InnerText = text;
            t.SetAttribute("font-family", "simsun");
            t.SetAttribute("font-size", "10");
            t.SetAttribute("class", "text");
            // The width comes from the label's bounding box before it is appended, and x = r -
            // width / 2 centres it; y = r * 2 / 3, about 33.3, puts it above the hub.
            RectangleF rect = (t as SVGTransformableElement).GetBBox().GDIRect;
            float width = rect.Width;
            t.SetAttribute("x", (r - width / 2).ToString());
            t.SetAttribute("y", (r * 2f / 3).ToString());
            g.AppendChild(t);

            text = "km/h";
            t = doc.CreateElement("text");
            t.InnerText = text;
            t.SetAttribute("font-family", "simsun");
            t.SetAttribute("font-size", "10");
            t.SetAttribute("class", "text");
            width = (t as SVGTransformableElement).GetBBox().GDIRect.Width;
            t.SetAttribute("x", (r - width / 2).ToString());
            // r + r / 2 is integer arithmetic, giving 75, so this label sits below the hub.
            t.SetAttribute("y", (r + r / 2).ToString());
            g.AppendChild(t);

            // 方向针
            XmlElement p = doc.CreateElement("line");
            // The timers find the needle by the id 'dir'; unrotated it runs from the hub to the
            // scale start at 20 degrees, the same point as the arc's left end.
            p.SetAttribute("id", "dir");
            x = (float)(r - rr * Math.Sin(theta));
            y = (float)(r + rr * Math.Cos(theta));
            p.SetAttribute("x1", x.ToString());
            p.SetAttribute("y1", y.ToString());
            p.SetAttribute("x2", r.ToString());
            p.SetAttribute("y2", r.ToString());
            p.SetAttribute("class", "normal");
            g.AppendChild(p);

            XmlElement cc = doc.CreateElement("circle");
            cc.SetAttribute("cx", r.ToString());
            cc.SetAttribute("cy", r.ToString());
            cc.SetAttribute("r", this.innerR.ToString());
            cc.SetAttribute("class", "insideedge");
            g.AppendChild(cc);
            return g;
        }

        /// <summary>
        /// Takes the cells in columns 2 to 1 + HoriAnimation and rows 0 to VertAnimation - 1,
        /// restyles them and registers them in animations. With 25 rows and the default 6 by 6 this
        /// is columns 2 to 7 and rows 0 to 5, so column 2 holds id51 to id56.
        /// </summary>
        private void vectorControl1_Loaded(object sender, EventArgs e)
        {
            SVGTransformableElement g = this.RootElement;

            int rows = this.VertNumber;
            int cols = this.HoriAnimation;
            int rs = this.VertAnimation;
            for (int i = 0; i < rs; i++)
            {
                for (int j = 2; j < 2 + cols; j++)
                {
                    SVGElement element = g.OwnerDocument.GetElementById("id" + (rows * j + i + 1));
                    if (element != null)
                    {
                        // 'loudou' copies only change the class of their 'top' child; gauges get
                        // new classes on their first child, on every 'normal' line and on the hub.
                        if (element.GetAttribute("type") == "loudou")
                        {
                            XmlElement gradient = element.SelectSingleNode("*[@class='top']") as XmlElement;
                            if (gradient != null)
                            {
                                gradient.SetAttribute("class", "colorTop");
                            }
                        }
                        else
                        {
                            XmlElement gradient = element.FirstChildElement;
                            gradient.SetAttribute("class", "outsidegradient");

                            XmlNodeList lines = element.SelectNodes("*[@class='normal']");
                            foreach (XmlElement line in lines)
                            {
                                line.SetAttribute("class", "highlight");
                            }

                            gradient = element.SelectSingleNode("*[@class='insideedge']") as XmlElement;
                            if (gradient != null)
                            {
                                gradient.SetAttribute("class", "gradientinsideedge");
                            }
                        }
                        animations.Add(element);
                        // false marks the element as registered but idle; timer_Tick flags only
                        // elements whose Tag is not null.
                        element.Tag = false;
                    }
                }
            }

            // Re-appends the block plus a one-cell margin (columns 1 to cols + 2, rows 0 to rs) as
            // the last children of the document's root element. AppendChild on a node already in
            // the tree moves it, so these cells end up after all others in document order.
            for (int i = 0; i < rs + 1; i++)
            {
                for (int j = 1; j < cols + 3; j++)
                {
                    SVGElement element = g.OwnerDocument.GetElementById("id" + (rows * j + i + 1));
                    if (element != null)
                    {
                        vectorControl1.Document.RootElement.AppendChild(element);
                    }
                }
            }

            // Both timers look up or iterate these cells, so they start only after the block is
            // registered.
            this.totalTimer.Enabled = true;
            this.animationTimer.Enabled = true;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // While the left button is down and the control holds mouse capture, the tick leaves
            // the document unchanged.
            if (Control.MouseButtons == MouseButtons.Left && vectorControl1.Capture)
            {
                return;
            }

            Random ran = new Random();
            if (this.btnRandom.Checked)
            {
                // Picks one cell of the animated block: a column from 2 to 1 + HoriAnimation (Next
                // excludes its upper bound) and a row offset from 1 to VertAnimation, matching the
                // id formula of vectorControl1_Loaded.
                int horiNumber = ran.Next(2, 2 + this.HoriAnimation);
                int number = this.VertNumber * horiNumber + ran.Next(1, 1 + this.VertAnimation);
                SVGElement element = vectorControl1.Document.GetElementById("id" + number);
                if (element == null)
                {
                    return;
                }
                // An element whose previous move is still pending keeps its target.
                if (element.Tag is bool && (bool)element.Tag == true)
                {
                    return;
                }

                int startAngle = 0;
                int.TryParse(element.GetAttribute("start"), out startAngle);
                int start = 0;
                // Targets lie between 0 and 320 and are drawn on the side of the current angle
                // with more room. A start of 200 exceeds 321 - 200 = 121, so the range becomes [0,
                // 200); a start of 100 does not exceed 221, so it becomes [100, 321). A missing or
                // non-numeric 'start' reads as 0.
                int end = 360 - 2 * this.angle + 1;
                if (startAngle > end - startAngle)
                {
                    end = startAngle;
                }
                else
                {
                    start = startAngle;
                }
                int endAngle = ran.Next(start, end);
                element.SetAttribute("end", endAngle.ToString());
                // With animation on, only the target is stored and Tag becomes true so Animation
                // walks the needle there. Otherwise, or when Tag is null, the needle jumps
                // straight to the target below.
                if (element.Tag != null && this.btnAnimation.Checked)
                {
                    element.Tag = true;
                    return;
                }
                XmlElement dir = element.SelectSingleNode("*[@id='dir']") as XmlElement;
                if (dir == null)
                {
                    return;
                }
                // Rotates about the gauge centre (r, r). Rotating by a turns the needle to scale
                // angle 20 + a, so targets from 0 to 320 span the scale from 20 to 340 degrees.
                dir.SetAttribute("transform", "translate(" + this.r + "," + this.r + ")" + " rotate(" + endAngle + ") translate(" + (-this.r) + "," + (-this.r) + ")");
            }
            else
            {
                // Outside random mode every registered element gets a new target on each tick, by
                // the same rules as above.
                foreach (SVGElement element in this.animations)
                {
                    if (element.Tag is bool && (bool)element.Tag == true)
                    {
                        continue;
                    }
                    int startAngle = 0;
                    int.TryParse(element.GetAttribute("start"), out startAngle);
                    int start = 0;
                    int end = 360 - 2 * this.angle + 1;
                    if (startAngle > end - startAngle)
                    {
                        end = startAngle;
                    }
                    else
                    {
                        start = startAngle;
                    }

                    int endAngle = ran.Next(start, end);
                    element.SetAttribute("end", endAngle.ToString());
                    if (element.Tag != null && this.btnAnimation.Checked)
                    {
                        element.Tag = true;
                        continue;
                    }
                    XmlElement dir = element.SelectSingleNode("*[@id='dir']") as XmlElement;
                    if (dir == null)
                    {
                        continue;
                    }
                    dir.SetAttribute("transform", "translate(" + this.r + "," + this.r + ")" + " rotate(" + endAngle + ") translate(" + (-this.r) + "," + (-this.r) + ")");
                }
            }
        }

        private void Animation(object sender, EventArgs e)
        {
            if (Control.MouseButtons == MouseButtons.Left && vectorControl1.Capture)
            {
                return;
            }

            // Each pass handles the elements whose Tag is true: 'loudou' copies slide their first
            // rect, and gauges turn their needle one step toward 'end'.
            vectorControl1.Document.DoAction(() =>
            {
                foreach (SVGElement element in this.animations)
                {
                    if (!(element.Tag is bool && (bool)element.Tag == true))
                    {
                        continue;
                    }
                    if (element.GetAttribute("type") == "loudou")
                    {
                        SVGRectElement rect = element.FirstChildElement as SVGRectElement;
                        if (rect != null && this.btnAnimation.Checked)
                        {
                            var t = rect.Height;
                            float height = t.Value;
                            float y = rect.Y.Value;
                            // The rect's top moves down by 4 while its height shrinks by 4, so y +
                            // height stays the same. For example, y 36 and height 44 would become
                            // 40 and 40, which reaches the limit, so y 0 and height 80 are written
                            // instead. Tag is never cleared here, so these elements keep moving on
                            // every pass and timer_Tick passes over them.
                            y = y + 4;
                            height = height - 4;
                            if (y >= 40)
                            {
                                height = 80;
                                y = 0f;
                            }
                            rect.Y = y;
                            rect.Height = height;
                        }
                        continue;
                    }
                    XmlElement dir = element.SelectSingleNode("*[@id='dir']") as XmlElement;
                    if (dir == null)
                    {
                        return;
                    }
                    int start = 0;
                    int.TryParse(element.GetAttribute("start"), out start);
                    int end = 0;
                    int.TryParse(element.GetAttribute("end"), out end);

                    // A needle already on its target clears its flag.
                    if (end == start)
                    {
                        element.Tag = false;
                        return;
                    }

                    int d = start - end;
                    // Steps toward end: +step while start is below end, -step otherwise.
                    int sign = d < 0 ? this.step : -this.step;
                    start += sign;
                    // A product of zero or less means the step reached or crossed the target, so
                    // start is clamped to end. With step 5, start 0 and end 12: d = -12 and start
                    // goes 5, then 10; 15 gives -12 * 3 = -36, so start becomes 12 and the flag
                    // clears.
                    if ((d * (start - end)) <= 0)
                    {
                        start = end;
                    }
                    if (start == end)
                    {
                        // After arrival 'start' holds the final angle, which timer_Tick uses to
                        // choose the range of the next target.
                        element.SetAttribute("start", end.ToString());
                        element.Tag = false;
                    }
                    else
                    {
                        element.SetAttribute("start", start.ToString());
                    }
                    dir.SetAttribute("transform", "translate(" + this.r + "," + this.r + ")" + " rotate(" + start + ") translate(" + (-this.r) + "," + (-this.r) + ")");
                }
            }
            );
        }

        /// <summary>
        /// Serves both toolbar buttons and dispatches on their Tag without regard to case. 'clear'
        /// empties the document and stops the timers. 'create' empties it, then rebuilds the grid
        /// from the current combo values and reruns the Loaded setup.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            ToolStripButton btn = sender as ToolStripButton;

            string tag = btn.Tag as string;
            if (tag != null)
            {
                if (tag.ToLower() == "clear")
                {
                    this.ClearElements();
                }
                else if(tag.ToLower() == "create")
                {
                    this.ClearElements();
                    this.GenerateElements(true);
                }
            }
        }
        #endregion
    }
}
