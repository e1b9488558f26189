using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Runtime.CompilerServices;
using FlashGrow20.Data;

namespace NewAppFG2
{
    /// <summary>
    /// A row of the ImagingDevice table: the camera and flash unit, or "From File".
    /// </summary>
    [System.ComponentModel.TypeDescriptionProvider(typeof(PropertyChangedDescriptionProvider))]
    public class ImagingDevice : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        int? id, calInterval, deviceModel;
        string name, commType, deviceSN, cameraSN, ipAddress, portName;

        public int? Id { get { return id; } set { Set(ref id, value); } }
        public string Name { get { return name; } set { Set(ref name, value); } }
        public int? CalInterval { get { return calInterval; } set { Set(ref calInterval, value); } }
        public string CommType { get { return commType; } set { Set(ref commType, value); } }
        public int? DeviceModel { get { return deviceModel; } set { Set(ref deviceModel, value); } }
        public string DeviceSN { get { return deviceSN; } set { Set(ref deviceSN, value); } }
        public string CameraSN { get { return cameraSN; } set { Set(ref cameraSN, value); } }
        public string IpAddress { get { return ipAddress; } set { Set(ref ipAddress, value); } }
        public string PortName { get { return portName; } set { Set(ref portName, value); } }
        /// <summary>
        /// Plain properties: changing them raises no event and marks nothing changed.
        /// </summary>
        public bool ThereAreActiveChanges { get; set; }
        public int UserId { get; set; }

        public override string ToString() { return Name; }

        public void getFromStorage(IStorage storage, int deviceId)
        {
            DataTable t = storage.getDataTable("SELECT * FROM ImagingDevice WHERE Id=@Id;", new Dictionary<string, string> { { "@Id", deviceId.ToString() } });
            // With no row for the Id, the device is left as it was.
            if (t.Rows.Count == 0)
                return;
            DataRow r = t.Rows[0];
            Id = deviceId;
            Name = r["Name"].ToString();
            CalInterval = r["CalInterval"] == DBNull.Value ? (int?)null : Convert.ToInt32(r["CalInterval"]);
            // as string turns a null column into null rather than failing.
            CommType = r["CommunicationType"] as string;
            DeviceModel = r["DeviceModel"] == DBNull.Value ? (int?)null : Convert.ToInt32(r["DeviceModel"]);
            DeviceSN = r["DeviceSN"] as string;
            CameraSN = r["CameraSN"] as string;
            IpAddress = r["IpAddress"] as string;
            PortName = r["PortName"] as string;
            // The assignments above went through Set and marked the device changed; a freshly
            // loaded device has no changes.
            ThereAreActiveChanges = false;
        }

        /// <summary>
        /// Writes the device as a new row that points to its previous one, and takes the new Id.
        /// </summary>
        public void SaveNew(IStorage storage)
        {
            // This always adds a new row; the old one stays as the previous version.
            int newId = storage.getNextId("ImagingDevice");
            DateTime now = DateTime.Now;
            // PreviousVersion is null for a device never saved (Id null). The serial numbers are
            // written as empty text when null, and the other optional fields as null. Both times
            // carry milliseconds, one local and one UTC.
            storage.ExecuteNonQuery("INSERT INTO ImagingDevice (Id,Name,DeviceModel,DeviceSN,CameraSN,PortName,CalInterval,CreatedTime,CreatedBy,PreviousVersion,UTCCreatedTime,CommunicationType,IpAddress) " +
                "VALUES (@Id,@Name,@DeviceModel,@DeviceSN,@CameraSN,@PortName,@CalInterval,@CreatedTime,@CreatedBy,@PreviousVersion,@UTCCreatedTime,@CommType,@IpAddress);",
                new Dictionary<string, string> {
                    { "@Id", newId.ToString() }, { "@Name", Name }, { "@DeviceModel", DeviceModel?.ToString() }, { "@DeviceSN", DeviceSN ?? "" }, { "@CameraSN", CameraSN ?? "" },
                    { "@PortName", PortName }, { "@CalInterval", CalInterval?.ToString() }, { "@CreatedTime", now.ToString("yyyy-MM-dd HH:mm:ss.fff") },
                    { "@CreatedBy", UserId.ToString() }, { "@PreviousVersion", Id == newId ? null : Id?.ToString() },
                    { "@UTCCreatedTime", now.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss.fff") }, { "@CommType", CommType }, { "@IpAddress", IpAddress } }, true);
            Id = newId;
            // This must come after Id is set, because Set marks the device changed again.
            ThereAreActiveChanges = false;
        }

        void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // An equal value raises no event and leaves ThereAreActiveChanges as it was.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            ThereAreActiveChanges = true;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
