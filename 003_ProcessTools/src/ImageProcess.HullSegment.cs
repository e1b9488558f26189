/*
 * Finds circular items in blob images by walking ridges, the chains of node-and-direction steps
 * stored as flag bits per node, and fitting circles to the contour around them. Ridgel packs a
 * node index and a 2-bit direction into one int and reads and writes its state in ip.pFlag, so
 * every copy of the struct sees the same flags. Ridge walks an ordered list of ridgels to flag
 * radius dips (MarkSaddles) and to trim or pick centers from its ends. RidgeCircle builds a center
 * from the two contour points beside one ridgel, then sums clipped contour sides into weight,
 * angle and radius totals. ShapeFilter runs the per-layer pipeline, keeps the item list and counts
 * items, passing items between filters in SameColors mode.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UMapString = System.String;
using UMapInt = System.Int32;
using UPoint = System.Drawing.Point;
using System.Drawing;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;
using static System.Math;

namespace ProcessTools {
    public partial class ImageProcess {
        #region Structures
        public partial class HullSegment {
            /// <summary>
            /// new Point(int) splits the packed int into X from the low 16 bits and Y from the high
            /// 16 bits. Dividing by 32 turns 1/32-pixel units into pixels, and the result is then
            /// shifted by ip.width / 2 on both axes.
            /// </summary>
            public PointF pointf1 => (new Point(p1)).Div(32f).Sub(ip.width / 2, ip.width / 2);
            public PointF stepf0 => (new Point(s0)).Div(32f);
            public PointF stepf1 => (new Point(s1)).Div(32f);

            /// <summary>
            /// Each point goes through ToInt and is stored as one packed int, which the float
            /// accessors above unpack again with new Point(int).
            /// </summary>
            public HullSegment( Point point0, Point step0, Point point1, Point step1, int stepCount ) {
                p0 = point0.ToInt();
                p1 = point1.ToInt();
                s0 = step0.ToInt();
                s1 = step1.ToInt();
                this.stepCount = stepCount;
            }

            /// <summary>
            /// Takes values that are already packed and stores them unchanged. The parameter order
            /// here is point0, step0, point1, step1.
            /// </summary>
            public HullSegment( int point0, int step0, int point1, int step1, int stepCount ) {
                p0 = point0;
                s0 = step0;
                p1 = point1;
                s1 = step1;
                this.stepCount = stepCount;
            }
        }

        /// <summary>
        /// Holds an ordered chain of ridgels. Their flags live in shared per-node storage, so marks
        /// set through list elements also show on any other Ridgel value with the same node and
        /// direction.
        /// </summary>
        public class Ridge {
            public List<Ridgel> ridgels;
            public int endNode;
            public int beginNode;

            public Ridge() {
                ridgels = new List<Ridgel>();
            }

            /// <summary>
            /// Flags ridgels whose radius dips: a ridgel is marked down when a reachable earlier
            /// one is more than 10% (f1) wider and nothing between them is narrower than 85% (f2)
            /// of it. l0 keeps indices with non-increasing radius, so its front is the widest
            /// recent one. l1 keeps indices with non-decreasing radius since that front, so its
            /// front is their minimum. Example: radii 20 then 17 with close centers gives a front
            /// of 20 &gt; 18.7 and a minimum of 17 &gt; 14.45, so the second ridgel is marked.
            /// </summary>
            public void MarkSaddles() {
                float f0 = 1.00f;
                float f1 = 1.10f;
                float f2 = 0.85f;
                List<int> l0 = new List<int>();
                List<int> l1 = new List<int>();
                l0.Add(0);
                l1.Add(0);

                Ridgel inv, last0, last1;
                for( int currIdx = 1; currIdx < ridgels.Count; currIdx++ ) {
                    inv = ridgels[currIdx];
                    last0 = ridgels[l0[0]];
                    // At most one front entry is dropped per step, once its circle no longer
                    // reaches the current one (center distance above the sum of radii with f0 =
                    // 1). l0 can become empty here, but the Add below refills it before the next
                    // read.
                    if( last0.center.Dist(inv.center) > last0.rad0 + inv.rad0 * f0 ) {
                        l0.RemoveAt(0);
                    }
                    for( int pos = 0; pos < l0.Count; ) {
                        last0 = ridgels[l0[pos]];
                        if( last0.rad0 < inv.rad0 ) {
                            l0.RemoveAt(pos);
                        }
                        else {
                            pos++;
                        }
                    }
                    l0.Add(currIdx);
                    // Drops minima that come before the current widest index, so l1 covers only
                    // the stretch after that peak.
                    while( l1.Count > 0 && l1[0] < l0[0] ) {
                        l1.RemoveAt(0);
                    }
                    for( int pos = 0; pos < l1.Count; ) {
                        last1 = ridgels[l1[pos]];
                        if( last1.rad0 > inv.rad0 ) {
                            l1.RemoveAt(pos);
                        }
                        else {
                            pos++;
                        }
                    }
                    l1.Add(currIdx);
                    last0 = ridgels[l0[0]];
                    last1 = ridgels[l1[0]];
                    // Because the current index was just added to l1, last1.rad0 never exceeds
                    // inv.rad0. The test therefore means the minimum after the peak lies between
                    // 85% and 100% of the current radius.
                    if( last0.rad0 > inv.rad0 * f1 && last1.rad0 > inv.rad0 * f2 ) {
                        inv.isDown = true;
                    }
                }

                // The second pass repeats the scan from the far end on each ridgel's inverse, so
                // dips are marked in both walking directions. A ridgel marked in both passes then
                // reports isDiscarded.
                l0.Clear();
                l0.Add(ridgels.Count-1);
                l1.Clear();
                l1.Add(ridgels.Count-1);
                for( int currIdx = ridgels.Count-2; currIdx >= 0; currIdx-- ) {
                    // The window still indexes ridgels in forward order for last0 and last1, while
                    // the current element is the inverse ridgel.
                    inv = ridgels[currIdx].inverse;
                    last0 = ridgels[l0[0]];
                    if( last0.center.Dist(inv.center) > last0.rad0 + inv.rad0 * f0 ) {
                        l0.RemoveAt(0);
                    }
                    for( int pos = 0; pos < l0.Count; ) {
                        last0 = ridgels[l0[pos]];
                        if( last0.rad0 < inv.rad0 ) {
                            l0.RemoveAt(pos);
                        }
                        else {
                            pos++;
                        }
                    }
                    l0.Add(currIdx);
                    // Indices now decrease, so stale minima are those with a larger index than the
                    // peak.
                    while( l1.Count > 0 && l1[0] > l0[0] ) {
                        l1.RemoveAt(0);
                    }
                    for( int pos = 0; pos < l1.Count; ) {
                        last1 = ridgels[l1[pos]];
                        if( last1.rad0 > inv.rad0 ) {
                            l1.RemoveAt(pos);
                        }
                        else {
                            pos++;
                        }
                    }
                    l1.Add(currIdx);
                    last0 = ridgels[l0[0]];
                    last1 = ridgels[l1[0]];
                    if( last0.rad0 > inv.rad0 * f1 && last1.rad0 > inv.rad0 * f2 ) {
                        inv.isDown = true;
                    }
                }
            }

            /// <summary>
            /// Returns up to two centers, one for each ridge end that is a begin ridgel. ridgels[0]
            /// is read, so the list must hold at least one ridgel. A one-ridgel ridge yields its
            /// own center with no trimming.
            /// </summary>
            public List<WCenter> GetCenters( float radTol ) {
                List<WCenter> wcl = new List<WCenter>();
                Ridgel ridgel;

                if( ridgels.Count == 1 ) {
                    wcl.Add(new WCenter(ridgels[0]));
                    return wcl;
                }

                int end = 0;
                ridgel = ridgels[0];
                if( ridgel.isBegin ) {
                    // end is 0, the same node as Ridgel.Empty, so the walk stops only when the
                    // chain runs out. Results with node 0 are skipped.
                    Ridgel tRidgel = TrimedRidgel(ridgel, radTol, end);
                    if( tRidgel.node != 0 ) {
                        wcl.Add(new WCenter(tRidgel));
                    }
                }

                // The last element's inverse is the begin ridgel when the chain is walked from the
                // other end.
                ridgel = ridgels[ridgels.Count-1].inverse;
                if( ridgel.isBegin ) {
                    Ridgel tRidgel = TrimedRidgel(ridgel, radTol, end);
                    if( tRidgel.node != 0 ) {
                        wcl.Add(new WCenter(tRidgel));
                    }
                }
                return wcl;
            }

            /// <summary>
            /// Walks next from the start ridgel and returns the last ridgel passed before growth
            /// stops. A radius drop below the start radius returns that ridgel, or Empty if no step
            /// was made yet. A step also stops when the start circle no longer fits inside the next
            /// circle scaled by radTol. Example: start rad0 10, next rad0 16 at distance 8, radTol
            /// 1.1 gives 17.6 &lt; 18, so the walk stops.
            /// </summary>
            Ridgel TrimedRidgel( Ridgel ridgel, float radTol, int end ) {
                Ridgel curr = ridgel;
                Ridgel last = curr;
                int currRad0 = curr.rad0;
                Ridgel next;
                for( next = ridgel.next; next.node != 0; next = next.next ) {
                    if( next.node == end ) {
                        return Ridgel.Empty;
                    }
                    if( next.rad0 < currRad0 ) {
                        if( last.node != curr.node ) {
                            return last;
                        }
                        else {
                            return Ridgel.Empty;
                        }
                    }
                    int dist = next.center.Dist(curr.center);
                    if( next.rad0 * radTol < dist + curr.rad0 ) {
                        return last;
                    }
                    last = next;
                }
                // The loop exits only when next.node is 0, so this branch returns last.
                if( next.node == 0 ) {
                    return last;
                }
                else {
                    return Ridgel.Empty;
                }
            }

            /// <summary>
            /// Trims from each end that is a begin ridgel. A single-ridgel ridge is marked trimmed
            /// directly, in its forward direction if that is a begin, otherwise in its inverse
            /// direction.
            /// </summary>
            public void TrimEnds( float radTol ) {
                Ridgel ridgel = ridgels[0];
                if( ridgels.Count == 1 ) {
                    if( ridgel.isBegin ) {
                        ridgel.isTrim = true;
                        return;
                    }
                    ridgel = ridgel.inverse;
                    if( ridgel.isBegin ) {
                        ridgel.isTrim = true;
                    }
                    return;
                }

                if( ridgel.isBegin ) {
                    Trim(ridgel, radTol);
                }

                ridgel = ridgels[ridgels.Count-1].inverse;
                if( ridgel.isBegin ) {
                    Trim(ridgel, radTol);
                }
            }

            /// <summary>
            /// Walks inward like TrimedRidgel, but changes flags instead of returning a result.
            /// Each ridgel stepped past, starting with ridgel0, is Discarded in both directions,
            /// and the ridgel where the walk stops gets isTrim. Meeting an already-trimmed ridgel
            /// stops the walk without marking anything. A radius drop on the very first step leaves
            /// everything unmarked.
            /// </summary>
            void Trim( Ridgel ridgel0, float radTol ) {
                Ridgel last = ridgel0;
                int curr = ridgel0.rad0;
                Ridgel ridgel1;
                for( ridgel1 = ridgel0.next; ridgel1.node != 0; ridgel1 = ridgel1.next ) {
                    if( ridgel1.isTrim ) {
                        break;
                    }
                    if( ridgel1.rad0 < curr ) {
                        if( last.node == ridgel0.node ) {
                            break;
                        }
                        last.isTrim = true;
                        break;
                    }
                    int dist = ridgel1.center.Dist(ridgel0.center);
                    if( ridgel1.rad0 * radTol < dist + ridgel0.rad0 ) {
                        last.isTrim = true;
                        break;
                    }
                    last.Discard();
                    last = ridgel1;
                }
                // Reaching the end of the chain marks the last ridgel reached as trimmed. A break
                // taken inside the loop leaves ridgel1 on a nonzero node, so this does not fire
                // after a break.
                if( ridgel1.node == 0 ) {
                    last.isTrim = true;
                }
            }
        }

        public class RidgeTree {
            public List<Ridge> ridges;
            public RidgeTree() {
                ridges = new List<Ridge>();
            }
        }

        #endregion

        [DebuggerDisplay("center {node}.{dir}")]
        public class RidgeCircle {
            public enum CountedBy {
                Nothing = 0, Weight = 1, Size = 2,
            }
            
            public enum DiscardedBy {
                Nothing = 0, Saddle = 1, Ovlap = 2,
            }

            public RidgeCircle.CountedBy countedBy;
            public RidgeCircle.DiscardedBy discardedBy;
            public Blob blob;
            public Ridgel ridgel;
            public List<CenterSide> sideList;
            public List<WCenter> mergedList;

            public Point fittedCenter;
            public int distRadius;
            public int wSum;      // contour weight
            public int wrSum;     // weighted radius sum
            public int ovlap;     // overlapping area
            public int ovlap1;
            public int aSum;      // angle sum of contour points

            public RidgeCircle merging;
            public int circleIdx;
            public Point contLeft;
            public Point contRight;

            /// <summary>
            /// Overlap area divided by the squared fitted radius, compared against the filter's
            /// maxOvlap by accepted and discarded below. totOvlap uses ovlap and sureOvlap uses
            /// ovlap1.
            /// </summary>
            public float totOvlap => (float)ovlap / (fittedRadius * fittedRadius);
            public float sureOvlap => (float)ovlap1 / (fittedRadius * fittedRadius);

            public int angle360 => aSum * 360 / 12868;  // 0 - 360
            public float contCoef => (float)(wSum / 1608.495438637974);  // 0 - 1

            /// <summary>
            /// Approximates the lens area of two fitted circles as depth × sqrt(depth × (minRad −
            /// depth/4)). Example: radii 10 and 10 at distance 16 give depth 4, s = sqrt(4 × 9) =
            /// 6, and a result of 24. Circles that do not overlap return 0.
            /// </summary>
            public int Ovlap( RidgeCircle center ) {
                int dist = fittedCenter.Dist(center.fittedCenter);
                int overlap = fittedRadius + center.fittedRadius - dist;
                if( overlap <= 0 ) {
                    return 0;
                }
                int minRad = Min(fittedRadius, center.fittedRadius);
                int s = (int)Sqrt(overlap * (minRad - overlap / 4f));
                return overlap * s;
            }

            public float maxOvlap => blob.filter.shapeFilter.maxOvlap;
            public bool accepted => totOvlap <= maxOvlap;
            public bool discarded => sureOvlap > maxOvlap;
            /// <summary>
            /// wrSum holds weight × (sum of two endpoint distances), so dividing by 2 × wSum gives
            /// the weighted mean distance, and adding wSum first rounds it. Example: wSum 10 and
            /// wrSum 610 give 620 / 20 = 31 for a mean of 30.5.
            /// </summary>
            public int fittedRadius => (wrSum + wSum) / (wSum * 2);
            public int node => ridgel.node;
            public int dir => ridgel.dir;

            /// <summary>
            /// Looks up the contour point orthogonal to the pixel on each side of the ridgel node,
            /// together with the contour side it lies on. The center is p1 shifted along X for odd
            /// dir or along Y for even dir, by the amount ip.EquidistantX or ip.EquidistantY
            /// derives from the two contour vectors. distRadius is the distance to the right
            /// contour point and sets the search radii for the contour walk.
            /// </summary>
            public RidgeCircle( Blob blob, Ridgel ridgel ) {
                this.blob = blob;
                this.ridgel = ridgel;
                sideList = new List<CenterSide>();
                mergedList = new List<WCenter>();
                int rightNode = node + ip.nodeToRightPxl[dir];
                int leftNode = node + ip.nodeToLeftPxl[dir];
                Side rightSide, leftSide;
                contRight = ip.GetOrtContourPoint(rightNode, out rightSide);
                contLeft = ip.GetOrtContourPoint(leftNode, out leftSide);
                Point p1 = ip.PxlToPoint32(rightNode);
                Point p0 = ip.PxlToPoint32(leftNode);
                if( (dir & 1) == 1 ) {
                    fittedCenter = p1.Sum(ip.EquidistantX(contRight.Sub(p1), contLeft.Sub(p1)), 0);
                } else {
                    fittedCenter = p1.Sum(0, ip.EquidistantY(contRight.Sub(p1), contLeft.Sub(p1)));
                }
                distRadius = contRight.Sub(fittedCenter).Module();
                RidgeWeightedContour(rightSide, leftSide);
            }

            /// <summary>
            /// Walks contour sides first from rightSide and then from leftSide, adding each clipped
            /// side to the totals. rMax is distRadius × 1.5 and rEnd is distRadius × 300/256, so
            /// distRadius 64 gives 96 and 75. rEndSqr is passed in EvaluateSide's second position,
            /// so it serves as that method's clipping radius, and rMaxSqr decides whether the walk
            /// continues.
            /// </summary>
            private void RidgeWeightedContour( Side rightSide, Side leftSide ) {
                int minPixelSize = 384;
                int minPxlLineSize = 300;
                int rMax = distRadius * minPixelSize >> 8;
                int rMaxSqr = rMax * rMax;
                int rEnd = distRadius * minPxlLineSize >> 8;
                int rEndSqr = rEnd * rEnd;
                Side side0, curr;
                Side fenceside = null;

                // A backward walk from the side before the start is queued only when the start
                // side begins within rMax of the center.
                if( fittedCenter.DistSqr(rightSide.p0) <= rMaxSqr ) {
                    side0 = rightSide.preSide;
                } else {
                    side0 = null;
                }

                aSum = wSum = wrSum = 0;
                bool backward = false;
                curr = fenceside = rightSide;
                while( true ) {
                    if( EvaluateSide(curr, rEndSqr, rMaxSqr, backward) ) {
                        if( backward ) {
                            curr = curr.preSide;
                        }
                        else {
                            curr = curr.nextSide;
                            // Going all the way round back to the fence side ends the whole walk,
                            // so the left side is not processed separately after that.
                            if( curr.node0 == fenceside.node0 ) {
                                break;
                            }
                        }
                        continue;
                    }

                    // After the forward run stops, the queued backward run from the side before
                    // the start is taken once.
                    if( side0 != null ) {
                        curr = side0;
                        backward = true;
                        side0 = null;
                        continue;
                    }

                    // Both starting sides are done. Otherwise the same forward-then-backward walk
                    // restarts from leftSide.
                    if( fenceside == leftSide ) {
                        break;
                    }

                    if( fittedCenter.DistSqr(leftSide.p0) <= rMaxSqr ) {
                        side0 = leftSide.preSide;
                    } else {
                        side0 = null;
                    }

                    backward = false;
                    curr = fenceside = leftSide;
                }
            }

            /// <summary>
            /// Adds one contour side clipped to the circle of squared radius rMaxSqr to the totals
            /// and returns whether the walk should continue past it. Sides whose cross product with
            /// the vector from p0 to the center is not positive are skipped, and returning false
            /// stops the walk in that direction.
            /// </summary>
            private bool EvaluateSide( Side side, int rMaxSqr, int rEndSqr, 
                                       bool backward ) {
                int distR, distL, dist, dist2, a0, a1, angle;
                Point distBeg, t1, t2;
                bool distBegOut, distEndOut;
                float scaleHorz = blob.filter.shapeFilter.coefW;
                float horzRryVert = 256f / scaleHorz;

                distBeg = fittedCenter.Sub(side.p0);
                if( side.vect.CrossProd(distBeg) <= 0 ) {
                    return false;
                }
                Point vec1 = side.p1.Sub(fittedCenter);
                distL = vec1.ModuleSqr();

                dist2 = fittedCenter.ToLineDistSqr(side.p0, side.p1);
                distR = distBeg.ModuleSqr();
                distBegOut = distR > rMaxSqr;
                distEndOut = distL > rMaxSqr;
                // distBegFwd is true when the center's foot on the line lies before p0. distEndFwd
                // is true when p1 lies before that foot.
                bool distBegFwd = distBeg.DotProd(side.vect) < 0;
                bool distEndFwd = vec1.DotProd(side.vect) < 0;
                // The center's projection scaled back onto side.vect gives t2, the foot of the
                // perpendicular from the center.
                long proj2 = distBeg.DotProd(side.vect);
                long dotVect = side.lengthSqr;
                int ovlVectX = (int)(side.vect.X * proj2 / dotVect);
                int ovlVectY = (int)(side.vect.Y * proj2 / dotVect);
                t2 = side.p0.Sum(ovlVectX, ovlVectY);

                dist2 = fittedCenter.ToLineDistSqr(side.p0, side.p1);
                dist = intSqrt(dist2);
                // A side counts when an endpoint lies inside the circle, or when the foot falls
                // between both outside endpoints and the line passes inside the circle.
                if( !distBegOut || !distEndOut ||
                    !distBegFwd && !distEndFwd && dist2 < rMaxSqr ) {
                    // a0 and a1 are signed distances along the line from the foot to the clipped
                    // ends. They are negative when the foot lies beyond that end, so those parts
                    // subtract.
                    a0 = distBegOut ? intSqrt(rMaxSqr-dist2) : 
                                      intSqrt(distR-dist2);
                    if( distBegFwd ) a0 = -a0;
                    // t1 is computed from the foot before t2 is overwritten with the clipped end
                    // point.
                    t1 = distBegOut ? t2.Sub(side.vect.Mult(a0).Div(side.length)) :
                                      side.p0;
                    a1 = distEndOut ? intSqrt(rMaxSqr-dist2) :
                                      intSqrt(distL-dist2);
                    if( distEndFwd ) a1 = -a1;
                    t2 = distEndOut ? t2.Sum(side.vect.Mult(a1).Div(side.length)) :
                                      side.p1;

                    // Each end adds 256 × atan(a / dist) to the angle. Example: dist 32 and a0 =
                    // a1 = 32 give 201 + 201 = 402.
                    int aa0 = (int)(256 * Atan2(a0, dist));
                    int aa1 = (int)(256 * Atan2(a1, dist));
                    angle = aa0 + aa1;
                    // The weight repeats the angle sum with the along-line part stretched by coefW
                    // and the result scaled by 256 / coefW, so coefW 2 uses a factor of 128.
                    a0 = (int)(horzRryVert * Atan2(a0 * scaleHorz, dist));
                    a1 = (int)(horzRryVert * Atan2(a1 * scaleHorz, dist));
                    dist = a0 + a1;

                    sideList.Add(new CenterSide(t1, t2, angle, dist));
                    aSum += angle;
                    wSum += dist;
                    wrSum += dist * (t1.Sub(fittedCenter).Module() + t2.Sub(fittedCenter).Module());
                }

                // A backward walk continues while p0 stays within the limit, and a forward walk
                // continues while p1 does.
                if( backward ) {
                    return distR <= rEndSqr;
                } else {
                    return distL <= rEndSqr;
                }
            }
        }

        [DebuggerDisplay("p0 {p0}, p1 {p1}, w {weight}")]
        public class CenterSide {
            public Point p0, p1;
            public int angle;
            public int weight;
            public int angle360 => angle * 360 / 12868;  // 0 - 360

            public CenterSide( Point p0, Point p1, int angle, int weight ) {
                this.p0 = p0;
                this.p1 = p1;
                this.angle = angle;
                this.weight = weight;
            }
        }

        [DebuggerDisplay("Ridgel {node}.{dir}, {rad0}")]
        public struct Ridgel {
            public const int mNode = 0xFFFFFF;
            public const int mDir = 0x03000000;
            public const int sDir = 24;
            private static int[] mask = { 0xB00, 0x700, 0xE00, 0xD00 };
            public static Ridgel Empty = new Ridgel(0,0);
            public int val;
            public int node => val & mNode;   // node -> next
            public int dir => (val & mDir) >> 24;
            public int pxlRight => node + ip.nodeToRightPxl[dir];
            public int pxlLeft => node + ip.nodeToLeftPxl[dir];
            public Point pointRight => ip.PxlToPoint32(pxlRight);
            public Point pointLeft => ip.PxlToPoint32(pxlLeft);

            public unsafe Point radRight => new Point(ip.pDist[pxlRight]);
            public unsafe Point radLeft => new Point(ip.pDist[pxlLeft]);
            public Point contRight => pointRight.Sub(radRight);
            public Point contLeft => pointLeft.Sub(radLeft);
            /// <summary>
            /// The same edge seen from the neighbouring node: one step along dir4Inc[dir], with the
            /// direction turned by 2 modulo 4, so 1 becomes 3 and 3 becomes 1.
            /// </summary>
            public Ridgel inverse => new Ridgel(node + ip.dir4Inc[dir], (dir + 2) & 3);
            public Ridgel pre => inverse.next;

            /// <summary>
            /// One down bit per direction, taken from fDown, in the node's pFlag word. Setting it
            /// through any copy affects all copies.
            /// </summary>
            public unsafe bool isDown {
                get => (ip.pFlag[node] & fDown[dir]) != 0;
                set {
                    if( value ) ip.pFlag[node] |= fDown[dir];
                    else ip.pFlag[node] &= ~fDown[dir];
                }
            }

            /// <summary>
            /// This bit is per node, so both directions of one node share the trim mark.
            /// </summary>
            public unsafe bool isTrim {
                get => (ip.pFlag[node] & 0x10000000) != 0;
                set {
                    if( value ) ip.pFlag[node] |= 0x10000000;
                    else ip.pFlag[node] &= ~0x10000000;
                }
            }

            public bool isDiscarded => this.isDown && this.inverse.isDown;

            /// <summary>
            /// Sets the down bit on this ridgel and on its inverse, which makes isDiscarded true.
            /// </summary>
            public unsafe void Discard() {
                ip.pFlag[node] |= fDown[dir];
                ip.pFlag[node + ip.dir4Inc[dir]] |= fDown[(dir + 2) & 3];
            }

            /// <summary>
            /// True only when this direction's bit is the only one set under mRidge.
            /// </summary>
            public unsafe bool isBegin => (ip.pFlag[node] & mRidge) == (fRidge[dir]);
            public bool isEnd => inverse.isBegin;
            /// <summary>
            /// Built the same way as the RidgeCircle center. Each access recomputes the pixel,
            /// distance and contour points, and rad0 recomputes the center each time too.
            /// </summary>
            public Point center {
                get {
                    if( (dir & 1) == 1 ) {
                        return pointRight.Sum(ip.EquidistantX(contRight.Sub(pointRight), contLeft.Sub(pointRight)), 0);
                    } else {
                        return pointRight.Sum(0, ip.EquidistantY(contRight.Sub(pointRight), contLeft.Sub(pointRight)));
                    }
                }
            }
            public int rad0 => center.Sub(contRight).Module();

            public static bool Contains( int node, int dir ) {
                return (ip.flagMap[node] & fRidge[dir]) != 0;
            }

            public static bool TryGet( int edgel, out Ridgel ridgel ) {
                // Splits a packed value into node (low 24 bits) and dir (bits from 24 up).
                return TryGet(edgel & 0xFFFFFF, edgel >> 24, out ridgel); 
            }

            public static bool TryGet( int node, int dir, out Ridgel ridgel ) {
                if( (ip.flagMap[node] & fRidge[dir]) == 0 ) {
                    ridgel = Empty;
                    return false;
                }
                ridgel = new Ridgel(node, dir);
                return true;
            }

            public Ridgel(int val) {
                this.val = val;
            }

            public Ridgel( int node, int dir ) {
                val = node | (dir << 24);
            }

            /// <summary>
            /// Steps to the neighbouring node and keeps only the bits in mask[dir]. A result of
            /// exactly 0x100, 0x200, 0x400 or 0x800 selects direction 0 to 3, and any other result
            /// ends the chain with Empty.
            /// </summary>
            public unsafe Ridgel next {
                get {
                    int nextNode = node + ip.dir4Inc[dir];
                    switch( ip.pFlag[nextNode] & mask[dir] ) {
                       case 0x100:
                            return new Ridgel(nextNode, 0);
                       case 0x200:
                            return new Ridgel(nextNode, 1);
                       case 0x400:
                            return new Ridgel(nextNode, 2);
                       case 0x800:
                            return new Ridgel(nextNode, 3);
                    }
                    return Empty;
                }
            }
        }

        [DebuggerDisplay("WCenter {node}.{dir}, rad {rad0}, relOvlap {relOvlap}")]
        public class WCenter {
            public Ridgel ridgel;
            public Point center;     // center coordinates in pixel32
            public int rad0;         // raw radius
            public List<WCenter> mergedList;
            public int ovlap;

            public float relOvlap => (float)ovlap / (rad0 * rad0);
            public int node => ridgel.node;
            public int dir => ridgel.dir;

            public WCenter( Ridgel ridgel ) {
                this.ridgel = ridgel;
                this.center = ridgel.center;
                this.rad0 = ridgel.rad0;
                this.mergedList = new List<WCenter>();
            }

            /// <summary>
            /// Adds this center's share of overlap with another center to ovlap and returns whether
            /// they overlap. Coincident centers add 4 × rad0².
            /// </summary>
            public bool SetOverlapping( WCenter wCenter ) {
                int dist = center.Dist(wCenter.center);
                if( dist == 0 ) {
                    ovlap += rad0 * rad0 * 4;
                    return true;
                }
                int rad = rad0 + wCenter.rad0 - dist;
                if( rad <= 0 ) {
                    return false;
                }
                int h = (int)(longSqrt((long)rad * (-rad0 + wCenter.rad0 + dist) * (rad0 - wCenter.rad0 + dist) * (rad0 + wCenter.rad0 + dist)) / dist);
                // h is half of sqrt(rad × (4 × rad0 − rad)), rounded. Example: rad0 10, other
                // radius 10, distance 16 give rad 4, sqrt(144) = 12, h = 13 >> 1 = 6, and ovlap
                // grows by 24.
                h = intSqrt(rad * (4 * rad0 - rad)) + 1 >> 1;
                ovlap += rad * h;
                return true;
            }

            public int GetMerit( int ovlapWeight ) {
                // A larger radius raises the merit, and accumulated overlap, scaled by fFixed /
                // 256, lowers it.
                return rad0 * rad0 - ((fFixed * ovlap) >> 8);
            }
        }

        [DebuggerDisplay("side {node0}, {node1}")]
        public class Side {
            public int node0, node1;
            public Point p0 => ip.NodeToPoint32(node0);
            public Point p1 => ip.NodeToPoint32(node1);
            public Point vect => p1.Sub(p0);
            public Side( int node0, int node1 ) {
                this.node0 = node0;
                this.node1 = node1;
            }
            public int lengthSqr => p0.Sub(p1).ModuleSqr();
            public int length => p0.Sub(p1).Module();
            public Side nextSide => ip.SideForward(node1);
            public Side preSide => ip.SideBackward(node0);
            public int AngleS( Side side ) {
                // Passes the dot product first and the cross product second to Atan2S.
                return Atan2S(vect.DotProd(side.vect), vect.CrossProd(side.vect));
            }
        };

        public partial class ShapeFilter {
            public ColorFilter colorFilter;
            public int ridgeAngle;
            public bool fillHoles;
            public float maxBlobSize;
            public float maxOvlap;
            public float minDist;
            public float minRelSize;
            public float coefW = 2f;   // ellipticity
            public int countedColonies;
            public float countedVolume;
            public List<BlobCircle> itemList { get; set; }

            public ShapeFilter( ColorFilter colorFilter ) {
                this.colorFilter = colorFilter;
                itemList = new List<BlobCircle>();
            }

            /// <summary>
            /// Clears counted on all items. In SameColors mode it then moves them all to the
            /// nearest earlier filter outside that mode. The backward walk relies on such a filter
            /// existing at a lower index.
            /// </summary>
            public void InvalidateAllItems() {
                foreach( BlobCircle item in itemList ) {
                    item.counted = false;
                }
                if( colorFilter.idx > 0 && colorFilter.mode == CountMode.SameColors ) {
                    int idx0 = colorFilter.idx - 1;
                    ColorFilter filter;
                    for( filter = ip.colorFilterList[idx0]; 
                        filter.mode == CountMode.SameColors;
                        filter = ip.colorFilterList[--idx0] ) {
                    }
                    filter.shapeFilter.itemList.AddRange(itemList);
                    itemList.Clear();
                }
            }

            /// <summary>
            /// Initializes blob flags and the aux map once, then analyses each layer of the joint.
            /// The debug layer, if present, is analysed after all others.
            /// </summary>
            private void BuildProfilePeakList() {            // calls ip.SetBlobProfileFlags, CollectRidges
                int[] pxlRun = ip.largeROI.PxlRunX;
                ip.InitBlobFlags(pxlRun);
                ip.InitAuxMap();

                Layer debugLayer = null;
                foreach( Layer layer in colorFilter.countJoint ) {
                    if( layer.id == ip.debugLayerId )
                        debugLayer = layer;
                    else
                        ShapeAnalysis(maxBlobSize, fillHoles, maxOvlap, minDist, ridgeAngle, minRelSize, pxlRun, layer);
                }
                if( debugLayer != null ) {
                    ShapeAnalysis(maxBlobSize, fillHoles, maxOvlap, minDist, ridgeAngle, minRelSize, pxlRun, debugLayer);
                }
            }

            private void ShapeAnalysis( float maxBlobSize, bool fillHoles, float maxOvlap, float minDist,
                    int ridgeAngle, float minRelSize, int[] pxlRun, Layer layer ) {
                // Stays 0 and is passed as is to SetPrimaryCenters.
                float log2blobSize = 0f;
                // Each step builds on the maps the previous one set: hull flags, then the distance
                // map, then profile flags, then collected ridges.
                ip.SetDistanceHullFlags(pxlRun, layer, maxBlobSize, fillHoles);
                ip.BuildBlobDistanceMap(pxlRun);
                ip.SetBlobProfileFlags(pxlRun, ridgeAngle);
                ip.CollectRidges(pxlRun);

                foreach( Blob blob in layer.blobList ) {
                    // minDist is converted to 1/32-pixel units before center selection, and the
                    // discards then run on those centers.
                    blob.SetPrimaryCenters((int)(minDist * 32), maxOvlap, log2blobSize);
                    blob.DiscardSmaller(minRelSize);
                    blob.DiscardNearer(minDist);
                    itemList.AddRange(blob.BuildDistCenterItems());
                }
            }

            /// <summary>
            /// Starts from an empty item list and an empty BlobKernel.list. Modes other than
            /// Profile and Peak leave the list empty.
            /// </summary>
            public void BuildItemList( ShapeMode shapeMode ) {
                itemList.Clear();
                BlobKernel.list.Clear();

                switch( shapeMode ) {
                    case ShapeMode.Profile:
                        BuildProfilePeakList();
                        break;
                    case ShapeMode.Peak:
                        BuildDistancePeakList();
                        break;
                }
            }

            /// <summary>
            /// Same layer order as the profile path, but items come straight from GetBlobCircleList
            /// with no profile or ridge step.
            /// </summary>
            private void BuildDistancePeakList() {
                int[] pxlRun = ip.largeROI.PxlRunX;
                Layer debugLayer = null;

                foreach( Layer layer in colorFilter.countJoint ) {
                    if( layer.id == ip.debugLayerId )
                        debugLayer = layer;
                    else {
                        ip.SetDistanceHullFlags(pxlRun, layer, maxBlobSize, fillHoles);
                        ip.BuildBlobDistanceMap(pxlRun);
                        itemList.AddRange(ip.GetBlobCircleList(pxlRun));
                    }
                }
                if( debugLayer != null ) {
                    ip.SetDistanceHullFlags(pxlRun, debugLayer, maxBlobSize, fillHoles);
                    ip.BuildBlobDistanceMap(pxlRun);
                    itemList.AddRange(ip.GetBlobCircleList(pxlRun));
                }
            }

            /// <summary>
            /// In SameColors mode it first takes back the items the previous filter left uncounted.
            /// Paired with InvalidateAllItems, this lets each such filter claim what the one before
            /// it did not count. Only the filter at idx − 1 is checked.
            /// </summary>
            public int ValidateItems( ImageROI countArea, float maxDiam, float minDiam ) {
                if( colorFilter.idx > 0 && colorFilter.mode == CountMode.SameColors ) {
                    ColorFilter filter = ip.colorFilterList[colorFilter.idx - 1];
                    for( int pos = 0; pos < filter.shapeFilter.itemList.Count; ) {
                        BlobCircle item = filter.shapeFilter.itemList[pos];
                        if( !item.counted ) {
                            filter.shapeFilter.itemList.Remove(item);
                            itemList.Add(item);
                        } else {
                            pos++;
                        }
                    }
                }

                int count = 0;
                foreach( BlobCircle item in itemList ) {
                    if( item.noCount || !countArea.Contains(item.mergeCenter) )
                        continue;
                    // Diameter must lie strictly between the limits, and added items count
                    // whatever their size. Items that fail are not reset to uncounted here.
                    if(item.diameter < maxDiam && item.diameter > minDiam || item.added) {
                        count++;
                        item.counted = true;
                    }
                }
                return count;
            }

            public void AddBlobCircles( List<BlobCircle> blobCircles ) {
                itemList.AddRange(blobCircles);
            }

            public void ClearBlobCircleList() {
                itemList.Clear();
            }

            public bool IsItem( PointF cPoint ) {
                return false;
            }

            /// <summary>
            /// Adds unmerged circles whose diameter lies strictly between minDiam and maxDiam. A
            /// null or empty list adds nothing.
            /// </summary>
            public void GetColonies( Blob blob, float maxDiam, float minDiam ) {
                if( blob.blobCircleList == null || blob.blobCircleList.Count == 0 )
                    return;
                for( int pos = 0; pos < blob.blobCircleList.Count; pos++ ) {
                    if( !blob.blobCircleList[pos].merged &&
                        blob.blobCircleList[pos].diameter > minDiam &&
                        blob.blobCircleList[pos].diameter < maxDiam ) {
                        itemList.Add(blob.blobCircleList[pos]);
                    }
                }
            }

            /// <summary>
            /// The item's mergeCenter is set to the clicked point so the count-area test and
            /// RemoveItem can find it.
            /// </summary>
            public void AddItem( Blob blob, PointF cPoint ) {
                BlobCircle bc = new BlobCircle(cPoint, -1f);
                bc.mergeCenter = cPoint;
                itemList.Add(bc);
            }

            /// <summary>
            /// Marks the nearest countable item within 6 units (squared distance under 36) as
            /// noCount instead of removing it. On ties the first one found is kept.
            /// </summary>
            public void RemoveItem( PointF cPoint ) {
                float dist;
                float distMin = 6f * 6f;
                BlobCircle minItem = null;
                foreach( BlobCircle item in itemList ) {
                    if( item.noCount )
                        continue;
                    dist = cPoint.DistSqr(item.mergeCenter);
                    if( dist < distMin ) {
                        distMin = dist;
                        minItem = item;
                    }
                }
                if( minItem != null ) {
                    minItem.noCount = true;
                }
            }

            public void UpdateCountRegion( ImageROI countRegion ) {
                foreach( BlobCircle item in itemList ) {
                    // Uses center rather than mergeCenter, and overwrites the mark for every item.
                    item.inLimits = countRegion.Contains(new PointF(item.center.X, item.center.Y));
                }
            }

            public void ClearAllCircleInLimitsMarks() {
                foreach( BlobCircle item in itemList ) {
                    item.inLimits = false;
                }
            }

            /// <summary>
            /// Sets inLimits only for items inside the region and never clears it, so marks left
            /// over from earlier calls remain until ClearAllCircleInLimitsMarks. Items marked
            /// noCount are marked but not counted.
            /// </summary>
            public int CountRegion( ImageROI countRegion ) {
                int count = 0;
                foreach( BlobCircle item in itemList ) {
                    if( countRegion.Contains(new PointF(item.center.X, item.center.Y))) {
                        item.inLimits = true;
                        if( !item.noCount )
                            count++;
                    }
                }
                return count;
            }
        }
    }
}
