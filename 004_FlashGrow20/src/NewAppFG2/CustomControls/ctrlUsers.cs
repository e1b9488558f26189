using System;
using System.Data;
using System.Windows.Forms;
using NewAppFG2.CustomControls.ModelViews;
using NewAppFG2.Properties;

namespace NewAppFG2.CustomControls
{
    /// <summary>
    /// The users tab: one's own password, and for the roles that may, the other users (add,
    /// password, role, unsubscribe). An action the role lacks is refused as on the other screens.
    /// </summary>
    public class ctrlUsers : ctrlBase
    {
        ctrlUsers_MV _modelView;
        readonly DataGridView users = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
        readonly TextBox currentPassword = new TextBox { UseSystemPasswordChar = true, Dock = DockStyle.Fill };
        readonly TextBox newPassword = new TextBox { UseSystemPasswordChar = true, Dock = DockStyle.Fill };
        readonly TextBox userName = new TextBox { Dock = DockStyle.Fill };
        readonly TextBox userPassword = new TextBox { UseSystemPasswordChar = true, Dock = DockStyle.Fill };
        readonly ComboBox role = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };

        public ctrlUsers()
        {
            BackColor = System.Drawing.Color.White;
            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 60));
            Label title = new Label { Text = Resources.User, Font = new System.Drawing.Font(Font.FontFamily, 12, System.Drawing.FontStyle.Bold), AutoSize = true };
            layout.Controls.Add(title);
            layout.SetColumnSpan(title, 2);
            Row(layout, "Current password", currentPassword);
            Row(layout, "New password", newPassword);
            Row(layout, null, Button("Change my password", () => Show(_modelView.ChangeOwnPassword(currentPassword.Text, newPassword.Text))));
            layout.Controls.Add(users);
            layout.SetColumnSpan(users, 2);
            // Row styles go by index: the title row is 24 px high, the two password rows and their
            // button size to fit, and the users grid takes the spare height.
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 24));
            for (int i = 0; i < 3; i++)
                layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            Row(layout, Resources.UserName, userName);
            Row(layout, "Password", userPassword);
            Row(layout, Resources.Role, role);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true };
            // Each action works on the name in the text box and the role's shown name, not on the
            // grid row itself.
            buttons.Controls.AddRange(new Control[] {
                Button(Resources.Create, () => Allowed("ctrl_btnAddNewUser", () => _modelView.AddUser(userName.Text, userPassword.Text, role.Text))),
                Button("Password", () => Allowed("ctrl_btnChangeOtherUserPassword", () => _modelView.ChangeUserPassword(userName.Text, userPassword.Text))),
                Button(Resources.Role, () => Allowed("ctrl_btnChangeRolToUser", () => _modelView.ChangeUserRole(userName.Text, role.Text))),
                Button(Resources.Delete, () => Allowed("ctrl_btnUnsuscribeUser", () => _modelView.UnsubscribeUser(userName.Text))) });
            layout.Controls.Add(buttons);
            layout.SetColumnSpan(buttons, 2);
            Controls.Add(layout);
            // Selecting a row puts its name in the box that the other-user buttons act on.
            users.SelectionChanged += (s, e) =>
            {
                if (users.SelectedRows.Count > 0)
                    userName.Text = users.SelectedRows[0].Cells["Name"].Value?.ToString();
            };
        }

        /// <summary>
        /// refusal is null on success, and any text is shown. Every action counts as activity for
        /// the session timer, and the password boxes are cleared whatever the outcome.
        /// </summary>
        void Show(string refusal)
        {
            Context.reInitSessionTimer();
            if (refusal != null)
                MessageBox.Show(this, refusal, Application.ProductName);
            currentPassword.Clear();
            newPassword.Clear();
            userPassword.Clear();
            RefreshUsers();
        }

        /// <summary>
        /// Runs the action when the user's role may, else refuses it with the program's message.
        /// </summary>
        void Allowed(string resource, Func<string> action)
        {
            if (Allowed(resource))
                Show(action());
        }

        void RefreshUsers()
        {
            DataTable table = _modelView.Users;
            // Without the view-others right, only the user's own row is kept. Select returns an
            // array, so rows may be removed while looping over it. Quotes are doubled for the
            // filter syntax: a'b becomes 'a''b'.
            if (!Context.Permission.AccessPermissionCurrentUser("ctrl_btnViewOtherUsers"))
                foreach (DataRow row in table.Select("Name <> '" + Context.UserName.Replace("'", "''") + "'"))
                    table.Rows.Remove(row);
            users.DataSource = table;
        }

        public override void SetBindings()
        {
            // Made once; later calls reuse it and reload the roles and users.
            if (_modelView == null)
                _modelView = new ctrlUsers_MV(Context);
            role.DisplayMember = "Name";
            role.DataSource = _modelView.Roles;
            RefreshUsers();
        }
    }
}
