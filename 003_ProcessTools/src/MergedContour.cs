/*
 * Tracks the closed edge chains around a merged basin while more edges are merged, together with a
 * gradient-sorted index of the chain edges whose leftMark is set. Initialize builds one chain by
 * following nextMergedBasinEdge; UpdateForMergedEdge then drops merged edges, splices in the edges
 * that now form the border, and splits a chain in two where it touches itself. Every chain edit
 * also updates gradSortedList. TestCoherence checks that the chains are closed and that the index
 * matches them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace ProcessTools
{
    public partial class ImageProcess
    {
        public class MergedContour
        {
            /// <summary>
            /// Each inner list is one closed chain in which an edge's disp1 equals the next edge's
            /// disp0, the last one wrapping to the first.
            /// </summary>
            public List<List<Edge>> ctrList;
            /// <summary>
            /// Keys are minGrad &lt;&lt; 8 plus a counter to keep them unique, so edges stay in
            /// minGrad order as long as fewer than 256 of them share one value.
            /// </summary>
            public SortedList<int, Edge> gradSortedList;
            public int minGradPxl;  // pixel position with minimum gadxy which has height greater than pit level(minifirst) & last edgel's LeftPxl
            public int minGrad
            {
                get { return ip.PxlGradAvg(minGradPxl); }
            }
            public MergedContour()
            {
                ctrList = new List<List<Edge>>();
                gradSortedList = new SortedList<int, Edge>();
                ctrList.Add(new List<Edge>());
            }
            /// <summary>
            /// Lookup is by value, so removal takes a linear search, and an edge with no key is
            /// skipped.
            /// </summary>
            private void RemoveFromGradList(Edge e)
            {
                int i = gradSortedList.IndexOfValue(e);
                if (i >= 0)
                    gradSortedList.RemoveAt(i);
            }
            /// <summary>
            /// Clears all chains but the first, then walks the merged basin border from edge until
            /// it returns to the same disp0 and dir0, adding each edge and giving a key to those
            /// with leftMark &gt; 0.
            /// </summary>
            public void Initialize(Edge edge)      // use merged basin
            {
                if (ctrList.Count > 1)
                    ctrList.RemoveRange(1, ctrList.Count - 1);  // just in case
                ctrList[0].Clear();
                gradSortedList.Clear();
                int first = edge.disp0;
                int dir = edge.dir0;
                List<Edge> ctr = ctrList[0];
                do
                {
                    ctr.Add(edge);
                    if (edge.leftMark > 0)
                    {
                        int key = edge.minGrad << 8;
                        while (gradSortedList.ContainsKey(key))
                            key++;
                        gradSortedList.Add(key, edge);
                    }
                } while ((edge = edge.nextMergedBasinEdge).disp0 != first || edge.dir0 != dir);

                // When the loop ends, edge is back at the start, so the pit is found downhill from
                // the right pixel of the start edge's first edgel.
                minGradPxl = ip.GradDownPitPxl(edge.firstEdgel.rightPxl);
            }
            /// <summary>
            /// Rewrites the chain that holds mergedEdge: merged edges are removed, the border edges
            /// that replace them are inserted at the same place, and if the walk reaches an edge
            /// already in the chain the chain is split off into a new list.
            /// </summary>
            public void UpdateForMergedEdge(Edge mergedEdge)
            {
                #region find contour
                List<Edge> ctr = null;
                int cidx = 0;
                for (; cidx < ctrList.Count; cidx++)
                {
                    ctr = ctrList[cidx];
                    if (ctr.Contains(mergedEdge))
                        break;
                }
                #endregion

                #region test if gradient low edge requires being recorded
                // A pit below the left side of the merged edge replaces minGradPxl when its
                // average gradient is lower.
                int pit = ip.GradDownPitPxl(mergedEdge.firstEdgel.leftPxl);
                if (ip.PxlGradAvg(pit) < minGrad)
                    minGradPxl = pit;
                #endregion

                #region find first not merged Edge
                int idx = 0;
                Edge edge = null;
                for (; idx < ctr.Count; idx++)
                {
                    edge = ctr[idx];
                    if (!edge.isMergedBasin)
                        break;
                }
                // A contour made only of merged edges is gone: its indexed edges leave the
                // gradient list and the contour is dropped; edges without a key are skipped.
                if (idx == ctr.Count)   // all are merged edge
                {
                    for (idx = 0; idx < ctr.Count; idx++)
                        RemoveFromGradList(ctr[idx]);
                    ctrList.RemoveAt(cidx);
                    return;
                }
                #endregion
                // last and d4 mark where this walk started, and returning there ends the update.
                int last = edge.disp0;
                int d4 = edge.dir0;
                for (; ; )
                {
                    Edge nextEdge = edge.nextMergedBasinEdge;

                    #region gether sequences of merged & non-merged edges
                    idx = ctr.IndexOf(edge) + 1; // next position
                    if (idx == ctr.Count)
                        idx = 0;
                    // Only the direction is compared: a match means the walk still follows the
                    // chain as it is, so it moves on without editing.
                    if (nextEdge.dir0 == ctr[idx].dir0)
                    {
                        if (ctr[idx].disp0 == last && ctr[idx].dir0 == d4)
                            return;
                        edge = nextEdge;
                        continue;
                    }
                    // Merged edges after the current position are removed from the chain and the
                    // index, with idx wrapping to 0 at the end.
                    while (ctr[idx].isMergedBasin)
                    {
                        RemoveFromGradList(ctr[idx]);
                        ctr.RemoveAt(idx);
                        if (idx == ctr.Count)
                            idx = 0;
                    }
                    #endregion

                    #region find portion of next edge starting from previousNodePos
                    // first is the start node of the next kept edge, where the new border must
                    // join the chain again.
                    int first = ctr[idx].disp0;
                    List<int> prevEdges = new List<int>();
                    bool segmentDone = false;
                    while (!segmentDone)
                    {
                        #region find next edge portion
                        // If the new border runs into an edge already in the chain, the chain
                        // touches itself and the loop between is cut out into a new chain.
                        if (ctr.Contains(nextEdge))
                        {
                            #region create new edge chain
                            List<Edge> newChain = new List<Edge>();
                            ctrList.Add(newChain);
                            // Removes edges backwards from just before nextEdge until one starting
                            // at first is reached, putting the non-merged ones at the front of the
                            // new chain so its order is kept.
                            int ii = ctr.IndexOf(nextEdge) - 1;
                            while (!segmentDone)
                            {
                                if (ii < 0)
                                    ii = ctr.Count - 1;
                                nextEdge = ctr[ii];
                                ctr.RemoveAt(ii);
                                if (!nextEdge.isMergedBasin)
                                    newChain.Insert(0, nextEdge);
                                else
                                    RemoveFromGradList(nextEdge);
                                if (nextEdge.disp0 == first)
                                {
                                    nextEdge = newChain[newChain.Count - 1];
                                    while (true)
                                    {
                                        nextEdge = nextEdge.nextMergedBasinEdge;
                                        newChain.Add(nextEdge);
                                        if (nextEdge.leftMark > 0)
                                        {
                                            int key = nextEdge.minGrad << 8;
                                            while (gradSortedList.ContainsKey(key))
                                                key++;
                                            gradSortedList.Add(key, nextEdge);
                                        }
                                        // The new chain is extended along the merged border until
                                        // it closes at first or comes back to an end node it
                                        // already passed.
                                        if (nextEdge.disp1 == first || prevEdges.Contains(nextEdge.disp1))// in lowest point
                                        {
                                            segmentDone = true;
                                            break;
                                        }
                                        else
                                            prevEdges.Add(nextEdge.disp1);
                                    }
                                }
                                ii--;
                            }
                            #endregion
                        }
                        #endregion
                        else    // nextEdge is on border of space
                        {
                            #region add all non-merged nextEdge experienced
                            // On the outer border the new edge goes in at idx, and idx moves
                            // forward so later edges follow it in order.
                            ctr.Insert(idx, nextEdge);
                            if (nextEdge.leftMark > 0)
                            {
                                int key = nextEdge.minGrad << 8;
                                while (gradSortedList.ContainsKey(key))
                                    key++;
                                gradSortedList.Add(key, nextEdge);
                            }
                            // Reaching first closes the gap, and the outer loop goes on from this
                            // edge.
                            if (nextEdge.disp1 == first)// in lowest point
                            {
                                edge = nextEdge;
                                break;
                            }
                            idx++;
                            nextEdge = nextEdge.nextMergedBasinEdge;
                            #endregion
                        }
                    }
                    #endregion
                }
            }
            /// <summary>
            /// Throws testEx if a chain is not closed end to end or if gradSortedList holds a
            /// different number of edges from the chain edges with leftMark &gt; 0.
            /// </summary>
            public void TestCoherence()
            {
                int count = 0;
                foreach (List<Edge> ctr in ctrList)
                {
                    Edge prevEdge = ctr[ctr.Count - 1];
                    for (int j = 0; j < ctr.Count; j++)
                    {
                        Edge currEdge = ctr[j];
                        if (currEdge.leftMark > 0)
                        {
                            if (!gradSortedList.Values.Contains(currEdge))
                                throw testEx;
                            count++;
                        }
                        if (prevEdge.disp1 != currEdge.disp0)
                            throw testEx;
                        prevEdge = currEdge;
                    }
                }
                if (gradSortedList.Count != count)
                    throw testEx;
            }
        }
    }
}
