/*
 * A WinForms panel that runs an imaging-device calibration through a model view, shows the
 * resulting dates, plate offsets and light levels, and lets the user accept or discard the result.
 * SetBindings puts the context into the calibration state, connects the model view to the device,
 * subscribes to the context's external trigger and binds the text boxes; ClearBindings undoes
 * this. A run starts either from the Play button or from the external trigger, and both take the
 * same path through lblPlay_Click, which checks the measured offsets against the limits below. The
 * flag CalibrationResultValid in the context's PlateOperation is shared state: it decides whether
 * Accept really accepts or falls back to discarding, and whether Accept and Discard highlight on
 * hover.
 */
using NewAppFG2.CustomControls.ModelViews;
using NewAppFG2.Properties;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NewAppFG2.CustomControls
{
  public class ctrlCalibration : ctrlBase
  {
    /// <summary>
    /// Created on the first SetBindings and reused afterwards; every button handler calls into it,
    /// so SetBindings must have run before any button is used.
    /// </summary>
    private ctrlCalibrate_MV _modelView;
    /// <summary>
    /// Limits are compared against the absolute offset with a strict '&gt;', so for X any value
    /// from -2.0 to +2.0 mm inclusive passes.
    /// </summary>
    public const float MAX_OFFSET_X_MM = 2f;
    public const float MAX_OFFSET_Y_MM = 2f;
    public const float MAX_OFFSET_Z_MM = 6f;
    private IContainer components;
    private Label lblColonyCount;
    private Label lblOperationData;
    private Label label1;
    private Label label2;
    private TextBox txtLastCalibrationDate;
    private Label label3;
    private TextBox txtDueCalibrationDate;
    private Label label4;
    private TextBox txtOffsetZ;
    private Label label5;
    private TextBox txtOffsetY;
    private Label label6;
    private Label label7;
    private TextBox txtOffsetX;
    private Label label8;
    private TextBox txtReflectedRedLevel;
    private Label label9;
    private TextBox txtReflectedBlueLevel;
    private Label label10;
    private Label label11;
    private TextBox txtReflectedIntensity;
    private Label label12;
    private TextBox txtTransmittedRedLevel;
    private Label label13;
    private TextBox txtTransmittedBlueLevel;
    private Label label14;
    private Label label15;
    private TextBox txtTransmittedIntensity;
    private TableLayoutPanel tableLayoutPanel1;
    private Label lblDiscard;
    private Label lblAccept;
    private Label lblPlay;
    private Label lblCircularity;
    private TextBox txtCircularity;
    private Label lblLimitOffsetZ;
    private Label lblLimitOffsetY;
    private Label lblLimitOffsetX;

    public ctrlCalibration()
    {
      // Localized resource texts replace the designer texts, so this must follow
      // InitializeComponent.
      this.InitializeComponent();
      this.label15.Text = Resources.TransmitedLight;
      this.label14.Text = Resources.Intensity;
      this.label13.Text = Resources.BlueLevel;
      this.label12.Text = Resources.RedLevel;
      this.label11.Text = Resources.ReflectedLight;
      this.label10.Text = Resources.Intensity;
      this.label9.Text = Resources.BlueLevel;
      this.label8.Text = Resources.RedLevel;
      this.label7.Text = Resources.PlatePosition;
      this.label6.Text = Resources.OffsetX + " (mm)";
      this.label5.Text = Resources.OffsetY + " (mm)";
      this.label4.Text = Resources.OffsetZ + " (mm)";
      this.label3.Text = Resources.DueCalibrationDate;
      this.label2.Text = Resources.LastCalibrationDate;
      this.lblOperationData.Text = Resources.ImagingDevice;
      this.lblColonyCount.Text = Resources.Calibrate;
      this.lblCircularity.Text = Resources.Circularity;
      // The limit texts, the checks and the comment string in lblPlay_Click all take their
      // numbers from MAX_OFFSET_X_MM, MAX_OFFSET_Y_MM and MAX_OFFSET_Z_MM.
      this.lblLimitOffsetX.Text = string.Format("{0} ± {1} mm", Resources.limit, MAX_OFFSET_X_MM);
      this.lblLimitOffsetY.Text = string.Format("{0} ± {1} mm", Resources.limit, MAX_OFFSET_Y_MM);
      this.lblLimitOffsetZ.Text = string.Format("{0} ± {1} mm", Resources.limit, MAX_OFFSET_Z_MM);
    }

    /// <summary>
    /// Counterpart of SetBindings, run when the panel is left.
    /// </summary>
    public override void ClearBindings()
    {
      this.context.State = ProcessContext.ProcessState.Other;
      // Unsubscribing stops an external trigger from starting a run while this panel is not
      // active.
      this.context.ExtTrigger -= new Action(this.ExternTrigger);
      // Reset so that Accept cannot commit a result left over from an earlier run.
      this.context.PlateOperation.CalibrationResultValid = false;
      this.txtLastCalibrationDate.DataBindings.Clear();
      this.txtDueCalibrationDate.DataBindings.Clear();
      this.txtOffsetX.DataBindings.Clear();
      this.txtOffsetY.DataBindings.Clear();
      this.txtOffsetZ.DataBindings.Clear();
      this.txtReflectedIntensity.DataBindings.Clear();
      this.txtTransmittedIntensity.DataBindings.Clear();
      this.txtReflectedBlueLevel.DataBindings.Clear();
      this.txtTransmittedBlueLevel.DataBindings.Clear();
      this.txtReflectedRedLevel.DataBindings.Clear();
      this.txtTransmittedRedLevel.DataBindings.Clear();
      this.txtCircularity.DataBindings.Clear();
    }

    /// <summary>
    /// The trigger may be raised off the UI thread; BeginInvoke re-posts this method to the UI
    /// thread without waiting, and there it runs the same path as a Play click with a null sender.
    /// </summary>
    private void ExternTrigger()
    {
      if (this.InvokeRequired)
      {
        this.BeginInvoke(new MethodInvoker(this.ExternTrigger));
      }
      else
      {
        this.lblPlay_Click(null, null);
      }
    }

    /// <summary>
    /// Binding Format handler: turns the bound double into text with three decimals, e.g. 1.23456
    /// becomes "1.235"; a null value is replaced by the double 0.0 rather than by a string.
    /// </summary>
    private void FormatDouble(object sender, ConvertEventArgs cevent)
    {
      if (cevent.Value != null)
      {
        cevent.Value = ((double) cevent.Value).ToString("0.000");
      }
      else
      {
        cevent.Value = 0.0;
      }
    }

    /// <summary>
    /// Same as FormatDouble but with four decimals, e.g. 0.98765 becomes "0.9877".
    /// </summary>
    private void FormatDouble5(object sender, ConvertEventArgs cevent)
    {
      if (cevent.Value != null)
      {
        cevent.Value = ((double) cevent.Value).ToString("0.0000");
      }
      else
      {
        cevent.Value = 0.0;
      }
    }

    /// <summary>
    /// Parses the text back into a double with double.Parse in the current culture; text that is
    /// not a number throws FormatException.
    /// </summary>
    private void ParseDouble(object sender, ConvertEventArgs cevent)
    {
      cevent.Value = double.Parse(cevent.Value.ToString());
    }

    public override void SetBindings()
    {
      // The state is set and the result flag cleared before the device is contacted, so a run
      // cannot start against a stale result.
      this.context.State = ProcessContext.ProcessState.Calibration;
      if (this._modelView == null)
      {
        this._modelView = new ctrlCalibrate_MV(this.Context);
      }
      this._modelView.ConnectToDevice();
      this.context.PlateOperation.CalibrationResultValid = false;
      this.context.ExtTrigger += new Action(this.ExternTrigger);
      this.Context.SendToHome();
      // The property name strings must match the model view's property names exactly; formatting
      // is enabled and a null value shows as empty text.
      this.txtLastCalibrationDate.DataBindings.Add("Text", this._modelView, "LastCalibrationDate", true, DataSourceUpdateMode.OnPropertyChanged, string.Empty);
      this.txtDueCalibrationDate.DataBindings.Add("Text", this._modelView, "NextScheduledCalibrationDate", true, DataSourceUpdateMode.OnPropertyChanged, string.Empty);
      // One Binding variable is reused for each field; every numeric field gets the three-decimal
      // formatter except circularity below.
      Binding binding = new Binding("Text", this._modelView, "OffsetX", true, DataSourceUpdateMode.OnPropertyChanged, string.Empty);
      binding.Format += new ConvertEventHandler(this.FormatDouble);
      this.txtOffsetX.DataBindings.Add(binding);
      binding = new Binding("Text", this._modelView, "OffsetY", true, DataSourceUpdateMode.OnPropertyChanged, string.Empty);
      binding.Format += new ConvertEventHandler(this.FormatDouble);
      this.txtOffsetY.DataBindings.Add(binding);
      binding = new Binding("Text", this._modelView, "OffsetZ", true, DataSourceUpdateMode.OnPropertyChanged, string.Empty);
      binding.Format += new ConvertEventHandler(this.FormatDouble);
      this.txtOffsetZ.DataBindings.Add(binding);
      binding = new Binding("Text", this._modelView, "RIntensity", true, DataSourceUpdateMode.OnPropertyChanged, string.Empty);
      binding.Format += new ConvertEventHandler(this.FormatDouble);
      this.txtReflectedIntensity.DataBindings.Add(binding);
      binding = new Binding("Text", this._modelView, "TIntensity", true, DataSourceUpdateMode.OnPropertyChanged, string.Empty);
      binding.Format += new ConvertEventHandler(this.FormatDouble);
      this.txtTransmittedIntensity.DataBindings.Add(binding);
      binding = new Binding("Text", this._modelView, "RBlueLevel", true, DataSourceUpdateMode.OnPropertyChanged, string.Empty);
      binding.Format += new ConvertEventHandler(this.FormatDouble);
      this.txtReflectedBlueLevel.DataBindings.Add(binding);
      binding = new Binding("Text", this._modelView, "TBlueLevel", true, DataSourceUpdateMode.OnPropertyChanged, string.Empty);
      binding.Format += new ConvertEventHandler(this.FormatDouble);
      this.txtTransmittedBlueLevel.DataBindings.Add(binding);
      binding = new Binding("Text", this._modelView, "RRedLevel", true, DataSourceUpdateMode.OnPropertyChanged, string.Empty);
      binding.Format += new ConvertEventHandler(this.FormatDouble);
      this.txtReflectedRedLevel.DataBindings.Add(binding);
      binding = new Binding("Text", this._modelView, "TRedLevel", true, DataSourceUpdateMode.OnPropertyChanged, string.Empty);
      binding.Format += new ConvertEventHandler(this.FormatDouble);
      this.txtTransmittedRedLevel.DataBindings.Add(binding);
      binding = new Binding("Text", this._modelView, "Circularity70mm", true, DataSourceUpdateMode.OnPropertyChanged, string.Empty);
      binding.Format += new ConvertEventHandler(this.FormatDouble5);
      this.txtCircularity.DataBindings.Add(binding);
      // The light levels and the circularity are the internal controls of the run, shown to the
      // roles that have them.
      bool internals = this.Context.Permission.AccessPermissionCurrentUser("group_InternalCalibrationRunDialog_Controls");
      // These sixteen controls already start hidden in InitializeComponent; the dates and offsets
      // are not in the list and stay visible for every user.
      foreach (Control control in new Control[] { this.label8, this.label9, this.label10, this.label11, this.label12, this.label13, this.label14, this.label15,
        this.txtReflectedRedLevel, this.txtReflectedBlueLevel, this.txtReflectedIntensity, this.txtTransmittedRedLevel, this.txtTransmittedBlueLevel,
        this.txtTransmittedIntensity, this.lblCircularity, this.txtCircularity })
        control.Visible = internals;
      // Called only after all bindings exist.
      this._modelView.SelectCalibrationViewAndRefresh();
    }

    /// <summary>
    /// Close button: the model view's CloseAction runs first, then the base Closing.
    /// </summary>
    private void label1_Click(object sender, EventArgs e)
    {
      this._modelView.CloseAction();
      this.Closing();
    }

    /// <summary>
    /// Runs one calibration, checks the offsets, records the limits and offers to accept. Any
    /// exception, from the run or from a limit check, is shown in a message box and clears
    /// CalibrationResultValid.
    /// </summary>
    private void lblPlay_Click(object sender, EventArgs e)
    {
      try
      {
        // Detached for the duration of the run so that a second trigger cannot start another run;
        // the finally block attaches it again on every exit.
        this.context.ExtTrigger -= new Action(this.ExternTrigger);
        this._modelView.ButtonPlay();
        // An offset without a value skips its check. Example: OffsetZ = -6.5 gives |-6.5| = 6.5 >
        // 6, so the message ends with "-6.50mm > ±6.00mm".
        if (this.Context.ImageCaptureContext.CalibrationRun.OffsetX.HasValue && Math.Abs(this.Context.ImageCaptureContext.CalibrationRun.OffsetX.Value) > MAX_OFFSET_X_MM)
        {
          throw new ApplicationException(Resources.calibration_error_offset_X_too_high + "\n" + this.Context.ImageCaptureContext.CalibrationRun.OffsetX.Value.ToString("0.00") + "mm > ±" + MAX_OFFSET_X_MM.ToString("0.00") + "mm");
        }
        if (this.Context.ImageCaptureContext.CalibrationRun.OffsetY.HasValue && Math.Abs(this.Context.ImageCaptureContext.CalibrationRun.OffsetY.Value) > MAX_OFFSET_Y_MM)
        {
          throw new ApplicationException(Resources.calibration_error_offset_Y_too_high + "\n" + this.Context.ImageCaptureContext.CalibrationRun.OffsetY.Value.ToString("0.00") + "mm > ±" + MAX_OFFSET_Y_MM.ToString("0.00") + "mm");
        }
        if (this.Context.ImageCaptureContext.CalibrationRun.OffsetZ.HasValue && Math.Abs(this.Context.ImageCaptureContext.CalibrationRun.OffsetZ.Value) > MAX_OFFSET_Z_MM)
        {
          throw new ApplicationException(Resources.calibration_error_offset_Z_too_high + "\n" + this.Context.ImageCaptureContext.CalibrationRun.OffsetZ.Value.ToString("0.00") + "mm > ±" + MAX_OFFSET_Z_MM.ToString("0.00") + "mm");
        }
        // Stores the limits in the run's comments, e.g. "<<Limits (OffsetX|OffsetY|OffsetZ)mm:
        // (2.00|2.00|6.00)>>"; the numbers use the current culture's decimal separator.
        this.Context.ImageCaptureContext.CalibrationRun.Comments = "<<Limits (OffsetX|OffsetY|OffsetZ)mm: (" + MAX_OFFSET_X_MM.ToString("0.00") + "|" + MAX_OFFSET_Y_MM.ToString("0.00") + "|" + MAX_OFFSET_Z_MM.ToString("0.00") + ")>>";
        // Yes goes through lblAccept_Click, which accepts only if CalibrationResultValid is true
        // and otherwise discards.
        if (MessageBox.Show((IWin32Window) this, Resources.SuccessfulCalibration + "\n" + Resources.NowAcceptOrCancelCalibration, Resources.SuccessfulCalibration, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
        {
          this.lblAccept_Click(this, null);
        }
      }
      catch (Exception ex)
      {
        this.Context.PlateOperation.CalibrationResultValid = false;
        MessageBox.Show((IWin32Window) this, ex.Message, "Operation Run Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
      }
      finally
      {
        this.context.ExtTrigger += new Action(this.ExternTrigger);
      }
    }

    /// <summary>
    /// Any hovered button returns to white when the pointer leaves.
    /// </summary>
    private void lbl_MouseLeave(object sender, EventArgs e)
    {
      Color color = Color.White;
      ((Control) sender).BackColor = color;
    }

    /// <summary>
    /// Hover highlight: Play always lights up, while Accept and Discard stay white unless a valid
    /// result exists. Accept and discard also call this directly to repaint their button for the
    /// current state of the flag.
    /// </summary>
    private void lbl_MouseEnter(object sender, EventArgs e)
    {
      Color color = Color.FromArgb(217, 240, 241);
      string name = ((Control) sender).Name;
      switch (name)
      {
        case "lblAccept":
          if (!this.Context.PlateOperation.CalibrationResultValid)
            color = Color.White;
          break;
        case "lblDiscard":
          if (!this.Context.PlateOperation.CalibrationResultValid)
            color = Color.White;
          break;
        case "lblPlay":
          break;
      }
      ((Control) sender).BackColor = color;
    }

    /// <summary>
    /// With a valid result the model view commits it; without one the click takes the discard path
    /// instead.
    /// </summary>
    private void lblAccept_Click(object sender, EventArgs e)
    {
      if (this.Context.PlateOperation.CalibrationResultValid)
      {
        this._modelView.ButtonAccept();
        this.lbl_MouseEnter(this.lblAccept, null);
      }
      else
      {
        this.lblDiscard_Click(this, null);
      }
    }

    /// <summary>
    /// Restores through the model view, then repaints the Discard highlight.
    /// </summary>
    private void lblDiscard_Click(object sender, EventArgs e)
    {
      this._modelView.ButtonRestore();
      this.lbl_MouseEnter(this.lblDiscard, null);
    }

    /// <summary>
    /// Disposes the designer component container when it exists, then the base control.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout: the light-level and circularity controls start hidden, and SetBindings sets
    /// their visibility; the initial text of txtOffsetX is replaced once its binding is added.
    /// Play, Accept and Discard sit in a three-column table row, and their click and hover handlers
    /// are wired here.
    /// </summary>
    private void InitializeComponent()
    {
      this.lblColonyCount = new Label();
      this.lblOperationData = new Label();
      this.label1 = new Label();
      this.label2 = new Label();
      this.txtLastCalibrationDate = new TextBox();
      this.label3 = new Label();
      this.txtDueCalibrationDate = new TextBox();
      this.label4 = new Label();
      this.txtOffsetZ = new TextBox();
      this.label5 = new Label();
      this.txtOffsetY = new TextBox();
      this.label6 = new Label();
      this.label7 = new Label();
      this.txtOffsetX = new TextBox();
      this.label8 = new Label();
      this.txtReflectedRedLevel = new TextBox();
      this.label9 = new Label();
      this.txtReflectedBlueLevel = new TextBox();
      this.label10 = new Label();
      this.label11 = new Label();
      this.txtReflectedIntensity = new TextBox();
      this.label12 = new Label();
      this.txtTransmittedRedLevel = new TextBox();
      this.label13 = new Label();
      this.txtTransmittedBlueLevel = new TextBox();
      this.label14 = new Label();
      this.label15 = new Label();
      this.txtTransmittedIntensity = new TextBox();
      this.tableLayoutPanel1 = new TableLayoutPanel();
      this.lblDiscard = new Label();
      this.lblAccept = new Label();
      this.lblPlay = new Label();
      this.lblCircularity = new Label();
      this.txtCircularity = new TextBox();
      this.lblLimitOffsetZ = new Label();
      this.lblLimitOffsetY = new Label();
      this.lblLimitOffsetX = new Label();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      this.lblColonyCount.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.lblColonyCount.BackColor = Color.White;
      this.lblColonyCount.FlatStyle = FlatStyle.Flat;
      this.lblColonyCount.Font = new Font("Verdana", 12f, FontStyle.Bold);
      this.lblColonyCount.Image = (Image) Resources.CalibrationBar1;
      this.lblColonyCount.ImageAlign = ContentAlignment.MiddleLeft;
      this.lblColonyCount.Location = new Point(1, 0);
      this.lblColonyCount.Name = "lblColonyCount";
      this.lblColonyCount.Padding = new Padding(3, 0, 0, 0);
      this.lblColonyCount.Size = new Size(264, 34);
      this.lblColonyCount.TabIndex = 162;
      this.lblColonyCount.Text = "Calibrate";
      this.lblColonyCount.TextAlign = ContentAlignment.MiddleRight;
      this.lblOperationData.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.lblOperationData.Font = new Font("Arial", 9f, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, (byte) 0);
      this.lblOperationData.Location = new Point(3, 37);
      this.lblOperationData.Name = "lblOperationData";
      this.lblOperationData.Size = new Size(294, 14);
      this.lblOperationData.TabIndex = 159;
      this.lblOperationData.Text = "Imaging Device";
      this.label1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.label1.Image = (Image) Resources.DiscardButton1;
      this.label1.Location = new Point(267, 2);
      this.label1.Name = "label1";
      this.label1.Size = new Size(32, 28);
      this.label1.TabIndex = 163;
      this.label1.Click += new EventHandler(this.label1_Click);
      this.label2.AutoSize = true;
      this.label2.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.label2.Location = new Point(3, 58);
      this.label2.Name = "label2";
      this.label2.Size = new Size(132, 16);
      this.label2.TabIndex = 164;
      this.label2.Text = "Last Calibration Date";
      this.txtLastCalibrationDate.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.txtLastCalibrationDate.BorderStyle = BorderStyle.FixedSingle;
      this.txtLastCalibrationDate.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.txtLastCalibrationDate.Location = new Point(197, 56);
      this.txtLastCalibrationDate.Name = "txtLastCalibrationDate";
      this.txtLastCalibrationDate.ReadOnly = true;
      this.txtLastCalibrationDate.Size = new Size(100, 21);
      this.txtLastCalibrationDate.TabIndex = 165;
      this.txtLastCalibrationDate.TextAlign = HorizontalAlignment.Right;
      this.label3.AutoSize = true;
      this.label3.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.label3.Location = new Point(3, 81);
      this.label3.Name = "label3";
      this.label3.Size = new Size(132, 16);
      this.label3.TabIndex = 166;
      this.label3.Text = "Calibration Due Date";
      this.txtDueCalibrationDate.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.txtDueCalibrationDate.BorderStyle = BorderStyle.FixedSingle;
      this.txtDueCalibrationDate.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.txtDueCalibrationDate.Location = new Point(197, 79);
      this.txtDueCalibrationDate.Name = "txtDueCalibrationDate";
      this.txtDueCalibrationDate.ReadOnly = true;
      this.txtDueCalibrationDate.Size = new Size(100, 21);
      this.txtDueCalibrationDate.TabIndex = 167;
      this.txtDueCalibrationDate.TextAlign = HorizontalAlignment.Right;
      this.label4.AutoSize = true;
      this.label4.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.label4.Location = new Point(3, 172);
      this.label4.Name = "label4";
      this.label4.Size = new Size(86, 16);
      this.label4.TabIndex = 173;
      this.label4.Text = "Offset Z (mm)";
      this.txtOffsetZ.BorderStyle = BorderStyle.FixedSingle;
      this.txtOffsetZ.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.txtOffsetZ.Location = new Point(113, 170);
      this.txtOffsetZ.Name = "txtOffsetZ";
      this.txtOffsetZ.ReadOnly = true;
      this.txtOffsetZ.Size = new Size(75, 21);
      this.txtOffsetZ.TabIndex = 174;
      this.txtOffsetZ.TextAlign = HorizontalAlignment.Right;
      this.label5.AutoSize = true;
      this.label5.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.label5.Location = new Point(3, 149);
      this.label5.Name = "label5";
      this.label5.Size = new Size(87, 16);
      this.label5.TabIndex = 171;
      this.label5.Text = "Offset Y (mm)";
      this.txtOffsetY.BorderStyle = BorderStyle.FixedSingle;
      this.txtOffsetY.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.txtOffsetY.Location = new Point(113, 147);
      this.txtOffsetY.Name = "txtOffsetY";
      this.txtOffsetY.ReadOnly = true;
      this.txtOffsetY.Size = new Size(75, 21);
      this.txtOffsetY.TabIndex = 172;
      this.txtOffsetY.TextAlign = HorizontalAlignment.Right;
      this.label6.AutoSize = true;
      this.label6.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.label6.Location = new Point(3, 126);
      this.label6.Name = "label6";
      this.label6.Size = new Size(86, 16);
      this.label6.TabIndex = 169;
      this.label6.Text = "Offset X (mm)";
      this.label7.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.label7.Font = new Font("Arial", 9f, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, (byte) 0);
      this.label7.Location = new Point(3, 103);
      this.label7.Name = "label7";
      this.label7.Size = new Size(294, 14);
      this.label7.TabIndex = 168;
      this.label7.Text = "Plate Position";
      this.txtOffsetX.BorderStyle = BorderStyle.FixedSingle;
      this.txtOffsetX.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.txtOffsetX.Location = new Point(113, 124);
      this.txtOffsetX.Name = "txtOffsetX";
      this.txtOffsetX.ReadOnly = true;
      this.txtOffsetX.Size = new Size(75, 21);
      this.txtOffsetX.TabIndex = 170;
      this.txtOffsetX.Text = "88.88";
      this.txtOffsetX.TextAlign = HorizontalAlignment.Right;
      this.label8.AutoSize = true;
      this.label8.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.label8.Location = new Point(3, 286);
      this.label8.Name = "label8";
      this.label8.Size = new Size(100, 16);
      this.label8.TabIndex = 180;
      this.label8.Text = "Red Level (±%)";
      this.label8.Visible = false;
      this.txtReflectedRedLevel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.txtReflectedRedLevel.BorderStyle = BorderStyle.FixedSingle;
      this.txtReflectedRedLevel.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.txtReflectedRedLevel.Location = new Point(197, 284);
      this.txtReflectedRedLevel.Name = "txtReflectedRedLevel";
      this.txtReflectedRedLevel.ReadOnly = true;
      this.txtReflectedRedLevel.Size = new Size(100, 21);
      this.txtReflectedRedLevel.TabIndex = 181;
      this.txtReflectedRedLevel.TextAlign = HorizontalAlignment.Right;
      this.txtReflectedRedLevel.Visible = false;
      this.label9.AutoSize = true;
      this.label9.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.label9.Location = new Point(3, 263);
      this.label9.Name = "label9";
      this.label9.Size = new Size(104, 16);
      this.label9.TabIndex = 178;
      this.label9.Text = "Blue Level  (±%)";
      this.label9.Visible = false;
      this.txtReflectedBlueLevel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.txtReflectedBlueLevel.BorderStyle = BorderStyle.FixedSingle;
      this.txtReflectedBlueLevel.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.txtReflectedBlueLevel.Location = new Point(197, 261);
      this.txtReflectedBlueLevel.Name = "txtReflectedBlueLevel";
      this.txtReflectedBlueLevel.ReadOnly = true;
      this.txtReflectedBlueLevel.Size = new Size(100, 21);
      this.txtReflectedBlueLevel.TabIndex = 179;
      this.txtReflectedBlueLevel.TextAlign = HorizontalAlignment.Right;
      this.txtReflectedBlueLevel.Visible = false;
      this.label10.AutoSize = true;
      this.label10.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.label10.Location = new Point(3, 240);
      this.label10.Name = "label10";
      this.label10.Size = new Size(86, 16);
      this.label10.TabIndex = 176;
      this.label10.Text = "Intensity (±%)";
      this.label10.Visible = false;
      this.label11.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.label11.Font = new Font("Arial", 9f, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, (byte) 0);
      this.label11.Location = new Point(3, 217);
      this.label11.Name = "label11";
      this.label11.Size = new Size(294, 13);
      this.label11.TabIndex = 175;
      this.label11.Text = "Reflected Light";
      this.label11.Visible = false;
      this.txtReflectedIntensity.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.txtReflectedIntensity.BorderStyle = BorderStyle.FixedSingle;
      this.txtReflectedIntensity.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.txtReflectedIntensity.Location = new Point(197, 238);
      this.txtReflectedIntensity.Name = "txtReflectedIntensity";
      this.txtReflectedIntensity.ReadOnly = true;
      this.txtReflectedIntensity.Size = new Size(100, 21);
      this.txtReflectedIntensity.TabIndex = 177;
      this.txtReflectedIntensity.TextAlign = HorizontalAlignment.Right;
      this.txtReflectedIntensity.Visible = false;
      this.label12.AutoSize = true;
      this.label12.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.label12.Location = new Point(3, 377);
      this.label12.Name = "label12";
      this.label12.Size = new Size(100, 16);
      this.label12.TabIndex = 187;
      this.label12.Text = "Red Level (±%)";
      this.label12.Visible = false;
      this.txtTransmittedRedLevel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.txtTransmittedRedLevel.BorderStyle = BorderStyle.FixedSingle;
      this.txtTransmittedRedLevel.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.txtTransmittedRedLevel.Location = new Point(197, 375);
      this.txtTransmittedRedLevel.Name = "txtTransmittedRedLevel";
      this.txtTransmittedRedLevel.ReadOnly = true;
      this.txtTransmittedRedLevel.Size = new Size(100, 21);
      this.txtTransmittedRedLevel.TabIndex = 188;
      this.txtTransmittedRedLevel.TextAlign = HorizontalAlignment.Right;
      this.txtTransmittedRedLevel.Visible = false;
      this.label13.AutoSize = true;
      this.label13.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.label13.Location = new Point(3, 354);
      this.label13.Name = "label13";
      this.label13.Size = new Size(104, 16);
      this.label13.TabIndex = 185;
      this.label13.Text = "Blue Level  (±%)";
      this.label13.Visible = false;
      this.txtTransmittedBlueLevel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.txtTransmittedBlueLevel.BorderStyle = BorderStyle.FixedSingle;
      this.txtTransmittedBlueLevel.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.txtTransmittedBlueLevel.Location = new Point(197, 352);
      this.txtTransmittedBlueLevel.Name = "txtTransmittedBlueLevel";
      this.txtTransmittedBlueLevel.ReadOnly = true;
      this.txtTransmittedBlueLevel.Size = new Size(100, 21);
      this.txtTransmittedBlueLevel.TabIndex = 186;
      this.txtTransmittedBlueLevel.TextAlign = HorizontalAlignment.Right;
      this.txtTransmittedBlueLevel.Visible = false;
      this.label14.AutoSize = true;
      this.label14.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.label14.Location = new Point(3, 331);
      this.label14.Name = "label14";
      this.label14.Size = new Size(86, 16);
      this.label14.TabIndex = 183;
      this.label14.Text = "Intensity (±%)";
      this.label14.Visible = false;
      this.label15.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.label15.Font = new Font("Arial", 9f, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, (byte) 0);
      this.label15.Location = new Point(3, 308);
      this.label15.Name = "label15";
      this.label15.Size = new Size(294, 13);
      this.label15.TabIndex = 182;
      this.label15.Text = "Transmited Light";
      this.label15.Visible = false;
      this.txtTransmittedIntensity.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.txtTransmittedIntensity.BorderStyle = BorderStyle.FixedSingle;
      this.txtTransmittedIntensity.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.txtTransmittedIntensity.Location = new Point(197, 329);
      this.txtTransmittedIntensity.Name = "txtTransmittedIntensity";
      this.txtTransmittedIntensity.ReadOnly = true;
      this.txtTransmittedIntensity.Size = new Size(100, 21);
      this.txtTransmittedIntensity.TabIndex = 184;
      this.txtTransmittedIntensity.TextAlign = HorizontalAlignment.Right;
      this.txtTransmittedIntensity.Visible = false;
      this.tableLayoutPanel1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.tableLayoutPanel1.BackColor = Color.White;
      this.tableLayoutPanel1.ColumnCount = 3;
      this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25f));
      this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25f));
      this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25f));
      this.tableLayoutPanel1.Controls.Add(this.lblDiscard, 2, 0);
      this.tableLayoutPanel1.Controls.Add(this.lblAccept, 1, 0);
      this.tableLayoutPanel1.Controls.Add(this.lblPlay, 0, 0);
      this.tableLayoutPanel1.Location = new Point(3, 576);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 1;
      this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
      this.tableLayoutPanel1.Size = new Size(295, 42);
      this.tableLayoutPanel1.TabIndex = 189;
      this.lblDiscard.Dock = DockStyle.Fill;
      this.lblDiscard.Image = (Image) Resources.DiscardButton1;
      this.lblDiscard.Location = new Point(199, 0);
      this.lblDiscard.Name = "lblDiscard";
      this.lblDiscard.Size = new Size(93, 42);
      this.lblDiscard.TabIndex = 165;
      this.lblDiscard.Click += new EventHandler(this.lblDiscard_Click);
      this.lblDiscard.MouseEnter += new EventHandler(this.lbl_MouseEnter);
      this.lblDiscard.MouseLeave += new EventHandler(this.lbl_MouseLeave);
      this.lblAccept.Dock = DockStyle.Fill;
      this.lblAccept.Image = (Image) Resources.AcceptButton1;
      this.lblAccept.Location = new Point(101, 0);
      this.lblAccept.Name = "lblAccept";
      this.lblAccept.Size = new Size(92, 42);
      this.lblAccept.TabIndex = 164;
      this.lblAccept.Click += new EventHandler(this.lblAccept_Click);
      this.lblAccept.MouseEnter += new EventHandler(this.lbl_MouseEnter);
      this.lblAccept.MouseLeave += new EventHandler(this.lbl_MouseLeave);
      this.lblPlay.Dock = DockStyle.Fill;
      this.lblPlay.Image = (Image) Resources.ApplyButton1;
      this.lblPlay.Location = new Point(3, 0);
      this.lblPlay.Name = "lblPlay";
      this.lblPlay.Size = new Size(92, 42);
      this.lblPlay.TabIndex = 163;
      this.lblPlay.Click += new EventHandler(this.lblPlay_Click);
      this.lblPlay.MouseEnter += new EventHandler(this.lbl_MouseEnter);
      this.lblPlay.MouseLeave += new EventHandler(this.lbl_MouseLeave);
      this.lblCircularity.AutoSize = true;
      this.lblCircularity.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.lblCircularity.Location = new Point(3, 195);
      this.lblCircularity.Name = "lblCircularity";
      this.lblCircularity.Size = new Size(66, 16);
      this.lblCircularity.TabIndex = 190;
      this.lblCircularity.Text = "Circularity";
      this.lblCircularity.Visible = false;
      this.txtCircularity.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.txtCircularity.BorderStyle = BorderStyle.FixedSingle;
      this.txtCircularity.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.txtCircularity.Location = new Point(197, 193);
      this.txtCircularity.Name = "txtCircularity";
      this.txtCircularity.ReadOnly = true;
      this.txtCircularity.Size = new Size(100, 21);
      this.txtCircularity.TabIndex = 191;
      this.txtCircularity.TextAlign = HorizontalAlignment.Right;
      this.txtCircularity.Visible = false;
      this.lblLimitOffsetZ.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.lblLimitOffsetZ.Location = new Point(194, 169);
      this.lblLimitOffsetZ.Name = "lblLimitOffsetZ";
      this.lblLimitOffsetZ.Size = new Size(103, 22);
      this.lblLimitOffsetZ.TabIndex = 194;
      this.lblLimitOffsetZ.Text = "limit: ";
      this.lblLimitOffsetZ.TextAlign = ContentAlignment.MiddleLeft;
      this.lblLimitOffsetY.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.lblLimitOffsetY.Location = new Point(194, 146);
      this.lblLimitOffsetY.Name = "lblLimitOffsetY";
      this.lblLimitOffsetY.Size = new Size(103, 22);
      this.lblLimitOffsetY.TabIndex = 193;
      this.lblLimitOffsetY.Text = "limit: ";
      this.lblLimitOffsetY.TextAlign = ContentAlignment.MiddleLeft;
      this.lblLimitOffsetX.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.lblLimitOffsetX.Location = new Point(194, 123);
      this.lblLimitOffsetX.Name = "lblLimitOffsetX";
      this.lblLimitOffsetX.Size = new Size(103, 22);
      this.lblLimitOffsetX.TabIndex = 192;
      this.lblLimitOffsetX.Text = "limit: ";
      this.lblLimitOffsetX.TextAlign = ContentAlignment.MiddleLeft;
      this.AutoScaleMode = AutoScaleMode.None;
      this.AutoScroll = true;
      this.BackColor = Color.White;
      this.Controls.Add(this.lblLimitOffsetZ);
      this.Controls.Add(this.lblLimitOffsetY);
      this.Controls.Add(this.lblLimitOffsetX);
      this.Controls.Add(this.lblCircularity);
      this.Controls.Add(this.txtCircularity);
      this.Controls.Add(this.tableLayoutPanel1);
      this.Controls.Add(this.label12);
      this.Controls.Add(this.txtTransmittedRedLevel);
      this.Controls.Add(this.label13);
      this.Controls.Add(this.txtTransmittedBlueLevel);
      this.Controls.Add(this.label14);
      this.Controls.Add(this.label15);
      this.Controls.Add(this.txtTransmittedIntensity);
      this.Controls.Add(this.label8);
      this.Controls.Add(this.txtReflectedRedLevel);
      this.Controls.Add(this.label9);
      this.Controls.Add(this.txtReflectedBlueLevel);
      this.Controls.Add(this.label10);
      this.Controls.Add(this.label11);
      this.Controls.Add(this.txtReflectedIntensity);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.txtOffsetZ);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.txtOffsetY);
      this.Controls.Add(this.label6);
      this.Controls.Add(this.label7);
      this.Controls.Add(this.txtOffsetX);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.txtDueCalibrationDate);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.txtLastCalibrationDate);
      this.Controls.Add(this.lblColonyCount);
      this.Controls.Add(this.lblOperationData);
      this.Controls.Add(this.label1);
      this.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.Name = "ctrlCalibration";
      this.Size = new Size(300, 621);
      this.tableLayoutPanel1.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
