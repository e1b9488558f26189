/*
 * Represents an image region of interest as a run-length list over a row-major pixel map, which
 * can be backed by a GDI+ outline. Shapes come in through constructors or From... methods as run
 * lists, outlines, point lists, rectangles, circles, colored bitmaps or polygons. Outlines become
 * run lists, start/end index lists and node lists only when first asked for: they are filled in
 * red on a scratch bitmap whose origin is moved to the map center, and the bitmap is then scanned
 * back. The mapSize field turns linear indices into rows and columns for the instance's
 * conversions, so it has to be set before any of them runs. Union, intersection and difference
 * merge two run lists with the same four-state walk, and static helpers render run lists back to
 * bitmaps or paths.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace ProcessTools
{
    /// <summary>
    /// A run list holds pairs of integers. The first of each pair is the number of pixels skipped
    /// since the end of the previous run (for the first pair, since index 0), and the second is the
    /// run length; pixel index = row * mapSize.Width + column. For example, on a 10-pixel-wide map,
    /// [33, 4, 6, 4] covers indices 33 to 36 and then 37 + 6 = 43 to 46, which is columns 3 to 6 of
    /// rows 3 and 4.
    /// </summary>
    public class ImageROI
    {
        /// <summary>
        /// Label only; the data-row constructor sets it and Clone does not copy it, so a clone is
        /// named "noname".
        /// </summary>
        public String               Name = "noname";
        //
        private int[]               runList=null;
        /// <summary>
        /// Start and end indices of each run in row scan order, stored as absolute pixel indices
        /// rather than gaps and lengths. It is filled from the outline when first read, or directly
        /// by FromSizeAndMargin.
        /// </summary>
        private int[]               pxlRunX=null;
        /// <summary>
        /// Start and end index pairs over pixel corners (nodes), built by NodeRunXFromColor from
        /// rows 1 to Height-2 of the filled outline.
        /// </summary>
        private int[]               nodeRunX=null;
        /// <summary>
        /// Same kind of start/end pairs as pxlRunX, but gathered column by column from top to
        /// bottom. The stored values are still row-major indices.
        /// </summary>
        private int[]               pxlRunY=null;
        /// <summary>
        /// Outline in map-centered coordinates (origin at the map center, x to the right, y down as
        /// GDI+ draws). It is null when the region was built from a run list, a color or a
        /// rectangle or circle directly. The lazily computed lists can only be produced while this
        /// is set.
        /// </summary>
        private GraphicsPath        regionPath=null;
        /// <summary>
        /// Map dimensions. Width is the row stride for every index calculation, and the scratch
        /// bitmaps are created at this size, so it must be set before the lazy getters or Contains
        /// run.
        /// </summary>
        public Size                 mapSize;
        //
        DataRow                     imageFrameRow;
        DataRow                     regionTypeRow;
        //------

        public ImageROI(String name, DataRow frameRow, DataRow regTypeRow)
        { 
            // Only the name and the two data rows are stored. mapSize stays 0 by 0 and there is no
            // run list or outline until FromRunList, FromGraphicsPath or FromCircleCenterDiameter
            // gives the instance a shape.
            Name = name;
            //
            imageFrameRow = frameRow;
            regionTypeRow = regTypeRow;
        }

        /// <summary>
        /// Computed from regionPath on the first read and cached. Later reads return the cached
        /// array even after FromGraphicsPath has replaced the outline, because nothing in this
        /// class clears the field. It returns null when there is neither a cached array nor an
        /// outline.
        /// </summary>
        public int[] PxlRunX
        {
            get
            {
                if (pxlRunX == null)
                {
                    if (regionPath != null)
                    {
                        pxlRunX = PxlRunXFromPath(this.mapSize, regionPath);
                    }
                }
                return pxlRunX;
            }
        }
        /// <summary>
        /// Column-ordered counterpart of PxlRunX, computed and cached the same way and also null
        /// without an outline.
        /// </summary>
        public int[] PxlRunY
        {
            get
            {
                if (pxlRunY == null)
                {
                    if (regionPath != null)
                    {
                        pxlRunY = PxlRunYFromPath(this.mapSize, regionPath);
                    }
                }
                return pxlRunY;
            }
        }

        /// <summary>
        /// Node list computed from the outline on the first read and cached afterwards; it is null
        /// when there is no outline and nothing cached.
        /// </summary>
        public int[] NodeRunX
        {
            get
            {
                if (nodeRunX == null)
                {
                    if (regionPath != null)
                    {
                        nodeRunX = NodeRunXFromPath(this.mapSize, regionPath);
                    }
                }
                return nodeRunX;
            }
        }

        /// <summary>
        /// First start index of the row-ordered list. Reading it triggers the lazy computation;
        /// with no outline and no preset list, the indexer runs on null and throws.
        /// </summary>
        public int FirstPxlDisp
        {
            get
            {
                return this.PxlRunX[0];
            }
        }

        /// <summary>
        /// Last value of the row-ordered list. The PxlRunX getter runs first and fills the field,
        /// so reading pxlRunX.Length afterwards on the same line uses the cached array.
        /// </summary>
        public int LastPxlDisp
        {
            get
            {
                return this.PxlRunX[this.pxlRunX.Length-1];
            }
        }
 
        /// <summary>
        /// Returns the cached run list. When none is stored and an outline exists, it fills the
        /// outline on a scratch bitmap through RunListFromPath and caches the result. It is null
        /// when neither a list nor an outline is present.
        /// </summary>
        public int[] RunList
        {
            get
            {
                if (runList == null)
                {
                    if (regionPath != null)
                    {
                        runList = ImageROI.RunListFromPath(this.mapSize, regionPath);
                    }
                }
                return runList;
            }
        }

        /// <summary>
        /// Sums the length entries (the odd indices) of the run list and ignores the gaps. For [33,
        /// 4, 6, 4] the count is 4 + 4 = 8. Reading RunList first lets a region that has only an
        /// outline compute its list; a region with neither gives 0.
        /// </summary>
        public int PixelCount
        {
            get
            {
                int             L = 0;
                if (RunList == null)
                {
                    return 0;
                }
                for (int Idx = 1; Idx < runList.Length; Idx += 2)
                {
                    L += runList[Idx];
                }
                return L;
            }
        }

        /// <summary>
        /// Returns the internal GraphicsPath object itself. AddPath calls made through it, as the
        /// Or/And methods make them, change this region's outline.
        /// </summary>
        public GraphicsPath RegionPath
        {
            get
            {
                return this.regionPath;
            }
        }

        /// <summary>
        /// Leaves every field at its default. Clone and FromSizeAndMargin use it and then set the
        /// fields they need directly.
        /// </summary>
        public ImageROI()
        {
        }

        //=====
        public ImageROI Clone()
        {
            // Copies mapSize, the run list and the outline into a new instance. Name, the cached
            // start/end and node lists and the data rows are not carried over, so the clone
            // recomputes those lists from its outline when they are read.
            ImageROI                ret_roi=new ImageROI();
            ret_roi.mapSize = this.mapSize;
            if (this.runList != null)
            {
                ret_roi.runList = (int[]) this.runList.Clone();
            }
            if (this.regionPath != null)
            {
                ret_roi.regionPath = (GraphicsPath)this.regionPath.Clone();
            }
            return ret_roi;
        }

        //-------------
        //
        //  Constructors
        //
        //-------------
        public ImageROI(Size mapSize): this(mapSize, -mapSize.Width/2, -mapSize.Height/2, mapSize.Width/2, mapSize.Height/2)
        {
        }

        /// <summary>
        /// Stores the caller's array reference as the run list, so later changes the caller makes
        /// to that array show up in this region.
        /// </summary>
        public ImageROI(Size mapSize, int[] list)
        {
            this.mapSize = mapSize;
            this.runList = list;
        }

        /// <summary>
        /// Sets the map size and the run list reference. The outline and any cached start/end or
        /// node lists stay as they were.
        /// </summary>
        public void FromRunList(Size mapSize, int[] list)
        {
            this.mapSize = mapSize;
            this.runList = list;
        }

        /// <summary>
        /// Builds a separate GraphicsPath from the source's points and point types, so later edits
        /// to the caller's path object do not change this region. The run list stays null and is
        /// produced when RunList is first read.
        /// </summary>
        public ImageROI(Size mapSize, GraphicsPath path)
        {
            this.mapSize = mapSize;
            this.regionPath = new GraphicsPath(path.PathPoints, path.PathTypes);
        }

        /// <summary>
        /// Replaces the outline with a copy of the given path. A run list or start/end list cached
        /// earlier is kept, so those values still describe the previous shape.
        /// </summary>
        public void FromGraphicsPath(Size mapSize, GraphicsPath path)
        {
            this.mapSize = mapSize;
            this.regionPath = new GraphicsPath(path.PathPoints, path.PathTypes);
        }

        /// <summary>
        /// Turns a vertex list into one closed polygon outline in map-centered coordinates. At
        /// least one point is needed, because the first type entry is always written.
        /// </summary>
        public ImageROI(Size mapSize, PointF[] cPointList)
        {
            this.mapSize = mapSize;
            //
            PointF[]                theCPointArray = new PointF[cPointList.Length];
            // The points are copied into a new array before the path is built.
            Array.Copy(cPointList, theCPointArray, theCPointArray.Length);
            //
            Byte[]                  theCPointType = new Byte[cPointList.Length];
            // GDI+ point types: 0 starts the figure, 1 draws a line to the point, and 0x80 on the
            // last point closes the figure back to its start. For three points the types are 0, 1,
            // 0x81.
            theCPointType[0] = 0x00;
            for (int Index = 1; Index < theCPointType.Length; Index++)
            {
                theCPointType[Index] = 0x01;
            }
            theCPointType[theCPointType.Length - 1] |= 0x80;
            //
            this.regionPath = new GraphicsPath(theCPointArray, theCPointType);
        }
  
        /// <summary>
        /// Builds the run list straight from the bitmap pixels that exactly match the color. No
        /// outline is kept, so the lazy start/end and node lists stay null.
        /// </summary>
        public ImageROI(Size mapSize, Bitmap bmp, Color color)
        {
            this.mapSize = mapSize;
            this.runList = ImageROI.RunListFromColor(mapSize, bmp, color);
        }

        /// <summary>
        /// Rectangle in map-centered coordinates with y pointing up. Any two opposite corners are
        /// accepted, because they are put in order first. The rectangle is clipped to the map, and
        /// each covered row gets one run of the same length.
        /// </summary>
        public ImageROI(Size mapSize, double cX0, double cY0, double cX1, double cY1)
        {
            double              curY, minY, curX, minX;
            int                 dspY, endDspY, curDspX, curLen;
            int                 ListSize; 
            //
            this.mapSize = mapSize;
            //
            curY = Math.Max(cY0, cY1);  //   top
            minY = Math.Min(cY0, cY1);  //   bottom
            curX = Math.Max(cX0, cX1);  //   right
            minX = Math.Min(cX0, cX1);  //   left
            //
            dspY = Math.Max(0, (int) (mapSize.Height / 2.0 - curY + 0.5));
            endDspY = Math.Min(mapSize.Height, (int) (mapSize.Height / 2.0 - minY + 0.5));
            //
            curDspX = Math.Max(0, (int) (mapSize.Width / 2.0 + minX + 0.5));
            // Columns use Width/2 + x with the same rounding and clipping. Continuing the example,
            // curDspX = (int)(5 - 2 + 0.5) = 3 and curLen = min(10, (int)(5 + 2 + 0.5)) - 3 = 4.
            curLen = (Math.Min(mapSize.Width, (int) (mapSize.Width / 2.0 + curX + 0.5)) - curDspX);
            // If the rectangle falls completely above or below the map, the product is zero or
            // negative, and the list is left empty.
            ListSize = Math.Max(0, (endDspY-dspY)*2);
            this.runList = new int[ListSize];
            for (int   index=0; index<ListSize; index++)
            {
                // Every gap after the first runs from the end of one row's run to the start of the
                // next row's run, which is Width - curLen. The index is advanced inside the body,
                // so each pass fills one gap/length pair; in the example the list becomes [6, 4,
                // 6, 4].
                this.runList[index] = mapSize.Width - curLen;
                this.runList[++index] = curLen;
            }
            // The first gap is replaced by the absolute start of the first run, 3 * 10 + 3 = 33,
            // which gives [33, 4, 6, 4].
            if (ListSize > 0) this.runList[0] = dspY*mapSize.Width+curDspX;
       }

        /// <summary>
        /// Circle given by center and diameter in map-centered coordinates with y up, turned
        /// directly into a run list row by row; no outline is kept. The list has one pair per
        /// covered row. If no row is covered, the run list stays null.
        /// </summary>
        public ImageROI(Size mapSize, double xCent, double yCent, double diam)
        {
            this.mapSize = mapSize;
            double              radius, radiusSq;
            double              deltaX, deltaY;
            double              offXSq;
            //
            radius = diam/2.0f;
            radiusSq = (radius*radius);
            // When the center lies left of the first column's center or right of the last column's
            // center, the vertical span is cut to the half-chord where the circle crosses that
            // outer column center. This skips rows the circle covers only outside the map. When
            // the center is inside that span, deltaX is simply the radius.
            if (-mapSize.Width / 2+0.5 > xCent)
            {
                offXSq = -mapSize.Width / 2+0.5 - xCent;
                deltaX = Math.Sqrt(radiusSq-offXSq*offXSq);
            }
            else if (mapSize.Width / 2-0.5 < xCent)
            {
                offXSq = mapSize.Width / 2-0.5 - xCent;
                deltaX = Math.Sqrt(radiusSq-offXSq*offXSq);
            }
            else
            {
                deltaX = radius;
            }
            //
            double              curY = yCent + deltaX;
            // Top and bottom y of the covered span. They are turned into rows below with the same
            // Height/2 - y rounding as in the rectangle constructor.
            double              lastY = yCent - deltaX;
            //
            int                 dspY, endDspY, regListSize;
            //
            dspY = Math.Max(0, (int) (mapSize.Height / 2.0 - curY + 0.5));
            endDspY = Math.Min(mapSize.Height, (int) (mapSize.Height / 2.0 - lastY + 0.5));
            //
            if (dspY < endDspY)
            {
                // One gap/length pair per row. The first gap slot is seeded with the row offset
                // dspY * Width, and the run's start column is added to it later.
                regListSize = 2*(endDspY-dspY);
                this.runList = new int[regListSize];
                this.runList[0] = dspY*mapSize.Width;
                //
                int                 dspX, endDspX;
                double               dspOffX, dspOffY;
                // dspOffX is the center's column plus 0.5 for rounding, and dspOffY is the
                // center's row measured to pixel centers. So dspOffY - Y is the vertical distance
                // from the center to the center of row Y; its sign does not matter because it is
                // squared.
                dspOffX =  mapSize.Width / 2.0 + xCent + 0.5;
                dspOffY = mapSize.Height / 2.0 - yCent - 0.5;
                int                 Y=dspY;
                int   j=0;

                for (; Y<endDspY; Y++)
                {
                    deltaY = dspOffY - Y;
                    // Half-chord at this row. Worked example on a 10 by 10 map, center (0, 0),
                    // diameter 4: rows 3 to 6 are covered. For row 3, deltaY = 4.5 - 3 = 1.5 and
                    // deltaX = sqrt(4 - 2.25) ≈ 1.32, so dspX = (int)(5.5 - 1.32) = 4 and endDspX
                    // = (int)(5.5 + 1.32) = 6, a run over columns 4 and 5.
                    deltaX = Math.Sqrt(radiusSq - deltaY * deltaY);
                    dspX = Math.Max(0, (int)(dspOffX - deltaX));
                    endDspX = Math.Min(mapSize.Width, (int)(dspOffX + deltaX));
                    // The gap slot already holds either the seed dspY * Width or Width - previous
                    // endDspX, and adding dspX completes it. In the example the first gap becomes
                    // 30 + 4 = 34, and row 4's gap becomes (10 - 6) + 3 = 7, which lands on index
                    // 43, column 3.
                    runList[j++] += dspX;
                    runList[j++] = endDspX-dspX;
                    if (j<regListSize)
                    {
                        // Pre-fills the next row's gap with the rest of this row. The last row has
                        // no following slot, so the check keeps the write inside the array.
                        runList[j] = mapSize.Width-endDspX;
                    }
                }
            }
        }

        /// <summary>
        /// Same rasterisation as the center/diameter constructor, applied to an existing instance.
        /// It always sets mapSize, but it replaces the run list only when at least one row is
        /// covered; with no covered row the old run list stays. The outline and the cached
        /// start/end lists are not touched.
        /// </summary>
        public void FromCircleCenterDiameter(Size mapSize, double xCent, double yCent, double diam)
        {
            this.mapSize = mapSize;
            double              radius, radiusSq;
            double              deltaX, deltaY;
            double              offXSq;
            //
            radius = diam/2.0f;
            radiusSq = (radius*radius);
            if (-mapSize.Width / 2+0.5 > xCent)
            {
                offXSq = -mapSize.Width / 2+0.5 - xCent;
                deltaX = Math.Sqrt(radiusSq-offXSq*offXSq);
            }
            else if (mapSize.Width / 2-0.5 < xCent)
            {
                offXSq = mapSize.Width / 2-0.5 - xCent;
                deltaX = Math.Sqrt(radiusSq-offXSq*offXSq);
            }
            else
            {
                deltaX = radius;
            }
            //
            double              curY = yCent + deltaX;
            double              minY = yCent - deltaX;
            //
            int                 dspY, endDspY, regListSize;
            //
            dspY = Math.Max(0, (int) (mapSize.Height / 2.0 - curY + 0.5));
            endDspY = Math.Min(mapSize.Height, (int) (mapSize.Height / 2.0 - minY + 0.5));
            //
            if (dspY < endDspY)
            {
                regListSize = 2*(endDspY-dspY);
                this.runList = new int[regListSize];
                this.runList[0] = dspY*mapSize.Width;
                //
                int                 dspX, endDspX;
                double               dspOffX, dspOffY;
                dspOffX =  mapSize.Width / 2.0 + xCent + 0.5;
                dspOffY = mapSize.Height / 2.0 - yCent - 0.5;
                int                 Y=dspY;
                int   j=0;

                for (; Y<endDspY; Y++)
                {
                    deltaY = dspOffY - Y;
                    deltaX = Math.Sqrt(radiusSq - deltaY * deltaY);
                    dspX = Math.Max(0, (int)(dspOffX - deltaX));
                    endDspX = Math.Min(mapSize.Width, (int)(dspOffX + deltaX));
                    this.runList[j++] += dspX;
                    runList[j++] = endDspX-dspX;
                    if (j<regListSize)
                    {
                        runList[j] = mapSize.Width-endDspX;
                    }
                }
            }
        }

        /// <summary>
        /// Fills a polygon given as parallel vertex arrays in plain map pixel coordinates (row = y
        /// growing downward, column = x, no centering). It walks a left edge and a right edge down
        /// from the vertex sortY starts at. The left edge moves to increasing vertex indices and
        /// the right edge to decreasing ones, both wrapping around, so the vertex order decides
        /// which chain is treated as left. Runs are collected row by row as gap/length pairs in an
        /// ArrayList.
        /// </summary>
        public ImageROI(int[] pointX, int[] pointY, Size mapSize)
        {
            this.mapSize = mapSize;
            //    
            int               regimeWid = mapSize.Width;
            // Indexing.SortedUpIndex is called with the Y coordinates. The loop reads the result
            // as a sequence of vertex indices and takes one entry each time it moves on to the
            // next vertex row.
            int[]               sortY = Indexing.SortedUpIndex(pointY);
            //
            //  Form a list for building the Run Length Encoding
            //
            ArrayList           frameList = new ArrayList();
            //
            //      Running conditions
            //
            int                 vertex = pointY[sortY[0]];
            // Running state: vertex is the current row, xLeft and xRight are the current edge
            // positions, leftIdx and rightIdx are the vertices each edge is heading for, and the
            // slopes are the x step per half row.
            double            xLeft = pointX[sortY[0]];
            double            xRight = xLeft;
            int                 leftIdx = sortY[0];
            int                 rightIdx = sortY[0];
            double            slopeLeft = 0.0f;
            double            slopeRight = 0.0f;
            //
            //  Initialize
            //
            int                 frmPix = 0;
            // rightFill is the index just past the previous run, so each new gap is measured from
            // it; starting at 0 makes the first gap absolute.
            int                 rightFill = 0;
            int                 left = 0;
            int                 fillWidth = 0;
            bool                appendIt = false;
            int                 iIdx = 0;
            //
            //  March down by rows
            //
            while (iIdx < sortY.Length - 1)
            {
                //
                //  Walk down the left edge
                //
                if (sortY[iIdx] == leftIdx)
                {
                    // When the current sorted vertex is the one the left edge was heading for, the
                    // edge moves on to the next vertex index (wrapping to 0). Its slope is then
                    // recomputed from the current xLeft.
                    leftIdx += 1;
                    if (leftIdx >= pointX.Length) leftIdx = 0;
                    // The slope is halved because x is advanced twice per row, once before and
                    // once after the row's run is recorded. For an edge from x = 10 to x = 14 over
                    // 4 rows, slopeLeft = 4 / 8 = 0.5 per half step, which is 1 pixel per row.
                    slopeLeft = (pointX[leftIdx] - xLeft) / (2 * (pointY[leftIdx] - vertex));
                }
                //
                //  Walk down the right edge
                //
                if (sortY[iIdx] == rightIdx)
                {
                    // The right edge walks the vertex indices backwards, wrapping from 0 to the
                    // last vertex.
                    rightIdx -= 1;
                    if (rightIdx < 0) rightIdx = pointX.Length - 1;
                    slopeRight = (pointX[rightIdx] - xRight) / (2 * (pointY[rightIdx] - vertex));
                }
                //
                //  Determine how further we need to walk down
                //
                int                 nextVertex;
                // Rows from the current vertex up to, but not including, the next sorted vertex's
                // row are filled with the current slopes. That next row is handled by the
                // following pass or by the closing step after the loop.
                nextVertex = pointY[sortY[++iIdx]];
                appendIt = false;
                for (; vertex < nextVertex; vertex++)
                {
                    // On the first row of each segment xLeft is not advanced before the run is
                    // taken, because appendIt is cleared at every new segment. xRight is advanced
                    // on every half step.
                    if (appendIt)
                    {
                        xLeft += slopeLeft;
                    }
                    xRight += slopeRight;
                    // Both edges are rounded by adding 0.499 before truncation, and the run
                    // includes both end columns, hence the + 1. With xLeft = 10.2 and xRight =
                    // 14.6: left = 10 and fillWidth = 15 - 10 + 1 = 6.
                    left = (int)(xLeft + 0.499);
                    fillWidth = (((int)(xRight + 0.499)) - left) + 1;
                    frmPix = vertex * regimeWid + left;
                    //
                    frameList.Add(frmPix - rightFill);
                    frameList.Add(fillWidth);
                    //
                    rightFill = frmPix + fillWidth;
                    if (appendIt)
                    {
                        xLeft += slopeLeft;
                    }
                    xRight += slopeRight;
                    appendIt = true;
                }
            }
            // The final vertex row is written after the loop with plain truncation instead of the
            // + 0.499 rounding, so the list ends with that bottom row's run.
            if (appendIt)
            {
                xLeft += slopeLeft;
            }
            left = (int)xLeft;
            fillWidth = ((int)xRight) - left + 1;
            frmPix = vertex * regimeWid + left;
            //
            frameList.Add(frmPix - rightFill);
            frameList.Add(fillWidth);
            //
            this.runList = (int[])frameList.ToArray(typeof(int));
        }

        //---------
        //
        //  Logical OR and AND
        //
        //---------
        public void OrRegionToRegion(ImageROI orRegion)
        {
            // The other outline is appended first. A region that has an outline but no cached run
            // list therefore builds its list from the combined outline when RunList is read on the
            // next step. This region must have an outline, since AddPath is called on it.
            RegionPath.AddPath(orRegion.RegionPath, false);
            //
            int             lstCnt = RunList.Length;
            // The other region's list is read, and computed if needed, through its RunList
            // property.
            int[]         lst2 = orRegion.RunList;
            // If the other list has no complete pair, this list stays unchanged; only the outline
            // has grown.
            if (lst2.Length < 2) return;
            if (runList.Length < 2)
            {
                // An empty own list takes the other region's array itself, so both regions then
                // share one array object.
                runList = lst2;
                return;
            }
            //
            int             lst2Cnt = lst2.Length;
            // Each boundary of either list produces at most one output entry, so the sum of both
            // lengths bounds the result.
            int[]           tmpR = new int[lstCnt + lst2Cnt];
            //
            int             l1Idx = 0, l2Idx = 0, rIdx = 0;
            int             nextL1 = runList[0];
            int             nextL2 = lst2[0];
            int             pntr = 0;
            // mode records which inputs are inside a run at the current position: 0 neither, 1
            // only this list, 2 only the other, 3 both. nextL1 and nextL2 hold the absolute index
            // of each list's next boundary (a run start or one past a run end), and pntr holds the
            // last boundary written. Every stored value is a distance from pntr, so the output
            // alternates gap and length. An exhausted list reports Int32.MaxValue, so the other
            // list's boundaries always come first.
            int             mode = 0;
            //
            while (l1Idx < lstCnt || l2Idx < lst2Cnt)
            {
                switch (mode)
                {
                    // From outside both lists, whichever list enters a run first starts a union
                    // run, so its start is written as a gap. Worked example: this list [2, 3]
                    // (pixels 2 to 4) and the other [4, 3] (pixels 4 to 6). Since 2 < 4, gap 2 is
                    // written and the walk moves to mode 1 with nextL1 = 5.
                    case 0:
                        //
                        //      Different second in list 1- case
                        //
                        if (nextL1 < nextL2)
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL1 - pntr;
                            pntr = nextL1;
                            rIdx++;
                            //
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            mode = 1;
                        }
                        //
                        //      Different second in list 2- case
                        //
                        else if (nextL1 > nextL2)
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL2 - pntr;
                            pntr = nextL2;
                            rIdx++;
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 2;
                        }
                        //
                        //      Different last in list 1- and 2-case
                        //      This is handled as though a
                        //          different second in list 1-
                        //          followed by a
                        //          different second in list 2-
                        //          but both cases are merged.
                        //
                        else
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL1 - pntr;
                            pntr = nextL1;
                            rIdx++;
                            //
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 3;
                        }
                        //
                        break;
                    //
                    //      List 1 was terminated first
                    //
                    case 1:
                        //
                        //      Different first in list 1- case
                        //
                        if (nextL1 < nextL2)
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL1 - pntr;
                            // Only this list is inside, and its run ends before the other's next
                            // boundary, so the union run ends and its length is written.
                            pntr = nextL1;
                            rIdx++;
                            //
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            mode = 0;
                        }
                        //
                        //      Different first in list 2- case
                        //
                        else if (nextL1 > nextL2)
                        {
                            //
                            //      The entire rest of list 2 must be copied
                            //          except where it overlaps with
                            //          list 1.  Therefore, skip the next
                            //          counter to avoid storing the overlap.
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                // The other list starts a run while this one is still inside. In
                                // the example nextL1 = 5 > nextL2 = 4, so the mode becomes 3 with
                                // nothing written and nextL2 moves to 7.
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 3;
                        }
                        //
                        //      Same second in list 1 & 2-case
                        //
                        else
                        {
                            // This list's run ends exactly where the other's starts, so the union
                            // stays inside without writing anything, and only the other list is
                            // now inside.
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 2;
                        }
                        //
                        break;
                    //
                    //      List 2 was terminated first
                    //
                    case 2:
                        //
                        //      Different first in list 1- case
                        //
                        if (nextL1 < nextL2)
                        {
                            //
                            //      The entire rest of list 1 must be copied
                            //          except where it overlaps with
                            //          list 2.  Therefore, skip the next
                            //          counter to avoid storing the overlap.
                            //
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                // Mirror of mode 1: this list starts a run while the other is
                                // inside, so nothing is written and both are now inside.
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            mode = 3;
                        }
                        //
                        //      Different first in list 2- case
                        //
                        else if (nextL1 > nextL2)
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL2 - pntr;
                            // The other list's run ends first, which closes the union run, so its
                            // length is written.
                            pntr = nextL2;
                            rIdx++;
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 0;
                        }
                        //
                        //      Same second in list 1 & 2-case
                        //
                        else
                        {
                            // The other's run ends exactly where this list's run starts; the union
                            // continues with only this list inside.
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 1;
                        }
                        //
                        break;
                    //
                    //      Both lists are terminated
                    //
                    case 3:
                        //
                        //      Different second in list 1- case
                        //
                        if (nextL1 < nextL2)
                        {
                            // Inside both, one run ending leaves the other still inside, so
                            // nothing is written. In the example nextL1 = 5 < 7 exhausts this list
                            // and moves to mode 2. There, 7 < Int32.MaxValue writes the length 7 -
                            // 2 = 5, giving [2, 5], pixels 2 to 6.
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            mode = 2;
                        }
                        //
                        //      Different second in list 2- case
                        //
                        else if (nextL1 > nextL2)
                        {
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 1;
                        }
                        //
                        //      Different last in list 1- and 2-case
                        //      This is handled as though a
                        //          different second in list 1-
                        //          followed by a
                        //          different second in list 2-
                        //          and the common part is added.
                        //
                        else
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL1 - pntr;
                            // Both runs end together, so the union run ends and its length is
                            // written.
                            pntr = nextL1;
                            rIdx++;
                            //
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 0;
                        }
                        //
                        break;
                }
            }
            //
            lstCnt = rIdx;
            // The result is cut to the entries actually written and replaces the run list.
            // Start/end lists cached earlier are left as they were.
            runList = new int[rIdx];
            Array.Copy(tmpR, runList, rIdx);
        }

        public void AndRegionToRegion(ImageROI orRegion)
        {
            // As in the union, the other outline is added before the run lists are read, and
            // AddPath requires this region to have an outline.
            RegionPath.AddPath(orRegion.RegionPath, false);
            //
            int             lstCnt = RunList.Length;
            int[]         lst2 = orRegion.RunList;
            // An empty list on either side gives an empty intersection.
            if (lst2.Length == 0 || lstCnt == 0)
            {
                runList = new int[0];
                return;
            }
            //
            int             lst2Cnt = lst2.Length;
            // Same walk and same mode meaning as the union (0 neither, 1 this list, 2 the other, 3
            // both). Here an entry is written only when the state enters or leaves 3, the state in
            // which both lists cover the pixel.
            int[]           tmpR = new int[lstCnt + lst2Cnt];
            //
            int             l1Idx = 0, l2Idx = 0, rIdx = 0;
            int             nextL1 = runList[0];
            int             nextL2 = lst2[0];
            int             pntr = 0;
            int             mode = 0;
            //
            while (l1Idx < lstCnt || l2Idx < lst2Cnt)
            {
                switch (mode)
                {
                    // From outside both lists, a single list entering writes nothing; only a
                    // simultaneous start writes the gap to the shared start. Example with [2, 3]
                    // and [4, 3]: 2 < 4 moves to mode 1 and nothing is written.
                    case 0:
                        //
                        //      Different second in list 1- case
                        //
                        if (nextL1 < nextL2)
                        {
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            mode = 1;
                        }
                        //
                        //      Different second in list 2- case
                        //
                        else if (nextL1 > nextL2)
                        {
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 2;
                        }
                        //
                        //      Different last in list 1- and 2-case
                        //      This is handled as though a
                        //          different second in list 1-
                        //          followed by a
                        //          different second in list 2-
                        //          and the common part is added.
                        //
                        else
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL1 - pntr;
                            pntr = nextL1;
                            rIdx++;
                            //
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 3;
                        }
                        //
                        break;
                    //
                    //      List 1 was terminated first
                    //
                    case 1:
                        //
                        //      Different first in list 1- case
                        //
                        if (nextL1 < nextL2)
                        {
                            // This list's run ends before the other starts, so nothing overlaps
                            // and the state goes back to 0.
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            mode = 0;
                        }
                        //
                        //      Different first in list 2- case
                        //
                        else if (nextL1 > nextL2)
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL2 - pntr;
                            // This list is inside and the other now starts, so the intersection
                            // begins; in the example the gap 4 - 0 = 4 is written.
                            pntr = nextL2;
                            rIdx++;
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 3;
                        }
                        //
                        //      Same second in list 1 & 2-case
                        //
                        else
                        {
                            // This list's run ends exactly where the other's starts, so no overlap
                            // is produced.
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 2;
                        }
                        //
                        break;
                    //
                    //      List 2 was terminated first
                    //
                    case 2:
                        //
                        //      Different first in list 1- case
                        //
                        if (nextL1 < nextL2)
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL1 - pntr;
                            // Mirror of mode 1: the other list is inside and this list now starts,
                            // which begins the intersection.
                            pntr = nextL1;
                            rIdx++;
                            //
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            mode = 3;
                        }
                        //
                        //      Different first in list 2- case
                        //
                        else if (nextL1 > nextL2)
                        {
                            // The other's run ends before this list starts, so nothing overlaps.
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 0;
                        }
                        //
                        //      Same second in list 1 & 2-case
                        //
                        else
                        {
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 1;
                        }
                        //
                        break;
                    //
                    //      Both lists are terminated
                    //
                    case 3:
                        //
                        //      Different second in list 1- case
                        //
                        if (nextL1 < nextL2)
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL1 - pntr;
                            // Leaving mode 3 through either list ends the intersection, so the
                            // length is written. In the example nextL1 = 5 < 7 writes 5 - 4 = 1,
                            // and the result is [4, 1], pixel 4 alone.
                            pntr = nextL1;
                            rIdx++;
                            //
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            mode = 2;
                        }
                        //
                        //      Different second in list 2- case
                        //
                        else if (nextL1 > nextL2)
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL2 - pntr;
                            // The other run ends first; the intersection length is written and
                            // this list stays inside.
                            pntr = nextL2;
                            rIdx++;
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 1;
                        }
                        //
                        //      Different last in list 1- and 2-case
                        //      This is handled as though a
                        //          different second in list 1-
                        //          followed by a
                        //          different second in list 2-
                        //          and the common part is added.
                        //
                        else
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL1 - pntr;
                            // Both runs end together; the intersection length is written and the
                            // walk returns to mode 0.
                            pntr = nextL1;
                            rIdx++;
                            //
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 0;
                        }
                        //
                        break;
                }
            }
            //
            lstCnt = rIdx;
            // The result holds only the written entries and replaces the run list.
            runList = new int[rIdx];
            Array.Copy(tmpR, runList, rIdx);
        }

        public void AndNotRegionToRegion(ImageROI orRegion)
        {
            // The subtracted outline is appended to this path only when both paths exist. A null own
            // RegionPath still needs a run list that already exists, because RunList builds one
            // only from a path.
            if (orRegion.RegionPath != null && RegionPath != null)
            {
                RegionPath.AddPath(orRegion.RegionPath, false);
            }
            //
            int           lstCnt = RunList.Length;
            // An empty own list stays empty, and an empty other list removes nothing; both cases
            // return before the run list is changed.
            if (lstCnt == 0) return;
            //
            int[]         lst2 = orRegion.RunList;
            if (lst2.Length == 0) return;
            //
            int             lst2Cnt = lst2.Length;
            // Same walk as the union and the intersection, but an entry is written whenever the
            // state enters or leaves mode 1. That is the only state in which this list covers a
            // pixel that the other list does not.
            int[]           tmpR = new int[lstCnt + lst2Cnt];
            //
            int             l1Idx = 0, l2Idx = 0, rIdx = 0;
            int             nextL1 = runList[0];
            int             nextL2 = lst2[0];
            int             pntr = 0;
            int             mode = 0;
            //
            while (l1Idx < lstCnt || l2Idx < lst2Cnt)
            {
                switch (mode)
                {
                    // This list entering alone starts a result run. Example, [2, 3] minus [4, 3]:
                    // 2 < 4 writes gap 2 and moves to mode 1.
                    case 0:
                        //
                        //      Different second in list 1- case
                        //
                        if (nextL1 < nextL2)
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL1 - pntr;
                            pntr = nextL1;
                            rIdx++;
                            //
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            mode = 1;
                        }
                        //
                        //      Different second in list 2- case
                        //
                        else if (nextL1 > nextL2)
                        {
                            // Only the other list enters, so there is nothing to keep.
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 2;
                        }
                        //
                        //      Different last in list 1- and 2-case
                        //      This is handled as though a
                        //          different second in list 1-
                        //          followed by a
                        //          different second in list 2-
                        //
                        else
                        {
                            // Both start together, so the shared start is covered by the
                            // subtracted list and nothing is written.
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 3;
                        }
                        //
                        break;
                    //
                    //      List 1 was terminated first
                    //
                    case 1:
                        //
                        //      Different first in list 1- case
                        //
                        if (nextL1 < nextL2)
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL1 - pntr;
                            // This list's run ends while the other is outside, which closes the
                            // result run.
                            pntr = nextL1;
                            rIdx++;
                            //
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            mode = 0;
                        }
                        //
                        //      Different first in list 2- case
                        //
                        else if (nextL1 > nextL2)
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL2 - pntr;
                            // The other list starts inside this list's run and cuts it, so the
                            // length is written. In the example that is 4 - 2 = 2, and the final
                            // result is [2, 2], pixels 2 and 3.
                            pntr = nextL2;
                            rIdx++;
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 3;
                        }
                        //
                        //      Same second in list 1 & 2-case
                        //
                        else
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL1 - pntr;
                            // This run ends exactly where the other starts, so the result run is
                            // closed.
                            pntr = nextL1;
                            rIdx++;
                            //
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 2;
                        }
                        //
                        break;
                    //
                    //      List 2 was terminated first
                    //
                    case 2:
                        //
                        //      Different first in list 1- case
                        //
                        if (nextL1 < nextL2)
                        {
                            // This list starts inside the other's run, so those pixels are removed
                            // and nothing is written.
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            mode = 3;
                        }
                        //
                        //      Different first in list 2- case
                        //
                        else if (nextL1 > nextL2)
                        {
                            // The other run ends while this list is outside; nothing changes in
                            // the result.
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 0;
                        }
                        //
                        //      Same second in list 1 & 2-case
                        //
                        else
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL1 - pntr;
                            // The other's run ends where this list's run starts, so a result run
                            // begins and its gap is written.
                            pntr = nextL1;
                            rIdx++;
                            //
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 1;
                        }
                        //
                        break;
                    //
                    //      Both lists are terminated
                    //
                    case 3:
                        //
                        //      Different second in list 1- case
                        //
                        if (nextL1 < nextL2)
                        {
                            // This list's run ends inside the other's run; the removed stretch
                            // continues and nothing is written.
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            mode = 2;
                        }
                        //
                        //      Different second in list 2- case
                        //
                        else if (nextL1 > nextL2)
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL2 - pntr;
                            // The other's run ends while this list is still inside, so the rest of
                            // this run is kept and the gap from the last written boundary is
                            // written.
                            pntr = nextL2;
                            rIdx++;
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 1;
                        }
                        //
                        //      Different last in list 1- and 2-case
                        //      This is handled as though a
                        //          different second in list 1-
                        //          followed by a
                        //          different second in list 2-
                        //
                        else
                        {
                            // Both runs end together, so no kept pixels begin.
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += runList[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += lst2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 0;
                        }
                        //
                        break;
                }
            }
            //
            if (rIdx == 0)
            {
                lstCnt = 0;
            }
            else
            {
                lstCnt = rIdx;
            }
            // The cut-down result becomes the run list; it is an empty array if nothing of this
            // region remains.
            runList = new int[rIdx];
            Array.Copy(tmpR, runList, rIdx);
        }

        //---------
        //
        //  Determine if a point is outside (or inside) the shape
        //
        //  First: compute the 1D index of the point
        //  Second: iterate over the list of runs to see if there is
        //      a match.
        //
        //---------
        public bool Contains(PointF cPoint)
        {
            // Rounds the map-centered point by adding 0.5 and truncating toward zero, then shifts
            // it by half the map size; y is added, as in the outline coordinates. On a 10 by 10
            // map, (1.2, -2.6) gives dspX = 1 + 5 = 6 and dspY = (int)(-2.1) + 5 = 3, which is
            // index 36.
            int             dspX = (Int32)(cPoint.X + 0.5f);
            int             dspY = (Int32)(cPoint.Y + 0.5f);
            //
            dspX = dspX + this.mapSize.Width / 2;
            dspY = dspY + this.mapSize.Height / 2;
            //
            int             pnIdx = dspX + dspY * mapSize.Width;
            //
            return Contains(pnIdx);
        }

        /// <summary>
        /// Walks the runs while adding up the absolute end of each gap and each run; the first
        /// boundary beyond pd decides the answer, so the walk can stop early. With [33, 4, 6, 4],
        /// pd = 35 passes the gap end 33 and falls before the run end 37, so the result is true. pd
        /// = 40 falls before the next gap end 43, so it is false. Indices past the last run and
        /// negative indices give false.
        /// </summary>
        public bool Contains(int pd)
        {
            int     rEnd;
            //
            rEnd = 0;
            for (int idx = 0; idx < this.RunList.Length; idx++)
            {
                // The loop index is also advanced inside the body, so each pass handles one
                // gap/length pair.
                rEnd += runList[idx++];
                if (pd < rEnd)
                {
                    return false;
                }
                rEnd += runList[idx];
                if (pd < rEnd)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tests only the bounding rectangle from GetRBounds, not the run list, so points near the
        /// corners outside a round region still count as inside.
        /// </summary>
        public bool ContainsRPoint(Point rPoint)
        {
            return GetRBounds().Contains(rPoint);
        }

        /// <summary>
        /// With an outline, it returns the outline's bounds in map-centered coordinates, truncated
        /// to ints. Without one, it returns the run list's bounds in map columns and rows, so the
        /// two branches use different origins. An empty or missing run list gives an empty
        /// rectangle.
        /// </summary>
        public Rectangle GetRBounds()
        {
            if (RegionPath != null)
            {
                RectangleF rf = RegionPath.GetBounds();
                return new Rectangle((int)rf.X, (int)rf.Y, (int)rf.Width, (int)rf.Height);
            }
            else if(RunList == null || RunList.Length == 0)
            {
                return new Rectangle(0, 0, 0, 0);
            }
            return RunListRBounds(RunList, mapSize);
        }

        /// <summary>
        /// Center of GetRBounds using integer halves; a box 5 wide starting at Left 3 gives Xc = 3
        /// + 2 = 5.
        /// </summary>
        public Point GetRBoundsCenter()
        {
            Rectangle           theBounds = GetRBounds();
            int                 Xc = theBounds.Left + (theBounds.Width / 2);
            int                 Yc = theBounds.Top + (theBounds.Height / 2);
            return new Point(Xc, Yc);
        }

        //---------
        //
        //  Generate a run list composed of rim pixels around each run.
        //
        //      For each run, mark a pixel in every direction of the stride.
        //
        //---------
        public int[] RimedList(int stride)
        {
            // Builds a run list with one extra pair. Each output run starts at the source run's
            // start, or at the previous run's start plus stride when the source run starts later.
            // It ends one pixel past the larger of the source run's end and the previous run's end
            // plus stride. A final pair repeats the last run moved by stride and widened by one
            // pixel.
            int[]               srcList = this.RunList;
            int[]               newList = new int[srcList.Length+2];
            int                 end_dsp, accum_ind = 0, cur_ind = 0;
            int                 cur_dsp;
            int                 end_pad, str_pad;
            int                 next_dsp;
            int                 srcInd;
            //
            str_pad = stride * stride;
            //
            end_dsp = cur_dsp = end_pad = 0;
            for (srcInd = 0; srcInd < srcList.Length; srcInd += 2)
            {
                // cur_ind and end_dsp are the absolute start and one-past-end of the current
                // source run. str_pad and end_pad hold the previous run's values (stride * stride
                // before the first run), and accum_ind holds the end of the last output run, from
                // which the next gap is measured.
                cur_ind = end_dsp + srcList[srcInd];
                end_dsp = cur_ind + srcList[srcInd + 1];
                //
                //      Move the beginning position back
                //
                if (cur_ind > (str_pad+stride))
                {
                    cur_dsp = (str_pad+stride);
                }
                else
                {
                    cur_dsp = cur_ind;
                }
                //
                //      Extend the end of the line segment
                //
                if (end_dsp < (end_pad + stride))
                {
                    // If the run ends before the previous run's end moved by stride, that moved
                    // end is used instead; in both cases one extra pixel is added.
                    next_dsp = end_pad + stride + 1;
                }
                else
                {
                    next_dsp = end_dsp + 1;
                }
                //
                //
                newList[srcInd] = cur_dsp - accum_ind;
                // Example with stride 10 and source [33, 4, 6, 4]. The first pass gives start 33
                // and end 38, so [33, 5]. The second gives start 43 (not beyond 33 + 10) and end
                // 48, so the gap is 43 - 38 = 5 and the pair is [5, 5].
                newList[srcInd + 1] = next_dsp - cur_dsp;
                //
                str_pad = cur_ind;
                end_pad = end_dsp;
                accum_ind = next_dsp;
            }
            // The trailing pair is the last run moved by stride. In the example the start is 43 +
            // 10 = 53 and the end 47 + 10 + 1 = 58, so [5, 5] again; the result [33, 5, 5, 5, 5,
            // 5] covers 33 to 37, 43 to 47 and 53 to 57.
            cur_dsp = str_pad + stride;
            next_dsp = end_pad + stride + 1;
            newList[srcInd] = cur_dsp - accum_ind;
            newList[srcInd + 1] = next_dsp - cur_dsp;
            //
            return newList;
        }

        //-------------------------
        //
        //  Conversion routines from/to GraphicsPath
        //
        //-------------------------
        public static GraphicsPath PathFromRunList(Size mapSize, int[] runList)
        {
            // Traces one closed polygon through the run ends. Each run's left point is inserted at
            // the front and its right point appended, so the figure goes down the right ends and
            // back up the left starts. Coordinates are plain map columns and rows, with no
            // centering. At least one run is needed, since the first type entry is written
            // unconditionally.
            ArrayList           pntList = new ArrayList();
            int                 sumS = 0;
            int                 sumE = 0;
            int                 startX;
            int                 endX;
            int                 lineY;
            //
            for (int Idx = 0; Idx < runList.Length; Idx++)
            {
                // sumE moves from the previous run's end by the gap to this run's start, and then
                // past the run.
                sumE += runList[Idx++];
                sumS = sumE;
                sumE = sumS + runList[Idx];
                //
                startX = sumS % mapSize.Width;
                endX = startX + runList[Idx];
                lineY = sumS / mapSize.Width;
                // For [33, 4, 6, 4] on a 10-wide map the points are (3, 4), (3, 3), (7, 3), (7,
                // 4). The right x is the start column plus the length, one past the last pixel.
                pntList.Insert(0, new Point(startX, lineY));
                pntList.Add(new Point(endX, lineY));
            }
            //
            Point[]             pnts;
            pnts = (Point[])pntList.ToArray(typeof(Point));
            //
            Byte[]              pntTyps = new Byte[pnts.Length];
            pntTyps[0] = 0x00;
            //
            for (int Idx = 1; Idx < pnts.Length - 1; Idx++)
            {
                pntTyps[Idx] = 0x01;
            }
            // The last point is a line segment that also closes the figure (0x80 | 0x01).
            pntTyps[pnts.Length - 1] = (0x80 | 0x01);
            //
            GraphicsPath            newPath = new GraphicsPath(pnts, pntTyps);
            return newPath;
        }

        /// <summary>
        /// Fills the path with the given brush on a new 24-bit bitmap of the map size, with no
        /// transform, so the path must already be in bitmap pixel coordinates. The caller owns the
        /// returned bitmap and disposes it.
        /// </summary>
        public static Bitmap BitmapFromPath(Size mapSize, GraphicsPath path, Brush brush)
        {
            //
            //  Create a bitmap the same size as the mapping
            //
            Bitmap                  bmp = new Bitmap(mapSize.Width, mapSize.Height, PixelFormat.Format24bppRgb);
            //
            Graphics                draw = Graphics.FromImage(bmp);
            draw.FillPath(brush, path);
            draw.Dispose();
            return bmp;
        }

        //-------------------
        //
        //  Route for rectangular bounding box from a run list
        //
        public static Rectangle RunListRBounds(int[] list, Size mapSize)
        {
            // Bounding box of a run list in map columns and rows. The first entry alone gives the
            // top row and a starting left column, and the list must not be empty, because list[0]
            // is read before the loop.
            int         runIdx, curPos, startPos, maxY, minX, maxX, minY, curX, endX;
            //
            minY = maxY = list[0] / mapSize.Width;
            minX = maxX = list[0] % mapSize.Width;
            for (runIdx = curPos = 0; runIdx < list.Length; runIdx++)
            {
                startPos = curPos + list[runIdx++];
                curPos = startPos + list[runIdx];
                // maxY ends up as the row of the last run's start, since runs come in increasing
                // index order.
                maxY = startPos / mapSize.Width;
                curX = startPos % mapSize.Width;
                // endX is the column of the index one past each run's last pixel, taken modulo the
                // width.
                endX = curPos % mapSize.Width;
                //
                if (curX < minX) minX = curX;
                if (endX > maxX) maxX = endX;
            }
            // Width and height are differences, not counts: for [33, 4, 6, 4] on a 10-wide map the
            // result is (3, 3, 7 - 3 = 4, 4 - 3 = 1).
            return new Rectangle(minX, minY, (maxX - minX), (maxY - minY));
        }
        //
        //      Route for run list from a path
        //
        public static int[]     RunListFromPath(Size mapSize, GraphicsPath path)
        {
            //
            //      Create a bitmap the same size as the mapping
            //
            Bitmap                  bmp = new Bitmap(mapSize.Width, mapSize.Height, PixelFormat.Format24bppRgb);
            // Renders the map-centered outline into a 24-bit bitmap of the map size and reads the
            // red pixels back as runs.
            Graphics                draw = Graphics.FromImage(bmp);
            //
            draw.Transform = new Matrix();
            // Moves the origin to the map center, so outline coordinates are measured from it; on
            // a 10 by 8 map, outline point (0, 0) lands on pixel (5, 4).
            draw.TranslateTransform(mapSize.Width / 2, mapSize.Height / 2);
            //
            draw.FillPath(Brushes.Red, path);
            draw.Dispose();
            // Pixels that match red exactly become runs; the bitmap and the map have the same
            // width, so no padding is added.
            int[]                   thePaths = ImageROI.RunListFromColor(mapSize, bmp, Color.Red);
            return thePaths;
        }

        /// <summary>
        /// Scans a 24-bit bitmap row by row and writes alternating gap/length counts for the pixels
        /// equal to color. curRun counts pixels since the last boundary and is written each time
        /// the match state flips. mapSize.Width only adds padding when the map is wider than the
        /// bitmap, which keeps indices in map-width units.
        /// </summary>
        public static unsafe int[] RunListFromColor(Size mapSize, Bitmap bmp, Color color)
        {
            // There is room for Width+1 entries per bitmap row, the most that alternating pixels
            // can produce.
            int[]                   tmpList = new int[bmp.Height * (bmp.Width + 1)];
            int                     frmWid = bmp.Width;
            int                     frmHgt = bmp.Height;
            int                     tmpWid = mapSize.Width;
            //
            bool                    drawState=false;
            int                     curRun=0, runIdx = 0;
            int[]                   retList;
            BitmapData bmpData = bmp.LockBits(new Rectangle(Point.Empty, bmp.Size),
                                                ImageLockMode.ReadWrite,
                                                PixelFormat.Format24bppRgb);


            // Rows are addressed with the locked Stride, which includes any padding at the end of
            // each 24-bit row.
            int                     stride = bmpData.Stride;
            Byte*                     pBits = (byte*)bmpData.Scan0;
            fixed(int*                     pList= tmpList)
            {
                //
                //  Iterate through the rows downward
                //
                for (int Row = 0; Row < frmHgt; Row++)
                {
                    for (int Pix = 0; Pix < frmWid; Pix++)
                    {
                        // Each pixel is three bytes in blue, green, red order, which is why the
                        // comparisons check B, G and R at offsets 0, 1 and 2.
                        int offset = Row * stride + Pix * 3;
                        //
                        if (drawState == false)
                        {
                            //
                            //  Watch for the beginning of a line segment
                            //
                            if (pBits[offset] == color.B &&
                                    pBits[offset + 1] == color.G &&
                                    pBits[offset + 2] == color.R)
                            {
                                // Entering a match writes the gap and resets the counter. The
                                // counter is incremented after this test, so the current pixel
                                // counts toward the new run.
                                pList[runIdx] = curRun;
                                runIdx++;
                                drawState = true;
                                curRun = 0;
                            }
                        }
                        //
                        //  Watch for the end of a line of pixels
                        //
                        else if (pBits[offset] != color.B ||
                                pBits[offset + 1] != color.G ||
                                pBits[offset + 2] != color.R)
                        {
                            // Leaving a match writes the run length, and the current non-matching
                            // pixel begins the next gap.
                            pList[runIdx] = curRun;
                            runIdx++;
                            drawState = false;
                            curRun = 0;
                        }
                        curRun++;
                    }
                    //
                    //  End the run if it is not yet ended.
                    //
                    if (drawState)
                    {
                        pList[runIdx] = curRun;
                        runIdx++;
                        drawState = false;
                        // Runs never continue across rows: a run that reaches the row end is
                        // closed there, and the next gap starts with the map padding. Example on a
                        // 4-wide bitmap and map: row 0 = [off, on, on, off] yields [1, 2], with
                        // one pixel already counted toward the next gap.
                        curRun = tmpWid - frmWid;
                    }
                    else
                    {
                        curRun += tmpWid - frmWid;
                    }
                }
            }
            bmp.UnlockBits(bmpData);
            //
            //
            retList = new int[runIdx];
            // Copies only the written entries out of the oversized buffer.
            Array.Copy(tmpList, retList, runIdx);
            return retList;
        }

        //-------------------------
        //
        //  Conversion routines from/to PixelX
        //
        //-------------------------
        public static int[] PxlRunXFromPath(Size mapSize, GraphicsPath path)
        {
            //
            //      Create a bitmap the same size as the mapping
            //
            Bitmap                  bmp = new Bitmap(mapSize.Width, mapSize.Height, PixelFormat.Format32bppRgb);
            // Same render as RunListFromPath, but into a 32-bit bitmap so that PxlRunXFromColor
            // can compare whole ints; the bitmap is disposed after the scan.
            Graphics                draw = Graphics.FromImage(bmp);
            //
            draw.Transform = new Matrix();
            draw.TranslateTransform(mapSize.Width / 2, mapSize.Height / 2);
            //
            draw.FillPath(Brushes.Red, path);
            draw.Dispose();
            int[]                   thePaths = ImageROI.PxlRunXFromColor(mapSize, bmp, Color.Red);
            bmp.Dispose();
            return thePaths;
        }

        /// <summary>
        /// Column-ordered variant: the same centered red fill, read back by PxlRunYFromColor, with
        /// the bitmap disposed afterwards.
        /// </summary>
        public static int[] PxlRunYFromPath(Size mapSize, GraphicsPath path)
        {
            //
            //      Create a bitmap the same size as the mapping
            //
            Bitmap                  bmp = new Bitmap(mapSize.Width, mapSize.Height, PixelFormat.Format32bppRgb);
            Graphics                draw = Graphics.FromImage(bmp);
            //
            draw.Transform = new Matrix();
            draw.TranslateTransform(mapSize.Width / 2, mapSize.Height / 2);
            //
            draw.FillPath(Brushes.Red, path);
            draw.Dispose();
            int[]                   thePaths = ImageROI.PxlRunYFromColor(mapSize, bmp, Color.Red);
            bmp.Dispose();
            return thePaths;
        }

        /// <summary>
        /// Lists absolute start and end indices of matching pixel runs, scanning rows from top to
        /// bottom. A start is the index of the first matching pixel, and an end is normally the
        /// first non-matching index after it. The index Rw * frmWid + Cw assumes rows of exactly
        /// width ints, which holds for 32 bpp.
        /// </summary>
        public static unsafe int[] PxlRunXFromColor(Size mapSize, Bitmap bmp, Color color)
        {
            List<int>               xRunList = new List<Int32>();
            //
            int                     frmWid = bmp.Width;
            int                     frmHgt = bmp.Height;
            int                     tmpWid = mapSize.Width;
            int                     tmpHgt = mapSize.Height;
            //
            bool                    drawState = false;
            int                     pntNum = 0;

            BitmapData              bmp32Data = bmp.LockBits(new Rectangle(Point.Empty, bmp.Size),
                                                        ImageLockMode.ReadWrite,
                                                        PixelFormat.Format32bppRgb);
            int*                    p32Bits = (int*)bmp32Data.Scan0;
            // Pixels are compared as whole 32-bit values against the color's ARGB int, so the
            // stored alpha byte takes part in the match.
            int                     color32 = color.ToArgb();
            //
            //  Iterate through the rows downward
            //
            for (int Rw = 0; Rw < frmHgt; Rw++)
            {
                for (int Cw = 0; Cw < frmWid; Cw++)
                {
                    pntNum = Rw * frmWid + Cw;
                    //
                    if (drawState == false)
                    {
                        //
                        //  Watch for the beginning of a line segment
                        //
                        if (p32Bits[pntNum] == color32)
                        {
                            xRunList.Add(pntNum);
                            drawState = true;
                        }
                    }
                    //
                    //  Watch for the end of a line of pixels
                    //
                    else
                    {
                        if (p32Bits[pntNum] != color32)
                        {
                            xRunList.Add(pntNum);
                            drawState = false;
                        }
                    }
                }
                //
                //  End the run if it is not yet ended.
                //
                if (drawState)
                {
                    // A run that reaches the row end is closed with pntNum, which still holds the
                    // last pixel's own index. Such an end is inclusive, while ends inside a row
                    // point one past. On a 4-wide bitmap, pixels 2 and 3 of row 0 matching give
                    // [2, 3], while pixels 1 and 2 give [1, 3].
                    xRunList.Add(pntNum);
                    drawState = false;
                }
            }
            bmp.UnlockBits(bmp32Data);
            return xRunList.ToArray();
        }

        /// <summary>
        /// Column scan: for each column it walks down the rows and records start/end pairs, each as
        /// the row-major index Rw * frmWid + Cl; indices inside one run differ by the width.
        /// </summary>
        public static unsafe int[] PxlRunYFromColor(Size mapSize, Bitmap bmp, Color color)
        {
            List<int>               yRunList = new List<Int32>();
            //
            int                     frmWid = bmp.Width;
            int                     frmHgt = bmp.Height;
            int                     tmpWid = mapSize.Width;
            int                     tmpHgt = mapSize.Height;
            //
            bool                    drawState = false;
            //
            BitmapData              bmp32Data = bmp.LockBits(new Rectangle(Point.Empty, bmp.Size),
                                                        ImageLockMode.ReadWrite,
                                                        PixelFormat.Format32bppRgb);
            int*                    p32Bits = (int*)bmp32Data.Scan0;
            int                     color32 = color.ToArgb();
            int                     pntNum = 0;
            //
            //  Iterate through the columns
            //
            for (int Cl = 0; Cl < frmWid; Cl++)
            {
                for (int Rw = 0; Rw < frmHgt; Rw++)
                {
                    pntNum = Rw * frmWid + Cl;
                    //
                    if (drawState == false)
                    {
                        //
                        //  Watch for the beginning of a line segment
                        //
                        if (p32Bits[pntNum] == color32)
                        {
                            yRunList.Add(pntNum);
                            drawState = true;
                        }
                    }
                    //
                    //  Watch for the end of a line of pixels
                    //
                    else
                    {
                        if (p32Bits[pntNum] != color32)
                        {
                            yRunList.Add(pntNum);
                            drawState = false;
                        }
                    }
                }
                //
                //  End the run if it is not yet ended.
                //
                if (drawState)
                {
                    // A run still open at the bottom of a column closes with the bottom pixel's
                    // own index. On a 4 by 3 bitmap with column 1 matching in rows 1 and 2, the
                    // pair is [5, 9].
                    yRunList.Add(pntNum);
                    drawState = false;
                }
            }
            bmp.UnlockBits(bmp32Data);
            return yRunList.ToArray();
        }

        //-------------------------
        //
        //  Obtain the pixel index for each region edge
        //      These are centered at "correct" image positions.  The
        //      image is displayed at n+0.5,n+0.5, so these are shifted
        //      by 0.5,0.5 to allow for the same extents to be used for
        //      determining nodes flipped across the edge.
        //
        //      Note: this is not accurate with non-integer offsets
        //
        //      These are formed by shifting the displacement by one pixel
        //      down &/or right but only until the displacement equals,
        //      or exceeds, the next pixel- or line-boundary.
        //      
        //
        //-------------------------
        public static int[] NodeRunXFromPath(Size mapSize, GraphicsPath path)
        {
            //
            //      Create a bitmap the same size as the mapping
            //
            Bitmap                  bmp = new Bitmap(mapSize.Width, mapSize.Height, PixelFormat.Format32bppRgb);
            // Renders the map-centered outline into a 32-bit bitmap, converts it to node runs and
            // disposes the bitmap.
            Graphics                draw = Graphics.FromImage(bmp);
            //
            draw.Transform = new Matrix();
            draw.TranslateTransform(mapSize.Width / 2, mapSize.Height / 2);
            //
            draw.FillPath(Brushes.Red, path);
            draw.Dispose();
            int[]                   thePaths = ImageROI.NodeRunXFromColor(mapSize, bmp, Color.Red);
            bmp.Dispose();
            return thePaths;
        }

        /// <summary>
        /// Builds start/end index pairs for rows 1 to Height-2. A run starts where the pixel or the
        /// pixel above it is colored, and it ends only once both the left neighbour and the pixel
        /// above are uncolored. pntNum counts in map-width units.
        /// </summary>
        public static unsafe int[] NodeRunXFromColor(Size mapSize, Bitmap bmp, Color color)
        {
            List<int>               xRunList = new List<Int32>();
            //
            int                     frmWid = bmp.Width;
            int                     frmHgt = bmp.Height;
            int                     tmpWid = mapSize.Width;
            int                     tmpHgt = mapSize.Height;
            //
            bool                    drawState = false;
            // Starts at frmWid, the first index of row 1, because row 0 is skipped.
            int                     pntNum = frmWid;
            //
            BitmapData              bmp32Data = bmp.LockBits(new Rectangle(Point.Empty, bmp.Size),
                                                        ImageLockMode.ReadWrite,
                                                        PixelFormat.Format32bppRgb);
            int*                    p32Bits = (int*)bmp32Data.Scan0;
            int                     color32 = color.ToArgb();
            //
            //  Iterate through the rows downward but ignore the top and bottom rows
            //
            for (int Rw = 1; Rw < frmHgt-1; Rw++)
            {
                for (int Cl = 0; Cl < frmWid; Cl++)
                {
                    int             bmpIdx = Rw * frmWid + Cl;
                    //
                    if (drawState == false)
                    {
                        //
                        //  Watch for the beginning of a line segment
                        //
                        if (p32Bits[bmpIdx] == color32 ||
                            p32Bits[bmpIdx - frmWid] == color32)
                        {
                            // Example: with the row above empty and columns 2 to 4 colored, the
                            // run starts at column 2. At column 5 the left neighbour (column 4) is
                            // still colored, so the run ends at column 6, one column further than
                            // the pixel run.
                            xRunList.Add(pntNum);
                            drawState = true;
                        }
                    }
                    //
                    //  Watch for the end of a line of pixels
                    //
                    else
                    {
                        // At column 0, bmpIdx - 1 is the last pixel of the previous row, which is
                        // still inside the bitmap because row 0 is never scanned.
                        if (p32Bits[bmpIdx - 1] != color32 &&
                            p32Bits[bmpIdx - frmWid] != color32)
                        {
                            xRunList.Add(pntNum);
                            drawState = false;
                        }
                    }
                    pntNum++;
                }
                //
                //  End the run if it is not yet ended.
                //
                if (drawState)
                {
                    // A run still open at the row end closes at pntNum, which after the last
                    // increment already points one past the row.
                    xRunList.Add(pntNum);
                    drawState = false;
                }
                // Skips the map padding when the map is wider than the bitmap, which keeps indices
                // in map-width units.
                pntNum += tmpWid - frmWid;
            }
            //
            bmp.UnlockBits(bmp32Data);
            return xRunList.ToArray();
        }

        //---------
        //
        //  Form a bitmap full of the given color within a region
        //
        //---------
        public static unsafe Bitmap BitmapFromRegion(ImageROI region, Color color)
        {
            // Paints each run of the region into a new 24-bit bitmap of the region's map size;
            // other pixels are left as created. The caller owns the bitmap.
            Bitmap                  newBmp = new Bitmap(region.mapSize.Width, region.mapSize.Height, PixelFormat.Format24bppRgb);
            //
            int                     listSize = region.RunList.Length;
            //
            BitmapData              bmpData = newBmp.LockBits(new Rectangle(Point.Empty, newBmp.Size),
                                                        ImageLockMode.ReadWrite,
                                                        PixelFormat.Format24bppRgb);
            int                     stride = bmpData.Stride;
            Byte*                     pBits = (byte*)bmpData.Scan0;
            //
            int                     pixIdx = 0;
            int                     lineLen;
            int                     pixCtr;

            //
            //  Draw the pixels
            //
            for (int lineIdx = 0; lineIdx < listSize; lineIdx += 1)
            {
                // pixIdx advances by the gap to the run's start, and lineLen is the run's end. The
                // byte offset comes from the row and column of the run start together with the
                // locked Stride, and then moves three bytes per pixel, so each run is written as
                // one continuous stretch of bytes.
                pixIdx += region.RunList[lineIdx++];
                lineLen = pixIdx + region.RunList[lineIdx];
                //
                pixCtr = (pixIdx / region.mapSize.Width) * stride + (pixIdx % region.mapSize.Width) * 3;
                //
                for (; pixIdx < lineLen; pixIdx++)
                {
                    // Bytes go in blue, green, red order for 24 bpp.
                    pBits[pixCtr++] = color.B;
                    pBits[pixCtr++] = color.G;
                    pBits[pixCtr++] = color.R;
                }
            }
            newBmp.UnlockBits(bmpData);
            return newBmp;
        }

        //---------
        //
        //  32-bit form of the region fill.
        //
        //---------
        public static unsafe Bitmap BitmapFromRunList(int[] list, Size mapSize, Color color)
        {
            // 32-bit variant that takes a raw run list. Each pixel is one int, and the rows of a
            // 32 bpp bitmap are exactly Width ints, so the linear pixel index addresses the buffer
            // directly. The caller owns the bitmap.
            int     color32 = (int)color.ToArgb();
            Bitmap                  newBmp = new Bitmap(mapSize.Width, mapSize.Height, PixelFormat.Format32bppArgb);
            //
            BitmapData              bmpData = newBmp.LockBits(new Rectangle(Point.Empty, newBmp.Size),
                                                        ImageLockMode.ReadWrite,
                                                        PixelFormat.Format32bppArgb);
            int*                    pBits = (int*)bmpData.Scan0;
            //
            int                     listSize = list.Length;
            //
            int                     pixIdx, lineLen, lineIdx;
            //
            //  Draw the pixels
            //
            pixIdx = 0;
            for (lineIdx = 0; lineIdx < listSize; lineIdx += 1)
            {
                pixIdx += list[lineIdx++];
                lineLen = pixIdx + list[lineIdx];
                //
                for (; pixIdx < lineLen; pixIdx++)
                {
                    // Writes the color as an ARGB int, so its alpha channel carries into the
                    // Format32bppArgb bitmap; pixels outside the runs stay as created.
                    pBits[pixIdx] = color32;
                }
            }
            newBmp.UnlockBits(bmpData);
            return newBmp;
        }

        /// <summary>
        /// Creates a circular region as an ellipse outline in map-centered coordinates; the run
        /// list is produced when RunList is first read. Center (1, 2) with diameter 4 gives the
        /// square bounding box from (-1, 0) to (3, 4).
        /// </summary>
        public static ImageROI Circle(Size mapSize, double xCent, double yCent, double diam)
        {
            GraphicsPath            pthCirc = new GraphicsPath();
            pthCirc.AddEllipse((float)(xCent - (diam / 2.0f)), (float)(yCent - (diam / 2.0f)), (float)diam, (float)diam);
            return new ImageROI(mapSize, pthCirc);
        }      
        /// <summary>
        /// Float overload with the same bounding-box construction.
        /// </summary>
        public static ImageROI Circle(Size mapSize, PointF center, float diam)
        {
            GraphicsPath            pthCirc = new GraphicsPath();
            float                   rad = diam / 2.0f;
            pthCirc.AddEllipse(center.X - rad, center.Y - rad, diam, diam);
            return new ImageROI(mapSize, pthCirc);
        }      
        /// <summary>
        /// Both circles go into one path. GraphicsPath fills with the alternate rule by default, so
        /// where the inner circle lies inside the outer one it is left unfilled when the outline is
        /// rasterised, which gives a ring.
        /// </summary>
        public static ImageROI Ring(Size mapSize, double xCent, double yCent, double extDiam, double intDiam)
        {
            GraphicsPath            pthCirc = new GraphicsPath();
            pthCirc.AddEllipse((float)(xCent - (extDiam / 2.0f)), (float)(yCent - (extDiam / 2.0f)), (float)extDiam, (float)extDiam);
            pthCirc.AddEllipse((float)(xCent - (intDiam / 2.0f)), (float)(yCent - (intDiam / 2.0f)), (float)intDiam, (float)intDiam);
            return new ImageROI(mapSize, pthCirc);
        }

        //---------
        //
        //  Construct new regions
        //
        public static ImageROI AndRegion(ImageROI reg1, ImageROI reg2)
        {
            // Builds a new region from reg1's map size and the intersection of both run lists.
            // Neither outline is carried over, so the new region has no start/end or node lists.
            return new ImageROI(reg1.mapSize, AndRunList(reg1.RunList, reg2.RunList));
        }

        /// <summary>
        /// Static intersection of two run lists. It uses the same four-state walk and the same
        /// write rules as AndRegionToRegion, but leaves both input arrays untouched.
        /// </summary>
        public static int[] AndRunList(int[] list1, int[] list2)
        {
            //
            int             lstCnt = list1.Length;
            int             lst2Cnt = list2.Length;
            // If either list has fewer than three entries, that is at most one complete pair, an
            // empty array is returned before any merging.
            if (lstCnt < 3 || lst2Cnt < 3)
            {
                return new int[0];
            }
            //
            //
            int[]           tmpR = new int[lstCnt + lst2Cnt];
            //
            int             l1Idx = 0, l2Idx = 0, rIdx = 0;
            int             nextL1 = list1[0];
            int             nextL2 = list2[0];
            int             pntr = 0;
            int             mode = 0;
            //
            while (l1Idx < lstCnt || l2Idx < lst2Cnt)
            {
                switch (mode)
                {
                    // mode: 0 neither inside, 1 only list1, 2 only list2, 3 both. Entries are
                    // written on entering or leaving mode 3 and are measured from pntr.
                    case 0:
                        //
                        //      Different second in list 1- case
                        //
                        if (nextL1 < nextL2)
                        {
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += list1[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            mode = 1;
                        }
                        //
                        //      Different second in list 2- case
                        //
                        else if (nextL1 > nextL2)
                        {
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += list2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 2;
                        }
                        //
                        //      Different last in list 1- and 2-case
                        //      This is handled as though a
                        //          different second in list 1-
                        //          followed by a
                        //          different second in list 2-
                        //          and the common part is added.
                        //
                        else
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL1 - pntr;
                            // Both runs start together, so the gap to the shared start is written.
                            pntr = nextL1;
                            rIdx++;
                            //
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += list1[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += list2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 3;
                        }
                        //
                        break;
                    //
                    //      List 1 was terminated first
                    //
                    case 1:
                        //
                        //      Different first in list 1- case
                        //
                        if (nextL1 < nextL2)
                        {
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += list1[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            mode = 0;
                        }
                        //
                        //      Different first in list 2- case
                        //
                        else if (nextL1 > nextL2)
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL2 - pntr;
                            // list2 starts inside list1's run, so the intersection begins and its
                            // gap is written.
                            pntr = nextL2;
                            rIdx++;
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += list2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 3;
                        }
                        //
                        //      Same second in list 1 & 2-case
                        //
                        else
                        {
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += list1[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += list2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 2;
                        }
                        //
                        break;
                    //
                    //      List 2 was terminated first
                    //
                    case 2:
                        //
                        //      Different first in list 1- case
                        //
                        if (nextL1 < nextL2)
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL1 - pntr;
                            // list1 starts inside list2's run, so the intersection begins and its
                            // gap is written.
                            pntr = nextL1;
                            rIdx++;
                            //
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += list1[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            mode = 3;
                        }
                        //
                        //      Different first in list 2- case
                        //
                        else if (nextL1 > nextL2)
                        {
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += list2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 0;
                        }
                        //
                        //      Same second in list 1 & 2-case
                        //
                        else
                        {
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += list1[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += list2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 1;
                        }
                        //
                        break;
                    //
                    //      Both lists are terminated
                    //
                    case 3:
                        //
                        //      Different second in list 1- case
                        //
                        if (nextL1 < nextL2)
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL1 - pntr;
                            // list1 ends first: the overlap length is written and list2 stays
                            // inside.
                            pntr = nextL1;
                            rIdx++;
                            //
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += list1[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            mode = 2;
                        }
                        //
                        //      Different second in list 2- case
                        //
                        else if (nextL1 > nextL2)
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL2 - pntr;
                            // list2 ends first: the overlap length is written and list1 stays
                            // inside.
                            pntr = nextL2;
                            rIdx++;
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += list2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 1;
                        }
                        //
                        //      Different last in list 1- and 2-case
                        //      This is handled as though a
                        //          different second in list 1-
                        //          followed by a
                        //          different second in list 2-
                        //          and the common part is added.
                        //
                        else
                        {
                            //
                            //      Store the end of the non-overlapping
                            //          region.
                            //
                            tmpR[rIdx] = nextL1 - pntr;
                            // Both end together: the overlap length is written and the walk
                            // returns to mode 0.
                            pntr = nextL1;
                            rIdx++;
                            //
                            l1Idx++;
                            //
                            if (l1Idx < lstCnt)
                            {
                                nextL1 += list1[l1Idx];
                            }
                            else
                            {
                                nextL1 = Int32.MaxValue;
                            }
                            //
                            l2Idx++;
                            //
                            if (l2Idx < lst2Cnt)
                            {
                                nextL2 += list2[l2Idx];
                            }
                            else
                            {
                                nextL2 = Int32.MaxValue;
                            }
                            //
                            mode = 0;
                        }
                        //
                        break;
                }
            }
            //
            int[]           tmpList = new int[rIdx];
            // Returns only the written entries, in a new array.
            Array.Copy(tmpR, tmpList, rIdx);
            return tmpList;
        }

        //---------
        //
        //  Construct region from a size with margin
        //
        public static ImageROI FromSizeAndMargin(Size size, int margin)
        {
            // Builds an inset rectangle that leaves margin pixels on every side, directly as a run
            // list plus the matching start/end list. Rows margin to Height - margin - 1 each get
            // one run of Width - 2 * margin pixels. 2 * margin must not exceed the height, because
            // a negative size makes the array allocation throw.
            ImageROI            newReg = new ImageROI();
            newReg.mapSize = size;
            //
            int                 inset = margin * 2;
            newReg.runList = new int[(size.Height - inset) * 2];
            int                 curLen = size.Width - inset;
            int                 Idx = 0;
            while (Idx < newReg.runList.Length)
            {
                // Every gap is 2 * margin: margin pixels at the end of one row plus margin at the
                // start of the next.
                newReg.runList[Idx++] = inset;
                newReg.runList[Idx++] = curLen;
            }
            // The first gap becomes absolute: 2m + W*m - m = W*m + m, which is row margin, column
            // margin. For W = 10, H = 8 and margin 1 there are six pairs [2, 8], and the first
            // becomes [11, 8].
            newReg.runList[0] += size.Width * margin - margin;
            //
            //  Pixel X form
            //
            newReg.pxlRunX = new int[(size.Height - inset) * 2];
            curLen = size.Width - inset;
            // curV starts at W*m - m so that adding 2m lands on the first start. The example gives
            // [11, 19, 21, 29, ...], where each end is one past the row's last covered pixel.
            int                 curV = size.Width * margin - margin;
            Idx = 0;
            while (Idx < newReg.pxlRunX.Length)
            {
                newReg.pxlRunX[Idx++] = (curV += inset);
                newReg.pxlRunX[Idx++] = (curV += curLen);
            }

            return newReg;
        }

        /// <summary>
        /// Same scan and index rules as PxlRunXFromColor, over an int map of Width * Height entries
        /// compared against mark; a run still open at a row end closes with the last pixel's own
        /// index. pMap must point to at least Width * Height ints for the whole call.
        /// </summary>
        public static unsafe int[] PxlRunXFromMark(Size mapSize, int* pMap, int mark)
        {
            List<int> xRunList = new List<Int32>();
            //
            int frmWid = mapSize.Width;
            int frmHgt = mapSize.Height;
            //
            bool                    drawState = false;
            int                     pntNum = 0;
            //
            //  Iterate through the rows downward
            //
            for (int Rw = 0; Rw < frmHgt; Rw++)
            {
                for (int Cw = 0; Cw < frmWid; Cw++)
                {
                    pntNum = Rw * frmWid + Cw;
                    //
                    if (drawState == false)
                    {
                        //
                        //  Watch for the beginning of a line segment
                        //
                        if (pMap[pntNum] == mark)
                        {
                            xRunList.Add(pntNum);
                            drawState = true;
                        }
                    }
                    //
                    //  Watch for the end of a line of pixels
                    //
                    else
                    {
                        if (pMap[pntNum] != mark)
                        {
                            xRunList.Add(pntNum);
                            drawState = false;
                        }
                    }
                }
                //
                //  End the run if it is not yet ended.
                //
                if (drawState)
                {
                    xRunList.Add(pntNum);
                    drawState = false;
                }
            }
            return xRunList.ToArray();
        }
    }
}
