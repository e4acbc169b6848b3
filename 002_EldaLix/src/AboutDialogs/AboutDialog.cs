namespace AboutDialogs
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Small modal box that shows a message (the licence message when validation fails) with an
    /// OK button. It has no icon or logo.
    /// </summary>
    internal class AboutDialog : Form
    {
        private Label messageLabel;
        private Button okButton;

        public AboutDialog()
        {
            this.messageLabel = new Label();
            this.okButton = new Button();
            this.SuspendLayout();

            this.messageLabel.Location = new Point(12, 12);
            this.messageLabel.Size = new Size(336, 96);
            this.messageLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.messageLabel.TextAlign = ContentAlignment.MiddleLeft;

            this.okButton.Text = "OK";
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Size = new Size(80, 26);
            this.okButton.Location = new Point(268, 116);
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            this.Text = "About";
            this.ClientSize = new Size(360, 154);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.AcceptButton = this.okButton;
            this.CancelButton = this.okButton;
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.okButton);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The text shown in the box.
        /// </summary>
        public string MessageText
        {
            get
            {
                return this.messageLabel.Text;
            }
            set
            {
                this.messageLabel.Text = value;
            }
        }
    }
}
