/*
 * Lays out four child controls in one row and places them again on every resize. With no children,
 * a resize does nothing.
 */
using System;
using System.Windows.Forms;

namespace DialogTools {
	public class LineBox : Panel {
		public int LabelPos { get; set; }
		public int[] RelBoxSize { get; set; }
		public int InterBox { get; set; } = 5;

		public LineBox() {
			Height = 35;
			Width = 108;
		}

		protected override void OnSizeChanged(EventArgs e) {
			base.OnSizeChanged(e);
			if (Controls.Count == 0) {
				return;
			}
			// dh centres the children vertically by the first child's height. Children 1–3 get
			// fixed widths, and child 0, placed at LabelPos, takes the rest of Width less 10,
			// three InterBox gaps and 2*dh.
			int dh = (Height - Controls[0].Height) / 2;
			Controls[3].Width = 105;
			Controls[2].Width = 100;
			Controls[1].Width = 115;
			Controls[0].Width = Width - 10 - (Controls[3].Width + Controls[2].Width + Controls[1].Width + 3 * InterBox + 2 * dh);
			Controls[0].Location = new System.Drawing.Point(LabelPos, dh);
			Controls[1].Location = new System.Drawing.Point(Controls[0].Location.X + Controls[0].Width + InterBox, dh);
			Controls[2].Location = new System.Drawing.Point(Controls[1].Location.X + Controls[1].Width + InterBox, dh);
			Controls[3].Location = new System.Drawing.Point(Controls[2].Location.X + Controls[2].Width + InterBox, dh);
		}
	}
}
