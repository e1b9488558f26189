/*
 * Manages a color filter's layer joints: it assigns cluster layers, stores and restores the filter
 * as a string, builds blobs and moves region colors between the accept and reject joints.
 * AssignClusterLayers works in one of two ways. In Filter mode it sets each unaccepted cluster's
 * layer directly and leaves defaultJoint null. In every other mode it gathers qualifying clusters
 * into a new defaultJoint. SetFromString creates acceptJoint and rejectJoint, which
 * GetFilterString, AcceptRegion and RejectRegion then need. BuildBlobs uses defaultJoint when it
 * exists and otherwise the accept and reject joints, so the last mode used decides which joints
 * produce blobs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;

namespace ProcessTools
{
    public partial class ImageProcess
    {
        public partial class ColorFilter
        {
            /// <summary>
            /// Dark, Light and All collect unaccepted clusters whose fraction exceeds minClusFrac
            /// into a new default joint; Dark and Light also apply a luma test. Auto weighs the
            /// regions on each side of a luma threshold and then jumps with goto to Light, Dark or
            /// All.
            /// </summary>
            public void AssignClusterLayers()
            {
                // Auto picks Light or Dark only when the winning side has more than this many
                // regions.
                int minLayerBins = 10;
                int LumaTest = 10; // at least this much luma difference for Auto
                // -1 marks the threshold as not yet computed. Auto computes it before jumping, so
                // the Light or Dark case reuses that value instead of calling GetLumaThr again.
                int lumaThr = -1;
                switch (mode)
                {
                    case CountMode.Filter:
                        // A null defaultJoint makes BuildBlobs use the accept and reject joints
                        // instead; accepted clusters keep their current layer.
                        defaultJoint = null;
                        foreach (Cluster clus in ip.foreHistogram.clusterList)
                        {
                            if (!clus.isAccepted)
                                clus.layer = GetFilteredLayer(clus);
                        }
                        break;
                    case CountMode.Dark:
                        if (lumaThr < 0)
                            lumaThr = GetLumaThr();
                        List<Cluster> darkClusterList = new List<Cluster>();
                        foreach (Cluster clus in ip.foreHistogram.clusterList)
                        {
                            // Dark compares the cluster's lAvg with the threshold and needs it to
                            // be strictly below.
                            if (!clus.isAccepted && clus.lAvg < lumaThr && clus.fraction > minClusFrac)
                                darkClusterList.Add(clus);
                        }
                        // A new joint replaces any earlier default, so repeated calls do not pile
                        // up layers.
                        defaultJoint = new LayerJoint(this, "Default", "");
                        defaultJoint.SetDefaultLayers(darkClusterList, mergeDistSqr);
                        break;
                    case CountMode.Light:
                        if (lumaThr < 0)
                            lumaThr = GetLumaThr();
                        List<Cluster> lightClusterList = new List<Cluster>();
                        foreach (Cluster clus in ip.foreHistogram.clusterList)
                        {
                            // Light tests the luma of the cluster's rgb8Avg, so a cluster exactly
                            // at the threshold counts as light.
                            if (!clus.isAccepted && Rgb8Luma(clus.rgb8Avg) >= lumaThr && clus.fraction > minClusFrac)
                                lightClusterList.Add(clus);
                        }
                        defaultJoint = new LayerJoint(this, "Default", "");
                        defaultJoint.SetDefaultLayers(lightClusterList, mergeDistSqr);
                        break;
                    case CountMode.All:
                        List<Cluster> allClusterList = new List<Cluster>();
                        foreach (Cluster clus in ip.foreHistogram.clusterList)
                        {
                            if (!clus.isAccepted && clus.fraction > minClusFrac)
                                allClusterList.Add(clus);
                        }
                        defaultJoint = new LayerJoint(this, "Default", "");
                        defaultJoint.SetDefaultLayers(allClusterList, mergeDistSqr);
                        break;
                    case CountMode.Auto:
                        lumaThr = GetLumaThr();
                        int lightCount = 0, darkCount = 0;
                        foreach (Cluster clus in ip.foreHistogram.clusterList)
                        {
                            if (!clus.isAccepted)
                            {
                                // Clusters within LumaTest of the threshold, in either direction,
                                // count on neither side; the others add their region counts, not
                                // their pixel counts.
                                int lumaDiff = clus.lAvg - lumaThr;
                                if (lumaDiff > LumaTest)
                                    lightCount += clus.regCount;
                                else if (lumaDiff < -LumaTest)
                                    darkCount += clus.regCount;
                            }
                        }
                        // Example: light 60 and dark 30 give 30/90 = 0.33, which is above 0.1 with
                        // 60 > 10, so Light. Light 50 and dark 45 give 0.05, so All. With both
                        // counts zero the float division yields NaN, every comparison below is
                        // false and All is chosen.
                        float majorityFrac = (float)(lightCount - darkCount) / (float)(lightCount + darkCount);
                        if (majorityFrac > 0.1F && lightCount > minLayerBins) // Light
                            goto case CountMode.Light;
                        else if (-majorityFrac > 0.1F && darkCount > minLayerBins) // Dark
                            goto case CountMode.Dark;
                        else  // All
                            goto case CountMode.All;
                }
            }
            /// <summary>
            /// Parses "accept|reject". The part before the first '|' builds acceptJoint and the
            /// next part builds rejectJoint. Parts after a second '|' are ignored. Null, or a
            /// string with no '|', leaves the reject joint empty.
            /// </summary>
            public void SetFromString(string filterString)
            {
                if (filterString == null)
                    filterString = string.Empty;
                string[] jointStrings = filterString.Split('|');
                acceptJoint = new LayerJoint(this, "Accept", jointStrings[0]);
                if (jointStrings.Length < 2)
                    rejectJoint = new LayerJoint(this, "Reject", "");
                else
                    rejectJoint = new LayerJoint(this, "Reject", jointStrings[1]);
            }
            /// <summary>
            /// Inverse of SetFromString: joins the two joint strings with '|'. Both joints must
            /// already exist, as they do after SetFromString.
            /// </summary>
            public string GetFilterString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(acceptJoint.GetJointString());
                sb.Append("|" + rejectJoint.GetJointString());
                return sb.ToString();
            }
            public void BuildBlobs(int smooth)
            {
                // SkeletonNode.list is cleared and the Bisector and BlobCircle lists are set up
                // before any layer builds, so each call starts from fresh shared lists.
                Bisector.InitList();
                SkeletonNode.list.Clear();
                BlobCircle.InitList();
                // Every mode of AssignClusterLayers except Filter leaves a defaultJoint, and then
                // only its layers build blobs.
                if (defaultJoint != null)
                {
                    foreach (Layer layer in defaultJoint)
                        layer.BuildBlobs(smooth);
                }
                else
                {
                    foreach (Layer layer in acceptJoint)
                        layer.BuildBlobs(smooth);
                    foreach (Layer layer in rejectJoint)
                        layer.BuildBlobs(smooth);
                }
            }
            public void AcceptRegion(Region reg)
            {
                // The color used is the average of the region's cluster, so the region must
                // already sit in a bin that belongs to a cluster.
                int rgb8 = reg.lxyBin.cluster.lxyAvg;
                // First deletes every reject color within the histogram's cluster distance,
                // nearest first, until none remain that close. A layer whose last color would go
                // is removed whole, so no empty layer is left.
                while (true)
                {
                    int distSqr = rejectJoint.DistanceSqr(rgb8, out int layerPos, out int colorPos);
                    if (distSqr > ip.foreHistogram.clusDistSqr)
                        break;
                    if (rejectJoint[layerPos].colorList.Count == 1)
                        rejectJoint.RemoveAt(layerPos);
                    else
                        rejectJoint[layerPos].colorList.RemoveAt(colorPos);
                }
                // Joins the nearest accept layer only if the nearest color is strictly under
                // mergeDistSqr and the layer's farthest color is within it. For example, with 400,
                // a nearest color at 300 and a farthest color at 450 start a new layer.
                int testDist = mergeDistSqr;
                if (acceptJoint.DistanceSqr(rgb8, out int flayerPos, out int fcolorPos) < testDist
                    && acceptJoint[flayerPos].MaxDistSqr(rgb8, out fcolorPos) <= testDist)
                {
                    acceptJoint[flayerPos].colorList.Add(rgb8);
                    // A layer's colors are re-sorted after each addition.
                    acceptJoint[flayerPos].colorList.Sort();
                }
                else
                {
                    Layer acLayer = new Layer(acceptJoint, rgb8);
                    acceptJoint.Add(acLayer);
                    // Layers stay ordered by Layer.IncreasingLuma after a new one is added.
                    acceptJoint.Sort(Layer.IncreasingLuma);
                }
            }
            /// <summary>
            /// Mirror of AcceptRegion: clears nearby colors from the accept joint, then adds the
            /// cluster color to the reject joint under the same merge rules.
            /// </summary>
            public void RejectRegion(Region reg)
            {
                int rgb8 = reg.lxyBin.cluster.lxyAvg;
                while (true)
                {
                    int distSqr = acceptJoint.DistanceSqr(rgb8, out int layerPos, out int colorPos);
                    if (distSqr > ip.foreHistogram.clusDistSqr)
                        break;
                    if (acceptJoint[layerPos].colorList.Count == 1)
                        acceptJoint.RemoveAt(layerPos);
                    else
                        acceptJoint[layerPos].colorList.RemoveAt(colorPos);
                }
                int testDist = mergeDistSqr;
                if (rejectJoint.DistanceSqr(rgb8, out int flayerPos, out int fcolorPos) < testDist &&
                    rejectJoint[flayerPos].MaxDistSqr(rgb8, out fcolorPos) <= testDist)
                {
                    rejectJoint[flayerPos].colorList.Add(rgb8);
                    rejectJoint[flayerPos].colorList.Sort();
                }
                else
                {
                    Layer rejLayer = new Layer(rejectJoint, rgb8);
                    rejectJoint.Add(rejLayer);
                    rejectJoint.Sort(Layer.IncreasingLuma);
                }
            }
        }
    }
}
