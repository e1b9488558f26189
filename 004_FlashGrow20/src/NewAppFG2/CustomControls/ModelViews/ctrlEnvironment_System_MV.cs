/*
 * A settings view-model that exposes the system-environment options held in ProcessContext
 * (verification and calibration intervals, sample limits, export and input folders, passwords,
 * language and number separators) as bindable properties. Each property reads and writes straight
 * through to Context.ImageCaptureContext or its SystemContext and raises PropertyChanged under its
 * own name. Only some setters mark SystemContext as changed, and CloseAction uses that flag and
 * the other two change flags to decide whether to ask for a reason and persist. Two handlers relay
 * context-side changes back to bound controls, and ExportOldResults exports every count run not
 * yet marked as exported.
 */
using FlashGrow20;
using NewAppFG2.Data;
using System.Data;
using System.Windows.Forms;

namespace NewAppFG2.CustomControls.ModelViews
{
    /// <summary>
    /// Holds no state of its own; every value lives in the shared ProcessContext assigned in the
    /// constructor, so other views bound to the same context see the same values.
    /// </summary>
    public class ctrlEnvironment_System_MV : ModelView
    {
        #region Properties
        /// <summary>
        /// The setters from here through DilutionFactorUpperLimit each set
        /// SystemContext.ThereAreActiveChanges, which makes CloseAction persist; the folder,
        /// export, password and separator setters further down do not set that flag.
        /// </summary>
        public double VerificationInterval
        {
            get => Context.ImageCaptureContext.DaysBetweenVerification;
            set { Context.ImageCaptureContext.DaysBetweenVerification = value; Context.ImageCaptureContext.SystemContext.ThereAreActiveChanges = true; NotifyPropertyChanged("VerificationInterval"); }
        }
        public bool ForceVerification
        {
            get => Context.ImageCaptureContext.ForceNewVerification;
            set { Context.ImageCaptureContext.ForceNewVerification = value; Context.ImageCaptureContext.SystemContext.ThereAreActiveChanges = true; NotifyPropertyChanged("ForceVerification"); }
        }
        public double InoculatedVolumeLowerLimit
        {
            get => Context.InoculatedVolumeMin;
            set { Context.InoculatedVolumeMin = value; Context.ImageCaptureContext.SystemContext.ThereAreActiveChanges = true; NotifyPropertyChanged("InoculatedVolumeLowerLimit"); }
        }
        public double InoculatedVolumeUpperLimit
        {
            get => Context.InoculatedVolumeMax;
            set { Context.InoculatedVolumeMax = value; Context.ImageCaptureContext.SystemContext.ThereAreActiveChanges = true; NotifyPropertyChanged("InoculatedVolumeUpperLimit"); }
        }
        public double DilutionFactorLowerLimit
        {
            get => Context.DilutionFactorMin;
            set { Context.DilutionFactorMin = value; Context.ImageCaptureContext.SystemContext.ThereAreActiveChanges = true; NotifyPropertyChanged("DilutionFactorLowerLimit"); }
        }
        /// <summary>
        /// Nullable, so a bound control can pass an empty value through unchanged.
        /// </summary>
        public int? CalibrationInterval
        {
            get => Context.ImageCaptureContext.CalInterval;
            set { Context.ImageCaptureContext.CalInterval = value; Context.ImageCaptureContext.SystemContext.ThereAreActiveChanges = true; NotifyPropertyChanged("CalibrationInterval"); }
        }
        public double DilutionFactorUpperLimit
        {
            get => Context.DilutionFactorMax;
            set { Context.DilutionFactorMax = value; Context.ImageCaptureContext.SystemContext.ThereAreActiveChanges = true; NotifyPropertyChanged("DilutionFactorUpperLimit"); }
        }
        public string ExportResultsFolder
        {
            get => Context.ImageCaptureContext.SystemContext.ExportResultsFolder; set
            {
                Context.ImageCaptureContext.SystemContext.ExportResultsFolder = value;
                NotifyPropertyChanged("ExportResultsFolder");
            }
        }
        public string RemoteInputFolder
        {
            get => Context.ImageCaptureContext.SystemContext.RemoteInputFolder; set
            {
                Context.ImageCaptureContext.SystemContext.RemoteInputFolder = value;
                NotifyPropertyChanged("RemoteInputFolder");
            }
        }
        public bool ExportResults
        {
            get => Context.ImageCaptureContext.SystemContext.ExportResults; set
            {
                Context.ImageCaptureContext.SystemContext.ExportResults = value;
                NotifyPropertyChanged("ExportResults");
            }
        }
        public bool IncludeImages
        {
            get => Context.ImageCaptureContext.SystemContext.IncludeImages; set
            {
                Context.ImageCaptureContext.SystemContext.IncludeImages = value;
                NotifyPropertyChanged("IncludeImages");
            }
        }
        /// <summary>
        /// Writes through without raising PropertyChanged or setting any change flag.
        /// </summary>
        public int DaysToLapsePwd { get => Context.ImageCaptureContext.DaysToLapsePwd; set { Context.ImageCaptureContext.DaysToLapsePwd = value; } }
        #endregion

        /// <summary>
        /// Subscribes to both contexts so values changed elsewhere reach bound controls; nothing
        /// here unsubscribes, so the contexts keep this instance alive as long as they are alive.
        /// </summary>
        public ctrlEnvironment_System_MV(ProcessContext context)
        {
            Context = context;
            Context.ImageCaptureContext.PropertyChanged += ImageCaptureContext_PropertyChanged;
            Context.ImageCaptureContext.SystemContext.PropertyChanged += SystemContext_PropertyChanged;
        }

        /// <summary>
        /// Neither raises PropertyChanged nor sets a change flag.
        /// </summary>
        public long SelectedLanguage
        {
            get => Context.ImageCaptureContext.SelectedLanguage;
            set => Context.ImageCaptureContext.SelectedLanguage = value;
        }
        public DataTable AvailableLanguages
        {
            get => Context.AvailableLanguages;
        }
        public double ScreenPpi
        {
            get => Context.ImageCaptureContext.SystemContext.ScreenPpi;
            set
            {
                Context.ImageCaptureContext.SystemContext.ScreenPpi = value;
                NotifyPropertyChanged("ScreenPpi");
            }
        }

        public double MinutesForAutomaticLogout
        {
            get => Context.ImageCaptureContext.MinutesForAutomaticLogout;
            set
            {
                Context.ImageCaptureContext.MinutesForAutomaticLogout = value;
                NotifyPropertyChanged("MinutesForAutomaticLogout");
            }
        }

        public bool ForceChangePassword
        {
            get => Context.ImageCaptureContext.SystemContext.ForceChangePassword;
            set
            {
                Context.ImageCaptureContext.SystemContext.ForceChangePassword = value;
                NotifyPropertyChanged("ForceChangePassword");
            }
        }

        public bool AdmitOnlyStrongPasswords
        {
            get => Context.ImageCaptureContext.SystemContext.AdmitOnlyStrongPasswords;
            set
            {
                Context.ImageCaptureContext.SystemContext.AdmitOnlyStrongPasswords = value;
                NotifyPropertyChanged("AdmitOnlyStrongPasswords");
            }
        }


        public bool ForceNewCalibration
        {
            get => Context.ImageCaptureContext.SystemContext.ForceNewCalibration;
            set
            {
                Context.ImageCaptureContext.SystemContext.ForceNewCalibration = value;
                NotifyPropertyChanged("ForceNewCalibration");
            }
        }

        /// <summary>
        /// Derived from UseSystemsListSeparator; that setter raises this name too, so the enabled
        /// state of a custom-separator input follows the checkbox.
        /// </summary>
        public bool EnableCustomListSeparator
        {
            get
            {
                return !UseSystemsListSeparator;
            }
        }

        public bool EnableCustomDecimalSeparator
        {
            get
            {
                return !UseSystemsDecimalSeparator;
            }
        }
        /// <summary>
        /// After storing the flag it calls Context.setLanguage so the current separator choice is
        /// applied, then notifies both this property and the derived Enable property.
        /// </summary>
        public bool UseSystemsListSeparator
        {
            get => Context.ImageCaptureContext.SystemContext.UseSystemListSeparator;
            set
            {
                Context.ImageCaptureContext.SystemContext.UseSystemListSeparator = value;
                Context.setLanguage();
                NotifyPropertyChanged("UseSystemsListSeparator");
                NotifyPropertyChanged("EnableCustomListSeparator");
            }
        }

        public bool UseSystemsDecimalSeparator
        {
            get => Context.ImageCaptureContext.SystemContext.UseSystemDecimalSeparator;
            set
            {
                Context.ImageCaptureContext.SystemContext.UseSystemDecimalSeparator = value;
                Context.setLanguage();
                NotifyPropertyChanged("UseSystemsDecimalSeparator");
                NotifyPropertyChanged("EnableCustomDecimalSeparator");
            }
        }

        /// <summary>
        /// Each edit is applied at once through Context.setLanguage before bound controls are
        /// notified.
        /// </summary>
        public string ListSeparator
        {
            get => Context.ImageCaptureContext.SystemContext.ListSeparator;
            set
            {
                Context.ImageCaptureContext.SystemContext.ListSeparator = value;
                Context.setLanguage();
                NotifyPropertyChanged("ListSeparator");
            }
        }

        public string DecimalSeparator
        {
            get => Context.ImageCaptureContext.SystemContext.DecimalSeparator;
            set
            {
                Context.ImageCaptureContext.SystemContext.DecimalSeparator = value;
                Context.setLanguage();
                NotifyPropertyChanged("DecimalSeparator");
            }
        }

        /// <summary>
        /// Persists only if at least one of the three change flags is set; otherwise closing does
        /// nothing.
        /// </summary>
        public void CloseAction()
        {
            if (Context.ImageCaptureContext.SystemContext.ThereAreActiveChanges || Context.ImageCaptureContext.ThereAreActiveChanges || Context.ImageCaptureContext.ImagingDevice.ThereAreActiveChanges)
            {
                // The reason is asked for once and stored on ImageCaptureContext before either
                // save call runs.
                var reasonForChange = Context.GetReasonForChange();
                Context.ImageCaptureContext.ReasonForChange = reasonForChange;
                // Either ImageCaptureContext or ImagingDevice changes take the device save path;
                // only when SystemContext alone is flagged does SaveSystemToStorage run. For
                // example, editing just VerificationInterval sets only the SystemContext flag, so
                // SaveSystemToStorage is called.
                if (Context.ImageCaptureContext.ThereAreActiveChanges || Context.ImageCaptureContext.ImagingDevice.ThereAreActiveChanges)
                {
                    Context.ImageCaptureContext.SaveImagingDeviceToStorage();
                }
                else
                {
                    Context.ImageCaptureContext.SaveSystemToStorage();
                }
                // After saving, values are reloaded from storage and all three flags are cleared,
                // so the next close does not save again unless something changes.
                Context.ImageCaptureContext.updateEnvironmentValuesFromStorage();
                Context.ImageCaptureContext.SystemContext.ThereAreActiveChanges = false;
                Context.ImageCaptureContext.ThereAreActiveChanges = false;
                Context.ImageCaptureContext.ImagingDevice.ThereAreActiveChanges = false;
            }
        }

        /// <summary>
        /// Relays the context's CalInterval name as CalibrationInterval, the name bound controls
        /// use.
        /// </summary>
        private void ImageCaptureContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CalInterval")
            {
                NotifyPropertyChanged("CalibrationInterval");
            }
        }

        /// <summary>
        /// ChooseRemoteInputFolder and ChooseRemoteExportFolder write to SystemContext directly
        /// rather than through the view-model setters; if SystemContext raises PropertyChanged for
        /// those writes, this relay is what refreshes the bound folder fields.
        /// </summary>
        private void SystemContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ExportResultsFolder":
                    NotifyPropertyChanged("ExportResultsFolder");
                    break;
                case "RemoteInputFolder":
                    NotifyPropertyChanged("RemoteInputFolder");
                    break;
            }
        }

        /// <summary>
        /// Cancelling the dialog leaves the folder unchanged; the dialog is disposed by the using
        /// block in both cases.
        /// </summary>
        public void ChooseRemoteInputFolder()
        {
            using (var serachFolder = new FolderBrowserDialog())
            {
                serachFolder.Description = Properties.Resources.SelectRemoteInput;
                if (serachFolder.ShowDialog() == DialogResult.OK)
                {
                    Context.ImageCaptureContext.SystemContext.RemoteInputFolder = serachFolder.SelectedPath;
                }
            }
        }

        public void ChooseRemoteExportFolder()
        {
            using (var serachFolder = new FolderBrowserDialog())
            {
                serachFolder.Description = Properties.Resources.SelectRemoteExport;
                if (serachFolder.ShowDialog() == DialogResult.OK)
                {
                    Context.ImageCaptureContext.SystemContext.ExportResultsFolder = serachFolder.SelectedPath;
                }
            }
        }
        /// <summary>
        /// The query left-joins ExportedCountRun, so a run with no export row (Exported null) or
        /// with Exported = 0 is picked; a new ResultExporter is built per row with the current
        /// export folder and IncludeImages setting.
        /// </summary>
        internal void ExportOldResults()
        {
            string idsToExport = "Select Id from colonyCountRun left join ExportedCountRun on (ColonyCountRun.id=ExportedCountRun.CountRunId) where (Exported = 0 or Exported is null);";
            DataTable dataTable = Context.MethodContext.Storage.getDataTable(idsToExport);
            foreach (DataRow dataRow in dataTable.Rows)
            {
                ResultExporter exporter = new ResultExporter(Context.ImageCaptureContext.SystemContext.ExportResultsFolder, Context.ImageCaptureContext.SystemContext.IncludeImages, Context);
                // Id is round-tripped through a string and int.Parse, so a value outside the int
                // range throws and stops the loop.
                exporter.ExportResult(int.Parse(dataRow["Id"].ToString()));
            }
        }
    }
}
