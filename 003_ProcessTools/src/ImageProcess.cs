using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO.Compression;

namespace ProcessTools {
    /// <summary>
    /// Manages image clip ROI defined as contiguous horizontal runs of pixels.
    /// Pixel x,y cordinates assume that x increases eastward and y increases southward.
    /// Many methods use pairs of unsafe pointers stepping incrementally through raw pixels. 
    /// This allows pixel access called "scans" to avoid pixel index calculation and to 
    /// to retain address values between the scans. Such a pair of pointers is named for the 
    /// scan path they describe with 'E' representing eastward ( "to the right") and
    /// "S" representing southward ("down"), with additional uppercase 'N' and/or 'W'
    /// optionally representing northward and/or westward direction if scan pointers take
    /// negative increments.
    /// <para>
    /// Additional fields pInc represent increment along pointered scan path defined as 
    /// (pointerAddressIncrement = destinationPointer - sourcePointer).
    /// The pinc increments are expressed in "int" units and are assumed to be a factor
    /// of pointer increment expressed as "byte" increments. If we expect a composite 
    /// operation of various color spaces over bitmap pixels, we create an appropriate
    /// set of pointers pixel scans with their corresponding increments. 
    /// </para>
    /// Currrent methods assume that clipping always provide at least one pixel buffer 
    /// around the clipping area edges. 
    /// </summary>
    public partial class ImageProcess {
        //////////////////// ring profile caliper
        private static float sqrt2;
        /// <summary>
        /// Static, and set by CircleCalibration from circError_pc. Compatible and IsCandidate read
        /// this field, not GetCircle's parameter of the same name, so CircleCalibration must run
        /// before they are used.
        /// </summary>
        private static float circRat;
        public float maxOff;        // maximum offset from measured nominal position, in pixels
        public float radTol_pc;                // required radius tolerance as a percentage 
        public float circError_pc;     // maximum which points can deviate from circle
        public float gradThr_pc;       // gradientThreshold as percentage of normal
        public int smoothing;       // radius of gradient smoothing operators

        internal CalCircle circle;  // result of caliper calibration 

        /// <summary>
        /// Sum of the smoothing kernel's coefficients. CircleCalibration sets it to fRidgeE, used
        /// here only as the number 256, so every profile value is a brightness difference scaled by
        /// 256.
        /// </summary>
        private int gradDen;

        private int minGrad;
        private int[] grad0;
        private int[] grad1;
        private int[] grad2;
        private int[] grad3;
        private int[] grad4;
        private int[] grad5;
        private int[] grad6;
        private int[] grad7;
        private List<float> peaks0;
        private List<float> peaks1;
        private List<float> peaks2;
        private List<float> peaks3;
        private List<float> peaks4;
        private List<float> peaks5;
        private List<float> peaks6;
        private List<float> peaks7;
        private List<float> lines0;
        private List<float> lines1;
        private List<float> lines2;
        private List<float> lines3;
        private List<float> lines4;
        private List<float> lines5;
        private List<float> lines6;
        private List<float> lines7;
        private List<CalCircle> candidates;
        private List<LinePair> pairs04;
        private List<LinePair> pairs15;
        private List<LinePair> pairs26;
        private List<LinePair> pairs37;


        /// <summary>
        /// This method is written for demonstration and testing of gradient analysis and
        /// is positioned for an initial stage of work with a new image. When illumination
        /// and camera are positioned to capture a distinct calibration ring, the best 
        /// circles are calculated as dimensions are measured along 8 ray-lengths. The result 
        /// offX, offY is the central offset from that represents geometric center of the 
        /// 8 best ray lengths; min/maxRad are the nominal and maximum radii. These results
        /// can be used to improve the next parameter settings.
        /// </summary>
        public unsafe void CircleCalibration(float nomRad, out float offX, out float offY, out float minRad, out float maxRad) {
            gradDen = fRidgeE;      // for higher resolution format
            // Threshold in the same scale as the profiles. A gradThr_pc of 50 gives 15 × 256 =
            // 3840, reached by a change of 15 per step in R+G+B that holds across the whole kernel
            // width.
            minGrad = (int)(15 * gradDen * gradThr_pc / 50f);
            circRat = circError_pc / 100f;
            sqrt2 = (float)Math.Sqrt(2);
            // Locking as Format32bppArgb makes every pixel exactly one int, so the int pointer and
            // the whole-pixel increments below address pixels directly. The finally block unlocks
            // the bitmap even when a ray or the fit throws.
            BitmapData bmpData = sourceBmp.LockBits(new Rectangle(Point.Empty, sourceBmp.Size), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            int* pBmp = (int*)bmpData.Scan0;
            try {
                // raw gradients
                int w2 = width / 2 - smoothing, h2 = height / 2 - smoothing, d2 = Math.Min(w2, h2);
                // ptr0 is the pixel index of the image centre. The increments 1, width+1, width,
                // width−1, −1, −width−1, −width and −width+1 step E, SE, S, SW, W, NW, N and NE,
                // with y growing southward. This makes ray d and ray d+4 opposite and matches the
                // dir8 indices.
                int ptr0 = height / 2 * width + width / 2;
                // scan North
                grad0 = GradProfile(pBmp, ptr0, 1, w2, smoothing, gradDen);
                // Each ray becomes a gradient profile, then signed extremum positions, then ring
                // line positions. All of these are in sample steps from the centre, and on
                // diagonal rays one step is sqrt2 pixels.
                peaks0 = CollectPeaks(grad0, minGrad);
                lines0 = GetLines(true, peaks0);
                grad1 = GradProfile(pBmp, ptr0, width + 1, d2, smoothing, gradDen);
                peaks1 = CollectPeaks(grad1, minGrad);
                lines1 = GetLines(true, peaks1);
                grad2 = GradProfile(pBmp, ptr0, width, h2, smoothing, gradDen);
                peaks2 = CollectPeaks(grad2, minGrad);
                lines2 = GetLines(true, peaks2);
                grad3 = GradProfile(pBmp, ptr0, width - 1, d2, smoothing, gradDen);
                peaks3 = CollectPeaks(grad3, minGrad);
                lines3 = GetLines(true, peaks3);
                // For negative increments GradProfile starts one step further out. This keeps
                // index ix on these rays between the samples ix and ix+1 steps from the centre,
                // against ix−1 and ix on the positive rays.
                grad4 = GradProfile(pBmp, ptr0, -1, w2, smoothing, gradDen);
                peaks4 = CollectPeaks(grad4, minGrad);
                lines4 = GetLines(true, peaks4);
                grad5 = GradProfile(pBmp, ptr0, -width - 1, d2, smoothing, gradDen);
                peaks5 = CollectPeaks(grad5, minGrad);
                lines5 = GetLines(true, peaks5);
                grad6 = GradProfile(pBmp, ptr0, -width, h2, smoothing, gradDen);
                peaks6 = CollectPeaks(grad6, minGrad);
                lines6 = GetLines(true, peaks6);
                grad7 = GradProfile(pBmp, ptr0, -width + 1, d2, smoothing, gradDen);
                peaks7 = CollectPeaks(grad7, minGrad);
                lines7 = GetLines(true, peaks7);
                // offTol is at least height/30 pixels, with integer division: 480 rows give 16. It
                // fills GetCircle's radius-tolerance slot and maxOff fills its offset-tolerance
                // slot. The nominal centre is the image centre.
                float radTol = nomRad * radTol_pc / 100f;
                float offTol = (float)Math.Max(radTol, height / 30);
                circle = GetCircle(nomRad, 0, 0, offTol, maxOff, circRat);
                // The fitted radius range only has to overlap the band nomRad ± radTol. With
                // nomRad 100 and radTol_pc 5, a circle spanning 96..108 passes.
                if (circle != null && circle.minRad < nomRad + radTol && circle.maxRad > nomRad - radTol) {
                    // offs is indexed by ray direction, so entry 0 is the shift along the east ray
                    // (+x) and entry 2 along the south ray (+y).
                    offX = circle.offs[0];
                    offY = circle.offs[2];
                    maxRad = circle.maxRad;
                    minRad = circle.minRad;
                    return;
                } else {
                    // The field is cleared on failure so no earlier fit survives. Zero outputs,
                    // including a zero radius, mark the failure to callers.
                    circle = null;
                    offX = offY = maxRad = minRad = 0;
                    return;
                }
            } finally {
                sourceBmp.UnlockBits(bmpData);
            }
        }
        /// <summary>
        /// True if the sizes of diameters differ by less than a constant fraction circRat.
        /// </summary>
        private bool Compatible(float diam0, float diam1) {
            // Relative difference test. Chords of 100 and 104 with circRat 0.05 give 4 / 204 ≈
            // 0.02, which passes. Two zero chords give NaN, which fails.
            return Math.Abs(diam0 - diam1) / (diam0 + diam1) < circRat;
        }
        /// <summary>
        /// True if the candidate circles list already contains a circle compatible with
        /// respective line pairs.
        /// </summary>
        private bool IsCandidate(LinePair pair0, int dir0, LinePair pair1, int dir1) {
            // Linear search over all candidates so far. A seed is treated as found when both of
            // its pair offsets lie within circRat × radius of one existing circle.
            foreach (CalCircle c in candidates) {
                if (Math.Abs(c.offs[dir0] - pair0.off) < circRat * c.rad && Math.Abs(c.offs[dir1] - pair1.off) < circRat * c.rad) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Try to calculate a best fit circle to intersect lines in specified list representing dark-to-bright
        /// and bright-to-dark gradient transitions.
        /// </summary>
        /// <param name="nomRad">Nominal radius of expected circle</param>
        /// <param name="nomOffX">Horizontal offset of expected center from image center.</param>
        /// <param name="nomOffY">Vertical offset of expected center from image center.</param>
        /// <param name="radTol">Tolerated circle radius deviation from nominal.</param>
        /// <param name="offTol">Maximum center offset allowed from nominal offsets.</param>
        /// <returns>The best candidate circle, or null if none is found.</returns>
        private CalCircle GetCircle(float nomRad, float nomOffX, float nomOffY, float radTol, float offTol, float circRat) {
            // Diagonal rays step one pixel in x and in y, so a radius in their steps is radius /
            // sqrt2. Nominal 100 with tolerance 5 gives 95..105 on axial rays and about 67.2..74.2
            // on diagonal rays.
            float minD = nomRad - radTol;
            float maxD = nomRad + radTol;
            float minO = minD / sqrt2;
            float maxO = maxD / sqrt2;
            // y offset of 0 degree profile must be between these bounds:
            float minOy0 = nomOffX - offTol;
            float maxOy0 = nomOffX + offTol;
            // y offset of 2 degree profile must be between these bounds:
            float minOy2 = nomOffY - offTol;
            float maxOy2 = nomOffY + offTol;
            // y offset of 1 degree profile and y offset of 3 degree profile must be
            // between these bounds:
            float cent13 = (nomOffX + nomOffY) / 2;
            float half13 = (-nomOffX + nomOffY) / 2;
            float mm = offTol / sqrt2;
            float minOy1 = cent13 - mm;
            float maxOy1 = cent13 + mm;
            float minOy3 = half13 - mm;
            float maxOy3 = half13 + mm;

            // Pairs are formed only between opposite rays, so each pair measures one diameter. An
            // empty line list on either ray leaves that axis without pairs.
            pairs04 = PairsInRange(0, lines0, lines4, minD, maxD, minOy0, maxOy0);
            pairs15 = PairsInRange(1, lines1, lines5, minO, maxO, minOy1, maxOy1);
            pairs26 = PairsInRange(2, lines2, lines6, minD, maxD, minOy2, maxOy2);
            pairs37 = PairsInRange(3, lines3, lines7, minO, maxO, minOy3, maxOy3);

            // two dimensions in adjacent directions are enough to define a circle;
            // all four directions define four intersecting circles for fitting
            // one circle.
            // Note that specific lines can be included or not included in any non-zero
            // number of existing candidate circles. 
            candidates = new List<CalCircle>();
            CalCircle circle = null;
            CalCircle bestCircle;
            // Each block seeds a circle from pairs on two different axes, then offers every single
            // line of the four remaining rays to it. This first block adds its seeds unchecked,
            // while the later blocks skip seeds matching a circle already found.
            if (pairs04.Count > 0 && pairs26.Count > 0) {
                foreach (var line0 in pairs04) {
                    foreach (var line2 in pairs26) {
                        if (Compatible(line0.chord, line2.chord)) {
                            circle = new CalCircle(line0, 0, line2, 2);
                            foreach (var line1 in lines1) {
                                circle.TryLine(line1, 1);
                            }
                            foreach (var line3 in lines3) {
                                circle.TryLine(line3, 3);
                            }
                            foreach (var line5 in lines5) {
                                circle.TryLine(line5, 5);
                            }
                            foreach (var line7 in lines7) {
                                circle.TryLine(line7, 7);
                            }
                            candidates.Add(circle);
                        }
                    }
                }
            }
            if (pairs15.Count > 0 && pairs37.Count > 0) {
                foreach (var line1 in pairs15) {
                    foreach (var line3 in pairs37) {
                        if (Compatible(line1.chord, line3.chord) && !IsCandidate(line1, 1, line3, 3)) {
                            circle = new CalCircle(line1, 1, line3, 3);
                            foreach (var line0 in lines0) {
                                circle.TryLine(line0, 0);
                            }
                            foreach (var line2 in lines2) {
                                circle.TryLine(line2, 2);
                            }
                            foreach (var line4 in lines4) {
                                circle.TryLine(line4, 4);
                            }
                            foreach (var line6 in lines6) {
                                circle.TryLine(line6, 6);
                            }
                            candidates.Add(circle);
                        }
                    }
                }
            }
            if (pairs04.Count > 0 && pairs15.Count > 0) {
                foreach (var line0 in pairs04) {
                    foreach (var line1 in pairs15) {
                        // Diagonal chords are counted in diagonal steps, so they are scaled by
                        // sqrt2 before being compared with an axial chord.
                        if (Compatible(line0.chord, line1.chord * sqrt2) && !IsCandidate(line0, 0, line1, 1)) {
                            circle = new CalCircle(line0, 0, line1, 1);
                            foreach (var line2 in lines2) {
                                circle.TryLine(line2, 2);
                            }
                            foreach (var line3 in lines3) {
                                circle.TryLine(line3, 3);
                            }
                            foreach (var line6 in lines6) {
                                circle.TryLine(line6, 6);
                            }
                            foreach (var line7 in lines7) {
                                circle.TryLine(line7, 7);
                            }
                            candidates.Add(circle);
                        }
                    }
                }
            }
            if (pairs04.Count > 0 && pairs37.Count > 0) {
                foreach (var line0 in pairs04) {
                    foreach (var line3 in pairs37) {
                        if (Compatible(line0.chord, line3.chord * sqrt2) && !IsCandidate(line0, 0, line3, 3)) {
                            circle = new CalCircle(line0, 0, line3, 3);
                            foreach (var line1 in lines1) {
                                circle.TryLine(line1, 1);
                            }
                            foreach (var line2 in lines2) {
                                circle.TryLine(line2, 2);
                            }
                            foreach (var line5 in lines5) {
                                circle.TryLine(line5, 5);
                            }
                            foreach (var line6 in lines6) {
                                circle.TryLine(line6, 6);
                            }
                            candidates.Add(circle);
                        }
                    }
                }
            }
            if (pairs15.Count > 0 && pairs26.Count > 0) {
                foreach (var line1 in pairs15) {
                    foreach (var line2 in pairs26) {
                        if (Compatible(line1.chord * sqrt2, line2.chord) && !IsCandidate(line1, 1, line2, 2)) {
                            circle = new CalCircle(line1, 1, line2, 2);
                            foreach (var line0 in lines0) {
                                circle.TryLine(line0, 0);
                            }
                            foreach (var line3 in lines3) {
                                circle.TryLine(line3, 3);
                            }
                            foreach (var line4 in lines4) {
                                circle.TryLine(line4, 4);
                            }
                            foreach (var line7 in lines7) {
                                circle.TryLine(line7, 7);
                            }
                            candidates.Add(circle);
                        }
                    }
                }
            }
            if (pairs26.Count > 0 && pairs37.Count > 0) {
                foreach (var line2 in pairs26) {
                    foreach (var line3 in pairs37) {
                        if (Compatible(line2.chord, line3.chord * sqrt2) && !IsCandidate(line2, 2, line3, 3)) {
                            circle = new CalCircle(line2, 2, line3, 3);
                            foreach (var line0 in lines0) {
                                circle.TryLine(line0, 0);
                            }
                            foreach (var line1 in lines1) {
                                circle.TryLine(line1, 1);
                            }
                            foreach (var line4 in lines4) {
                                circle.TryLine(line4, 4);
                            }
                            foreach (var line5 in lines5) {
                                circle.TryLine(line5, 5);
                            }
                            candidates.Add(circle);
                        }
                    }
                }
            }
            if (candidates.Count == 0) {
                return null;
            }
            if (candidates.Count == 1) {
                return candidates[0];
            }
            // Most crossings wins. Among equal counts, the radius nearest nomRad wins. List.Sort
            // is not stable, so when counts and radius distances both tie, the winner is not fixed
            // by insertion order.
            candidates.Sort(DecreasingPoints);
            bestCircle = candidates[0];
            // After sorting, the first lower crossCount ends the run of ties, so the loop can stop
            // there.
            for (int ix = 1; ix < candidates.Count; ix++) {
                if (candidates[ix].crossCount == bestCircle.crossCount) {
                    if (Math.Abs(candidates[ix].rad - nomRad) < Math.Abs(bestCircle.rad - nomRad)) {
                        bestCircle = candidates[ix];
                    }
                } else
                    break;
            }
            return bestCircle;

        }

        /// <summary>
        /// Descending order of crossCount.
        /// </summary>
        private int DecreasingPoints(CalCircle circ0, CalCircle circ1) {
            return circ1.crossCount - circ0.crossCount;
        }

        /// <summary>
        /// Builds a list of LinePair in specified direction including each possible pair of lines for which the 
        /// radii fall in the specified radius range and the offset falls in a specified offset range.
        /// </summary>
        private List<LinePair> PairsInRange(int dir, List<float> rad0List, List<float> rad1List, float minRad, float maxRad, float minOff, float maxOff) {
            // For a position a on ray d and b on the opposite ray, (a + b)/2 is the radius and (a
            // − b)/2 is the centre shift toward ray d. For example, a = 105 and b = 95 give radius
            // 100 and shift +5. Every combination inside both ranges is kept, so n and m lines can
            // give up to n × m pairs.
            List<LinePair> listOut = new List<LinePair>();
            for (int ix0 = 0; ix0 < rad0List.Count; ix0++) {
                for (int ix1 = 0; ix1 < rad1List.Count; ix1++) {
                    float off = (rad0List[ix0] + rad1List[ix1]) / 2;
                    float orad = (rad0List[ix0] - rad1List[ix1]) / 2;
                    if (off >= minRad && off <= maxRad && orad >= minOff && orad <= maxOff) {
                        listOut.Add(new LinePair(dir, rad0List[ix0], rad1List[ix1]));
                    }
                }
            }
            return listOut;
        }
        /// <summary>
        /// Calculates an array of (rad+1) integers to some integer multiple given by "weight".
        /// The Gauss coefficients approximate the discrete convolution of a rectangle width
        ///   (2*rad+1) by itself k times.
        ///  As k increases from k=1 the kernal produces an increasingly smooth surface. 
        ///  As k increases the kernel sequence becomes symmetric to avoid directional bias.
        ///  Normalization is performed so that the sum of the 2*rad+1 elements is equal to
        ///  the value of the int argument "weight" period Larger values of "weight" require 
        ///  less scaling when evaluating the filter.
        /// </summary>
        /// <param name="k">Number of repeated convolutions</param>
        /// <param name="rad">Bounds parameter -rad <= i < rad for index of array of Gauss coefficients.</param>
        /// <param name="weight">Coefficient values sum to weight.</param>
        /// <returns></returns>
        private int[] GaussCoefs(int k, int rad, int weight) {
            double[] x = new double[rad + 1];
            // x[i] = k^(−i²/rad²), so the outermost coefficient is 1/k of the centre one, a
            // quarter for k = 4. With rad = 0 this evaluates to −Infinity without an exception,
            // and the kernel is the single value weight.
            double reduce = -Math.Log(k) / (rad * rad);     // negative natural log of k
            double sum = 1.0;
            x[0] = 1.0;
            for (int ix = 1; ix <= rad; ix++) {
                x[ix] = Math.Exp(ix * ix * reduce);
                sum += 2 * x[ix];
            }
            // Example with k = 4, rad = 2, weight = 256. x = 1, 0.7071, 0.25 and sum = 2.914, so
            // coef = 87.85. The output is 88, 62, 22, and 88 + 2·62 + 2·22 = 256.
            double coef = weight / sum;
            int[] output = new int[rad + 1];
            int tot = output[0] = (int)Math.Round(coef);
            for (int ix = 1; ix <= rad; ix++) {
                tot += 2 * (output[ix] = (int)Math.Round(coef * x[ix]));
            }
            // The rounding remainder goes to the centre coefficient, so the full symmetric kernel
            // of 2·rad+1 values sums exactly to weight.
            output[0] += weight - tot;
            return output;
        }
        /// <summary>
        /// This is a crude low-pass filter to smooth the peaks and valleys.
        /// For a larger image we expect to want a larger radius of smoothing.
        /// The gradient is in an arbitrary integer scale; we embed result
        /// in an integer with gradDen = ((byte)(~0)) << gradNumShift;
        /// The result encodes 16777216 * gradient; this should
        /// allow ready visual evaluation and also avoids the high cost of
        /// floating arithmetic.
        /// </summary>
        private unsafe int[] GradProfile(int* pBmp, int centDisp, int incD, int count, int rad, int gradDen) {
            int[] output = new int[count];
            // k = 4 fixes the edge-to-centre ratio at a quarter. gradDen sets the scale of every
            // output value.
            int[] co = GaussCoefs(4, rad, gradDen);
            centDisp = incD > 0 ? centDisp + rad * incD : centDisp + (rad + 1) * incD;
            // Brightness is the sum of the three low bytes of the ARGB int, 0..765. Alpha is
            // ignored.
            int prev = (byte)pBmp[centDisp] + (byte)(pBmp[centDisp] >> 8) + (byte)(pBmp[centDisp] >> 16);
            int ix = rad + 1;
            int ptr = centDisp + incD;
            // The bound keeps ix + rad inside the array. Entries near either end collect only part
            // of the kernel and stay small or zero.
            while (ix < count - rad) {
                int color = (byte)pBmp[ptr] + (byte)(pBmp[ptr] >> 8) + (byte)(pBmp[ptr] >> 16);
                int diff = color - prev;
                // Each outward brightness step is spread over ix−rad..ix+rad with the kernel
                // weights, which convolves the first difference with the kernel. Falling
                // brightness gives negative values and rising gives positive. At most 765 × weight
                // per sample, which fits in an int.
                output[ix] += co[0] * diff;
                for (int ic = 1; ic <= rad; ic++) {
                    int cc = co[ic] * diff;
                    output[ix - ic] += cc;
                    output[ix + ic] += cc;
                }
                prev = color;
                ix++;
                ptr += incD;
            }
            return output;
        }
        /// <summary>
        /// Works through a gradient profile relative to a minimum level to create a
        /// list of positive peak and negative valleys with the requirement that peaks
        /// and valleys must be separated by at least 2% of the height of the image.
        /// At each interval of gradient extremum, the greater peak is chosen; if no
        /// peak exists, the lesser valley value is chosen. Locations are choices of
        /// the integer index of the profile compared.
        /// </summary>
        /// <param name="profile">Gradient profile.</param>
        /// <param name="minLvl">Signal to react to.</param>
        /// <returns>A list of alternating signed numbers representing valley negative and positive peaks.</returns>
        private List<float> CollectPeaks(int[] profile, int minLvl) {
            // Positions are stored signed: +ix for a peak and −ix for a valley. Index 0 is never
            // examined, so a stored 0 cannot occur and the sign is never ambiguous.
            List<float> peaks = new List<float>();
            // consecutive peaks or valleys must be separated by resolution
            int res = height / 50;
            // at least the first needs testing.
            int minSep = res;
            // this variable is zero or has the sign of the lower peak or valley
            int prev = 0;
            // minSep counts samples since the last kept extremum. Starting it at res makes the
            // first extremum found always count as far enough.
            for (int ix = 1; ix < profile.Length - 1; ix++) {
                minSep++;
                int val = profile[ix];
                // A local maximum of |value|, strictly above its left neighbour and at least its
                // right one, so a flat top is taken at its first sample. The first and last
                // entries are never tested.
                if (Math.Abs(val) >= Math.Abs(minLvl) && Math.Abs(val) > Math.Abs(profile[ix - 1]) && Math.Abs(val) >= Math.Abs(profile[ix + 1])) {
                    // The precedence is (prev > 0) ^ (val > 0). A sign change is always kept
                    // however close it is, while a same-sign extremum within res only competes
                    // with the last entry.
                    if (minSep > res || prev > 0 ^ val > 0) {
                        peaks.Add(val > 0 ? ix : -ix);
                        minSep = 0;
                        prev = val;
                    } else if (Math.Abs(val) > Math.Abs(prev)) {
                        peaks[peaks.Count - 1] = val > 0 ? ix : -ix;
                        minSep = 0;
                        prev = val;
                    }
                }
            }
            return peaks;
        }
        /// <summary>
        /// Searches through a list of peaks and valleys as floating data with fractional
        /// resolution, matching a valley with negative sign with its subsequent
        /// peak, then creating a list of locations in the middle of each
        /// such match. Valley-to-peak and peak-to-valley differences must be relatively small. 
        /// Assumes gradient profiles starting at light background, ending at
        /// light background with dark objects in the middle. Presumably works in reverse for
        /// bright objects imaged on dark background.
        /// </summary>
        private List<float> GetLines(bool dark, List<float> peaks) {
            // With height 1000, res is 20 samples. A valley and the following peak must lie closer
            // than this to form a line.
            int res = height / 50; // minimum valley width
            List<float> lines = new List<float>();
            float valley = 0;
            for (int ix = 0; ix < peaks.Count; ix++) {
                if (dark) {
                    // A later valley overwrites an earlier one, so only the valley directly before
                    // a peak can pair with it.
                    if (peaks[ix] < 0) {
                        valley = -peaks[ix];
                    } else {
                        // The line lies midway between the falling and rising edges: a valley at
                        // 40 and a peak at 52 give 46.
                        if (valley > 0 && (peaks[ix] - valley) < res) {
                            lines.Add((peaks[ix] + valley) / 2);
                        }
                        // Every peak clears the valley, so a peak with no valley before it adds
                        // nothing and each valley pairs at most once.
                        valley = 0;
                    }
                }
            }
            return lines;
        }
        //////////////// end ring profile caliper /////////////////



        /// <summary>
        /// This should not change after construction.
        /// </summary>
        public List<ColorFilter> colorFilterList;

        /// <summary>
        /// Masks for 8-bit bytewise "gradRgb" arrays, with 6 bits out of 24 dedicated to 
        /// "gradient direction" overlaps into three differently colored 
        /// beginnings of the next byte. Note that gradient direction
        /// is expressed as int counts of 256 per turn, never resulting in 
        /// dithering, so an int value suffices.
        /// </summary>
        public const int mGradDir = 0x0ff0000, sGradDir = 16;
        /// <summary>
        /// A ImageRoi covering the entire clip region.
        /// </summary>
        internal ImageROI largeROI;

        /// <summary>
        /// Painting surface which can be used to modify some the pixels in a
        /// bitmap explicitly for supplementing "clipping" and creation of
        /// dilations and erosions.
        /// </summary>
        public int[] markMap;
        public unsafe int* pMark, pMarkE, pMarkSE, pMarkS, pMarkSW, pMarkW, pMarkNW, pMarkN, pMarkNE;
        public int incE, incSE, incS, incSW, incW, incNW, incN, incNE;
        /// <summary>
        /// If false, the methods from GetPxlScansIVDrc to GetPxlScansDistDrc
        /// will build IV's vectors instead of pointers.
        /// </summary>
        public bool pointerProcessing;

        public int nodeToPxlNE, nodeToPxlSE, nodeToPxlSW, nodeToPxlNW;

        /// <summary>
        /// Scans from node to nodee node amd the node in the direction indicated.
        /// </summary>
        public int pxlToNodeNE, pxlToNodeSE, pxlToNodeSW, pxlToNodeNW;

        /// <summary>
        /// Pxl index increments to 4 adjacent pixels.
        /// </summary>
        public int[] dir4Inc;
        /// <summary>
        /// Pxl index increments to 8 adjacent pixels.
        /// </summary>
        public int[] dir8Inc;

        /// <summary>
        /// Pxl index increments from a node pixel to each dual pixel in the
        /// two scan directions to each side.
        /// </summary>
        public int[] pxlToNodeInc;
        /// This is etc for one point to right (clockwise), one out of plane for ascending
        /// and another out of plane for descending, and left, back to the original connection.
        public int[] pxlToRightNode;
        public int[] pxlToLeftNode;
        public int[] pxlToFrontRightNode;
        public int[] pxlToFrontLeftNode;
        public int[] pxlToBackRightNode;
        public int[] pxlToBackLeftNode;
        public int[] nodeToPxlInc;
        public int[] nodeToRightPxl;
        public int[] nodeToLeftPxl;
        public int[] nodeToFrontRightPxl;
        public int[] nodeToFrontLeftPxl;
        public int[] nodeToBackRightPxl;
        public int[] nodeToBackLeftPxl;

        /// <summary>
        /// Map of the gradient magnitude (length of the vector in 6-bit-per-color-channel
        /// packed as 0x00rgb00 and is placed in bits 23-16 of gradX and gradY.
        /// </summary>
        public int[] gradModMap;


        /// <summary>
        /// Encoding of colors as 
        /// </summary>
        public int[] clr10Map;
        public int[] gradVectMap;

        public Point[] dir4Vect;
        public Point[] dir8Vect;
        /// <summary>
        /// Pointer into clr10Map, can be used to start pxl scans from various
        /// compass directions.
        /// </summary>
        public unsafe int* pClr10, pClr10E, pClr10SE, pClr10S, pClr10SW, pClr10W, pClr10NW, pClr10N, pClr10NE;
        /// <summary>
        /// Not set by a method; This pointer is meant to be used with matching pointers 
        /// </summary>
        public unsafe int* pGradRgb, pGradXY, pGradModE, pGradModSE, pGradModS, pGradModSW, pGradModW, pGradModNW, pGradModN, pGradModNE;

        private List<int> markList;

        private static SortedList<int, List<ColorDif>> hemisphereList;

        public unsafe int* pColor, pColorN, pColorS, pColorE, pColorW, pColorNE, pColorNW, pColorSE, pColorSW;
        public unsafe byte* pCR, pCG, pCB, /* ptrs to r,g,b array bytes */
            pNR, pNG, pNB, /* likewise for north pointed blob scan */
            pWR, pWG, pWB; /* likewise for west pointed blob scan */
        /// <summary>
        /// Flags an individual pixel with a foreground tag if inside 
        /// at least one bounding box and foreground color.
        /// </summary>
        public unsafe int*
            pFlag, pFlagE, pFlagS, pFlagW, pFlagN,
            pFlagNE, pFlagSE, pFlagSW, pFlagNW,
            pFlagNN, pFlagSS, pFlagEE, pFlagWW,
            pFlagNNE, pFlagSSE, pFlagSSW, pFlagNNW,
            pFlagNEE, pFlagSEE, pFlagSWW, pFlagNWW,
            pFlagnw, pFlagne, pFlagse, pFlagsw;
        public int[] flagMap;
        /// <summary>
        /// This is assigned the dimensions of the image.
        /// </summary>
        public ImageROI imageClipROI;

        /// <summary>
        /// When applied to an edgel assigned as a ridge, the fields
        /// fRidgeE, fRidgeS, fRidgeW, fRidgeN describe the direction curvature to surrounding
        /// further pixels on the bitmap. A zero in bits of {fRidgeE, fRidgeS, fRidgeW, fRidgeN}
        /// must be interpreted as negative slope. We do not assert a downslope testinterpretation for ridge detection
        /// because integer mid-ridge values must have identifiable 0 in one or both of 
        /// fRidgeE/fRidgeS. For convenience of masking, the ridge descriptors are defined in
        /// quadrants clockwise from the north ie NE, SE, SW, NW, N, E, S, W. For example ridgeConfig[3]
        /// would describe the "N" ridge which should rarely appear so it should not invoke cacheing.
        /// ridgeConfig is invoked only when marking ridge flags and when "flooding" across a maximum
        /// gradient ridge to mark other pixels along the maximum until another gradient slope contour
        /// is encountered. The relevent descriptors are for readability.
        /// </summary>
        public const int fPxl = 1;
        public const int fPxlFlat = 2; //gradModE+gradMode
        public const int fPxlCrest = 4; //gradModE >= 0 and gradMode < 0
        public const int fPxlGradPit = 8; //gradMode >= 0 and gradMode < 0
        public const int mGradDownDir = 0x07 << sGradDownDir;
        public const int sGradDownDir = 4;

        public const int fFixed = 0x080;// When fPxlCrest | fPxlGradPit and intent is to
                                        // highlight the value, blobSmoothing can be minimized,
                                        // ie blobColor2=blobColor (also the blobColor3Map should
                                        // not apply, even though the used descriptor == 
                                        // (fLock| sMode2Blob) may be applied under both
                                        // gradMode conditions).

        // It is presumed that each Crest flagged pixel is invariably intended as an
        // edge location. In the simple case, when the color on a line segment crossing
        // the edge heavily favors foreground colors on one side of the edge and favors
        // background on the other side, we would expect a conistent association of
        // the average of the two scan points around the ge and positioned at around a
        // half pixel offset on the low intensity side of the edge, which will have
        // one distinctive relationship to the RidgeEW and RidgeNS and the reverse to
        // the other. When the gradient is sufficient, the edges can be assigned from
        // and edges axis points

        public const int fRidgeE = 0x100, fRidgeS = 0x200, fRidgeW = 0x400, fRidgeN = 0x800, mRidge = 0x0f00;
        public static int[] fRidge;

        // this wants to be constants, and it is possible to accumulate just a downhill[4] int array
        public const int fDownE = 0x1000, fDownS = 0x2000, fDownW = 0x4000, fDownN = 0x8000;
        public static int[] fDown;

        /// <summary>
        /// Whenever we update a ridge and the surrounding potential ridge pixels, we should
        /// trim the ridge only if the ridge and surroundings are sufficiently complete,
        /// and the trimmed ridge must never grow bigger (nor shrink smaller of course).
        /// </summary>
        public const int fTrim = 0x10000000;
        /// <summary>
        /// On debugging: mainly intended for victory lap to 
        /// setting end-TraceDn conditions in preparation of repeat scans, this bit
        /// is set on a path as its number is determined in a path which is known to
        /// reach a maximum.
        /// </summary>
        public const int fRidgeDone = 0x010000, fContVtx = 0x020000, fDistPeak = 0x040000,
          mClearProf = unchecked((int)0xEFF800FF), fHasUpper = 0x080000,
          fDoneE = 0x100000, fPathE = 0x200000, mEdgelE = 0x300000,
          fDoneS = 0x400000, fPathS = 0x800000, mEdgelS = 0xC00000,
          fDoneW = 0x1000000, fPathW = 0x2000000, mEdgelW = 0x3000000,
          fDoneN = 0x4000000, fPathN = 0x8000000, mEdgelN = 0xC000000,
          mEdgel = 0xFF00000, mPathEdges = 0xAA00000, mAllPath = 0xFF00000;
        public static int[] mEdgelType;
        public static int[] mEdgelIsPath;
        public const int sEdgelE = 20, sEdgelS = 22, sEdgelW = 24, sEdgelN = 26;
        public static int[] sEdgelType;
        public unsafe int* pAux, pAuxE, pAuxS, pAuxW, pAuxN, pAuxNE, pAuxSE,
          pAuxSW, pAuxNW;
        public int[] auxMap;
        public unsafe int* pDist, pDistE, pDistSE, pDistS, pDistSW, pDistW,
          pDistNW, pDistN, pDistNE;
        public int[] distMap;
        // Map results of grad analysis
        public const int mN = 0xfff, mK = 0xFFF000, sK = 12;
        public const int fOct0 = 0x1000000, fOct4 = 0x2000000,
          fOct8 = 0x4000000, fOct12 = 0x8000000;
        public const int fAxe = 0x10000000, mOct = 0x1F000000, sOct = 24;
        public const int fEnter = 0x20000000, fLeave = 0x40000000, fHull = unchecked((int)0x80000000);
        public Layer curLayer;
        public bool eventPending;
        public DateTime time0, time1;
        // Index coefficients to 8 directions starting from 0 pointing East
        // and going clockwise. 
        public const int dir4E = 0, dir4S = 1, dir4W = 2, dir4N = 3;
        public const int dir8E = 0, dir8SE = 1, dir8S = 2, dir8SW = 3,
          dir8W = 4, dir8NW = 5, dir8N = 6, dir8NE = 7;
        ////////////////////////////////////////
        public Histogram foreHistogram, backHistogram;

        /// <summary>
        /// Container for all foreground connected component sizes with the
        /// histogmam count each size in the 'radCount' fields and pixels
        /// in the 'area' fields.
        /// </summary>
        private List<Region>[] sizeHistogram;


        public Bitmap sourceBmp;
        public int width, height, pxlCount;
        public string selectionInfo;
        public static int[] SinS, CosS, SinS2, CosS2, SinSCosS, TwoSinSCosS;
        /// <summary>
        /// This is an implementation of the Singleton pattern. This sould not
        /// be used until the constructor has finished executing.
        /// </summary>
        public static ImageProcess ip;
        public static Exception testEx;
        public ColorFilter editFilter {
            get {
                // Any index outside the list, including −1, means no filter is being edited.
                if (editFilterIdx < 0 || editFilterIdx >= colorFilterList.Count) {
                    return null;
                } else {
                    return colorFilterList[editFilterIdx];
                }
            }
        }

        /// <summary>
        /// Defines a new ColoFilter. Any number of filters can be defined before
        /// AssignClusterLayers is called.
        /// </summary>
        public ColorFilter AddColorFilter(CountMode mode, string blobColors, int clrLatitude) {
            // Merge latitude and chroma weight are read from foreHistogram at the time of this
            // call.
            int mergeLat = foreHistogram.mergeLatitude;
            int chromaW = foreHistogram.chromaWeight;
            ColorFilter filter = new ColorFilter(mode, blobColors, clrLatitude, mergeLat, chromaW);
            colorFilterList.Add(filter);
            return filter;
        }
        /// <summary>
        /// This creates cluster map and layer for each color filter.
        /// </summary>
        public void AssignClusterLayers() {
            // Filters are processed in the order they were added.
            for (int cfx = 0; cfx < colorFilterList.Count; cfx++) {
                colorFilterList[cfx].AssignClusterLayers();
            }
        }
        /// <summary>
        /// ColorFilter contains a colorCluster array of blobColors once the histogram has been sufficiently
        /// merged and divided by cluster analysis. The ref blobSmoothing specifies the level of merging, I believe,
        /// as a function of pixel primary component resolution. Storage of listRuns is internal within each cluster;
        /// storage is managed by the layer object. After layers are assigned and the cluster
        /// runs are stored within each cluster, this method invokes the secondary run grouping called "blob merging
        /// and smoothing".
        /// </summary>
        public void BuildLayerBlobs(int blobSmoothing) {
            // foreach over a List throws InvalidOperationException if a filter is added or removed
            // during the loop.
            foreach (ColorFilter filter in this.colorFilterList) {
                filter.BuildBlobs(blobSmoothing);
            }
        }

        /// <summary>
        /// Converts 0x00rrggbb into a compact representation having (R+G+B) in the high order
        /// 10 bits, followed by a 10-bit chroma x and a 10-bit chroma y, each offset by 512.
        /// </summary>
        public static int Rgb8ToLxy(int rgb8) {
            int red, green, blue;
            Rgb8ToRGB8(rgb8, out red, out green, out blue);
            // sEdgelE (20) and fRidgeS (512) serve here only as a shift and an offset. L takes
            // bits 20..29, X + 512 bits 10..19 and Y + 512 bits 0..9.
            int L = red + green + blue;                 // 0 .. 765  10 bits
            int X = (red * 2 - green - blue);           // -510 .. 510
            // 14189 / 8192 ≈ 1.732. For g − b of ±255 this gives Y from −442 to 441, and the
            // arithmetic shift rounds negatives down. Pure red 255 codes as L 255, X 510, Y 0.
            int Y = (green - blue) * 14189 >> 13;       // scaled by 14189 / 8192
            return L << sEdgelE | (X + fRidgeS) << 10 | (Y + fRidgeS);
        }


        /// <summary>
        /// Converts a code precisely representating an RGB8 color as an integer to one which is 
        /// precisely invertible and which is a a composite of 
        /// 10 bits representing illumination (emulating a grayscale) and 10-bit x and 
        /// a 10 bit y axes which represent a precise polar coordinate of hue with constant chromaticity.
        /// </summary>
        public static void LxyToLXY(int lxy, out int light, out int chromaX, out int chromaY) {
            light = (lxy >> sEdgelE) & 0x3ff;
            chromaX = (lxy >> 10 & 0x3ff) - fRidgeS;
            chromaY = (lxy & 0x3ff) - fRidgeS;
        }

        /// <summary>
        /// Square distance in "LxyColor" space with option to prioritize weight of chroma vs lightness.
        /// chromaWeight <= 50
        /// </summary>
        public static int LxyDistSqr(int lxy0, int lxy1, int chromaWeight) {
            int light0, chr0X, chr0Y;
            LxyToLXY(lxy0, out light0, out chr0X, out chr0Y);
            int light1, chr1X, chr1Y;
            LxyToLXY(lxy1, out light1, out chr1X, out chr1Y);
            int dL = light1 - light0;
            int dx = chr1X - chr0X;
            int dy = chr1Y - chr0Y;
            int distChr = intSqrt(dx * dx + dy * dy);
            // chromaWeight 50 weighs lightness and chroma equally, 0 ignores chroma and 100
            // ignores lightness. Integer division truncates each term before squaring.
            int distL = dL * (100 - chromaWeight) / 50;
            distChr = distChr * chromaWeight / 50;
            return distL * distL + distChr * distChr;
        }

        public static int LXYToLxy(int light, int chromaX, int chromaY) {
            return light << sEdgelE | (chromaX + fRidgeS) << 10 | (chromaY + fRidgeS);
        }
        /// <summary>
        /// Converts an Lxy code back to a packed RGB8 color.
        /// </summary>
        public static int LxyToRgb8(int lxy) {
            int L = (lxy >> sEdgelE) & 0x3ff;
            int X = ((lxy >> 10) & 0x3ff) - fRidgeS;
            int Y = (lxy & 0x3ff) - fRidgeS;
            // L + X = 3 × red exactly, so D is the top byte. pi63 is 3(g + b)·8192 and aboveHalf
            // about 3(g − b)·8192. Their sum over 49152 gives the middle byte and their difference
            // the low byte. Input is expected from Rgb8ToLxy, and nothing in this method is
            // clamped.
            int D = (L + X) / 3;
            int red, green;
            long pi63 = (2 * L - X) << 13;
            long aboveHalf = Y * 14189;
            red = (int)((pi63 + aboveHalf) / 49152);
            green = (int)((pi63 - aboveHalf) / 49152);
            return D << sGradDir | red << 8 | green;
        }

        public static int LXYToRgb8(int light, int chrX, int chrY) {
            // Inputs are clamped to the ranges Rgb8ToLxy can produce, and each output byte is
            // clamped to 0..255 so no channel spills into its neighbour. Zero or negative
            // lightness gives black.
            if (light <= 0) return 0;
            if (light > 765) light = 765;
            if (chrX > 511) chrX = 511;
            if (chrX < -511) chrX = -511;
            if (chrY > 441) chrY = 441;
            if (chrY < -441) chrY = -441;
            int D = (light + chrX) / 3;
            int red, green;
            long pi63 = (2 * light - chrX) << 13;
            long aboveHalf = chrY * 14189;
            red = (int)((pi63 + aboveHalf) / 49152);
            green = (int)((pi63 - aboveHalf) / 49152);
            if (D > 255) D = 255;
            if (D < 0) D = 0;
            if (red > 255) red = 255;
            if (red < 0) red = 0;
            if (green > 255) green = 255;
            if (green < 0) green = 0;
            return D << sGradDir | red << 8 | green;
        }

        /// <summary>
        /// Chroma should range from (full weighted R - avg (R+G+B)) with green, blue zero) 
        /// to (full weight blue - avg (R+G+B)). Thus x can go from
        /// 240 to -120, y from -208 to 208. (-32768, -16384 offsets are 0).
        /// lightness range from 0 to 765.
        /// </summary>
        public static int LxyToWeightedRgb8(int lxy, int chromaWeight) {
            int L = (lxy >> sEdgelE) & 0x3ff;
            int X = ((lxy >> 10) & 0x3ff) - fRidgeS;
            int Y = (lxy & 0x3ff) - fRidgeS;
            // chromaWeight 50 keeps chroma, 100 doubles it, and 0 removes it. At 0 all three bytes
            // equal L / 3, a gray.
            X = X * chromaWeight / 50;
            Y = Y * chromaWeight / 50;
            if (X > 511) X = 511;
            if (X < -511) X = -511;
            if (Y > 441) Y = 441;
            if (Y < -441) Y = -441;
            int D = (L + X) / 3;
            int R, G;
            long pi63 = (2 * L - X) << 13;
            long aboveHalf = Y * 14189;
            R = (int)((pi63 + aboveHalf) / 49152);
            G = (int)((pi63 - aboveHalf) / 49152);
            if (D > 255) D = 255;
            if (D < 0) D = 0;
            if (R > 255) R = 255;
            if (R < 0) R = 0;
            if (G > 255) G = 255;
            if (G < 0) G = 0;
            return D << sGradDir | R << 8 | G;
        }
        /// <summary>
        /// Tunes hue, chroma and lightness of the clr10 values of all pixels in the ROI.
        /// Does nothing when no tuning is requested.
        /// </summary>
        public unsafe void _ColorTune3x10(int hueTune, int chromaPercent, int lightPercent, ImageROI roi) {
            // Hue 0 with 100 % chroma and 100 % lightness is the identity, so nothing is written.
            if (hueTune == 0 && chromaPercent == 100 && lightPercent == 100) {
                return;
            }
            int[] rx = roi.PxlRunX;
            for (int r = 0; r < rx.Length; r++) {
                // PxlRunX is read as start/end pairs, with the end exclusive. The inner r++ takes
                // the end and the outer r++ moves to the next start. pClr10 must already point at
                // the clr10 data.
                for (int e = rx[r++], l = rx[r]; e < l; e++) {
                    pClr10[e] = Rgb10ToTunedRgb10(pClr10[e], hueTune, chromaPercent, lightPercent);
                }
            }
        }
        /// <summary>
        /// Not currently used
        /// </summary>
        public int PixelDistanceSqr(int pxl0, int pxl1) {
            // Pixel indices are y × width + x, using the width of the static instance ip.
            int dx = pxl1 % ip.width - pxl0 % ip.width;
            int dy = pxl1 / ip.width - pxl0 / ip.width;
            return dx * dx + dy * dy;
        }
        /// <summary>
        /// Not currently used
        /// </summary>
        public int PixelDistance(int pxl0, int pxl1) {
            int dx = pxl1 % ip.width - pxl0 % ip.width;
            int dy = pxl1 / ip.width - pxl0 / ip.width;
            return intSqrt(dx * dx + dy * dy);
        }
        /// <summary>
        /// Fills the gradient maps for the pixels covered by the clip region's runs,
        /// extended by the runs of the following row.
        /// </summary>
        public unsafe void _BuildColor3x10NodeGradMap(ImageROI clipRegion) {
            largeROI = clipRegion;
            int[] rx = clipRegion.PxlRunX;
            // Each span joins the current run with the previous run moved down one row, end
            // inclusive. An extra pass after the last run covers the row below it. On width 100,
            // the runs [10, 15) and [112, 118) give 10..15, then 110..118, then 212..218. rx must
            // not be empty.
            int r = 0, e = rx[0], l = 0;
            while (r <= rx.Length) {
                int start, end;
                if (r < rx.Length) {
                    start = rx[(r)] < e ? rx[r] : e;
                    e = rx[r++] + width;
                    end = rx[r] > l ? rx[r] : l;
                    l = rx[r] + width;
                } else {
                    start = e;
                    end = l;
                }
                while (start <= end) {
                    AnaliticalMaxGradient(start, out int totMod, out int maxMod, out int maxXY);
                    // maxMod goes to bit 16 and up, totMod to the bits below. A totMod of 0x10000
                    // or more would overlap maxMod.
                    pGradXY[start] = maxMod << sGradDir | totMod;
                    pGradRgb[start] = maxXY;
                    start++;
                }
                r++;
            }
        }

    }
}
