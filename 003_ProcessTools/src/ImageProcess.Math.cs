namespace ProcessTools {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using static ProcessTools.ImageProcess.Color10;

    /// <summary>
    /// Basic operations for image processing
    /// </summary>
    public partial class ImageProcess {
        /// <summary>
        /// Integer quadrant in ecliptic coordinates
        /// </summary>
        /// <param name="x">X-Coordinate</param>
        /// <param name="y">Y-Coordinate</param>
        /// <returns>0..3</returns>
        public static int Quad(int x, int y) {
            // The positive x axis and the origin count as quadrant 0, the negative x axis as 1 and
            // the negative y axis as 3.
            if (y >= 0) {
                return x < 0 ? 1 : 0;
            } else {
                return x >= 0 ? 3 : 2;
            }
        }
        /// <summary>
        /// Integer quadrant index in ecliptic coordinates + 4 levels at the axes
        /// </summary>
        /// <param name="x">X-Coordinate</param>
        /// <param name="y">Y-Coordinate</param>
        /// <returns>0..8</returns>
        public static int QuadEx(int x, int y) {
            // 0..3 are the open quadrants, 4 to 7 the half-axes +x, +y, -x and -y, and 8 is the
            // origin.
            if (y > 0) {
                return x > 0 ? 0 : (x < 0 ? 1 : 5);
            } else if (y < 0) {
                return x < 0 ? 2 : (x > 0 ? 3 : 7);
            } else if (x > 0) {
                return 4;
            } else if (x < 0) {
                return 6;
            } else {
                return 8;
            }
        }
        /// <summary>
        /// Floating point quadrant index in ecliptic coordinates + 4 levels at the axes
        /// </summary>
        /// <param name="x">X-Coordinate</param>
        /// <param name="y">Y-Coordinate</param>
        /// <returns>0..8</returns>
        public static int QuadEx(float x, float y) {
            // A NaN coordinate fails every comparison and is sorted as if it were 0; two NaNs give
            // 8.
            if (y > 0) {
                return x > 0 ? 0 : (x < 0 ? 1 : 5);
            } else if (y < 0) {
                return x < 0 ? 2 : (x > 0 ? 3 : 7);
            } else if (x > 0) {
                return 4;
            } else if (x < 0) {
                return 6;
            } else {
                return 8;
            }
        }
        /// <summary>
        /// The fastest method to estimate a sector of the vector
        /// in the Cartesian coords
        /// </summary>
        /// <param name="p">Target vector</param>
        /// <returns>0...3</returns>
        public static int Dir4(Point p) {
            // Four sectors centred on the axes: 0 around +x, 1 around +y, 2 around -x and 3 around
            // -y. Both diagonal rays in the upper half go to 1, (1, -1) goes to 3 and (-1, -1) to
            // 2; the origin gives 1.
            if (p.Y >= 0) {
                if (p.X >= 0)
                    return p.X <= p.Y ? 1 : 0;
                else
                    return -p.X <= p.Y ? 1 : 2;
            } else {
                if (p.X > 0)
                    return p.X <= -p.Y ? 3 : 0;
                else
                    return p.X <= p.Y ? 2 : 3;
            }
        }
        /// <summary>
        /// The fastest method to estimate a sector of the vector
        /// in the Cartesian coords
        /// </summary>
        /// <param name="x"> x-Coordinate of the target vector</param>
        /// <param name="y"> y-Coordinate of the target vector</param>
        /// <returns>0...3</returns>
        public static int Dir4(float x, float y) {
            if (y >= 0) {
                if (x >= 0)
                    return x <= y ? 1 : 0;
                else
                    return -x <= y ? 1 : 2;
            } else {
                if (x > 0)
                    return x <= -y ? 3 : 0;
                else
                    return x <= y ? 2 : 3;
            }
        }
        /// <summary>
        /// The fastest method to estimate a sector of the vector
        /// in the Cartesian coords
        /// </summary>
        /// <param name="p">target vector</param>
        /// <returns>0...7, 0 for zero input</returns>
        public static int Arg8(Point p) {
            return Arg8(p.X, p.Y);
        }
        /// <summary>
        /// The fastest method to estimate a sector of the vector
        /// in the Cartesian coords
        /// </summary>
        /// <param name="x">x-Coordinate of the target vector</param>
        /// <param name="y">y-Coordinate of the target vector</param>
        /// <returns>0...7, 0 for zero input</returns>
        public static int Arg8(int x, int y) {
            // Octant k covers angles from 45k degrees up to, but not including, 45(k+1),
            // counter-clockwise from +x, so each axis and diagonal ray belongs to the octant it
            // starts. Example: (1, 1) gives 1, (0, 3) gives 2, (-1, 1) gives 3 and (0, -3) gives
            // 6. The origin gives 0.
            if (y > 0) {
                if (x > y) {
                    return 0;
                } else if (x > 0) {
                    return 1;
                } else if (y > -x) {
                    return 2;
                } else
                    return 3;
            } else if (y < 0) {
                if (x < y) {
                    return 4;
                } else if (x < 0) {
                    return 5;
                } else if (x < -y) {
                    return 6;
                }
                return 7;
            } else if (x < 0) {
                return 4;
            } else {
                return 0;
            }
        }
        /// <summary>
        /// The fastest method to estimate a sector of the vector
        /// in the Cartesian coords
        /// </summary>
        /// <param name="x"> x-Coordinate of the target vector</param>
        /// <param name="y"> y-Coordinate of the target vector</param>
        /// <returns>0...7, 0 for zero input</returns>
        public static int Arg8(float x, float y) {
            // Same borders as the int overload. A NaN y fails both sign tests, so the vector is
            // sorted by x alone into 4 or 0.
            if (y > 0) {
                if (x > y) {
                    return 0;
                } else if (x > 0) {
                    return 1;
                } else if (y > -x) {
                    return 2;
                } else
                    return 3;
            } else if (y < 0) {
                if (x < y) {
                    return 4;
                } else if (x < 0) {
                    return 5;
                } else if (x < -y) {
                    return 6;
                }
                return 7;
            } else if (x < 0) {
                return 4;
            } else {
                return 0;
            }
        }
        /// <summary>
        /// The fastest method to estimate a level index of the vector
        /// counter clockwise on the Cartesian coords
        /// The values 0, 4, 8, 12 represent the axis directions
        /// and the values 2, 6, 10, 14 the diagonal directions
        /// </summary>
        /// <param name="p">target vector</param>
        /// <returns>0...15, 0 for zero input</returns>
        public static int Arg8Ex(Point p) {
            return Arg8Ex(p.X, p.Y);
        }
        /// <summary>
        /// The fastest method to estimate a level index of the vector
        /// counter clockwise on the Cartesian coords
        /// The values 0, 4, 8, 12 represent the axis directions
        /// and the values 2, 6, 10, 14 the diagonal directions
        /// </summary>
        /// <param name="x"> x-Coordinate of the target vector</param>
        /// <param name="y"> y-Coordinate of the target vector</param>
        /// <returns>0...15, 0 for zero input</returns>
        public static int Arg8Ex(int x, int y) {
            // Axes are handled first, so the comparisons below never see a zero coordinate; the
            // origin gives 0. Example: (2, 1) gives 1, (1, 1) gives 2 and (-1, 2) gives 5.
            if (y == 0) {
                return x >= 0 ? 0 : 8;
            }
            if (x == 0) {
                return y > 0 ? 4 : sK;
            }
            if (y > 0) {
                if (x > y) { // # 1
                    return 1;
                } else if (x == y) { // # 2
                    return 2;
                } else if (x > 0) { // # 3
                    return 3;
                } else if (y > -x) { // # 5
                    return 5;
                } else if (y == -x) { // # 6
                    return 6;
                }
                return 7;
            } else { // y < 0
                if (x < y) {
                    return 9;
                } else if (x == y) {
                    return 10;
                } else if (x < 0) {
                    return 11;
                } else if (x < -y) {
                    return 13;
                } else if (x == -y) {
                    return 14;
                }
                return 15;
            }
        }
        /// <summary>
        /// The fastest method to estimate a sector of the vector
        /// in the Cartesian coords
        /// </summary>
        /// <param name="x">x-Coordinate of the target vector</param>
        /// <param name="y">y-Coordinate of the target vector</param>
        /// <returns>0..3</returns>
        public static int Sector4(int x, int y) {
            // Same four axis-centred sectors as Dir4, but every diagonal ray goes to 1 or 3, and
            // the origin to 1.
            if (x >= 0) {
                if (y >= 0)
                    return x <= y ? 1 : 0;
                else {
                    y = -y;
                    return x <= y ? 3 : 0;
                }
            } else // x < 0 
              {
                x = -x;
                if (y >= 0)
                    return x <= y ? 1 : 2;
                else {
                    y = -y;
                    return x <= y ? 3 : 2;
                }
            }
        }
        /// <summary>
        /// The fastest method to estimate a sector of the vector
        /// in the Cartesian coords
        /// </summary>
        /// <param name="x">x-Coordinate of the target vector</param>
        /// <param name="y">y-Coordinate of the target vector</param>
        /// <returns>0..7</returns>
        public static int Sector8(int x, int y) {
            // Sector borders are at slopes 1/2 and 2, tested with a shift instead of a division,
            // so |x| and |y| must stay below 2^30.
            if (x >= 0) {
                if (y >= 0) {
                    if (x > y) {
                        if (x <= y << 1)
                            return 1;
                        else
                            return 0;
                    } else {
                        if (y <= x << 1)
                            return 1;
                        else
                            return 2;
                    }
                } else {
                    y = -y;
                    if (x > y) {
                        if (x <= y << 1)
                            return 1;
                        else
                            return 0;

                    } else {
                        if (y <= x << 1)
                            return 6;
                        else
                            return 7;
                    }
                }
            } else // x < 0 
              {
                x = -x;
                if (y >= 0) {
                    if (x > y) {
                        if (x <= y << 1)
                            return 1;
                        else
                            return 4;
                    } else {
                        if (y <= x << 1)
                            return 3;
                        else
                            return 2;
                    }
                } else {
                    y = -y;
                    if (x > y) {
                        if (x <= y << 1)
                            return 1;
                        else
                            return 4;
                    } else {
                        if (y <= x << 1)
                            return 5;
                        else
                            return 6;
                    }
                }
            }
        }
        /// <summary>
        /// The fastest method to estimate a sector of the vector to 0..8 in the Cartesian coords
        /// </summary>
        /// <param name="x">x-Coordinate of the target vector</param>
        /// <param name="y">y-Coordinate of the target vector</param>
        /// <returns>0...7</returns>
        public static int Sector8(float x, float y) {
            // Borders at slopes 1/2 and 2, as in the int overload.
            if (x >= 0) {
                if (y >= 0) {
                    if (x > y) {
                        return x > 2 * y ? 0 : 1;
                    } else {
                        return y > 2 * x ? 2 : 1;
                    }
                } else {
                    y = -y;
                    if (x > y)
                        return x > 2 * y ? 0 : 1;
                    else
                        return y > 2 * x ? 7 : 6;
                }
            } else {
                x = -x;
                if (y >= 0) {
                    if (x > y)
                        return x > 2 * y ? 4 : 1;
                    else
                        return y > 2 * x ? 2 : 3;
                } else {
                    y = -y;
                    if (x > y)
                        return x > 2 * y ? 4 : 1;
                    else
                        return y > 2 * x ? 6 : 5;
                }
            }
        }
        /// <summary>
        /// The fastest method to estimate a clockwise sector of the vector in the Cartesian coords
        /// </summary>
        /// <param name="x"> value of x in the integer coordinates</param>
        /// <param name="y"> value of y in the integer coordinates</param>
        /// <returns>0... 15</returns>
        public static int Arg16(int x, int y) {
            // Index in 16 sectors, with borders at slopes 1/2, 1 and 2 in each quadrant. The first
            // quadrant gives 0..3 from the +x axis. XOR with 7 turns k into 7 - k, mirroring
            // across the y axis, and XOR with 15 turns k into 15 - k, mirroring across the x axis.
            // Example: (4, 1) gives 0, (-4, 1) gives 7, (4, -1) gives 15 and (-4, -1) gives 8.
            int a = 0;
            if (x < 0) {
                a = 7; // 16/2-1
                x = -x;
            }
            if (y < 0) {
                a = a ^ 15; // 16-1
                y = -y;
            }
            // The doublings need |x| and |y| below 2^30.
            if (y > x) {
                a ^= 2;
                if (y > x << 1)
                    a ^= 1;
            } else if (y << 1 > x)
                a ^= 1;
            return a;
        }
        /// <summary>
        /// The fastest method to estimate a sector of the vector in the Cartesian coords
        /// 
        /// </summary>
        /// <param name="x"> value of x in the integer coordinates</param>
        /// <param name="y"> value of y in the integer coordinates</param>
        /// <returns>0..15, </returns>
        public static int Sector16(int x, int y) {
            // Sectors of 1/16 turn centred on the axes and diagonals, counted counter-clockwise
            // from +x. In the first quadrant the result is 0 below slope 1/4, 1 below 3/4, 2 below
            // 4/3, 3 below 4 and 4 from slope 4 up. Slopes are compared by multiplying, so
            // coordinates must stay below 2^29 in magnitude. The origin falls through to the last
            // branch and returns sK.
            if (x > 0) {
                if (y > 0) {
                    if (x > y) {
                        y <<= 2; // 4*y
                        if (x > y)
                            return 0;
                        x += x << 1; // 3*x
                        if (x > y)
                            return 1;
                        return 2;
                    } else {
                        x <<= 2; // 4*x
                        if (x <= y)
                            return 4;
                        y += y << 1; // 3*y
                        if (x <= y)
                            return 3;
                        return 2;
                    }
                } else {
                    y = -y;
                    if (x > y) {
                        y <<= 2; // 4*y
                        if (x >= y)
                            return 0;
                        x += x << 1; // 3*x
                        if (x >= y)
                            return 15;
                        return 14;
                    } else {
                        x <<= 2; // 4*x
                        if (x < y)
                            return sK; // 8+4
                        y += y << 1; // 3*y
                        if (x < y)
                            return 13;
                        return 14;
                    }
                }
            } else if (y > 0) {
                x = -x;
                if (x > y) {
                    y <<= 2; // 4*y
                    if (x >= y)
                        return 8;
                    x += x << 1; // 3*x
                    if (x >= y)
                        return 7;
                    return 6;
                } else {
                    x <<= 2; // 4*x
                    if (x < y)
                        return 4;
                    y += y << 1; // 3*y
                    if (x < y)
                        return 5;
                    return 6;
                }
            } else {
                x = -x;
                y = -y;
                if (x > y) {
                    y <<= 2; // 4*y
                    if (x > y)
                        return 8;
                    x += x << 1; // 3*x
                    if (x > y)
                        return 9;
                    return 10;
                } else {
                    x <<= 2; // 4*x
                    if (x <= y)
                        return sK; // 8+4
                    y += y << 1; // 3*y
                    if (x <= y)
                        return 11;
                    return 10;
                }
            }
        }
        /// <summary>
        /// The fastest method to estimate an argument scaled to a given factor in the fixpoint Q8 format
        /// </summary>
        /// <param name="x"> value of x in the integer coordinates</param>
        /// <param name="y"> value of y in the integer coordinates</param>
        /// <returns>0...255, 0 for zero input</returns>
        public static int Arg256(int x, int y) {
            // Angle in 1/256 of a turn, counter-clockwise from +x. Within each octant it is linear
            // in the coordinate ratio: every octant spans 32 units, and (y << 5)/x is 32 times the
            // tangent rather than the arctangent. Example: (100, 50) gives 16, where the exact
            // angle is about 18.9 units; (0, -5) gives 192. Coordinates must stay below 2^26 in
            // magnitude so that << 5 fits in int.
            if (x == 0 && y == 0)
                return 0;
            int r;
            // Each branch divides by a coordinate that its condition keeps non-zero, since the
            // origin has already returned.
            if (y >= 0) {
                if (x > y) {
                    r = (y << 5) / x;
                } else if (-x < y) {
                    r = 64 - (x << 5) / y;
                } else {
                    r = fFixed + (y << 5) / x;
                }
            } else if (y >= x) {
                r = fFixed + (y << 5) / x;
            } else if (x < -y) {
                r = 192 - (x << 5) / y;
            } else {
                // The mask wraps results just short of a full turn back into 0..255.
                r = (fRidgeE + (y << 5) / x) & 255;
            }
            return r;
        }
        /// <summary>
        /// The fastest method to estimate an argument scaled to a given factor in the fixpoint Q8 format
        /// </summary>
        /// <param name="x"> x-coordinate of the target vector</param>
        /// <param name="y"> y-coordinate of the target vector</param>
        /// <returns>0...255, 0 for zero input</returns>
        public static int Arg256(float x, float y) {
            // Scaling by 10000 keeps four decimals. Magnitudes under 0.0001 truncate to 0, and
            // magnitudes above about 6710 push the scaled value past 2^26.
            int xx = (int)(x * 10000);
            int yy = (int)(y * 10000);
            return Arg256(xx, yy);
        }
        /// <summary>
        /// The fastest method to estimate an argument scaled to a given factor in the fixpoint Q8 format
        /// </summary>
        /// <param name="x">x-coordinate of the target vector</param>
        /// <param name="y">y-coordinate of the target vector</param>
        /// <returns></returns>
        public static int Atan2S(int x, int y) {
            // Same computation as Arg256, except that the mask is applied after every branch.
            if (x == 0 && y == 0)
                return 0;
            int r;
            if (y >= 0) {
                if (x > y) {
                    r = (y << 5) / x;
                } else if (-x < y) {
                    r = 64 - (x << 5) / y;
                } else {
                    r = fFixed + (y << 5) / x;
                }
            } else if (y >= x) {
                r = fFixed + (y << 5) / x;
            } else if (x < -y) {
                r = 192 - (x << 5) / y;
            } else {
                r = fRidgeE + (y << 5) / x;
            }
            r &= 255;
            return r;
        }
        /// <summary>
        /// The fastest method to estimate an argument scaled to a given factor in the fixpoint Q8 format
        /// </summary>
        /// <param name="x">x-coordinate of the target vector</param>
        /// <param name="y">y-coordinate of the target vector</param>
        /// <param name="mod">result module value</param>
        /// <returns></returns>
        public static int Atan2S(int x, int y, out int mod) {
            if (x == 0 && y == 0) {
                mod = 0;
                return 0;
            }
            int r;
            if (y >= 0) {
                if (x > y) {
                    r = (y << 5) / x;
                } else if (-x < y) {
                    r = 64 - (x << 5) / y;
                } else {
                    r = fFixed + (y << 5) / x;
                }
            } else if (y >= x) {
                r = fFixed + (y << 5) / x;
            } else if (x < -y) {
                r = 192 - (x << 5) / y;
            } else {
                r = fRidgeE + (y << 5) / x;
            }
            r &= 255;
            // mod is the projection of (x, y) on direction r, taken from CosS and SinS at that
            // index.
            mod = (x * CosS[r] + y * SinS[r]) >> 8;

            return r;
        }
        /// <summary>
        /// The fastest algorithm for the integer taking rrot.<para> This method is typically
        /// compared to at least 5x slower FPU sqrt functions in the same machine</para> </summary>
        /// <param name="val">integer with values in the range of 0...(1 &lt;&lt; 31)-1</param> <returns>sqrt(val)</returns>
        public static int intSqrt(int val) {
            // Bit-by-bit square root. shift walks the even bit positions 30, 28, ..., 0 in 16
            // steps, and argument ends as val - result^2, between 0 and 2*result. Example: 10
            // gives 3 with 1 left. The sign of val is dropped. int.MinValue stays negative after
            // negation, never reaches count, and gives 0.
            int argument;
            if (val > 0)
                argument = val;
            else
                argument = -val;
            int shift = 1 << 30; // 1/4 in the Q31 format
            int result = 0;
            int count = shift;
            while (shift > 0) {
                // Halving result on each step keeps it aligned with shift, so after the last step
                // it is the plain integer root.
                result = result >> 1;
                if (argument >= count) {
                    argument -= count;
                    result += shift;
                }
                shift = shift >> 2;
                count = result + shift;
            }
            return result;
        }
        /// <summary>
        /// The fastest algorithm for the integer taking rrot.<para> This method is typically
        /// compared to the fastest arctang algorithm in the same machine</para> </summary>
        /// <param name="val">integer with values in the range of 0...(1 &lt;&lt; 31)-1</param> <returns>sqrt(val)</returns>
        public static int intSqrt(int val, out int remainder) {
            int argument;
            if (val > 0)
                argument = val;
            else
                argument = -val;

            int shift = 1 << 30; // 1/4 in the Q31 format
            int result = 0;
            int count = shift;
            while (shift > 0) {
                result = result >> 1;
                if (argument >= count) {
                    argument -= count;
                    result += shift;
                }
                shift = shift >> 2;
                count = result + shift;
            }
            // remainder is val - result^2, the value the one-argument overload does not return.
            remainder = argument;
            return result;
        }
        /// <summary>
        ///  The fastest algorithm for the integer taking rrot.<para> This method is typically
        /// compared to the fastest arctang algorithm in the same machine. </para>
        /// </summary>
        /// <param name="val">integer with values in the range of 0...(1 &lt;&lt; 31)-1</param>
        /// <returns>(int) sqrt(val &lt;&lt; 16) 
        /// The result is 8 bit shifted to the left from the accurate value</returns>
        public static int SqrtE8(int val) {
            // The argument is widened to long before the shift, so the shift cannot overflow int.
            // The loop starts at 2^46, so it covers shifted arguments below 2^48.
            long argument;
            if (val > 0)
                argument = val;
            else
                argument = -val;
            argument = argument << sGradDir;
            long shift = 1L << 46; // 1/4 in the Q47 format
            long result = 0;
            long count = shift;
            while (shift > 0) {
                result = result >> 1;
                if (argument >= count) {
                    argument -= count;
                    result += shift;
                }
                shift = shift >> 2;
                count = result + shift;
            }
            return (int)result;
        }
        /// <summary>
        /// The fastest algorithm for the long integer taking rrot.<para> It is compared to int version of sqrt 
        /// to ensure a feasible method for n times smaller target machines.</para><para> It should be compared 
        /// to the fastest arctang algorithm in the same machine. </para>
        /// </summary>
        /// <param name="val">long integer with values in the range of 0...(1L &lt;&lt; 62)-1</param>
        /// <returns>sqrt(val)</returns>
        public static long longSqrt(long val) {
            long rem;
            return longSqrt(val, out rem);
        }
        /// <summary>
        /// The fastest algorithm for the long integer taking sqrt.<para> It is compared to int version of sqrt 
        /// to ensure a feasible method for n times smaller target machines.</para><para> It should be compared 
        /// to the fastest arctang algorithm in the same machine. </para></summary>
        /// <param name="val">long integer with values in the range of 0...(1L &lt;&lt; 62)-1</param>
        /// <param name="remainder">residual determining how much the result is erroneous 
        /// in the range of -2 &lt;res&lt; 2*sqrt(val)</param>
        /// <returns>sqrt(val)</returns>
        public static long longSqrt(long val, out long remainder) {
            // Same method as intSqrt over 64 bits: shift starts at 2^62 and the loop runs 32
            // steps. remainder is |val| - result^2, between 0 and 2*result. Example: 17 gives 4
            // with remainder 1. long.MinValue stays negative after negation and gives 0.
            long argument;
            if (val >= 0)
                argument = val;
            else
                argument = -val;

            long shift = 1L << 62; // / 4 
            long result = 0;
            long count = shift;
            while (shift > 0) {
                result = result >> 1;
                if (argument >= count) {
                    argument -= count;
                    result += shift;
                }
                shift = shift >> 2;
                count = result + shift;
            }
            remainder = argument;
            return result;
        }
        /// <summary>
        /// Bit-by-bit square root on big-endian byte arrays, with index 0 the most significant. rem
        /// starts as a copy of val; val itself is not changed.
        /// </summary>
        public static byte[] byteArraySqrt(byte[] val, out byte[] rem) {
            int length = val.Length;

            rem = new byte[length];
            byte[] result = new byte[length];
            byte[] shift = new byte[length];
            byte[] count = new byte[length];
            for (int i = 0; i < length; i++)
                rem[i] = val[i];
            // The start bit is bit 6 of byte 0, at position 8*length - 2, the highest even bit
            // position, as 1 << 30 is for int.
            shift[0] = (byte)(count[0] = (byte)(1 << 6)); // 1/4
            while (!byteArrayTestZero(shift)) {
                byteArrayShift(result, 1);
                if (byteArrayCompare(rem, count) >= 0) {
                    byteArraySub(rem, count);
                    byteArrayAdd(result, shift);
                }
                byteArrayShift(shift, 2);
                count = byteArrayCopy(result);
                byteArrayAdd(count, shift);
            }
            return result;
        }
        /// <summary>
        /// The fastest method for obtaining the cuibic root of int
        /// </summary>
        /// <param name="val">int value for taking cubicroot</param>
        /// <returns>int cubicroot</returns>
        public static int IntCuberoot(int val) {
            int dif;
            return IntCuberoot(val, out dif);
        }
        /// <summary>
        /// The fastest method for obtaining the cuibic root of int
        /// </summary>
        /// <param name="val">int value for taking cubicroot</param>
        /// <returns>int cubicroot</returns>
        public static int IntCuberoot(int val, out int remain) {
            // The sign is removed here and put back on both the root and remain at the end, so -27
            // gives -3. For int.MinValue the negation wraps, but the cast to uint still yields
            // 2^31.
            uint arg;
            if (val > 0)
                arg = (uint)val;
            else
                arg = (uint)(-val);

            // Digit-by-digit cube root that takes three bits per step. shift moves down 3 bits per
            // loop (30, 27, ..., 0, eleven steps) while res, held in shifted form, moves down 2.
            // count is kept with shifts and adds only, so that it holds the amount to subtract for
            // the next trial bit. Example: 27 gives 3 with remain 0.
            uint shift = ((uint)1) << (30); // 1/4 in the ^31 format
            uint count = ((uint)1) << (30); // // 1/4 in the ^31 format
            uint res = 0;
            while (shift > 0) {
                res >>= 2;
                // When the bit is accepted, count is rebuilt from the new res; otherwise the res
                // terms are taken back out of count.
                if (count <= arg) {
                    arg -= count;
                    res += shift;
                    count >>= 1;
                    count += res >> 2;
                    count += res << 1;
                } else {
                    count -= res;
                    count -= res >> 1;
                    count >>= 1;
                }
                // Both branches end by removing shift/4 + shift/8 before shift drops by a factor
                // of 8, which keeps count aligned with the next bit position.
                count -= shift >> 2;
                count -= shift >> 3;
                shift >>= 3;
            }
            // val == 0 takes the negative branch, where both results are 0.
            if (val > 0) {
                remain = (int)arg;
                return (int)res;
            } else {
                remain = -(int)arg;
                return -(int)res;
            }
        }
        /// <summary>
        /// The fastest method for obtaining the cuibic root of long
        /// </summary>
        /// <param name="val">long value for taking cubicroot</param>
        /// <returns>long cubicroot</returns>
        public static long longCbrt(long val, out long remain) {
            long arg;
            if (val > 0L)
                arg = val;
            else
                arg = -val;

            // Same scheme as IntCuberoot over 64 bits: shift starts at 2^60, the highest bit
            // position that is a multiple of 3, and the loop runs 21 steps.
            long shift = 1L << 60; // 1/4 in the ^61 format
            long count = 1L << 60; // // 1/4 in the ^61 format
            long res = 0;
            while (shift > 0) {
                res >>= 2;
                if (count <= arg) {
                    arg -= count;
                    res += shift;
                    count >>= 1;
                    count += res >> 2;
                    count += res << 1;
                } else {
                    count -= res;
                    count -= res >> 1;
                    count >>= 1;
                }
                count -= shift >> 2;
                count -= shift >> 3;
                shift >>= 3;
            }
            if (val > 0) {
                remain = arg;
                return res;
            } else {
                remain = -arg;
                return -res;
            }
        }
        /// <summary>
        /// Basic program for the byte system, which can be translated to the shift-and-add program
        /// It is given a byte arrays instead of long long
        /// </summary>
        /// <param name="val"></param>
        /// <param name="rem"></param>
        /// <returns></returns>
        public static byte[] byteArrayCbrt(byte[] val, out byte[] rem) {
            // Arrays are big-endian, with index 0 the most significant byte. rem starts as a copy
            // of val and ends as val minus the cube of the result; val itself is not changed.
            int length = val.Length;

            rem = new byte[length];
            for (int i = 0; i < length; i++)
                rem[i] = val[i];
            byte[] shift, count, result;
            shift = new byte[length];
            count = new byte[length];
            result = new byte[length];
            // There are 8*length bits. The start bit is placed at a position, counted from bit 0,
            // that is a multiple of 3, so the 3-bit steps finish exactly on bit 0. Example: length
            // 3 gives 24 bits, remainder 0, and start bit 21, which is 32 in byte 0.
            int startS = (length << 3) % 3;
            switch (startS) {
                case 0:
                    shift[0] = count[0] = (byte)32; // 1/4
                    break;
                case 1:
                    shift[0] = count[0] = (byte)fFixed; // 1/4
                    break;
                case 2:
                    shift[0] = count[0] = (byte)64; // 1/4
                    break;
            }
            while (!byteArrayTestZero(shift)) {
                // Corresponds to res >>= 2 in the integer versions.
                byteArrayShift(result, 2);
                if (byteArrayCompare(count, rem) <= 0) {
                    byteArraySub(rem, count);
                    byteArrayAdd(result, shift);
                    byteArrayAddHalf(count, result);
                    byteArrayShift(count, 1);
                    byteArrayAddDouble(count, result);
                } else {
                    byteArraySub(count, result);
                    byteArraySubHalf(count, result);
                    byteArrayShift(count, 1);
                }

                // Shifting by 2 and then by 1 lets count lose shift/4 and then shift/8, as in
                // longCbrt, and leaves shift divided by 8 for the next step.
                byteArrayShift(shift, 2);
                byteArraySub(count, shift);
                byteArrayShift(shift, 1);
                byteArraySub(count, shift);
            }
            return result;
        }
        /// <summary>
        /// A basic method for the additions of byte arrays
        /// toimplement linear operations in multidimensional analysis
        /// </summary>
        /// <param name="acc">In-out accumlated array</param>
        /// <param name="val">In input array to be added</param>
        public static void byteArrayAdd(byte[] acc, byte[] val) {
            // Adds val into acc in place, working from the last (least significant) byte up; val
            // must be at least as long as acc. With no incoming carry a byte wrapped exactly when
            // the sum is below val[i]; with one, exactly when it is at most val[i]. Example: 200 +
            // 100 gives 44, which is below 100, so a carry goes on.
            bool carry = false;
            for (int i = acc.Length - 1; i >= 0; i--) {
                if (!carry) {
                    acc[i] += val[i];
                    carry = acc[i] < val[i];
                } else {
                    acc[i] += (byte)(val[i] + 1);
                    carry = acc[i] <= val[i];
                }
            }
            // A carry out of byte 0 throws, but acc already holds the wrapped sum.
            if (carry)
                throw new ApplicationException("byteArrayAdd overflow");
        }
        /// <summary>
        /// A basic method for subtractiong of byte arrays
        /// It impolements linear operations in multidimensional analysis
        /// </summary>
        /// <param name="acc">In-out accumlated array</param>
        /// <param name="val">In input array to be added</param>
        public static void byteArraySub(byte[] acc, byte[] val) {
            // Subtracts val from acc in place. A byte borrows exactly when the result wrapped
            // above acc[i], or to acc[i] or above when a borrow came in. Example: 10 - 20 gives
            // 246, which is above 10.
            byte cum;
            bool carry = false;
            for (int i = acc.Length - 1; i >= 0; i--) {
                if (!carry) {
                    cum = (byte)(acc[i] - val[i]);
                    carry = cum > acc[i];
                } else {
                    cum = (byte)(acc[i] - val[i] - 1);
                    carry = cum >= acc[i];
                }
                acc[i] = cum;
            }
            // A borrow out of byte 0 means val was larger; acc is left holding the wrapped
            // difference.
            if (carry)
                throw new ApplicationException("byteArraySub overflow");
        }
        /// <summary>
        /// The lowest byte of the ushort value copied to byte
        /// </summary>
        /// <param name="val">ushort value</param>
        /// <returns>lowest byte of the value</returns>
        public static byte lowByte(ushort val) {
            return (byte)(val % fRidgeE);
        }
        /// <summary>
        /// The uppest 8 bits of the target value within the range of ushort
        /// </summary>
        /// <param name="val">ushort value</param>
        /// <returns>uppest byte of the value</returns>
        public static byte highByte(ushort val) {
            return (byte)(val >>= 8);
        }
        /// <summary>
        /// Returns true if all bytes in the value array are zeros
        /// </summary>
        /// <param name="val">The value array to be tested</param>
        /// <returns></returns>
        public static bool byteArrayTestZero(byte[] val) {
            for (int i = 0; i < val.Length; i++) {
                if (val[i] != 0)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Shifts the target byteArray right by count bits
        /// </summary>
        /// <param name="val">Byte array containing a value</param>
        /// <param name="count">number of shifts</param>
        public static void byteArrayShift(byte[] val, int count) {
            // A positive count shifts towards the end of the array, dividing by 2^count; a zero or
            // negative count shifts the other way by -count. Bits moved past either end are
            // dropped, and each bit costs one pass over the whole array.
            if (count > 0) {
                for (; count > 0; count--) {
                    bool carry = false;
                    for (int i = 0; i < val.Length; i++) {
                        if (carry) {
                            carry = (val[i] & 1) != 0;
                            // The low bit of the more significant neighbour enters as this byte's
                            // top bit.
                            val[i] = (byte)((val[i] >> 1) | fFixed);
                        } else {
                            carry = (val[i] & 1) != 0;
                            val[i] = (byte)(val[i] >> 1);
                        }
                    }
                }
            } else {
                count = -count;
                for (; count > 0; count--) {
                    bool carry = false;
                    for (int i = val.Length - 1; i >= 0; i--) {
                        if (carry) {
                            carry = (val[i] & fFixed) != 0;
                            // The top bit of the less significant neighbour enters as bit 0.
                            val[i] = (byte)((val[i] << 1) | 1);
                        } else {
                            carry = (val[i] & fFixed) != 0;
                            val[i] = (byte)(val[i] << 1);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Basic method for the comparition of positive byte arrays
        /// </summary>
        /// <param name="first">Target array are compared to the second one</param>
        /// <param name="second">Comparing array</param>
        /// <returns>0 if arrays are equal, 1 if the first is greater, -1 if the first is less</returns>
        public static int byteArrayCompare(byte[] first, byte[] second) {
            // Unsigned big-endian compare: the first differing byte from index 0 decides. Only
            // first.Length bytes are read, so second must be at least that long.
            for (int i = 0; i < first.Length; i++) {
                if (first[i] > second[i])
                    return 1;
                else if (first[i] < second[i])
                    return -1;
            }
            return 0;
        }
        /// <summary>
        /// Baisc method for addition of a half byte value to a byte array
        /// </summary>
        /// <param name="acc">target array, which is to be included with a half value</param>
        /// <param name="val">half the value to be added</param>
        public static void byteArrayAddHalf(byte[] acc, byte[] val) {
            // Adds val/2 into acc; the low bit of the more significant neighbour val[i - 1] comes
            // down as this byte's top bit. Unlike byteArrayAdd, a carry out of byte 0 is dropped
            // without an exception.
            byte cum;
            bool carry = false;
            for (int i = acc.Length - 1; i >= 0; i--) {
                if (i > 0 && ((val[i - 1] & 1) != 0)) {
                    if (carry) {
                        // 129 is that incoming top bit plus the carry from the less significant
                        // byte.
                        cum = (byte)(acc[i] + (val[i] >> 1) + 129);
                        carry = cum <= acc[i];
                    } else {
                        cum = (byte)(acc[i] + (val[i] >> 1) + fFixed);
                        carry = cum < acc[i];
                    }
                } else {
                    if (carry) {
                        cum = (byte)(acc[i] + (val[i] >> 1) + 1);
                        carry = cum <= acc[i];
                    } else {
                        cum = (byte)(acc[i] + (val[i] >> 1));
                        carry = cum < acc[i];
                    }
                }
                acc[i] = cum;
            }
        }
        /// <summary>
        /// Baisc method for addition of a double byte value to a byte array
        /// </summary>
        /// <param name="acc">target array, which is to be included with a double value</param>
        /// <param name="val">double the value to be added</param>
        public static void byteArrayAddDouble(byte[] acc, byte[] val) {
            // Adds 2*val into acc; the bit tested in val[i + 1] moves up into bit 0 of the doubled
            // byte, and the top bit of val[0] is lost. A final carry is dropped.
            byte cum;
            bool carry = false;
            for (int i = acc.Length - 1; i >= 0; i--) {
                if (i < acc.Length - 1 && ((val[i + 1] & fFixed) != 0)) {
                    if (carry) {
                        // 2 is that moved-up bit plus the carry.
                        cum = (byte)(acc[i] + (val[i] << 1) + 2);
                        carry = cum <= acc[i];
                    } else {
                        cum = (byte)(acc[i] + (val[i] << 1) + 1);
                        carry = cum < acc[i];
                    }
                } else {
                    if (carry) {
                        cum = (byte)(acc[i] + (val[i] << 1) + 1);
                        carry = cum <= acc[i];
                    } else {
                        cum = (byte)(acc[i] + (val[i] << 1));
                        carry = cum < acc[i];
                    }
                }
                acc[i] = cum;
            }
        }
        /// <summary>
        /// Baisc method for subtraction of a half byte value to a byte array
        /// </summary>
        /// <param name="acc">target array, from which a half value is to be subtracted</param>
        /// <param name="val">half the value to be subtracted</param>
        public static void byteArraySubHalf(byte[] acc, byte[] val) {
            // Mirror of byteArrayAddHalf for subtraction; a final borrow is dropped.
            byte cum;
            bool carry = false;
            for (int i = acc.Length - 1; i >= 0; i--) {
                if (i > 0 && ((val[i - 1] & 1) != 0)) {
                    if (carry) {
                        cum = (byte)(acc[i] - (val[i] >> 1) - 129);
                        carry = cum >= acc[i];
                    } else {
                        cum = (byte)(acc[i] - (val[i] >> 1) - fFixed);
                        carry = cum > acc[i];
                    }
                } else {
                    if (carry) {
                        cum = (byte)(acc[i] - (val[i] >> 1) - 1);
                        carry = cum >= acc[i];
                    } else {
                        cum = (byte)(acc[i] - (val[i] >> 1));
                        carry = cum > acc[i];
                    }
                }
                acc[i] = cum;
            }
        }
        /// <summary>
        /// Baisc method for subtraction of a double byte value to a byte array
        /// </summary>
        /// <param name="acc">target array, from which a double value is to be subtracted</param>
        /// <param name="val">double the value to be subtracted</param>
        public static void byteArraySubDouble(byte[] acc, byte[] val) {
            // Mirror of byteArrayAddDouble for subtraction; a final borrow is dropped.
            byte cum;
            bool carry = false;
            for (int i = acc.Length - 1; i >= 0; i--) {
                if (i < acc.Length - 1 && ((val[i + 1] & fFixed) != 0)) {
                    if (carry) {
                        cum = (byte)(acc[i] - (val[i] << 1) - 2);
                        carry = cum >= acc[i];
                    } else {
                        cum = (byte)(acc[i] - (val[i] << 1) - 1);
                        carry = cum > acc[i];
                    }
                } else {
                    if (carry) {
                        cum = (byte)(acc[i] - (val[i] << 1) - 1);
                        carry = cum >= acc[i];
                    } else {
                        cum = (byte)(acc[i] - (val[i] << 1));
                        carry = cum > acc[i];
                    }
                }
                acc[i] = cum;
            }
        }
        /// <summary>
        /// Basic implementation of  the arrays copying
        /// </summary>
        /// <param name="val">byte array to be copied</param>
        /// <returns>copied byte array of the same length</returns>
        public static byte[] byteArrayCopy(byte[] val) {
            int length = val.Length;
            byte[] result = new byte[length];
            for (int i = 0; i < length; i++) {
                result[i] = val[i];
            }
            return result;
        }
        /// <summary>
        /// Function difference on the modulo field of uint in the range of ulong
        /// </summary>
        /// <param name="val1">left positive uint</param>
        /// <param name="val2">right positive uint </param>
        /// <returns></returns>
        public static uint UDif(uint val1, uint val2) {
            // Absolute difference without unsigned wrap-around: UDif(3, 5) gives 2.
            if (val1 > val2)
                return val1 - val2;
            else
                return val2 - val1;
        }
        /// <summary>
        /// Smooths the list as a ring with the kernel 1, 2, 1 on each pass, so every pass
        /// multiplies the total by 4 and the final shift by 2*order divides that back out. Lists
        /// with fewer than two items are returned unchanged, and order 0 also leaves every value as
        /// it was. Example: [0, 4, 0, 0] with order 1 becomes [4, 8, 4, 0] and then [1, 2, 1, 0].
        /// </summary>
        public static void CircularSmoothing(List<int> list, int order) {
            if (list.Count < 2)
                return;
            for (int step = 0; step < order; step++) {
                // Each value is read before any write touches it. inter holds the value being
                // spread, prev the next one and tailMirror the last one, so a pass works only from
                // the values it started with.
                int inter = list[0];
                int prev = list[1];
                int tailMirror = list[list.Count - 1];
                // The first item's value goes to itself and to both ring neighbours; the last item
                // is its left neighbour.
                list[list.Count - 1] += inter;
                list[0] += inter;
                list[1] += inter;
                for (int i = 1; i < list.Count - 1; i++) {
                    inter = prev;
                    list[i - 1] += inter;
                    list[i] += inter;
                    // prev is read before list[i + 1] is added to, so the next step spreads the
                    // value the pass started with.
                    prev = list[i + 1];
                    list[i + 1] += inter;
                }
                // The last item is spread from the copy taken at the start, because list[Count -
                // 1] has been added to twice by now.
                list[list.Count - 2] += tailMirror;
                list[list.Count - 1] += tailMirror;
                list[0] += tailMirror;
            }
            // The total gain is 4^order = 2^(2*order), and order is added before the shift as the
            // rounding offset. Values must stay below int.MaxValue / 4^order, or the passes
            // overflow.
            int shift0 = order << 1;
            for (int i = 0; i < list.Count; i++)
                list[i] = (list[i] + order) >> shift0;
        }
        /// <summary>
        /// Maximal absolute value of three int variables
        /// </summary>
        /// <param name="val0"></param>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <returns></returns>
        public static int MaxAbs(int val0, int val1, int val2) {
            int res = val0;
            if (res < 0)
                res = -res;
            if (val1 > res)
                res = val1;
            if (-val1 > res)
                res = -val1;
            if (val2 > res)
                res = val2;
            if (-val2 > res)
                res = -val2;
            return res;
        }
        /// <summary>
        /// Index of minimal value of four int variables
        /// </summary>
        /// <param name="val0"></param>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <param name="val3"></param>
        /// <returns></returns>
        public static int MinIdx(int val0, int val1, int val2, int val3) {
            int resIdx = 0;
            int res = val0;
            // Strict < keeps the lowest index on ties: MinIdx(2, 1, 1, 5) gives 1.
            if (val1 < res) {
                resIdx = 1;
                res = val1;
            }
            if (val2 < res) {
                resIdx = 2;
                res = val2;
            }
            if (val3 < res)
                resIdx = 3;
            return resIdx;
        }
        /// <summary>
        /// Basic conversion of Rgb8 pixel to HSI10 value
        /// </summary>
        /// <param name="rgb8">Target pixel byte data in the format Rgb8</param>
        /// <param name="h">H output in 0..1023</param>
        /// <param name="s">S output in 0..1023</param>
        /// <param name="i">I output in 0..1023</param>
        public static void Rgb8ToHSI10(int rgb8, out int h, out int s, out int i) {
            Color10.FromRgb8(rgb8).GetHSI(out h, out s, out i);
        }

        /// <summary>
        /// Baisc presentation of Rgb8 in the int variable
        /// </summary>
        /// <param name="rgb8">Target variable container in the format Rgb8</param>
        /// <param name="r8">Reference of red value range 0...255</param>
        /// <param name="g8">Reference of green value range 0...255</param>
        /// <param name="b8">Reference of blue value range 0...255</param>
        public static void Rgb8ToRGB8(int rgb8, out int r8, out int g8, out int b8) {
            // Each byte cast keeps only the low 8 bits of the shifted value, so bits above the red
            // field, such as alpha, never reach r8.
            r8 = (byte)(rgb8 >> sGradDir);
            g8 = (byte)(rgb8 >> 8);
            b8 = (byte)(rgb8);
        }
        /// <summary>
        /// Returns Winforms Color equivalen to the value in the format Rgb8 
        /// </summary>
        /// <param name="rgb8">Target pixel</param>
        /// <returns></returns>
        public static System.Drawing.Color Rgb8ToWinColor(int rgb8) {
            // The OR sets the top byte to 255, so the colour is opaque whatever bits rgb8 had
            // there; Color.FromArgb(int) reads that byte as alpha.
            int color32 = rgb8 | unchecked((int)0xFF000000);
            return Color.FromArgb(color32);
        }
        /// <summary>
        /// Just reports its color values in a string of the type int.int.int
        /// </summary>
        /// <param name="rgb8">Target pixel</param>
        /// <returns></returns>
        public static string Rgb8ToString(int rgb8) {
            return ((byte)(rgb8 >> sGradDir)).ToString() + "." +
                   ((byte)(rgb8 >> 8)).ToString() + "." +
                   ((byte)(rgb8)).ToString();
        }
        /// <summary>
        /// Color differences in rgb coordinates
        /// </summary>
        /// <param name="rgb0">Target pixel 0</param>
        /// <param name="rgb1">Target Rgb8 pixel 1</param>
        /// <param name="dr">int reference to the difference in the red coordinate</param>
        /// <param name="dg">int reference to the difference in the green coordinate</param>
        /// <param name="db">int reference to the difference in the blue coordinate</param>
        public static void Rgb8Difs(int rgb0, int rgb1, out int dr, out int dg, out int db) {
            // Each difference lies in -255..255 and is positive when rgb1 has the larger channel.
            dr = (byte)(rgb1 >> sGradDir) - (byte)(rgb0 >> sGradDir);
            dg = (byte)(rgb1 >> 8) - (byte)(rgb0 >> 8);
            db = (byte)(rgb1) - (byte)(rgb0);
        }
        /// <summary>
        /// Square of the distance in RGB coordinates
        /// </summary>
        /// <param name="rgb0">Target pixel 0</param>
        /// <param name="rgb1">Target Rgb8 pixel 1</param>
        /// <returns></returns>
        public static int Rgb8DistSqr(int rgb0, int rgb1) {
            int dr, dg, db;
            Rgb8Difs(rgb0, rgb1, out dr, out dg, out db);
            // At most 3 * 255^2 = 195075, well within int.
            return dr * dr + dg * dg + db * db;
        }
        /// <summary>
        /// Eucledian Distance in RGB coordinates
        /// </summary>
        /// <param name="rgb0">Target pixel 0</param>
        /// <param name="rgb1">Target Rgb8 pixel 1</param>
        /// <returns></returns>
        public static int Rgb8Dist(int rgb0, int rgb1) {
            int dr, dg, db;
            Rgb8Difs(rgb0, rgb1, out dr, out dg, out db);
            // intSqrt floors the root, so the distance is at most 441.
            return intSqrt(dr * dr + dg * dg + db * db);
        }
        /// <summary>
        /// Average pixel value in the format Rgb8
        /// </summary>
        /// <param name="rgb0">Target pixel 0</param>
        /// <param name="rgb1">Target Rgb8 pixel 1</param>
        /// <returns></returns>
        public static int Rgb8Avg(int rgb0, int rgb1) {
            // + binds tighter than >>, so this is (a + b + 1) >> 1, which rounds halves up: 3 and
            // 4 average to 4.
            int red = ((byte)(rgb1 >> sGradDir)) + ((byte)(rgb0 >> sGradDir)) + 1 >> 1;
            int green = ((byte)(rgb1 >> 8)) + ((byte)(rgb0 >> 8)) + 1 >> 1;
            int blue = ((byte)(rgb1)) + ((byte)(rgb0)) + 1 >> 1;
            return red << sGradDir | green << 8 | blue;
        }
        /// <summary>
        /// Luminance of the target color within the range 0..765
        /// </summary>
        /// <param name="rgb8">Target pixel 0</param>
        /// <returns></returns>
        public static int Rgb8Luma(int rgb8) {
            return ((byte)(rgb8 >> sGradDir)) + ((byte)(rgb8 >> 8)) + ((byte)(rgb8));
        }
        /// <summary>
        /// Transfers the given input values adjusted to the range 0..255
        /// Assuming the input arguments are within 0..1023 without checking
        /// </summary>
        /// <param name="r10">Red value in Rgb10 format</param>
        /// <param name="g10">Green value in Rgb10 format</param>
        /// <param name="b10">Blue value in Rgb10 format</param>
        /// <returns>a consolidated int value with its RGB coordinates in the range of 0..255</returns>
        public static int RGB10ToRgb8(int r10, int g10, int b10) {
            // The low two bits of each channel are dropped, and the top eight go to bits 16..23,
            // 8..15 and 0..7. Example: r10 = 1023 becomes red 255.
            return ((r10 & 0b11_1111_1100) << 14) | ((g10 & 0b11_1111_1100) << 6) | ((b10 & 0b11_1111_1100) >> 2);
        }
        /// <summary>
        /// Transfers the given input values in 00_RGB10 format to the extraction format of Rgb8
        /// </summary>
        /// <param name="rgb10">00_RGB10 input value</param>
        /// <returns>a Rgb8 combined format value</returns>
        public static int Rgb10ToRgb8(int rgb10) {
            // Rgb10 holds red in bits 20..29, green in 10..19 and blue in 0..9. Each mask keeps
            // the top eight bits of one field before moving them to their Rgb8 place.
            return ((rgb10 & 0b11_1111_1100_0000_0000_0000_0000_0000) >> 6) | ((rgb10 & 0b1111_1111_0000_0000_0000) >> 4) | ((rgb10 & 0b11_1111_1100) >> 2);
        }
        /// <summary>
        /// Basic conversion of Rgb10 pixel to HSI10 value
        /// </summary>
        /// <param name="rgb10">Target pixel byte data in the format Rgb10</param>
        /// <param name="h">H output in 0..1023</param>
        /// <param name="s">S output in 0..1023</param>
        /// <param name="i">I output in 0..1023</param>
        public static void Rgb10ToHSI10(int rgb10, out int h, out int s, out int i) {
            FromRgb10(rgb10).GetHSI(out h, out s, out i);
        }
        /// <summary>
        /// Baisc presentation of color values byte  in the three int variable in the format Rgb8
        /// </summary>
        /// <param name="rgb10">00_RGB10 input value</param>
        /// <param name="r8">Reference of red value range 0...255</param>
        /// <param name="g8">Reference of green value range 0...255</param>
        /// <param name="b8">Reference of blue value range 0...255</param>
        public static void Rgb10ToRGB8(int rgb10, out int r8, out int g8, out int b8) {
            // The shifts of 22, 12 and 2 bring the top eight bits of each 10-bit field to the
            // bottom, where the byte cast cuts them off.
            r8 = (byte)(rgb10 >> 22);
            g8 = (byte)(rgb10 >> 12);
            b8 = (byte)(rgb10 >> 2);
        }
        /// <summary>
        /// Basic Presentation of color values byte  in the three int variable in the format Rgb10
        /// </summary>
        /// <param name="rgb10">Input int value containing 00_RGB10</param>
        /// <param name="r10">Reference of red value range 0...1023</param>
        /// <param name="g10">Reference of green value range 0...1023</param>
        /// <param name="b10">Reference of blue value range 0...1023</param>
        public static void Rgb10ToRGB10(int rgb10, out int r10, out int g10, out int b10) {
            // Red is not masked, so it is only right when bits 30 and 31 are zero; a set bit 31
            // makes r10 negative.
            r10 = (int)(rgb10 >> 20);
            g10 = (int)(rgb10 >> 10) & 0b11_1111_1111;
            b10 = (int)(rgb10) & 0b11_1111_1111;
        }
        /// <summary>
        /// Just reports its color values in a string of the type int.int.int 
        /// within the range of 0..1023 and assuming the argument is within 0..1023 without checking
        /// </summary>
        /// <param name="rgb10">Target pixel</param>
        public static string Rgb10ToString(int rgb10) {
            // As in Rgb10ToRGB10, red comes from the shift alone and relies on the top two bits
            // being zero.
            return (rgb10 >> 20).ToString() + "." +
                   ((rgb10 >> 10) & 0b11_1111_1111).ToString() + "." +
                   ((rgb10) & 0b11_1111_1111).ToString();
        }
        /// <summary>
        /// Compresses the given intensity value symmetrically in RGB coordinates
        /// </summary>
        /// <param name="rgb10">Target pixel containing RGB10 values</param>
        /// <param name="intyCoef">Compression coefficient in [0..256]</param>
        /// <returns>compressed intensity within the range of [0..max] to [min..max]</returns>
        public static int CompressIntensity(int rgb10, int intyCoef) {
            int r10, g10, b10;
            Rgb10ToRGB10(rgb10, out r10, out g10, out b10);
            // lum is 0..3069, and 1536 lies near its middle. The target sum 1536 + (lum -
            // 1536)*intyCoef/256 pulls lum towards 1536. The change is shared equally by the three
            // channels, so the differences between them stay the same, and intyCoef 256 leaves the
            // pixel unchanged. Example: white (3069) with intyCoef 128 aims at 2302; integer
            // division truncates towards zero, so each channel drops by 255 to 768.
            int lum = r10 + g10 + b10;
            int halfDif = (1536 + (lum - 1536) * intyCoef / 256 - lum) / 3;
            r10 += halfDif;
            g10 += halfDif;
            b10 += halfDif;
            return RGB10ToRgb10(r10, g10, b10);
        }
        /// <summary>
        /// Obtains the binKey of a given pixel in the RGB10 format
        /// </summary>
        /// <param name="rgb10">00_RGB10</param>
        /// <param name="chromaFactor">Level of chroma in 0..256, default 256</param>
        /// <returns></returns>
        public static int Rgb10ToBinKey(int rgb10, int chromaFactor) {
            int r, g, b;
            Rgb10ToRGB10(rgb10, out r, out g, out b);
            // The chain passes the channels to CompressChroma in max, med, min order. Because they
            // go by ref, the results land back in their own r, g and b. The last call runs only
            // when r == g == b, where CompressChroma changes nothing.
            if (r > g && g >= b)
                CompressChroma(ref r, ref g, ref b, chromaFactor);
            else if (g >= r && r > b)
                CompressChroma(ref g, ref r, ref b, chromaFactor);
            else if (g > b && b >= r)
                CompressChroma(ref g, ref b, ref r, chromaFactor);
            else if (b >= g && g > r)
                CompressChroma(ref b, ref g, ref r, chromaFactor);
            else if (b > r && r >= g)
                CompressChroma(ref b, ref r, ref g, chromaFactor);
            else if (r >= b && b > g)
                CompressChroma(ref r, ref b, ref g, chromaFactor);
            else
                CompressChroma(ref r, ref g, ref b, chromaFactor);
            // The key keeps the top six bits of each channel, placed in bits 18..23, 10..15 and
            // 2..7: 64 levels per channel in an Rgb8-like layout.
            return ((r & 0b11_1111_0000) << 14) | ((g & 0b11_1111_0000) << 6) | ((b & 0b11_1111_0000) >> 2);
        }
        /// <summary>
        /// Compresses chroma value of the triad to the central one
        /// </summary>
        /// <param name="max">Leading value of RGB</param>
        /// <param name="med">Value in between RGB</param>
        /// <param name="min">Leading value of RGB</param>
        /// <param name="chromaCoef">Coefficient for compression within 0..256, default 256</param>
        private static void CompressChroma(ref int max, ref int med, ref int min, int chromaCoef) {
            // Scales the spread between max and min by chromaCoef/256. The sum max+med+min is
            // kept, and so is the relative position of med (hue, Q7, 0..128). A grey triad (max ==
            // min) is left untouched. Example: 600, 400, 200 with chromaCoef 128 gives hue 64,
            // chroma 200 and the new triad 500, 400, 300, whose sum is still 1200.
            int chroma = max - min;
            if (chroma > 0) {
                int luma = max + med + min;
                // hue is (med - min)/chroma in Q7: 0 means med == min and 128 means med == max.
                int hue = ((med - min) << 7) / chroma;
                chroma = (chroma * chromaCoef) >> 8;
                // - binds tighter than <<, so this is ((luma - chroma) << 7 - hue*chroma) / 384,
                // i.e. min = (luma - chroma - chroma*hue/128) / 3.
                min = ((luma - chroma << 7) - hue * chroma) / 384;
                // med = min + chroma*hue/128, rewritten over the common denominator 192.
                med = ((luma - (chroma) << 6) + hue * chroma) / 192;
                // max takes what is left, so the three values add up exactly to luma despite the
                // truncating divisions.
                max = luma - med - min;
                if (min < 0) min = 0; if (min > 1023) min = 1023;
                if (med < 0) min = 0; if (med > 1023) med = 1023;
                if (max < 0) min = 0; if (max > 1023) max = 1023;
            }
        }
        /// <summary>
        /// Rgb10 values to relative hue, chroma and luma corresponding to R+G+B
        /// </summary>
        /// <param name="max">Leading value of RGB</param>
        /// <param name="med">Value in between RGB</param>
        /// <param name="min">Leading value of RGB</param>
        /// <param name="relHue">Output value of relative hue in Q7 format</param>
        /// <param name="chroma">Chroma value same as the maximal difference of the arguments</param>
        /// <param name="inty">RGB intensity value</param>
        private static void MxMdMnToChromaLuma(int max, int med, int min, out int relHue, out int chroma, out int inty) {
            // relHue is 0 for a grey triad, which avoids the division by zero.
            inty = max + med + min;
            chroma = max - min;
            if (chroma > 0)
                relHue = ((med - min) << 7) / chroma;
            else
                relHue = 0;
        }
        /// <summary>
        /// Rgb10 values to relative hue, chroma and luma corresponding to R+G+B
        /// </summary>
        /// <param name="relHue">Input value of relative hue in Q7 format</param>
        /// <param name="chroma">Chroma value same as the maximal difference of the arguments</param>
        /// <param name="inty">RGB intensity value</param>
        /// <param name="max">Leading value of RGB</param>
        /// <param name="med">Value in between RGB</param>
        /// <param name="min">Leading value of RGB</param>
        private static void ChromaLumaToMxMdMn(int relHue, int chroma, int inty, out int max, out int med, out int min) {
            // Inverse of MxMdMnToChromaLuma, with the same formulas as CompressChroma. max is the
            // remainder, so max+med+min equals inty exactly.
            min = ((inty - chroma << 7) - relHue * chroma) / 384;
            med = ((inty - chroma << 6) + relHue * chroma) / 192;
            max = inty - med - min;
        }
        /// <summary>
        /// Transfers the given input values adjusted to the range 0..255
        /// It assumes the input arguments are within 0..255 without checking
        /// </summary>
        /// <param name="r8">Red as input must be in the range of 0..255</param>
        /// <param name="g8">Red as input must be in the range of 0..255</param>
        /// <param name="b8">Red as input must be in the range of 0..255</param>
        /// <returns>a consolidated value with its RGB coordinates in the range of 0..255</returns>
        public static int RGB8ToRgb8(int r8, int g8, int b8) {
            return (r8 << sGradDir) | (g8 << 8) | (b8);
        }
        /// <summary>
        /// Transfers the given input values adjusted to the range 0..1023
        /// It assumes the input arguments are within 0..1023 without checking
        /// </summary>
        /// <param name="r10"></param>
        /// <param name="g10"></param>
        /// <param name="b10"></param>
        /// <returns>a consolidated value with its RGB coordinates in the range of 0..1023</returns>
        public static int RGB10ToRgb10(int r10, int g10, int b10) {
            // Fields are only ORed together, so a value outside 0..1023, or a negative one, spills
            // into the neighbouring fields.
            return (r10 << 20) | (g10 << 10) | (b10);
        }
        /// <summary>
        /// Estimates weighted luma chroma distance
        /// </summary>
        /// <param name="rgb80">Target pixel 0 int Rgb8</param>
        /// <param name="rgb81">Target pixel 1 int Rgb8</param>
        /// <param name="chromaPercent">Chroma percentage in 0..100 coefficient for balanced computation</param>
        /// <param name="lumaDist">Output luma distance 0..383 for 90..1</param>
        /// <param name="chromaDist">Output chroma distance 261 max for 90..2</param>
        /// <returns>Weighted difference</returns>
        public static int WeightedDistance(int rgb80, int rgb81, int chromaPercent, out int lumaDist, out int chromaDist) {
            int r80, g80, b80;
            Rgb8ToRGB8(rgb80, out r80, out g80, out b80);
            int r81, g81, b81;
            Rgb8ToRGB8(rgb81, out r81, out g81, out b81);
            int dr = r81 - r80;
            int dg = g81 - g80;
            int db = b81 - b80;
            // lumaDist keeps the sign of the summed differences.
            lumaDist = (dr + dg + db) * 148;
            long first = lumaDist;
            first *= first;
            long second = ((long)(dr * dr + dg * dg + db * db) << sGradDir) - first;
            chromaDist = (int)longSqrt(second);
            // chromaPercent and balance add up to 100: at 100 only the chroma part counts, and at
            // 0 only the luma part.
            int balance = 100 - chromaPercent;
            return (int)(longSqrt(second * chromaPercent * chromaPercent + first * balance * balance) / 50);
        }
        /// <summary>
        /// Float chromotones corresponding to Rgb8 int pixel
        /// </summary>
        /// <param name="rgb0">Target pixel 0 int Rgb8</param>
        /// <param name="rgb1">Target pixel 1 int Rgb8</param>
        /// <param name="chromaBalance">Balance coefficient between -80..100</param>
        /// <returns></returns>
        public static float Rgb8ToBalacedDifSqr(int rgb0, int rgb1, int chromaBalance) {
            int dr, dg, db;
            Rgb8Difs(rgb0, rgb1, out dr, out dg, out db);
            int rgbSum = dr + dg + db;
            int denomSq = rgbSum * rgbSum;
            // 3*(dr^2 + dg^2 + db^2) - (dr + dg + db)^2 is never negative, and it is 0 when the
            // three differences are equal, i.e. for a pure brightness change.
            int numerator = 3 * (dr * dr + dg * dg + db * db) - denomSq;
            int lumaAcc = fRidgeE - chromaBalance;
            int chromaFactSq = chromaBalance * chromaBalance;
            int lumaFactSq = lumaAcc * lumaAcc;
            // The division is done in int, so the fraction is dropped before the value becomes a
            // float.
            return (chromaFactSq * numerator + lumaFactSq * denomSq) / 10000;
        }
    }
}
