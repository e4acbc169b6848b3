namespace EldaLix.Forms
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using EldaLix.SVG.Document;

    /// <summary>
    /// Image export dialog of a VectorControl. The user picks what to export, the whole page or
    /// only the area the content covers, and then a file in a save dialog; the document writes
    /// the image in the format its file extension names.
    /// </summary>
    internal class ExportDialog : Form
    {
        private readonly VectorControl vectorControl;
        private GroupBox areaGroup;
        private RadioButton wholePageButton;
        private RadioButton contentButton;
        private Button exportButton;
        private Button cancelButton;
        private SaveFileDialog saveFileDialog;

        /// <summary>
        /// Makes the dialog for <paramref name="control"/>. The document is read from the control
        /// at export time, so a document set on the control later is the one exported.
        /// </summary>
        public ExportDialog(VectorControl control)
        {
            this.vectorControl = control;
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.areaGroup = new GroupBox();
            this.wholePageButton = new RadioButton();
            this.contentButton = new RadioButton();
            this.exportButton = new Button();
            this.cancelButton = new Button();
            this.saveFileDialog = new SaveFileDialog();
            this.areaGroup.SuspendLayout();
            this.SuspendLayout();

            this.wholePageButton.Text = "Whole page";
            this.wholePageButton.Location = new Point(12, 22);
            this.wholePageButton.Size = new Size(200, 22);
            this.wholePageButton.Checked = true;

            this.contentButton.Text = "Content only";
            this.contentButton.Location = new Point(12, 48);
            this.contentButton.Size = new Size(200, 22);

            this.areaGroup.Text = "Export";
            this.areaGroup.Location = new Point(12, 10);
            this.areaGroup.Size = new Size(256, 80);
            this.areaGroup.Controls.Add(this.wholePageButton);
            this.areaGroup.Controls.Add(this.contentButton);

            this.exportButton.Text = "Save...";
            this.exportButton.Location = new Point(106, 100);
            this.exportButton.Size = new Size(80, 26);
            this.exportButton.Click += new EventHandler(this.OnExportClick);

            this.cancelButton.Text = "Cancel";
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(188, 100);
            this.cancelButton.Size = new Size(80, 26);

            // The save dialog offers the formats the document can write; the extension of the
            // chosen name decides the format.
            this.saveFileDialog.Filter = "PNG image (*.png)|*.png|JPEG image (*.jpg)|*.jpg|GIF image (*.gif)|*.gif|TIFF image (*.tif)|*.tif|Bitmap (*.bmp)|*.bmp|Enhanced metafile (*.emf)|*.emf|Windows metafile (*.wmf)|*.wmf|Icon (*.ico)|*.ico";
            this.saveFileDialog.AddExtension = true;
            this.saveFileDialog.OverwritePrompt = true;

            this.Text = "Export Image";
            this.ClientSize = new Size(280, 138);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.AcceptButton = this.exportButton;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.areaGroup);
            this.Controls.Add(this.exportButton);
            this.Controls.Add(this.cancelButton);
            this.areaGroup.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// True when the whole page is exported, false when only the content area is.
        /// </summary>
        internal bool WholePage
        {
            get
            {
                return this.wholePageButton.Checked;
            }
            set
            {
                this.wholePageButton.Checked = value;
                this.contentButton.Checked = !value;
            }
        }

        /// <summary>
        /// Writes the control's document to <paramref name="fileName"/>: the whole page or only
        /// the content area, as chosen in the dialog.
        /// </summary>
        internal void Export(string fileName)
        {
            SVGDocument document = this.vectorControl.Document;
            if (this.WholePage)
            {
                document.ExportWholeImage(fileName);
            }
            else
            {
                document.ExportContentAsImage(fileName);
            }
        }

        /// <summary>
        /// Asks for the file and exports to it; the dialog closes after a successful export and
        /// stays open when the save dialog is cancelled or the export fails.
        /// </summary>
        private void OnExportClick(object sender, EventArgs e)
        {
            if (this.saveFileDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            try
            {
                this.Export(this.saveFileDialog.FileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            this.DialogResult = DialogResult.OK;
        }
    }
}
