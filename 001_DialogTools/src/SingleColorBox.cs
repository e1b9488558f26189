/*
 * Shows an ARGB colour value as a swatch square of side Height at the left, a grey divider, and
 * its RGB components as text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DialogTools {
	public class SingleColorBox : Panel {
		public int clr;
		/// <summary>
		/// Assigning through color repaints at once, while writing clr directly does not.
		/// </summary>
		public int color { get { return clr; } set { clr = value; Refresh(); } }

		public SingleColorBox() {
			AllowDrop = true;
			Size = new Size(122, 21);
			BackColor = Color.White;
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			Color p = Color.FromArgb(color);
			Brush b = new SolidBrush(p);
			Pen l = new Pen(Color.FromArgb(100, 100, 100));
			e.Graphics.FillRectangle(b, 0, 0, Height, Height);
			e.Graphics.DrawLine(l, Height, 0, Height, Height);
			string t = string.Format("RGB=({0}, {1}, {2})", p.R, p.G, p.B);
			e.Graphics.DrawString(t, Font, Brushes.Black, new PointF(Height + 3, 3));
			l.Dispose();
			b.Dispose();
		}
	}
}
