using System;
using System.Collections.Generic;
using System.Collections;
using System.Data.SQLite;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Diagnostics;

using Etg;

using NewAppFG2.Properties;


namespace FlashGrow20.Data
{
    public abstract partial class SQLiteStorage : IStorage
    {
        #region Fields
        private static Mutex mutex = new Mutex();
        private static int n = 0;

        protected SQLiteConnection conn = null;

        protected int NTables=2;
        private string _filePath = String.Empty;

        protected bool _isEmpty;
        #endregion

        #region Contructors
        public SQLiteStorage(string fileName)
        {
            this._filePath = getPathFromFilename(fileName);
        }

        protected SQLiteStorage()
        {
        }

        public SQLiteCommand getCommand()
        {
            this.dataConnect();
            return new SQLiteCommand(conn);
        }

        public string getPathFromFilename(string fileName)
        {
            if (_encriptar)
                return Path.Combine(AppDataPathProvider.Instance.GetVersionDataFolderPath(), fileName + ".crypted.sqlite");

            return Path.Combine(AppDataPathProvider.Instance.GetVersionDataFolderPath(), fileName + ".sqlite");
        }

        #endregion

        #region Operations

        #region IStorage methods

        public abstract bool Archive(DateTime archiveDate, int UserId, bool onlyImages);
        public int getNextId(string Table)
        {
            return getNextId(Table, true);
        }
        public int getNextId(string Table, bool closeConnection)
        {
            int maxId = 0;
            string query = String.Format("SELECT MAX(Id) AS MaxId FROM {0};", Table);

            using (SQLiteCommand cmd = getCommand())
            {
                cmd.CommandText = query;
                string sMaxId = getString(query, closeConnection);
                if (!String.IsNullOrWhiteSpace(sMaxId))
                    maxId = int.Parse(sMaxId) + 1;
            }
            return maxId;
        }
        public void DeleteItems(string tableName, int id)
        {
            string sql = "PRAGMA foreign_keys = true";

            string query = "Delete from " + tableName + " where id=" + id + ";";

            this.dataConnect();
            using (SQLiteCommand command = new SQLiteCommand(sql, conn))
            {
                command.ExecuteNonQuery();
            }

            using (SQLiteCommand command = new SQLiteCommand(query, conn))
            {
                command.ExecuteNonQuery();
            }

            return;
        }
        public void insertInto(string DataTable, string[] Columns, string[] Values)
        {
            this.dataConnect();

            try
            {

                for (int i = 0; i < Values.Length; i++)
                {
                    Values[i] = Values[i].Replace("\"", "''");
                }


                StringBuilder query = new StringBuilder("INSERT OR REPLACE INTO " + DataTable + "(");
                query.Append("\"" + String.Join("\",\"", Columns) + "\"");
                query.Append(") VALUES(");
                query.Append(String.Join(",", Values));
                query.Append(");");

                using (SQLiteCommand command = new SQLiteCommand(query.ToString(), conn))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace);
            }
            finally
            {
                this.dataDisconnect();
            }

        }

        public abstract void updateVersion(String currentVersion);

        public string getString(string query) { return getString(query, true); }

        #endregion IStorage methods

        #region private methods

        private void checkForConstraintsViolations(DataSet ds)
        {
            foreach (DataRow classSetting in ds.Tables["ColonyClassSettings"].Rows)
            {
                if (ds.Tables["CountSettings"].Select("Id = " + classSetting["CountSettings"].ToString()).Count() != 1)
                    Trace.Assert(false, "There exists at least one colonyClassSetting pointing to unexisting CountSettings (Id=" + classSetting["Id"].ToString() + ")");
            }

            foreach (DataRow classRun in ds.Tables["ColonyClassRun"].Rows)
            {
                if (ds.Tables["ColonyCountRun"].Select("Id = " + classRun["ColonyCountRun"].ToString()).Count() != 1)
                    Trace.Assert(false, "There exists at least one ColonyClassRun pointing to unexisting ColonyCountRun (Id=" + classRun["Id"].ToString() + ")");
            }

            foreach (DataRow run in ds.Tables["ColonyCountRun"].Rows)
            {
                if (ds.Tables["CountSettings"].Select("Id = " + run["Settings"].ToString()).Count() != 1)
                    Trace.Assert(false, "There exists at least one ColonyCountRun pointing to unexisting CountSettings (Id=" + run["Id"].ToString() + ")");
            }
        }


        #region Data Methods
        public void reload(ref DataSet ds, List<string> listOfTableNamesToReload) { throw new NotSupportedException("XQ"); }
        public System.Data.DataSet read(System.Data.DataSet ds)
        {

            DataSet ret = ds.Clone();

            try
            {
                if (this.dataConnect())
                {
                    foreach (System.Data.DataTable dt in ret.Tables)
                        this.fillFromTable(dt.TableName, ret);

                    this.dataDisconnect();
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(NewAppFG2.Properties.Resources.ErrorReadingDataBase + ":\r\n" + ex.Message);
            }

            ret.AcceptChanges();
            return ret;
        }
        public SQLiteConnection getSharedLock()
        {
            dataConnect();
            
            using (SQLiteCommand command = new SQLiteCommand("BEGIN TRANSACTION", conn))
            {
                command.ExecuteNonQuery();
            }
            using (SQLiteCommand command = new SQLiteCommand("Select * from sqlite_master;", conn))
            {
                using (command.ExecuteReader()) { }
            }

            return conn;
        }
        public void releaseSharedLock(SQLiteConnection connection)
        {
            using (SQLiteCommand command = new SQLiteCommand("COMMIT", connection))
            {
                command.ExecuteNonQuery();
            }

            connection.Close();
        }

        protected bool dataDisconnect()
        {
            try
            {
                if (conn == null)
                    return true;

                if (conn.State != ConnectionState.Closed)
                    conn.Close();

                conn.Dispose();
                conn = null;
            }
            catch (Exception ex)
            {
                conn = null;
                return false;
            }
            return true;
        }
        #endregion Data Methods

        public bool bdContieneDatos()
        {
            if (getTable("sqlite_master").Rows.Count < NTables)
            {
                _isEmpty = true;
                return false;
            }
            else return true;
        }

        public DataTable getDataTable(string query, Dictionary<string, string> parameters)
        {
            DataTable ret = null;
            this.dataConnect();
            try
            {
                using (SQLiteCommand cmmd = new SQLiteCommand(query, conn))
                {
                    foreach (KeyValuePair<string, string> kvp in parameters)
                        cmmd.Parameters.Add(new SQLiteParameter(kvp.Key, kvp.Value));

                    using (SQLiteDataReader reader = cmmd.ExecuteReader())
                    {
                        if (reader.HasRows || reader.FieldCount > 0)
                        {
                            ret = new DataTable();
                            ret.Load(reader);
                        }
                    }

                }
            }
            // Do not report ConstraintException.
            catch (ConstraintException) { }
            catch (Exception ex)
            {
                MessageBox.Show(NewAppFG2.Properties.Resources.ErrorGettingInformation + ".\n" + query + "\n" + ex.Message + "\n" + ex.StackTrace);
            }
            finally
            {
                this.dataDisconnect();
            }
            return ret;
        }
        public DataTable getDataTable(string query)
        {
            DataTable ret = null;

            this.dataConnect();
            try
            {
                using (SQLiteCommand cmmd = new SQLiteCommand(query, conn))
                {
                    using (SQLiteDataReader reader = cmmd.ExecuteReader())
                    {
                        if (reader.HasRows || reader.FieldCount > 0)
                        {
                            ret = new DataTable();
                            ret.Clear();
                            ret.AcceptChanges();
                            ret.Load(reader);
                        }
                    }
                }
            }
            // Do not report ConstraintException.
            catch (ConstraintException) { }
            catch (Exception ex)
            {
                MessageBox.Show(NewAppFG2.Properties.Resources.ErrorGettingInformation + ".\n" + query + "\n" + ex.Message + "\n" + ex.StackTrace);
            }

            this.dataDisconnect();
            return ret;
        }

        private DataTable getTable(string nombre)
        {
            string query = "SELECT * FROM \"" + nombre + "\";";

            this.dataConnect();
            SQLiteCommand cmmd = new SQLiteCommand(query, conn);
            SQLiteDataReader reader = cmmd.ExecuteReader();
            DataTable ret = new DataTable(nombre);
            ret.Load(reader);
            this.dataDisconnect();

            return ret;
        }

        protected void setTable(string nombre, DataSet ds)
        {
            foreach (DataTable dt in ds.Tables)
                if (dt.TableName.ToUpper() == nombre.ToUpper())
                {
                    this.setTable(dt);
                    dt.AcceptChanges();
                }
        }
        public void setTable(DataTable t)
        {
            if (t == null)
                return;

            foreach (DataRow r in t.Rows)
            {
                try
                {
                    this.saveDataRow(r);

                }
                catch (Exception ex) { }// hay filas que no se tienen que guardar por eso lo estoy ignorando
            }

            t.AcceptChanges();
        }
        private void fillFromTable(string DBtable, string DSTable, DataSet ds)
        {
            SQLiteDataReader lector = null;
            string query = "SELECT * FROM \"" + DBtable + "\";";

            SQLiteCommand sqlCommand = new SQLiteCommand(query, conn);
            lector = sqlCommand.ExecuteReader();
            ds.Tables[DSTable].BeginLoadData();
            ds.Tables[DSTable].Clear();


            while (lector.Read())
            {
                DataRow r = ds.Tables[DSTable].NewRow();
                object[] values = new object[lector.FieldCount];
                for (int i = 0; i < lector.FieldCount; i++)
                {
                    if (lector.GetFieldType(i).Name == "DateTime")
                    {
                        if (lector.IsDBNull(i)) values[i] = null;
                        else
                        {
                            IFormatProvider culture = CultureInfo.GetCultureInfo("en-US");
                            values[i] = DateTime.Parse(lector.GetString(i), culture);
                        }
                    }
                    else if (lector.GetFieldType(i).Name == "Int64")
                    {
                        if (lector.IsDBNull(i)) values[i] = null;
                        else
                        {
                            values[i] = int.Parse(lector[i].ToString());
                        }
                    }
                    else
                    {
                        values[i] = lector.GetValue(i);
                    }
                }
                r.ItemArray = values;
                if (r.Table.Columns.Contains("DiscardedBy"))
                {
                    if (r.Field<int?>("DiscardedBy") == null)
                    {
                        ds.Tables[DSTable].Rows.Add(r);
                    }
                    else
                    {
                        ds.Tables[DSTable].Rows.Add(r);
                    }
                }
                else
                {
                    ds.Tables[DSTable].Rows.Add(r);
                }
            }
            ds.Tables[DSTable].EndLoadData();
        }
        private void fillFromTable(string table, DataSet ds)
        {
            fillFromTable(table, table, ds);
        }

        public void saveDataRow(DataRow r)
        {
            string query;
            string strColumnNames = string.Empty;
            ArrayList columnNames = new ArrayList();
            string valores = string.Empty;

            foreach (DataColumn c in r.Table.Columns)
            {
                if (strColumnNames != string.Empty) strColumnNames += ",";
                strColumnNames += "\"" + c.ColumnName + "\"";
                columnNames.Add(c.ColumnName);
            }

            try
            {
                dataConnect();
                switch (r.RowState)
                {
                    case DataRowState.Added:
                    case DataRowState.Modified:

                        valores = string.Empty;
                        foreach (Object o in r.ItemArray)
                        {
                            if (valores != string.Empty) valores += ",";

                            string type = o.GetType().ToString();

                            if (type == "System.Int32") valores += o.ToString();
                            else if (type == "System.Int64") valores += o.ToString();
                            else if (type == "System.Single") valores += ((float)o).ToString(CultureInfo.InvariantCulture);
                            else if (type == "System.Double") valores += ((double)o).ToString(CultureInfo.InvariantCulture);
                            else if (type == "System.Byte") valores += o.ToString();
                            else if (type == "System.String") valores += "'" + o.ToString().Replace("'", "''") + "'";
                            else if (type == "System.DateTime") valores += "'" + ((DateTime)o).ToString("yyyy-MM-dd HH:mm:ss.fff") + "'";
                            else if (type == "System.DBNull") valores += "null";
                            else if (type == "System.Boolean")
                            {
                                if (((bool)o)) valores += "1";
                                else valores += "0";
                            }
                        }

                        query = "INSERT OR REPLACE INTO \"" + r.Table.TableName + "\" (" + strColumnNames + ") VALUES(" + valores + ");";

                        using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                        {
                            cmd.ExecuteNonQuery();
                        }

                        break;

                    case  DataRowState.Deleted:
                        try
                        {
                            
                            query = "DELETE FROM \"" + r.Table.TableName + "\" WHERE ID=" + r.Field<int>(0, DataRowVersion.Original) + ";";

                            Trace.Assert(false, "One row will be deleted. " + query);

                            using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                            {
                                cmd.ExecuteNonQuery();
                            }
                        }
                        catch (Exception ex) { }
                        break;
                } 

                
                if (r.RowState != DataRowState.Deleted)
                    r.AcceptChanges();                       
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error:\n" + ex.Message + "\n" + ex.StackTrace);
            }
            finally
            {
                this.dataDisconnect();
            }
        }

        public bool generateFromScript(string script)
        {
            bool ret = false;
            
            try
            {
                this.dataConnect();

                using (SQLiteCommand comando = new SQLiteCommand(script, conn))
                {
                    comando.ExecuteNonQuery();
                }
                ret = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                ret = false;
            }
            finally
            {
                this.dataDisconnect();
            }

            return ret;
        }

        void IStorage.CreateTable(string name, List<KeyValuePair<string, string>> Fields)
        {
            StringBuilder CreateTable_SQL = new StringBuilder("CREATE TABLE " + name + " (\n");

            List<string> fieldsList = new List<string>();

            foreach (var Field in Fields)
            {
                string type = string.Empty;
                switch (Field.Value)
                {
                    case "System.String": type = "TEXT"; break;
                    case "System.Int32":
                    case "System.Int64": type = "INTEGER"; break;
                    case "System.Double":
                    case "System.Single": type = "REAL"; break;
                    case "System.DateTime": type = "DateTime"; break;
                    default: type = Field.Value; break;
                }

                fieldsList.Add("\"" + Field.Key + "\" " + type);
            }

            CreateTable_SQL.Append(String.Join(",", fieldsList));
            CreateTable_SQL.Append(");" +
                "\n\n");

            try
            {
                this.dataConnect();

                using (SQLiteCommand cmd = new SQLiteCommand(CreateTable_SQL.ToString(), conn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.dataDisconnect();
            }
        }
        public void ExecuteNonQuery(string sql) { ExecuteNonQuery(sql, true); }
        public void ExecuteNonQuery(string sql, bool closeConnection)
        {
            try
            {
                this.dataConnect();

                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (closeConnection)
                    this.dataDisconnect();
            }
        }
        public void ExecuteNonQuery(string sql, Dictionary<string, string> parameters, bool closeConnection)
        {
            try
            {
                this.dataConnect();

                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.CommandType = CommandType.Text;

                    foreach (KeyValuePair<string, string> kvp in parameters)
                        cmd.Parameters.Add(new SQLiteParameter(kvp.Key, kvp.Value));

                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (closeConnection)
                    this.dataDisconnect();
            }


        }

        #region Methods for multiple queries
        public void StartTransaction()
        {
            string query = "BEGIN TRANSACTION";
            ExecuteNonQuery(query, false);
        }
        public void CommitTransaction()
        {
            string query = "COMMIT TRANSACTION";

            ExecuteNonQuery(query);
            this.dataDisconnect();
        }
        public void RollbackTransaction()
        {
            string query = "ROLLBACK TRANSACTION";

            ExecuteNonQuery(query);
            this.dataDisconnect();
        }

        #endregion
        #endregion

        #endregion

        #region Properties
        public abstract void save(DataSet ds);
        public abstract void clear();

        public string filePath { get => _filePath; set => _filePath = value; }
        public void setPass(string pass)
        {
            this.__ = pass;
        }
        public bool isEmpty
        {
            get
            {
                if (!this.bdContieneDatos())
                    return true;
                else
                    return _isEmpty;
            }
        }
        public bool encriptar { get => _encriptar; set => _encriptar = value; }

        // do not edit. The value need to be initialized the first time this function is encountered at runtime
        private string __ = null;
        private string _ { get 
        {
                if (__ == null)
                __ = Etg.Etg_BMP.Read(NewAppFG2.Properties.Resources.Padlock_Newred).Replace("\0", "");

            return __;
        } }

        private bool _encriptar = true;
        #endregion

        /// <summary>
        /// Applies VACUUM to the database.
        /// </summary>
        public void VacuumDatabase()
        {
            this.dataConnect();

            using (SQLiteCommand cmd = new SQLiteCommand("vacuum;", conn))
            {
                cmd.ExecuteNonQuery();
            }
            dataDisconnect();
        }
    }
}
