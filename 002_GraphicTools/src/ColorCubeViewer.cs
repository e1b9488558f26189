/*
 * Renders an ImageProcess's foreground and background color histograms as dots inside a rotatable
 * RGB cube and lets the mouse turn the cube. Ptr_DrawGraphics is called by the owning view with
 * the origin at the view's center. It picks the current orientation, fills the background, draws
 * the cube edges and then the selected histograms. It then redraws the edges at the corner with
 * the smallest depth so they sit over the dots. Mouse handling runs MouseMove to choose an
 * interaction by pointer position, MouseDown to start a drag, DragMove to build a temporary
 * rotation and MouseUp to fold it into the stored orientation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ProcessTools;
using DialogTools;

namespace GraphicTools
{
  #region GraphicsViewer

  public class ColorCubeViewer : ImageViewer
  {

    internal enum Interaction
    {
      None,
      Select,
      RotateX,
      RotateY,
      RotateZ,
      DragRotation,
    };

    public ImageProcess ip;
    public Color backColor;

    /// <summary>
    /// Toggles read on every paint; each one enables a single drawing pass in Ptr_DrawGraphics.
    /// </summary>
    public bool drawCube;
    public bool foreReg;
    public bool foreClus;
    public int foreDistSqr;
    public bool backReg;
    public bool backClus;
    public int backDistSqr;

    /// <summary>
    /// Subtracted from each color position so the 0..255 cube is centered on the drawing origin,
    /// matching the plus and minus 128 corner coordinates in DrawCube.
    /// </summary>
    private Point3F cubeOrg = new Point3F(128, 128, 128);
    private Interaction currentInteraction;
    private bool dragging;
    /// <summary>
    /// Drag start point, with Z set to 0; MouseDown resets it together with dragRotation.
    /// </summary>
    private Point3F P0;
    private Base3F dragRotation;

    /// <summary>
    /// Committed orientation; MouseUp multiplies dragRotation onto it.
    /// </summary>
    private Base3F drawOrientation;

    /// <summary>
    /// Orientation used for this paint: drawOrientation, or dragRotation * drawOrientation during a
    /// drag, so the preview never alters the committed value.
    /// </summary>
    private Base3F curOrientation;
    private Pen pen;
    private SolidBrush brush;
    private Graphics graphics;
    /// <summary>
    /// Reused by both histogram passes for depth sorting with Point3F.ZComp; keys must be distinct
    /// because SortedList.Add throws on a duplicate.
    /// </summary>
    private SortedList<Point3F, object> zList;

    public ColorCubeViewer(ImageProcess ip)
    {
      this.ip = ip;
      zList = new SortedList<Point3F, object>(new Point3F.ZComp());

      // Starting view built by four successive rotations from a fresh Base3F; each Rotated call
      // returns a new base that is assigned back.
      drawOrientation = new Base3F();
      drawOrientation = drawOrientation.RotatedX(-Angle.PI2);
      drawOrientation = drawOrientation.RotatedZ(-Angle.PI4);
      drawOrientation = drawOrientation.RotatedY(-Angle.PI4);
      drawOrientation = drawOrientation.RotatedZ((Angle)0.615);

      backColor = Color.Black;
    }

    protected internal override void Ptr_DrawGraphics(Graphics paintGraphics)
    {
      graphics = paintGraphics;
      // A new pen is made for each paint and disposed at the end; the brush is recolored before
      // every fill.
      pen = new Pen(Color.Blue, 1);
      brush = new SolidBrush(Color.White);

      if (dragging)
        curOrientation = dragRotation * drawOrientation;
      else
        curOrientation = drawOrientation;

      brush.Color = backColor;
      // The fill covers -256..256 on both axes, which relies on ImageView having moved the origin
      // to the view center first.
      graphics.FillRectangle(brush, -256, -256, 512, 512);

      if (drawCube)
        DrawCube();

      if (foreReg)
        DrawRegHistogram(ip.foreHistogram);

      if (foreClus)
        DrawClusterHistogram(ip.foreHistogram);

      if (backReg)
        DrawRegHistogram(ip.backHistogram);

      if (backClus)
        DrawClusterHistogram(ip.backHistogram);

      // Drawn last so the front edges are not hidden behind histogram dots.
      if (drawCube)
        RedrawCubeFront();

      pen.Dispose();
    }

    /// <summary>
    /// Draws one dot per histogram bin at its average color, in depth order. Bins are keyed by
    /// rotated position in zList and drawn from the last key to the first, so keys earlier in ZComp
    /// order are painted on top. Dot diameter is the cube root of the pixel count: 1000 pixels give
    /// 10 units, 27 give 3.
    /// </summary>
    void DrawRegHistogram(ImageProcess.Histogram histogram)
    {
      zList.Clear();
      foreach (KeyValuePair<int, ImageProcess.HistBin> pair in histogram.binList)
      {
        int rgb8 = pair.Value.rgb8Avg;
        Point3F p = curOrientation*(Point3F.FromRgb8(rgb8) - cubeOrg);
        // Nudges Z by 0.001 until ContainsKey no longer finds the key, so bins at the same rotated
        // position are all kept instead of Add throwing.
        while(zList.ContainsKey(p))
          p.Z += 0.001F;
        zList.Add(p, pair);
      }

      for (int i=zList.Count-1; i>=0; i--)
      {
        KeyValuePair<int, ImageProcess.HistBin> pair = (KeyValuePair<int, ImageProcess.HistBin>)zList.Values[i];
        ImageProcess.HistBin bin = pair.Value;
        brush.Color = ImageProcess.Rgb8ToWinColor(bin.rgb8Avg);
        float size = (float)Math.Pow((double)bin.pxlCount, 1.0F / 3.0F);
        int rgb8 = (int)bin.rgb8Avg;
        // The position is recomputed from the color, so the Z nudge affects only the ordering, not
        // where the dot lands.
        Point3F p = curOrientation * (Point3F.FromRgb8(rgb8) - cubeOrg);
        graphics.FillEllipse(brush, p.X - size / 2, p.Y - size / 2, size, size);
      }
    }

    /// <summary>
    /// Same depth-sorted drawing as DrawRegHistogram, but over the histogram's clusters, with the
    /// Cluster object stored as the list value.
    /// </summary>
    void DrawClusterHistogram(ImageProcess.Histogram histogram)
    {
      zList.Clear();

      Point3F p;
      foreach (ImageProcess.Cluster cluster in histogram.clusterList)
      {
        p = curOrientation * (Point3F.FromRgb8(cluster.rgb8Avg) - cubeOrg);
        while (zList.ContainsKey(p))
          p.Z += 0.001F; 
        zList.Add(p, cluster);
      }

      for (int i = zList.Count - 1; i >= 0; i--)
      {
        ImageProcess.Cluster cluster = zList.Values[i] as ImageProcess.Cluster;
        brush.Color = ImageProcess.Rgb8ToWinColor(cluster.rgb8Avg);
        float size = (float)Math.Pow((double)cluster.pxlCount, 1.0F / 3.0F);
        p = curOrientation * (Point3F.FromRgb8(cluster.rgb8Avg) - cubeOrg);
        graphics.FillEllipse(brush, p.X - size / 2, p.Y - size / 2, size, size);
      }
    }

    /// <summary>
    /// Computes the eight corners of the centered cube under curOrientation and draws its twelve
    /// edges from their X/Y projections. The three edges leaving the all-minus corner are blue,
    /// green and red, one per axis.
    /// </summary>
    void DrawCube()
    {
      Point3F RBB = curOrientation * new Point3F(-128, -128, -128);
      Point3F LBB = curOrientation * new Point3F(127, -128, -128);
      Point3F RBF = curOrientation * new Point3F(-128, -128, 127);
      Point3F RTB = curOrientation * new Point3F(-128, 127, -128);
      Point3F LTB = curOrientation * new Point3F(127, 127, -128);
      Point3F LBF = curOrientation * new Point3F(127, -128, 127);
      Point3F RTF = curOrientation * new Point3F(-128, 127, 127);
      Point3F LTF = curOrientation * new Point3F(127, 127, 127);
      
      pen.Width = 1;
      pen.Color = Color.Blue;
      graphics.DrawLine(pen, RBB.XY, LBB.XY);
      pen.Color = Color.Green;
      graphics.DrawLine(pen, RBB.XY, RTB.XY);
      pen.Color = Color.Red;
      graphics.DrawLine(pen, RBB.XY, RBF.XY); 
      
      pen.Color = Color.Cyan;
      graphics.DrawLine(pen, LBB.XY, LTB.XY);
      graphics.DrawLine(pen, RTB.XY, LTB.XY);

      pen.Color = Color.Yellow;
      graphics.DrawLine(pen, RTB.XY, RTF.XY);
      graphics.DrawLine(pen, RBF.XY, RTF.XY);

      pen.Color = Color.Magenta;
      graphics.DrawLine(pen, RBF.XY, LBF.XY);
      graphics.DrawLine(pen, LBB.XY, LBF.XY); 
      
      pen.Color = Color.White;
      graphics.DrawLine(pen, LTB.XY, LTF.XY);
      graphics.DrawLine(pen, RTF.XY, LTF.XY);
      graphics.DrawLine(pen, LBF.XY, LTF.XY);
    }

    /// <summary>
    /// Finds the corner whose rotated Z is smallest and redraws only the three edges meeting there,
    /// in the colors DrawCube uses. Exactly one branch runs because nearest always equals one of
    /// the eight values; on a tie the first match in RBB..LTF order wins.
    /// </summary>
    void RedrawCubeFront()
    {
      Point3F RBB = curOrientation * new Point3F(-128, -128, -128);
      Point3F LBB = curOrientation * new Point3F(127, -128, -128);
      Point3F RBF = curOrientation * new Point3F(-128, -128, 127);
      Point3F RTB = curOrientation * new Point3F(-128, 127, -128);
      Point3F LTB = curOrientation * new Point3F(127, 127, -128);
      Point3F LBF = curOrientation * new Point3F(127, -128, 127);
      Point3F RTF = curOrientation * new Point3F(-128, 127, 127);
      Point3F LTF = curOrientation * new Point3F(127, 127, 127);

      pen.Width = 1;

      float nearest = RBB.Z;
      if (LBB.Z < nearest)
        nearest = LBB.Z;
      if (RBF.Z < nearest)
        nearest = RBF.Z;
      if (RTB.Z < nearest)
        nearest = RTB.Z;
      if (LTB.Z < nearest)
        nearest = LTB.Z;
      if (LBF.Z < nearest)
        nearest = LBF.Z;
      if (RTF.Z < nearest)
        nearest = RTF.Z;
      if (LTF.Z < nearest)
        nearest = LTF.Z;

      if (nearest == RBB.Z)
      {
        pen.Color = Color.Blue;
        graphics.DrawLine(pen, RBB.XY, LBB.XY);
        pen.Color = Color.Green;
        graphics.DrawLine(pen, RBB.XY, RTB.XY);
        pen.Color = Color.Red;
        graphics.DrawLine(pen, RBB.XY, RBF.XY);
      }
      else if (nearest == LBB.Z)
      {
        pen.Color = Color.Blue;
        graphics.DrawLine(pen, RBB.XY, LBB.XY);

        pen.Color = Color.Cyan;
        graphics.DrawLine(pen, LBB.XY, LTB.XY);

        pen.Color = Color.Magenta;
        graphics.DrawLine(pen, LBB.XY, LBF.XY);
      }
      else if (nearest == RBF.Z)
      {
        pen.Color = Color.Red;
        graphics.DrawLine(pen, RBB.XY, RBF.XY);

        pen.Color = Color.Magenta;
        graphics.DrawLine(pen, RBF.XY, LBF.XY);

        pen.Color = Color.Yellow;
        graphics.DrawLine(pen, RBF.XY, RTF.XY);
      }
      else if (nearest == RTB.Z)
      {
        pen.Color = Color.Green;
        graphics.DrawLine(pen, RBB.XY, RTB.XY);

        pen.Color = Color.Yellow;
        graphics.DrawLine(pen, RTB.XY, RTF.XY);

        pen.Color = Color.Cyan;
        graphics.DrawLine(pen, RTB.XY, LTB.XY);
      }
      else if (nearest == LTB.Z)
      {
        pen.Color = Color.Cyan;
        graphics.DrawLine(pen, LBB.XY, LTB.XY);
        graphics.DrawLine(pen, RTB.XY, LTB.XY);

        pen.Color = Color.White;
        graphics.DrawLine(pen, LTB.XY, LTF.XY);
      }
      else if (nearest == LBF.Z)
      {
        pen.Color = Color.Magenta;
        graphics.DrawLine(pen, RBF.XY, LBF.XY);
        graphics.DrawLine(pen, LBB.XY, LBF.XY);

        pen.Color = Color.White;
        graphics.DrawLine(pen, LBF.XY, LTF.XY);
      }
      else if (nearest == RTF.Z)
      {
        pen.Color = Color.Yellow;
        graphics.DrawLine(pen, RTB.XY, RTF.XY);
        graphics.DrawLine(pen, RBF.XY, RTF.XY);

        pen.Color = Color.White;
        graphics.DrawLine(pen, RTF.XY, LTF.XY);
      }
      else if (nearest == LTF.Z)
      {
        pen.Color = Color.White;
        graphics.DrawLine(pen, LBF.XY, LTF.XY);
        graphics.DrawLine(pen, RTF.XY, LTF.XY);
        graphics.DrawLine(pen, LTB.XY, LTF.XY);
      }
    }

    #region MouseActions 
    /// <summary>
    /// Chooses the interaction from the pointer's fractional position in the client area. Within
    /// the outer 10% on both axes (a corner) gives RotateZ, on one axis only (an edge band) gives
    /// DragRotation, otherwise None. For a 400x300 client, (20, 15) is 0.05, 0.05, giving RotateZ;
    /// (20, 150) is 0.05, 0.5, giving DragRotation. Returning false lets ImageView offer the move
    /// to later viewers and the selected tool.
    /// </summary>
    public override bool MouseMove(ViewControl viewControl, PointF cPoint, Point mousePoint, Size clientSize, float pxlScale)
    {
      float mouseX = (float)mousePoint.X / (float)clientSize.Width;
      float mouseY = (float)mousePoint.Y / (float)clientSize.Height;

      if (mouseX < 0.1F || mouseX > 0.9F)
      {
        if (mouseY < 0.1F || mouseY > 0.9F)
        {
          currentInteraction = Interaction.RotateZ;
          cursor = Cursors.IBeam;
          return true;
        }
      }
      if (mouseX < 0.1F || mouseX > 0.9F || mouseY < 0.1F || mouseY > 0.9F)
      {
        currentInteraction = Interaction.DragRotation;
        cursor = Cursors.SizeAll;
        return true;
      }

      currentInteraction = Interaction.None;
      cursor = Cursors.Default;
      return false;
    }

    /// <summary>
    /// Starts a drag at the given point unless the interaction is Select. Resetting dragRotation
    /// here means a click without movement makes MouseUp multiply that fresh Base3F onto the
    /// orientation.
    /// </summary>
    public override bool MouseDown(PointF cPoint)
    {
      if (currentInteraction == Interaction.Select)
        return true;

      P0 = new Point3F(cPoint.X, cPoint.Y, 0);
      dragging = true;

      dragRotation = new Base3F();

      return true;
    }

    /// <summary>
    /// Rebuilds dragRotation from the total offset since P0 on each call instead of adding to it,
    /// so the preview follows the pointer position directly.
    /// </summary>
    public override bool DragMove(PointF cPoint)
    {
      float ui, uj;

      switch (currentInteraction)
      {
        case Interaction.DragRotation:
          // The horizontal offset over 128 is used as a sine and clamped to [-1, 1] so the square
          // root for the cosine stays real. An offset of 64 gives ui 0.5 and uj about 0.866, a 30
          // degree turn; 128 or more saturates at 90 degrees.
          ui = (cPoint.X - P0.X) / 128.0F;
          if (ui > 1f) ui = 1;
          if (ui < -1f) ui = -1f;
          uj = (float)Math.Sqrt(1 - ui * ui);

          // Rotation that mixes X and Z for the horizontal part of the drag.
          dragRotation = new Base3F(
                                      new Point3F(uj, 0f, ui),
                                      new Point3F(0f, 1f, 0),
                                      new Point3F(-ui, 0f, uj));

          ui = (cPoint.Y - P0.Y) / 128.0F;
          if (ui > 1f) ui = 1;
          if (ui < -1f) ui = -1f;
          uj = (float)Math.Sqrt(1 - ui * ui);

          // The vertical offset builds a rotation mixing Y and Z, multiplied after the horizontal
          // one.
          dragRotation = dragRotation * new Base3F(
                                                  new Point3F(1f, 0f, 0),
                                                  new Point3F(0f, uj, ui),
                                                  new Point3F(0f, -ui, uj));
          break;
        case Interaction.RotateX:
          ui = (cPoint.Y - P0.Y) / 128.0F;
          if (ui > 1f) ui = 1;
          if (ui < -1f) ui = -1f;
          uj = (float)Math.Sqrt(1 - ui * ui);

          dragRotation = new Base3F(
                                      new Point3F(1f, 0f, 0),
                                      new Point3F(0f, uj, ui),
                                      new Point3F(0f, -ui, uj));
          break;
        case Interaction.RotateY:
          ui = (cPoint.X - P0.X) / 128.0F;
          if (ui > 1f) ui = 1;
          if (ui < -1f) ui = -1f;
          uj = (float)Math.Sqrt(1 - ui * ui);

          dragRotation = new Base3F(
                                      new Point3F(uj, 0f, ui),
                                      new Point3F(0f, 1f, 0),
                                      new Point3F(-ui, 0f, uj));
          break;
        case Interaction.RotateZ:
          // Dot and cross products of the Xu/Yu components of the start and current points give
          // the cosine and sine of a turn in the X-Y plane.
          Point2F P = (Point2F)cPoint;
          float cos = P0.Xu * P.Xu + P0.Yu * P.Yu;
          float sin = P0.Xu * P.Yu - P0.Yu * P.Xu;

          dragRotation = new Base3F(
                                      new Point3F(cos, sin, 0),
                                      new Point3F(-sin, cos, 0),
                                      new Point3F(0f, 0f, 1f));
          break;
      }
      return true;
    }

    /// <summary>
    /// Commits the drag by multiplying it onto the stored orientation and ends the preview;
    /// ImageView calls this only after a drag it has started.
    /// </summary>
    public override bool MouseUp()
    {
      drawOrientation = dragRotation * drawOrientation;
      dragging = false;

      return true;
    }
    #endregion
  }
  #endregion
}
