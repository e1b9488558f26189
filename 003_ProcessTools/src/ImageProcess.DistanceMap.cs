/*
 * Builds a per-pixel vector distance map for blobs, working through the shared buffers pAux, pFlag
 * and pDist. GetVertexNodeList reduces each closed contour of node indices to a polygon.
 * SetDistanceHullFlags draws that polygon's edges into pAux, packing into each pixel fHull or a
 * marker bit, a direction code, the step along the edge and the edge length, plus fEnter and
 * fLeave marks that bound spans along the rows. BuildBlobDistanceMap reads those pAux values, so
 * it runs after SetDistanceHullFlags on the same pixel runs. It sweeps the runs forward and then
 * backward, taking each border vector from BorderVector or from a neighbour's pDist entry and
 * keeping the shortest.
 */
namespace ProcessTools {
	using System;
	using System.Drawing;
	using System.Collections.Generic;
	public unsafe partial class ImageProcess {
		/// <summary>
		/// Simplifies a closed contour of node indices (each y*width + x) to a smaller closed
		/// polygon in four passes, each wrapping around at both ends. Pass one drops nodes by the
		/// sign of the turn, pass two keeps dropped-turn vertices next to matching turns, pass
		/// three removes straight axis runs and fixes sharp reversals, and pass four removes
		/// one-step notches. Removals use k-- so the element that slides into slot k is examined
		/// next.
		/// </summary>
		public List<int> GetVertexNodeList(List<int> nodeContour) {
			var vertices = new List<int>();
			// Set when a node is skipped, so the next node is kept whatever its turn; two
			// neighbouring nodes are never both dropped in this pass.
			bool delay = false;
			for (int k = 0; k < nodeContour.Count; k++) {
				// Neighbours wrap: for k = 0 the previous node is the last one, and for the last k
				// the next node is node 0.
				int k0 = k > 0 ? nodeContour[k - 1] : nodeContour[nodeContour.Count - 1];
				int k1 = nodeContour[k];
				int k2 = k < nodeContour.Count - 1 ? nodeContour[k + 1] : nodeContour[0];
				// Index to column and row: with width 10, index 23 gives (3, 2).
				var p0 = new Point(k0 % width, k0 / width);
				var p1 = new Point(k1 % width, k1 / width);
				var p2 = new Point(k2 % width, k2 / width);
				var v0 = p1.Sub(p0);
				var v1 = p2.Sub(p1);
				// A node is kept when CrossProd of its incoming and outgoing edge is zero or
				// positive, or when the node before it was dropped.
				if (delay || v0.CrossProd(v1) >= 0) {
					vertices.Add(k1);
					delay = false;
				} else {
					delay = true;
				}
			}
			// Second pass: a vertex whose turn is zero or negative is kept; one with a positive
			// turn survives only if the vertex before or after it also turns positive.
			var retVertices = new List<int>();
			for (int k = 0; k < vertices.Count; k++) {
				// Wrapped neighbours two and one back and one and two ahead; with 5 vertices and k
				// = 0 they are 3, 4, 1 and 2.
				int k_m = k - 2;
				if (k_m < 0) {
					k_m += vertices.Count;
				}
				int k0 = k - 1;
				if (k0 < 0) {
					k0 += vertices.Count;
				}
				int k1 = k + 1;
				if (k1 >= vertices.Count) {
					k1 -= vertices.Count;
				}
				int k_p = k + 2;
				if (k_p >= vertices.Count) {
					k_p -= vertices.Count;
				}
				var p0 = new Point(vertices[k0] % width, vertices[k0] / width);
				var p1 = new Point(vertices[k] % width, vertices[k] / width);
				var p2 = new Point(vertices[k1] % width, vertices[k1] / width);
				var v0 = p1.Sub(p0);
				var v1 = p2.Sub(p1);
				if (v0.CrossProd(v1) <= 0) {
					retVertices.Add(vertices[k]);
				} else {
					var p_m = new Point(vertices[k_m] % width, vertices[k_m] / width);
					// Turn at the previous vertex, from the edge p_m to p0 into v0.
					if (p0.Sub(p_m).CrossProd(v0) > 0) {
						retVertices.Add(vertices[k]);
					} else {
						// Turn at the next vertex, from v1 into the edge p2 to p_p.
						var p_p = new Point(vertices[k_p] % width, vertices[k_p] / width).Sub(p2);
						if (v1.CrossProd(p_p) > 0) {
							retVertices.Add(vertices[k]);
						}
					}
				}
			}
			// Third pass edits retVertices in place, so later vertices see earlier removals and
			// shifts.
			for (int k = 0; k < retVertices.Count; k++) {
				int k0 = k > 0 ? retVertices[k - 1] : retVertices[retVertices.Count - 1];
				int k1 = retVertices[k];
				int k2 = k < retVertices.Count - 1 ? retVertices[k + 1] : retVertices[0];
				var p0 = new Point(k0 % width, k0 / width);
				var p1 = new Point(k1 % width, k1 / width);
				var p2 = new Point(k2 % width, k2 / width);
				var v0 = p1.Sub(p0);
				var v1 = p2.Sub(p1);
				// Both edges vertical or both horizontal: the vertex lies inside a straight axis
				// run and is removed.
				if (v0.X == 0 && v1.X == 0 || v0.Y == 0 && v1.Y == 0) {
					retVertices.RemoveAt(k--);
				} else if (v0.DotProd(v1) < 0) {
					int r0 = v0.ModuleSqr();
					int r1 = v1.ModuleSqr();
					// ModuleSqr of at most 2 allows only steps such as (1,0) or (1,1); if both
					// edges are this short the spike is dropped and continue skips the shift.
					if (r0 <= 2 && r1 <= 2) {
						retVertices.RemoveAt(k--);
						continue;
					} else if (r0 > r1) {
						retVertices[k] -= dir4Inc[Dir4(v0)];
					} else {
						retVertices[k] += dir4Inc[Dir4(v1)];
					}
				}
			}
			// Fourth pass removes a vertex with a negative turn whose neighbours both turn zero or
			// positive, when one edge lies on an axis and the other moves exactly one unit across
			// it, e.g. v0 = (0, 4) and v1 = (1, 3).
			for (int k = 0; k < retVertices.Count; k++) {
				int k0 = k > 0 ? retVertices[k - 1] : retVertices[retVertices.Count - 1];
				int k1 = retVertices[k];
				int k2 = k < retVertices.Count - 1 ? retVertices[k + 1] : retVertices[0];
				var p0 = new Point(k0 % width, k0 / width);
				var p1 = new Point(k1 % width, k1 / width);
				var p2 = new Point(k2 % width, k2 / width);
				var v0 = p1.Sub(p0);
				var v1 = p2.Sub(p1);
				if (v0.CrossProd(v1) < 0) {
					int k_m = k - 2;
					if (k_m < 0) {
						k_m += retVertices.Count;
					}
					var p_m = new Point(retVertices[k_m] % width, retVertices[k_m] / width);
					if (p0.Sub(p_m).CrossProd(v0) >= 0) {
						int k_p = k + 2;
						if (k_p >= retVertices.Count) {
							k_p -= retVertices.Count;
						}
						var p_p = new Point(retVertices[k_p] % width, retVertices[k_p] / width).Sub(p2);
						if (v1.CrossProd(p_p) >= 0) {
							if ((v0.X == 0 && Math.Abs(v1.X) == 1) || (v0.Y == 0 && Math.Abs(v1.Y) == 1) ||
								(v1.X == 0 && Math.Abs(v0.X) == 1) || (v1.Y == 0 && Math.Abs(v0.Y) == 1)) {
								retVertices.RemoveAt(k--);
							}
						}
					}
				}
			}
			return retVertices;
		}
		#region Hull flags.
		/// <summary>
		/// Draws the simplified contours of every blob not larger than maxBlobSize into pAux, one
		/// encoded value per pixel along each polygon edge, and flags each vertex with fContVtx in
		/// pFlag. A pixel already holding fHull is treated as a conflict, which each case resolves
		/// in its own way. With hole set, only the first contour of each blob that has at least
		/// three vertices is drawn.
		/// </summary>
		public void SetDistanceHullFlags(int[] pxlRun, Layer layer, float maxBlobSize, bool hole) {
			ip.InitBlobFlags(pxlRun);
			ip.InitAuxMap();
			ip.curLayer = layer;
			// Squared limit, matched against ModuleSqr so no root is taken: maxBlobSize 10 gives
			// 100.
			float maxSqrSize = maxBlobSize * maxBlobSize;
			foreach (var blob in layer.blobList) {
				// Written as !(a > b), so a blob exactly at the limit is processed and only larger
				// ones are skipped.
				if (!(blob.blobSize.ModuleSqr() > maxSqrSize)) {
					foreach (var nodeContour in blob.nodeContourList) {
						var vertices = GetVertexNodeList(nodeContour);
						// The vertex list is stored for every contour, including ones too short to
						// draw.
						blob.vtxContourList.Add(vertices);
						if (vertices.Count >= 3) {
							// Edges run from the previous vertex k0 to nc, starting with the
							// closing edge from the last vertex to the first.
							int k0 = vertices[vertices.Count - 1];
							Point p0 = new Point(k0 % width, k0 / width);
							foreach (var nc in vertices) {
								*(pFlag + nc) |= fContVtx;  // Flag vertex.
								Point p1 = new Point(nc % width, nc / width);
								Point rs = p1.Sub(p0);
								// Arg8Ex gives the code 0 to 15 that picks the case; most cases
								// pack it into bits 24 and up, where BorderVector reads it back as
								// oct.
								int dir = Arg8Ex(rs);

								// j walks pixel indices, endX is the number of pixels to write
								// (the edge's extent along the stepping axis, as a positive count)
								// and wi counts steps from 0.
								int j, endX, wi;
								switch (dir) {
									#region Case 0 - 15
									// Codes 0, 4, 8 and 12 store marker bit 28 and one direction
									// bit (1, 2, 4 or 8 shifted by 24) instead of a step index. A
									// pixel already holding fHull from an unmarked edge loses
									// fHull, fLeave and fEnter; otherwise the bits are ORed in, so
									// a pixel crossed by two marked edges keeps both direction
									// bits.
									case 0:
									for (j = k0 + nodeToPxlSE, endX = rs.X, wi = 0; wi < endX; j += incE, wi++) {
										if ((pAux[j] & fHull) != 0 && (pAux[j] & (1 << 28)) == 0) { // Found conflicting val at x.
											pAux[j] &= ~(fHull | fLeave | fEnter);
										} else {
											pAux[j] |= fHull | (1 << 28) | (1 << 24);
										}
									}
									break;
									case 1:
									// The other codes pack fHull, dir << 24, the step wi << sK and
									// the length endX, which BorderVector splits back with mOct,
									// mK and mN; e.g. dir 1, wi 2, endX 5 stores step 2 of 5.
									for (j = k0 + nodeToPxlSE, endX = rs.X, wi = 0; wi < endX; j += incE, wi++) {
										if ((pAux[j] & fHull) != 0) { // Found conflicting val at x.
											pAux[j] &= ~(fHull | fLeave | fEnter);
										}
										pAux[j] = fHull | (dir << 24) | (wi << sK) | endX;
									}
									*(pAuxW + j) |= fLeave;
									break;
									case 2:
									case 3:
									// Every pixel written by codes 2 to 5 carries fLeave, which
									// ends a hull span at the next pixel of the row scan in
									// BuildBlobDistanceMap.
									for (j = k0 + nodeToPxlSE, endX = rs.Y, wi = 0; wi < endX; j += incS, wi++) {
										if ((pAux[j] & fHull) != 0) { // Found conflicting val at x.
											pAux[j] &= ~(fHull | fLeave | fEnter);
										}
										pAux[j] = fHull | fLeave | (dir << 24) | (wi << sK) | endX;
									}
									break;
									case 4:
									for (j = k0 + nodeToPxlSW, endX = rs.Y, wi = 0; wi < endX; j += incS, wi++) {
										if ((pAux[j] & fHull) != 0 && (pAux[j] & (1 << 28)) == 0) { // Found conflicting val at x.
											pAux[j] &= ~(fHull | fLeave | fEnter);
										} else {
											pAux[j] |= fHull | fLeave | (1 << 28) | (2 << 24);
										}
									}
									break;
									case 5:
									for (j = k0 + nodeToPxlSW, endX = rs.Y, wi = 0; wi < endX; j += incS, wi++) {
										if ((pAux[j] & fHull) != 0) { // Found conflicting val at x.
											pAux[j] &= ~(fHull | fLeave | fEnter);
										}
										pAux[j] = fHull | fLeave | (dir << 24) | (wi << sK) | endX;
									}
									break;
									case 6:
									case 7:
									// The count is -rs.X, so the loop only runs for a negative X
									// extent; fLeave marks just the first pixel.
									endX = -rs.X;
									*(pAux + k0 + nodeToPxlSW) |= fLeave;
									for (j = k0 + nodeToPxlSW, wi = 0; wi < endX; j += incW, wi++) {
										if ((pAux[j] & fHull) != 0) { // Found conflicting val at x.
											pAux[j] &= ~(fHull | fLeave | fEnter);
										}
										pAux[j] |= fHull | (dir << 24) | (wi << sK) | endX;
									}
									break;
									case 8:
									for (j = k0 + nodeToPxlNW, endX = -rs.X, wi = 0; wi < endX; j += incW, wi++) {
										if ((pAux[j] & fHull) != 0 && (pAux[j] & (1 << 28)) == 0) { // Found conflicting val at x.
											pAux[j] &= ~(fHull | fLeave | fEnter);
										} else {
											pAux[j] |= fHull | (1 << 28) | (4 << 24);
										}
									}
									break;
									case 9:
									for (j = k0 + nodeToPxlNW, endX = -rs.X, wi = 0; wi < endX; j += incW, wi++) {
										if ((pAux[j] & fHull) != 0) { // Found conflicting val at x.
											pAux[j] &= ~(fHull | fLeave | fEnter);
										}
										pAux[j] = fHull | (dir << 24) | (wi << sK) | endX;
									}
									*(pAuxE + j) |= fEnter;
									break;
									case 10:
									case 11:
									for (j = k0 + nodeToPxlNW, endX = -rs.Y, wi = 0; wi < endX; j += incN, wi++) {
										if ((pAux[j] & fHull) != 0) { // Found conflicting val at x.
											pAux[j] &= ~(fHull | fLeave | fEnter);
										}
										// These codes write 0xA0 << 24 with dir instead of fHull,
										// and set neither fLeave nor fEnter.
										pAux[j] = (0xA0 << 24) | (dir << 24) | (wi << sK) | endX;
									}
									break;
									case 12:
									for (j = k0 + nodeToPxlNE, endX = -rs.Y, wi = 0; wi < endX; j += incN, wi++) {
										if ((pAux[j] & fHull) != 0 && (pAux[j] & (1 << 28)) == 0) { // Found conflicting val at x.
											pAux[j] &= ~(fHull | fLeave | fEnter);
										} else {
											// Each pixel of a code-12 edge gets fEnter, which
											// raises the hull count in the row scan.
											pAux[j] |= fHull | fEnter | (1 << 28) | (8 << 24);
										}
									}
									break;
									case 13:
									for (j = k0 + nodeToPxlNE, endX = -rs.Y, wi = 0; wi < endX; j += incN, wi++) {
										if ((pAux[j] & fHull) != 0) { // Found conflicting val at x.
											// From here on a conflicting pixel is only cleared,
											// not rewritten.
											pAux[j] &= ~(fHull | fLeave | fEnter);
										} else {
											pAux[j] = (0xA0 << 24) | (dir << 24) | (wi << sK) | endX;
										}
									}
									break;
									case 14:
									case 15:
									endX = rs.X;
									*(pAux + k0 + nodeToPxlNE) |= fEnter;
									for (j = k0 + nodeToPxlNE, wi = 0; wi < endX; j += incE, wi++) {
										if ((pAux[j] & fHull) != 0) { // Found conflicting val at x.
											pAux[j] &= ~(fHull | fLeave | fEnter);
										} else {
											pAux[j] |= fHull | (dir << 24) | (wi << sK) | endX;
										}
									}
									break;
									#endregion
								}
								// The current vertex becomes the start of the next edge.
								k0 = nc;
								p0 = p1;
							}
							// With hole set the loop over contours stops after the first contour
							// that had at least three vertices.
							if (hole) {
								break;
							}
						}
					}
				}
			}
		}
		#region BorderVector
		/// <summary>
		/// Turns a packed pAux value read from a neighbour into a border vector for the current
		/// pixel, where dir names that neighbour as BuildBlobDistanceMap passes it (0 E, 1 SE, 2 S,
		/// 3 SW, 4 W, 5 NW, 6 N, 7 NE). The caller uses the result as is, while for pDist
		/// neighbours it adds the step itself. Unknown codes, or a dir outside 0 to 7, throw
		/// testEx.
		/// </summary>
		public Point BorderVector(int val, int dir) {
			// Marked values from codes 0, 4, 8 and 12: the first direction bit found, in order 1,
			// 2, 4, 8, picks a fixed table, and step and length are not used.
			if ((val & (1 << 28)) != 0) {
				if ((val & (1 << 24)) != 0) {
					switch (dir) { 
						case 0:
						return new Point(-sGradDir, sGradDir);
						case 1:
						return new Point(-sGradDir, -sGradDir);
						case 2:
						return new Point(0, -sGradDir);
						case 3:
						return new Point(sGradDir, -sGradDir);
						case 4:
						return new Point(sGradDir, sGradDir);
						case 5:
						return new Point(sGradDir, sGradDir + 32);
						case 6:
						return new Point(0, sGradDir + 32);
						case 7:
						return new Point(-sGradDir, sGradDir + 32);
					}
				}
				if ((val & (2 << 24)) != 0) {
					switch (dir) { 
						case 0:
						return new Point(-sGradDir - 32, 0);
						case 1:
						return new Point(-sGradDir - 32, -sGradDir);
						case 2:
						return new Point(-sGradDir, -sGradDir);
						case 3:
						return new Point(sGradDir, -sGradDir);
						case 4:
						return new Point(sGradDir, 0);
						case 5:
						return new Point(sGradDir, sGradDir);
						case 6:
						return new Point(-sGradDir, sGradDir);
						case 7:
						return new Point(-sGradDir - 32, sGradDir);
					}
				}

				if ((val & (4 << 24)) != 0) {
					switch (dir) { 
						case 0:
						return new Point(-sGradDir, -sGradDir);
						case 1:
						return new Point(-sGradDir, -sGradDir - 32);
						case 2:
						return new Point(0, -sGradDir - 32);
						case 3:
						return new Point(sGradDir, -sGradDir - 32);
						case 4:
						return new Point(sGradDir, -sGradDir);
						case 5:
						return new Point(sGradDir, sGradDir);
						case 6:
						return new Point(0, sGradDir);
						case 7:
						return new Point(-sGradDir, sGradDir);
					}
				}

				if ((val & (8 << 24)) != 0) {
					switch (dir) {
						case 0:
						return new Point(-sGradDir, 0);
						case 1:
						return new Point(-sGradDir, -sGradDir);
						case 2:
						return new Point(sGradDir, -sGradDir);
						case 3:
						return new Point(sGradDir + 32, -sGradDir);
						case 4:
						return new Point(sGradDir + 32, 0);
						case 5:
						return new Point(sGradDir + 32, sGradDir);
						case 6:
						return new Point(sGradDir, sGradDir);
						case 7:
						return new Point(-sGradDir, sGradDir);
					}
				}
				// Reached when a marked value matches no direction bit or dir is outside 0 to 7.
				throw testEx;
			}
			// Fields as packed by SetDistanceHullFlags: code, step k along the edge and edge
			// length N.
			int oct = (val & mOct) >> 24;
			int k = (val & mK) >> sK;
			int N = val & mN;
			// Half of N, added before dividing so the quotients round to nearest; N is at least 1
			// on written pixels because the drawing loop only writes while wi < endX.
			int h = N >> 1;
			int dx = 0;
			int dx0 = dx,
			dx1 = dx,
			dx2 = dx;
			// Odd codes: dx2, dx1 and dx0 give the edge offset, scaled to 32, at the start, middle
			// and end of step k.
			if ((oct & 1) != 0) {
				if ((oct & 2) == 0) {
					// With bit 1 clear the offset counts down from N: N = 4, k = 1 gives dx2 = (96
					// + 2) / 4 = 24, dx1 = (96 + 64 + 4) / 8 = 20 and dx0 = (64 + 2) / 4 = 16.
					dx2 = ((((N - k) << 5) + h) / N);
					dx1 = ((((N - k) << 5) + ((N - k - 1) << 5) + N) / (N << 1));
					dx0 = ((((N - k - 1) << 5) + h) / N);
				} else {
					// With bit 1 set it counts up: N = 4, k = 1 gives dx2 = (32 + 2) / 4 = 8, dx1
					// = (32 + 64 + 4) / 8 = 12 and dx0 = (64 + 2) / 4 = 16.
					dx2 = ((k << 5) + h) / N;
					dx1 = ((k << 5) + ((k + 1) << 5) + N) / (N << 1);
					dx0 = (((k + 1) << 5) + h) / N;
				}
			}
			// Odd codes shift their tables by dx0, dx1 or dx2; even codes 2, 6, 10 and 14 return
			// fixed vectors.
			switch (oct) {
				#region 1.
				case 1:
				switch (dir) {
					case 0:
					return new Point(-sGradDir, dx2 - sGradDir);
					case 1:
					return new Point(-sGradDir, dx2 - sGradDir - 32);
					case 2:
					return new Point(0, dx1 - sGradDir - 32);
					case 3:
					return new Point(sGradDir, dx0 - sGradDir - 32);
					case 4:
					return new Point(sGradDir, dx0 - sGradDir);
					case 5:
					return new Point(sGradDir, dx0 + sGradDir);
					case 6:
					return new Point(0, dx1 + sGradDir);
					case 7:
					return new Point(-sGradDir, dx2 + sGradDir);
					default:
					throw testEx;
				}

				#endregion
				#region 2.
				// Fixed table for code 2; k and N are ignored.
				case 2:
				switch (dir) { // dir ortho oct
					case 4:
					return new Point(sGradDir, -sGradDir); // 5 3 -[4]
					case 5:
					return new Point(sGradDir, sGradDir); // 5 -[4] 2
					case 6:
					return new Point(-sGradDir, sGradDir); // 6 -[7] 2
					case 7:
					return new Point(-32, 32); // 7 1 -[6]
					case 0:
					return new Point(-sGradDir, sGradDir); // 0 -[1] 4
					case 1:
					return new Point(-sGradDir, -sGradDir); // 1 -[0] 4
					case 2:
					return new Point(sGradDir, -sGradDir); // 2 -[3] 4
					case 3:
					return new Point(32, -32); // 3 5 -[2]
					default:
					throw testEx;
				}

				#endregion
				#region 3.
				// Codes 3 and 5 share one table, as do 7 and 9, 11 and 13, and 1 and 15.
				case 3:
				switch (dir) {
					case 0:
					return new Point(-dx1 - sGradDir, 0);
					case 1:
					return new Point(-dx2 - sGradDir, -sGradDir);
					case 2:
					return new Point(-dx2 + sGradDir, -sGradDir);
					case 3:
					return new Point(-dx2 + sGradDir + 32, -sGradDir);
					case 4:
					return new Point(-dx1 + sGradDir + 32, 0);
					case 5:
					return new Point(-dx0 + sGradDir + 32, sGradDir);
					case 6:
					return new Point(-dx0 + sGradDir, sGradDir);
					case 7:
					return new Point(-dx0 - sGradDir, sGradDir);
					default:
					throw testEx;
				}

				#endregion
				#region 5.
				case 5:
				switch (dir) {
					case 0:
					return new Point(-dx1 - sGradDir, 0);
					case 1:
					return new Point(-dx2 - sGradDir, -sGradDir);
					case 2:
					return new Point(-dx2 + sGradDir, -sGradDir);
					case 3:
					return new Point(-dx2 + sGradDir + 32, -sGradDir);
					case 4:
					return new Point(-dx1 + sGradDir + 32, 0);
					case 5:
					return new Point(-dx0 + sGradDir + 32, sGradDir);
					case 6:
					return new Point(-dx0 + sGradDir, sGradDir);
					case 7:
					return new Point(-dx0 - sGradDir, sGradDir);
					default:
					throw testEx;
				}

				#endregion
				#region 6.
				case 6:
				switch (dir) { // dir ortho oct
					case 0:
					return new Point(-sGradDir, -sGradDir); // 0 -[1] 6
					case 1:
					return new Point(-32, -32); // 1 -[0] 6
					case 2:
					return new Point(-sGradDir, -sGradDir); // 2 -[3] 6
					case 3:
					return new Point(sGradDir, -sGradDir); // 3 5 -[2]
					case 4:
					return new Point(sGradDir, sGradDir); // 4 -[5] 6
					case 5:
					return new Point(32, 32); // 5 -[4] 6
					case 6:
					return new Point(sGradDir, sGradDir); // 6 7 -[4]
					case 7:
					return new Point(-sGradDir, sGradDir); // 7 1 -[6]
					default:
					throw testEx;
				}

				#endregion
				#region 7.
				case 7:
				switch (dir) { // dir ortho oct
					case 0:
					return new Point(-sGradDir, -dx0 + sGradDir); // 0 -[1] 7
					case 1:
					return new Point(-sGradDir, -dx0 - sGradDir); // 1 -[0] 7
					case 2:
					return new Point(0, -dx1 - sGradDir); // 2 -[3] 7
					case 3:
					return new Point(sGradDir, -dx2 - sGradDir); // 3 5 -[2]
					case 4:
					return new Point(sGradDir, -dx2 + sGradDir); // 4 -[5] 7 
					case 5:
					return new Point(sGradDir, -dx2 + sGradDir + 32); // 5 -[4] 7
					case 6:
					return new Point(0, -dx1 + sGradDir + 32); // 6 7 -[4]
					case 7:
					return new Point(-sGradDir, -dx0 + sGradDir + 32); // 7 1 -[6]
					default:
					throw testEx;
				}

				#endregion
				#region 9.
				case 9:
				switch (dir) { // dir ortho oct
					case 0:
					return new Point(-sGradDir, -dx0 + sGradDir); // 0 -[1] 7
					case 1:
					return new Point(-sGradDir, -dx0 - sGradDir); // 1 -[0] 7
					case 2:
					return new Point(0, -dx1 - sGradDir); // 2 -[3] 7
					case 3:
					return new Point(sGradDir, -dx2 - sGradDir); // 3 5 -[2]
					case 4:
					return new Point(sGradDir, -dx2 + sGradDir); // 4 -[5] 7 
					case 5:
					return new Point(sGradDir, -dx2 + sGradDir + 32); // 5 -[4] 7
					case 6:
					return new Point(0, -dx1 + sGradDir + 32); // 6 7 -[4]
					case 7:
					return new Point(-sGradDir, -dx0 + sGradDir + 32); // 7 1 -[6]
					default:
					throw testEx;
				}

				#endregion
				#region 10.
				case 10:
				switch (dir) { // dir ortho oct
					case 0:
					return new Point(-sGradDir, sGradDir); // 0 -[1] 10
					case 1:
					return new Point(-sGradDir, -sGradDir); // 1 -[0] 10
					case 2:
					return new Point(sGradDir, -sGradDir); // 2 -[3] 10
					case 3:
					return new Point(32, -32); // 3 5 -[2]
					case 4:
					return new Point(sGradDir, -sGradDir); // 4 -[5] 10 
					case 5:
					return new Point(sGradDir, sGradDir); // 5 -[4] 10
					case 6:
					return new Point(-sGradDir, sGradDir); // 6 7 -[4]
					case 7:
					return new Point(-32, 32); // 7 1 -[6]
					default:
					throw testEx;
				}

				#endregion
				#region 11.
				case 11:
				switch (dir) {
					case 0:
					return new Point(dx1 - sGradDir - 32, 0);
					case 1:
					return new Point(dx0 - sGradDir - 32, -sGradDir);
					case 2:
					return new Point(dx0 - sGradDir, -sGradDir);
					case 3:
					return new Point(dx0 - sGradDir + 32, -sGradDir);
					case 4:
					return new Point(dx1 - sGradDir + 32, 0);
					case 5:
					return new Point(dx2 - sGradDir + 32, sGradDir);
					case 6:
					return new Point(dx2 - sGradDir, sGradDir);
					case 7:
					return new Point(dx2 - sGradDir - 32, sGradDir);
					default:
					throw testEx;
				}

				#endregion
				#region 13.
				case 13:
				switch (dir) {
					case 0:
					return new Point(dx1 - sGradDir - 32, 0);
					case 1:
					return new Point(dx0 - sGradDir - 32, -sGradDir);
					case 2:
					return new Point(dx0 - sGradDir, -sGradDir);
					case 3:
					return new Point(dx0 - sGradDir + 32, -sGradDir);
					case 4:
					return new Point(dx1 - sGradDir + 32, 0);
					case 5:
					return new Point(dx2 - sGradDir + 32, sGradDir);
					case 6:
					return new Point(dx2 - sGradDir, sGradDir);
					case 7:
					return new Point(dx2 - sGradDir - 32, sGradDir);
					default:
					throw testEx;
				}

				#endregion
				#region 14.
				case 14:
				switch (dir) { // dir ortho oct
					case 0:
					return new Point(-sGradDir, -sGradDir); // 0 -[1] 14
					case 1:
					return new Point(-32, -32); // 1 -[0] 14
					case 2:
					return new Point(-sGradDir, -sGradDir); // 2 -[3] 14
					case 3:
					return new Point(sGradDir, -sGradDir); // 3 5 -[2]
					case 4:
					return new Point(sGradDir, sGradDir); // 4 -[5] 14 
					case 5:
					return new Point(32, 32); // 5 -[4] 14
					case 6:
					return new Point(sGradDir, sGradDir); // 6 7 -[4]
					case 7:
					return new Point(-sGradDir, sGradDir); // 7 1 -[6]
					default:
					throw testEx;
				}

				#endregion
				#region 15.
				case 15:
				switch (dir) {
					case 0:
					return new Point(-sGradDir, dx2 - sGradDir);
					case 1:
					return new Point(-sGradDir, dx2 - sGradDir - 32);
					case 2:
					return new Point(0, dx1 - sGradDir - 32);
					case 3:
					return new Point(sGradDir, dx0 - sGradDir - 32);
					case 4:
					return new Point(sGradDir, dx0 - sGradDir);
					case 5:
					return new Point(sGradDir, dx0 + sGradDir);
					case 6:
					return new Point(0, dx1 + sGradDir);
					case 7:
					return new Point(-sGradDir, dx2 + sGradDir);
					default:
					throw testEx;
				}

				#endregion
				// Any other code throws testEx.
				default: 
				throw testEx;
			}
		}
		#endregion
		#region BuildBlobDistanceMap
		/// <summary>
		/// Fills pDist inside the hull spans with a vector to the nearest border: forward over the
		/// runs using the NW, N, NE and W neighbours, then backward using SE, S, SW, the pixel west
		/// of SW, and E. A packed 0 means no vector, so a pixel whose vector is (0, 0) counts as
		/// unset.
		/// </summary>
		public void BuildBlobDistanceMap(int[] pxlRun) {
			ip.InitDistanceMap();
			int dx = 0,
			dy = 0,
			cx = 0,
			cy = 0,
			dis = 0,
			dis0,
			dist = 0;
			var p = new Point(0, 0);
			// Nesting count of hull spans along the scan: fEnter raises it on its own pixel,
			// fLeave lowers it on the following pixel. It and lastHull carry over from one run to
			// the next.
			int cntHull = 0;
			bool lastHull = false;
			for (int i = 0; i < pxlRun.Length; i++) {
				// pxlRun holds start and end-exclusive pixel index pairs; i advances twice per
				// run, so the array length must be even.
				for (int k = pxlRun[i++], last = pxlRun[i]; k < last; k++) {
					// The drop for the previous pixel's fLeave is applied here, one pixel late, so
					// the fLeave pixel itself still counts as inside.
					if (lastHull) {
						--cntHull;
					}
					lastHull = (pAux[k] & fLeave) != 0;
					if ((pAux[k] & fEnter) != 0) {
						++cntHull;
					}
					// Pixels outside every span are not written in this pass.
					if (cntHull != 0) {
						// Inside two or more spans the pixel's hull value is cleared, so it is
						// handled as an interior pixel.
						if (cntHull > 1) {
							pAux[k] = 0;
						}

						// A hull pixel takes its vector from HullPixelDistanceVector; Point.Empty
						// leaves pDist[k] untouched.
						if (((dist = pAux[k]) & fHull) != 0) {
							var v = HullPixelDistanceVector(dist);
							if (v == Point.Empty) {
								continue;
							}
							dx = v.X;
							dy = v.Y;
						} else {
							// Sentinel so that the first candidate found always wins.
							dis0 = int.MaxValue;

							// Each neighbour gives one candidate: its hull value decoded by
							// BorderVector if pAux is set, otherwise its stored pDist vector plus
							// the step to this pixel, here one 2*sGradDir step in both x and y.
							// The shortest squared length wins.
							if ((dist = pAuxNW[k]) != 0) {
								p = BorderVector(dist, 5);
								dx = p.X;
								dy = p.Y;
							} else if ((dist = pDistNW[k]) != 0) {
								// (short) takes the sign-extended low 16 bits as x; the arithmetic
								// shift by sGradDir recovers y.
								dx = (short)dist + 2 * sGradDir;
								dy = (dist >> sGradDir) + 2 * sGradDir;
							}
							
							// dist is 0 when neither map had a value, and the candidate is
							// skipped.
							if (dist != 0) {
								dis0 = dx * dx + dy * dy;
							}

							if ((dist = pAuxN[k]) != 0) {
								p = BorderVector(dist, 6);
								cx = p.X;
								cy = p.Y;
							} else if ((dist = pDistN[k]) != 0) {
								// The north neighbour shares the column, so x gets no step.
								cx = (short)(dist = pDistN[k]);
								cy = (dist >> sGradDir) + 2 * sGradDir;
							}

							if (dist != 0) {
								if ((dis = cx * cx + cy * cy) < dis0) {
									dx = cx;
									dy = cy;
									dis0 = dis;
								}
							}

							if ((dist = pAuxNE[k]) != 0) {
								p = BorderVector(dist, 7);
								cx = p.X;
								cy = p.Y;
							} else if ((dist = pDistNE[k]) != 0) {
								// North-east lies one step east, so x loses a step.
								cx = (short)(dist = pDistNE[k]) - 2 * sGradDir;
								cy = (dist >> sGradDir) + 2 * sGradDir;
							}

							if (dist != 0) {
								if ((dis = cx * cx + cy * cy) < dis0) {
									dx = cx;
									dy = cy;
									dis0 = dis;
								}
							}

							if ((dist = pAuxW[k]) != 0) {
								p = BorderVector(dist, 4);
								cx = p.X;
								cy = p.Y;
							} else if ((dist = pDistW[k]) != 0) {
								cx = (short)dist + 2 * sGradDir;
								cy = dist >> sGradDir;
							}

							if (dist != 0) {
								if ((dis = cx * cx + cy * cy) < dis0) {
									dx = cx;
									dy = cy;
									dis0 = dis;
								}
							}
						}
						// x is masked to 16 bits and y shifted above it, the layout the reads
						// above undo.
						pDist[k] = (dx & 0xFFFF) | dy << sGradDir;
					}
				}
			}
			// The backward pass walks runs and pixels in reverse, so the S, SE, SW and E
			// neighbours inside the runs have already been updated in this pass.
			for (int i = pxlRun.Length - 2; i >= 0; i -= 2) {
				for (int k = pxlRun[i + 1] - 1, last = pxlRun[i]; k >= last; --k) {
					dist = pDist[k];
					// Only pixels that got a nonzero vector in the forward pass are refined; their
					// current vector is the candidate to beat.
					if (dist != 0) {
						dx = (short)dist;
						dy = dist >> sGradDir;
						dis0 = dx * dx + dy * dy;
						if ((dist = pAuxSE[k]) != 0) {
							p = BorderVector(dist, 1);
							cx = p.X;
							cy = p.Y;
						} else if ((dist = pDistSE[k]) != 0) {
							// South-east lies one step east and one south, so both components lose
							// a step.
							cx = (short)dist - 2 * sGradDir;
							cy = (dist >> sGradDir) - 2 * sGradDir;
						}

						if (dist != 0) {
							if ((dis = cx * cx + cy * cy) < dis0) {
								dx = cx;
								dy = cy;
								dis0 = dis;
							}
						}

						if ((dist = pAuxS[k]) != 0) {
							p = BorderVector(dist, 2);
							cx = p.X;
							cy = p.Y;
						} else if ((dist = pDistS[k]) != 0) {
							cx = (short)dist;
							cy = (dist >> sGradDir) - 2 * sGradDir;
						}

						if (dist != 0) {
							if ((dis = cx * cx + cy * cy) < dis0) {
								dx = cx;
								dy = cy;
								dis0 = dis;
							}
						}

						if ((dist = pAuxSW[k]) != 0) {
							p = BorderVector(dist, 3);
							cx = p.X;
							cy = p.Y;
						} else if ((dist = pDistSW[k]) != 0) {
							cx = (short)dist + 2 * sGradDir;
							cy = (dist >> sGradDir) - 2 * sGradDir;
						}

						if (dist != 0) {
							if ((dis = cx * cx + cy * cy) < dis0) {
								dx = cx;
								dy = cy;
								dis0 = dis;
							}
						}

						// Extra candidate two columns west and one row south, read only when that
						// pixel has no pAux value; x gains two steps (4*sGradDir).
						if (pAuxSW[k + incW] == 0) {
							if ((dist = pDistSW[k + incW]) != 0) {
								cx = (short)dist + 4 * sGradDir;
								cy = (dist >> sGradDir) - 2 * sGradDir;
							}
						}

						if (dist != 0) {
							if ((dis = cx * cx + cy * cy) < dis0) {
								dx = cx;
								dy = cy;
								dis0 = dis;
							}
						}

						// East neighbour: x loses one step and y is unchanged.
						if ((dist = pAuxE[k]) != 0) {
							p = BorderVector(dist, 0);
							cx = p.X;
							cy = p.Y;
						} else if ((dist = pDistE[k]) != 0) {
							cx = (short)dist - 2 * sGradDir;
							cy = dist >> sGradDir;
						}

						if (dist != 0) {
							if ((dis = cx * cx + cy * cy) < dis0) {
								dx = cx;
								dy = cy;
								dis0 = dis;
							}
						}
						// Repacked with the same layout as the forward pass.
						pDist[k] = (dx & 0xFFFF) | dy << sGradDir;
					}
				}
			}
		}
		#endregion
		#endregion
	}
}
