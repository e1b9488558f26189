/*
 * A label that draws a line along its bottom edge, under the text.
 */
namespace DialogTools {
	using System.Drawing;
	using System.Windows.Forms;

	public class UnderlineLabel : Label {
		public Color underlineColor = Color.Black;
		public float underlineWidth = 1f;
		
		public UnderlineLabel() : base() {
			Height = 14; // to accommodate the underline
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			var pen = new Pen(underlineColor, underlineWidth);
			// With Height 14 and width 1, y is 13, which is the bottom pixel row.
			var y = Height - underlineWidth;
			e.Graphics.DrawLine(pen, 0, y, Width, y);
		}
	}
}
