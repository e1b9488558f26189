/*
 * Base class for every viewer in an ImageView. The paint hooks do nothing, and each mouse hook
 * returns false, which ImageView reads from MouseMove, MouseDown and DragMove as not claimed.
 */
using System.Drawing;
using System.Windows.Forms;
using DialogTools;
using ProcessTools;

namespace GraphicTools
{
  #region ImageViewer
  public abstract class ImageViewer
  {
    public event GenericEventHandler Event;

    public int enhance = 0;
    public Cursor cursor;

    protected internal virtual void Ptr_MapPaint(Bitmap viewBitmap)
    { }

    protected internal virtual void Ptr_DrawGraphics(Graphics viewGraphics)
    { }

    /// <summary>
    /// Forwards to subscribers and returns their result, or returns 1 when there are none.
    /// </summary>
    internal virtual object OnEvent(object eventId, object data)
    {
      if (Event != null)
        return Event(this, eventId, data);

      return 1;
    }

    public virtual bool MouseMove (ViewControl viewControl, PointF cPoint, Point mousePoint, Size clientSize, float pxlScale)
    {
      return false;
    }

    public virtual bool MouseLeave()
    {
      return false;
    }

    public virtual bool MouseDown (PointF cPoint)
    {
      return false;
    }

    public virtual bool DragMove (PointF cPoint)
    {
      return false;
    }

    public virtual bool MouseUp()
    {
      return false;
    }

    public virtual void DragDraw (Graphics paintGraphics) 
    { }

    public virtual bool DoubleClick(PointF cPoint)
    {
      return false;
    }

    public virtual bool OnContextMenu(ContextMenuStrip menu)
    {
      return false;
    }

    public virtual ImageViewer Clone()
    { return null; }
  }
  #endregion
}
