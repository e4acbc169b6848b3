/*
 * Lets the user pick one action kind from a column of radio buttons and type the text that kind
 * needs, then returns both as one typed value through the Setting property. Assigning Setting
 * checks the matching radio and fills its box. Reading it rebuilds the value from whichever radio
 * is checked. Each radio's CheckedChanged handler enables only the inputs of the checked kind, and
 * both browse buttons share one file dialog.
 */
namespace ActionDialogs {
    using System;
    using System.Windows.Forms;
    
    internal class ActionSettingsDialog : Form {
        private GroupBox groupEvent;
        private RadioButton radioNone;
        private RadioButton radioMail;
        private RadioButton radioOpenHref;
        private RadioButton radioOpenFile;
        private RadioButton radioExecute;
        private Button buttonOK;
        private Button buttonCancel;
        private TextBox textMail;
        private TextBox textOpenHref;
        private TextBox textOpenFile;
        private Button buttonSelectFile;
        private Button buttonOpenFile;
        private RadioButton radioMessage;
        private TextBox textMessage;
        private TextBox textExecuteFile;
        private OpenFileDialog openFileDialog;
        private System.ComponentModel.Container components;
        public ActionSettingsDialog() {
            InitializeComponent();
        }
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent() {
            groupEvent = new GroupBox();
            textMessage = new TextBox();
            radioMessage = new RadioButton();
            buttonOpenFile = new Button();
            buttonSelectFile = new Button();
            textExecuteFile = new TextBox();
            textOpenFile = new TextBox();
            textOpenHref = new TextBox();
            textMail = new TextBox();
            radioExecute = new RadioButton();
            radioOpenFile = new RadioButton();
            radioOpenHref = new RadioButton();
            radioMail = new RadioButton();
            radioNone = new RadioButton();
            buttonOK = new Button();
            buttonCancel = new Button();
            openFileDialog = new OpenFileDialog();
            groupEvent.SuspendLayout();
            SuspendLayout();
            // groupBox1
            SetGroupAnchor();
            groupEvent.Controls.Add(textMessage);
            groupEvent.Controls.Add(radioMessage);
            groupEvent.Controls.Add(buttonOpenFile);
            groupEvent.Controls.Add(buttonSelectFile);
            groupEvent.Controls.Add(textExecuteFile);
            groupEvent.Controls.Add(textOpenFile);
            groupEvent.Controls.Add(textOpenHref);
            groupEvent.Controls.Add(textMail);
            groupEvent.Controls.Add(radioExecute);
            groupEvent.Controls.Add(radioOpenFile);
            groupEvent.Controls.Add(radioOpenHref);
            groupEvent.Controls.Add(radioMail);
            groupEvent.Controls.Add(radioNone);
            groupEvent.Location = new System.Drawing.Point(8, 8);
            groupEvent.Name = "groupBox1";
            groupEvent.Size = new System.Drawing.Size(240, 296);
            groupEvent.TabIndex = 0;
            groupEvent.TabStop = false;
            groupEvent.Text = "イベント";
            // textMessage
            textMessage.Enabled = false;
            textMessage.Location = new System.Drawing.Point(24, 72);
            textMessage.Name = "textMessage";
            textMessage.Size = new System.Drawing.Size(200, 21);
            textMessage.TabIndex = 12;
            textMessage.Text = "";
            // radioMessage
            radioMessage.Location = new System.Drawing.Point(16, 48);
            radioMessage.Name = "radioMessage";
            radioMessage.TabIndex = 11;
            radioMessage.Tag = "6";
            radioMessage.Text = "メッセージを表示する";
            radioMessage.CheckedChanged += new System.EventHandler(this.onRadioChecked);
            // buttonOpenFile
            buttonOpenFile.Enabled = false;
            buttonOpenFile.Location = new System.Drawing.Point(184, 264);
            buttonOpenFile.Name = "buttonOpenFile";
            buttonOpenFile.Size = new System.Drawing.Size(48, 23);
            buttonOpenFile.TabIndex = 10;
            buttonOpenFile.Text = "参照...";
            buttonOpenFile.Click += new System.EventHandler(this.onClickButton);
            // buttonSelectFile
            buttonSelectFile.Enabled = false;
            buttonSelectFile.Location = new System.Drawing.Point(184, 216);
            buttonSelectFile.Name = "buttonSelectFile";
            buttonSelectFile.Size = new System.Drawing.Size(48, 23);
            buttonSelectFile.TabIndex = 9;
            buttonSelectFile.Text = "参照...";
            buttonSelectFile.Click += new System.EventHandler(this.onClickButton);
            // textExecuteFile
            textExecuteFile.Enabled = false;
            textExecuteFile.Location = new System.Drawing.Point(24, 264);
            textExecuteFile.Name = "textExecuteFile";
            textExecuteFile.Size = new System.Drawing.Size(160, 21);
            textExecuteFile.TabIndex = 8;
            textExecuteFile.Text = "";
            // textOpenFile
            textOpenFile.Enabled = false;
            textOpenFile.Location = new System.Drawing.Point(24, 216);
            textOpenFile.Name = "textOpenFile";
            textOpenFile.Size = new System.Drawing.Size(160, 21);
            textOpenFile.TabIndex = 7;
            textOpenFile.Text = "";
            // textOpenHref
            textOpenHref.Enabled = false;
            textOpenHref.Location = new System.Drawing.Point(24, 168);
            textOpenHref.Name = "textOpenHref";
            textOpenHref.Size = new System.Drawing.Size(200, 21);
            textOpenHref.TabIndex = 6;
            textOpenHref.Text = "";
            // textMail
            textMail.Enabled = false;
            textMail.Location = new System.Drawing.Point(24, 120);
            textMail.Name = "textMail";
            textMail.Size = new System.Drawing.Size(200, 21);
            textMail.TabIndex = 5;
            textMail.Text = "";
            // radioExecute
            radioExecute.Location = new System.Drawing.Point(16, 240);
            radioExecute.Name = "radioExecute";
            radioExecute.TabIndex = 4;
            radioExecute.Tag = "5";
            radioExecute.Text = "プログラムの実行";
            radioExecute.CheckedChanged += new System.EventHandler(this.onRadioChecked);
            // radioOpenFile
            radioOpenFile.Location = new System.Drawing.Point(16, 192);
            radioOpenFile.Name = "radioOpenFile";
            radioOpenFile.TabIndex = 3;
            radioOpenFile.Tag = "2";
            radioOpenFile.Text = "プログラムの起動";
            radioOpenFile.CheckedChanged += new System.EventHandler(this.onRadioChecked);
            // radioOpenHref
            radioOpenHref.Location = new System.Drawing.Point(16, 144);
            radioOpenHref.Name = "radioOpenHref";
            radioOpenHref.TabIndex = 2;
            radioOpenHref.Tag = "4";
            radioOpenHref.Text = "ウェブページを開く";
            radioOpenHref.CheckedChanged += new System.EventHandler(this.onRadioChecked);
            // radioMail
            radioMail.Location = new System.Drawing.Point(16, 96);
            radioMail.Name = "radioMail";
            radioMail.TabIndex = 1;
            radioMail.Tag = "1";
            radioMail.Text = "メールを送信する";
            radioMail.CheckedChanged += new System.EventHandler(this.onRadioChecked);
            // radioNone
            radioNone.Location = new System.Drawing.Point(16, 24);
            radioNone.Name = "radioNone";
            radioNone.TabIndex = 0;
            radioNone.Tag = "0";
            radioNone.Text = "何もしない";
            // buttonOK
            buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Location = new System.Drawing.Point(256, 248);
            buttonOK.Name = "buttonOK";
            buttonOK.TabIndex = 1;
            buttonOK.Text = "OK";
            // buttonCancel
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new System.Drawing.Point(256, 280);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.TabIndex = 2;
            buttonCancel.Text = "キャンセル";
            // EventSettingDialog
            AcceptButton = buttonOK;
            AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            CancelButton = buttonCancel;
            ClientSize = new System.Drawing.Size(338, 312);
            Controls.Add(buttonCancel);
            Controls.Add(buttonOK);
            Controls.Add(groupEvent);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "EventSettingDialog";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "イベントの発生時に処理を行う設定";
            groupEvent.ResumeLayout(false);
            ResumeLayout(false);
        }
        private void SetGroupAnchor() {
            groupEvent.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right;
        }
        public SvgParsing.TypedValue Setting {
            get {
                // Starts as None with null text, which is what comes back when radioNone or no
                // radio at all is checked.
                var kind = ActionModel.ActionKind.None;
                var text = (string)null;
                if (radioMessage.Checked) {
                    kind = ActionModel.ActionKind.Message;
                    text = textMessage.Text;
                } else if (radioMail.Checked) {
                    kind = ActionModel.ActionKind.Mail;
                    text = textMail.Text;
                } else if (radioExecute.Checked) {
                    kind = ActionModel.ActionKind.ExecuteProgram;
                    text = textExecuteFile.Text;
                } else if (radioOpenFile.Checked) {
                    kind = ActionModel.ActionKind.OpenFile;
                    text = textOpenFile.Text;
                } else if (radioOpenHref.Checked) {
                    kind = ActionModel.ActionKind.OpenHref;
                    text = textOpenHref.Text;
                }
                return new SvgParsing.TypedValue(kind, text);
            }
            // Checking one radio auto-unchecks the others in the group, and their CheckedChanged
            // handlers then update which boxes are enabled.
            set {
                TextBox textBox = null;
                // A kind not listed here leaves the current radio and every box unchanged.
                switch (value.GetKind()) {
                    case ActionModel.ActionKind.None:
                        radioNone.Checked = true;
                        break;
                    
                    case ActionModel.ActionKind.Mail:
                        radioMail.Checked = true;
                        textBox = textMail;
                        break;
                    
                    case ActionModel.ActionKind.OpenFile:
                        radioOpenFile.Checked = true;
                        textBox = textOpenFile;
                        break;
                    
                    case ActionModel.ActionKind.Message:
                        radioMessage.Checked = true;
                        textBox = textMessage;
                        break;
                    
                    case ActionModel.ActionKind.ExecuteProgram:
                        radioExecute.Checked = true;
                        textBox = textExecuteFile;
                        break;
                    
                    case ActionModel.ActionKind.OpenHref:
                        radioOpenHref.Checked = true;
                        textBox = textOpenHref;
                        break;
                }
                // None has no text box, so its text is dropped, and the other boxes keep whatever
                // they already held.
                if (textBox != null) {
                    textBox.Text = value.GetValue();
                }
            }
        }
        /// <summary>
        /// Runs for every radio except radioNone, but checking radioNone still reaches here because
        /// the radio it unchecks raises CheckedChanged. Each line ties one input's Enabled to its
        /// radio, so only the checked kind's inputs are editable.
        /// </summary>
        private void onRadioChecked(object sender, EventArgs e) {
            textMessage.Enabled = radioMessage.Checked;
            buttonSelectFile.Enabled = textOpenFile.Enabled = radioOpenFile.Checked;
            buttonOpenFile.Enabled = textExecuteFile.Enabled = radioExecute.Checked;
            textOpenHref.Enabled = radioOpenHref.Checked;
            textMail.Enabled = radioMail.Checked;
        }
        /// <summary>
        /// Serves both browse buttons: buttonSelectFile fills textOpenFile with no filter, and
        /// buttonOpenFile fills textExecuteFile with an .exe filter.
        /// </summary>
        private void onClickButton(object sender, EventArgs e) {
            // The dialog is shared, so the filter is cleared each time; otherwise the .exe filter
            // from an earlier click would stay.
            openFileDialog.Filter = string.Empty;
            var textBox = textOpenFile;
            if (sender as Button == buttonOpenFile) {
                openFileDialog.Filter = "Executable Files(*.exe)|*.exe|All Files(*.*)|*.*";
                textBox = textExecuteFile;
            }
            // Opens the dialog at the current path, and a cancelled dialog leaves the text
            // unchanged.
            openFileDialog.FileName = textBox.Text;
            if (openFileDialog.ShowDialog(this) == DialogResult.OK) {
                textBox.Text = openFileDialog.FileName;
            }
        }
    }
}
