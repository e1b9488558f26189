/*
 * Draws a GraphicsPath over the image, either as an outline or filled. It uses public color, width
 * and mode fields that callers may change between paints; a null path draws nothing.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GraphicTools {
	public class RegionPathViewer : ImageViewer {
		public GraphicsPath path;
		public Color Color;
		public float Width;
		public enum Mode { Contour, Fill };
		public Mode mode;
		/****************************************************************/
		public RegionPathViewer(GraphicsPath path) {
			this.path = path;
			mode = Mode.Contour;
			Color = Color.Yellow;
			// Width applies only in Contour mode; Fill ignores it.
			Width = 2;
		}
		/****************************************************************/
		protected internal override void Ptr_DrawGraphics(Graphics paintGraphics) {
			if(path == null)
				return;
			switch(mode) {
				case Mode.Contour:
					Pen pen = new Pen(Color, Width);
					paintGraphics.DrawPath(pen, path);
					pen.Dispose();
					break;

				case Mode.Fill:
					Brush brush = new SolidBrush (Color);
					paintGraphics.FillPath(brush, path);
					brush.Dispose();
					break;
			}
		}
		/****************************************************************/
	}
}
