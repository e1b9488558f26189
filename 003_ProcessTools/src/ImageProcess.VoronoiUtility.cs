/*
 * Builds angle bisectors of adjacent blob contour sides and links them as they grow into a
 * skeleton graph. Each bisector starts between side0 and side1, runs along dir, and is bounded by
 * length, which stays float.MaxValue until a crossing or split fixes it. Crossings link neighbours
 * through cross0 and cross1; the constructor taking a Bisector turns a linked chain into a child
 * whose parents are pre0Bisec and pre1Bisec. A hit on a far side goes through SetFrontSide and
 * SetSplitPoint instead. Every constructor appends to the static list, so InitList runs first, and
 * SetNode later spreads an end node over a linked chain.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using Drawing2D = System.Drawing.Drawing2D;

namespace ProcessTools
{
   public partial class ImageProcess
   {

      [DebuggerDisplay("Bisector {id} {beginLevel}")]
      public partial class Bisector {
         /// <summary>
         /// Position in the static list at construction, so ids restart at 0 after InitList.
         /// </summary>
         public int id;
         public float length;
         public Bisector listBisec;
         /// <summary>
         /// Child born where this chain of crossing bisectors met. The Bisector(Bisector)
         /// constructor sets it on every member of the chain, and last follows it.
         /// </summary>
         public Bisector nextBisec;
         /// <summary>
         /// Parents of a child. Both are null for a root, and exactly one is null for a bisector
         /// made by SetSplitPoint.
         /// </summary>
         public Bisector pre0Bisec;
         public Bisector pre1Bisec;
         /// <summary>
         /// Set by SetDir; while true, slope reports 1 instead of a sine.
         /// </summary>
         public bool concave;
         public bool isDown;
         public bool isFlat;
         /// <summary>
         /// While true, dropping cross1 also removes this bisector from blob.sortedList.
         /// </summary>
         public bool listed;
         /// <summary>
         /// Marks members of a ring of crossings that closed on itself; set by the SetCrossNeighbor
         /// methods.
         /// </summary>
         public bool closed;
         public PointF dir;
         public PointF begin;
         /// <summary>
         /// Nearest contour side hit along dir, set by SetFrontSide. SetSplitPoint may step it to
         /// an adjacent side.
         /// </summary>
         public BlobSide frontSide;
         /// <summary>
         /// Bisector at a vertex of frontSide, chosen by SetSplitPoint when the split point falls
         /// past that side's end. Null means the split lands inside frontSide.
         /// </summary>
         public Bisector frontBisec;
         /// <summary>
         /// Distance along dir to frontSide, or int.MaxValue when none is found.
         /// </summary>
         public float frontLength;
         public BlobSide side0;
         public List<Bisector> curList;
         public SkeletonNode endNode;
         public BlobSide side1;
         public Blob blob;
         /// <summary>
         /// Backing fields for cross0 and cross1: the neighbours whose crossings bound this
         /// bisector on the side0 and side1 sides.
         /// </summary>
         private Bisector cr0;
         private Bisector cr1;
         public float toNext;
         public float toPre;

         //
         // Constructors
         // 
         /// <summary>
         /// This is the empty initialization, for creating the root
         /// </summary>
         /// <param name="side0"></param>
         /// <param name="side1"></param>
         public Bisector(BlobSide side0, BlobSide side1)
         {
            // Root bisector: starts at side0.p1, the end point of the first side.
            this.blob = side0.blob;
            this.begin = side0.p1;
            this.side0 = side0;
            this.side1 = side1;
            // Reading Count before Add makes id equal to this bisector's index in the static list.
            this.id = list.Count;
            list.Add(this);
            // float.MaxValue means unbounded; the crossing code only ever shortens it.
            this.length = float.MaxValue;
            this.SetDir();
            // Registers as side0's outgoing and side1's incoming bisector. TriplePoint and
            // SetSplitPoint follow these links from a side to its end bisectors.
            side0.bisector1 = side1.bisector0 = this;
         }

         /// <summary>
         /// This is the instantiation for the second order bisector
         /// </summary>
         /// <param name="begin"></param>
         /// <param name="side0"></param>
         /// <param name="side1"></param>
         public Bisector(PointF begin, BlobSide side0, BlobSide side1)
         {
            // Unlike the root constructor, this leaves the sides' bisector0 and bisector1 links
            // untouched.
            this.id = list.Count;
            list.Add(this);
            this.blob = side0.blob;
            this.begin = begin;
            this.side0 = side0;
            this.side1 = side1;
            this.length = float.MaxValue;
            this.SetDir();
         }

         /// <summary>
         /// Instantiator from the two adjacent bisectors to the side
         /// </summary>
         /// <param name="bisec"></param>
         public Bisector(Bisector bisec) {
            this.blob = bisec.blob;
            // Follows cross0 and cross1 links to the outermost members of the chain that met. The
            // child spans from the left side of one to the right side of the other.
            Bisector pre0 = bisec;
            while (pre0.cross0 != null)
               pre0 = pre0.cross0;
            Bisector pre1 = bisec;
            while (pre1.cross1 != null)
               pre1 = pre1.cross1;
            // If both walks end on the same bisector, or the new side0 equals side1, the chain
            // wraps on itself and testEx is thrown.
            if (pre0 == pre1)
               throw testEx;
            this.pre0Bisec = pre0;
            this.pre1Bisec = pre1;
            this.side0 = pre0.side0;
            this.side1 = pre1.side1;
            if (this.side0 == this.side1)
               throw testEx;
            // The child starts where its left parent ends. end substitutes 4 units when that
            // parent's length is still above 1000.
            this.begin = this.pre0Bisec.end;
            this.id = list.Count;
            list.Add(this);
            this.length = float.MaxValue;
            this.SetDir();
            // Walking from the leftmost parent along cross1 gives nextBisec to every member, so
            // last from any of them reaches this child.
            while (pre0 != null) {
               pre0.nextBisec = this;
               pre0 = pre0.cross1;
            }
         }

         #region Properties and Access

         /// <summary>
         /// Comparison for List.Sort giving ascending frontLength; equal lengths compare as 0.
         /// </summary>
         public static int IncreasingFrontLength(Bisector bisec0, Bisector bisec1)
         {
            if (bisec0.frontLength > bisec1.frontLength)
               return 1;
            if (bisec0.frontLength < bisec1.frontLength)
               return -1;
            return 0;
         }

         #region properties of side0

         /// <summary>
         /// The point which the next following bisector is passing
         /// 
         /// </summary>
         public PointF s0Pass
         {
            get
            {
               // End point of side0, used as the reference point on side0's line in SetDir and
               // endLevel.
               return this.side0.p1;
            }
         }
         public PointF s0Dir
         {
            get
            {
               return this.side0.dir;
            }
         }
         public float s0Len
         {
            get
            {
               return this.side0.length;
            }
         }
         /// <summary>
         /// The node where this bisector begins. Will be null on open points where
         /// the bisector has not reached a node yet.
         /// </summary>
         public SkeletonNode beginNode
         {
            get
            {
               // Roots have no start node. A split bisector whose left parent is missing takes the
               // end node of its right parent.
               if (this.isRoot)
                  return null;
               if (this.pre0Bisec != null)
                  return this.pre0Bisec.endNode;
               else
                  return this.pre1Bisec.endNode;
            }
         }

         #endregion properties of side0

         #region properties of side1

         /// <summary>
         /// The point which the next following bisector is passing
         /// 
         /// </summary>
         public PointF s1Pass
         {
            get
            {
               return this.side1.p0;
            }
         }
         public PointF s1Dir
         {
            get
            {
               return this.side1.dir;
            }
         }
         public float s1Len
         {
            get
            {
               return this.side1.length;
            }
         }


         #endregion properties of side1

         #region shared properties of the two sides

         public int idx {
            get {
               // Linear search, so each call is O(n); it returns -1 when the bisector is absent
               // from blob.bisectorList.
               return this.blob.bisectorList.IndexOf(this);
            }
         }

         public PointF splitPoint {
            get {
               // While splitDist1 still holds its initial -1, this yields begin minus dir, one
               // unit behind the start.
               return this.begin.Sum(this.dir.Mult(this.splitDist1));
            }
         }

         public float splitDist1 = -1.0f;

         /// <summary>
         /// Finds where this bisector meets its front side and creates the two bisectors that
         /// continue from there. SetFrontSide must have set frontSide first.
         /// </summary>
         public void SetSplitPoint(out Bisector split0, out Bisector split1) {
            PointF splitPoint;
            for (; ; ) {
               // Solves for the distance t where the signed distance to frontSide's line
               // (projection0 minus t times dir×frontSide.dir) equals slope times t, the distance
               // gained from the bisector's own sides.
               double projection0 = this.frontSide.p0.Sub(this.begin).CrossProd(this.frontSide.dir);
               double angle = this.slope + this.dir.CrossProd(this.frontSide.dir);
               this.splitDist1 = (float)(projection0 / angle);
               this.length = this.splitDist1;
               splitPoint = this.begin.Sum(this.dir.Mult(this.splitDist1));
               // A negative value means the point projects past frontSide.p1. The else branch
               // tests the p0 end the same way.
               double splitPredicate = splitPoint.Sub(this.frontSide.p1).DotProd(this.frontSide.p0.Sub(this.frontSide.p1));
               if (splitPredicate < 0) {
                  // A step to a neighbouring side happens only while frontBisec is null. After one
                  // step the next pass always breaks: either inside the new side (frontBisec reset
                  // to null) or with frontBisec kept for the vertex case.
                  if (this.frontBisec != null) {
                     break;
                  }
                  // Steps to the side after frontSide through its outgoing bisector.
                  this.frontBisec = this.frontSide.bisector1;
                  this.frontSide = this.frontBisec.side1;
               }
               else {
                  if (!(splitPoint.Sub(this.frontSide.p0).DotProd(this.frontSide.p1.Sub(this.frontSide.p0)) < 0)) {
                     this.frontBisec = null;
                     break;
                  }
                  if (this.frontBisec != null) {
                     break;
                  }
                  // Steps to the side before frontSide through its incoming bisector.
                  this.frontBisec = this.frontSide.bisector0;
                  this.frontSide = this.frontBisec.side0;
               }
            }
            // Split inside a side: frontSide is inserted between the own sides. split0 gets
            // (side0, frontSide) and split1 gets (frontSide, side1), each with this as its only
            // parent.
            if (this.frontBisec==null) {
               split0 = new Bisector(this.splitPoint, this.side0, this.frontSide);
               split0.pre0Bisec = this;
               split1 = new Bisector(this.splitPoint, this.frontSide, this.side1);
               split1.pre1Bisec = this;
            }
            else {
               // Vertex case: the meeting point is where the distance to frontBisec.begin equals
               // slope times t. That gives (1 - slope²)t² - 2Bt + C = 0, with B = delta·dir and C
               // = |delta|².
               PointF deltaOriginDirectrix = this.frontBisec.begin.Sub(this.begin);
               float lenA = (float)(1.0 - this.slope * this.slope);
               float lenB = (float)deltaOriginDirectrix.DotProd(this.dir);
               float lenC = deltaOriginDirectrix.ModuleSqr();
               if (lenB < 0)
                  throw testEx;
               // The smaller root is written as C / (B + sqrt(B² - AC)), which stays finite when A
               // is 0, as for concave bisectors whose slope is 1. For example, A=0, B=2, C=8 gives
               // t = 2.
               this.splitDist1 = lenC / (lenB + (float)Math.Sqrt(lenB * lenB - lenA * lenC));
               // Here split0 takes (frontSide, side1) and split1 takes (side0, frontSide), the
               // reverse of the in-side case.
               split0 = new Bisector(this.splitPoint, this.frontSide, this.side1);
               split0.pre0Bisec = this;
               split1 = new Bisector(this.splitPoint, this.side0, this.frontSide);
               split1.pre1Bisec = this;
            }
         }
         #endregion shared properties of the two sides


         /// <summary>
         /// The point where the bisector reaches its front side
         /// </summary>
         public PointF frontPoint {
            get {
               // Meaningful only after SetFrontSide. With frontLength at int.MaxValue the point
               // lies far away.
               return this.begin.Sum(this.dir.Mult(this.frontLength));
            }
         }

         /// <summary>
         /// The bisector starting the right most root of this bisector
         /// </summary>
         public Bisector preRoot
         {
            get
            {
               // Entry of blob.bisectorList just before the leftmost root, wrapping around. With
               // root0 at index 0 in a list of 5, it returns index 4.
               int iRoot = this.root0.idx - 1;
               if (iRoot < 0)
                  iRoot = this.blob.bisectorList.Count - 1;
               return this.blob.bisectorList[iRoot];
            }
         }

         /// <summary>
         /// The bisectors starting the left most root of this bisector
         /// </summary>
         public Bisector nextRoot
         {
            get
            {
               // Wraps the other way: index Count-1 plus one becomes 0.
               int iRoot = this.root1.idx + 1;
               if (iRoot == this.blob.bisectorList.Count)
                  iRoot = 0;
               return this.blob.bisectorList[iRoot];
            }
         }

         /// <summary>
         /// Sine of the angle between the tangent line and any bisector, if it is not concave
         /// if it is concave, any value between -1 and -2 will do
         /// It will be used for counting horizontal and vertical crosses
         /// </summary>
         public float slope
         {
            get
            {
               // Concave bisectors report 1. Otherwise this is the component of dir along
               // Ortogonal of side1.dir, which SetSplitPoint uses as the growth in distance from
               // the own sides per unit length.
               if (this.concave)
                  return 1.0f;
               return (float)this.dir.DotProd(this.side1.dir.Ortogonal());
            }
         }

         public Bisector cross0
         {
            get
            {
               return this.cr0;
            }
            set
            {
               this.cr0 = value;
            }
         }

         public Bisector cross1
         {
            get
            {
               return this.cr1;
            }
            set
            {
               this.cr1 = value;
            }
         }

         /// <summary>
         /// The bisector starting the right most root of the current bisector, if in current bisector runs until now, in that case return this
         /// </summary>
         public Bisector root0
         {
            get
            {
               Bisector result = this;
               // isRoot is true when either parent is missing, so this walk stops at split
               // bisectors as well as real roots.
               while (!result.isRoot)
                  result = result.pre0Bisec;
               return result;
            }
         }

         /// <summary>
         /// The bisector starting the left most root of the current bisector, if in current bisector runs until now, in that case return this
         /// </summary>
         public Bisector root1
         {
            get
            {
               Bisector result = this;
               while (!result.isRoot)
                  result = result.pre1Bisec;
               return result;
            }
         }

         /// <summary>
         /// unlivinga actually spreding bisector.
         /// </summary>
         public bool isRoot
         {
            get
            {
               return this.pre0Bisec == null || this.pre1Bisec == null;
            }
         }

         /// <summary>
         /// If it is a split bisector it has just one parent
         /// </summary>
         public bool isSplit
         {
            get
            {
               // Exclusive or: true only when exactly one parent is set.
               return (this.pre0Bisec == null ^ this.pre1Bisec == null);
            }
         }

         public PointF end
         {
            get
            {
               // Lengths above 1000, including the float.MaxValue of unbounded bisectors, are
               // drawn as 4 units so the end stays finite.
               float effectiveLength = this.length > 1000 ? 4.0f : this.length;
               return new PointF(this.begin.X + effectiveLength * this.dir.X, this.begin.Y + effectiveLength * this.dir.Y);
            }
         }

         public Bisector last
         {
            get
            {
               Bisector result = this;
               // Follows nextBisec to the newest descendant; returns this when there is no child.
               while (result.nextBisec != null)
                  result = result.nextBisec;
               return result;
            }
         }

         public float endLevel
         {
            get
            {
               // Unlike end, this uses the real length. The result is the signed perpendicular
               // distance of the end point from side0's line, via the cross product with s0Dir.
               float endX = this.begin.X + this.length * this.dir.X;
               float endY = this.begin.Y + this.length * this.dir.Y;
               return -(endX - this.s0Pass.X) * this.s0Dir.Y + (endY - this.s0Pass.Y) * this.s0Dir.X;
            }
         }

         public float beginLevel {
            get {
               // Returns the parent's end level, preferring pre0Bisec; roots start at 0.
               if (this.pre0Bisec != null)
                  return this.pre0Bisec.endLevel;
               if (this.pre1Bisec != null)
                  return this.pre1Bisec.endLevel;
               return 0.0f;
            }
         }

         public int RootCount
         {
            get
            {
               // Counts leaves reached through parents. Split bisectors count as 1 because isRoot
               // is true for them, so a child of two roots gives 2.
               if (this.isRoot)
                  return 1;
               int rootCount = 0;
               if (this.pre0Bisec != null)
                  rootCount += this.pre0Bisec.RootCount;
               if (this.pre1Bisec != null)
                  rootCount += this.pre1Bisec.RootCount;
               return rootCount;
            }
         }

         public float RadSqrDev() {
            return 0.0f;
         }

         public static int BisectorEndLevel(object bisector) {
            Bisector bisec = bisector as Bisector;
            // Scales and truncates to an integer key; for example, an endLevel of 1.2345 gives
            // 1234.
            int val = (int)(1000.0f * bisec.endLevel);
            return val;
         }

         #endregion Properties
         #region private instatiation

         /// <summary>
         /// Picks the bisector direction from the two side directions and classifies the joint as
         /// concave, down or flat.
         /// </summary>
         private void SetDir() {
            const float minConcave = 0.7f;
            // For unit directions, the dot product is the cosine and the cross product the sine of
            // the turn from side0 to side1.
            float dotDirP = (float)this.s0Dir.DotProd(this.s1Dir);
            float crossProdZ = -this.s1Dir.X * this.s0Dir.Y + this.s1Dir.Y * this.s0Dir.X;
            crossProdZ = this.s0Dir.CrossProd(this.s1Dir);
            float ladoEsq = -(this.s1Pass.X - this.s0Pass.X) * this.s0Dir.Y + (this.s1Pass.Y - this.s0Pass.Y) * this.s0Dir.X;
            // Tells which side of side0's line the start of side1 lies on. It is 0 when side1.p0
            // equals side0.p1, which makes a non-positive turn concave in both branches.
            ladoEsq = this.s0Dir.CrossProd(this.s1Pass.Sub(this.s0Pass));
            // With the directions within 90 degrees, the rotated sum s0+s1 is long enough to
            // normalise. Beyond that the sum shrinks toward zero, so the difference s1−s0 is used
            // instead; for unit vectors it is parallel to the rotated sum.
            if (dotDirP > 0) {
               if (crossProdZ > 0)
                  this.dir = Vector.UnitVector(-(this.s0Dir.Y + this.s1Dir.Y), this.s0Dir.X + this.s1Dir.X);
               else if (ladoEsq < 0.01/* convexo*/) {
                  this.dir = Vector.UnitVector(-(this.s0Dir.Y + this.s1Dir.Y), this.s0Dir.X + this.s1Dir.X);
                  this.concave = true;
               }
               else {
                  this.dir = Vector.UnitVector(this.s0Dir.Y + this.s1Dir.Y, -(this.s0Dir.X + this.s1Dir.X));
                  this.isDown = true;
               }
            }
            else {
               if (crossProdZ > 0) {
                  this.dir = Vector.UnitVector(this.s1Dir.X - this.s0Dir.X, this.s1Dir.Y - this.s0Dir.Y);
                  // isFlat marks turns whose sine is below minConcave, such as a turn with sine
                  // 0.5.
                  this.isFlat = crossProdZ < minConcave;
               }
               else if (ladoEsq <= 0) {
                  this.dir = Vector.UnitVector(this.s0Dir.X - this.s1Dir.X, this.s0Dir.Y - this.s1Dir.Y);
                  this.concave = true;
               }
               else {
                  this.dir = Vector.UnitVector(this.s1Dir.X - this.s0Dir.X, this.s1Dir.Y - this.s0Dir.Y);
                  this.isDown = true;
                  this.isFlat = crossProdZ > -minConcave;
               }
            }
         }
         #endregion private instatiation
         /// <summary>
         /// Creates the static list of all bisectors, or empties it if it already exists.
         /// </summary>
         public static void InitList()
         {
            // Clearing keeps the same list object; either way, ids restart from 0.
            if (list == null) {
               list = new List<Bisector>();
            }
            else {
               list.Clear();
            }
         }

         /// <summary>
         /// Set a link between bisectors, considering that bisector are
         /// being instantiated in growing level.
         /// </summary>
         /// <returns></returns>
         public bool SetCrossNeighborX() {
            // Links this bisector with the nearest crossing on each side, searched among the
            // descendants of its neighbouring roots, and shortens lengths to those crossings.
            // Returns false when no admissible crossing exists.
            float tooBigLimit = float.MaxValue;
            float la0 = tooBigLimit, la1 = tooBigLimit, lb0 = tooBigLimit, lb1 = tooBigLimit;

            #region test for current circle with closure and return
            // Closure test: if the cross0 chain from the previous root's newest descendant reaches
            // the next root's newest descendant, only this bisector is missing from a ring. It
            // then links both ends and closes the ring.
            Bisector preR = this.preRoot.last;
            Bisector nextR = this.nextRoot.last;
            Bisector test = preR;
            while (test.cross0 != null) {
               test = test.cross0;
               if (test == nextR)
                  break;
            }
            if (test == nextR) {
               Bisector pre0 = this.preRoot.last;
               Bisector next0 = this.nextRoot.last;
               LengthsToBisecsCross(pre0, this, out la0, out la1);
               LengthsToBisecsCross(this, next0, out lb0, out lb1);
               this.cross0 = pre0;
               pre0.cross1 = this;
               this.cross1 = next0;
               next0.cross0 = this;
               // After linking, walking cross0 from pre0 goes round the ring back to this, marking
               // every member closed.
               for (Bisector test0 = pre0; test0 != this; test0 = test0.cross0)
                  test0.closed = true;
               this.closed = true;
               // The length is the mean of the two distances along this bisector to its two
               // crossings.
               this.length = (la1 + lb0) / 2.0f;
               return true;
            }
            #endregion

            // Walks down the previous root's descendants to the first one whose crossing with this
            // lies ahead of both. The crossing must be within both current lengths (0.01
            // tolerance) and under 2000 units.
            Bisector pre = this.preRoot;
            while (pre != null) {
               LengthsToBisecsCross(pre, this, out la0, out la1);
               if (la0 > 0 && (la0 < pre.length || Math.Abs(la0 - pre.length) < 0.01f) && la0 < 2000
                  && la1 > 0 && (la1 < this.length || Math.Abs(la1 - this.length) < 0.01f) && la1 < 2000)
                  break;
               pre = pre.nextBisec;
            }
            Bisector next = this.nextRoot;
            while (next != null) {
               LengthsToBisecsCross(this, next, out lb0, out lb1);
               if (lb1 > 0 && lb1 < 2000 && (lb1 < next.length || Math.Abs(lb1 - next.length) < 0.01f) &&
                  (lb0 > 0 && lb0 < 2000 && (lb0 < this.length || Math.Abs(lb0 - this.length) < 0.01f)))
                  break;
               next = next.nextBisec;
            }
            // When both sides cross, the crossing nearer along this bisector wins. For example,
            // la1 = 3.0 and lb0 = 3.5 give diff10 = 0.5, so pre wins; within 0.01 both meet at one
            // point and are linked together.
            if (pre != null && next != null) {
               float diff10 = lb0 - la1;
               if (diff10 > 0.01)
                  // la1 < lb0: the cross with pre prevails
                  next = null;
               else if (diff10 < -0.01)
                  // la1 > lb0: the cross with next prevails
                  pre = null;
               else {
                  // Each neighbour's old child is dropped, and so are its other crossings when it
                  // ended more than 0.02 beyond the new crossing.
                  pre.RemoveNext();
                  if (pre.cross0 != null && pre.length > la0 + 0.02f)
                     pre.DiscardCrosses();
                  pre.cross1 = this;
                  this.cross0 = pre;
                  pre.length = la0;
                  next.RemoveNext();
                  if (next.cross1 != null && next.length > lb1 + 0.02f)
                     next.DiscardCrosses();
                  next.cross0 = this;
                  this.cross1 = next;
                  next.length = lb1;
                  this.length = (la1 + lb0) / 2;
                  Bisector preJ = this.cross0;
                  while (preJ.cross0 != null)
                     preJ = preJ.cross0;
                  Bisector nextJ = this.cross1;
                  while (nextJ.cross1 != null)
                     nextJ = nextJ.cross1;
                  // If the outer ends of the joined chain bound the same contour side, they are
                  // linked to each other and the ring is marked closed.
                  if (preJ.side0 == nextJ.side1) {
                     preJ.cross0 = nextJ;
                     nextJ.cross1 = preJ;
                     for (Bisector temp = this; !temp.closed; temp = temp.cross0)
                        temp.closed = true;
                  }
                  return true;
               }
            }
            // A neighbour already ending at the crossing (within 0.02) keeps its cross0 link,
            // gains this as cross1 and averages its length. Otherwise its old crossings are
            // discarded before relinking. Consistency checks throw testEx.
            if (pre != null && this.cross0 != pre) {
               if (Math.Abs(pre.length - la0) < 0.02f) {
                  if (pre.cross0 == null)
                     throw testEx;
                  if (pre.cross1 != null)
                     throw testEx;
                  pre.RemoveNext();
                  pre.cross1 = this;
                  if (pre.cross0 == pre.cross1)
                     throw testEx;
                  pre.length = (pre.length + la0) / 2.0f;
                  this.DiscardCrosses();
                  this.cross0 = pre;
                  if (this.cross0 == this.cross1)
                     throw testEx;
                  this.length = la1;
                  return true;
               }
               // The neighbour's earlier crossings and their descendants are undone because the
               // new crossing comes first.
               pre.DiscardCrosses();
               pre.cross1 = this;
               if (pre.cross0 == pre.cross1)
                  throw testEx;
               pre.length = la0;
               this.DiscardCrosses();
               this.cross0 = pre;
               if (this.cross0 == this.cross1)
                  throw testEx;
               this.length = la1;
               return true;
            } //end of if (pre != null)
            // Mirror of the pre case for the neighbour on the side1 side.
            if (next != null && this.cross1 != next) {
               if (Math.Abs(next.length - lb1) < 0.02) {
                  if (next.cross1 == null)
                     throw testEx;
                  if (next.cross0 != null)
                     throw testEx;
                  next.RemoveNext();
                  next.cross0 = this;
                  next.length = (next.length + lb1) / 2.0f;
                  this.DiscardCrosses();
                  this.cross1 = next;
                  this.length = lb0;
                  return true;
               }
               // cross1 != next
               next.DiscardCrosses();
               next.cross0 = this;
               if (next.cross0 == next.cross1)
                  throw testEx;
               next.length = lb1;
               this.DiscardCrosses();
               this.cross1 = next;
               if (this.cross0 == this.cross1)
                  throw testEx;
               this.length = lb0;
               return true;
            }
            // No neighbour crossed within the limits, so links and lengths stay as they were.
            return false;
         }

         /// <summary>
         /// Set a link between bisectors, considering that bisector are
         /// being instantiated in growing level. The closure test starts from
         /// the cross of the last bisector of the previous root.
         /// </summary>
         /// <returns></returns>
         public bool SetCrossNeighbor0() {
            // Same procedure as SetCrossNeighborX except for the closure test.
            float tooBigLimit = float.MaxValue;
            float la0 = tooBigLimit, la1 = tooBigLimit, lb0 = tooBigLimit, lb1 = tooBigLimit;

            #region test for current circle with closure and return
            Bisector pre = this.preRoot.last;
            Bisector next = this.nextRoot.last;
            // Starting at pre.cross0 instead of pre means that a newest descendant shared by both
            // roots, with no cross0 of its own, is not taken as a closed ring.
            for (Bisector test = pre.cross0; test != null; test = test.cross0) {
               if (test != next)
                  continue;
               LengthsToBisecsCross(pre, this, out la0, out la1);
               LengthsToBisecsCross(this, next, out lb0, out lb1);
               this.cross0 = pre;
               pre.cross1 = this;
               this.cross1 = next;
               next.cross0 = this;
               for (Bisector test0 = pre; test0 != this; test0 = test0.cross0)
                  test0.closed = true;
               this.closed = true;
               this.length = (la1 + lb0) / 2.0f;
               return true;
            }
            #endregion

            // From here on identical to SetCrossNeighborX.
            pre = this.preRoot;
            while (pre != null) {
               LengthsToBisecsCross(pre, this, out la0, out la1);
               if (la0 > 0 && (la0 < pre.length || Math.Abs(la0 - pre.length) < 0.01f) && la0 < 2000
                  && la1 > 0 && (la1 < this.length || Math.Abs(la1 - this.length) < 0.01f) && la1 < 2000)
                  break;
               pre = pre.nextBisec;
            }
            next = this.nextRoot;
            while (next != null) {
               LengthsToBisecsCross(this, next, out lb0, out lb1);
               if (lb1 > 0 && lb1 < 2000 && (lb1 < next.length || Math.Abs(lb1 - next.length) < 0.01f) &&
                  (lb0 > 0 && lb0 < 2000 && (lb0 < this.length || Math.Abs(lb0 - this.length) < 0.01f)))
                  break;
               next = next.nextBisec;
            }
            if (pre != null && next != null) {
               float diff10 = lb0 - la1;
               if (diff10 > 0.01)
                  // la1 < lb0: the cross with pre prevails
                  next = null;
               else if (diff10 < -0.01)
                  // la1 > lb0: the cross with next prevails
                  pre = null;
               else {
                  pre.RemoveNext();
                  if (pre.cross0 != null && pre.length > la0 + 0.02f)
                     pre.DiscardCrosses();
                  pre.cross1 = this;
                  this.cross0 = pre;
                  pre.length = la0;
                  next.RemoveNext();
                  if (next.cross1 != null && next.length > lb1 + 0.02f)
                     next.DiscardCrosses();
                  next.cross0 = this;
                  this.cross1 = next;
                  next.length = lb1;
                  this.length = (la1 + lb0) / 2;
                  Bisector preJ = this.cross0;
                  while (preJ.cross0 != null)
                     preJ = preJ.cross0;
                  Bisector nextJ = this.cross1;
                  while (nextJ.cross1 != null)
                     nextJ = nextJ.cross1;
                  if (preJ.side0 == nextJ.side1) {
                     preJ.cross0 = nextJ;
                     nextJ.cross1 = preJ;
                     for (Bisector temp = this; !temp.closed; temp = temp.cross0)
                        temp.closed = true;
                  }
                  return true;
               }
            }
            if (pre != null && this.cross0 != pre) {
               if (Math.Abs(pre.length - la0) < 0.02f) {
                  if (pre.cross0 == null)
                     throw testEx;
                  if (pre.cross1 != null)
                     throw testEx;
                  pre.RemoveNext();
                  pre.cross1 = this;
                  if (pre.cross0 == pre.cross1)
                     throw testEx;
                  pre.length = (pre.length + la0) / 2.0f;
                  this.DiscardCrosses();
                  this.cross0 = pre;
                  if (this.cross0 == this.cross1)
                     throw testEx;
                  this.length = la1;
                  return true;
               }
               pre.DiscardCrosses();
               pre.cross1 = this;
               if (pre.cross0 == pre.cross1)
                  throw testEx;
               pre.length = la0;
               this.DiscardCrosses();
               this.cross0 = pre;
               if (this.cross0 == this.cross1)
                  throw testEx;
               this.length = la1;
               return true;
            }
            if (next != null && this.cross1 != next) {
               if (Math.Abs(next.length - lb1) < 0.02) {
                  if (next.cross1 == null)
                     throw testEx;
                  if (next.cross0 != null)
                     throw testEx;
                  next.RemoveNext();
                  next.cross0 = this;
                  next.length = (next.length + lb1) / 2.0f;
                  this.DiscardCrosses();
                  this.cross1 = next;
                  this.length = lb0;
                  return true;
               }
               next.DiscardCrosses();
               next.cross0 = this;
               if (next.cross0 == next.cross1)
                  throw testEx;
               next.length = lb1;
               this.DiscardCrosses();
               this.cross1 = next;
               if (this.cross0 == this.cross1)
                  throw testEx;
               this.length = lb0;
               return true;
            }
            return false;
         }

         /// <summary>
         /// Calculates the crossing poin with this bisector and its smallest free parent. The projection
         /// over the parent bisector is supposed to be greater than the current length.
         /// If no cross point is found, the return value is 1 or -1 if the cross point is not before or after
         /// the segments of the child or parent bisectors and a triple point if the return value is 0. In that 
         /// case the tp holds the intersection (triple) point, unless the lines are parallel.
         /// </summary>
         public int TriplePoint(BlobSide fs, out PointF tp) {
            // a0 is the denominator of the intersection. When it is 0, tp is Empty and 0 is
            // returned, the same value as a triple point.
            float a0 = (this.side0.dir.X - fs.dir.X) * this.dir.Y + (fs.dir.Y - this.side0.dir.Y) * this.dir.X;
            if (a0 == 0) {
               tp = PointF.Empty;
               return 0;
            }
            // b0 is the distance along dir from begin to the candidate point.
            float b0 = ((fs.p0.X - this.begin.X) * fs.dir.Y + (this.begin.Y - fs.p0.Y) * fs.dir.X) / a0;
            tp = new PointF(this.begin.X + b0 * this.dir.X, this.begin.Y + b0 * this.dir.Y);
            // se o vector triplePoint - I.p0 tem um coordenada negativa using o dir0 para orienatr os eixos
            if ((tp.X - fs.p0.X) * -fs.bisector0.dir.Y + (tp.Y - fs.p0.Y) * (fs.bisector0.dir.X) > 0)
               return -1;
            // se o vector triplePoint - I.p1 tem um coordenada positiva using o dir1 para orienatr os eixos
            if ((tp.X - fs.p1.X) * -fs.bisector1.dir.Y + (tp.Y - fs.p1.Y) * (fs.bisector1.dir.X) < 0)
               return 1;
            // Reached only when tp lies on the inner side of both fs.bisector0 through p0 and
            // fs.bisector1 through p1; -1 and 1 report which of those lines it fell beyond.
            return 0;
         }

         /// <summary>
         /// Fans out the joint between side0 and side1 into several bisectors, separated by virtual
         /// sides through side0.p1, so that no single step turns too far for maxSin.
         /// </summary>
         internal static List<Bisector> BisectorRange(BlobSide side0, BlobSide side1, float maxSin) {
            PointF p0 = side0.p1;
            PointF s0 = side0.dir, s1 = side1.dir;
            int divisor = 2;
            float bisecAtMaxSinCrossProd;
            PointF bisectorAtMaxSinDir = s1;
            // Repeatedly halves the angle from s0, doubling divisor each time, until the half
            // direction's cross product with s0 rises above -maxSin. With maxSin 0.5, halves
            // giving -0.707 then -0.383 end with divisor 4; a turn whose first half gives a
            // non-negative value stops with divisor 2.
            do {
               bisectorAtMaxSinDir = Vector.UnitVector(s0.X + bisectorAtMaxSinDir.X, s0.Y + bisectorAtMaxSinDir.Y);
               bisecAtMaxSinCrossProd = s0.CrossProd(bisectorAtMaxSinDir);
               if (bisecAtMaxSinCrossProd > -maxSin)
                  break;
               s1 = bisectorAtMaxSinDir;
               divisor *= 2;
            } while (true);
            float bisecAtMaxSinDotProd = s0.DotProd(bisectorAtMaxSinDir);
            // Cosine and sine of one step, applied as a rotation to produce each virtual side.
            PointF rAtMaxSin = new PointF(bisecAtMaxSinDotProd, bisecAtMaxSinCrossProd);

            BlobSide past = side0;
            List<Bisector> list = new List<Bisector>();

            // Builds divisor - 1 virtual sides, each the previous direction rotated by one step.
            // With divisor 4 there are 3 virtual sides and 4 bisectors.
            for (int i = 0; i < divisor - 1; i++) {
               float vx = past.dir.Y * rAtMaxSin.X + past.dir.X * rAtMaxSin.Y;
               float vy = past.dir.X * rAtMaxSin.X - past.dir.Y * rAtMaxSin.Y;
               BlobSide virtualBlobSide = BlobSide.VirtualBlobSide(side0.blob, p0,
                  new PointF(vy, vx));

               // The root constructor also appends each bisector to the static list, separate from
               // this local list, and links the sides to it.
               list.Add(new Bisector(past, virtualBlobSide));
               past = virtualBlobSide;
            }
            list.Add(new Bisector(past, side1));
            return list;
         }

         #region node access

         /// <summary>
         /// Stamps node on this bisector and spreads it along both cross chains. cross1 neighbours
         /// append themselves and cross0 neighbours insert at the front, so node.bisectorList runs
         /// from the cross0 end to the cross1 end.
         /// </summary>
         internal void SetNode(SkeletonNode node) {
            this.endNode = node;
            node.bisectorList.Add(this);
            // A neighbour already holding node stops the walk, which ends the recursion on closed
            // rings. One holding a different node throws testEx.
            if (this.cross1 != null)
               if (this.cross1.endNode == null)
                  this.cross1.SetNode1(node);
               else if (this.cross1.endNode != node)
                  throw testEx;
            if (this.cross0 != null)
               if (this.cross0.endNode == null)
                  this.cross0.SetNode0(node);
               else if (this.cross0.endNode != node)
                  throw testEx;
         }
         private void SetNode1(SkeletonNode node) {
            this.endNode = node;
            node.bisectorList.Add(this);
            if (this.cross1 == null)
               return;
            else if (this.cross1.endNode == null)
               this.cross1.SetNode1(node);
            else if (this.cross1.endNode != node)
               throw testEx;
         }
         private void SetNode0(SkeletonNode node) {
            this.endNode = node;
            node.bisectorList.Insert(0, this);
            if (this.cross0 == null)
               return;
            else if (this.cross0.endNode == null)
               this.cross0.SetNode0(node);
            else if (this.cross0.endNode != node)
               throw testEx;
         }
         #endregion node access


         /// <summary>
         /// Collects the roots and split bisectors this one descends from, the pre0 branch before
         /// the pre1 branch. A split bisector is returned itself rather than its single parent.
         /// </summary>
         public List<Bisector> RootBisectors() {
            List<Bisector> result = new List<Bisector>();
            if (this.isRoot || this.isSplit)
               result.Add(this);
            else {
               if (this.pre0Bisec != null)
                  result.AddRange(this.pre0Bisec.RootBisectors());
               if (this.pre1Bisec != null)
                  result.AddRange(this.pre1Bisec.RootBisectors());
            }
            return result;
         }
         /// <summary>
         /// Casts a ray from begin along dir against every contour side except its own two. It
         /// keeps the nearest positive hit as frontSide and frontLength.
         /// </summary>
         public void SetFrontSide() {
            this.frontSide = null;
            this.frontLength = int.MaxValue;
            float projection;
            foreach (List<BlobSide> ls in this.blob.sideContourList) {
               foreach (BlobSide n in ls) {
                  if (n == this.side0 || n == this.side1)
                     continue;
                  PointF vertice0 = n.p0.Sub(this.begin), vertice1 = n.p1.Sub(this.begin);
                  float prod2d0 = vertice0.CrossProd(this.dir);
                  float prod2d1 = vertice1.CrossProd(this.dir);
                  // Endpoints on the same side of the ray's line mean no crossing. An endpoint
                  // exactly on the line counts with the non-positive side.
                  if ((prod2d0 > 0) == (prod2d1 > 0))
                     continue;
                  PointF vnrm = n.p1.Sub(n.p0);
                  // Distance t solving cross(begin + t·dir − p0, n.p1 − n.p0) = 0.
                  projection = (n.p0.CrossProd(vnrm) - this.begin.CrossProd(vnrm)) / (this.dir.CrossProd(vnrm));
                  if (!(projection > 0.0f && projection < this.frontLength))
                     continue;
                  this.frontLength = projection;
                  this.frontSide = n;
               }
            }
         }

         /// <summary>
         /// Same straddle test and formula as SetFrontSide, for one segment. Returns int.MaxValue
         /// when the segment does not straddle the line; the result is negative when the crossing
         /// lies behind begin.
         /// </summary>
         public float LengthToCrossSegment(PointF segmentP0, PointF segmentP1) {
            PointF segP0 = segmentP0.Sub(this.begin);
            PointF segP1 = segmentP1.Sub(this.begin);
            float prod2d0 = segP0.CrossProd(this.dir);
            float prod2d1 = segP1.CrossProd(this.dir);
            if ((prod2d0 > 0) == (prod2d1 > 0))
               return int.MaxValue;
            PointF vnrm = segmentP1.Sub(segmentP0);
            return (segmentP0.CrossProd(vnrm) - this.begin.CrossProd(vnrm)) / (this.dir.CrossProd(vnrm));
         }

         /// <summary>
         /// Calculates the length of the bisector until the point where it crosses the line
         /// </summary>
         /// <param name="lineBegin"></param>
         /// <param name="lineDir"></param>
         /// <returns></returns>
         public float LengthToCrossLine(PointF lineBegin, PointF lineDir) {
            // Cross-product solution for begin + t·dir meeting the line. Parallel lines give
            // float.MaxValue, and a crossing behind begin gives a negative length.
            float lineXbLineDirX = (lineBegin.X - this.begin.X) * -lineDir.Y + (lineBegin.Y - this.begin.Y) * lineDir.X;
            float thisXbLineDirX = this.dir.X * -lineDir.Y + this.dir.Y * lineDir.X;
            if (thisXbLineDirX == 0)
               return float.MaxValue;
            return lineXbLineDirX / thisXbLineDirX;
         }

         /// <summary>
         /// Undoes this bisector's crossings: first the child and everything grown from it, then
         /// the links with both neighbours, leaving the length unbounded.
         /// </summary>
         public void DiscardCrosses() {
            if (this.nextBisec != null) {
               this.nextBisec.DiscardCrosses();
               this.nextBisec = null;
            }
            if (this.cross0 != null)
               this.cross0.RemoveCross(this);
            if (this.cross1 != null) {
               // Removal from blob.sortedList happens only on the path where cross1 is set.
               if (this.listed)
                  this.blob.sortedList.RemoveBisector(this);
               this.cross1.RemoveCross(this);
            }
            this.cross0 = this.cross1 = null;
            this.length = float.MaxValue;
         }

         /// <summary>
         /// Drops the link to removed, which must be cross0 or cross1; otherwise ArgumentException
         /// is thrown. The child is discarded too, since it came from the crossings.
         /// </summary>
         public void RemoveCross(Bisector removed) {
            if (removed == this.cross0)
               this.cross0 = null;
            else if (removed == this.cross1) {
               if (this.listed)
                  this.blob.sortedList.RemoveBisector(this);
               this.cross1 = null;
            }
            else
               throw new ArgumentException("Bisector is not a cross bisector.");
            if (this.nextBisec != null) {
               this.nextBisec.DiscardCrosses();
               this.nextBisec = null;
            }
            // The length is reset only when neither neighbour bounds it any more.
            if (this.cross0 == null && this.cross1 == null)
               this.length = float.MaxValue;
         }

         /// <summary>
         /// Like RemoveCross for the cross0 side, but without checking which neighbour it was.
         /// </summary>
         public void RemoveCross0() {
            this.cross0 = null;
            if (this.nextBisec != null) {
               this.nextBisec.DiscardCrosses();
               this.nextBisec = null;
            }
            if (this.cross1 == null)
               this.length = float.MaxValue;
         }

         /// <summary>
         /// cross1 counterpart of RemoveCross0; unlike RemoveCross, it leaves blob.sortedList
         /// untouched.
         /// </summary>
         public void RemoveCross1() {
            this.cross1 = null;
            if (this.nextBisec != null) {
               this.nextBisec.DiscardCrosses();
               this.nextBisec = null;
            }
            if (this.cross0 == null)
               this.length = float.MaxValue;
         }

         /// <summary>
         /// Clears a child shared along a chain. It moves right along cross1 while neighbours still
         /// hold a child, discards the child at the rightmost one, then recurses left along cross0
         /// until a bisector without a child is reached.
         /// </summary>
         public void RemoveNext() {
            if (this.nextBisec == null)
               return;
            if (this.cross1 != null && this.cross1.nextBisec != null) {
               this.cross1.RemoveNext();
               return;
            }
            this.nextBisec.DiscardCrosses();
            this.nextBisec = null;
            if (this.cross0 != null)
               this.cross0.RemoveNext();
         }

         /// <summary>
         /// Calculates the projections b0 and b1 for this ang bisec.
         /// ATENTION: both bisectors must be smaller than 1000 length
         /// (semi-Path of the minor Voronoi edge by point location is 4 (4/2=2)) 
         /// </summary>
         /// <param name="b0"></param>
         /// <param name="b1"></param>
         public static void LengthsToBisecsCross(Bisector b0, Bisector b1, out float length0, out float length1) {
            // Solves b0.begin + length0·b0.dir = b1.begin + length1·b1.dir with cross products;
            // prodLL_0 is the denominator. For example, b0 from (0,0) along (1,0) and b1 from
            // (2,−1) along (0,1) give prodLL_0 = −1, length0 = 2 and length1 = 1, meeting at
            // (2,0).
            float prodLL_0 = b0.dir.X * -b1.dir.Y + b0.dir.Y * b1.dir.X;
            if (prodLL_0 != 0) {
               float xLMdifBeta = b1.begin.X - b0.begin.X;
               float yLMdifBeta = b1.begin.Y - b0.begin.Y;
               length0 = (xLMdifBeta * -b1.dir.Y + yLMdifBeta * b1.dir.X) / prodLL_0;
               length1 = (xLMdifBeta * -b0.dir.Y + yLMdifBeta * b0.dir.X) / prodLL_0;
               return;
            }
            // Parallel bisectors get float.MinValue, which the positive-length checks in the
            // SetCrossNeighbor methods reject.
            length0 = length1 = float.MinValue;
         }
      }
   }

}
