using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace FlashGrow20.Data
{
    public abstract partial class SQLiteStorage
    {
        /// <summary>
        /// Opens the connection to the store's file unless it is open already; the file is
        /// created on first use. The password is given only while encriptar is on.
        /// </summary>
        protected bool dataConnect()
        {
            if (conn == null)
            {
                SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder { DataSource = filePath };
                if (_encriptar)
                    builder.Password = _;
                conn = new SQLiteConnection(builder.ToString());
            }
            if (conn.State != ConnectionState.Open)
                conn.Open();
            return true;
        }

        /// <summary>
        /// The first column of the first row the query returns, or an empty string when it returns
        /// none (or NULL), as the callers compare with string.Empty.
        /// </summary>
        public string getString(string query, bool closeConnection)
        {
            return getString(query, new Dictionary<string, string>(), closeConnection);
        }

        public string getString(string query, Dictionary<string, string> parameters)
        {
            return getString(query, parameters, true);
        }

        private string getString(string query, Dictionary<string, string> parameters, bool closeConnection)
        {
            try
            {
                dataConnect();
                using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                {
                    foreach (KeyValuePair<string, string> kvp in parameters)
                        cmd.Parameters.Add(new SQLiteParameter(kvp.Key, kvp.Value));
                    object value = cmd.ExecuteScalar();
                    return value == null || value is System.DBNull ? string.Empty : value.ToString();
                }
            }
            finally
            {
                if (closeConnection)
                    dataDisconnect();
            }
        }
    }
}
