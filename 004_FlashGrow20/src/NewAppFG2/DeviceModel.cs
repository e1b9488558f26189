using System;
using System.Collections.Generic;
using System.Data;
using FlashGrow20.Data;

namespace NewAppFG2
{
    /// <summary>
    /// A row of the DeviceModel table: the optics and nominal exposures of a kind of imaging device.
    /// </summary>
    public class DeviceModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public float NominalHeight { get; set; }
        public float NominalDistance { get; set; }
        public float RExposure { get; set; }
        public float RBlueGain { get; set; }
        public float RRedGain { get; set; }
        public float TExposure { get; set; }
        public float TBlueGain { get; set; }
        public float TRedGain { get; set; }
        public float MaxHorzDev { get; set; }
        public float MaxVertDev { get; set; }
        public int PxlHeight { get; set; }
        public int? DiscardedBy { get; set; }

        public override string ToString() { return Name; }

        /// <summary>
        /// With no row for the Id, the object is left exactly as it was, Id included.
        /// </summary>
        public void getFromStorage(IStorage storage, int modelId)
        {
            DataTable t = storage.getDataTable("SELECT * FROM DeviceModel WHERE Id=@Id;", new Dictionary<string, string> { { "@Id", modelId.ToString() } });
            if (t.Rows.Count == 0)
                return;
            DataRow r = t.Rows[0];
            // Id comes from the argument, not from the row.
            Id = modelId;
            Name = r["Name"].ToString();
            // These columns must hold values: Convert throws on a null. Only DiscardedBy may be
            // null.
            NominalHeight = Convert.ToSingle(r["NominalHeight"]);
            NominalDistance = Convert.ToSingle(r["NominalDistance"]);
            RExposure = Convert.ToSingle(r["RExposure"]);
            RBlueGain = Convert.ToSingle(r["RBlueGain"]);
            RRedGain = Convert.ToSingle(r["RRedGain"]);
            TExposure = Convert.ToSingle(r["TExposure"]);
            TBlueGain = Convert.ToSingle(r["TBlueGain"]);
            TRedGain = Convert.ToSingle(r["TRedGain"]);
            MaxHorzDev = Convert.ToSingle(r["MaxHorzDev"]);
            MaxVertDev = Convert.ToSingle(r["MaxVertDev"]);
            PxlHeight = Convert.ToInt32(r["PxlHeight"]);
            DiscardedBy = r["DiscardedBy"] == DBNull.Value ? (int?)null : Convert.ToInt32(r["DiscardedBy"]);
        }
    }
}
