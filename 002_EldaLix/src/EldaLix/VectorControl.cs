/*
 * Holds several separate pieces of editor and SVG support code. A modal property editor chooses
 * its edit style from the context it is given, and a drop-down editor lists installed font
 * families. A dialog builds SVG markup from a VectorControl, caches one element per option
 * combination, shows the text and writes it to a file. There are also helpers for alignment names,
 * enum-name lookup, image loading and encoder search, an undo command for element text, and a
 * relative horizontal line path segment.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Text;
using EldaLix.SVG;
using EldaLix.SVG.Interface.Paths;
using EldaLix.SVG.Paths;
using EldaLix.SVG.Document;
using EldaLix.Forms.Design;
using EldaLix.SVG.Interface.DataType;
namespace EldaLix
{
	namespace Forms
	{
		namespace Design 
		{
			/// <summary>
			/// Property-grid editor that asks for a modal dialog only when a context with an
			/// instance is given; with a null context or instance it returns whatever the base
			/// editor returns.
			/// </summary>
			public abstract class ModalEditor : BaseEditor 
			{
        public ModalEditor()
        {
           
        }
				public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
				{
					if(context != null && context.Instance != null)
					{
						return UITypeEditorEditStyle.Modal;
					}
					return base.GetEditStyle (context);
				}

			}
		}
	}
}
namespace EnumNames {
    internal static class EnumHelper 
    {
		/// <summary>
		/// Get the string for a horizontal alignment
		/// </summary>
		/// <param name="alignment">The alignment</param>
		/// <returns>The string value</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static String AlignmentText(Alignment alignment) {
			// Left (or any value other than Center or Right) falls through to the default literal.
			var text = Resources2.StringTable.GetLiteral(1722);
			if (alignment == Alignment.Center) text = Resources2.StringTable.GetLiteral(5740);
			else if (alignment == Alignment.Right) text = Resources2.StringTable.GetLiteral(1794);
			return text;
		}

		/// <summary>
		/// Get the string for a vertical alignment
		/// </summary>
		/// <param name="alignment">The alignment</param>
		/// <returns>The string value</returns>
		public static String VerticalAlignmentText(VerticalAlignment alignment) => alignment == VerticalAlignment.Top ? Resources2.StringTable.GetLiteral(5584) : alignment == VerticalAlignment.Bottom ? Resources2.StringTable.GetLiteral(5594) : Resources2.StringTable.GetLiteral(2990);

        public static bool EnumContainsName(Type enumType, string name) {
            // Null type, null name or empty name return false before Enum.GetNames is called.
            if ((enumType == null) || (name == null) || name.Length == 0) {
                return false;
            }

            // Enum.GetNames throws for a type that is not an enum; the empty catch turns that into
            // false. Matching is case-insensitive, so "center" matches a member named "Center".
            try {
                var names = Enum.GetNames(enumType);
                return (from s in names where s.ToLower() == name.ToLower() select (s.ToLower() == name.ToLower())).Count() > 0;
            } catch {
            }

            return false;
        }
	}
}
namespace SvgExport {
	internal class SvgExportForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.RichTextBox outputTextBox;
		private System.Windows.Forms.Button refreshButton;
		private System.Windows.Forms.Label separatorLabel;
		private System.Windows.Forms.Button appendButton;
		private System.Windows.Forms.Button saveButton;
		private System.Windows.Forms.Button closeButton;
		private System.Windows.Forms.CheckBox documentCheckBox;
		private System.Windows.Forms.CheckBox secondOptionCheckBox;
		private System.Windows.Forms.GroupBox optionsGroupBox;
		private System.Windows.Forms.TextBox nameTextBox;
		private System.Windows.Forms.CheckBox firstOptionCheckBox;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private bool refreshOnShow;
		private System.Windows.Forms.CheckBox wordWrapCheckBox;
		/// <summary> Required designer variable. </summary>
		private System.ComponentModel.Container components;

        /// <summary>
        /// Source of every exported element; set once in the constructor and read by UpdateOutput.
        /// </summary>
        EldaLix.Forms.VectorControl vectorControl;
		/// <summary>
		/// Four lazily built exports, one for each state of firstOptionCheckBox and
		/// secondOptionCheckBox. Once built they are kept for the form's lifetime, so later
		/// refreshes reuse them without calling BuildExportElement again.
		/// </summary>
		EldaLix.SVG.SVGElement cachedUncheckedPlain;
		EldaLix.SVG.SVGElement cachedUncheckedExtra;
		EldaLix.SVG.SVGElement cachedCheckedPlain;
		EldaLix.SVG.SVGElement cachedCheckedExtra;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SvgExportForm(EldaLix.Forms.VectorControl control, String extraFilter) {
			//
			// Required designer support
			//
			InitializeComponent();
			// Makes the first time the form becomes visible fill the output box; UpdateOutput
			// clears the flag.
			this.refreshOnShow = true;
			saveFileDialog.Filter = Resources2.StringTable.GetLiteral(13110);
			// The extra filter is appended after a separator literal only when it is not blank. A
			// null extraFilter would throw at Trim.
			if(extraFilter.Trim().Length > 0) saveFileDialog.Filter += Resources2.StringTable.GetLiteral(10010)+extraFilter;

			vectorControl = control;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		/// <summary> Clean up any resources being used. </summary>
		protected override void Dispose(bool disposing) {
			if(disposing && this.components != null) this.components.Dispose();
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.outputTextBox = new System.Windows.Forms.RichTextBox();
			this.optionsGroupBox = new System.Windows.Forms.GroupBox();
			this.secondOptionCheckBox = new System.Windows.Forms.CheckBox();
			this.separatorLabel = new System.Windows.Forms.Label();
			this.refreshButton = new System.Windows.Forms.Button();
			this.nameTextBox = new System.Windows.Forms.TextBox();
			this.documentCheckBox = new System.Windows.Forms.CheckBox();
			this.firstOptionCheckBox = new System.Windows.Forms.CheckBox();
			this.appendButton = new System.Windows.Forms.Button();
			this.saveButton = new System.Windows.Forms.Button();
			this.closeButton = new System.Windows.Forms.Button();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.wordWrapCheckBox = new System.Windows.Forms.CheckBox();
			this.optionsGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// outputTextBox
			// 
			this.outputTextBox.Location = new System.Drawing.Point(8, 8);
			this.outputTextBox.Name = Resources2.StringTable.GetLiteral(13150);
			this.outputTextBox.Size = new System.Drawing.Size(232, 280);
			this.outputTextBox.TabIndex = 0;
			this.outputTextBox.Text = "";
			this.outputTextBox.WordWrap = false;
			// 
			// optionsGroupBox
			// 
			this.optionsGroupBox.Controls.Add(this.secondOptionCheckBox);
			this.optionsGroupBox.Controls.Add(this.separatorLabel);
			this.optionsGroupBox.Controls.Add(this.refreshButton);
			this.optionsGroupBox.Controls.Add(this.nameTextBox);
			this.optionsGroupBox.Controls.Add(this.documentCheckBox);
			this.optionsGroupBox.Controls.Add(this.firstOptionCheckBox);
			this.optionsGroupBox.Location = new System.Drawing.Point(248, 40);
			this.optionsGroupBox.Name = Resources2.StringTable.GetLiteral(13178);
			this.optionsGroupBox.Size = new System.Drawing.Size(168, 152);
			this.optionsGroupBox.TabIndex = 1;
			this.optionsGroupBox.TabStop = false;
			this.optionsGroupBox.Text = Resources2.StringTable.GetLiteral(8160);
			// 
			// secondOptionCheckBox
			// 
			this.secondOptionCheckBox.Location = new System.Drawing.Point(16, 120);
			this.secondOptionCheckBox.Name = Resources2.StringTable.GetLiteral(13200);
			this.secondOptionCheckBox.Size = new System.Drawing.Size(136, 24);
			this.secondOptionCheckBox.TabIndex = 6;
			this.secondOptionCheckBox.Text = Resources2.StringTable.GetLiteral(13220);
			this.secondOptionCheckBox.CheckedChanged += new System.EventHandler(this.UpdateOutput);
			// 
			// separatorLabel
			// 
			this.separatorLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.separatorLabel.Location = new System.Drawing.Point(8, 56);
			this.separatorLabel.Name = Resources2.StringTable.GetLiteral(3372);
			this.separatorLabel.Size = new System.Drawing.Size(150, 2);
			this.separatorLabel.TabIndex = 5;
			// 
			// refreshButton
			// 
			this.refreshButton.Location = new System.Drawing.Point(96, 24);
			this.refreshButton.Name = Resources2.StringTable.GetLiteral(3240);
			this.refreshButton.Size = new System.Drawing.Size(64, 23);
			this.refreshButton.TabIndex = 4;
			this.refreshButton.Text = Resources2.StringTable.GetLiteral(13238);
			this.refreshButton.Click += new System.EventHandler(this.UpdateOutput);
			// 
			// nameTextBox
			// 
			this.nameTextBox.Location = new System.Drawing.Point(8, 24);
			this.nameTextBox.MaxLength = 20;
			this.nameTextBox.Name = Resources2.StringTable.GetLiteral(13250);
			this.nameTextBox.Size = new System.Drawing.Size(80, 21);
			this.nameTextBox.TabIndex = 2;
			this.nameTextBox.Text = Resources2.StringTable.GetLiteral(13264);
			// 
			// documentCheckBox
			// 
			this.documentCheckBox.Location = new System.Drawing.Point(16, 96);
			this.documentCheckBox.Name = Resources2.StringTable.GetLiteral(13282);
			this.documentCheckBox.Size = new System.Drawing.Size(136, 24);
			this.documentCheckBox.TabIndex = 1;
			this.documentCheckBox.Text = Resources2.StringTable.GetLiteral(13308);
			this.documentCheckBox.CheckedChanged += new System.EventHandler(this.UpdateOutput);
			// 
			// firstOptionCheckBox
			// 
			this.firstOptionCheckBox.Checked = true;
			this.firstOptionCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.firstOptionCheckBox.Location = new System.Drawing.Point(16, 72);
			this.firstOptionCheckBox.Name = Resources2.StringTable.GetLiteral(7996);
			this.firstOptionCheckBox.Size = new System.Drawing.Size(136, 24);
			this.firstOptionCheckBox.TabIndex = 0;
			this.firstOptionCheckBox.Text = Resources2.StringTable.GetLiteral(13328);
			this.firstOptionCheckBox.CheckedChanged += new System.EventHandler(this.UpdateOutput);
			// 
			// appendButton
			// 
			this.appendButton.Location = new System.Drawing.Point(256, 200);
			this.appendButton.Name = Resources2.StringTable.GetLiteral(3274);
			this.appendButton.Size = new System.Drawing.Size(152, 24);
			this.appendButton.TabIndex = 2;
			this.appendButton.Text = Resources2.StringTable.GetLiteral(13342);
			this.appendButton.Click += new System.EventHandler(this.SaveButton_Click);
			// 
			// saveButton
			// 
			this.saveButton.Location = new System.Drawing.Point(256, 232);
			this.saveButton.Name = Resources2.StringTable.GetLiteral(13364);
			this.saveButton.Size = new System.Drawing.Size(152, 24);
			this.saveButton.TabIndex = 3;
			this.saveButton.Text = Resources2.StringTable.GetLiteral(13382);
			this.saveButton.Click += new System.EventHandler(this.SaveButton_Click);
			// 
			// closeButton
			// 
			this.closeButton.Location = new System.Drawing.Point(256, 264);
			this.closeButton.Name = Resources2.StringTable.GetLiteral(13404);
			this.closeButton.Size = new System.Drawing.Size(152, 24);
			this.closeButton.TabIndex = 4;
			this.closeButton.Text = Resources2.StringTable.GetLiteral(13422);
			this.closeButton.Click += new System.EventHandler(this.CloseButton_Click);
			// 
			// wordWrapCheckBox
			// 
			this.wordWrapCheckBox.Location = new System.Drawing.Point(256, 8);
			this.wordWrapCheckBox.Name = Resources2.StringTable.GetLiteral(13444);
			this.wordWrapCheckBox.Size = new System.Drawing.Size(152, 24);
			this.wordWrapCheckBox.TabIndex = 5;
			this.wordWrapCheckBox.Text = Resources2.StringTable.GetLiteral(13466);
			this.wordWrapCheckBox.CheckedChanged += new System.EventHandler(this.WordWrapCheckBox_CheckedChanged);
			// 
			// SvgExportForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(426, 295);
			this.Controls.Add(this.wordWrapCheckBox);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.saveButton);
			this.Controls.Add(this.appendButton);
			this.Controls.Add(this.optionsGroupBox);
			this.Controls.Add(this.outputTextBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = Resources2.StringTable.GetLiteral(13482);
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = Resources2.StringTable.GetLiteral(13522);
			this.optionsGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Shared handler for the refresh button and the three option checkboxes. The first
		/// BuildExportElement argument is the inverse of firstOptionCheckBox, the second mirrors
		/// secondOptionCheckBox, and the third is always true. When secondOptionCheckBox is
		/// checked, the "extra" export replaces the plain one; otherwise the plain one is used.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateOutput(Object sender, EventArgs e) {
			refreshOnShow = false;
			EldaLix.SVG.SVGElement element = null;
			if(firstOptionCheckBox.Checked) {
				if(cachedCheckedPlain == null) {
					cachedCheckedPlain = vectorControl.BuildExportElement(false,false,true);
				}
				element = cachedCheckedPlain;
				if(secondOptionCheckBox.Checked) {
					if(cachedCheckedExtra == null) {
						cachedCheckedExtra = vectorControl.BuildExportElement(false,true,true);
					}
					element = cachedCheckedExtra;
				}
			} else {
				if(cachedUncheckedPlain == null) {
					cachedUncheckedPlain = vectorControl.BuildExportElement(true,false,true);
				}
				element = cachedUncheckedPlain;
				if(secondOptionCheckBox.Checked) {
					if(cachedUncheckedExtra==null) {
						cachedUncheckedExtra = vectorControl.BuildExportElement(true,true,true);
					}
          element = cachedUncheckedExtra;
        }
      }

			// The trimmed name is written as an attribute on the first SVGElement child, which
			// changes the cached element itself. With documentCheckBox unchecked, output narrows
			// to that child. With it checked, the whole root is kept.
			if(element != null) {
				for(int i = 0; i<element.ChildNodes.Count; i++) {
					if(element.ChildNodes[i] is SVGElement) {
						(element.ChildNodes[i] as SVGElement).WriteAttribute(Resources2.StringTable.GetLiteral(898),nameTextBox.Text.Trim());
						if(documentCheckBox.Checked) break;
						element = (element.ChildNodes[i] as SVGElement);
						break;
					}
				}
			}
			var t = String.Empty;
			if(element != null) {
				t = element.OuterXml;
			}
			// Document mode adds a fixed prefix literal in front of the markup. An empty export
			// still gets the prefix.
			if(documentCheckBox.Checked) t = Resources2.StringTable.GetLiteral(2564)+ t;
			outputTextBox.Text = t;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CloseButton_Click(Object sender, EventArgs e) {
			Close();
		}

		/// <summary>
		/// Save and Append both use this handler. Append mode is chosen only when the sender is
		/// appendButton, so the same UTF-8 text either replaces or extends the chosen file.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SaveButton_Click(Object sender, EventArgs e) {
			Button button = sender as Button;
			saveFileDialog.FileName = nameTextBox.Text.Trim();
			if(saveFileDialog.ShowDialog(this) == DialogResult.OK) {
				StreamWriter writer = null;
				var fileName = saveFileDialog.FileName;
				try {
					writer = new StreamWriter(fileName,button == appendButton, System.Text.Encoding.UTF8);
					writer.Write(outputTextBox.Text);
				} catch(Exception ex) {
					MessageBox.Show(ex.Message);
				}
				finally {
					if (writer != null) {
						writer.Close();
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnVisibleChanged(EventArgs e) {
			// Only the first show triggers an automatic build, and only if nothing has called
			// UpdateOutput before.
			if(refreshOnShow && this.Visible) UpdateOutput(refreshButton,EventArgs.Empty);
			base.OnVisibleChanged (e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WordWrapCheckBox_CheckedChanged(Object sender, EventArgs e) {
			outputTextBox.WordWrap = wordWrapCheckBox.Checked;
		}
	}
}
namespace FontPicker {
	/// <summary>
	/// Drop-down editor that lists every installed font family name and returns the clicked name,
	/// or the original value if none was clicked.
	/// </summary>
	internal class FontFamilyEditor : EldaLix.Forms.Design.DropDownEditor 
	{
		private bool valueSelected;

		[MethodImpl(MethodImplOptions.NoInlining)]
    public FontFamilyEditor() {
    }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
			if (context != null && context.Instance != null && provider != null) {
				// With no editor service, or a null context, instance or provider, the incoming
				// value is returned unchanged.
				this.edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				if (this.edSvc != null) {
					ListBox listBox = new ListBox();
					System.Drawing.FontFamily[] families = System.Drawing.FontFamily.Families;
					for (int i = 0; i<families.Length; i++)	{
						listBox.Items.Add(families[i].Name);
					}
					families = null;
					listBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
					listBox.Height=150;
          // FindString matches by prefix and returns no-match (-1) when nothing fits, which leaves
          // nothing selected. The handler is attached only after this, so the preselection does
          // not count as a user choice or close the drop-down.
          listBox.SelectedIndex = listBox.FindString(value.ToString());
					listBox.SelectedIndexChanged += new EventHandler(ListBox_SelectedIndexChanged);
					// Blocks until the drop-down closes, either by a selection in
					// ListBox_SelectedIndexChanged or by the user dismissing it.
					this.edSvc.DropDownControl(listBox);
					if(valueSelected && listBox.SelectedItem != null) value = listBox.SelectedItem.ToString();
					// Reset so the next EditValue starts without a stale selection.
					valueSelected = false;
				}
			}
			return value;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ListBox_SelectedIndexChanged(Object sender, EventArgs e) {
			// Any selection change counts as a choice and closes the drop-down at once.
			this.valueSelected = true;
			this.edSvc.CloseDropDown();
		}
	}
}
namespace ImageLoading {
	internal class ImageUtil 
	{
		internal static readonly System.Text.RegularExpressions.Regex DataUriRegex = new System.Text.RegularExpressions.Regex(Resources2.StringTable.GetLiteral(13534), System.Text.RegularExpressions.RegexOptions.IgnoreCase);

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static System.Drawing.Bitmap LoadImage(EldaLix.SVG.Document.SVGDocument document, String href) {
			try
			{
        string baseUri = document.BaseURI;
				// For data URIs, as many leading characters as the regex match is long are
				// dropped, and the remainder is passed to the document's base64 decoder.
				if(DataUriRegex.IsMatch(href)) {
					String data = href.Substring(DataUriRegex.Match(href).Length);
					System.IO.Stream dataStream = document.DecodeBase64Stream(data);
					if(dataStream != null) {
						return (System.Drawing.Bitmap)System.Drawing.Image.FromStream(dataStream);
					}
				}else{
					// href is resolved against the document base URI, which is itself resolved
					// against the application's base directory. An absolute href or base URI
					// replaces the earlier part.
					System.Uri uri = new System.Uri(AppDomain.CurrentDomain.BaseDirectory);
					uri = new System.Uri(uri, baseUri, true);
					uri = new System.Uri(uri, href, true);
          System.IO.Stream resourceStream = document.LoadResourceStream(uri);
					if(resourceStream != null) {
						return (System.Drawing.Bitmap)System.Drawing.Image.FromStream(resourceStream);
					}
				}
			}catch{};
			return null;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static System.Drawing.Imaging.ImageCodecInfo FindImageEncoder(String mimeType)
		{
      
			int index;
			System.Drawing.Imaging.ImageCodecInfo[] encoders=System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
			for (index=0;index<encoders.Length;index++)
			{
				// The MIME type comparison is exact and case-sensitive; the first matching encoder
				// wins, and null means none matched.
				if (encoders[index].MimeType == mimeType) return encoders[index];
			}
			return null;
		}
	}
}
namespace UndoableText {
  /// <summary>
  /// Undo record for replacing an element's text: Redo applies newText and Undo restores oldText.
  /// Both do nothing when the element is null.
  /// </summary>
  internal class TextContentCommand : SvgUndoRedo.EditBase {
    private string oldText;
    private string newText;
    EldaLix.SVG.SVGElement element;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public TextContentCommand(EldaLix.SVG.SVGElement element, string oldText, string newText) {
			this.oldText=string.Empty;
			this.newText=string.Empty;
      this.oldText = oldText;
			this.newText = newText;
			this.element=element;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Redo() {
			if(element!=null) {
				element.InnerText = newText;
			}
    }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Undo() {
			if(element!=null) {
				element.InnerText = oldText;
			}
		}
  }
}
namespace EldaLix.SVG.Paths {
    public class SVGPathSegLinetoHorizontalRel : SVGPathSegLine, ISVGPathSegLinetoHorizontalRel 
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SVGPathSegLinetoHorizontalRel(float x)
            : base(x, 0f) {
            // Horizontal relative segment: only X is stored, and Y is passed to the base as 0.
            pathSegType = 13;
            pathLetter = Resources2.StringTable.GetLiteral(13604);
            isRelative = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override System.Drawing.PointF GetLastPoint(ISVGPathSegList svgPathList) {
            // The end point is derived from the previous segment's end point, found by calling its
            // GetLastPoint. The first segment in the list starts from (0,0). Example: previous end
            // (10,5) and X = 3 give (13,5).
            var prev = (SVGPathSeg)svgPathList.PreviousSibling(this);
            var prevPoint = (prev == null ? new System.Drawing.PointF(0, 0) : prev.GetLastPoint(svgPathList));
            return new System.Drawing.PointF(prevPoint.X + this.X, prevPoint.Y);
        }

        public override string PathString {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                // X is formatted with the invariant culture, so the decimal separator in the path
                // text is always a period.
                return Resources2.StringTable.GetLiteral(13604) + this.X.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
