/*
 * Shows a drop-down list of fixed font sizes in the property grid and returns the picked size as a
 * float. DropDownControl blocks until the list closes; OnSelectedIndexChanged sets valueSelected
 * and closes it, which lets EditValue tell a pick from a dismissal.
 */
using System;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace FontSizeEditors {
	class FontSizeEditor : EldaLix.Forms.Design.DropDownEditor {
		bool valueSelected;
		
		public FontSizeEditor() {
		}
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			if(context != null && context.Instance != null && provider != null) {
				edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				if(edSvc != null) {
					ListBox sizeList = new ListBox();
					float[] sizes = new float[] {8, 9, 10, 11, 12, 13, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72, 80, 88, 96, 128, 168};
					for(int index = 0; index < sizes.Length; index++) {
						sizeList.Items.Add(sizes[index]);
					}
					sizes = null;
					sizeList.BorderStyle = BorderStyle.None;
					sizeList.Height = 150;
					sizeList.Width = 80;
					// FindString returns the first item whose text starts with the value's text,
					// for example 12 selects index 4 because 12 is listed before 128, while 15
					// gives -1 and nothing is preselected.
					sizeList.SelectedIndex = sizeList.FindString(value.ToString());
					// Subscribed only after the preselection, so setting the initial index does
					// not count as a pick and close the list.
					sizeList.SelectedIndexChanged += new EventHandler(OnSelectedIndexChanged);
					edSvc.DropDownControl(sizeList);
					// A dismissed list or a failed parse leaves value as it came in.
					if(valueSelected && sizeList.SelectedItem != null) {
						try {
							value = float.Parse(sizeList.SelectedItem.ToString());
						}
						catch { }
					}
					// Cleared so the next edit does not start with a stale pick.
					valueSelected = false;
				}
			}
			return value;
		}

		void OnSelectedIndexChanged(object sender,EventArgs e) {
			valueSelected = true;
			edSvc.CloseDropDown();
		}
	}
}
