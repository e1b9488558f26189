/*
 * A settings panel that lets the user edit system options through checkboxes and text boxes bound
 * to a ctrlEnvironment_System_MV model view. The constructor builds the designer controls and then
 * replaces their captions with resource strings. SetBindings creates the model view from Context
 * on its first call and attaches one binding per edited property, routing numeric text boxes
 * through Parse handlers that clamp values into fixed ranges. ClearBindings removes those
 * bindings, and it has to run before SetBindings is called again, since WinForms rejects a second
 * binding to the same control property. The button handlers forward to the model view, so they
 * rely on SetBindings having already created it.
 */
using NewAppFG2.CustomControls.ModelViews;
using System.Windows.Forms;

namespace NewAppFG2.CustomControls
{
    public partial class ctrlEnvironment_System : ctrlBase
    {
        public ctrlEnvironment_System()
        {
            // InitializeComponent creates every control field, so it must run before any caption
            // below is assigned; otherwise those fields are still null.
            this.InitializeComponent();
            this.chkExportResults.Text = NewAppFG2.Properties.Resources.ExportResultsToFolder;
            this.chkIncludeImages.Text = NewAppFG2.Properties.Resources.IncludeImages;
            this.lblExportResultsFolder.Text = NewAppFG2.Properties.Resources.RemoteExportFolderPath;
            this.button1.Text = NewAppFG2.Properties.Resources.ExportExistingResults;
            this.lblUseThisDecimalSeparator.Text = NewAppFG2.Properties.Resources.UseThisCharAsListSeparator;
            this.chkUseSystemDecimalSeparator.Text = "Use global systems decimal separator";

            // Each resource string replaces the caption set in the designer file, so the text
            // shown at run time comes from these assignments.
            this.lblTitle.Text = Properties.Resources.EnvironmentOptions;
            this.lblSystemOptions.Text = Properties.Resources.SystemOptions;
            this.screenPpilabel.Text = Properties.Resources.ScreenPpi;
            this.chkForceChangePasswordAfterExpired.Text = Properties.Resources.ForceChangePasswordAfterExpires;
            this.chkAdmitOnlyStrongPasswords.Text = Properties.Resources.AdmitOnlyStrongPasswords;
            this.chkForceNewCalibration.Text = Properties.Resources.ForceNewCalibrationWhenExpires;
            // This literal caption is overwritten further down by the TimeUntilSuspendByInactivity
            // resource string, so the later assignment is the one that shows.
            this.lblTimeUntilSuspendByInactivity.Text = "Time until suspend by inactivity (minutes)";

            this.chkUseSystemListSeparator.Text = Properties.Resources.GetListSeparatorFromSystem;
            this.lblUseThisListSeparator.Text = Properties.Resources.UseThisCharAsListSeparator;
            this.gbListSeparator.Text = Properties.Resources.ListSeparator;

            this.gbRemoteExport.Text = Properties.Resources.gbRemoteExportText;
            this.lblTimeUntilSuspendByInactivity.Text = Properties.Resources.TimeUntilSuspendByInactivity;

            this.gbRemoteInputFolder.Text = Properties.Resources.RemoteInputFolder;
            this.lblRemoteInputFolder.Text = Properties.Resources.RemoteInputFolderPath;

            this.lblDilutionFactor.Text = Properties.Resources.DilutionFactor;
            this.lblInoculatedVolume.Text = Properties.Resources.InoculatedVolume;

            this.lblCalibrationInterval.Text = Properties.Resources.CalibrationInterval;
            this.lblPwdExpirationTime.Text = Properties.Resources.PwdExpirationTime;

            this.chkForceVerifications.Text = Properties.Resources.chkForceVerifications;
            this.lblVerificationsInterval.Text = Properties.Resources.VerificationsInterval;

            this.gbValueLimits.Text = Properties.Resources.ValueLimits;
        }

        #region Attributes

        /// <summary>
        /// Stays null until SetBindings first runs; every click handler and the cross-limit checks
        /// in the Parse handlers dereference it.
        /// </summary>
        protected ctrlEnvironment_System_MV _modelView;

        #endregion

        #region Methods

        /// <summary>
        /// Clears every binding made in SetBindings, so SetBindings can run again.
        /// </summary>
        public override void ClearBindings()
        {
            // The decimal and list separator boxes each carry two bindings, Text and Enabled, and
            // clearing the collection removes both at once.
            this.screenPpiBox.DataBindings.Clear();
            this.chkForceChangePasswordAfterExpired.DataBindings.Clear();
            this.chkAdmitOnlyStrongPasswords.DataBindings.Clear();
            this.chkForceNewCalibration.DataBindings.Clear();
            this.txtTimeUntilSuspendByInactivity.DataBindings.Clear();
            this.chkUseSystemDecimalSeparator.DataBindings.Clear();
            this.chkUseSystemListSeparator.DataBindings.Clear();
            this.txtDecimalSeparator.DataBindings.Clear();
            this.txtListSeparator.DataBindings.Clear();
            this.txtExportResultsFolder.DataBindings.Clear();
            this.txtCalibrationInterval.DataBindings.Clear();
            this.txtRemoteInputFolderPath.DataBindings.Clear();
            this.chkExportResults.DataBindings.Clear();
            this.chkIncludeImages.DataBindings.Clear();
            this.txtInoculatedVolumeLowerLimit.DataBindings.Clear();
            this.txtInoculatedVolumeUpperLimit.DataBindings.Clear();
            this.txtDilutionFactorLowerLimit.DataBindings.Clear();
            this.txtDilutionFactorUpperLimit.DataBindings.Clear();
            this.txtPwdExpirationTime.DataBindings.Clear();
            this.txtVerificationsInterval.DataBindings.Clear();
            this.chkForceVerifications.DataBindings.Clear();
        }

        //Process view properties
        public override void SetBindings()
        {
            // The model view is created only once and then reused, so its values survive a
            // ClearBindings and SetBindings cycle; only the bindings are rebuilt.
            if (_modelView == null)
                _modelView = new ctrlEnvironment_System_MV(Context);

            // Nearly every binding uses OnPropertyChanged, so each keystroke is pushed to the model
            // view and goes through any Parse handler at once.
            this.screenPpiBox.DataBindings.Add("Text", _modelView, "ScreenPpi", true, DataSourceUpdateMode.OnPropertyChanged);

            this.chkForceChangePasswordAfterExpired.DataBindings.Add("Checked", _modelView, "ForceChangePassword", true, DataSourceUpdateMode.OnPropertyChanged);
            this.chkAdmitOnlyStrongPasswords.DataBindings.Add("Checked", _modelView, "AdmitOnlyStrongPasswords", true, DataSourceUpdateMode.OnPropertyChanged);
            this.chkForceNewCalibration.DataBindings.Add("Checked", _modelView, "ForceNewCalibration", true, DataSourceUpdateMode.OnPropertyChanged);
            // The Parse handler is attached before the binding is added, so every value pushed
            // from this box to MinutesForAutomaticLogout is clamped first.
            Binding txtTimeUntilSuspendByInactivityBinding = new Binding("Text", _modelView, "MinutesForAutomaticLogout", true, DataSourceUpdateMode.OnPropertyChanged);
            txtTimeUntilSuspendByInactivityBinding.Parse += this.binding_txtTimeUntilSuspendByInactivity_Parse;
            this.txtTimeUntilSuspendByInactivity.DataBindings.Add(txtTimeUntilSuspendByInactivityBinding);

            this.chkUseSystemDecimalSeparator.DataBindings.Add("Checked", _modelView, "UseSystemsDecimalSeparator", true, DataSourceUpdateMode.OnPropertyChanged);
            this.chkUseSystemListSeparator.DataBindings.Add("Checked", _modelView, "UseSystemsListSeparator", true, DataSourceUpdateMode.OnPropertyChanged);

            this.txtDecimalSeparator.DataBindings.Add("Text", _modelView, "DecimalSeparator", true, DataSourceUpdateMode.OnPropertyChanged);
            // Enabled follows the model view's EnableCustomDecimalSeparator flag, so whether the
            // single-character box can be edited is decided by the model view rather than by this
            // control.
            this.txtDecimalSeparator.DataBindings.Add("Enabled", _modelView, "EnableCustomDecimalSeparator", true, DataSourceUpdateMode.OnPropertyChanged);
            this.txtListSeparator.DataBindings.Add("Text", _modelView, "ListSeparator", true, DataSourceUpdateMode.OnPropertyChanged);
            this.txtListSeparator.DataBindings.Add("Enabled", _modelView, "EnableCustomListSeparator", true, DataSourceUpdateMode.OnPropertyChanged);

            this.txtExportResultsFolder.DataBindings.Add("Text", _modelView, "ExportResultsFolder", true, DataSourceUpdateMode.OnPropertyChanged);

            this.txtCalibrationInterval.DataBindings.Add("Text", _modelView, "CalibrationInterval", true, DataSourceUpdateMode.OnPropertyChanged);

            this.txtRemoteInputFolderPath.DataBindings.Add("Text", _modelView, "RemoteInputFolder", true, DataSourceUpdateMode.OnPropertyChanged);

            this.chkExportResults.DataBindings.Add("Checked", _modelView, "ExportResults", true, DataSourceUpdateMode.OnPropertyChanged);
            this.chkIncludeImages.DataBindings.Add("Checked", _modelView, "IncludeImages", true, DataSourceUpdateMode.OnPropertyChanged);

            Binding InoculatedVolumeLowerLimit = new Binding("Text", _modelView, "InoculatedVolumeLowerLimit", true, DataSourceUpdateMode.OnPropertyChanged);
            InoculatedVolumeLowerLimit.Parse += this.binding_txtInoculatedVolumeLowerLimit_Parse;
            txtInoculatedVolumeLowerLimit.DataBindings.Add(InoculatedVolumeLowerLimit);

            // Upper limits push on validation, which usually means when the box loses focus, not
            // on each keystroke. With per-keystroke updates, a partial entry such as "1" while
            // typing "150" with a lower limit of 10 would be raised to 10 at once by the Parse
            // handler.
            Binding InoculatedVolumeUpperLimit = new Binding("Text", _modelView, "InoculatedVolumeUpperLimit", true, DataSourceUpdateMode.OnValidation);
            InoculatedVolumeUpperLimit.Parse += this.binding_txtInoculatedVolumeUpperLimit_Parse;
            txtInoculatedVolumeUpperLimit.DataBindings.Add(InoculatedVolumeUpperLimit);

            Binding DilutionFactorLowerLimit = new Binding("Text", _modelView, "DilutionFactorLowerLimit", true, DataSourceUpdateMode.OnPropertyChanged);
            DilutionFactorLowerLimit.Parse += this.binding_txtDilutionFactorLowerLimit_Parse;
            txtDilutionFactorLowerLimit.DataBindings.Add(DilutionFactorLowerLimit);

            Binding DilutionFactorUpperLimit = new Binding("Text", _modelView, "DilutionFactorUpperLimit", true, DataSourceUpdateMode.OnValidation);
            DilutionFactorUpperLimit.Parse += this.binding_txtDilutionFactorUpperLimit_Parse;
            txtDilutionFactorUpperLimit.DataBindings.Add(DilutionFactorUpperLimit);

            Binding DaysToLapsePwdBinding = new Binding("Text", _modelView, "DaysToLapsePwd", true, DataSourceUpdateMode.OnPropertyChanged);
            DaysToLapsePwdBinding.Parse += this.binding_txtPwdExpirationTime_Parse;
            this.txtPwdExpirationTime.DataBindings.Add(DaysToLapsePwdBinding);

            // Neither of these bindings has a Parse handler, so the text goes to
            // VerificationInterval through the binding's default conversion only.
            this.txtVerificationsInterval.DataBindings.Add("Text", _modelView, "VerificationInterval", true, DataSourceUpdateMode.OnPropertyChanged);
            this.chkForceVerifications.DataBindings.Add("Checked", _modelView, "ForceVerification", true, DataSourceUpdateMode.OnPropertyChanged);
        }

        /// <summary>
        /// Clamps the typed lower limit to the range 0.001 to 1000, then caps it at the model
        /// view's current upper limit. Each check parses e.Value again, so it sees any value an
        /// earlier check replaced. Examples: "0" becomes 0.001, "2000" becomes 1000, and "80" with
        /// an upper limit of 50 becomes 50. Empty or non-numeric text makes double.Parse throw, and
        /// the catch sets min. Text that passes every check stays a string for the binding to
        /// convert.
        /// </summary>
        private void binding_txtInoculatedVolumeLowerLimit_Parse(object sender, ConvertEventArgs e)
        {
            double min = 0.001;
            double max = 1000;
            try
            {
                if (double.Parse(e.Value.ToString()) < min)
                {
                    e.Value = min;
                }
                if (double.Parse(e.Value.ToString()) > max)
                {
                    e.Value = max;
                }
                if (double.Parse(e.Value.ToString()) > _modelView.InoculatedVolumeUpperLimit)
                {
                    e.Value = _modelView.InoculatedVolumeUpperLimit;
                }
            }
            catch (System.Exception error)
            {
                System.Console.WriteLine(error.Message);
                e.Value = min;
            }
        }

        /// <summary>
        /// Mirrors the lower-limit handler, except that the last check raises the value to the
        /// model view's lower limit. For example, "5" with a lower limit of 10 becomes 10, and
        /// "abc" becomes 0.001.
        /// </summary>
        private void binding_txtInoculatedVolumeUpperLimit_Parse(object sender, ConvertEventArgs e)
        {
            double min = 0.001;
            double max = 1000;
            try
            {
                if (double.Parse(e.Value.ToString()) < min)
                {
                    e.Value = min;
                }
                if (double.Parse(e.Value.ToString()) > max)
                {
                    e.Value = max;
                }
                if (double.Parse(e.Value.ToString()) < _modelView.InoculatedVolumeLowerLimit)
                {
                    e.Value = _modelView.InoculatedVolumeLowerLimit;
                }
            }
            catch (System.Exception error)
            {
                System.Console.WriteLine(error.Message);
                e.Value = min;
            }
        }

        /// <summary>
        /// Clamps the dilution factor lower limit to the range 1 to 10000000000 and caps it at the
        /// current upper limit. For example, "0.5" becomes 1, and "500" with an upper limit of 100
        /// becomes 100. Unparsable text falls back to 1.
        /// </summary>
        private void binding_txtDilutionFactorLowerLimit_Parse(object sender, ConvertEventArgs e)
        {
            double min = 1;
            double max = 10000000000;
            try
            {
                if (double.Parse(e.Value.ToString()) < min)
                {
                    e.Value = min;
                }
                if (double.Parse(e.Value.ToString()) > max)
                {
                    e.Value = max;
                }
                if (double.Parse(e.Value.ToString()) > _modelView.DilutionFactorUpperLimit)
                {
                    e.Value = _modelView.DilutionFactorUpperLimit;
                }
            }
            catch (System.Exception error)
            {
                System.Console.WriteLine(error.Message);
                e.Value = min;
            }
        }

        /// <summary>
        /// Same range as the lower dilution limit, but the value is raised to the current lower
        /// limit. For example, "20" with a lower limit of 100 becomes 100.
        /// </summary>
        private void binding_txtDilutionFactorUpperLimit_Parse(object sender, ConvertEventArgs e)
        {
            double min = 1;
            double max = 10000000000;
            try
            {
                if (double.Parse(e.Value.ToString()) < min)
                {
                    e.Value = min;
                }
                if (double.Parse(e.Value.ToString()) > max)
                {
                    e.Value = max;
                }
                if (double.Parse(e.Value.ToString()) < _modelView.DilutionFactorLowerLimit)
                {
                    e.Value = _modelView.DilutionFactorLowerLimit;
                }
            }
            catch (System.Exception error)
            {
                System.Console.WriteLine(error.Message);
                e.Value = min;
            }
        }

        /// <summary>
        /// Keeps the password lifetime between 1 and 3650. For example, "0" becomes 1 and "5000"
        /// becomes 3650. Text that cannot be parsed, including an empty box, is replaced by 1.
        /// </summary>
        private void binding_txtPwdExpirationTime_Parse(object sender, ConvertEventArgs e)
        {
            try
            {
                if (double.Parse(e.Value.ToString()) < 1)
                {
                    e.Value = 1d;
                }
                if (double.Parse(e.Value.ToString()) > 3650)
                {
                    e.Value = 3650;
                }
            }
            catch(System.Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                e.Value = 1d;
            }
        }

        /// <summary>
        /// Keeps the inactivity timeout between 1 and 1440 minutes. For example, "0" becomes 1 and
        /// "2000" becomes 1440. Parse failures fall back to 1.
        /// </summary>
        private void binding_txtTimeUntilSuspendByInactivity_Parse(object sender, ConvertEventArgs e)
        {
            try
            {
                if (double.Parse(e.Value.ToString()) < 1)
                {
                    e.Value = 1d;
                }
                if (double.Parse(e.Value.ToString()) > 1440)
                {
                    e.Value = 1440d;
                }
            }
            catch (System.Exception error)
            {
                System.Console.WriteLine(error.Message);
                e.Value = 1d;
            }
        }

        private void BtnCloseUpToRoot_Click(object sender, System.EventArgs e)
        {
            // The model view's CloseAction runs before ClosingUpToRoot, so it acts while this
            // control is still open.
            _modelView.CloseAction();
            ClosingUpToRoot();
        }
        private void BtnReturnToParent_Click(object sender, System.EventArgs e)
        {
            // Unlike the close-to-root button, this handler does not call the model view's
            // CloseAction.
            Closing();
        }

        private void btnChooseRemoteExportFolder_Click(object sender, System.EventArgs e)
        {
            // Folder selection and export are handled entirely by the model view. This control
            // only forwards the click, and the chosen paths come back through the bound read-only
            // text boxes.
            _modelView.ChooseRemoteExportFolder();
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            _modelView.ExportOldResults();
        }

        private void btnChooseRemoteInputFolder_Click(object sender, System.EventArgs e)
        {
            _modelView.ChooseRemoteInputFolder();
        }

        private void chkIncludeImages_CheckedChanged(object sender, System.EventArgs e)
        {

        }
        #endregion
    }
}
