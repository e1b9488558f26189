/*
 * Adds geometry on the distance map and blobs to ImageProcess: finding the blob that encloses a
 * point, flagging ridge edges between pixels whose stored contour vectors diverge, attaching those
 * ridges to blobs, and fitting circles to radius vectors or contour points. The pixel-run methods
 * walk pxlRun as start/end pairs, read packed vectors from pDist and its neighbour arrays, and
 * write bits into pFlag. CollectRidges acts only on pFlag ridge bits, so it finds ridges only
 * after SetBlobProfileFlags has written them. The circle fitters include integer and float forms
 * of the same two-point and three-point formulas, a least-squares fit and Taubin's fit. The last
 * methods sort regions into foreground and background histograms by relative contour size and then
 * cluster both.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ProcessTools
{
    public partial class ImageProcess
    {
        /// <summary>
        /// Collects every blob, across every layer of every color filter, that contains cPoint. It
        /// then keeps the one whose bounds lie inside the others, or null when no blob contains the
        /// point.
        /// </summary>
        public Blob BlobFromInsidePoint(PointF cPoint)
        {
            List<Blob> bloRef = new List<Blob>();
            foreach (ColorFilter colorFilter in colorFilterList)
                foreach (Layer iLayer in colorFilter.countJoint)
                    foreach (Blob iBlob in iLayer.blobList)
                        if (iBlob.IsInBlob(cPoint))
                            bloRef.Add(iBlob);
            if (bloRef.Count == 0)
                return null;
            Blob resBlob = bloRef[0];
            // A candidate replaces the current choice when any one of its four edges lies inside
            // the matching edge of that choice. With nested boxes (0,0,100,100) and (10,10,50,50),
            // the second wins because 10 > 0. With boxes that only partly overlap, the result
            // depends on list order.
            for (int iBlob = 1; iBlob < bloRef.Count; iBlob++)
                if (bloRef[iBlob].blobLeft > resBlob.blobLeft || bloRef[iBlob].blobTop > resBlob.blobTop
                    || bloRef[iBlob].blobRight < resBlob.blobRight || bloRef[iBlob].blobBottom < resBlob.blobBottom)
                    resBlob = bloRef[iBlob];
            return resBlob; // resBlob is the innermost inner blob 
        }

        /// <summary>
        /// Decides the turn at p1 from edge vectors p0→p1 and p1→p2. It combines the quadrant of
        /// each vector with the sign of the cross product dx01*dy12 - dx12*dy01. Example: p0=(0,0),
        /// p1=(-1,-1), p2=(-2,-3) gives cross 2-1=1 with dy12&lt;0, so true. With p2=(-3,-2) the
        /// cross is 1-2=-1, so false.
        /// </summary>
        internal static bool IsConvex(Point p0, Point p1, Point p2)
        {
            int dx01 = p1.X-p0.X, dy01 = p1.Y-p0.Y;
            int dx12 = p2.X-p1.X, dy12 = p2.Y-p1.Y;
            // The outer branches split on the quadrant of the first edge. Inside each branch, a
            // sign test on dy12 either settles the result alone (||) or must hold together with a
            // positive cross product (&&).
            if (dx01 < 0)
            {
                if (dy01 < 0)
                {
                    if (dx12 < 0)
                        return dy12 < 0 && dx01 * dy12 > dx12 * dy01;
                    else
                        return dy12 < 0 || dx01 * dy12 > dx12 * dy01;
                }
                else
                {
                    if (dx12 < 0)
                        return dy12 < 0 || dx01 * dy12 > dx12 * dy01;
                    else
                        return dy12 < 0 && dx01 * dy12 > dx12 * dy01;
                }
            }
            else
            {
                if (dy01 < 0)
                {
                    if (dx12 < 0)
                        return dy12 >= 0 && dx01 * dy12 > dx12 * dy01;
                    else
                        return dy12 >= 0 || dx01 * dy12 > dx12 * dy01;
                }
                else
                {
                    if (dx12 < 0)
                        return dy12 >= 0 || dx01 * dy12 > dx12 * dy01;
                    else
                        return dy12 >= 0 && dx01 * dy12 > dx12 * dy01;
                }
            }
        }

        /// <summary>
        /// Compares the X fields as packed pixel indices, by column (X % width) first and then by
        /// row (X / width), and ignores Y. With width 100, X=205 against X=103 gives 5-3=2. X=305
        /// against X=105 ties on column, so it gives 3-1=2.
        /// </summary>
        internal static int IncreasingXY(Point p0, Point p1)
        {
            int cmX = p0.X % ip.width - p1.X % ip.width;
            return cmX == 0 ? p0.X / ip.width - p1.X / ip.width : cmX;
        }

        /// <summary>
        /// Tests whether each coordinate is a multiple of 32 by checking that its low five bits are
        /// zero. Example: (64,40) has only X on the grid, so it returns GridY. (64,96) has both, so
        /// it returns Node.
        /// </summary>
        public GridPos GetGridPos(Point p)
        {
            if ((p.X & 0x1F) == 0)
                if ((p.Y & 0x1F) == 0)
                    return GridPos.Node;
                else
                    return GridPos.GridY;
            else
                if ((p.Y & 0x1F) == 0)
                    return GridPos.GridX;
                else
                    return GridPos.None;
        }

        /// <summary>
        /// pDist holds one packed int per pixel. The System.Drawing.Point(int) constructor takes X
        /// from the low 16 bits and Y from the high 16 bits.
        /// </summary>
        private unsafe Point GetMapRad(int pxl)
        {
            return new Point(pDist[pxl]);
        }

        /// <summary>
        /// Subtracts the pixel's stored vector from its 32-scaled position to get a contour point.
        /// The side comes from GetSide, using that point and Arg8Ex of the vector.
        /// </summary>
        public Point GetOrtContourPoint(int pxl, out Side side)
        {
            Point pxlPos = ip.PxlToPoint32(pxl);
            Point rad = GetMapRad(pxl);
            Point a = pxlPos.Sub(rad);
            side = GetSide(a, Arg8Ex(rad));
            return a;
        }

        /// <summary>
        /// Scans each run and compares the pixel's vector with the west (pDistW) and north (pDistN)
        /// neighbours. When the angle between them exceeds ridgeAngle, it flags the two nodes
        /// bounding that shared edge. Among pixels without fRidgeE or fRidgeS in their own entry,
        /// those whose vector is at least as long as all eight neighbours become peaks. Each peak
        /// then flags the edge pair with the largest angle, or gets fDistPeak when an axial
        /// neighbour has no vector.
        /// </summary>
        public unsafe void SetBlobProfileFlags(int[] pxlRun, int ridgeAngle)
        {
            Point distNE, distSW, distNW;
            Point radE, repSE, radS, repSW, repNW, repNE;
            int angleNE, angleSE;

            int angleNW_E = 0, angleNW_N = 0;
            List<int> ridgePxlList;
            ridgePxlList = new List<int>();
            // The inner initializer advances iRun, so each pass consumes one [start, end) pair.
            // pxlRun = {10,13,40,42} visits 10, 11, 12, 40 and 41.
            for (int iRun = 0; iRun < pxlRun.Length; iRun++)
                for (int pxl = pxlRun[iRun++], end = pxlRun[iRun]; pxl < end; pxl++)
                {
                    // A zero entry unpacks to (0,0), meaning no vector is stored, so the pixel is
                    // skipped entirely.
                    if (pDist[pxl] != 0)
                    {
                        distNE = new Point(pDist[pxl]);
                        distSW = new Point(pDistW[pxl]);
                        // Both angles are reset for every pixel. When a comparison is skipped, its
                        // angle stays 0 in the later competition.
                        angleNW_E = 0;
                        angleNW_N = 0;
                        if (distSW != Point.Empty)
                        {
                            // The pair is skipped only when this vector has positive X and the
                            // west neighbour's has negative X.
                            if (distNE.X <= 0 || distSW.X >= 0)
                            {
                                // Atan2S of the dot and cross products gives the angle between the
                                // two vectors in its own integer units. Values above fFixed are
                                // folded back as fRidgeE minus the angle before the test.
                                angleNW_E = Atan2S(distNE.DotProd(distSW), distNE.CrossProd(distSW));
                                if (angleNW_E > fFixed) // just for comparing to other angles
                                    angleNW_E = fRidgeE - angleNW_E;
                                if (angleNW_E > ridgeAngle)
                                {
                                    // pxl is peak
                                    pFlag[pxl + pxlToNodeNW] |= fRidgeS;
                                    pFlag[pxl + pxlToNodeSW] |= fRidgeN;
                                }
                            }
                        }
                        distNW = new Point(pDistN[pxl]);
                        if (distNW != Point.Empty)
                        {
                            // This is the same guard as the west test, applied to Y: it skips only
                            // when this vector has positive Y and the north one has negative Y.
                            if (distNE.Y <= 0 || distNW.Y >= 0)
                            {
                                angleNW_N = Atan2S(distNE.DotProd(distNW), distNE.CrossProd(distNW));
                                if (angleNW_N > fFixed) // just for comparing to other angles
                                    angleNW_N = fRidgeE - angleNW_N;
                                if (angleNW_N > ridgeAngle)
                                {
                                    // pxl is peak
                                    pFlag[pxl + pxlToNodeNE] |= fRidgeW;
                                    pFlag[pxl + pxlToNodeNW] |= fRidgeE;
                                }
                            }
                        }
                        // Only the pixel's own pFlag entry is tested. Bits written through the
                        // node offsets by earlier pixels can land here and exclude it.
                        if ((pFlag[pxl] & (fRidgeE | fRidgeS)) == 0)
						{
							// Each of the eight nested tests uses >=, so equal lengths still pass.
							// A plateau of equal vectors therefore yields several peaks.
							int radSqrNE = distNE.ModuleSqr();

							radE = new Point(pDistE[pxl]);
							if (radSqrNE >= radE.ModuleSqr())
							{
								repSE = new Point(pDistSE[pxl]);
								if (radSqrNE >= repSE.ModuleSqr())
								{
									radS = new Point(pDistS[pxl]);
									if (radSqrNE >= radS.ModuleSqr())
									{
										repSW = new Point(pDistSW[pxl]);
										if (radSqrNE >= repSW.ModuleSqr())
										{
											if (radSqrNE >= distSW.ModuleSqr())
											{
												repNW = new Point(pDistNW[pxl]);
												if (radSqrNE >= repNW.ModuleSqr())
												{
													if (radSqrNE >= distNW.ModuleSqr())
													{
														repNE = new Point(pDistNE[pxl]);
														if (radSqrNE >= repNE.ModuleSqr())
														{
															ridgePxlList.Add(pxl);
															// The angle competition needs vectors in all four
															// axial neighbours. Note that distSW holds the west
															// vector and distNW the north one.
															if (radE != Point.Empty && radS != Point.Empty && distSW != Point.Empty && distNW != Point.Empty)
															{
																angleNE = Atan2S(distNE.DotProd(radE), distNE.CrossProd(radE));
																if (angleNE > fFixed)
																	angleNE = fRidgeE - angleNE;
																angleSE = Atan2S(distNE.DotProd(radS), distNE.CrossProd(radS));
																if (angleSE > fFixed)
																	angleSE = fRidgeE - angleSE;

																// Each test uses >=, so ties flag every tied edge
																// pair. If all four angles are 0, all four pairs are
																// flagged.
																if (angleNE >= angleSE && angleNE >= angleNW_N && angleNE >= angleNW_E)
																{
																	pFlag[pxl + pxlToNodeNE] |= fRidgeS;
																	pFlag[pxl + pxlToNodeSE] |= fRidgeN;
																}
																if (angleSE >= angleNW_N && angleSE >= angleNW_E && angleSE >= angleNE)
																{
																	pFlag[pxl + pxlToNodeSE] |= fRidgeW;
																	pFlag[pxl + pxlToNodeSW] |= fRidgeE;
																}
																if (angleNW_E >= angleNW_N && angleNW_E >= angleNE && angleNW_E >= angleSE)
																{
																	pFlag[pxl + pxlToNodeNW] |= fRidgeS;
																	pFlag[pxl + pxlToNodeSW] |= fRidgeN;
																}
																if (angleNW_N >= angleNE && angleNW_N >= angleSE && angleNW_N >= angleNW_E)
																{
																	pFlag[pxl + pxlToNodeNE] |= fRidgeW;
																	pFlag[pxl + pxlToNodeNW] |= fRidgeE;
																}
															}
															else
																pFlag[pxl] |= fDistPeak;
														}
													}
												}
											}
										}
									}
								}
							}
						}
                    }
                }
        }

        /// <summary>
        /// Returns the Y on the x=0 axis that is equally far from the tips of r0 and r1, that is
        /// (|r1|²-|r0|²) / (2(r1.Y-r0.Y)). Example: r0=(3,0), r1=(1,4) gives (17-9)/4 = 2, halved
        /// to 1. Then (0,1) is at squared distance 10 from both tips.
        /// </summary>
        public int EquidistantY(Point r0, Point r1)
        {
            int sqrs = r1.ModuleSqr() - r0.ModuleSqr();
            // legs are not obtuse by definition
            if (sqrs != 0)
            {
                // assuming sqrs % (r1.Y - r0.Y) == 0
                int dy = r1.Y - r0.Y;
                // When dy is 0, the Y components are equal and no single Y balances different
                // lengths, so 0 is returned.
                if (dy == 0)
                    return 0;
                // The division truncates before halving. An odd quotient is then rounded toward
                // +infinity: 7 becomes 4, and -3 becomes -1 through the arithmetic shift.
                sqrs = sqrs / dy;
                // rounding
                sqrs = (sqrs & 1) == 0 ? sqrs >> 1 : (sqrs >> 1) + 1;
            }
            // When the two lengths are equal, sqrs stays 0, since the origin is already
            // equidistant.
            return sqrs;
        }

        /// <summary>
        /// This is the X-axis form of EquidistantY: (|r1|²-|r0|²) / (2(r1.X-r0.X)) with the same
        /// rounding. Unlike EquidistantY, equal X components throw testEx instead of returning 0.
        /// </summary>
        public int EquidistantX(Point r0, Point r1)
        {
            int sqrs = r1.ModuleSqr() - r0.ModuleSqr();
            // legs are not obtuse by definition
            if (sqrs != 0)
            {
                // assuming sqrs % (r1.X - r0.X) == 0
                int dx = r1.X - r0.X;
                if (dx == 0)
                    throw testEx;
                sqrs = sqrs / dx;
                // rounding
                sqrs = (sqrs & 1) == 0 ? sqrs >> 1 : (sqrs >> 1) + 1;
            }
            return sqrs;
        }

        /// <summary>
        /// For each run pixel with a ridge bit (mRidge) and no fRidgeDone, it builds the ridge
        /// through ip.GetRidge. It then marks saddles, trims the ends with 1.2f, and appends the
        /// ridge to the blob picked by that node's first direction bit.
        /// </summary>
        public unsafe void CollectRidges(int[] pxlRun)
        {
            for (int iRun = 0; iRun < pxlRun.Length; iRun++)
                for (int pxl = pxlRun[iRun++], end = pxlRun[iRun]; pxl < end; pxl++)
                {
                    if ((pFlag[pxl] & mRidge) != 0 && (pFlag[pxl] & fRidgeDone) == 0)
                    {
                        Ridge ridge = ip.GetRidge(pxl);
                        ridge.MarkSaddles();

                        ridge.TrimEnds(1.2f);
                        Blob blob = GetRidgeBlob(pxl);
                        blob.ridgeList.Add(ridge);
                    }
                }
        }

        /// <summary>
        /// Maps the first direction bit found, checked in the order E, S, W, N, to directions 0 to
        /// 3. It returns null if none of the four bits is set.
        /// </summary>
        public unsafe Blob GetRidgeBlob(int d)
        {
            Blob blob = null;
            int d_flag = pFlag[d];
            if ((d_flag & fRidgeE) != 0)
                blob = GetRidgeBlob(d, 0);
            else if ((d_flag & fRidgeS) != 0)
                blob = GetRidgeBlob(d, 1);
            else if ((d_flag & fRidgeW) != 0)
                blob = GetRidgeBlob(d, 2);
            else if ((d_flag & fRidgeN) != 0)
                blob = GetRidgeBlob(d, 3);
            return blob;
        }

        /// <summary>
        /// Starts at the pixel next to the node on side ridgeDir and reads its basin mark. While
        /// that basin's region is not on curLayer, it jumps forward past the rest of the pixels
        /// sharing that mark. The scan moves only forward, so a matching pixel must follow in pixel
        /// order.
        /// </summary>
        public unsafe Blob GetRidgeBlob(int ridgeNode, int ridgeDir)
        {
            // around this node there are four pxls
            // pxls + nodeToPxlInc gives on of four
            int pxl = ridgeNode + nodeToPxlInc[ridgeDir];
            // a pixel whose basin belongs to the current layer is sought
            int nextMark = pMark[pxl];
            while (Basin.list[nextMark].region.layer != curLayer)
            {
                while (pMark[pxl] == nextMark)
                    pxl++;
                nextMark = pMark[pxl];
            }
            return Basin.list[nextMark].region.blob;
        }

        /// <summary>
        /// Reads the vectors of the pixels on the right and left of node for direction dir. It then
        /// slides both along dir's axis by the same delta so that they end up equal in length, up
        /// to integer truncation. center is the right pixel's 32-scaled position moved by that
        /// delta.
        /// </summary>
        public unsafe void GetRidgeCircle(int node, int dir, out Point center, out Point rad0, out Point rad1)
        {
            Point radRight = new Point((ip.pDist + node)[nodeToRightPxl[dir]]);
            Point radLeft = new Point((ip.pDist + node)[nodeToLeftPxl[dir]]);
            switch (dir)
            {
                // Adding 32 (one pixel) along the axis re-expresses the left pixel's vector from
                // the right pixel's position, so both vectors share an origin.
                case 0:
                    radLeft.Y += 32;
                    break;
                case 1:
                    radLeft.X -= 32;
                    break;
                case 2:
                    radLeft.Y -= 32;
                    break;
                case 3:
                    radLeft.X += 32;
                    break;
            }

            int radRightSqr = radRight.ModuleSqr();
            int radLeftSqr = radLeft.ModuleSqr();

            // For dir 0 this is the shift s solving |R+(0,s)|² = |L+(0,s)|², which gives s =
            // (|R|²-|L|²) / (2(L.Y-R.Y)). Example: R=(3,0), L=(3,4) gives -16/8 = -2, so
            // rad0=(3,-2) and rad1=(3,2), both with squared length 13.
            int sqrs = radRightSqr - radLeftSqr;
            // legs are not obtuse by definition
            if (sqrs != 0)
            {
				int denom;
                switch (dir)
                {
                    case 0:
						denom = (radLeft.Y - radRight.Y) << 1;
                        break;
                    case 1:
                        denom = (radLeft.X - radRight.X) << 1;
                        break;
                    case 2:
                        denom = (radRight.Y - radLeft.Y) << 1;
                        break;
                    case 3:
                        denom = (radRight.X - radLeft.X) << 1;
                        break;
                    default:
                        throw testEx;
                }

                // A zero denominator means equal components along the axis, and no shift can
                // equalize the lengths, so no shift is applied.
                if (denom != 0)
                    sqrs /= denom;
                else
                    sqrs = 0;
            }
            Point rightPxlPos = PxlToPoint32(node + nodeToRightPxl[dir]);
            Point delta;
            switch (dir)
            {
                case 0:
                    delta = new Point(0, sqrs);
                    break;
                case 1:
                    delta = new Point(sqrs, 0);
                    break;
                case 2:
                    delta = new Point(0, -sqrs);
                    break;
                case 3:
                    delta = new Point(-sqrs, 0);
                    break;
                default:
                    throw testEx;
            }

            rad0 = radRight.Sum(delta);
            rad1 = radLeft.Sum(delta);
            center = rightPxlPos.Sum(delta);
        }

        /// <summary>
        /// Returns the circumcenter of the three points by solving 2(pk-p0)·c = |pk|²-|p0|² with
        /// Cramer's rule. It returns PointF.Empty when the points are collinear. Example: (0,0),
        /// (2,0), (0,2) gives denom 8 and normX = normY = 8, so the center is (1,1).
        /// </summary>
        public PointF GetCenter(PointF point0, PointF point1, PointF point2)
        {
            float dx10 = point1.X - point0.X, dy10 = point1.Y - point0.Y;
            float dx20 = point2.X - point0.X, dy20 = point2.Y - point0.Y;
            float denom = 2 * (dx10 * dy20 - dy10 * dx20);
            if (denom == 0)
                return PointF.Empty;
            float sqr0 = point0.ModuleSqr();
            float dSqr1 = point1.ModuleSqr() - sqr0;
            float dSqr2 = point2.ModuleSqr() - sqr0;
            float normX = dSqr1 * dy20 - dSqr2 * dy10;
            float normY = dSqr2 * dx10 - dSqr1 * dx20;
            return new PointF(normX / denom, normY / denom);
        }

        /// <summary>
        /// The three-point branch subtracts the squares in the opposite order from GetCenter. As a
        /// result, center is the negated circumcenter of the vector tips, and rad = |center + r0|
        /// is the tip's distance from that circumcenter. Counts other than 2 or 3 throw testEx.
        /// </summary>
        public void FitCircle(List<Point> radList, out PointF center, out float rad)
        {
            if (radList.Count == 3)
            {
                int sqr0 = radList[0].ModuleSqr();
                int dSqr1 = sqr0 - radList[1].ModuleSqr();
                int dSqr2 = sqr0 - radList[2].ModuleSqr();
                int dx10 = radList[1].X - radList[0].X;
                int dy10 = radList[1].Y - radList[0].Y;
                int dx20 = radList[2].X - radList[0].X;
                int dy20 = radList[2].Y - radList[0].Y;
                int normX = dSqr1 * dy20 - dSqr2 * dy10;
                int normY = dSqr2 * dx10 - dSqr1 * dx20;
                int denom = 2 * (dx10 * dy20 - dy10 * dx20);
                center = new PointF((float)normX / denom, (float)normY / denom);
                // rad = radList[0] + center
                rad = center.Sum(radList[0]).Module();
            }
            else if (radList.Count == 2)
            {
                // pretending there is a third point on the middle of a way
                Point teta21 = radList[1].Sub(radList[0]);
                // Finds the point on the line through the origin along r1-r0 that is equidistant
                // from both tips, keeping the same negated sign as the three-point branch.
                // Example: r0=(1,0), r1=(3,0) gives dist = -8/8 = -1, center (-2,0) and rad 1.
                int dSqr1 = radList[0].ModuleSqr() - radList[1].ModuleSqr();
                int denom = 2 * teta21.ModuleSqr();
                float dist = (float)dSqr1 / denom;
                center = teta21.Mult(dist);
                rad = center.Sum(radList[0]).Module();
            }
            else
                throw testEx;
        }

        /// <summary>
        /// This is the integer form of FitCircle, with the center and radius scaled by 4. Collinear
        /// tips return a zero center and radius 0, and a single vector gives 4|r0|. An empty list
        /// falls back to radius 10.
        /// </summary>
        public void FitFastCircle(List<Point> radList, out Point dCenter16, out int rad16)
        {
            dCenter16 = new Point();
            rad16 = 0;
            if (radList.Count == 3)
            {
                int sqr0 = radList[0].ModuleSqr();
                int dSqr1 = sqr0 - radList[1].ModuleSqr();
                int dSqr2 = sqr0 - radList[2].ModuleSqr();
                int dd10X = radList[1].X - radList[0].X;
                int dd10Y = radList[1].Y - radList[0].Y;
                int dd20X = radList[2].X - radList[0].X;
                int dd20Y = radList[2].Y - radList[0].Y;
                int normX = dSqr1 * dd20Y - dSqr2 * dd10Y;
                int normY = dSqr2 * dd10X - dSqr1 * dd20X;
                int denom = 2 * (dd10X * dd20Y - dd10Y * dd20X);
                if (denom == 0)
                {
                    return;
                }
                // Shifting the numerators left by two quadruples the result before the integer
                // division. The center is then in quarter units, and r0 is scaled by 4 to match.
                dCenter16 = new Point(
                    (normX << 2) / denom,
                    (normY << 2) / denom);
                // radList[0] x 4
                rad16 = dCenter16.Sum(radList[0].Mult(4)).Module();
            }
            else if (radList.Count == 2)
            {
                // pretending there is a third point on the middle of a way
                Point teta21 = radList[1].Sub(radList[0]);
                int dSqr1 = radList[0].ModuleSqr() - radList[1].ModuleSqr();
                int denom = 2 * teta21.ModuleSqr();
                // Example: r0=(1,0), r1=(3,0) gives teta21 (2,0) and dSqr1<<2 = -32. That yields
                // (-64,0)/8 = (-8,0) and rad16 = |(-4,0)| = 4, which is the unit radius times 4.
                dCenter16 = teta21.Mult(dSqr1 << 2).Div(denom);
                // radList[0] x 4
                rad16 = dCenter16.Sum(radList[0].Mult(4)).Module();
            }
            else if (radList.Count == 1)
            {
                dCenter16 = Point.Empty;
                rad16 = radList[0].Mult(4).Module();
            }
            else
            {
                dCenter16 = Point.Empty;
                rad16 = 10;
            }
        }

        /// <summary>
        /// Returns the pixel's center in quarter-pixel units minus its stored vector. % binds
        /// tighter than &lt;&lt;, so with width 100, pxl 205 gives (5*4+2, 2*4+2) = (22,10) before
        /// the subtraction.
        /// </summary>
        public unsafe Point CtrPoint4(int pxl)
        {
            Point pxlCenter = new Point((pxl % width << 2) + 2, (pxl / width << 2) + 2);
            Point dist = new Point(pDist[pxl]);
            return pxlCenter.Sub(dist);
        }

        /// <summary>
        /// An algebraic least-squares circle fit. The quarter-unit points are shifted by width/2
        /// (integer division) on both axes, the center is solved from a 2x2 system by Cramer's
        /// rule, and the radius is the RMS distance to it. The center is returned in that shifted
        /// frame.
        /// </summary>
        public void FitCircle1(List<Point> ctrList, out PointF center, out float radius)
        {
            int count = ctrList.Count;
            float sx = 0, sx2 = 0, sx3 = 0, sy = 0, sy2 = 0, sy3 = 0;
            float sxy = 0, sx2y = 0, sxy2 = 0;
            float dx, dy, dsq;
            foreach (Point ctr in ctrList)
            {
                // obtaining float points
                PointF point = new PointF((float)ctr.X / 4 - width / 2, (float)ctr.Y / 4 - width / 2);
                sx += dx = point.X;
                sx2 += (dsq = dx * dx);
                sx3 += dsq * dx;
                sy += dy = point.Y;
                sy2 += (dsq = dy * dy);
                sy3 += dsq * dy;
                sxy += (dsq = dx * dy);
                sx2y += dsq * dx;
                sxy2 += dsq * dy;
            }
            // cxx, cxy and cyy are count² times the variances and covariance. ex and ey combine
            // the third-order sums into the right-hand side.
            float cxx = count * sx2 - sx * sx;
            float cxy = count * sxy - sx * sy;
            float cyy = count * sy2 - sy * sy;
            float ex = (count * sxy2 - sx * sy2 + count * sx3 - sx * sx2) / 2;
            float ey = (count * sx2y - sy * sx2 + count * sy3 - sy * sy2) / 2;
            float normX = ex * cyy - cxy * ey;
            float normY = cxx * ey - cxy * ex;
            float denom = cxx * cyy - cxy * cxy;
            center = new PointF(normX / denom, normY / denom);
            // root mean square distance from the points to center
            float rsq = 0;
            foreach (Point ctr in ctrList)
            {
                // obtaining float points
                PointF point = new PointF((float)ctr.X / 4 - width / 2, (float)ctr.Y / 4 - width / 2);
                rsq += center.Sub(point).ModuleSqr();
            }
            radius = (float)Math.Sqrt(rsq / count);
        }

        /// <summary>
        /// Moments are taken about the mean and divided by N. b, c and e factor the moment matrix
        /// as [b 0; c e] times its transpose (b²=G11, bc=G12, c²+e²=G22). d and Ex derived from
        /// that factor become the center's Y and X offsets from the mean.
        /// </summary>
        public void FitCircle2(List<PointF> ctrList, out PointF center, out float radius)
        {
            int i;
            int N = ctrList.Count;
            double dx, dy, G11, G12, G13, G22, G23;
            double xA, yA;
            double xy = 0, yy = 0;
            foreach (var ctr in ctrList)
            {
                xy += ctr.X;
                yy += ctr.Y;
            }
            xy /= N;
            yy /= N;
            G11 = G22 = G12 = G13 = G23 = 0;
            for (i = 0; i < ctrList.Count; i++) // computing moments (note: all moments will be normed, i.e. divided by N)
            {
                dx = ctrList[i].X - xy;
                dy = ctrList[i].Y - yy;
                var dd = dx * dx + dy * dy;
                G11 = G11 + dx * dx;   // == Mxx 
                G22 = G22 + dy * dy;   // == Myy
                G12 = G12 + dx * dy;   // == Mxy
                G13 = G13 + dx * dd;   // == Mxz
                G23 = G23 + dy * dd;   // == Myz
            }
            G11 /= N;
            G22 /= N;
            G12 /= N;
            G13 /= N;
            G23 /= N;
            double b = Math.Sqrt(G11);
            double c = (G12) / b;
            double e = Math.Sqrt(G22 - c * c);
            double a = (G13) / b;
            var d = (G23 - a * c) / e / e / 2;
            double Ex = (a - c * d) / b / 2;
            xA = Ex + xy;
            yA = d + yy;
            // The radius adds the mean squared distance of the points from the mean (G11+G22) to
            // the squared center offset.
            double RRR = (Math.Sqrt(Ex * Ex + d * d + G11 + G22));
            radius = (float)RRR;
            center = new PointF((float)xA, (float)yA);
        }

        /// <summary>
        /// Unlike FitCircle's two-point case, the sign here is positive, so dCenter is the
        /// equidistant point itself, not its negation. Example: r0=(1,0), r1=(3,0) gives dist 1,
        /// dCenter (2,0) and rad 1.
        /// </summary>
        private void CircleFit2Rad(PointF rad0, PointF rad1, out PointF dCenter, out float rad)
        {
            PointF dr = rad1.Sub(rad0);
            float ddSqr = rad1.ModuleSqr() - rad0.ModuleSqr();
            float denom = 2 * dr.ModuleSqr();
            float dist = ddSqr / denom;
            dCenter = dr.Mult(dist);
            rad = rad0.Sub(dCenter).Module();
        }

        /// <summary>
        /// Float circumcenter of the three vector tips, with the same sign as GetCenter. Collinear
        /// tips make denom 0 and throw testEx. rad is the distance from r0's tip.
        /// </summary>
        public void CircleFit3Rad(PointF rad0, PointF rad1, PointF rad2, out PointF dCenter, out float rad)
        {
            float sqr0 = rad0.ModuleSqr();
            float dSqr1 = rad1.ModuleSqr() - sqr0;
            float dSqr2 = rad2.ModuleSqr() - sqr0;
            float dx01 = rad1.X - rad0.X;
            float dy01 = rad1.Y - rad0.Y;
            float dx02 = rad2.X - rad0.X;
            float dy02 = rad2.Y - rad0.Y;
            float normX = dSqr1 * dy02 - dSqr2 * dy01;
            float normY = dSqr2 * dx01 - dSqr1 * dx02;
            float denom = 2 * (dx01 * dy02 - dy01 * dx02);
            if (denom == 0)
                throw testEx;
            dCenter = new PointF(normX / denom, normY / denom);
            rad = rad0.Sub(dCenter).Module();
        }

        /// <summary>
        /// Fits a circle by Taubin's method to the p0 points of sides first through last, wrapping
        /// past the list end. When the chain is open, last.p1 is added as one more point. The
        /// polynomial root comes from Newton steps starting at 0.
        /// </summary>
        public void CircleFitByTaubin(List<BlobSide> ctrList, int first, int last, out PointF center, out float radius)
        {
            // The chain counts as closed when its end meets its start, so last.p1 would duplicate
            // first.p0 and is left out.
            bool isClosed = ctrList[last].p1 == ctrList[first].p0;
            // Example: Count 10, first 8 and last 1 give 1+1-8 = -6, which becomes 4 (sides 8, 9,
            // 0 and 1), or 5 when the chain is open. first = last+1 gives 0, which becomes Count,
            // covering the whole list.
            var nn = last + 1 - first;
            if (nn <= 0)
                nn += ctrList.Count;
            if (!isClosed)
                nn++;

            int i, IterMax = 99;

            double Xi, Yi, Zi;
            double Mxy, Mxx, Myy, Mxz, Myz, Mzz, Mz, Cov_xy, Var_z;
            double A0, A1, A2, A22, A3, A33;
            double x, y, dy, xt, yt;
            double DET, Xcenter, Ycenter;

            double sx = 0, sy = 0;
            // The loop has no condition. It stops after processing last, and wraps i to 0 at the
            // list end so ranges crossing the end are covered.
            for (i = first; ; )
            {
                sx += ctrList[i].p0.X;
                sy += ctrList[i].p0.Y;
                if (i == last)
                    break;
                if (++i == ctrList.Count)
                    i = 0;
            }
            if (!isClosed)
            {
                sx += ctrList[last].p1.X;
                sy += ctrList[last].p1.Y;
            }
            // computing moments 

            sx = sx / nn;
            sy = sy / nn;
            Mxy = Mxx = Myy = Mxz = Myz = Mzz = 0;
            for (i = first; ; )
            {
                Xi = ctrList[i].p0.X - sx;   // centered x-coordinates
                Yi = ctrList[i].p0.Y - sy;   // centered y-coordinates
                Zi = Xi * Xi + Yi * Yi;

                Mxy += Xi * Yi;
                Mxx += Xi * Xi;
                Myy += Yi * Yi;
                Mxz += Xi * Zi;
                Myz += Yi * Zi;
                Mzz += Zi * Zi;

                if (i == last)
                    break;
                if (++i == ctrList.Count)
                    i = 0;
            }
            if (!isClosed)
            {
                Xi = ctrList[last].p1.X - sx;   // centered x-coordinates
                Yi = ctrList[last].p1.Y - sy;   // centered y-coordinates
                Zi = Xi * Xi + Yi * Yi;

                Mxy += Xi * Yi;
                Mxx += Xi * Xi;
                Myy += Yi * Yi;
                Mxz += Xi * Zi;
                Myz += Yi * Zi;
                Mzz += Zi * Zi;
            }
            Mxx /= nn;
            Myy /= nn;
            Mxy /= nn;
            Mxz /= nn;
            Myz /= nn;
            Mzz /= nn;

            // computing coefficients of the characteristic polynomial		
            Mz = Mxx + Myy;
            Cov_xy = Mxx * Myy - Mxy * Mxy;
            Var_z = Mzz - Mz * Mz;
            A3 = 4 * Mz;
            A2 = -3 * Mz * Mz - Mzz;
            A1 = Var_z * Mz + 4 * Cov_xy * Mz - Mxz * Mxz - Myz * Myz;
            A0 = Mxz * (Mxz * Myy - Myz * Mxy) + Myz * (Myz * Mxx - Mxz * Mxy) - Var_z * Cov_xy;
            A22 = A2 + A2;
            A33 = A3 + A3 + A3;

            // dy is the derivative A1 + 2A2x + 3A3x² of the cubic. Iteration stops when a step no
            // longer moves x or fails to shrink |y|, or after IterMax steps.
            for (x = 0, y = A0, i = 0; i < IterMax; i++)  // usually, 4-6 iterations are enough
            {
                dy = A1 + x * (A22 + A33 * x);
                xt = x - y / dy;
                if (xt == x)
                    break;
                yt = A0 + xt * (A1 + xt * (A2 + xt * A3));
                if (Math.Abs(yt) >= Math.Abs(y))
                    break;
                x = xt;
                y = yt;
            }
            // The root x shifts the diagonal of the moment system. The center offsets from the
            // mean come from Cramer's rule, and Mz adds the mean squared spread to the radius.
            DET = x * x - x * Mz + Cov_xy;
            Xcenter = (Mxz * (Myy - x) - Myz * Mxy) / DET / 2;
            Ycenter = (Myz * (Mxx - x) - Mxz * Mxy) / DET / 2;

            center = new PointF((float)(Xcenter + sx), (float)(Ycenter + sy));
            radius = (float)Math.Sqrt(Xcenter * Xcenter + Ycenter * Ycenter + Mz);
        }

        /// <summary>
        /// This is the same Taubin fit over a plain point list with no wrapping or extra endpoint;
        /// nn is the list count.
        /// </summary>
        public void CircleFitByTaubin(List<PointF> ctrList, out PointF center, out float radius)
        {
            int i, IterMax = 99;
            int nn = ctrList.Count;
            double Xi, Yi, Zi;
            double Mxy, Mxx, Myy, Mxz, Myz, Mzz, Mz, Cov_xy, Var_z;
            double A0, A1, A2, A22, A3, A33;
            double x, y, dy, xt, yt;
            double DET, Xcenter, Ycenter;
            double cx = 0, cy = 0;
            for (i = 0; i < ctrList.Count; i++)
            {
                cx += ctrList[i].X;
                cy += ctrList[i].Y;
            }
            cx = cx / nn;
            cy = cy / nn;
            // computing moments 
            Mxy = Mxx = Myy = Mxz = Myz = Mzz = 0;
            for (i = 0; i < ctrList.Count; i++)
            {
                Xi = ctrList[i].X - cx;   // centered x-coordinates
                Yi = ctrList[i].Y - cy;   // centered y-coordinates
                Zi = Xi * Xi + Yi * Yi;

                Mxy += Xi * Yi;
                Mxx += Xi * Xi;
                Myy += Yi * Yi;
                Mxz += Xi * Zi;
                Myz += Yi * Zi;
                Mzz += Zi * Zi;
            }
            Mxx /= nn;
            Myy /= nn;
            Mxy /= nn;
            Mxz /= nn;
            Myz /= nn;
            Mzz /= nn;

            // computing coefficients of the characteristic polynomial		
            Mz = Mxx + Myy;
            Cov_xy = Mxx * Myy - Mxy * Mxy;
            Var_z = Mzz - Mz * Mz;
            A3 = 4 * Mz;
            A2 = -3 * Mz * Mz - Mzz;
            A1 = Var_z * Mz + 4 * Cov_xy * Mz - Mxz * Mxz - Myz * Myz;
            A0 = Mxz * (Mxz * Myy - Myz * Mxy) + Myz * (Myz * Mxx - Mxz * Mxy) - Var_z * Cov_xy;
            A22 = A2 + A2;
            A33 = A3 + A3 + A3;

            for (x = 0, y = A0, i = 0; i < IterMax; i++)  // usually, 4-6 iterations are enough
            {
                dy = A1 + x * (A22 + A33 * x);
                xt = x - y / dy;
                if (xt == x)
                    break;
                yt = A0 + xt * (A1 + xt * (A2 + xt * A3));
                if (Math.Abs(yt) >= Math.Abs(y))
                    break;
                x = xt;
                y = yt;
            }
            DET = x * x - x * Mz + Cov_xy;
            Xcenter = (Mxz * (Myy - x) - Myz * Mxy) / DET / 2;
            Ycenter = (Myz * (Mxx - x) - Mxz * Mxy) / DET / 2;

            center = new PointF((float)(Xcenter + cx), (float)(Ycenter + cy));
            radius = (float)Math.Sqrt(Xcenter * Xcenter + Ycenter * Ycenter + Mz);
        }

        /// <summary>
        /// Clears both histograms, then places each region with kernel pixels by its contour size
        /// relative to imgArea. Large regions go to the background unless backless. Foreground bins
        /// close to the heaviest background bin are then moved into the background.
        /// </summary>
        public void _BuildForeBackHistograms(int imgArea, int thrToBack, bool backless)
        {
            foreHistogram.ClearAll();
            backHistogram.ClearAll();
            int i, j, countOnSize;
            // subinterval grid has 256 subinterval being filled up to 256 length
            // counts contours
            for (i = 1; i < Region.list.Count; i++)
            {
                Region region = Region.list[i];
                if (region.kernPxlCount != 0)
                {
                    region.GetContourProfile(out j, out j, out countOnSize);
                    if (countOnSize < 0)
                        countOnSize = -countOnSize;
                    // This is the size in 1/256ths of imgArea, capped at fRidgeE. Example: count
                    // 2000 over area 10000 gives 51, which exceeds 30 and goes to the background;
                    // count 1000 gives 25 and stays in the foreground.
                    int size256 = (countOnSize << 8) / imgArea;
                    if (size256 > fRidgeE)
                        size256 = fRidgeE;
                    if (sizeHistogram[size256] == null)
                        sizeHistogram[size256] = new List<Region>();
                    sizeHistogram[size256].Add(region);

                    if (!backless && size256 > 30)
                        backHistogram.AddRegion(region);
                    else
                        foreHistogram.AddRegion(region);
                }
            }

            if (backHistogram.binList.Count > 0)
            {
                // looking for maximum
                j = 0;
                int lxyy = -1;
                // Finds the key of the background bin with the most pixels. On ties the first one
                // reached is kept, because the test is strict.
                foreach (KeyValuePair<int, HistBin> keyBinPair in backHistogram.binList)
                    if (keyBinPair.Value.pxlCount > j)
                    {
                        j = keyBinPair.Value.pxlCount;
                        lxyy = keyBinPair.Key;
                    }

                // kind of watershed at foreHistogram and backHistogram
                int lxyDistThr = thrToBack * thrToBack;
                for (i = 0; i < foreHistogram.binList.Count; i++)
                    if (LxyDistSqr(foreHistogram.binList.Keys[i], lxyy, 50) < lxyDistThr)
                    {
                        // i-- offsets the loop's i++ after RemoveBin, so the bin that slides into
                        // slot i is still checked.
                        ImageProcess.HistBin histBin = foreHistogram.binList.Values[i--];
                        foreHistogram.RemoveBin(histBin);
                        ImageProcess.HistBin backBin = backHistogram.AddBin(histBin);
                        // all histBin regions change histBin to backBin
                        foreach (Region region in Region.list)
                            if (region.lxyBin == histBin)
                                region.lxyBin = backBin;
                    }
            }
        }

        /// <summary>
        /// Clusters the foreground and background histograms independently with identical
        /// parameters. Bins moved by _BuildForeBackHistograms are therefore clustered with the
        /// background.
        /// </summary>
        public void _BuildClusters(ImageROI clipRegion, int thrToBack, int primSteps, int colorThr, int mergeLatitude, int chromaWeight)
        {
            foreHistogram.BuildClusters(primSteps, colorThr, mergeLatitude, chromaWeight);
            backHistogram.BuildClusters(primSteps, colorThr, mergeLatitude, chromaWeight);
        }
    }
}
