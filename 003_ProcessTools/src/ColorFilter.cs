/*
 * Keeps one colour filter's accepted and rejected layer sets and moves, merges or splits layers
 * between them. The constructor builds both sets from a '|'-separated colour string.
 * GetFilteredLayer assigns a cluster to the nearest layer in either set if it lies within
 * layerLatitude. countJoint and GetColonyList both use defaultJoint when it is set and otherwise
 * use acceptJoint.
 */
using System;
using System.Collections.Generic;

namespace ProcessTools
{
  public partial class ImageProcess
  {

    public partial class ColorFilter
    {
      public ShapeFilter shapeFilter;
      public LayerJoint defaultJoint;
      public LayerJoint acceptJoint;
      public LayerJoint rejectJoint;

      public CountMode mode;
      public int layerLatitude;
      public int mergeLatitude;
      /// <summary>
      /// The constructor sets this to mergeLatitude squared; later assignments to mergeLatitude do
      /// not change it.
      /// </summary>
      public int mergeDistSqr;
      public int chromaWeight;

      public float minClusFrac = 0.02F;
      public int idx { get => ip.colorFilterList.IndexOf(this); }

      public int layerDist = 80;

      public LayerJoint countJoint { get => defaultJoint != null ? defaultJoint : acceptJoint; }


      public ColorFilter(CountMode mode, string blobColors, int layerLatitude, int mergeLatitude, int chromaWeight)
      {
        shapeFilter = new ShapeFilter(this);
        // Text before the first '|' seeds the accept layers and text after it the reject layers.
        // With no '|', the reject joint starts from an empty string, and parts after a second '|'
        // are ignored.
        string[] blobs = blobColors.Split('|');
        acceptJoint = new LayerJoint(this, "Accept", blobs[0]);
        if (blobs.Length > 1)
          rejectJoint = new LayerJoint(this, "Reject", blobs[1]);
        else
          rejectJoint = new LayerJoint(this, "Reject", "");
        this.mode = mode;
        this.layerLatitude = layerLatitude;
        this.mergeLatitude = mergeLatitude;
        this.mergeDistSqr = mergeLatitude * mergeLatitude;
        this.chromaWeight = chromaWeight;

        minClusFrac = 0;
      }

      public void AcceptAll()
      {
        acceptJoint.AddAll();
        rejectJoint.Clear();
      }

      /// <summary>
      /// The receiving joint is re-sorted by increasing luma after the move, so its indices stay in
      /// lightness order; the source joint keeps its order after RemoveAt.
      /// </summary>
      public void AcceptLayer(int idx)
      { 
        Layer l = rejectJoint[idx];
        rejectJoint.RemoveAt(idx);
        acceptJoint.Add(l);
        acceptJoint.Sort(Layer.IncreasingLuma);
      }

      public void ClearAll()
      {
        acceptJoint.Clear();
        rejectJoint.Clear();
      }
      /// <summary>
      /// Returns the main background cluster's average luma when there is one. Otherwise Otsu runs
      /// over the whole foreground luma histogram and the chosen bin is shifted left by 2, so bin
      /// 60 gives 240.
      /// </summary>
      public int GetLumaThr()
      {
        if(ip.mainBackCluster != null)
          return ip.mainBackCluster.lAvg;
        var foreHist = ip.foreHistogram;
        int[] lumaHist = foreHist.lumaHistogram;
        int thr = OtsuPartition(lumaHist, 0, lumaHist.Length) << 2;
        return thr;

      }

      public void MergeAcceptAll() { acceptJoint.MergeAll(); }
      public void MergeAcceptPair(int idx) { acceptJoint.MergeLayers(idx, idx + 1); }
      public void MergeRejectAll() { rejectJoint.MergeAll(); }
      public void MergeRejectPair(int idx) { rejectJoint.MergeLayers(idx, idx + 1); }
      public void RejectAll()
      {
        acceptJoint.Clear();
        rejectJoint.AddAll();
      }
      public void RejectLayer(int idx)
      {
        Layer l = acceptJoint[idx];
        acceptJoint.RemoveAt(idx);
        rejectJoint.Add(l);
        rejectJoint.Sort(Layer.IncreasingLuma);
      }
      public void SplitAcceptAll(int idx) { acceptJoint.SplitAll(idx); }
      public void SplitAcceptPair(int idx) { acceptJoint.SplitPair(idx); }
      public void SplitRejectAll(int idx) { rejectJoint.SplitAll(idx); }
      public void SplitRejectPair(int idx) { rejectJoint.SplitPair(idx); }

      public List<BlobCircle> GetColonyList(ImageROI countArea, float maxDiam, float minDiam)
      {
        return defaultJoint==null? acceptJoint.GetColonyList(countArea,maxDiam,minDiam) : defaultJoint.GetColonyList(countArea, maxDiam, minDiam);
      }

      /// <summary>
      /// Finds the nearest layer in each joint by squared distance from the cluster's packed
      /// lxyAvg, and a tie goes to the accept side. The accept match is kept up to and including
      /// layerLatitude², the reject match only strictly below it. With latitude 10, distA 100 and
      /// distR 150 return acceptJoint[idxA], while distR 100 beating distA 120 returns null.
      /// </summary>
      public Layer GetFilteredLayer(Cluster cluster)
      {
        int latit2 = layerLatitude * layerLatitude;
        int distA, distR, idxA, idxR, dgX;
        distA = acceptJoint.DistanceSqr(cluster.lxyAvg, out idxA, out dgX);
        distR = rejectJoint.DistanceSqr(cluster.lxyAvg, out idxR, out dgX);
        if (distA <= distR)
          return distA <= latit2 ? acceptJoint[idxA] : null;
        else
          return distR < latit2 ? rejectJoint[idxR] : null;
      }
    }
  }
}
