/*
 * Backs a form for composing custom column views: it loads the visible columns of the CountResults
 * view as the available list, lets the user move columns into a chosen list, reorder and rename
 * them, and then creates, loads for editing or deletes named views through the process context.
 * Both lists are plain List<T> objects changed in place, so each method that changes them raises
 * its own property-change notifications afterwards. A cached table of the Views rows backs the
 * name checks and is reloaded after a create or a delete. The selected Column drives several
 * derived properties that the SelectedItem setter announces together.
 */
using FlashAndGrowViewsConfigurator;
using NewAppFG2.CustomControls.AuxiliaryForms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Forms;

namespace NewAppFG2.CustomControls.ModelViews
{
    public class frmCustomViews_MV : ModelView
    {
        int _precision = 1;

        /// <summary>
        /// Snapshot of every row of the Views table, filled in the constructor and refreshed after
        /// a create or delete; the name checks query this copy, not the database.
        /// </summary>
        DataTable _existingViewNames;

        public int Precision
        {
            get { return _precision; }
            set { _precision = value; NotifyPropertyChanged("Precision"); }
        }

        /// <summary>
        /// Columns still available to add; starts as the result of ExistingColumns.
        /// </summary>
        List<Column> _list1 = new List<Column>();

        public List<Column> List1
        {
            get { return _list1; }
            set { _list1 = value; NotifyPropertyChanged("List1"); }
        }

        Column _selectedItem;

        /// <summary>
        /// Splits Format into a one-character code and a numeric tail: a Format of "N2" yields "N"
        /// here and 2 from SelectedItemPrecision, while a format of one character or less is
        /// returned unchanged.
        /// </summary>
        public string SelectedItemFormat
        {
            get
            {
                if (SelectedItem == null)
                    return string.Empty;
                if (string.IsNullOrEmpty(SelectedItem.Format) || SelectedItem.Format.Length == 1)
                    return SelectedItem.Format;
                else
                    return SelectedItem.Format.Substring(0, 1);
            }
        }

        /// <summary>
        /// Parses everything after the first character of Format; a tail that is not an integer
        /// makes int.Parse throw a FormatException.
        /// </summary>
        public int SelectedItemPrecision
        {
            get
            {
                if (SelectedItem == null)
                    return 0;
                if (string.IsNullOrEmpty(SelectedItem.Format) || SelectedItem.Format.Length == 1)
                    return 0;
                else
                    return int.Parse(SelectedItem.Format.Substring(1));
            }
        }

        public bool FormatVisible
        {
            get
            {
                // The type test upper-cases first, so "real" and "Real" also show the format
                // controls; a null Type would throw here.
                if (SelectedItem != null && SelectedItem.Type.ToUpper() == "REAL")
                    return true;
                else
                    return false;
            }
        }

        CustomView _selectedCustomView;

        public CustomView SelectedCustomView
        {
            get { return _selectedCustomView; }
            set { _selectedCustomView = value; }
        }

        public frmCustomViews_MV(ProcessContext context)
        {
            // Context has to be assigned first because ExistingColumns and the Views query both
            // read it.
            Context = context;
            List1 = ExistingColumns();
            _existingViewNames = Context.viewsData.storage.getDataTable("Select * from Views;");
        }

        /// <summary>
        /// Columns chosen for the view; AddItem and RemoveItem number their Position values from 0
        /// upward.
        /// </summary>
        List<Column> _list2 = new List<Column>();

        public List<Column> List2
        {
            get { return _list2; }
            set { _list2 = value; NotifyPropertyChanged("List2"); }
        }

        public Column SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // The derived SelectedItem properties and FormatVisible are computed from the
                // selection with no backing fields, so each of them is announced here whenever the
                // selection changes.
                _selectedItem = value; NotifyPropertyChanged("SelectedItem"); NotifyPropertyChanged("SelectedItemPosition"); NotifyPropertyChanged("SelectedItemHeader");
                NotifyPropertyChanged("SelectedItemFormat"); NotifyPropertyChanged("SelectedItemPrecision");
                NotifyPropertyChanged("FormatVisible");
            }
        }

        public int? SelectedItemPosition
        {
            get
            {
                if (SelectedItem == null)
                    return null;
                return SelectedItem.Position;
            }
        }

        public string SelectedItemHeader
        {
            get
            {
                if (SelectedItem == null)
                    return string.Empty;
                return SelectedItem.HeaderText;
            }

            set
            {

                if (SelectedItem == null)
                    return;
                // The Column object itself is changed, so any list holding it shows the new text
                // once List2 is announced again.
                SelectedItem.HeaderText = value; NotifyPropertyChanged("SelectedItemHeader"); NotifyPropertyChanged("List2");
            }
        }

        public List<Column> ExistingColumns()
        {
            List<Column> existing = new List<Column>();
            // Only columns of the CountResults view whose Visible value is exactly YES are read,
            // in ascending position order.
            DataTable data = Context.viewsData.storage.getDataTable("Select * from Columns Where View =(Select Id From Views where Name='CountResults') And Visible='YES' order by position asc;");
            foreach (DataRow row in data.Rows)
            {
                Column q = new Column();
                // Id and View must be numeric text; int.Parse throws on anything else, including
                // the empty text of a database null.
                q.OriginalId = int.Parse(row["Id"].ToString());
                q.View = int.Parse(row["View"].ToString());
                // OriginalHeaderText keeps the stored header even when a resource string replaces
                // HeaderText below; btnEditView matches columns by this original text.
                q.OriginalHeaderText = row["HeaderText"].ToString();
                q.HeaderText = row["HeaderText"].ToString();
                {
                    // A resource string found under IdResources overrides the header; a missing
                    // key gives null and the stored header stays.
                    q.ResourcesHeaderText = GetTextFromResources(row["IdResources"].ToString());
                    if (!string.IsNullOrWhiteSpace(q.ResourcesHeaderText))
                        q.HeaderText = q.ResourcesHeaderText;
                }

                q.FieldOnSource = row["FieldOnSource"].ToString();
                q.Type = row["Type"].ToString();
                q.Format = row["Format"].ToString();

                q.Visible = row["Visible"].ToString().ToUpper().Contains("YES");
                existing.Add(q);
            }
            return existing;
        }

        private string GetTextFromResources(string IdResources)
        {
            return Properties.Resources.ResourceManager.GetString(IdResources);
        }

        public void AddItem(Column c)
        {
            // The new column takes the next free position: with three columns already chosen it
            // gets position 3 before being appended.
            c.Position = List2.Count();
            List2.Add(c);
            // List<T> raises no change events, so both lists are announced by hand after the move.
            List1.Remove(c);
            NotifyPropertyChanged("List1");
            NotifyPropertyChanged("List2");
        }

        public void RemoveItem(Column c)
        {
            List1.Add(c);
            List2.Remove(c);
            // Removal leaves a gap in the positions, so the list is sorted with MyListComparator
            // and then renumbered 0, 1, 2 and so on in that order.
            MyListComparator compare = new MyListComparator();
            List2.Sort(compare);
            int count = 0;
            foreach (var cc in List2)
            {
                cc.Position = count;
                count++;
            }

            NotifyPropertyChanged("List1");
            NotifyPropertyChanged("List2");
        }

        public void Up()
        {
            if (SelectedItem == null)
                return;

            // The first column cannot move up.
            if (SelectedItem.Position == 0)
                return;

            // Swaps positions with the column one above: a selection at 2 and its neighbour at 1
            // end at 1 and 2; the list is then sorted again with MyListComparator.
            foreach (var c in List2)
                if (c.Position == SelectedItem.Position - 1)
                {
                    c.Position++;
                    SelectedItem.Position--;
                    break;
                }

            MyListComparator compare = new MyListComparator();
            List2.Sort(compare);

            NotifyPropertyChanged("List2");
        }

        public void Down()
        {
            if (SelectedItem == null)
                return;

            if (SelectedItem.Position == List2.Count)
                return;

            // Swaps with the column one position below, mirroring Up; if no column holds that
            // position nothing is swapped and only the sort runs.
            foreach (var c in List2)
                if (c.Position == SelectedItem.Position + 1)
                {
                    c.Position--;
                    SelectedItem.Position++;
                    break;
                }

            MyListComparator compare = new MyListComparator();
            List2.Sort(compare);

            NotifyPropertyChanged("List2");
        }

        private bool ModificationsAreAllowed(string name)
        {
            // The name is placed in a DataTable filter with single quotes doubled, so a quote in
            // the name cannot end the literal; a match counts only for a view whose Id is above 3.
            if (_existingViewNames.Select($"Name ='{name?.Replace("'", "''")}' and Id > 3").Length > 0)
                return true;
            else return false;
        }

        private bool CheckIfNameExists(string name)
        {
            // Same quoted filter without the Id limit, so any existing view name counts.
            if (_existingViewNames.Select($"Name ='{name?.Replace("'", "''")}'").Length > 0)
                return true;
            else return false;
        }

        private void ClearMe()
        {
            ViewName = string.Empty;
        }

        /// <summary>
        /// Shows the view picker and, on OK with a selection, asks viewsData to delete that view
        /// and returns its result string; null comes back on Cancel, on OK without a selection, and
        /// from a delete that returns null.
        /// </summary>
        public String btnDeleteView()
        {
            string res = null;
            using (SelectCustomView scv = new SelectCustomView(Context))
            {
                var x = scv.ShowDialog();
                switch (x)
                {
                    case DialogResult.Cancel:
                        {
                            res = null;
                            break;
                        }

                    case DialogResult.OK:
                        {
                            SelectedCustomView = scv.SelectedCustomView;
                            string name = null;
                            if (SelectedCustomView != null)
                            {
                                name = SelectedCustomView.ViewName;
                                res = Context.viewsData.DeleteCustomView(name);
                                // A null result is treated as success: if the deleted view is the
                                // one loaded in the editor, its name is cleared.
                                if (res == null)
                                {
                                    if (name == ViewName)
                                        ClearMe();
                                }
                            }
                            // The name cache is reloaded after any OK, whether or not something
                            // was deleted.
                            _existingViewNames = Context.viewsData.storage.getDataTable("Select * from Views;");
                            break;
                        }
                }
            }
            return res;
        }

        /// <summary>
        /// Returns -2 on Cancel, 0 on OK, and keeps -1 for any other dialog result.
        /// </summary>
        public int btnEditView()
        {
            int res = -1;
            using (SelectCustomView scv = new SelectCustomView(Context))
            {
                var x = scv.ShowDialog();
                switch (x)
                {
                    case DialogResult.Cancel:
                        {
                            res = -2;
                            break;
                        }

                    case DialogResult.OK:
                        {
                            res = 0;
                            SelectedCustomView = scv.SelectedCustomView;
                            // OK without a selection still returns 0 and leaves the lists
                            // unchanged.
                            if (SelectedCustomView != null)
                            {
                                List1.Clear();
                                List2.Clear();

                                // Only the visible columns of the saved view become chosen, in the
                                // order the view stores them.
                                foreach (var X in SelectedCustomView.List)
                                {
                                    if (X.Visible)
                                        List2.Add(X);
                                }

                                // Available columns are read again from the database and kept only
                                // when no chosen column has the same OriginalHeaderText, so a
                                // column does not appear in both lists.
                                foreach (var X in ExistingColumns())
                                {
                                    bool exists = false;
                                    foreach (var EX in List2)
                                    {
                                        if (EX.OriginalHeaderText == X.OriginalHeaderText)
                                        {
                                            exists = true;
                                            break;
                                        }
                                    }
                                    if (!exists)
                                    {
                                        List1.Add(X);
                                    }
                                }

                                // Self-assignment only runs the setters to raise change
                                // notifications for the refilled lists.
                                List2 = List2;
                                List1 = List1;

                                ViewName = SelectedCustomView.ViewName;
                            }
                            break;
                        }
                }
            }
            return res;
        }

        string _viewName = string.Empty;

        public string ViewName
        {
            get { return _viewName; }
            set { _viewName = value; NotifyPropertyChanged("ViewName"); }
        }

        public int btnCreateView() // returns -1 for undefied error, -2 for existing viewname, -3 for empty viewname, -4 for no columns added, else 0
        {
            int res = -1;

            // Checks run in order, name, then columns, then duplicate name, so an empty name with
            // no columns gives -3.
            if (string.IsNullOrWhiteSpace(ViewName))
            {
                res = -3;
                return res;
            }

            if (List2.Count == 0)
            {
                res = -4;
                return res;
            }

            // The duplicate check uses the cached names, which are reloaded right after a
            // successful create, so a second create with the same name returns -2.
            if (!CheckIfNameExists(ViewName))
            {
                // The new view takes the DataSource text of the Views row with Id 0 and is handed
                // the List2 object itself, not a copy.
                Context.CreateCustomView(new CustomView(ViewName, List2, Context.viewsData.storage.getString($"Select DataSource from Views Where Id = 0;")));
                _existingViewNames = Context.viewsData.storage.getDataTable("Select * from Views;");
                res = 0;
            }
            else
            {
                res = -2;
            }
            return res;
        }
    }

    /// <summary>
    /// Holder for a named view: its name, its columns and its data source text.
    /// </summary>
    public class CustomView
    {
        string _viewName;

        public string ViewName
        {
            get { return _viewName; }
            set { _viewName = value; }
        }

        List<Column> _list;

        public List<Column> List
        {
            get { return _list; }
            set { _list = value; }
        }

        string _dataSource;

        public string DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; }
        }

        public CustomView(string ViewName, List<Column> List, string DataSource)
        {
            this.ViewName = ViewName;
            this.List = List;

            // Each single quote is doubled, as SQL string literals require; a null DataSource
            // makes this line throw a NullReferenceException.
            this.DataSource = DataSource.Replace("'", "''");
        }
    }
}
