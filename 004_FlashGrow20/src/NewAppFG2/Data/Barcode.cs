/*
 * Loads one serial barcode reader's settings (port name, baud rate, parity, data bits, stop bits)
 * from the BarcodeReader table into this object. getFromStorage runs the query through IStorage
 * and calls ClearValues first. It then copies columns from the first returned row, so a missing id
 * leaves every property at its cleared value.
 */
using System;

namespace NewAppFG2.Data
{
    public class Barcode
    {
        public int? Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string PortName { get; set; }
        public int BaudRate { get; set; }
        public int Parity { get; set; }
        public int DataBits { get; set; }
        public int StopBits { get; set; }
        public DateTime? CreatedTime { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? DiscardedTime { get; set; }
        public int? DiscardedBy { get; set; }
        public int? PreviousVersion { get; set; }
        public DateTime? UTCCreatedTime { get; set; }
        public DateTime? UTCDiscardedTime { get; set; }

        /// <summary>
        /// Only Id, Name, Description, the four serial values and CreatedTime are read; CreatedBy,
        /// the discard fields, PreviousVersion and both UTC times stay null after every call.
        /// </summary>
        public void getFromStorage(FlashGrow20.Data.IStorage storage, int id)
        {
            string sql = "select * from BarcodeReader where id=" + id + ";";
            System.Data.DataTable dt = storage.getDataTable(sql);
            // Clearing before the row check means a lookup for an absent id wipes values from any
            // earlier load instead of keeping them.
            ClearValues();
            // Any matching rows after the first are ignored.
            if (dt.Rows.Count > 0)
            {
                this.Id = (int?)dt.Rows[0]["Id"];
                this.Name = dt.Rows[0]["Name"].ToString();
                this.Description = dt.Rows[0]["Description"].ToString();
                this.PortName = dt.Rows[0]["PortName"].ToString();
                // Parse goes through ToString, so a NULL column (empty string) throws
                // FormatException.
                this.BaudRate = int.Parse(dt.Rows[0]["BaudRate"].ToString());
                this.Parity = int.Parse(dt.Rows[0]["Parity"].ToString());
                this.DataBits = int.Parse(dt.Rows[0]["DataBits"].ToString());
                this.StopBits = int.Parse(dt.Rows[0]["StopBits"].ToString());
                this.CreatedTime = (DateTime?)dt.Rows[0]["CreatedTime"];
            }
        }

        /// <summary>
        /// Nullable members go back to null and the serial integers to 0, which is the state
        /// getFromStorage leaves when no row matches.
        /// </summary>
        private void ClearValues()
        {
            this.Id = null;
            this.Name = null;
            this.Description = null;
            this.PortName = null;
            this.BaudRate = 0;
            this.Parity = 0;
            this.DataBits = 0;
            this.StopBits = 0;
            this.CreatedTime = null;
            this.CreatedBy = null;
            this.DiscardedTime = null;
            this.DiscardedBy = null;
            this.PreviousVersion = null;
            this.UTCCreatedTime = null;
            this.UTCDiscardedTime = null;
        }
    }
}
