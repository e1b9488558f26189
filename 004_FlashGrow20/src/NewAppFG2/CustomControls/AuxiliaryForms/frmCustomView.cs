using System.ComponentModel;
using System.Windows.Forms;
using FlashAndGrowViewsConfigurator;
using NewAppFG2.CustomControls.ModelViews;
using NewAppFG2.Properties;

namespace NewAppFG2.CustomControls.AuxiliaryForms
{
    /// <summary>
    /// Makes, edits and deletes the custom views of the count results: the columns chosen from the
    /// built-in view, in order, with their headers, under a view name (frmCustomViews_MV).
    /// </summary>
    public class frmCustomView : Form
    {
        readonly frmCustomViews_MV modelView;
        /// <summary>
        /// ShowLists sets the display members again after each rebinding.
        /// </summary>
        readonly ListBox available = new ListBox { Dock = DockStyle.Fill, DisplayMember = nameof(Column.HeaderText) };
        readonly ListBox chosen = new ListBox { Dock = DockStyle.Fill, DisplayMember = nameof(Column.HeaderText) };
        readonly TextBox viewName = new TextBox { Dock = DockStyle.Fill };
        readonly TextBox header = new TextBox { Dock = DockStyle.Fill };

        public frmCustomView(ProcessContext context)
        {
            modelView = new frmCustomViews_MV(context);
            Text = Resources.AddCustomView;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(560, 420);
            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 4 };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 90));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            FlowLayoutPanel moves = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            // The arrows move the selected column between the two lists and do nothing when no
            // column is selected. Up and Down act on the model view's own selected item.
            moves.Controls.AddRange(new Control[] { Button(">", () => Move(available, modelView.AddItem)), Button("<", () => Move(chosen, modelView.RemoveItem)),
                Button("Up", modelView.Up), Button("Down", modelView.Down) });
            layout.Controls.Add(available, 0, 0);
            layout.Controls.Add(moves, 1, 0);
            layout.Controls.Add(chosen, 2, 0);
            layout.Controls.Add(new Label { Text = Resources.Name, AutoSize = true }, 0, 1);
            layout.Controls.Add(viewName, 2, 1);
            layout.Controls.Add(new Label { Text = "Header", AutoSize = true }, 0, 2);
            layout.Controls.Add(header, 2, 2);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true };
            // OK only closes the form with DialogResult.OK and stores nothing; views are stored by
            // Create. The result of btnEditView is not used.
            buttons.Controls.AddRange(new Control[] { Button(Resources.Create, Create), Button(Resources.Edit, () => modelView.btnEditView()),
                Button(Resources.Delete, Delete), new Button { Text = Resources.OK, DialogResult = DialogResult.OK } });
            layout.Controls.Add(buttons, 0, 3);
            layout.SetColumnSpan(buttons, 3);
            Controls.Add(layout);

            // OnPropertyChanged passes every keystroke to the model view, so Create reads the name
            // as typed without the box having to lose focus.
            viewName.DataBindings.Add("Text", modelView, nameof(modelView.ViewName), false, DataSourceUpdateMode.OnPropertyChanged);
            header.DataBindings.Add("Text", modelView, nameof(modelView.SelectedItemHeader), false, DataSourceUpdateMode.OnPropertyChanged);
            // The model view's selected item follows the chosen list; no selection, or an item
            // that is not a Column, sets it to null.
            chosen.SelectedIndexChanged += (s, e) => modelView.SelectedItem = chosen.SelectedItem as Column;
            modelView.PropertyChanged += modelView_PropertyChanged;
            ShowLists();
        }

        Button Button(string text, System.Action click)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += (s, e) => click();
            return button;
        }

        void Move(ListBox from, System.Action<Column> move)
        {
            if (from.SelectedItem is Column column)
                move(column);
        }

        void modelView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(modelView.List1) || e.PropertyName == nameof(modelView.List2))
                ShowLists();
        }

        void ShowLists()
        {
            // The selection is read first. Setting DataSource to null fires SelectedIndexChanged,
            // which would overwrite the model view's SelectedItem.
            Column selected = modelView.SelectedItem;
            // Going through null forces a rebinding even when List1 is the same list instance.
            // Clearing the DataSource also clears DisplayMember, so it is set again after each
            // binding.
            available.DataSource = null;
            available.DataSource = modelView.List1;
            available.DisplayMember = nameof(Column.HeaderText);
            chosen.DataSource = null;
            chosen.DataSource = modelView.List2;
            chosen.DisplayMember = nameof(Column.HeaderText);
            // The selection is put back only if the column is still in the chosen list; a column
            // moved back to the available list stays unselected.
            if (selected != null && modelView.List2.Contains(selected))
                chosen.SelectedItem = selected;
        }

        /// <summary>
        /// Saves the chosen columns as a view; tells why when it can not.
        /// </summary>
        void Create()
        {
            // 0 means stored, -2 a duplicate name, -3 no name and -4 no columns. Any other code
            // shows no message.
            switch (modelView.btnCreateView())
            {
                case 0: MessageBox.Show(this, Resources.AddCustomView + ": " + modelView.ViewName); break;
                case -2: MessageBox.Show(this, "(" + modelView.ViewName + ") A view with this name already exists."); break;
                case -3: MessageBox.Show(this, Resources.Name + "?"); break;
                case -4: MessageBox.Show(this, "No columns chosen."); break;
            }
        }

        void Delete()
        {
            // Null means the view was deleted; otherwise the text gives the reason and is shown as
            // it is.
            string refusal = modelView.btnDeleteView();
            if (refusal != null)
                MessageBox.Show(this, refusal);
        }
    }
}
