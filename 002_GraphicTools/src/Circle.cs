/*
 * Draws an adjustable circle overlay, with a center cross when moving is allowed, and lets the
 * user move or resize it with the mouse. A drag only records a proposed center or diameter.
 * DragDraw previews that proposal as a hatched outline, and DragEnd hands it to the event handler.
 * center and diameter themselves are left unchanged here.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GraphicTools
{
public class Circle : ImageItem
{ 
  public Interaction enabledInteractions; 
  public PointF center;
  public float diameter; 
  public float lineWidth;
  public Color color;
  public float maxDiam; 
  public float minDiam;

  private Interaction currentInteraction; 
  private float dragDiameter; 
  private PointF dragPoint;
  /// <summary>
  /// Proposed center during a Move drag, read by DragDraw and DragEnd.
  /// </summary>
  PointF centerDrag;

  public Circle()
  { center = new PointF(0, 0); 
    diameter = 100f;
    maxDiam = 200f;
	minDiam = 0;
    lineWidth = 0.2f; 
    color = Color.Yellow; 
    enabledInteractions = Interaction.None;
  }
  internal override void DrawLines(Graphics paintGraphics)
  { Pen pen = new Pen(color, lineWidth); 
    paintGraphics.DrawEllipse(pen, center.X - diameter / 2, center.Y - diameter / 2, diameter, diameter);
    // The 10-unit cross marking the grab point is drawn only when Move is enabled.
    if ((enabledInteractions & Interaction.Move) == Interaction.Move)
    { paintGraphics.DrawLine(pen, center.X, center.Y - 5, center.X, center.Y + 5);
      paintGraphics.DrawLine(pen, center.X - 5f, center.Y, center.X + 5f, center.Y);
    }
	pen.Dispose(); 
  }
  internal override bool GetInteraction(PointF cPoint) 
  { double x, y;
    x = cPoint.X - center.X; 
    y = cPoint.Y - center.Y;
    // dist is twice the distance to center, so it compares directly with diameter: the move zone
    // has radius 10, and the resize band lies within 5 units of the outline.
    float dist = (float)(Math.Sqrt(x * x + y * y) * 2);
    if (dist < 20)
    { if ((enabledInteractions & Interaction.Move) == Interaction.Move) 
      { currentInteraction = Interaction.Move; }
      cursor = Cursors.SizeAll;
    }
    else if (dist > diameter - 10 && dist < diameter + 10 && (enabledInteractions & Interaction.Resize) == Interaction.Resize)
    { currentInteraction = Interaction.Resize;
      cursor = Cursors.SizeAll; 
    }
    else
    { currentInteraction = 0; }
    return currentInteraction != 0;
  }
  internal override bool MouseLeftDown(PointF cPoint)
  { double x, y;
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
        centerDrag = cPoint;
        return true;
      case Interaction.Resize: 
        double x, y;
        x = cPoint.X - center.X;
        y = cPoint.Y - center.Y;
        // The proposed diameter is clamped to minDiam..maxDiam; with maxDiam 200, a pointer 150
        // units out yields 200, not 300.
        float dist = (float)(Math.Sqrt(x * x + y * y) * 2);
        dragDiameter = dist;
        if (dragDiameter > maxDiam) 
        { dragDiameter = maxDiam; }
        if (dragDiameter < minDiam)
        { dragDiameter = minDiam; }
        return true; 
    }
    return false;
  }
  /// <summary>
  /// Returns the handler's bool answer for the proposed value, or true if no interaction was
  /// active.
  /// </summary>
  internal override bool DragEnd() 
  { switch (currentInteraction)
    { case Interaction.Move : 
        return (bool) OnEvent(currentInteraction, centerDrag);
      case Interaction.Resize: 
        return (bool) OnEvent(currentInteraction, dragDiameter);
    }
    return true;
  }
  internal override void DragDraw(System.Drawing.Graphics graphics)
  { Pen pen = new Pen(new HatchBrush(HatchStyle.DarkDownwardDiagonal, Color.White, Color.Black), 1f);
    switch (currentInteraction)
    { case Interaction.Resize: 
        graphics.DrawEllipse(pen, center.X - dragDiameter / 2, center.Y - dragDiameter / 2, dragDiameter, dragDiameter);
        return;
      case Interaction.Move :
        graphics.DrawEllipse(pen, centerDrag.X - diameter / 2, centerDrag.Y - diameter / 2, diameter, diameter);
        return;
    }
  }
  public enum Interaction { None, Move, Resize };
}
}
