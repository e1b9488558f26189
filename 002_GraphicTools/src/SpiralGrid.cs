/*
 * Draws concentric circles around center as an overlay item, one for each entry of gridDiam, with
 * each diameter scaled by ppmm into drawing units.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace GraphicTools {
	public class SpiralGrid : ImageItem {
		public PointF center;
		public float[] gridDiam;
		public Color color;
		public float lineWidth;

		/// <summary>
		/// The constructor does not set this, so it stays 0 and every circle has zero size until a
		/// caller assigns it.
		/// </summary>
		public float ppmm;

		/*********************************************************************/
		public SpiralGrid() {
			// Typical grid
			gridDiam = new float[] { 78, 69.333f, 60.667f, 52, 43.333f, 34.667f, 26 };
			lineWidth = 0.2f;
			color = Color.White;
		}
		/*********************************************************************/
		internal override void DrawLines(Graphics paintGraphics) {
			if(!visible)
				return;

			Pen pen = new Pen(color, lineWidth);

			for(int i = 0; i < gridDiam.Length; i++) {
				// For example, 26 with ppmm 10 gives 260, so the bounding box starts 130 to the
				// left of and above center.
				float diam = (float)(gridDiam[i] * ppmm);
				float x = (float)(center.X - diam / 2);
				float y = (float)(center.Y - diam / 2);
				paintGraphics.DrawEllipse(pen, x, y, diam, diam);
			}
		}
		/*********************************************************************/
	}
}
