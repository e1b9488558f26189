/*
 * Collects regions into bins keyed by lxyKey and groups those bins into clusters.
 * Histogram.AddRegion and RemoveRegion keep the histogram totals and each bin's pixel-weighted
 * sums in step: a bin is created on first use and dropped when its last region leaves. HistBin
 * derives averages, keys and packed values from those sums. BuildClusters clamps the distance and
 * calls GetClusters, which seeds clusters from unassigned bins and absorbs neighbours found
 * through the static sphereList offsets. Assignment depends on clusterIdx being -1, which bin
 * creation and ReinitClusters both set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ProcessTools
{
    public partial class ImageProcess
    {
        /// <summary>
        /// A bin keeps running sums over its regions, each weighted by the region's kernPxlCount,
        /// so every average below is pixel-weighted.
        /// </summary>
        [System.Diagnostics.DebuggerDisplay("LxyBin {lKey}.{xKey}.{yKey}; Avg {lAvg}.{xAvg}.{yAvg}")]
        public class HistBin
        {
            public Histogram histogram;
            /// <summary>
            /// Index into the histogram's clusterList; -1 means no cluster yet, and GetClusters
            /// only takes bins whose index is still negative.
            /// </summary>
            public int clusterIdx;
            public int regCount;
            public int pxlCount;
            public long xSum;
            public long ySum;
            public long lSum;
            /// <summary>
            /// The id is computed from the current averages rather than stored, so it can change as
            /// regions are added or removed.
            /// </summary>
            public int id
            {
                get { return lxyKey; }
            }
            public bool isFore
            {
                get { return histogram == ip.foreHistogram; }
            }
            public bool isBack
            {
                get { return histogram == ip.backHistogram; }
            }
            public int xAvg
            {
                // Integer division truncates. When pxlCount is zero, reading any average throws
                // DivideByZeroException.
                get { return (int)(xSum / pxlCount); }
            }
            public int yAvg
            {
                get { return (int)(ySum / pxlCount); }
            }
            public int lAvg
            {
                get { return (int)(lSum / pxlCount); }
            }
            public int lxyAvg
            {
                // + binds tighter than <<, so the middle field is (xAvg + fRidgeS) << 10, while
                // lAvg is shifted by sEdgelE.
                get { return (lAvg << sEdgelE) | (xAvg + fRidgeS << 10) |
                    (yAvg + fRidgeS); }
            }
            public int lxyKey
            {
                get
                {
                    return lxyAvg & 0x3F0FC3F0;
                }
            }
            public int lKey
            {
                // Each key drops the low four bits, so averages 96 to 111 all give key 6.
                get { return lAvg >> 4; }
            }
            public int xKey
            {
                get { return xAvg >> 4; }
            }
            public int yKey
            {
                get { return yAvg >> 4; }
            }
            public int rgb8Avg
            {
                get
                {
                    return LxyToRgb8(lxyAvg);
                }
            }
            public Layer layer
            {
                get { return cluster.layer; }
            }
            public Cluster cluster
            {
                // Throws ArgumentOutOfRangeException while clusterIdx is -1, so cluster and layer
                // can only be read after clustering.
                get { return histogram.clusterList[clusterIdx]; }
            }
            public HistBin(Histogram histogram, int lxyKey)
            {
                this.histogram = histogram;
                this.clusterIdx = -1;
            }
            /// <summary>
            /// Adds the region's weighted values and points the region back at this bin.
            /// RemoveRegion reverses exactly these steps, so the region's kernPxlCount, lightness
            /// and chroma must not change in between.
            /// </summary>
            public void AddRegion(Region reg)
            {
                regCount++;
                pxlCount += reg.kernPxlCount;
                lSum += reg.lightness * reg.kernPxlCount;
                xSum += reg.chromaX * reg.kernPxlCount;
                ySum += reg.chromaY * reg.kernPxlCount;
                reg.lxyBin = this;
            } 
            public void RemoveRegion(Region reg)
            {
                regCount--;
                pxlCount -= reg.kernPxlCount;
                lSum -= reg.lightness * reg.kernPxlCount;
                xSum -= reg.chromaX * reg.kernPxlCount;
                ySum -= reg.chromaY * reg.kernPxlCount;
                reg.lxyBin = null;
            }
            /// <summary>
            /// Adds another bin's counts and sums; the other bin is left unchanged.
            /// </summary>
            public void MergeBin(HistBin bin)
            {
                regCount += bin.regCount;
                pxlCount += bin.pxlCount;
                lSum +=  bin.lSum;
                xSum += bin.xSum;
                ySum += bin.ySum;
            }
      }
        [System.Diagnostics.DebuggerDisplay("Histogram {name}")]
        public class Histogram
        {
            public string name;
            public int pxlCount;
            public int regCount;
            public SortedList<int, HistBin> binList;
            /// <summary>
            /// Squared clamped cluster distance set by BuildClusters; AcceptRegion and RejectRegion
            /// use it as the radius for removing opposing colors.
            /// </summary>
            public int clusDistSqr;
            public int mergeLatitude;
            public int chromaWeight;
            public List<Cluster> clusterList;
            /// <summary>
            /// Offset tables shared by all histograms and filled once by the static constructor;
            /// each maps a squared distance to the key offsets at that distance.
            /// </summary>
            public static SortedList<int, List<int>> hemicircleList;
            public static SortedList<int, List<int>> hemisphereList;
            public static SortedList<int, List<int>> sphereList;
            int[] lumaHist;
            public Histogram(string name)
            {
                this.name = name;
                binList = new SortedList<int, HistBin>();
                clusterList = new List<Cluster>();
            }
            public void ClearAll()
            {
                pxlCount = regCount = 0;
                binList.Clear();
                clusterList.Clear();
            }
            public void ReinitClusters()
            {
                foreach (HistBin bin in binList.Values)
                    bin.clusterIdx = -1;
            }
            /// <summary>
            /// Updates the histogram totals, then creates the region's bin the first time its key
            /// is seen.
            /// </summary>
            public void AddRegion(Region reg)
            {
                regCount++;
                pxlCount += reg.kernPxlCount;
                HistBin bin;
                if (!binList.TryGetValue(reg.lxyKey, out bin))
                    binList.Add(reg.lxyKey, bin = new HistBin(this, reg.lxyKey));
                bin.AddRegion(reg);
            }
            /// <summary>
            /// The region must sit in a bin under its current lxyKey, or the SortedList indexer
            /// throws KeyNotFoundException. An emptied bin is dropped, so binList only holds bins
            /// that still have regions.
            /// </summary>
            public void RemoveRegion(Region reg)
            {
                pxlCount -= reg.kernPxlCount;
                regCount--;
                HistBin bin = binList[reg.lxyKey];
                bin.RemoveRegion(reg);
                if (bin.regCount == 0)
                    binList.Remove(reg.lxyKey);
                reg.lxyBin = null;
            }
            /// <summary>
            /// Merges a bin from elsewhere into this histogram's bin with the same key, creating
            /// that bin if missing, and returns it. The passed bin is re-pointed at this histogram
            /// but is not itself stored in binList.
            /// </summary>
            public HistBin AddBin(HistBin bin)
            {
                regCount += bin.regCount;
                pxlCount += bin.pxlCount;
                HistBin myBin;
                if (!binList.TryGetValue(bin.lxyKey, out myBin))
                    binList.Add(bin.lxyKey, myBin = new HistBin(this, bin.lxyKey));
                myBin.MergeBin(bin);
                bin.histogram = this;
                return myBin;
            }
            /// <summary>
            /// Subtracts the bin's totals and drops its key, whatever regions it still counts.
            /// </summary>
            public void RemoveBin(HistBin bin)
            {
                regCount -= bin.regCount;
                pxlCount -= bin.pxlCount;
                binList.Remove(bin.lxyKey);
            }
            /// <summary>
            /// Clamps the distance to 25..100 before squaring: clusDist 10 gives 625, 60 gives 3600
            /// and 150 gives 10000. The new cluster list replaces the previous one.
            /// </summary>
            public void BuildClusters(int rad, int clusDist, int mergeLatitude, int chromaWeight)
            {
                const int minClusDist = 25;
                const int maxClusDist = 100;
                int dist = clusDist;
                if (dist < minClusDist)
                    dist = minClusDist;
                if (dist > maxClusDist)
                    dist = maxClusDist;
                clusDistSqr = dist * dist;
                clusterList = GetClusters(dist);
                this.mergeLatitude = mergeLatitude;
                this.chromaWeight = chromaWeight;
            }
            public bool PxlCountBinCompare(object key0, object key1)
            {
                // Compares the pixel counts of two bins by key, for the ordering in GetClusters;
                // BinValid lets every key through.
                return binList[(int)key0].pxlCount > binList[(int)key1].pxlCount;
            }
            public bool BinValid(object key)
            { return true; }
            /// <summary>
            /// Greedy clustering. Bins are visited in PxlCountBinCompare order, and each unassigned
            /// bin seeds a new cluster. The seed then absorbs every unassigned bin at a sphereList
            /// offset whose squared distance is at most clusDistSqr. Neighbours are searched only
            /// around the seed, not around absorbed bins, so a cluster reaches at most one radius
            /// from its seed. An empty binList gives an empty list.
            /// </summary>
            public List<Cluster> GetClusters(int clusDist)
            {
                int clusDistSqr = clusDist * clusDist;
                int distSqr, key, key2;
                List<Cluster> clusterList = new List<Cluster>();
                if (binList.Count == 0)
                    return clusterList;
                int[] sortPos = Indexing.SortedIndexArray(BinValid, PxlCountBinCompare, binList.Keys, 0, binList.Count);
                for (int sp = 0; sp < sortPos.Length; sp++)
                {
                    key = binList.Keys[sortPos[sp]];
                    HistBin bin = binList[key];
                    // Clustering only works if every bin's clusterIdx is negative beforehand.
                    // ReinitClusters sets them to -1, so this loop can assign every bin again.
                    if (bin.clusterIdx >= 0)
                        continue;
                    Cluster clus = new Cluster(this, clusterList.Count);
                    clus.AddBin(bin);
                    bin.clusterIdx = clus.idx;
                    clusterList.Add(clus);
                    // sphereList is sorted by squared distance, so the loop stops at the first
                    // distance beyond the limit; with 625 it covers every offset up to radius 25.
                    for (int sphPos = 0; sphPos < sphereList.Count; sphPos++)
                    {
                        distSqr = sphereList.Keys[sphPos];
                        if (distSqr > clusDistSqr)
                            break;
                        foreach (int keyOff in sphereList[distSqr])
                        {
                            if (binList.TryGetValue(key2 = key + keyOff, out HistBin gridBin) &&
                                gridBin.clusterIdx < 0)
                            {
                                // A bin already claimed by an earlier cluster keeps that cluster.
                                gridBin.clusterIdx = clus.idx;
                                clus.AddBin(gridBin);
                            }
                        }
                    }
                }
                return clusterList;
            }

            /// <summary>
            /// Each offset combines vGrad, hGrad and chromaGrad with fRidgeW as stride and is
            /// listed under the sum of their squares. The zero displacement is skipped, and several
            /// offsets can share one squared distance.
            /// </summary>
            static Histogram()
            {
                hemicircleList = new SortedList<int, List<int>>();
                // hemicircleList covers vGrad from -48 to 0 and hGrad from -48 to 48, in steps of
                // sGradDir.
                for (int vGrad = -48; vGrad <= 0; vGrad += sGradDir)
                    for (int hGrad = -48; hGrad <= 48; hGrad += sGradDir)
                    {
                        int distSqr = vGrad * vGrad + hGrad * hGrad;
                        if (distSqr != 0)
                        {
                            int offset = vGrad * fRidgeW + hGrad;
                            List<int> list;
                            if (!hemicircleList.TryGetValue(distSqr, out list))
                                hemicircleList.Add(distSqr, new List<int>());
                            hemicircleList[distSqr].Add(offset);
                        }
                    }
                hemisphereList = new SortedList<int, List<int>>();
                // hemisphereList keeps vGrad at or below zero, while sphereList takes the full
                // range in all three directions.
                for (int vGrad = -80; vGrad <= 0; vGrad += sGradDir)
                    for (int hGrad = -80; hGrad <= 80; hGrad += sGradDir)
                        for (int chromaGrad = -80; chromaGrad <= 80; chromaGrad += sGradDir)
                        {
                            int distSqr = vGrad * vGrad + hGrad * hGrad + chromaGrad * chromaGrad;
                            if (distSqr != 0)
                            {
                                List<int> list;
                                if (!hemisphereList.TryGetValue(distSqr, out list))
                                    hemisphereList.Add(distSqr, list = new List<int>());
                                int offset =  (vGrad * fRidgeW + hGrad) * fRidgeW + chromaGrad;
                                list.Add(offset);
                            }
                        }
                sphereList = new SortedList<int, List<int>>();
                for (int vGrad = -96; vGrad <= 96; vGrad += sGradDir)
                    for (int hGrad = -96; hGrad <= 96; hGrad += sGradDir)
                        for (int chromaGrad = -96; chromaGrad <= 96; chromaGrad += sGradDir)
                        {
                            int distSqr = vGrad * vGrad + hGrad * hGrad + chromaGrad * chromaGrad;
                            if (distSqr != 0)
                            {
                                List<int> list;
                                if (!sphereList.TryGetValue(distSqr, out list))
                                    sphereList.Add(distSqr, list = new List<int>());
                                int offset = (vGrad * fRidgeW + hGrad) * fRidgeW + chromaGrad;
                                list.Add(offset);
                            }
                        }

            }

            /// <summary>
            /// Built on first read and then returned from the cached array.
            /// </summary>
            public int[] lumaHistogram
            {
                get
                {
                    if (lumaHist == null)
                        BuildLumaHistogram();
                    return lumaHist;
                }
            }

            void BuildLumaHistogram()
            {
                // 192 buckets indexed by lAvg >> 2, so each bucket spans four luma values and lAvg
                // must stay below 768. For example, lAvg 300 adds the bin's pixels to bucket 75.
                lumaHist = new int[192];
                foreach (HistBin bin in binList.Values)
                    lumaHist[bin.lAvg >> 2] += bin.pxlCount;
            }
        }
    }
}
