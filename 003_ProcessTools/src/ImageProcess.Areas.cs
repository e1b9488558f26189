/*
 * Defines an integer 3-vector with a cached magnitude, areas and basins kept in static lists, and
 * edges traced along chains of edgels. Area and Basin add themselves to their static list when
 * constructed, so their initial merge index equals their list position. mergeArea and mergeBasin
 * follow merge indices until they reach an entry that points to itself. Edge packs a start and an
 * end as a displacement plus a direction, and it normalises any starting edgel to the first edgel
 * of its chain. Most Edge properties walk that chain with NextEdgel or delegate to its first or
 * last edgel.
 */
using System.Collections.Generic;
using System.Drawing;

namespace ProcessTools
{
    public partial class ImageProcess
    {
        /// <summary>
        /// Integer 3-vector whose squared length and length are computed on demand and cached. -1
        /// in m2 or m means not yet computed, and the R, G and B setters reset both.
        /// </summary>
        [System.Diagnostics.DebuggerDisplay("{R}, {G}, {B}")]
        public class Vector3
        {
            public int r, g, b;
            int m2;
            int m;

            public static Vector3 FromColor10(int color10)
            {
                // >> binds tighter than &, so each part is a 10-bit field: one at shift sEdgelE,
                // one at shift 10 and one in the lowest bits.
                return new Vector3(color10 >> sEdgelE & 0x3ff, color10 >> 10 & 0x3ff, color10 & 0x3ff);
            }
            public static Vector3 FromPack(int pack)
            {
                // Each 10-bit field is reduced by fRidgeW when its own flag (fEnter, fHasUpper or
                // fRidgeS) is set in the pack.
                int r = (pack & fEnter) == 0 ? pack >> sEdgelE & 0x3ff : (pack >> sEdgelE & 0x3ff) - fRidgeW;
                int g = (pack & fHasUpper) == 0 ? pack >> 10 & 0x3ff : (pack >> 10 & 0x3ff) - fRidgeW;
                int b = (pack & fRidgeS) == 0 ? pack & 0x3ff : (pack & 0x3ff) - fRidgeW;
                return new Vector3(r, g, b);
            }
            public Vector3(int r, int g, int b)
            {
                this.r = r;
                this.g = g;
                this.b = b;
                this.m = this.m2 = -1;
            }
            public int R
            {
                get { return r; }
                set { r = value; m2 = m = -1; }
            }
            public int G
            {
                get { return g; }
                set { g = value; m2 = m = -1; }
            }
            public int B
            {
                get { return b; }
                set { b = value; m2 = m = -1; }
            }
            public int M2
            {
                get { if (m2 == -1) m2 = r * r + g * g + b * b; return m2; }
            }
            public int M
            {
                // Takes intSqrt of the cached M2 and caches the result in turn.
                get { if (m == -1) m = intSqrt(M2); return m; }
            }
            public void Invert()
            {
                // Negation does not change the length, so the cached values stay correct and are
                // kept.
                r = -r; g = -g; b = -b;
            }
            public static Vector3 operator -(Vector3 p)
            {
                // Copies the source's caches because the negated vector has the same length.
                return new Vector3(-p.r, -p.g, -p.b) { m = p.m, m2 = p.m2 };
            }
            public static Vector3 operator +(Vector3 p1, Vector3 p2)
            {
                return new Vector3(p1.r + p2.r, p1.g + p2.g, p1.b + p2.b);
            }
            public static Vector3 operator -(Vector3 p1, Vector3 p2)
            {
                return new Vector3(p1.r - p2.r, p1.g - p2.g, p1.b - p2.b);
            }
            public static Vector3 operator *(Vector3 p, int k)
            {
                return new Vector3(k * p.r, k * p.g, k * p.b);
            }
            public static Vector3 operator *(int k, Vector3 p)
            {
                return new Vector3(k * p.r, k * p.g, k * p.b);
            }
            /// <summary>
            /// Integer division truncates each component toward zero: (7, -7, 3) / 2 gives (3, -3,
            /// 1).
            /// </summary>
            public static Vector3 operator /(Vector3 p, int k)
            {
                return new Vector3(p.r / k, p.g / k, p.b / k);
            }
            /// <summary>
            /// Dot product; the ^ operator below is the cross product.
            /// </summary>
            public static int operator *(Vector3 p1, Vector3 p2)
            {
                return (p1.r * p2.r + p1.g * p2.g + p1.b * p2.b);
            }
            public static Vector3 operator ^(Vector3 p1, Vector3 p2)
            {
                return new Vector3(p1.g * p2.b - p1.b * p2.g, p1.b * p2.r - p1.r * p2.b, p1.r * p2.g - p1.g * p2.r);
            }
        }
        /// <summary>
        /// Accumulates an area's pixel count and color statistics; merged areas are linked through
        /// mergeIdx into Area.list.
        /// </summary>
        [System.Diagnostics.DebuggerDisplay("Area {id}.{mergeIdx}")]
        public class Area
        {
            public int flags;
            public int id;
            public int topPxl;
            public int bridge; // for topological overlap with another area on the same level
            public int mergeIdx;
            public int regIdx;
            public Layer layer;
            public int pxlCount;
            public int flatPxlCount;
            public long redSum;
            public long greenSum;
            public long blueSum;
            public long sqrSum;
            public const int fHasFlat = 0x1000000;
            public static List<Area> list = new List<Area>();
            /// <summary>
            /// The averages divide by flatPxlCount, which counts only flagged pixels, so an area
            /// with none throws DivideByZeroException.
            /// </summary>
            public int redAvg
            {
                get { return (int)(redSum / flatPxlCount); }
            }
            public int greenAvg
            {
                get { return (int)(greenSum / flatPxlCount); }
            }
            public int blueAvg
            {
                get { return (int)(blueSum / flatPxlCount); }
            }
            public int flatAvg
            {
                // << binds tighter than |, so red is shifted by sGradDir and green by 8, and blue
                // is left unshifted.
                get { return redAvg << sGradDir | greenAvg << 8 | blueAvg; }
            }
            public int devSqr
            {
                get
                {
                    // Variance as mean of squares minus squared means. sqrSum covers only flagged
                    // pixels and is divided by flatPxlCount, so it matches the flat means.
                    return (int)(sqrSum / flatPxlCount - redAvg * redAvg - greenAvg * greenAvg - blueAvg * blueAvg);
                }
            }
            public int stdDev
            {
                get { return intSqrt(devSqr); }
            }
            public Region region
            {
                get
                {
                    return Region.list[regIdx];
                }
            }
            public Area mergeArea
            {
                // Recursively follows mergeIdx until it reaches an area that is its own list
                // entry; a fresh area returns itself.
                get
                {
                    Area area;
                    if ((area = list[mergeIdx]) == this)
                        return this;
                    return area.mergeArea;
                }
            }
            public Edge firstEdge
            {
                // Builds a new Edge at topPxl with direction 0 on every read, which runs the Edge
                // constructor's walk to the start of that chain.
                get { return new Edge(topPxl, 0); }
            }
            public Area()
            {
                // id and mergeIdx both take the list position, so right after construction
                // list[id] is this area and the area is its own merge root.
                id = mergeIdx = list.Count;
                list.Add(this);
            }
            public unsafe void AddPxl(int pxl)
            {
                // topPxl 0 counts as unset, so the first non-zero pixel index added becomes
                // topPxl.
                if (topPxl == 0)
                    topPxl = pxl;
                pxlCount++;
                int color10 = ip.pClr10[pxl];
                // Only pixels with flag 2 in pFlag add to the color sums. Each channel is one byte
                // of pClr10, taken at shift sEdgelS, sK or 2, and sqrSum gathers the squares that
                // devSqr uses.
                if ((ip.pFlag[pxl] & 2) != 0)
                {
                    int red = (byte)(color10 >> sEdgelS);
                    int green = (byte)(color10 >> sK);
                    int blue = (byte)(color10 >> 2);
                    flatPxlCount++;
                    redSum += red;
                    greenSum += green;
                    blueSum += blue;
                    sqrSum += red * red + green * green + blue * blue;
                }
            }
            public Edge NextAreaEdge(Edge edge)
            {
                // Returns null once the next area edge starts where this area's first edge starts,
                // which closes the walk around the area.
                Edge areaEdge = edge.nextAreaEdge;
                if (areaEdge.disp0 == this.firstEdge.disp0 && areaEdge.dir0 == this.firstEdge.dir0)
                    return null;
                return areaEdge;
            }
        }
        /// <summary>
        /// A basin tracks only whether any of its pixels was flagged flat; its merge link and its
        /// flag bits share one flags field.
        /// </summary>
        [System.Diagnostics.DebuggerDisplay("Basin {mark}.{areaIdx}")]
        public class Basin
        {
            public int flags;
            public int mark;
            public int bridge;	// for topological overlap with another area on the same level
            public int areaIdx;
            /// <summary>
            /// mergeIdx occupies the low 24 bits of flags and the flag bits sit above it, so a
            /// merge index must fit in 24 bits or it would spill into fHasFlat and fMergedFlat.
            /// </summary>
            public const int mMergeIdx = 0xffffff;
            public const int fHasFlat = 0x1000000;
            public const int fMergedFlat = 0x2000000;
            public static List<Basin> list = new List<Basin>();
            public int id { get { return mark; } }
            public Area area
            {
                get { return Area.list[areaIdx]; }
            }
            public Region region
            {
                get
                {
                    return area.region;
                }
            }
            public bool hasFlat
            {
                get { return (flags & fHasFlat) != 0; }
                set
                {
                    if (value)
                        flags |= fHasFlat;
                    else
                        flags &= ~fHasFlat;
                }
            }
            public bool hasMergedFlat
            {
                get { return (flags & mEdgelW) != 0; }
                set
                {
                    if (value)
                        flags |= fMergedFlat;
                    else
                        flags &= ~fMergedFlat;
                }
            }
            public int mergeIdx
            {
                get { return flags & mMergeIdx; }
                set
                {
                    // Clears the old index before OR-ing in the new one, leaving the flag bits
                    // untouched. For example, with fHasFlat set and index 5, flags becomes
                    // 0x1000005.
                    flags &= ~mMergeIdx;
                    flags |= value;
                }
            }
            public Basin mergeBasin
            {
                get
                {
                    Basin basin;
                    if ((basin = list[mergeIdx]) == this)
                        return this;
                    return basin.mergeBasin;
                }
            }
            /// <summary>
            /// mergeIdx and mark both take the list position, so a new basin is its own merge root
            /// and its id equals its index.
            /// </summary>
            public Basin()
            {
                mergeIdx = list.Count;
                mark = list.Count;
                list.Add(this);
            }
            public unsafe void AddPxl(int pxl)
            {
                // Sets hasFlat at the first flagged pixel; nothing here clears it again.
                if (!hasFlat && (ip.pFlag[pxl] & 2) != 0)
                    hasFlat = true;
            }
        }
        [System.Diagnostics.DebuggerDisplay("Edge {disp0}.{dir0}:{disp1}.{dir1}")]
        public partial class Edge
        {
            /// <summary>
            /// flags0 holds the start and flags1 the end, each as a displacement in bits 0-23 and a
            /// direction 0..3 in bits 24-25.
            /// </summary>
            public int flags0, flags1;
            public const int mDisp = 0xffffff;
            public const int mDir = 0x3000000;
            public const int sDir = 24;

            public int disp0
            {
                get { return flags0 & mDisp; }
                // The setters OR the value in without masking it, so a displacement must fit in 24
                // bits and a direction must be 0..3.
                set { flags0 &= ~mDisp; flags0 |= value; }
            }
            public int dir0
            {
                get { return (flags0 & mDir) >> sDir; }
                set { flags0 &= ~mDir; flags0 |= value << sDir; }
            }
            public int disp1
            {
                get { return flags1 & mDisp; }
                set { flags1 &= ~mDisp; flags1 |= value; }
            }
            public int dir1
            {
                get { return (flags1 & mDir) >> sDir; }
                set { flags1 &= ~mDir; flags1 |= value << sDir; }
            }
            public unsafe int mark0
            {
                // Reads the marks of the pixels to the right and to the left of the start node,
                // chosen by dir0 through nodeToRightPxl and nodeToLeftPxl.
                get { return ip.pMark[disp0 + ip.nodeToRightPxl[dir0]]; }
            }
            public unsafe int mark1
            {
                get { return ip.pMark[disp0 + ip.nodeToLeftPxl[dir0]]; }
            }
            public bool isMergedBasin
            {
                get
                {
                    // These side properties all delegate to firstEdgel, so they describe the edge
                    // by its first step.
                    return firstEdgel.isMergedBasin;
                }
            }
            public int rightMark
            {
                get
                {
                    return firstEdgel.rightMark;
                }
            }
            public int leftMark
            {
                get
                {
                    return firstEdgel.leftMark;
                }
            }
            public Edgel firstEdgel
            {
                get { return new Edgel(disp0, dir0); }
            }
            public Edgel lastEdgel
            {
                get { return new Edgel(disp1 - ip.dir4Inc[dir1], dir1); }
            }
            public Area leftArea
            {
                get
                {
                    return firstEdgel.leftArea;
                }
            }
            public Region leftReg
            {
                get
                {
                    return firstEdgel.leftRegion;
                }
            }
            public Area rightArea
            {
                get
                {
                    return firstEdgel.rightArea;
                }
            }
            public Region rightReg
            {
                get
                {
                    return firstEdgel.rightRegion;
                }
            }
            public Basin leftMergedBasin
            {
                get
                {
                    return firstEdgel.leftMergedBasin;
                }
            }
            public Basin rightMergedBasin
            {
                get
                {
                    return firstEdgel.rightMergedBasin;
                }
            }
            /// <summary>
            /// Each next*Edge builds an Edge from the edgel that follows lastEdgel, and the Edge
            /// constructor normalises it to the start of that chain.
            /// </summary>
            public Edge nextMergedBasinEdge
            {
                get
                {
                    return new Edge(lastEdgel.nextMergedBasinEdgel);
                }
            }
            public Edge nextBasinEdge
            {
                get
                {
                    return new Edge(lastEdgel.nextBasinEdgel);
                }
            }
            public Edge nextAreaEdge
            {
                get
                {
                    return new Edge(lastEdgel.nextAreaEdgel);
                }
            }
            public Edge nextRegEdge
            {
                get
                {
                    return new Edge(lastEdgel.nextRegEdgel);
                }
            }
            public Edge nextLayerEdge
            {
                get
                {
                    return new Edge(lastEdgel.nextLayerEdgel);
                }
            }
            public Edge preMergedBasinEdge
            {
                get
                {
                    // Inverts this edge, takes the next merged-basin edge, inverts that result and
                    // then inverts this edge back, so the preceding edge is found through the
                    // forward walk.
                    Invert();
                    Edge merged = nextMergedBasinEdge;
                    merged.Invert();
                    Invert();
                    return merged;
                }
            }
            public int count
            {
                get
                {
                    int count = 0;
                    // Walks NextEdgel from firstEdgel until it returns null, so each read costs
                    // the full chain length.
                    for (Edgel edgel = firstEdgel; edgel != null; edgel = NextEdgel(edgel))
                        count++;
                    return count;
                }
            }
            public Edgel middleEdgel
            {
                get
                {
                    // Takes count >> 1 steps from the first edgel: count 5 gives two steps and
                    // returns the third edgel, and count 4 also takes two steps.
                    int midPos = count >> 1;
                    Edgel edgel = firstEdgel;
                    for (int pos = 0; pos < midPos; pos++)
                        edgel = NextEdgel(edgel);
                    return edgel;
                }
            }
            public unsafe Edge nextLimitEdge
            {
                get
                {
                    // Chooses how to continue at the end node. It turns to (dir1 - 1) & 3 if the
                    // left pixel is unmarked, goes straight if only the right pixel is unmarked,
                    // and otherwise turns to (dir1 + 1) & 3. Minus binds tighter than &, so dir1 0
                    // gives 3 for the left turn.
                    if (ip.pMark[disp1 + ip.nodeToLeftPxl[dir1]] == 0) 	// dir + '3'
                        return new Edge(disp1, dir1 - 1 & 3);
                    else if (ip.pMark[disp1 + ip.nodeToRightPxl[dir1]] == 0)	// dir + '0'
                        return new Edge(disp1, dir1);
                    else	// (dir + '1')
                        return new Edge(disp1, dir1 + 1 & 3);
                }
            }
            /// <summary>
            /// Returns an Edge only when the marks on the edgel's two sides differ; otherwise it
            /// returns null.
            /// </summary>
            public static Edge TryNew(int disp, int dir)
            {
                Edgel edgel = new Edgel(disp, dir);
                if (edgel.rightMark != edgel.leftMark)
                    return new Edge(edgel);
                return null;
            }
            public unsafe int minGrad
            {
                get
                {
                    // Gradients are read as the low 16 bits of pGradXY, taken as signed. The scan
                    // starts from the end node disp1 and then checks each edgel's start.
                    int minGrad = (short)ip.pGradXY[disp1];
                    {
                        for (Edgel edgel = firstEdgel; edgel != null; edgel = NextEdgel(edgel))
                        {
                            int grad;
                            if ((grad = (short)ip.pGradXY[edgel.disp0]) < minGrad)
                                minGrad = grad;
                        }
                    }
                    return minGrad;
                }
            }
            public Edgel MinGradEdgel(out int minGrad)
            {
                Edgel minGradEdgel = null;
                minGrad = int.MaxValue;
                for (Edgel edgel = firstEdgel; edgel != null; edgel = NextEdgel(edgel))
                {
                    // Sums both gradients of each edgel and halves the smallest sum, giving their
                    // mean: 10 and 13 sum to 23 and yield 11. firstEdgel is never null, so the
                    // loop runs at least once and an edgel is returned.
                    int grad = edgel.grad0 + edgel.grad1;
                    if (grad < minGrad)
                    {
                        minGrad = grad;
                        minGradEdgel = edgel;
                    }
                }
                minGrad = minGrad >> 1;
                return minGradEdgel;
            }
            public override bool Equals(object obj)
            {
                Edge edge;
                // Two edges are equal when their start displacement and direction match; the end
                // is ignored. Because the constructor normalises a non-loop chain to its start,
                // edges built from any edgel of such a chain compare equal.
                return ((edge = obj as Edge) != null) && edge.disp0 == this.disp0 && edge.dir0 == this.dir0;
            }
            public override int GetHashCode()
            {
                return this.disp0.GetHashCode() + this.dir0;
            }
            public Edge(Edgel edgel)
                : this(edgel.disp0, edgel.dir0)
            {
            }
            /// <summary>
            /// Walks back with PreEdgel to the first edgel of the chain, then forward with
            /// NextEdgel from the given edgel to the last one. It stores the last edgel's end node
            /// as disp1 and that edgel's direction as dir1.
            /// </summary>
            public Edge(int disp, int dir)
            {
                Edgel edgel = new Edgel(disp, dir);
                Edgel preEdgel;
                // if there are leading loops move start to first loop edgel
                while ((preEdgel = PreEdgel(edgel)) != null)
                    if (preEdgel.disp0 == disp)
                    {
                        // this is for double links in a structure
                        preEdgel = PreEdgel(preEdgel);
                        // For a loop, both ends are the given displacement, dir0 is the given
                        // direction, and dir1 comes from the predecessor of the edgel that reached
                        // that displacement again.
                        disp0 = disp1 = disp;
                        dir0 = dir;
                        dir1 = preEdgel.dir0;
                        return;
                    }
                    else
                        edgel = preEdgel;
                this.disp0 = edgel.disp0;
                this.dir0 = edgel.dir0;
                edgel = new Edgel(disp, dir);
                while ((preEdgel = NextEdgel(edgel)) != null)
                    edgel = preEdgel;
                this.disp1 = edgel.disp1;
                this.dir1 = edgel.dir0;
            }
            public int angle
            {
                get
                {
                    // Adds Edgel.Angle for each pair of consecutive edgel directions, so an edge
                    // of a single edgel has angle 0.
                    int angle = 0;
                    Edgel lastEdgel = firstEdgel;
                    for (Edgel nextEdgel = NextEdgel(lastEdgel); nextEdgel != null; nextEdgel = NextEdgel(nextEdgel))
                    {
                        angle += Edgel.Angle(lastEdgel.dir0, nextEdgel.dir0);
                        lastEdgel = nextEdgel;
                    }
                    return angle;
                }
            }

            public Edge firstCoEdge
            {
                get
                {
                    // Temporarily inverts this edge to walk backwards through nextCoEdge until it
                    // returns null, then inverts this edge back.
                    this.Invert();
                    Edge edge = this;
                    Edge preEdge;
                    int counter = 0;
                    while ((preEdge = edge.nextCoEdge) != null)
                    {
                        edge = preEdge;
                        // Throws testEx on the 302nd step, so a cycle of co-edges cannot loop
                        // forever.
                        if (counter++ > 300)
                            throw testEx;
                    }
                    Invert();
                    // == compares references because Edge overrides Equals but not the operator;
                    // only a different found edge is inverted before it is returned.
                    if (edge == this)
                        return this;
                    edge.Invert();
                    return edge;
                }
            }
        }
    }
}
