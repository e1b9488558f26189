using System;
using System.ComponentModel;
using NewAppFG2.Data;
using NewAppFG2.Properties;

namespace NewAppFG2.CustomControls.ModelViews
{
    /// <summary>
    /// The verification screen: a plate with colonies of 1, 2 and 3 mm counted with a
    /// VERIFICATION_* method, whose colony classes hold the admissible counts of each size. A
    /// saved run is recorded as the last verification.
    /// </summary>
    public class ctrlVerification_MV : ModelView
    {
        public ctrlVerification_MV(ProcessContext context)
        {
            Context = context;
            Context.PropertyChanged += Context_PropertyChanged;
        }

        void Context_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(ProcessContext.CountResults))
                return;
            NotifyPropertyChanged("CountResults");
            NotifyPropertyChanged(nameof(AdmissibleResults_1mm));
            NotifyPropertyChanged(nameof(AdmissibleResults_2mm));
            NotifyPropertyChanged(nameof(AdmissibleResults_3mm));
        }

        ImageCaptureContext Capture { get { return Context.ImageCaptureContext; } }

        public DateTime? LastCalibrationTime { get { return Capture.LastCalibrationDate; } }
        public DateTime? NextCalibrationTime { get { return Capture.NextScheduledCalibrationDate; } }
        public DateTime? LastVerificationTime { get { return Capture.LastVerificationDate == DateTime.MinValue ? (DateTime?)null : Capture.LastVerificationDate; } }
        public DateTime? NextVerificationTime { get { return LastVerificationTime?.AddDays(Capture.DaysBetweenVerification); } }

        /// <summary>
        /// The count of a size's colony class, and whether it lies within the class's limits.
        /// </summary>
        string Admissible(int index)
        {
            if (Context.CountResults.Count <= index)
                return string.Empty;
            CountResult result = Context.CountResults[index];
            bool admissible = result.Count >= (result.LowerLimitWarning ?? 0) && result.Count <= (result.UpperLimitWarning ?? long.MaxValue);
            return result.Count + " " + (admissible ? Resources.OK : Resources.OutOfLimits);
        }

        public string AdmissibleResults_1mm { get { return Admissible(0); } }
        public string AdmissibleResults_2mm { get { return Admissible(1); } }
        public string AdmissibleResults_3mm { get { return Admissible(2); } }

        public void ButtonPlay()
        {
            Context.reInitSessionTimer();
            Context.RunCountOperation();
        }

        /// <summary>
        /// Stores the verification count and records it as the last verification of the camera.
        /// </summary>
        public int ButtonSaveCount()
        {
            int id = Context.SaveCountRun();
            if (id < 0)
                return id;
            Context.SettingsData.UpdateLastVerification(id, Capture.ImagingDevice?.CameraSN);
            Capture.updateEnvironmentValuesFromStorage();
            foreach (string name in new[] { nameof(LastVerificationTime), nameof(NextVerificationTime) })
                NotifyPropertyChanged(name);
            return id;
        }

        public void ButtonDiscardNotSavedCountRun()
        {
            Context.ClearOperation();
        }

        public void ButtonClose()
        {
            Context.ClearOperation();
            Context.State = ProcessContext.ProcessState.Other;
        }
    }
}
