using System;
using System.Collections.Generic;
using System.Data;
using FlashGrow20.Data;
using FlashGrow20.LoginAndSessions;

namespace NewAppFG2.CustomControls.ModelViews
{
    /// <summary>
    /// The users screen: the active users with their roles, the change of one's own password, and
    /// the administrator's actions on the other users. Each change writes a new User row that
    /// points to the earlier one, which is discarded (as UpdateUserPassword and UpdateUserRole
    /// do), so the audit trail can tell what changed. Each action returns why it was refused, or
    /// null.
    /// </summary>
    public class ctrlUsers_MV : ModelView
    {
        /// <summary>
        /// The strength (PasswordsStrength) a new password needs when the system admits only
        /// strong passwords: longer than 6 characters, with letters and digits.
        /// </summary>
        public const double StrongPassword = 0.7;

        public ctrlUsers_MV(ProcessContext context)
        {
            Context = context;
        }

        SQLiteStorage_Settings Storage { get { return (SQLiteStorage_Settings)Context.SettingsData.storage; } }


        public DataTable Users
        {
            get { return Storage.getDataTable("SELECT User.Name AS Name, Role.Name AS Role FROM User JOIN Role ON Role.Id = User.Role WHERE DiscardedBy IS NULL ORDER BY User.Name;"); }
        }

        public DataTable Roles { get { return Storage.getDataTable("SELECT Id, Name FROM Role ORDER BY Id;"); } }

        string Weak(string password)
        {
            if (string.IsNullOrEmpty(password))
                return "Password?";
            if (Context.ImageCaptureContext.SystemContext.AdmitOnlyStrongPasswords && PasswordsStrength.computeStrength(password) < StrongPassword)
                return Properties.Resources.AdmitOnlyStrongPasswords;
            return null;
        }

        string ActiveUser(string name)
        {
            return Storage.getString("SELECT count(*) FROM User WHERE Name=@Name AND DiscardedBy IS NULL;", new Dictionary<string, string> { { "@Name", name ?? string.Empty } }) == "0"
                ? Properties.Resources.UserName + "?" : null;
        }

        void Changed()
        {
            NotifyPropertyChanged(nameof(Users));
        }

        public string ChangeOwnPassword(string currentPassword, string newPassword)
        {
            string name = Context.UserName;
            if (Storage.getString("SELECT count(*) FROM User WHERE Name=@Name AND Password=@Password AND DiscardedBy IS NULL;",
                new Dictionary<string, string> { { "@Name", name }, { "@Password", ProcessContext.PasswordHash(currentPassword) } }) == "0")
                return "Wrong password.";
            return ChangeUserPassword(name, newPassword);
        }

        public string ChangeUserPassword(string name, string newPassword)
        {
            string refusal = ActiveUser(name) ?? Weak(newPassword);
            if (refusal != null)
                return refusal;
            Storage.UpdateUserPassword(ProcessContext.PasswordHash(newPassword), name, Context.UserID);
            Changed();
            return null;
        }

        public string ChangeUserRole(string name, string role)
        {
            string refusal = ActiveUser(name);
            if (refusal != null)
                return refusal;
            Storage.UpdateUserRole(name, role, Context.UserID);
            Changed();
            return null;
        }

        public string AddUser(string name, string password, string role)
        {
            if (string.IsNullOrWhiteSpace(name) || ActiveUser(name) == null)
                return Properties.Resources.UserName + ": " + name;
            string refusal = Weak(password);
            if (refusal != null)
                return refusal;
            DateTime now = DateTime.Now;
            Storage.ExecuteNonQuery("INSERT INTO User (Id,Name,Password,Role,CreatedTime,CreatedBy,PwdDateCreation,TimesToBlock,UTCCreatedTime,UTCPwdDateCreation) " +
                "VALUES (@Id,@Name,@Password,(SELECT Id FROM Role WHERE Name=@Role),@Time,@UserId,@Time,3,@UTCTime,@UTCTime);",
                new Dictionary<string, string> { { "@Id", Storage.getNextId("User").ToString() }, { "@Name", name.Trim() }, { "@Password", ProcessContext.PasswordHash(password) },
                    { "@Role", role }, { "@UserId", Context.UserID.ToString() }, { "@Time", now.ToString("yyyy-MM-dd HH:mm:ss.fff") },
                    { "@UTCTime", now.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss.fff") } }, true);
            Changed();
            return null;
        }

        /// <summary>
        /// Discards the user's active row; the user can no longer log in.
        /// </summary>
        public string UnsubscribeUser(string name)
        {
            string refusal = ActiveUser(name);
            if (refusal != null)
                return refusal;
            DateTime now = DateTime.Now;
            Storage.ExecuteNonQuery("UPDATE User SET DiscardedBy=@UserId, DiscardedTime=@Time, UTCDiscardedTime=@UTCTime WHERE Name=@Name AND DiscardedBy IS NULL;",
                new Dictionary<string, string> { { "@Name", name }, { "@UserId", Context.UserID.ToString() }, { "@Time", now.ToString("yyyy-MM-dd HH:mm:ss.fff") },
                    { "@UTCTime", now.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss.fff") } }, true);
            Changed();
            return null;
        }
    }
}
