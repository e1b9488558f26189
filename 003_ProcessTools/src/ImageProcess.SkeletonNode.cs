/*
 * Defines skeleton graph nodes for ImageProcess, linked through Bisector objects, plus nested
 * delegate and enum types. A node's centre and level come from its first bisector, and its
 * outgoing link is that bisector's nextBisec. Predicates read bisector slopes and directions to
 * class a node as an end, maximum, crest or minimum. MarkCircle spreads a circle owner across
 * nearby nodes, and GetSubtendedContour measures how much blob contour lies within a circle
 * slightly wider than the node's smallest radius.
 */
namespace ProcessTools {
	////////////////////////////////////////////////////////////////////////////////////
	//		ImageProcess
	////////////////////////////////////////////////////////////////////////////////////

	using System;
	using System.Collections.Generic;

	using System.Drawing;

	public partial class ImageProcess {
      //******************************************************************
      //                        Object nodes
      //******************************************************************
      public partial class SkeletonNode {
         /// <summary>
         /// Every constructed node is appended here, and its id is its index at creation: 0, 1, 2
         /// and so on.
         /// </summary>
         public static List<SkeletonNode> list = new List<SkeletonNode>();
         public List<Bisector>    bisectorList = new List<Bisector>();
         /// <summary>
         /// A negative value marks radCtr as not yet computed.
         /// </summary>
         private float            ctr       = -1f;
         /// <summary>
         /// cPoint, level and nextBisector all index bisectorList[0], which throws
         /// ArgumentOutOfRangeException on an empty list.
         /// </summary>
         public PointF            cPoint    =>                bisectorList[0].end    ;
         /// <summary>
         /// Picks the steepest bisector, keeping the first one on ties, and returns it if it is a
         /// root. Otherwise it repeats from that bisector's begin node.
         /// </summary>
         public Bisector          GetMinRoot() {
            Bisector maxSlope = bisectorList[0];
            foreach(Bisector b in bisectorList) {
               if(b.slope > maxSlope.slope) maxSlope = b;
            }
            return maxSlope.isRoot ? maxSlope : maxSlope.beginNode.GetMinRoot();
         }
         /// <summary>
         /// GetSubtendedContour sets minRad, so this value reflects the last such call.
         /// </summary>
         public float     minDiam    =>                                   minRad*2; 
         public float     level     =>            bisectorList[0].endLevel        ;
         public bool              isCircle  =>                circle == this        ;
         public bool              isInCircle=>                circle != null        ;

         public SkeletonNode() {id = list.Count; list.Add(this); }

         /// <summary>
         /// Uses circle.level as the radius and compares squared distances, recursing into
         /// neighbours whose bisector point lies strictly inside. It skips fromBisec so it does not
         /// step straight back. For example, level 4 gives 16, so a begin point 3 away (9) is
         /// followed.
         /// </summary>
         public void MarkCircle(SkeletonNode circle, Bisector fromBisec){
            this.circle = circle;
            PointF   cCenter = circle.cPoint;
            var   cRad = circle.level;
            cRad *= cRad;
            foreach(Bisector b in bisectorList) {
               if(b != fromBisec && b.beginNode != null) {
                  if(cCenter.DistSqr(b.begin) < cRad) 
                     b.beginNode.MarkCircle(circle, b);
               }
            }
            // Next bisectors of length 3000 or more are not followed, even when their end falls
            // inside the circle.
            if(nextBisector != null && nextBisector != fromBisec && nextBisector.length < 3000) {
               if(cCenter.DistSqr(nextBisector.end) < cRad) 
                  nextBisector.endNode.MarkCircle(circle, nextBisector);
            }
         }


         /// <summary>
         /// Counts the bisectors not marked concave, plus one when a nextBisector exists.
         /// </summary>
         public int               cvxBisecCount{get {
            int   n = 0;
            for(int i = 0; i < bisectorList.Count; i++) {
               if(!bisectorList[i].concave) n++;
            }
            if(nextBisector != null) n++;
            return n;
		   }}
         /// <summary>
         /// Returns true when every bisector is a root, including when the list is empty.
         /// </summary>
         public bool              IsEndNode()       { 
		      for(int i = 0; i < bisectorList.Count; i++)  if(!bisectorList[i].isRoot) return false;
            return true;
		   }
         /// <summary>
         /// For a maximum, the outgoing bisector, if any, goes down and no listed bisector does.
         /// </summary>
         public bool       isMax{get{
            if(nextBisector != null && !nextBisector.isDown) return false;
            foreach(Bisector b in bisectorList){if(b.isDown) return false;}
            return true;
         }}
         /// <summary>
         /// This is looser than isMax: a rising next bisector is tolerated up to slope 0.6 and a
         /// descending one up to 0.2. A zero-length side rules a node out, while null sides are
         /// skipped because null == 0 is false.
         /// </summary>
         public bool       isCrest{get{
            if(nextBisector != null && !nextBisector.isDown && nextBisector.slope > 0.6f)  return false;
            foreach(Bisector b in bisectorList){
               if(b.isDown && b.slope > 0.2f)  return false;
               if(b.side0?.length == 0 || b.side1?.length == 0)  return false;
            }
            return true;
         }}
         /// <summary>
         /// Returns true only when at least one non-root bisector exists, all of them go down, and
         /// the next bisector does not.
         /// </summary>
         public bool       isMin{get{
            if(nextBisector?.isDown == true) return false;
            bool  isConnectToDwnRoot = false;
            foreach(Bisector b in bisectorList){
				   if(!b.isRoot) {
					   if(!b.isDown) return false;
					   if(b.isDown == true || isConnectToDwnRoot) isConnectToDwnRoot = true;
				   }
            }
            return isConnectToDwnRoot;
         }}
         public Bisector   nextBisector => bisectorList[0].nextBisec;
         public SkeletonNode nextNode     {get{
            Bisector    nxtBsc = bisectorList[0].nextBisec;
            if(nxtBsc != null) return nxtBsc.endNode;
            return null;
         }}
         public float radCtr{get {
              // Computed once with a 5% margin and then cached in ctr.
              if (ctr<0) ctr = GetSubtendedContour(5f);
              return ctr;
         }}
         public float GetSubtendedContour(float radPcent) {
            Bisector bisecRoot = GetMinRoot();
            // minRad is the distance from the centre to the root bisector's begin point. radMax
            // widens it by radPcent, so 10 and 5 give 10.5.
            minRad = cPoint.Dist(bisecRoot.begin);
            var  radMax   = minRad * (1f + radPcent / 100);
            float radCtr = 0f;
            BlobSide siden = bisecRoot.side0;
            // Walks the contour through preSide from the root's side0 until it comes back round to
            // it.
            for(;;){                  // Integral contour subtended across the circle
               // Solves |p - t·dir| = radMax, whose roots v ± √(v² - d) multiply to d, so they
               // differ in sign only when p1 is strictly inside. The positive root is the inside
               // stretch from p1, in units of dir. Same-sign roots, or NaN when v² < d, throw
               // testEx.
               if(cPoint.Dist(siden.p0) > radMax){            //        Begins outside the circle
                  PointF   p    = siden.p1.Sub(cPoint);
                  float       v    =  p.DotProd(siden.dir);
                  float       d    =  p.ModuleSqr() - (radMax * radMax);
                  double      sDelta = Math.Sqrt(v * v- d);
                  float       eMinus = (float)(v - sDelta);
                  float       ePlus  = (float)(v + sDelta);
                  if((ePlus > 0) == (eMinus > 0)) throw testEx;      
                  float radCtr2;
                  if (ePlus > 0) {
                        radCtr2 = ePlus;
                  }  else {
                        radCtr2 = eMinus;
                  }
                  radCtr += radCtr2;
                  siden  = siden.preSide;
                  if (siden == bisecRoot.side0)  break;
               } else {                                     //        Begins inside the circle
                  // A side that starts inside is counted whole.
                  radCtr += siden.length;
                  siden    = siden.preSide;
                  if (siden == bisecRoot.side0)  break;
                  continue;
               } 
               bool reEntered = false;
               // Skips sides that start outside until one starts inside, then uses the mirrored
               // quadratic from p0 and sets reEntered.
               for(;;) {                                    //        Ends outside the circle
                  if(cPoint.Dist(siden.p0) < radMax){               //     Ends  inside the circle
                     PointF   p    =  siden.p0.Sub(cPoint);
                     float       v    =  p.DotProd(siden.dir);
                     float       d    =  p.ModuleSqr() - (radMax * radMax);
                     double      sDelta = Math.Sqrt(v * v- d);
                     float       eMinus = (float)(-v - sDelta);
                     float       ePlus  = (float)(-v + sDelta);
                     if((ePlus > 0) == (eMinus > 0)) throw testEx;      
                     float       radCtr2;
                     if (ePlus > 0) {
                           radCtr2 = ePlus;
                     }  else {
                           radCtr2 = eMinus;
                     }
                     radCtr += radCtr2;
                     siden  = siden.preSide;
                     reEntered = true;
                     break;
                  } else {                                  //     Ends outside the circle again
                     siden = siden.preSide;
                     if(siden != bisecRoot.side0) continue;
                     break;
                  }
               }
               // Stops after a full turn, or when the contour never comes back inside.
               if(!reEntered || siden == bisecRoot.side0) break;
            }
            // Normalizes by minRad, so 31.4 of contour at minRad 10 gives 3.14; a minRad of 0
            // yields infinity or NaN.
            return radCtr/minRad;
         }
      }//SkeletonNode

      public delegate int ConnectionValueDelegate<Template>(Template object0, Template object1);
      public enum CountMode {Auto, All, Dark, Light, Filter, SameColors}
      public enum CtrMode {MaxFlatDif, MaxMinGrad, MaxGradFlux}
      public delegate object EventHandler(object source, object eventId, object data);
      public enum EventId {PtrProcessEnd}
      public enum GridPos {None, GridX, GridY, Node}
      public enum PrcLevel {ColorMap, GradientMap, PrimSegment, SecSegment, Histograms, Clusters, Filters, Blobs, ShapeAnalysis}
      public enum RegColorMode {All, Kernel, Flat}
      public enum ShapeMode {Profile, Peak}
   }
}
