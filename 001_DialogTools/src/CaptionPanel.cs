/*
 * Hosts a ButtonBar docked to the top as a caption. Caption and CaptionVisible forward to that
 * bar, and AddContents places content controls beneath it.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DialogTools
{
    public class CaptionPanel : System.Windows.Forms.UserControl
    {
        /// <summary> Required designer variable.</summary>
        private System.ComponentModel.IContainer components = null;
        public ButtonBar captionBar;
        /// <summary>
        /// Setting the text repaints the bar at once.
        /// </summary>
        public string Caption { get { return captionBar.LeftText; } set { captionBar.LeftText = value;captionBar.Refresh(); } }
        public bool CaptionVisible { get { return captionBar.Visible; } set { captionBar.Visible = value; } }
        public CaptionPanel()
        {
            // This call is required by the Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Copies only the caption visibility from source, not the caption text or contents.
        /// </summary>
        public CaptionPanel(CaptionPanel source) : this()
        {
            CaptionVisible = source.CaptionVisible;
        }

        /// <summary>
        /// Index 0 is the front of the z-order. Docked controls are laid out from the end of the
        /// collection, so the caption claims the top edge first and a Fill-docked content control
        /// takes the rest.
        /// </summary>
        public void AddContents(Control control)
        {
            Controls.Add(control);
            Controls.SetChildIndex(control, 0);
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
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.captionBar = new DialogTools.ButtonBar();
            this.SuspendLayout();
            // 
            // captionBar
            // 
            this.captionBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.captionBar.GradationColor = System.Drawing.Color.White;
            this.captionBar.Image = null;
            this.captionBar.ImageLocation = new System.Drawing.Point(0, 0);
            this.captionBar.LeftText = null;
            this.captionBar.Location = new System.Drawing.Point(0, 0);
            this.captionBar.Name = "captionBar";
            this.captionBar.RightText = null;
            this.captionBar.RightTextPad = 5;
            this.captionBar.Size = new System.Drawing.Size(150, 32);
            this.captionBar.TabIndex = 0;
            this.captionBar.Text = "captionBar";
            this.captionBar.TextFrame = false;
            this.captionBar.TipText = "";
            // 
            // CaptionPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.captionBar);
            this.Name = "CaptionPanel";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
