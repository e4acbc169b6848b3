/*
 * Previews a VectorControl's scene on a page and prints it with the same layout. UpdateScale turns
 * the preview label size, page bounds, margins and chosen scaling mode into scaleX and scaleY, in
 * preview pixels per document unit. PreviewLabel_Paint draws with them. PrintDocument_PrintPage
 * divides them by the preview's page scale to get page units. Mouse drags set panOffset, which
 * both drawing paths apply, and control handlers rescale and repaint the preview.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;

using EldaLix.Forms;


namespace PrintLayout
{
	/// <summary>
	/// Summary description for PrintPreview.
	/// </summary>
	internal class PrintLayoutForm : System.Windows.Forms.Form
	{
		
		private System.Windows.Forms.Label previewLabel;
		private System.Windows.Forms.GroupBox scalingGroup;
		private System.Windows.Forms.Label yLabel;
		private System.Windows.Forms.Label xLabel;
		private System.Windows.Forms.CheckBox lockCheckBox;
		private System.Windows.Forms.NumericUpDown yRatioUpDown;
		private System.Windows.Forms.NumericUpDown xRatioUpDown;
		private System.Windows.Forms.RadioButton ratioRadio;
		private System.Windows.Forms.RadioButton fitMarginsRadio;
		private System.Windows.Forms.RadioButton noScalingRadio;
		private System.Windows.Forms.Button printButton;
		private System.Windows.Forms.Button pageSetupButton;
		private System.Windows.Forms.GroupBox qualityGroup;
		private System.Windows.Forms.RadioButton highQualityRadio;
		private System.Windows.Forms.RadioButton fastQualityRadio;
		private System.Windows.Forms.Button printPreviewButton;
		private System.Windows.Forms.Button closeButton;


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Supplies DocumentSize and DrawScene to both the preview and the printout.
		/// </summary>
		private VectorControl vectorControl;

		private System.Drawing.Printing.PageSettings pageSettings;
		private int previewMargin = 10;

		private System.Drawing.Printing.PrintDocument printDocument;
		
		/// <summary>
		/// Pan in preview pixels, subtracted from the drawing origin.
		/// </summary>
		private System.Drawing.Point panOffset = Point.Empty;
		
		/// <summary>
		/// Preview pixels per document unit; set only by UpdateScale.
		/// </summary>
		private float scaleX = 1;
		private float scaleY = 1;
		private Point dragStart = Point.Empty;
		private Point dragStartOffset = Point.Empty;
		
		/// <summary>
		/// vectorControl and pageSettings must be assigned before UpdateScale reads them.
		/// </summary>
		public PrintLayoutForm(VectorControl control)		{
			InitializeComponent();
			vectorControl = control;
			previewLabel.Cursor = UICursors.CursorCatalog.CustomCursor10;
			pageSettings = new PageSettings();
			printDocument = new PrintDocument();
			printDocument.PrintPage += new PrintPageEventHandler(PrintDocument_PrintPage);
			UpdateScale();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.previewLabel = new System.Windows.Forms.Label();
			this.scalingGroup = new System.Windows.Forms.GroupBox();
			this.yLabel = new System.Windows.Forms.Label();
			this.xLabel = new System.Windows.Forms.Label();
			this.lockCheckBox = new System.Windows.Forms.CheckBox();
			this.yRatioUpDown = new System.Windows.Forms.NumericUpDown();
			this.xRatioUpDown = new System.Windows.Forms.NumericUpDown();
			this.ratioRadio = new System.Windows.Forms.RadioButton();
			this.fitMarginsRadio = new System.Windows.Forms.RadioButton();
			this.noScalingRadio = new System.Windows.Forms.RadioButton();
			this.printButton = new System.Windows.Forms.Button();
			this.pageSetupButton = new System.Windows.Forms.Button();
			this.qualityGroup = new System.Windows.Forms.GroupBox();
			this.fastQualityRadio = new System.Windows.Forms.RadioButton();
			this.highQualityRadio = new System.Windows.Forms.RadioButton();
			this.printPreviewButton = new System.Windows.Forms.Button();
			this.closeButton = new System.Windows.Forms.Button();
			this.scalingGroup.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.yRatioUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.xRatioUpDown)).BeginInit();
			this.qualityGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// previewLabel
			// 
			this.previewLabel.BackColor = System.Drawing.SystemColors.ControlDark;
			this.previewLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.previewLabel.Location = new System.Drawing.Point(8, 8);
			this.previewLabel.Name = "s";
			this.previewLabel.Size = new System.Drawing.Size(240, 320);
			this.previewLabel.TabIndex = 4;
			this.previewLabel.Paint += new System.Windows.Forms.PaintEventHandler(this.PreviewLabel_Paint);
			this.previewLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PreviewLabel_MouseMove);
			this.previewLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PreviewLabel_MouseDown);
			// 
			// scalingGroup
			// 
			this.scalingGroup.Controls.Add(this.yLabel);
			this.scalingGroup.Controls.Add(this.xLabel);
			this.scalingGroup.Controls.Add(this.lockCheckBox);
			this.scalingGroup.Controls.Add(this.yRatioUpDown);
			this.scalingGroup.Controls.Add(this.xRatioUpDown);
			this.scalingGroup.Controls.Add(this.ratioRadio);
			this.scalingGroup.Controls.Add(this.fitMarginsRadio);
			this.scalingGroup.Controls.Add(this.noScalingRadio);
			this.scalingGroup.Location = new System.Drawing.Point(256, 8);
			this.scalingGroup.Name = "b";
			this.scalingGroup.Size = new System.Drawing.Size(304, 120);
			this.scalingGroup.TabIndex = 8;
			this.scalingGroup.TabStop = false;
			this.scalingGroup.Text = "scaling";
			// 
			// yLabel
			// 
			this.yLabel.Location = new System.Drawing.Point(104, 88);
			this.yLabel.Name = "d";
			this.yLabel.Size = new System.Drawing.Size(16, 23);
			this.yLabel.TabIndex = 7;
			this.yLabel.Text = "Y:";
			this.yLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// xLabel
			// 
			this.xLabel.Location = new System.Drawing.Point(176, 88);
			this.xLabel.Name = "l";
			this.xLabel.Size = new System.Drawing.Size(16, 23);
			this.xLabel.TabIndex = 6;
			this.xLabel.Text = ":X";
			this.xLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lockCheckBox
			// 
			this.lockCheckBox.Checked = true;
			this.lockCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.lockCheckBox.Enabled = false;
			this.lockCheckBox.Location = new System.Drawing.Point(248, 88);
			this.lockCheckBox.Name = "P";
			this.lockCheckBox.Size = new System.Drawing.Size(48, 24);
			this.lockCheckBox.TabIndex = 5;
			this.lockCheckBox.Text = "= lock";
			this.lockCheckBox.CheckedChanged += new System.EventHandler(this.LockCheckBox_CheckedChanged);
			// 
			// yRatioUpDown
			// 
			this.yRatioUpDown.Enabled = false;
			this.yRatioUpDown.Location = new System.Drawing.Point(192, 88);
			this.yRatioUpDown.Maximum = new System.Decimal(new int[] {
																	   1000,
																	   0,
																	   0,
																	   0});
			this.yRatioUpDown.Name = "d";
			this.yRatioUpDown.Size = new System.Drawing.Size(48, 21);
			this.yRatioUpDown.TabIndex = 4;
			this.yRatioUpDown.Value = new System.Decimal(new int[] {
																	 100,
																	 0,
																	 0,
																	 0});
			this.yRatioUpDown.ValueChanged += new System.EventHandler(this.Ratio_ValueChanged);
			// 
			// xRatioUpDown
			// 
			this.xRatioUpDown.Enabled = false;
			this.xRatioUpDown.Location = new System.Drawing.Point(120, 88);
			this.xRatioUpDown.Maximum = new System.Decimal(new int[] {
																	   1000,
																	   0,
																	   0,
																	   0});
			this.xRatioUpDown.Name = "l";
			this.xRatioUpDown.Size = new System.Drawing.Size(48, 21);
			this.xRatioUpDown.TabIndex = 3;
			this.xRatioUpDown.Value = new System.Decimal(new int[] {
																	 100,
																	 0,
																	 0,
																	 0});
			this.xRatioUpDown.ValueChanged += new System.EventHandler(this.Ratio_ValueChanged);
			// 
			// ratioRadio
			// 
			this.ratioRadio.Location = new System.Drawing.Point(16, 88);
			this.ratioRadio.Name = "Z";
			this.ratioRadio.Size = new System.Drawing.Size(64, 24);
			this.ratioRadio.TabIndex = 2;
			this.ratioRadio.Text = "by ratio:";
			this.ratioRadio.CheckedChanged += new System.EventHandler(this.ScalingMode_CheckedChanged);
			// 
			// fitMarginsRadio
			// 
			this.fitMarginsRadio.Location = new System.Drawing.Point(16, 56);
			this.fitMarginsRadio.Name = "U";
			this.fitMarginsRadio.TabIndex = 1;
			this.fitMarginsRadio.Text = "Scale to fit margins";
			this.fitMarginsRadio.CheckedChanged += new System.EventHandler(this.ScalingMode_CheckedChanged);
			// 
			// noScalingRadio
			// 
			this.noScalingRadio.Checked = true;
			this.noScalingRadio.Location = new System.Drawing.Point(16, 24);
			this.noScalingRadio.Name = "F";
			this.noScalingRadio.TabIndex = 0;
			this.noScalingRadio.TabStop = true;
			this.noScalingRadio.Text = "No scaling";
			this.noScalingRadio.CheckedChanged += new System.EventHandler(this.ScalingMode_CheckedChanged);
			// 
			// printButton
			// 
			this.printButton.Location = new System.Drawing.Point(376, 296);
			this.printButton.Name = "M";
			this.printButton.Size = new System.Drawing.Size(80, 24);
			this.printButton.TabIndex = 9;
			this.printButton.Text = "Print";
			this.printButton.Click += new System.EventHandler(this.PrintButton_Click);
			// 
			// pageSetupButton
			// 
			this.pageSetupButton.Location = new System.Drawing.Point(272, 296);
			this.pageSetupButton.Name = "h";
			this.pageSetupButton.Size = new System.Drawing.Size(80, 24);
			this.pageSetupButton.TabIndex = 10;
			this.pageSetupButton.Text = "Page setup";
			this.pageSetupButton.Click += new System.EventHandler(this.PageSetupButton_Click);
			// 
			// qualityGroup
			// 
			this.qualityGroup.Controls.Add(this.fastQualityRadio);
			this.qualityGroup.Controls.Add(this.highQualityRadio);
			this.qualityGroup.Location = new System.Drawing.Point(256, 152);
			this.qualityGroup.Name = "o";
			this.qualityGroup.Size = new System.Drawing.Size(304, 100);
			this.qualityGroup.TabIndex = 11;
			this.qualityGroup.TabStop = false;
			this.qualityGroup.Text = "Quality";
			// 
			// fastQualityRadio
			// 
			this.fastQualityRadio.Location = new System.Drawing.Point(16, 64);
			this.fastQualityRadio.Name = "n";
			this.fastQualityRadio.TabIndex = 1;
			this.fastQualityRadio.Text = "Fast";
			this.fastQualityRadio.CheckedChanged += new System.EventHandler(this.Quality_CheckedChanged);
			// 
			// highQualityRadio
			// 
			this.highQualityRadio.Checked = true;
			this.highQualityRadio.Location = new System.Drawing.Point(16, 24);
			this.highQualityRadio.Name = "S";
			this.highQualityRadio.TabIndex = 0;
			this.highQualityRadio.TabStop = true;
			this.highQualityRadio.Text = "High";
			this.highQualityRadio.CheckedChanged += new System.EventHandler(this.Quality_CheckedChanged);
			// 
			// printPreviewButton
			// 
			this.printPreviewButton.Location = new System.Drawing.Point(272, 256);
			this.printPreviewButton.Name = "T";
			this.printPreviewButton.Size = new System.Drawing.Size(80, 24);
			this.printPreviewButton.TabIndex = 12;
			this.printPreviewButton.Text = "Print preview";
			this.printPreviewButton.Visible = false;
			this.printPreviewButton.Click += new System.EventHandler(this.PrintPreviewButton_Click);
			// 
			// closeButton
			// 
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.closeButton.Location = new System.Drawing.Point(480, 296);
			this.closeButton.Name = "W";
			this.closeButton.Size = new System.Drawing.Size(80, 24);
			this.closeButton.TabIndex = 13;
			this.closeButton.Text = "Close";
			// 
			// PrintLayoutForm
			// 
			this.AcceptButton = this.printButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.CancelButton = this.closeButton;
			this.ClientSize = new System.Drawing.Size(570, 335);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.printPreviewButton);
			this.Controls.Add(this.qualityGroup);
			this.Controls.Add(this.pageSetupButton);
			this.Controls.Add(this.printButton);
			this.Controls.Add(this.scalingGroup);
			this.Controls.Add(this.previewLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "R";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Print";

			this.scalingGroup.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.yRatioUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.xRatioUpDown)).EndInit();
			this.qualityGroup.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// The radio being cleared and the one being set both raise this, so a switch recalculates
		/// twice with the same result.
		/// </summary>
		private void ScalingMode_CheckedChanged(object sender, EventArgs e) {
			xRatioUpDown.Enabled = yRatioUpDown.Enabled = lockCheckBox.Enabled =
				ratioRadio.Checked;
			UpdateScale();
			previewLabel.Invalidate();
		}
		
		/// <summary>
		/// With lock on, copying the value raises ValueChanged on the other box once more;
		/// NumericUpDown stays silent when the value is unchanged, so it stops there.
		/// </summary>
		private void Ratio_ValueChanged(object sender, EventArgs e) {
			if(lockCheckBox.Checked)
				yRatioUpDown.Value = xRatioUpDown.Value = (sender as NumericUpDown).Value;
			UpdateScale();
			previewLabel.Invalidate();
		    
		}
		
		/// <summary>
		/// Runs on both checking and unchecking; if Y differed, setting it raises
		/// Ratio_ValueChanged, which rescales.
		/// </summary>
		private void LockCheckBox_CheckedChanged(object sender, EventArgs e) {
			yRatioUpDown.Value = xRatioUpDown.Value;
		}

		/// <summary>
		/// On OK the scale is rebuilt for the new paper and margins.
		/// </summary>
		private void PageSetupButton_Click(object sender, EventArgs e) {
			PageSetupDialog dlg = new PageSetupDialog();
			dlg.PageSettings = pageSettings;
			if(dlg.ShowDialog(this) == DialogResult.OK) {
				pageSettings = dlg.PageSettings;
				UpdateScale();
				previewLabel.Invalidate();
			}
		}

		/// <summary>
		/// Draws the white page, then the scene, then a dashed document outline and the blue margin
		/// rectangle, so outlines stay on top.
		/// </summary>
		private void PreviewLabel_Paint(object sender, PaintEventArgs e) {
			Label label = sender as Label;
			{
				Rectangle pageBounds = pageSettings.Bounds;
				int wd = label.Width; int hd = label.Height;
				// Same base scale as UpdateScale: a 240-pixel label on a page 850 units wide gives
				// ws = 220 / 850 ≈ 0.259.
				float hs = (float)(hd - 2 * previewMargin) / (float)pageBounds.Height;
				float ws = (float)(wd - 2 * previewMargin) / (float)pageBounds.Width;
				Rectangle ds = new Rectangle(previewMargin, previewMargin, (int)(ws * pageBounds.Width), (int)(hs * pageBounds.Height));
				e.Graphics.FillRectangle(Brushes.White, ds);
				e.Graphics.DrawRectangle(Pens.Black, ds);
				
				Margins margins = pageSettings.Margins;
				int x1 = (int)(previewMargin + ws * margins.Left);
				int y1 = (int)(previewMargin + hs * margins.Top);
				wd = (int)(ws * pageBounds.Width - ws * margins.Left - ws * margins.Right);
				hd = (int)(hs * pageBounds.Height - hs * margins.Top - hs * margins.Bottom);
				ds = new Rectangle(x1, y1, wd, hd);
				using(Pen pen = new Pen(Color.Blue, 1)){
					e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
					if(fastQualityRadio.Checked) e.Graphics.SmoothingMode = SmoothingMode.HighSpeed;
				
					Size documentSize = vectorControl.DocumentSize;
					// These map a scene point p to p * scale + margin corner - panOffset.
					e.Graphics.TranslateTransform(-panOffset.X, -panOffset.Y);
					e.Graphics.TranslateTransform(ds.X, ds.Y);
					e.Graphics.ScaleTransform(scaleX, scaleY);
					vectorControl.DrawScene(e.Graphics);
					// Reset so the outlines are drawn in plain preview pixels.
					e.Graphics.ResetTransform();
					e.Graphics.ResetClip();

					pen.DashPattern = new float[]{2, 2};
					pen.Color = Color.Black;
					e.Graphics.DrawRectangle(pen, 
						-panOffset.X + ds.X, -panOffset.Y + ds.Y,
						documentSize.Width * scaleX, documentSize.Height * scaleY);
					
					pen.DashStyle = DashStyle.Solid;
					pen.Color = Color.Blue;
					e.Graphics.DrawRectangle(pen, ds);					
					
				}
			}
		}
		
		private void Quality_CheckedChanged(object sender, EventArgs e) {
			previewLabel.Invalidate();
		}
		
		/// <summary>
		/// Page settings go onto the document before the dialog so the printout uses the chosen
		/// paper and margins.
		/// </summary>
		private void PrintButton_Click(object sender, EventArgs e) {
			PrintDialog dlg = new PrintDialog();
			printDocument.DefaultPageSettings = pageSettings;
			dlg.Document = printDocument;
			if(dlg.ShowDialog(this) == DialogResult.OK) {
				printDocument.Print();
				this.Close();
			}
		}

		/// <summary>
		/// ws and hs are the preview's pixels per page unit, so dividing pan and scale by them
		/// converts preview pixels back to page units. In no-scaling mode scaleX equals ws, giving
		/// a print scale of 1; ratio 200 gives 2.
		/// </summary>
		private void PrintDocument_PrintPage(object sender, PrintPageEventArgs e) {
				Rectangle pbounds = pageSettings.Bounds;
				float dpi = 1;
				Margins margins = pageSettings.Margins;

				float hs = (float)(previewLabel.Height - 2.0f * previewMargin) / (float)pbounds.Height;
				float ws = (float)(previewLabel.Width - 2.0f * previewMargin) / (float)pbounds.Width;

				int x1 = (int)(dpi * margins.Left);
				int y1 = (int)(dpi * margins.Top);


				e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
				if(fastQualityRadio.Checked) e.Graphics.SmoothingMode = SmoothingMode.HighSpeed;

				e.Graphics.TranslateTransform(-panOffset.X/ws, -panOffset.Y/hs);
				e.Graphics.TranslateTransform(x1, y1);
				e.Graphics.ScaleTransform(scaleX/ws, scaleY/hs);
				vectorControl.DrawScene(e.Graphics);
		}
		
		/// <summary>
		/// Uses the same page settings and PrintPage handler as printing.
		/// </summary>
		private void PrintPreviewButton_Click(object sender, EventArgs e) {
			PrintPreviewDialog dlg = new PrintPreviewDialog();
			printDocument.DefaultPageSettings = pageSettings;
			dlg.Document = printDocument;
			dlg.ShowDialog(this);
		}

		/// <summary>
		/// New pan is the pan at mouse down minus mouse travel: from (0,0), dragging (50,50) to
		/// (70,60) gives (-20,-10), moving the scene 20 right and 10 down.
		/// </summary>
		private void PreviewLabel_MouseMove(object sender, MouseEventArgs e) {
			if(e.Button == MouseButtons.Left) {
				int dx = dragStartOffset.X;
				int dy = dragStartOffset.Y;
				int mx = e.X - dragStart.X;
				int my = e.Y - dragStart.Y;
				dx -= mx; dy -= my;
				Point m = new Point(dx, dy);
				if(m != panOffset) {
					panOffset = m;					
					previewLabel.Invalidate();
				}
			}
		}
		
		/// <summary>
		/// A non-left press leaves dragStart at the origin.
		/// </summary>
		private void PreviewLabel_MouseDown(object sender, MouseEventArgs e) {
			dragStart = Point.Empty;
			if(e.Button == MouseButtons.Left) dragStart = new Point(e.X, e.Y);
			dragStartOffset = panOffset;
		}

		
		/// <summary>
		/// Starts from preview pixels per page unit; fit mode replaces it so DocumentSize fills the
		/// margin rectangle, ratio mode multiplies it by the percentage, and no scaling keeps one
		/// document unit per page unit.
		/// </summary>
		private void UpdateScale() {
			Rectangle pbounds = Rectangle.Empty;
			if(pageSettings != null) pbounds = pageSettings.Bounds;
			int wc = previewLabel.Width; int hc = previewLabel.Height;
			scaleY = (float)(hc - 2.0 * previewMargin) / (float)pbounds.Height;
			scaleX = (float)(wc - 2.0 * previewMargin) / (float)pbounds.Width;

			Margins margins = pageSettings.Margins;
			int x1 = (int)(previewMargin + scaleX * margins.Left);
			int y1 = (int)(previewMargin + scaleY * margins.Top);
			wc = (int)(scaleX * pbounds.Width - scaleX * margins.Left
				- scaleX * margins.Right);
			hc = (int)(scaleY * pbounds.Height - scaleY * margins.Top
				- scaleY * margins.Bottom);
			Rectangle ds = new Rectangle(x1, y1, wc, hc);

			Size documentSize = vectorControl.DocumentSize;
			// A 180-pixel margin rectangle and a 600-unit document give scaleX = 0.3; X and Y are
			// fitted separately, so proportions can change.
			if(fitMarginsRadio.Checked) {
				scaleX = (float)ds.Width/(float)documentSize.Width;
				scaleY = (float)ds.Height/(float)documentSize.Height;
			}
			else if(ratioRadio.Checked) {
				// A value of 150 gives 1.5 times the base scale.
				scaleX *= (float)xRatioUpDown.Value/100.0f;
				scaleY *= (float)yRatioUpDown.Value/100.0f;
			}
		}
	}
}
