using System;
using System.Collections.Generic;
using System.ComponentModel;
using FlashGrow20.Data;

namespace NewAppFG2.CustomControls.ModelViews
{
    /// <summary>
    /// The remote input of the count screens: whether the plates come from a folder or a worksheet,
    /// and which input values of the method a worksheet row may set.
    /// </summary>
    public class WorkSheetDialog_MV : ModelView
    {
        public WorkSheetDialog_MV(ProcessContext context)
        {
            Context = context;
            Context.PropertyChanged += Context_PropertyChanged;
        }

        void Context_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ProcessContext.RemoteInput) || e.PropertyName == nameof(ProcessContext.RemoteInputMode))
                NotifyPropertyChanged(e.PropertyName);
        }

        public bool RemoteInput { get { return Context.RemoteInput; } set { Context.RemoteInput = value; } }
        public ProcessContext.eRemoteInputMode RemoteInputMode { get { return Context.RemoteInputMode; } set { Context.RemoteInputMode = value; } }

        bool Input(string name) { return Method.translateEnvironmentSettings(Context.MethodContext.CurrentMethod.inputValues)[name]; }
        public bool InputValue_Resultsgroup { get { return Input("ResultsGroup"); } }
        public bool InputValue_SpiralMode { get { return Input("SpiralMode"); } }
        public bool InputValue_InoculatedVolume { get { return Input("InoculatedVolume"); } }
        public bool InputValue_DilutionFactor { get { return Input("DilutionFactor"); } }
        public bool InputValue_ThresholdToBackground { get { return Input("ThrToBack"); } }
        public bool InputValue_MinDiameter { get { return Input("AbsMinDiameter"); } }
        public bool InputValue_PlateDiameter { get { return Input("PlateDiameter"); } }

        public double CurrentDilutionFactor
        {
            get { return Context.MethodContext.CurrentDilutionFactor ?? 0; }
            set { Context.MethodContext.CurrentDilutionFactor = value; NotifyPropertyChanged(nameof(CurrentDilutionFactor)); }
        }

        public double CurrentInoculatedVolume
        {
            get { return Context.MethodContext.CurrentMethod.inoculatedVolume ?? 0; }
            set { Context.MethodContext.CurrentMethod.inoculatedVolume = value; NotifyPropertyChanged(nameof(CurrentInoculatedVolume)); }
        }

        /// <summary>
        /// Discards the loaded worksheet in the store and clears it.
        /// </summary>
        public void ButtonDeleteWorksheet()
        {
            WorksheetContext worksheet = Context.WorksheetContext;
            if (string.IsNullOrWhiteSpace(worksheet.WorksheetName))
                return;
            DateTime now = DateTime.Now;
            worksheet.Storage.ExecuteNonQuery("UPDATE Worksheets SET DiscardedBy=@UserId, DiscardedTime=@Time, UTCDiscardedTime=@UTCTime WHERE Name=@Name AND DiscardedTime IS NULL;",
                new Dictionary<string, string> { { "@UserId", Context.UserID.ToString() }, { "@Name", worksheet.WorksheetName },
                    { "@Time", now.ToString("yyyy-MM-dd HH:mm:ss.fff") }, { "@UTCTime", now.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss.fff") } }, true);
            worksheet.Clear();
        }
    }
}
