using System.Windows.Forms;

namespace NewAppFG2.CustomControls
{
    partial class ctrlEnvironment_System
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
            this.gbListSeparator = new System.Windows.Forms.GroupBox();
            this.txtListSeparator = new System.Windows.Forms.TextBox();
            this.lblUseThisListSeparator = new System.Windows.Forms.Label();
            this.chkUseSystemListSeparator = new System.Windows.Forms.CheckBox();
            this.txtTimeUntilSuspendByInactivity = new System.Windows.Forms.TextBox();
            this.lblTimeUntilSuspendByInactivity = new System.Windows.Forms.Label();
            this.chkForceNewCalibration = new System.Windows.Forms.CheckBox();
            this.chkAdmitOnlyStrongPasswords = new System.Windows.Forms.CheckBox();
            this.chkForceChangePasswordAfterExpired = new System.Windows.Forms.CheckBox();
            this.screenPpiBox = new System.Windows.Forms.TextBox();
            this.screenPpilabel = new System.Windows.Forms.Label();
            this.BtnReturnToParent = new System.Windows.Forms.Label();
            this.lblSystemOptions = new System.Windows.Forms.Label();
            this.lblTitle = new System.Windows.Forms.Label();
            this.BtnCloseUpToRoot = new System.Windows.Forms.Label();
            this.chkUseSystemDecimalSeparator = new System.Windows.Forms.CheckBox();
            this.lblUseThisDecimalSeparator = new System.Windows.Forms.Label();
            this.txtDecimalSeparator = new System.Windows.Forms.TextBox();
            this.gbDecimalPoint = new System.Windows.Forms.GroupBox();
            this.gbRemoteExport = new System.Windows.Forms.GroupBox();
            this.button1 = new System.Windows.Forms.Button();
            this.btnChooseRemoteExportFolder = new System.Windows.Forms.Label();
            this.txtExportResultsFolder = new System.Windows.Forms.TextBox();
            this.lblExportResultsFolder = new System.Windows.Forms.Label();
            this.chkExportResults = new System.Windows.Forms.CheckBox();
            this.gbRemoteInputFolder = new System.Windows.Forms.GroupBox();
            this.btnChooseRemoteInputFolder = new System.Windows.Forms.Label();
            this.txtRemoteInputFolderPath = new System.Windows.Forms.TextBox();
            this.lblRemoteInputFolder = new System.Windows.Forms.Label();
            this.gbValueLimits = new System.Windows.Forms.GroupBox();
            this.txtDilutionFactorUpperLimit = new System.Windows.Forms.TextBox();
            this.txtDilutionFactorLowerLimit = new System.Windows.Forms.TextBox();
            this.txtInoculatedVolumeUpperLimit = new System.Windows.Forms.TextBox();
            this.txtInoculatedVolumeLowerLimit = new System.Windows.Forms.TextBox();
            this.lblDilutionFactor = new System.Windows.Forms.Label();
            this.lblInoculatedVolume = new System.Windows.Forms.Label();
            this.txtCalibrationInterval = new System.Windows.Forms.TextBox();
            this.lblCalibrationInterval = new System.Windows.Forms.Label();
            this.txtPwdExpirationTime = new System.Windows.Forms.TextBox();
            this.lblPwdExpirationTime = new System.Windows.Forms.Label();
            this.txtVerificationsInterval = new System.Windows.Forms.TextBox();
            this.lblVerificationsInterval = new System.Windows.Forms.Label();
            this.chkForceVerifications = new System.Windows.Forms.CheckBox();
            this.chkIncludeImages = new System.Windows.Forms.CheckBox();
            this.gbListSeparator.SuspendLayout();
            this.gbDecimalPoint.SuspendLayout();
            this.gbRemoteExport.SuspendLayout();
            this.gbRemoteInputFolder.SuspendLayout();
            this.gbValueLimits.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbListSeparator
            // 
            this.gbListSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbListSeparator.Controls.Add(this.txtListSeparator);
            this.gbListSeparator.Controls.Add(this.lblUseThisListSeparator);
            this.gbListSeparator.Controls.Add(this.chkUseSystemListSeparator);
            this.gbListSeparator.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbListSeparator.Location = new System.Drawing.Point(3, 278);
            this.gbListSeparator.Name = "gbListSeparator";
            this.gbListSeparator.Size = new System.Drawing.Size(444, 90);
            this.gbListSeparator.TabIndex = 231;
            this.gbListSeparator.TabStop = false;
            this.gbListSeparator.Text = "List separator";
            // 
            // txtListSeparator
            // 
            this.txtListSeparator.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtListSeparator.Location = new System.Drawing.Point(6, 55);
            this.txtListSeparator.MaxLength = 1;
            this.txtListSeparator.Name = "txtListSeparator";
            this.txtListSeparator.Size = new System.Drawing.Size(26, 26);
            this.txtListSeparator.TabIndex = 2;
            // 
            // lblUseThisListSeparator
            // 
            this.lblUseThisListSeparator.AutoSize = true;
            this.lblUseThisListSeparator.Location = new System.Drawing.Point(6, 39);
            this.lblUseThisListSeparator.Name = "lblUseThisListSeparator";
            this.lblUseThisListSeparator.Size = new System.Drawing.Size(152, 14);
            this.lblUseThisListSeparator.TabIndex = 1;
            this.lblUseThisListSeparator.Text = "Use this char as list separator";
            // 
            // chkUseSystemListSeparator
            // 
            this.chkUseSystemListSeparator.AutoSize = true;
            this.chkUseSystemListSeparator.Checked = true;
            this.chkUseSystemListSeparator.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkUseSystemListSeparator.Location = new System.Drawing.Point(6, 19);
            this.chkUseSystemListSeparator.Name = "chkUseSystemListSeparator";
            this.chkUseSystemListSeparator.Size = new System.Drawing.Size(172, 18);
            this.chkUseSystemListSeparator.TabIndex = 0;
            this.chkUseSystemListSeparator.Text = "Get list separator from system";
            this.chkUseSystemListSeparator.UseVisualStyleBackColor = true;
            // 
            // txtTimeUntilSuspendByInactivity
            // 
            this.txtTimeUntilSuspendByInactivity.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTimeUntilSuspendByInactivity.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtTimeUntilSuspendByInactivity.Location = new System.Drawing.Point(119, 107);
            this.txtTimeUntilSuspendByInactivity.Name = "txtTimeUntilSuspendByInactivity";
            this.txtTimeUntilSuspendByInactivity.Size = new System.Drawing.Size(328, 18);
            this.txtTimeUntilSuspendByInactivity.TabIndex = 230;
            this.txtTimeUntilSuspendByInactivity.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblTimeUntilSuspendByInactivity
            // 
            this.lblTimeUntilSuspendByInactivity.AutoSize = true;
            this.lblTimeUntilSuspendByInactivity.Font = new System.Drawing.Font("Arial", 8.25F);
            this.lblTimeUntilSuspendByInactivity.Location = new System.Drawing.Point(4, 90);
            this.lblTimeUntilSuspendByInactivity.Name = "lblTimeUntilSuspendByInactivity";
            this.lblTimeUntilSuspendByInactivity.Size = new System.Drawing.Size(204, 14);
            this.lblTimeUntilSuspendByInactivity.TabIndex = 229;
            this.lblTimeUntilSuspendByInactivity.Text = "Time until suspend by inactivity (minutes)";
            // 
            // chkForceNewCalibration
            // 
            this.chkForceNewCalibration.AutoSize = true;
            this.chkForceNewCalibration.Checked = true;
            this.chkForceNewCalibration.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkForceNewCalibration.Font = new System.Drawing.Font("Arial", 8.25F);
            this.chkForceNewCalibration.Location = new System.Drawing.Point(3, 196);
            this.chkForceNewCalibration.Name = "chkForceNewCalibration";
            this.chkForceNewCalibration.Size = new System.Drawing.Size(201, 18);
            this.chkForceNewCalibration.TabIndex = 228;
            this.chkForceNewCalibration.Text = "Force new calibration when expires";
            this.chkForceNewCalibration.UseVisualStyleBackColor = true;
            // 
            // chkAdmitOnlyStrongPasswords
            // 
            this.chkAdmitOnlyStrongPasswords.AutoSize = true;
            this.chkAdmitOnlyStrongPasswords.Checked = true;
            this.chkAdmitOnlyStrongPasswords.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAdmitOnlyStrongPasswords.Font = new System.Drawing.Font("Arial", 8.25F);
            this.chkAdmitOnlyStrongPasswords.Location = new System.Drawing.Point(3, 172);
            this.chkAdmitOnlyStrongPasswords.Name = "chkAdmitOnlyStrongPasswords";
            this.chkAdmitOnlyStrongPasswords.Size = new System.Drawing.Size(172, 18);
            this.chkAdmitOnlyStrongPasswords.TabIndex = 227;
            this.chkAdmitOnlyStrongPasswords.Text = "Admit Only Strong Passwords";
            this.chkAdmitOnlyStrongPasswords.UseVisualStyleBackColor = true;
            // 
            // chkForceChangePasswordAfterExpired
            // 
            this.chkForceChangePasswordAfterExpired.AutoSize = true;
            this.chkForceChangePasswordAfterExpired.Checked = true;
            this.chkForceChangePasswordAfterExpired.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkForceChangePasswordAfterExpired.Font = new System.Drawing.Font("Arial", 8.25F);
            this.chkForceChangePasswordAfterExpired.Location = new System.Drawing.Point(3, 134);
            this.chkForceChangePasswordAfterExpired.Name = "chkForceChangePasswordAfterExpired";
            this.chkForceChangePasswordAfterExpired.Size = new System.Drawing.Size(219, 18);
            this.chkForceChangePasswordAfterExpired.TabIndex = 226;
            this.chkForceChangePasswordAfterExpired.Text = "Force Change Passwords After Expires";
            this.chkForceChangePasswordAfterExpired.UseVisualStyleBackColor = true;
            // 
            // screenPpiBox
            // 
            this.screenPpiBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.screenPpiBox.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.screenPpiBox.Location = new System.Drawing.Point(121, 69);
            this.screenPpiBox.Name = "screenPpiBox";
            this.screenPpiBox.Size = new System.Drawing.Size(326, 18);
            this.screenPpiBox.TabIndex = 225;
            this.screenPpiBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.screenPpiBox.Visible = false;
            // 
            // screenPpilabel
            // 
            this.screenPpilabel.AutoSize = true;
            this.screenPpilabel.Font = new System.Drawing.Font("Arial", 8.25F);
            this.screenPpilabel.Location = new System.Drawing.Point(3, 70);
            this.screenPpilabel.Name = "screenPpilabel";
            this.screenPpilabel.Size = new System.Drawing.Size(59, 14);
            this.screenPpilabel.TabIndex = 224;
            this.screenPpilabel.Text = "Screen ppi";
            this.screenPpilabel.Visible = false;
            // 
            // BtnReturnToParent
            // 
            this.BtnReturnToParent.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.BtnReturnToParent.Image = global::NewAppFG2.Properties.Resources.ReturnToParent;
            this.BtnReturnToParent.Location = new System.Drawing.Point(414, 32);
            this.BtnReturnToParent.Name = "BtnReturnToParent";
            this.BtnReturnToParent.Size = new System.Drawing.Size(39, 34);
            this.BtnReturnToParent.TabIndex = 196;
            this.BtnReturnToParent.Click += new System.EventHandler(this.BtnReturnToParent_Click);
            // 
            // lblSystemOptions
            // 
            this.lblSystemOptions.AutoSize = true;
            this.lblSystemOptions.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.lblSystemOptions.Location = new System.Drawing.Point(3, 42);
            this.lblSystemOptions.Name = "lblSystemOptions";
            this.lblSystemOptions.Size = new System.Drawing.Size(135, 20);
            this.lblSystemOptions.TabIndex = 195;
            this.lblSystemOptions.Text = "System Options";
            // 
            // lblTitle
            // 
            this.lblTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTitle.BackColor = System.Drawing.Color.White;
            this.lblTitle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblTitle.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Image = global::NewAppFG2.Properties.Resources.EnvironmentBar1;
            this.lblTitle.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblTitle.Location = new System.Drawing.Point(3, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.lblTitle.Size = new System.Drawing.Size(412, 34);
            this.lblTitle.TabIndex = 161;
            this.lblTitle.Text = "Environment Options";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // BtnCloseUpToRoot
            // 
            this.BtnCloseUpToRoot.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.BtnCloseUpToRoot.Image = global::NewAppFG2.Properties.Resources.DiscardButton1;
            this.BtnCloseUpToRoot.Location = new System.Drawing.Point(417, 2);
            this.BtnCloseUpToRoot.Name = "BtnCloseUpToRoot";
            this.BtnCloseUpToRoot.Size = new System.Drawing.Size(32, 28);
            this.BtnCloseUpToRoot.TabIndex = 162;
            this.BtnCloseUpToRoot.Click += new System.EventHandler(this.BtnCloseUpToRoot_Click);
            // 
            // chkUseSystemDecimalSeparator
            // 
            this.chkUseSystemDecimalSeparator.AutoSize = true;
            this.chkUseSystemDecimalSeparator.Checked = true;
            this.chkUseSystemDecimalSeparator.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkUseSystemDecimalSeparator.Location = new System.Drawing.Point(6, 19);
            this.chkUseSystemDecimalSeparator.Name = "chkUseSystemDecimalSeparator";
            this.chkUseSystemDecimalSeparator.Size = new System.Drawing.Size(185, 16);
            this.chkUseSystemDecimalSeparator.TabIndex = 0;
            this.chkUseSystemDecimalSeparator.Text = "Use global systems decimal separator";
            this.chkUseSystemDecimalSeparator.UseVisualStyleBackColor = true;
            // 
            // lblUseThisDecimalSeparator
            // 
            this.lblUseThisDecimalSeparator.AutoSize = true;
            this.lblUseThisDecimalSeparator.Location = new System.Drawing.Point(6, 39);
            this.lblUseThisDecimalSeparator.Name = "lblUseThisDecimalSeparator";
            this.lblUseThisDecimalSeparator.Size = new System.Drawing.Size(151, 12);
            this.lblUseThisDecimalSeparator.TabIndex = 1;
            this.lblUseThisDecimalSeparator.Text = "Use this char as decimal separator";
            // 
            // txtDecimalSeparator
            // 
            this.txtDecimalSeparator.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtDecimalSeparator.Location = new System.Drawing.Point(6, 55);
            this.txtDecimalSeparator.MaxLength = 1;
            this.txtDecimalSeparator.Name = "txtDecimalSeparator";
            this.txtDecimalSeparator.Size = new System.Drawing.Size(26, 26);
            this.txtDecimalSeparator.TabIndex = 2;
            // 
            // gbDecimalPoint
            // 
            this.gbDecimalPoint.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbDecimalPoint.Controls.Add(this.txtDecimalSeparator);
            this.gbDecimalPoint.Controls.Add(this.lblUseThisDecimalSeparator);
            this.gbDecimalPoint.Controls.Add(this.chkUseSystemDecimalSeparator);
            this.gbDecimalPoint.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbDecimalPoint.Location = new System.Drawing.Point(3, 655);
            this.gbDecimalPoint.Name = "gbDecimalPoint";
            this.gbDecimalPoint.Size = new System.Drawing.Size(444, 89);
            this.gbDecimalPoint.TabIndex = 232;
            this.gbDecimalPoint.TabStop = false;
            this.gbDecimalPoint.Text = "Decimal Separator";
            this.gbDecimalPoint.Visible = false;
            // 
            // gbRemoteExport
            // 
            this.gbRemoteExport.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbRemoteExport.Controls.Add(this.chkIncludeImages);
            this.gbRemoteExport.Controls.Add(this.button1);
            this.gbRemoteExport.Controls.Add(this.btnChooseRemoteExportFolder);
            this.gbRemoteExport.Controls.Add(this.txtExportResultsFolder);
            this.gbRemoteExport.Controls.Add(this.lblExportResultsFolder);
            this.gbRemoteExport.Controls.Add(this.chkExportResults);
            this.gbRemoteExport.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbRemoteExport.Location = new System.Drawing.Point(3, 374);
            this.gbRemoteExport.Name = "gbRemoteExport";
            this.gbRemoteExport.Size = new System.Drawing.Size(444, 115);
            this.gbRemoteExport.TabIndex = 232;
            this.gbRemoteExport.TabStop = false;
            this.gbRemoteExport.Text = "Remote Export Folder";
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(6, 84);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(432, 23);
            this.button1.TabIndex = 191;
            this.button1.Text = "Export existing results";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // btnChooseRemoteExportFolder
            // 
            this.btnChooseRemoteExportFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnChooseRemoteExportFolder.Image = global::NewAppFG2.Properties.Resources.newProcess_petit;
            this.btnChooseRemoteExportFolder.Location = new System.Drawing.Point(423, 39);
            this.btnChooseRemoteExportFolder.Name = "btnChooseRemoteExportFolder";
            this.btnChooseRemoteExportFolder.Size = new System.Drawing.Size(15, 15);
            this.btnChooseRemoteExportFolder.TabIndex = 190;
            this.btnChooseRemoteExportFolder.Click += new System.EventHandler(this.btnChooseRemoteExportFolder_Click);
            // 
            // txtExportResultsFolder
            // 
            this.txtExportResultsFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtExportResultsFolder.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtExportResultsFolder.Location = new System.Drawing.Point(6, 57);
            this.txtExportResultsFolder.Name = "txtExportResultsFolder";
            this.txtExportResultsFolder.ReadOnly = true;
            this.txtExportResultsFolder.Size = new System.Drawing.Size(432, 21);
            this.txtExportResultsFolder.TabIndex = 2;
            // 
            // lblExportResultsFolder
            // 
            this.lblExportResultsFolder.AutoSize = true;
            this.lblExportResultsFolder.Location = new System.Drawing.Point(6, 40);
            this.lblExportResultsFolder.Name = "lblExportResultsFolder";
            this.lblExportResultsFolder.Size = new System.Drawing.Size(132, 14);
            this.lblExportResultsFolder.TabIndex = 1;
            this.lblExportResultsFolder.Text = "Remote export folder path";
            // 
            // chkExportResults
            // 
            this.chkExportResults.AutoSize = true;
            this.chkExportResults.Checked = true;
            this.chkExportResults.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkExportResults.Location = new System.Drawing.Point(6, 19);
            this.chkExportResults.Name = "chkExportResults";
            this.chkExportResults.Size = new System.Drawing.Size(136, 18);
            this.chkExportResults.TabIndex = 0;
            this.chkExportResults.Text = "Export results to folder";
            this.chkExportResults.UseVisualStyleBackColor = true;
            // 
            // gbRemoteInputFolder
            // 
            this.gbRemoteInputFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbRemoteInputFolder.Controls.Add(this.btnChooseRemoteInputFolder);
            this.gbRemoteInputFolder.Controls.Add(this.txtRemoteInputFolderPath);
            this.gbRemoteInputFolder.Controls.Add(this.lblRemoteInputFolder);
            this.gbRemoteInputFolder.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbRemoteInputFolder.Location = new System.Drawing.Point(3, 495);
            this.gbRemoteInputFolder.Name = "gbRemoteInputFolder";
            this.gbRemoteInputFolder.Size = new System.Drawing.Size(444, 73);
            this.gbRemoteInputFolder.TabIndex = 233;
            this.gbRemoteInputFolder.TabStop = false;
            this.gbRemoteInputFolder.Text = "Remote Input Folder";
            // 
            // btnChooseRemoteInputFolder
            // 
            this.btnChooseRemoteInputFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnChooseRemoteInputFolder.Image = global::NewAppFG2.Properties.Resources.newProcess_petit;
            this.btnChooseRemoteInputFolder.Location = new System.Drawing.Point(423, 20);
            this.btnChooseRemoteInputFolder.Name = "btnChooseRemoteInputFolder";
            this.btnChooseRemoteInputFolder.Size = new System.Drawing.Size(15, 15);
            this.btnChooseRemoteInputFolder.TabIndex = 193;
            this.btnChooseRemoteInputFolder.Click += new System.EventHandler(this.btnChooseRemoteInputFolder_Click);
            // 
            // txtRemoteInputFolderPath
            // 
            this.txtRemoteInputFolderPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtRemoteInputFolderPath.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtRemoteInputFolderPath.Location = new System.Drawing.Point(5, 44);
            this.txtRemoteInputFolderPath.Name = "txtRemoteInputFolderPath";
            this.txtRemoteInputFolderPath.ReadOnly = true;
            this.txtRemoteInputFolderPath.Size = new System.Drawing.Size(433, 21);
            this.txtRemoteInputFolderPath.TabIndex = 192;
            // 
            // lblRemoteInputFolder
            // 
            this.lblRemoteInputFolder.AutoSize = true;
            this.lblRemoteInputFolder.Location = new System.Drawing.Point(5, 22);
            this.lblRemoteInputFolder.Name = "lblRemoteInputFolder";
            this.lblRemoteInputFolder.Size = new System.Drawing.Size(124, 14);
            this.lblRemoteInputFolder.TabIndex = 191;
            this.lblRemoteInputFolder.Text = "Remote input folder path";
            // 
            // gbValueLimits
            // 
            this.gbValueLimits.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbValueLimits.Controls.Add(this.txtDilutionFactorUpperLimit);
            this.gbValueLimits.Controls.Add(this.txtDilutionFactorLowerLimit);
            this.gbValueLimits.Controls.Add(this.txtInoculatedVolumeUpperLimit);
            this.gbValueLimits.Controls.Add(this.txtInoculatedVolumeLowerLimit);
            this.gbValueLimits.Controls.Add(this.lblDilutionFactor);
            this.gbValueLimits.Controls.Add(this.lblInoculatedVolume);
            this.gbValueLimits.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbValueLimits.Location = new System.Drawing.Point(3, 574);
            this.gbValueLimits.Name = "gbValueLimits";
            this.gbValueLimits.Size = new System.Drawing.Size(444, 75);
            this.gbValueLimits.TabIndex = 233;
            this.gbValueLimits.TabStop = false;
            this.gbValueLimits.Text = "Value Limits";
            // 
            // txtDilutionFactorUpperLimit
            // 
            this.txtDilutionFactorUpperLimit.Location = new System.Drawing.Point(194, 43);
            this.txtDilutionFactorUpperLimit.Name = "txtDilutionFactorUpperLimit";
            this.txtDilutionFactorUpperLimit.Size = new System.Drawing.Size(70, 18);
            this.txtDilutionFactorUpperLimit.TabIndex = 230;
            // 
            // txtDilutionFactorLowerLimit
            // 
            this.txtDilutionFactorLowerLimit.Location = new System.Drawing.Point(125, 43);
            this.txtDilutionFactorLowerLimit.Name = "txtDilutionFactorLowerLimit";
            this.txtDilutionFactorLowerLimit.Size = new System.Drawing.Size(59, 18);
            this.txtDilutionFactorLowerLimit.TabIndex = 229;
            // 
            // txtInoculatedVolumeUpperLimit
            // 
            this.txtInoculatedVolumeUpperLimit.Location = new System.Drawing.Point(194, 19);
            this.txtInoculatedVolumeUpperLimit.Name = "txtInoculatedVolumeUpperLimit";
            this.txtInoculatedVolumeUpperLimit.Size = new System.Drawing.Size(70, 18);
            this.txtInoculatedVolumeUpperLimit.TabIndex = 228;
            // 
            // txtInoculatedVolumeLowerLimit
            // 
            this.txtInoculatedVolumeLowerLimit.Location = new System.Drawing.Point(125, 19);
            this.txtInoculatedVolumeLowerLimit.Name = "txtInoculatedVolumeLowerLimit";
            this.txtInoculatedVolumeLowerLimit.Size = new System.Drawing.Size(60, 18);
            this.txtInoculatedVolumeLowerLimit.TabIndex = 227;
            // 
            // lblDilutionFactor
            // 
            this.lblDilutionFactor.AutoSize = true;
            this.lblDilutionFactor.Font = new System.Drawing.Font("Arial", 8.25F);
            this.lblDilutionFactor.Location = new System.Drawing.Point(6, 44);
            this.lblDilutionFactor.Name = "lblDilutionFactor";
            this.lblDilutionFactor.Size = new System.Drawing.Size(75, 14);
            this.lblDilutionFactor.TabIndex = 226;
            this.lblDilutionFactor.Text = "Dilution Factor";
            // 
            // lblInoculatedVolume
            // 
            this.lblInoculatedVolume.AutoSize = true;
            this.lblInoculatedVolume.Font = new System.Drawing.Font("Arial", 8.25F);
            this.lblInoculatedVolume.Location = new System.Drawing.Point(6, 20);
            this.lblInoculatedVolume.Name = "lblInoculatedVolume";
            this.lblInoculatedVolume.Size = new System.Drawing.Size(94, 14);
            this.lblInoculatedVolume.TabIndex = 225;
            this.lblInoculatedVolume.Text = "Inoculated Volume";
            // 
            // txtCalibrationInterval
            // 
            this.txtCalibrationInterval.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCalibrationInterval.Font = new System.Drawing.Font("Arial", 6.75F);
            this.txtCalibrationInterval.Location = new System.Drawing.Point(387, 216);
            this.txtCalibrationInterval.Name = "txtCalibrationInterval";
            this.txtCalibrationInterval.Size = new System.Drawing.Size(60, 18);
            this.txtCalibrationInterval.TabIndex = 235;
            // 
            // lblCalibrationInterval
            // 
            this.lblCalibrationInterval.AutoSize = true;
            this.lblCalibrationInterval.Font = new System.Drawing.Font("Arial", 8.25F);
            this.lblCalibrationInterval.Location = new System.Drawing.Point(3, 217);
            this.lblCalibrationInterval.Name = "lblCalibrationInterval";
            this.lblCalibrationInterval.Size = new System.Drawing.Size(95, 14);
            this.lblCalibrationInterval.TabIndex = 234;
            this.lblCalibrationInterval.Text = "Calibration interval";
            // 
            // txtPwdExpirationTime
            // 
            this.txtPwdExpirationTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPwdExpirationTime.Font = new System.Drawing.Font("Arial", 6.75F);
            this.txtPwdExpirationTime.Location = new System.Drawing.Point(387, 154);
            this.txtPwdExpirationTime.Name = "txtPwdExpirationTime";
            this.txtPwdExpirationTime.Size = new System.Drawing.Size(60, 18);
            this.txtPwdExpirationTime.TabIndex = 239;
            // 
            // lblPwdExpirationTime
            // 
            this.lblPwdExpirationTime.AutoSize = true;
            this.lblPwdExpirationTime.Font = new System.Drawing.Font("Arial", 8.25F);
            this.lblPwdExpirationTime.Location = new System.Drawing.Point(3, 155);
            this.lblPwdExpirationTime.Name = "lblPwdExpirationTime";
            this.lblPwdExpirationTime.Size = new System.Drawing.Size(101, 14);
            this.lblPwdExpirationTime.TabIndex = 238;
            this.lblPwdExpirationTime.Text = "Pwd expiration time";
            // 
            // txtVerificationsInterval
            // 
            this.txtVerificationsInterval.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtVerificationsInterval.Font = new System.Drawing.Font("Arial", 6.75F);
            this.txtVerificationsInterval.Location = new System.Drawing.Point(387, 254);
            this.txtVerificationsInterval.Name = "txtVerificationsInterval";
            this.txtVerificationsInterval.Size = new System.Drawing.Size(60, 18);
            this.txtVerificationsInterval.TabIndex = 242;
            // 
            // lblVerificationsInterval
            // 
            this.lblVerificationsInterval.AutoSize = true;
            this.lblVerificationsInterval.Font = new System.Drawing.Font("Arial", 8.25F);
            this.lblVerificationsInterval.Location = new System.Drawing.Point(3, 255);
            this.lblVerificationsInterval.Name = "lblVerificationsInterval";
            this.lblVerificationsInterval.Size = new System.Drawing.Size(140, 14);
            this.lblVerificationsInterval.TabIndex = 241;
            this.lblVerificationsInterval.Text = "Verifications interval (days)";
            // 
            // chkForceVerifications
            // 
            this.chkForceVerifications.AutoSize = true;
            this.chkForceVerifications.Checked = true;
            this.chkForceVerifications.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkForceVerifications.Font = new System.Drawing.Font("Arial", 8.25F);
            this.chkForceVerifications.Location = new System.Drawing.Point(3, 234);
            this.chkForceVerifications.Name = "chkForceVerifications";
            this.chkForceVerifications.Size = new System.Drawing.Size(131, 18);
            this.chkForceVerifications.TabIndex = 240;
            this.chkForceVerifications.Text = "chkForceVerifications";
            this.chkForceVerifications.UseVisualStyleBackColor = true;
            // 
            // chkIncludeImages
            // 
            this.chkIncludeImages.AutoSize = true;
            this.chkIncludeImages.Checked = true;
            this.chkIncludeImages.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkIncludeImages.Location = new System.Drawing.Point(148, 19);
            this.chkIncludeImages.Name = "chkIncludeImages";
            this.chkIncludeImages.Size = new System.Drawing.Size(97, 18);
            this.chkIncludeImages.TabIndex = 192;
            this.chkIncludeImages.Text = "Include images";
            this.chkIncludeImages.UseVisualStyleBackColor = true;
            this.chkIncludeImages.CheckedChanged += new System.EventHandler(this.chkIncludeImages_CheckedChanged);
            // 
            // ctrlEnvironment_System
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.txtVerificationsInterval);
            this.Controls.Add(this.lblVerificationsInterval);
            this.Controls.Add(this.chkForceVerifications);
            this.Controls.Add(this.txtPwdExpirationTime);
            this.Controls.Add(this.lblPwdExpirationTime);
            this.Controls.Add(this.txtCalibrationInterval);
            this.Controls.Add(this.lblCalibrationInterval);
            this.Controls.Add(this.gbValueLimits);
            this.Controls.Add(this.gbRemoteInputFolder);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.BtnCloseUpToRoot);
            this.Controls.Add(this.gbRemoteExport);
            this.Controls.Add(this.gbDecimalPoint);
            this.Controls.Add(this.gbListSeparator);
            this.Controls.Add(this.txtTimeUntilSuspendByInactivity);
            this.Controls.Add(this.lblTimeUntilSuspendByInactivity);
            this.Controls.Add(this.chkForceNewCalibration);
            this.Controls.Add(this.chkAdmitOnlyStrongPasswords);
            this.Controls.Add(this.chkForceChangePasswordAfterExpired);
            this.Controls.Add(this.screenPpiBox);
            this.Controls.Add(this.screenPpilabel);
            this.Controls.Add(this.lblSystemOptions);
            this.Controls.Add(this.BtnReturnToParent);
            this.Name = "ctrlEnvironment_System";
            this.Size = new System.Drawing.Size(450, 747);
            this.gbListSeparator.ResumeLayout(false);
            this.gbListSeparator.PerformLayout();
            this.gbDecimalPoint.ResumeLayout(false);
            this.gbDecimalPoint.PerformLayout();
            this.gbRemoteExport.ResumeLayout(false);
            this.gbRemoteExport.PerformLayout();
            this.gbRemoteInputFolder.ResumeLayout(false);
            this.gbRemoteInputFolder.PerformLayout();
            this.gbValueLimits.ResumeLayout(false);
            this.gbValueLimits.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Label lblTitle;
        private Label BtnCloseUpToRoot;
        private Label lblSystemOptions;
        private Label BtnReturnToParent;
        private TextBox txtTimeUntilSuspendByInactivity;
        private Label lblTimeUntilSuspendByInactivity;
        private CheckBox chkForceNewCalibration;
        private CheckBox chkAdmitOnlyStrongPasswords;
        private CheckBox chkForceChangePasswordAfterExpired;
        private TextBox screenPpiBox;
        private Label screenPpilabel;
        private GroupBox gbListSeparator;
        private TextBox txtListSeparator;
        private Label lblUseThisListSeparator;
        private CheckBox chkUseSystemListSeparator;
        private CheckBox chkUseSystemDecimalSeparator;
        private Label lblUseThisDecimalSeparator;
        private TextBox txtDecimalSeparator;
        private GroupBox gbDecimalPoint;
        private GroupBox gbRemoteExport;
        private TextBox txtExportResultsFolder;
        private Label lblExportResultsFolder;
        private CheckBox chkExportResults;
        private Label btnChooseRemoteExportFolder;
        private Button button1;
        private GroupBox gbRemoteInputFolder;
        private Label btnChooseRemoteInputFolder;
        private TextBox txtRemoteInputFolderPath;
        private Label lblRemoteInputFolder;
        private GroupBox gbValueLimits;
        private TextBox txtDilutionFactorUpperLimit;
        private TextBox txtDilutionFactorLowerLimit;
        private TextBox txtInoculatedVolumeUpperLimit;
        private TextBox txtInoculatedVolumeLowerLimit;
        private Label lblDilutionFactor;
        private Label lblInoculatedVolume;
        private TextBox txtCalibrationInterval;
        private Label lblCalibrationInterval;
        private TextBox txtPwdExpirationTime;
        private Label lblPwdExpirationTime;
        private TextBox txtVerificationsInterval;
        private Label lblVerificationsInterval;
        private CheckBox chkForceVerifications;
        private CheckBox chkIncludeImages;
    }
}
