/*
 * Holds one colour as three channel values (R10, G10, B10) and converts it between packed integers
 * at 10, 8 and 4 bits per channel, "R.G.B" strings, System.Drawing colours and two hue-based
 * forms. Hue is split into six 128-wide sectors, picked by which channel is largest and which is
 * middle, so it runs 0–767. GetHSI and GetHCL compute that hue, and FromHSI and FromHCL rebuild
 * the channels from it. Each weighting method calls GetHCL, changes one component, then calls
 * FromHCL. Enhance and the Enhanced/dehanced packers move between 8-bit and 10-bit scales using
 * three linear bands, and the largest channel chooses the band.
 */
using System;
using System.Drawing;

namespace ProcessTools
{
public partial class ImageProcess
{
	public partial struct Color10
	{
		/// <summary>
		/// Both H and S run a full GetHSI, so building this string computes the hue sector twice.
		/// </summary>
		public string				debugString => R10.ToString() + "." + G10.ToString() + "." + B10.ToString() + "/" + H.ToString() + "." + S.ToString() + "." + I.ToString();
		public bool					isEmpty => rgb10 == -1073741824;

		/// <summary>
		/// Nothing masks the channels here, so a value above 1023 spills into the next field up.
		/// </summary>
		public int					rgb10 => (R10 << sEdgelE) | (G10 << 10) | B10;
		/// <summary>
		/// Dropping the two low bits turns the 0–1023 scale into 0–255.
		/// </summary>
		public int					r8 => R10 >> 2;
		public int					g8 => G10 >> 2;
		public int					b8 => B10 >> 2;
		/// <summary>
		/// This is the squared length of the channel vector. It is at most 3 × 1023² = 3,139,587,
		/// which fits easily in int.
		/// </summary>
		public int					M2 => R10 * R10 + G10 * G10 + B10 * B10;

		public Color10(int r10,int g10,int b10)
		{
			R10 = r10; G10 = g10; B10 = b10;
		}

		/// <summary>
		/// R10 &gt;&gt; 6 keeps the top four bits of a channel, a 16-step cell. For blue, (B10
		/// &gt;&gt; 6) &lt;&lt; 4 is the cell start on an 8-bit scale, and the +8 moves it to the
		/// middle of that cell. Red and green get the same +8 at their own byte positions.
		/// </summary>
		public int					cellCenter => ((R10 >> 6) << sEdgelE) + ((G10 >> 6) << sK) + ((B10 >> 6) << 4) + 8 + (8 << 8) + (8 << 16);
		public int					dehancedPack8
		{ get {
			int r,g,b;
			int a = G10;
			if(R10 > a) a = R10;
			if(B10 > a) a = B10;
			// The largest channel picks one band for all three channels, so they share one
			// monotonic mapping and their order is kept. The three bands are the reverse of
			// Enhance's steps: divide by 8, by 4 or by 2.
			if(a < fRidgeS) {
				r = R10 >> 3;
				g = G10 >> 3;
				b = B10 >> 3;
			} else
			if(a < 768) {
				r = ((R10 - fRidgeS) >> 2) + 64;
				g = ((G10 - fRidgeS) >> 2) + 64;
				b = ((B10 - fRidgeS) >> 2) + 64;
			} else {
				r = ((R10 - 768) >> 1) + fFixed;
				g = ((G10 - 768) >> 1) + fFixed;
				b = ((B10 - 768) >> 1) + fFixed;
			}
			return (r << sGradDir) + (g << 8) + b;
		}}
		/// <summary>
		/// Masking with 1020 clears the two low bits before shifting. For example, R10 = 1023 gives
		/// 1020 &lt;&lt; 14 = 255 &lt;&lt; 16, so red sits in bits 16–23 as 255, while blue only
		/// shifts right by 2.
		/// </summary>
		public int					pack8 => ((R10 & 1020) << 14) | ((G10 & 1020) << 6) | (B10 >> 2);
		/// <summary>
		/// The channels are treated as 8-bit values and stretched in place. Low values are
		/// multiplied by 8, middle ones by 4 and high ones by 2, with offsets that join the bands.
		/// The largest channel chooses the band for all three.
		/// </summary>
		public void					Enhance()
		{
			int a = G10;
			if(R10 > a) a = R10;
			if(B10 > a) a = B10;
			if(a > fFixed) {
				R10 = 768 + ((R10 - fFixed) << 1);
				G10 = 768 + ((G10 - fFixed) << 1);
				B10 = 768 + ((B10 - fFixed) << 1);
			} else
			if(a > 64) {
				R10 = fRidgeS + ((R10 - 64) << 2);
				G10 = fRidgeS + ((G10 - 64) << 2);
				B10 = fRidgeS + ((B10 - 64) << 2);
			} else {
				R10 <<= 3;
				G10 <<= 3;
				B10 <<= 3;
			}
		}
		public Color10				IntensityWeighted(int weight)
		{
			GetHCL(out int hue,out int chroma,out int lightness);
			// Lightness is scaled about fRidgeS. With weight 50 it is unchanged, with 0 it
			// collapses to fRidgeS, and with 100 its distance from fRidgeS doubles. The result is
			// clamped to 0–1023.
			lightness = fRidgeS + (lightness - fRidgeS) * weight / 50;
			if(lightness > 1023) lightness = 1023;
			if(lightness < 0) lightness = 0;
			return FromHCL(hue,chroma,lightness);
		}
		public Color10				IntensityWeighted(int level,int span)
		{
			GetHCL(out int hue,out int chroma,out int lightness);
			// The pivot moves with level: 50 gives fRidgeS, 0 gives 0 and 100 gives 2 × fRidgeS.
			// The span then scales lightness about that pivot, as in the single-argument overload.
			int b = fRidgeS + fRidgeS * (level - 50) / 50;
			lightness = b + (lightness - b) * span / 50;
			if(lightness > 1023) lightness = 1023;
			if(lightness < 0) lightness = 0;
			return FromHCL(hue,chroma,lightness);
		}
		public Color10				LevelWeighted(int lvlWeight)
		{
			GetHCL(out int hue,out int chroma,out int lightness);
			// Level 50 leaves lightness unchanged. Each step away from 50 shifts it by fRidgeS /
			// 50 before clamping.
			lightness += fRidgeS * (lvlWeight - 50) / 50;
			if(lightness > 1023) lightness = 1023;
			if(lightness < 0) lightness = 0;
			return FromHCL(hue,chroma,lightness);
		}
		public Color10				ChromaWeighted(int weight)
		{
			GetHCL(out int hue,out int chroma,out int lightness);
			// Chroma is not clamped here; FromHCL clamps the rebuilt channels. Weight 0 makes
			// chroma 0, so FromHCL returns a grey of the same lightness.
			chroma = chroma * weight / 50;
			return FromHCL(hue,chroma,lightness);
		}
		public Color10				HueDisplaced(int hueInc)
		{
			GetHCL(out int hue,out int chroma,out int lightness);
			hue += hueInc;
			// The result wraps only once, so it lands in 0–767 only when hueInc lies within ±768.
			// Otherwise FromHCL's sector switch throws.
			if(hue > 767) hue -= 768;
			if(hue < 0) hue += 768;
			return FromHCL(hue,chroma,lightness);
		}
		public override string		ToString()
			=> R10.ToString() + "." + G10.ToString() + "." + B10.ToString();
		public void					GetHSI(out int H,out int S,out int I)
		{
			int max,mid,min;
			// The six branches cover every ordering except all three channels equal. That grey
			// case is the final else, so max − min is never zero in any division.
			if(R10 > G10 && G10 >= B10) {
				max = R10;
				mid = G10;
				min = B10;
				// The sector offset plus (mid − min) × 128 / (max − min) places the hue inside its
				// 128-wide sector. For example, R=800, G=400, B=0 gives (400 << 7) / 800 = 64.
				H = ((mid - min) << 7) / (max - min);
			} else
			if(G10 >= R10 && R10 > B10) {
				max = G10;
				mid = R10;
				min = B10;
				H = fRidgeE - (((mid - min) << 7) / (max - min));
			} else
			if(G10 > B10 && B10 >= R10) {
				max = G10;
				mid = B10;
				min = R10;
				H = fRidgeE + (((mid - min) << 7) / (max - min));
			} else
			if(B10 >= G10 && G10 > R10) {
				max = B10;
				mid = G10;
				min = R10;
				H = fRidgeS - (((mid - min) << 7) / (max - min));
			} else
			if(B10 > R10 && R10 >= G10) {
				max = B10;
				mid = R10;
				min = G10;
				H = fRidgeS + (((mid - min) << 7) / (max - min));
			} else
			if(R10 >= B10 && B10 > G10) {
				max = R10;
				mid = B10;
				min = G10;
				H = 767 - (((mid - min) << 7) / (max - min));
			} else {
				I = R10;
				S = H = 0;
				return;
			}
			I = (max + mid + min) / 3;
			if(I > 0) {
				S = ((I - min) << 10) / I;
			} else {
				S = 0;
			}
		}
		public int					H
		{ get {
			GetHSI(out int a,out int b,out int c);
			return a;
		}}
		public int					S
		{ get {
			GetHSI(out int a,out int b,out int c);
			return b;
		}}
		/// <summary>
		/// This averages the channels directly, without the sector work that H and S need.
		/// </summary>
		public int					I => (R10 + G10 + B10) / 3;
		/// <summary>
		/// This uses the same sector logic as GetHSI, but returns chroma as max − min instead of a
		/// ratio. For R=800, G=400, B=0 it gives hue 64, chroma 800 and lightness 400.
		/// </summary>
		public void					GetHCL(out int hue,out int chroma,out int lightness)
		{
			int max,mid,min;
			if(R10 > G10 && G10 >= B10) {
				max = R10;
				mid = G10;
				min = B10;
				hue = ((mid - min) << 7) / (max - min);
			} else
			if(G10 >= R10 && R10 > B10) {
				max = G10;
				mid = R10;
				min = B10;
				hue = fRidgeE - (((mid - min) << 7) / (max - min));
			} else
			if(G10 > B10 && B10 >= R10) {
				max = G10;
				mid = B10;
				min = R10;
				hue = fRidgeE + (((mid - min) << 7) / (max - min));
			} else
			if(B10 >= G10 && G10 > R10) {
				max = B10;
				mid = G10;
				min = R10;
				hue = fRidgeS - (((mid - min) << 7) / (max - min));
			} else
			if(B10 > R10 && R10 >= G10) {
				max = B10;
				mid = R10;
				min = G10;
				hue = fRidgeS + (((mid - min) << 7) / (max - min));
			} else
			if(R10 >= B10 && B10 > G10) {
				max = R10;
				mid = B10;
				min = G10;
				hue = 767 - (((mid - min) << 7) / (max - min));
			} else {
				lightness = R10;
				chroma = hue = 0;
				return;
			}
			lightness = (max + mid + min) / 3;
			chroma = max - min;
		}
		public static Color10		FromHCL(int H,int C,int I)
		{
			// Zero chroma means grey, and the sector formula is skipped.
			if(C == 0) return new Color10(I,I,I);
			// H >> 7 gives the sector 0–5, and c is the position inside the sector, rising or
			// falling as in GetHCL. A hue outside 0–767 reaches the default case and throws
			// testEx.
			int b = H >> 7;
			int c;
			switch(b) {
				case 0: c = H; break;
				case 1: c = fRidgeE - H; break;
				case 2: c = H - fRidgeE; break;
				case 3: c = fRidgeS - H; break;
				case 4: c = H - fRidgeS; break;
				case 5: c = 768 - H; break;
				default: throw testEx;
			}
			int min = 384 * I - (fFixed + c) * C;
			int max = 384 * C + min;
			int mid = 1152 * I - max - min;
			min /= 384;
			mid /= 384;
			max /= 384;
			// Clamping is needed because large chroma or extreme lightness can push the rebuilt
			// channels outside 0–1023.
			if(max > 1023) max = 1023; else if(max < 0) max = 0;
			if(mid > 1023) mid = 1023; else if(mid < 0) mid = 0;
			if(min > 1023) min = 1023; else if(min < 0) min = 0;
			switch(b) {
				case 0: return new Color10(max,mid,min);
				case 1: return new Color10(mid,max,min);
				case 2: return new Color10(min,max,mid);
				case 3: return new Color10(min,mid,max);
				case 4: return new Color10(mid,min,max);
				case 5: return new Color10(max,min,mid);
				default: throw testEx;
			}
		}
		public static bool			TryParse(string text,out Color10 color10)
		{
			int r,g,b;
			// The text must be non-null and hold exactly three dot-separated integers, each in 0
			// to fRidgeW − 1. This is the same layout ToString writes.
			string[] strs = text.Split('.');
			if(strs.Length == 3 && int.TryParse(strs[0],out r) &&
				int.TryParse(strs[1],out g) && int.TryParse(strs[2],out b) &&
				(r < fRidgeW && r >= 0) &&
				(g < fRidgeW && g >= 0) && (b < fRidgeW) && b >= 0) {
				color10 = new Color10(r,g,b);
				return true;
			}
			// On any failure the output is Empty and the method returns false.
			color10 = Empty;
			return false;
		}
		public static int			Pack10ToPack4(int pack10)
			=> ((pack10 & 1006632960) >> 18) | ((pack10 & 983040) >> sK) | ((pack10 & 960) >> 6);
		public static int			Pack4ToPack8(int pack4)
			=> ((pack4 & mRidge) << sK) | ((pack4 & 240) << 8) | ((pack4 & 15) << 4) | 526344;
		public static Color			RGB10ToWinColor(int r10,int g10,int b10)
			=> Color.FromArgb(r10 >> 2,g10 >> 2,b10 >> 2);
		public static Color			HToWinColor(int H)
		{
			HToRGB10(H,out int r,out int g,out int b);
			return RGB10ToWinColor(r,g,b);
		}
		public static void			HToRGB10(int H,out int r10,out int g10,out int b10)
		{
			int a = H >> 7;
			int c;
			switch(a) {
				case 0: c = H; break;
				case 1: c = fRidgeE - H; break;
				case 2: c = H - fRidgeE; break;
				case 3: c = fRidgeS - H; break;
				case 4: c = H - fRidgeS; break;
				case 5: c = 768 - H; break;
				default: throw testEx;
			}
			int max = 1023;
			// This produces a fully bright, fully saturated colour. For example, H=64 is in sector
			// 0 with c=64, so mid=(1023 × 64) >> 7 = 511, giving (1023, 511, 0).
			int mid = (1023 * c) >> 7;
			int min = 0;
			switch(a) {
				case 0: r10 = max; g10 = mid; b10 = min; break;
				case 1: g10 = max; r10 = mid; b10 = min; break;
				case 2: g10 = max; b10 = mid; r10 = min; break;
				case 3: b10 = max; g10 = mid; r10 = min; break;
				case 4: b10 = max; r10 = mid; g10 = min; break;
				case 5: r10 = max; b10 = mid; g10 = min; break;
				default: throw testEx;
			}
			return;
		}
		public static void			Pack4ToRGB4(int pack4,out int R4,out int G4,out int B4)
		{
			// For example, pack4 = 3 × 256 + 5 × 16 + 7 = 855 splits into 3, 5, 7.
			R4 = pack4 >> 8;
			G4 = (pack4 & 240) >> 4;
			B4 = pack4 & 15;
		}
		public static void			Pack8ToRGB8(int pack8,out int R8,out int G8,out int B8)
		{
			R8 = (pack8 >> sGradDir) & 255;
			G8 = (pack8 >> 8) & 255;
			B8 = pack8 & 255;
		}
		public static Color10		FromHSI(int H,int S,int I)
		{
			// Saturation sets the minimum channel below I. Unlike FromHCL, nothing here is
			// clamped.
			int min = (I * (fRidgeW - S)) >> 10;
			int b = H >> 7;
			int c;
			switch(b) {
				case 0: c = H; break;
				case 1: c = fRidgeE - H; break;
				case 2: c = H - fRidgeE; break;
				case 3: c = fRidgeS - H; break;
				case 4: c = H - fRidgeS; break;
				case 5: c = 768 - H; break;
				default: throw testEx;
			}
			int max = min + ((384 * (I - min)) / (c + fFixed));
			// mid is whatever is left so that the three channels average to I.
			int mid = 3 * I - max - min;
			switch(b) {
				case 0: return new Color10(max,mid,min);
				case 1: return new Color10(mid,max,min);
				case 2: return new Color10(min,max,mid);
				case 3: return new Color10(min,mid,max);
				case 4: return new Color10(mid,min,max);
				case 5: return new Color10(max,min,mid);
				default: throw testEx;
			}
		}

		/// <summary>
		/// With 4-bit channels each difference is at most 15, so the result is at most 675.
		/// </summary>
		public static int			Pack4DistSqr(int clr0,int clr1)
		{
			int r0,g0,b0;
			Pack4ToRGB4(clr0,out r0,out g0,out b0);
			int r1,g1,b1;
			Pack4ToRGB4(clr1,out r1,out g1,out b1);
			int r = r1 - r0;
			int g = g1 - g0;
			int b = b1 - b0;
			return r * r + g * g + b * b;
		}
		public static int			Pack4Dist(int clr0,int clr1)
		{
			int r0,g0,b0;
			Pack4ToRGB4(clr0,out r0,out g0,out b0);
			int r1,g1,b1;
			Pack4ToRGB4(clr1,out r1,out g1,out b1);
			int r = r1 - r0;
			int g = g1 - g0;
			int b = b1 - b0;
			return intSqrt(r * r + g * g + b * b);
		}
		public static int			Pack8DistSqr(int clr0,int clr1)
		{
			int r0,g0,b0;
			Pack8ToRGB8(clr0,out r0,out g0,out b0);
			int r1,g1,b1;
			Pack8ToRGB8(clr1,out r1,out g1,out b1);
			int r = r1 - r0;
			int g = g1 - g0;
			int b = b1 - b0;
			return r * r + g * g + b * b;
		}
		public static int			Pack8Dist(int clr0,int clr1)
		{
			int r0,g0,b0;
			Pack8ToRGB8(clr0,out r0,out g0,out b0);
			int r1,g1,b1;
			Pack8ToRGB8(clr1,out r1,out g1,out b1);
			int r = r1 - r0;
			int g = g1 - g0;
			int b = b1 - b0;
			return intSqrt(r * r + g * g + b * b);
		}
		public static void			Pack10ToRGB10(int rgb10,out int R,out int G,out int B)
		{
			R = (rgb10 >> sEdgelE) & 1023;
			G = (rgb10 >> 10) & 1023;
			B = rgb10 & 1023;
		}
		public static string		Pack10ToString(int rgb10)
		{
			int r = (rgb10 >> sEdgelE) & 1023;
			int g = (rgb10 >> 10) & 1023;
			int b = rgb10 & 1023;
			return r.ToString() + "." + g.ToString() + "." + b.ToString();
		}
		public static string		Pack8ToString(int rgb8)
		{
			int r = (rgb8 >> sGradDir) & 255;
			int g = (rgb8 >> 8) & 255;
			int b = rgb8 & 255;
			return r.ToString() + "." + g.ToString() + "." + b.ToString();
		}
		public static string		Pack4ToString(int rgb4)
		{
			int r = (rgb4 >> 8) & 15;
			int g = (rgb4 >> 4) & 15;
			int b = rgb4 & 15;
			return r.ToString() + "." + g.ToString() + "." + b.ToString();
		}

		static public int			RGB10ToPack10(int R10,int G10,int B10)
			=> (R10 << sEdgelE) | (G10 << 10) | B10;
		/// <summary>
		/// Each channel is masked before adding, so the two sums are halved separately. The mask
		/// afterwards drops any bit the halving shifts into the next field.
		/// </summary>
		static public int			Average(int clr0,int clr1)
			=> ((((clr0 & 1072693248) + (clr1 & 1072693248)) >> 1) & 1072693248)
			| ((((clr0 & 1047552) + (clr1 & 1047552)) >> 1) & 1047552)
			| ((((clr0 & 1023) + (clr1 & 1023)) >> 1) & 1023);
		/// <summary>
		/// The sum of three masked fields is divided by 3 and masked again. This gives the floor of
		/// each channel's mean in place.
		/// </summary>
		static public int			Average(int clr0,int clr1,int clr2)
			=> ((((clr0 >> sEdgelE) + (clr1 >> sEdgelE) + (clr2 >> sEdgelE)) / 3) << sEdgelE)
			| ((((clr0 & 1047552) + (clr1 & 1047552) + (clr2 & 1047552)) / 3) & 1047552)
			| ((((clr0 & 1023) + (clr1 & 1023) + (clr2 & 1023)) / 3) & 1023);

		public static int			Distance(Color10 color0,Color10 color1)
		{
			int r = color0.R10 - color1.R10;
			int g = color0.G10 - color1.G10;
			int b = color0.B10 - color1.B10;
			return intSqrt(r * r + g * g + b * b);
		}
		public static int			DistanceSqr(Color10 color0,Color10 color1)
		{
			int r = color0.R10 - color1.R10;
			int g = color0.G10 - color1.G10;
			int b = color0.B10 - color1.B10;
			return r * r + g * g + b * b;
		}
		public static int			AscendingHue(Color10 color0,Color10 color1)
			=> color0.H - color1.H;
		public static int			DescendingIntensity(Color10 color0,Color10 color1)
			=> color0.I - color1.I;

		/// <summary>
		/// The largest 8-bit channel picks one of three bands, multiplying by 8, 4 or 2 with band
		/// offsets, and the result is packed at 10 bits per channel.
		/// </summary>
		public static int			EnhancedPack10FromPack8(int pack8)
		{
			int r = (pack8 & mGradDir) >> sGradDir;
			int g = (pack8 & 65280) >> 8;
			int b = pack8 & 255;
			int a = g;
			if(r > a) a = r;
			if(b > a) a = b;
			if(a > fFixed) {
				r = fRidgeS + (r << 1);
				g = fRidgeS + (g << 1);
				b = fRidgeS + (b << 1);
			} else
			if(a > 64) {
				r = fRidgeE + (r << 2);
				g = fRidgeE + (g << 2);
				b = fRidgeE + (b << 2);
			} else {
				r <<= 3;
				g <<= 3;
				b <<= 3;
			}
			return (r << sEdgelE) + (g << 10) + b;
		}
		/// <summary>
		/// The band is chosen from the largest 10-bit channel, and each channel is shifted down
		/// with that band's offset before packing at 8 bits.
		/// </summary>
		public static int			Pack8FromEnhancedPack10(int pack10)
		{
			int r = (pack10 & 1072693248) >> sEdgelE;
			int g = (pack10 & 1047552) >> 10;
			int b = pack10 & 1023;
			int a = g;
			if(r > a) a = r;
			if(b > a) a = b;
			if(a < fRidgeS) {
				r >>= 3;
				g >>= 3;
				b >>= 3;
			} else
			if(a < 768) {
				r = (r >> 2) - 64;
				g = (g >> 2) - 64;
				b = (b >> 2) - 64;
			} else {
				r = (r >> 1) - fRidgeE;
				g = (g >> 1) - fRidgeE;
				b = (b >> 1) - fRidgeE;
			}
			return (r << sGradDir) + (g << 8) + b;
		}
	}
}
}
