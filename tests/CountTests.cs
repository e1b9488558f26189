/*
 * Counts a drawn plate of 30 disks loaded from a file. It checks the count, the saved rows, the
 * count per ml derived from it, saving under a comma decimal separator, hand edits of single
 * colonies and the input checks of the count screen. Counted reaches a counted state by running
 * the count operation directly, while other tests go through ctrlColonyCount_MV or a
 * ctrlColonyCount hosted in a form. Private handlers and fields are reached by reflection.
 * Descendants, which the other test classes also use, walks a control tree.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using FlashGrow20;
using NewAppFG2;
using NewAppFG2.CustomControls.ModelViews;
using Xunit;

public class CountTests
{
    /// <summary>
    /// Yields depth first in pre-order: each child, then all of that child's descendants, before
    /// the next sibling.
    /// </summary>
    internal static IEnumerable<Control> Descendants(Control control)
    {
        foreach (Control child in control.Controls)
        {
            yield return child;
            foreach (Control grandChild in Descendants(child))
                yield return grandChild;
        }
    }

    [Fact]
    public void APlateFromAFileIsCountedCorrectedAndSaved()
    {
        ProcessContext context = StartTests.LoggedIn();
        string path = Path.Combine(DataFolder.Path, "plate.png");
        ColonyCountTests.Plate(960, 30, 28).Save(path);
        context.State = ProcessContext.ProcessState.CountRun;
        var screen = new ctrlColonyCount_MV(context);
        // Without a plate identifier, playing is refused with an ApplicationException and no
        // result is produced.
        var refused = Assert.Throws<System.ApplicationException>(() => screen.ButtonPlay());
        Assert.Equal(NewAppFG2.Properties.Resources.PlateIdentifierRequiered, refused.Message);
        Assert.False(context.PlateOperation.ResultValid);
        screen.PlateId = "P1";
        // A null file pick plays without an exception but leaves no valid result.
        Ui.PickFile(null);
        screen.ButtonPlay();
        Assert.False(context.PlateOperation.ResultValid);
        Ui.PickFile(path);
        screen.ButtonPlay();
        // All 30 disks are counted, and the identifier P1 is replaced by the file name without its
        // extension.
        Assert.Equal(30, context.CountResults[0].Count);
        Assert.Equal("plate", screen.PlateId);
        // Saving writes the run with its name and image plus a class row holding the count, after
        // which the result is no longer valid.
        int id = screen.ButtonSaveCount();
        DataTable run = context.SettingsData.storage.getDataTable("SELECT Name, CapturedImage FROM ColonyCountRun WHERE Id=" + id);
        Assert.Equal("plate", run.Rows[0]["Name"]);
        Assert.Equal("30", context.SettingsData.storage.getString("SELECT Count FROM ColonyClassRun WHERE ColonyCountRun=" + id));
        Assert.NotNull(context.ImageHandler.ReadImage(run.Rows[0]["CapturedImage"].ToString()));
        Assert.False(context.PlateOperation.ResultValid);
    }

    /// <summary>
    /// A logged-in context with a plate of 30 disks counted from a file.
    /// </summary>
    static ProcessContext Counted()
    {
        ProcessContext context = StartTests.LoggedIn();
        string path = Path.Combine(DataFolder.Path, "plate.png");
        ColonyCountTests.Plate(960, 30, 28).Save(path);
        context.State = ProcessContext.ProcessState.CountRun;
        Ui.PickFile(path);
        // No plate identifier is set before this call; the count runs without the screen.
        context.RunCountOperation();
        return context;
    }

    [Fact]
    public void TheConcentrationIsTheCountOverTheCountedVolumeTimesTheDilution()
    {
        ProcessContext context = Counted();
        var result = context.CountResults[0];
        // The counted volume is the inoculated volume less the excluded percentage. For example,
        // 0.1 ml with ExcludedFraction 20 gives 0.08 ml, and 30 colonies at dilution 100 then give
        // 100 × 30 / 0.08 = 37500 per ml.
        double volume = context.MethodContext.CurrentMethod.inoculatedVolume.Value * (1 - context.ExcludedFraction / 100);
        Assert.Equal(volume, result.CountVol.Value, 4);
        Assert.Equal(context.MethodContext.CurrentMethod.dilutionFactor.Value * result.Count / volume, result.CFUml.Value, 2);
        // The new dilution is applied by refreshing from the CountResults step.
        context.MethodContext.CurrentDilutionFactor = 100;
        context.RefreshOperation(PlateOperation.PrcStep.CountResults);
        Assert.Equal(100 * result.Count / volume, context.CountResults[0].CFUml.Value, 2);
        // With another inoculation mode, a volume of 1 and no dilution, refreshing still keeps the
        // colony count.
        context.MethodContext.CurrentInoculationMode = 22;
        context.MethodContext.CurrentInoculatedVolume = 1;
        context.MethodContext.CurrentDilutionFactor = null;
        context.RefreshOperation(PlateOperation.PrcStep.CountResults);
        Assert.Equal(result.Count, context.CountResults[0].Count);
    }

    [Fact]
    public void ACountIsSavedAlsoWithACommaAsDecimalSeparator()
    {
        ProcessContext context = Counted();
        SystemContext system = context.ImageCaptureContext.SystemContext;
        // Switches to a comma decimal separator; the saved counted volume must still read back
        // equal to four decimals.
        system.UseSystemDecimalSeparator = false;
        system.DecimalSeparator = ",";
        context.setLanguage();
        try
        {
            double volume = context.CountResults[0].CountVol.Value;
            int id = new ctrlColonyCount_MV(context) { PlateId = "comma" }.ButtonSaveCount();
            DataTable run = context.SettingsData.storage.getDataTable("SELECT CountedVolume FROM ColonyClassRun WHERE ColonyCountRun=" + id);
            Assert.Equal(volume, System.Convert.ToDouble(run.Rows[0][0]), 4);
        }
        finally
        {
            // Restored in finally, so a failed assertion does not leave the comma separator in
            // place for later tests.
            system.UseSystemDecimalSeparator = true;
            context.setLanguage();
        }
    }

    [Fact]
    public void AColonyRemovedOrAddedByHandChangesTheCountByOne()
    {
        ProcessContext context = Counted();
        PlateOperation plate = context.PlateOperation;
        Assert.True(plate.EnableInteraction(PlateOperation.ImageInteraction.ColonyCount, 0));
        var layer = ProcessTools.ImageProcess.ip.colorFilterList[0];
        // The centre of the first counted item in the first colour filter is a point known to lie
        // on a colony.
        System.Drawing.PointF colony = layer.shapeFilter.itemList.First(i => i.counted).mergeCenter;
        Invoke(plate, "removePointTool_Event", colony);
        // A hand removal lowers Count to 29 while CountFromAutomaticProcess keeps 30. Adding a
        // point 40 px to the right brings Count back to 30.
        Assert.Equal(29, context.CountResults[0].Count);
        Assert.Equal(30, context.CountResults[0].CountFromAutomaticProcess);
        Invoke(plate, "addPointTool_Event", new System.Drawing.PointF(colony.X + 40, colony.Y));
        Assert.Equal(30, context.CountResults[0].Count);
    }

    static void Invoke(PlateOperation plate, string handler, System.Drawing.PointF point)
    {
        // Finds the non-public instance handler by name and calls it with two null arguments and
        // the point. A wrong name makes GetMethod return null, and the call then throws
        // NullReferenceException.
        typeof(PlateOperation).GetMethod(handler, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(plate, new object[] { null, null, point });
    }

    /// <summary>
    /// Presses OK on the next message box.
    /// </summary>
    static void ClickOkSoon()
    {
        // A Windows Forms timer ticks on the UI thread, and a modal dialog's own message loop
        // keeps it ticking while ShowDialog blocks.
        Timer timer = new Timer { Interval = 200 };
        timer.Tick += (s, e) =>
        {
            foreach (Form form in Application.OpenForms)
            {
                // Only a modal form with a button labelled OK is answered. The timer stops before
                // the click, so one call presses a single box, and returning right after the click
                // leaves the OpenForms loop that the closing dialog changes.
                Button ok = Descendants(form).OfType<Button>().FirstOrDefault(b => b.Text == "OK");
                if (ok != null && form.Modal)
                {
                    timer.Stop();
                    ok.PerformClick();
                    return;
                }
            }
        };
        timer.Start();
    }

    static bool Refused(NewAppFG2.CustomControls.ctrlColonyCount screen, string box, string text, bool messageExpected)
    {
        // Reads the private text box field with that name, sets its text and calls the matching
        // _Validating handler. Cancel set to true means the value was refused.
        var textBox = (TextBox)screen.GetType().GetField(box, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(screen);
        textBox.Text = text;
        // The OK presser is started only when a message box should appear, so an accepted value
        // does not leave it running for a later dialog.
        if (messageExpected)
            ClickOkSoon();
        var e = new System.ComponentModel.CancelEventArgs();
        Ui.Call(screen, box + "_Validating", textBox, e);
        return e.Cancel;
    }

    [Fact]
    public void TheCountScreenRefusesInputValuesOutsideTheLimitsAndFormatsTheExcludedFraction()
    {
        ProcessContext context = StartTests.LoggedIn();
        var screen = new NewAppFG2.CustomControls.ctrlColonyCount { Context = context };
        using (Form form = new Form())
        {
            form.Controls.Add(screen);
            form.Show();
            screen.SetBindings();
            Assert.False(Refused(screen, "txtDilutionFactor", "100", false));
            Assert.True(Refused(screen, "txtDilutionFactor", "1e12", true));
            Assert.True(Refused(screen, "txtDilutionFactor", "0.5", true));
            Assert.True(Refused(screen, "txtDilutionFactor", "ten", true));
            Assert.False(Refused(screen, "txtInoculatedVolume", "0.1", false));
            Assert.True(Refused(screen, "txtInoculatedVolume", "0.00001", true));
            Assert.True(Refused(screen, "txtInoculatedVolume", "6", true));

            // FloatTo2Dec turns 12.3456 into 12.35 followed by a percent sign, using the current
            // decimal separator, and _2DecToFloat reads that text back to 12.35.
            var shown = new ConvertEventArgs(12.3456f, typeof(string));
            Ui.Call(screen, "FloatTo2Dec", null, shown);
            Assert.Equal(12.35.ToString("0.00") + " %", shown.Value);
            var read = new ConvertEventArgs(shown.Value, typeof(float));
            Ui.Call(screen, "_2DecToFloat", null, read);
            Assert.Equal(12.35f, (float)read.Value, 3);
            screen.ClearBindings();
        }
    }
}
