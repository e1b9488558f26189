/*
 * Holds one view of an image process: the viewers that paint it, the items drawn over it, the
 * drawing tools and a cached bitmap of the viewers' map painting. OnPaintViewPanel and
 * GetViewImage set paintGraphics and paintClipRectangle and then run Ptr_PaintView, through
 * ip.PointerEnabledRun when an ip is present. Mouse input is routed by priority: an item hit by
 * GetInteraction first, then the first viewer that claims the move, then the selected tool. The
 * selection made in MouseMove decides who receives the following down, drag and up calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ProcessTools;
using DialogTools;
using ViewPanel = GraphicTools.ViewControl.ViewPanel;

namespace GraphicTools
{
  public class ImageView : IDisposable
  {
    public enum ViewType
    {
      Map,
      Cube,
    };


    public ImageProcess ip;
    public string name;
    public ViewType viewType;
    public Size viewSize;
    public float imageHeight;
    public Region cropRegion;
    internal Bitmap viewBitmap;
    internal List<ImageItem> imageItemList;
    public List<ImageViewer> imageViewerList;
    internal List<DrawingTool> drawingToolList;
    internal ImageItem selectedObject;
    internal ImageViewer selectedViewer;
    /// <summary>
    /// -1 means no tool; SelectTool maps any out-of-range index to it.
    /// </summary>
    internal int selectedToolIdx = -1;
    internal Point mousePoint;
    internal Size clientSize;
    /// <summary>
    /// Set when a mouse-down is accepted. MouseDrag and MouseUp do nothing without it, and
    /// Ptr_PaintView draws drag overlays only while it is set.
    /// </summary>
    internal bool dragging;
    internal RectangleF paintClipRectangle;
    internal Graphics paintGraphics;
    ViewPanel curViewPanel;

    protected static Exception testEx = new ApplicationException("DialogPanel Test Exception");

    public int toolsCount {get {return drawingToolList.Count;}}
    public int viewersCount {get {return imageViewerList.Count;}}
    public int itemsCount {get {return imageItemList.Count;}}

    public ImageView(string name, ViewType viewType, Size mapSize, float imageHeight, ImageProcess imageProcess)
    {
      this.name = name;
      this.viewType = viewType;
      this.viewSize = mapSize;
      this.imageHeight = imageHeight;
      this.ip = imageProcess;
      imageItemList = new List<ImageItem>();
      imageViewerList = new List<ImageViewer>();
      drawingToolList = new List<DrawingTool>();
    }

    /// <summary>
    /// Drops the cached map bitmap so the next Ptr_PaintView repaints every viewer's map layer.
    /// </summary>
    public void Invalidate()
    {
      if (viewBitmap != null)
      {
        viewBitmap.Dispose();
        viewBitmap = null;
      }
    }

    public void AddTool(DrawingTool tool)
    {
      drawingToolList.Add(tool);
    }

    public void RemoveTool(DrawingTool tool)
    {
      // Cleared because removing a tool can shift the indices of the remaining ones.
      selectedToolIdx = -1;
      drawingToolList.Remove(tool);
    }

    public void ClearTools()
    {
      selectedToolIdx = -1;
      drawingToolList.Clear();
    }

    public void AddItem(ImageItem imageItem)
    {
      // Duplicates are ignored, so each item is drawn and hit-tested once.
      if (imageItemList.Contains(imageItem))
        return;

      imageItemList.Add(imageItem);
    }

    public void AddViewer(ImageViewer viewer)
    {
      if (imageViewerList.Contains(viewer))
        return;

      imageViewerList.Add(viewer);
    }

    public void RemoveViewer(ImageViewer viewer)
    {
      imageViewerList.Remove(viewer);
    }

    /// <summary>
    /// Renders the whole view into a new ARGB bitmap by pointing paintGraphics and the clip
    /// rectangle at it. A view holding just one BitmapViewer returns that viewer's bitmap instead.
    /// Painting exceptions are swallowed, so the result holds whatever was drawn before the
    /// failure.
    /// </summary>
    public Bitmap GetViewImage(bool drawing)
    {
      Bitmap bitmap = new Bitmap(viewSize.Width, viewSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
      paintClipRectangle = new Rectangle(0, 0, viewSize.Width, viewSize.Height);
      paintGraphics = Graphics.FromImage(bitmap);

      try
      {
        if (imageViewerList.Count == 1 && imageViewerList[0] is BitmapViewer)
          return (imageViewerList[0] as BitmapViewer).bitmap;

        ip.PointerEnabledRun(Ptr_PaintView, null);
      }
      catch { }

      return bitmap;
    }

    public void Dispose()
    {
      if (viewBitmap != null)
        viewBitmap.Dispose();
    }

    /// <summary>
    /// Copies the settings and the ip reference and clones each viewer; items and tools are not
    /// copied.
    /// </summary>
    public static ImageView Clone(ImageView view)
    {
      ImageView v = new ImageView(view.name, view.viewType, view.viewSize, view.imageHeight, view.ip);
      foreach (ImageViewer viewer in view.imageViewerList)
        v.imageViewerList.Add(viewer.Clone());
      return v;
    }

    /// <summary>
    /// Pixels per unit of image height: a viewSize.Height of 600 over an imageHeight of 150 gives
    /// 4. A zero height falls back to 1 rather than dividing by zero.
    /// </summary>
    internal float ppmm
    { 
      get 
      {
        if (imageHeight != 0)
          return viewSize.Height / imageHeight;
        else
          return 1.0f;
      }
    }

    internal void MouseRightDown(PointF cPoint)
    {
      if (selectedObject != null)
        selectedObject.MouseRightDown(cPoint);
    }

    /// <summary>
    /// Offers the press to the hovered item, then to the hovered viewer, stopping at the first that
    /// accepts it. The selected tool is reached only when neither accepts, and it always starts a
    /// drag.
    /// </summary>
    internal void MouseLeftDown(PointF cPoint)
    {
      if (selectedObject != null)
      {
        if (selectedObject .MouseLeftDown(cPoint))
        {
          dragging = true;
          return;
        }
      }

      if (selectedViewer != null)
      {
        if (selectedViewer.MouseDown(cPoint))
        {
          dragging = true;
          return;
        }
      }

      if (selectedToolIdx >= 0)
      {
        drawingToolList[selectedToolIdx].OnMouseLeftDown(cPoint);
        dragging = true;
      }

    }

    /// <summary>
    /// Uses the same priority as mouse routing; returns null when nothing is hovered and no tool is
    /// selected.
    /// </summary>
    internal Cursor Cursor
    { 
      get 
      {
        if (selectedObject != null)
          return selectedObject.cursor;
        else if (selectedViewer != null)
          return selectedViewer.cursor;
        else if (selectedToolIdx >=0)
          return drawingToolList[selectedToolIdx].cursor;
        return null;
      }
    }

    internal void MouseLeave(PointF cPoint)
    {
      foreach (ImageViewer viewer in imageViewerList)
        viewer.MouseLeave();
    }

    /// <summary>
    /// Re-resolves the hover target on each move. The first item whose GetInteraction is true wins;
    /// otherwise the first viewer whose MouseMove returns true wins and the method returns early,
    /// so the tool gets no OnMouseMove. The tool sees the move when no viewer claims it, even if an
    /// item did.
    /// </summary>
    internal void MouseMove(ViewControl viewControl, Point mousePoint, PointF cPoint, float pxlScale)
    {
      if (ip == null) return;

      this.mousePoint = mousePoint;
      selectedObject = null;
      selectedViewer = null;

      foreach (ImageItem item in imageItemList)
      {
        if (item.GetInteraction(cPoint))

        {
          selectedObject = item;
          break;
        }
      }

      if (selectedObject == null)
      {
        foreach (ImageViewer viewer in imageViewerList)
        {
          if (viewer.MouseMove(viewControl, cPoint, mousePoint, clientSize, pxlScale))
          {
            selectedViewer = viewer;
            return;
          }
        }
      }

      if (selectedToolIdx >= 0)
      {
        drawingToolList[selectedToolIdx].OnMouseMove(cPoint);
        return;
      }

    }

    internal void MouseDrag(PointF cPoint)
    {
      // A false result from the item's or viewer's DragMove ends the drag for later moves.
      if (!dragging) return;

      if (selectedObject != null)
      {
        if(!selectedObject.DragMove(cPoint))
          dragging = false;
      }
      else if (selectedViewer != null)
      {
        if (!selectedViewer.DragMove(cPoint))
          dragging = false;
      }

      if (selectedViewer != null)
        selectedViewer.DragMove(cPoint);

      if (selectedToolIdx >= 0)
        drawingToolList[selectedToolIdx].OnMouseDrag(cPoint);
    }

    internal void MouseUp(PointF cPoint)
    {
      if (!dragging) return;
      // Reset before notifying; an item whose DragEnd returns true is deselected.
      dragging = false;

      if (selectedObject != null)
      {
        if (selectedObject.DragEnd())
          selectedObject = null;
      }
      else if (selectedViewer != null)
      {
        selectedViewer.MouseUp();
      }

      if (selectedToolIdx >= 0)
        drawingToolList[selectedToolIdx].OnMouseUp(cPoint);
    }

    /// <summary>
    /// Without an ip the view paints directly and catches any exception. With one, painting is
    /// skipped while ip.pointerProcessing is set and otherwise runs inside PointerEnabledRun.
    /// </summary>
    internal void OnPaintViewPanel(ViewPanel panel, PaintEventArgs e)
    {
      curViewPanel = panel;

      RectangleF clipRectangle = panel.clipRectangle;
      clientSize = panel.ClientSize;

      if (ip == null)
      {
        paintClipRectangle = clipRectangle;
        paintGraphics = e.Graphics;
        try
        {
          Ptr_PaintView(null);
        }
        catch { }
        return;
      }

      if (ip.pointerProcessing) return;

      paintClipRectangle = clipRectangle;
      paintGraphics = e.Graphics;
      try
      {
        ip.PointerEnabledRun(Ptr_PaintView, null);
      }
      catch { }
    }

    /// <summary>
    /// Builds viewBitmap on demand by having each viewer paint its map layer, with enhance reset to
    /// 0 first, and copies the clipped region onto the target for Map views. It then moves the
    /// origin to the view center so viewers, items and drag overlays draw in centered coordinates,
    /// and undoes that shift at the end.
    /// </summary>
    internal void Ptr_PaintView(object data)
    {
      if (viewBitmap == null)
      {
        viewBitmap = new Bitmap(viewSize.Width, viewSize.Height, 
          System.Drawing.Imaging.PixelFormat.Format32bppRgb);
        Graphics.FromImage(viewBitmap).TranslateTransform(viewBitmap.Width/2, viewBitmap.Height/2);

        foreach (ImageViewer viewer in imageViewerList)
        {
          viewer.enhance = 0;
          viewer.Ptr_MapPaint(viewBitmap);
        }
      }

      if (viewType == ViewType.Map && viewBitmap != null)
      {
        if (cropRegion != null)
          paintGraphics.Clip = cropRegion;

        // Using the same rectangle as source and destination copies only the invalidated area at
        // 1:1.
        paintGraphics.DrawImage(viewBitmap, paintClipRectangle, paintClipRectangle, GraphicsUnit.Pixel);
      }              

      // The half-pixel offset puts the origin on a pixel center; the opposite translation at the
      // end reverses it.
      paintGraphics.TranslateTransform(viewSize.Width / 2 - 0.5F, viewSize.Height / 2 - 0.5F);
      if (ip != null)
      {
        for (int i = 0; i < imageViewerList.Count; i++)
          imageViewerList[i].Ptr_DrawGraphics(paintGraphics);

        // Items are drawn after the viewers, so their lines appear on top.
        for (int i=0; i<imageItemList.Count; i++)
          imageItemList[i].DrawLines(paintGraphics);
        
        if (dragging)
        {
          if (selectedObject != null)
            selectedObject.DragDraw(paintGraphics);
          else if (selectedViewer != null)
            selectedViewer.DragDraw(paintGraphics);

          if (selectedToolIdx >= 0)
            drawingToolList[selectedToolIdx].OnPaint(paintGraphics);
        }
      }
      paintGraphics.TranslateTransform(-viewSize.Width / 2 + 0.5F, -viewSize.Height / 2 + 0.5F);
    }

    /// <summary>
    /// Any index outside the tool list, such as 5 with three tools, becomes -1 and deselects the
    /// tool.
    /// </summary>
    internal void SelectTool(int toolIdx)
    {
      if (toolIdx < 0 || toolIdx >= drawingToolList.Count)
        toolIdx = -1;

      if (toolIdx != selectedToolIdx)
      {
        selectedToolIdx = toolIdx;
      }
    }
  }
}
