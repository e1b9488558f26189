/*
 * Paints the analysis results of an ImageProcess over an image. In Default mode it either fills
 * the blobs of one selected layer, or outlines the blob contours of the color filters' layers in
 * their group colors and marks the counted circles. In the other modes it goes pixel by pixel
 * through the clip region and traces the borders between differently labelled basins, areas or
 * regions. Ptr_DrawGraphics sets the graphics, pen and brush fields and DrawGroup uses them, so
 * DrawGroup works only during that call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ProcessTools;
using static ProcessTools.ImageProcess;

namespace GraphicTools
{
public class ColonyLayerViewer : ImageViewer
{
  public ImageProcess ip;
  public ImageROI clipROI;
  /// <summary>
  /// Indexed in step with ip.colorFilterList, so it needs at least as many entries as that list.
  /// </summary>
  public List<Color> colonyGroupColors;
  public float colonyGroupPenWidth;
  /// <summary>
  /// A negative value draws all groups; otherwise it selects one group, unless selectedLayer is
  /// set.
  /// </summary>
  public int selectedGroupIdx;
  public Layer selectedLayer;
  public Color selectedLayerColor;
  public DrawMode drawMode;
  public Color helpColor;
  public float helpPenWidth;
  public bool fillHoles;

  public enum DrawMode { None, Default, Basin, Area, Region }

  Graphics graphics;
  Pen pen;
  Brush brush; 

  public ColonyLayerViewer(ImageProcess ip) 
  { this.ip = ip;
    colonyGroupPenWidth = 2.0f;
    drawMode = DrawMode.Default;
    colonyGroupColors = new List<Color>();
    selectedLayerColor = Color.FromArgb(128, 255, 255, 0);
    helpColor = Color.Yellow;
    helpPenWidth = 0.1f;
    colonyGroupPenWidth = 2.0f;
  }
  protected internal override unsafe void Ptr_DrawGraphics(Graphics paintGraphics) 
  { graphics = paintGraphics; 
    pen = new Pen(helpColor, colonyGroupPenWidth);
    pen.StartCap = pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
    brush = new SolidBrush(selectedLayerColor);
    if (drawMode == DrawMode.Default)
    { if (selectedGroupIdx < 0) 
      { for (int k = 0; k < ip.colorFilterList.Count; k++)
        { DrawGroup(ip.colorFilterList[k], colonyGroupColors[k]); }
	  }
      else if (selectedLayer != null)
      { foreach (Blob blob in selectedLayer.blobList)
        { graphics.FillPath(brush, blob.graphicsPath); }
      }
      else
      { DrawGroup(ip.colorFilterList[selectedGroupIdx], colonyGroupColors[selectedGroupIdx]); }
    }
    else
    { pen.Color = helpColor;
	  pen.Width = helpPenWidth;
      // PxlRunX holds pairs of start and end-exclusive pixel nodes; for example {10,13} visits
      // nodes 10, 11 and 12.
      int[] runList = clipROI.PxlRunX;
      for (int k = 0; k < runList.Length; k++) 
      { int i = runList[k++];
        for (int j = runList[k]; i < j; i++)
        { int n1 = 0, n2 = 0, n3 = 0;   
          switch (drawMode)
          { case DrawMode.Basin: 
              n1 = ip.pMark[i]; n2 = ip.pMarkN[i]; n3 = ip.pMarkW[i]; 
              break;
            case DrawMode.Area:
              // Area and Region map each basin mark to a coarser label, so only the borders
              // between different areas or regions are drawn.
              n1 = Basin.list[ip.pMark[i]].area.id; n2 = Basin.list[ip.pMarkN[i]].area.id; n3 = Basin.list[ip.pMarkW[i]].area.id;
              break;
            case DrawMode.Region:
              n1 = Basin.list[ip.pMark[i]].area.regIdx; n2 = Basin.list[ip.pMarkN[i]].area.regIdx; n3 = Basin.list[ip.pMarkW[i]].area.regIdx;
              break;
          }
          PointF point = ip.NodeToPointF(i);
          // A label that differs from the north neighbor draws a one-unit horizontal edge at the
          // node, and one that differs from the west neighbor draws a vertical edge; in None mode
          // all labels stay 0 and nothing is drawn.
          if (n1 != n2) 
          { graphics.DrawLine(pen, point.X, point.Y, point.X + 1, point.Y); }
          if (n1 != n3) 
          { graphics.DrawLine(pen, point.X, point.Y, point.X, point.Y + 1); }
		}
      }
    }
    pen.Dispose();
    brush.Dispose();
  }

  private void DrawGroup(ColorFilter colorFilter, Color color)
  { int mode = 0; 
    pen.Color = color;
    ColorFilter filter = colorFilter;
    int filterIdx = ip.colorFilterList.IndexOf(colorFilter);
    // For a SameColors filter, the layers drawn are those of the nearest earlier filter whose mode
    // is different; the circle marks below still come from the filter passed in.
    while (filter.mode == CountMode.SameColors)
	{ filter = ip.colorFilterList[--filterIdx]; }
    if (mode == 0)
    { foreach (Layer layer in filter.countJoint)
      { foreach (Blob blob in layer.blobList)
        { foreach (List<int> contour in blob.vtxContourList)
          { if (contour.Count >= 3)
            { PointF p0 = ip.NodeToPointF(contour[contour.Count - 1]);
              foreach (int lineStart in contour) 
              { PointF p1 = ip.NodeToPointF(lineStart);
                graphics.DrawLine(pen, p0, p1);
                p0 = p1;
              }
              // With fillHoles set, only the first drawable contour of each blob is outlined.
              if (fillHoles) { break; }
            }
          }
        }
      }
    }
    foreach (BlobCircle blobCircle in colorFilter.shapeFilter.itemList)
    { if (blobCircle.counted)
      { graphics.DrawLine(pen, blobCircle.mergeCenter.X - 2, blobCircle.mergeCenter.Y - 2, blobCircle.mergeCenter.X + 2, blobCircle.mergeCenter.Y + 2);  
        graphics.DrawLine(pen, blobCircle.mergeCenter.X - 2, blobCircle.mergeCenter.Y + 2, blobCircle.mergeCenter.X + 2, blobCircle.mergeCenter.Y - 2);
        if (mode == 1)
        { graphics.DrawEllipse(pen, blobCircle.mergeCenter.X - blobCircle.mergeRad, blobCircle.mergeCenter.Y - blobCircle.mergeRad, 2 * blobCircle.mergeRad, 2 * blobCircle.mergeRad);  
        }
        if (mode == 2)
        { foreach (List<int> contour in blobCircle.blob.vtxContourList)
          { if (contour.Count >= 3)
            { PointF p0 = ip.NodeToPointF(contour[contour.Count - 1]);
              foreach (int lineStart in contour) 
              { PointF p1 = ip.NodeToPointF(lineStart);
                graphics.DrawLine(pen, p0, p1);
                p0 =  p1;
              }
              if (fillHoles) { break; }
            }
          }
        }
      }
    }
  }
}
}
