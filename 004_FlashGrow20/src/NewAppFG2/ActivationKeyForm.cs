/*
 * Dialog that shows a read-only system signature and collects an activation key. The signature can
 * only be set from outside, while ActivationKeyText both reads and sets the typed key. The OK
 * button returns DialogResult.OK and is enabled only while the key box holds non-whitespace text.
 * The Lite button returns DialogResult.Cancel and also answers Escape through CancelButton.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace NewAppFG2
{
    public class ActivationKeyForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Label labelSystemSignature;
        private Label labelActivationKey;
        private TextBox textBoxActivationKey;
        private Button btnOK;
        private TextBox txtSystemSignature;
        private Button btnUseModeLite;

        public string SystemSignatureText
        {
            set { this.txtSystemSignature.Text = value; }
        }
        public string ActivationKeyText
        {
            get { return this.textBoxActivationKey.Text; }
            set { this.textBoxActivationKey.Text = value; }
        }

        public ActivationKeyForm()
        {
            InitializeComponent();
            labelSystemSignature.Text = Properties.Resources.ThisSystemSignatureIs;
            labelActivationKey.Text = Properties.Resources.EnterActivationKey;
            // Starts disabled because the key box is empty and TextChanged has not fired yet.
            // Setting ActivationKeyText to a non-blank value later fires TextChanged and enables
            // it.
            btnOK.Enabled = false;
            btnOK.Text = Properties.Resources.ActivateLicense;
            btnUseModeLite.Text = Properties.Resources.UseModeLite;
            this.Text = Properties.Resources.SphereFlashActivation;
        }

        /// <summary>
        /// For example, "  " keeps OK disabled while "AB12" enables it. Empty text also counts as
        /// blank.
        /// </summary>
        private void textBoxActivationKey_TextChanged(object sender, EventArgs e)
        {
            if (String.IsNullOrWhiteSpace(this.textBoxActivationKey.Text))
            {
                this.btnOK.Enabled = false;
            }
            else
            {
                this.btnOK.Enabled = true;
            }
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
            this.labelSystemSignature = new System.Windows.Forms.Label();
            this.labelActivationKey = new System.Windows.Forms.Label();
            this.textBoxActivationKey = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.txtSystemSignature = new System.Windows.Forms.TextBox();
            this.btnUseModeLite = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelSystemSignature
            // 
            this.labelSystemSignature.Location = new System.Drawing.Point(12, 20);
            this.labelSystemSignature.Name = "labelSystemSignature";
            this.labelSystemSignature.Size = new System.Drawing.Size(121, 25);
            this.labelSystemSignature.TabIndex = 0;
            this.labelSystemSignature.Text = "This system signature is:";
            // 
            // labelActivationKey
            // 
            this.labelActivationKey.Location = new System.Drawing.Point(12, 50);
            this.labelActivationKey.Name = "labelActivationKey";
            this.labelActivationKey.Size = new System.Drawing.Size(308, 35);
            this.labelActivationKey.TabIndex = 1;
            this.labelActivationKey.Text = "Enter the SphereFlash® Activation Key corresponding to the above signature:";
            // 
            // textBoxActivationKey
            // 
            this.textBoxActivationKey.Location = new System.Drawing.Point(15, 113);
            this.textBoxActivationKey.Name = "textBoxActivationKey";
            this.textBoxActivationKey.Size = new System.Drawing.Size(305, 20);
            this.textBoxActivationKey.TabIndex = 2;
            this.textBoxActivationKey.TextChanged += new System.EventHandler(this.textBoxActivationKey_TextChanged);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(15, 139);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(118, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "Activate License";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // txtSystemSignature
            // 
            this.txtSystemSignature.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtSystemSignature.Location = new System.Drawing.Point(131, 20);
            this.txtSystemSignature.Name = "txtSystemSignature";
            this.txtSystemSignature.ReadOnly = true;
            this.txtSystemSignature.Size = new System.Drawing.Size(189, 21);
            this.txtSystemSignature.TabIndex = 4;
            // 
            // btnUseModeLite
            // 
            this.btnUseModeLite.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnUseModeLite.Location = new System.Drawing.Point(202, 139);
            this.btnUseModeLite.Name = "btnUseModeLite";
            this.btnUseModeLite.Size = new System.Drawing.Size(118, 23);
            this.btnUseModeLite.TabIndex = 5;
            this.btnUseModeLite.Text = "Use mode Lite";
            this.btnUseModeLite.UseVisualStyleBackColor = true;
            // 
            // ActivationKeyForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnUseModeLite;
            this.ClientSize = new System.Drawing.Size(332, 176);
            this.Controls.Add(this.btnUseModeLite);
            this.Controls.Add(this.txtSystemSignature);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.textBoxActivationKey);
            this.Controls.Add(this.labelActivationKey);
            this.Controls.Add(this.labelSystemSignature);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "ActivationKeyForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SphereFlash® Activation";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
