using NewAppFG2.Data;

namespace NewAppFG2.CustomControls
{
    partial class ctrlColonyCountExternalCounter
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código generado por el Diseñador de componentes

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctrlColonyCountExternalCounter));
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            btnAccept = new System.Windows.Forms.Button();
            PanelMain = new System.Windows.Forms.Panel();
            cmbMethod = new System.Windows.Forms.ComboBox();
            cmbInoculationMode = new System.Windows.Forms.ComboBox();
            lblMethod = new System.Windows.Forms.Label();
            lblCount = new System.Windows.Forms.Label();
            lblConcentration = new System.Windows.Forms.Label();
            txtCFUml = new System.Windows.Forms.TextBox();
            txtCount = new System.Windows.Forms.TextBox();
            lblInoculationMode = new System.Windows.Forms.Label();
            txtInoculatedVolume = new System.Windows.Forms.TextBox();
            lblDilutionFactor = new System.Windows.Forms.Label();
            lblInoculatedVolume = new System.Windows.Forms.Label();
            txtDilutionFactor = new System.Windows.Forms.TextBox();
            lblInfoExternalCounter = new System.Windows.Forms.Label();
            lblComments = new System.Windows.Forms.Label();
            lblPlateIdentifier = new System.Windows.Forms.Label();
            lblOperationData = new System.Windows.Forms.Label();
            txtPlateIdentifier = new System.Windows.Forms.TextBox();
            txtComments = new System.Windows.Forms.TextBox();
            lblResultsGroup = new System.Windows.Forms.Label();
            lblRunData = new System.Windows.Forms.Label();
            cmbResultsGroup = new System.Windows.Forms.ComboBox();
            lblResults = new System.Windows.Forms.Label();
            PanelCaption = new System.Windows.Forms.Panel();
            btnCloseUpToRoot = new System.Windows.Forms.Button();
            lblExternalCounter = new System.Windows.Forms.Label();
            tableLayoutPanel1.SuspendLayout();
            PanelMain.SuspendLayout();
            PanelCaption.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.BackColor = System.Drawing.Color.White;
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            tableLayoutPanel1.Controls.Add(btnAccept, 0, 0);
            tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            tableLayoutPanel1.Location = new System.Drawing.Point(0, 579);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 1;
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new System.Drawing.Size(239, 42);
            tableLayoutPanel1.TabIndex = 167;
            // 
            // btnAccept
            // 
            btnAccept.Dock = System.Windows.Forms.DockStyle.Fill;
            btnAccept.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnAccept.Image = Properties.Resources.AcceptButton1;
            btnAccept.Location = new System.Drawing.Point(3, 3);
            btnAccept.Name = "btnAccept";
            btnAccept.Size = new System.Drawing.Size(233, 36);
            btnAccept.TabIndex = 166;
            btnAccept.UseVisualStyleBackColor = true;
            btnAccept.Click += btnAccept_Click;
            // 
            // PanelMain
            // 
            PanelMain.Controls.Add(cmbMethod);
            PanelMain.Controls.Add(cmbInoculationMode);
            PanelMain.Controls.Add(lblMethod);
            PanelMain.Controls.Add(lblCount);
            PanelMain.Controls.Add(lblConcentration);
            PanelMain.Controls.Add(txtCFUml);
            PanelMain.Controls.Add(txtCount);
            PanelMain.Controls.Add(lblInoculationMode);
            PanelMain.Controls.Add(txtInoculatedVolume);
            PanelMain.Controls.Add(lblDilutionFactor);
            PanelMain.Controls.Add(lblInoculatedVolume);
            PanelMain.Controls.Add(txtDilutionFactor);
            PanelMain.Controls.Add(lblInfoExternalCounter);
            PanelMain.Controls.Add(lblComments);
            PanelMain.Controls.Add(lblPlateIdentifier);
            PanelMain.Controls.Add(lblOperationData);
            PanelMain.Controls.Add(txtPlateIdentifier);
            PanelMain.Controls.Add(txtComments);
            PanelMain.Controls.Add(lblResultsGroup);
            PanelMain.Controls.Add(lblRunData);
            PanelMain.Controls.Add(cmbResultsGroup);
            PanelMain.Controls.Add(lblResults);
            PanelMain.Dock = System.Windows.Forms.DockStyle.Top;
            PanelMain.Location = new System.Drawing.Point(0, 34);
            PanelMain.Name = "PanelMain";
            PanelMain.Size = new System.Drawing.Size(239, 417);
            PanelMain.TabIndex = 165;
            // 
            // cmbMethod
            // 
            cmbMethod.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            cmbMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbMethod.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cmbMethod.FormattingEnabled = true;
            cmbMethod.Location = new System.Drawing.Point(99, 76);
            cmbMethod.Name = "cmbMethod";
            cmbMethod.Size = new System.Drawing.Size(136, 20);
            cmbMethod.TabIndex = 276;
            // 
            // cmbInoculationMode
            // 
            cmbInoculationMode.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            cmbInoculationMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbInoculationMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cmbInoculationMode.FormattingEnabled = true;
            cmbInoculationMode.Location = new System.Drawing.Point(99, 208);
            cmbInoculationMode.Name = "cmbInoculationMode";
            cmbInoculationMode.Size = new System.Drawing.Size(136, 20);
            cmbInoculationMode.TabIndex = 275;
            // 
            // lblMethod
            // 
            lblMethod.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblMethod.AutoSize = true;
            lblMethod.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblMethod.Location = new System.Drawing.Point(3, 71);
            lblMethod.Name = "lblMethod";
            lblMethod.Size = new System.Drawing.Size(37, 12);
            lblMethod.TabIndex = 273;
            lblMethod.Text = "Method";
            // 
            // lblCount
            // 
            lblCount.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblCount.AutoSize = true;
            lblCount.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblCount.Location = new System.Drawing.Point(5, 315);
            lblCount.Name = "lblCount";
            lblCount.Size = new System.Drawing.Size(33, 12);
            lblCount.TabIndex = 271;
            lblCount.Text = "Count:";
            lblCount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblConcentration
            // 
            lblConcentration.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblConcentration.AutoSize = true;
            lblConcentration.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblConcentration.Location = new System.Drawing.Point(4, 337);
            lblConcentration.Name = "lblConcentration";
            lblConcentration.Size = new System.Drawing.Size(38, 12);
            lblConcentration.TabIndex = 272;
            lblConcentration.Text = "CFU/ml";
            lblConcentration.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtCFUml
            // 
            txtCFUml.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txtCFUml.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txtCFUml.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtCFUml.Location = new System.Drawing.Point(101, 333);
            txtCFUml.Name = "txtCFUml";
            txtCFUml.ReadOnly = true;
            txtCFUml.Size = new System.Drawing.Size(134, 18);
            txtCFUml.TabIndex = 270;
            txtCFUml.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtCount
            // 
            txtCount.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txtCount.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txtCount.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtCount.Location = new System.Drawing.Point(101, 309);
            txtCount.Name = "txtCount";
            txtCount.Size = new System.Drawing.Size(134, 18);
            txtCount.TabIndex = 269;
            txtCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblInoculationMode
            // 
            lblInoculationMode.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblInoculationMode.AutoSize = true;
            lblInoculationMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblInoculationMode.Location = new System.Drawing.Point(3, 201);
            lblInoculationMode.Name = "lblInoculationMode";
            lblInoculationMode.Size = new System.Drawing.Size(76, 12);
            lblInoculationMode.TabIndex = 267;
            lblInoculationMode.Text = "Inoculation Mode";
            lblInoculationMode.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtInoculatedVolume
            // 
            txtInoculatedVolume.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txtInoculatedVolume.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txtInoculatedVolume.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtInoculatedVolume.Location = new System.Drawing.Point(99, 269);
            txtInoculatedVolume.Name = "txtInoculatedVolume";
            txtInoculatedVolume.Size = new System.Drawing.Size(136, 18);
            txtInoculatedVolume.TabIndex = 266;
            txtInoculatedVolume.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblDilutionFactor
            // 
            lblDilutionFactor.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblDilutionFactor.AutoSize = true;
            lblDilutionFactor.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblDilutionFactor.Location = new System.Drawing.Point(5, 230);
            lblDilutionFactor.Name = "lblDilutionFactor";
            lblDilutionFactor.Size = new System.Drawing.Size(65, 12);
            lblDilutionFactor.TabIndex = 264;
            lblDilutionFactor.Text = "Dilution Factor";
            lblDilutionFactor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblInoculatedVolume
            // 
            lblInoculatedVolume.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblInoculatedVolume.AutoSize = true;
            lblInoculatedVolume.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblInoculatedVolume.Location = new System.Drawing.Point(4, 255);
            lblInoculatedVolume.Name = "lblInoculatedVolume";
            lblInoculatedVolume.Size = new System.Drawing.Size(100, 12);
            lblInoculatedVolume.TabIndex = 265;
            lblInoculatedVolume.Text = "Inoculated Volume (ml)";
            lblInoculatedVolume.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtDilutionFactor
            // 
            txtDilutionFactor.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txtDilutionFactor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txtDilutionFactor.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtDilutionFactor.Location = new System.Drawing.Point(99, 236);
            txtDilutionFactor.Name = "txtDilutionFactor";
            txtDilutionFactor.Size = new System.Drawing.Size(136, 18);
            txtDilutionFactor.TabIndex = 263;
            txtDilutionFactor.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblInfoExternalCounter
            // 
            lblInfoExternalCounter.AutoSize = true;
            lblInfoExternalCounter.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblInfoExternalCounter.Location = new System.Drawing.Point(7, 3);
            lblInfoExternalCounter.Name = "lblInfoExternalCounter";
            lblInfoExternalCounter.Size = new System.Drawing.Size(128, 15);
            lblInfoExternalCounter.TabIndex = 262;
            lblInfoExternalCounter.Text = "lblInfoExternalCounter";
            // 
            // lblComments
            // 
            lblComments.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblComments.AutoSize = true;
            lblComments.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblComments.Location = new System.Drawing.Point(4, 102);
            lblComments.Name = "lblComments";
            lblComments.Size = new System.Drawing.Size(51, 12);
            lblComments.TabIndex = 173;
            lblComments.Text = "Comments";
            // 
            // lblPlateIdentifier
            // 
            lblPlateIdentifier.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblPlateIdentifier.AutoSize = true;
            lblPlateIdentifier.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblPlateIdentifier.Location = new System.Drawing.Point(4, 45);
            lblPlateIdentifier.Name = "lblPlateIdentifier";
            lblPlateIdentifier.Size = new System.Drawing.Size(63, 12);
            lblPlateIdentifier.TabIndex = 170;
            lblPlateIdentifier.Text = "Plate identifier";
            // 
            // lblOperationData
            // 
            lblOperationData.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblOperationData.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, 0);
            lblOperationData.Location = new System.Drawing.Point(1, 29);
            lblOperationData.Name = "lblOperationData";
            lblOperationData.Size = new System.Drawing.Size(236, 14);
            lblOperationData.TabIndex = 169;
            lblOperationData.Text = "Operation Data";
            // 
            // txtPlateIdentifier
            // 
            txtPlateIdentifier.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txtPlateIdentifier.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txtPlateIdentifier.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtPlateIdentifier.Location = new System.Drawing.Point(101, 52);
            txtPlateIdentifier.Name = "txtPlateIdentifier";
            txtPlateIdentifier.Size = new System.Drawing.Size(136, 18);
            txtPlateIdentifier.TabIndex = 175;
            txtPlateIdentifier.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtComments
            // 
            txtComments.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txtComments.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            txtComments.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtComments.Location = new System.Drawing.Point(10, 117);
            txtComments.Multiline = true;
            txtComments.Name = "txtComments";
            txtComments.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            txtComments.Size = new System.Drawing.Size(227, 36);
            txtComments.TabIndex = 174;
            // 
            // lblResultsGroup
            // 
            lblResultsGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblResultsGroup.AutoSize = true;
            lblResultsGroup.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            lblResultsGroup.Location = new System.Drawing.Point(4, 173);
            lblResultsGroup.Name = "lblResultsGroup";
            lblResultsGroup.Size = new System.Drawing.Size(64, 12);
            lblResultsGroup.TabIndex = 162;
            lblResultsGroup.Text = "Results Group";
            lblResultsGroup.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblRunData
            // 
            lblRunData.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblRunData.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline);
            lblRunData.Location = new System.Drawing.Point(1, 156);
            lblRunData.Name = "lblRunData";
            lblRunData.Size = new System.Drawing.Size(236, 14);
            lblRunData.TabIndex = 161;
            lblRunData.Text = "Run Data";
            // 
            // cmbResultsGroup
            // 
            cmbResultsGroup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            cmbResultsGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbResultsGroup.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            cmbResultsGroup.FormattingEnabled = true;
            cmbResultsGroup.Location = new System.Drawing.Point(99, 179);
            cmbResultsGroup.Name = "cmbResultsGroup";
            cmbResultsGroup.Size = new System.Drawing.Size(136, 20);
            cmbResultsGroup.TabIndex = 163;
            // 
            // lblResults
            // 
            lblResults.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            lblResults.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline);
            lblResults.Location = new System.Drawing.Point(3, 292);
            lblResults.Name = "lblResults";
            lblResults.Size = new System.Drawing.Size(236, 14);
            lblResults.TabIndex = 157;
            lblResults.Text = "Results";
            // 
            // PanelCaption
            // 
            PanelCaption.Controls.Add(btnCloseUpToRoot);
            PanelCaption.Controls.Add(lblExternalCounter);
            PanelCaption.Dock = System.Windows.Forms.DockStyle.Top;
            PanelCaption.Location = new System.Drawing.Point(0, 0);
            PanelCaption.Name = "PanelCaption";
            PanelCaption.Size = new System.Drawing.Size(239, 34);
            PanelCaption.TabIndex = 164;
            // 
            // btnCloseUpToRoot
            // 
            btnCloseUpToRoot.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            btnCloseUpToRoot.Dock = System.Windows.Forms.DockStyle.Right;
            btnCloseUpToRoot.FlatAppearance.BorderSize = 0;
            btnCloseUpToRoot.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnCloseUpToRoot.Image = Properties.Resources.DiscardButton1;
            btnCloseUpToRoot.Location = new System.Drawing.Point(207, 0);
            btnCloseUpToRoot.Name = "btnCloseUpToRoot";
            btnCloseUpToRoot.Size = new System.Drawing.Size(32, 34);
            btnCloseUpToRoot.TabIndex = 261;
            btnCloseUpToRoot.UseVisualStyleBackColor = true;
            btnCloseUpToRoot.Click += btnCloseUpToRoot_Click;
            // 
            // lblExternalCounter
            // 
            lblExternalCounter.BackColor = System.Drawing.Color.White;
            lblExternalCounter.Dock = System.Windows.Forms.DockStyle.Left;
            lblExternalCounter.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            lblExternalCounter.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold);
            lblExternalCounter.Image = (System.Drawing.Image)resources.GetObject("lblExternalCounter.Image");
            lblExternalCounter.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            lblExternalCounter.Location = new System.Drawing.Point(0, 0);
            lblExternalCounter.Name = "lblExternalCounter";
            lblExternalCounter.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            lblExternalCounter.Size = new System.Drawing.Size(201, 34);
            lblExternalCounter.TabIndex = 159;
            lblExternalCounter.Text = "Manual Counting";
            lblExternalCounter.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ctrlColonyCountExternalCounter
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            BackColor = System.Drawing.Color.White;
            Controls.Add(tableLayoutPanel1);
            Controls.Add(PanelMain);
            Controls.Add(PanelCaption);
            Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            Name = "ctrlColonyCountExternalCounter";
            Size = new System.Drawing.Size(239, 621);
            tableLayoutPanel1.ResumeLayout(false);
            PanelMain.ResumeLayout(false);
            PanelMain.PerformLayout();
            PanelCaption.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion
        private System.Windows.Forms.Panel PanelCaption;
        private System.Windows.Forms.Button btnCloseUpToRoot;
        private System.Windows.Forms.Label lblExternalCounter;
        private System.Windows.Forms.Panel PanelMain;
        private System.Windows.Forms.Label lblComments;
        private System.Windows.Forms.Label lblPlateIdentifier;
        private System.Windows.Forms.Label lblOperationData;
        private System.Windows.Forms.TextBox txtPlateIdentifier;
        private System.Windows.Forms.TextBox txtComments;
        private System.Windows.Forms.Label lblResultsGroup;
        private System.Windows.Forms.Label lblRunData;
        private System.Windows.Forms.ComboBox cmbResultsGroup;
        private System.Windows.Forms.Label lblResults;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label lblInfoExternalCounter;
        private System.Windows.Forms.TextBox txtInoculatedVolume;
        private System.Windows.Forms.Label lblDilutionFactor;
        private System.Windows.Forms.Label lblInoculatedVolume;
        private System.Windows.Forms.TextBox txtDilutionFactor;
        private System.Windows.Forms.Label lblInoculationMode;
        private System.Windows.Forms.Label lblCount;
        private System.Windows.Forms.Label lblConcentration;
        private System.Windows.Forms.TextBox txtCFUml;
        private System.Windows.Forms.TextBox txtCount;
        private System.Windows.Forms.Label lblMethod;
        private System.Windows.Forms.ComboBox cmbInoculationMode;
        private System.Windows.Forms.ComboBox cmbMethod;
        private System.Windows.Forms.Button btnAccept;
    }
}
