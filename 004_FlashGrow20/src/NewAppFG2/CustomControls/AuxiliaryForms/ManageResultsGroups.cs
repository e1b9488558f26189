using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using FlashGrow20;
using FlashGrow20.Data;
using NewAppFG2.Properties;

namespace NewAppFG2.CustomControls.AuxiliaryForms
{
    /// <summary>
    /// Lists the active results groups; creates one, and deletes one (discards it) when the user
    /// may. The protected groups (ProtectedResultsGroup) are never deleted.
    /// </summary>
    public class ManageResultsGroups : Form
    {
        readonly IStorage storage;
        readonly int userId;
        /// <summary>
        /// Items are DataRowViews of the query table, shown by their Name.
        /// </summary>
        readonly ListBox groups = new ListBox { Dock = DockStyle.Fill, DisplayMember = "Name" };

        public ManageResultsGroups(IStorage storage, int userId, bool canDelete)
        {
            this.storage = storage;
            this.userId = userId;
            Text = Resources.ManageResultsGroup;
            StartPosition = FormStartPosition.CenterParent;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            Button create = new Button { Text = Resources.Create, AutoSize = true };
            create.Click += (s, e) =>
            {
                using (GetStringDialog dialog = new GetStringDialog(Resources.CreateResultsGroup, Resources.ResultsGroup + ":"))
                    if (dialog.ShowDialog(this) == DialogResult.OK && !string.IsNullOrWhiteSpace(dialog.comboBox.Text))
                        CreateGroup(storage, dialog.comboBox.Text.Trim(), userId);
                // The list is reloaded whether or not a group was created.
                ShowGroups();
            };
            // Only deleting depends on canDelete; creating is always allowed.
            Button delete = new Button { Text = Resources.Delete, AutoSize = true, Enabled = canDelete };
            delete.Click += (s, e) =>
            {
                // With nothing selected nothing is deleted and no message is shown.
                string refusal = groups.SelectedItem is DataRowView row ? DeleteGroup(row["Name"].ToString()) : null;
                if (refusal != null)
                    MessageBox.Show(this, refusal, Application.ProductName);
                ShowGroups();
            };
            buttons.Controls.AddRange(new Control[] { create, delete, new Button { Text = Resources.OK, DialogResult = DialogResult.OK } });
            Controls.Add(groups);
            Controls.Add(buttons);
            ShowGroups();
        }

        void ShowGroups()
        {
            // Discarded groups are left out.
            groups.DataSource = storage.getDataTable("SELECT Id, Name FROM ResultsGroup WHERE DiscardedTime IS NULL ORDER BY Id;");
        }

        /// <summary>
        /// Adds a results group with this name.
        /// </summary>
        public static void CreateGroup(IStorage storage, string name, int userId)
        {
            DateTime now = DateTime.Now;
            // Both times come from the same instant, written with milliseconds in a fixed
            // year-first layout.
            storage.ExecuteNonQuery("INSERT INTO ResultsGroup (Id,Name,Text,CreatedTime,CreatedBy,UTCCreatedTime) VALUES (@Id,@Name,'',@Time,@UserId,@UTCTime);",
                new Dictionary<string, string> { { "@Id", storage.getNextId("ResultsGroup").ToString() }, { "@Name", name }, { "@UserId", userId.ToString() },
                    { "@Time", now.ToString("yyyy-MM-dd HH:mm:ss.fff") }, { "@UTCTime", now.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss.fff") } }, true);
        }

        /// <summary>
        /// Discards the active group of this name; a protected group is refused with the message
        /// returned.
        /// </summary>
        public string DeleteGroup(string name)
        {
            var parameters = new Dictionary<string, string> { { "@Name", name }, { "@UserId", userId.ToString() },
                { "@Time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") }, { "@UTCTime", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff") } };
            // Any answer other than "0", null included, is treated as protected and refused. The
            // shared parameters carry values that only the update uses.
            if (storage.getString("SELECT count(*) FROM ProtectedResultsGroup WHERE Name=@Name;", parameters) != "0")
                return "(" + name + ") " + Resources.NewMethodIsNotAllowedToChange;
            // Rows are kept and marked discarded. Only active rows of the name are changed, so
            // earlier discard times stay.
            storage.ExecuteNonQuery("UPDATE ResultsGroup SET DiscardedTime=@Time, UTCDiscardedTime=@UTCTime, DiscardedBy=@UserId WHERE Name=@Name AND DiscardedTime IS NULL;", parameters, true);
            return null;
        }
    }
}
