/*
 * Shows a row of colour layers parsed from a text string and reports which layer the mouse is
 * over. ColorDataString, or SetColorJointString, splits the string into layerList, and OnPaint
 * draws each layer as an equal-width band of colour cells. Mouse moves store the cursor point and
 * raise SelectLayer with the layer index. clickIdx and mergeIdx read that stored point, so they
 * reflect the last mouse move over the control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DialogTools
{
    public class ColorJointBox : Panel
    {
        public enum EventId { SelectLayer }
        /// <summary>
        /// When true, the hovered layer gets a white outline.
        /// </summary>
        public bool markSelectedLayer;
        private string colorJointString;
        /// <summary>
        /// Layer under the cursor, or -1 when none.
        /// </summary>
        public int layerIdx;
        public List<List<Color>> layerList;

        /// <summary>
        /// Last cursor position, read by clickIdx and mergeIdx.
        /// </summary>
        private Point mousePoint;

        public event GenericEventHandler Event;
        public string ColorDataString 
        {
            get { return colorJointString; }
            // Parses before repainting, so the paint sees the new layers.
            set { SetColorJointString(value); Refresh(); }
        }

        public ColorJointBox()
        {
            ContextMenuStrip = new ContextMenuStrip();
            layerList = new List<List<Color>>();
            layerIdx = -1;
            Size = new Size(122, 21);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            Refresh();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            SolidBrush brush = new SolidBrush(BackColor);
            float layerWidth = Width;
            float layerHeight = Height;
            if (layerList.Count > 0)
            {
                // Example: Width 120 with three layers gives bands of 40. A layer of four colours
                // splits 39 pixels into cells of 9.75, leaving a one-pixel gap before the next
                // band.
                layerWidth = (float)Width / (float)layerList.Count;
                for (int l = 0; l < layerList.Count; l++)
                {
                    List<Color> layer = layerList[l];
                    if (layer.Count == 0)
                        continue;
                    float colorWidth = (float)(layerWidth - 1) / layer.Count;
                    for (int i = 0; i < layer.Count; i++)
                    {
                        brush.Color = layer[i];
                        float left = l * layerWidth + i * colorWidth;
                        e.Graphics.FillRectangle(brush, left, 0, colorWidth, layerHeight);
                    }
                    if (layerIdx == l && markSelectedLayer)
                        e.Graphics.DrawRectangle(Pens.White, l * layerWidth + 2, 2, layerWidth - 4, Height - 4);
                }
            }
            else
                e.Graphics.DrawString("none", Font, Brushes.Red, 0, 0);

            e.Graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);
            brush.Dispose();
        }

        /// <summary>
        /// Layers are separated by '/', groups inside a layer by ';', and values inside a group by
        /// ','. All groups of a layer are flattened into one colour list, so "a,b;c/d" yields a
        /// three-colour layer and a one-colour layer. A null or empty string clears all layers.
        /// </summary>
        public void SetColorJointString(string colorJointString)
        {
            this.colorJointString = colorJointString;
            layerList.Clear();
            if (colorJointString == null || colorJointString == string.Empty)
                return;
            foreach(string layerString in colorJointString.Split('/'))
            {
                string[] layerColorList = layerString.Split(';');
                List<Color> cloudColorList = new List<Color>();
                foreach(string cloudColor in layerColorList)
                    cloudColorList.AddRange(CloudColors(cloudColor));
                layerList.Add(cloudColorList);
            }
        }

        /// <summary>
        /// Difference of the R+G+B sums: positive when color0 has the larger sum, zero when the
        /// sums are equal.
        /// </summary>
        public int DecreasingLuma(Color color0, Color color1)
        {
            return color0.R + color0.G + color0.B - (color1.R + color1.G + color1.B);
        }

        public List<Color> CloudColors(string cloudString)
        {
            List<Color> cellColors = new List<Color>();
            foreach (string nx in cloudString.Split(','))
            {
                // Each value must parse as an int; the converted RGB gets full opacity by setting
                // the alpha byte to 255.
                Color color = Color.FromArgb(ProcessTools.ImageProcess.LxyToRgb8(int.Parse(nx)) | unchecked((int)0xff000000));
                cellColors.Add(color);
            }
            return cellColors;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            mousePoint = new Point(e.X, e.Y);
            int idx = -1;
            if (layerList.Count > 0)
                idx = e.X * layerList.Count / Width;
            // SelectLayer is raised only on a change, with the new index as its data.
            if (idx != layerIdx)
            {
                layerIdx = idx;
                OnEvent(EventId.SelectLayer, layerIdx);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (layerIdx >= 0)
            {
                layerIdx = -1;
                OnEvent(EventId.SelectLayer, layerIdx);
            }
        }

        public object OnEvent(object eventId, object data)
        {
            if (Event != null)
                return Event(this, eventId, data);
            return false;
        }

        /// <summary>
        /// Layer at the last stored mouse point, using the same scaling as OnMouseMove.
        /// </summary>
        public int clickIdx
        {
            get
            {
                if (layerList.Count == 0)
                    return -1;
                return layerList.Count * mousePoint.X / Width;
            }
        }

        /// <summary>
        /// Finds a layer boundary near the last mouse point and returns the index of the left layer
        /// of that pair, or -1. delta is a fifth of a band but at least 5 pixels. Example: with
        /// Width 120 and three layers, delta = max(5, 8) = 8. At x = 35 the point is in layer 0 and
        /// x + 8 in layer 1, giving 0. At x = 45, x - 8 falls in layer 0, giving 0. At x = 60 both
        /// sides stay in layer 1, giving -1.
        /// </summary>
        public int mergeIdx
        {
            get
            {
                if (layerList.Count < 2)
                    return -1;
                int idx;
                int delta = Math.Max(5, Width / (5 * layerList.Count));
                int slot0 = mousePoint.X * layerList.Count / Width;
                int slot1 = (mousePoint.X + delta) * layerList.Count / Width;
                int slotm1 = (mousePoint.X - delta) * layerList.Count / Width;
                if (slot1 != slot0 && slot1 < layerList.Count)
                    idx = slot0;
                else if (slotm1 != slot0 && slotm1 >=0)
                    idx = slotm1;
                else
                    idx = -1;
                return idx;
            }
        }
    }
}
