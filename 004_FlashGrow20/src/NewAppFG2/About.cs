using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;

namespace NewAppFG2
{
    public class About : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Label lblJalmenoSphereflash;
        private Label lblVersion;
        private Label lblCopyright;
        private Label lblCopyrightWarning;
        private GroupBox gbDeviceInfo;
        private TextBox txtDeviceSN;
        private Label lblDeviceSN;
        private TextBox txtCameraSN;
        private Label lblCamereSN;
        private LinkLabel lblViewManuals;

        public string CameraSerialNumber { get; set; }
        public string DeviceSerialNumber { get; set; }

        public About()
        {
            InitializeComponent();
            lblJalmenoSphereflash.Text = Properties.Resources.JALMENOSphereflash;
            lblJalmenoSphereflash.Click += BtnCancel_Click;
            // Replaces the designer's "V0.0.0" placeholder with the application's product version
            // string.
            lblVersion.Text = Application.ProductVersion;
            lblVersion.Click += BtnCancel_Click;
            lblCopyright.Text = Properties.Resources.lblCopyright;
            lblCopyright.Click += BtnCancel_Click;
            gbDeviceInfo.Text = Properties.Resources.DeviceInfo;
            gbDeviceInfo.Click += BtnCancel_Click;
            lblCamereSN.Text = Properties.Resources.CameraSN;
            lblCamereSN.Click += BtnCancel_Click;
            // The binding reads CameraSerialNumber from this form. OnPropertyChanged would push
            // edits back, but the box is read-only, so in practice data flows only into the
            // control.
            txtCameraSN.DataBindings.Add("Text", this, "CameraSerialNumber", false, DataSourceUpdateMode.OnPropertyChanged);
            txtCameraSN.Click += BtnCancel_Click;
            lblDeviceSN.Text = Properties.Resources.DeviceSN;
            lblDeviceSN.Click += BtnCancel_Click;
            txtDeviceSN.DataBindings.Add("Text", this, "DeviceSerialNumber", false, DataSourceUpdateMode.OnPropertyChanged);
            txtDeviceSN.Click += BtnCancel_Click;
            lblCopyrightWarning.Text = Properties.Resources.lblCopyrightWarning;
            lblCopyrightWarning.Click += BtnCancel_Click;
            lblViewManuals.Text = Properties.Resources.ViewManuals;
            lblViewManuals.LinkClicked += lblViewManuals_LinkClicked;
            this.Click += BtnCancel_Click;
            // KeyUp can share this EventArgs handler through delegate contravariance, so a key
            // released while the form receives key events closes it.
            this.KeyUp += BtnCancel_Click;
        }

        /// <summary>
        /// The link is wired to LinkClicked rather than Click, so it is the one control that does
        /// more than close. The shell opens the settings' documents address with its default
        /// handler, then the link is marked visited and the form closes.
        /// </summary>
        void lblViewManuals_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = Properties.Settings.Default.DocumentsURL,
                UseShellExecute = true
            });
            lblViewManuals.LinkVisited = true;
            Close();
        }

        private void BtnAccept_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblJalmenoSphereflash = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblCopyright = new System.Windows.Forms.Label();
            this.lblCopyrightWarning = new System.Windows.Forms.Label();
            this.gbDeviceInfo = new System.Windows.Forms.GroupBox();
            this.txtDeviceSN = new System.Windows.Forms.TextBox();
            this.lblDeviceSN = new System.Windows.Forms.Label();
            this.txtCameraSN = new System.Windows.Forms.TextBox();
            this.lblCamereSN = new System.Windows.Forms.Label();
            this.lblViewManuals = new System.Windows.Forms.LinkLabel();
            this.gbDeviceInfo.SuspendLayout();
            this.SuspendLayout();
            //
            // lblJalmenoSphereflash
            //
            this.lblJalmenoSphereflash.Font = new System.Drawing.Font("Arial Rounded MT Bold", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblJalmenoSphereflash.Location = new System.Drawing.Point(12, 2);
            this.lblJalmenoSphereflash.Name = "lblJalmenoSphereflash";
            this.lblJalmenoSphereflash.Size = new System.Drawing.Size(260, 29);
            this.lblJalmenoSphereflash.TabIndex = 0;
            this.lblJalmenoSphereflash.Text = "JALMENO SphereFlash®";
            this.lblJalmenoSphereflash.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            //
            // lblVersion
            //
            this.lblVersion.Font = new System.Drawing.Font("Arial Rounded MT Bold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblVersion.Location = new System.Drawing.Point(16, 31);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(256, 24);
            this.lblVersion.TabIndex = 1;
            this.lblVersion.Text = "V0.0.0";
            this.lblVersion.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            // lblCopyright
            //
            this.lblCopyright.AutoSize = true;
            this.lblCopyright.Location = new System.Drawing.Point(13, 55);
            this.lblCopyright.Name = "lblCopyright";
            this.lblCopyright.Size = new System.Drawing.Size(195, 13);
            this.lblCopyright.TabIndex = 2;
            this.lblCopyright.Text = "Copyright © JALMENO, S.A. All rights reserved";
            //
            // lblCopyrightWarning
            //
            this.lblCopyrightWarning.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCopyrightWarning.Location = new System.Drawing.Point(13, 159);
            this.lblCopyrightWarning.MaximumSize = new System.Drawing.Size(263, 67);
            this.lblCopyrightWarning.MinimumSize = new System.Drawing.Size(263, 67);
            this.lblCopyrightWarning.Name = "lblCopyrightWarning";
            this.lblCopyrightWarning.Size = new System.Drawing.Size(263, 67);
            this.lblCopyrightWarning.TabIndex = 3;
            this.lblCopyrightWarning.Text = "Unauthorized reproduction or distribution of this program or any portion of it, may result in severe civil and criminal penalties, and will be prosecuted to the maximum extent possible under law.";
            //
            // gbDeviceInfo
            //
            this.gbDeviceInfo.Controls.Add(this.txtDeviceSN);
            this.gbDeviceInfo.Controls.Add(this.lblDeviceSN);
            this.gbDeviceInfo.Controls.Add(this.txtCameraSN);
            this.gbDeviceInfo.Controls.Add(this.lblCamereSN);
            this.gbDeviceInfo.Location = new System.Drawing.Point(16, 71);
            this.gbDeviceInfo.Name = "gbDeviceInfo";
            this.gbDeviceInfo.Size = new System.Drawing.Size(252, 85);
            this.gbDeviceInfo.TabIndex = 4;
            this.gbDeviceInfo.TabStop = false;
            this.gbDeviceInfo.Text = "Device Info";
            //
            // txtDeviceSN
            //
            this.txtDeviceSN.Location = new System.Drawing.Point(117, 50);
            this.txtDeviceSN.Name = "txtDeviceSN";
            this.txtDeviceSN.ReadOnly = true;
            this.txtDeviceSN.Size = new System.Drawing.Size(129, 20);
            this.txtDeviceSN.TabIndex = 3;
            //
            // lblDeviceSN
            //
            this.lblDeviceSN.AutoSize = true;
            this.lblDeviceSN.Location = new System.Drawing.Point(6, 53);
            this.lblDeviceSN.Name = "lblDeviceSN";
            this.lblDeviceSN.Size = new System.Drawing.Size(62, 13);
            this.lblDeviceSN.TabIndex = 2;
            this.lblDeviceSN.Text = "Device SN:";
            //
            // txtCameraSN
            //
            this.txtCameraSN.Location = new System.Drawing.Point(117, 19);
            this.txtCameraSN.Name = "txtCameraSN";
            this.txtCameraSN.ReadOnly = true;
            this.txtCameraSN.Size = new System.Drawing.Size(129, 20);
            this.txtCameraSN.TabIndex = 1;
            //
            // lblCamereSN
            //
            this.lblCamereSN.AutoSize = true;
            this.lblCamereSN.Location = new System.Drawing.Point(6, 22);
            this.lblCamereSN.Name = "lblCamereSN";
            this.lblCamereSN.Size = new System.Drawing.Size(64, 13);
            this.lblCamereSN.TabIndex = 0;
            this.lblCamereSN.Text = "Camera SN:";
            //
            // lblViewManuals
            //
            this.lblViewManuals.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblViewManuals.Location = new System.Drawing.Point(16, 226);
            this.lblViewManuals.Name = "lblViewManuals";
            this.lblViewManuals.Size = new System.Drawing.Size(252, 25);
            this.lblViewManuals.TabIndex = 5;
            this.lblViewManuals.TabStop = true;
            this.lblViewManuals.Text = "View manuals";
            this.lblViewManuals.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // About
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(280, 257);
            this.ControlBox = false;
            this.Controls.Add(this.lblViewManuals);
            this.Controls.Add(this.gbDeviceInfo);
            this.Controls.Add(this.lblCopyrightWarning);
            this.Controls.Add(this.lblCopyright);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblJalmenoSphereflash);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(296, 296);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(296, 296);
            this.Name = "About";
            this.Opacity = 0.95D;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "SphereFlash®";
            this.TopMost = true;
            this.gbDeviceInfo.ResumeLayout(false);
            this.gbDeviceInfo.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void About_Click(object sender, EventArgs e)
        {
            Close();
        }

    }
}
