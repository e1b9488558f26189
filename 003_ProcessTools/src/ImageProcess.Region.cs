/*
 * Collects per-region data in two passes and derives colour keys and a boundary from it.
 * AddPixelPos builds a histogram of squared distances from ip.pDist, SetKernelDistance picks a
 * threshold from it, and AddPixelColor then adds up RGB only for pixels at or above that
 * threshold, so the order of calls matters. The colour averages feed packed keys and links to a
 * histogram bin, cluster and layer. The contour members follow region edges from topPxl to get
 * point lists, size and area.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;

namespace ProcessTools
{
    public partial class ImageProcess
    {
        [DebuggerDisplay("Region {id}")]
        public class Region
        {
            /// <summary>
            /// Every constructed Region is added here, and its id is its index in this list.
            /// </summary>
            public static List<Region> list = new List<Region>();
            public int id;
            public HistBin lxyBin;
            public int topPxl;
            public int regPxlCount;
            public int kernPxlCount;
            public int kernDistSqr;
            public long redSum;
            public long greenSum;
            public long blueSum;
            public long sqrSum;
            /// <summary>
            /// Maps each clamped squared distance to how many region pixels have it, kept sorted by
            /// key.
            /// </summary>
            public SortedList<int, int> distSqrHist;
            public Blob blob;

            /// <summary>
            /// Divides by kernPxlCount, so at least one kernel pixel must have been added; with
            /// none, the long division throws.
            /// </summary>
            public int redAvg
            {
                get { return (int)(redSum / kernPxlCount); }
            }
            public int greenAvg
            {
                get { return (int)(greenSum / kernPxlCount); }
            }
            public int blueAvg
            {
                get { return (int)(blueSum / kernPxlCount); }
            }
            public int rgb8Avg
            {
                get { return (redAvg << sGradDir) | (greenAvg << 8) | blueAvg; }
            }
            public int chromaX
            {
                get { return redAvg * 2 - greenAvg - blueAvg; }
            }
            public int chromaY
            {
                get { return ((greenAvg - blueAvg) * 14189) >> 13; }
            }
            public int lightness
            {
                get { return redAvg + greenAvg + blueAvg; }
            }
            /// <summary>
            /// + binds before &lt;&lt; and &lt;&lt; before |, so this packs lightness &lt;&lt;
            /// sEdgelE, (chromaX + fRidgeS) &lt;&lt; 10 and chromaY + fRidgeS; the fRidgeS offsets
            /// lift the signed chroma values before packing.
            /// </summary>
            public int lxyAvg
            {
                get { return lightness << sEdgelE | chromaX + fRidgeS << 10 | chromaY + fRidgeS; }
            }
            public int lxyKey
            {
                get { return lxyAvg & 0x3F0FC3F0; }
            }
            /// <summary>
            /// Masking each 8-bit channel with 0xFC drops its two low bits, so colours differing
            /// only there give the same key.
            /// </summary>
            public int rgbKey
            {
                get { return rgb8Avg & (0xFC << 16 | 0xFC << 8 | 0xFC); }
            }
            public int chromaKey
            {
                get { return lxyKey & ((1 << 20) - 1); }
            }
            public bool isFore
            {
                get { return lxyBin == null ? false : lxyBin.isFore; }
            }
            public bool isBack
            {
                get { return lxyBin == null ? false : lxyBin.isBack; }
            }
            public Histogram histogram
            {
                get { return lxyBin == null ? null : lxyBin.histogram; }
            }
            public Cluster cluster
            {
                get { return lxyBin == null ? null : lxyBin.cluster; }
            }
            public Layer layer
            {
                get { return cluster == null ? null: cluster.layer; }
            }
            /// <summary>
            /// Follows mergeIdx links through the histogram's clusterList from this region's
            /// cluster until it reaches clus or a cluster with mergeIdx 0 or less.
            /// </summary>
            public bool IsInCluster(Cluster clus)
            {
                Cluster clu = cluster;
                while (clu != clus && clu.mergeIdx > 0)
                    clu = clu.histogram.clusterList[clu.mergeIdx];
                return clu == clus;
            }

            #region Contour
            /// <summary>
            /// Starts at topPxl with direction 0 and follows nextRegEdgel, stopping the first time
            /// a step starts at topPxl again.
            /// </summary>
            public List<PointF> GetPointList()
            {
                var pointList = new List<PointF>();
                var ctr = topRegEdgel;
                do
                {
                    pointList.Add(ctr.nodePoint);
                    ctr = ctr.nextRegEdgel;
                } while (ctr.disp0 != topPxl);
                return pointList;
            }
            public Edgel topRegEdgel
            {
                get { return new Edgel(topPxl, 0); }
            }
            public Edge firstRegEdge
            {
                get { return new Edge(topRegEdgel); }
            }
            public Edgel topEdgel
            {
                get { return new Edgel(topPxl, 0); }
            }
            /// <summary>
            /// After collecting the contour, two passes replace each point with the mean of itself
            /// and the point before it, cyclically. Each mean uses the previous point's value
            /// before it was updated: (0,0), (2,0), (2,2) become (1,1), (1,0), (2,1) after one
            /// pass.
            /// </summary>
            public List<PointF> GetSmoothedPointList()
            {
                List<PointF> pointList = new List<PointF>();
                Edgel ctr = topRegEdgel;
                do
                {
                    pointList.Add(ctr.nodePoint);
                    ctr = ctr.nextRegEdgel;
                } while (ctr.disp0 != topPxl);
                for(int i = 0; i < 2; i++)
                {
                    PointF lastPoint = pointList[pointList.Count - 1];
                    for (int j = 0; j < pointList.Count; j++)
                    {
                        PointF currPoint = pointList[j];
                        pointList[j] = new PointF((lastPoint.X + currPoint.X) / 2, (lastPoint.Y + currPoint.Y) / 2);
                        lastPoint = currPoint;
                    }
                }
                return pointList;
            }
            /// <summary>
            /// Returns null once the walk is back at the start step, so for loops starting at
            /// firstRegEdge end after one turn.
            /// </summary>
            public Edge NextRegEdge(Edge edge)
            {
                Edge next = edge.nextRegEdge;
                if (next.disp0 == firstRegEdge.disp0 && next.dir0 == firstRegEdge.dir0)
                    return null;
                return next;
            }
            /// <summary>
            /// Edgels with direction 0 subtract their row and those with direction 2 add it, so
            /// area is a signed sum over horizontal steps whose sign follows the walking direction.
            /// The bounds start at fHull and int.MaxValue, and width and height are max minus min,
            /// without + 1.
            /// </summary>
            public void GetContourProfile(out int width, out int height, out int area)
            {
                int minY = int.MaxValue;
                int maxY = fHull;
                int maxX = fHull;
                int minX = int.MaxValue;
                int imgWidth = ip.width;
                area = 0;
                for (Edge edge = firstRegEdge; edge != null; edge = NextRegEdge(edge))
                {
                    for (Edgel edgel = edge.firstEdgel; edgel != null; edgel = edge.NextEdgel(edgel))
                    {
                        int x = edgel.disp0 % imgWidth;
                        int y = edgel.disp0 / imgWidth;
                        if (x > maxX)
                            maxX = x;
                        else if (x < minX)
                            minX = x;
                        if (y > maxY)
                            maxY = y;
                        else if (y < minY)
                            minY = y;
                        if (edgel.dir0 == 0)
                            area -= y;
                        else if (edgel.dir0 == 2)
                            area += y;
                    }
                }
                width = maxX - minX;
                height = maxY - minY;
            }
            #endregion

            #region Contruction
            /// <summary>
            /// Registering in the static list makes ids unique only while the list is not cleared.
            /// </summary>
            public Region()
            {
                id = Region.list.Count;
                Region.list.Add(this);
                distSqrHist = new SortedList<int, int>();
            }
            public void Init()
            {
                this.kernPxlCount = 0;
                this.redSum = this.greenSum = this.blueSum = 0;
                this.sqrSum = 0;
            }
            /// <summary>
            /// The first pixel added becomes topPxl, so pixels must come in an order where the
            /// first suits the contour walk; a pixel index of 0 never gets stored. pDist packs a
            /// signed x in its low 16 bits and y above sGradDir.
            /// </summary>
            public unsafe void AddPixelPos(int pxl, int maxKernDistSqr)
            {
                if (topPxl == 0)
                    topPxl = pxl;
                int dist = ip.pDist[pxl];
                int distX = (short)dist;
                int distY = dist >> sGradDir;
                int distSqr = distX * distX + distY * distY;
                // Squared distances above maxKernDistSqr all fall into one bin at that value.
                if (distSqr>maxKernDistSqr)
                    distSqr = maxKernDistSqr;
                if (!distSqrHist.ContainsKey(distSqr))
                    distSqrHist.Add(distSqr, 1);
                else
                    distSqrHist[distSqr]++;
                regPxlCount++;
            }
            /// <summary>
            /// Walks the histogram from the largest distance down, adding counts, and stops once
            /// minKernPxlCount pixels are counted or, after any count, at a key below 4; the key
            /// where it stops becomes kernDistSqr. With 200 pixels at 10 %, the minimum is 21; keys
            /// 16:20, 9:30, 4:100 give 20, then 50, and the loop stops at key 4. Index 0 is never
            /// added but can still be picked.
            /// </summary>
            public void SetKernelDistance(int minKernPcent)
            {
                int minKernPxlCount = 1 + regPxlCount * minKernPcent / 100;
                int count = 0;
                int i;
                for (i = distSqrHist.Count -1; i > 0; i--)
                {
                    if (count > 0 && distSqrHist.Keys[i] < 4 || count >= minKernPxlCount)
                        break;
                    count += distSqrHist.Values[i];
                }
                kernDistSqr = distSqrHist.Keys[i];
            }
            /// <summary>
            /// Call Init first and SetKernelDistance before this; only pixels at or above
            /// kernDistSqr add to the colour sums.
            /// </summary>
            public unsafe void AddPixelColor(int pxl)
            {
                if (IsKernel(pxl))
                {
                    kernPxlCount++;
                    int r, g, b;
                    ImageProcess.Rgb10ToRGB8(ip.pClr10[pxl], out r, out g,out b);
                    redSum += r;
                    greenSum += g;
                    blueSum += b;
                    sqrSum += r * r + g * g + b * b;
                }
            }
            public unsafe bool IsKernel(int pxl)
            {
                int dist = ip.pDist[pxl];
                int distX = (short)dist;
                int distY = dist >> sGradDir;
                return (distX * distX + distY * distY) >= kernDistSqr;
            }
            #endregion

            #region Debug
            /// <summary>
            /// Steps back from topPxl by its stored distance vector and returns the colour found
            /// there.
            /// </summary>
            public unsafe int localBack
            {
                get
                {
                    int dist = ip.pDist[topPxl];
                    int distX = (short)dist;
                    int distY = dist >> sGradDir;
                    int nodeBack = topPxl - distX - distY * ip.width;
                    return ip.pClr10[nodeBack];
                }
            }
            #endregion
        }
    }
}
