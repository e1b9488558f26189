/*
 * Tracks the mouse over an image view and reports, through OnEvent, the pixel under the cursor
 * and, after a hover delay, the foreground region under it. Clicks on that region are then
 * reported as selections. MouseMove records the hovered region in overReg and starts the timer.
 * When the timer fires, it sends OverRegion and stores the handler's boolean answer in
 * selectionTry. MouseDown reuses that answer or asks again before sending ClickRegion. MouseLeave
 * and moving onto background clear the hovered region.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using ProcessTools;
using ViewerList = System.Collections.Generic.List<GraphicTools.ImageViewer>;

namespace GraphicTools {
	public class LayerSelectionViewer : ImageViewer {
		public ImageProcess ip;
		public Interaction enabledInteractions;
		public Cursor selectCursor;
		public enum EventId { OverPixel, ClickPixel, OverRegion, ClickRegion }; // to communicate
		/// <summary>
		/// Flags can be combined and are tested with bitwise AND; None is zero, so no bit matches
		/// it.
		/// </summary>
		public enum Interaction { None, PixelEvents = 0x1, RegionEvents = 0x2 }
		/// <summary>
		/// Region under the cursor; it is null over background and after MouseLeave.
		/// </summary>
		ImageProcess.Region overReg;
		/// <summary>
		/// Holds the handler's answer to the last OverRegion report for overReg, so MouseDown need
		/// not ask again when it is true.
		/// </summary>
		bool selectionTry;
		Timer mouseMoveTimer;

		/****************************************************************/
		public LayerSelectionViewer(ImageProcess ip) {
			this.ip = ip;
			selectCursor = Cursors.Cross;
			mouseMoveTimer = new Timer();
			// The OverRegion report waits 600 ms after the cursor enters a new region, so sweeping
			// across regions raises no report for each one.
			mouseMoveTimer.Interval = 600;
			mouseMoveTimer.Tick += new EventHandler(timer_Tick);
		}
		/****************************************************************/
		private void timer_Tick(object sender, EventArgs e) {
			mouseMoveTimer.Stop();
			// The handler must return a boxed bool here, because the reply is cast directly.
			selectionTry = (bool) OnEvent(EventId.OverRegion, overReg);
		}
		/****************************************************************/
		public override bool MouseLeave() {
			// The pixel report is cleared whatever the enabled flags are.
			OnEvent(EventId.OverPixel, null);
			if(overReg == null)
				return false;
			overReg = null;
			selectionTry = false;
			return (bool)OnEvent(EventId.OverRegion, null);
		}
		/****************************************************************/
		public override bool MouseMove(ViewControl viewControl,
									   PointF cPoint, Point mousePoint, Size clientSize, float pxlScale) {
			if((enabledInteractions & Interaction.PixelEvents) != 0)
				OnEvent(EventId.OverPixel, cPoint);

			if((enabledInteractions & Interaction.RegionEvents) == 0)
				return false;

			// Finds the nearest displayed pixel, reads its basin index from markMap and takes that
			// basin's region.
			int i = ip.markMap[ip.NearerPxlDisp(cPoint)];
			ImageProcess.Region reg = ImageProcess.Basin.list[i].region;

			if(!reg.isFore) {
				// Stopping the timer keeps a pending tick from reporting a region the cursor has
				// already left.
				if(overReg != null) {
					mouseMoveTimer.Stop();
					overReg = null;
					OnEvent(EventId.OverRegion, null);
					cursor = Cursors.Default;
				}
				return false;
			}

			// The delay restarts only when the region changes, so moving within one region does
			// not postpone the report.
			if(reg != overReg) {
				overReg = reg;
				selectionTry = false;
				mouseMoveTimer.Start();
				cursor = selectCursor;
			}
			return true;
		}
		/****************************************************************/
		public override bool MouseDown(PointF cPoint) {
			if(overReg == null || enabledInteractions == Interaction.None)
				return false;

			mouseMoveTimer.Stop();
			// If the click comes before the tick, or the handler declined the hover, the handler
			// is asked now; a false answer cancels the click.
			if(!selectionTry && !(bool)OnEvent(EventId.OverRegion, overReg))
				return false;
			// Cleared so that the next click asks again.
			selectionTry = false;

			return (bool)OnEvent(EventId.ClickRegion, overReg);
		}
		/****************************************************************/
	}
}
