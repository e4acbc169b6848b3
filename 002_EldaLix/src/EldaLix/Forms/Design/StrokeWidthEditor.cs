namespace EldaLix.Forms.Design {
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using SWF = System.Windows.Forms;
	using SD = System.Drawing;
	using System.Drawing.Drawing2D;
	using System.ComponentModel;
	using System.Drawing.Design;


	public class StrokeWidthEditor: DropDownEditor
	{
		
		bool fSelected = false;
		
		public StrokeWidthEditor()  {}
		
		public override object EditValue(
			System.ComponentModel.ITypeDescriptorContext context,
			System.IServiceProvider provider, object value)
		{
			// Without a context, an instance, a provider or the editor service, the value comes
			// back unchanged.
			if (context != null && context.Instance != null
				&& provider != null)
			{
				edSvc = (IWindowsFormsEditorService)
						provider.GetService(
						typeof(IWindowsFormsEditorService));

				if (edSvc != null)
				{
					ListStrokeWidth listBox = new ListStrokeWidth();
					//Create list box.
					//List box is a .NET winforms control.
					//The IWindowsFormsEditorService implements
					//DropDownControl, a method
					//that will show a .NET winforms control in a DropDown
					//Combobox like.

					//Important controlstuff:
					listBox.Height = 150;
					// FindString returns -1 when no item matches, and index -1 leaves the list
					// with no selection.
					int matchIndex = listBox.FindString(
							value.ToString());
					listBox.SelectedIndex = matchIndex;
					// The handler is attached after the first selection, so setting the starting
					// index does not count as a user choice.
					listBox.SelectedIndexChanged +=
						new EventHandler(
						EditValue_SelChanged);
					//Now popup the control
					//The control and edSvc will run synchroniously
					//Control will close from "edSvc.CloseDropDown()"
					edSvc.DropDownControl(listBox);

					// fSelected is set only by the handler, so closing the drop-down without
					// picking keeps the old value.
					if (fSelected == true) //user has selected something
					{
						// If the item does not parse as a float, the old value is kept.
						try {
						string itemText = listBox.SelectedItem.ToString();
						value = float.Parse(itemText);
						itemText = null;}
						catch {}
					}
					// Reset so the next edit starts unselected.
					fSelected = false;

				} //if != null
			}//if != null
			return value;
			}//edit value
		
		
		private void EditValue_SelChanged(
			object sender, EventArgs e)
		{	
			fSelected = true; // user made a selection

			//if you call this: prepare for one event fired
			edSvc.CloseDropDown();
			//this is the proper choosen method for closing the
			//dropdown
		}
		
		public override bool GetPaintValueSupported(
			ITypeDescriptorContext context) 
		{
			return true;
		}
		
		public override void PaintValue(
			PaintValueEventArgs e)
		{
			// Falls back to a 1-pixel pen when the value is missing or not a number.
			float penWidth = 1.0f;
			try {
			penWidth = float.Parse(e.Value.ToString());
			} catch { } //not important, just give it a default

			using (SD.Pen pen = new SD.Pen(SD.Color.Black,penWidth))
			{
				pen.Alignment = PenAlignment.Center;
				// The line is drawn across the middle of the preview box. For bounds Y=2 and
				// Height=16, halfY is 10.
				float halfY = e.Bounds.Y  +
					(e.Bounds.Height) / 2.0f;
				
				e.Graphics.DrawLine(pen,
					e.Bounds.X + 1, halfY,
					e.Bounds.Right - 1, halfY);
			}
			

		}

		
		
	}
}
