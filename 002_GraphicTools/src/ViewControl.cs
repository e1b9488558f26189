/*
 * Shows an ImageView inside a caption panel whose buttons mirror the view's drawing tools, with
 * scrolling, zooming, panning and printing. The outer ViewControl holds an inner ViewPanel and
 * mostly forwards calls to it. ViewPanel keeps three linked values: realScale (physical
 * magnification), viewCenter (canvas point at the middle of the screen, measured from the image
 * center) and scrollPosX/Y (client offset inside the scaled image). Scale changes go through
 * UpdateScrollers and ScroollToCenter, which turn viewCenter into a scroll position; each paint
 * runs UpdateScrollPos, which turns the scroll position back into viewCenter. Mouse input becomes
 * canvas points passed to the ImageView, except middle-button panning and grip-mode wheel zoom.
 * Static helpers run the print, preview and page setup dialogs around a PrintDocument that fits
 * the whole image to the page.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ProcessTools;
using DialogTools;

namespace GraphicTools
{
	/// <summary>
	/// コントロールパネルクラス
	/// </summary>
	public class ViewControl : DialogTools.CaptionPanel
	{
		/// <summary>
		/// Three coordinate spaces meet here: client pixels, "map" pixels (the image scaled by
		/// pixelScale, origin at its top-left) and canvas points (image pixels, origin at the image
		/// center).
		/// </summary>
		internal class ViewPanel : Panel {
			// パン操作中カーソル
			internal Cursor gripCursor;
			// パンモードカーソル
			internal Cursor panCursor;
			// 拡大縮小カーソル
			internal Cursor zoomCursor;
			// 現在設定されているView
			internal ImageView currentView;
			// 画像の表示範囲矩形
			internal RectangleF clipRectangle;
			// 現在の画面の拡大率
			internal float realScale = 1f;
			// 視点、画面中心のピクセル座標
			internal PointF viewCenter = new PointF(0f, 0f);
			// 絶対座標系と視点が見る座標系の対応
			internal Base3F orientation = new Base3F();
			// 画面の拡大表示の際に補間をかけずにピクセルを表示するなら、trueにする。
			internal bool pixelized = false; // falseの場合は、表示に補間をかける。


			// 表示強調
			internal int enhance;
	
			// 最大拡大率
			internal float maxRealScale = 2048f;

			// 最少拡大率
			internal float minRealScale = 1f;

			// 画面の画素密度[ppi] 
			internal float screenPpi = 96f;

			// 画面の画素密度[pixel/mm] 
			internal float screenPxlmm { get { return screenPpi / 25.4f; } }

			// スクロールバーの位置
			private int scrollPosX = 0;
			/// <summary>
			/// scrollPosX/Y are positive map offsets of the client's top-left; AutoScrollPosition
			/// reports them negated, which is why readers of it negate the value.
			/// </summary>
			private int scrollPosY = 0;

			// マウスボタンがダウンした点すなわちパンの基点（Screen）
			internal Point mouseDownPoint = new Point();
			// マウスボタンがダウンした点すなわちパンの基点（Canvas）
			internal PointF mouseDownCPoint = new PointF();

			//マウスが動いた位置（canvas)
			private PointF mouseMoveCPoint = new PointF();
			//マウスが動いた位置（screen)
			private Point mouseMovePoint = new Point();

			// パン動作状態
			internal bool gripMode = false;  //最初はパンモードではないため

			// タイマー 
			private Timer mouseMoveTimer;

			//ビューコントロールのプロパティ連携
			private ViewControl viewControl { get { return this.Parent as ViewControl; } }

			// 表示スケールでのキャンバスサイズ
			private int screenMapW { get { return (int)(currentView.viewSize.Width * pixelScale + 0.5f); } }
			/// <summary>
			/// Rounded to the nearest pixel, e.g. a width of 1000 at pixelScale 0.3335 gives 333.5
			/// + 0.5, truncated to 334.
			/// </summary>
			private int screenMapH { get { return (int)(currentView.viewSize.Height * pixelScale + 0.5f); } }

			// 表示スケールでの視線
			private Point screenMapViewCenter
			{
				get
				{
					// Adding half the scaled size moves from the image-centered viewCenter to map
					// coordinates, e.g. width 800, pixelScale 2, viewCenter.X -100 gives -200 +
					// 800 = 600.
					return new Point((int)(viewCenter.X * pixelScale + currentView.viewSize.Width * pixelScale / 2f + 0.5f),
									 (int)(viewCenter.Y * pixelScale + currentView.viewSize.Height * pixelScale / 2f + 0.5f));
				}
			}

			// 表示スケール
			internal float pixelScale
			{
				// Links screen pixels per image pixel to realScale through the view's ppmm and the
				// screen density; at 96 ppi (about 3.78 px/mm) and ppmm 10, setting pixelScale 1
				// stores realScale of about 2.65. Both accessors need currentView to be set.
				set { realScale = value * currentView.ppmm / screenPxlmm; }

				// Inverse of the setter: realScale 1 with ppmm 10 gives about 0.378 screen pixels
				// per image pixel.
				get { return realScale * screenPxlmm / currentView.ppmm; }
			}

			internal ViewPanel() {
				// ビューアを初期化する
				SetStyle(ControlStyles.AllPaintingInWmPaint, true);
				// With AllPaintingInWmPaint this draws into an off-screen buffer, so each repaint
				// is shown in one step.
				SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
				AutoScroll = true;
				Dock = DockStyle.Fill;
				BackColor = Color.Transparent;            //透明色を設定する。
				BorderStyle = BorderStyle.None; //境界線のスタイルを指定する。

				realScale = 1f;
				viewCenter = new PointF(0f, 0f);
				orientation = new Base3F();

				//スクロールタイマーを設定する
				mouseMoveTimer = new System.Windows.Forms.Timer();
				// The timer is stopped again in its own Tick, so each Start gives one delayed
				// Invalidate after a pan step.
				mouseMoveTimer.Interval = 200;
				mouseMoveTimer.Tick += new System.EventHandler(timer_Tick);
			}

			internal void SetView(ImageView view)
			{
				currentView = view;
				// realScale still at exactly 1 is taken to mean "never scaled", so only then the
				// new view is fitted; otherwise the current zoom is kept.
				if (view != null && realScale == 1f)
					pixelScale = FitMinScale();
				UpdateScrollers();
			}

			protected override void OnSizeChanged(EventArgs e)
			{
				base.OnSizeChanged(e);
				// Recomputing the scroll from viewCenter keeps the same image point in the middle
				// after a resize.
				ScroollToCenter();
				Invalidate();
			}

			// ImageView をスクリーンに描く
			protected override void OnPaint(PaintEventArgs e)
			{
				base.OnPaint(e);
				if (currentView == null) return;
				// Picks up any scrollbar movement by the user before the transform is built from
				// scrollPosX/Y.
				UpdateScrollPos();
				e.Graphics.TranslateTransform(-scrollPosX, -scrollPosY);  
				e.Graphics.ScaleTransform(pixelScale, pixelScale);
				if (pixelized == false)
				{	// 補間あり
					e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
				}
				else
				{	// 補間無し
					e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
				}
				// クリッピング矩形の計算
				float l = Math.Max(0, scrollPosX / pixelScale);
				// The visible part of the image in image pixels, clamped to the image; right and
				// bottom get 2 extra pixels so partly visible pixels are drawn. Example:
				// scrollPosX 100, client width 400, pixelScale 2, width 1000 gives l = 50, r =
				// min(1000, 2 + 250) = 252.
				float t = Math.Max(0, scrollPosY / pixelScale);
				float r = Math.Min(currentView.viewSize.Width, 2 + (scrollPosX + ClientSize.Width) / pixelScale);
				float b = Math.Min(currentView.viewSize.Height, 2 + (scrollPosY + ClientSize.Height) / pixelScale);

				clipRectangle = new RectangleF(l, t, r - l, b - t);

				// すべてのViewレイヤを描画する
				try
				{
					// Any exception from the view's painting is swallowed here, so the panel keeps
					// running with whatever was drawn.
					currentView.OnPaintViewPanel(this, e);
				}
				catch
				{ }
				e.Graphics.Transform = new Matrix();  // 画像描画後にトランスフォームをリセットしないと
				                                      //スクロールで画面を戻した際に変換が戻らない。
			}

			// スクロールバーの位置を計算し、スクロールする
			private void UpdateScrollPos()
			{
				// 表示したい位置
				// 左上
				if (ClientSize.Width < screenMapW)
					scrollPosX = -AutoScrollPosition.X;
				else if (screenMapW > 1)
					scrollPosX = (screenMapW - ClientSize.Width) / 2;

				// When the scaled image is smaller than the client, the scroll becomes a negative
				// half margin that centers it, e.g. map 300 wide in a 500 wide client gives -100.
				// Maps of one pixel or less keep the old value.
				if (ClientSize.Height < screenMapH)
					scrollPosY = -AutoScrollPosition.Y;
				else if (screenMapH > 1)
					scrollPosY = (screenMapH - ClientSize.Height) / 2;

				// 視点の回転中心がずれていたら新たな回転中心をセットする
				int x = scrollPosX + ClientSize.Width / 2;
				// The client center in map pixels is turned back into a canvas viewCenter; it is
				// only rewritten when it differs from the rounded current center, so plain
				// repaints keep the float value.
				int y = scrollPosY + ClientSize.Height / 2;
				if (x != screenMapViewCenter.X || y != screenMapViewCenter.Y)
					viewCenter = new PointF(x / pixelScale - currentView.viewSize.Width / 2f,
											y / pixelScale - currentView.viewSize.Height / 2f);
			}

			protected override void OnMouseDown(MouseEventArgs e)
			{
				base.OnMouseDown(e);

				// Taking focus here lets the panel receive the wheel events used for zooming.
				Focus();
				if (currentView == null) { return; }

				mouseDownPoint = new Point(e.X, e.Y);
				mouseDownCPoint = MouseToCPoint(e.X, e.Y);

				// Right press goes to the view, middle press starts panning, and left press ends
				// panning if it is on, or else goes to the view as a tool action.
				if (e.Button == MouseButtons.Right)
				{
					currentView.MouseRightDown(mouseDownCPoint);
				}
				else if (e.Button == MouseButtons.Middle)
				{
					GripMode(true);
					Cursor = gripCursor;      //掴みカーソルに
				}
				else if (e.Button == MouseButtons.Left)
				{
					if (gripMode)
						GripMode(false);
					else
						currentView.MouseLeftDown(mouseDownCPoint);
				}
			}

			// タイマー 
			private void timer_Tick(object sender, EventArgs e)
			{
				// One-shot: the repaint after panning happens once, 200 ms after the last Start.
				mouseMoveTimer.Stop();
				Invalidate();
			}

			protected override void OnMouseMove(MouseEventArgs e)
			{
				base.OnMouseMove(e);
				if (currentView == null) return;

				mouseMovePoint = new Point(e.X, e.Y);
				mouseMoveCPoint = MouseToCPoint(e.X, e.Y);

				if (gripMode)
				{
					// While panning only a middle-button drag scrolls; moves with other buttons
					// are ignored.
					if (e.Button != MouseButtons.Middle) return;
					mouseMoveTimer.Start();
					// Scrolls by the motion since the last event, then resets the base point so
					// the next step is incremental. Example: AutoScrollPosition.X -100, base 50,
					// pointer 40 gives 110, moving the content 10 pixels left with the pointer.
					int x = -AutoScrollPosition.X + mouseDownPoint.X - e.X;
					int y = -AutoScrollPosition.Y + mouseDownPoint.Y - e.Y;
					AutoScrollPosition = new Point(x, y);
					mouseDownPoint = new Point(e.X, e.Y);
				}
				else if (e.Button == MouseButtons.None)
				{
					// Hover with no button passes both screen and canvas points and the scale,
					// then takes the cursor the view chooses.
					currentView.MouseMove(viewControl, mouseMovePoint, mouseMoveCPoint, pixelScale);
					Cursor = currentView.Cursor;
				} 
				else
				{
					// Any other button drag goes to the view as a tool drag and repaints at once.
					currentView.MouseDrag(mouseMoveCPoint);
					Invalidate();
					Cursor = currentView.Cursor;
				}
			}

			protected override void OnMouseUp(MouseEventArgs e)
			{
				base.OnMouseUp(e);
				if (currentView == null) return;

				if (gripMode)
				{
					// Adds only the movement since the last move event, as mouseDownPoint was
					// updated there. Grip mode stays on after release; only the cursor returns to
					// the pan cursor.
					scrollPosX += mouseDownPoint.X - e.X;
					scrollPosY += mouseDownPoint.Y - e.Y;
					AutoScrollPosition = new Point(scrollPosX, scrollPosY);
					Cursor = panCursor;                              //掴みカーソルに
				}
				else
				{
					PointF p = MouseToCPoint(e.X, e.Y);
					currentView.MouseUp(p);
				}
			}

			protected override void OnMouseLeave(EventArgs e)
			{
				base.OnMouseLeave(e);
				if (currentView == null) return;
				currentView.MouseLeave(mouseMoveCPoint);
			}

			// 表示拡大率の変更
			protected override void OnMouseWheel(MouseEventArgs e)
			{
				// The wheel zooms only in grip mode; otherwise it does nothing.
				if (currentView == null) return;
				if (gripMode == false || e.Delta == 0) return;

				float r;
				if (e.Delta > 0) {
					// The factor 1.1 per notch is cut so realScale times r stays within the
					// limits, e.g. realScale 2000 gives r = 2048 / 2000 = 1.024.
					r = Math.Min(1.1f, maxRealScale / realScale);
					Cursor = zoomCursor;
				} else {
					r = Math.Max(1 / 1.1f, minRealScale / realScale);
					Cursor = zoomCursor;
				} 

				// Keeps the map point under the pointer fixed: with scrollPosX 100, pointer 50 and
				// r 1.1 the new scroll is 150 × 1.1 - 50 = 115. mouseMovePoint is the position
				// from the last move event.
				float newScrollPosX = (scrollPosX + mouseMovePoint.X) * r - mouseMovePoint.X;
				float newScrollPosY = (scrollPosY + mouseMovePoint.Y) * r - mouseMovePoint.Y;

				float cx = newScrollPosX + ClientSize.Width / 2f;
				float cy = newScrollPosY + ClientSize.Height / 2f;

				float vx = cx / (pixelScale * r) - currentView.viewSize.Width / 2;
				// Each axis subtracts half the view size along that axis, the same way
				// MouseToCPoint and MoveToPixel treat it.
				float vy = cy / (pixelScale * r) - currentView.viewSize.Height / 2;
				//視線中心
				viewCenter = new PointF(vx, vy);

				// SetRealScale calls UpdateScrollers, which scrolls to the viewCenter computed
				// above.
				SetRealScale(realScale * r);
			}

			protected PointF MouseToCPoint(int mouseX, int mouseY)
			{
				// Example: width 800, pixelScale 2, scrollPosX 100, mouseX 300 gives 400 / 2 - 400
				// + 0.5 = -199.5.
				float w = currentView.viewSize.Width / 2f;
				float h = currentView.viewSize.Height / 2f;
				// The x result is offset and clamped by half the view width, and the y result by
				// half the view height.
				float x = (mouseX + scrollPosX) / pixelScale - w + 0.5f;
				float y = (mouseY + scrollPosY) / pixelScale - h + 0.5f;
				x = x < -w ? -w : x;
				x = x > +w ? +w : x;
				y = y < -h ? -h : y;
				y = y > +h ? +h : y;
				return new PointF(x, y);
			}

			// プリントダイアログの表示
			internal static void PrintDialog(ImageView image, PrintSettings printSettings)
			{
				// The PrintImage is disposed at the end of the using block; printing happens only
				// when the user confirms.
				using (PrintImage printImage = new PrintImage(printSettings))
				{
					System.Windows.Forms.PrintDialog printDialog = new System.Windows.Forms.PrintDialog();
					printImage.image = image;
					printDialog.Document = printImage;
					if (printDialog.ShowDialog() == DialogResult.OK)
						printImage.Print();
					printDialog.Dispose();
				}
			}

			// 印刷
			internal static void Print(ImageView image, PrintSettings printSettings)
			{
				// Prints at once with the given settings and shows no dialog.
				using (PrintImage printImage = new PrintImage(printSettings))
				{
					printImage.image = image;
					printImage.Print();
				}
			}

			// プレビューダイアログの表示
			internal static void PrintPreviewDialog(ImageView image, PrintSettings printSettings)
			{
				using (PrintImage printImage = new PrintImage(printSettings))
				{
					printImage.image = image;
					System.Windows.Forms.PrintPreviewDialog previewDialog = new System.Windows.Forms.PrintPreviewDialog();
					previewDialog.Document = printImage;
					previewDialog.ShowIcon = false;
					previewDialog.ShowDialog();
					previewDialog.Dispose();
				}
			}

			// ページ設定ダイアログの表示
			internal static System.Windows.Forms.DialogResult PageSetupDialog(PrintSettings printSettings)
			{
				System.Windows.Forms.DialogResult result;
				// On OK, the PrintSettings getter copies orientation and margins from the dialog
				// into the same PrintSettings object the caller passed in, so the caller sees the
				// change.
				using (PrintImage printImage = new PrintImage(printSettings))
				{
					// 用紙方向の変更
					System.Windows.Forms.PageSetupDialog pageSetup = new System.Windows.Forms.PageSetupDialog();
					pageSetup.Document = printImage;
					pageSetup.EnableMetric = true;
					result = pageSetup.ShowDialog();
					if (result == DialogResult.OK)
						printSettings = printImage.PrintSettings;
					pageSetup.Dispose();
				}
				return result;
			}

			//視線中心
			internal void CenterToMouseDown()
			{
				// Only viewCenter changes here; the scrollbars follow when ScroollToCenter next
				// runs (UpdateScrollers, SetRealScale, resize), and a paint before that recomputes
				// viewCenter from the current scroll.
				viewCenter = mouseDownCPoint;
			}

			private float FitWidthScale()
			{
				// 幅を合わせる
				float r;
				// Result is screen pixels per image pixel, based on Size including any scrollbars.
				// Portrait or square panels divide the panel height by the image width; panels
				// wider than height + 17 use (width - 17) / image width; others use height / image
				// height. Example: 1000×600 panel, image 2000 wide gives 983 / 2000 ≈ 0.49.
				if (Size.Width <= Size.Height)
				{
					r = (float)Size.Height / (float)currentView.viewSize.Width;
				}
				else if (Size.Width - 17 > Size.Height)
				{
					r = (float)(Size.Width - 17) / (float)currentView.viewSize.Width;
				} 
				else 
				{
					r = (float)Size.Height / (float)currentView.viewSize.Height;
				}
				return r;
			}
			private float FitHeightScale()
			{
				//高さを合わせる
				float r;
				// Mirror of FitWidthScale: wide or square panels use (height + 20) / image height,
				// panels taller than width + 17 use (height - 17) / image height, others width /
				// image width.
				if (Size.Width >= Size.Height)
				{
					r = (float)(Size.Height + 20) / currentView.viewSize.Height;
				}
				else if (Size.Width < Size.Height - 17)
				{
					r = (float)(Size.Height - 17) / (float)currentView.viewSize.Height;
				} 
				else 
				{
					r = (float)Size.Width / (float)currentView.viewSize.Width;
				}
				return r;
			}

			private float FitMaxScale()
			{
				// Landscape panels take the width fit for the larger scale and the height fit for
				// the smaller one; other panels do the reverse.
				if (Size.Width > Size.Height)
				{
					return FitWidthScale();
				}
				return FitHeightScale();
			}
			private float FitMinScale()
			{
				if (Size.Width > Size.Height)
				{
					return FitHeightScale();
				}
				return FitWidthScale();
			}
			// 表示倍率を自動調整
			internal void ScaleToWidth()
			{
				// Set through pixelScale, so the fit scales are not clamped to minRealScale or
				// maxRealScale as SetRealScale does.
				pixelScale = FitWidthScale();
				UpdateScrollers();
			}
			// 表示倍率を自動調整
			internal void ScaleToHeight()
			{
				pixelScale = FitHeightScale();
				UpdateScrollers();
			}
			// 表示倍率を自動調整
			internal void ScaleToFitMax()
			{
				pixelScale = FitMaxScale();
				UpdateScrollers();
			}
			// 表示倍率を自動調整
			internal void ScaleToFitMin()
			{
				pixelScale = FitMinScale();
				UpdateScrollers();
			}

			// 実際の表示拡大率を直接指定
			internal void SetRealScale(float scale)
			{
				// Example: 5000 becomes 2048 and 0.5 becomes 1 with the default limits.
				if (scale > maxRealScale) scale = maxRealScale;
				if (scale < minRealScale) scale = minRealScale;
				realScale = scale;
				UpdateScrollers();
			}

			//画像パンモード設定
			internal void GripMode(bool active)
			{
				// Only the flag and the cursor change; the mouse handlers read gripMode to decide
				// between panning and tool input.
				if (!active)
				{
					gripMode = false;
					Cursor = Cursors.Default;
				}
				else
				{
					gripMode = true;
					Cursor = panCursor;
				}
			}

			// スクロールバーの再設定
			internal void UpdateScrollers()
			{
				if (currentView == null)
				{
					// With no view the scroll area is 1×1, so no scrollbars appear.
					AutoScrollMinSize = new Size(1, 1);
				}
				else
				{
					Invalidate();
					// The scroll area is the scaled image size less one image pixel, truncated to
					// whole screen pixels.
					AutoScrollMinSize = new Size((int)((currentView.viewSize.Width - 1) * pixelScale),
												 (int)((currentView.viewSize.Height - 1) * pixelScale));
					ScroollToCenter();
				}
			}

			// 座標情報のあるスクロールバーの移動
			private void ScroollToCenter()
			{
				// Turns viewCenter into a scroll position. If that would go past an edge the
				// scroll is clamped and viewCenter moves to the nearest reachable center; if the
				// image fits, it is centered and viewCenter becomes 0. Example: width 1000,
				// pixelScale 1, client 400, viewCenter.X -450 gives 50 - 200 = -150, clamped to 0,
				// and x = 200 - 500 = -300.
				if (currentView == null) return;

				// スクロールバーが視線中心の移動を抑制しないように位置情報を変換
				float x = viewCenter.X;
				float y = viewCenter.Y;
				if (ClientSize.Width < screenMapW)
				{
					scrollPosX = screenMapViewCenter.X - ClientSize.Width / 2;   //表示中心(Map下で計算されるView中心）から回転中心視線（map下）において
					if (scrollPosX < 0)
					{
						scrollPosX = 0;                                          //マイナスの値は0を
						x = ClientSize.Width / (2f * pixelScale) - currentView.viewSize.Width / 2f;  //どのくらいズレているかを算出し
					}
					else if (scrollPosX > screenMapW - ClientSize.Width)
					{
						scrollPosX = screenMapW - ClientSize.Width;
						x = currentView.viewSize.Width - ClientSize.Width / (2f * pixelScale) - currentView.viewSize.Width / 2f;
					}
				}
				else
				{
					scrollPosX = (screenMapW - ClientSize.Width) / 2;
					x = 0f;
				}
				if (ClientSize.Height < screenMapH)
				{
					scrollPosY = screenMapViewCenter.Y - ClientSize.Height / 2;
					if (scrollPosY < 0)
					{
						scrollPosY = 0;
						y = ClientSize.Height / (2f * pixelScale) - currentView.viewSize.Height / 2f;
					}
					if (scrollPosY > screenMapH - ClientSize.Height)
					{
						scrollPosY = screenMapH - ClientSize.Height;
						y = currentView.viewSize.Height - ClientSize.Height / (2f * pixelScale) - currentView.viewSize.Height / 2f;
					}
				}
				else
				{
					scrollPosY = (screenMapH - ClientSize.Height) / 2;
					y = 0f;
				}
				viewCenter = new PointF(x, y);
				// Positive values are written here; AutoScrollPosition reads back negated.
				AutoScrollPosition = new Point(scrollPosX, scrollPosY); //スクロールバーの移動。
			}

			// イメージの印刷
			internal class PrintImage : System.Drawing.Printing.PrintDocument {
				/// <summary>
				/// Set before printing; OnPrintPage draws this view.
				/// </summary>
				internal ImageView image;
				private PrintSettings printSettings;

				internal PrintImage(PrintSettings printSettings)
				{
					PrintSettings = printSettings;
				}

				internal PrintSettings PrintSettings
				{
					get
					{
						// Reading copies the current page settings back into the stored object and
						// returns that same object.
						printSettings.Landscape = DefaultPageSettings.Landscape;
						printSettings.LeftMargin = DefaultPageSettings.Margins.Left;
						printSettings.RightMargin = DefaultPageSettings.Margins.Right;
						printSettings.TopMargin = DefaultPageSettings.Margins.Top;
						printSettings.BottomMargin = DefaultPageSettings.Margins.Bottom;
						return printSettings;
					}
					set
					{
						printSettings = value;
						// A fresh PageSettings is filled from the given object; margins are in
						// hundredths of an inch, so the default 100 is one inch.
						DefaultPageSettings = new System.Drawing.Printing.PageSettings();
						DefaultPageSettings.Landscape = printSettings.Landscape;
						DefaultPageSettings.Margins.Left = printSettings.LeftMargin;
						DefaultPageSettings.Margins.Right = printSettings.RightMargin;
						DefaultPageSettings.Margins.Top = printSettings.TopMargin;
						DefaultPageSettings.Margins.Bottom = printSettings.BottomMargin;
					}
				}

				protected override void OnBeginPrint(System.Drawing.Printing.PrintEventArgs ev)
				{
					base.OnBeginPrint(ev);
				}

				protected override void OnPrintPage(System.Drawing.Printing.PrintPageEventArgs ev)
				{
					base.OnPrintPage(ev);
					// Lays out one page: the view name on a line of font height + 6, then the
					// whole image scaled to fit the remaining margin box.
					float pl, pt; // 印刷開始点のＸＹ座標
					int ph, pw; // 印刷領域の高さ/幅
					pl = ev.MarginBounds.Left;
					pt = ev.MarginBounds.Top;
					ph = ev.MarginBounds.Height;
					pw = ev.MarginBounds.Width;

					int x = (int)pl, y = (int)pt;
					// 印刷タイトルの印刷
					System.Drawing.Brush brs;
					System.Drawing.Font fnt;
					System.Drawing.StringFormat fmt;
					System.Drawing.Rectangle rct;

					string title = image.name;

					fnt = new Font("Arial", 10);      //デフォルトフォントサイズ
					brs = Brushes.Black;	          //デフォルトは黒
					rct = new Rectangle(x, y, pw, (int)fnt.GetHeight() + 6);

					fmt = new System.Drawing.StringFormat();
					fmt.Alignment = System.Drawing.StringAlignment.Near;
					fmt.LineAlignment = System.Drawing.StringAlignment.Center;
					ev.Graphics.DrawString(title, fnt, brs, rct, fmt);
					y += rct.Height;

					// 印刷するイメージサイズ
					int w = image.viewSize.Width;
					int h = image.viewSize.Height;
					// The title line is taken off the height before the scale is chosen.
					ph -= (int)fnt.GetHeight() + 6;

					// 印刷する倍率（ｘ１０００）
					double ws = (double)pw / (double)ph;
					int sc;
					double hw = (double)w / (double)h;
					// The scale is kept in thousandths with integer division. Example: box
					// 700×900, image 2000×1000: the box ratio 0.78 is below the image's 2, so sc =
					// 700 × 1000 / 2000 = 350, a factor 0.35 and an image 350 high.
					if (ws > hw)
						sc = ph * 1000 / h; // 高さに合わせる
					else
						sc = pw * 1000 / w; // 幅に合わせる

					ev.Graphics.Transform = new System.Drawing.Drawing2D.Matrix();
					ev.Graphics.TranslateTransform(x, y);
					ev.Graphics.ScaleTransform((float)(sc / 1000F), (float)(sc / 1000F));
					ev.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
					// The whole image is drawn, as OnPaintViewPanel draws its visible part.
					image.paintClipRectangle = new RectangleF(0, 0, w, h);
					image.paintGraphics = ev.Graphics;
					// Painting runs straight when image.ip is null, else it goes through
					// image.ip.PointerEnabledRun.
					if (image.ip == null)
						image.Ptr_PaintView(null);
					else
						image.ip.PointerEnabledRun(image.Ptr_PaintView, null);
					// The image always fits on one page.
					ev.HasMorePages = false;
					return;
				}

				protected override void OnEndPrint(System.Drawing.Printing.PrintEventArgs e)
				{
					base.OnEndPrint(e);
				}

				protected override void OnQueryPageSettings(System.Drawing.Printing.QueryPageSettingsEventArgs e)
				{
					base.OnQueryPageSettings(e);
				}

			}
		}

		/// <summary>
		/// Orientation and margins kept between print calls; PrintImage copies them to and from
		/// PageSettings.
		/// </summary>
		internal class PrintSettings {
			internal bool Landscape = false;
			internal int LeftMargin = 100;
			internal int RightMargin = 100;
			internal int TopMargin = 100;
			internal int BottomMargin = 100;
		}

        /// <summary>
        /// The inner panel doing all display and input; most public members here forward to it.
        /// </summary>
        internal ViewPanel viewPanel;

		// 表示中のView
		public ImageView currentView { get { return viewPanel.currentView; } }

		// 画像パン操作カーソル
		public Cursor gripCursor { get { return viewPanel.gripCursor; } set { viewPanel.gripCursor = value; } }

		// 画像パンＯＮカーソル
		public Cursor panCursor { get { return viewPanel.panCursor; } set { viewPanel.panCursor = value; } }

		// 画像拡大カーソル
		public Cursor zoomCursor { get { return viewPanel.zoomCursor; } set { viewPanel.zoomCursor = value; } }


		public ViewControl()
		{
			// キャプションパネルの設定
			captionBar.alignMode = ButtonBar.AlignMode.right;
			captionBar.rightPad = 17;
			captionBar.buttonWidth = 38;
			// Caption button clicks and hovers arrive in captionBar_Event.
			captionBar.Event += new GenericEventHandler(captionBar_Event);
			// 画像表示パネル
			viewPanel = new ViewPanel();

            AddContents(viewPanel);
		}

		// viewをセット
		public void SetView(ImageView view)
		{
			// Only the caption changes here; the zoom and scroll are handled by the panel.
			viewPanel.SetView(view);

			// キャプションボタンの再構築
			if (currentView == null) {
				Caption = "Image Panel";
			} else {
				Caption = viewPanel.currentView.name;
				RefreshCaptionButtons();
			}
		}

		// キャプションボタンを再構築
		public void RefreshCaptionButtons()
		{
			captionBar.ClearButtons();
			int n = 0;
			// Button n is the tool at index n in drawingToolList; captionBar_Event depends on this
			// order to map a click back to a tool. Needs currentView to be set.
			foreach (DrawingTool drawingTool in currentView.drawingToolList)
			{
				captionBar.AddButton(n, drawingTool.buttonImage, drawingTool.text, drawingTool.tip);
				n++;
			}
			if (currentView.selectedToolIdx >= 0)
			{
				captionBar.SelectButton(currentView.selectedToolIdx, true);
			}
			captionBar.Refresh();
		}

		// 垂直に2分割する
		public void SplitVertical()
		{
			if (Parent is SplitPanel) {
				// The clone copies appearance and cursors; it is added to the parent SplitPanel
				// and then shows the same ImageView object. Nothing happens if the parent is not a
				// SplitPanel.
				ViewControl newControl = Clone();
				(Parent as SplitPanel).Split(newControl, true, "Image Panel");
				newControl.SetView(viewPanel.currentView);
			}
		}

		// 水平に2分割する
		public void SplitHorizontal()
		{
			if (Parent is SplitPanel) {
				// Same as SplitVertical but with false, splitting the other way.
				ViewControl newControl = Clone();
				(Parent as SplitPanel).Split(newControl, false, "Image Panel");
				newControl.SetView(viewPanel.currentView);
			}
		}

		// 垂直に2分割する
		public void SplitVertical(ImageView view)
		{
			if (Parent is SplitPanel) {
				// Like SplitVertical, but the new pane shows the given view.
				ViewControl newControl = Clone();
				(Parent as SplitPanel).Split(newControl, true, "Image Panel");
				newControl.SetView(view);
			}
		}

		// 水平に2分割する
		public void SplitHorizontal(ImageView view)
		{
			if (Parent is SplitPanel) {
				// Like SplitHorizontal, but the new pane shows the given view.
				ViewControl newControl = Clone();
				(Parent as SplitPanel).Split(newControl, false, "Image Panel");
				newControl.SetView(view);
			}
		}

		// 視点中心の変更
		public void CenterToMouseDown()
		{
			viewPanel.CenterToMouseDown();
		}

		// 表示倍率を自動調整
		public void ScaleToWidth()
		{
            viewPanel.ScaleToWidth();
		}

		 // 表示倍率を自動調整
		public void ScaleToHeight()
		{
            viewPanel.ScaleToHeight();
		}

		// 表示倍率を直接指定
		public void SetRealScale(float scale)
		{
			viewPanel.SetRealScale(scale);
		}

		// 表示スケール（参照用）
		public float pixelScale { get { return viewPanel.pixelScale; } }

        // ドット補間の設定
		public bool pixelized { get { return viewPanel.pixelized; }  set { viewPanel.pixelized = value; } }

		// レイヤー強調の設定
		public int enhance { get { return viewPanel.enhance; }  set { viewPanel.enhance = value; } }

		// コントロールの複製
        public ViewControl Clone()
		{
			// Copies caption look, interpolation, context menu and cursors; it does not copy the
			// view, scale, view center or enhance, which the split methods handle by calling
			// SetView afterwards.
			ViewControl newControl = new ViewControl {
				CaptionVisible = CaptionVisible,
				pixelized = pixelized,
				captionBar = { alignMode = captionBar.alignMode }
			};
			newControl.captionBar.ForeColor = captionBar.ForeColor;
			newControl.captionBar.BackColor = captionBar.BackColor;
			newControl.captionBar.GradationColor = captionBar.GradationColor;
			newControl.captionBar.Height = captionBar.Height;
			newControl.captionBar.Image = captionBar.Image;
			newControl.ContextMenuStrip = ContextMenuStrip;
			newControl.gripCursor = gripCursor;
			newControl.panCursor = panCursor;
			newControl.zoomCursor = zoomCursor;
            return newControl;
        }

		private object captionBar_Event(object source, object eventId, object data)
		{
            // Hover events are accepted with no action, clicks select tools, and other events
            // return false.
            switch ((ButtonBar.EventId)eventId) {
				case (ButtonBar.EventId.ButtonHover): {
					return true; 
					}
				case (ButtonBar.EventId.ButtonClick): {
					int idx = captionBar.ButtonList.IndexOf((ButtonBar.Button)data);
					// Clicking the selected tool clears the selection (-1); clicking another
					// leaves pan mode first, so the left button reaches the tool again.
					if (idx == currentView.selectedToolIdx)
					{    // 同じをクリックしたら解除
						currentView.SelectTool(-1);
						Cursor = Cursors.Default; 
						captionBar.SelectButton(-1, true);
					} 
					else
					{
						viewPanel.GripMode(false);
						currentView.SelectTool(idx);
						captionBar.SelectButton(idx, true);
					}
					return true; 
					}
			}
			return false;
		}

		//リモートトラッキング時のシンクロ
		public void MoveToPixel(int disp)
		{
			// disp is a row-major pixel index; negative values or no view are ignored.
			if (disp < 0 || currentView == null) return;
			// ピクセル番号から視点中心を算出する。
			float x = (disp % currentView.viewSize.Width) - currentView.viewSize.Width / 2;
			// Example: a 100×80 view and disp 1234 give x = 34 - 50 = -16 and y = 12 - 40 = -28.
			float y = (disp / currentView.viewSize.Width) - currentView.viewSize.Height / 2;
			viewPanel.viewCenter = new PointF(x, y);
			// Zooms to at least realScale 32; the else branch reapplies the current scale only so
			// SetRealScale runs UpdateScrollers and scrolls to the new center.
			if (viewPanel.realScale < 32)
			{
				viewPanel.SetRealScale(32);
			}
			else
			{
				viewPanel.SetRealScale(viewPanel.realScale);
			}
		}

		
	}
}
