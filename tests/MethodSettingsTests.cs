using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FlashGrow20.Data;
using NewAppFG2;
using NewAppFG2.CustomControls;
using NewAppFG2.CustomControls.ModelViews;
using Xunit;

public class MethodSettingsTests
{
    /// <summary>
    /// A light plate with a row of large and a row of small dark disks.
    /// </summary>
    static Bitmap Plate(int large, int small)
    {
        Bitmap bmp = new Bitmap(960, 960);
        using (Graphics g = Graphics.FromImage(bmp))
        {
            g.Clear(Color.FromArgb(40, 40, 40));
            g.FillEllipse(new SolidBrush(Color.FromArgb(225, 215, 190)), 4, 4, 952, 952);
            Brush dark = new SolidBrush(Color.FromArgb(120, 60, 40));
            for (int i = 0; i < large; i++)
                g.FillEllipse(dark, 240 + (i % 6) * 80, 260 + (i / 6) * 80, 30, 30);
            for (int i = 0; i < small; i++)
                g.FillEllipse(dark, 240 + (i % 6) * 80, 560 + (i / 6) * 80, 10, 10);
        }
        return bmp;
    }

    static int Count(ProcessContext context)
    {
        string path = Path.Combine(DataFolder.Path, "sizes.png");
        Plate(12, 12).Save(path);
        context.State = ProcessContext.ProcessState.CountRun;
        // The saved image is the file chosen for the count.
        Ui.PickFile(path);
        context.RunCountOperation();
        // The count is summed over all colony classes.
        return context.CountResults.Sum(r => r.Count);
    }

    [Fact]
    public void AMethodChangedAndSavedWithAReasonIsReadBackAndUsedByTheNextCount()
    {
        ProcessContext context = StartTests.LoggedIn("programmer");
        string name = context.MethodContext.CurrentMethod.name;
        // With the seeded settings every disk counts: 12 + 12 = 24.
        Assert.Equal(24, Count(context));
        context.State = ProcessContext.ProcessState.CountSettings;
        var screen = new ctrlColonyCountSettings_MV(context);
        var options = new ctrlOptionsSettings_MV(context);
        screen.MinDiameter = 2;
        options.CurrentDilutionFactor = 10;
        screen.ButtonAddColonyClass();
        Ui.Type("smaller colonies are dust");
        Assert.True(screen.ButtonSave());

        Method saved = context.MethodContext.CurrentMethod;
        var filler = new MethodFiller_Storage(saved.Id);
        Method read = filler.fillMethod(context.MethodContext.Storage);
        var colonies = filler.fillColonies(read, context.MethodContext.Storage).Colonies;
        Assert.Equal(name, read.name);
        Assert.Equal(10, read.dilutionFactor);
        Assert.Equal(2, colonies[0].minDiameter);
        Assert.Equal(new[] { "Colony", "Class 1" }, colonies.Select(c => c.name));
        Assert.Equal("smaller colonies are dust", context.SettingsData.storage.getString("SELECT ReasonForChange FROM CountSettings WHERE Id=" + saved.Id));
        // With a minimum diameter of 2, only 12 of the 24 disks count.
        Assert.Equal(12, Count(context));

        // back to the seeded values, for the other tests' counts
        context.State = ProcessContext.ProcessState.CountSettings;
        // The added class must be selected before it can be deleted.
        context.MethodContext.ColonyClassId = context.MethodContext.CurrentMethodColonies.Single(c => c.name == "Class 1").id;
        screen.ButtonDeleteColonyClass();
        screen.MinDiameter = 0.5;
        Ui.Type("back");
        Assert.True(screen.ButtonSave());
        Assert.Equal(24, Count(context));
    }

    /// <summary>
    /// A protected method (the template) written next to the current one.
    /// </summary>
    static void WriteTemplate(ProcessContext context, string name)
    {
        var store = (SQLiteStorage_Settings)context.MethodContext.Storage;
        var filler = new MethodFiller_Storage(context.MethodContext.CurrentMethod.Id);
        Method template = filler.fillMethod(store);
        template.colonyClassSettings = filler.fillColonies(template, store);
        template.name = name;
        // New ids for the method and for each class, so the copy does not overwrite the current
        // rows.
        template.Id = store.getNextId("CountSettings");
        int colonyId = store.getNextId("ColonyClassSettings");
        foreach (Colony colony in template.colonyClassSettings.Colonies)
            colony.id = colonyId++;
        store.WriteMethod(template);
    }

    [Fact]
    public void ATemplateIsCopiedUnderANewNameRenamedAndCanNotBeDeleted()
    {
        ProcessContext context = StartTests.LoggedIn("programmer");
        MethodContext methods = context.MethodContext;
        // Names starting with TEMPLATE_ are protected, so saving a change makes a copy under a
        // free name.
        WriteTemplate(context, "TEMPLATE_Sharp");
        methods.SetCurrentMethodByName("TEMPLATE_Sharp");
        context.State = ProcessContext.ProcessState.CountSettings;
        var screen = new ctrlColonyCountSettings_MV(context);
        screen.MaxDiameter = 12;
        Ui.Type("a copy");
        Assert.True(screen.ButtonSave());
        // The free name appends 1 to the protected one.
        Assert.Equal("TEMPLATE_Sharp1", methods.CurrentMethod.name);
        Assert.Equal(12, methods.CurrentColony.maxDiameter);
        screen.MethodName = "Sharp";
        Ui.Type("renamed");
        Assert.True(screen.ButtonSave());
        // The copy is renamed, not copied again: only these two names contain "Sharp".
        Assert.Equal(new[] { "Sharp", "TEMPLATE_Sharp" }, methods.ExistingCountSettings.Select(m => m.name).Where(n => n.Contains("Sharp")));

        methods.SetCurrentMethodByName("TEMPLATE_Sharp");
        // Answers the refusal message, and the template stays.
        Ui.Press("OK");
        screen.ButtonDeleteMethod();
        Assert.Contains("TEMPLATE_Sharp", methods.ExistingCountSettings.Select(m => m.name));
        methods.SetCurrentMethodByName("Sharp");
        screen.ButtonDeleteMethod();
        // Deleting the current method moves the screen to the default method.
        Assert.Equal(methods.DefaultMethodName, methods.CurrentMethod.name);
        Assert.DoesNotContain("Sharp", methods.ExistingCountSettings.Select(m => m.name));
    }

    [Fact]
    public void AMethodNameMustBeGivenFreeAndNotProtectedAndAMethodKeepsOneColonyClass()
    {
        ProcessContext context = StartTests.LoggedIn("programmer");
        MethodContext methods = context.MethodContext;
        int id = methods.CurrentMethod.Id;
        // A method's own name under its own id is accepted.
        Assert.Null(methods.MethodNameRefusal(methods.CurrentMethod.name, id));
        Assert.Null(methods.MethodNameRefusal("Another", id));
        Assert.NotNull(methods.MethodNameRefusal(" ", id));
        Assert.NotNull(methods.MethodNameRefusal("Default", -1));
        // A protected name is refused even though it is free.
        Assert.NotNull(methods.MethodNameRefusal("VERIFICATION_BlackOnWhite", id));
        // "Default" is taken, so the first free name is "Default1".
        Assert.Equal("Default1", methods.FreeMethodName("Default"));

        context.State = ProcessContext.ProcessState.CountSettings;
        var screen = new ctrlColonyCountSettings_MV(context);
        screen.ButtonAddColonyClass();
        screen.ButtonAddColonyClass();
        Assert.Equal(new[] { "Colony", "Class 1", "Class 2" }, methods.CurrentMethodColonies.Select(c => c.name));
        // Each class's result index follows its position.
        Assert.Equal(new[] { 0, 1, 2 }, methods.CurrentMethodColonies.Select(c => c.IdxCountResult));
        methods.ColonyClassId = methods.CurrentMethodColonies[1].id;
        screen.ButtonDeleteColonyClass();
        // The second delete removes whichever class is selected by then; only "Class 2" remains.
        screen.ButtonDeleteColonyClass();
        Assert.Equal(new[] { "Class 2" }, methods.CurrentMethodColonies.Select(c => c.name));
        // The last class can't be deleted, and the message is answered with OK.
        Ui.Press("OK");
        screen.ButtonDeleteColonyClass();
        Assert.Single(methods.CurrentMethodColonies);
        // Restores the method the other tests expect.
        methods.SetCurrentMethodById(id);
    }

    [Fact]
    public void TheClassBoxesFollowTheSelectedClassAlsoAfterASaveAndADeletedMethodLeavesTheScreen()
    {
        ProcessContext context = StartTests.LoggedIn("programmer");
        WriteTemplate(context, "Classes");
        context.MethodContext.SetCurrentMethodByName("Classes");
        using (Form form = new Form())
        {
            var screen = new ctrlColonyCountSettings { Context = context };
            form.Controls.Add(screen);
            form.Show();
            screen.SetBindings();
            Control Box(string name) => CountTests.Descendants(screen).Single(c => c.Name == name);
            // The model view is read from the screen itself, so changes go through the same object
            // the controls are bound to.
            var settings = (ctrlColonyCountSettings_MV)typeof(ctrlColonyCountSettings).GetField("_modelView", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(screen);
            settings.ButtonAddColonyClass();
            settings.MaxDiameter = 7;
            settings.ColonyClassLowerLimit = 5;
            settings.ButtonAddColonyClass();
            var tabs = (TabControl)Box("tabColonyClasses");
            tabs.SelectedIndex = 1;
            // The values set while Class 1 was selected stay on Class 1, and the first class's
            // lower limit box stays empty.
            Assert.Equal(("Class 1", 7m, "5"), (Box("txtColonyClassId").Text, ((NumericUpDown)Box("maxDiamUpDown")).Value, Box("lowerLimitBox").Text));
            tabs.SelectedIndex = 0;
            Assert.Equal(("Colony", (decimal)context.MethodContext.CurrentColony.maxDiameter, ""), (Box("txtColonyClassId").Text, ((NumericUpDown)Box("maxDiamUpDown")).Value, Box("lowerLimitBox").Text));
            tabs.SelectedIndex = 2;
            Ui.Type("three classes");
            Assert.True(settings.ButtonSave());
            Assert.Equal(context.MethodContext.ColonyClassName, tabs.SelectedTab.Text);
            // After the save the tabs are rebuilt, and the selected one holds a single control.
            Assert.Single(tabs.SelectedTab.Controls);

            // Confirms the deletion prompt.
            Ui.Press("Yes");
            Ui.Call(screen, "btnDelete_Click", null, EventArgs.Empty);
            Assert.Equal(context.MethodContext.DefaultMethodName, Box("txtMethodName").Text);
            // The tabs now show the default method's classes.
            Assert.Equal(context.MethodContext.CurrentMethodColonies.Select(c => c.name), tabs.TabPages.Cast<TabPage>().Select(t => t.Text));
            screen.ClearBindings();
        }
    }

    [Fact]
    public void DeletingTheLastMethodNotProtectedLeavesAProtectedOneForTheScreenAndTheNextStart()
    {
        ProcessContext context = StartTests.LoggedIn("programmer");
        MethodContext methods = context.MethodContext;
        string first = methods.DefaultMethodName;
        context.State = ProcessContext.ProcessState.CountSettings;
        var screen = new ctrlColonyCountSettings_MV(context);
        var deleted = new List<int>();
        // Each delete moves the current method on, so the loop ends on the first protected method.
        while (!methods.checkIfProtectedMethod(methods.CurrentMethod.name))
        {
            deleted.Add(methods.CurrentMethod.Id);
            screen.ButtonDeleteMethod();
        }
        // A fresh start opens on the same protected method.
        Assert.Equal(methods.CurrentMethod.name, StartTests.LoggedIn().MethodContext.CurrentMethod.name);

        // the deleted methods back, for the other tests
        var store = (SQLiteStorage_Settings)methods.Storage;
        // Clearing the discard fields restores each method and its classes.
        foreach (int id in deleted)
            store.ExecuteNonQuery("UPDATE CountSettings SET DiscardedBy=NULL, DiscardedTime=NULL, UTCDiscardedTime=NULL WHERE Id=@Id;" +
                "UPDATE ColonyClassSettings SET DiscardedBy=NULL, DiscardedTime=NULL, UTCDiscardedTime=NULL WHERE CountSettings=@Id;",
                new Dictionary<string, string> { { "@Id", id.ToString() } }, true);
        Assert.Equal(first, methods.DefaultMethodName);
    }
}
