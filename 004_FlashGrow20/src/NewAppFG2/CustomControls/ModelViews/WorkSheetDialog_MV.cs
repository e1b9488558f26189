using System;
using System.Collections.Generic;
using System.ComponentModel;
using FlashGrow20.Data;

namespace NewAppFG2.CustomControls.ModelViews
{
    /// <summary>
    /// The count of the plates of a worksheet (the worksheet screen) and the remote input of the
    /// count screens: whether the plates come from a folder or a worksheet. The plate, its input
    /// values and the count are those of the count screen.
    /// </summary>
    public class WorkSheetDialog_MV : ctrlColonyCount_MV
    {
        public WorkSheetDialog_MV(ProcessContext context) : base(context)
        {
            Context.PropertyChanged += Context_PropertyChanged;
        }

        void Context_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ProcessContext.RemoteInput) || e.PropertyName == nameof(ProcessContext.RemoteInputMode))
                NotifyPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Raised after a count of the worksheet's plate was stored.
        /// </summary>
        public event Action ResultSaved;

        public bool RemoteInput { get { return Context.RemoteInput; } set { Context.RemoteInput = value; } }
        public ProcessContext.eRemoteInputMode RemoteInputMode { get { return Context.RemoteInputMode; } set { Context.RemoteInputMode = value; } }

        string worksheetName;
        public string WorksheetName { get { return worksheetName; } set { worksheetName = value; NotifyPropertyChanged(nameof(WorksheetName)); } }

        bool plateIdIsSelected;
        /// <summary>
        /// The plate identifier is a row of the loaded worksheet.
        /// </summary>
        public bool PlateIdIsSelected { get { return plateIdIsSelected; } set { plateIdIsSelected = value; NotifyPropertyChanged(nameof(PlateIdIsSelected)); } }

        /// <summary>
        /// The method of a worksheet row, by Id.
        /// </summary>
        public new long MethodSelectedItem { get { return base.MethodSelectedItem; } set { base.MethodSelectedItem = (int)value; NotifyPropertyChanged(nameof(MethodSelectedItem)); } }

        public override int ButtonSaveCount()
        {
            int id = base.ButtonSaveCount();
            if (id >= 0)
                ResultSaved?.Invoke();
            return id;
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
