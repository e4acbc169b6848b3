/*
 * Edits a property value through a modal ActionSettingsDialog shown by the designer's editor
 * service, and returns the dialog's Setting when it closes with OK, otherwise the value passed in.
 */
using System;

using System.ComponentModel.Design;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design.Behavior;


using EldaLix.Forms;
using Dialogs = ActionDialogs;

namespace DialogEditors {
	class FontDialogEditor : EldaLix.Forms.Design.ModalEditor {
		public FontDialogEditor() {
		}
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Without a context, an instance, a provider or an editor service, the value is
			// returned untouched.
			if(context != null && context.Instance != null && provider != null) {
				edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				if(edSvc != null) {
					Dialogs.ActionSettingsDialog settingsDialog = new Dialogs.ActionSettingsDialog();
					// A value of any other type is not handed to the dialog, so its Setting stays
					// as constructed.
					if(value is SvgParsing.TypedValue) {
						settingsDialog.Setting = (SvgParsing.TypedValue)value;
					}
					if(edSvc.ShowDialog(settingsDialog) == DialogResult.OK) {
						value = settingsDialog.Setting;
					}
				}
			}
			return value;
		}
	}
}
