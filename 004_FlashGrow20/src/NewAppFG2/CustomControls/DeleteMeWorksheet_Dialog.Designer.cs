using System.Drawing;

namespace NewAppFG2.CustomControls
{
    partial class DeleteMeWorksheet_Dialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
		
		private DialogTools.DataDialogPanel dataDialogPanel1;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeleteMeWorksheet_Dialog));
            this.dataDialogPanel1 = new DialogTools.DataDialogPanel();
            this.Panel_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.lblDiscard = new System.Windows.Forms.Label();
            this.lblAccept = new System.Windows.Forms.Label();
            this.lblPlay = new System.Windows.Forms.Label();
            this.PanelMain = new System.Windows.Forms.Panel();
            this.lblCurrentMethodName = new System.Windows.Forms.Label();
            this.lblCurrentPlateId = new System.Windows.Forms.Label();
            this.resultGroupLabel = new System.Windows.Forms.Label();
            this.dilutionFactorLabel = new System.Windows.Forms.Label();
            this.spiralModeLabel = new System.Windows.Forms.Label();
            this.btnDelete = new System.Windows.Forms.Button();
            this.inoculatedVolumeLabel = new System.Windows.Forms.Label();
            this.txtDilutionFactor = new System.Windows.Forms.TextBox();
            this.txtInoculatedVolume = new System.Windows.Forms.TextBox();
            this.txtValidArea = new System.Windows.Forms.TextBox();
            this.remarksLabel = new System.Windows.Forms.Label();
            this.remarksBox = new System.Windows.Forms.TextBox();
            this.btnExportWorksheet = new System.Windows.Forms.Button();
            this.btnImportWorksheet = new System.Windows.Forms.Button();
            this.btnEditWorksheet = new System.Windows.Forms.Button();
            this.lblWorksheetName = new System.Windows.Forms.Label();
            this.btnCreateWorksheet = new System.Windows.Forms.Button();
            this.dgWorksheet = new System.Windows.Forms.DataGridView();
            this.lblValidArea = new System.Windows.Forms.Label();
            this.spiralModeCombo = new System.Windows.Forms.ComboBox();
            this.resultsGroupCombo = new System.Windows.Forms.ComboBox();
            this.btnReadWorksheet = new System.Windows.Forms.Button();
            this.txtCurrentPlateId = new System.Windows.Forms.TextBox();
            this.txtCurrentMethodName = new System.Windows.Forms.TextBox();
            this.PanelCaption = new System.Windows.Forms.Panel();
            this.lblWorksheetOperation = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.Panel_tableLayoutPanel.SuspendLayout();
            this.PanelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgWorksheet)).BeginInit();
            this.PanelCaption.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataDialogPanel1
            // 
            this.dataDialogPanel1.DataSource = null;
            this.dataDialogPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataDialogPanel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dataDialogPanel1.Location = new System.Drawing.Point(0, 475);
            this.dataDialogPanel1.Name = "dataDialogPanel1";
            this.dataDialogPanel1.ShowConcentrationAndCountedVolume = true;
            this.dataDialogPanel1.Size = new System.Drawing.Size(239, 104);
            this.dataDialogPanel1.TabIndex = 261;
            // 
            // Panel_tableLayoutPanel
            // 
            this.Panel_tableLayoutPanel.BackColor = System.Drawing.Color.White;
            this.Panel_tableLayoutPanel.ColumnCount = 3;
            this.Panel_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.Panel_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.Panel_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.Panel_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.Panel_tableLayoutPanel.Controls.Add(this.lblDiscard, 2, 0);
            this.Panel_tableLayoutPanel.Controls.Add(this.lblAccept, 1, 0);
            this.Panel_tableLayoutPanel.Controls.Add(this.lblPlay, 0, 0);
            this.Panel_tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.Panel_tableLayoutPanel.Location = new System.Drawing.Point(0, 579);
            this.Panel_tableLayoutPanel.Name = "Panel_tableLayoutPanel";
            this.Panel_tableLayoutPanel.RowCount = 1;
            this.Panel_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.Panel_tableLayoutPanel.Size = new System.Drawing.Size(239, 42);
            this.Panel_tableLayoutPanel.TabIndex = 262;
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
            // lblPlay
            // 
            this.lblPlay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblPlay.Image = global::NewAppFG2.Properties.Resources.ApplyButton1;
            this.lblPlay.Location = new System.Drawing.Point(3, 0);
            this.lblPlay.Name = "lblPlay";
            this.lblPlay.Size = new System.Drawing.Size(73, 42);
            this.lblPlay.TabIndex = 160;
            this.lblPlay.Click += new System.EventHandler(this.lblPlay_Click);
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.lblCurrentMethodName);
            this.PanelMain.Controls.Add(this.lblCurrentPlateId);
            this.PanelMain.Controls.Add(this.resultGroupLabel);
            this.PanelMain.Controls.Add(this.dilutionFactorLabel);
            this.PanelMain.Controls.Add(this.spiralModeLabel);
            this.PanelMain.Controls.Add(this.btnDelete);
            this.PanelMain.Controls.Add(this.inoculatedVolumeLabel);
            this.PanelMain.Controls.Add(this.txtDilutionFactor);
            this.PanelMain.Controls.Add(this.txtInoculatedVolume);
            this.PanelMain.Controls.Add(this.txtValidArea);
            this.PanelMain.Controls.Add(this.remarksLabel);
            this.PanelMain.Controls.Add(this.remarksBox);
            this.PanelMain.Controls.Add(this.btnExportWorksheet);
            this.PanelMain.Controls.Add(this.btnImportWorksheet);
            this.PanelMain.Controls.Add(this.btnEditWorksheet);
            this.PanelMain.Controls.Add(this.lblWorksheetName);
            this.PanelMain.Controls.Add(this.btnCreateWorksheet);
            this.PanelMain.Controls.Add(this.dgWorksheet);
            this.PanelMain.Controls.Add(this.lblValidArea);
            this.PanelMain.Controls.Add(this.spiralModeCombo);
            this.PanelMain.Controls.Add(this.resultsGroupCombo);
            this.PanelMain.Controls.Add(this.btnReadWorksheet);
            this.PanelMain.Controls.Add(this.txtCurrentPlateId);
            this.PanelMain.Controls.Add(this.txtCurrentMethodName);
            this.PanelMain.Dock = System.Windows.Forms.DockStyle.Top;
            this.PanelMain.Location = new System.Drawing.Point(0, 36);
            this.PanelMain.Name = "PanelMain";
            this.PanelMain.Size = new System.Drawing.Size(239, 439);
            this.PanelMain.TabIndex = 252;
            // 
            // lblCurrentMethodName
            // 
            this.lblCurrentMethodName.AutoSize = true;
            this.lblCurrentMethodName.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCurrentMethodName.Location = new System.Drawing.Point(9, 55);
            this.lblCurrentMethodName.Name = "lblCurrentMethodName";
            this.lblCurrentMethodName.Size = new System.Drawing.Size(100, 12);
            this.lblCurrentMethodName.TabIndex = 255;
            this.lblCurrentMethodName.Text = "Current Method Name:";
            // 
            // lblCurrentPlateId
            // 
            this.lblCurrentPlateId.AutoSize = true;
            this.lblCurrentPlateId.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCurrentPlateId.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblCurrentPlateId.Location = new System.Drawing.Point(10, 29);
            this.lblCurrentPlateId.Name = "lblCurrentPlateId";
            this.lblCurrentPlateId.Size = new System.Drawing.Size(74, 12);
            this.lblCurrentPlateId.TabIndex = 254;
            this.lblCurrentPlateId.Text = "Current Plate Id:";
            // 
            // resultGroupLabel
            // 
            this.resultGroupLabel.AutoSize = true;
            this.resultGroupLabel.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultGroupLabel.Location = new System.Drawing.Point(9, 154);
            this.resultGroupLabel.Name = "resultGroupLabel";
            this.resultGroupLabel.Size = new System.Drawing.Size(65, 12);
            this.resultGroupLabel.TabIndex = 259;
            this.resultGroupLabel.Text = "Results Group";
            // 
            // dilutionFactorLabel
            // 
            this.dilutionFactorLabel.AutoSize = true;
            this.dilutionFactorLabel.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dilutionFactorLabel.Location = new System.Drawing.Point(10, 206);
            this.dilutionFactorLabel.Name = "dilutionFactorLabel";
            this.dilutionFactorLabel.Size = new System.Drawing.Size(66, 12);
            this.dilutionFactorLabel.TabIndex = 262;
            this.dilutionFactorLabel.Text = "Dilution Factor";
            // 
            // spiralModeLabel
            // 
            this.spiralModeLabel.AutoSize = true;
            this.spiralModeLabel.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.spiralModeLabel.Location = new System.Drawing.Point(10, 180);
            this.spiralModeLabel.Name = "spiralModeLabel";
            this.spiralModeLabel.Size = new System.Drawing.Size(75, 12);
            this.spiralModeLabel.TabIndex = 263;
            this.spiralModeLabel.Text = "Inoculation Mode";
            // 
            // btnDelete
            // 
            this.btnDelete.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnDelete.Location = new System.Drawing.Point(7, 73);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(78, 23);
            this.btnDelete.TabIndex = 277;
            this.btnDelete.Text = global::NewAppFG2.Properties.Resources.Delete;
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // inoculatedVolumeLabel
            // 
            this.inoculatedVolumeLabel.AutoSize = true;
            this.inoculatedVolumeLabel.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.inoculatedVolumeLabel.Location = new System.Drawing.Point(9, 232);
            this.inoculatedVolumeLabel.Name = "inoculatedVolumeLabel";
            this.inoculatedVolumeLabel.Size = new System.Drawing.Size(96, 12);
            this.inoculatedVolumeLabel.TabIndex = 261;
            this.inoculatedVolumeLabel.Text = "Inoculate Volume (ml)";
            // 
            // txtDilutionFactor
            // 
            this.txtDilutionFactor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDilutionFactor.BackColor = System.Drawing.Color.White;
            this.txtDilutionFactor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDilutionFactor.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDilutionFactor.Location = new System.Drawing.Point(80, 203);
            this.txtDilutionFactor.Name = "txtDilutionFactor";
            this.txtDilutionFactor.Size = new System.Drawing.Size(155, 18);
            this.txtDilutionFactor.TabIndex = 276;
            this.txtDilutionFactor.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtInoculatedVolume
            // 
            this.txtInoculatedVolume.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtInoculatedVolume.BackColor = System.Drawing.Color.White;
            this.txtInoculatedVolume.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtInoculatedVolume.Enabled = false;
            this.txtInoculatedVolume.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtInoculatedVolume.Location = new System.Drawing.Point(80, 227);
            this.txtInoculatedVolume.Name = "txtInoculatedVolume";
            this.txtInoculatedVolume.Size = new System.Drawing.Size(155, 18);
            this.txtInoculatedVolume.TabIndex = 275;
            this.txtInoculatedVolume.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtValidArea
            // 
            this.txtValidArea.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtValidArea.BackColor = System.Drawing.Color.White;
            this.txtValidArea.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValidArea.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtValidArea.Location = new System.Drawing.Point(80, 414);
            this.txtValidArea.Name = "txtValidArea";
            this.txtValidArea.Size = new System.Drawing.Size(155, 18);
            this.txtValidArea.TabIndex = 274;
            this.txtValidArea.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // remarksLabel
            // 
            this.remarksLabel.AutoSize = true;
            this.remarksLabel.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.remarksLabel.Location = new System.Drawing.Point(4, 370);
            this.remarksLabel.Name = "remarksLabel";
            this.remarksLabel.Size = new System.Drawing.Size(51, 12);
            this.remarksLabel.TabIndex = 272;
            this.remarksLabel.Text = "Comments";
            // 
            // remarksBox
            // 
            this.remarksBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.remarksBox.BackColor = System.Drawing.Color.White;
            this.remarksBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.remarksBox.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.remarksBox.Location = new System.Drawing.Point(7, 385);
            this.remarksBox.Multiline = true;
            this.remarksBox.Name = "remarksBox";
            this.remarksBox.Size = new System.Drawing.Size(229, 27);
            this.remarksBox.TabIndex = 273;
            // 
            // btnExportWorksheet
            // 
            this.btnExportWorksheet.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnExportWorksheet.Location = new System.Drawing.Point(7, 118);
            this.btnExportWorksheet.Name = "btnExportWorksheet";
            this.btnExportWorksheet.Size = new System.Drawing.Size(78, 23);
            this.btnExportWorksheet.TabIndex = 271;
            this.btnExportWorksheet.Text = global::NewAppFG2.Properties.Resources.Export;
            this.btnExportWorksheet.UseVisualStyleBackColor = true;
            this.btnExportWorksheet.Click += new System.EventHandler(this.btnExportWorksheet_Click);
            // 
            // btnImportWorksheet
            // 
            this.btnImportWorksheet.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnImportWorksheet.Location = new System.Drawing.Point(7, 95);
            this.btnImportWorksheet.Name = "btnImportWorksheet";
            this.btnImportWorksheet.Size = new System.Drawing.Size(78, 23);
            this.btnImportWorksheet.TabIndex = 270;
            this.btnImportWorksheet.Text = global::NewAppFG2.Properties.Resources.Import;
            this.btnImportWorksheet.UseVisualStyleBackColor = true;
            this.btnImportWorksheet.Click += new System.EventHandler(this.btnImportWorksheet_Click);
            // 
            // btnEditWorksheet
            // 
            this.btnEditWorksheet.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEditWorksheet.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEditWorksheet.Location = new System.Drawing.Point(85, 118);
            this.btnEditWorksheet.Name = "btnEditWorksheet";
            this.btnEditWorksheet.Size = new System.Drawing.Size(151, 23);
            this.btnEditWorksheet.TabIndex = 269;
            this.btnEditWorksheet.Text = global::NewAppFG2.Properties.Resources.Edit;
            this.btnEditWorksheet.UseVisualStyleBackColor = true;
            this.btnEditWorksheet.Click += new System.EventHandler(this.btnEditWorksheet_Click);
            // 
            // lblWorksheetName
            // 
            this.lblWorksheetName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblWorksheetName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblWorksheetName.Location = new System.Drawing.Point(3, 2);
            this.lblWorksheetName.Name = "lblWorksheetName";
            this.lblWorksheetName.Size = new System.Drawing.Size(233, 24);
            this.lblWorksheetName.TabIndex = 268;
            this.lblWorksheetName.Text = "001";
            this.lblWorksheetName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnCreateWorksheet
            // 
            this.btnCreateWorksheet.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCreateWorksheet.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCreateWorksheet.Location = new System.Drawing.Point(85, 95);
            this.btnCreateWorksheet.Name = "btnCreateWorksheet";
            this.btnCreateWorksheet.Size = new System.Drawing.Size(151, 23);
            this.btnCreateWorksheet.TabIndex = 267;
            this.btnCreateWorksheet.Text = global::NewAppFG2.Properties.Resources.Create;
            this.btnCreateWorksheet.UseVisualStyleBackColor = true;
            this.btnCreateWorksheet.Click += new System.EventHandler(this.btnCreateWorksheet_Click);
            // 
            // dgWorksheet
            // 
            this.dgWorksheet.AllowUserToAddRows = false;
            this.dgWorksheet.AllowUserToDeleteRows = false;
            this.dgWorksheet.AllowUserToOrderColumns = true;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.Gainsboro;
            this.dgWorksheet.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dgWorksheet.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgWorksheet.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgWorksheet.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dgWorksheet.BackgroundColor = System.Drawing.Color.LightGray;
            this.dgWorksheet.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgWorksheet.Location = new System.Drawing.Point(7, 254);
            this.dgWorksheet.Name = "dgWorksheet";
            this.dgWorksheet.ReadOnly = true;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.LightGray;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgWorksheet.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dgWorksheet.RowHeadersVisible = false;
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.LightGray;
            this.dgWorksheet.RowsDefaultCellStyle = dataGridViewCellStyle3;
            this.dgWorksheet.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgWorksheet.Size = new System.Drawing.Size(229, 113);
            this.dgWorksheet.TabIndex = 266;
            // 
            // lblValidArea
            // 
            this.lblValidArea.AutoSize = true;
            this.lblValidArea.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblValidArea.Location = new System.Drawing.Point(11, 416);
            this.lblValidArea.Name = "lblValidArea";
            this.lblValidArea.Size = new System.Drawing.Size(63, 12);
            this.lblValidArea.TabIndex = 265;
            this.lblValidArea.Text = "Valid Area (%)";
            // 
            // spiralModeCombo
            // 
            this.spiralModeCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.spiralModeCombo.BackColor = System.Drawing.Color.White;
            this.spiralModeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.spiralModeCombo.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.spiralModeCombo.FormattingEnabled = true;
            this.spiralModeCombo.Location = new System.Drawing.Point(80, 177);
            this.spiralModeCombo.Name = "spiralModeCombo";
            this.spiralModeCombo.Size = new System.Drawing.Size(156, 20);
            this.spiralModeCombo.TabIndex = 264;
            // 
            // resultsGroupCombo
            // 
            this.resultsGroupCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.resultsGroupCombo.BackColor = System.Drawing.Color.White;
            this.resultsGroupCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.resultsGroupCombo.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.resultsGroupCombo.FormattingEnabled = true;
            this.resultsGroupCombo.Location = new System.Drawing.Point(80, 150);
            this.resultsGroupCombo.Name = "resultsGroupCombo";
            this.resultsGroupCombo.Size = new System.Drawing.Size(156, 20);
            this.resultsGroupCombo.TabIndex = 260;
            // 
            // btnReadWorksheet
            // 
            this.btnReadWorksheet.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnReadWorksheet.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnReadWorksheet.Location = new System.Drawing.Point(85, 72);
            this.btnReadWorksheet.Name = "btnReadWorksheet";
            this.btnReadWorksheet.Size = new System.Drawing.Size(150, 23);
            this.btnReadWorksheet.TabIndex = 258;
            this.btnReadWorksheet.Text = global::NewAppFG2.Properties.Resources.ReadWorksheet;
            this.btnReadWorksheet.UseVisualStyleBackColor = true;
            this.btnReadWorksheet.Click += new System.EventHandler(this.btnReadWorksheet_Click);
            // 
            // txtCurrentPlateId
            // 
            this.txtCurrentPlateId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCurrentPlateId.BackColor = System.Drawing.Color.White;
            this.txtCurrentPlateId.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtCurrentPlateId.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtCurrentPlateId.Location = new System.Drawing.Point(80, 29);
            this.txtCurrentPlateId.Name = "txtCurrentPlateId";
            this.txtCurrentPlateId.Size = new System.Drawing.Size(156, 18);
            this.txtCurrentPlateId.TabIndex = 257;
            this.txtCurrentPlateId.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtCurrentMethodName
            // 
            this.txtCurrentMethodName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCurrentMethodName.BackColor = System.Drawing.Color.White;
            this.txtCurrentMethodName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtCurrentMethodName.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtCurrentMethodName.Location = new System.Drawing.Point(80, 52);
            this.txtCurrentMethodName.Name = "txtCurrentMethodName";
            this.txtCurrentMethodName.ReadOnly = true;
            this.txtCurrentMethodName.Size = new System.Drawing.Size(156, 18);
            this.txtCurrentMethodName.TabIndex = 256;
            this.txtCurrentMethodName.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // PanelCaption
            // 
            this.PanelCaption.Controls.Add(this.lblWorksheetOperation);
            this.PanelCaption.Controls.Add(this.label1);
            this.PanelCaption.Dock = System.Windows.Forms.DockStyle.Top;
            this.PanelCaption.Location = new System.Drawing.Point(0, 0);
            this.PanelCaption.Name = "PanelCaption";
            this.PanelCaption.Size = new System.Drawing.Size(239, 36);
            this.PanelCaption.TabIndex = 253;
            // 
            // lblWorksheetOperation
            // 
            this.lblWorksheetOperation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblWorksheetOperation.BackColor = System.Drawing.Color.White;
            this.lblWorksheetOperation.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblWorksheetOperation.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold);
            this.lblWorksheetOperation.Image = ((System.Drawing.Image)(resources.GetObject("lblWorksheetOperation.Image")));
            this.lblWorksheetOperation.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblWorksheetOperation.Location = new System.Drawing.Point(2, 1);
            this.lblWorksheetOperation.Name = "lblWorksheetOperation";
            this.lblWorksheetOperation.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.lblWorksheetOperation.Size = new System.Drawing.Size(201, 34);
            this.lblWorksheetOperation.TabIndex = 252;
            this.lblWorksheetOperation.Text = "Worksheet Operation";
            this.lblWorksheetOperation.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Image = global::NewAppFG2.Properties.Resources.DiscardButton1;
            this.label1.Location = new System.Drawing.Point(205, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(32, 28);
            this.label1.TabIndex = 253;
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // DeleteMeWorksheet_Dialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.dataDialogPanel1);
            this.Controls.Add(this.Panel_tableLayoutPanel);
            this.Controls.Add(this.PanelMain);
            this.Controls.Add(this.PanelCaption);
            this.Name = "DeleteMeWorksheet_Dialog";
            this.Size = new System.Drawing.Size(239, 621);
            this.Panel_tableLayoutPanel.ResumeLayout(false);
            this.PanelMain.ResumeLayout(false);
            this.PanelMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgWorksheet)).EndInit();
            this.PanelCaption.ResumeLayout(false);
            this.ResumeLayout(false);

		}
        #endregion

        private System.Windows.Forms.Panel PanelMain;
        private System.Windows.Forms.Label inoculatedVolumeLabel;
        private System.Windows.Forms.TextBox txtDilutionFactor;
        private System.Windows.Forms.TextBox txtInoculatedVolume;
        private System.Windows.Forms.TextBox txtValidArea;
        private System.Windows.Forms.Label remarksLabel;
        private System.Windows.Forms.TextBox remarksBox;
        private System.Windows.Forms.Button btnExportWorksheet;
        private System.Windows.Forms.Button btnImportWorksheet;
        private System.Windows.Forms.Button btnEditWorksheet;
        private System.Windows.Forms.Label lblWorksheetName;
        private System.Windows.Forms.Button btnCreateWorksheet;
        private System.Windows.Forms.DataGridView dgWorksheet;
        private System.Windows.Forms.Label lblValidArea;
        private System.Windows.Forms.ComboBox spiralModeCombo;
        private System.Windows.Forms.Label spiralModeLabel;
        private System.Windows.Forms.Label dilutionFactorLabel;
        private System.Windows.Forms.ComboBox resultsGroupCombo;
        private System.Windows.Forms.Label resultGroupLabel;
        private System.Windows.Forms.Button btnReadWorksheet;
        private System.Windows.Forms.TextBox txtCurrentPlateId;
        private System.Windows.Forms.TextBox txtCurrentMethodName;
        private System.Windows.Forms.Label lblCurrentMethodName;
        private System.Windows.Forms.Label lblCurrentPlateId;
        private System.Windows.Forms.Panel PanelCaption;
        private System.Windows.Forms.Label lblWorksheetOperation;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TableLayoutPanel Panel_tableLayoutPanel;
        private System.Windows.Forms.Label lblDiscard;
        private System.Windows.Forms.Label lblPlay;
        private System.Windows.Forms.Label lblAccept;
        private System.Windows.Forms.Button btnDelete;
    }
}
