/*
 * Copies pixels from the held bitmap into the view bitmap, but only inside the runs of the clip
 * region, and leaves the other view pixels untouched.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using ProcessTools;

namespace GraphicTools
{
public class BitmapViewer : ImageViewer
{
  public Bitmap bitmap;
  public ImageROI clipROI;

  public BitmapViewer(Bitmap bitmap)
  {
  this.bitmap = bitmap;
  }
  protected internal override unsafe void Ptr_MapPaint( Bitmap viewMap) 
  { if (bitmap == null)
  { return; }
  BitmapData bm1 = viewMap.LockBits(new Rectangle(Point.Empty, viewMap.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
  BitmapData bm2 = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
  UInt32* ip1 = (UInt32*)bm1.Scan0;
  UInt32* ip2 = (UInt32*)bm2.Scan0;
  int[] runList = clipROI.RunList;
  int lenght = runList.Length;
  // runList holds pairs of skip and length, each skip counted from the end of the previous run:
  // {3,2,1,4} copies pixels 3 to 4 and 6 to 9, and both bitmaps use the same indices.
  for (int j = 0, i = 0; j < lenght; j++) 
  { i += runList[j++];
    for (int k = i + runList[j]; i < k; i++)
	{ ip1[i] = ip2[i]; }
  }
  bitmap.UnlockBits(bm2);
  viewMap.UnlockBits(bm1);
  }
}
}
