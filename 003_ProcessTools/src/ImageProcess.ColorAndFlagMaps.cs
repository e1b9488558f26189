/*
 * Builds the class's static lookup tables and a list of small colour offsets. It also provides
 * colour-distance helpers, an Otsu threshold, neighbour-pointer setup for the colour, flag, aux
 * and distance maps, in-place 3x3 smoothing of 10-bit packed colour, and passes that set per-pixel
 * flag bits. Each pointer setter stores a centre pointer plus fixed offsets (±1 for a column, ±row
 * stride for a row) into a row-major map, and the later methods index those pointers with pixel
 * indices i, so the setters have to be called first. Pixel loops walk ImageROI.PxlRunX, a flat
 * array of [start, end) index pairs. The flag passes build on each other: _SetLimitFlags sets bit
 * 1 inside the ROI, _SetFlatFlags sets bit 2, and _SetCrestFlags and _SetPxlGradDownFlags skip
 * pixels that already carry bit 2.
 */
namespace ProcessTools {
	public partial class ImageProcess {
		/// <summary>
		/// ImageProcess の静的メンバ初期化。
		/// </summary>
		static ImageProcess() {
			// These arrays share one index 0..3; where an entry is a named constant, the suffixes
			// run E, S, W, N in that order.
			fRidge=new int[] {fRidgeE,fRidgeS,fRidgeW,fRidgeN};
			fDown=new int[] {fDownE,fDownS,fDownW,fDownN};
			mEdgelType=new int[] {mEdgelE,mEdgelS,mEdgelW,mEdgelN};
			mEdgelIsPath=new int[] {fPathE,fPathS,0x0200_0000,0x0800_0000};
			sEdgelType=new int[] {sEdgelE,sEdgelS,24,sEdgelN};
			{ // SinS, CosS
				int[] sin=new int[] {
					   0,   8,sGradDir, 24,  32,  40,  47,  55,  62,  69,  76,  83,  90,  96, 103, 109, 114, 120, 126, 131,
					 136, 140, 145, 149, 154, 158, 161, 165, 169, 172, 175, 178, 181, 184, 187, 190, 193, 196, 199, 202,
					 205, 208, 211, 214, 217, 220, 223, 226, 229, 232, 235, 237, 240, 242, 244, 246, 248, 250, 252, 253,
					 254, 255,fRidgeE,fRidgeE,fRidgeE,fRidgeE,fRidgeE, 255, 254, 253, 252, 250, 248, 246, 244, 242, 240, 237, 235, 232,
					 229, 226, 223, 220, 217, 214, 211, 208, 205, 202, 199, 196, 193, 190, 187, 184, 181, 178, 175, 172,
					 169, 165, 161, 158, 154, 149, 145, 140, 136, 131, 126, 120, 114, 109, 103,  96,  90,  83,  76,  69,
					  62,  55,  47,  40,  32,  24,sGradDir,  8,   0,  -8, -16, -24, -32, -40, -47, -55, -62, -69, -76, -83,
					 -90, -96,-103,-109,-114,-120,-126,-131,-136,-140,-145,-149,-154,-158,-161,-165,-169,-172,-175,-178,
					-181,-184,-187,-190,-193,-196,-199,-202,-205,-208,-211,-214,-217,-220,-223,-226,-229,-232,-235,-237,
					-240,-242,-244,-246,-248,-250,-252,-253,-254,-255,-256,-256,-256,-256,-256,-255,-254,-253,-252,-250,
					-248,-246,-244,-242,-240,-237,-235,-232,-229,-226,-223,-220,-217,-214,-211,-208,-205,-202,-199,-196,
					-193,-190,-187,-184,-181,-178,-175,-172,-169,-165,-161,-158,-154,-149,-145,-140,-136,-131,-126,-120,
					-114,-109,-103, -96, -90, -83, -76, -69, -62, -55, -47, -40, -32, -24, -16,  -8
				};
				int[] cos=new int[] {
					fRidgeE,fRidgeE,fRidgeE,255, 254, 253, 252, 250, 248, 246, 244, 242, 240, 237, 235, 232, 229, 226, 223, 220,
					 217, 214, 211, 208, 205, 202, 199, 196, 193, 190, 187, 184, 181, 178, 175, 172, 169, 165, 161, 158,
					 154, 149, 145, 140, 136, 131, 126, 120, 114, 109, 103,  96,  90,  83,  76,  69,  62,  55,  47,  40,
					  32,  24,sGradDir,  8,   0,  -8, -16, -24, -32, -40, -47, -55, -62, -69, -76, -83, -90, -96,-103,-109,
					-114,-120,-126,-131,-136,-140,-145,-149,-154,-158,-161,-165,-169,-172,-175,-178,-181,-184,-187,-190,
					-193,-196,-199,-202,-205,-208,-211,-214,-217,-220,-223,-226,-229,-232,-235,-237,-240,-242,-244,-246,
					-248,-250,-252,-253,-254,-255,-256,-256,-256,-256,-256,-255,-254,-253,-252,-250,-248,-246,-244,-242,
					-240,-237,-235,-232,-229,-226,-223,-220,-217,-214,-211,-208,-205,-202,-199,-196,-193,-190,-187,-184,
					-181,-178,-175,-172,-169,-165,-161,-158,-154,-149,-145,-140,-136,-131,-126,-120,-114,-109,-103, -96,
					 -90, -83, -76, -69, -62, -55, -47, -40, -32, -24, -16,  -8,   0,   8,sGradDir, 24,  32,  40,  47,  55,
					  62,  69,  76,  83,  90,  96, 103, 109, 114, 120, 126, 131, 136, 140, 145, 149, 154, 158, 161, 165,
					 169, 172, 175, 178, 181, 184, 187, 190, 193, 196, 199, 202, 205, 208, 211, 214, 217, 220, 223, 226,
					 229, 232, 235, 237, 240, 242, 244, 246, 248, 250, 252, 253, 254, 255,fRidgeE,fRidgeE
				};
				SinS=sin;CosS=cos;
			}
			{ // SinSCosS, TwoSinScosS
				// Unlike the other blocks, SinS2 and CosS2 are assigned in the same expression
				// that creates each array, so the local and the field refer to the same array
				// object.
				int[] sin=SinS2=new int[] {
					  0,  0,  1,  2,  4,  6,  9, sK, 15, 19, 23, 27, 32, 36, 41, 46, 51, 56, 62, 67,
					 72, 77, 82, 87, 92, 97,102,106,111,115,120,124,fFixed,132,136,141,145,150,154,159,
					164,169,174,179,184,189,194,200,205,210,215,220,224,229,233,237,241,244,247,250,
					252,254,255,fRidgeE,fRidgeE,fRidgeE,255,254,252,250,247,244,241,237,233,229,224,220,215,210,
					205,200,194,189,184,179,174,169,164,159,154,150,145,141,136,132,fFixed,124,120,115,
					111,106,102, 97, 92, 87, 82, 77, 72, 67, 62, 56, 51, 46, 41, 36, 32, 27, 23, 19,
					 15, sK,  9,  6,  4,  2,  1,  0,  0,  0,  1,  2,  4,  6,  9, sK, 15, 19, 23, 27,
					 32, 36, 41, 46, 51, 56, 62, 67, 72, 77, 82, 87, 92, 97,102,106,111,115,120,124,
					fFixed,132,136,141,145,150,154,159,164,169,174,179,184,189,194,200,205,210,215,220,
					224,229,233,237,241,244,247,250,252,254,255,fRidgeE,fRidgeE,fRidgeE,255,254,252,250,247,244,
					241,237,233,229,224,220,215,210,205,200,194,189,184,179,174,169,164,159,154,150,
					145,141,136,132,fFixed,124,120,115,111,106,102, 97, 92, 87, 82, 77, 72, 67, 62, 56,
					 51, 46, 41, 36, 32, 27, 23, 19, 15, sK,  9,  6,  4,  2,  1,  0
				};
				int[] cos=CosS2=new int[] {
					fRidgeE,fRidgeE,255,254,252,250,247,244,241,237,233,229,224,220,215,210,205,200,194,189,
					184,179,174,169,164,159,154,150,145,141,136,132,fFixed,124,120,115,111,106,102, 97,
					 92, 87, 82, 77, 72, 67, 62, 56, 51, 46, 41, 36, 32, 27, 23, 19, 15, sK,  9,  6,
					  4,  2,  1,  0,  0,  0,  1,  2,  4,  6,  9, sK, 15, 19, 23, 27, 32, 36, 41, 46,
					 51, 56, 62, 67, 72, 77, 82, 87, 92, 97,102,106,111,115,120,124,fFixed,132,136,141,
					145,150,154,159,164,169,174,179,184,189,194,200,205,210,215,220,224,229,233,237,
					241,244,247,250,252,254,255,fRidgeE,fRidgeE,fRidgeE,255,254,252,250,247,244,241,237,233,229,
					224,220,215,210,205,200,194,189,184,179,174,169,164,159,154,150,145,141,136,132,
					fFixed,124,120,115,111,106,102, 97, 92, 87, 82, 77, 72, 67, 62, 56, 51, 46, 41, 36,
					 32, 27, 23, 19, 15, sK,  9,  6,  4,  2,  1,  0,  0,  0,  1,  2,  4,  6,  9, sK,
					 15, 19, 23, 27, 32, 36, 41, 46, 51, 56, 62, 67, 72, 77, 82, 87, 92, 97,102,106,
					111,115,120,124,fFixed,132,136,141,145,150,154,159,164,169,174,179,184,189,194,200,
					205,210,215,220,224,229,233,237,241,244,247,250,252,254,255,fRidgeE
				};
				// As with SinS and CosS, both arrays are built as locals and stored in their
				// fields together once both exist.
				int[] sinCos=new int[] {
					   0,   8,sGradDir, 24,  32,  39,  46,  53,  60,  67,  73,  79,  84,  89,  94,  98, 102, 106, 109,mGradDownDir,
					 115, 117, 120, 121, 123, 124, 125, 126, 127, 127,fFixed,fFixed,fFixed,fFixed,fFixed, 127, 127, 126, 125, 124,
					 123, 121, 120, 117, 115,mGradDownDir,109, 106, 102,  98,  94,  89,  84,  79,  73,  67,  60,  53,  46,  39,
					  32,  24,sGradDir,  8,   0,  -8, -16, -24, -32, -39, -46, -53, -60, -67, -73, -79, -84, -89, -94, -98,
					-102,-106,-109,-112,-115,-117,-120,-121,-123,-124,-125,-126,-127,-127,-128,-128,-128,-128,-128,-127,
					-127,-126,-125,-124,-123,-121,-120,-117,-115,-112,-109,-106,-102, -98, -94, -89, -84, -79, -73, -67,
					 -60, -53, -46, -39, -32, -24, -16,  -8,   0,   8,sGradDir, 24,  32,  39,  46,  53,  60,  67,  73,  79,
					  84,  89,  94,  98, 102, 106, 109,mGradDownDir,115, 117, 120, 121, 123, 124, 125, 126, 127, 127,fFixed,fFixed,
					fFixed,fFixed,fFixed, 127, 127, 126, 125, 124, 123, 121, 120, 117, 115,mGradDownDir,109, 106, 102,  98,  94,  89,
					  84,  79,  73,  67,  60,  53,  46,  39,  32,  24,sGradDir,  8,   0,  -8, -16, -24, -32, -39, -46, -53,
					 -60, -67, -73, -79, -84, -89, -94, -98,-102,-106,-109,-112,-115,-117,-120,-121,-123,-124,-125,-126,
					-127,-127,-128,-128,-128,-128,-128,-127,-127,-126,-125,-124,-123,-121,-120,-117,-115,-112,-109,-106,
					-102, -98, -94, -89, -84, -79, -73, -67, -60, -53, -46, -39, -32, -24, -16,  -8
				};
				int[] twoSinCos=new int[] {
					   0,sGradDir, 32,  48,  63,  78,  93, 107, 120, 133, 146, 157, 168, 179, 188, 197, 205, 212, 219, 225,
					 230, 235, 239, 243, 246, 248, 251, 252, 254, 255, 255,fRidgeE,fRidgeE,fRidgeE, 255, 255, 254, 252, 251, 248,
					 246, 243, 239, 235, 230, 225, 219, 212, 205, 197, 188, 179, 168, 157, 146, 133, 120, 107,  93,  78,
					  63,  48,  32,sGradDir,  0, -16, -32, -48, -63, -78, -93,-107,-120,-133,-146,-157,-168,-179,-188,-197,
					-205,-212,-219,-225,-230,-235,-239,-243,-246,-248,-251,-252,-254,-255,-255,-256,-256,-256,-255,-255,
					-254,-252,-251,-248,-246,-243,-239,-235,-230,-225,-219,-212,-205,-197,-188,-179,-168,-157,-146,-133,
					-120,-107, -93, -78, -63, -48, -32, -16,   0,sGradDir, 32,  48,  63,  78,  93, 107, 120, 133, 146, 157,
					 168, 179, 188, 197, 205, 212, 219, 225, 230, 235, 239, 243, 246, 248, 251, 252, 254, 255, 255,fRidgeE,
					fRidgeE,fRidgeE, 255, 255, 254, 252, 251, 248, 246, 243, 239, 235, 230, 225, 219, 212, 205, 197, 188, 179,
					 168, 157, 146, 133, 120, 107,  93,  78,  63,  48,  32,sGradDir,  0, -16, -32, -48, -63, -78, -93,-107,
					-120,-133,-146,-157,-168,-179,-188,-197,-205,-212,-219,-225,-230,-235,-239,-243,-246,-248,-251,-252,
					-254,-255,-255,-256,-256,-256,-255,-255,-254,-252,-251,-248,-246,-243,-239,-235,-230,-225,-219,-212,
					-205,-197,-188,-179,-168,-157,-146,-133,-120,-107, -93, -78, -63, -48, -32, -16
				};
				SinSCosS=sinCos;TwoSinSCosS=twoSinCos;
			}
			// One shared exception instance, created once here and thrown by _SetPxlGradDownFlags
			// when no corner is chosen.
			testEx=new System.ApplicationException("ImageProcess Application Exception");
			{ // hemisphereList
				// Collects every integer offset (r, g, b) with r in -5..0 and g, b in -5..5 whose
				// squared length is 1..27, grouped by that squared length. SortedList keeps the
				// keys ascending, so iterating it visits shells from nearest to farthest. For
				// example, (0, 0, -1) goes under key 1, and both (-3, -3, -3) and (-5, -1, -1) go
				// under key 27.
				hemisphereList=new System.Collections.Generic.SortedList<int, System.Collections.Generic.List<ColorDif>>();
				for(int r=-5;r<=0;r++) {
					for(int g=-5;g<=5;g++) {
						for(int b=-5;b<=5;b++) {
							int rgbsqr=r*r+g*g+b*b;
							if(rgbsqr!=0 && rgbsqr<=27) {
								// The first offset with a given squared length creates that
								// shell's list; later offsets with the same key append to it.
								if(!hemisphereList.TryGetValue(rgbsqr, out System.Collections.Generic.List<ColorDif> list)) {
									hemisphereList.Add(rgbsqr, list=new System.Collections.Generic.List<ColorDif>());
								}
								list.Add(new ColorDif(r,g,b));
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// 最大のクラスタを取得します。
		/// </summary>
		/// <returns>取得されたクラスタ。</returns>
		public Cluster mainBackCluster {
			// Linear scan for the largest pxlCount; the strict > keeps the first cluster on a tie,
			// and an empty clusterList gives null.
			get {
				Cluster main=null;
				foreach(Cluster cluster in backHistogram.clusterList) {
					if(main==null || cluster.pxlCount>main.pxlCount) {
						main=cluster;
					}
				}
				return main;
			}
		}
		/// <summary>
		/// 大津の二値化法でヒストグラムを配分する閾値を算出します。
		/// </summary>
		/// <param name="histogram">ヒストグラム。</param>
		/// <param name="i0">ヒストグラムの開始番地。</param>
		/// <param name="i1">ヒストグラムの終了番地+1。</param>
		/// <returns>算出された閾値。</returns>
		public static int OtsuPartition(int[] histogram, int i0, int i1) {
			// The first pass totals the count (sum0) and the index-weighted sum (sum1) over [i0,
			// i1), which is the starting state of the upper class.
			long sum0=0L;
			long sum1=0L;
			for(int i=i0;i<i1;i++) {
				sum0+=histogram[i];
				sum1+=i*histogram[i];
			}
			// w0/u0 are the count and weighted sum of the lower class (indices up to i), and w1/u1
			// those of the upper class; each step moves bin i from upper to lower.
			long w0=0L;
			long w1=sum0;
			long u0=0L;
			long u1=sum1;
			int threshold=i0;
			float maximam=0.0f;
			float t=maximam;
			// For each split, (u1*w0 - u0*w1)^2 / (w0*w1) equals w0*w1*(mean0 - mean1)^2, the
			// between-class variance up to a constant factor, so the best split is the one that
			// maximises it.
			for(int i=i0;i<i1;i++) {
				int hist=histogram[i];
				// Empty bins are skipped because they do not change the split.
				if(hist!=0) {
					w1-=hist;
					// Stopping once the upper class is empty avoids a zero divisor at the last
					// non-empty bin.
					if(w1==0L)
						break;
					w0+=hist;
					u1-=histogram[i]*i;
					u0+=histogram[i]*i;
					float tmp=u1*w0-u0*w1;
					t=tmp*tmp/(w0*w1);
					// The strict > keeps the lowest index among equal maxima.
					if(t>maximam) {
						maximam=t;
						threshold=i;
					}
				}
			}
			// The result is the first index of the upper class. Example: bins {2, 0, 0, 2} over
			// [0, 4). At i = 0, w0 = w1 = 2, u0 = 0 and u1 = 6, so t = 144 / 4 = 36 and threshold
			// = 0. At i = 3, w1 reaches 0 and the loop stops, giving 1. An all-zero range returns
			// i0 + 1.
			return threshold+1;
		}
		/// <summary>
		/// 二つの色のRGB各成分差の二乗和 (RGBの輝度値を、RGBの距離の平方) にマップする関数。
		/// </summary>
		/// <param name="color0">色0。</param>
		/// <param name="color1">色1。</param>
		/// <returns>距離の平方。</returns>
		public static int Color8DistanceSqr(int color0, int color1) {
			// Each channel is 8 bits, taken at shifts sGradDir, 8 and 0 and masked with 255, so
			// higher bits are ignored. The result ranges 0..195075 (3 * 255^2); colours differing
			// by 3 in the lowest byte and by 4 in the next give 9 + 16 = 25.
			int dr=((color0>>sGradDir)&255)-((color1>>sGradDir)&255);
			int dg=((color0>>8)&255)-((color1>>8)&255);
			int db=((color0>>0)&255)-((color1>>0)&255);
			return dr*dr+dg*dg+db*db;
		}
		/// <summary>
		/// 二つの色のRGB各成分差の二乗和 (RGBの輝度値を、RGBの距離) にマップする関数。
		/// </summary>
		/// <param name="color0">色0。</param>
		/// <param name="color1">色1。</param>
		/// <returns>距離。</returns>
		public static int Color8Distance(int color0, int color1) {
			// Same squared sum as Color8DistanceSqr, passed to intSqrt; in the example there,
			// intSqrt receives 25.
			int dr=((color0>>sGradDir)&255)-((color1>>sGradDir)&255);
			int dg=((color0>>8)&255)-((color1>>8)&255);
			int db=((color0>>0)&255)-((color1>>0)&255);
			return ImageProcess.intSqrt(dr*dr+dg*dg+db*db);
		}
		/// <summary>
		/// RGBをマップしたベクトルの内積 (RGBの輝度値を、RGBをベクトルに見立て内積にマップする) 関数。
		/// </summary>
		/// <param name="color0">色0。</param>
		/// <param name="color1">色1。</param>
		/// <returns>内積がマップされた値。</returns>
		public static int Color8Product(int color0, int color1) {
			// Per-channel products are summed, so the result ranges 0..195075 and is zero whenever
			// either colour has all three channels zero.
			return ((color0>>sGradDir)&255)*((color1>>sGradDir)&255)
				 +((color0>>8)&255)*((color1>>8)&255)
				 +((color0>>0)&255)*((color1>>0)&255);
		}
		/// <summary>
		/// ソフトウェアの10ビットRGBの二つの色のRGB各成分差の二乗和 (RGBの輝度値を、RGBの距離の平方) にマップする関数。
		/// </summary>
		/// <param name="color0">色0。</param>
		/// <param name="color1">色1。</param>
		/// <returns>距離の平方。</returns>
		public static int Color10DistanceSqr(int color0, int color1) {
			// 10-bit variant: channels sit at shifts sEdgelE, 10 and 0 and are masked with 1023.
			// The squared sum stays within 0..3139587 (3 * 1023^2), inside int range.
			int dr=((color0>>sEdgelE)&1023)-((color1>>sEdgelE)&1023);
			int dg=((color0>>10)&1023)-((color1>>10)&1023);
			int db=((color0>>0)&1023)-((color1>>0)&1023);
			return dr*dr+dg*dg+db*db;
		}
		/// <summary>
		/// ソフトウェアの10ビットRGBの二つの色のRGB各成分差の二乗和 (RGBの輝度値を、RGBの距離) にマップする関数。
		/// </summary>
		/// <param name="color0">色0。</param>
		/// <param name="color1">色1。</param>
		/// <returns>距離。</returns>
		public static int Color10Distance(int color0, int color1) {
			// intSqrt of the same squared sum that Color10DistanceSqr returns.
			int dr=((color0>>sEdgelE)&1023)-((color1>>sEdgelE)&1023);
			int dg=((color0>>10)&1023)-((color1>>10)&1023);
			int db=((color0>>0)&1023)-((color1>>0)&1023);
			return ImageProcess.intSqrt(dr*dr+dg*dg+db*db);
		}
		/// <summary>
		/// ソフトウェアの10ビット補正値の二つの色のRGB各成分差の和 (RGBの輝度値を、RGBの距離) にマップする関数。
		/// </summary>
		/// <param name="color0">色0。</param>
		/// <param name="color1">色1。</param>
		/// <returns>距離。</returns>
		public static int Color10SignedDist(int color0, int color1) {
			int dr=((color0>>sEdgelE)&1023)-((color1>>sEdgelE)&1023);
			int dg=((color0>>10)&1023)-((color1>>10)&1023);
			int db=((color0>>0)&1023)-((color1>>0)&1023);
			// The magnitude comes from intSqrt of the squared sum, and the sign from the plain sum
			// dr + dg + db, so a zero or negative sum gives a non-positive result. Example: dr =
			// 3, dg = -4 and db = 0 sum to -1, so the result is -intSqrt(25).
			return dr+dg+db>0 ? intSqrt(dr*dr+dg*dg+db*db) : -intSqrt(dr*dr+dg*dg+db*db);
		}
		/// <summary>
		/// RGBをマップしたベクトルの内積 (RGBの輝度値を、RGBをベクトルに見立て内積にマップする) 関数。
		/// </summary>
		/// <param name="color0">色0。</param>
		/// <param name="color1">色1。</param>
		/// <returns>内積がマップされた値。</returns>
		public static int Color10Product(int color0, int color1) {
			// Same dot product as Color8Product, taken over 10-bit channels; range 0..3139587.
			return ((color0>>sEdgelE)&1023)*((color1>>sEdgelE)&1023)
				 +((color0>>10)&1023)*((color1>>10)&1023)
				 +((color0>>0)&1023)*((color1>>0)&1023);
		}
		/// <summary>
		/// Stores the centre pointer and its eight neighbours: ±1 moves one column and ±ip.width
		/// moves one row, so pColorN[i] reads the pixel one row above pixel i.
		/// </summary>
		public unsafe void SetColorMapPointers(int* pBmp) {
			pColor=pBmp;
			pColorN=pBmp-ip.width;pColorS=pBmp+ip.width;pColorE=pBmp+1;pColorW=pBmp-1;pColorNE=pColorN+1;pColorNW=pColorN-1;
			pColorSE=pColorS+1;pColorSW=pColorS-1;
			// The byte pointers address bytes 0, 1 and 2 of the centre pixel's int; pN* and pW* do
			// the same for the pixel one row up and the pixel one column left.
			pCB=(byte*)pBmp;pCG=pCB+1;pCR=pCG+1;
			pNB=(byte*)(pBmp-ip.width);pNG=pNB+1;pNR=pNG+1;
			pWB=(byte*)(pBmp-1);pWG=pWB+1;pWR=pWG+1;
		}
		/// <summary>
		/// Converts each pixel inside the clip runs from the 8-bit packed map pColor into the
		/// 10-bit packed map pClr10, using Color10's enhanced or plain conversion; pixels outside
		/// the runs are left unchanged.
		/// </summary>
		public unsafe void _Move3x8To3x10(bool enhance, ImageROI clipRegion) {
			int* pc=pColor;
			int* pp=pClr10;
			int[] r=clipRegion.PxlRunX;
			// PxlRunX holds [start, end) pairs. The j++ in the inner initializer moves to the end
			// entry and the outer j++ moves to the next start, so an odd-length array makes r[j]
			// index past its end.
			for(int j=0;j<r.Length;j++)
				for(int i=r[j++], ie=r[j];i<ie;i++)
					if(enhance)
						pp[i]=Color10.EnhancedPack10FromPack8(pc[i]);
					else
						pp[i]=Color10.Pack8ToPack10(pc[i]);
		}
		/// <summary>
		/// Smooths each 10-bit channel of pClr10 in place with a 3x3 kernel weighted 1-2-1 by 1-2-1
		/// and divided by 16, repeated smoothing times, using the pGradXY map as scratch so its
		/// earlier contents are overwritten. A uniform channel of 100 stays 100: the column sum is
		/// 400, the row sum 1600, and 1600 &gt;&gt; 4 = 100. With smoothing = 0 nothing is written.
		/// </summary>
		public unsafe void _LowPass3x10(int smoothing, ImageROI clipRegion) {
			int* pc10=pClr10;
			int* pz10=pClr10;
			int* pgxy=pGradXY;
			int* pgxy_n=pgxy+incN;
			int* pgxy_nn=pgxy_n+incN;
			int* pgxy_e=pgxy+incE;
			int* pgxy_w=pgxy+incW;
			int* pz10_e=pz10+incE;
			int val=0;
			int[] r=clipRegion.PxlRunX;
			// Each channel reads pClr10 only on its first pass and writes only its own 10-bit slot
			// on its last pass, so channels done earlier do not feed into later ones.
			for(int ic=0, shift=0;ic<3;ic++, shift+=10) {
				for(int i_=0;i_<smoothing;i_++) {
					for(int j=0;j<r.Length;j++)
						for(int i=r[j++], ie=r[j];i<ie;i++) {
							// The first pass loads the channel value into scratch; later passes
							// use the value the previous pass left in scratch as their input.
							if(i_==0) {
								switch(ic) {
								case 0: val=(pc10[i]>>0)&1023; break;
								case 1: val=(pc10[i]>>10)&1023; break;
								case 2: val=(pc10[i]>>sEdgelE)&1023; break;
								}
								pgxy[i]=val;
							} else {val=pgxy[i];}
							// Column step: each value is added twice to the incN slot and once to
							// the 2*incN slot, so a slot ends up with its own value + 2 * (one
							// step away) + (two steps away). This is a vertical 1-2-1 sum stored
							// one incN step from its centre, and it relies on incN pointing at
							// slots the forward run order has already visited.
							pgxy_n[i]+=val<<1;
							pgxy_nn[i]+=val;
						}
					// Row step, run backwards: pgxy_n[i] is the column sum centred at i. It
					// overwrites the incW slot, adds twice at i and once at incE, after which the
					// incE slot holds all three terms and is divided by 16 (>> 4).
					for(int j=r.Length-1;j>=0;j--)
						for(int i=r[j--]-1, ie=r[j];i>=ie;i--) {
							val=pgxy_n[i];
							pgxy_w[i]=val;
							pgxy[i]+=val<<1;
							pgxy_e[i]+=val;
							pgxy_e[i]>>=4;
							// On the last pass, the finished value at the incE slot replaces that
							// pixel's channel bits in pClr10: the mask clears the channel's 10
							// bits and the shifted result is ORed in.
							if(i_==smoothing-1) {
								switch(ic) {
								case 0: val=unchecked((int)0xffff_fc00); pz10_e[i]&=val; val=pgxy_e[i]; pz10_e[i]|=val; break;
								case 1: val=unchecked((int)0xfff0_03ff); pz10_e[i]&=val; val=pgxy_e[i]<<10; pz10_e[i]|=val; break;
								case 2: val=unchecked((int)0xc00f_ffff); pz10_e[i]&=val; val=pgxy_e[i]<<sEdgelE; pz10_e[i]|=val; break;
								}
							}
						}
				}
			}
		}
		/// <summary>
		/// Converts pixel index d to a byte offset (4 bytes per int) and sums the three bytes read
		/// through pCR, pCG and pCB, relative to the centre set by SetColorMapPointers; range
		/// 0..765.
		/// </summary>
		public unsafe int Luma(int d) { d<<=2; return pCR[d]+pCG[d]+pCB[d]; }
		/// <summary>
		/// Same neighbour scheme as the colour map, but with the width field as row stride and
		/// reaching two steps out (NN, SS, EE, WW and combinations such as NNE and NEE).
		/// </summary>
		public unsafe void SetFlagMapPointers(int* pCF) {
			pFlag=pCF;
			pFlagE=pCF+1;pFlagS=pCF+width;pFlagW=pCF-1;pFlagN=pCF-width;
			pFlagSE=pFlagS+1;pFlagSW=pFlagS-1;pFlagNW=pFlagN-1;pFlagNE=pFlagN+1;
			pFlagNN=pFlagN-width;pFlagSS=pFlagS+width;pFlagEE=pFlagE+1;pFlagWW=pFlagW-1;
			pFlagNNE=pFlagNN+1;pFlagSSE=pFlagSS+1;pFlagSSW=pFlagSS-1;pFlagNNW=pFlagNN-1;
			pFlagNEE=pFlagNE+1;pFlagSEE=pFlagSE+1;pFlagSWW=pFlagSW-1;pFlagNWW=pFlagNW-1;
			// The lower-case pointers name the 2x2 block whose north-west cell is the centre: nw
			// is the centre, ne is centre + 1, sw is one row down, and se is one row down plus
			// one.
			pFlagse=pFlagS+1;pFlagsw=pFlagS;pFlagnw=pCF;pFlagne=pCF+1;
		}
		/// <summary>
		/// Calls InitFlagMap and InitAuxMap, remembers roi as imageClipROI, then ORs bit 1 into
		/// every ROI pixel; _SetPxlGradDownFlags reads that bit to accept only neighbours inside
		/// the ROI.
		/// </summary>
		public unsafe void _SetLimitFlags(ImageROI roi) {
			InitFlagMap();
			InitAuxMap();
			imageClipROI=roi;
			int[] r=roi.PxlRunX;
			for(int j=0;j<r.Length;j++)
				for(int i=r[j++], ie=r[j];i<ie;i++)
					pFlag[i]|=1;
		}
		/// <summary>
		/// The low 16 bits of each of the four pGradXY node values around the pixel, reached
		/// through the pxlToNode offsets, are read as a signed short. The pixel gets bit 2 only
		/// when all four are below flatGrad.
		/// </summary>
		public unsafe void _SetFlatFlags(int flatGrad, ImageROI roi) {
			int[] r=roi.PxlRunX;
			for(int j=0;j<r.Length;j++) {
				for(int i=r[j++], ie=r[j];i<ie;i++) {
					int grad_ne=(short)((pGradXY+i)[this.pxlToNodeNE]);
					int grad_se=(short)((pGradXY+i)[this.pxlToNodeSE]);
					int grad_sw=(short)((pGradXY+i)[this.pxlToNodeSW]);
					int grad_nw=(short)((pGradXY+i)[this.pxlToNodeNW]);
					if(grad_ne<flatGrad && grad_se<flatGrad && grad_sw<flatGrad && grad_nw<flatGrad) {
						ip.pFlag[i]|=2;
					}
				}
			}
		}
		/// <summary>
		/// Works only on pixels without bit 2. It gathers the direction fields (mGradDir bits) of
		/// the four surrounding nodes and takes the node with the largest short magnitude as the
		/// reference. Every other node whose Vector10 product with the reference, negated and
		/// divided by the reference magnitude squared, exceeds 0.3 has its direction shifted by
		/// fFixed, wrapping within 0..255 through &amp; 0x0ff.
		/// </summary>
		public unsafe void _SetCrestFlags(int flatAngle, ImageROI roi) {
			int[] r=roi.PxlRunX;
			for(int j=0;j<r.Length;j++) {
				for(int i=r[j++], ie=r[j];i<ie;i++) {
					if((ip.pFlag[i] & 2)!=0) continue;
					int dg0=((pGradXY+i)[this.pxlToNodeNW] & mGradDir)>>sGradDir;
					int dg1=((pGradXY+i)[this.pxlToNodeNE] & mGradDir)>>sGradDir;
					int dg2=((pGradXY+i)[this.pxlToNodeSE] & mGradDir)>>sGradDir;
					int dg3=((pGradXY+i)[this.pxlToNodeSW] & mGradDir)>>sGradDir;
					float th=0.3f;
					Vector10 v0=Vector10.FromPack32((pGradRgb+i)[this.pxlToNodeNW]);
					Vector10 v1=Vector10.FromPack32((pGradRgb+i)[this.pxlToNodeNE]);
					Vector10 v2=Vector10.FromPack32((pGradRgb+i)[this.pxlToNodeSE]);
					Vector10 v3=Vector10.FromPack32((pGradRgb+i)[this.pxlToNodeSW]);
					int g1=(short)((pGradXY+i)[this.pxlToNodeNE]);
					int g2=(short)((pGradXY+i)[this.pxlToNodeSE]);
					int g3=(short)((pGradXY+i)[this.pxlToNodeSW]);
					int g0=(short)((pGradXY+i)[this.pxlToNodeNW]);
					int gMaxIdx=intMaxIdx(g1, g2, g3, g0);
					int g2max=0;
					int sp;
					// Case 0 squares g1 (NE) as the reference, case 1 g2 (SE), case 2 g3 (SW) and
					// case 3 g0 (NW), matching the order of arguments passed to intMaxIdx; each
					// case compares the reference with the other three nodes.
					switch(gMaxIdx) {
					case 0:
						g2max=g1*g1;
						sp=-(v1*v2);
						if((float)sp/(float)g2max>th) dg2=(dg2+fFixed) & 0x0ff;
						sp=-(v1*v3);
						if((float)sp/(float)g2max>th) dg3=(dg3+fFixed) & 0x0ff;
						sp=-(v1*v0);
						if((float)sp/(float)g2max>th) dg0=(dg0+fFixed) & 0x0ff;
						break;
					case 1:
						g2max=g2*g2;
						sp=-(v2*v3);
						if((float)sp/(float)g2max>th) dg3=(dg3+fFixed) & 0x0ff;
						sp=-(v2*v0);
						if((float)sp/(float)g2max>th) dg0=(dg0+fFixed) & 0x0ff;
						sp=-(v2*v1);
						if((float)sp/(float)g2max>th) dg1=(dg1+fFixed) & 0x0ff;
						break;
					case 2:
						g2max=g3*g3;
						sp=-(v3*v0);
						if((float)sp/(float)g2max>th) dg0=(dg0+fFixed) & 0x0ff;
						sp=-(v3*v1);
						if((float)sp/(float)g2max>th) dg1=(dg1+fFixed) & 0x0ff;
						sp=-(v3*v2);
						if((float)sp/(float)g2max>th) dg2=(dg2+fFixed) & 0x0ff;
						break;
					case 3:
						g2max=g0*g0;
						sp=-(v0*v1);
						if((float)sp/(float)g2max>th) dg1=(dg1+fFixed) & 0x0ff;
						sp=-(v0*v2);
						if((float)sp/(float)g2max>th) dg2=(dg2+fFixed) & 0x0ff;
						sp=-(v0*v3);
						if((float)sp/(float)g2max>th) dg3=(dg3+fFixed) & 0x0ff;
						break;
					}
					// After sorting, the four gaps between neighbouring directions are checked,
					// the last one wrapping around through + fRidgeE. Only when every gap is below
					// fFixed + flatAngle does the pixel get bits 2 and 4 (6).
					int[] dg=new int[] {dg0, dg1, dg2, dg3};
					System.Array.Sort(dg);
					int flatAngleEx=fFixed+flatAngle;
					if(dg[1]-dg[0]<flatAngleEx && dg[2]-dg[1]<flatAngleEx && dg[3]-dg[2]<flatAngleEx && dg[0]-dg[3]+fRidgeE<flatAngleEx) {
						ip.pFlag[i]|=6; 
					}
				}
			}
		}
		/// <summary>
		/// For each pixel without bit 2, averages the four node gradient magnitudes (&gt;&gt; 2),
		/// finds the lowest corner node, and compares the pixel's average with the three neighbours
		/// on that corner's side to record a downhill step.
		/// </summary>
		public unsafe void _SetPxlGradDownFlags(ImageROI roi) {
			int[] r=roi.PxlRunX;
			for(int j=0;j<r.Length;j++) {
				for(int i=r[j++], ie=r[j];i<ie;i++) {
					if((ip.pFlag[i] & 2)!=0) continue; // 平坦地
					int grad;
					int gradSE=(short)((pGradXY+i)[ip.pxlToNodeSE]);
					int gradSW=(short)((pGradXY+i)[ip.pxlToNodeSW]);
					int gradNW=(short)((pGradXY+i)[ip.pxlToNodeNW]);
					int gradNE=(short)((pGradXY+i)[ip.pxlToNodeNE]);
					grad=(gradSE+gradSW+gradNW+gradNE)>>2;
					{
						// Corners are tested SE, SW, NW, NE with odd direction codes 1, 3, 5 and
						// 7, and the strict < keeps the earlier corner on ties. A short value is
						// always below int.MaxValue, so idx is always set and the default branch
						// is not reached.
						int gradMin=int.MaxValue;
						int idx=-1;
						if(gradSE<gradMin) {
							gradMin=gradSE;
							idx=1;
						}
						if(gradSW<gradMin) {
							gradMin=gradSW;
							idx=3;
						}
						if(gradNW<gradMin) {
							gradMin=gradNW;
							idx=5;
						}
						if(gradNE<gradMin) {
							gradMin=gradNE;
							idx=7;
						}
						int i1;
						int i2;
						int i3;
						// Each corner selects its two edge neighbours and the diagonal between
						// them. For example, idx = 1 (SE) checks E, SE and S with codes 0, 1 and
						// 2, and idx = 7 (NE) checks N, NE and E with codes 6, 7 and 0, since & 7
						// wraps 8 to 0.
						switch(idx) {
						case 1: i1=i+ip.incE; i2=i+ip.incSE; i3=i+ip.incS; break;
						case 3: i1=i+ip.incS; i2=i+ip.incSW; i3=i+ip.incW; break;
						case 5: i1=i+ip.incW; i2=i+ip.incNW; i3=i+ip.incN; break;
						case 7: i1=i+ip.incN; i2=i+ip.incNE; i3=i+ip.incE; break;
						default: System.Diagnostics.Debug.Assert(false); throw (testEx);
						}
						int sub, sub2;
						int subMi=int.MaxValue;
						int subMin2=-1;
						// Only neighbours carrying bit 1 (inside the ROI) count. Orthogonal
						// differences are scaled by 256 and the diagonal one by 181, about 256/√2,
						// so the diagonal is judged per unit distance. Because later candidates
						// replace only when strictly smaller, i1 wins ties over i2 and i3, and i2
						// over i3.
						if((ip.pFlag[i1] & 1)!=0) {
							subMi=(PxlGradAvg(i1)-grad)<<8;
							subMin2=((idx-1) & 7);
						}
						if((ip.pFlag[i2] & 1)!=0) {
							sub2=(PxlGradAvg(i2)-grad)*181; // 2の平方根
							if(sub2<subMi) {
								subMi=sub2;
								subMin2=idx;
							}
						}
						if((ip.pFlag[i3] & 1)!=0) {
							sub=(PxlGradAvg(i3)-grad)<<8;
							if(sub<subMi) {
								subMi=sub;
								subMin2=((idx+1) & 7);
							}
						}
						// A negative best difference means a lower neighbour: its code goes into
						// the flag bits from bit 4 upward, and the neighbour reached through
						// dir8Inc[subMin2] is marked fHasUpper. With no ROI neighbour the pixel
						// gets bits 2 and 8 (10); otherwise, with no lower neighbour, it gets bit
						// 8 alone.
						if(subMi<0) {
							ip.pFlag[i]|=subMin2<<4;
							ip.pFlag[i+ip.dir8Inc[subMin2]]|=fHasUpper;
						} else if(subMi==int.MaxValue) {
							ip.pFlag[i]|=10;
						} else {
							ip.pFlag[i]|=8;
						}
					}
				}
			}
		}
		/// <summary>
		/// Eight neighbour pointers into the aux map, with width as the row stride, in the same
		/// layout as the flag map's first ring.
		/// </summary>
		public unsafe void SetAuxMapPointers(int* pAux) {
			this.pAux=pAux;
			pAuxE=pAux+1;
			pAuxS=pAux+width;
			pAuxW=pAux-1;
			pAuxN=pAux-width;
			pAuxSE=pAuxS+1;
			pAuxSW=pAuxS-1;
			pAuxNW=pAuxN-1;
			pAuxNE=pAuxN+1;
		}
		/// <summary>
		/// Same eight-neighbour layout for the distance map.
		/// </summary>
		public unsafe void SetDistMapPointers(int* pD) {
			pDist=pD;
			pDistE=pD+1;
			pDistS=pD+width;
			pDistW=pD-1;
			pDistN=pD-width;
			pDistSE=pDistS+1;
			pDistSW=pDistS-1;
			pDistNW=pDistN-1;
			pDistNE=pDistN+1;
		}
		/// <summary>
		/// Walks the same [start, end) pairs as the ROI loops; mClearProf is ANDed in, so only the
		/// bits set in it survive.
		/// </summary>
		public unsafe void InitBlobFlags(int[] pxlRun) {
			// ブロブの既済フラグをクリア（再びブロブ認識する時）
			for(int j=0;j<pxlRun.Length;j++)
				for(int i=pxlRun[j++], ie=pxlRun[j];i<ie;i++)
					pFlag[i]&=mClearProf;
		}
	}
}
