/*
 * Loads one BarcodeReader from an IStorage by Id. The Id is either given directly or found by
 * name, taking the newest active reader with that name. fillBarcodeReader then reads that row's
 * serial-port settings into a new object, or returns null when no undiscarded row has the Id.
 */
using System;
using System.Data;

namespace FlashGrow20.Data
{
    class BarcodeReaderFiller_Storage:BarcodeReaderFiller<IStorage>
    {
        private int id;
        public int Id { get => id; set => id = value; }
        private string name;
        private string Name { get => name; set => name = value; }

        public BarcodeReaderFiller_Storage(int id)
        {
            Id = id;
        }

        public BarcodeReaderFiller_Storage(IStorage storage, string name)
        {
            // Doubling single quotes keeps the name inside the SQL literal; null is searched as an
            // empty name.
            string safeName = (name ?? string.Empty).Replace("'", "''");
            // Newest CreatedTime comes first among rows not discarded.
            string query = "Select Id From BarcodeReader Where name='" + safeName + "' And DiscardedTime is null order by CreatedTime desc;";
            string idStr = storage.getString(query);

            // A null or empty result means no active reader has this name.
            if (string.IsNullOrEmpty(idStr))
            {
                throw new ArgumentException("The BarcodeReader " + name + " is not an active barcodereader of the provided storage.", nameof(name));
            }
            Id = int.Parse(idStr);
        }

        public override BarcodeReader fillBarcodeReader(IStorage storage)
        {
            BarcodeReader barcodeReader = new BarcodeReader();
            // Replaced below by the row's Name once a row is found.
            barcodeReader.Name = Name;
            DataTable table = storage.getDataTable("SELECT * FROM BarcodeReader WHERE Id=" + Id.ToString()+" and DiscardedTime is null;");
            if (table.Rows.Count == 0) {
                return null;
            }
            barcodeReader.Name = table.Rows[0].Field<string>("Name");
            barcodeReader.Id = Id;
            // Field<Int64> throws if the column is DBNull; the cast to int is unchecked.
            barcodeReader.Parity = (int)table.Rows[0].Field<Int64>("Parity");
            barcodeReader.PortName = table.Rows[0].Field<string>("PortName");
            barcodeReader.BaudRate = (int)table.Rows[0].Field<Int64>("BaudRate");

            // PreviousVersion may be DBNull, which becomes null here.
            if (table.Rows[0]["PreviousVersion"] != System.DBNull.Value)
            {
                barcodeReader.PreviousVersion = table.Rows[0].Field<long>("PreviousVersion");
            }
            else
            {
                barcodeReader.PreviousVersion = null;
            }
            barcodeReader.StopBits = (int)table.Rows[0].Field<Int64>("StopBits");
            barcodeReader.DataBits = (int)table.Rows[0].Field<Int64>("DataBits");
            barcodeReader.CreatedBy = table.Rows[0].Field<Int64>("CreatedBy");


            return barcodeReader;
        }
    }
}
