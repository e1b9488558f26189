/*
 * Draws synthetic plates and runs the colony-counting stages of ImageProcess on them. It checks
 * the count, the split of touching disks, the pixel counts of region shapes and set operations,
 * and the order and colours of histogram clusters. Plate makes the images, and Count runs every
 * stage in a fixed order and returns the validated item count; later tests read what that run left
 * behind. Parallel runs are switched off for the whole assembly, so static state such as
 * Layer.list is never shared between tests running at once.
 */
using System;
using System.Drawing;
using ProcessTools;
using Xunit;
using static ProcessTools.ImageProcess;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ColonyCountTests
{
    /// <summary>
    /// A light plate with dark disks drawn on a grid, inside a circle of the given diameter.
    /// </summary>
    public static Bitmap Plate(int size, int disks, int diskDiam)
    {
        Bitmap bmp = new Bitmap(size, size);
        using (Graphics g = Graphics.FromImage(bmp))
        {
            g.Clear(Color.FromArgb(40, 40, 40));
            g.FillEllipse(new SolidBrush(Color.FromArgb(225, 215, 190)), 4, 4, size - 8, size - 8);
            // Disks sit on a square grid in the middle half of the image, with perRow =
            // ceil(√disks) (at least 1) and step = size/2/perRow. For size 400 and 12 disks this
            // gives 4 per row and a step of 50, so the first disk's box starts at (112, 112).
            int perRow = Math.Max(1, (int)Math.Ceiling(Math.Sqrt(disks))), step = size / 2 / perRow;
            for (int i = 0; i < disks; i++)
                g.FillEllipse(new SolidBrush(Color.FromArgb(120, 60, 40)),
                    size / 4 + (i % perRow) * step + step / 4, size / 4 + (i / perRow) * step + step / 4, diskDiam, diskDiam);
        }
        return bmp;
    }

    public static int Count(Bitmap bmp, float roiDiam)
    {
        ImageProcess ip = new ImageProcess();
        Size size = bmp.Size;
        // The three circles share the image centre. The first stages run on the widest circle, 32
        // px larger in diameter, the gradient map on one 16 px larger, and the remaining stages on
        // the counting circle itself.
        ImageROI roi = ImageROI.Circle(size, 0, 0, roiDiam), roi8 = ImageROI.Circle(size, 0, 0, roiDiam + 16),
            roi16 = ImageROI.Circle(size, 0, 0, roiDiam + 32);
        ip.InitProcess(bmp);
        ip.PointerEnabledRun(data => {
            ip._Move3x8To3x10(false, roi16);
            ip._LowPass3x10(1, roi16);
            ip._BuildColor3x10NodeGradMap(roi8);
            ip._SetLimitFlags(roi);
            ip._SetFlatFlags(50, roi);
            ip._SetCrestFlags(50, roi);
            ip._SetPxlGradDownFlags(roi);
            ip._BuildGradBassins(roi);
            ip._MergeGradientPits(roi);
            ip._MergeSmallDifFlats(50, roi);
            ip._BuildAreas(roi);
            ip._InitPrimaryPaths(roi);
            ip._MarkPrimaryPaths(50, 50, roi);
            ip._CloseContours(CtrMode.MaxGradFlux, 50, 50, roi);
            ip._BuildRegions(64, 50, 8, roi);
            ip._BuildForeBackHistograms(roi.PixelCount, 50, false);
            ip._BuildClusters(roi, 50, 3, 50, 50, 50);
            ip.AddColorFilter(CountMode.Auto, "", 50);
            ip.AssignClusterLayers();
            ip.BuildLayerBlobs(1);
            ip.BuildItemLists(ShapeMode.Profile, true, 200, 0.5f, 0.5f, 1f, 0.3f);
        }, null);
        // Returns the number of items in the first colour filter that pass validation within the
        // counting circle.
        return ip.colorFilterList[0].shapeFilter.ValidateItems(roi, 100, 2);
    }

    [Fact]
    public void CountsTheDisksDrawnOnAPlate()
    {
        Assert.Equal(12, Count(Plate(400, 12, 16), 380));
    }
}

public class ProcessToolsRuleTests
{
    [Fact]
    public void TouchingDisksAreSplitByTheShapeStage()
    {
        // Plate draws no disks here. The first two 24 px disks overlap by 4 px (x 150–174 and
        // 170–194), and the third stands apart.
        Bitmap bmp = ColonyCountTests.Plate(400, 0, 0);
        using (Graphics g = Graphics.FromImage(bmp))
        {
            Brush dark = new SolidBrush(Color.FromArgb(120, 60, 40));
            g.FillEllipse(dark, 150, 150, 24, 24);
            g.FillEllipse(dark, 170, 150, 24, 24);
            g.FillEllipse(dark, 250, 250, 24, 24);
        }
        Assert.Equal(3, ColonyCountTests.Count(bmp, 380));
        // The overlapping pair must count as two colonies, with exactly one joint recorded.
        Assert.Single(ImageProcess.ip.colorFilterList[0].countJoint);
    }

    [Fact]
    public void RegionShapesAndSetOperationsCountTheirPixels()
    {
        Size size = new Size(200, 200);
        ImageROI whole = ImageROI.FromSizeAndMargin(size, 0), circle = ImageROI.Circle(size, 0, 0, 100);
        ImageROI ring = ImageROI.Ring(size, 0, 0, 100, 50);
        // Circle and Ring take diameters around the image centre. A diameter of 100 gives π·50² ≈
        // 7854 pixels, and the 100/50 ring keeps three quarters of that, so point (40, 0) lies in
        // the ring and the centre does not.
        Assert.Equal(40000, whole.PixelCount);
        Assert.InRange(circle.PixelCount, 7854 * 0.97, 7854 * 1.03);
        Assert.InRange(ring.PixelCount, circle.PixelCount * 3 / 4 - 150, circle.PixelCount * 3 / 4 + 150);
        Assert.True(circle.Contains(new PointF(0, 0)) && !ring.Contains(new PointF(0, 0)) && ring.Contains(new PointF(40, 0)));
        ImageROI and = ImageROI.AndRegion(circle, ring);
        Assert.Equal(ring.PixelCount, and.PixelCount);
        ImageROI hole = circle.Clone();
        hole.AndNotRegionToRegion(ring);
        Assert.Equal(circle.PixelCount - ring.PixelCount, hole.PixelCount);
        hole.OrRegionToRegion(ring);
        Assert.Equal(circle.PixelCount, hole.PixelCount);
        ImageROI diamond = new ImageROI(new[] { 35, 10, 35, 60 }, new[] { 20, 45, 70, 45 }, size);
        // The diamond spans 50 px on each diagonal, so its area is 50 × 50 / 2 = 1250.
        Assert.InRange(diamond.PixelCount, 1250 - 60, 1250 + 60);
        Assert.Equal(60, Angle.PI3.Deg, 3);
    }

    [Fact]
    public void HistogramClustersFollowTheDrawnColours()
    {
        Bitmap bmp = ColonyCountTests.Plate(400, 16, 16);
        using (Graphics g = Graphics.FromImage(bmp))
            for (int i = 0; i < 4; i++)
                g.FillEllipse(new SolidBrush(Color.FromArgb(40, 90, 160)), 110 + 50 * i, 320, 14, 14);
        ColonyCountTests.Count(bmp, 380);
        var clusters = ImageProcess.ip.foreHistogram.clusterList;
        // Clusters come in decreasing order of pixel count. The 16 brown disks outweigh the 4 blue
        // ones, so the first cluster is the reddish one.
        Assert.True(clusters.Count >= 2);
        for (int i = 1; i < clusters.Count; i++)
            Assert.True(clusters[i - 1].pxlCount >= clusters[i].pxlCount);
        Color first = ImageProcess.Rgb8ToWinColor(clusters[0].rgb8Avg);
        Assert.True(first.R > first.B, "the largest cluster holds the brown disks");
        Assert.Contains(clusters, c => ImageProcess.Rgb8ToWinColor(c.rgb8Avg).B > ImageProcess.Rgb8ToWinColor(c.rgb8Avg).R);
        int layers = Layer.list.Count;
        Layer split = new Layer(null, new System.Collections.Generic.List<int> { 1, 2 });
        // A new layer joins Layer.list and takes the list's former count as its id.
        Assert.Equal((layers + 1, layers), (Layer.list.Count, split.id));
    }
}
