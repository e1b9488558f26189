/*
 * Saves counted plates through the count screen model view and checks how the results part of the
 * program lists, filters, formats, exports, reprocesses and archives them. SavedRun is the shared
 * setup. ctrlViewResults_MV is driven directly, while the row menu test hosts the real screen in a
 * form. Other tests cover results groups, the audit trail form, custom view column formats and the
 * filter texts that StringColumnFilterDialog returns.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FlashAndGrowViewsConfigurator;
using NewAppFG2;
using NewAppFG2.CustomControls.AuxiliaryForms;
using NewAppFG2.CustomControls.ModelViews;
using Xunit;

public class ResultsTests
{
    /// <summary>
    /// Counts a drawn plate picked from a file named after the plate and saves it as the count
    /// screen does; returns the run's Id.
    /// </summary>
    internal static long SavedRun(ProcessContext context, string plate, int disks)
    {
        // The PNG is named after the plate because the count screen takes the plate identifier
        // from the picked file's name.
        string path = Path.Combine(DataFolder.Path, plate + ".png");
        ColonyCountTests.Plate(960, disks, 28).Save(path);
        context.State = ProcessContext.ProcessState.CountRun;
        var screen = new ctrlColonyCount_MV(context) { PlateId = plate };
        Ui.PickFile(path);
        screen.ButtonPlay();
        return screen.ButtonSaveCount();
    }

    static DataRow[] Rows(ctrlViewResults_MV results, string plate)
    {
        return results.Results.ToTable().Select("Name = '" + plate + "'");
    }

    [Fact]
    public void StoredRunsAreListedFilteredShownInACustomViewExportedAndCountedAgain()
    {
        ProcessContext context = StartTests.LoggedIn("administrator");
        long first = SavedRun(context, "run-a", 12), second = SavedRun(context, "run-b", 20);
        var results = new ctrlViewResults_MV(context);
        results.RefreshViewResults();
        // Counts come back as Int64, so the expected values are written as long.
        Assert.Equal(12L, Rows(results, "run-a").Single()["Count"]);
        Assert.Equal(20L, Rows(results, "run-b").Single()["Count"]);
        Assert.Equal("F3", results.ColumnFormats["CountedVolume"]);
        Assert.Contains("Id", results.HiddenColumns);

        // The dialog lambda enters a LIKE filter on Name and answers OK. FilterColumn then returns
        // true, and only the run-a row is left.
        Ui.Soon<StringColumnFilterDialog>(d => { d.ColumnFilter = "[Name] LIKE 'run-a*'"; d.DialogResult = DialogResult.OK; });
        Assert.True(results.FilterColumn("Name", null));
        Assert.Equal(new object[] { "run-a" }, results.Results.Cast<DataRowView>().Select(r => r["Name"]).ToArray());

        var views = new frmCustomViews_MV(context);
        foreach (string field in new[] { "Name", "Count" })
            views.AddItem(views.List1.First(c => c.FieldOnSource == field));
        views.ViewName = "Short";
        // btnCreateView returns 0 when the view with the Name and Count fields is created.
        Assert.Equal(0, views.btnCreateView());
        results.RefreshExistingViews();
        results.SelectedView = Convert.ToInt64(results.ExistingViews.Select("Name = 'Short'").Single()["Id"]);
        // With the view selected, the visible columns are exactly Name and Count in that order,
        // and the earlier Name filter still leaves one row.
        Assert.Equal(new[] { "Name", "Count" }, results.Results.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).Where(c => !results.HiddenColumns.Contains(c)));
        Assert.Single(results.Results);

        string folder = Directory.CreateDirectory(Path.Combine(DataFolder.Path, "export")).FullName;
        context.ImageCaptureContext.SystemContext.ExportResultsFolder = folder;
        // The second Id is passed twice but exported once: two runs, two XML files and two rows
        // marked Exported.
        Assert.Equal(2, results.ExportRuns(new[] { first, second, second }));
        Assert.Equal(2, Directory.GetFiles(folder, "*.xml").Length);
        Assert.Equal("2", context.SettingsData.storage.getString("SELECT count(*) FROM ExportedCountRun WHERE Exported=1 AND CountRunId IN (" + first + "," + second + ")"));

        // Reprocessing reloads run-b with its plate name and counts its 20 disks again. The
        // operation and the flag are cleared afterwards.
        context.ReprocessImage(second);
        Assert.True(context.MethodContext.IsReprocessed);
        Assert.Equal("run-b", context.MethodContext.PlateId);
        Assert.Equal(20, context.CountResults[0].Count);
        context.ClearOperation();
        context.MethodContext.IsReprocessed = false;
    }

    [Fact]
    public void AnEqualFilterOnANumberColumnKeepsTheRowsOfThatNumberAndAFilterTheTableRefusesKeepsThemToo()
    {
        ProcessContext context = StartTests.LoggedIn("administrator");
        SavedRun(context, "equal-12", 12);
        SavedRun(context, "equal-20", 20);
        var results = new ctrlViewResults_MV(context);
        results.RefreshViewResults();
        Ui.Soon<StringColumnFilterDialog>(d =>
        {
            var boxes = CountTests.Descendants(d).OfType<ComboBox>().ToList();
            // Setting the operator and value combo boxes by name gives an equal filter on the
            // numeric Count column, and every row kept must have a count of 20.
            boxes.Single(b => b.Name == "comboBoxOperator1").SelectedItem = NewAppFG2.Properties.Resources.IsEquals;
            boxes.Single(b => b.Name == "comboBoxValue1").Text = "20";
            d.DialogResult = DialogResult.OK;
        });
        Assert.True(results.FilterColumn("Count", null));
        Assert.Contains("equal-20", results.Results.Cast<DataRowView>().Select(r => r["Name"]));
        Assert.All(results.Results.Cast<DataRowView>(), r => Assert.Equal(20L, r["Count"]));

        var kept = results.Results.Cast<DataRowView>().Select(r => r["Name"]).ToList();
        // A LIKE on the Int64 Count column is an expression DataView refuses. FilterColumn
        // therefore returns false, the message mentions Like, and the rows shown stay those of the
        // equal filter.
        Ui.Soon<StringColumnFilterDialog>(d => { d.ColumnFilter = "[Count] LIKE '2*'"; d.DialogResult = DialogResult.OK; });
        string said = null;
        Ui.Press("OK", m => said = m);
        Assert.False(results.FilterColumn("Count", null));
        Assert.Contains("Like", said);
        Assert.Equal(kept, results.Results.Cast<DataRowView>().Select(r => r["Name"]));
    }

    [Fact]
    public void TheRowMenuIsRefusedOnlyWhenTheRightClickThatOpensItWasOnAColumnHeader()
    {
        ProcessContext context = StartTests.LoggedIn("administrator");
        context.ValidKey = true;
        SavedRun(context, "menu", 12);
        using (Form form = new Form())
        {
            var screen = new NewAppFG2.CustomControls.ctrlViewResults { Context = context };
            form.Controls.Add(screen);
            form.Controls.Add(context.ImageManager.Panel);
            form.Show();
            screen.SetBindings();
            var grid = CountTests.Descendants(form).OfType<DataGridView>().Single(g => g.Name == "resultsGrid");
            // Optionally sends a right mouse-down to the grid at x 5 and the given y, then raises
            // the menu's Opening event and reports whether it was cancelled.
            bool Refused(int? rightClickAt)
            {
                if (rightClickAt != null)
                    Ui.Call(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 5, rightClickAt.Value, 0));
                var opening = new System.ComponentModel.CancelEventArgs();
                Ui.Call(grid.ContextMenuStrip, "OnOpening", opening);
                return opening.Cancel;
            }
            // The header point is halfway down the column headers, and the row point is 2 px
            // inside the first row's display rectangle.
            int header = grid.ColumnHeadersHeight / 2, row = grid.GetRowDisplayRectangle(0, false).Y + 2;
            // The tuple is evaluated left to right, so the call with no click comes right after
            // the header click; its result shows that a refusal does not outlast the click that
            // caused it.
            Assert.Equal((true, false, false), (Refused(header), Refused(null), Refused(row)));
            screen.ClearBindings();
        }
    }

    [Fact]
    public void AResultsGroupIsCreatedAProtectedOneIsNotDeletedAndTheAuditTrailListsLogInsAndMethods()
    {
        ProcessContext context = StartTests.LoggedIn("administrator");
        var groups = new ManageResultsGroups(context.SettingsData.storage, context.UserID, true);
        ManageResultsGroups.CreateGroup(context.SettingsData.storage, "Water", context.UserID);
        context.MethodContext.UpdateResultsGroup();
        Assert.Contains("Water", context.MethodContext.ExistingResultGroups.Select(g => g.name));
        // DeleteGroup returns a non-null value when it refuses, as for the protected Count Results
        // group, and null when it deletes, as for Water.
        Assert.NotNull(groups.DeleteGroup("Count Results"));
        Assert.Null(groups.DeleteGroup("Water"));
        context.MethodContext.UpdateResultsGroup();
        Assert.DoesNotContain("Water", context.MethodContext.ExistingResultGroups.Select(g => g.name));
        Assert.Contains("Count Results", context.MethodContext.ExistingResultGroups.Select(g => g.name));

        using (var audit = new FlashGrow20.AuditTrail.frmAuditTrail(context.SettingsData.storage, null))
        {
            // Each report is the DataTable bound to the first control of the named tab page.
            DataTable Report(string name) => (DataTable)((DataGridView)audit.Controls.OfType<TabControl>().Single().TabPages[name].Controls[0]).DataSource;
            Assert.NotEmpty(Report("sesions").Rows);
            Assert.NotEmpty(Report("methods").Rows);
            Assert.NotEmpty(Report("resultsGroup").Rows);
            Assert.Equal(8, audit.Controls.OfType<TabControl>().Single().TabPages.Count);
        }
    }

    [Fact]
    public void ArchivingMovesOutTheRunsUpToTheDateAndKeepsTheLaterOnes()
    {
        ProcessContext context = StartTests.LoggedIn("administrator");
        long old = SavedRun(context, "old", 12), day = SavedRun(context, "day", 12), recent = SavedRun(context, "recent", 12);
        var storage = context.SettingsData.storage;
        // Run old is set to a morning the day before the archive date, and run day to exactly
        // midnight at the start of that date. Archiving removes both, so a run at that midnight
        // falls inside the range, while recent keeps its current time and stays.
        storage.ExecuteNonQuery("UPDATE ColonyCountRun SET CreatedTime='2020-01-01 10:00:00.000' WHERE Id=" + old);
        storage.ExecuteNonQuery("UPDATE ColonyCountRun SET CreatedTime='2020-01-02 00:00:00.000' WHERE Id=" + day);
        int purges = int.Parse(storage.getString("SELECT count(*) FROM Purges"));
        Assert.True(context.Archive(new DateTime(2020, 1, 2), false));
        Assert.Equal("0", storage.getString("SELECT count(*) FROM ColonyCountRun WHERE Id=" + old));
        Assert.Equal("0", storage.getString("SELECT count(*) FROM ColonyCountRun WHERE Id=" + day));
        Assert.Equal("1", storage.getString("SELECT count(*) FROM ColonyCountRun WHERE Id=" + recent));
        // One archive adds exactly one row to Purges.
        Assert.Equal((purges + 1).ToString(), storage.getString("SELECT count(*) FROM Purges"));
        // The connection that attached the images store is closed, so a next archive can attach it again.
        Assert.Equal("0", storage.getString("SELECT count(*) FROM pragma_database_list WHERE name='IMAGES_DB'"));
    }

    [Fact]
    public void AColumnFormatGivesItsLetterAndPrecisionAndAFilterJoinsTwoConditions()
    {
        ProcessContext context = StartTests.LoggedIn("administrator");
        var views = new frmCustomViews_MV(context);
        views.SelectedItem = views.List1.First(c => c.FieldOnSource == "CountedVolume");
        // CountedVolume uses fixed-point format F with 3 decimals and shows its format controls.
        // Name uses the general format G with precision 0 and hides them.
        Assert.Equal(("F", 3, true), (views.SelectedItemFormat, views.SelectedItemPrecision, views.FormatVisible));
        views.SelectedItem = views.List1.First(c => c.FieldOnSource == "Name");
        Assert.Equal(("G", 0, false), (views.SelectedItemFormat, views.SelectedItemPrecision, views.FormatVisible));

        DataTable table = new DataTable();
        table.Columns.Add("Name");
        foreach (string name in new[] { "a1", "a2", "b1", "[x]*" })
            table.Rows.Add(name);
        string Filter(string filter)
        {
            // Filter sets ColumnFilter on a dialog for the Name column and returns what it reads
            // back. Kept applies that text as a DataView RowFilter and lists the names in table
            // order.
            using (var dialog = new StringColumnFilterDialog(table, "Name", typeof(string), "", "G", null))
            {
                dialog.ColumnFilter = filter;
                return dialog.ColumnFilter;
            }
        }
        string[] Kept(string filter) => new DataView(table) { RowFilter = Filter(filter) }.Cast<DataRowView>().Select(r => (string)r["Name"]).ToArray();
        Assert.Equal(new[] { "a1", "a2" }, Kept("[Name] LIKE 'a*'"));
        Assert.Equal(new[] { "a1", "b1" }, Kept("[Name] LIKE '*1'"));
        Assert.Equal(new[] { "a2" }, Kept("[Name] LIKE 'a*' AND [Name] <> 'a1'"));
        Assert.Equal(new[] { "a1", "a2", "b1" }, Kept("[Name] LIKE 'a*' OR [Name] LIKE 'b1'"));
        // In DataView filter expressions a character in square brackets is literal, with [[] and
        // []] for the brackets and [*] for the star, so this pattern matches only the name [x]*.
        Assert.Equal(new[] { "[x]*" }, Kept("[Name] LIKE '[[]x[]][*]'"));
    }
}
