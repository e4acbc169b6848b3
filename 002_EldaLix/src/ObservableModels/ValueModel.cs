/*
 * Holds an integer value clamped at zero together with its previous value, plus a selected index,
 * a scale factor and a visibility flag. Only SetCurrentValue raises ValueChanged, and only when
 * the clamped value differs from the current one.
 */
using System;

namespace ObservableModels {
	class ValueModel {
		int currentValue;
		bool visible;
		int previousValue;
		float scaleFactor;
		int selectedIndex;
		
		public ValueModel() {
			visible = true;
			selectedIndex = -1;
		}

		public event EventHandler ValueChanged;
		public void SetCurrentValue(int value) {
			// For example, -5 becomes 0; if the value is already 0, no event fires and
			// previousValue keeps its old value.
			value = Math.Max(0, value);		
			if(currentValue != value) {
				previousValue = currentValue;
				currentValue = value;
				OnValueChanged();
			}
		}
		public int GetCurrentValue() {
			return currentValue;
		}
		public void SetSelectedIndex(int index) {
			selectedIndex = index;
		}
		public int GetSelectedIndex() {
			return selectedIndex;
		}
		
		public void SetScaleFactor(float factor) {
			scaleFactor = factor;
		}
		public float GetScaleFactor() {
			return scaleFactor;
		}
		public int GetPreviousValue() {
			return previousValue;
		}
		public bool Visible {
			get { return visible; }
			set { visible = value; }
		}

		protected virtual void OnValueChanged() {
			if(ValueChanged != null) {
				ValueChanged(this, EventArgs.Empty);
			}
		}

	}
}
