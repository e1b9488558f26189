/*
 * Holds the setup, reset and geometry helpers of an image-processing engine whose state is shared
 * through the global ip. InitProcess or InitSize must run first: they size every per-pixel map,
 * clear the static basin, area, region, blob and bisector lists, and build the neighbour and node
 * offset tables that the other methods index with. BuildRegionDistanceMap fills pDist with packed
 * X/Y vectors, each giving the offset from the nearest pixel of another region found by a forward
 * and a backward sweep over pixel runs. GetMaxList and GetBlobCircleList then read that map to
 * collect local maxima and merge them into circles. ReinitProcess drops results from a chosen
 * stage onward, and the rest are integer helpers for packed vectors, bit rotations, logarithms and
 * direction sectors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;


namespace ProcessTools {
  public partial class ImageProcess {

    //=====================   HULL PIXEL DISTANCE TO HULL CROSS SECTION   ====================

    public Point HullPixelDistanceVector(int val) {
      // When the top flag and one of four direction flags are set, the result is a fixed
      // axis-aligned vector; with the top flag but no direction flag, the value falls through to
      // the octant decoding below.
      if ((val & 0x10000000) != 0) { // Reachable pixel
        if ((val & 0x1000000) != 0) return new Point(0, sGradDir);
        else if ((val & 0x2000000) != 0) return new Point(-16, 0);
        else if ((val & 0x4000000) != 0) return new Point(0, -16);
        else if ((val & 0x8000000) != 0) return new Point(sGradDir, 0);
      }

      // Oct, K and N are bit fields cut out by the masks mOct, mK and mN; FN is N times 16 and is
      // compared with K to reject pixels on the wrong side before any projection is made.
      int Oct = (val & mOct) >> 24;
      int K = (val & mK) >> 7;
      int N = (val & mN);
      int FN = N << 4;
      Point A, B;
      switch (Oct) {
        // Each handled octant builds a direction A from N and a pixel-relative vector B from K,
        // then scales A by DotProd(A, B) and divides by ModuleSqr(A) with rounding. Octants 2, 6,
        // 10 and 14 give Point.Empty, and any octant not listed throws testEx.
        case 1:
          if (K >= FN) return Point.Empty;
          A = new Point(-1, N);
          B = new Point(K + sGradDir, sGradDir); // Pixel relative
          return A.Mult(A.DotProd(B)).RoundDiv(A.ModuleSqr());
        case 2: return Point.Empty;
        case 3:
          if (K <= FN) return Point.Empty;
          A = new Point(-N, 1);
          B = new Point(sGradDir, K + sGradDir); // Pixel relative
          return A.Mult(A.DotProd(B)).RoundDiv(A.ModuleSqr());
        case 5:
          if (K >= FN) return Point.Empty;
          A = new Point(-N, -1);
          B = new Point(-16, K + sGradDir); // Pixel relative
          return A.Mult(A.DotProd(B)).RoundDiv(A.ModuleSqr());
        case 6: return Point.Empty;
        case 7:
          if (K <= FN) return Point.Empty;
          A = new Point(-1, -N);
          B = new Point(-(K + sGradDir), sGradDir); // Pixel relative
          return A.Mult(A.DotProd(B)).RoundDiv(A.ModuleSqr());
        case 9:
          if (K >= FN) return Point.Empty;
          A = new Point(1, -N);
          B = new Point(-(K + sGradDir), -16); // Pixel relative
          return A.Mult(A.DotProd(B)).RoundDiv(A.ModuleSqr());
        case 10: return Point.Empty;
        case 11:
          if (K <= FN) return Point.Empty;
          A = new Point(N, -1);
          B = new Point(-16, -(K + sGradDir)); // Pixel relative
          return A.Mult(A.DotProd(B)).RoundDiv(A.ModuleSqr());
        case 13:
          if (K >= FN) return Point.Empty;
          A = new Point(N, 1);
          B = new Point(sGradDir, -(K + sGradDir)); // Pixel relative
          return A.Mult(A.DotProd(B)).RoundDiv(A.ModuleSqr());
        case 14: return Point.Empty;
        case 15:
          if (K < FN) return Point.Empty;
          A = new Point(1, N);
          B = new Point(K + sGradDir, -16); // Pixel relative
          return A.Mult(A.DotProd(B)).RoundDiv(A.ModuleSqr());
        default: throw testEx;
      }
    }
    //======================   BUILD REGION DISTANCE MAP BY OBST PROPAGATION   ==================
    public unsafe void BuildRegionDistanceMap(int[] pxlRun) {
      // Propagate vertical and horizontal distances
      InitDistanceMap();
      // Neighbour pointers are locals offset from pDist by one row or one column, so pDistN[p]
      // reads the vector of the pixel above p, and so on for the other seven directions.
      int* pDistN = pDist - ip.width, pDistS = pDist + ip.width,
        pDistE = pDist + 1, pDistW = pDist - 1,
        pDistNW = pDistN - 1, pDistNE = pDistN + 1,
        pDistSW = pDistS - 1, pDistSE = pDistS + 1;
      // pxlRun holds pairs of pixel indices, begin then end (exclusive). The inner loop header
      // advances pr past the begin entry, and the outer loop's pr++ moves it past the end entry.
      for (int pr = 0; pr < pxlRun.Length; pr++) {
        for (int p = pxlRun[pr++], end = pxlRun[pr]; p < end; p++) {
          // The forward pass visits pixels in raster order, so the NW, N, NE and W neighbours
          // already hold their final forward-pass vectors. Each neighbour proposes a candidate
          // vector, and the one with the smallest squared length wins.
          Region curRegion = Basin.list[ip.pMark[p]].region;
          int distN, distW, distM, dmMin;
          int distX, distY;
          // A neighbour in the same region passes on its vector plus the step from it to p. A
          // neighbour in another region is itself the target, so the candidate is just the step,
          // here (1,1).
          if (Basin.list[ip.pMarkNW[p]].region == curRegion) {
            distX = (short)pDistNW[p] + 1;
            distY = (pDistNW[p] >> sGradDir) + 1;
          } else {
            distX = 1; distY = 1;
          }
          // The NW candidate seeds dmMin. The later tests use a strict less-than, so on a tie the
          // earlier neighbour is kept.
          dmMin = distX * distX + distY * distY;
          if (Basin.list[ip.pMarkN[p]].region == curRegion) {
            distW = (short)pDistN[p];
            distN = (pDistN[p] >> sGradDir) + 1;
            distM = distW * distW + distN * distN;
          } else {
            distW = 0;
            distN = distM = 1;
          }
          // Example: N proposes (0,3) with a squared length of 9, while a W neighbour in another
          // region proposes (1,0) with 1, so the W candidate replaces it.
          if (distM < dmMin) {
            dmMin = distM;
            distX = distW;
            distY = distN;
          }
          if (Basin.list[ip.pMarkNE[p]].region == curRegion) {
            distW = (short)pDistNE[p] - 1;
            distN = (pDistNE[p] >> sGradDir) + 1;
            distM = distW * distW + distN * distN;
          } else {
            distW = -1;
            distN = 1;
            distM = 2;
          }
          if (distM < dmMin) {
            dmMin = distM;
            distX = distW;
            distY = distN;
          }
          // For the W neighbour, distN holds the X part and distW holds the Y part. The variables
          // are only reused here, and they are stored into distX and distY in that order.
          if (Basin.list[ip.pMarkW[p]].region == curRegion) {
            distN = (short)pDistW[p] + 1;
            distW = pDistW[p] >> sGradDir;
            distM = distN * distN + distW * distW;
          } else {
            distN = 1;
            distW = 0;
            distM = 1;
          }
          if (distM < dmMin) {
            dmMin = distM;
            distX = distN;
            distY = distW;
          }
          // X is masked to its low 16 bits so that a negative X cannot spread sign bits into the Y
          // field. The readers recover X with a (short) cast and Y with an arithmetic shift by
          // sGradDir.
          pDist[p] = (distX & 0xffff) | (distY << sGradDir);
        }
      }
      // The backward pass walks the runs from last to first and each run from end to begin. It
      // starts from the forward result and lets the SE, S, SW and E neighbours, already updated in
      // this pass, propose shorter vectors.
      for (int pr = pxlRun.Length - 2; pr >= 0; pr -= 2) {
        for (int p = pxlRun[pr + 1] - 1, beg = pxlRun[pr]; p >= beg; p--) {
          int distWN = pDist[p];
          int distN, distW, distM, dmMin;
          int distX = (short)distWN, distY = distWN >> sGradDir;
          dmMin = distX * distX + distY * distY;
          Region curRegion = Basin.list[ip.pMark[p]].region;
          // The steps here have the opposite sign to the forward pass: a neighbour in another
          // region to the SE gives (-1,-1), and a same-region neighbour's vector is reduced by the
          // step toward it.
          if (Basin.list[ip.pMarkSE[p]].region == curRegion) {
            distN = (short)pDistSE[p] - 1;
            distW = (pDistSE[p] >> sGradDir) - 1;
            distM = distN * distN + distW * distW;
          } else {
            distN = distW = -1;
            distM = 2;
          }
          if (distM < dmMin) {
            dmMin = distM;
            distX = distN;
            distY = distW;
          }
          if (Basin.list[ip.pMarkS[p]].region == curRegion) {
            distN = (short)pDistS[p];
            distW = (pDistS[p] >> sGradDir) - 1;
            distM = distN * distN + distW * distW;
          } else {
            distN = 0;
            distW = -1;
            distM = 1;
          }
          if (distM < dmMin) {
            dmMin = distM;
            distX = distN;
            distY = distW;
          }
          if (Basin.list[ip.pMarkSW[p]].region == curRegion) {
            distN = (short)pDistSW[p] + 1;
            distW = (pDistSW[p] >> sGradDir) - 1;
            distM = distN * distN + distW * distW;
          } else {
            distN = 1;
            distW = -1;
            distM = 2;
          }
          if (distM < dmMin) {
            dmMin = distM;
            distX = distN;
            distY = distW;
          }
          if (Basin.list[ip.pMarkE[p]].region == curRegion) {
            distN = (short)pDistE[p] - 1;
            distW = pDistE[p] >> sGradDir;
            distM = distN * distN + distW * distW;
          } else {
            distN = -1;
            distW = 0;
            distM = 1;
          }
          // dmMin is not updated because no candidate comes after E.
          if (distM < dmMin) { distX = distN; distY = distW; }
          pDist[p] = (distX & 0xffff) | (distY << sGradDir);
        }
      }
    }
    //===============================   INITIALIZE PROCESSING ARRAYS   ===============================
    public event EventHandler Event;
    public int editFilterIdx = -1;
    public int debugLayerId = -1;
    /// <summary>
    /// Replaced in InitSize by 16 unit vectors at angles k·π/8 for k = 0 to 15.
    /// </summary>
    public PointF[] dir16 = new PointF[16];
    private List<PrcLevel> eventTrace = new List<PrcLevel>();

    /// <summary>
    /// Sets the global ip to the newly built instance, so any later construction redirects every
    /// ip-based lookup to the newest object. sizeHistogram gets 257 slots, the same count that
    /// ReinitProcess clears.
    /// </summary>
    public ImageProcess () {
      ip = this; // GLOBAL !!!
      colorFilterList = new List<ColorFilter>();
      foreHistogram = new Histogram("Fore");
      backHistogram = new Histogram("Back");
      sizeHistogram = new List<Region>[257];
    }
    /// <summary>
    /// Records the bitmap and sizes all maps from its dimensions; it must be called before any
    /// method that indexes pixel maps.
    /// </summary>
    public void InitProcess(Bitmap sourceBmp) {
      this.sourceBmp = sourceBmp;
      InitSize(sourceBmp.Width, sourceBmp.Height);
    }
    public void InitSize(int width, int height) {
      this.width = width;
      this.height = height;
      // Pixels are addressed row-major as y * width + x, which is what the inc offsets below and
      // the % and / width conversions elsewhere rely on.
      pxlCount = width * height;
      InitFlagMap();
      InitAuxMap();
      InitRgb10Map();
      InitGradMaps();
      InitMarkMap();
      InitDistanceMap();

      // The lists are static, so clearing them here discards results from any earlier image.
      Basin.list.Clear();
      Area.list.Clear();
      Region.list.Clear();
      Blob.list.Clear();
      BlobSide.list.Clear();
      Bisector.list.Clear();

      foreHistogram.ClearAll();
      backHistogram.ClearAll();

      incE = 1;
      // One-step offsets to the eight neighbours in the row-major layout; with width 100, incNE is
      // -99 and incSW is 99.
      incSE = width + 1; incS = width; incSW = width - 1; incW = -1; incNW = -width - 1; incN = -width; incNE = -width + 1;

      // nodeToPxlSE is 0 and pxlToNodeNW is 0, so node n shares its index with the pixel to its
      // south-east. A node therefore sits at the top-left corner of the pixel with the same index.
      nodeToPxlNE = incN;
      nodeToPxlSE = 0;
      nodeToPxlSW = incW;
      nodeToPxlNW = incNW;
      nodeToPxlInc = new int[] { nodeToPxlSE, nodeToPxlSW, nodeToPxlNW, nodeToPxlNE };
      pxlToNodeNE = incE;
      pxlToNodeSE = incSE;
      pxlToNodeSW = incS;
      pxlToNodeNW = 0;
      pxlToNodeInc = new int[] { pxlToNodeSE, pxlToNodeSW, pxlToNodeNW, pxlToNodeNE };

      // These tables are indexed by a 4-direction code in the order E, S, W, N, the same order as
      // dir4Inc. For direction E the left node is the pixel's NE corner and the right node is its
      // SE corner; the front nodes add one step in that direction.
      pxlToLeftNode = new int[] { pxlToNodeNE, pxlToNodeSE, pxlToNodeSW, pxlToNodeNW };
      pxlToRightNode = new int[] { pxlToNodeSE, pxlToNodeSW, pxlToNodeNW, pxlToNodeNE };
      pxlToBackRightNode = new int[] { pxlToNodeSW, pxlToNodeNW, pxlToNodeNE, pxlToNodeSE };
      pxlToBackLeftNode = new int[] { pxlToNodeNW, pxlToNodeNE, pxlToNodeSE, pxlToNodeSW };
      pxlToFrontLeftNode = new int[] { pxlToNodeNE + incE, pxlToNodeSE + incS, pxlToNodeSW + incW, pxlToNodeNW + incN };
      pxlToFrontRightNode = new int[] { pxlToNodeSE + incE, pxlToNodeSW + incS, pxlToNodeNW + incW, pxlToNodeNE + incN };

      // dir8Inc and dir8Vect list the same eight directions in the same order, starting at E and
      // going through SE, so an index can be used with either one.
      dir4Inc = new int[] { incE, incS, incW, incN };
      dir8Inc = new int[] { incE, incSE, incS, incSW, incW, incNW, incN, incNE, };
      dir4Vect = new Point[] { new Point(1, 0), new Point(0, 1), new Point(-1, 0), new Point(0, -1) };
      dir8Vect = new Point[] { new Point(1, 0), new Point(1, 1), new Point(0, 1), new Point(-1, 1), new Point(-1, 0), new Point(-1, -1), new Point(0, -1), new Point(1, -1) };
      dir16 = new PointF[] {
        new PointF((float)Math.Cos(0), (float)Math.Sin(0)),
        new PointF((float)Math.Cos(Math.PI/8), (float)Math.Sin(Math.PI/8)),
        new PointF((float)Math.Cos(Math.PI/4), (float)Math.Sin(Math.PI/4)),
        new PointF((float)Math.Cos(3*Math.PI/8), (float)Math.Sin(3*Math.PI/8)),
        new PointF((float)Math.Cos(Math.PI/2), (float)Math.Sin(Math.PI/2)),
        new PointF((float)Math.Cos(5*Math.PI/8), (float)Math.Sin(5*Math.PI/8)),
        new PointF((float)Math.Cos(3*Math.PI/4), (float)Math.Sin(3*Math.PI/4)),
        new PointF((float)Math.Cos(7*Math.PI/8), (float)Math.Sin(7*Math.PI/8)),
        new PointF((float)Math.Cos(Math.PI), (float)Math.Sin(Math.PI)),
        new PointF((float)Math.Cos(9*Math.PI/8), (float)Math.Sin(9*Math.PI/8)),
        new PointF((float)Math.Cos(5*Math.PI/4), (float)Math.Sin(5*Math.PI/4)),
        new PointF((float)Math.Cos(11*Math.PI/8), (float)Math.Sin(11*Math.PI/8)),
        new PointF((float)Math.Cos(3*Math.PI/2), (float)Math.Sin(3*Math.PI/2)),
        new PointF((float)Math.Cos(13*Math.PI/8), (float)Math.Sin(13*Math.PI/8)),
        new PointF((float)Math.Cos(7*Math.PI/4), (float)Math.Sin(7*Math.PI/4)),
        new PointF((float)Math.Cos(15*Math.PI/8), (float)Math.Sin(15*Math.PI/8)),
      };
      // These mirror the pixel-to-node tables: starting from a node, they give the offsets of the
      // pixels to its left, right, back and front for each 4-direction code.
      nodeToLeftPxl = new int[] { nodeToPxlNE, nodeToPxlSE, nodeToPxlSW, nodeToPxlNW };
      nodeToRightPxl = new int[] { nodeToPxlSE, nodeToPxlSW, nodeToPxlNW, nodeToPxlNE };
      nodeToBackRightPxl = new int[] { nodeToPxlSW, nodeToPxlNW, nodeToPxlNE, nodeToPxlSE };
      nodeToBackLeftPxl = new int[] { nodeToPxlNW, nodeToPxlNE, nodeToPxlSE, nodeToPxlSW };
      nodeToFrontLeftPxl = new int[] { nodeToPxlNE + incE, nodeToPxlSE + incS, nodeToPxlSW + incW, nodeToPxlNW + incN };
      nodeToFrontRightPxl = new int[] { nodeToPxlSE + incE, nodeToPxlSW + incS, nodeToPxlNW + incW, nodeToPxlNE + incN };
    }

    /// <summary>
    /// Resets the maps and shared lists without changing the size or the offset tables. Only the
    /// histogram bin lists are cleared here, unlike InitSize, which calls ClearAll.
    /// </summary>
    public void ClearProcessItems() {
      InitRgb10Map();
      InitGradMaps();
      InitFlagMap();
      InitAuxMap();
      InitMarkMap();
      InitDistanceMap();
      Basin.list.Clear();
      Area.list.Clear();
      Region.list.Clear();
      foreHistogram.binList.Clear();
      backHistogram.binList.Clear();
      Blob.list.Clear();
      BlobSide.list.Clear();
      Bisector.list.Clear();
    }
    /// <summary>
    /// Each case jumps to the next one with goto case, so choosing a level clears that stage and
    /// every stage after it in this chain, through ShapeAnalysis.
    /// </summary>
    public void ReinitProcess(PrcLevel level) {
      switch (level) {
        case PrcLevel.ColorMap: { ip.InitRgb10Map(); goto case PrcLevel.GradientMap; }
        case PrcLevel.GradientMap: { ip.InitGradMaps(); goto case PrcLevel.PrimSegment; }
        case PrcLevel.PrimSegment: {
            ip.InitFlagMap();
            ip.InitAuxMap();
            ip.InitMarkMap();
            Basin.list.Clear();
            Area.list.Clear();
            goto case PrcLevel.SecSegment;
          }
        case PrcLevel.SecSegment: {
            Region.list.Clear();
            InitDistanceMap();
            goto case PrcLevel.Histograms;
          }
        case PrcLevel.Histograms: {
            Array.Clear(sizeHistogram, 0, 257);
            foreHistogram.ClearAll();
            backHistogram.ClearAll();
            goto case PrcLevel.Clusters;
          }
        case PrcLevel.Clusters: {
            Cluster.list.Clear();
            // If the chain was entered at Histograms or earlier, ClearAll has just run; the
            // clusters of the kept histograms are reinitialised only when level compares above
            // Histograms.
            if (level > PrcLevel.Histograms) {
              foreHistogram.ReinitClusters();
              backHistogram.ReinitClusters();
            }
            goto case PrcLevel.Filters;
          }
        case PrcLevel.Filters: {
            colorFilterList.Clear();
            Layer.list.Clear();
            goto case PrcLevel.Blobs;
          }
        case PrcLevel.Blobs: {
            foreach (Cluster c in foreHistogram.clusterList)
              c.layer = null;
            Blob.list.Clear();
            BlobSide.list.Clear();
            // When SecSegment or an earlier stage was requested, Region.list was already cleared
            // above, so there are no regions whose blob link needs resetting.
            if (level > PrcLevel.SecSegment) {
              foreach (Region r in Region.list)
                r.blob = null;
            }
            goto case PrcLevel.ShapeAnalysis;
          }
        case PrcLevel.ShapeAnalysis: {
            Bisector.list.Clear();
            foreach (Blob b in Blob.list) {
              b.vtxContourList.Clear();
              b.primaryCircles.Clear();
              b.ridgeList.Clear();
            }
            break;
          }
      }
    }


    public unsafe int ColorSlope(int pxl0, int pxl1) {
      Color10Distance(pClr10[pxl0], pClr10[pxl1]);
      int distX = pxl1 % ip.width - pxl0 % ip.width;
      int distY = pxl1 / ip.width - pxl0 / ip.width;
      intSqrt(distX * distX + distY * distY);
      return 0;
    }
    /// <summary>
    /// Pixel indices are converted to x and y with % and / width. Example with width 100: 205 is
    /// (5,2) and 312 is (12,3), which gives 7² + 1² = 50.
    /// </summary>
    public int DispDistanceSqr(int disp0, int disp1) {
      int distX = disp1 % ip.width - disp0 % ip.width;
      int distY = disp1 / ip.width - disp0 / ip.width;
      return distX * distX + distY * distY;
    }
    public int DispDistance(int disp0, int disp1) {
      int distX = disp1 % ip.width - disp0 % ip.width;
      int distY = disp1 / ip.width - disp0 / ip.width;
      return intSqrt(distX * distX + distY * distY);
    }
    /// <summary>
    /// Unpacks the stored vector and subtracts it from the pixel's coordinates to get the pixel it
    /// points back to. Example with width 100: pixel 305 is (5,3), a vector (2,-1) gives (3,4), and
    /// the result is 403.
    /// </summary>
    public int NearerFlatPxl(int pxlDisp) {
      int dist = ip.distMap[pxlDisp];
      int distX = (short)dist, distY = dist >> sGradDir;
      distX = pxlDisp % ip.width - distX;
      distY = pxlDisp / ip.width - distY;
      return distY * ip.width + distX;
    }
    /// <summary>
    /// Does the same as NearerFlatPxl but reads the vector through the pDist pointer instead of
    /// distMap.
    /// </summary>
    public unsafe int _NearerFlatPxl(int pxlDisp) {
      int distX = (short)pDist[pxlDisp], distY = pDist[pxlDisp] >> sGradDir;
      distX = pxlDisp % ip.width - distX;
      distY = pxlDisp / ip.width - distY;
      return distY * ip.width + distX;
    }
    /// <summary>
    /// A mark of 0 and an index out of range both mean no basin, and every Get* method below
    /// returns null through this chain whenever an earlier link is missing.
    /// </summary>
    public Basin GetBasin(int pxl) {
      if (pxl < 0 || pxl >= markMap.Length || markMap[pxl] == 0) return null;
      return Basin.list[markMap[pxl]];
    }
    public Area GetArea(int pxl) {
      Basin basin = GetBasin(pxl);
      if (basin == null) return null;
      return basin.area;
    }
    public Region GetRegion(int pxl) {
      Area area = GetArea(pxl);
      if (area == null) return null;
      return area.region;
    }
    public Cluster GetCluster(int pxl) {
      Region region = GetRegion(pxl);
      if (region == null) return null;
      return region.cluster;
    }
    public Layer GetLayer(int pxl) {
      Cluster cluster = GetCluster(pxl);
      if (cluster == null) return null;
      return cluster.layer;
    }
    public Blob GetBlob(int pxl) {
      Region region = GetRegion(pxl);
      if (region == null) return null;
      return region.blob;
    }
    public Circle GetPrimCircle(int pxl) {
      Blob blob = GetBlob(pxl);
      return null;
    }
    public Circle GetSecCircle(int pxl) {
      Blob blob = GetBlob(pxl);
      return null;
    }
    public BlobCircle GetColony(int pxl) {
      return null;
    }

    //================   DISTANCE FROM EACH PIXEL TO CROSS SECTION OF THE HULL   =========
    public unsafe Point NodeDistXY(int node, out int distSqr, out bool isPeak) {
      // Reads the vectors of the four pixels around the node. Each one is shifted by 2 on both
      // axes toward the node's corner (NE by (-2,+2), SE by (-2,-2), SW by (+2,-2), NW by
      // (+2,+2)), and the shortest shifted vector is returned.
      int dist = (ip.pDist + node)[ip.nodeToPxlNE];
      int distX = (short)dist, distY = dist >> sGradDir;

      int distMax, distM;
      // The NE candidate seeds both the minimum and distMax; distMax tracks the longest unshifted
      // pixel vector.
      int minX = distX - 2, minY = distY + 2;
      distSqr = minX * minX + minY * minY;
      distMax = distX * distX + distY * distY;
      dist = (ip.pDist + node)[ip.nodeToPxlSE];
      distX = (short)dist; distY = dist >> sGradDir;
      if ((distM = distX * distX + distY * distY) > distMax) distMax = distM;
      distX -= 2; distY -= 2;
      if ((distM = distX * distX + distY * distY) < distSqr) { minX = distX; minY = distY; distSqr = distM; }
      dist = (ip.pDist + node)[ip.nodeToPxlSW];
      distX = (short)dist; distY = dist >> sGradDir;
      if ((distM = distX * distX + distY * distY) > distMax) distMax = distM;
      distX += 2; distY -= 2;
      if ((distM = distX * distX + distY * distY) < distSqr) { minX = distX; minY = distY; distSqr = distM; }
      dist = (ip.pDist + node)[ip.nodeToPxlNW];
      distX = (short)dist; distY = dist >> sGradDir;
      if ((distM = distX * distX + distY * distY) > distMax) distMax = distM;
      distX += 2; distY += 2;
      if ((distM = distX * distX + distY * distY) < distSqr) { minX = distX; minY = distY; distSqr = distM; }

      // isPeak is true when every unshifted pixel vector is shorter than the best shifted one.
      isPeak = distMax < distSqr;
      return new Point(minX, minY);
    }

    //======================   REGION PROCESSING   ==========================
    public unsafe List<int> GetMaxList(int[] pxlRun) {
      List<int> maxList = new List<int>();
      for (int pr = 0; pr < pxlRun.Length; pr++) {
        for (int p = pxlRun[pr++], end = pxlRun[pr]; p < end; p++) {
          // A zero vector is skipped. The Point(int) constructor takes X from the low 16 bits and
          // Y from the high 16 bits of the stored value.
          if (pDist[p] == 0) continue;
          int dist = (new Point(pDist[p])).ModuleSqr();
          // A pixel is kept unless some 8-neighbour is strictly longer, so on a plateau of equal
          // lengths every plateau pixel is listed.
          if (dist < (new Point(pDistN[p])).ModuleSqr()) continue;
          if (dist < (new Point(pDistS[p])).ModuleSqr()) continue;
          if (dist < (new Point(pDistE[p])).ModuleSqr()) continue;
          if (dist < (new Point(pDistW[p])).ModuleSqr()) continue;
          if (dist < (new Point(pDistNE[p])).ModuleSqr()) continue;
          if (dist < (new Point(pDistSW[p])).ModuleSqr()) continue;
          if (dist < (new Point(pDistNW[p])).ModuleSqr()) continue;
          if (dist < (new Point(pDistSE[p])).ModuleSqr()) continue;
          maxList.Add(p);
        }
      }
      return maxList;
    }

    public List<BlobCircle> GetBlobCircleList(int[] pxlRun) {
      List<int> maxList = GetMaxList(pxlRun);
      // Sorting by decreasing squared length lets each larger maximum absorb the smaller ones near
      // it before they can start circles of their own.
      maxList.Sort(DecreasingLvl);
      List<BlobCircle> blobCircleList = new List<BlobCircle>();
      for (int i = 0; i < maxList.Count; i++) {
        int pxl0 = maxList[i];
        int pxlX0 = pxl0 % width, pxlY0 = pxl0 / width;
        int distSqr0 = Dist32Sqr(pxl0);
        int distSqr2 = distSqr0 << 1;
        BlobCircle blobCircle = new BlobCircle(PxlToPointF(pxl0), (float)Math.Sqrt(distSqr0) / 32f);
        blobCircle.circleList.Add(new Point(pxl0, distSqr0));
        for (int j = i + 1; j < maxList.Count; j++) {
          int pxl1 = maxList[j];
          // Pixel differences are shifted left by 5 (times 32) to match the scale of distSqr0; the
          // radius passed to BlobCircle is divided by 32 for the same reason.
          int distX = (pxl1 % width - pxlX0) << 5;
          if (distX < 0) distX = -distX;
          if (distX * distX <= distSqr0) {
            int distY = (pxl1 / width - pxlY0) << 5;
            if (distY < 0) distY = -distY;
            if (distY * distY <= distSqr0) {
              // Example with distSqr0 = 1024: an offset of one pixel (32,0) passes all three
              // tests, but the diagonal (32,32) fails the last one, because 64² = 4096 is more
              // than 2048.
              if ((distX + distY) * (distX + distY) <= distSqr2) {
                blobCircle.circleList.Add(new Point(maxList[j], Dist32Sqr(pxl1)));
                // The absorbed maximum is removed and j is stepped back, so the entry that moves
                // into slot j is still examined.
                maxList.RemoveAt(j--);
              }
            }
          }
        }
        blobCircleList.Add(blobCircle);
      }
      foreach (BlobCircle blobCircle in blobCircleList)
        blobCircle.circleList.Sort(IncreasingXY);
      return blobCircleList;
    }
    /// <summary>
    /// Subtracting d0 from d1 orders the pixels from the longest stored vector to the shortest.
    /// </summary>
    public int DecreasingLvl(int d0, int d1) { return Dist32Sqr(d1) - Dist32Sqr(d0); }
    public unsafe int Dist32Sqr(int d) { int distX = (short)pDist[d], distY = pDist[d] >> sGradDir; return distX * distX + distY * distY; }
    public unsafe int Dist32(int d) { int distX = (short)pDist[d], distY = pDist[d] >> sGradDir; return intSqrt(distX * distX + distY * distY); }

    //===============================   SOME IMAGE-PROCESS-SPECIFIC PRIMES   =================================
    public static int Rot1(int val8) { return ((val8 >> 7) & 0x01) | ((val8 << 1) & 0xfe); }
    /// <summary>
    /// Each RotN rotates an 8-bit value left by N bits; for example, Rot1(0x81) is 0x03, and Rot7
    /// is the same as rotating right by 1.
    /// </summary>
    public static int Rot2(int val8) { return ((val8 >> 6) & 0x03) | ((val8 << 2) & 0xfc); }
    public static int Rot3(int val8) { return ((val8 >> 5) & 0x07) | ((val8 << 3) & 0xf8); }
    public static int Rot4(int val8) { return ((val8 >> 4) & 0x0f) | ((val8 << 4) & 0xf0); }
    public static int Rot5(int val8) { return ((val8 >> 3) & 0x1f) | ((val8 << 5) & 0xe0); }
    public static int Rot6(int val8) { return ((val8 >> 2) & 0x3f) | ((val8 << 6) & 0xc0); }
    public static int Rot7(int val8) { return ((val8 >> 1) & 0x7f) | ((val8 << 7) & 0x80); }
    /// <summary>
    /// Gives the floor of log2; inputs of 1 or less, including negatives, give 0. For example,
    /// Log2(10) is 3.
    /// </summary>
    public static int Log2(int val) {
      int ret = 0;
      while ((val = val >> 1) > 0) ret++;
      return ret;
    }
    /// <summary>
    /// Zero returns 0 and negatives throw. lg steps down from sGradDir until the mask fDoneE,
    /// shifted right each time, finds a set bit, and the result packs lg times 16 plus the four
    /// bits of the shifted value at position lg.
    /// </summary>
    public static int Log2x16(int val) {
      if (val == 0) return 0;
      if (val < 0) throw new ArgumentException("Log of null or negative value error.");
      val <<= 4;
      int lg = sGradDir;
      for (int mask = fDoneE; (val & mask) == 0; mask >>= 1)
        lg--;
      val = (val >> lg) & 0xF;
      return (lg << 4) + val;
    }
    /// <summary>
    /// Zero and negatives return 0. lg counts down from 30 as the mask fLeave moves right. When lg
    /// is the top set bit, l1 holds the six bits below it, giving a log2 with 64 steps per unit;
    /// for example, 96 has top bit 6 and l1 = 32, so the result is 416.
    /// </summary>
    public static int Log2x64(int val) {
      if (val <= 0) return 0;

      int lg = 30;
      for (int mask = fLeave; (val & mask) == 0; mask >>= 1)
        lg--;
      int l1;
      if (lg > 6)
        l1 = (val >> (lg - 6)) - 64;
      else
        l1 = (val << (6 - lg)) - 64;
      Math.Log(val, 2);
      return (lg << 6) + l1;
    }

    /// <summary>
    /// The squares are summed as long so that large coordinates cannot overflow int before the root
    /// is taken.
    /// </summary>
    public static int Module2(int x, int y) { long stg; return (int)longSqrt(x * (long)x + y * (long)y, out stg); }
    public static int Module(Point point) { long stg; return (int)longSqrt(point.X * (long)point.X + point.Y * (long)point.Y, out stg); }
    public static float Module(PointF point) { return (float)Math.Sqrt(point.X * point.X + point.Y * point.Y); }
    public static int Module3(int x, int y, int z) { long stg; return (int)longSqrt(x * (long)x + y * (long)y + z * (long)z, out stg); }


    /// <summary>
    /// Gives the squared length of a vector packed as a short X and a Y shifted by sGradDir.
    /// </summary>
    public static int Mod2(int v2) { int distY = v2 >> sGradDir, distX = (short)v2; return distY * distY + distX * distX; }

    /// <summary>
    /// Both components are scaled by 256 before squaring, so the returned length is 256 times the
    /// true length.
    /// </summary>
    public static int ModX256(int v2) { int distY = v2 >> sGradDir, distX = (short)v2; distY <<= 8; distX <<= 8; return intSqrt(distY * distY + distX * distX); }

    /// <summary>
    /// Reads three signed bytes from bits 16–23, 8–15 and 0–7. For example, 0x00FF0102 gives -1, 1
    /// and 2, so the result is 6.
    /// </summary>
    public static int ModSqr3x8(int val) { int iR = (sbyte)(val >> 16), iG = (sbyte)(val >> 8), iB = (sbyte)val; return iR * iR + iG * iG + iB * iB; }
    public int intMax(int x0, int x1, int x2) { return x0 > x1 ? (x0 > x2 ? x0 : x2) : (x1 > x2 ? x1 : x2); }
    /// <summary>
    /// All comparisons are strict, so on ties the later argument's index tends to win; three equal
    /// values give 2.
    /// </summary>
    public int intMaxIdx(int x0, int x1, int x2) { return x0 > x1 ? (x0 > x2 ? 0 : 2) : (x1 > x2 ? 1 : 2); }
    public int intMax(int x0, int x1, int x2, int x3) { return x0 > x1 ? (x0 > x2 ? (x0 > x3 ? x0 : x3) : (x2 > x3 ? x2 : x3)) : (x1 > x2 ? (x1 > x3 ? x1 : x3) : (x2 > x3 ? x2 : x3)); }
    public int intMaxIdx(int x0, int x1, int x2, int x3) {
      return x0 > x1 ? (x0 > x2 ? (x0 > x3 ? 0 : 3) :
        (x2 > x3 ? 2 : 3)) : (x1 > x2 ? (x1 > x3 ? 1 : 3) : (x2 > x3 ? 2 : 3));
    }
    /// <summary>
    /// Returns -1 when the largest value is shared; for example, (5,5,1,1) gives -1.
    /// </summary>
    public int intUniqueMaxIdx(int x0, int x1, int x2, int x3) {
      return x0 > x1 ? (x0 > x2 ? (x0 > x3 ? 0 :
        (x3 > x0 ? 3 : -1)) :
        (x3 > x2 ? 3 : (x2 > x3 && x2 > x0 ? 2 : -1))) :
        (x1 > x2 ? (x1 > x3 ? (x1 > x0 ? 1 : -1) :
        (x3 > x1 ? 3 : -1)) :
        (x2 > x3 ? (x2 > x1 ? 2 : -1) :
        (x3 > x2 ? 3 : -1)));
    }
    /// <summary>
    /// Returns the larger of |x| and |y|.
    /// </summary>
    public static int intMaxAbs(int x, int y) { return x > 0 ? (y > 0 ? (x > y ? x : y) : (x > -y ? x : -y)) : (y > 0 ? (-x > y ? -x : y) : (x < y ? -x : -y)); }

    //======================   MATH UTILITIES   =========================
    public static int Packed(short low, short high) {
      short unpacked = low;
      // Shifts high into the upper 16 bits. low is masked to 16 bits, so its sign does not reach the
      // upper bits; callers unpack with a (short) cast and an arithmetic shift.
      uint packed = (uint)(high << sGradDir);
      return (unpacked & 0xffff) | (int)packed;
    }


    /// <summary>
    /// byte0 fills the lowest 8 bits and byte3 the top 8 bits; byte2 is placed with the shift
    /// sGradDir.
    /// </summary>
    public static uint Packed(byte byte0, byte byte1, byte byte2, byte byte3) {
      return byte0 | ((uint)byte1 << 8) | ((uint)byte2 << sGradDir) | ((uint)byte3 << 24);
    }

    /// <summary>
    /// Splits the plane into 12 sectors, three per quadrant, bounded where one coordinate is more
    /// than twice the other. Positive y counts as the lower half; (5,1) gives 0 and (1,1) gives 1,
    /// while y = 0 falls into the upper-right branch and (0,0) gives 10.
    /// </summary>
    public static int Arg12(int x, int y) {
      if (y > 0) {
        if (x > 0) // LowerRight
          if (x > (y << 1)) return 0;
          else if (y > (x << 1)) return 2;
          else return 1;
        else { // LowerLeft
          x = -x;
          if (x > (y << 1)) return 5;
          else if (y > (x << 1)) return 3;
          else return 4;
        }
      } else if (x < 0) { // UpperLeft
        x = -x; y = -y;
        if (x > (y << 1)) return 6;
        else if (y > (x << 1)) return 8;
        else return 7;
      } else { // UpperRight
        y = -y;
        if (x > (y << 1)) return 11;
        else if (y > (x << 1)) return 9;
        else return 10;
      }
    }

    /// <summary>
    /// Points with y ≥ 0 are in quadrants 0 and 1; (0,0) gives 0, (-1,0) gives 1 and (0,-1) gives
    /// 3.
    /// </summary>
    public static int Quad(Point p) {
      if (p.Y >= 0) return p.X < 0 ? 1 : 0;
      else return p.X >= 0 ? 3 : 2;
    }

  }
}
