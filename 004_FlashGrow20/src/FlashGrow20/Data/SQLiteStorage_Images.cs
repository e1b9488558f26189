/*
 * Manages an SQLite file holding one table of named, typed blobs, reusing the base class's
 * connection helpers. Archiving, version updates and dataset saves throw NotSupportedException;
 * clear() is the working schema path, building the table through createDataTablesImages on a
 * connection it opens and closes.
 */
using System;
using System.Data.SQLite;
using System.Data;
using System.Windows.Forms;
using System.Linq;
using System.Text;

using NewAppFG2.Properties;

namespace FlashGrow20.Data
{
    using System;
    using System.Data.SQLite;
    using System.Data;

    class SQLiteStorage_Images : SQLiteStorage
    {
        #region Constructors
        public SQLiteStorage_Images(string filename)
        {
            // The _encriptar field defaults to true before this body runs, so the stored path ends
            // in ".crypted.sqlite".
            this.filePath = getPathFromFilename(filename);
        }
        #endregion

        #region operations
        ///<summary>
        /// This method prevents using the parameterless constructor.
        /// </summary>
        private SQLiteStorage_Images() : base() { }

        public override bool Archive(DateTime archiveDate, int i, bool onlyImages)
        {
            throw new NotSupportedException("This class must not be used with archiving methods");
        }

        public override void updateVersion(String currentVersion)
        {
            throw new NotSupportedException("This class must not be used with updateVersion methods");
        }

        public override void save(DataSet ds)
        {
            throw new NotSupportedException("This class must not be used with save dataset methods");
        }

        /// <summary>
        /// Existing CapturedImages rows survive, because the script only creates the table if it is
        /// missing; only TempoTable is dropped.
        /// </summary>
        public override void clear()
        {
            this.createDataTables();
        }
        #endregion

        #region Methods
        public void createDataTables()
        {
            this.createDataTablesImages();
        }
        private void createDataTablesImages()
        {
            StringBuilder query = new StringBuilder("--Create DataTables Settings SQLite\r\n");
            query.Append("\r\n");
            query.Append("DROP TABLE IF EXISTS TempoTable;");
            query.Append("CREATE TABLE IF NOT EXISTS CapturedImages(");
            query.Append("Name TEXT PRIMARY KEY,");
            query.Append("Type INTEGER NOT NULL,");
            query.Append("BMP BLOB NOT NULL");
            query.Append(");\n");

            this.dataConnect();
            SQLiteCommand comm = new SQLiteCommand(query.ToString(), conn);
            comm.ExecuteNonQuery();
            // isEmpty still returns true while sqlite_master has fewer than NTables (2) rows. The
            // TEXT primary key adds an autoindex entry beside the table, giving two.
            this._isEmpty = false;
            this.dataDisconnect();

        }
        #endregion
    }
}
