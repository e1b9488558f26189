/*
 * Segments an image region into gradient basins and areas, then marks paths and ridges between
 * them, walking pixels as begin/end index pairs taken from roi.PxlRunX. _BuildGradBassins joins
 * each pixel to the mark of its downhill neighbour through the markList parent table (MergeMarks),
 * then creates one Basin per root mark. _MergeGradientPits and _MergeSmallDifFlats need that
 * Basin.list and join basins by rewriting their mergeIdx links. _BuildAreas turns the remaining
 * merge roots into Area objects, which _MarkPrimaryPaths compares across each node edge;
 * _InitPrimaryPaths clears path flags and marks the region boundary. NextSlopePoint, GetRidge and
 * NextRidgel trace sub-pixel slope lines and ridge chains over the packed gradient and flag
 * arrays.
 */
using System.Collections.Generic;

namespace ProcessTools {
	public partial class ImageProcess {
		/// <summary>
		/// Moves a point along the gradient direction of pixel d, or against it when down is set,
		/// until it crosses into a neighbouring pixel. It updates d and the in-pixel offsets fracX
		/// and fracY, where 0.5 is the east or south border and -0.5 the west or north one. dx and
		/// dy return the distance covered and stepSlope the slope of the step. Returns true once a
		/// step is made. Returns false when a corner or edge offers no usable neighbour, or after
		/// three passes that only carried the point across borders.
		/// </summary>
		public unsafe bool NextSlopePoint(ref int d, ref float fracX, ref float fracY, bool down, out float dx, out float dy, out float stepSlope) {
			dx = dy = stepSlope = 0;
			int a, b, f, g, h, i, j, k, m, p, r, s, u, v, w, x;
			// At most three passes: a corner or edge case that only moves the point into a
			// neighbour breaks out of the switch, and the next pass starts again from the new
			// pixel.
			for (int z = 0; z < 3; z++) {
				// a is used as an 8-bit angle: i = a >> 5 picks one of eight 32-step octants, h =
				// a & 31 is the position inside the octant and j = a >> 6 is the quadrant.
				// stepSlope takes the low 16 bits of the packed value as a signed number.
				a = (pGradXY[d] & mGradDir) >> sGradDir;
				stepSlope = (short)pGradXY[d];

				// When descending, a is offset by fFixed and wrapped to 0..255 before the octant
				// is chosen.
				if (down) { a = (a + fFixed) & 0xff; }
				h = a & 31; //Mod remainder
				i = a >> 5;
				j = a >> 6;

				// Cases 0 to 7 are the octants. Each one first sends a point already lying on the
				// border it would leave to an edge case (12 to 15) or a corner case (8 to 11),
				// since a step from there would have zero length.
				switch (i) {
					case 0:
						if (fracX == 0.5f) { if (fracY != 0.5) { goto case 12; } else { goto case 8; } }
						if (fracY == 0.5) { goto case 13; }
						// Octant 0 heads east with dy/dx = h/32. Example: fracX = fracY = 0 and h
						// = 16 give dx = 0.5 and dy = 0.25; fracY + dy = 0.25 stays inside, so d
						// moves east and the point lands at (-0.5, 0.25) in the new pixel. With h
						// = 0, dy is 0, so the branch that divides by h is not reached while fracY
						// is at most 0.5.
						dx = 0.5f - fracX;
						dy = dx * h / 32.0f;
						if (fracY + dy <= 0.5) { d += ip.incE; fracX = -0.5f; fracY = fracY + dy; }
						else {
							dy = 0.5f - fracY;
							dx = dy * 32.0f / h;
							d += ip.incS;
							fracX += dx;
							fracY = -0.5f;
						}
						return true;
					case 1:
						if (fracX == 0.5f) { if (fracY != 0.5) { goto case 12; } else { goto case 8; } }
						if (fracY == 0.5) { goto case 13; }
						// Octant 1 is steeper than the diagonal, so the south border is tried
						// first, with 32 - h giving dx per unit of dy.
						h = 32 - h;
						dy = 0.5f - fracY;
						dx = dy * h / 32.0f;
						if (fracX + dx <= 0.5) { d += ip.incS; fracX = fracX + dx; fracY = -0.5f; }
						else {
							d += ip.incE;
							dx = 0.5f - fracX;
							dy = dx * 32.0f / h;
							fracX = -0.5f;
							fracY += dy;
						}
						return true;
					case 2:
						// Octants 2 and 3 mirror 1 and 0 toward the west: h is negated or shifted
						// down by 32 so that dx comes out negative.
						h = -h;
						if (fracX == -0.5) { if (fracY != 0.5) { goto case 14; } else { goto case 9; } }
						if (fracY == 0.5f) { goto case 13; }
						dy = 0.5f - fracY;
						dx = dy * h / 32.0f;
						if (fracX + dx >= -0.5) { d += ip.incS; fracX += dx; fracY = -0.5f; }
						else {
							dx = -0.5f - fracX;
							dy = dx * 32.0f / h;
							d += ip.incW;
							fracX = 0.5f;
							fracY += dy;
						}
						return true;
					case 3:
						if (fracX == -0.5f) { if (fracY != 0.5) { goto case 14; } else { goto case 9; } }
						if (fracY == 0.5) { goto case 13; }
						h = h - 32;
						dx = -0.5f - fracX;
						dy = dx * h / 32.0f;
						if (fracY + dy <= 0.5) { d += ip.incW; fracX = 0.5f; fracY += dy; }
						else {
							dy = 0.5f - fracY;
							dx = (0.5f - fracY) * 32.0f / h;
							d += ip.incS;
							fracX += dx;
							fracY = -0.5f;
						}
						return true;
					// Octants 4 to 7 mirror 0 to 3 toward the north and test fracY against the
					// -0.5 border.
					case 4:
						if (fracX == -0.5f) { if (fracY != -0.5) { goto case 14; } else { goto case 10; } }
						if (fracY == -0.5) { goto case 15; }
						dx = -0.5f - fracX;
						dy = dx * h / 32.0f;
						if (fracY + dy >= -0.5f) { d += ip.incW; fracX = 0.5f; fracY += dy; }
						else {
							dy = -0.5f - fracY;
							dx = dy * 32.0f / h;
							d += ip.incN;
							fracX += dx;
							fracY = 0.5f;
						}
						return true;
					case 5:
						h = 32 - h;
						if (fracX == -0.5f) { if (fracY != -0.5f) { goto case 14; } else { goto case 10; } }
						if (fracY == -0.5) { goto case 15; }
						dy = -0.5f - fracY;
						dx = dy * h / 32.0f;
						if (fracX + dx >= -0.5f) { d += ip.incN; fracX += dx; fracY = 0.5f; }
						else {
							dx = -0.5f - fracX;
							dy = dx * 32.0f / h;
							d += ip.incW;
							fracX = 0.5f;
							fracY += dy;
						}
						return true;
					case 6:
						h = -h;
						if (fracX == 0.5f) { if (fracY != -0.5) { goto case 12; } else { goto case 11; } }
						if (fracY == -0.5f) { goto case 15; }
						dy = -0.5f - fracY;
						dx = dy * h / 32.0f;
						if (fracX + dx <= 0.5) { d += ip.incN; fracX += dx; fracY = 0.5f; }
						else {
							dx = 0.5f - fracX;
							dy = dx * 32.0f / h;
							d += ip.incE;
							fracX = -0.5f;
							fracY += dy;
						}
						return true;
					case 7:
						h -= 32;
						if (fracX == 0.5f) { if (fracY != -0.5f) { goto case 12; } else { goto case 11; } }
						if (fracY == -0.5) { goto case 15; }
						dx = 0.5f - fracX;
						dy = dx * h / 32.0f;
						if (fracY + dy >= -0.5f) { d += ip.incE; fracX = -0.5f; fracY += dy; }
						else {
							d += ip.incN;
							dy = -0.5f - fracY;
							dx = dy * 32.0f / h;
							fracX += dx;
							fracY = 0.5f;
						}
						return true;
					// South-east corner. The E, SE and S neighbours each give a 2-bit edgel code,
					// shifted by 2 when descending. Among the neighbours whose code fits, the one
					// with the largest pGradMod value above fHull is entered at the shared corner.
					// If none qualifies, the point may slide a full pixel along a border into E or
					// S, with stepSlope projected through CosS or SinS; otherwise no step exists.
					case 8:
						f = fHull;
						x = -1;
						k = (int)((pGradXY + d)[(int)(ip.incE)] & mGradDir) >> sEdgelS;
						m = (int)((pGradXY + d)[(int)(ip.incSE)] & mGradDir) >> sEdgelS;
						p = (int)((pGradXY + d)[(int)(ip.incS)] & mGradDir) >> sEdgelS;
						if (down) { k = (k + 2) & 3; m = (m + 2) & 3; p = (p + 2) & 3; }

						if (k == 3) { f = (short)pGradModE[d]; x = 0; }
						if (m == 0) { g = (short)pGradModSE[d]; if (g > f) { f = g; x = 1; } }
						if (p == 1) { g = (short)pGradModS[d]; if (g > f) { f = g; x = 2; } }
						switch (x) {
							case 0: d += ip.incE; fracX = -0.5f; break;
							case 1: d += ip.incSE; fracX = -0.5f; fracY = -0.5f; break;
							case 2: d += ip.incS; fracY = -0.5f; break;
							default:
								if (k == 0 && m == 3) {
									d += ip.incE;
									b = (short)pGradXY[d];
									a = (pGradXY[d] & mGradDir) >> sGradDir;
									dx = 1.0f;
									dy = 0.0f;
									stepSlope = b * CosS[a] / 256.0f;
									if (down) { stepSlope = -stepSlope; }
									return true;
								}
								if (m == 1 && p == 0) {
									d += ip.incS;
									b = (short)pGradXY[d];
									a = (pGradXY[d] & mGradDir) >> sGradDir;
									dx = 0.0f;
									dy = 1.0f;
									stepSlope = b * SinS[a] / 256.0f;
									if (down) { stepSlope = -stepSlope; }
									return true;
								}
								return false;
						}
						break;
					// Same selection for the south-west corner, over the S, SW and W neighbours.
					case 9:
						f = fHull;
						x = -1;
						p = (int)((pGradXY + d)[(int)(ip.incS)] & mGradDir) >> sEdgelS;
						r = (int)((pGradXY + d)[(int)(ip.incSW)] & mGradDir) >> sEdgelS;
						s = (int)((pGradXY + d)[(int)(ip.incW)] & mGradDir) >> sEdgelS;
						if (down) { p = (p + 2) & 3; r = (r + 2) & 3; s = (s + 2) & 3; }

						if (p == 0) { f = (short)pGradModS[d]; x = 0; }
						if (r == 1) { g = (short)pGradModSW[d]; if (g > f) { f = g; x = 1; } }
						if (s == 2) { g = (short)pGradModW[d]; if (g > f) { f = g; x = 2; } }
						switch (x) {
							case 0: d += ip.incS; fracY = -0.5f; break;
							case 1: d += ip.incSW; fracX = 0.5f; fracY = -0.5f; break;
							case 2: d += ip.incW; fracX = 0.5f; break;
							default:
								if (p == 1 && r == 0) {
									d += ip.incS;
									dx = 0.0f;
									dy = 1.0f;
									a = (pGradXY[d] & mGradDir) >> sGradDir;
									stepSlope = ((short)pGradXY[d] * SinS[a]) / 256.0f;
									if (down) { stepSlope = -stepSlope; }
									return true;
								}
								if (r == 2 && s == 1) {
									d += ip.incW;
									a = (pGradXY[d] & mGradDir) >> sGradDir;
									dx = -1.0f;
									dy = 0.0f;
									stepSlope = -((short)pGradXY[d] * CosS[a]) / 256.0f;
									if (down) { stepSlope = -stepSlope; }
									return true;
								}
								return false;
						}
						break;
					// Same selection for the north-west corner, over the W, NW and N neighbours;
					// vertical and westward slides negate the projected slope.
					case 10:
						f = fHull;
						x = -1; s = (int)((pGradXY + d)[(int)(ip.incW)] & mGradDir) >> sEdgelS;
						u = (int)((pGradXY + d)[(int)(ip.incNW)] & mGradDir) >> sEdgelS;
						v = (int)((pGradXY + d)[(int)(ip.incN)] & mGradDir) >> sEdgelS;
						if (down) { s = (s + 2) & 3; u = (u + 2) & 3; v = (v + 2) & 3; }

						if (s == 1) { f = (short)pGradModW[d]; x = 0; }
						if (u == 2) { g = (short)pGradModNW[d]; if (g > f) { f = g; x = 1; } }
						if (v == 3) { g = (short)pGradModN[d]; if (g > f) { x = 2; } }
						switch (x) {
							case 0: d += ip.incW; fracX = 0.5f; break;
							case 1: d += ip.incNW; fracX = 0.5f; fracY = 0.5f; break;
							case 2: d += ip.incN; fracY = 0.5f; break;
							default:
								if (s == 2 && u == 1) {
									d += ip.incW;
									b = (short)pGradXY[d];
									a = (pGradXY[d] & mGradDir) >> sGradDir;
									dx = -1.0f;
									dy = 0.0f;
									stepSlope = -((short)pGradXY[d] * CosS[a]) / 256.0f;
									if (down) { stepSlope = -stepSlope; }
									return true;
								}
								if (u == 3 && v == 2) {
									d += ip.incN;
									a = (pGradXY[d] & mGradDir) >> sGradDir;
									dx = 0.0f;
									dy = -1.0f;
									stepSlope = -((short)pGradXY[d] * SinS[a]) / 256.0f;
									if (down) { stepSlope = -stepSlope; }
									return true;
								}
								return false;
						}
						break;
					// Same selection for the north-east corner, over the N, NE and E neighbours.
					case 11:
						f = fHull;
						x = -1;
						v = (int)((pGradXY + d)[(int)(ip.incN)] & mGradDir) >> sEdgelS;
						w = (int)((pGradXY + d)[(int)(ip.incNE)] & mGradDir) >> sEdgelS;
						k = (int)((pGradXY + d)[(int)(ip.incE)] & mGradDir) >> sEdgelS;
						if (down) { v = (v + 2) & 3; w = (w + 2) & 3; k = (k + 2) & 3; }

						if (v == 2) { f = (short)pGradModN[d]; x = 0; }
						if (w == 3) { g = (short)pGradModNE[d]; if (g > f) { f = g; x = 1; } }
						if (k == 0) { g = (short)pGradModE[d]; if (g > f) { x = 2; } }
						switch (x) {
							case 0: d += ip.incN; fracY = 0.5f; break;
							case 1: d += ip.incNE; fracX = -0.5f; fracY = 0.5f; break;
							case 2: d += ip.incE; fracX = -0.5f; break;
							default:
								if (v == 3 && w == 2) {
									d += ip.incN;
									a = (pGradXY[d] & mGradDir) >> sGradDir;
									dx = 0.0f;
									dy = -1.0f;
									stepSlope = -((short)pGradXY[d] * SinS[a]) / 256.0f;
									if (down) { stepSlope = -stepSlope; }
									return true;
								}
								if (w == 0 && k == 3) {
									d += ip.incE;
									b = (short)pGradXY[d];
									a = (pGradXY[d] & mGradDir) >> sGradDir;
									dx = 1.0f;
									dy = 0.0f;
									stepSlope = (short)pGradXY[d] * CosS[a] / 256.0f;
									if (down) { stepSlope = -stepSlope; }
									return true;
								}
								return false;
						}
						break;
					// Point on the east border. E codes 0 or 3 pass the point into E, and the next
					// pass continues there. Code 1 slides south only in quadrant 0, and code 2
					// slides north only in quadrant 3. The slope is stepSlope times SinS[a]
					// divided by 256, negated for the northward move.
					case 12:
						k = (int)((pGradXY + d)[(int)(ip.incE)] & mGradDir) >> sEdgelS;
						if (down) { k = (k + 2) & 3; }
						switch (k) {
							case 0:
							case 3:
								d += ip.incE;
								fracX = -0.5f;
								break;
							case 1:
								if (j != 0) { return false; }
								dx = 0.0f;
								dy = 0.5f - fracY;
								stepSlope = stepSlope * SinS[a] / 256.0f;
								d += ip.incS;
								fracY = -0.5f;
								return true;
							case 2:
								if (j != 3) { return false; }
								dx = 0.0f;
								dy = -0.5f - fracY;
								stepSlope = -((stepSlope * SinS[a]) / 256.0f);
								d += ip.incN;
								fracY = 0.5f;
								return true;
						}
						break;
					// Point on the south border. S codes 0 or 1 enter S. Code 2 slides west only
					// in quadrant 1 and code 3 slides east only in quadrant 0, using CosS[a] for
					// the slope.
					case 13:
						p = (int)((pGradXY + d)[(int)(ip.incS)] & mGradDir) >> sEdgelS;
						if (down) { p = (p + 2) & 3; }
						switch (p) {
							case 0:
							case 1:
								d += ip.incS;
								fracY = -0.5f;
								break;
							case 2:
								if (j != 1) { return false; }
								dx = -0.5f - fracX;
								dy = 0.0f;
								stepSlope = -(stepSlope * CosS[a]) / 256.0f;
								d += ip.incW;
								fracX = 0.5f;
								return true;
							case 3:
								if (j != 0) { return false; }
								dx = 0.5f - fracX;
								dy = 0.0f;
								stepSlope = stepSlope * CosS[a] / 256.0f;
								d += ip.incE;
								fracX = -0.5f;
								return true;
						}
						break;
					// Point on the west border. W codes 1 or 2 enter W. Code 3 slides north only
					// in quadrant 2 and code 0 slides south only in quadrant 1.
					case 14:
						s = (int)((pGradXY + d)[(int)(ip.incW)] & mGradDir) >> sEdgelS;
						if (down) { s = (s + 2) & 3; }
						switch (s) {
							case 1:
							case 2:
								d += ip.incW;
								fracX = 0.5f;
								break;
							case 3:
								if (j != 2) { return false; }
								dx = 0.0f;
								dy = -0.5f - fracY;
								stepSlope = -((stepSlope * SinS[a]) / 256.0f);
								d += ip.incN;
								fracY = 0.5f;
								return true;
							case 0:
								if (j != 1) { return false; }
								dx = 0.0f;
								dy = 0.5f - fracY;
								stepSlope = stepSlope * SinS[a] / 256.0f;
								d += ip.incS;
								fracY = -0.5f;
								return true;
						}
						break;
					// Point on the north border. N codes 2 or 3 enter N. Code 0 slides east only
					// in quadrant 3 and code 1 slides west only in quadrant 2.
					case 15:
						v = (int)((pGradXY + d)[(int)(ip.incN)] & mGradDir) >> sEdgelS;
						if (down) { v = (v + 2) & 3; }
						switch (v) {
							case 2:
							case 3:
								d += ip.incN;
								fracY = 0.5f;
								break;
							case 0:
								if (j != 3) { return false; }
								dx = 0.5f - fracX;
								dy = 0.0f;
								stepSlope = stepSlope * CosS[a] / 256.0f;
								d += ip.incE;
								fracX = -0.5f;
								return true;
							case 1:
								if (j != 2) { return false; }
								dx = -0.5f - fracX;
								dy = 0.0f;
								stepSlope = -(stepSlope * CosS[a]) / 256.0f;
								d += ip.incW;
								fracX = 0.5f;
								return true;
						}
						break;
				}
			}
			return false;
		}

		/// <summary>
		/// Labels every region pixel with a basin index and fills Basin.list. In markList a mark
		/// equal to its own index is a root, and MergeMarks joins two marks by linking the larger
		/// root under the smaller.
		/// </summary>
		public unsafe void _BuildGradBassins(ImageROI roi) {
			int[] pxlRunX = roi.PxlRunX;

			//Create a list containing mark relationships (zero mark means no relationship):
			markList = new List<int>();

			//Clear global list of bassins:
			ImageProcess.Basin.list.Clear();

			//Add zero element to the list:
			markList.Add(0);

			//Assign marks while building relationships between marks:
			const int mBasin = 10;
			int i, j, mark, direction;
			// pxlRunX holds begin/end pairs. k is advanced again inside the inner for, so each
			// outer step uses one pair, and j is an exclusive end.
			for (int k = 0; k < pxlRunX.Length; k++) {
				for (i = pxlRunX[k++], j = pxlRunX[k]; i < j; i++) {
					mark = ip.pMark[i];
					// Pixels with either mBasin bit (2 or 8) join the marks of north and west
					// neighbours that also carry these bits. Those neighbours have already been
					// visited in a top-down, left-to-right scan. direction is -1, so nothing is
					// written ahead.
					if ((ip.pFlag[i] & mBasin) != 0) { if ((ip.pFlagN[i] & mBasin) != 0) { mark = MergeMarks((int)(mark), (int)(ip.pMarkN[i])); } if ((ip.pFlagW[i] & mBasin) != 0) { mark = MergeMarks((int)(mark), (int)(ip.pMarkW[i])); } direction = -1; }
					else {
						// Other pixels read their downhill direction field (0 to 7) and join the
						// mark of the neighbour in that direction.
						direction = ((int)ip.pFlag[i] & mGradDownDir) >> 4;
						switch (direction) {
							case 0: mark = MergeMarks((int)mark, (int)ip.pMarkE[i]); break;  //East.
							case 1: mark = MergeMarks((int)mark, (int)ip.pMarkSE[i]); break;  //South-East.
							case 2: mark = MergeMarks((int)mark, (int)ip.pMarkS[i]); break;  //South.
							case 3: mark = MergeMarks((int)mark, (int)ip.pMarkSW[i]); break;  //South-West.
							case 4: mark = MergeMarks((int)mark, (int)ip.pMarkW[i]); break;  //West.
							case 5: mark = MergeMarks((int)mark, (int)ip.pMarkNW[i]); break;  //North-West.
							case 6: mark = MergeMarks((int)mark, (int)ip.pMarkN[i]); break;  //North.
							case 7: mark = MergeMarks((int)mark, (int)ip.pMarkNE[i]); break;  //North-East.
						}
					}
					//Check for isolated pixel:
					if (mark == 0) { mark = markList.Count; markList.Add(mark); }

					// E, SE, S and SW come later in the scan, so the mark is written into that
					// neighbour ahead of time and the neighbour starts from it; pixels in the
					// other four directions already hold marks.
					switch (direction) {
						case 0: ip.pMarkE[i] = mark; break;
						case 1: ip.pMarkSE[i] = mark; break;
						case 2: ip.pMarkS[i] = mark; break;
						case 3: ip.pMarkSW[i] = mark; break;
					}
					ip.pMark[i] = mark;
				}
			}
			//Replace mark relations with lower mark index to higher (next to create basin and merged basin lists):
			for (int k = 0; k < markList.Count; k++) {
				// MergeMarks always points a root at a smaller mark, so every non-root k has
				// markList[k] < k, and that entry already holds a basin index when k is reached.
				// Example: [0,1,1,2] becomes [0,1,1,1]; basins 0 and 1 are created for roots 0 and
				// 1, and marks 2 and 3 both go to basin 1. Mark 0 is never linked, so basin 0
				// always exists.
				if (markList[k] == k) { markList[k] = ImageProcess.Basin.list.Count; new ImageProcess.Basin(); }
				else { markList[k] = (int)(markList[markList[k]]); }
			}

			for (int k = 0; k < pxlRunX.Length; k++) {
				// Rewrites each pixel's mark to its basin index and registers the pixel with that
				// basin.
				for (i = pxlRunX[k++], j = pxlRunX[k]; i < j; i++) { ip.pMark[i] = mark = (int)(markList[ip.pMark[i]]); ImageProcess.Basin.list[mark].AddPxl(i); }
			}
		}

		/// <summary>
		/// For each pixel whose basin's merge basin lacks hasMergedFlat, grows a MergedContour from
		/// that basin by crossing the edge at the front of gradSortedList, and joins each crossed
		/// basin into the group with the lowest mergeIdx. Growth stops when the edge stands out:
		/// MinGradEdgel's disp exceeds 300 and the contour's minGrad is below half of it. The
		/// minimum-gradient pixel is then flagged as a flat and the crossed edges become bridges.
		/// Growth also stops when the group reaches a basin that already has a merged flat.
		/// </summary>
		public unsafe void _MergeGradientPits(ImageROI roi) {
			int[] pxlRunX = roi.PxlRunX;
			List<ImageProcess.Edge> subEdgeList = new List<ImageProcess.Edge>();
			MergedContour mContour = new MergedContour();
			int disp, mark0;
			ImageProcess.Basin mergeBasin, mergeBasinN;

			for (int k = 0; k < pxlRunX.Length; k++) {
				for (int i = pxlRunX[k++], j = pxlRunX[k]; i < j; i++) {
					mark0 = ip.pMark[i];
					mergeBasin = ImageProcess.Basin.list[mark0].mergeBasin;
					if (!mergeBasin.hasMergedFlat) {
						ImageProcess.Edge newEdge = new ImageProcess.Edge(i, 0);
						subEdgeList.Clear();
						mContour.Initialize(newEdge);
						while (true) {
							ImageProcess.Edge mergeEdge = mContour.gradSortedList.Values[0];
							mergeBasinN = ImageProcess.Basin.list[mergeEdge.leftMark].mergeBasin;
							mergeEdge.MinGradEdgel(out disp);
							// Example: disp = 400 gives a threshold of 200, so a contour with
							// minGrad 150 stops here. With disp at or below 300 this branch is
							// never taken.
							if ((disp > 300) && (mContour.minGrad < (disp >> 1))) {
								// Bit 2 is one of the mBasin bits, so GradDownPitPxl and the basin
								// labelling treat this pixel as a pit.
								ip.pFlag[mContour.minGradPxl] |= 2; mergeBasin.hasFlat = true;

								if (subEdgeList.Count > 0) {
									int markRight;
									// The stored edges are oriented into one chain, working from
									// the last edge back. The expected mark starts as the current
									// edge's right mark when the last stored edge ends on the
									// current basin, and as its left mark otherwise. An edge whose
									// left mark differs from the expected mark is inverted; a
									// matching edge moves the expected mark to its right mark.
									// Every edge becomes a bridge.
									if (subEdgeList[subEdgeList.Count - 1].rightMark == mergeBasin.mark) { markRight = mergeEdge.rightMark; }
									else { markRight = mergeEdge.leftMark; }
									for (int n = subEdgeList.Count - 1; n >= 0; n--) {
										newEdge = subEdgeList[n];
										if (newEdge.leftMark != markRight) { newEdge.Invert(); }
										else { markRight = newEdge.rightMark; }
										newEdge.SetBridge();
									}
								}
								break;
							}
							else if (mergeBasinN.mergeIdx < mergeBasin.mergeIdx) { mergeBasin.mergeIdx = mergeBasinN.mergeIdx; mergeBasin = mergeBasinN; }
							else { mergeBasinN.mergeIdx = mergeBasin.mergeIdx; mergeBasin.hasMergedFlat = mergeBasinN.hasMergedFlat; }

							// The lower mergeIdx has won above: either the group moved to the
							// neighbour's basin, or the neighbour took the group's index and
							// passed on its hasMergedFlat. The crossed edge is kept for bridge
							// orientation.
							subEdgeList.Add(mergeEdge);
							// Reaching a group with a merged flat ends the growth. The stored
							// edges are oriented starting from the current edge's left mark, and
							// all become bridges.
							if (mergeBasin.hasMergedFlat) {
								int markLeft = mergeEdge.leftMark;
								for (int n = subEdgeList.Count - 1; n >= 0; n--) {
									newEdge = subEdgeList[n];
									if (newEdge.leftMark != markLeft) { newEdge.Invert(); }
									else { markLeft = newEdge.rightMark; }
									newEdge.SetBridge();
								}
								break;
							}
							// Otherwise the contour is updated for the crossed edge, and the loop
							// takes the new front of gradSortedList.
							mContour.UpdateForMergedEdge(mergeEdge);
						}
					}
				}
			}
			// Copies each basin's final group index from its merge basin, so that later passes can
			// read mergeIdx directly.
			for (int k = 0; k < Basin.list.Count; k++) { Basin.list[k].mergeIdx = Basin.list[k].mergeBasin.mergeIdx; }
		}

		/// <summary>
		/// Follows downhill direction codes from pxlDisp through dir8Inc until it reaches a pixel
		/// with flag bit 2 or 8, and returns that index. The loop has no other exit, so each
		/// downhill chain must end at such a pixel.
		/// </summary>
		public unsafe int GradDownPitPxl(int pxlDisp) {
			int disp = pxlDisp, direction;
			while (true) {
				if ((ip.pFlag[disp] & 10) != 0) { return disp; }
				direction = ((int)ip.pFlag[disp] & mGradDownDir) >> 4;
				disp += ip.dir8Inc[direction];
			}
		}

		/// <summary>
		/// Joins neighbouring basin groups when the squared flat difference of the edge between
		/// them is below flatDif squared. Example: flatDif = 10 gives 100, so an edge at 81 merges
		/// and one at 100 does not. Groups are trees over mergeIdx whose roots point to themselves,
		/// and a merge points the larger root at the smaller one. Each pixel is tested against its
		/// north neighbour (Edge direction 0) and its west neighbour (direction 1); zero and equal
		/// marks are skipped.
		/// </summary>
		public unsafe void _MergeSmallDifFlats(int flatDif, ImageROI roi) {
			int[] pxlRunX = roi.PxlRunX;
			Edge newEdge;
			int disp, mark0, mark1, cMark0, cMark1, dif;
			dif = flatDif * flatDif;
			for (int k = 0; k < pxlRunX.Length; k++) {
				for (int i = pxlRunX[k++], j = pxlRunX[k]; i < j; i++) {
					// cMark0 == 0 means the current pixel's root has not been looked up yet, so
					// the west test can reuse the root found by the north test.
					cMark0 = 0;
					disp = (int)ip.pMark[i];
					if (disp != (mark1 = (int)ip.pMarkN[i]) && mark1 != 0) {
						cMark0 = ImageProcess.Basin.list[disp].mergeIdx;
						while (ImageProcess.Basin.list[cMark0].mergeIdx != cMark0) {
							cMark0 = ImageProcess.Basin.list[cMark0].mergeIdx;
						}
						cMark1 = ImageProcess.Basin.list[mark1].mergeIdx;
						while (ImageProcess.Basin.list[cMark1].mergeIdx != cMark1) {
							cMark1 = ImageProcess.Basin.list[cMark1].mergeIdx;
						}
						if (cMark0 != cMark1) {
							newEdge = new ImageProcess.Edge(i, 0);
							if (newEdge.gradDownFlatDifSqr < dif) {
								if (cMark0 > cMark1) {
									ImageProcess.Basin.list[cMark0].mergeIdx = ImageProcess.Basin.list[cMark1].mergeIdx;
									// Keeps cMark0 naming the surviving root, so the west test
									// starts from the merged group.
									cMark0 = cMark1;
								}
								else {
									ImageProcess.Basin.list[cMark1].mergeIdx = ImageProcess.Basin.list[cMark0].mergeIdx;
								}
							}
						}
					}
					if (disp != (mark0 = (int)ip.pMarkW[i]) && mark0 != 0) {
						if (cMark0 == 0) {
							cMark0 = ImageProcess.Basin.list[disp].mergeIdx;
							while (ImageProcess.Basin.list[cMark0].mergeIdx != cMark0) {
								cMark0 = ImageProcess.Basin.list[cMark0].mergeIdx;
							}
						}
						cMark1 = ImageProcess.Basin.list[mark0].mergeIdx;
						while (ImageProcess.Basin.list[cMark1].mergeIdx != cMark1) {
							cMark1 = ImageProcess.Basin.list[cMark1].mergeIdx;
						}
						if (cMark0 != cMark1) {
							newEdge = new ImageProcess.Edge(i, 1);
							if (newEdge.gradDownFlatDifSqr < dif) {
								if (cMark0 > cMark1) {
									ImageProcess.Basin.list[cMark0].mergeIdx = ImageProcess.Basin.list[cMark1].mergeIdx;
								}
								else {
									ImageProcess.Basin.list[cMark1].mergeIdx = ImageProcess.Basin.list[cMark0].mergeIdx;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates one Area per basin that is its own merge root, in basin order. Other basins take
		/// the mergeIdx and areaIdx of their merge basin. Then every region pixel is added to the
		/// area of its basin.
		/// </summary>
		public unsafe void _BuildAreas(ImageROI roi) {
			int[] pxlRunX = roi.PxlRunX;

			//Clear list:
			ImageProcess.Area.list.Clear();

			//Create lists of areas and merged areas:
			for (int k = 0; k < ImageProcess.Basin.list.Count; k++) {
				ImageProcess.Basin basin = ImageProcess.Basin.list[k];
				if (basin.mergeIdx == k) { basin.areaIdx = ImageProcess.Area.list.Count; new ImageProcess.Area(); }
				else { basin.mergeIdx = basin.mergeBasin.mergeIdx; basin.areaIdx = basin.mergeBasin.areaIdx; }
			}

			//Gather pixels in areas through bassins:
			int i, j;
			for (int k = 0; k < pxlRunX.Length; k++) {
				for (i = pxlRunX[k++], j = pxlRunX[k]; i < j; i++) { ImageProcess.Basin.list[(int)(ip.pMark[i])].area.AddPxl(i); }
			}
		}

		/// <summary>
		/// Zero means no mark, so if either argument is zero the other is returned unchanged.
		/// Otherwise both marks are followed up markList to their roots, the larger root is linked
		/// under the smaller, and the smaller is returned. Example: roots 7 and 3 set markList[7] =
		/// 3 and return 3. Equal roots leave the table as it was.
		/// </summary>
		private int MergeMarks(int mark0, int mark1) {
			if (mark1 == 0) { return mark0; }
			else if (mark0 == 0) {
				return mark1;
			}
			while (markList[mark0] != mark0) {
				mark0 = (int)markList[mark0];
			}
			while (markList[mark1] != mark1) { mark1 = (int)markList[mark1]; }
			if (mark1 < mark0) { return markList[mark0] = mark1; }
			else {
				return markList[mark1] = mark0;
			}
		}

		/// <summary>
		/// When the first region pixel has any mPathEdges flag, clears bits 0x0FF00000 over each
		/// run and the row below it. It then marks the region's outer limit by walking limit edges
		/// from the first pixel back to the start.
		/// </summary>
		public unsafe void _InitPrimaryPaths(ImageROI roi) {
			int[] pxlRunX = roi.PxlRunX;
			ImageProcess.Edge edge;
			int disp, dispStart;

			//Clear tentative primary and done edge flags around all pixels to mark using region of interest:
			if ((ip.pFlag[pxlRunX[0]] & mPathEdges) != 0) {
				disp = 0;
				int minPxlDisp = pxlRunX[0], maxPxlDisp = 0;
				for (; disp <= pxlRunX.Length; disp++) {
					int begin, end;
					// Each range runs from the smaller of the run start and the previous run start
					// one row down, to the larger of the run end and the previous end one row
					// down; one extra pass covers the row below the last run. Example with width
					// 100 and runs 10-15 and 112-118: ranges 10-15, 110-118 and 212-218 are
					// cleared, ends included.
					if (disp < pxlRunX.Length) { begin = (pxlRunX[disp] < minPxlDisp) ? (pxlRunX[disp]) : (minPxlDisp); minPxlDisp = pxlRunX[disp++] + ip.width; end = (pxlRunX[disp] > maxPxlDisp) ? (pxlRunX[disp]) : (maxPxlDisp); maxPxlDisp = pxlRunX[disp] + ip.width; }
					else { begin = minPxlDisp; end = maxPxlDisp; }
					for (; begin <= end; begin++) { ip.pFlag[begin] &= ~0x0FF00000; }
				}
			}

			edge = new ImageProcess.Edge(pxlRunX[0], 1);
			dispStart = edge.disp0;
			// The loop ends only when an edge's disp1 equals the first edge's disp0, so the limit
			// edges must form a closed loop.
			while (true) {
				edge.MarkLimit();
				if (edge.disp1 == dispStart) break;
				edge = edge.nextLimitEdge;
			}
		}

		/// <summary>
		/// Visits nodes over the same run-plus-row-below ranges as _InitPrimaryPaths and reads the
		/// areas of the four pixels around each node. TryMark is called for each node edge that
		/// separates two different areas and is not yet flagged done. Areas are compared as object
		/// references, so _BuildAreas must have run first.
		/// </summary>
		public unsafe void _MarkPrimaryPaths(int ctrDif, int ctrGrad, ImageROI roi) {
			int[] pxlRunX = roi.PxlRunX;
			int disp;

			//Mark pixels neighboring boundaries of direct area pairs:
			disp = 0; int minPxlDisp = pxlRunX[0], maxPxlDisp = 0;
			for (; disp <= pxlRunX.Length; disp++) {
				int begin, end;
				if (disp < pxlRunX.Length) { begin = (pxlRunX[disp] < minPxlDisp) ? (pxlRunX[disp]) : (minPxlDisp); minPxlDisp = pxlRunX[disp++] + ip.width; end = (pxlRunX[disp] > maxPxlDisp) ? (pxlRunX[disp]) : (maxPxlDisp); maxPxlDisp = pxlRunX[disp] + ip.width; }
				else { begin = minPxlDisp; end = maxPxlDisp; }
				for (; begin <= end; begin++) {
					ImageProcess.Area area0 = ImageProcess.Basin.list[(int)((ip.pMark + begin)[ip.nodeToPxlNE])].area;
					ImageProcess.Area area1 = ImageProcess.Basin.list[(int)((ip.pMark + begin)[ip.nodeToPxlSE])].area;
					ImageProcess.Area area2 = ImageProcess.Basin.list[(int)((ip.pMark + begin)[ip.nodeToPxlSW])].area;
					ImageProcess.Area area3 = ImageProcess.Basin.list[(int)((ip.pMark + begin)[ip.nodeToPxlNW])].area;
					if (((ip.pFlag[begin] & fDoneE) == 0) && ((object)area0 != (object)area1)) { TryMark(begin, 0, ctrDif, ctrGrad); }
					if (((ip.pFlag[begin] & fDoneS) == 0) && ((object)area1 != (object)area2)) { TryMark(begin, 1, ctrDif, ctrGrad); }
					if (((ip.pFlag[begin] & 0x1000000) == 0) && ((object)area2 != (object)area3)) { TryMark(begin, 2, ctrDif, ctrGrad); }
					if (((ip.pFlag[begin] & 0x4000000) == 0) && ((object)area3 != (object)area0)) { TryMark(begin, 3, ctrDif, ctrGrad); }
				}
			}
		}

		/// <summary>
		/// An edge becomes primary when its absolute gradient flux exceeds ctrGrad. Failing that,
		/// it becomes primary when its squared flat difference exceeds both 50 squared and ctrDif
		/// squared; otherwise it is only marked done. Example: ctrDif = 40 gives 1600, so a squared
		/// difference of 2000 still fails the 2500 floor.
		/// </summary>
		private void TryMark(int disp, int dir, int ctrDif, int ctrGrad) {
			const int dGrad = 50 * 50;
			int ctrDifDel = ctrDif * ctrDif;
			ImageProcess.Edge edge = new ImageProcess.Edge(disp, dir);
			if (edge.absGradFlux > ctrGrad) { edge.MarkPrimary(); MarkCoEdgelFlags(edge, true); }
			else {
				int gradDownFlatDif = edge.gradDownFlatDifSqr;
				if (gradDownFlatDif > dGrad && gradDownFlatDif > ctrDifDel) { edge.MarkPrimary(); MarkCoEdgelFlags(edge, true); }
				else { edge.MarkDone(); }
			}
		}

		/// <summary>
		/// Builds a ridge through ridgeNode from its E, S, W and N ridge flags in that order. While
		/// the ridge has no ridgels, a set flag traces forward and sets endNode; once ridgels
		/// exist, the next set flag traces backward, sets beginNode and returns. A negative end
		/// node returns the ridge at once, so no backward trace runs.
		/// </summary>
		public unsafe ImageProcess.Ridge GetRidge(int ridgeNode) {
			ImageProcess.Ridge ridge = new ImageProcess.Ridge();
			int flag = pFlag[ridgeNode];
			//Fill ridge in backward and forward directions:
			if ((flag & fRidgeE) != 0) { ridge.endNode = (int)(ForwardRidgeList(ridge, ridgeNode, 0)); if (ridge.endNode < 0) { return ridge; } }
			if ((flag & fRidgeS) != 0) {
				if (ridge.ridgels.Count == 0) { ridge.endNode = (int)(ForwardRidgeList(ridge, ridgeNode, 1)); if (ridge.endNode < 0) { return ridge; } }
				else { ridge.beginNode = (int)(BackwardRidgeList(ridge, ridgeNode, 1)); return ridge; }
			}
			if ((flag & fRidgeW) != 0) {
				if (ridge.ridgels.Count == 0) { ridge.endNode = (int)(ForwardRidgeList(ridge, ridgeNode, 2)); if (ridge.endNode < 0) { return ridge; } }
				else { ridge.beginNode = (int)(BackwardRidgeList(ridge, ridgeNode, 2)); return ridge; }
			}
			if ((flag & fRidgeN) != 0) {
				if (ridge.ridgels.Count == 0) { ridge.endNode = (int)(ForwardRidgeList(ridge, ridgeNode, 3)); }
				else { ridge.beginNode = (int)(BackwardRidgeList(ridge, ridgeNode, 3)); }
			}
			return ridge;
		}

		public unsafe int NextRidgel(int ridgel) {
			// The low 24 bits hold the pixel displacement and the bits above them hold the
			// direction 0 to 3. Example: 0x01000064 is pixel 100 heading in direction 1.
			int pixelDisp = ridgel & 0xFFFFFF;
			int direction = ridgel >> 24;
			// The mask drops the ridge flag pointing back, (direction + 2) & 3, so the walk cannot
			// turn around.
			int mask = (mRidge) & ~(fRidge[(direction + 2) & 3]);
			pixelDisp += dir4Inc[direction];

			// Only an exact single remaining flag continues the ridge: 256, 512 and 1024 give
			// directions 0, 1 and 2, and 2048 combines the pixel with mEdgelW. No flag, or several
			// flags, gives 0.
			switch (pFlag[pixelDisp] & mask) {
				case 256:
					return (int)(pixelDisp | (0 << 24));
				case 512:
					return (int)(pixelDisp | (1 << 24));
				case 1024:
					return (int)(pixelDisp | (2 << 24));
				case 2048:
					return (int)(pixelDisp | mEdgelW);
			}
			return 0;
		}
	}
}
