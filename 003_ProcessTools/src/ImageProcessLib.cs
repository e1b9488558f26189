using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

using iPoint = System.Drawing.Point;

namespace ProcessTools
{
    public partial class ImageProcess
    {
        //  ==========================  Gradient functions  ===============================

        //   Calc  analytical  max  gradient at pixel position. Find mutually orthogonal
    	//   relationship between gradient color vectors, and maximize horizontal one for
    	//   the longest total modulus, reshaping other one accordingly.
       unsafe public void AnaliticalMaxGradient (int d, out int gradMod, out int gradDir, 
      out int gradVectRgb) 
    	  {  // Save color map pixel segment in four local color vector variables for convenience.
             int pxColSE = pClr10 [ d + nodeToPxlSE    ] ;   // Southeast vector.
             int pxColNW = pClr10 [ d + nodeToPxlNW    ] ;
             int pxColNE = pClr10 [ d + nodeToPxlNE    ] ;
             int pxColSW = pClr10 [ d + nodeToPxlSW    ] ;

             // Each colour holds three 10-bit channels; the shift by sEdgelE selects the top
             // channel, so sEdgelE is expected to be 20 for the packing to line up.
             int  qSE = pxColSE >> sEdgelE & 0x3ff;   // Color vectors are broken into
             int  qNW = pxColNW >> sEdgelE & 0x3ff;   // their 10 bit components.
             int  eSE = pxColSE >>  10     & 0x3ff;
             int  eNW = pxColNW >>  10     & 0x3ff;
             int  wSE =  pxColSE        & 0x3ff;
             int  wNW =  pxColNW        & 0x3ff;

             int qNE = pxColNE >> sEdgelE & 0x3ff;
             int qSW = pxColSW >> sEdgelE & 0x3ff;
             int eNE = pxColNE >>  10     & 0x3ff;
             int eSW = pxColSW >>  10     & 0x3ff;
             int wNE =  pxColNE        & 0x3ff;
             int wSW =  pxColSW        & 0x3ff;

             int dSE = qSE - qNW;    // Color vectors SE-NW
             int dSW = eSE - eNW;
             int dNW = wSE - wNW;

             int uNE = qSW - qNE;     // Color vectors SW-NE
             int uNW = eSW - eNE;
             int uSW = wSW - wNE;    

             // Squared lengths fit in an int, since each channel difference is at most 1023 in
             // size.
             int d1ModSqr = dSE * dSE + dSW * dSW + dNW * dNW;
             int d2ModSqr = uNE * uNE + uNW * uNW + uSW * uSW;

             int dNM =  dSE * uNE + dSW * uNW + dNW * uSW;
             int dD =  d2ModSqr - d1ModSqr;  

             long l;              // length of vector sum
             long l2;             // l squared
             long smr;            // difference between diagonal vector modulus squared
             long q;   // square root of l2+smr
             int zR, zB;  // Direction reference.
             int eR, eG, eB;      // Calculated gradient color vector.

             // dNM is the dot product of the two diagonal difference vectors, and dD is the
             // difference of their squared lengths.
             if (dNM == 0)                 // If color vectors are mutually orthogonal,
             {   if (dD < 0)   // SE-NW vector is the longer one.
                 {  zR = fRidgeE;  zB = 0;
                    eR = dSE<<1;  eG = dSW<<1;  eB = dNW<<1;
                 } else if (dD > 0)   // SW-NE vector is the longer one.
                 {  zR = 0;  zB = fRidgeE;
                    eR = uNE<<1;  eG = uNW<<1;  eB = uSW<<1;
                 } else      // Uniform color surface, zero gradient.
                 {  gradDir = -1;
                    // With dD == 0 and dNM == 0 both vectors are equal in length and orthogonal;
                    // the modulus uses four times d1ModSqr, so it is twice the length of one
                    // diagonal difference, the same doubling as eR, eG and eB get elsewhere.
                    gradMod = intSqrt (d1ModSqr<<2);
                    gradVectRgb = 0;
                    return;
                 }
             } else    // Normally mutually orthogonal gradient white/black vectors.
             {  smr = (long)dD*(long)dD + 4L*dNM*dNM;
                // For non-orthogonal vectors, l = dD + sqrt(dD² + 4·dNM²) is never negative, so q
                // is zero only when both l and l2 are zero, which needs dNM == 0, the case handled
                // above.
                l = dD + longSqrt (smr);
                l2 = 2*dNM;
                q = longSqrt (l*l + l2*l2);
                // Each component mixes the two diagonal vectors in proportion l2 : l and divides
                // by q = |(l, l2)|, so the result keeps the scale of the input differences; the
                // shift by one matches the doubling in the orthogonal case.
                eR = (int)(((dSE*l2 + uNE*l)<<1)/q);
                eG = (int)(((dSW*l2 + uNW*l)<<1)/q);
                eB = (int)(((dNW*l2 + uSW*l)<<1)/q);
                // zB and zR are the cosine-like weights of the SW-NE and SE-NW directions, scaled
                // by 256; for l = 3, l2 = 4, q = 5 they come out as 153 and 204.
                zB = (int)((l  <<8)/q);
                zR = (int)((l2 <<8)/q);
             }

             // The sign flip must also negate zR and zB, so the direction stays consistent with
             // the flipped colour vector.
             if (eR + eG + eB < 0)           // ensures that the RGB gradient 
             {  eR = -eR;  eG = -eG;  eB = -eB; zR = -zR; zB = -zB;  // vector always 
             }                               // points toward white.

             // The direction comes from the rotated pair (zR-zB, zR+zB), which turns the diagonal
             // frame into the pixel axes.
             gradDir  = Atan2S(zR-zB, zR+zB);

             gradVectRgb = Vector10.Pack32 (eR, eG, eB);
             gradMod = intSqrt (eR*eR + eG*eG + eB*eB);
      }

     public unsafe int PxlGradAvg (int d)
     {   int eS = (short) pGradXY [d + ip.pxlToNodeSE];
         int wS = (short) pGradXY [d + ip.pxlToNodeSW];
         int wN = (short) pGradXY [d + ip.pxlToNodeNW];
         int eN = (short) pGradXY [d + ip.pxlToNodeNE];
         // The four surrounding node values are read as signed 16-bit numbers and averaged with an
         // arithmetic shift, which rounds toward negative infinity, so -3 becomes -1.
         return (eS+wS+wN+eN) >> 2;
     }

        // ==================  Mark map pointer setup  =========================

     public unsafe void SetMarkMapPointers (int* pM)
     {
         pMark   = pM;
         pMarkE  = pM+ incE;
         pMarkSE = pM+ incSE;
         pMarkS  = pM+ incS;
         pMarkSW = pM+ incSW;
         pMarkW  = pM+ incW;
         pMarkNW = pM+ incNW;
         pMarkN  = pM+ incN;
         pMarkNE = pM+ incNE;
     }

     unsafe public Layer PxlLayer (int pxl)
     {
         return Basin.list [ pMark[pxl] ] .region.layer;
     }
    
     public void InitGradMaps()
     {
         if (  gradModMap == null || gradModMap.Length != ip.pxlCount  )
             gradModMap = new int [ip.pxlCount];
         else
             Array.Clear (gradModMap, 0, gradModMap.Length);
         if (  gradVectMap == null || gradVectMap.Length != ip.pxlCount  )
             gradVectMap = new int [ip.pxlCount];
         else
             Array.Clear (gradVectMap, 0, gradVectMap.Length);
     }

     public void InitRgb10Map()
     {
         if (  clr10Map == null || clr10Map.Length != ip.pxlCount  )
             clr10Map = new int [ ip.pxlCount ];
         else
             Array.Clear (clr10Map, 0, clr10Map.Length);
     }

     public void InitDistanceMap()
     {
         if (  distMap == null || distMap.Length != ip.pxlCount  )
             distMap = new int [ip.pxlCount];
         else
             Array.Clear (distMap, 0, distMap.Length);
     }
         
     public void InitFlagMap()
     {
         if (  flagMap == null || flagMap.Length != pxlCount  )
             flagMap = new int [pxlCount];
         else
             Array.Clear (flagMap, 0, flagMap.Length);
     }
     
     public void InitAuxMap()
     {
         if (  auxMap == null || auxMap.Length != pxlCount  )
             auxMap = new int [pxlCount];
         else
             Array.Clear (auxMap, 0, auxMap.Length);
     }

     public void InitMarkMap()
     {
         if (  markMap == null || markMap.Length != pxlCount  )
             markMap = new int [pxlCount];
         else
             Array.Clear (markMap, 0, markMap.Length);
     }
         
     public unsafe void SetClr10MapPointers (int* pColor)
     {
         pClr10   = pColor;
         pClr10E  = pColor + 1;
         pClr10S  = pColor + ip.width;
         pClr10W  = pColor - 1;
         pClr10N  = pColor - ip.width;
         pClr10SE = pClr10S + 1;
         pClr10SW = pClr10S - 1;
         pClr10NW = pClr10N - 1;
         pClr10NE = pClr10N + 1;
     }
     
	 public unsafe void SetGradMapPointers (int* pGM, int* pGV)
	 {
	    pGradXY = pGM;
	    pGradModN  = pGradXY - ip.width;
	    pGradModS  = pGradXY + ip.width;
	    pGradModE  = pGradXY + 1;
	    pGradModW  = pGradXY - 1;
	    pGradModNE = pGradModN + 1;
	    pGradModNW = pGradModN - 1;
	    pGradModSE = pGradModS + 1;
	    pGradModSW = pGradModS - 1;
	    pGradRgb = pGV;
	 }

        // ===========================  Pointer enabled processing block.  ==============================

        public unsafe void PointerEnabledRun (ObjectHandler process, object data)
        {
			// A nested call runs process directly and returns, so the outer call keeps the
			// pins and the bitmap lock it already holds.
			if (pointerProcessing)
			{	process (data);
				return;
			}
            pointerProcessing = true;
            // The pointers set below are only valid inside this fixed block; keeping them after it
            // returns would point into memory the collector may move.
            fixed  ( int* pGradMap = gradModMap, pGradVectMap = gradVectMap, pFlag = ip.flagMap,
                      pMarkMap = ip.markMap, pDistMap = distMap, pClrMap = clr10Map, pAuxMap = auxMap )
            { 
                BitmapData bmpData = null;
                if (sourceBmp != null)
                {   bmpData = sourceBmp.LockBits   // Locked in Read/Write for color markers.
                    (  new Rectangle (Point.Empty, sourceBmp.Size), 
                    ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb
                    );
                // Scan0 is treated as one int per pixel, which matches the forced 32bpp ARGB lock
                // format.
                SetColorMapPointers ((int*) (void*) bmpData.Scan0);
            }
                ip.SetFlagMapPointers     (pFlag);
                    ip.SetClr10MapPointers    (pClrMap);
                    ip.SetMarkMapPointers     (pMarkMap);
                    ip.SetDistMapPointers     (pDistMap);
                    ip.SetGradMapPointers     (pGradMap, pGradVectMap);
                    ip.SetAuxMapPointers      (pAuxMap);
                try
                {   process (data);
                } catch (Exception exc)
                {   throw exc;  // so I can put a break point here!
                }
                finally
                {  if (bmpData != null)
                    {   sourceBmp.UnlockBits (bmpData);
                    }
					pointerProcessing = false;
					// A pending end event is only raised here, after the pointers are released.
					if (eventPending && Event != null)
					{	eventPending = false;
						Event (this, ImageProcess.EventId.PtrProcessEnd, eventTrace);
						eventTrace.Clear();
					}
                }

            } // End of fixed memory region
        } //  End of  PointerEnabledRun

        
    //  ==================== edgel annotation.

     public void MarkCoEdgelFlags  (Edge edge, bool primary)
     {
		// Co-edges are marked forward from edge until MarkPrimary reports false, then the same is
		// done once more after inverting edge.
		edge.MarkPrimary();
		for (Edge edge2 = edge.nextCoEdge; edge2 != null; edge2 = edge2.nextCoEdge)
		{	if (  !edge2.MarkPrimary ()  ) break;
		}
		edge.Invert();
		for (Edge edge2 = edge.nextCoEdge; edge2 != null; edge2 = edge2.nextCoEdge)
		{	if (  !edge2.MarkPrimary ()  ) break;
		}
    }

     unsafe public void _CloseContours (CtrMode pathMode, int minCtrDif, int minCtrGrad, ImageROI roi)
     {
        int[] pxlRunX = roi.PxlRunX;
        List<EdgeJoint> edgeJoints = new List<EdgeJoint>();
            int minLvl = 0;
            switch(pathMode)
            {   case CtrMode.MaxMinGrad : minLvl = minCtrGrad; break;
                case CtrMode.MaxGradFlux : minLvl = minCtrGrad; break;
                // For flat difference mode the threshold is squared, so PathLvl is compared as a
                // squared distance.
                case CtrMode.MaxFlatDif : minLvl = minCtrDif*minCtrDif; break;
            }
        int rx = 0;
        int xRow = pxlRunX[0];
        int yRow = 0;
        // The loop runs one extra pass, with rx equal to the length, to scan the span left over
        // from the last row.
        while (rx <= pxlRunX.Length)
        {   int x0, x1;  // Row span
            if (rx < pxlRunX.Length)    // if row loaded
            {   x0 = pxlRunX[rx];  if (x0 > xRow) x0 = xRow;
                xRow = pxlRunX[rx++] + ip.width;
                // The span start and end are widened to include the previous row shifted down one
                // line, so path edgels that cross rows are not missed.
                x1 = pxlRunX[rx]; if (x1 < yRow) x1 = yRow; 
                yRow = pxlRunX[rx] + ip.width;
            } else
            {   x0 = xRow; x1 = yRow;
            }
            for (int pInit = x0; pInit <= x1; pInit++)
            {	int dir;
                switch (  ip.pFlag [pInit] & mPathEdges  )
                {	case 1<<21 :  // Path on West oriented edgel.
                        dir = 2;
						break;
					case 1<<23 :  // On South,
                        dir = 3;
						break;
					case 1<<25 :  // On East,
                        dir = 0;
						break;
					case 1<<27 :  // On North.
                        dir = 1; 
						break;
					default:  // no close edgel at pInit.
                        continue;
                }
                // The edgel is built one step back against dir, so its type tells whether the path
                // forks ahead of pInit.
                int disp = pInit - ip.dir4Inc [dir];
                Edgel edgel = new Edgel (disp, dir);
                if (edgel.type == Edgel.Type.Primary)    // If forks ahead,
                {   edgeJoints.Clear();  // Clear old selected path leftovers, if any.
                    int e = pInit;  // Start at pInit. 
                    // The trace keeps going while the flag at e still marks a path on the edgel
                    // opposite to dir.
                    while (  (ip.pFlag[e]&mPathEdges) == ImageProcess.mEdgelIsPath[(dir+2)%4]  )
                    {   List<EdgeJoint> options   // Gather path options between forks.
                            = GetPathOptions (pathMode, minLvl, e, dir); 
                            
                        if (options.Count > 0)   // Options are in increasing order.
                        {   edgeJoints.AddRange(options);
                        } else  // Mechanism to trace non-label blocked contour fork.
                        {   if (edgeJoints.Count == 0)
                                break;
                            // When no option remains, joints are dropped back to the most recent
                            // fork, sharing disp0, so the trace backs out of the dead corner
                            // instead of reversing.
                            int prevDisp = edgeJoints[edgeJoints.Count-1].disp0;  // Get back over
                            while (true)   // Possible edge corner diagonal path corners.
                            {   edgeJoints [edgeJoints.Count-1].MarkDone();
                                    // Necessary to avoid reversing path with directly blocked edge.
                                edgeJoints.RemoveAt(edgeJoints.Count-1);
                                if (edgeJoints.Count == 0 
                                 || edgeJoints[edgeJoints.Count-1].disp0 == prevDisp)
                                    break;
                                prevDisp = edgeJoints[edgeJoints.Count-1].disp0;
                            }
                            if (edgeJoints.Count == 0)
                                break;
                        }
                        // The last joint in the list is taken because options are stored in
                        // increasing order, so the strongest one comes last.
                        EdgeJoint edgeJoint = edgeJoints [edgeJoints.Count-1];  // Take strongest 
                        edgeJoint.MarkSecondary();
                          e = edgeJoint.disp1;  // Mark 2nd path.
                        dir = edgeJoint.dir1;
                    } // end of while (edge is path)
                } // end of if primary edgel.
            }  // end of for pInit loop
            rx++;
      } // end of while (rx <= pxlRunX.length)
    }

    public List<EdgeJoint> GetPathOptions (CtrMode pathMode, int minLvl, int disp, int dir)
    {   List<EdgeJoint> list = new List<EdgeJoint>();
        int bestDist = 0;
        int altDist = 0;
        int tempDist;
        Edgel edgel = new Edgel (disp, dir);  // primary forked edgel.
        EdgeJoint edgeJoint;
        // Only transitions between different areas give an option; a left, right or straight step
        // inside one area is skipped.
        if (edgel.backLeftArea != edgel.leftArea)  // CCW transition.
        {   edgeJoint = new EdgeJoint (disp, (dir+3)%4);
            if (  (tempDist = edgeJoint.PathLvl(pathMode)) > minLvl  )  // If min distance,
            {   list.Add (edgeJoint);
                bestDist = tempDist;
            }
        }
        if (edgel.rightArea != edgel.leftArea)
        {   edgeJoint = new EdgeJoint (disp, dir);
            if (  (tempDist = edgeJoint.PathLvl(pathMode)) > minLvl  )  // If min distance,
            {   if (bestDist > tempDist)  // Try the straight ahead path first.
                {   list.Insert (0, edgeJoint);
                    altDist = bestDist;
                    bestDist = tempDist;
                } else
                {   list.Add (edgeJoint);
                    if (bestDist == 0)
                        bestDist = tempDist;
                    else altDist = tempDist;
                }
            }
        }
        if (edgel.backRightArea != edgel.rightArea)
        {   edgeJoint = new EdgeJoint (disp, (dir+1)%4);
            if (  (tempDist = edgeJoint.PathLvl(pathMode)) > minLvl  )  // If min distance,
            {   if (bestDist > tempDist)  // Try the straight ahead path first.
                {   list.Insert (0, edgeJoint);
                } else if (altDist > tempDist)
                {   list.Insert (1, edgeJoint);
                } else list.Add(edgeJoint);
            }
        }
        return list;
    }
//----------------------------------------------------


        unsafe public void _BuildRegions (int maxKernDistSqr, int minKernPcent, int maxKernDist, ImageROI roi)
        {   int[] pxlRunX = roi.PxlRunX;
            // Each area first points at its merge target; the regIdx chains are then followed to
            // their roots.
            for (int p = 1; p < Area.list.Count; p++)  // simple merge
            {   Area.list [p] .regIdx = Area.list [p] .mergeIdx;
            }
            int n;
            for (n = 1; n < Area.list.Count; n++)
            {   Area area = Area.list [n];
                int A1 = area.mergeArea.regIdx;
                // The root is found by following regIdx until an area points to itself.
                while (Area.list [A1] .regIdx != A1)
                {   A1 = Area.list [A1] .regIdx;
                }
                Edge startEdge = area.firstEdge;  // Scan edges  and unmask path edges.
                int disp0 = startEdge.disp0;
                int dir0 = startEdge.dir0;
                do
                {   if (  (pFlag [startEdge.disp0] & ImageProcess.mEdgelIsPath [startEdge.dir0]) == 0  )
                    {   int A3 = startEdge.leftArea.regIdx;
                        while (Area.list [A3] .regIdx != A3)
                        {   A3 = Area.list [A3] .regIdx;
                        }
                        if (A1 != A3)  // primary merged.
                        {   if (A3 > A1)
                            {   Area.list [A3] .regIdx = A1;
                            } else A1 = Area.list [A1] .regIdx = A3;
                        }
                    }
                    startEdge = startEdge.nextAreaEdge;
                } while ((startEdge.disp0 != disp0) || (startEdge.dir0 != dir0));
            }  // end of main merge.
            // Areas are visited in increasing order, and a root always has a lower index than its
            // members, so a member's root already holds its region number when the member is read.
            for (int n2 = 0; n2 < Area.list.Count; n2++)  // merge consecutive minor -> consecutive master.
            {   Area area = Area.list [n2];
                if (area.regIdx == n2)  // make new region.
                {   area.regIdx = Region.list.Count;
                    new Region ();
                } else
                {   area.regIdx = Area.list [area.regIdx] .regIdx;
                }
            }
            // Kernel points are only computed when not every pixel is kept and a distance limit is
            // given; otherwise colours are assigned straight away.
            if (  minKernPcent < 100 && maxKernDist > 0  )
            {   // Sweep eligible pixels of the image in ordered runs.
                BuildRegionDistanceMap (pxlRunX);
                for (int rx = 0; rx < pxlRunX.Length; rx++)
                {   int pPxl = pxlRunX [rx++];
                    int pTop = pxlRunX [rx];
                    while (pPxl < pTop)
                    {   Basin basin = Basin.list [ ip.pMark [pPxl]  ] ;
                        basin.region.AddPixelPos (pPxl, maxKernDistSqr);
                        pPxl++;
                    }
                }  // End of frame scan for Region distance map.
                for (int m = 1; m < Region.list.Count; m++)
                {   Region.list [m] .SetKernelDistance (minKernPcent); // convert point sums to average kernel points.
                }
            } // End of Kernel Point determination.  
            for (int rx = 0; rx < pxlRunX.Length; rx++) // Assign kernel color to all pixels.
            {   int pPxl = pxlRunX [rx++];
                int pTop = pxlRunX [rx];
                while (pPxl < pTop)
                {   Basin.list [ ip.pMark[pPxl] ] .region.AddPixelColor (pPxl);
                    pPxl++;
                }
            } // End of frame scan kernel color assignment.
        } // end of _BuildRegions

        // ==============================  Ridge slope and gradle functions.

     public void EdgelSlope (int node, int dir, out float length, out float lvlDif)
	 {	lvlDif = 0f;
		length = 0f;
		int p = node;
		float startX = 0f;
		float startY = 0f;
		switch (dir)
		{	case 0 : startX = 0.5f; break;
			case 1 : startY = 0.5f; break;
			case 2 : startX = -0.5f; break;
			case 3 : startY = -0.5f; break;
		}
		bool secondPass = false;
		float maxDist = 3f;
		while (true)
		{	int pos = p;
			float x = startX;
			float y = startY;
			float dx, dy, lvlStep;
			while (NextSlopePoint (ref pos, ref x, ref y, secondPass, out dx,
			 out dy, out lvlStep))
			{	float stepLen = (float)Math.Sqrt((double)(dx * dx + dy * dy));
				lvlDif += lvlStep * stepLen;
				length += stepLen;
				if (length >= maxDist)
					break;
			}
			if (secondPass)
				break;
			secondPass = true;
			// The second pass goes up to three more units beyond the length the first pass
			// reached.
			maxDist = length + 3f;
		}
	 }

    //  ===========================  Climb flats region to bridge  ==========================
     unsafe public int GradDownFlatPxl (int pxl)  // find initial gradient down pixel.
     {  while (true)  
        {   Basin basin =  Basin.list [ ip.pMark[pxl] ] ;
            if (basin.hasFlat)
                break;
            int bridgePxl = basin.bridge;   // If in flat with climbable bridge, 
            // A zero bridge or one that points back to the same pixel stops the climb, so a hollow
            // ring cannot loop forever.
            if (bridgePxl == 0 || bridgePxl == pxl)   // if region is hollow, outer ring may repeat.
                break;
            pxl = bridgePxl;  // Transition to bridge mark basin.
        }
        while (true)
        {   int aux;              // Get flag map auxiliary attributes.
            // The mask 10 tests flag bits 1 and 3; the descent stops on the first pixel that has
            // either of them.
            if (  ((aux = ip.flagMap [pxl]) & 10) != 0  )    
                return pxl;
            // Bits 4 and up of the flag give the 8-way direction index for the next step down.
            int dir = (aux & mGradDownDir) >>4;  // Set increment to lead down slope.
            pxl += ip.dir8Inc [dir];
        }
     }
    }   //    End of image processing class with external references.

}
