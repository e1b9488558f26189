/*
 * Groups image clusters into color layers and then lets the user edit those layers.
 * SetDefaultLayers does single-pass agglomerative grouping with a union-find forest over the
 * clusters' lxyAvg colors. It visits cluster pairs from nearest to farthest and joins two groups
 * only when every color pair across them stays within the limit. The user procedures then merge,
 * split, serialize and search the resulting Layer list, re-sorting by Layer.IncreasingLuma after
 * most changes so that list positions follow luma order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
namespace ProcessTools
{
	public partial class ImageProcess
	{
		public partial class LayerJoint : List<Layer>
		{
			/// <summary>
			/// Example with clusters A, B, C, squared distances AB=4, BC=5, AC=20 and
			/// maxDiamSqr=10: AB is visited first and merges; BC then compares the cloud {A,B} with
			/// {C}, AC=20 exceeds 10, so the result is two layers {A,B} and {C}.
			/// </summary>
			public void SetDefaultLayers(List<Cluster> clusList , int maxDiamSqr)
			{
				Clear();
				if(clusList == null  ||  clusList.Count == 0)  return;
				// toFather is the parent array of a union-find forest indexed by merge slot, and
				// colors0[slot] is the color cloud owned by that slot while it is a root.
				List<int> toFather = new List<int>();
				List<List<int>> colors0 = new List<List<int>>();
				// Pairs are bucketed by squared distance; SortedList keeps keys ascending, so the
				// merge loop sees nearest pairs first and equal distances share one bucket.
				SortedList<int, List<Point>> distToIdx = new SortedList<int,List<Point>>();
				for (int idx0 = 0; idx0 < clusList.Count; idx0++)
				{
					Cluster clus0 = clusList[idx0];
					List<int> cloud = new List<int>();
					cloud.Add(clus0.lxyAvg);
					colors0.Add(cloud);
					// The slot number equals idx0 here; mergeIdx lets later code find a cluster's
					// slot from the cluster object.
					clus0.mergeIdx = toFather.Count;
					toFather.Add(toFather.Count);
					for (int idx1 = idx0 + 1; idx1 < clusList.Count; idx1++)
					{
						Cluster clus1 = clusList[idx1];
						int dist = LxyDistSqr(clus0.lxyAvg, clus1.lxyAvg, filter.chromaWeight);
						if(!distToIdx.ContainsKey(dist))  distToIdx.Add(dist, new List<Point>());
						distToIdx[dist].Add(new Point(idx0, idx1));
					}
				}
				for (int distIdx = 0; distIdx < distToIdx.Count; distIdx++)
				{
					List<Point> points = distToIdx.Values[distIdx];
					int currDist = distToIdx.Keys[distIdx];
					for (int idx = 0; idx < points.Count; idx++)
					{
						Point idxs = points[idx];
						Cluster clus0 = clusList[idxs.X];
						Cluster clus1 = clusList[idxs.Y];
						int idx0 = clus0.mergeIdx;
						while(toFather[idx0] != idx0)  idx0 = toFather[idx0];
						int idx1 = clus1.mergeIdx;
						while(toFather[idx1] != idx1)  idx1 = toFather[idx1];
						// Both clusters already belong to the same group.
						if(idx0 == idx1)  continue;
						List<int> cloud0 = colors0[idx0];
						List<int> cloud1 = colors0[idx1];
						if(CanMerge(cloud0,  cloud1, maxDiamSqr))
						{
							// The lower root index always survives, so every parent has a smaller
							// index than its child; the final relabelling pass depends on this.
							if(idx0 < idx1)
							{
								cloud0.AddRange(cloud1);
								toFather[idx1] = idx0;
							}
							else
							{
								cloud1.AddRange(cloud0);
								toFather[idx0] = idx1;
							}
						}
					}
				}
				// Processing slots in ascending order means a non-root's parent entry has already
				// been rewritten to a layer index, so one lookup resolves it.
				for (int idx = 0; idx < toFather.Count; idx++)
				{
					if (toFather[idx] == idx)
					{
						toFather[idx] = Count;
						Add(new Layer(this, colors0[idx]));
					}
					else
					{
						toFather[idx] = toFather[toFather[idx]];
					}
				}
				// Layers are assigned by reference before sorting, because the Sort below breaks
				// the index mapping held in toFather.
				foreach (Cluster clus in clusList)
					clus.layer = this[toFather[clus.mergeIdx]];
				Sort(Layer.IncreasingLuma);
			}
			
			/// <summary>
			/// Complete-linkage test: every cross pair must be within maxDistSqr; if either cloud
			/// is empty it returns true.
			/// </summary>
			private bool CanMerge(List<int> cloud0,  List<int> cloud1, int maxDistSqr)
			{
				foreach (int clr0 in cloud0)
					foreach (int clr1 in cloud1)
						if(LxyDistSqr(clr0, clr1, filter.chromaWeight) > maxDistSqr)
							return false;
				return true;
			}
			
			//PROCEDIMENTOS PARA O USUÁRIO
			public void AddAll()
			{
				Clear();
				List<Cluster> clusValid = new List<Cluster>();
				// Only clusters whose fraction is strictly greater than filter.minClusFrac take
				// part.
				foreach (Cluster clus in ip.foreHistogram.clusterList)
					if(clus.fraction > filter.minClusFrac)
						clusValid.Add(clus);
				SetDefaultLayers(clusValid, filter.mergeDistSqr);
			}
				
			public string GetJointString()
			{
				// An empty joint yields ""; otherwise layer strings are joined with "/" and the
				// trailing slash is removed.
				if(Count == 0)  return "";
				System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
				foreach (Layer lay in this)
					strBuilder.Append(lay.GetLayerString() + "/");
				strBuilder.Remove(strBuilder.Length - 1, 1);
				return strBuilder.ToString();
			}
			
			public List<BlobCircle> GetColonyList(ImageROI countArea, float maxDiam, float minDiam)
			{
				List<BlobCircle> unitColonies = new List<BlobCircle>();
				foreach (Layer lay in this)
					foreach (Blob colony in lay.blobList)
						unitColonies.AddRange(colony.GetColonyCount(countArea, maxDiam, minDiam));
				return unitColonies;
			}
			
			/// <summary>
			/// Indices refer to positions before the sort; lay1 is absorbed into lay0 and then
			/// removed by reference.
			/// </summary>
			public void MergeLayers(int idx0, int idx1)
			{
				Layer lay0 = this[idx0];
				Layer lay1 = this[idx1];
				lay0.Merge(lay1);
				Remove(lay1);
				Sort(Layer.IncreasingLuma);
			}
			
			/// <summary>
			/// Folds every layer into the first one; no sort is needed once one layer remains.
			/// </summary>
			public void MergeAll()
			{
				while(Count > 1)
				{
					this[0].Merge(this[1]);
					RemoveAt(1);
				}
			}
				
			/// <summary>
			/// Returns false for layers with one or no color; two colors are split by moving the
			/// second into a new layer, while larger layers are replaced by the two halves from
			/// Layer.Split.
			/// </summary>
			public bool SplitPair(int idx)
			{
				Layer lay = this[idx];
				if(lay.colorList.Count <= 1)  return false;
				Layer lay0, lay1;
				if(lay.colorList.Count == 2)
				{
					Add(new Layer(this, lay.colorList[1]));
					lay.colorList.RemoveAt(1);
				}
				else
				{
					lay.Split(out lay0, out lay1);
					RemoveAt(idx);
					Add(lay0);
					Add(lay1);
				}
				Sort(Layer.IncreasingLuma);
				return true;
			}
			
			/// <summary>
			/// Every color after the first becomes its own layer; it returns true even when there
			/// was nothing to split.
			/// </summary>
			public bool SplitAll(int idx)
			{
				Layer lay = this[idx];
				while(lay.colorList.Count > 1)
				{
					Add(new Layer(this, lay.colorList[1]));
					lay.colorList.RemoveAt(1);
				}
				Sort(Layer.IncreasingLuma);
				return true;
			}
			
			/// <summary>
			/// Linear scan over every color of every layer; the strict comparison keeps the first
			/// minimum, and an empty joint returns int.MaxValue with both indices at -1.
			/// </summary>
			public int DistanceSqr(int lxy, out int layerIdx, out int colorIdx)
			{
				int dist, minDist = int.MaxValue;
				layerIdx = colorIdx = -1;
				for (int lIdx = 0; lIdx < Count; lIdx++)
				{
					Layer lay = this[lIdx];
					for (int cIdx = 0; cIdx < lay.colorList.Count; cIdx++)
					{
						dist = LxyDistSqr(lay.colorList[cIdx], lxy, filter.chromaWeight);
						if(dist < minDist)
						{
							layerIdx = lIdx;
							colorIdx = cIdx;
							minDist = dist;
						}
					}
				}
				return minDist;
			}
		}
	}
}
