using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using NewAppFG2.CustomControls.ModelViews;

using FlashGrow20.Data;

namespace NewAppFG2.CustomControls 
{
    public partial class ctrlEnvironment : ctrlBase
    {
        protected ctrlEnvironment_MV _modelView;

        #region Component Designer

        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblEnvironmentSettings = new System.Windows.Forms.Label();
            this.cmbLanguage = new System.Windows.Forms.ComboBox();
            this.cmbBarcodeReader = new System.Windows.Forms.ComboBox();
            this.btnDateTimeFormat = new System.Windows.Forms.Label();
            this.btnBarcodeReader = new System.Windows.Forms.Label();
            this.btnSystem = new System.Windows.Forms.Label();
            this.btnImagingDevice = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.LanguageLabel = new System.Windows.Forms.Label();
            this.SysLabel = new System.Windows.Forms.Label();
            this.barcodeLabel = new System.Windows.Forms.Label();
            this.lblTitle = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.chkFromFile = new System.Windows.Forms.CheckBox();
            this.lblCameraSN = new System.Windows.Forms.Label();
            this.lblDeviceIP = new System.Windows.Forms.Label();
            this.lblDeviceSN = new System.Windows.Forms.Label();
            this.txtCameraSN = new System.Windows.Forms.TextBox();
            this.txtDeviceIP = new System.Windows.Forms.TextBox();
            this.txtDeviceSN = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblEnvironmentSettings
            // 
            this.lblEnvironmentSettings.AutoSize = true;
            this.lblEnvironmentSettings.Font = new System.Drawing.Font("Arial", 12F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))));
            this.lblEnvironmentSettings.Location = new System.Drawing.Point(3, 46);
            this.lblEnvironmentSettings.Name = "lblEnvironmentSettings";
            this.lblEnvironmentSettings.Size = new System.Drawing.Size(174, 19);
            this.lblEnvironmentSettings.TabIndex = 194;
            this.lblEnvironmentSettings.Text = "Environment Settings";
            // 
            // cmbLanguage
            // 
            this.cmbLanguage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLanguage.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbLanguage.FormattingEnabled = true;
            this.cmbLanguage.Location = new System.Drawing.Point(6, 145);
            this.cmbLanguage.Name = "cmbLanguage";
            this.cmbLanguage.Size = new System.Drawing.Size(230, 20);
            this.cmbLanguage.TabIndex = 193;
            // 
            // cmbBarcodeReader
            // 
            this.cmbBarcodeReader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbBarcodeReader.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBarcodeReader.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbBarcodeReader.FormattingEnabled = true;
            this.cmbBarcodeReader.Location = new System.Drawing.Point(6, 102);
            this.cmbBarcodeReader.Name = "cmbBarcodeReader";
            this.cmbBarcodeReader.Size = new System.Drawing.Size(230, 20);
            this.cmbBarcodeReader.TabIndex = 192;
            // 
            // btnDateTimeFormat
            // 
            this.btnDateTimeFormat.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnDateTimeFormat.Image = global::NewAppFG2.Properties.Resources.newProcess_petit;
            this.btnDateTimeFormat.Location = new System.Drawing.Point(120, 174);
            this.btnDateTimeFormat.Name = "btnDateTimeFormat";
            this.btnDateTimeFormat.Size = new System.Drawing.Size(15, 15);
            this.btnDateTimeFormat.TabIndex = 189;
            this.btnDateTimeFormat.Click += new System.EventHandler(this.btnDateTimeFormat_Click);
            // 
            // btnBarcodeReader
            // 
            this.btnBarcodeReader.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBarcodeReader.Image = global::NewAppFG2.Properties.Resources.newProcess_petit;
            this.btnBarcodeReader.Location = new System.Drawing.Point(156, 86);
            this.btnBarcodeReader.Name = "btnBarcodeReader";
            this.btnBarcodeReader.Size = new System.Drawing.Size(15, 15);
            this.btnBarcodeReader.TabIndex = 188;
            this.btnBarcodeReader.Click += new System.EventHandler(this.btnBarcodeReader_Click);
            // 
            // btnSystem
            // 
            this.btnSystem.Font = new System.Drawing.Font("Arial", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSystem.Image = global::NewAppFG2.Properties.Resources.newProcess_petit;
            this.btnSystem.Location = new System.Drawing.Point(156, 66);
            this.btnSystem.Name = "btnSystem";
            this.btnSystem.Size = new System.Drawing.Size(15, 15);
            this.btnSystem.TabIndex = 186;
            this.btnSystem.Click += new System.EventHandler(this.btnSystem_Click);
            // 
            // btnImagingDevice
            // 
            this.btnImagingDevice.Image = global::NewAppFG2.Properties.Resources.newProcess_petit;
            this.btnImagingDevice.Location = new System.Drawing.Point(156, 191);
            this.btnImagingDevice.Name = "btnImagingDevice";
            this.btnImagingDevice.Size = new System.Drawing.Size(15, 15);
            this.btnImagingDevice.Click += new System.EventHandler(this.btnImagingDevice_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Arial", 9F);
            this.label2.Location = new System.Drawing.Point(3, 176);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(99, 15);
            this.label2.TabIndex = 185;
            this.label2.Text = "DateTime format";
            // 
            // LanguageLabel
            // 
            this.LanguageLabel.AutoSize = true;
            this.LanguageLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.LanguageLabel.Location = new System.Drawing.Point(3, 128);
            this.LanguageLabel.Name = "LanguageLabel";
            this.LanguageLabel.Size = new System.Drawing.Size(63, 15);
            this.LanguageLabel.TabIndex = 184;
            this.LanguageLabel.Text = "Language";
            // 
            // SysLabel
            // 
            this.SysLabel.AutoSize = true;
            this.SysLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.SysLabel.Location = new System.Drawing.Point(3, 68);
            this.SysLabel.Name = "SysLabel";
            this.SysLabel.Size = new System.Drawing.Size(94, 15);
            this.SysLabel.TabIndex = 183;
            this.SysLabel.Text = "System Options";
            // 
            // barcodeLabel
            // 
            this.barcodeLabel.AutoSize = true;
            this.barcodeLabel.Font = new System.Drawing.Font("Arial", 9F);
            this.barcodeLabel.Location = new System.Drawing.Point(3, 86);
            this.barcodeLabel.Name = "barcodeLabel";
            this.barcodeLabel.Size = new System.Drawing.Size(97, 15);
            this.barcodeLabel.TabIndex = 182;
            this.barcodeLabel.Text = "Barcode Reader";
            // 
            // lblTitle
            // 
            this.lblTitle.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lblTitle.BackColor = System.Drawing.Color.White;
            this.lblTitle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.lblTitle.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitle.Image = global::NewAppFG2.Properties.Resources.EnvironmentBar1;
            this.lblTitle.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblTitle.Location = new System.Drawing.Point(3, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.lblTitle.Size = new System.Drawing.Size(201, 34);
            this.lblTitle.TabIndex = 159;
            this.lblTitle.Text = "Environment Options";
            this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Image = global::NewAppFG2.Properties.Resources.DiscardButton1;
            this.label1.Location = new System.Drawing.Point(206, 2);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(32, 28);
            this.label1.TabIndex = 160;
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // chkFromFile
            // 
            this.chkFromFile.AutoSize = true;
            this.chkFromFile.Font = new System.Drawing.Font("Arial", 9F);
            this.chkFromFile.Location = new System.Drawing.Point(7, 320);
            this.chkFromFile.Name = "chkFromFile";
            this.chkFromFile.Size = new System.Drawing.Size(125, 19);
            this.chkFromFile.TabIndex = 195;
            this.chkFromFile.Text = "Capture From File";
            this.chkFromFile.UseVisualStyleBackColor = true;
            // 
            // lblCameraSN
            // 
            this.lblCameraSN.AutoSize = true;
            this.lblCameraSN.Font = new System.Drawing.Font("Arial", 9F);
            this.lblCameraSN.Location = new System.Drawing.Point(4, 191);
            this.lblCameraSN.Name = "lblCameraSN";
            this.lblCameraSN.Size = new System.Drawing.Size(72, 15);
            this.lblCameraSN.TabIndex = 196;
            this.lblCameraSN.Text = "Camera SN";
            // 
            // lblDeviceIP
            // 
            this.lblDeviceIP.AutoSize = true;
            this.lblDeviceIP.Font = new System.Drawing.Font("Arial", 9F);
            this.lblDeviceIP.Location = new System.Drawing.Point(4, 235);
            this.lblDeviceIP.Name = "lblDeviceIP";
            this.lblDeviceIP.Size = new System.Drawing.Size(58, 15);
            this.lblDeviceIP.TabIndex = 197;
            this.lblDeviceIP.Text = "Device IP";
            // 
            // lblDeviceSN
            // 
            this.lblDeviceSN.AutoSize = true;
            this.lblDeviceSN.Font = new System.Drawing.Font("Arial", 9F);
            this.lblDeviceSN.Location = new System.Drawing.Point(4, 280);
            this.lblDeviceSN.Name = "lblDeviceSN";
            this.lblDeviceSN.Size = new System.Drawing.Size(64, 15);
            this.lblDeviceSN.TabIndex = 198;
            this.lblDeviceSN.Text = "Device SN";
            // 
            // txtCameraSN
            // 
            this.txtCameraSN.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCameraSN.Location = new System.Drawing.Point(7, 209);
            this.txtCameraSN.Name = "txtCameraSN";
            this.txtCameraSN.ReadOnly = true;
            this.txtCameraSN.Size = new System.Drawing.Size(229, 20);
            this.txtCameraSN.TabIndex = 199;
            // 
            // txtDeviceIP
            // 
            this.txtDeviceIP.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDeviceIP.Location = new System.Drawing.Point(7, 253);
            this.txtDeviceIP.Name = "txtDeviceIP";
            this.txtDeviceIP.ReadOnly = true;
            this.txtDeviceIP.Size = new System.Drawing.Size(229, 20);
            this.txtDeviceIP.TabIndex = 200;
            // 
            // txtDeviceSN
            // 
            this.txtDeviceSN.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDeviceSN.Location = new System.Drawing.Point(6, 297);
            this.txtDeviceSN.Name = "txtDeviceSN";
            this.txtDeviceSN.ReadOnly = true;
            this.txtDeviceSN.Size = new System.Drawing.Size(229, 20);
            this.txtDeviceSN.TabIndex = 201;
            // 
            // ctrlEnvironment
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.txtDeviceSN);
            this.Controls.Add(this.txtDeviceIP);
            this.Controls.Add(this.txtCameraSN);
            this.Controls.Add(this.lblDeviceSN);
            this.Controls.Add(this.lblDeviceIP);
            this.Controls.Add(this.lblCameraSN);
            this.Controls.Add(this.chkFromFile);
            this.Controls.Add(this.lblEnvironmentSettings);
            this.Controls.Add(this.cmbLanguage);
            this.Controls.Add(this.cmbBarcodeReader);
            this.Controls.Add(this.btnDateTimeFormat);
            this.Controls.Add(this.btnImagingDevice);
            this.Controls.Add(this.btnBarcodeReader);
            this.Controls.Add(this.btnSystem);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.LanguageLabel);
            this.Controls.Add(this.SysLabel);
            this.Controls.Add(this.barcodeLabel);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.label1);
            this.Name = "ctrlEnvironment";
            this.Size = new System.Drawing.Size(239, 621);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label LanguageLabel;
        private System.Windows.Forms.Label SysLabel;
        private System.Windows.Forms.Label barcodeLabel;
        private System.Windows.Forms.Label btnBarcodeReader;
        private System.Windows.Forms.Label btnSystem;
        private System.Windows.Forms.Label btnDateTimeFormat;
        private System.Windows.Forms.Label btnImagingDevice;
        private System.Windows.Forms.ComboBox cmbLanguage;
        private System.Windows.Forms.ComboBox cmbBarcodeReader;
        private System.Windows.Forms.Label lblEnvironmentSettings;
        private System.Windows.Forms.CheckBox chkFromFile;
        private System.Windows.Forms.Label lblCameraSN;
        private System.Windows.Forms.Label lblDeviceIP;
        private System.Windows.Forms.Label lblDeviceSN;
        private System.Windows.Forms.TextBox txtCameraSN;
        private System.Windows.Forms.TextBox txtDeviceIP;
        private System.Windows.Forms.TextBox txtDeviceSN;
    }
}
