using System;
using System.Collections.Generic;
using System.Data;
using FlashGrow20.Data;

namespace NewAppFG2
{
    /// <summary>
    /// A row of the CalibrationRun table: the offsets and light levels measured for a device.
    /// </summary>
    public class CalibrationRun
    {
        public int? Id { get; set; }
        public string Comments { get; set; } = string.Empty;
        public DateTime? CreatedTime { get; set; }
        public string CapturedImage { get; set; }
        public string ProcessedImage { get; set; }
        public float? OffsetX { get; set; }
        public float? OffsetY { get; set; }
        public float? OffsetZ { get; set; }
        public float TRedLevel { get; set; }
        public float TIntensity { get; set; }
        public float TBlueLevel { get; set; }
        public float RRedLevel { get; set; }
        public float RIntensity { get; set; }
        public float RBlueLevel { get; set; }

        /// <summary>
        /// The calibration of the "From File" device: no offsets and nominal levels, made now.
        /// </summary>
        public static CalibrationRun DummyCalibration()
        {
            CalibrationRun run = new CalibrationRun();
            run.GetFromFileCalibration();
            return run;
        }

        public void GetFromFileCalibration()
        {
            Id = 0;
            Comments = "From File";
            CreatedTime = DateTime.Now;
            OffsetX = OffsetY = OffsetZ = 0;
            TRedLevel = TIntensity = TBlueLevel = RRedLevel = RIntensity = RBlueLevel = 0;
        }

        /// <summary>
        /// Loads the newest calibration run.
        /// </summary>
        public void getFromStorage(IStorage storage)
        {
            Fill(storage.getDataTable("SELECT * FROM CalibrationRun ORDER BY CreatedTime DESC LIMIT 1;"));
        }

        /// <summary>
        /// Loads the newest calibration run of the devices with this serial number; Id stays null
        /// when there is none.
        /// </summary>
        public void getFromStorage(IStorage storage, string deviceSN)
        {
            Id = null;
            Fill(storage.getDataTable("SELECT * FROM CalibrationRun WHERE ImagingDevice IN (SELECT Id FROM ImagingDevice WHERE DeviceSN=@DeviceSN) ORDER BY CreatedTime DESC LIMIT 1;",
                new Dictionary<string, string> { { "@DeviceSN", deviceSN ?? string.Empty } }));
        }

        void Fill(DataTable t)
        {
            if (t.Rows.Count == 0)
                return;
            DataRow r = t.Rows[0];
            Id = Convert.ToInt32(r["Id"]);
            Comments = r["Comments"].ToString();
            CreatedTime = r["CreatedTime"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(r["CreatedTime"]);
            CapturedImage = r["CapturedImage"] as string;
            ProcessedImage = r["ProcessedImage"] as string;
            OffsetX = Convert.ToSingle(r["OffsetX"]);
            OffsetY = Convert.ToSingle(r["OffsetY"]);
            OffsetZ = Convert.ToSingle(r["OffsetZ"]);
            TRedLevel = Convert.ToSingle(r["TRedLevel"]);
            TIntensity = Convert.ToSingle(r["TIntensity"]);
            TBlueLevel = Convert.ToSingle(r["TBlueLevel"]);
            RRedLevel = Convert.ToSingle(r["RRedLevel"]);
            RIntensity = Convert.ToSingle(r["RIntensity"]);
            RBlueLevel = Convert.ToSingle(r["RBlueLevel"]);
        }
    }
}
