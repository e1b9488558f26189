/*
 * Copies selected grid rows into a table named "Export" through the IStorage in storage, which
 * must be set before ExportSelection is called. The header texts and value-type names of the first
 * row's cells define the table's fields. Each row then becomes one insertInto call, with its
 * values built as SQL-style literals according to each cell's type. Nothing happens when no rows
 * are selected.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FlashGrow20.Data
{
    public class Export
    {
        public string name;
        public IStorage storage { get; set; }
        public Export(string name)
        {
            this.name = name;
        }
        public void ExportSelection(System.Windows.Forms.DataGridViewSelectedRowCollection rows)
        {
            List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
            List<string> fieldNames = new List<string>();
            if (rows.Count > 0)
            {
                //obtain list of fields and types
                //and names
                foreach (System.Windows.Forms.DataGridViewCell cell in rows[0].Cells)
                {
                    // Only the first row supplies headers and types, and later rows' values are
                    // matched to fieldNames by position, so every row needs the same cells in the
                    // same order.
                    fields.Add(new KeyValuePair<string, string>(cell.OwningColumn.HeaderText, cell.ValueType.ToString()));
                    fieldNames.Add(cell.OwningColumn.HeaderText);
                }
                //create table
                storage.CreateTable("Export", fields);
                //populate table with data fom rows
                foreach (System.Windows.Forms.DataGridViewRow row in rows)
                {
                    List<string> values = new List<string>();
                    String val = String.Empty;
                    foreach (System.Windows.Forms.DataGridViewCell cell in row.Cells)
                    {
                        //obtain value
                        //write in the data
                        //add in the list of values
                        switch (cell.ValueType.ToString())
                        {
                            case "System.String":
                                // Strings use the formatted value with single quotes doubled, so
                                // O'Brien becomes 'O''Brien'; a null formatted value gives ''.
                                val = "\'" + (cell.FormattedValue?.ToString() ?? "").Replace("'", "''") + "\'"; 
                                break;
                            case "System.DateTime":
                                // Written quoted with milliseconds in the yyyy-MM-dd HH:mm:ss.fff
                                // form, or as NULL when the cell is empty.
                                val = (cell.Value == null || cell.Value == DBNull.Value) ? "NULL" : "\'" + ((DateTime)cell.Value).ToString("yyyy-MM-dd HH:mm:ss.fff") + "\'";
                                break;
                            default:
                                // Other types are written unquoted using ToString, so 42 stays 42;
                                // empty cells become NULL.
                                val = (cell.Value == null || cell.Value == DBNull.Value) ? "NULL" : cell.Value.ToString();
                                break;
                        }
                        values.Add(val);
                    }
                    //export data to table
                    storage.insertInto("Export", fieldNames.ToArray(), values.ToArray());
                }
            }
        }
    }
}
