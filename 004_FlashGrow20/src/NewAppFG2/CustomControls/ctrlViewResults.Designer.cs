using System.ComponentModel;
using System.Windows.Forms;
using NewAppFG2.Properties;

namespace NewAppFG2.CustomControls
{
    partial class ctrlViewResults
    {
        private IContainer components = null;

        private Panel panelTop;
        private Label lblTitle;
        private Label lblClose;
        private Panel panelMiddle;
        private Label lblView;
        private ComboBox cmbView;
        private Button btnManageResultsGroup;
        private Button btnAuditTrail;
        private Button btnPurge;
        private Button btnAddCustomView;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panelTop = new System.Windows.Forms.Panel();
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblClose = new System.Windows.Forms.Label();
            this.panelMiddle = new System.Windows.Forms.Panel();
            this.lblView = new System.Windows.Forms.Label();
            this.cmbView = new System.Windows.Forms.ComboBox();
            this.btnManageResultsGroup = new System.Windows.Forms.Button();
            this.btnAuditTrail = new System.Windows.Forms.Button();
            this.btnPurge = new System.Windows.Forms.Button();
            this.btnAddCustomView = new System.Windows.Forms.Button();
            this.panelTop.SuspendLayout();
            this.panelMiddle.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.lblClose);
            this.panelTop.Controls.Add(this.lblTitle);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(239, 34);
            this.panelTop.TabIndex = 0;
            // 
            // lblClose
            // 
            this.lblClose.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblClose.Image = global::NewAppFG2.Properties.Resources.DiscardButton1;
            this.lblClose.Location = new System.Drawing.Point(207, 0);
            this.lblClose.Name = "lblClose";
            this.lblClose.Size = new System.Drawing.Size(32, 34);
            this.lblClose.TabIndex = 162;
            this.lblClose.Click += new System.EventHandler(this.lblClose_Click);
            // 
            // lblTitle
            // 
            this.lblTitle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.lblTitle.BackColor = System.Drawing.Color.White;
            this.lblTitle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblTitle.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold);
            this.lblTitle.Image = global::NewAppFG2.Properties.Resources.DataManager1;
            this.lblTitle.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblTitle.Location = new System.Drawing.Point(0, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.lblTitle.Size = new System.Drawing.Size(201, 34);
            this.lblTitle.TabIndex = 161;
            this.lblTitle.Text = "View Results";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // panelMiddle
            // 
            this.panelMiddle.Controls.Add(this.btnAddCustomView);
            this.panelMiddle.Controls.Add(this.btnPurge);
            this.panelMiddle.Controls.Add(this.btnAuditTrail);
            this.panelMiddle.Controls.Add(this.btnManageResultsGroup);
            this.panelMiddle.Controls.Add(this.cmbView);
            this.panelMiddle.Controls.Add(this.lblView);
            this.panelMiddle.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelMiddle.Location = new System.Drawing.Point(0, 34);
            this.panelMiddle.Name = "panelMiddle";
            this.panelMiddle.Size = new System.Drawing.Size(239, 173);
            this.panelMiddle.TabIndex = 163;
            // 
            // lblView
            // 
            this.lblView.AutoSize = true;
            this.lblView.Font = new System.Drawing.Font("Arial", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblView.Location = new System.Drawing.Point(3, 4);
            this.lblView.Name = "lblView";
            this.lblView.Size = new System.Drawing.Size(35, 14);
            this.lblView.TabIndex = 15;
            this.lblView.Text = "View";
            // 
            // cmbView
            // 
            this.cmbView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbView.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbView.FormattingEnabled = true;
            this.cmbView.Location = new System.Drawing.Point(6, 19);
            this.cmbView.Name = "cmbView";
            this.cmbView.Size = new System.Drawing.Size(230, 21);
            this.cmbView.TabIndex = 21;
            // 
            // btnManageResultsGroup
            // 
            this.btnManageResultsGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnManageResultsGroup.Location = new System.Drawing.Point(2, 70);
            this.btnManageResultsGroup.Name = "btnManageResultsGroup";
            this.btnManageResultsGroup.Size = new System.Drawing.Size(237, 23);
            this.btnManageResultsGroup.TabIndex = 18;
            this.btnManageResultsGroup.Text = global::NewAppFG2.Properties.Resources.ManageResultsGroup;
            this.btnManageResultsGroup.UseVisualStyleBackColor = true;
            this.btnManageResultsGroup.Click += new System.EventHandler(this.btnManageResultsGroup_Click);
            // 
            // btnAuditTrail
            // 
            this.btnAuditTrail.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAuditTrail.Location = new System.Drawing.Point(2, 93);
            this.btnAuditTrail.Name = "btnAuditTrail";
            this.btnAuditTrail.Size = new System.Drawing.Size(237, 23);
            this.btnAuditTrail.TabIndex = 19;
            this.btnAuditTrail.Text = global::NewAppFG2.Properties.Resources.AuditTrail;
            this.btnAuditTrail.UseVisualStyleBackColor = true;
            this.btnAuditTrail.Click += new System.EventHandler(this.btnAuditTrail_Click);
            // 
            // btnPurge
            // 
            this.btnPurge.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPurge.Location = new System.Drawing.Point(2, 116);
            this.btnPurge.Name = "btnPurge";
            this.btnPurge.Size = new System.Drawing.Size(237, 23);
            this.btnPurge.TabIndex = 20;
            this.btnPurge.Text = global::NewAppFG2.Properties.Resources.Purge;
            this.btnPurge.UseVisualStyleBackColor = true;
            this.btnPurge.Click += new System.EventHandler(this.btnPurge_Click);
            // 
            // btnAddCustomView
            // 
            this.btnAddCustomView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAddCustomView.Location = new System.Drawing.Point(2, 139);
            this.btnAddCustomView.Name = "btnAddCustomView";
            this.btnAddCustomView.Size = new System.Drawing.Size(237, 23);
            this.btnAddCustomView.TabIndex = 22;
            this.btnAddCustomView.Text = "Add Custom View";
            this.btnAddCustomView.UseVisualStyleBackColor = true;
            this.btnAddCustomView.Click += new System.EventHandler(this.btnCustomViews_Click);
            // 
            // ctrlViewResults
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panelMiddle);
            this.Controls.Add(this.panelTop);
            this.Name = "ctrlViewResults";
            this.Size = new System.Drawing.Size(239, 621);
            this.panelTop.ResumeLayout(false);
            this.panelMiddle.ResumeLayout(false);
            this.panelMiddle.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
