/*
 * Holds a named DataSet, passes its persistence to an IStorage, and records the last verified
 * count run and camera.
 */
using System;
using System.Linq;
using System.Data;

namespace FlashGrow20.Data {
    public class SettingsData {
        public DataSet ds;
        public string name;

        /// <summary>
        /// Must be assigned before UpdateLastVerification or save are called.
        /// </summary>
        public IStorage storage { get; set; }

        public SettingsData(String myName) {
            name = myName;
            ds = new DataSet();
            ds.DataSetName = "SettingsDataSet";
        }

        public void UpdateLastVerification(int id, string ConnectedCamSN) {
            // Emptying the table first leaves only the row inserted next. Quotes in the serial are
            // doubled, and a null serial becomes empty.
            storage.ExecuteNonQuery($"Delete from LastVerification;");
            storage.ExecuteNonQuery($"INSERT INTO LastVerification (CountRunId, CameraSN) VALUES({id},'{(ConnectedCamSN ?? string.Empty).Replace("'", "''")}');");
        }

        public void read() {
            throw new System.NotImplementedException("XQ");
        }

        public void save() {
            storage.save(ds);
        }

        public static Exception testEx=new ApplicationException("Settings Data test error");
    }
}
