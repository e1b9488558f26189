/*
 * Draws a draggable calibration target of eight concentric rings labelled 10 to 80, and lets the
 * user move or resize it with the mouse. GetInteraction uses the pointer position to decide which
 * interaction a press will start. DragMove then changes the center or the diameter as the pointer
 * moves, and DragEnd reports the final value through the base event. The enabledInteractions flags
 * control which of these can start.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GraphicTools
{
public class CalibrationGrid : ImageItem
{ 
  /// <summary>
  /// Flag set tested with &amp;; Move and Resize can be combined, and None disables both.
  /// </summary>
  public Interaction enabledInteractions; 
  public PointF center;
  public float diameter; 
  public float lineWidth;
  public Color color;
  public float fontSize; 
  /// <summary>
  /// Bounds that DragMove clamps the diameter to while resizing.
  /// </summary>
  public float maxDiam; 
  public float minDiam;

  private Interaction currentInteraction; 
  private float dragDiameter; 
  private PointF dragPoint;

  public CalibrationGrid()
  { center = new PointF(0, 0); 
    diameter = 100f;
    maxDiam = 200f;
	minDiam = 0;
    lineWidth = 0.2f; 
    fontSize = 20; 
    color = Color.Yellow; 
    enabledInteractions = Interaction.None;
  }
  internal override void DrawLines(Graphics paintGraphics)
  { Pen pen = new Pen(color, lineWidth); 
    // Ring k of 8 has diameter diameter*k/8, so with diameter 100 the rings measure 12.5, 25 and
    // so on up to 100 across; the outer ring equals diameter.
    paintGraphics.DrawEllipse(pen, center.X - diameter / 2, center.Y - diameter / 2, diameter, diameter);
    paintGraphics.DrawEllipse(pen, center.X - diameter * 7 / 16, center.Y - diameter * 7 / 16, diameter * 7 / 8, diameter * 7 / 8);
    paintGraphics.DrawEllipse(pen, center.X - diameter * 6 / 16, center.Y - diameter * 6 / 16, diameter * 6 / 8, diameter * 6 / 8);
    paintGraphics.DrawEllipse(pen, center.X - diameter * 5 / 16, center.Y - diameter * 5 / 16, diameter * 5 / 8, diameter * 5 / 8);
    paintGraphics.DrawEllipse(pen, center.X - diameter * 4 / 16, center.Y - diameter * 4 / 16, diameter * 4 / 8, diameter * 4 / 8);
    paintGraphics.DrawEllipse(pen, center.X - diameter * 3 / 16, center.Y - diameter * 3 / 16, diameter * 3 / 8, diameter * 3 / 8);
    paintGraphics.DrawEllipse(pen, center.X - diameter * 2 / 16, center.Y - diameter * 2 / 16, diameter * 2 / 8, diameter * 2 / 8);
    paintGraphics.DrawEllipse(pen, center.X - diameter * 1 / 16, center.Y - diameter * 1 / 16, diameter * 1 / 8, diameter * 1 / 8);
    Font font = new Font("Arial", fontSize);
    StringFormat sf = new StringFormat();
    Brush brush = new SolidBrush(pen.Color);
    sf.Alignment = StringAlignment.Center; 
    // Near alignment makes the top labels hang below their y, inside each ring's top point; Center
    // alignment centers the text on x, which stays at center.X.
    sf.LineAlignment = StringAlignment.Near;
    float x = center.X; 
    // Label k*10 is placed at radius diameter*k/16 above center, matching the top of ring k.
    float y = -diameter * 8 / 16 + center.Y; 
    paintGraphics.DrawString("80", font, brush, new PointF(x, y), sf);
    y = -diameter * 7 / 16 + center.Y;
    paintGraphics.DrawString("70", font, brush, new PointF(x, y), sf);
    y = -diameter * 6 / 16 + center.Y;
    paintGraphics.DrawString("60", font, brush, new PointF(x, y), sf);
    y = -diameter * 5 / 16 + center.Y;
    paintGraphics.DrawString("50", font, brush, new PointF(x, y), sf);
    y = -diameter * 4 / 16 + center.Y;
    paintGraphics.DrawString("40", font, brush, new PointF(x, y), sf);
    y = -diameter * 3 / 16 + center.Y;
    paintGraphics.DrawString("30", font, brush, new PointF(x, y), sf);
    y = -diameter * 2 / 16 + center.Y;
    paintGraphics.DrawString("20", font, brush, new PointF(x, y), sf);
    y = -diameter * 1 / 16 + center.Y;
    paintGraphics.DrawString("10", font, brush, new PointF(x, y), sf);
    // Far alignment makes the lower labels sit above their y, inside the ring bottoms, mirroring
    // the upper set.
    sf.LineAlignment = StringAlignment.Far;
    y = diameter * 8 / 16 + center.Y;
    paintGraphics.DrawString("80", font, brush, new PointF(x, y), sf);
    y = diameter * 7 / 16 + center.Y;
    paintGraphics.DrawString("70", font, brush, new PointF(x, y), sf);
    y = diameter * 6 / 16 + center.Y;
    paintGraphics.DrawString("60", font, brush, new PointF(x, y), sf);
    y = diameter * 5 / 16 + center.Y;
    paintGraphics.DrawString("50", font, brush, new PointF(x, y), sf);
    y = diameter * 4 / 16 + center.Y;
    paintGraphics.DrawString("40", font, brush, new PointF(x, y), sf);
    y = diameter * 3 / 16 + center.Y;
    paintGraphics.DrawString("30", font, brush, new PointF(x, y), sf);
    y = diameter * 2 / 16 + center.Y;
    paintGraphics.DrawString("20", font, brush, new PointF(x, y), sf);
    y = diameter * 1 / 16 + center.Y;
    paintGraphics.DrawString("10", font, brush, new PointF(x, y), sf);
    brush.Dispose();
    sf.Dispose();
    font.Dispose();
    pen.Dispose();
  }
  internal override bool GetInteraction(PointF cPoint) 
  { double x, y;
    x = cPoint.X - center.X; 
    y = cPoint.Y - center.Y;
    // dist is twice the pointer's distance from center, so it compares directly with diameter:
    // dist < 20 means within 10 units of the center, and the resize band lies within 5 units of
    // the outer ring.
    float dist = (float)(Math.Sqrt(x * x + y * y) * 2);
    if (dist < 20)
    { if ((enabledInteractions & Interaction.Move) != 0) 
      { currentInteraction = Interaction.Move; }
      cursor = Cursors.SizeAll;
    }
    else if (dist > diameter - 10 && dist < diameter + 10 && (enabledInteractions & Interaction.Resize) != 0)
    { currentInteraction = Interaction.Resize;
      cursor = Cursors.SizeAll; 
    }
    else
    { currentInteraction = 0; }
    return currentInteraction != 0;
  }
  internal override bool MouseLeftDown(PointF cPoint)
  { dragPoint = new PointF(center.X, center.Y);
    double x, y;
    x = cPoint.X - center.X;
    y = cPoint.Y - center.Y;
    float dist = (float)(Math.Sqrt(x * x + y * y) * 2);
    dragDiameter = dist;
    return true;
  }
  internal override bool DragMove(PointF cPoint)
  { dragPoint = cPoint;
    switch (currentInteraction)
    { case Interaction.Move : 
        center.X = cPoint.X;
        center.Y = cPoint.Y;
        return true;
      case Interaction.Resize: 
        double x, y;
        x = cPoint.X - center.X;
        y = cPoint.Y - center.Y;
        // A pointer at (30, 40) from center gives distance 50 and diameter 100, which is then
        // clamped to minDiam..maxDiam.
        diameter = (float)(Math.Sqrt(x * x + y * y) * 2);
        if (diameter > maxDiam)
        { diameter = maxDiam; }
        if (diameter < minDiam)
        { diameter = minDiam; }
        return true; 
		
    }
    return false;
  }
  /// <summary>
  /// Once the drag ends, reports the new center for Move or the new diameter for Resize and returns
  /// the handler's answer as a bool; returns true when no interaction was active.
  /// </summary>
  internal override bool DragEnd() 
  { switch (currentInteraction)
    { case Interaction.Move : 
        return (bool) OnEvent(currentInteraction, new PointF(center.X, center.Y));
      case Interaction.Resize: 
        return (bool) OnEvent(currentInteraction, diameter);
    }
    return true;
  }
  /// <summary>
  /// None, Move and Resize are 0, 1 and 2, which are distinct bits, and the &amp; tests depend on
  /// that.
  /// </summary>
  public enum Interaction { None, Move, Resize };
}
}
