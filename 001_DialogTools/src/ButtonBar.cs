/*
 * Draws a horizontal strip of image or text buttons on a gradient bar and reports mouse activity
 * through a single Event delegate. Buttons live in ButtonList and each claims a position slot, and
 * only one button per slot is visible. The visible ones are rebuilt into visibleButtonList, sorted
 * by position, whenever a button is added and at the start of every paint. Painting lays the
 * visible buttons out by alignMode, and mouse moves map the cursor x back to an index in
 * visibleButtonList using the same leftPad and buttonWidth, so hit testing depends on the last
 * paint. Whether a hovered button reacts to clicks is decided by the Event handler's answer to
 * ButtonHover.
 */
using ProcessTools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DialogTools
{
    public class ButtonBar : GradientBar
    {
        public enum AlignMode { fill, right, left, center }

        /// <summary>
        /// All buttons, visible or not; the index passed to SelectButton refers to this list.
        /// </summary>
        public List<Button> ButtonList;
        /// <summary>
        /// Visible buttons ordered by position; hoverIndex and the paint loop index this list, not
        /// ButtonList.
        /// </summary>
        private List<Button> visibleButtonList;
        private bool hideWhileEmpty;

        /// <summary>
        /// Index into visibleButtonList, or -1 when the cursor is over no button.
        /// </summary>
        private int hoverIndex;  // button under cursor on hover

        /// <summary>
        /// Set from the Event handler's reply to ButtonHover; it gates click events and the hover
        /// and clicked highlights.
        /// </summary>
        private bool clickable;
        public AlignMode alignMode;
        /// <summary>
        /// Width of each button in pixels: recomputed by paint in fill mode, defaulted to Height in
        /// right mode while zero, and otherwise used as set.
        /// </summary>
        public float buttonWidth;
        /// <summary>
        /// Offset of the first button from the left edge; only the right and center modes change
        /// it.
        /// </summary>
        private float leftPad;
        public float rightPad;
        /// <summary>
        /// True from a left mouse down on a clickable button until the next left mouse up; while
        /// set, the hovered button is drawn in the clicked colors.
        /// </summary>
        private bool clicked;
        public Color clickedColor;
        public Color clickedSkewColor;
        public Color pressedColor;
        public Color pressedSkewColor = Color.Yellow;
        public Color hoverColor;
        public Color hoverSkewColor;

        /// <summary>
        /// Stays zero until the first image is painted, then stays fixed for every button image.
        /// </summary>
        public int buttonImageHeight;

        /// <summary> Required designer variable.</summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolTip toolTip;

        /// <summary>
        /// Starts empty, in fill mode, with no hover and nothing clickable; double buffering keeps
        /// the frequent Refresh calls from flickering.
        /// </summary>
        public ButtonBar()
        {
            InitializeComponent();
            toolTip.SetToolTip(this, "");
            DoubleBuffered = true;
            ButtonList = new List<Button>();
            visibleButtonList = new List<Button>();
            hideWhileEmpty = false;
            hoverIndex = -1;
            clickable = false;
            alignMode = AlignMode.fill;
            leftPad = 0;
            rightPad = 0;
            clicked = false;
        }

        /// <summary>
        /// Hides every button that shares the slot, so the caller can then show exactly one.
        /// </summary>
        private void ClearPosition(int position)
        {
            foreach(Button btn in ButtonList)
            {
                if (btn.position == position)
                    btn.visible = false;
            }
        }

        private void SetVisible(Button button)
        {
            ClearPosition(button.position);
            button.visible = true;
        }

        /// <summary>
        /// An idx below zero releases every visible button. Otherwise idx indexes ButtonList, the
        /// button is made visible in its slot (hiding the others there) and is marked pressed. With
        /// unique, the pressed flags of visibleButtonList are cleared first, but that list is
        /// rebuilt only by AddButton and OnPaint, so here it still reflects visibility from before
        /// this call.
        /// </summary>
        public void SelectButton(int idx, bool unique)
        {
            if (idx < 0)
            {
                foreach (Button btn in visibleButtonList)
                    btn.pressed = false;
            }
            else
            {
                Button btn = ButtonList[idx];
                if (!btn.visible)
                    SetVisible(btn);
                if(unique)
                    foreach (Button b in visibleButtonList)
                        b.pressed = false;
                btn.pressed = true;
            }

            Refresh();
        }

        public void SelectButton(Button button, bool unique)
        {
            Refresh();
        }

        private void UnselectButton(int idx)
        {
            visibleButtonList[idx].pressed = false;
        }

        /// <summary>
        /// The new button becomes visible only if no visible button already holds positionIdx. For
        /// example, adding two buttons at slot 1 shows the first and keeps the second hidden until
        /// SelectButton picks it. The button is returned so callers can keep a reference.
        /// </summary>
        public Button AddButton(int positionIdx, Image image, string text, string tip)
        {
            Button button = new Button();

            int i;
            button.position = positionIdx;
            for (i = 0; i < ButtonList.Count; i++)
            {
                if (ButtonList[i].position == positionIdx && ButtonList[i].visible)
                    break;
            }
            if (i == ButtonList.Count)
                button.visible = true;

            button.image = image;
            button.text = text;
            button.tip = tip;

            ButtonList.Add(button);
            UpdateVisibleButtonsList();

            return button;
        }

        private void RemoveButton(Image image, string text, string tip)
        {
            for(int i = 0; i < ButtonList.Count; i++)
            {
                if(ButtonList[i].text == text)
                {
                    ButtonList.RemoveAt(i);
                    break;
                }
            }
            UpdateVisibleButtonsList();
        }

        /// <summary>
        /// Both lists are emptied directly, so nothing is drawn until buttons are added again.
        /// </summary>
        public void ClearButtons()
        {
            ButtonList.Clear();
            visibleButtonList.Clear();
            if (hideWhileEmpty)
                Visible = false;
        }

        /// <summary>
        /// An insertion sort by position: each visible button goes before the first entry with a
        /// greater position, so buttons with equal positions keep their ButtonList order. Example:
        /// visible positions 2, 0, 1 become 0, 1, 2.
        /// </summary>
        private void UpdateVisibleButtonsList()
        {
            if (visibleButtonList == null)
                visibleButtonList = new List<Button>();
            else
                visibleButtonList.Clear();
            foreach(Button btn in ButtonList)
            {
                if(btn.visible)
                {
                    int i;
                    for(i = 0; i < visibleButtonList.Count; i++)
                    {
                        if(visibleButtonList[i].position > btn.position)
                        {
                            break;
                        }
                    }
                    if (i == visibleButtonList.Count)
                        visibleButtonList.Add(btn);
                    else
                        visibleButtonList.Insert(i, btn);
                }
            }
            if (hideWhileEmpty)
                Visible = visibleButtonList.Count != 0;
        }

        /// <summary>
        /// Repeats are ignored, so the tool tip, the ButtonHover event and the repaint happen only
        /// when the hovered button changes.
        /// </summary>
        private void SetHoverIdx(int sel)
        {
            if (sel == hoverIndex)
                return;

            hoverIndex = sel;
            if(sel == -1)
            {
                toolTip.SetToolTip(this, "");
                clickable = false;
            }
            else
            {
                Button btn = visibleButtonList[sel];
                toolTip.SetToolTip(this, btn.tip);
                // The handler must return a bool; its answer decides whether this button can be
                // clicked and whether it shows the hover color.
                if (Event != null)
                    clickable = (bool)Event(this, EventId.ButtonHover, btn);
                else
                    clickable = false;
            }
            Refresh();
        }

        #region EventHandling
        public event GenericEventHandler Event;
        public enum EventId { MouseEnter, MouseLeave, MouseClick, ButtonHover, ButtonClick }

        /// <summary>
        /// Returns false when nobody listens, so callers that cast the result to bool still get a
        /// value.
        /// </summary>
        private object OnEvent(object eventId, object data)
        {
            if (Event != null)
                return Event(this, eventId, data);
            else
                return false;
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // hoverIndex may be stale after the visible buttons changed, so it is checked against the list.
            if (e.Button != MouseButtons.Left || clickable == false || hoverIndex < 0 || hoverIndex >= visibleButtonList.Count)
                return;
            // After the click event the handler is asked again, because the click may have changed
            // what the hovered button can do or emptied the list.
            OnEvent(EventId.ButtonClick, visibleButtonList[hoverIndex]);
            if (visibleButtonList.Count == 0 || (hoverIndex >= 0 && (bool)OnEvent(EventId.ButtonHover, visibleButtonList[hoverIndex]) == false))
                clickable = false;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Takes focus on any mouse button, before the left-button and clickable checks.
            Focus();
            if (e.Button != MouseButtons.Left)
                return;
            if (clickable == false)
                return;
            // Only the flag is set; no Refresh is called here.
            clicked = true;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            OnEvent(EventId.MouseEnter, null);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Clearing the hover first resets the tool tip and the clickable state before
            // listeners see MouseLeave.
            SetHoverIdx(-1);
            OnEvent(EventId.MouseLeave, null);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // buttonWidth is zero until the first paint in fill or right mode, so hit testing
            // waits until a layout exists.
            if (buttonWidth == 0)
                return;
            if (visibleButtonList.Count == 0)
                return;
            int idx;
            // Example: with leftPad 10, buttonWidth 40 and three buttons, x = 95 gives (95 - 10) /
            // 40 = 2, and x = 130 reaches 10 + 120 and gives -1.
            if (e.X < leftPad || e.X >= leftPad + visibleButtonList.Count * buttonWidth)
                idx = -1;
            else
                idx = (int)((e.X - leftPad) / buttonWidth);
            SetHoverIdx(idx);
        }
 
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Left)
                return;
            // The repaint drops the clicked look; the click event itself comes from OnMouseClick.
            clicked = false;
            Refresh();
        }

        #endregion EventHandling

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Rebuilding here makes visibility changes from SelectButton show on the next paint,
            // and keeps the paint loop and hit testing on the same list.
            UpdateVisibleButtonsList();

            // Example with Width 300, Height 30, rightPad 5 and three buttons: fill gives
            // buttonWidth (300 - 0 - 5) / 3 ≈ 98.3 when leftPad is 0. Right, with buttonWidth 0,
            // takes 30 and sets leftPad to 300 - 5 - 90 = 205. Center, with buttonWidth 30, sets
            // leftPad to (300 - 90) / 2 = 105. Left keeps both values as set.
            switch (alignMode)
            {
                case AlignMode.fill:
                    buttonWidth = (Width - leftPad - rightPad) / visibleButtonList.Count;
                    break;
                case AlignMode.right:
                    if (buttonWidth == 0)
                        buttonWidth = Height;
                    leftPad = Width - rightPad - visibleButtonList.Count * buttonWidth;
                    break;
                case AlignMode.left:
                    break;
                case AlignMode.center:
                    leftPad = (Width - visibleButtonList.Count * buttonWidth) / 2;
                    break;
            }

            for (int i = 0; i < visibleButtonList.Count; i++)
            {
                Button button = visibleButtonList[i];

                // Each rectangle is one pixel narrower and shorter than its slot, so neighbouring
                // buttons keep a gap.
                float left = leftPad + i * buttonWidth;
                float top = 0;
                float right = left + buttonWidth;
                float height = Height - 1;
                RectangleF rect = new RectangleF(left, top, buttonWidth - 1, height);
                // Priority: a held mouse on the hovered button comes first, then the selected
                // state, then hover on a clickable button; other buttons show only the bar
                // background.
                if (i == hoverIndex && clicked) // pressed
                {
                    Brush bb = new SolidBrush(clickedColor);
                    bb = new LinearGradientBrush(rect, clickedColor, clickedSkewColor, 60);
                    e.Graphics.FillRectangle(bb, rect);
                    bb.Dispose();
                    Pen gp1 = new Pen(SkinTools.ColorMix(BackColor, Color.White, 50));
                    e.Graphics.DrawLine(gp1, right, 0, right, Height);
                    gp1.Dispose();
                }
                else if (button.pressed) // selected
                {
                    Brush bb = new LinearGradientBrush(rect, pressedColor, pressedSkewColor, 60);
                    e.Graphics.FillRectangle(bb, rect);
                    bb.Dispose();
                    Pen gp1 = new Pen(SkinTools.ColorMix(BackColor, Color.Yellow, 50));
                    e.Graphics.DrawLine(gp1, left, 0, left, Height);
                    e.Graphics.DrawLine(gp1, right - 1, 0, right - 1, Height);
                    gp1.Dispose();
                }
                else if (i == hoverIndex && clickable)
                {
                    Brush bb = new LinearGradientBrush(rect, hoverColor, hoverSkewColor, 60);
                    e.Graphics.FillRectangle(bb, rect);
                    bb.Dispose();
                }

                if (button.image != null)
                {
                    int pad = 3;

                    // Taken from the first image: the smaller of the bar height minus 3 pixels top
                    // and bottom, and that image's height. Example: Height 32 and a 48x48 image
                    // give 26, then a width of 26 * 48 / 48 = 26, centred in the button.
                    if (buttonImageHeight == 0)
                        buttonImageHeight = Math.Min(Height - pad * 2, button.image.Height);

                    // The width scales by the same ratio to keep the aspect; integer division
                    // truncates.
                    int itmWidth = button.image.Width * buttonImageHeight / button.image.Height;

                    int imageLeftPad = (int)((buttonWidth - itmWidth) / 2);
                    int imageTopPad = (Height - buttonImageHeight) / 2;
                    RectangleF itmPos = new RectangleF(left + imageLeftPad, imageTopPad, itmWidth, buttonImageHeight);

                    e.Graphics.DrawImage(button.image, itmPos);
                }
                if (button.text != null)
                {
                    Brush foreBrush = new SolidBrush(ForeColor);
                    SizeF textSize = e.Graphics.MeasureString(button.text, Font);
                    // Centres the text in the button on both axes, drawn over any image.
                    PointF textPos = new PointF(left + (buttonWidth - textSize.Width) / 2, (Height - textSize.Height) / 2);
                    e.Graphics.DrawString(button.text, Font, foreBrush, textPos);
                    foreBrush.Dispose();
                }
            }
        }

        ///<summary>Clean up any resources being used.</summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        ///<summary>Required method for Designer support - do not modify the contents of this method with the code editor.</summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// One slot entry: position picks the column, visible marks the one entry shown in that
        /// slot, and pressed marks it as selected.
        /// </summary>
        public class Button
        {
            public int position;    // position in column (0 at left)
            public bool visible;
            public Image image;
            public string text;
            public string tip;      // tool tip
            public bool pressed;    // selected

            public Button()
            {
            }
        }

    }
}
