using System;
using FlashGrow20;

namespace NewAppFG2.CustomControls.ModelViews
{
    /// <summary>
    /// The calibration screen: runs the calibration of the imaging device on its target, shows the
    /// offsets and light levels found, and stores them (a CalibrationRun) or goes back to the
    /// stored ones.
    /// </summary>
    public class ctrlCalibrate_MV : ModelView
    {
        public ctrlCalibrate_MV(ProcessContext context)
        {
            Context = context;
        }

        ImageCaptureContext Capture { get { return Context.ImageCaptureContext; } }
        CalibrationRun Run { get { return Capture.CalibrationRun; } }

        public DateTime? LastCalibrationDate { get { return Capture.LastCalibrationDate; } }
        public DateTime? NextScheduledCalibrationDate { get { return Capture.NextScheduledCalibrationDate; } }
        public double OffsetX { get { return Run?.OffsetX ?? 0; } }
        public double OffsetY { get { return Run?.OffsetY ?? 0; } }
        public double OffsetZ { get { return Run?.OffsetZ ?? 0; } }
        public double RIntensity { get { return Run?.RIntensity ?? 0; } }
        public double TIntensity { get { return Run?.TIntensity ?? 0; } }
        public double RBlueLevel { get { return Run?.RBlueLevel ?? 0; } }
        public double TBlueLevel { get { return Run?.TBlueLevel ?? 0; } }
        public double RRedLevel { get { return Run?.RRedLevel ?? 0; } }
        public double TRedLevel { get { return Run?.TRedLevel ?? 0; } }
        public double Circularity70mm { get { return PlateOperation.vs.Circularity70mm; } }

        void Refresh()
        {
            foreach (string name in new[] { nameof(LastCalibrationDate), nameof(NextScheduledCalibrationDate), nameof(OffsetX), nameof(OffsetY), nameof(OffsetZ),
                nameof(RIntensity), nameof(TIntensity), nameof(RBlueLevel), nameof(TBlueLevel), nameof(RRedLevel), nameof(TRedLevel), nameof(Circularity70mm) })
                NotifyPropertyChanged(name);
        }

        /// <summary>
        /// Opens the camera of the environment's device, unless the plates come from files.
        /// </summary>
        public void ConnectToDevice()
        {
            if (Context.CaptureFromFile || Capture.IcManager.Control.DeviceValid)
                return;
            Capture.IcManager.SelectFirstDevice();
            Capture.IcManager.InitializeCurrentDevice();
        }

        public void SelectCalibrationViewAndRefresh()
        {
            Context.ImageManager.SelectView("Calibration Image");
            Refresh();
        }

        /// <summary>
        /// Captures the target and measures it; the values found become the device's calibration,
        /// not yet stored.
        /// </summary>
        public void ButtonPlay()
        {
            Context.reInitSessionTimer();
            Context.PlateOperation.RunCalibration();
            if (Run == null)
                Capture.CalibrationRun = new CalibrationRun();
            OperationValueSource vs = PlateOperation.vs;
            CalibrationRun run = Run;
            run.OffsetX = vs.mmCalOffX;
            run.OffsetY = vs.mmCalOffY;
            run.OffsetZ = vs.mmCalOffZ;
            run.RIntensity = vs.rIntensity;
            run.RRedLevel = vs.rRedLevel;
            run.RBlueLevel = vs.rBlueLevel;
            run.TIntensity = vs.tIntensity;
            run.TRedLevel = vs.tRedLevel;
            run.TBlueLevel = vs.tBlueLevel;
            Refresh();
        }

        /// <summary>
        /// Stores the calibration run with its captured and processed images.
        /// </summary>
        public void ButtonAccept()
        {
            Capture.SaveCalibrationToStorage();
            PlateOperation.vs.ClearCalibrationValues();
            Context.PlateOperation.CalibrationResultValid = false;
            Refresh();
        }

        /// <summary>
        /// Drops the run and goes back to the stored calibration.
        /// </summary>
        public void ButtonRestore()
        {
            Capture.RestoreCalibrationRun();
            PlateOperation.vs.ClearCalibrationValues();
            Context.PlateOperation.CancelCalibrationRun();
            Refresh();
        }

        public void CloseAction()
        {
            if (Context.PlateOperation.CalibrationResultValid)
                ButtonRestore();
            Context.State = ProcessContext.ProcessState.Other;
        }
    }
}
