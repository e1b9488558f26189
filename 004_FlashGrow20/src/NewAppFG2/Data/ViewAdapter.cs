using System;
using System.Collections.Generic;
using System.Data;
using FlashGrow20.Data;

namespace NewAppFG2.Data
{
    /// <summary>
    /// Builds the tables of the result views: the columns come from the Columns table of the views
    /// store, the rows from the view's DataSource query run on the settings store.
    /// </summary>
    public static class ViewAdapter
    {
        /// <summary>
        /// The rows of a view, in the columns of the view (the hidden ones too, such as the run's
        /// Id), in their positions.
        /// </summary>
        public static DataTable getData(int view, IStorage viewStorage, IStorage dataStorage, ProcessContext context)
        {
            var id = new Dictionary<string, string> { { "@View", view.ToString() } };
            DataTable table = GetEmptyTable(viewStorage.getDataTable("SELECT * FROM Columns WHERE View=@View ORDER BY Position;", id));
            table.TableName = viewStorage.getString("SELECT Name FROM Views WHERE Id=@View;", id);
            string source = viewStorage.getString("SELECT DataSource FROM Views WHERE Id=@View;", id);
            if (string.IsNullOrWhiteSpace(source))
                return table;
            foreach (DataRow row in dataStorage.getDataTable(source).Rows)
                table.Rows.Add(FillLoadRow(table.NewRow(), row));
            return table;
        }

        /// <summary>
        /// A table with one column per row of a Columns selection: named by FieldOnSource, captioned
        /// with HeaderText and typed by Type.
        /// </summary>
        public static DataTable GetEmptyTable(DataTable columns)
        {
            DataTable table = new DataTable();
            foreach (DataRow column in columns.Rows)
            {
                string name = column["FieldOnSource"].ToString();
                if (table.Columns.Contains(name))
                    continue;
                Type type;
                switch (column["Type"].ToString().ToUpperInvariant())
                {
                    case "INTEGER": type = typeof(long); break;
                    case "REAL": type = typeof(double); break;
                    case "DATETIME":
                    case "TIMESTAMP": type = typeof(DateTime); break;
                    default: type = typeof(string); break;
                }
                table.Columns.Add(name, type).Caption = column["HeaderText"].ToString();
            }
            return table;
        }

        /// <summary>
        /// Copies into the target row the source's values of the target's columns; a column the
        /// source lacks stays empty.
        /// </summary>
        public static DataRow FillLoadRow(DataRow target, DataRow source)
        {
            foreach (DataColumn column in target.Table.Columns)
            {
                if (!source.Table.Columns.Contains(column.ColumnName) || source[column.ColumnName] == DBNull.Value)
                    continue;
                object value = source[column.ColumnName];
                target[column] = column.DataType == typeof(string) ? value.ToString() : Convert.ChangeType(value, column.DataType, System.Globalization.CultureInfo.InvariantCulture);
            }
            return target;
        }
    }
}
