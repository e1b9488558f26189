/*
 * Paints the view bitmap pixel by pixel, limited to the pixel runs of clipROI. Cluster and Layer
 * modes color each marked pixel with the average color of its region's cluster, or of that
 * cluster's layer, and background regions use the main background cluster. The other modes copy
 * the source colors, optionally tuned or averaged to gray. The same offset p indexes the bitmap,
 * pColor and pMark, so their sizes must match.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using ProcessTools;

namespace GraphicTools {
	public class ScaledMapViewer : ImageViewer {
		public ImageProcess ip;
		public ImageROI clipROI;
		public enum ColorMode { Default, Tuned, Cluster, Layer, Gray }
		public ColorMode colorMode;
		public int hueTune;
		public int satPercent;
		public int lightPercent;
		/****************************************************************/
		public ScaledMapViewer(ImageProcess ip) {
			this.ip = ip;
			colorMode = ColorMode.Default;
		}
		/****************************************************************/
		unsafe protected internal override void Ptr_MapPaint(Bitmap viewMap) {
			BitmapData mapData = viewMap.LockBits(new Rectangle(Point.Empty, viewMap.Size),
															ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int* pViewMap = (int*)mapData.Scan0;
			int* idx = ip.pColor;
			// The runs come in start/end pairs: [10,14,30,32] paints pixels 10–13 and 30–31. The
			// inner loop's i++ consumes the start, and the outer i++ moves on to the next pair.
			int[] pxlRanges = clipROI.PxlRunX;

			if(colorMode == ColorMode.Cluster) {
				for(int i = 0; i < pxlRanges.Length; i++) {
					for(int p = pxlRanges[i++], pEnd = pxlRanges[i]; p < pEnd; p++) {
						int regi = ip.pMark[p];
						// Pixels with mark 0, or with no region or cluster, keep their previous
						// bitmap value.
						if(regi != 0) {
							ImageProcess.Region reg = ImageProcess.Basin.list[regi].region;
							if(reg != null) {
								ImageProcess.Cluster cluster;
								if(reg.isBack)
									cluster = ip.mainBackCluster;
								else
									cluster = reg.cluster;

								if(cluster != null)
									pViewMap[p] = cluster.rgb8Avg | unchecked((int)0xff000000);
							}
						}
					}
				}
			}
			else if(colorMode == ColorMode.Layer) {
				for(int i = 0; i < pxlRanges.Length; i++) {
					for(int p = pxlRanges[i++], pEnd = pxlRanges[i]; p < pEnd; p++) {
						int regi = ip.pMark[p];
						if(regi != 0) {
							ImageProcess.Region reg = ImageProcess.Basin.list[regi].region;
							if(reg != null) {
								ImageProcess.Cluster cluster;
								if(reg.isBack) {
									cluster = ip.mainBackCluster;
									// Background pixels get the background cluster color first,
									// and a layer on that cluster then overrides it.
									pViewMap[p] = cluster.rgb8Avg | unchecked((int)0xff000000);
								}
								else
									cluster = reg.cluster;

								if(cluster != null && cluster.layer != null)
									pViewMap[p] = cluster.layer.rgb8Avg | unchecked((int)0xff000000);
							}
						}
					}
				}
			}
			else {
				// Tuning is skipped when the settings are neutral (no hue shift, 100% saturation
				// and lightness), which avoids the per-pixel conversion.
				bool tune = (colorMode == ColorMode.Tuned) &&
							(hueTune != 0 || satPercent != 100 || lightPercent != 100);

				for(int i = 0; i < pxlRanges.Length; i++) {
					for(int p = pxlRanges[i++], pEnd = pxlRanges[i]; p < pEnd; p++) {
						int color = idx[p];
						color = idx[p];
						if(tune)
							color = ImageProcess.Rgb8ToTunedRgb8(color, hueTune, satPercent, lightPercent);

						int r = (Byte)(color >> 16);
						if(r > 255)
							r = 255;
						int g = (Byte)(color >> 8);
						if(g > 255)
							g = 255;
						int b = (Byte)color;
						if(b > 255)
							b = 255;

						if(colorMode == ColorMode.Gray)
							r = g = b = (r + g + b) / 3;
						pViewMap[p] = r << 16 | g << 8 | b | unchecked((int)0xff000000);
					}
				}
			}
			viewMap.UnlockBits(mapData);
		}
		/****************************************************************/
	}
}
