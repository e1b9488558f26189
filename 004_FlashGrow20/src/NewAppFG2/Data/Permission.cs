using System.Collections.Generic;
using FlashGrow20.Data;

namespace NewAppFG2.Data
{
    /// <summary>
    /// What the current user's role may open, from the AccessList table. Without a valid licence
    /// key the lite role (role + 1000) applies.
    /// </summary>
    public class Permission
    {
        readonly IStorage storage;
        readonly ProcessContext context;

        public Permission(IStorage storage, ProcessContext context)
        {
            this.storage = storage;
            this.context = context;
        }

        public bool AccessPermissionCurrentUser(string resource)
        {
            string role = storage.getString("SELECT Role FROM User WHERE Id=@Id;", new Dictionary<string, string> { { "@Id", context.UserID.ToString() } });
            if (string.IsNullOrEmpty(role))
                return false;
            if (!context.ValidKey)
                role = (int.Parse(role) + 1000).ToString();
            return storage.getString("SELECT count(*) FROM AccessList WHERE Resource=@Resource AND Role=@Role;",
                new Dictionary<string, string> { { "@Resource", resource }, { "@Role", role } }) != "0";
        }
    }
}
