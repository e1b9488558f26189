namespace NewAppFG2.CustomControls
{
    partial class ctrlVerification
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel PanelCaption;
        private System.Windows.Forms.Button btnCloseUpToRoot;
        private System.Windows.Forms.Label lblVerification;
        private System.Windows.Forms.Panel panelImagingDevice;
        private System.Windows.Forms.Label lblImagingDevice;
        private System.Windows.Forms.TextBox nextCalibrationBox;
        private System.Windows.Forms.Label nextCalibrationLabel;
        private System.Windows.Forms.TextBox lastCalibrationBox;
        private System.Windows.Forms.Label lblLastCalibrationDate;
        private System.Windows.Forms.Panel PanelVerificationData;
        private System.Windows.Forms.RadioButton rbWhiteOnBlack;
        private System.Windows.Forms.RadioButton rbBlackOnWhite;
        private System.Windows.Forms.Label lblVerificationData;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label lblDiscard;        
        private System.Windows.Forms.Button btnPlay;
        private System.Windows.Forms.Label lblAccept;
        private System.Windows.Forms.Panel PanelAdmissibleResults;
        private System.Windows.Forms.Label lblAdmissible3mm;
        private System.Windows.Forms.Label lblAdmissible2mm;
        private System.Windows.Forms.Label lblAdmissible1mm;
        private System.Windows.Forms.Label lblAdmissibleResults;
        private DialogTools.DataDialogPanel dataDialogPanel1;
        private System.Windows.Forms.TextBox txtLastVerificationDate;
        private System.Windows.Forms.Label lblLastVerification;
        private System.Windows.Forms.TextBox txtNextVerificationDate;
        private System.Windows.Forms.Label lblNextVerification;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.dataDialogPanel1 = new DialogTools.DataDialogPanel();
            this.PanelAdmissibleResults = new System.Windows.Forms.Panel();
            this.lblAdmissible3mm = new System.Windows.Forms.Label();
            this.lblAdmissible2mm = new System.Windows.Forms.Label();
            this.lblAdmissible1mm = new System.Windows.Forms.Label();
            this.lblAdmissibleResults = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblDiscard = new System.Windows.Forms.Label();
            this.lblAccept = new System.Windows.Forms.Label();
            this.btnPlay = new System.Windows.Forms.Button();
            this.PanelVerificationData = new System.Windows.Forms.Panel();
            this.rbWhiteOnBlack = new System.Windows.Forms.RadioButton();
            this.rbBlackOnWhite = new System.Windows.Forms.RadioButton();
            this.lblVerificationData = new System.Windows.Forms.Label();
            this.panelImagingDevice = new System.Windows.Forms.Panel();
            this.txtNextVerificationDate = new System.Windows.Forms.TextBox();
            this.lblNextVerification = new System.Windows.Forms.Label();
            this.txtLastVerificationDate = new System.Windows.Forms.TextBox();
            this.lblLastVerification = new System.Windows.Forms.Label();
            this.lblImagingDevice = new System.Windows.Forms.Label();
            this.nextCalibrationBox = new System.Windows.Forms.TextBox();
            this.nextCalibrationLabel = new System.Windows.Forms.Label();
            this.lastCalibrationBox = new System.Windows.Forms.TextBox();
            this.lblLastCalibrationDate = new System.Windows.Forms.Label();
            this.PanelCaption = new System.Windows.Forms.Panel();
            this.btnCloseUpToRoot = new System.Windows.Forms.Button();
            this.lblVerification = new System.Windows.Forms.Label();
            this.PanelAdmissibleResults.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.PanelVerificationData.SuspendLayout();
            this.panelImagingDevice.SuspendLayout();
            this.PanelCaption.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataDialogPanel1
            // 
            this.dataDialogPanel1.DataSource = null;
            this.dataDialogPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataDialogPanel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dataDialogPanel1.Location = new System.Drawing.Point(0, 371);            
            this.dataDialogPanel1.Name = "dataDialogPanel1";
            this.dataDialogPanel1.ShowConcentrationAndCountedVolume = true;
            this.dataDialogPanel1.Size = new System.Drawing.Size(239, 208);
            this.dataDialogPanel1.TabIndex = 169;
            // 
            // PanelAdmissibleResults
            // 
            this.PanelAdmissibleResults.Controls.Add(this.lblAdmissible3mm);
            this.PanelAdmissibleResults.Controls.Add(this.lblAdmissible2mm);
            this.PanelAdmissibleResults.Controls.Add(this.lblAdmissible1mm);
            this.PanelAdmissibleResults.Controls.Add(this.lblAdmissibleResults);
            this.PanelAdmissibleResults.Dock = System.Windows.Forms.DockStyle.Top;
            this.PanelAdmissibleResults.Location = new System.Drawing.Point(0, 298);
            this.PanelAdmissibleResults.Name = "PanelAdmissibleResults";
            this.PanelAdmissibleResults.Size = new System.Drawing.Size(239, 73);
            this.PanelAdmissibleResults.TabIndex = 168;
            // 
            // lblAdmissible3mm
            // 
            this.lblAdmissible3mm.AutoSize = true;
            this.lblAdmissible3mm.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAdmissible3mm.Location = new System.Drawing.Point(7, 54);
            this.lblAdmissible3mm.Name = "lblAdmissible3mm";
            this.lblAdmissible3mm.Size = new System.Drawing.Size(45, 15);
            this.lblAdmissible3mm.TabIndex = 215;
            this.lblAdmissible3mm.Text = "3 mm: ";
            // 
            // lblAdmissible2mm
            // 
            this.lblAdmissible2mm.AutoSize = true;
            this.lblAdmissible2mm.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAdmissible2mm.Location = new System.Drawing.Point(7, 39);
            this.lblAdmissible2mm.Name = "lblAdmissible2mm";
            this.lblAdmissible2mm.Size = new System.Drawing.Size(45, 15);
            this.lblAdmissible2mm.TabIndex = 214;
            this.lblAdmissible2mm.Text = "2 mm: ";

            // 
            // lblAdmissible1mm
            // 
            this.lblAdmissible1mm.AutoSize = true;
            this.lblAdmissible1mm.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAdmissible1mm.Location = new System.Drawing.Point(7, 24);
            this.lblAdmissible1mm.Name = "lblAdmissible1mm";
            this.lblAdmissible1mm.Size = new System.Drawing.Size(45, 15);
            this.lblAdmissible1mm.TabIndex = 213;
            this.lblAdmissible1mm.Text = "1 mm: ";

            // 
            // lblAdmissibleResults
            // 
            this.lblAdmissibleResults.AutoSize = true;
            this.lblAdmissibleResults.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAdmissibleResults.Location = new System.Drawing.Point(1, 5);
            this.lblAdmissibleResults.Name = "lblAdmissibleResults";
            this.lblAdmissibleResults.Size = new System.Drawing.Size(129, 15);
            this.lblAdmissibleResults.TabIndex = 212;
            this.lblAdmissibleResults.Text = "Admissible Results";

            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.White;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.Controls.Add(this.lblDiscard, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblAccept, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnPlay, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 579);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(239, 42);
            this.tableLayoutPanel1.TabIndex = 167;
            // 
            // lblDiscard
            // 
            this.lblDiscard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDiscard.Image = global::NewAppFG2.Properties.Resources.DiscardButton1;            
            this.lblDiscard.Location = new System.Drawing.Point(161, 0);
            this.lblDiscard.Name = "lblDiscard";
            this.lblDiscard.Size = new System.Drawing.Size(75, 42);
            this.lblDiscard.TabIndex = 162;
            this.lblDiscard.Click += new System.EventHandler(this.lblDiscard_Click);
            // 
            // lblAccept
            // 
            this.lblAccept.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblAccept.Image = global::NewAppFG2.Properties.Resources.AcceptButton1;            
            this.lblAccept.Location = new System.Drawing.Point(82, 0);
            this.lblAccept.Name = "lblAccept";
            this.lblAccept.Size = new System.Drawing.Size(73, 42);
            this.lblAccept.TabIndex = 159;
            this.lblAccept.Click += new System.EventHandler(this.lblAccept_Click);
            // 
            // btnPlay
            // 
            this.btnPlay.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnPlay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnPlay.FlatAppearance.BorderSize = 0;
            this.btnPlay.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPlay.Image = global::NewAppFG2.Properties.Resources.ApplyButton1;
            this.btnPlay.Location = new System.Drawing.Point(3, 3);
            this.btnPlay.Name = "btnPlay";
            this.btnPlay.Size = new System.Drawing.Size(73, 36);
            this.btnPlay.TabIndex = 262;
            this.btnPlay.UseVisualStyleBackColor = true;
            this.btnPlay.Click += new System.EventHandler(this.btnPlay_Click);
            // 
            // PanelVerificationData
            // 
            this.PanelVerificationData.Controls.Add(this.rbWhiteOnBlack);
            this.PanelVerificationData.Controls.Add(this.rbBlackOnWhite);
            this.PanelVerificationData.Controls.Add(this.lblVerificationData);
            this.PanelVerificationData.Dock = System.Windows.Forms.DockStyle.Top;
            this.PanelVerificationData.Location = new System.Drawing.Point(0, 235);
            this.PanelVerificationData.Name = "PanelVerificationData";
            this.PanelVerificationData.Size = new System.Drawing.Size(239, 63);
            this.PanelVerificationData.TabIndex = 166;
            // 
            // rbWhiteOnBlack
            // 
            this.rbWhiteOnBlack.AutoSize = true;            
            this.rbWhiteOnBlack.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbWhiteOnBlack.Location = new System.Drawing.Point(5, 44);
            this.rbWhiteOnBlack.Name = "rbWhiteOnBlack";
            this.rbWhiteOnBlack.Size = new System.Drawing.Size(226, 19);
            this.rbWhiteOnBlack.TabIndex = 224;
            this.rbWhiteOnBlack.Text = "White Colonies on Black Background";
            this.rbWhiteOnBlack.UseVisualStyleBackColor = true;
            // 
            // rbBlackOnWhite
            // 
            this.rbBlackOnWhite.AutoSize = true;            
            this.rbBlackOnWhite.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbBlackOnWhite.Location = new System.Drawing.Point(5, 23);
            this.rbBlackOnWhite.Name = "rbBlackOnWhite";
            this.rbBlackOnWhite.Size = new System.Drawing.Size(226, 19);
            this.rbBlackOnWhite.TabIndex = 223;
            this.rbBlackOnWhite.Text = "Black Colonies on White Background";
            this.rbBlackOnWhite.UseVisualStyleBackColor = true;
            // 
            // lblVerificationData
            // 
            this.lblVerificationData.AutoSize = true;
            this.lblVerificationData.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblVerificationData.Location = new System.Drawing.Point(1, 5);
            this.lblVerificationData.Name = "lblVerificationData";
            this.lblVerificationData.Size = new System.Drawing.Size(113, 15);
            this.lblVerificationData.TabIndex = 212;
            this.lblVerificationData.Text = "Verification Data";
            // 
            // panelImagingDevice
            // 
            this.panelImagingDevice.Controls.Add(this.txtNextVerificationDate);
            this.panelImagingDevice.Controls.Add(this.lblNextVerification);
            this.panelImagingDevice.Controls.Add(this.txtLastVerificationDate);
            this.panelImagingDevice.Controls.Add(this.lblLastVerification);
            this.panelImagingDevice.Controls.Add(this.lblImagingDevice);
            this.panelImagingDevice.Controls.Add(this.nextCalibrationBox);
            this.panelImagingDevice.Controls.Add(this.nextCalibrationLabel);
            this.panelImagingDevice.Controls.Add(this.lastCalibrationBox);
            this.panelImagingDevice.Controls.Add(this.lblLastCalibrationDate);
            this.panelImagingDevice.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelImagingDevice.Location = new System.Drawing.Point(0, 34);
            this.panelImagingDevice.Name = "panelImagingDevice";
            this.panelImagingDevice.Size = new System.Drawing.Size(239, 201);
            this.panelImagingDevice.TabIndex = 165;
            // 
            // txtNextVerificationDate
            // 
            this.txtNextVerificationDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtNextVerificationDate.BackColor = System.Drawing.Color.White;
            this.txtNextVerificationDate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtNextVerificationDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtNextVerificationDate.Location = new System.Drawing.Point(4, 148);
            this.txtNextVerificationDate.Name = "txtNextVerificationDate";
            this.txtNextVerificationDate.ReadOnly = true;
            this.txtNextVerificationDate.Size = new System.Drawing.Size(232, 21);
            this.txtNextVerificationDate.TabIndex = 215;
            this.txtNextVerificationDate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblNextVerification
            // 
            this.lblNextVerification.AutoSize = true;
            this.lblNextVerification.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNextVerification.Location = new System.Drawing.Point(2, 134);
            this.lblNextVerification.Name = "lblNextVerification";
            this.lblNextVerification.Size = new System.Drawing.Size(122, 15);
            this.lblNextVerification.TabIndex = 214;
            this.lblNextVerification.Text = "Due Verification Date";
            // 
            // txtLastVerificationDate
            // 
            this.txtLastVerificationDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLastVerificationDate.BackColor = System.Drawing.Color.White;
            this.txtLastVerificationDate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtLastVerificationDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtLastVerificationDate.Location = new System.Drawing.Point(4, 113);
            this.txtLastVerificationDate.Name = "txtLastVerificationDate";
            this.txtLastVerificationDate.ReadOnly = true;
            this.txtLastVerificationDate.Size = new System.Drawing.Size(232, 21);
            this.txtLastVerificationDate.TabIndex = 213;
            this.txtLastVerificationDate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblLastVerification
            // 
            this.lblLastVerification.AutoSize = true;
            this.lblLastVerification.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLastVerification.Location = new System.Drawing.Point(2, 98);
            this.lblLastVerification.Name = "lblLastVerification";
            this.lblLastVerification.Size = new System.Drawing.Size(122, 15);
            this.lblLastVerification.TabIndex = 212;
            this.lblLastVerification.Text = "Last Verification Date";
            // 
            // lblImagingDevice
            // 
            this.lblImagingDevice.AutoSize = true;
            this.lblImagingDevice.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblImagingDevice.Location = new System.Drawing.Point(2, 0);
            this.lblImagingDevice.Name = "lblImagingDevice";
            this.lblImagingDevice.Size = new System.Drawing.Size(106, 15);
            this.lblImagingDevice.TabIndex = 211;
            this.lblImagingDevice.Text = "Imaging Device";
            // 
            // nextCalibrationBox
            //
            this.nextCalibrationBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.nextCalibrationBox.BackColor = System.Drawing.Color.White;
            this.nextCalibrationBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.nextCalibrationBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.nextCalibrationBox.Location = new System.Drawing.Point(4, 69);
            this.nextCalibrationBox.Name = "nextCalibrationBox";
            this.nextCalibrationBox.ReadOnly = true;
            this.nextCalibrationBox.Size = new System.Drawing.Size(232, 21);
            this.nextCalibrationBox.TabIndex = 209;
            this.nextCalibrationBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // nextCalibrationLabel
            // 
            this.nextCalibrationLabel.AutoSize = true;
            this.nextCalibrationLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.nextCalibrationLabel.Location = new System.Drawing.Point(2, 55);
            this.nextCalibrationLabel.Name = "nextCalibrationLabel";
            this.nextCalibrationLabel.Size = new System.Drawing.Size(121, 15);
            this.nextCalibrationLabel.TabIndex = 208;
            this.nextCalibrationLabel.Text = "Due Calibration Date";
            // 
            // lastCalibrationBox
            // 
            this.lastCalibrationBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lastCalibrationBox.BackColor = System.Drawing.Color.White;
            this.lastCalibrationBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lastCalibrationBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lastCalibrationBox.Location = new System.Drawing.Point(4, 34);
            this.lastCalibrationBox.Name = "lastCalibrationBox";
            this.lastCalibrationBox.ReadOnly = true;
            this.lastCalibrationBox.Size = new System.Drawing.Size(232, 21);
            this.lastCalibrationBox.TabIndex = 207;
            this.lastCalibrationBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblLastCalibrationDate
            // 
            this.lblLastCalibrationDate.AutoSize = true;
            this.lblLastCalibrationDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLastCalibrationDate.Location = new System.Drawing.Point(2, 19);
            this.lblLastCalibrationDate.Name = "lblLastCalibrationDate";
            this.lblLastCalibrationDate.Size = new System.Drawing.Size(121, 15);
            this.lblLastCalibrationDate.TabIndex = 206;
            this.lblLastCalibrationDate.Text = "Last Calibration Date";
            // 
            // PanelCaption
            // 
            this.PanelCaption.Controls.Add(this.btnCloseUpToRoot);
            this.PanelCaption.Controls.Add(this.lblVerification);
            this.PanelCaption.Dock = System.Windows.Forms.DockStyle.Top;
            this.PanelCaption.Location = new System.Drawing.Point(0, 0);
            this.PanelCaption.Name = "PanelCaption";
            this.PanelCaption.Size = new System.Drawing.Size(239, 34);
            this.PanelCaption.TabIndex = 164;
            // 
            // btnCloseUpToRoot
            // 
            this.btnCloseUpToRoot.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCloseUpToRoot.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnCloseUpToRoot.FlatAppearance.BorderSize = 0;
            this.btnCloseUpToRoot.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCloseUpToRoot.Image = global::NewAppFG2.Properties.Resources.DiscardButton1;
            this.btnCloseUpToRoot.Location = new System.Drawing.Point(207, 0);
            this.btnCloseUpToRoot.Name = "btnCloseUpToRoot";
            this.btnCloseUpToRoot.Size = new System.Drawing.Size(32, 34);
            this.btnCloseUpToRoot.TabIndex = 261;
            this.btnCloseUpToRoot.UseVisualStyleBackColor = true;
            this.btnCloseUpToRoot.Click += new System.EventHandler(this.btnCloseUpToRoot_Click);
            // 
            // lblVerification
            // 
            this.lblVerification.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblVerification.BackColor = System.Drawing.Color.White;
            this.lblVerification.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblVerification.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold);
            this.lblVerification.Image = global::NewAppFG2.Properties.Resources.VerifyBar1;
            this.lblVerification.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblVerification.Location = new System.Drawing.Point(0, 0);
            this.lblVerification.Name = "lblVerification";
            this.lblVerification.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.lblVerification.Size = new System.Drawing.Size(201, 34);            
            this.lblVerification.TabIndex = 159;
            this.lblVerification.Text = "Verification";
            this.lblVerification.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ctrlVerification
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.dataDialogPanel1);
            this.Controls.Add(this.PanelAdmissibleResults);
            this.Controls.Add(this.tableLayoutPanel1);            
            this.Controls.Add(this.PanelVerificationData);
            this.Controls.Add(this.panelImagingDevice);
            this.Controls.Add(this.PanelCaption);
            this.Name = "ctrlVerification";
            this.Size = new System.Drawing.Size(239, 621);
            this.PanelAdmissibleResults.ResumeLayout(false);
            this.PanelAdmissibleResults.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.PanelVerificationData.ResumeLayout(false);
            this.PanelVerificationData.PerformLayout();
            this.panelImagingDevice.ResumeLayout(false);
            this.panelImagingDevice.PerformLayout();
            this.PanelCaption.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
