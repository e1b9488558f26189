/*
 * Keeps the view definitions in memory as a DataSet with a Views and a Columns table, and manages
 * custom grid views through the storage assigned to it. read builds the two empty table schemas on
 * first use, fills them from storage and keeps a copy with its changes accepted; save hands the
 * DataSet back. GetCustomViews and CreateCustomView work on storage directly rather than on the
 * DataSet. The first turns stored rows into CustomView objects; the second replaces a named view
 * and writes its columns. DeleteCustomView and CreateCustomView both leave views with Id 0 or 1 in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows;
using Microsoft.Win32;
using FlashAndGrowViewsConfigurator;
using NewAppFG2.CustomControls.ModelViews;
using NewAppFG2.Properties;

namespace FlashGrow20.Data
{
    public class ViewsData
    {
        /// <summary>
        /// Assigned after construction, as the SQLite factory does; every member that reads or
        /// writes data goes through it.
        /// </summary>
        public IStorage storage { get; set; }

        public DataSet ds;
        public string name;

        public ViewsData(string myName)
        {
            name = myName;
            ds = new DataSet
                      {
                          DataSetName = "ViewsDataSet"
                      };
        }
        /// <summary>
        /// The tables read from the store: the views and their columns.
        /// </summary>
        private void generateDS()
        {
            // A query with LIMIT 0 returns the columns but no rows. Clone copies that structure
            // without data, and the copy is renamed to Views or Columns before being added.
            foreach (string table in new[] { "Views", "Columns" })
            {
                DataTable schema = storage.getDataTable("SELECT * FROM " + table + " LIMIT 0;").Clone();
                schema.TableName = table;
                ds.Tables.Add(schema);
            }
        }
        

        /// <summary>
        /// Loads the scriptViews resource, builds the table schemas, has the storage run the
        /// script, then reads the result into ds.
        /// </summary>
        public void RestoreFactorySettings()
        {
            string scriptViews = Resources.scriptViews;
            generateDS();                     
            storage.generateFromScript(scriptViews);
            storage.read(ds);
        }

        #region The rest of the functions

        public void OnInit()
        {
           throw new NotImplementedException("XQ");
        }
        public void BeginUpdate()
        {
            throw new NotImplementedException("XQ");

        }
        public void EndUpdate()
        {
            throw new NotImplementedException("XQ");

        }

        /// <summary>
        /// Reads the storage.
        /// </summary>
        public void read()
        {
            // Clear removes rows but keeps the tables, so the schema is built only while ds has no
            // tables, that is on the first read.
            ds.Clear();
            if (ds.Tables.Count == 0)      {
                generateDS();                
            }
            // ds is replaced by a copy of what storage.read returns. AcceptChanges then marks
            // every loaded row Unchanged, so the DataSet starts with no pending edits.
            ds = storage.read(ds).Copy();
            ds.AcceptChanges();
        }
        /// <summary>
        /// Stores the actual ds into the storage.
        /// </summary>
        public void save()
        {
            storage.save(ds);
        }
        #endregion
        public static Exception testEx = new ApplicationException("Views Data test error");
        /// <summary>
        /// Writes one Columns row for viewId, taking its Id from storage.getNextId. Names and
        /// values are built as parallel lists in the same order. Text values become quoted literals
        /// through EscapeSql, numbers are written bare, and Visible becomes 'YES' or 'NO'.
        /// IdResources is not written.
        /// </summary>
        private void InsertColumn(Column c, int viewId)
        {
            List<string> Columns = new List<string>();
            List<string> ColumnValues = new List<string>();

            Columns.Add("Id");
            ColumnValues.Add(storage.getNextId("Columns").ToString());
            Columns.Add("View");
            ColumnValues.Add(viewId.ToString());
            Columns.Add("HeaderText");
            ColumnValues.Add("'" + EscapeSql(c.HeaderText) + "'");
            Columns.Add("FieldOnSource");
            ColumnValues.Add("'" + EscapeSql(c.FieldOnSource) + "'");
            Columns.Add("Type");
            ColumnValues.Add("'" + EscapeSql(c.Type) + "'");
            Columns.Add("Format");
            ColumnValues.Add("'" + EscapeSql(c.Format) + "'");
            if (c.Visible)
            {
                Columns.Add("Visible");
            ColumnValues.Add("'YES'");
            }
            else{
                Columns.Add("Visible");
            ColumnValues.Add("'NO'");
            }
            Columns.Add("Position");
            ColumnValues.Add(c.Position.ToString());

            
            storage.insertInto("Columns", Columns.ToArray(), ColumnValues.ToArray());
        }

        /// <summary>
        /// Doubles single quotes so the value stays one SQL string literal: O'Brien becomes
        /// O''Brien. A null stays null, and the caller's concatenation then yields the empty
        /// literal ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns null when the view was deleted, or a message when the name resolves to Id 0 or
        /// 1, which are kept.
        /// </summary>
        public string DeleteCustomView(string name)
        {
            string result = null;
            int viewId= -1;
            viewId = int.Parse(storage.getString("Select Id from Views where Name ='"+EscapeSql(name)+"';"));
            if (viewId > 1)
            {
                storage.DeleteItems("Views", viewId);
            }
            else
            {
                result = "This View could not be deleted!";
            }
            return result;
        }
        /// <summary>
        /// All views that have the same DataSource.
        /// </summary>
        /// <returns>List of CustomViews</returns>
        public List<CustomView> GetCustomViews()
        {
            List<CustomView> result = new List<CustomView>();
            // View 0's DataSource is the reference: only other views with exactly that query text
            // are returned. With the seeded tables, view 1 is left out because its text differs.
            // Quotes are doubled to embed the text in the comparison literal.
            string mysource =  storage.getString("Select DataSource from Views where id =0;");
            DataTable customViews = storage.getDataTable("Select * from Views where id <> 0 and DataSource ='" + mysource.Replace("'", "''") + "';");
            foreach (DataRow item in customViews.Rows)
            {
                CustomView customView;
                int viewId = int.Parse(item["Id"].ToString());

                DataTable columns = storage.getDataTable("Select * from Columns where View=" + viewId);

                List<Column> listOfColumns = new List<Column>();
                foreach (DataRow c in columns.Rows)
                {
                    Column newColumn = new Column();
                    newColumn.Id = int.Parse(c["Id"].ToString());
                    newColumn.View = viewId;
                    newColumn.HeaderText = c["HeaderText"].ToString();
                    newColumn.OriginalHeaderText = c["HeaderText"].ToString();
                    // A header found in the resources under IdResources replaces the stored header
                    // text; OriginalHeaderText keeps the stored one either way.
                    newColumn.ResourcesHeaderText = GetTextFromResources(c["IdResources"].ToString())
                    ;
                    if (!string.IsNullOrWhiteSpace(newColumn.ResourcesHeaderText))
                    {
                        newColumn.HeaderText = newColumn.ResourcesHeaderText;
                    }
                    newColumn.FieldOnSource = c["FieldOnSource"].ToString();
                    newColumn.Format = c["Format"].ToString();
                    newColumn.Type = c["Type"].ToString();
                    // Visible is compared in upper case, so 'Yes' and 'YES' both mean visible and
                    // any other value means hidden.
                    if (c["Visible"].ToString().ToUpper() == "YES")
                    {
                        newColumn.Visible = true;
                    }
                    else
                    {
                        newColumn.Visible = false;
                    }
                    newColumn.Position = int.Parse(c["Position"].ToString());
                    listOfColumns.Add(newColumn);
                }
                customView = new CustomView(item["Name"].ToString(), listOfColumns, mysource);
                result.Add(customView);
            }
            return result;
        }

        private string GetTextFromResources(string IdResources)
        {
            string result = string.Empty;
            result = Resources.ResourceManager.GetString(IdResources);
            return result;
        }

        /// <summary>
        /// Replaces any existing view of the same name except ids 0 and 1. Its Columns rows are
        /// deleted one by one before its Views row, so nothing depends on cascading deletes. The
        /// new view gets the next Views id, Description 'Custom View', and a hidden Id column
        /// placed after the user's columns, e.g. position 3 when the list holds three columns.
        /// </summary>
        public void CreateCustomView(CustomView view)
        {
            //First delete the view in case it already exists.
            foreach (DataRow itemViews in storage.getDataTable("Select * from Views Where Name='" + EscapeSql(view.ViewName) + "';").Rows)
            {
                int viewId = int.Parse(itemViews["Id"].ToString());
                if (viewId <= 1)
                {
                    continue;
                }
                foreach (DataRow rowColumn in storage.getDataTable("Select * from Columns Where View=" + viewId.ToString() + ";").Rows)
                {
                    storage.DeleteItems("Columns", int.Parse(rowColumn["Id"].ToString()));
                }
                storage.DeleteItems("Views", viewId);
            }
            
            //insert registry in the table Views
            int createdViewId = storage.getNextId("Views");
            
            List<string> Views = new List<string>();
            List<string> ViewValues = new List<string>();


            Views.Add("Id");
            ViewValues.Add(createdViewId.ToString());
            Views.Add("Name");
            ViewValues.Add("'" + EscapeSql(view.ViewName) + "'");

            Views.Add("Description");
            ViewValues.Add("'Custom View'");

            Views.Add("DataSource");
            // CustomView has doubled its quotes already.
            ViewValues.Add("'" + view.DataSource + "'");
            
            storage.insertInto("Views", Views.ToArray(), ViewValues.ToArray());

            Column idColumn = new Column();
            idColumn.Visible = false;
            idColumn.View = createdViewId;
            idColumn.Type = "INTEGER";
            idColumn.Position = view.List.Count;
            idColumn.Format = "G";
            idColumn.FieldOnSource = "Id";
            idColumn.HeaderText = "Id";
            InsertColumn(idColumn, createdViewId);
            //insert registry in the table Columns
            foreach (Column item in view.List)
            {
                InsertColumn(item, createdViewId);
            }
    }        
    }
}
