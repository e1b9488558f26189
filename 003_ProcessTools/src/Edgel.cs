/*
 * Works out, for a directed unit step on the pixel grid (a start index disp0 and a direction dir0
 * in 0..3), the neighbouring steps along a boundary between labelled pixels of the shared ip
 * instance. Most next… properties move to disp0 + ip.dir4Inc[dir0] and pick the new direction by
 * comparing labels (marks, merged basins, areas, regions or layers) on the pixels left, right and
 * ahead. The pre… properties do the same with the pixels behind and step back by the direction
 * they chose. Where labels cross diagonally, several of them break the tie with the downhill
 * gradient code kept in ip.pFlag. Other members give a start step at a node, a half-unit point and
 * a gradient sum over both ends.
 */
using System;
using System.Drawing;
namespace ProcessTools
{
    #region definition
    public partial class ImageProcess
    {
        public partial class Edgel
        {
            public enum Type
            {
                None, Done, Secondary, Primary
            }

            /// <summary>
            /// Picks a start step at a node from which of the four pixels around it are set in
            /// ip.pMark. NW and NE set with SE clear gives direction 0, NW, NE and SE all set give
            /// 1, and NW set with NE clear gives 3; SW is read only when NW is clear. With NW
            /// clear, NE does not change the result: SE and SW set give 2, SE set alone gives 1, SE
            /// clear gives 0.
            /// </summary>
            public static unsafe ImageProcess.Edgel LimitCounterEdgel(int node)
            {
                if(ip.pMark[node + ip.nodeToPxlNW]!=0)
                {
                    if(ip.pMark[node+ip.nodeToPxlNE]!=0)
                    {
                        if (ip.pMark[node + ip.nodeToPxlSE] != 0)
                            return new ImageProcess.Edgel(node, 1);
                        else
                            return new ImageProcess.Edgel(node, 0);
                    }
                    else
                        return new ImageProcess.Edgel(node, 3);
                }
                else
                {
                    if (ip.pMark[node + ip.nodeToPxlNE] != 0)
                    {
                        if (ip.pMark[node + ip.nodeToPxlSE] != 0)
                        {
                            if (ip.pMark[node + ip.nodeToPxlSW] != 0)
                                return new ImageProcess.Edgel(node, 2);
                            else
                                return new ImageProcess.Edgel(node, 1);
                        }
                        else
                            return new ImageProcess.Edgel(node, 0);
                    }
                    else
                    {
                        if (ip.pMark[node + ip.nodeToPxlSE] != 0)
                        {
                            if (ip.pMark[node + ip.nodeToPxlSW] != 0)
                                return new ImageProcess.Edgel(node, 2);
                            else
                                return new ImageProcess.Edgel(node, 1);
                        }
                        else
                            return new ImageProcess.Edgel(node, 0);
                    }
                }
            }
            /// <summary>
            /// The point lies half a unit from the start pixel in the step's direction, with the
            /// grid centred by subtracting width/2 on both axes. For width 100 and disp0 5070, x =
            /// 70 - 50 = 20 and y = 50 - 50 = 0, so dir0 1 gives (20, 0.5). A direction outside
            /// 0..3 throws testEx.
            /// </summary>
            public PointF halfPoint
            {
                get 
                {
                    int x = disp0 % ip.width - (ip.width >> 1);
                    int y = disp0 / ip.width - (ip.width >> 1);
                    switch (dir0)
                    {
                        case 0:
                            return new PointF(x + .5f, y);
                        case 1:
                            return new PointF(x, y + .5f );
                        case 2:
                            return new PointF(x - .5f, y  );
                        case 3:
                            return new PointF(x , y - .5f);
                        default:
                            throw testEx;
                    }
                }
            }
            /// <summary>
            /// The successor turns to (dir0 + 3) &amp; 3 when the front-left label equals the right
            /// one, turns to (dir0 + 1) &amp; 3 when the front-right label differs from the right
            /// one, and otherwise keeps dir0. When front-left matches right and front-right matches
            /// left at the same time, the four labels cross diagonally and the gradient codes
            /// decide.
            /// </summary>
            public unsafe Edgel nextBasinEdgel
            {
                get
                {
                    int dr;
                    if (frontLeftMark == rightMark)
                    {
                        if(frontRightMark==leftMark)
                        {
                            int gradDirR = (ip.pFlag[rightPxl] & mGradDownDir) >> 4;
                            int gradDirL = (ip.pFlag[leftPxl] & mGradDownDir) >> 4;
                            int gradDirFR = (ip.pFlag[frontRightPxl] & mGradDownDir) >> 4;
                            int gradDirFL = (ip.pFlag[frontLeftPxl] & mGradDownDir) >> 4;
                            // Doubling dir0 maps the 4-direction code onto the 8-direction
                            // gradient code, and the four targets are offsets of -1, -5, +1 and +5
                            // modulo 8. For dir0 1: X2 = 2, R1 = 1, R3 = 5, L1 = 3, L3 = 7.
                            int gradDirX2 = dir0 << 1;
                            int gradDirR1 = (gradDirX2 - 1) & 7;
                            int gradDirR3 = (gradDirX2 - 5) & 7;
                            int gradDirL1 = (gradDirX2 + 1) & 7;
                            int gradDirL3 = (gradDirX2 + 5) & 7;
                            // If neither the right or front-left test nor the left or front-right
                            // test matches, no direction can be chosen and testEx is thrown.
                            if (gradDirR == gradDirR1 || gradDirFL == gradDirR3)
                                dr = (dir0 + 3) & 3;
                            else if (gradDirL == gradDirL1 || gradDirFR == gradDirL3)
                                dr = (dir0 + 1) & 3;
                            else
                                throw testEx;
                        }
                        else
                            dr = (dir0 + 3) & 3;
                    }
                    else if (frontRightMark != rightMark)
                        dr = (dir0 + 1) & 3;
                    else
                        dr = dir0;
                    // Every successor starts where this step ends, at disp0 plus the increment for
                    // dir0, whatever its new direction.
                    return new ImageProcess.Edgel(disp0 + ip.dir4Inc[dir0], dr);

                }
            }

            /// <summary>
            /// Mirrors nextBasinEdgel with the pixels behind the step: here a match of back-left
            /// with right turns to (dir0 + 1) &amp; 3 and a differing back-right turns to (dir0 +
            /// 3) &amp; 3. The diagonal case tests the back-right and left codes against R1 and R3,
            /// and the back-left and right codes against L1 and L3.
            /// </summary>
            public unsafe Edgel preBasinEdgel
            {
                get
                {
                    int dr;
                    if (backLeftMark == rightMark)
                    {
                        if (backRightMark == leftMark)
                        {
                            int gradDirR = (ip.pFlag[rightPxl] & mGradDownDir) >> 4;
                            int gradDirL = (ip.pFlag[leftPxl] & mGradDownDir) >> 4;
                            int gradDirBR = (ip.pFlag[backRightPxl] & mGradDownDir) >> 4;
                            int gradDirBL = (ip.pFlag[backLeftPxl] & mGradDownDir) >> 4;
                            int gradDirX2 = dir0 << 1;
                            int gradDirR1 = (gradDirX2 - 1) & 7;
                            int gradDirR3 = (gradDirX2 - 5) & 7;
                            int gradDirL1 = (gradDirX2 + 1) & 7;
                            int gradDirL3 = (gradDirX2 + 5) & 7;
                            if (gradDirBR == gradDirR1 || gradDirL == gradDirR3)
                                dr = (dir0 + 3) & 3;
                            else if (gradDirBL == gradDirL1 || gradDirR == gradDirL3)
                                dr = (dir0 + 1) & 3;
                            else
                                throw testEx;
                        }
                        else
                            dr = (dir0 + 1) & 3;
                    }
                    else if (backRightMark != rightMark)
                        dr = (dir0 + 3) & 3;
                    else
                        dr = dir0;
                    // The step back uses the predecessor's own direction dr, so that predecessor
                    // plus dir4Inc[dr] lands on disp0 again, as nextBasinEdgel needs.
                    return new ImageProcess.Edgel(disp0 - ip.dir4Inc[dr], dr);

                }
            }

            /// <summary>
            /// Same turn rules as nextBasinEdgel but on merged basin labels, and in the diagonal
            /// case a failed first test falls back to (dir0 + 1) &amp; 3 instead of throwing. In
            /// dir0 - 1 &amp; 3 the subtraction binds before &amp;, so dir0 0 gives 3.
            /// </summary>
            public unsafe Edgel nextMergedBasinEdgel
            {
                get
                {
                    int di;
                    if (frontLeftMergedBasin == rightMergedBasin)
                    {
                        if(frontRightMergedBasin==leftMergedBasin)
                        {
                            int gradDirX2 = dir0 << 1;
                            if ((ip.pFlag[rightPxl] & mGradDownDir) >> 4 == ((gradDirX2 - 1) & 7) || (ip.pFlag[frontLeftPxl] & mGradDownDir) >> 4 == ((gradDirX2 - 5) & 7))
                                di = dir0 - 1 & 3;
                            else
                                di = dir0 + 1 & 3;
                        }
                        else
                            di = dir0 - 1 & 3;
                    }
                    else if (frontRightMergedBasin != rightMergedBasin)
                        di = dir0 + 1 & 3;
                    else
                        di = dir0;
                    return new Edgel(disp0 + ImageProcess.ip.dir4Inc[dir0], di);
                }
            }

            /// <summary>
            /// Same choice as nextMergedBasinEdgel on area labels; di starts as dir0, so the
            /// straight case needs no branch.
            /// </summary>
            public unsafe Edgel nextAreaEdgel
            {
                get
                {
                    int di = dir0;
                    if (frontLeftArea == rightArea)
                    {
                        if (frontRightArea == leftArea)
                        {
                            int gradDirX2 = dir0 << 1;
                            if ((ip.pFlag[rightPxl] & mGradDownDir) >> 4 == (gradDirX2 - 1 & 7) || (ip.pFlag[frontLeftPxl] & mGradDownDir) >> 4 == (gradDirX2 - 5 & 7))
                                di = dir0 - 1 & 3;
                            else
                                di = dir0 + 1 & 3;
                        }
                        else
                            di = dir0 - 1 & 3;
                    }
                    else if (frontRightArea != rightArea)
                        di = dir0 + 1 & 3;
                    return new Edgel(disp0 + ImageProcess.ip.dir4Inc[dir0], di);
                }
            }

            /// <summary>
            /// Region labels are compared with no diagonal gradient test, so a front-left match
            /// always wins over the front-right check. (dir0 + 3) % 4 equals (dir0 + 3) &amp; 3
            /// here because dir0 is not negative.
            /// </summary>
            public Edgel nextRegEdgel
            {
                get
                {
                    int dr;
                    if (frontLeftRegion == rightRegion)
                        dr = (dir0 + 3) % 4;
                    else if (frontRightRegion != rightRegion )
                        dr = (dir0 + 1) % 4;
                    else
                        dr = dir0;
                    return new Edgel(disp0 + ip.dir4Inc[dir0], dr);
                }
            }
            /// <summary>
            /// Backward walk on region labels with the same diagonal test as preBasinEdgel under
            /// shorter local names. (dir0 - 1) &amp; 3 in the else-if gives the same turn as (dir0
            /// + 3) &amp; 3.
            /// </summary>
            public unsafe Edgel preRegEdgel
            {
                get
                {
                    int dr;
                    if (backLeftRegion == rightRegion)
                    {
                        if(backRightRegion == leftRegion)
                        {
                            int sg = (ip.pFlag[rightPxl] & mGradDownDir) >> 4;
                            int fs = (ip.pFlag[leftPxl] & mGradDownDir) >> 4;
                            int fg = (ip.pFlag[backRightPxl] & mGradDownDir) >> 4;
                            int ff = (ip.pFlag[backLeftPxl] & mGradDownDir) >> 4;
                            int sd = dir0 << 1;
                            int s1 = (sd - 1) & 7;
                            int s3 = (sd - 5) & 7;
                            int f1 = (sd + 1) & 7;
                            int f3 = (sd + 5) & 7;
                            if (fg == s1 || fs == s3)
                                dr = (dir0 + 3) & 3;
                            else if (ff == f1 || sg == f3)
                                dr = (dir0 + 1) & 3;
                            else
                                throw ImageProcess.testEx;
                        }
                        else
                            dr = (dir0 + 1) & 3;
                    }
                    else if (backRightRegion != rightRegion)
                        dr = (dir0 - 1) & 3;
                    else
                        dr = dir0;
                    return new Edgel(disp0 - ip.dir4Inc[dr], dr);
                }
            }
            /// <summary>
            /// Layer labels, no diagonal test: a front-left match turns to (dir0 - 1) &amp; 3
            /// before front-right is looked at.
            /// </summary>
            public Edgel nextLayerEdgel
            {
                get
                {
                    int dr;
                    if (frontLeftLayer == rightLayer)
                        dr = (dir0 - 1) & 3;
                    else if (frontRightLayer != rightLayer)
                        dr = (dir0 + 1) & 3;
                    else
                        dr = dir0;
                    return new Edgel(disp0 + ip.dir4Inc[dir0], dr);
                }
            }
            /// <summary>
            /// Starts the next step at the end node disp1, not at disp0 plus an increment, and
            /// turns by the marks: a set pixel on the left of dir0 turns to (dir0 - 1) &amp; 3,
            /// else a set pixel on the right keeps dir0, else it turns to (dir0 + 1) &amp; 3.
            /// </summary>
            public unsafe Edgel nextLimitEdgel
            {
                get
                {
                    if (ip.pMark[disp1 + ip.nodeToLeftPxl[dir0]] != 0)
                        return new Edgel(disp1, (dir0 - 1) & 3);
                    else if (ip.pMark[disp1 + ip.nodeToRightPxl[dir0]] != 0)
                        return new Edgel(disp1, dir0);
                    else
                        return new Edgel(disp1, (dir0 + 1) & 3);
                }
            }
            /// <summary>
            /// Looks up the pixels on either side of dir1 from disp0, then returns a step that ends
            /// at disp0: its start is disp0 minus the increment of the direction it picks.
            /// </summary>
            public unsafe Edgel preLimitEdgel
            {
                get
                {
                    if (ip.pMark[disp0 + ip.nodeToRightPxl[dir1]] != 0)
                        return new Edgel(disp0 - ip.dir4Inc[(dir0 + 1) & 3], (dir0 + 1) & 3);
                    else if (ip.pMark[disp0 + ip.nodeToLeftPxl[dir1]] == 0)
                        return new Edgel(disp0 - ip.dir4Inc[(dir0 - 1) & 3], (dir0 - 1) & 3);
                    else
                        return new Edgel(disp0 - ip.dir4Inc[dir0], dir0);
                }
            }
            /// <summary>
            /// Sums, over the start pixel and the end pixel, the gradient value times a sine table
            /// entry at the angle between the pixel's gradient direction and the step's direction
            /// (dir0 * 64 in the same angular units).
            /// </summary>
            public unsafe int gradFlux
            {
                get
                {
                    // The cast keeps only the low 16 bits as a signed value; the direction is read
                    // from the bits under mGradDir.
                    int gradXY = (short)ip.pGradXY[disp0];
                    int angle = ((ip.pGradXY[disp0] & mGradDir) >> sGradDir) - dir0 * 64;
                    // Only one add or subtract of fRidgeE is done, so the index stays in the table
                    // only when the raw difference is within one period of the range.
                    if (angle < 0)
                        angle += fRidgeE;
                    if (angle >= fRidgeE)
                        angle -= fRidgeE;
                    int gradSin = gradXY * ImageProcess.SinS[angle];
                    gradXY = (short)ip.pGradXY[disp1];
                    angle = ((ip.pGradXY[disp1] & mGradDir) >> sGradDir) - dir0 * 64;
                    if (angle < 0)
                        angle += fRidgeE;
                    if (angle >= fRidgeE)
                        angle -= fRidgeE;
                    return gradSin + gradXY * ImageProcess.SinS[angle];
                }
            }
        }
    }
    #endregion
}
