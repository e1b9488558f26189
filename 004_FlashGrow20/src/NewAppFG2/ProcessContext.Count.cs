using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using FlashGrow20;
using FlashGrow20.CommonTools;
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
        /// The results and excluded fraction of the automatic count, before manual corrections.
        /// </summary>
        List<CountResult> automaticResults;
        float automaticExcludedFraction;

        /// <summary>
        /// The result views read by the screens (ViewAdapter.getData).
        /// </summary>
        public object ResultViews { get { return resultViews; } set { resultViews = value; NotifyPropertyChanged(nameof(ResultViews)); } }
        object resultViews;

        /// <summary>
        /// Whether a screen that shows the selected image is open.
        /// </summary>
        public bool EnableShowSelectedImage { get; set; }

        /// <summary>
        /// Captures a plate (from the device, or from a file the user picks) and counts it.
        /// </summary>
        public void RunCountOperation()
        {
            PlateOperation.ClearCountResults();
            Count(PlateOperation.PrcStep.Shot);
        }

        /// <summary>
        /// Counts the plate from the step and keeps the result as the automatic one, before any
        /// manual correction.
        /// </summary>
        void Count(PlateOperation.PrcStep fromStep)
        {
            automaticResults = null;
            PlateOperation.RunCount(fromStep);
            GenerateCountResults();
            automaticResults = CountResults;
            automaticExcludedFraction = ExcludedFraction;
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
            automaticResults = null;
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
                bool volume = PlateOperation.vs.inoculatedVolume.HasValue;
                CountResult automatic = automaticResults != null && i < automaticResults.Count ? automaticResults[i] : null;
                results.Add(new CountResult
                {
                    Name = colonies[i].name,
                    MarkColor = Color.FromArgb((int)colonies[i].MarkColor),
                    Count = group.colonyCount,
                    CountFromAutomaticProcess = automatic?.Count ?? group.colonyCount,
                    Estim = group.estim,
                    CFUml = volume ? group.cfuml : (double?)null,
                    CFUmlFromAutomaticProcess = automatic != null ? automatic.CFUml : volume ? group.cfuml : (double?)null,
                    CountVol = volume ? group.countVol : (double?)null,
                    CountVolFromAutomaticProcess = automatic != null ? automatic.CountVol : volume ? group.countVol : (double?)null,
                    LowerLimitWarning = colonies[i].LowerLimit,
                    UpperLimitWarning = colonies[i].UpperLimit,
                    CFUWarning = colonies[i].CFUWarning,
                    CFUAlarm = colonies[i].CFUAlarm,
                });
            }
            CountResults = results;
        }

        /// <summary>
        /// The count results as the result panels show them: class, mark colour, count, estimate,
        /// CFU/ml, counted volume, limits and the state of the program.
        /// </summary>
        public DataTable GetTempoTableFromCountResults()
        {
            DataTable table = new DataTable("TempoTable");
            table.Columns.Add("Class", typeof(string)).Caption = Properties.Resources.ColonyClassName;
            table.Columns.Add("MarkColor", typeof(int));
            table.Columns.Add("Count", typeof(int)).Caption = Properties.Resources.Count;
            table.Columns.Add("Estim.", typeof(int));
            table.Columns.Add("CFU/ml", typeof(float)).Caption = "CFU/ml";
            table.Columns.Add("CountVol", typeof(float)).Caption = Properties.Resources.InoculatedVolume;
            table.Columns.Add("LowerLimit", typeof(long));
            table.Columns.Add("UpperLimit", typeof(long));
            table.Columns.Add("CFUWarning", typeof(double));
            table.Columns.Add("CFUAlarm", typeof(double));
            table.Columns.Add("ContextState", typeof(string));
            foreach (CountResult r in CountResults)
                table.Rows.Add(r.Name, r.MarkColor.ToArgb(), r.Count, r.Estim, (object)(float?)r.CFUml ?? DBNull.Value, (object)(float?)r.CountVol ?? DBNull.Value,
                    (object)r.LowerLimitWarning ?? DBNull.Value, (object)r.UpperLimitWarning ?? DBNull.Value, (object)r.CFUWarning ?? DBNull.Value,
                    (object)r.CFUAlarm ?? DBNull.Value, State.ToString());
            return table;
        }

        /// <summary>
        /// Stores the counted plate: its captured, processed and automatically processed images in
        /// the images store, a ColonyCountRun row and a ColonyClassRun row per colony class; then
        /// exports it where the system asks for it, and clears the plate. Returns the run's Id, or
        /// -1 when there is no valid count.
        /// </summary>
        public int SaveCountRun()
        {
            if (PlateOperation == null || !PlateOperation.ResultValid)
                return -1;
            return SaveRun(PlateOperation.processedView.GetViewImage(true));
        }

        /// <summary>
        /// Stores CountResults as a run of the current plate and method, and clears the plate.
        /// Without a processed image the count was made by hand (the external counter): no images,
        /// no excluded area and no plate to clear.
        /// </summary>
        internal int SaveRun(Bitmap processed)
        {
            Method method = MethodContext.CurrentMethod;
            string plateId = MethodContext.PlateId;
            bool plate = processed != null;
            CountRun run = new CountRun
            {
                Id = -1,
                Name = plateId,
                Comments = MethodContext.Comments ?? string.Empty,
                CreatedBy = UserID,
                Environment = ImageCaptureContext.EnvironmentId,
                Settings = method.Id,
                ResultsGroup = (int)method.resultsGroup.id,
                SpiralMode = (int)method.spiralMode.id,
                ThrToBack = method.ThrToBack,
                PlateDiameter = method.plateDiameter,
                InoculatedVolume = method.inoculatedVolume,
                DilutionFactor = method.dilutionFactor,
                ExcludedFraction = plate ? ExcludedFraction : 0,
                ExcludedFractionFromAutomaticProcess = !plate ? 0 : automaticResults != null ? automaticExcludedFraction : ExcludedFraction,
                CapturedImage = plate ? ImageHandler.SaveImage(plateId, PlateOperation.CapturedImage, imageType.captured) : null,
                ProcessedImage = plate ? ImageHandler.SaveImage(plateId, processed, imageType.processed) : null,
                AutoProcessedImage = plate ? ImageHandler.SaveImage(plateId, PlateOperation.AutoProcessedImage ?? processed, imageType.automaticProcess) : null,
            };
            var classRuns = new List<ColonyClassRun>();
            List<Colony> colonies = method.colonyClassSettings.Colonies;
            for (int i = 0; i < colonies.Count && i < CountResults.Count; i++)
            {
                CountResult r = CountResults[i];
                classRuns.Add(new ColonyClassRun
                {
                    Id = -1,
                    ColonyClassSettings = colonies[i].id,
                    Count = r.Count,
                    CountFromAutomaticProcess = r.CountFromAutomaticProcess,
                    CountedVolume = r.CountVol,
                    CountedVolumeFromAutomaticProcess = r.CountVolFromAutomaticProcess,
                    CFUml = r.CFUml,
                    CFUmlFromAutomaticProcess = r.CFUmlFromAutomaticProcess,
                    ResultsGroup = (int)method.resultsGroup.id,
                    MinDiameter = colonies[i].minDiameter,
                    MaxDiameter = colonies[i].maxDiameter,
                });
            }
            int id = ResultsWriter.SaveResult(SettingsData.storage, run, classRuns);
            SystemContext system = ImageCaptureContext.SystemContext;
            if (system.ExportResults)
                new ResultExporter(system.ExportResultsFolder, system.IncludeImages, this).ExportResult(id);
            if (plate)
                ClearOperation();
            return id;
        }

        /// <summary>
        /// Makes the current method's values persistent: the method is written as a new version
        /// that points to the stored one, which is discarded, with the reason the user gives.
        /// </summary>
        public bool SaveCountSettings()
        {
            SQLiteStorage_Settings store = (SQLiteStorage_Settings)MethodContext.Storage;
            Method method = MethodContext.CurrentMethod;
            int storedId = method.Id;
            // A protected method (a template) stays as it is: its changes make a new method, named
            // after it with the next free number unless the user gave another name.
            string storedName = MethodContext.StoredMethodName(storedId);
            bool fromTemplate = MethodContext.checkIfProtectedMethod(storedName);
            if (fromTemplate && method.name == storedName)
                method.name = MethodContext.FreeMethodName(method.name);
            string refusal = MethodContext.MethodNameRefusal(method.name, storedId);
            if (refusal != null)
            {
                MessageBox.Show(OwnerForm, refusal, Application.ProductName, MessageBoxButtons.OK);
                return false;
            }
            string reason = GetReasonForChange();
            if (reason == null)
                return false;
            method.PreviousVersion = fromTemplate ? (long?)null : storedId;
            method.ReasonForChange = reason;
            method.CreatedBy = UserID;
            method.Id = store.getNextId("CountSettings");
            int colonyId = store.getNextId("ColonyClassSettings");
            foreach (Colony colony in method.colonyClassSettings.Colonies)
            {
                colony.PreviousVersion = colony.id;
                colony.id = colonyId++;
            }
            if (!fromTemplate)
                store.ExecuteNonQuery(store.getDiscardedMethodQuery(storedId.ToString(), UserID));
            store.WriteMethod(method);
            MethodContext.SetCurrentMethodById(method.Id);
            return true;
        }

        /// <summary>
        /// Asks why a stored setting is changed; null when the user cancels.
        /// </summary>
        public string GetReasonForChange()
        {
            using (GetStringDialog dialog = new GetStringDialog(Properties.Resources.ReasonForChange, Properties.Resources.ReasonForChange + ":"))
                return dialog.ShowDialog(OwnerForm) == DialogResult.OK ? dialog.comboBox.Text : null;
        }

        /// <summary>
        /// Creates a results group with the name the user gives.
        /// </summary>
        public void btnCreateResultsGroup()
        {
            string name;
            using (GetStringDialog dialog = new GetStringDialog(Properties.Resources.CreateResultsGroup, Properties.Resources.ResultsGroup + ":"))
            {
                if (dialog.ShowDialog(OwnerForm) != DialogResult.OK || string.IsNullOrWhiteSpace(dialog.comboBox.Text))
                    return;
                name = dialog.comboBox.Text;
            }
            CustomControls.AuxiliaryForms.ManageResultsGroups.CreateGroup(SettingsData.storage, name, UserID);
        }

        public double PlateDiameter { get { return MethodContext.CurrentMethod.plateDiameter; } }
        public float MmRealHeight { get { return PlateOperation.vs.mmRealHeight; } }

        /// <summary>
        /// Starts picking the blob colours of the current colony class on the processed image.
        /// </summary>
        public bool SetParameterInteraction(System.Windows.Forms.Control control)
        {
            return PlateOperation.EnableInteraction(PlateOperation.ImageInteraction.LayerFilter, MethodContext.CurrentColony?.IdxCountResult ?? 0);
        }

        public bool GetUserConfirmationToDeleteMethod(System.Windows.Forms.IWin32Window owner)
        {
            return MessageBox.Show(owner, Properties.Resources.DeleteMethod + ": " + MethodContext.CurrentMethod.name + "?", Application.ProductName,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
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
