/*
 * Base class for mouse-driven tools: each input and paint hook does nothing until a subclass
 * overrides it, and OnEvent forwards a tool's result to the subscribed handler.
 */
using System.Drawing;
using System.Windows.Forms;
using DialogTools;

namespace GraphicTools
{
public abstract class DrawingTool
{
  public Cursor cursor { get; set; }
  public Image buttonImage;
  public string text;
  public string tip;
  public event GenericEventHandler Event;

  internal virtual void OnPaint(Graphics graphics) {}
  internal virtual void OnMouseMove(PointF fpoint) {}
  internal virtual void OnMouseDrag(PointF fpoint) {}
  internal virtual void OnMouseLeftDown(PointF fpoint) {}
  internal virtual void OnMouseRightDown(PointF fpoint) {}
  internal virtual void OnMouseUp(PointF fpoint) {}
  internal virtual void OnKeyDown(Keys keyData) {}
  internal virtual object OnEvent(object eventId, object data) 
  { if (Event != null)
    { return Event(this, eventId, data); }
    // With no handler subscribed, the event yields false.
    return false;
  }
}
}
