/*
 * Base class for overlay items on an image: unless overridden, the hooks do nothing and decline
 * every interaction, and OnEvent forwards results to the subscribed handler.
 */
using System.Drawing;
using System.Windows.Forms;
using ProcessTools;
using DialogTools;

namespace GraphicTools
{
public abstract class ImageItem
{
  public bool visible = true;
  internal Cursor cursor;
  public event GenericEventHandler Event;

  internal virtual void PaintView(Graphics graphics) { }
  internal virtual void DrawLines(Graphics graphics) { }
  internal virtual bool GetInteraction(PointF cPoint) { return false; }
  internal virtual bool MouseLeftDown(PointF cPoint) { return false; }
  internal virtual bool MouseRightDown(PointF cPoint) { return false; }
  internal virtual bool DragMove(PointF cPoint) { return false; }
  internal virtual bool DragEnd() { return false; }
  internal virtual void DragDraw(Graphics graphics) { }
  internal virtual object OnEvent(object eventId, object data) 
  { if (Event != null)
    { return Event(this, eventId, data); }
    // With no handler subscribed the result is true, so a subclass that casts it to bool gets
    // true.
    return true;
  }
}
}
