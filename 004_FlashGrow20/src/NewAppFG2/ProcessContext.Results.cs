using System;
using System.Collections.Generic;
using System.Data;
using FlashGrow20;
using FlashGrow20.Data;

namespace NewAppFG2
{
    /// <summary>
    /// What the results screen asks of the stored count runs: counting a stored image again and
    /// archiving the older runs.
    /// </summary>
    public partial class ProcessContext
    {
        /// <summary>
        /// Loads the captured image of a stored count run, with its plate identifier and method,
        /// and counts it again.
        /// </summary>
        public void ReprocessImage(long countRunId)
        {
            DataTable runs = SettingsData.storage.getDataTable("SELECT Name, Settings, CapturedImage FROM ColonyCountRun WHERE Id=@Id;",
                new Dictionary<string, string> { { "@Id", countRunId.ToString() } });
            if (runs.Rows.Count == 0)
                return;
            DataRow run = runs.Rows[0];
            System.Drawing.Bitmap image = ImageHandler.ReadImage(run["CapturedImage"].ToString());
            if (image == null)
                throw new ApplicationException(Properties.Resources.ErrorGettingInformation);
            ClearOperation();
            MethodContext.SetCurrentMethodById(Convert.ToInt32(run["Settings"]));
            MethodContext.PlateId = run["Name"].ToString();
            PlateOperation.SetPrimaryBitmap(image);
            image.Dispose();
            Count(PlateOperation.PrcStep.ScaledMap);
            MethodContext.IsReprocessed = true;
        }

        /// <summary>
        /// Copies the stores aside and deletes the runs (or only their images) created before the
        /// date.
        /// </summary>
        public bool Archive(DateTime archiveDate, bool onlyImages)
        {
            return SettingsData.storage.Archive(archiveDate, UserID, onlyImages);
        }
    }
}
