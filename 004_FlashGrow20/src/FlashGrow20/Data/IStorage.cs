using System;
using System.Collections.Generic;
using System.Data;

namespace FlashGrow20.Data
{
    /// <summary>
    /// A store of tables the program reads and writes through SQL.
    /// </summary>
    public interface IStorage
    {
        string filePath { get; set; }
        bool isEmpty { get; }
        bool encriptar { get; set; }
        int getNextId(string Table);
        /// <summary>
        /// With closeConnection false the connection stays open for the next call. getString with
        /// parameters always closes it.
        /// </summary>
        int getNextId(string Table, bool closeConnection);
        void DeleteItems(string tableName, int id);
        void insertInto(string DataTable, string[] Columns, string[] Values);
        string getString(string query);
        string getString(string query, bool closeConnection);
        /// <summary>
        /// Parameters are bound by their key, which includes the '@', as in SimpleConfiguration.
        /// </summary>
        string getString(string query, Dictionary<string, string> parameters);
        DataTable getDataTable(string query);
        DataTable getDataTable(string query, Dictionary<string, string> parameters);
        DataSet read(DataSet ds);
        void reload(ref DataSet ds, List<string> listOfTableNamesToReload);
        void save(DataSet ds);
        void clear();
        void setTable(DataTable t);
        void saveDataRow(DataRow r);
        bool generateFromScript(string script);
        void CreateTable(string name, List<KeyValuePair<string, string>> Fields);
        void ExecuteNonQuery(string sql);
        void ExecuteNonQuery(string sql, bool closeConnection);
        void ExecuteNonQuery(string sql, Dictionary<string, string> parameters, bool closeConnection);
        void StartTransaction();
        void CommitTransaction();
        void RollbackTransaction();
        bool Archive(DateTime archiveDate, int UserId, bool onlyImages);
        void updateVersion(string currentVersion);
        void VacuumDatabase();
    }
}
