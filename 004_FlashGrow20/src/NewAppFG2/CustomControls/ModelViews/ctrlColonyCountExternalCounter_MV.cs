using System.Collections.Generic;
using NewAppFG2.CommonTools.ModalDialogs;
using NewAppFG2.Data;
using NewAppFG2.Properties;

namespace NewAppFG2.CustomControls.ModelViews
{
    /// <summary>
    /// The manual count screen: a plate counted by hand on the external counter, whose counts
    /// arrive over its serial line, stored as a run of the current method without images.
    /// </summary>
    public class ctrlColonyCountExternalCounter_MV : ctrlColonyCount_MV
    {
        int countValue;
        string sequence, savedSequence;

        public ctrlColonyCountExternalCounter_MV(ProcessContext context) : base(context)
        {
            IsPlateIdValid = !string.IsNullOrWhiteSpace(PlateId);
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(PlateId))
                    IsPlateIdValid = !string.IsNullOrWhiteSpace(PlateId);
                if (e.PropertyName == nameof(CountValue) || e.PropertyName == nameof(CurrentDilutionFactor) || e.PropertyName == nameof(CurrentInoculatedVolume) || e.PropertyName == nameof(SpiralModeSelectedItem))
                    NotifyPropertyChanged(nameof(CFUml));
            };
        }

        public int CountValue { get { return countValue; } set { countValue = value; NotifyPropertyChanged(nameof(CountValue)); } }

        /// <summary>
        /// The count per ml of the count shown, with the method's volume and dilution.
        /// </summary>
        public double? CFUml
        {
            get
            {
                var method = Context.MethodContext.CurrentMethod;
                return SaveExternalCountDialog.Calculate(method.spiralMode, CountValue, method.inoculatedVolume, method.dilutionFactor);
            }
        }

        /// <summary>
        /// The counter the screen talks to, or that there is none.
        /// </summary>
        public string ConnectionInfo
        {
            get
            {
                DotComm counter = Context.ExternalCounter;
                return counter?.SerialComm == null ? Resources.ThereIsNotExternalCounter : counter.Version + " (" + counter.SerialComm.PortName + ")";
            }
        }

        /// <summary>
        /// The count read from the counter. A sequence already stored is not taken again.
        /// </summary>
        public bool SetCount(int val, string sequence)
        {
            if (sequence == savedSequence && sequence != null)
                return false;
            this.sequence = sequence;
            CountValue = val;
            return true;
        }

        /// <summary>
        /// The count shown while the plate is being counted.
        /// </summary>
        public void SetTemporaryCount(int val, string sequence)
        {
            CountValue = val;
        }

        /// <summary>
        /// Stores the count as a run of the plate, with the count per ml of the method's volume and
        /// dilution, and gets ready for the next plate.
        /// </summary>
        public void BtnSave()
        {
            if (string.IsNullOrWhiteSpace(PlateId))
            {
                System.Windows.Forms.MessageBox.Show(Resources.PlateIdentifierRequiered, "SphereFlash®");
                return;
            }
            Context.reInitSessionTimer();
            var method = Context.MethodContext.CurrentMethod;
            double? volume = SaveExternalCountDialog.CountedVolume(method.spiralMode, method.inoculatedVolume);
            double? perMl = CFUml;
            Context.CountResults = new List<CountResult> { new CountResult { Name = method.colonyClassSettings.Colonies[0].name, Count = CountValue,
                CountFromAutomaticProcess = CountValue, CFUml = perMl, CFUmlFromAutomaticProcess = perMl, CountVol = volume, CountVolFromAutomaticProcess = volume } };
            if (Context.SaveRun(null) < 0)
                return;
            savedSequence = sequence;
            Comments = string.Empty;
            PlateId = method.autoInc > 0 ? FlashGrow20.FileTools.SufixIncrement(PlateId) : string.Empty;
            BtnDiscard();
        }

        /// <summary>
        /// Drops the count; the counter may send the next one.
        /// </summary>
        public void BtnDiscard()
        {
            CountValue = 0;
            Context.ImageCaptureContext.DisableExternalCounter = false;
        }
    }
}
