using System.Collections.Generic;
using System.Drawing;
using FlashGrow20;
using FlashGrow20.Data;
using NewAppFG2.Data;

namespace NewAppFG2
{
    /// <summary>
    /// The plate count shared by the screens: run, refresh, results and clearing.
    /// </summary>
    public partial class ProcessContext
    {
        List<CountResult> countResults = new List<CountResult>();
        /// <summary>
        /// One result per colony class of the current method, after a count.
        /// </summary>
        public List<CountResult> CountResults { get { return countResults; } set { countResults = value; NotifyPropertyChanged(nameof(CountResults)); } }

        public float ExcludedFraction { get { return PlateOperation.vs.ExcludedFraction; } }

        /// <summary>
        /// Captures a plate (from the device, or from a file the user picks) and counts it.
        /// </summary>
        public void RunCountOperation()
        {
            PlateOperation.ClearCountResults();
            PlateOperation.RunCount(PlateOperation.PrcStep.Shot);
            GenerateCountResults();
        }

        /// <summary>
        /// Counts the plate again from the given step, after a value or the valid area changed.
        /// Does nothing before a plate has been captured.
        /// </summary>
        public void RefreshOperation(PlateOperation.PrcStep fromStep)
        {
            if (PlateOperation == null || PlateOperation.Step < PlateOperation.PrcStep.Shot)
                return;
            PlateOperation.RunCount(fromStep);
            GenerateCountResults();
        }

        /// <summary>
        /// Drops the plate and its results.
        /// </summary>
        public void ClearOperation()
        {
            PlateOperation.ClearOperation();
            PlateOperation.ClearCountResults();
            CountResults = new List<CountResult>();
        }

        /// <summary>
        /// Builds CountResults from the colony groups of the operation.
        /// </summary>
        public void GenerateCountResults()
        {
            var results = new List<CountResult>();
            List<Colony> colonies = MethodContext.CurrentMethod.colonyClassSettings.Colonies;
            for (int i = 0; i < colonies.Count && i < PlateOperation.vs.GroupCount; i++)
            {
                OperationValueSource.Group group = PlateOperation.vs[i];
                results.Add(new CountResult
                {
                    Name = colonies[i].name,
                    MarkColor = Color.FromArgb((int)colonies[i].MarkColor),
                    Count = group.colonyCount,
                    CountFromAutomaticProcess = group.colonyCount,
                    Estim = group.estim,
                    CFUml = PlateOperation.vs.inoculatedVolume.HasValue ? group.cfuml : (double?)null,
                    CFUmlFromAutomaticProcess = PlateOperation.vs.inoculatedVolume.HasValue ? group.cfuml : (double?)null,
                    CountVol = PlateOperation.vs.inoculatedVolume.HasValue ? group.countVol : (double?)null,
                    CountVolFromAutomaticProcess = PlateOperation.vs.inoculatedVolume.HasValue ? group.countVol : (double?)null,
                    LowerLimitWarning = colonies[i].LowerLimit,
                    UpperLimitWarning = colonies[i].UpperLimit,
                    CFUWarning = colonies[i].CFUWarning,
                    CFUAlarm = colonies[i].CFUAlarm,
                });
            }
            CountResults = results;
        }

        /// <summary>
        /// Keeps the blob colours picked on the image for the current colony class.
        /// </summary>
        public bool AcceptBlobColors()
        {
            MethodContext.CurrentColony.KeptBlobColors = MethodContext.BlobColors;
            RefreshOperation(PlateOperation.PrcStep.BuildBlobs);
            return true;
        }

        public void SetCurrentDeviceProperties(float exposureSec, int rGain, int gGain, int bGain)
        {
            TIS.Imaging.ICImagingControl control = ImageCaptureContext.IcManager.Control;
            control.ExposureSeconds = exposureSec;
            control.RedGain = rGain;
            control.GreenGain = gGain;
            control.BlueGain = bGain;
        }

        public void SnapFrameFromCurrentDevice(int timeoutMs)
        {
            ImageCaptureContext.IcManager.Control.MemorySnapImage(timeoutMs);
        }
    }
}
