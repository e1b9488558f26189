/*
 * Tunes packed colours in hue, chroma and lightness, and maps between centred float points, pixel
 * and node displacements (x + y·width) and 32-times fixed-point coordinates for the instance's
 * width and height. Centred points subtract half the size, nodes sit at integer centred
 * coordinates and pixel centres half a unit further on, so rounding picks a node and truncation
 * picks a pixel. Later methods push shape and count settings into every ColorFilter in
 * colorFilterList. The nested classes fit a circle from chord pairs and accumulate histogram bins
 * into clusters whose ids come from a shared static list.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;

namespace ProcessTools
{
  partial class ImageProcess
  {
    /// <summary>
    /// Tunes the hue, chroma and lightness of a packed RGB value with 10 bits per channel.
    /// The hue circle is scaled as 0-767.
    /// </summary>
    /// <param name="rgb10">A packed RGB value with 10 bits per channel</param>
    /// <param name="hueTune">A change in hue, 768 units per full circle</param>
    /// <param name="chromaPercent">As percent change in chroma</param>
    /// <param name="lightPercent">A percent change in luma</param>
    /// <returns>The tuned packed RGB value</returns>
    public static int Rgb10ToTunedRgb10(int rgb10, int hueTune, int chromaPercent, int lightPercent)
    {

      // Each channel is a 10-bit field (red bits 20–29, green 10–19, blue 0–9). lightPercent
      // scales them before any hue work, so a value above 100 can push a channel past 1023.
      int red = (rgb10 >> 20) & 0x3ff;
      int grn = (rgb10 >> 10) & 0x3ff;
      int blu = (rgb10) & 0x3ff;

      red = red * lightPercent / 100;
      grn = grn * lightPercent / 100;
      blu = blu * lightPercent / 100;

      int hue = 0, sat = 0;
      int max, med, min;

      // m1 is the channel mean. Equal channels match none of the branches below and keep max = med
      // = min = m1, which gives zero saturation.
      int m1 = (red + grn + blu) / 3;
      min = med = max = m1;

      // Hue runs 0–767 with red at 0, green at 256 and blue at 512. Each branch picks one 128-wide
      // sector by channel order and places the hue by where med lies between min and max; red 800,
      // green 400, blue 0 gives 128·400/800 = 64.
      if (red > grn && grn >= blu) { max = red; med = grn; min = blu; hue = 128 * (med - min) / (max - min); }
      else if (grn >= red && red > blu) { max = grn; med = red; min = blu; hue = 256 - 128 * (med - min) / (max - min); }
      else if (grn > blu && blu >= red) { max = grn; med = blu; min = red; hue = 256 + 128 * (med - min) / (max - min); }
      else if (blu >= grn && grn > red) { max = blu; med = grn; min = red; hue = 512 - 128 * (med - min) / (max - min); }
      else if (blu > red && red >= grn) { max = blu; med = red; min = grn; hue = 512 + 128 * (med - min) / (max - min); }
      else if (red >= blu && blu > grn) { max = red; med = blu; min = grn; hue = 767 - 128 * (med - min) / (max - min); }

      sat = max - min;
      if (sat > 0)
      {
        // here when saturated color
        sat = sat * chromaPercent / 100;
        // A single wrap keeps hue in 0–767 only for hueTune between -768 and 768. Beyond that,
        // index can leave 0–5 and the default branch below throws testEx.
        hue += hueTune;
        if (hue > 767) hue -= 768;
        if (hue < 0) hue += 768;

        // index is the 128-wide sector, and m0 is the hue's distance (0–128) from the nearest
        // primary position at 0, 256, 512 or 768.
        int index = hue >> 7;
        int m0 = 0;
        switch (index)
        {
          case 0: m0 = hue; break;
          case 1: m0 = 256 - hue; break;
          case 2: m0 = hue - 256; break;
          case 3: m0 = 512 - hue; break;
          case 4: m0 = hue - 512; break;
          case 5: m0 = 768 - hue; break;
        }

        // Rebuilds the channels in units of 1/384 so the mean stays m1 (1152 = 3·384) and max −
        // min equals the scaled saturation. For the example above with no tuning, m0 64, sat 800
        // and m1 400 give min 0, max 307200 and med 153600, which divide back to 0, 800 and 400.
        min = 384 * m1 - (128 + m0) * sat;
        max = 384 * sat + min;
        med = 1152 * m1 - max - min;

        min /= 384;
        med /= 384;
        max /= 384;

        // check for out of bounds ramps
        if (max > 1023)
        {
          // Clamping is nested: med is checked only once max has overflowed, and min only once med
          // has; the floor at 0 likewise checks med only after min. A clamp can move the mean away
          // from m1.
          max = 1023;
          if (med > 1023)
          {
            med = 1023;
            if (min > 1023) min = 1023;
          }
        }
        if (min < 0)
        {
          min = 0;
          if (med < 0) med = 0;
        }

        // now assign min,med,max back to R,G,B
        switch (index)
        {
          // The sector decides which channel receives max, med and min, mirroring the branch that
          // measured the hue.
          case 0: red = max; grn = med; blu = min; break;
          case 1: red = med; grn = max; blu = min; break;
          case 2: red = min; grn = max; blu = med; break;
          case 3: red = min; grn = med; blu = max; break;
          case 4: red = med; grn = min; blu = max; break;
          case 5: red = max; grn = min; blu = med; break;
          default: throw testEx;
        }
      }
      else
      {
        // Grey input skips hue and chroma tuning entirely; only the lightness scaling applies,
        // capped at 1023.
        if (m1 > 1023)
          red = grn = blu = 1023;
        else
          red = grn = blu = m1;
      }
      return (red << 20) | (grn << 10) | blu;
    }
    /// <summary>
    /// Runs the same algorithm as Rgb10ToTunedRgb10 on 8-bit channels, with red in bits 16–23,
    /// green in 8–15 and blue in 0–7.
    /// </summary>
    public static int Rgb8ToTunedRgb8(int rgb8, int hueTune, int chromaPercent, int lightPercent)
    {

      // Each 8-bit channel is moved to bits 2–9, which multiplies it by 4, so the hue and clamp
      // arithmetic runs on the same 0–1023 scale as the 10-bit version; red 200 becomes 800.
      int red = (rgb8 >> 14) & 0x3fc;
      int grn = (rgb8 >> 6) & 0x3fc;
      int blu = (rgb8 << 2) & 0x3fc;

      red = red * lightPercent / 100;
      grn = grn * lightPercent / 100;
      blu = blu * lightPercent / 100;

      int hue = 0, sat = 0;

      int m1 = (red + grn + blu) / 3;
      int max = m1;
      int med = m1;
      int min = m1;

      if (red > grn && grn >= blu) { max = red; med = grn; min = blu; hue = 128 * (med - min) / (max - min); }
      else if (grn >= red && red > blu) { max = grn; med = red; min = blu; hue = 256 - 128 * (med - min) / (max - min); }
      else if (grn > blu && blu >= red) { max = grn; med = blu; min = red; hue = 256 + 128 * (med - min) / (max - min); }
      else if (blu >= grn && grn > red) { max = blu; med = grn; min = red; hue = 512 - 128 * (med - min) / (max - min); }
      else if (blu > red && red >= grn) { max = blu; med = red; min = grn; hue = 512 + 128 * (med - min) / (max - min); }
      else if (red >= blu && blu > grn) { max = red; med = blu; min = grn; hue = 767 - 128 * (med - min) / (max - min); }

      sat = max - min;
      if (sat == 0)
      {
        // Grey results return to 8 bits by dropping the two added bits (m1 >> 2), capped at 255.
        if (m1 > 1023)
          red = grn = blu = 255;
        else
          red = grn = blu = m1 >> 2;
      }
      else
      {
        // here when saturated color
        sat = sat * chromaPercent / 100;
        hue += hueTune;
        if (hue > 767) hue -= 768;
        if (hue < 0) hue += 768;

        int index = hue >> 7;
        int m0 = 0;
        switch (index)
        {
          case 0: m0 = hue; break;
          case 1: m0 = 256 - hue; break;
          case 2: m0 = hue - 256; break;
          case 3: m0 = 512 - hue; break;
          case 4: m0 = hue - 512; break;
          case 5: m0 = 768 - hue; break;
        }

        min = 384 * m1 - (128 + m0) * sat;
        max = 384 * sat + min;
        med = 1152 * m1 - max - min;

        // Dividing by 1536 = 384·4 undoes both the 1/384 units and the earlier factor of 4. Red
        // 200, green 100, blue 0 with no tuning comes back as 200, 100, 0.
        min /= 1536;
        med /= 1536;
        max /= 1536;

        // check for out of bounds ramps
        if (max > 255)
        {
          max = 255;
          if (med > 255)
          {
            med = 255;
            if (min > 255) min = 255;
          }
        }
        if (min < 0)
        {
          min = 0;
          if (med < 0) med = 0;
        }

        // now assign max, med and min back to R,G,B
        switch (index)
        {
          case 0: red = max; grn = med; blu = min; break;
          case 1: red = med; grn = max; blu = min; break;
          case 2: red = min; grn = max; blu = med; break;
          case 3: red = min; grn = med; blu = max; break;
          case 4: red = med; grn = min; blu = max; break;
          case 5: red = max; grn = min; blu = med; break;
          default: throw testEx;
        }
      }
      return (red << 16) | (grn << 8) | blu;
    }

    /// <summary>
    /// Adds the integer half size and 0.5, then truncates, which rounds to the nearest node, and
    /// clamps into the image. With width 100, x = 10.6 gives 61.1 and so 61; points left of the
    /// image clamp to 0.
    /// </summary>
    public Point NearerNodePoint(PointF cPoint)
    {
      int xi, yi;
      xi = (int)(cPoint.X + width / 2 + 0.5F);
      yi = (int)(cPoint.Y + height / 2 + 0.5F);
      if (xi < 0) xi = 0;
      if (xi >= width) xi = width - 1;
      if (yi < 0) yi = 0;
      if (yi >= height) yi = height - 1;
      return new Point(xi,yi);
    }

    /// <summary>
    /// Uses the same rounding and clamping as NearerNodePoint but returns the displacement x +
    /// y·width.
    /// </summary>
    public int NearerNodeDisp(PointF cPoint)
    {
      int xi, yi;
      xi = (int)(cPoint.X + width / 2 + 0.5F);
      yi = (int)(cPoint.Y + height / 2 + 0.5F);
      if (xi < 0) xi = 0;
      if (xi >= width) xi = width - 1;
      if (yi < 0) yi = 0;
      if (yi >= height) yi = height - 1;
      return xi + yi * width;
    }

    /// <summary>
    /// Without the 0.5, truncation gives the pixel that contains the point; x = -0.2 with width 100
    /// gives 49.8 and so 49.
    /// </summary>
    public Point NearerPixel(PointF cPoint)
    {
      int xi, yi;
      xi = (int)(cPoint.X + width / 2);
      yi = (int)(cPoint.Y + height / 2);
      if (xi < 0) xi = 0;
      if (xi >= width) xi = width - 1;
      if (yi < 0) yi = 0;
      if (yi >= height) yi = height - 1;
      return new Point(xi,yi);
    }

    public int NearerPxlDisp(PointF cPoint)
    {
      int xi, yi;
      xi = (int)(cPoint.X + width / 2);
      yi = (int)(cPoint.Y + height / 2);
      if (xi < 0) xi = 0;
      if (xi >= width) xi = width - 1;
      if (yi < 0) yi = 0;
      if (yi >= height) yi = height - 1;
      return xi + yi * width;
    }

    #region transforming points, displacements, and their fractional parts

    /// <summary>
    /// The fractions are the offset from the chosen pixel's centre and lie between -0.5 and 0.5.
    /// </summary>
    public int NearerPixelAndFracs(PointF cPoint, out float fracX, out float fracY)
    {
      cPoint.X += width / 2;
      cPoint.Y += width / 2;

      if (cPoint.X < 0) cPoint.X = 0;
      if (cPoint.X >= width) cPoint.X = width - 1;
      if (cPoint.Y < 0) cPoint.Y = 0;
      if (cPoint.Y >= width) cPoint.Y = width - 1;
      int xi = (int)cPoint.X;
      int yi = (int)cPoint.Y;
      fracX = cPoint.X - xi - 0.5F;
      fracY = cPoint.Y - yi - 0.5F;
      return xi + yi * width;
    }

    /// <summary>
    /// Adding 0.5 before truncation picks the nearest node, and subtracting it again leaves the
    /// signed offset from that node: 10.3 becomes 10.8, so node 10 with frac 0.3.
    /// </summary>
    public int NearerNodeAndFracs(PointF cPoint, out float fracX, out float fracY)
    {
      cPoint.X += 0.5F + width / 2;
      cPoint.Y += 0.5F + width / 2;

      if (cPoint.X < 0) cPoint.X = 0;
      if (cPoint.X >= width) cPoint.X = width - 1;
      if (cPoint.Y < 0) cPoint.Y = 0;
      if (cPoint.Y >= width) cPoint.Y = width - 1;

      int xi = (int)cPoint.X;
      int yi = (int)cPoint.Y;

      fracX = cPoint.X - xi - 0.5F;
      fracY = cPoint.Y - yi - 0.5F;
      return xi + yi * width;
    }

    /// <summary>
    /// The offset is the exact float half width, which differs from the integer width/2 used
    /// elsewhere only when width is odd. Rounding happens after clamping, and dx, dy are the signed
    /// offsets from the rounded node.
    /// </summary>
    public int PointToNearNodeAndFracs(PointF point, out float dx, out float dy)
    {
      float offset = (float)width / 2;
      point.X += offset;
      point.Y += offset;

      if (point.X < 0) point.X = 0;
      if (point.X >= width) point.X = width - 1;
      if (point.Y < 0) point.Y = 0;
      if (point.Y >= width) point.Y = width - 1;

      int xi = (int)(point.X + 0.5F);
      int yi = (int)(point.Y + 0.5F);

      dx = point.X - xi;
      dy = point.Y - yi;
      return yi * width + xi;
    }

    /// <summary>
    /// Splits a displacement into column and row; 205 with width 100 gives (5, 2).
    /// </summary>
    public Point PxlToPoint(int pxl)
    {
      return new Point(pxl % width, pxl / width);
    }
    public PointF NodeToPointF(int nodeDisp)
    {
      return new PointF(nodeDisp % width - width / 2, nodeDisp / width - width / 2);
    }
    /// <summary>
    /// Rounds each axis to a node without clamping, so an X beyond the image carries into a
    /// neighbouring row of the displacement.
    /// </summary>
    public int PointFToNode(PointF cPoint)
    {
      return (int)(cPoint.X + 0.5F + width / 2) + (int)(cPoint.Y + 0.5F + width / 2) * width;
    }
    public Point PointFToPoint32(PointF point)
    {
      // Scales the offset point by 32 and rounds, giving 1/32-pixel fixed point; x = -49.75 with
      // width 100 gives 0.25·32 = 8.
      return new Point((int)Math.Round((point.X + width / 2) * 32), (int)Math.Round((point.Y + width / 2) * 32));
    }

    public PointF PxlToPointF(int pxlDisp)
    {
      // The added 0.5 places the result at the pixel's centre, which PointFToPxl truncates back to
      // the same pixel.
      return new PointF(pxlDisp % width - width / 2 + 0.5F, pxlDisp / width - width / 2 + 0.5F);
    }

    public int PointFToPxl(PointF point)
    {
      return (int)(point.X + width / 2) + (int)(point.Y + width / 2) * width;
    }

    public PointF Pxl32ToPointF(int pxl32)
    {
      // Point's int constructor takes X from the low 16 bits and Y from the high 16 bits, the
      // layout that NodeToPxl32 produces.
      return new Point(pxl32).Div(32F).Sub(width / 2, width / 2);
    }

    public PointF Point32ToPointF(Point point32)
    {
      return (point32.Div(32F).Sub(width / 2, width / 2));
    }

    /// <summary>
    /// Packs column·32 into the low half and row·32 into the high half (row &lt;&lt; 21 = (row·32)
    /// &lt;&lt; 16), so 205 with width 100 gives X 160 and Y 64. A column of 2048 or more carries
    /// into the Y half.
    /// </summary>
    public int NodeToPxl32(int pxl)
    { return ((pxl % width) << 5) | ((pxl / width) << 21); }

    public Point NodeToPoint32(int pxl)
    {
      return new Point((pxl % width) << 5, (pxl / width) << 5);
    }

    /// <summary>
    /// Packs like NodeToPxl32, then adds sGradDir to the X part and fDoneE to the shifted row part.
    /// </summary>
    public int PxlToPxl32(int pxl)
    { return (((pxl % width) << 5) + sGradDir) | (((pxl / width) << 21) + fDoneE); }

    public Point PxlToPoint32(int pxl)
    { return new Point(((pxl % width) << 5) + sGradDir, ((pxl / width) << 5) + sGradDir); }

    public Point PointFToPoint(PointF cPoint)
    {
      return new Point((int)(cPoint.X + width / 2), (int)(cPoint.Y + width / 2));
    }

    /// <summary>
    /// Steps frac from the node along direction 0 = +X, 1 = +Y, 2 = −X or 3 = −Y; any other
    /// direction falls back to +X.
    /// </summary>
    public PointF EdgelPoint(int nDisp, int dir, float frac)
    {
      PointF cPoint = NodeToPointF(nDisp);
      switch (dir)
      {
        case 0: return new PointF(cPoint.X + (float)frac, cPoint.Y);
        case 1: return new PointF(cPoint.X, cPoint.Y + (float)frac);
        case 2: return new PointF(cPoint.X - (float)frac, cPoint.Y);
        case 3: return new PointF(cPoint.X, cPoint.Y - (float)frac);
      }
      return new PointF(cPoint.X + (float)frac, cPoint.Y);
    }

    /// <summary>
    /// Steps the same way, taking the node from edgel.disp0 and the direction from edgel.dir0.
    /// </summary>
    public PointF EdgelPoint(Edgel edgel, float frac)
    {
      PointF cPoint = NodeToPointF(edgel.disp0);
      switch (edgel.dir0)
      {
        case 0: return new PointF(cPoint.X + frac, cPoint.Y);
        case 1: return new PointF(cPoint.X, cPoint.Y + frac);
        case 2: return new PointF(cPoint.X - frac, cPoint.Y);
        case 3: return new PointF(cPoint.X, cPoint.Y - frac);
      }
      return new PointF(cPoint.X + frac, cPoint.Y);
    }

    /// <summary>
    /// Uses float half sizes, so odd dimensions shift by an exact half rather than by the truncated
    /// integer half that NearerPixel uses.
    /// </summary>
    public int PointFToPixelEx(PointF cPoint)
    {
      int xi, yi;
      xi = (int)(cPoint.X + width / 2F);
      yi = (int)(cPoint.Y + height / 2F);
      if (xi < 0) xi = 0;
      if (xi >= width) xi = width - 1;
      if (yi < 0) yi = 0;
      if (yi >= height) yi = height - 1;
      return xi + yi * width;
    }

    /// <summary>
    /// Clamps the rounded coordinate before truncating, so points outside the image map to nodes on
    /// its edge.
    /// </summary>
    public int PointFToNodeEx(PointF cPoint)
    {
      float xf, yf;
      int xi, yi;
      xf = cPoint.X + width / 2 + 0.5F;
      yf = cPoint.Y + width / 2 + 0.5F;
      if (xf < 0) xf = 0;
      if (xf >= width) xf = width - 1;
      if (yf < 0) yf = 0;
      if (yf >= width) yf = width - 1;
      xi = (int)xf;
      yi = (int)yf;
      return xi + yi * width;
    }

    /// <summary>
    /// Truncates after clamping, so the node is the one at or before the point on each axis, and
    /// dx, dy lie in [0, 1) for points inside the image.
    /// </summary>
    public int PointFToNodeAndFracs(PointF point, out float dx, out float dy)
    {
      double offset = (double)width / 2;
      point.X += (float)offset;
      point.Y += (float)offset;

      if (point.X < 0.0F) point.X = 0.0F;
      if (point.X >= width) point.X = width - 1;
      if (point.Y < 0.0F) point.Y = 0.0F;
      if (point.Y >= width) point.Y = width - 1;

      int px = (int)point.X;
      int py = (int)point.Y;

      dx = point.X - px;
      dy = point.Y - py;
      return py * width + px;
    }

    /// <summary>
    /// Clamps to 1 .. width−2 so the chosen pixel keeps a neighbour on each side; dx and dy are
    /// offsets from that pixel's centre, between -0.5 and 0.5.
    /// </summary>
    public int PointFToPxlAndFracs(PointF point, out float dx, out float dy)
    {
      double offset = (double)width / 2;
      point.X += (float)offset;
      point.Y += (float)offset;

      if (point.X < 1.0F) point.X = 1.0F;
      if (point.X >= width - 1) point.X = width - 2;
      if (point.Y < 1.0F) point.Y = 1.0F;
      if (point.Y >= width - 1) point.Y = width - 2;

      int px = (int)point.X;
      int py = (int)point.Y;

      dx = point.X - px - 0.5F;
      dy = point.Y - py - 0.5F;
      return px + py * width;
    }

    /// <summary>
    /// Uses the same clamping and truncation as PointFToNodeAndFracs but returns column and row
    /// instead of a displacement.
    /// </summary>
    public Point PointFToXYAndFracs(PointF point, out float dx, out float dy)
    {
      double offset = (double)width / 2;
      point.X += (float)offset;
      point.Y += (float)offset;

      if (point.X < 0.0F) point.X = 0.0F;
      if (point.X >= width) point.X = width - 1;
      if (point.Y < 0.0F) point.Y = 0.0F;
      if (point.Y >= width) point.Y = width - 1;

      int px = (int)point.X;
      int py = (int)point.Y;

      dx = point.X - px;
      dy = point.Y - py;
      return new Point(px, py);
    }

    // returns the edgel code nearest to a point
    public int PointFToEdgel(PointF cPoint)
    {
      float fx, fy;
      int edgel;
      // The offset from the pixel centre selects one of eight cases through Arg8. Each case pairs
      // a corner node (a pxlToNode* offset) with a code in bits 24 and up (0, 1 << 24, 2 << 24 or
      // mEdgelW). An Arg8 result outside 0–7 throws testEx.
      int pxl = PointFToPxlAndFracs(cPoint, out fx, out fy);
      switch (Arg8(fx, fy))
      {
        case 0: edgel = pxl + pxlToNodeSE | mEdgelW; break;
        case 1: edgel = pxl + pxlToNodeSE | (2 << 24); break;
        case 2: edgel = pxl + pxlToNodeSW | 0; break;
        case 3: edgel = pxl + pxlToNodeSW | mEdgelW; break;
        case 4: edgel = pxl + pxlToNodeNW | (1 << 24); break;
        case 5: edgel = pxl + pxlToNodeNW | 0; break;
        case 6: edgel = pxl + pxlToNodeNE | (2 << 24); break;
        case 7: edgel = pxl + pxlToNodeNE | (1 << 24); break;
        default: throw (testEx);
      }
      return edgel;
    }

    /// <summary>
    /// Returns the node's centred position plus the offsets, computing inline what
    /// NodeAndFracsToPoint does through NodeToPointF.
    /// </summary>
    public PointF NodeFracsToPoint(int nDisp, float offX, float offY)
    {
      PointF cPoint = new PointF(nDisp % width - width / 2, nDisp / width - width / 2);
      cPoint.X += offX;
      cPoint.Y += offY;
      return cPoint;
    }
    public PointF NodeAndFracsToPoint(int nDisp, float fracX, float fracY)
    {
      return PointF.Add(NodeToPointF(nDisp), new SizeF(fracX, fracY));
    }

    /// <summary>
    /// A node sits at the low-X, low-Y corner of pixel nDisp, so non-negative fractions keep that
    /// pixel. A negative fracY adds incN, a negative fracX adds incW, and both together add incNW.
    /// </summary>
    public int NodeAndFracsToPxl(int nDisp, float fracX, float fracY)
    {
      if (fracX >= 0)
      {
        if (fracY >= 0) return nDisp;
        else return nDisp + incN;
      }
      else
      {
        if (fracY >= 0) return nDisp + incW;
        else return nDisp + incNW;
      }
    }
    #endregion
    #region inter region and structure transformations

    public void BuildItemLists(ShapeMode shapeMode, bool hole, float maxBlobSize,
      float ridgeAngle, float maxOvlap, float minDist, float minRelSize)
    {
      foreach (ColorFilter colorFilter in colorFilterList)
      {
        // Converts radians to 128 units per π, truncating, so π/4 gives 32.
        colorFilter.shapeFilter.ridgeAngle = (int)(128F * ridgeAngle / 3.141592F);
        colorFilter.shapeFilter.coefW = 2;
        colorFilter.shapeFilter.fillHoles = hole;
        colorFilter.shapeFilter.maxBlobSize = maxBlobSize;
        colorFilter.shapeFilter.maxOvlap = maxOvlap;
        colorFilter.shapeFilter.minDist = minDist;
        colorFilter.shapeFilter.minRelSize = minRelSize;
        // Each filter gets all its settings before its BuildItemList runs. The trace entry and
        // eventPending are set only after every filter has been rebuilt.
        colorFilter.shapeFilter.BuildItemList(shapeMode);
      }
      eventTrace.Add(PrcLevel.ShapeAnalysis);
      eventPending = true;
    }

    public void SetSpreadCounts(ImageROI countRegion, float inoculatedVolume, float plateDiam, float pxlmmScaled, out float validFraction)
    {
      validFraction = 0;
      // With no filter list, validFraction stays 0 and no counts are set.
      if (colorFilterList == null) return;
      // Plate area in pixels is π/4·(diameter in pixels)², so 90 mm at 10 px/mm gives about
      // 636,173; validFraction is the count region's share of that area.
      float plateArea = plateDiam * pxlmmScaled * plateDiam * pxlmmScaled * (float)Math.PI / 4;
      validFraction = countRegion.PixelCount / plateArea;

      foreach (ColorFilter cf in colorFilterList)
        cf.shapeFilter.SetSpreadCount(countRegion, inoculatedVolume, plateDiam, countRegion, validFraction);
    }

    public void SetSpiralCounts(ImageROI countRegion, float[] gridDiam, float[] partialVolumes, float ppmmScaled, Size colorSize, out float validFraction)
    {
      int pixelsPerAngle = 160;
      // The valid fraction covers only the ring built from gridDiam[0] and gridDiam[6], so
      // gridDiam needs at least seven entries. The division is done in float, so an empty ring
      // yields NaN or infinity rather than an exception.
      ImageROI arcArea = ImageROI.Ring(colorSize, 0, 0, gridDiam[0] * ppmmScaled, gridDiam[6] * ppmmScaled);
      ImageROI overlap = ImageROI.AndRegion(countRegion, arcArea);
      validFraction = (1.0F * overlap.PixelCount / arcArea.PixelCount);
      foreach (ColorFilter cf in colorFilterList)
        cf.shapeFilter.SetSpiralCount(partialVolumes, pixelsPerAngle, countRegion, gridDiam, ppmmScaled, colorSize);
    }

    #endregion

    #region support classes

    #region Circle classification

    /// <summary>
    /// Holds the two parts pChord and nChord of a chord along direction dir. chord is their sum and
    /// off is half their difference, so 10 and 6 give chord 16 and off 2.
    /// </summary>
    internal class LinePair
    {
      internal float pChord;
      internal float nChord;
      internal float chord { get => pChord + nChord; }
      internal float off { get => (pChord - nChord) / 2; }
      internal int dir;
      internal LinePair(int dir, float rp, float rn)
      {
        this.dir = dir;
        pChord = rp;
        nChord = rn;
      }
    }

    internal class CalCircle
    {
      internal float rad;
      internal float radTol;
      internal float maxRad;
      internal float minRad;
      /// <summary>
      /// Holds one bit per direction 0–7, and mask records which directions already hold a radius.
      /// The m constants below combine opposite pairs: 0 with 4, 1 with 5, 2 with 6 and 3 with 7.
      /// </summary>
      internal static int[] flags = new int[] { 1, 2, 4, 8, 16, 32, 64, 128 };
      internal int mask;
      internal int crossCount;
      internal float[] lines = new float[8];
      internal float[] rads = new float[8];
      internal float[] offs = new float[4];

      internal const int m04 = 0b0010001;
      internal const int m15 = 0b0100010;
      internal const int m26 = 0b1000100;
      internal const int m37 = 0b10001000;


      internal int mode;

      /// <summary>
      /// Stores the offsets measured for the two given directions. mode is dir0 + dir1, less one
      /// when either direction is 0, and maps each pair of distinct directions in 0–3 to a case 0–5
      /// that derives the two missing offsets.
      /// </summary>
      internal CalCircle(LinePair pair0, int dir0, LinePair pair1, int dir1)
      {
        offs[dir0] = (pair0.pChord - pair0.nChord) / 2;
        offs[dir1] = (pair1.pChord - pair1.nChord) / 2;
        mode = dir0 + dir1;
        if (dir0 == 0 || dir1 == 0) mode--;   // circle is always in the connected area

        switch (mode)
        {
          case 0:
            offs[2] = 2 * offs[1] - offs[0];
            offs[3] = offs[1] - offs[0];
            break;
          case 1:
            // With directions 0 and 2 (mode 1), offsets 2 and 4 give offs[1] = 3 and offs[3] = 1.
            offs[1] = (offs[0] + offs [2]) / 2;
            offs[3] = (offs[2] - offs[0]) / 2;
            break;
          case 2:
            offs[1] = offs[0] + offs[3];
            offs[2] = 2 * offs[3] + offs[0];
            break;
          case 3:
            offs[0] = 2 * offs[1] - offs[2];
            offs[3] = offs[2] - offs[1];
            break;
          case 4:
            offs[0] = offs[1] - offs[3];
            offs[2] = offs[1] + offs[3];
            break;
          case 5:
            offs[0] = offs[2] - 2 * offs[3];
            offs[1] = offs[2] - offs[3];
            break;
        }

        // minRad starts at float max and maxRad at 0, so the first AddRad sets both. The four
        // measured parts then fill the positive sides at dir and the negative sides at dir + 4.
        // rad is their mean, with tolerance rad·circRat.
        minRad = Single.MaxValue;
        maxRad = 0;

        AddLine(pair0.pChord, dir0);
        AddLine(pair0.nChord, dir0 + 4);
        AddLine(pair1.pChord, dir1);
        AddLine(pair1.nChord, dir1 + 4);

        rad = (rads[dir0] + rads[dir1] + rads[dir0 + 4] + rads[dir1 + 4]) / 4;
        radTol = rad * circRat;
      }

      void AddLine(float line, int dir)
      {
        lines[dir] = line;
        AddRad(GetRad(line, dir), dir);
      }
      void AddRad(float rad, int dir)
      {
        rads[dir] = rad;
        mask |= flags[dir];
        crossCount++;
        if (rad < minRad)
          minRad = rad;
        if (rad > maxRad)
          maxRad = rad;
      }
      /// <summary>
      /// A direction already in mask is accepted without change. A new one is kept only if its
      /// radius is within radTol of rad, and rad itself is not recomputed from it.
      /// </summary>
      internal bool TryLine(float line, int dir)
      {
        if ((mask & flags[dir]) != 0)
          return true;
        float rad = GetRad(line, dir);
        if (Math.Abs(rad - this.rad) < radTol)
        {
          lines[dir] = line;
          AddRad(rad, dir);
          return true;
        }
        return false;
      }

      /// <summary>
      /// Subtracts the offset along the direction (negated for directions 4–7) from the measured
      /// length. The result is combined by Pythagoras with the offset two directions on, and odd
      /// directions are scaled by sqrt2. For dir 0, length 5, offs[0] 2 and offs[2] 4, this gives
      /// sqrt(9 + 16) = 5.
      /// </summary>
      internal float GetRad(float mod, int dir)
      {
        float dX = dir < 4 ? offs[dir] : -offs[dir - 4];
        float dev1 = mod - dX;
        float dY = offs[(dir + 2) & 3];
        float rad = (float)Math.Sqrt(dev1 * dev1 + dY * dY);
        if ((dir & 1) != 0) rad *= sqrt2;
        return rad;
      }
    }

    #endregion

    [DebuggerDisplay("Cluster {id}")]
    public class Cluster
    {
      /// <summary>
      /// Shared by all instances: each new cluster appends itself here, so its id equals the number
      /// of clusters already in the list.
      /// </summary>
      public static List<Cluster> list = new List<Cluster>();
      public int mergeIdx = -1;

      public Histogram histogram;
      public int id;
      public int idx;

      public int pxlCount;
      public int regCount;
      public long lSum;
      public long xSum;
      public long ySum;

      public Cluster cluster0;   // empty if cluster is unbounded
      public Cluster cluster1;   // empty if cluster is unbounded

      public override string ToString()
      {
        return "Cluster " + id.ToString();
      }

      public Layer layer;

      /// <summary>
      /// A cluster without a layer counts as not accepted.
      /// </summary>
      public bool isAccepted { get => layer == null ? false : layer.isAccepted; }


      /// <summary>
      /// These are integer averages of the accumulated sums; reading one while pxlCount is 0 throws
      /// DivideByZeroException.
      /// </summary>
      public int xAvg { get => (int)(xSum / pxlCount); }
      public int yAvg { get => (int)(ySum / pxlCount); }
      public int lAvg { get => (int)(lSum / pxlCount); }

      /// <summary>
      /// Packs the average luma from bit 20 up and the offset x and y into the two 10-bit fields
      /// below it. The fields are ORed, so values wider than 10 bits spill into neighbouring
      /// fields.
      /// </summary>
      public int lxyAvg { get => lAvg << 20 | (xAvg + fRidgeS) << 10 | (yAvg + fRidgeS); }
      public int lxyKey { get => lxyAvg & 0x3F0FC3F0; }

      public int rgb8Avg { get => LxyToRgb8(lxyAvg); }

      /// <summary>
      /// Gives the share of the histogram's pixels that this cluster holds.
      /// </summary>
      public float fraction { get => (float)pxlCount / histogram.pxlCount; }

      /// <summary>
      /// The empty setters show these values in a property grid under "Cluster" while ignoring
      /// edits.
      /// </summary>
      [Category("Cluster")]
      public int RegCount { get => regCount; set { } }
      [Category("Cluster")]
      public int PxlCount { get => pxlCount; set { } }
      [Category("Cluster")]
      public int LXYAvg { get => lxyAvg; set { } }

      public Cluster(Histogram histogram, int idx)
      {
        id = list.Count;
        list.Add(this);
        this.idx = idx;
        this.histogram = histogram;
      }

      /// <summary>
      /// Only the sums are accumulated here; the averages are derived from them on every read.
      /// </summary>
      public void AddBin(HistBin lumaBin)
      {
        regCount += lumaBin.regCount;
        pxlCount += lumaBin.pxlCount;
        lSum += lumaBin.lSum;
        xSum += lumaBin.xSum;
        ySum += lumaBin.ySum;
      }
    }



    #endregion
  }
}
