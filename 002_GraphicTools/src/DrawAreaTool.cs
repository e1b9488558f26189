/*
 * Lets the user draw a freehand area. A left press starts a point list and dragging adds points to
 * it. On release, if at least three points were collected, the tool raises DrawArea with them as
 * an array; otherwise it discards them.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DialogTools;

namespace GraphicTools
{
public class DrawAreaTool : DrawingTool
{
  List<PointF> pointList;

  public enum EventId { DrawArea }

  public DrawAreaTool(Bitmap buttonImage, Cursor cursor, GenericEventHandler eventHandler) : base()
  { this.Event += eventHandler;
    this.buttonImage = buttonImage;
    this.cursor = cursor;
  }
  internal override void OnMouseLeftDown(PointF cPoint) 
  { pointList = new List<PointF>();
    pointList.Add(cPoint);
  }
  internal override void OnMouseDrag(PointF cPoint) 
  { if (pointList != null)
    { pointList.Add(cPoint); }
  }
  internal override void OnMouseUp(PointF fPoint) 
  { if (pointList == null) { return; }
    if (pointList.Count >= 3) 
    { PointF[] data = pointList.ToArray(); 
      // The list is cleared before the event is raised, so later painting shows no preview.
      pointList = null;
      OnEvent(EventId.DrawArea, data);
    }
    else { pointList = null; }
  }
  /// <summary>
  /// While the user draws, the collected points are previewed as an open hatched polyline, 3 units
  /// wide.
  /// </summary>
  internal override void OnPaint(Graphics graphics)
  { if (pointList == null) { return; }
    Pen pen = new Pen(new HatchBrush(HatchStyle.DarkDownwardDiagonal, Color.White, Color.Black), 3);
    for (int i = 0; i < pointList.Count - 1; i++)
    { graphics.DrawLine(pen, pointList[i].X, pointList[i].Y, 
                        pointList[i+1].X, pointList[i+1].Y);
    }
  }
}
}
