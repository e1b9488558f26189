using System;
using System.Drawing;
using System.Windows.Forms;

namespace NewAppFG2.CustomControls
{
    partial class ctrlColonyCount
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctrlColonyCount));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            this.PanelCaption = new System.Windows.Forms.Panel();
            this.btnCloseUpToRoot = new System.Windows.Forms.Button();
            this.lblColonyCount = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblDiscard = new System.Windows.Forms.Label();
            this.lblSettings = new System.Windows.Forms.Label();
            this.btnPlay = new System.Windows.Forms.Button();
            this.lblAccept = new System.Windows.Forms.Label();
            this.PanelMain = new System.Windows.Forms.Panel();
            this.tabCountRun = new System.Windows.Forms.TabControl();
            this.tabPageOperationData = new System.Windows.Forms.TabPage();
            this.panelOperationDataTab = new System.Windows.Forms.Panel();
            this.gbOperationData = new System.Windows.Forms.GroupBox();
            this.txtMethodDescription = new System.Windows.Forms.TextBox();
            this.lblComments = new System.Windows.Forms.Label();
            this.lblMethod = new System.Windows.Forms.Label();
            this.navPlateIdentifier = new NewAppFG2.CustomControls.BindingNavigatorEx();
            this.txtPlateIdentifier = new System.Windows.Forms.TextBox();
            this.lblPlateIdentifier = new System.Windows.Forms.Label();
            this.cmbMethod = new System.Windows.Forms.ComboBox();
            this.txtComments = new System.Windows.Forms.TextBox();
            this.gbRunData = new System.Windows.Forms.GroupBox();
            this.txtSmoothing = new System.Windows.Forms.NumericUpDown();
            this.lblSmoothing = new System.Windows.Forms.Label();
            this.btnCreateResultsGroup = new System.Windows.Forms.Button();
            this.btnMakeInputValuesPersistents = new System.Windows.Forms.Button();
            this.btnReload = new System.Windows.Forms.Button();
            this.plateDiameterLabel = new System.Windows.Forms.Label();
            this.plateDiameterUpDown = new System.Windows.Forms.NumericUpDown();
            this.txtInoculatedVolume = new System.Windows.Forms.TextBox();
            this.lblInoculationMode = new System.Windows.Forms.Label();
            this.lblResultsGroup = new System.Windows.Forms.Label();
            this.cmbInoculationMode = new System.Windows.Forms.ComboBox();
            this.cmbResultsGroup = new System.Windows.Forms.ComboBox();
            this.lblDilutionFactor = new System.Windows.Forms.Label();
            this.lblInoculatedVolume = new System.Windows.Forms.Label();
            this.txtDilutionFactor = new System.Windows.Forms.TextBox();
            this.tabPageResults = new System.Windows.Forms.TabPage();
            this.panelResultsTab = new System.Windows.Forms.Panel();
            this.lblComments_2 = new System.Windows.Forms.Label();
            this.txtComments_2 = new System.Windows.Forms.TextBox();
            this.gbResults = new System.Windows.Forms.GroupBox();
            this.lblValidArea = new System.Windows.Forms.Label();
            this.txtValidArea = new System.Windows.Forms.TextBox();
            this.dataDialogPanel1 = new DialogTools.DataDialogPanel();
            this.lbl_PlateIdentifier_2 = new System.Windows.Forms.Label();
            this.txtPlateIdentifier_copy = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.scbClassMarkColor = new DialogTools.SingleColorBox();
            this.btnSelectClassMarkColor = new System.Windows.Forms.Label();
            this.lblClassMarkColor = new System.Windows.Forms.Label();
            this.thrToBackBar = new System.Windows.Forms.TrackBar();
            this.tbAbsoluteMinDiameter = new System.Windows.Forms.TrackBar();
            this.lblAbsoluteMinDiameter = new System.Windows.Forms.Label();
            this.thrToBackLabel = new System.Windows.Forms.Label();
            this.tabRemote = new System.Windows.Forms.TabPage();
            this.panelRemoteTab = new System.Windows.Forms.Panel();
            this.gbWorksheetManagement = new System.Windows.Forms.GroupBox();
            this.lblWorksheetName = new System.Windows.Forms.Label();
            this.dgWorksheet = new System.Windows.Forms.DataGridView();
            this.srcWorksheet = new System.Windows.Forms.BindingSource(this.components);
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnExportWorksheet = new System.Windows.Forms.Button();
            this.btnImportWorksheet = new System.Windows.Forms.Button();
            this.btnEditWorksheet = new System.Windows.Forms.Button();
            this.btnCreateWorksheet = new System.Windows.Forms.Button();
            this.btnReadWorksheet = new System.Windows.Forms.Button();
            this.gbRemoteInputMode = new System.Windows.Forms.GroupBox();
            this.rbWorksheet = new System.Windows.Forms.RadioButton();
            this.rbInputFolder = new System.Windows.Forms.RadioButton();
            this.chkRemoteInputMode = new System.Windows.Forms.CheckBox();
            this.PanelCaption.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.PanelMain.SuspendLayout();
            this.tabCountRun.SuspendLayout();
            this.tabPageOperationData.SuspendLayout();
            this.panelOperationDataTab.SuspendLayout();
            this.gbOperationData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.navPlateIdentifier)).BeginInit();
            this.gbRunData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtSmoothing)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.plateDiameterUpDown)).BeginInit();
            this.tabPageResults.SuspendLayout();
            this.panelResultsTab.SuspendLayout();
            this.gbResults.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.thrToBackBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbAbsoluteMinDiameter)).BeginInit();
            this.tabRemote.SuspendLayout();
            this.panelRemoteTab.SuspendLayout();
            this.gbWorksheetManagement.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgWorksheet)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.srcWorksheet)).BeginInit();
            this.gbRemoteInputMode.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelCaption
            // 
            this.PanelCaption.Controls.Add(this.btnCloseUpToRoot);
            this.PanelCaption.Controls.Add(this.lblColonyCount);
            this.PanelCaption.Dock = System.Windows.Forms.DockStyle.Top;
            this.PanelCaption.Location = new System.Drawing.Point(0, 0);
            this.PanelCaption.Name = "PanelCaption";
            this.PanelCaption.Size = new System.Drawing.Size(440, 34);
            this.PanelCaption.TabIndex = 163;
            // 
            // btnCloseUpToRoot
            // 
            this.btnCloseUpToRoot.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnCloseUpToRoot.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnCloseUpToRoot.FlatAppearance.BorderSize = 0;
            this.btnCloseUpToRoot.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCloseUpToRoot.Image = global::NewAppFG2.Properties.Resources.DiscardButton1;
            this.btnCloseUpToRoot.Location = new System.Drawing.Point(408, 0);
            this.btnCloseUpToRoot.Name = "btnCloseUpToRoot";
            this.btnCloseUpToRoot.Size = new System.Drawing.Size(32, 34);
            this.btnCloseUpToRoot.TabIndex = 261;
            this.btnCloseUpToRoot.UseVisualStyleBackColor = true;
            this.btnCloseUpToRoot.Click += new System.EventHandler(this.btnCloseUpToRoot_Click);
            // 
            // lblColonyCount
            // 
            this.lblColonyCount.BackColor = System.Drawing.Color.White;
            this.lblColonyCount.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblColonyCount.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblColonyCount.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblColonyCount.Image = ((System.Drawing.Image)(resources.GetObject("lblColonyCount.Image")));
            this.lblColonyCount.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblColonyCount.Location = new System.Drawing.Point(0, 0);
            this.lblColonyCount.Name = "lblColonyCount";
            this.lblColonyCount.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.lblColonyCount.Size = new System.Drawing.Size(236, 34);
            this.lblColonyCount.TabIndex = 159;
            this.lblColonyCount.Text = "Colony Count";
            this.lblColonyCount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.White;
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.Controls.Add(this.lblDiscard, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblSettings, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnPlay, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblAccept, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 778);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(440, 42);
            this.tableLayoutPanel1.TabIndex = 160;
            this.tableLayoutPanel1.Paint += new System.Windows.Forms.PaintEventHandler(this.tableLayoutPanel1_Paint);
            // 
            // lblDiscard
            // 
            this.lblDiscard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDiscard.Image = global::NewAppFG2.Properties.Resources.DiscardButton1;
            this.lblDiscard.Location = new System.Drawing.Point(223, 0);
            this.lblDiscard.Name = "lblDiscard";
            this.lblDiscard.Size = new System.Drawing.Size(104, 42);
            this.lblDiscard.TabIndex = 162;
            this.lblDiscard.Click += new System.EventHandler(this.lblDiscard_Click);
            this.lblDiscard.MouseEnter += new System.EventHandler(this.lbl_MouseEnter);
            this.lblDiscard.MouseLeave += new System.EventHandler(this.lbl_MouseLeave);
            // 
            // lblSettings
            // 
            this.lblSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblSettings.Image = global::NewAppFG2.Properties.Resources.newProcess1;
            this.lblSettings.Location = new System.Drawing.Point(333, 0);
            this.lblSettings.Name = "lblSettings";
            this.lblSettings.Size = new System.Drawing.Size(104, 42);
            this.lblSettings.TabIndex = 161;
            this.lblSettings.Click += new System.EventHandler(this.lblSettings_Click);
            this.lblSettings.MouseEnter += new System.EventHandler(this.lbl_MouseEnter);
            this.lblSettings.MouseLeave += new System.EventHandler(this.lbl_MouseLeave);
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
            this.btnPlay.Size = new System.Drawing.Size(104, 36);
            this.btnPlay.TabIndex = 262;
            this.btnPlay.UseVisualStyleBackColor = true;
            this.btnPlay.Click += new System.EventHandler(this.btnPlay_Click);
            // 
            // lblAccept
            // 
            this.lblAccept.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblAccept.Image = global::NewAppFG2.Properties.Resources.AcceptButton1;
            this.lblAccept.Location = new System.Drawing.Point(113, 0);
            this.lblAccept.Name = "lblAccept";
            this.lblAccept.Size = new System.Drawing.Size(104, 42);
            this.lblAccept.TabIndex = 159;
            this.lblAccept.Click += new System.EventHandler(this.lblAccept_Click);
            this.lblAccept.MouseEnter += new System.EventHandler(this.lbl_MouseEnter);
            this.lblAccept.MouseLeave += new System.EventHandler(this.lbl_MouseLeave);
            // 
            // PanelMain
            // 
            this.PanelMain.AutoScroll = true;
            this.PanelMain.Controls.Add(this.tabCountRun);
            this.PanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelMain.Location = new System.Drawing.Point(0, 34);
            this.PanelMain.Name = "PanelMain";
            this.PanelMain.Size = new System.Drawing.Size(440, 744);
            this.PanelMain.TabIndex = 162;
            this.PanelMain.Visible = false;
            // 
            // tabCountRun
            // 
            this.tabCountRun.Controls.Add(this.tabPageOperationData);
            this.tabCountRun.Controls.Add(this.tabPageResults);
            this.tabCountRun.Controls.Add(this.tabRemote);
            this.tabCountRun.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabCountRun.Location = new System.Drawing.Point(0, 0);
            this.tabCountRun.Name = "tabCountRun";
            this.tabCountRun.SelectedIndex = 0;
            this.tabCountRun.Size = new System.Drawing.Size(440, 744);
            this.tabCountRun.TabIndex = 0;
            // 
            // tabPageOperationData
            // 
            this.tabPageOperationData.Controls.Add(this.panelOperationDataTab);
            this.tabPageOperationData.Location = new System.Drawing.Point(4, 22);
            this.tabPageOperationData.Name = "tabPageOperationData";
            this.tabPageOperationData.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageOperationData.Size = new System.Drawing.Size(432, 718);
            this.tabPageOperationData.TabIndex = 0;
            this.tabPageOperationData.Text = "Operation Data";
            this.tabPageOperationData.UseVisualStyleBackColor = true;
            // 
            // panelOperationDataTab
            // 
            this.panelOperationDataTab.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelOperationDataTab.AutoScroll = true;
            this.panelOperationDataTab.Controls.Add(this.gbOperationData);
            this.panelOperationDataTab.Controls.Add(this.gbRunData);
            this.panelOperationDataTab.Location = new System.Drawing.Point(-1, 0);
            this.panelOperationDataTab.Name = "panelOperationDataTab";
            this.panelOperationDataTab.Size = new System.Drawing.Size(433, 715);
            this.panelOperationDataTab.TabIndex = 0;
            // 
            // gbOperationData
            // 
            this.gbOperationData.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbOperationData.Controls.Add(this.txtMethodDescription);
            this.gbOperationData.Controls.Add(this.lblComments);
            this.gbOperationData.Controls.Add(this.lblMethod);
            this.gbOperationData.Controls.Add(this.navPlateIdentifier);
            this.gbOperationData.Controls.Add(this.txtPlateIdentifier);
            this.gbOperationData.Controls.Add(this.lblPlateIdentifier);
            this.gbOperationData.Controls.Add(this.cmbMethod);
            this.gbOperationData.Controls.Add(this.txtComments);
            this.gbOperationData.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbOperationData.Location = new System.Drawing.Point(4, 4);
            this.gbOperationData.Name = "gbOperationData";
            this.gbOperationData.Size = new System.Drawing.Size(426, 264);
            this.gbOperationData.TabIndex = 275;
            this.gbOperationData.TabStop = false;
            this.gbOperationData.Text = "ID. Values";
            // 
            // txtMethodDescription
            // 
            this.txtMethodDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMethodDescription.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtMethodDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtMethodDescription.Location = new System.Drawing.Point(3, 195);
            this.txtMethodDescription.Multiline = true;
            this.txtMethodDescription.Name = "txtMethodDescription";
            this.txtMethodDescription.ReadOnly = true;
            this.txtMethodDescription.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtMethodDescription.Size = new System.Drawing.Size(417, 56);
            this.txtMethodDescription.TabIndex = 182;
            // 
            // lblComments
            // 
            this.lblComments.AutoSize = true;
            this.lblComments.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblComments.Location = new System.Drawing.Point(30, 68);
            this.lblComments.Name = "lblComments";
            this.lblComments.Size = new System.Drawing.Size(106, 16);
            this.lblComments.TabIndex = 179;
            this.lblComments.Text = "Plate Comments";
            // 
            // lblMethod
            // 
            this.lblMethod.AutoSize = true;
            this.lblMethod.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMethod.Location = new System.Drawing.Point(30, 137);
            this.lblMethod.Name = "lblMethod";
            this.lblMethod.Size = new System.Drawing.Size(69, 20);
            this.lblMethod.TabIndex = 177;
            this.lblMethod.Text = "Method";
            // 
            // navPlateIdentifier
            // 
            this.navPlateIdentifier.AddNewItem = null;
            this.navPlateIdentifier.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.navPlateIdentifier.DeleteItem = null;
            this.navPlateIdentifier.Dock = System.Windows.Forms.DockStyle.None;
            this.navPlateIdentifier.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.navPlateIdentifier.Location = new System.Drawing.Point(177, 13);
            this.navPlateIdentifier.Name = "navPlateIdentifier";
            this.navPlateIdentifier.Size = new System.Drawing.Size(247, 25);
            this.navPlateIdentifier.TabIndex = 183;
            this.navPlateIdentifier.Visible = false;
            // 
            // txtPlateIdentifier
            // 
            this.txtPlateIdentifier.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPlateIdentifier.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtPlateIdentifier.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtPlateIdentifier.Location = new System.Drawing.Point(2, 39);
            this.txtPlateIdentifier.Name = "txtPlateIdentifier";
            this.txtPlateIdentifier.Size = new System.Drawing.Size(424, 26);
            this.txtPlateIdentifier.TabIndex = 181;
            this.txtPlateIdentifier.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblPlateIdentifier
            // 
            this.lblPlateIdentifier.AutoSize = true;
            this.lblPlateIdentifier.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPlateIdentifier.ForeColor = System.Drawing.Color.Red;
            this.lblPlateIdentifier.Location = new System.Drawing.Point(30, 19);
            this.lblPlateIdentifier.Name = "lblPlateIdentifier";
            this.lblPlateIdentifier.Size = new System.Drawing.Size(125, 20);
            this.lblPlateIdentifier.TabIndex = 176;
            this.lblPlateIdentifier.Text = "Plate identifier";
            // 
            // cmbMethod
            // 
            this.cmbMethod.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMethod.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbMethod.FormattingEnabled = true;
            this.cmbMethod.Location = new System.Drawing.Point(3, 159);
            this.cmbMethod.Name = "cmbMethod";
            this.cmbMethod.Size = new System.Drawing.Size(417, 28);
            this.cmbMethod.TabIndex = 178;
            // 
            // txtComments
            // 
            this.txtComments.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtComments.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtComments.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtComments.Location = new System.Drawing.Point(3, 87);
            this.txtComments.Multiline = true;
            this.txtComments.Name = "txtComments";
            this.txtComments.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtComments.Size = new System.Drawing.Size(417, 45);
            this.txtComments.TabIndex = 180;
            // 
            // gbRunData
            // 
            this.gbRunData.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbRunData.Controls.Add(this.txtSmoothing);
            this.gbRunData.Controls.Add(this.lblSmoothing);
            this.gbRunData.Controls.Add(this.btnCreateResultsGroup);
            this.gbRunData.Controls.Add(this.btnMakeInputValuesPersistents);
            this.gbRunData.Controls.Add(this.btnReload);
            this.gbRunData.Controls.Add(this.plateDiameterLabel);
            this.gbRunData.Controls.Add(this.plateDiameterUpDown);
            this.gbRunData.Controls.Add(this.txtInoculatedVolume);
            this.gbRunData.Controls.Add(this.lblInoculationMode);
            this.gbRunData.Controls.Add(this.lblResultsGroup);
            this.gbRunData.Controls.Add(this.cmbInoculationMode);
            this.gbRunData.Controls.Add(this.cmbResultsGroup);
            this.gbRunData.Controls.Add(this.lblDilutionFactor);
            this.gbRunData.Controls.Add(this.lblInoculatedVolume);
            this.gbRunData.Controls.Add(this.txtDilutionFactor);
            this.gbRunData.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbRunData.Location = new System.Drawing.Point(4, 270);
            this.gbRunData.Name = "gbRunData";
            this.gbRunData.Size = new System.Drawing.Size(426, 390);
            this.gbRunData.TabIndex = 274;
            this.gbRunData.TabStop = false;
            this.gbRunData.Text = "Input values";
            // 
            // txtSmoothing
            // 
            this.txtSmoothing.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSmoothing.Location = new System.Drawing.Point(3, 316);
            this.txtSmoothing.Name = "txtSmoothing";
            this.txtSmoothing.Size = new System.Drawing.Size(417, 22);
            this.txtSmoothing.TabIndex = 301;
            this.txtSmoothing.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtSmoothing.Visible = false;
            // 
            // lblSmoothing
            // 
            this.lblSmoothing.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSmoothing.AutoSize = true;
            this.lblSmoothing.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSmoothing.Location = new System.Drawing.Point(31, 297);
            this.lblSmoothing.Name = "lblSmoothing";
            this.lblSmoothing.Size = new System.Drawing.Size(110, 16);
            this.lblSmoothing.TabIndex = 283;
            this.lblSmoothing.Text = "Smoothing (0..10)";
            this.lblSmoothing.Visible = false;
            // 
            // btnCreateResultsGroup
            // 
            this.btnCreateResultsGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCreateResultsGroup.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCreateResultsGroup.Location = new System.Drawing.Point(150, 68);
            this.btnCreateResultsGroup.Name = "btnCreateResultsGroup";
            this.btnCreateResultsGroup.Size = new System.Drawing.Size(270, 34);
            this.btnCreateResultsGroup.TabIndex = 281;
            this.btnCreateResultsGroup.Text = "Create results group";
            this.btnCreateResultsGroup.UseVisualStyleBackColor = true;
            // 
            // btnMakeInputValuesPersistents
            // 
            this.btnMakeInputValuesPersistents.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMakeInputValuesPersistents.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnMakeInputValuesPersistents.Location = new System.Drawing.Point(288, 344);
            this.btnMakeInputValuesPersistents.Name = "btnMakeInputValuesPersistents";
            this.btnMakeInputValuesPersistents.Size = new System.Drawing.Size(132, 37);
            this.btnMakeInputValuesPersistents.TabIndex = 280;
            this.btnMakeInputValuesPersistents.Text = "Save";
            this.btnMakeInputValuesPersistents.UseVisualStyleBackColor = true;
            // 
            // btnReload
            // 
            this.btnReload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnReload.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnReload.Location = new System.Drawing.Point(150, 344);
            this.btnReload.Name = "btnReload";
            this.btnReload.Size = new System.Drawing.Size(132, 37);
            this.btnReload.TabIndex = 269;
            this.btnReload.Text = "Reload";
            this.btnReload.UseVisualStyleBackColor = true;
            // 
            // plateDiameterLabel
            // 
            this.plateDiameterLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.plateDiameterLabel.AutoSize = true;
            this.plateDiameterLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.plateDiameterLabel.Location = new System.Drawing.Point(30, 249);
            this.plateDiameterLabel.Name = "plateDiameterLabel";
            this.plateDiameterLabel.Size = new System.Drawing.Size(130, 16);
            this.plateDiameterLabel.TabIndex = 268;
            this.plateDiameterLabel.Text = "Plate Diameter (mm)";
            // 
            // plateDiameterUpDown
            // 
            this.plateDiameterUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.plateDiameterUpDown.BackColor = System.Drawing.Color.White;
            this.plateDiameterUpDown.DecimalPlaces = 2;
            this.plateDiameterUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.plateDiameterUpDown.Location = new System.Drawing.Point(3, 269);
            this.plateDiameterUpDown.Maximum = new decimal(new int[] {
            90,
            0,
            0,
            0});
            this.plateDiameterUpDown.Minimum = new decimal(new int[] {
            40,
            0,
            0,
            0});
            this.plateDiameterUpDown.Name = "plateDiameterUpDown";
            this.plateDiameterUpDown.Size = new System.Drawing.Size(417, 22);
            this.plateDiameterUpDown.TabIndex = 267;
            this.plateDiameterUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.plateDiameterUpDown.Value = new decimal(new int[] {
            85,
            0,
            0,
            0});
            // 
            // txtInoculatedVolume
            // 
            this.txtInoculatedVolume.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtInoculatedVolume.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtInoculatedVolume.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtInoculatedVolume.Location = new System.Drawing.Point(3, 224);
            this.txtInoculatedVolume.Name = "txtInoculatedVolume";
            this.txtInoculatedVolume.Size = new System.Drawing.Size(417, 22);
            this.txtInoculatedVolume.TabIndex = 262;
            this.txtInoculatedVolume.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblInoculationMode
            // 
            this.lblInoculationMode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInoculationMode.AutoSize = true;
            this.lblInoculationMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInoculationMode.Location = new System.Drawing.Point(30, 110);
            this.lblInoculationMode.Name = "lblInoculationMode";
            this.lblInoculationMode.Size = new System.Drawing.Size(110, 16);
            this.lblInoculationMode.TabIndex = 258;
            this.lblInoculationMode.Text = "Inoculation Mode";
            this.lblInoculationMode.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblResultsGroup
            // 
            this.lblResultsGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblResultsGroup.AutoSize = true;
            this.lblResultsGroup.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblResultsGroup.Location = new System.Drawing.Point(30, 22);
            this.lblResultsGroup.Name = "lblResultsGroup";
            this.lblResultsGroup.Size = new System.Drawing.Size(93, 16);
            this.lblResultsGroup.TabIndex = 256;
            this.lblResultsGroup.Text = "Results Group";
            this.lblResultsGroup.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmbInoculationMode
            // 
            this.cmbInoculationMode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbInoculationMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbInoculationMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbInoculationMode.FormattingEnabled = true;
            this.cmbInoculationMode.Location = new System.Drawing.Point(3, 130);
            this.cmbInoculationMode.Name = "cmbInoculationMode";
            this.cmbInoculationMode.Size = new System.Drawing.Size(417, 24);
            this.cmbInoculationMode.TabIndex = 259;
            // 
            // cmbResultsGroup
            // 
            this.cmbResultsGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbResultsGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbResultsGroup.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbResultsGroup.FormattingEnabled = true;
            this.cmbResultsGroup.Location = new System.Drawing.Point(3, 41);
            this.cmbResultsGroup.Name = "cmbResultsGroup";
            this.cmbResultsGroup.Size = new System.Drawing.Size(417, 24);
            this.cmbResultsGroup.TabIndex = 257;
            // 
            // lblDilutionFactor
            // 
            this.lblDilutionFactor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDilutionFactor.AutoSize = true;
            this.lblDilutionFactor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDilutionFactor.Location = new System.Drawing.Point(30, 159);
            this.lblDilutionFactor.Name = "lblDilutionFactor";
            this.lblDilutionFactor.Size = new System.Drawing.Size(93, 16);
            this.lblDilutionFactor.TabIndex = 260;
            this.lblDilutionFactor.Text = "Dilution Factor";
            this.lblDilutionFactor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblInoculatedVolume
            // 
            this.lblInoculatedVolume.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInoculatedVolume.AutoSize = true;
            this.lblInoculatedVolume.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInoculatedVolume.Location = new System.Drawing.Point(30, 204);
            this.lblInoculatedVolume.Name = "lblInoculatedVolume";
            this.lblInoculatedVolume.Size = new System.Drawing.Size(136, 16);
            this.lblInoculatedVolume.TabIndex = 261;
            this.lblInoculatedVolume.Text = "Inoculate Volume (ml)";
            this.lblInoculatedVolume.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtDilutionFactor
            // 
            this.txtDilutionFactor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDilutionFactor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtDilutionFactor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDilutionFactor.Location = new System.Drawing.Point(3, 178);
            this.txtDilutionFactor.Name = "txtDilutionFactor";
            this.txtDilutionFactor.Size = new System.Drawing.Size(417, 22);
            this.txtDilutionFactor.TabIndex = 255;
            this.txtDilutionFactor.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // tabPageResults
            // 
            this.tabPageResults.Controls.Add(this.panelResultsTab);
            this.tabPageResults.Location = new System.Drawing.Point(4, 22);
            this.tabPageResults.Name = "tabPageResults";
            this.tabPageResults.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageResults.Size = new System.Drawing.Size(432, 718);
            this.tabPageResults.TabIndex = 1;
            this.tabPageResults.Text = "Results";
            this.tabPageResults.UseVisualStyleBackColor = true;
            // 
            // panelResultsTab
            // 
            this.panelResultsTab.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelResultsTab.AutoScroll = true;
            this.panelResultsTab.Controls.Add(this.lblComments_2);
            this.panelResultsTab.Controls.Add(this.txtComments_2);
            this.panelResultsTab.Controls.Add(this.gbResults);
            this.panelResultsTab.Controls.Add(this.lbl_PlateIdentifier_2);
            this.panelResultsTab.Controls.Add(this.txtPlateIdentifier_copy);
            this.panelResultsTab.Controls.Add(this.groupBox1);
            this.panelResultsTab.Location = new System.Drawing.Point(3, 3);
            this.panelResultsTab.Name = "panelResultsTab";
            this.panelResultsTab.Size = new System.Drawing.Size(429, 709);
            this.panelResultsTab.TabIndex = 0;
            // 
            // lblComments_2
            // 
            this.lblComments_2.AutoSize = true;
            this.lblComments_2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblComments_2.Location = new System.Drawing.Point(33, 55);
            this.lblComments_2.Name = "lblComments_2";
            this.lblComments_2.Size = new System.Drawing.Size(106, 16);
            this.lblComments_2.TabIndex = 282;
            this.lblComments_2.Text = "Plate Comments";
            // 
            // txtComments_2
            // 
            this.txtComments_2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtComments_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtComments_2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtComments_2.Location = new System.Drawing.Point(6, 74);
            this.txtComments_2.Multiline = true;
            this.txtComments_2.Name = "txtComments_2";
            this.txtComments_2.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtComments_2.Size = new System.Drawing.Size(417, 45);
            this.txtComments_2.TabIndex = 283;
            // 
            // gbResults
            // 
            this.gbResults.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbResults.Controls.Add(this.lblValidArea);
            this.gbResults.Controls.Add(this.txtValidArea);
            this.gbResults.Controls.Add(this.dataDialogPanel1);
            this.gbResults.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbResults.Location = new System.Drawing.Point(1, 298);
            this.gbResults.Name = "gbResults";
            this.gbResults.Size = new System.Drawing.Size(413, 308);
            this.gbResults.TabIndex = 281;
            this.gbResults.TabStop = false;
            this.gbResults.Text = "Results";
            // 
            // lblValidArea
            // 
            this.lblValidArea.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblValidArea.AutoSize = true;
            this.lblValidArea.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblValidArea.Location = new System.Drawing.Point(2, 16);
            this.lblValidArea.Name = "lblValidArea";
            this.lblValidArea.Size = new System.Drawing.Size(119, 16);
            this.lblValidArea.TabIndex = 162;
            this.lblValidArea.Text = "Excluded Area (%)";
            this.lblValidArea.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtValidArea
            // 
            this.txtValidArea.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtValidArea.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtValidArea.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtValidArea.Location = new System.Drawing.Point(130, 19);
            this.txtValidArea.Name = "txtValidArea";
            this.txtValidArea.ReadOnly = true;
            this.txtValidArea.Size = new System.Drawing.Size(280, 22);
            this.txtValidArea.TabIndex = 163;
            this.txtValidArea.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // dataDialogPanel1
            // 
            this.dataDialogPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataDialogPanel1.DataSource = null;
            this.dataDialogPanel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dataDialogPanel1.Location = new System.Drawing.Point(5, 46);
            this.dataDialogPanel1.Name = "dataDialogPanel1";
            this.dataDialogPanel1.ShowConcentrationAndCountedVolume = true;
            this.dataDialogPanel1.Size = new System.Drawing.Size(402, 256);
            this.dataDialogPanel1.TabIndex = 164;
            // 
            // lbl_PlateIdentifier_2
            // 
            this.lbl_PlateIdentifier_2.AutoSize = true;
            this.lbl_PlateIdentifier_2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.lbl_PlateIdentifier_2.ForeColor = System.Drawing.Color.Red;
            this.lbl_PlateIdentifier_2.Location = new System.Drawing.Point(29, 4);
            this.lbl_PlateIdentifier_2.Name = "lbl_PlateIdentifier_2";
            this.lbl_PlateIdentifier_2.Size = new System.Drawing.Size(125, 20);
            this.lbl_PlateIdentifier_2.TabIndex = 279;
            this.lbl_PlateIdentifier_2.Text = "Plate identifier";
            // 
            // txtPlateIdentifier_copy
            // 
            this.txtPlateIdentifier_copy.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPlateIdentifier_copy.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtPlateIdentifier_copy.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.txtPlateIdentifier_copy.Location = new System.Drawing.Point(1, 24);
            this.txtPlateIdentifier_copy.Name = "txtPlateIdentifier_copy";
            this.txtPlateIdentifier_copy.Size = new System.Drawing.Size(405, 26);
            this.txtPlateIdentifier_copy.TabIndex = 280;
            this.txtPlateIdentifier_copy.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.scbClassMarkColor);
            this.groupBox1.Controls.Add(this.btnSelectClassMarkColor);
            this.groupBox1.Controls.Add(this.lblClassMarkColor);
            this.groupBox1.Controls.Add(this.thrToBackBar);
            this.groupBox1.Controls.Add(this.tbAbsoluteMinDiameter);
            this.groupBox1.Controls.Add(this.lblAbsoluteMinDiameter);
            this.groupBox1.Controls.Add(this.thrToBackLabel);
            this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.Location = new System.Drawing.Point(0, 153);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(413, 142);
            this.groupBox1.TabIndex = 278;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Run Input Values";
            // 
            // scbClassMarkColor
            // 
            this.scbClassMarkColor.AllowDrop = true;
            this.scbClassMarkColor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.scbClassMarkColor.BackColor = System.Drawing.Color.White;
            this.scbClassMarkColor.color = 0;
            this.scbClassMarkColor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.scbClassMarkColor.Location = new System.Drawing.Point(-1, 109);
            this.scbClassMarkColor.Name = "scbClassMarkColor";
            this.scbClassMarkColor.Size = new System.Drawing.Size(411, 21);
            this.scbClassMarkColor.TabIndex = 286;
            // 
            // btnSelectClassMarkColor
            // 
            this.btnSelectClassMarkColor.BackColor = System.Drawing.Color.White;
            this.btnSelectClassMarkColor.Image = global::NewAppFG2.Properties.Resources.newProcess_petit;
            this.btnSelectClassMarkColor.Location = new System.Drawing.Point(190, 93);
            this.btnSelectClassMarkColor.Name = "btnSelectClassMarkColor";
            this.btnSelectClassMarkColor.Size = new System.Drawing.Size(15, 15);
            this.btnSelectClassMarkColor.TabIndex = 285;
            // 
            // lblClassMarkColor
            // 
            this.lblClassMarkColor.AutoSize = true;
            this.lblClassMarkColor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblClassMarkColor.Location = new System.Drawing.Point(19, 92);
            this.lblClassMarkColor.Name = "lblClassMarkColor";
            this.lblClassMarkColor.Size = new System.Drawing.Size(168, 16);
            this.lblClassMarkColor.TabIndex = 284;
            this.lblClassMarkColor.Text = "Color de Marca de Colonia";
            // 
            // thrToBackBar
            // 
            this.thrToBackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.thrToBackBar.AutoSize = false;
            this.thrToBackBar.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.thrToBackBar.Location = new System.Drawing.Point(1, 31);
            this.thrToBackBar.Maximum = 100;
            this.thrToBackBar.Name = "thrToBackBar";
            this.thrToBackBar.Size = new System.Drawing.Size(409, 22);
            this.thrToBackBar.TabIndex = 280;
            this.thrToBackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this.thrToBackBar.Value = 50;
            // 
            // tbAbsoluteMinDiameter
            // 
            this.tbAbsoluteMinDiameter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbAbsoluteMinDiameter.AutoSize = false;
            this.tbAbsoluteMinDiameter.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.tbAbsoluteMinDiameter.LargeChange = 10;
            this.tbAbsoluteMinDiameter.Location = new System.Drawing.Point(3, 72);
            this.tbAbsoluteMinDiameter.Maximum = 100;
            this.tbAbsoluteMinDiameter.Name = "tbAbsoluteMinDiameter";
            this.tbAbsoluteMinDiameter.Size = new System.Drawing.Size(407, 22);
            this.tbAbsoluteMinDiameter.SmallChange = 5;
            this.tbAbsoluteMinDiameter.TabIndex = 282;
            this.tbAbsoluteMinDiameter.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // lblAbsoluteMinDiameter
            // 
            this.lblAbsoluteMinDiameter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblAbsoluteMinDiameter.AutoSize = true;
            this.lblAbsoluteMinDiameter.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAbsoluteMinDiameter.Location = new System.Drawing.Point(19, 57);
            this.lblAbsoluteMinDiameter.Name = "lblAbsoluteMinDiameter";
            this.lblAbsoluteMinDiameter.Size = new System.Drawing.Size(146, 16);
            this.lblAbsoluteMinDiameter.TabIndex = 283;
            this.lblAbsoluteMinDiameter.Text = "Absolute Min. Diameter";
            // 
            // thrToBackLabel
            // 
            this.thrToBackLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.thrToBackLabel.AutoSize = true;
            this.thrToBackLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.thrToBackLabel.Location = new System.Drawing.Point(19, 16);
            this.thrToBackLabel.Name = "thrToBackLabel";
            this.thrToBackLabel.Size = new System.Drawing.Size(75, 16);
            this.thrToBackLabel.TabIndex = 281;
            this.thrToBackLabel.Text = "Thr to back";
            // 
            // tabRemote
            // 
            this.tabRemote.Controls.Add(this.panelRemoteTab);
            this.tabRemote.Location = new System.Drawing.Point(4, 22);
            this.tabRemote.Name = "tabRemote";
            this.tabRemote.Size = new System.Drawing.Size(432, 718);
            this.tabRemote.TabIndex = 2;
            this.tabRemote.Text = "Remote";
            this.tabRemote.UseVisualStyleBackColor = true;
            // 
            // panelRemoteTab
            // 
            this.panelRemoteTab.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelRemoteTab.AutoScroll = true;
            this.panelRemoteTab.Controls.Add(this.gbWorksheetManagement);
            this.panelRemoteTab.Controls.Add(this.gbRemoteInputMode);
            this.panelRemoteTab.Controls.Add(this.chkRemoteInputMode);
            this.panelRemoteTab.Location = new System.Drawing.Point(3, 3);
            this.panelRemoteTab.Name = "panelRemoteTab";
            this.panelRemoteTab.Size = new System.Drawing.Size(426, 712);
            this.panelRemoteTab.TabIndex = 0;
            // 
            // gbWorksheetManagement
            // 
            this.gbWorksheetManagement.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbWorksheetManagement.Controls.Add(this.lblWorksheetName);
            this.gbWorksheetManagement.Controls.Add(this.dgWorksheet);
            this.gbWorksheetManagement.Controls.Add(this.btnDelete);
            this.gbWorksheetManagement.Controls.Add(this.btnExportWorksheet);
            this.gbWorksheetManagement.Controls.Add(this.btnImportWorksheet);
            this.gbWorksheetManagement.Controls.Add(this.btnEditWorksheet);
            this.gbWorksheetManagement.Controls.Add(this.btnCreateWorksheet);
            this.gbWorksheetManagement.Controls.Add(this.btnReadWorksheet);
            this.gbWorksheetManagement.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbWorksheetManagement.Location = new System.Drawing.Point(0, 96);
            this.gbWorksheetManagement.Name = "gbWorksheetManagement";
            this.gbWorksheetManagement.Size = new System.Drawing.Size(408, 502);
            this.gbWorksheetManagement.TabIndex = 5;
            this.gbWorksheetManagement.TabStop = false;
            this.gbWorksheetManagement.Text = "Worksheet management";
            // 
            // lblWorksheetName
            // 
            this.lblWorksheetName.Location = new System.Drawing.Point(14, 200);
            this.lblWorksheetName.Name = "lblWorksheetName";
            this.lblWorksheetName.Size = new System.Drawing.Size(179, 25);
            this.lblWorksheetName.TabIndex = 285;
            this.lblWorksheetName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // dgWorksheet
            // 
            this.dgWorksheet.AllowUserToAddRows = false;
            this.dgWorksheet.AllowUserToDeleteRows = false;
            this.dgWorksheet.AllowUserToOrderColumns = true;
            dataGridViewCellStyle4.BackColor = System.Drawing.Color.Gainsboro;
            this.dgWorksheet.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle4;
            this.dgWorksheet.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgWorksheet.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgWorksheet.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dgWorksheet.BackgroundColor = System.Drawing.Color.LightGray;
            this.dgWorksheet.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgWorksheet.DataSource = this.srcWorksheet;
            this.dgWorksheet.Location = new System.Drawing.Point(7, 234);
            this.dgWorksheet.Name = "dgWorksheet";
            this.dgWorksheet.ReadOnly = true;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle5.BackColor = System.Drawing.Color.LightGray;
            dataGridViewCellStyle5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle5.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle5.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle5.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgWorksheet.RowHeadersDefaultCellStyle = dataGridViewCellStyle5;
            this.dgWorksheet.RowHeadersVisible = false;
            dataGridViewCellStyle6.BackColor = System.Drawing.Color.LightGray;
            this.dgWorksheet.RowsDefaultCellStyle = dataGridViewCellStyle6;
            this.dgWorksheet.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgWorksheet.Size = new System.Drawing.Size(394, 262);
            this.dgWorksheet.TabIndex = 284;
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDelete.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnDelete.Location = new System.Drawing.Point(8, 73);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(395, 26);
            this.btnDelete.TabIndex = 283;
            this.btnDelete.Text = "Delete";
            this.btnDelete.UseVisualStyleBackColor = true;
            // 
            // btnExportWorksheet
            // 
            this.btnExportWorksheet.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExportWorksheet.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnExportWorksheet.Location = new System.Drawing.Point(7, 156);
            this.btnExportWorksheet.Name = "btnExportWorksheet";
            this.btnExportWorksheet.Size = new System.Drawing.Size(394, 26);
            this.btnExportWorksheet.TabIndex = 282;
            this.btnExportWorksheet.Text = "Export data";
            this.btnExportWorksheet.UseVisualStyleBackColor = true;
            // 
            // btnImportWorksheet
            // 
            this.btnImportWorksheet.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnImportWorksheet.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnImportWorksheet.Location = new System.Drawing.Point(8, 129);
            this.btnImportWorksheet.Name = "btnImportWorksheet";
            this.btnImportWorksheet.Size = new System.Drawing.Size(394, 26);
            this.btnImportWorksheet.TabIndex = 281;
            this.btnImportWorksheet.Text = "Import";
            this.btnImportWorksheet.UseVisualStyleBackColor = true;
            // 
            // btnEditWorksheet
            // 
            this.btnEditWorksheet.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEditWorksheet.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnEditWorksheet.Location = new System.Drawing.Point(7, 101);
            this.btnEditWorksheet.Name = "btnEditWorksheet";
            this.btnEditWorksheet.Size = new System.Drawing.Size(394, 26);
            this.btnEditWorksheet.TabIndex = 280;
            this.btnEditWorksheet.Text = "Edit";
            this.btnEditWorksheet.UseVisualStyleBackColor = true;
            // 
            // btnCreateWorksheet
            // 
            this.btnCreateWorksheet.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCreateWorksheet.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCreateWorksheet.Location = new System.Drawing.Point(7, 46);
            this.btnCreateWorksheet.Name = "btnCreateWorksheet";
            this.btnCreateWorksheet.Size = new System.Drawing.Size(395, 26);
            this.btnCreateWorksheet.TabIndex = 279;
            this.btnCreateWorksheet.Text = "Create";
            this.btnCreateWorksheet.UseVisualStyleBackColor = true;
            // 
            // btnReadWorksheet
            // 
            this.btnReadWorksheet.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnReadWorksheet.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnReadWorksheet.Location = new System.Drawing.Point(7, 19);
            this.btnReadWorksheet.Name = "btnReadWorksheet";
            this.btnReadWorksheet.Size = new System.Drawing.Size(395, 26);
            this.btnReadWorksheet.TabIndex = 278;
            this.btnReadWorksheet.Text = "Read worksheet";
            this.btnReadWorksheet.UseVisualStyleBackColor = true;
            // 
            // gbRemoteInputMode
            // 
            this.gbRemoteInputMode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbRemoteInputMode.Controls.Add(this.rbWorksheet);
            this.gbRemoteInputMode.Controls.Add(this.rbInputFolder);
            this.gbRemoteInputMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbRemoteInputMode.Location = new System.Drawing.Point(0, 26);
            this.gbRemoteInputMode.Name = "gbRemoteInputMode";
            this.gbRemoteInputMode.Size = new System.Drawing.Size(408, 67);
            this.gbRemoteInputMode.TabIndex = 4;
            this.gbRemoteInputMode.TabStop = false;
            this.gbRemoteInputMode.Text = "Remote Input Mode";
            // 
            // rbWorksheet
            // 
            this.rbWorksheet.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rbWorksheet.AutoSize = true;
            this.rbWorksheet.Checked = true;
            this.rbWorksheet.Location = new System.Drawing.Point(6, 42);
            this.rbWorksheet.Name = "rbWorksheet";
            this.rbWorksheet.Size = new System.Drawing.Size(83, 19);
            this.rbWorksheet.TabIndex = 1;
            this.rbWorksheet.TabStop = true;
            this.rbWorksheet.Text = "Worksheet";
            this.rbWorksheet.UseVisualStyleBackColor = true;
            // 
            // rbInputFolder
            // 
            this.rbInputFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rbInputFolder.AutoSize = true;
            this.rbInputFolder.Location = new System.Drawing.Point(6, 19);
            this.rbInputFolder.Name = "rbInputFolder";
            this.rbInputFolder.Size = new System.Drawing.Size(90, 19);
            this.rbInputFolder.TabIndex = 0;
            this.rbInputFolder.Text = "Input Folder";
            this.rbInputFolder.UseVisualStyleBackColor = true;
            // 
            // chkRemoteInputMode
            // 
            this.chkRemoteInputMode.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chkRemoteInputMode.AutoSize = true;
            this.chkRemoteInputMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkRemoteInputMode.Location = new System.Drawing.Point(7, 3);
            this.chkRemoteInputMode.Name = "chkRemoteInputMode";
            this.chkRemoteInputMode.Size = new System.Drawing.Size(135, 19);
            this.chkRemoteInputMode.TabIndex = 3;
            this.chkRemoteInputMode.Text = "Remote Input Mode";
            this.chkRemoteInputMode.UseVisualStyleBackColor = true;
            // 
            // ctrlColonyCount
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.PanelMain);
            this.Controls.Add(this.PanelCaption);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ctrlColonyCount";
            this.Size = new System.Drawing.Size(440, 820);
            this.PanelCaption.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.PanelMain.ResumeLayout(false);
            this.tabCountRun.ResumeLayout(false);
            this.tabPageOperationData.ResumeLayout(false);
            this.panelOperationDataTab.ResumeLayout(false);
            this.gbOperationData.ResumeLayout(false);
            this.gbOperationData.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.navPlateIdentifier)).EndInit();
            this.gbRunData.ResumeLayout(false);
            this.gbRunData.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtSmoothing)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.plateDiameterUpDown)).EndInit();
            this.tabPageResults.ResumeLayout(false);
            this.panelResultsTab.ResumeLayout(false);
            this.panelResultsTab.PerformLayout();
            this.gbResults.ResumeLayout(false);
            this.gbResults.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.thrToBackBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbAbsoluteMinDiameter)).EndInit();
            this.tabRemote.ResumeLayout(false);
            this.panelRemoteTab.ResumeLayout(false);
            this.panelRemoteTab.PerformLayout();
            this.gbWorksheetManagement.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgWorksheet)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.srcWorksheet)).EndInit();
            this.gbRemoteInputMode.ResumeLayout(false);
            this.gbRemoteInputMode.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel PanelCaption;
        private System.Windows.Forms.Button btnCloseUpToRoot;
        private System.Windows.Forms.Label lblColonyCount;
        private System.Windows.Forms.Panel PanelMain;        
        private System.Windows.Forms.Label plateDiameterLabel;
        private System.Windows.Forms.NumericUpDown plateDiameterUpDown;
        private System.Windows.Forms.GroupBox gbResults;
        private System.Windows.Forms.Label lblValidArea;
        private System.Windows.Forms.TextBox txtValidArea;
        private System.Windows.Forms.Button btnMakeInputValuesPersistents;
        private System.Windows.Forms.Button btnCreateResultsGroup;
        private System.Windows.Forms.Button btnPlay;
        private System.Windows.Forms.TextBox txtInoculatedVolume;
        private System.Windows.Forms.Label lblDilutionFactor;
        private System.Windows.Forms.Label lblInoculatedVolume;
        private System.Windows.Forms.Label lblInoculationMode;
        private System.Windows.Forms.Label lblResultsGroup;
        private System.Windows.Forms.ComboBox cmbInoculationMode;
        private System.Windows.Forms.ComboBox cmbResultsGroup;
        private System.Windows.Forms.TextBox txtDilutionFactor;
        private System.Windows.Forms.Button btnReload;
        private System.Windows.Forms.TabControl tabCountRun;
        private System.Windows.Forms.TabPage tabPageOperationData;
        private System.Windows.Forms.TabPage tabPageResults;
        private System.Windows.Forms.Panel panelOperationDataTab;
        private System.Windows.Forms.Panel panelResultsTab;
        private System.Windows.Forms.Label lblPlateIdentifier;
        private System.Windows.Forms.TextBox txtPlateIdentifier;
        public System.Windows.Forms.TrackBar thrToBackBar;
        private System.Windows.Forms.Label thrToBackLabel;
        public System.Windows.Forms.TrackBar tbAbsoluteMinDiameter;
        private System.Windows.Forms.Label lblAbsoluteMinDiameter;
        private System.Windows.Forms.Label lblAccept;
        private System.Windows.Forms.Label lblSettings;
        private System.Windows.Forms.BindingSource srcWorksheet;
        private NewAppFG2.CustomControls.BindingNavigatorEx navPlateIdentifier;
        private System.Windows.Forms.Label lblDiscard;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox cmbMethod;
        private System.Windows.Forms.GroupBox gbRunData;
        private System.Windows.Forms.Label lbl_PlateIdentifier_2;
        private System.Windows.Forms.TextBox txtPlateIdentifier_copy;
        private System.Windows.Forms.Label lblComments;
        private System.Windows.Forms.TextBox txtComments;
        private System.Windows.Forms.Label lblMethod;
        private System.Windows.Forms.Label lblComments_2;
        private System.Windows.Forms.TextBox txtComments_2;
        private DialogTools.DataDialogPanel dataDialogPanel1;
        private System.Windows.Forms.GroupBox gbOperationData;
        private System.Windows.Forms.TabPage tabRemote;
        private System.Windows.Forms.GroupBox gbWorksheetManagement;
        private System.Windows.Forms.DataGridView dgWorksheet;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnExportWorksheet;
        private System.Windows.Forms.Button btnImportWorksheet;
        private System.Windows.Forms.Button btnEditWorksheet;
        private System.Windows.Forms.Button btnCreateWorksheet;
        private System.Windows.Forms.Button btnReadWorksheet;
        private System.Windows.Forms.GroupBox gbRemoteInputMode;
        private System.Windows.Forms.RadioButton rbWorksheet;
        private System.Windows.Forms.RadioButton rbInputFolder;
        private System.Windows.Forms.CheckBox chkRemoteInputMode;
        private System.Windows.Forms.Panel panelRemoteTab;
        private System.Windows.Forms.Label lblWorksheetName;
        private System.Windows.Forms.TextBox txtMethodDescription;
        private System.Windows.Forms.Label lblClassMarkColor;
        private DialogTools.SingleColorBox scbClassMarkColor;
        private System.Windows.Forms.Label btnSelectClassMarkColor;
        private System.Windows.Forms.Label lblSmoothing;
        private System.Windows.Forms.NumericUpDown txtSmoothing;

        #region Graphical design

        private void tbAbsoluteMinDiameter_EnabledChanged(object sender, EventArgs e)
        {
            if (((Control)sender).Enabled)
            {
                ((Control)sender).BackColor = SystemColors.ControlLightLight;
            }
            else
            {
                ((Control)sender).BackColor = Color.LightPink;
            }
        }

        private void thrToBackBar_EnabledChanged(object sender, EventArgs e)
        {
            if (((Control)sender).Enabled)
            {
                ((Control)sender).BackColor = SystemColors.ControlLightLight;
            }
            else
            {
                ((Control)sender).BackColor = Color.LightPink;
            }
        }

        private void PanelMain_Click(object sender, EventArgs e)
        {
            AuxiliaryForms.CommonParameters cp = new AuxiliaryForms.CommonParameters(this.Context);
            cp.TopMost = true;
            cp.Show();
        }

        private void lbl_MouseLeave(object sender, EventArgs e)
        {
            ((Label)sender).BackColor = Color.White;
        }

        private void lbl_MouseEnter(object sender, EventArgs e)
        {
            ((Label)sender).BackColor = Color.FromArgb(217, 240, 241);
        }

        #endregion Graphical design
    }
}
