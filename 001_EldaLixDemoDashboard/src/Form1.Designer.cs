namespace EldaLix.Demo.Dashboard
{
    partial class Form1
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.comboHori = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.comboVert = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripLabel3 = new System.Windows.Forms.ToolStripLabel();
            this.comboAnimationHori = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripLabel4 = new System.Windows.Forms.ToolStripLabel();
            this.comboAnimationVert = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnAnimation = new System.Windows.Forms.ToolStripButton();
            this.btnRandom = new System.Windows.Forms.ToolStripButton();
            this.vectorControl1 = new EldaLix.Forms.VectorControl();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.comboHori,
            this.toolStripLabel2,
            this.comboVert,
            this.toolStripLabel3,
            this.comboAnimationHori,
            this.toolStripLabel4,
            this.comboAnimationVert,
            this.toolStripButton2,
            this.toolStripButton1,
            this.toolStripSeparator1,
            this.btnAnimation,
            this.btnRandom});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1194, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(68, 22);
            this.toolStripLabel1.Text = "横向图元：";
            // 
            // comboHori
            // 
            this.comboHori.AutoSize = false;
            this.comboHori.Items.AddRange(new object[] {
            "5",
            "10",
            "15",
            "20",
            "25",
            "30",
            "35",
            "40",
            "50"});
            this.comboHori.Name = "comboHori";
            this.comboHori.Size = new System.Drawing.Size(40, 25);
            this.comboHori.Text = "40";
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(68, 22);
            this.toolStripLabel2.Text = "纵向图元：";
            // 
            // comboVert
            // 
            this.comboVert.AutoSize = false;
            this.comboVert.Items.AddRange(new object[] {
            "10",
            "15",
            "25",
            "30"});
            this.comboVert.Name = "comboVert";
            this.comboVert.Size = new System.Drawing.Size(40, 25);
            this.comboVert.Text = "25";
            // 
            // toolStripLabel3
            // 
            this.toolStripLabel3.Name = "toolStripLabel3";
            this.toolStripLabel3.Size = new System.Drawing.Size(68, 22);
            this.toolStripLabel3.Text = "横向动画：";
            // 
            // comboAnimationHori
            // 
            this.comboAnimationHori.AutoSize = false;
            this.comboAnimationHori.Items.AddRange(new object[] {
            "2",
            "3",
            "4",
            "5 ",
            "6",
            "8"});
            this.comboAnimationHori.Name = "comboAnimationHori";
            this.comboAnimationHori.Size = new System.Drawing.Size(40, 25);
            this.comboAnimationHori.Text = "6";
            // 
            // toolStripLabel4
            // 
            this.toolStripLabel4.Name = "toolStripLabel4";
            this.toolStripLabel4.Size = new System.Drawing.Size(68, 22);
            this.toolStripLabel4.Text = "纵向动画：";
            // 
            // comboAnimationVert
            // 
            this.comboAnimationVert.AutoSize = false;
            this.comboAnimationVert.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "8"});
            this.comboAnimationVert.Name = "comboAnimationVert";
            this.comboAnimationVert.Size = new System.Drawing.Size(40, 25);
            this.comboAnimationVert.Text = "6";
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton2.Image")));
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(84, 22);
            this.toolStripButton2.Tag = "create";
            this.toolStripButton2.Text = "创建测试图元";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(108, 22);
            this.toolStripButton1.Tag = "clear";
            this.toolStripButton1.Text = "清空所有测试图元";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnAnimation
            // 
            this.btnAnimation.Checked = true;
            this.btnAnimation.CheckOnClick = true;
            this.btnAnimation.CheckState = System.Windows.Forms.CheckState.Checked;
            this.btnAnimation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnAnimation.Image = ((System.Drawing.Image)(resources.GetObject("btnAnimation.Image")));
            this.btnAnimation.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAnimation.Name = "btnAnimation";
            this.btnAnimation.Size = new System.Drawing.Size(60, 22);
            this.btnAnimation.Text = "开启动画";
            // 
            // btnRandom
            // 
            this.btnRandom.Checked = true;
            this.btnRandom.CheckOnClick = true;
            this.btnRandom.CheckState = System.Windows.Forms.CheckState.Checked;
            this.btnRandom.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnRandom.Image = ((System.Drawing.Image)(resources.GetObject("btnRandom.Image")));
            this.btnRandom.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnRandom.Name = "btnRandom";
            this.btnRandom.Size = new System.Drawing.Size(60, 22);
            this.btnRandom.Text = "随机启动";
            this.btnRandom.ToolTipText = "随机启动";
            // 
            // vectorControl1
            // 
            this.vectorControl1.AllowDrop = true;
            this.vectorControl1.AutoFitWindowWhenFirstLoading = false;
            this.vectorControl1.AutoScroll = true;
            this.vectorControl1.AutoScrollMinSize = new System.Drawing.Size(1544, 1852);
            this.vectorControl1.BackColor = System.Drawing.Color.LightGray;
            this.vectorControl1.BranchSupport = false;
            this.vectorControl1.CanvasBackgroudImage = "";
            this.vectorControl1.CanvasColor = System.Drawing.Color.White;
            this.vectorControl1.CanvasMargin = new EldaLix.Forms.Margin(400, 400, 400, 400);
            this.vectorControl1.ConnectionType = ((EldaLix.SVG.ConnectionType)(3));
            this.vectorControl1.CurrentOperator = ((EldaLix.Forms.Operator)(1));
            this.vectorControl1.DefaultProperties = ((EldaLix.Forms.PropertyCategory)(127));
            this.vectorControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vectorControl1.DocumentSize = new System.Drawing.Size(744, 1052);
            this.vectorControl1.EndArrow = null;
            this.vectorControl1.Grid = new EldaLix.Forms.Grid(false, 10, System.Drawing.Color.LightGray, true, ((EldaLix.Forms.GridType)(0)));
            this.vectorControl1.Guide = new EldaLix.Forms.Guide(false, false, System.Drawing.Color.Blue);
            this.vectorControl1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.vectorControl1.Location = new System.Drawing.Point(0, 25);
            this.vectorControl1.Name = "vectorControl1";
            this.vectorControl1.OutLine = false;
            this.vectorControl1.ProtectType = ((EldaLix.Forms.ProtectType)(0));
            this.vectorControl1.RadiusOfRectangle = 0;
            this.vectorControl1.ScaleRatio = 1F;
            this.vectorControl1.Scrollable = true;
            this.vectorControl1.ShowCenterPointGrap = false;
            this.vectorControl1.ShowConnectablePoint = false;
            this.vectorControl1.ShowResizeGrap = true;
            this.vectorControl1.ShowRule = false;
            this.vectorControl1.ShowSelectedBounds = true;
            this.vectorControl1.Size = new System.Drawing.Size(1194, 687);
            this.vectorControl1.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            this.vectorControl1.StartArrow = null;
            this.vectorControl1.TabIndex = 0;
            this.vectorControl1.Text = "vectorControl1";
            this.vectorControl1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            this.vectorControl1.TransformBehavior = ((EldaLix.Forms.TransformBehavior)(47));
            this.vectorControl1.VisualAlignment = ((EldaLix.Forms.VisualAlignment)(7));
            this.vectorControl1.ZoomWhenMouseWheel = false;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1194, 712);
            this.Controls.Add(this.vectorControl1);
            this.Controls.Add(this.toolStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "基于Timer的仪表动画及性能演示";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnAnimation;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel2;
        private System.Windows.Forms.ToolStripComboBox comboVert;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ToolStripComboBox comboHori;
        private System.Windows.Forms.ToolStripLabel toolStripLabel3;
        private System.Windows.Forms.ToolStripComboBox comboAnimationHori;
        private System.Windows.Forms.ToolStripLabel toolStripLabel4;
        private System.Windows.Forms.ToolStripComboBox comboAnimationVert;
        private System.Windows.Forms.ToolStripButton btnRandom;
        private EldaLix.Forms.VectorControl vectorControl1;
    }
}
