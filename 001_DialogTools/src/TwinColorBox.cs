/*
 * A user control that pairs an accept and a reject ColorJointBox under a count-mode combo whose
 * selection turns the two boxes on or off. One combined string is split on '|' and handed to the
 * two boxes. Each box's context menu is rebuilt whenever it opens. The click and merge indexes are
 * read from that box and kept in fields, so the menu item handlers can send them later. Every menu
 * choice and every selection inside a box goes out through the single Event, tagged with an
 * EventId. The control itself never edits the color lists.
 */
namespace DialogTools {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// A WindowsForms control for selecting a list of Colors
	/// </summary>
	public class TwinColorBox : UserControl {
		/// <summary>
		/// Holds the combined string exactly as it was last passed in, with null turned into empty;
		/// the getter returns this copy and does not rebuild it from the boxes.
		/// </summary>
		string colorJointString;
		public Label countModeLabel;
		public ComboBox countModeCombo;
		public ColorJointBox acceptColorsBox;
		public Label acceptColorsLabel;
		public ColorJointBox rejectColorsBox;
		public Label rejectColorsLabel;
		/// <summary>
		/// mergeIdx and clickIdx are copied from the right-clicked box each time a menu opens,
		/// because the item handlers run after the menu has closed.
		/// </summary>
		int mergeIdx;
		int clickIdx;

		public enum EventId {
			ClearAll, AcceptAll, RejectAll, AcceptLayer, RejectLayer,
			MergeAcceptAll, MergeRejectAll, MergeAcceptPair, MergeRejectPair,
			SplitAcceptAll, SplitRejectAll, SplitAcceptPair, SplitRejectPair,
			AcceptSelect, RejectSelect,
		}

		/// <summary>
		/// This event is signalled when a menu action is chosen or a color is selected
		/// </summary>
		public event GenericEventHandler Event;
		
		public string ColorDataString {
			get {
				return colorJointString;
			}
			set {
				SetColorJointString(value);
				Refresh();
			}
		}

		public TwinColorBox() {
			InitializeComponent();
			acceptColorsBox.SetColorJointString("");
			rejectColorsBox.SetColorJointString("");
			acceptColorsBox.ContextMenuStrip.Opening += new CancelEventHandler(acceptMenu_Opening);
			rejectColorsBox.ContextMenuStrip.Opening += new CancelEventHandler(rejectMenu_Opening);
			// Selections inside either box are relayed through this control's own Event under a
			// side-specific EventId.
			acceptColorsBox.Event += new GenericEventHandler(AcceptColorsBox_Event);
			rejectColorsBox.Event += new GenericEventHandler(RejectColorsBox_Event);
		}

		public void SetColorJointString(string colorJointString) {
			if (colorJointString == null) {
				colorJointString = string.Empty;
			}
			this.colorJointString = colorJointString;
			// Splits on every '|': for "A|B|C", A goes to the accept box, B to the reject box and
			// C is dropped; with no bar at all, the reject box is cleared.
			string[] tokens = colorJointString.Split('|');
			acceptColorsBox.SetColorJointString(tokens[0]);
			if (tokens.Length > 1) {
				rejectColorsBox.SetColorJointString(tokens[1]);
			} else {
				rejectColorsBox.SetColorJointString("");
			}
		}

		private void InitializeComponent() {
			acceptColorsBox = new ColorJointBox();
			acceptColorsLabel = new Label();
			rejectColorsBox = new ColorJointBox();
			rejectColorsLabel = new Label();
			countModeLabel = new Label();
			countModeCombo = new ComboBox();
			SuspendLayout();
			//
			// acceptColorsBox
			//
			acceptColorsBox.AllowDrop = true;
			acceptColorsBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			acceptColorsBox.BackColor = Color.White;
			acceptColorsBox.ColorDataString = null;
			acceptColorsBox.Location = new Point(118, 31);
			acceptColorsBox.Name = "acceptColorsBox";
			acceptColorsBox.Size = new Size(133, 20);
			acceptColorsBox.TabIndex = 234;
			//
			// acceptColorsLabel
			//
			acceptColorsLabel.AutoSize = true;
			acceptColorsLabel.Location = new Point(6, 35);
			acceptColorsLabel.Name = "acceptColorsLabel";
			acceptColorsLabel.Size = new Size(73, 13);
			acceptColorsLabel.TabIndex = 233;
			acceptColorsLabel.Text = "Accept Colors";
			//
			// rejectColorsBox
			//
			rejectColorsBox.AllowDrop = true;
			rejectColorsBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			rejectColorsBox.BackColor = Color.White;
			rejectColorsBox.ColorDataString = null;
			rejectColorsBox.Location = new Point(118, 56);
			rejectColorsBox.Name = "rejectColorsBox";
			rejectColorsBox.Size = new Size(133, 20);
			rejectColorsBox.TabIndex = 236;
			//
			// rejectColorsLabel
			//
			rejectColorsLabel.AutoSize = true;
			rejectColorsLabel.Location = new Point(8, 60);
			rejectColorsLabel.Name = "rejectColorsLabel";
			rejectColorsLabel.Size = new Size(70, 13);
			rejectColorsLabel.TabIndex = 235;
			rejectColorsLabel.Text = "Reject Colors";
			//
			// countModeLabel
			//
			countModeLabel.AutoSize = true;
			countModeLabel.Location = new Point(5, 9);
			countModeLabel.Name = "countModeLabel";
			countModeLabel.Size = new Size(65, 13);
			countModeLabel.TabIndex = 237;
			countModeLabel.Text = "Count Mode";
			//
			// countModeCombo
			//
			countModeCombo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			countModeCombo.BackColor = Color.White;
			countModeCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			countModeCombo.Location = new Point(118, 5);
			countModeCombo.Name = "countModeCombo";
			countModeCombo.Size = new Size(133, 21);
			countModeCombo.TabIndex = 238;
			countModeCombo.SelectedIndexChanged += new EventHandler(CountModeCombo_SelectedIndexChanged);
			//
			// TwinColorBox
			//
			Controls.Add(countModeLabel);
			Controls.Add(countModeCombo);
			Controls.Add(acceptColorsBox);
			Controls.Add(acceptColorsLabel);
			Controls.Add(rejectColorsBox);
			Controls.Add(rejectColorsLabel);
			Name = "TwinColorBox";
			Size = new Size(257, 81);
			ResumeLayout(false);
			PerformLayout();
		}

		private void CountModeCombo_SelectedIndexChanged(object sender, EventArgs e) {
			try {
				// SelectedValue is unboxed as long, so a null or non-long value throws and is
				// logged below, leaving the enabled states as they were. Only the value 4 enables
				// both boxes and their labels.
				if ((long) countModeCombo.SelectedValue == 4L) {
					acceptColorsBox.Enabled
					= acceptColorsLabel.Enabled
					= rejectColorsBox.Enabled
					= rejectColorsLabel.Enabled
					= true;
				} else {
					acceptColorsBox.Enabled
					= acceptColorsLabel.Enabled
					= rejectColorsBox.Enabled
					= rejectColorsLabel.Enabled
					= false;
				}
			} catch (Exception ex) {
				Console.WriteLine("CountModeCombo_SelectedIndexChanged exception: " + ex.Message);
			}
		}

		/// <summary>
		/// Items are rebuilt on every opening so they match the current layer counts: Split All
		/// needs at least one layer, Merge All at least two, and per-swatch items appear only when
		/// clickIdx is not negative.
		/// </summary>
		private void acceptMenu_Opening(object sender, EventArgs e) {
			var menu = sender as ContextMenuStrip;
			menu.Items.Clear();
			menu.Items.Add("Clear All", null, ClearAll_Click);
			menu.Items.Add("Accept All", null, AcceptAll_Click);
			menu.Items.Add("Reject All", null, RejectAll_Click);
			if (acceptColorsBox.layerList.Count > 0) {
				menu.Items.Add("Split All", null, SplitAcceptAll_Click);
			}
			if (acceptColorsBox.layerList.Count > 1) {
				menu.Items.Add("Merge All", null, MergeAcceptAll_Click);
			}
			clickIdx = acceptColorsBox.clickIdx;
			if (clickIdx >= 0) { // right-clicked on a valid color swatch
				// mergeIdx is refreshed only when a swatch was clicked, and the Merge Pair item
				// that reads it is added only in that case.
				mergeIdx = acceptColorsBox.mergeIdx;
				if (mergeIdx >= 0) {
					menu.Items.Add("Merge Pair", null, MergeAcceptPair_Click);
				} else {
					menu.Items.Add("Reject Layer", null, RejectLayer_Click);
					menu.Items.Add("Split Layer", null, SplitAcceptPair_Click);
				}
			}
		}
		/// <summary>
		/// Mirrors the accept menu with the sides swapped, except that Clear All is offered only
		/// when either box has a layer.
		/// </summary>
		private void rejectMenu_Opening(object sender, EventArgs e) {
			var menu = sender as ContextMenuStrip;
			menu.Items.Clear();
			if (acceptColorsBox.layerList.Count > 0 || rejectColorsBox.layerList.Count > 0) {
				menu.Items.Add("Clear All", null, ClearAll_Click);
			}
			menu.Items.Add("Accept All", null, AcceptAll_Click);
			menu.Items.Add("Reject All", null, RejectAll_Click);
			if (rejectColorsBox.layerList.Count > 0) {
				menu.Items.Add("Split All", null, SplitRejectAll_Click);
			}
			if (rejectColorsBox.layerList.Count > 1) {
				menu.Items.Add("Merge All", null, MergeRejectAll_Click);
			}
			clickIdx = rejectColorsBox.clickIdx;
			if (clickIdx >= 0) { // right-clicked on a valid color swatch
				mergeIdx = rejectColorsBox.mergeIdx;
				if (mergeIdx >= 0) {
					menu.Items.Add("Merge Pair", null, MergeRejectPair_Click);
				} else {
					menu.Items.Add("Accept Layer", null, AcceptLayer_Click);
					menu.Items.Add("Split Layer", null, SplitRejectPair_Click);
				}
			}
		}

		private void ClearAll_Click(object s, EventArgs e) {OnEvent(EventId.ClearAll, null);}
		private void AcceptAll_Click(object s, EventArgs e) {OnEvent(EventId.AcceptAll, null);}
		private void AcceptLayer_Click(object s, EventArgs e) {OnEvent(EventId.AcceptLayer, clickIdx);}
		private void RejectAll_Click(object s, EventArgs e) {OnEvent(EventId.RejectAll, null);}
		private void RejectLayer_Click(object s, EventArgs e) {OnEvent(EventId.RejectLayer, clickIdx);}
		private void MergeAcceptAll_Click(object s, EventArgs e) {OnEvent(EventId.MergeAcceptAll, null);}
		private void MergeAcceptPair_Click(object s, EventArgs e) {OnEvent(EventId.MergeAcceptPair, mergeIdx);}
		private void MergeRejectAll_Click(object s, EventArgs e) {OnEvent(EventId.MergeRejectAll, null);}
		private void MergeRejectPair_Click(object s, EventArgs e) {OnEvent(EventId.MergeRejectPair, mergeIdx);}
		/// <summary>
		/// The Split All items also send clickIdx, which is negative when the menu opened with no
		/// valid swatch under the click.
		/// </summary>
		private void SplitAcceptAll_Click(object s, EventArgs e) {OnEvent(EventId.SplitAcceptAll, clickIdx);}
		private void SplitAcceptPair_Click(object s, EventArgs e) {OnEvent(EventId.SplitAcceptPair, clickIdx);}
		private void SplitRejectAll_Click(object s, EventArgs e) {OnEvent(EventId.SplitRejectAll, clickIdx);}
		private void SplitRejectPair_Click(object s, EventArgs e) {OnEvent(EventId.SplitRejectPair, clickIdx);}

		/// <summary>
		/// The inner box's own eventId is discarded; only its data is forwarded, and the outer
		/// handler's result goes back to the box.
		/// </summary>
		private object AcceptColorsBox_Event(object source, object eventId, object data) {
			return OnEvent(EventId.AcceptSelect, data);
		}

		private object RejectColorsBox_Event(object source, object eventId, object data) {
			return OnEvent(EventId.RejectSelect, data);
		}

		/// <summary>
		/// Returns the subscriber's result, or null when there are no subscribers; with several
		/// subscribers, the last one's return value is the one returned.
		/// </summary>
		private object OnEvent(EventId eventId, object data) {
			if (Event != null) {
				return Event(this, eventId, data);
			}
			return null;
		}
	}
}
