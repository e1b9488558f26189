/*
 * Draws a caption bar: a vertical gradient from GradationColor at the top to BackColor at the
 * bottom, a square image at the left and text on both sides. All drawing happens in OnPaint from
 * the public properties, and each size change invalidates the bar so the gradient is redrawn for
 * the new height.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DialogTools {
	public class GradientBar : Panel {
		public Color GradationColor { get; set; }
		public Image Image { get; set; }
		public Point ImageLocation { get; set; }
		public string LeftText { get; set; }
		public string RightText { get; set; }
		public int RightTextPad { get; set; }
		public bool TextFrame { get; set; }
		public string TipText {
			get {
				return toolTip.GetToolTip(this);
			}
			// Setting a tip also switches the tooltip on.
			set {
				toolTip.SetToolTip(this, value);
				toolTip.Active = true;
			}
		}

		public GradientBar() {
			InitializeComponent();
			GradationColor = Color.White;
			ImageLocation = Point.Empty;
			RightTextPad = 5;
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			LinearGradientBrush b = new LinearGradientBrush(new Rectangle(0, 0, Width, Height), GradationColor, BackColor, LinearGradientMode.Vertical);
			e.Graphics.FillRectangle(b, ClientRectangle);
			b.Dispose();
			// The top edge is BackColor mixed halfway with white, so (100,150,200) gives
			// (177,202,227). The same pen is then recoloured halfway to black for the bottom edge
			// and reused for the text frame.
			Pen p = new Pen(SkinTools.ColorMix(BackColor, Color.White, 50));
			e.Graphics.DrawLine(p, 0, 0, Width, 0);
			Color c = SkinTools.ColorMix(BackColor, Color.Black, 50);
			p.Color = c;
			e.Graphics.DrawLine(p, 0, Height - 1, Width, Height - 1);
			if (Image != null) {
				// The image fills a square inset 3 pixels from the top and bottom, so a 24-pixel
				// bar shows an 18x18 image at (3,3).
				int m = 3;
				int sizex = Height - 2 * m;
				int sizey = Height - 2 * m;
				Rectangle r = new Rectangle(3, 3, sizex, sizey);
				e.Graphics.DrawImage(Image, r);
			}
			SizeF sf;
			SolidBrush br = new SolidBrush(ForeColor);
			if (LeftText != null && LeftText != string.Empty) {
				sf = e.Graphics.MeasureString(LeftText, Font);
				float texty = (Height - sf.Height) / 2;
				// Left text starts at x = Height, just right of the image square, and is centred
				// vertically.
				e.Graphics.DrawString(LeftText, Font, br, Height, texty);
				if (TextFrame) {
					e.Graphics.DrawRectangle(p, Height, texty, sf.Width, sf.Height);
				}
			}
			if (RightText != null && RightText != string.Empty) {
				sf = e.Graphics.MeasureString(RightText, Font);
				e.Graphics.DrawString(RightText, Font, br, Width - sf.Width - RightTextPad, (Height - sf.Height) / 2);
			}
			p.Dispose();
			br.Dispose();
		}

		private void GradientBar_SizeChanged(object sender, EventArgs e) {
			Invalidate();
		}

		private IContainer components;
		private ToolTip toolTip;
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// GradientBar
			// 
			this.SizeChanged += new System.EventHandler(this.GradientBar_SizeChanged);
			this.ResumeLayout(false);

		}
	}
}
