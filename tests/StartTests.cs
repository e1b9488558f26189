using System.Collections.Generic;
using NewAppFG2;
using Xunit;

public class StartTests
{
    /// <summary>
    /// The program's start on the temporary data folder, logged in as the default operator.
    /// </summary>
    public static ProcessContext LoggedIn(string user = "operator")
    {
        // Reading Settings first sets up DataFolder before Program.Start opens its stores, as the
        // summary above requires.
        DataFolder.Settings.ToString();
        ProcessContext context = Program.Start();
        // The default users' password is their own name.
        Assert.True(context.LogIn(user, user));
        return context;
    }

    [Fact]
    public void TheStartOpensTheStoresAndTheEnvironmentAndLogsInADefaultUser()
    {
        ProcessContext context = LoggedIn();
        // The default operator has Id 0, and -1 after LogOut means nobody is logged in.
        Assert.Equal(0, context.UserID);
        Assert.Equal("camera", context.ImageCaptureContext.ImagingDevice.Name);
        Assert.Equal("72BUC02", context.ImageCaptureContext.DeviceModel.Name);
        Assert.Equal(0.0001, context.InoculatedVolumeMin);
        Assert.Equal(60, context.ImageCaptureContext.MinutesForAutomaticLogout);
        Assert.Same(context.PlateOperation, context.ImageCaptureContext.PlateOperation);
        // There is no valid key, so the lite role governs permissions, as the next test checks.
        Assert.False(context.ValidKey);
        context.LogOut();
        Assert.Equal(-1, context.UserID);
    }

    [Fact]
    public void WithoutAValidKeyTheLiteRoleDecides()
    {
        ProcessContext context = LoggedIn();
        Assert.True(context.Permission.AccessPermissionCurrentUser("tabbar_colonyCountBar"));
        Assert.False(context.Permission.AccessPermissionCurrentUser("tabbar_resultsViewBar"));
        // A Role=0 row exists for this resource, yet access above is refused: without a valid key
        // the lite role decides, not the AccessList.
        Assert.Equal("1", context.SettingsData.storage.getString("SELECT count(*) FROM AccessList WHERE Resource='tabbar_resultsViewBar' AND Role=0"));
        context.LogOut();
    }

    [Fact]
    public void AFailedLogInIsLoggedAndAGoodOneOpensASession()
    {
        ProcessContext context = Program.Start();
        var storage = context.SettingsData.storage;
        var name = new Dictionary<string, string> { { "@Name", "programmer" } };
        // The count is taken first because the store keeps failures from earlier runs and tests,
        // so only the increase is checked.
        string failed = storage.getString("SELECT count(*) FROM FailedLogins WHERE UserName=@Name;", name);
        Assert.False(context.LogIn("programmer", "operator"));
        Assert.Equal(-1, context.UserID);
        Assert.Equal(int.Parse(failed) + 1, int.Parse(storage.getString("SELECT count(*) FROM FailedLogins WHERE UserName=@Name;", name)));
        Assert.True(context.LogIn("programmer", "programmer"));
        string id = context.UserID.ToString();
        Assert.Equal(storage.getString("SELECT Id FROM User WHERE Name=@Name AND DiscardedBy IS NULL;", name), id);
        // An empty EndTime marks the session as still open.
        Assert.Equal("", storage.getString("SELECT EndTime FROM Session WHERE UserId=" + id + " ORDER BY Id DESC LIMIT 1;"));
        // the audit trail with today as the last day lists both
        var audit = new FlashGrow20.AuditTrail.AuditTrail_ModelView(storage) { DtTo = System.DateTime.Today };
        Assert.NotEmpty(audit.Report("failedLogins").Select("UserName='programmer'"));
        Assert.NotEmpty(audit.Report("sesions").Select("User='programmer' AND EndTime IS NULL"));
        context.LogOut();
        Assert.NotEqual("", storage.getString("SELECT EndTime FROM Session WHERE UserId=" + id + " ORDER BY Id DESC LIMIT 1;"));
    }

    [Fact]
    public void InactivityEndsTheSession()
    {
        ProcessContext context = Program.Start();
        // 0.01 minutes is 0.6 seconds, well inside the 3 second wait below.
        context.ImageCaptureContext.MinutesForAutomaticLogout = 0.01;
        bool expired = false;
        context.SessionExpired += () => expired = true;
        Assert.True(context.LogIn("operator", "operator"));
        var end = System.DateTime.Now.AddSeconds(3);
        while (!expired && System.DateTime.Now < end)
        {
            // DoEvents keeps this thread's message queue moving, so anything driven by it, such as
            // a Forms timer, can raise the expiry.
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(20);
        }
        Assert.True(expired);
        Assert.Equal(-1, context.UserID);
        Assert.NotNull(context.SettingsData.storage.getString("SELECT EndTime FROM Session ORDER BY Id DESC LIMIT 1;"));
    }
}
