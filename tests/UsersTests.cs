using System.Data;
using System.Linq;
using FlashGrow20.AuditTrail;
using NewAppFG2;
using NewAppFG2.CustomControls.ModelViews;
using Xunit;

public class UsersTests
{
    [Fact]
    public void AUserChangesTheOwnPasswordAndAWeakOneIsRefusedWhenStrongOnesAreRequired()
    {
        ProcessContext context = StartTests.LoggedIn("programmer");
        var users = new ctrlUsers_MV(context);
        // A non-null result is the refusal message, and null means success.
        Assert.NotNull(users.ChangeOwnPassword("wrong", "programmer2"));
        context.ImageCaptureContext.SystemContext.AdmitOnlyStrongPasswords = true;
        Assert.Equal(NewAppFG2.Properties.Resources.AdmitOnlyStrongPasswords, users.ChangeOwnPassword("programmer", "abc"));
        Assert.Null(users.ChangeOwnPassword("programmer", "Programmer22"));
        // This setting lives in the shared system context, so it is reset for the tests that
        // follow.
        context.ImageCaptureContext.SystemContext.AdmitOnlyStrongPasswords = false;
        context.LogOut();
        Assert.False(context.LogIn("programmer", "programmer"));
        Assert.True(context.LogIn("programmer", "Programmer22"));
        // The original password is restored, since other tests log in as programmer with it.
        Assert.Null(new ctrlUsers_MV(context).ChangeOwnPassword("Programmer22", "programmer"));
    }

    [Fact]
    public void TheAdministratorsActionsAreLitePermissionsNotAndAddChangeAndUnsubscribeAUserInTheAuditTrail()
    {
        ProcessContext context = StartTests.LoggedIn("administrator");
        // These actions are refused under the lite role, yet the model view calls below still
        // succeed.
        foreach (string action in new[] { "ctrl_btnAddNewUser", "ctrl_btnChangeOtherUserPassword", "ctrl_btnUnsuscribeUser", "ctrl_btnChangeRolToUser" })
            Assert.False(context.Permission.AccessPermissionCurrentUser(action));
        Assert.True(context.Permission.AccessPermissionCurrentUser("tabbar_usersBar"));

        var users = new ctrlUsers_MV(context);
        Assert.Null(users.AddUser("analyst", "analyst1", "Operator"));
        // A second user with an existing name is refused.
        Assert.NotNull(users.AddUser("analyst", "other", "Operator"));
        Assert.Equal("Operator", users.Users.Select("Name = 'analyst'").Single()["Role"]);
        Assert.Null(users.ChangeUserRole("analyst", "Programmer"));
        Assert.Equal("Programmer", users.Users.Select("Name = 'analyst'").Single()["Role"]);
        System.Threading.Thread.Sleep(1100); // the audit trail tells password dates apart by the second
        Assert.Null(users.ChangeUserPassword("analyst", "analyst2"));

        // A second context tries the analyst's logins, so the first stays logged in as
        // administrator.
        var login = StartTests.LoggedIn("administrator");
        login.LogOut();
        Assert.False(login.LogIn("analyst", "analyst1"));
        Assert.True(login.LogIn("analyst", "analyst2"));
        // Unsubscribing works while the analyst is logged in elsewhere, and the discarded user can
        // no longer log in.
        Assert.Null(users.UnsubscribeUser("analyst"));
        login.LogOut();
        Assert.False(login.LogIn("analyst", "analyst2"));
        // A user who is already discarded cannot be unsubscribed again.
        Assert.NotNull(users.UnsubscribeUser("analyst"));

        DataTable events = new AuditTrail_Users(context.SettingsData.storage, System.DateTime.Today).RefreshDataGrid();
        var analyst = events.Select("Name = 'analyst'").Select(r => r["Event"] + ":" + r["ChangedProperty"]).ToList();
        Assert.Contains(analyst, e => e.EndsWith("New record"));
        Assert.Contains(analyst, e => e.Contains("Role"));
        Assert.Contains(analyst, e => e.Contains("PwdDateCreation"));
        Assert.Contains(analyst, e => e.StartsWith("Discarded User"));
    }
}
