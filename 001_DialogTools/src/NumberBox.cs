/*
 * A text box for a single float between MinValue and MaxValue. Typing is unrestricted, but leaving
 * the box runs TestValid. Invalid text shows a message, cancels the focus change and restores the
 * last valid text. A valid new value sets a flag that OnValidated turns into one ValueChanged
 * event.
 */
using System;
using System.Windows.Forms;
using ProcessTools;

namespace DialogTools
{
	public class NumberBox : TextBox
	{
		private string lastValid;
		private bool changed;

		#region Properties

		/// <summary>
		/// Numeric format applied when Value is assigned.
		/// </summary>
		public string format = "G";
		public float MaxValue { get; set; }
		public float MinValue { get; set; }
		public string ValueName { get; set; }

		public string Value {
			get { return Text; }
			// Text that does not parse as a float is stored as an empty string, and parsed text is
			// reformatted with format.
			set {
				float f;
				if (float.TryParse(value, out f)) {
					Text = f.ToString(format);
				} else {
					Text = string.Empty;
				}
			}
		}

		#endregion properties

		public NumberBox()
		{
			MaxValue = float.MaxValue;
			MinValue = float.MinValue;
			BorderStyle = BorderStyle.FixedSingle;
			ValueName = "Value";
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			// Enter moves forward through the parent's child controls regardless of tab stops,
			// wrapping at the end. If no control can be selected, focus stays here.
			if (e.KeyChar == '\r') {
				// pass Enter to next box
				if (!Parent.SelectNextControl(this, true, false, false, true)) {
					Focus();
				}
			}
		}

		protected override void OnValidated(EventArgs e)
		{
			base.OnValidated(e);
			if (changed) {
				changed = false;
				OnEvent(EventId.ValueChanged, null);
			}
		}

		#region Event Handling

		public enum EventId
		{
			ValueChanged
		}

		public event GenericEventHandler Event;

		/// <summary>
		/// Returns the handler's result, or false when nothing is subscribed.
		/// </summary>
		private object OnEvent(EventId eventId, object data)
		{
			if (Event != null) {
				return Event(this, eventId, data);
			}
			return false;
		}

		#endregion

		protected override bool IsInputChar(char charCode)
		{
			return base.IsInputChar(charCode);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			return base.IsInputKey(keyData);
		}

		public override string Text
		{
			get {
				return base.Text;
			}
			set {
				base.Text = value;
				// lastValid follows only assignments that pass the range checks, so it is always
				// something OnValidating can fall back to.
				if (TestValid() == null) {
					lastValid = value;
				}
			}
		}


		#region Validation

		private string TestValid()
		{
			// Returns null when Text parses and lies within [MinValue, MaxValue], and otherwise
			// the message to show.
			string mess = null;
			float value;
			if (!float.TryParse(Text, out value)) {
				mess = ValueName + " is not a valid number.";
			} else {
				if (value > MaxValue) {
					mess = ValueName + " too high.\nMaximum is " + MaxValue.ToString() + "\nMinimum is " + MinValue.ToString();
				}
				if (value < MinValue) {
					mess = ValueName + " too low.\nMaximum is " + MaxValue.ToString() + "\nMinimum is " + MinValue.ToString();
				}
			}
			return mess;
		}

		protected override void OnValidating(System.ComponentModel.CancelEventArgs e)
		{
			// Allow the user to enter whatever they like, but the
			// text must be a valid number before they can tab away
			if (!ReadOnly) {
				string message = TestValid();
				if (message != null) {
					MessageBox.Show(this, message, "Validating Input Value");
					e.Cancel = true;
					Text = lastValid;
				} else if (Text != lastValid) {
					changed = true;
					lastValid = Text;
				}
			}
			base.OnValidating(e);
		}
		#endregion Validation
	}
}
