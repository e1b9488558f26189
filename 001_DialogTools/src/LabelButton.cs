/*
 * A label that takes hoverBackColor while the pointer is over it and returns to its parent's
 * BackColor when the pointer leaves.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DialogTools {
	public class LabelButton : Label {
		public Color hoverBackColor;

		protected override void OnMouseEnter(System.EventArgs e) {
			base.OnMouseEnter(e);
			this.BackColor = hoverBackColor;
		}

		protected override void OnMouseLeave(System.EventArgs e) {
			base.OnMouseLeave(e);
			this.BackColor = Parent.BackColor;
		}
	}
}
