/*
 * Holds helper types nested in ImageProcess for measuring blobs, plus Blob methods that turn blob
 * contours into a skeleton and a set of circles. BlobCircle, BlobSide and BlobKernel each register
 * every new instance in a static list and take their id from its position. BuildSkeleton must run
 * before BuildSkeletonCircles, since it fills bisectorList, which that method needs. In the circle
 * path, SetPrimaryCenters fills primaryCircles greedily, the Discard methods mark rejects by
 * pointing merging at the circle itself, and BuildDistCenterItems turns only unmarked circles into
 * BlobCircle items. Color10 and ColorDif pack colour channels and signed channel differences into
 * single ints.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Collections.Generic;

namespace ProcessTools
{
    public partial class ImageProcess
    {
        #region BlobCircle
        /// <summary>
        /// A circle found in a blob; its stored distance excludes the shared minRad, which is added
        /// back by radius and diameter.
        /// </summary>
        [DebuggerDisplay("BlobCircle {id}")]
        public class BlobCircle
        {
            /// <summary>
            /// Registry shared by all instances; the constructor reads list.Count, so InitList must
            /// run first or construction throws a NullReferenceException.
            /// </summary>
            public static List<BlobCircle> list;
            /// <summary>
            /// Offset added to every circle's distance, e.g. distance 5 with minRad 2 gives radius
            /// 7 and diameter 14.
            /// </summary>
            public static float minRad;

            public int id;
            /// <summary>
            /// Looked up again on every access from the pixel under center, so changing center
            /// changes which blob is reported.
            /// </summary>
            public Blob blob { get { return ip.GetBlob(ip.PointFToPxl(center)); } }
            public PointF center;// center with subpixel accuracy
            public float distance;
            public float mergeRad;
            public PointF mergeCenter;
            /// <summary>
            /// Each Point keeps a linear pixel index in X, which GetConvexHull splits into column
            /// and row with the image width.
            /// </summary>
            public List<Point> circleList = new List<Point>();
            public float radius { get { return distance + minRad; } }
            public float diameter { get { return (distance + minRad) * 2; } }
            /// <summary>
            /// True only for a negative distance, which a caller gets by passing a negative radius
            /// to the constructor.
            /// </summary>
            public bool added { get { return distance < 0; } }
            public float overlapRatio;
            public List<BlobCircle> mergedList;
            public bool noCount;
            public bool inLimits;
            public BlobCircle merging;
            /// <summary>
            /// Set once merging points at another circle; Blob discards use the same convention on
            /// RidgeCircle by pointing merging at itself.
            /// </summary>
            public bool merged { get { return merging != null; } }
            public bool counted;

            /// <summary>
            /// Bounding box filled by MergeInit from center and distance, so it leaves out minRad.
            /// </summary>
            float top;
            float bottom;
            float left;
            float right;

            /// <summary>
            /// The radius argument is stored as distance and mergeRad, so the radius property later
            /// reports it plus minRad; id is the list index before the add, e.g. 0 for the first
            /// circle after InitList.
            /// </summary>
            public BlobCircle(PointF center, float radius)
            {
                this.center = mergeCenter = center;
                distance = mergeRad = radius;
                noCount = false;
                inLimits = false;
                overlapRatio = 0;
                id = list.Count;
                list.Add(this);
            }
            public static void InitList()
            {
                // Reuses the existing list when there is one, so ids restart at 0 on each new run.
                if (list == null) list = new List<BlobCircle>();
                else list.Clear();
            }
            /// <summary>
            /// Sort comparers ordering by distance: ascending puts the smallest circle first,
            /// descending the largest.
            /// </summary>
            public static int CompareAscending(BlobCircle bc0, BlobCircle bc1) { if (bc0.distance < bc1.distance) return -1; else if (bc0.distance > bc1.distance) return 1; return 0; }
            public static int CompareDescending(BlobCircle bc0, BlobCircle bc1) { if (bc0.distance < bc1.distance) return 1; else if (bc0.distance > bc1.distance) return -1; return 0; }
            /// <summary>
            /// Resets the merge state to the circle's own values, e.g. center (10,20) and distance
            /// 3 give left 7, right 13, top 17, bottom 23.
            /// </summary>
            public void MergeInit()
            {
                top = center.Y - distance;
                bottom = center.Y + distance;
                left = center.X - distance;
                right = center.X + distance;
                mergeCenter = center;
                mergeRad = distance;
            }
            /// <summary>
            /// Scans points sorted by IncreasingXY and keeps a stack of hull points, so at least
            /// two points are needed or indexing throws.
            /// </summary>
            public List<Point> GetConvexHull()
            {
                List<Point> convexList = new List<Point>();
                circleList.Sort(IncreasingXY);
                convexList.Add(circleList[0]);
                convexList.Add(circleList[1]);
                for (int i = 2; i < circleList.Count; i++)
                {
                    // X holds a linear index, so the column is the remainder and the row the
                    // quotient, e.g. width 100 and index 205 give (5,2).
                    int pxl0 = convexList[convexList.Count - 2].X;
                    Point p0 = new Point(pxl0 % ip.width, pxl0 / ip.width);
                    int pxl1 = convexList[convexList.Count - 1].X;
                    Point p1 = new Point(pxl1 % ip.width, pxl1 / ip.width);
                    int pxl2 = circleList[i].X;
                    Point p2 = new Point(pxl2 % ip.width, pxl2 / ip.width);
                    // A point that fails the convexity test removes the last hull point and is
                    // tested again against the shorter hull.
                    if (IsConvex(p0, p1, p2)) convexList.Add(circleList[i]);
                    else
                    {
                        convexList.RemoveAt(convexList.Count - 1);
                        // With fewer than two hull points left there is no triangle to test, so
                        // the point is accepted directly.
                        if (convexList.Count < 2) convexList.Add(circleList[i]);
                        else i--;
                    }
                }
                return convexList;
            }
            public List<Point> GetConvexHull1()
            {
                List<Point> convexList = new List<Point>();
                Point startPoint = circleList[0];
                int r0 = startPoint.X % ip.width;
                foreach (Point p in circleList)
                {
                    int r = p.X % ip.width;
                    if (r < r0) { startPoint = p; r0 = r; }
                }
                return convexList;
            }
        }
        #endregion // BlobCircle
        #region BlobSide
        /// <summary>
        /// A straight contour segment from p0 to p1 with its unit direction and length, registered
        /// in a static list shared by every blob.
        /// </summary>
        [DebuggerDisplay("Side{id} ({p0.X},{p0.Y} - {p1.X},{p1.Y})")]
        public class BlobSide
        {
            public static List<BlobSide> list = new List<BlobSide>();

            public Blob blob;
            public int id;
            public PointF p0, p1;
            public PointF dir;
            public float length;

            /// <summary>
            /// Length is the Euclidean distance, and dir is the difference divided by it, e.g.
            /// (0,0) to (3,4) gives length 5 and dir (0.6,0.8); equal end points give 0/0, which is
            /// NaN in float arithmetic.
            /// </summary>
            public BlobSide(Blob blob, PointF p0, PointF p1)
            {
                this.blob = blob;
                id = list.Count; list.Add(this);
                this.p0 = p0; this.p1 = p1;
                float Δx = p1.X - p0.X;
                float Δy = p1.Y - p0.Y;
                length = (float)Math.Sqrt(Δx * Δx + Δy * Δy);
                dir = new PointF(Δx / length, Δy / length);
            }
            private BlobSide() { }
            /// <summary>
            /// Builds a zero-length side at p0 that keeps the given direction unchanged, bypassing
            /// the constructor's division by length.
            /// </summary>
            public static BlobSide VirtualBlobSide(Blob blob, PointF p0, PointF dir)
            {
                BlobSide virtualSide = new BlobSide();
                virtualSide.blob = blob;
                virtualSide.id = list.Count; list.Add(virtualSide);
                virtualSide.p0 = p0;
                virtualSide.p1 = p0;
                virtualSide.length = 0;
                virtualSide.dir = dir;
                return virtualSide;
            }

            // properties to be set after constructor
            public int ridgePxl;// nearest skeleton pixel
            /// <summary>
            /// Set after construction together with ridgePxl; maxRad reads both.
            /// </summary>
            public PointF contCent0;//  pixel nearest to skeleton

            // bisector properties
            public Bisector bisector0;
            public Bisector bisector1;

            //ridge properties
            public List<int> ridgeList; //(pxlnx | sideNdx << 24)
            /// <summary>
            /// Links to the neighbouring sides along the same contour.
            /// </summary>
            public BlobSide nextSide, preSide;

            /// <summary>
            /// Smaller of the distances from p0 to contCent0 and to the ridge pixel, so both fields
            /// must be set before it is read.
            /// </summary>
            public float maxRad
            {
                get { return Math.Min(p0.Dist(contCent0), p0.Dist(ip.PxlToPointF(ridgePxl))); }
            }

            /// <summary>
            /// Packs the side index above bit 24 and the pixel in the low 24 bits, e.g. pxl 1000
            /// with side 3 gives 50332648; a pixel of 16777216 or more overlaps the side bits.
            /// </summary>
            public void AddRidge(int pxl, int pxlSide)
            {
                if (ridgeList == null) ridgeList = new List<int>();
                ridgeList.Add((pxlSide << 24) | pxl);
            }
        }
        #endregion //BlobSide
        #region Color10
        [DebuggerDisplay("{debugString}")]
        public partial struct Color10
        {
            /// <summary>
            /// Channel values on a 10-bit scale, 0 to 1023.
            /// </summary>
            public int R10;
            public int G10;
            public int B10;

            /// <summary>
            /// All three channels at their maximum, 1023.
            /// </summary>
            public static Color10 Empty { get { return new Color10(1023, 1023, 1023); } }
            /// <summary>
            /// Blue comes from bits 0 to 9 and green from bits 10 to 19, each masked to 10 bits;
            /// red's shift is sEdgelE.
            /// </summary>
            public static Color10 FromRgb10(int rgb10)
            {
                return new Color10(rgb10 >> sEdgelE & 1023, rgb10 >> 10 & 1023, rgb10 & 1023);
            }
            public static Color10 FromWinColor(Color winColor, bool enhance)
            {
                return FromRgb8(winColor.ToArgb());
            }
            /// <summary>
            /// Green and blue are scaled from 8 to 10 bits by multiplying by 4, e.g. blue 255
            /// becomes 1020 and green 128 becomes 512 (0x8000 &gt;&gt; 6).
            /// </summary>
            public static Color10 FromRgb8(int rgb8)
            {
                return new Color10((rgb8 & mGradDir) >> 14, (rgb8 & 0xff00) >> 6, (rgb8 & 0xff) << 2);
            }
            /// <summary>
            /// Each 4-bit channel is moved to the top of the 10-bit range and ORed with 32 to sit
            /// mid-step, e.g. blue nibble 15 gives 960 | 32 = 992.
            /// </summary>
            public static Color10 FromRgb4(int rgb4)
            {
                return new Color10((rgb4 & mRidge) >> 2 | 32, (rgb4 & 0xf0) << 2 | 32, (rgb4 & 0xf) << 6 | 32);
            }
            /// <summary>
            /// Moves each byte into its own 10-bit slot and multiplies it by 4, e.g. 0x0000FF
            /// becomes 0x3FC (1020).
            /// </summary>
            public static int Pack8ToPack10(int pack8)
            {
                return (pack8 & mGradDir) << 6 | (pack8 & 0xff00) << 4 | (pack8 & 0xff) << 2;
            }
            /// <summary>
            /// Inverse of Pack8ToPack10: keeps the top 8 bits of each 10-bit channel and drops the
            /// lowest two, e.g. blue 1023 becomes 255.
            /// </summary>
            public static int Pack10ToPack8(int pack10)
            {
                return (pack10 & (0xff0000 << 6)) >> 6 | (pack10 & (0xff00 << 4)) >> 4 | (pack10 & (0xff << 2)) >> 2;
            }
        }
        #endregion // Color10
        #region ColorDif
        /// <summary>
        /// Three signed 8-bit channel differences packed into one int; the properties sign-extend
        /// through sbyte, e.g. a low byte of 0xFF reads as db = -1.
        /// </summary>
        [DebuggerDisplay("{dr}.{dg}.{db}")]
        public struct ColorDif
        {
            public int pack;
            public int dr { get { return (sbyte)(pack >> sGradDir); } }
            public int dg { get { return (sbyte)(pack >> 8); } }
            public int db { get { return (sbyte)(pack); } }
            public ColorDif(int pack) { this.pack = pack; }
            /// <summary>
            /// Masks each value to a byte, then reads it back and throws testEx if it changed, so
            /// each argument must lie in -128..127; e.g. dr = 200 reads back as -56.
            /// </summary>
            public ColorDif(int dr, int dg, int db)
            {
                pack = ((dr & 0xff) << sGradDir) | ((dg & 0xff) << 8) | (db & 0xff);
                if (this.dr != dr || this.dg != dg || this.db != db) throw testEx;
            }
            /// <summary>
            /// The implicit conversions in both directions let a ColorDif be stored and passed as a
            /// plain int.
            /// </summary>
            public static implicit operator int(ColorDif clrDif) { return clrDif.pack; }
            public static implicit operator ColorDif(int pack) { return new ColorDif(pack); }

        }
        #endregion // ColorDif
        #region Blob
        public partial class Blob
        {
            /// <summary>
            /// Registry of all blobs.
            /// </summary>
            public static List<Blob> list = new List<Blob>();
            private static List<int> idxList = new List<int>();

            // building Ridge network
            private List<Bisector> PrimaryBisectorList1(float maxSine)
            {
                // Builds one root bisector list per side contour, gives every bisector its front
                // side, and sorts all of them by front length. It then repeatedly joins the list
                // of the nearest bisector facing another contour into that contour's list until
                // one list is left.
                List<List<Bisector>> bisecList = new List<List<Bisector>>();
                foreach (List<BlobSide> sideContour in sideContourList) bisecList.Add(RootBisectorList(sideContour, maxSine));
                List<Bisector> frontList = new List<Bisector>();
                foreach (List<Bisector> list in bisecList)
                    foreach (Bisector bisec in list)
                    {
                        bisec.SetFrontSide();
                        frontList.Add(bisec);
                    }
                frontList.Sort(Bisector.IncreasingFrontLength);
                int i = 0;
                for (; bisecList.Count > 1; i++)
                {
                    while ((frontList[i].curList == frontList[i].frontSide.bisector0.curList)) i++;
                    Bisector bisector0 = frontList[i];
                    List<Bisector> bisecList0 = bisector0.curList;
                    List<Bisector> bisecList1 = bisector0.frontSide.bisector0.curList;
                    // For the blob with id 0, only joins into the first list are made; other
                    // candidates are passed over by advancing i.
                    if (id == 0 && bisecList1 != bisecList[0]) continue;
                    {
                        Bisector divBisec0;
                        Bisector divBisec1;
                        bisector0.SetSplitPoint(out divBisec0, out divBisec1);
                        // The joined list is spliced in just before the front side's bisector1;
                        // the worked order is traced in PrimaryBisectorList.
                        int beginNdx = bisecList0.IndexOf(bisector0);
                        int endNdx = bisecList1.IndexOf(bisector0.frontSide.bisector1);
                        bisecList1.Insert(endNdx, divBisec1);
                        int ndx0 = beginNdx;
                        while (true)
                        {
                            ndx0 = ndx0 == 0 ? bisecList0.Count - 1 : ndx0 - 1;
                            if (ndx0 == beginNdx) break;
                            bisecList0[ndx0].curList = bisecList1;
                            bisecList1.Insert(endNdx, bisecList0[ndx0]);
                        }
                        bisecList1.Insert(endNdx, divBisec0);
                        // The emptied source list is dropped so the loop condition counts the
                        // lists that remain.
                        bisecList.Remove(bisecList0);
                    }
                }
                return bisecList[0];
            }
            private List<Bisector> PrimaryBisectorList0(float maxSine)
            {
                // A single contour needs no joining, so its root list is returned as is.
                if (sideContourList.Count == 1) return RootBisectorList(sideContourList[0], maxSine);
                List<List<Bisector>> bisecList = new List<List<Bisector>>();
                foreach (List<BlobSide> sideContour in sideContourList) bisecList.Add(RootBisectorList(sideContour, maxSine));
                List<Bisector> frontList = new List<Bisector>();
                foreach (List<Bisector> list in bisecList)
                    foreach (Bisector bisec in list)
                    {
                        bisec.SetFrontSide();
                        // Only bisectors that face a side in another contour's list become join
                        // candidates.
                        if (bisec.frontSide != null && bisec.curList != bisec.frontSide.bisector0.curList) frontList.Add(bisec);
                    }
                frontList.Sort(Bisector.IncreasingFrontLength);
                int i = 0;
                for (; bisecList.Count > 1; i++)
                {
                    while (frontList[i].curList == frontList[i].frontSide.bisector0.curList) i++;
                    Bisector bisector0 = frontList[i];
                    List<Bisector> bisecList0 = bisector0.curList;
                    List<Bisector> bisecList1 = bisector0.frontSide.bisector0.curList;
                    // Only joins into the first list are made, so the result always grows from
                    // bisecList[0].
                    if (bisecList1 != bisecList[0]) continue;
                    {
                        Bisector divBisec0;
                        Bisector divBisec1;
                        bisector0.SetSplitPoint(out divBisec0, out divBisec1);
                        int beginNdx = bisecList0.IndexOf(bisector0);
                        int endNdx = bisecList1.IndexOf(bisector0.frontSide.bisector1);
                        bisecList1.Insert(endNdx, divBisec1);
                        int ndx0 = beginNdx;
                        while (true)
                        {
                            ndx0 = ndx0 == 0 ? bisecList0.Count - 1 : ndx0 - 1;
                            if (ndx0 == beginNdx) break;
                            bisecList0[ndx0].curList = bisecList1;
                            bisecList1.Insert(endNdx, bisecList0[ndx0]);
                        }
                        bisecList1.Insert(endNdx, divBisec0);
                        bisecList.Remove(bisecList0);
                    }
                }
                return bisecList[0];
            }
            public void BuildSkeletonCircles()
            {
                // Returns without doing anything when no skeleton has been built.
                if (bisectorList == null || bisectorList.Count == 0) return;
                foreach (Bisector rootBisec in bisectorList)
                    for (Bisector bisec = rootBisec; bisec != null; bisec = bisec.nextBisec)
                        if (bisec.endNode == null && !(bisec.length > 3000))
                        {
                            SkeletonNode node = new SkeletonNode();
                            // The key is the negated end level; clashing keys are lowered by 0.01
                            // until unique, e.g. two nodes at level 5 get -5 and -5.01.
                            float level = -bisec.endLevel;
                            while (nodeList.ContainsKey(level)) level -= 0.01f;
                            nodeList.Add(level, node);
                            bisec.SetNode(node);
                        }
                foreach (SkeletonNode node in nodeList.Values)
                {
                    // Nodes already inside a marked circle or with fewer than three cvx bisectors
                    // yield no circle; the rest mark their circle and add a BlobCircle whose
                    // distance is the node level.
                    if (node.isInCircle || node.cvxBisecCount < 3) continue;

                    node.MarkCircle(node, null);
                    blobCircleList.Add(new BlobCircle(node.cPoint, node.level));
                }
            }

            /// <summary>
            /// Walks the skeleton depth first: the forward direction visits the bisector's end
            /// node, follows nextBisec, then branches into the node's other non-root bisectors in
            /// the opposite direction. lastDrawn is passed down, so spacing is measured from the
            /// most recent accepted node on the current path.
            /// </summary>
            private bool AddMaxRadCircles(Bisector bisec, bool oposite, SkeletonNode lastDrawn)
            {
                SkeletonNode node;
                if (!oposite)
                {
                    node = bisec.endNode;
                    if (TryMaxRadCircle(node, lastDrawn)) lastDrawn = node;
                    if (bisec.nextBisec != null && AddMaxRadCircles(bisec.nextBisec, false, lastDrawn)) return true;
                    foreach (Bisector opBisec in node.bisectorList)
                        if (!opBisec.isRoot && opBisec != bisec)
                            if (AddMaxRadCircles(opBisec, true, lastDrawn)) return true;
                }
                else//oposite
                {
                    node = bisec.beginNode;
                    if (TryMaxRadCircle(node, lastDrawn)) lastDrawn = node;
                    // In the opposite walk the begin node's nextBisector must be this bisector;
                    // otherwise testEx is thrown.
                    if (node.nextBisector != bisec) throw testEx;
                    foreach (Bisector opBisec in node.bisectorList)
                        if (!opBisec.isRoot)
                            if (AddMaxRadCircles(opBisec, true, lastDrawn)) return true;
                }
                return false;
            }
            /// <summary>
            /// Accepts only crest nodes that lie at least 0.8 times the sum of both levels away
            /// from the last drawn node, e.g. levels 10 and 6 give 12.8, so a node at distance 12
            /// is rejected and one at 13 is kept.
            /// </summary>
            private bool TryMaxRadCircle(SkeletonNode node, SkeletonNode lastDrawn)
            {
                if (!node.isCrest) return false;
                if (lastDrawn != null)
                {
                    float dist = lastDrawn.cPoint.Dist(node.cPoint);
                    float maxDist = (lastDrawn.level + node.level) * 0.8f;
                    if (dist < maxDist) return false;
                }
                circleNodeList.Add(node);
                return true;
            }
            private List<Bisector> PrimaryBisectorList(float maxSine)
            {
                // A blob with one contour returns that contour's root list unchanged.
                if (sideContourList.Count == 1) return RootBisectorList(sideContourList[0], maxSine);
                List<List<Bisector>> bisecList = new List<List<Bisector>>();
                foreach (List<BlobSide> sideContour in sideContourList) bisecList.Add(RootBisectorList(sideContour, maxSine));
                foreach (List<Bisector> list in bisecList)
                    foreach (Bisector bisec in list) bisec.SetFrontSide();

                // For each pair of contours, the upper-triangle cell keeps the bisector with the
                // shortest front length between them, whichever contour it starts from.
                Bisector[,] fronts = new Bisector[bisecList.Count, bisecList.Count];
                for (int i = 0; i < bisecList.Count; i++)
                {
                    List<Bisector> list = bisecList[i];
                    foreach (Bisector bisec in list)
                    {
                        List<Bisector> frontList = bisec.frontSide.bisector0.curList;
                        if (frontList == list) continue; // exclude same sides
                        int ndx = bisecList.IndexOf(frontList);
                        if (i < ndx)
                        { if (fronts[i, ndx] == null || fronts[i, ndx].frontLength > bisec.frontLength) fronts[i, ndx] = bisec; }
                        else
                        { if (fronts[ndx, i] == null || fronts[ndx, i].frontLength > bisec.frontLength) fronts[ndx, i] = bisec; }
                    }
                }
                List<Bisector> primaryList = new List<Bisector>();
                for (int i = 0; i < bisecList.Count; i++)
                    for (int j = i + 1; j < bisecList.Count; j++)
                        if (fronts[i, j] != null) primaryList.Add(fronts[i, j]);
                // Shortest fronts first, so the closest contour pairs are joined before farther
                // ones.
                primaryList.Sort(Bisector.IncreasingFrontLength);

                List<Bisector> primaryBisecList0 = null;
                List<Bisector> primaryBisecList1 = null;
                for (int i = 0; i < primaryList.Count; i++)
                {
                    Bisector primaryBisector0 = primaryList[i];
                    // Skips a pair whose lists earlier joins have already made the same.
                    if (primaryBisector0.curList == primaryBisector0.frontSide.bisector0.curList) continue;
                    primaryBisecList0 = primaryBisector0.curList;
                    primaryBisecList1 = primaryBisector0.frontSide.bisector0.curList;
                    Bisector divBisec0;
                    Bisector divBisec1;
                    primaryBisector0.SetSplitPoint(out divBisec0, out divBisec1);
                    int beginNdx = primaryBisecList0.IndexOf(primaryBisector0);
                    int endNdx = primaryBisecList1.IndexOf(primaryBisector0.frontSide.bisector1);
                    primaryBisecList1.Insert(endNdx, divBisec0);
                    // Each moved bisector is inserted at the same endNdx while walking backwards,
                    // which restores the ring order. E.g. with list0 = [A,B,C,D] and bisector0 =
                    // B, the result before bisector1 is divBisec1, C, D, A, divBisec0, with B
                    // itself left out.
                    int ndx0 = beginNdx;
                    while (true)
                    {
                        ndx0 = ndx0 == 0 ? primaryBisecList0.Count - 1 : ndx0 - 1;
                        if (ndx0 == beginNdx) break;
                        primaryBisecList0[ndx0].curList = primaryBisecList1;
                        primaryBisecList1.Insert(endNdx, primaryBisecList0[ndx0]);
                    }
                    primaryBisecList1.Insert(endNdx, divBisec1);
                }

                // Returns the list that received the last join, which holds the joined contours.
                return primaryBisecList1;
            }
            public void BuildSkeleton()
            {
                // bisecList stays ordered by ascending beginLevel, and listed records whether a
                // bisector is currently in it.
                bisectorList = PrimaryBisectorList(0.25f);
                List<Bisector> bisecList = new List<Bisector>();
                foreach (Bisector bisec in bisectorList)
                {
                    bisec.listed = true;
                    InsertSorted(bisecList, bisec);
                }
                while (bisecList.Count > 0)
                {
                    Bisector bisector = bisecList[0];
                    // The lowest-level bisector is taken first; one with no cross neighbour is
                    // simply dropped.
                    if (!bisector.SetCrossNeighbor1())
                    {
                        bisecList.Remove(bisector);
                        bisector.listed = false;
                        continue;
                    }
                    // clean list from neidgbors
                    Bisector neighbor = bisector;
                    // Removes the bisector and its whole cross0 chain; the chain stops at null or
                    // on returning to the start, so a cyclic chain ends.
                    while (true)
                    {
                        if (neighbor.listed)
                        {
                            bisecList.Remove(neighbor);
                            neighbor.listed = false;
                        }
                        if (neighbor.cross0 == null || neighbor.cross0 == bisector) break;
                        neighbor = neighbor.cross0;
                    }
                    // re-insert cutted bisectors
                    if (!bisector.closed)
                    {
                        // An open bisector also removes its cross1 chain, and a new bisector built
                        // from it is queued in its place.
                        for (Bisector opBisec = bisector.cross1; opBisec != null; opBisec = opBisec.cross1)
                        {
                            if (opBisec.listed)
                            {
                                bisecList.Remove(opBisec);
                                opBisec.listed = false;
                            }
                        }
                        Bisector newBisec = new Bisector(bisector);
                        newBisec.listed = true;
                        InsertSorted(bisecList, newBisec);
                    }
                }
            }
            /// <summary>
            /// Despite the name, lower beginLevel sorts first.
            /// </summary>
            private int DecreasingBegin(Bisector bisec0, Bisector bisec1)
            {
                if (bisec0.beginLevel > bisec1.beginLevel) return 1;
                if (bisec0.beginLevel < bisec1.beginLevel) return -1;
                return 0;
            }
            /// <summary>
            /// Scans from the end and inserts after the last entry whose level is not higher, so
            /// equal levels keep arrival order. E.g. levels [1,3,3,5] with a new 3 insert at index
            /// 3.
            /// </summary>
            private void InsertSorted(List<Bisector> list, Bisector bisec)
            {
                int ndx = 0;
                ndx = list.Count;
                while (ndx > 0)
                {
                    if (list[ndx - 1].beginLevel <= bisec.beginLevel) break;
                    else ndx--;
                }
                list.Insert(ndx, bisec);
            }
            public List<BlobCircle> BuildDistCenterItems()
            {
                List<BlobCircle> circleList = new List<BlobCircle>();
                // Skips discarded or merged circles and circles with zero weight. Fitted values
                // are in 1/32 pixel units, e.g. fittedRadius 160 becomes 5, which BlobCircle
                // stores as distance, so its reported radius adds minRad.
                foreach (RidgeCircle primaryCircle in primaryCircles)
                    if (primaryCircle.merging == null && primaryCircle.wSum != 0)
                    {
                        circleList.Add(new BlobCircle(ip.Point32ToPointF(primaryCircle.fittedCenter), primaryCircle.fittedRadius / 32f));
                    }
                // With no surviving primary circle, one circle is fitted to the bounding box of
                // the first vertex contour, so the blob still yields one item. A blob larger than
                // the largest colony has no vertex contour (SetDistanceHullFlags) and yields none.
                if (circleList.Count == 0 && vtxContourList.Count > 0)
                {
                    float minX = float.MaxValue;
                    float maxX = float.MinValue;
                    float minY = float.MaxValue;
                    float maxY = float.MinValue;
                    foreach (int nd in vtxContourList[0])
                    {
                        PointF pnt = ip.NodeToPointF(nd);
                        if (pnt.X < minX) minX = pnt.X;
                        if (pnt.X > maxX) maxX = pnt.X;
                        if (pnt.Y < minY) minY = pnt.Y;
                        if (pnt.Y > maxY) maxY = pnt.Y;
                    }
                    PointF centroid = new PointF((minX + maxX) / 2, (minY + maxY) / 2);
                    // Mean of half the width and half the height, e.g. width 10 and height 6 give
                    // (6 + 10) / 4 = 4.
                    float distRadius = ((maxY - minY) + (maxX - minX)) / 4;
                    circleList.Add(new BlobCircle(centroid, distRadius));
                }
                return circleList;
            }
            /// <summary>
            /// Runs two passes over each ridge, forward and then backward on the inverse ridgels,
            /// with two index windows. lowLft keeps non-increasing radii, so its head is the
            /// largest radius in the window; lowRgt keeps non-decreasing radii, so its head is the
            /// smallest. A ridgel is marked down when the window maximum exceeds relUpMin times its
            /// radius and the minimum exceeds relDownMax times it.
            /// </summary>
            public void MarkSaddleRidgels(float radDist, float relUpMin, float relDownMax)
            {
                List<int> lowLft = new List<int>();
                List<int> lowRgt = new List<int>();
                foreach (Ridge ridge in ridgeList)
                {
                    lowLft.Clear(); lowLft.Add(0);
                    lowRgt.Clear(); lowRgt.Add(0);
                    for (int ndxJ = 1; ndxJ < ridge.ridgels.Count; ndxJ++)
                    {
                        Ridgel curRidgel = ridge.ridgels[ndxJ];
                        Ridgel lowRidgel = ridge.ridgels[lowLft[0]];
                        // At most one index leaves the window head per step, and only when it lies
                        // farther than its own radius plus radDist times the current radius.
                        if (lowRidgel.center.Dist(curRidgel.center) > lowRidgel.rad0 + curRidgel.rad0 * radDist) lowLft.RemoveAt(0);
                        int ndxI = 0;
                        while (ndxI < lowLft.Count)
                        {
                            lowRidgel = ridge.ridgels[lowLft[ndxI]];
                            if (lowRidgel.rad0 < curRidgel.rad0) lowLft.RemoveAt(ndxI); else ndxI++;
                        }
                        lowLft.Add(ndxJ);
                        while (lowRgt.Count > 0 && lowRgt[0] < lowLft[0]) lowRgt.RemoveAt(0);
                        ndxI = 0;
                        while (ndxI < lowRgt.Count)
                        {
                            lowRidgel = ridge.ridgels[lowRgt[ndxI]];
                            if (lowRidgel.rad0 > curRidgel.rad0) lowRgt.RemoveAt(ndxI); else ndxI++;
                        }
                        lowRgt.Add(ndxJ);
                        lowRidgel = ridge.ridgels[lowLft[0]];
                        Ridgel lowLftNxt = ridge.ridgels[lowRgt[0]];
                        // E.g. a current radius of 10 with relUpMin 1.2 and relDownMax 0.8 is
                        // marked when the maximum is over 12 and the minimum over 8.
                        if (lowRidgel.rad0 > curRidgel.rad0 * relUpMin && lowLftNxt.rad0 > curRidgel.rad0 * relDownMax)
                            curRidgel.isDown = true;
                    }
                    lowLft.Clear(); lowLft.Add(ridge.ridgels.Count - 1);
                    lowRgt.Clear(); lowRgt.Add(ridge.ridgels.Count - 1);
                    for (int ndxJ = ridge.ridgels.Count - 2; ndxJ >= 0; ndxJ--)
                    {
                        // The backward pass reads radii from the ridgels but sets isDown on their
                        // inverse ridgels.
                        Ridgel curRidgel = ridge.ridgels[ndxJ].inverse;
                        Ridgel lowRidgel = ridge.ridgels[lowLft[0]];
                        if (lowRidgel.center.Dist(curRidgel.center) > lowRidgel.rad0 + curRidgel.rad0 * radDist) lowLft.RemoveAt(0);
                        int ndxI = 0;
                        while (ndxI < lowLft.Count)
                        {
                            lowRidgel = ridge.ridgels[lowLft[ndxI]];
                            if (lowRidgel.rad0 < curRidgel.rad0) lowLft.RemoveAt(ndxI); else ndxI++;
                        }
                        lowLft.Add(ndxJ);
                        while (lowRgt.Count > 0 && lowRgt[0] > lowLft[0]) lowRgt.RemoveAt(0);
                        ndxI = 0;
                        while (ndxI < lowRgt.Count)
                        {
                            lowRidgel = ridge.ridgels[lowRgt[ndxI]];
                            if (lowRidgel.rad0 > curRidgel.rad0) lowRgt.RemoveAt(ndxI); else ndxI++;
                        }
                        lowRgt.Add(ndxJ);
                        lowRidgel = ridge.ridgels[lowLft[0]];
                        Ridgel lowLftNxt = ridge.ridgels[lowRgt[0]];
                        if (lowRidgel.rad0 > curRidgel.rad0 * relUpMin && lowLftNxt.rad0 > curRidgel.rad0 * relDownMax)
                            curRidgel.isDown = true;
                    }
                }
            }
            /// <summary>
            /// Ascending merit under the current overlap weight, so the best centre ends up last.
            /// </summary>
            private int IncreassingMerit(ProcessTools.ImageProcess.WCenter center0, ProcessTools.ImageProcess.WCenter center1)
            {
                return center0.GetMerit(wOvlap) - center1.GetMerit(wOvlap);
            }
            public void SetPrimaryCenters(int minDist, float maxOvlap, float ovlapWeight)
            {
                List<WCenter> wList = new List<WCenter>();
                // Converts the weight to fixed point with 8 fraction bits, e.g. 0.5 becomes 128.
                wOvlap = (int)(ovlapWeight * 256);
                foreach (Ridge ridge in ridgeList)
                    foreach (Ridgel ridgel in ridge.ridgels)
                        if (!ridgel.isDiscarded)
                            wList.Add(new WCenter(ridgel));
                while (wList.Count > 0)
                {
                    // Re-sorted every round because accumulated overlap changes each remaining
                    // merit.
                    wList.Sort(IncreassingMerit);
                    WCenter center = wList[wList.Count - 1];
                    RidgeCircle circle = new RidgeCircle(this, center.ridgel);
                    primaryCircles.Add(circle);
                    wList.RemoveAt(wList.Count - 1);
                    for (int i = 0; i < wList.Count; i++)
                    {
                        WCenter wCenter = wList[i];
                        int curDist = center.center.Dist(wCenter.center);
                        // A centre mostly inside the chosen one is absorbed, e.g. R = 10, r = 3,
                        // distance 2 gives 5 < 13.5.
                        if (curDist + wCenter.rad0 < 1.35 * center.rad0)
                        {
                            circle.mergedList.Add(wCenter);
                            wList.RemoveAt(i--);
                        }
                        else
                        {
                            // x is the overlap depth. y is the common chord length, found from the
                            // four Heron factors divided by the distance: R = 10, r = 6, d = 12
                            // give x = 4 and y of about 9, adding about 36 to ovlap. Centres whose
                            // relative overlap exceeds maxOvlap are removed.
                            int x = center.rad0 + wCenter.rad0 - curDist;
                            if (x > 0)
                            {
                                int y = (int)(longSqrt((long)x * (-center.rad0 + wCenter.rad0 + curDist)
                                           * (center.rad0 - wCenter.rad0 + curDist) * (center.rad0 + wCenter.rad0 + curDist)) / curDist);
                                wCenter.ovlap += x * y;
                                if (wCenter.relOvlap > maxOvlap)
                                    wList.RemoveAt(i--);
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// Comparers putting the larger wSum or larger fitted radius first.
            /// </summary>
            private int DecreasingWeight(RidgeCircle center0, RidgeCircle center1)
            {
                return center1.wSum - center0.wSum;
            }
            private int DecreasingSize(RidgeCircle center0, RidgeCircle center1)
            {
                return center1.fittedRadius - center0.fittedRadius;
            }
            /// <summary>
            /// Greedy by size: the largest remaining circle is kept, and every circle nearer than
            /// minDist is removed, as is any whose overlap depth exceeds mergeOvlap times its own
            /// radius; e.g. radii 20 and 10 at distance 25 overlap 5.
            /// </summary>
            public void SetPrimaryCenters0(int minContour, int minDist, float mergeOvlap)
            {
                List<RidgeCircle> rList = new List<RidgeCircle>();
                foreach (Ridge ridge in ridgeList)
                    foreach (Ridgel ridgel in ridge.ridgels)
                        if (!ridgel.isDiscarded)
                            rList.Add(new RidgeCircle(this, ridgel));
                rList.Sort(DecreasingSize);
                while (rList.Count > 0)
                {
                    RidgeCircle center = rList[0];
                    center.countedBy = RidgeCircle.CountedBy.Size;
                    primaryCircles.Add(center);
                    rList.RemoveAt(0);
                    for (int i = 0; i < rList.Count; )
                    {
                        RidgeCircle rCenter = rList[i];
                        int curDist = center.fittedCenter.Dist(rCenter.fittedCenter);
                        int merged = center.fittedRadius + rCenter.fittedRadius - curDist;
                        if (curDist < minDist || merged > rCenter.fittedRadius * mergeOvlap)
                            rList.RemoveAt(i);
                        else i++;
                    }
                }
            }
            /// <summary>
            /// Keeps the first circle with the highest wSum; ties keep the earlier one.
            /// </summary>
            private void SolveRidgeGroup(List<RidgeCircle> ridgeGroup)
            {
                RidgeCircle maxWCenter = null;
                foreach (RidgeCircle wCenter in ridgeGroup)
                    if (maxWCenter == null || wCenter.wSum > maxWCenter.wSum)
                        maxWCenter = wCenter;
                primaryCircles.Add(maxWCenter);
            }
            /// <summary>
            /// The threshold is relative to the largest surviving distRadius, e.g. 40 with
            /// minRelSize 0.5 gives 20, so a circle of 19 is marked as discarded by pointing
            /// merging at itself.
            /// </summary>
            public void DiscardSmaller(float minRelSize)
            {
                int maxDistRad = 0;
                foreach (RidgeCircle circle in primaryCircles)
                    if (circle.merging == null && circle.distRadius > maxDistRad)
                        maxDistRad = circle.distRadius;
                int thresholdRadius = (int)(maxDistRad * minRelSize);
                foreach (RidgeCircle circle in primaryCircles)
                    if (circle.merging == null && circle.distRadius < thresholdRadius)
                        circle.merging = circle;
            }
            public void DiscardNearer(float minDist)
            {
                // Fitted centres are in 1/32 pixel units, so the squared pixel distance is scaled
                // by 32 squared, e.g. minDist 2 gives 4096; of two close circles the later one in
                // the list is discarded.
                int minDistSqr = (int)(minDist * minDist * 32 * 32);
                for (int i = 0; i < primaryCircles.Count; i++)
                {
                    RidgeCircle circle0 = primaryCircles[i];
                    if (circle0.merging != null) continue;
                    for (int j = i + 1; j < primaryCircles.Count; j++)
                    {
                        RidgeCircle circle1 = primaryCircles[j];
                        if (circle1.merging != null) continue;
                        if (circle0.fittedCenter.DistSqr(circle1.fittedCenter) < minDistSqr) circle1.merging = circle1;
                    }
                }
            }
            public void DiscardBadCircles(float circleQuality)
            {
                // Marks surviving circles whose contCoef is below circleQuality as discarded.
                foreach (RidgeCircle circle in primaryCircles)
                    if (circle.merging == null && circle.contCoef < circleQuality) circle.merging = circle;
            }
            /// <summary>
            /// A pair of circle indices with a distance value used as the sort key;
            /// CompareAscending puts the nearest pair first.
            /// </summary>
            private class CirclePair
            {
                public int i, j;
                public float cDist;
                public CirclePair(int i, int j, float dSqr) { this.i = i; this.j = j; this.cDist = dSqr; }
                public static int CompareAscending(CirclePair cp0, CirclePair cp1){ if (cp0.cDist > cp1.cDist) return 1; else if (cp0.cDist < cp1.cDist) return -1; return 0;}
            }
        }
        #endregion Blob
        #region BlobKernel
        /// <summary>
        /// Registers itself in a static list; each peak Point holds a pixel in X and a radius in Y,
        /// as stored by AddPeak.
        /// </summary>
        [DebuggerDisplay("BlobKernel {id}")]
        public class BlobKernel
        {
            public static List<BlobKernel> list = new List<BlobKernel>();

            public int id;

            public List<Point> peakList;

            public BlobKernel()
            {
                id = list.Count; list.Add(this);
                peakList = new List<Point>();
            }
            public void AddPeak(int pxl, int rad)
            {
                peakList.Add(new Point(pxl, rad));
            }
        }
        #endregion BlobKernel
        #region Circle
        /// <summary>
        /// A plain centre and radius pair, stored as given.
        /// </summary>
        public class Circle
        {
            public PointF center;
            public float radius;
            public Circle(PointF center, float radius) { this.center = center; this.radius = radius; }
        }
        #endregion Circle
    }
}
