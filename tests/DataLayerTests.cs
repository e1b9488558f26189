using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using FlashGrow20.AuditTrail;
using FlashGrow20.Data;
using FlashGrow20.LoginAndSessions;
using NewAppFG2.CustomControls.ModelViews;
using Xunit;

/// <summary>
/// The program's stores, opened once in a temporary data folder as the program opens them.
/// </summary>
public class DataFolder
{
    /// <summary>
    /// A new folder per run, shared by all tests of the run through these static fields.
    /// </summary>
    public static readonly string Path = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fg-" + Guid.NewGuid())).FullName;
    static readonly StoreFactorySQLite factory = new StoreFactorySQLite();
    public static readonly SettingsData Settings;
    public static readonly ViewsData Views;

    static DataFolder()
    {
        // The data folder is redirected before any store is created, so every store the factory
        // makes lands in the temporary folder.
        typeof(AppDataPathProvider).GetField("commonDataFolderPath", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(AppDataPathProvider.Instance, Path);
        Settings = factory.createSettingsData("Settings");
        Views = factory.createViewsData("Views");
        // The images store is created too, so saved images can be read back.
        factory.createImagesData("Images");
    }

    /// <summary>
    /// Opens the existing Settings file again through the same create-and-upgrade path.
    /// </summary>
    public static SettingsData Reopen() => factory.createSettingsData("Settings");
}

public class DataLayerTests
{
    static IStorage Settings => DataFolder.Settings.storage;

    [Fact]
    public void FirstUseCreatesSeedsAndUpgradesTheStoresAndASecondOpenKeepsThem()
    {
        Assert.True(File.Exists(Path.Combine(AppDataPathProvider.Instance.GetVersionDataFolderPath(), "Settings.sqlite")));
        // The newest row in Versions, by Id, holds the version: 28 for Settings and 3 for Views.
        Assert.Equal("28", Settings.getString("SELECT VersionNumber FROM Versions WHERE Type='BD' ORDER BY Id DESC;"));
        Assert.Equal("3", DataFolder.Views.storage.getString("SELECT VersionNumber FROM Versions WHERE Type='BD' ORDER BY Id DESC;"));
        // The four seeded users 0 to 3 hold roles 0 to 3 in that order.
        Assert.Equal("0,1,2,3", string.Join(",", Settings.getDataTable("SELECT Role FROM User WHERE PreviousVersion IS NULL AND Id < 4 ORDER BY Id").AsEnumerable().Select(r => r[0])));
        Assert.Equal(4, Settings.getDataTable("SELECT * FROM Role").Rows.Count);
        // Step 18 to 19 gives the lite roles the operator's rights of that time.
        Assert.Equal("1000,1001,1002", string.Join(",", Settings.getDataTable(
            "SELECT DISTINCT Role FROM AccessList WHERE Role >= 1000 ORDER BY Role").AsEnumerable().Select(r => r[0])));
        Assert.Equal("1", Settings.getString("SELECT count(*) FROM AccessList WHERE Resource='tabbar_colonyCountBar' AND Role=1000"));
        Assert.Equal("0", Settings.getString("SELECT count(*) FROM AccessList WHERE Resource='tabbar_resultsViewBar' AND Role=1000"));
        // A second open must add no Versions or AccessList rows, so no step is run twice.
        string before = Settings.getString("SELECT count(*) FROM Versions") + "/" + Settings.getString("SELECT count(*) FROM AccessList");
        IStorage again = DataFolder.Reopen().storage;
        Assert.Equal(before, again.getString("SELECT count(*) FROM Versions") + "/" + again.getString("SELECT count(*) FROM AccessList"));
    }

    [Fact]
    public void AuditTrailReportsCoverTheSeededData()
    {
        // A window from yesterday to tomorrow covers the rows seeded today.
        AuditTrail_ModelView audit = new AuditTrail_ModelView(Settings) { DtFrom = DateTime.Today.AddDays(-1), DtTo = DateTime.Today.AddDays(1) };
        DataTable users = audit.Report("users");
        Assert.True(users.Rows.Count >= 4);
        Assert.True(audit.Report("versions").Rows.Count >= 28);
        Assert.NotNull(audit.Report("methods"));
        Assert.NotNull(audit.Report("failedLogins"));
    }

    [Fact]
    public void PasswordStrengthAddsABonusPerRule()
    {
        Assert.Equal(0.0, PasswordsStrength.computeStrength(""), 3);
        // Each rule adds a fixed bonus: 5 characters give 0.2 and 7 give 0.5, then an upper-case
        // letter adds 0.1, a digit 0.2 and a symbol 0.2, so "abcdEf1!" gives 0.5 + 0.1 + 0.2 + 0.2
        // = 1.0.
        Assert.Equal(0.2, PasswordsStrength.computeStrength("abcde"), 3);
        Assert.Equal(0.5, PasswordsStrength.computeStrength("abcdefg"), 3);
        Assert.Equal(0.6, PasswordsStrength.computeStrength("abcdEfg"), 3);
        Assert.Equal(0.8, PasswordsStrength.computeStrength("abcdEf1"), 3);
        Assert.Equal(1.0, PasswordsStrength.computeStrength("abcdEf1!"), 3);
    }

    [Fact]
    public void ACustomViewIsReadBackWithItsColumns()
    {
        ViewsData views = DataFolder.Views;
        DataTable view0 = views.storage.getDataTable("SELECT * FROM Columns WHERE View=0 AND Id IN (2,5) ORDER BY Position");
        var list = view0.AsEnumerable().Select(r => new FlashAndGrowViewsConfigurator.Column {
            Id = Convert.ToInt32(r["Id"]), OriginalId = Convert.ToInt32(r["Id"]), HeaderText = r["HeaderText"].ToString(), FieldOnSource = r["FieldOnSource"].ToString(),
            Type = r["Type"].ToString(), Format = r["Format"].ToString(), Visible = true, Position = Convert.ToInt32(r["Position"]) }).ToList();
        // The custom view takes its data source from view 0, whose columns it copies.
        views.CreateCustomView(new CustomView("Mine", list, views.storage.getString("Select DataSource from Views Where Id = 0;")));
        CustomView mine = views.GetCustomViews().Single(v => v.ViewName == "Mine");
        Assert.Equal(new[] { "Plate id", "Counted colonies" }, mine.List.Where(c => c.Visible).OrderBy(c => c.Position).Select(c => c.HeaderText));
        Assert.Equal(new[] { "Name", "Count" }, mine.List.Where(c => c.Visible).OrderBy(c => c.Position).Select(c => c.FieldOnSource));
    }

    [Fact]
    public void AMethodWrittenBySettingsStorageReadsBackEqual()
    {
        var store = (SQLiteStorage_Settings)Settings;
        var filler = new MethodFiller_Storage(Settings, "Default");
        Method method = filler.fillMethod(Settings);
        method.colonyClassSettings = filler.fillColonies(method, Settings);
        // New ids come from getNextId, so the copy adds new rows and leaves those of Default
        // alone.
        method.Id = store.getNextId("CountSettings");
        method.name = "Copy";
        method.dilutionFactor = 10;
        method.colonyClassSettings.Colonies[0].id = store.getNextId("ColonyClassSettings");
        Assert.True(store.WriteMethod(method));
        var back = new MethodFiller_Storage(Settings, "Copy");
        Method read = back.fillMethod(Settings);
        read.colonyClassSettings = back.fillColonies(read, Settings);
        // CompareTo gives 0 when the method read back matches the one written.
        Assert.Equal(0, read.CompareTo(method));
        Assert.Equal(10.0, read.dilutionFactor);
    }
}
