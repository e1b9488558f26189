/*
 * Drawing tool that turns each left-button press into a SelectPoint event carrying the view point,
 * which goes to the handler given at construction.
 */
using System.Drawing;
using System.Windows.Forms;
using DialogTools;

namespace GraphicTools {
	public class PointTool : DrawingTool {
		public enum EventId { SelectPoint }; // to communicate
		/****************************************************************/
		public PointTool(Bitmap buttonImage, Cursor cursor, GenericEventHandler eventHandler) {
			this.Event += eventHandler;
			this.buttonImage = buttonImage;
			this.cursor = cursor;
		}
		/****************************************************************/
		internal override void OnMouseLeftDown(PointF cPoint) {
			// The point is passed as a boxed PointF in view coordinates.
			OnEvent(EventId.SelectPoint, cPoint);
		}
		/****************************************************************/
	}
}
