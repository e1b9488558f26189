/*
 * Turns a closed polygon of grid nodes into cyclic sequences, either the vertices themselves or
 * points stepped along each side. StepEnum scales node coordinates by 32, works out each side's
 * octant code with Arg8Ex, and yields rounded points at fixed steps along the major axis, packed
 * into one int. Both enumerators can start at a given value and stop after a count or after one
 * full turn. HullSegment holds packed point values and turns them back into Points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace ProcessTools
{
    public partial class ImageProcess
    {
        /// <summary>
        /// vtxList holds node indexes (y * ip.width + x) in contour order and is taken without
        /// copying, so later changes to the caller's list show through.
        /// </summary>
        public class HullContour
        {
            public List<int> vtxList;
            public List<HullSegment> segmentList;
            public HullContour(List<int> vtxList)
            {
                this.vtxList = vtxList;
                segmentList = new List<HullSegment>();
            }
            public System.Collections.IEnumerable VertexEnum()
            {
                return VertexEnum(-1, -1);
            }
            public System.Collections.IEnumerable VertexEnum(int first)
            {
                return VertexEnum(first, -1);
            }
            /// <summary>
            /// With first &lt; 0 and count &lt; 0 the list is yielded once from index 0. With first
            /// given and count &lt; 0, entries are skipped until first, then yielded until first
            /// turns up again. With count given, the index wraps around, so values can repeat until
            /// count items are out.
            /// </summary>
            public System.Collections.IEnumerable VertexEnum(int first, int count)
            {
                int idx = 0;
                bool yielding = first < 0;
                int counter = 0;
                while (count < 0 || counter < count)
                {
                    if(!yielding)
                    {
                        // The entry that turns yielding on is yielded at once, and the end check
                        // below only runs from the next entry on.
                        yielding = (vtxList[idx] == first);
                    }
                    else if(count < 0)          // count == -1
                    {
                        if (vtxList[idx] == first)
                            break;
                    }
                    if(yielding)
                    {
                        yield return vtxList[idx];
                        counter++;
                    }
                    if(++idx == vtxList.Count)
                    {
                        idx = 0;
                        if (first < 0 && count < 0)
                            break;
                    }
                }
            }
            public System.Collections.IEnumerable StepEnum()        // ignores segments
            {
                return StepEnum(-1, -1);
            }
            public System.Collections.IEnumerable StepEnum(int first) // and also ignores segments
            {
                return StepEnum(first, -1);
            }
            /// <summary>
            /// Yields, for each side from vtx0 to vtx1, vtx0 itself and then pivot - 1 points in
            /// between, so a full turn gives the sum of all pivots. The first loop pass always
            /// loads the first side because available and pivot both start at 0.
            /// </summary>
            public System.Collections.IEnumerable StepEnum(int first, int count)      // and also ignores segments
            {
                int last = 0, available = 0, counter, node1 = 0, y = 0, x = 0, oct = 0, stepSize = sGradDir, idx, node, pivot = 0, half;
                bool yielding = false;
                Point side = Point.Empty, vtx1 = Point.Empty, vtx0 = Point.Empty;
                // Coordinates are the node's column and row shifted left by 5, so side lengths and
                // steps are in 1/32 of a pixel.
                for (idx = 0, node1 = vtxList[0], vtx1 = new Point((node1 % ip.width) << 5, (node1 / ip.width) << 5), counter = 0; count < 0 || counter < count; available++)
                {
                    // available counts steps done on the current side; reaching pivot moves to the
                    // next vertex, wrapping idx back to 0 after the last one.
                    if (available >= pivot)
                    {
                        node = node1;
                        vtx0 = vtx1;
                        if (++idx == vtxList.Count)
                            idx = 0;
                        node1 = vtxList[idx];
                        vtx1 = new Point((node1 % ip.width) << 5, (node1 / ip.width) << 5);
                        side = vtx1.Sub(vtx0);
                        oct = ImageProcess.Arg8Ex(side);
                        x = vtx0.X; y = vtx0.Y;
                        available = 0;
                        // pivot is the side's length along its major axis divided by stepSize,
                        // taken positive by sign flips for the negative-axis octants.
                        switch (oct)
                        {
                            case 0:
                                pivot = side.X / stepSize; break;
                            case 1:
                                pivot = side.X / stepSize; break;
                            case 2:
                                pivot = side.X / stepSize; break;
                            case 3:
                                pivot = side.Y / stepSize; break;
                            case 4:
                                pivot = side.Y / stepSize; break;
                            case 5:
                                pivot = side.Y / stepSize; break;
                            case 6:
                                pivot = side.Y / stepSize; break;
                            case 7:
                                pivot = -side.X / stepSize; break;
                            case 8:
                                pivot = -side.X / stepSize; break;
                            case 9:
                                pivot = -side.X / stepSize; break;
                            case 10:
                                pivot = -side.X / stepSize; break;
                            case 11:
                                pivot = -side.Y / stepSize; break;
                            case 12:
                                pivot = -side.Y / stepSize; break;
                            case 13:
                                pivot = -side.Y / stepSize; break;
                            case 14:
                                pivot = -side.Y / stepSize; break;
                            case 15:
                                pivot = side.X / stepSize; break;
                        }
                    }
                    else
                    {
                        // half = pivot / 2 rounds the minor-axis division to nearest: with pivot
                        // 3, side.Y 40 and available 1, (40 + 1) / 3 = 13. The sign of half
                        // follows the minor axis, since C# division truncates toward zero.
                        half = pivot >> 1;
                        switch (oct)
                        {
                            case 0:
                                x = vtx0.X + available * stepSize; y = vtx0.Y; break;
                            case 1:
                            case 2:
                                x = vtx0.X + available * stepSize; y = vtx0.Y + (available * side.Y + half) / pivot; break;
                            case 3:
                                x = vtx0.X + (available * side.X + half) / pivot; y = vtx0.Y + available * stepSize; break;
                            case 4:
                                x = vtx0.X; y = vtx0.Y + available * stepSize; break;
                            case 5:
                            case 6:
                                x = vtx0.X + (available * side.X - half) / pivot; y = vtx0.Y + available * stepSize; break;
                            case 7:
                            case 8:
                                x = vtx0.X - available * stepSize; y = vtx0.Y + (available * side.Y + half) / pivot; break;
                            case 9:
                            case 10:
                                x = vtx0.X - available * stepSize; y = vtx0.Y + (available * side.Y - half) / pivot; break;
                            case 11:
                                x = vtx0.X + (available * side.X - half) / pivot; y = vtx0.Y - available * stepSize; break;
                            case 12:
                                x = vtx0.X; y = vtx0.Y - available * stepSize; break;
                            case 13:
                            case 14:
                                x = vtx0.X + (available * side.X + half) / pivot; y = vtx0.Y - available * stepSize; break;
                            case 15:
                                x = vtx0.X + available * stepSize; y = vtx0.Y + (available * side.Y - half) / pivot; break;// end : x, y integer vertex in lim grid,
                        }
                    }
                    // Packs x in the low 16 bits and y shifted by sGradDir into one value, which
                    // is both the yielded result and the end test.
                    int res = x & 0xFFFF | y << sGradDir;
                    // Without a count, walking stops once the first yielded value comes round
                    // again.
                    if (count < 0 && res == last)
                        break;
                    // first selects the packed value at which yielding starts; with first < 0 the
                    // first point produced is used.
                    if (!yielding && (first < 0 || res == first))
                    {
                        last = res;
                        yielding = true;
                    }
                    if (yielding)
                    {
                        yield return res;
                        counter++;
                    }
                }
            }
        }
        public partial class HullSegment
        {
            /// <summary>
            /// Each field holds a packed point with x in the low 16 bits and y in the high 16 bits,
            /// which the Point(int) constructor splits apart.
            /// </summary>
            public int p0, p1, s0, s1, stepCount;
            public Point point0
            {
                get { return new Point(p0); }
            }
            public Point point1
            {
                get { return new Point(p1); }
            }
            public Point step0
            {
                get { return new Point(s0); }
            }
            public Point step1
            {
                get { return new Point(s1); }
            }
            public PointF pointf0
            {
                // Scales the packed point down by 32 and moves it by half the width on both axes,
                // to match the centred coordinates of Edgel.halfPoint.
                get { return point0.Div(32f).Sub(ip.width / 2, ip.width / 2); }
            }
        }
    }
}
