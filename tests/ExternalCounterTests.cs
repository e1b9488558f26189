/*
 * Tests the external colony counter link end to end. A serial cable pair from EnvironmentTests
 * gives its program end to DotComm and its device end to a Python counter stub or a raw
 * SerialPort. Counts arrive through the ReadyToRead, ReceivedNow and ReceivedCount events and pass
 * to the counter model view or screen, the save dialog and the stored run. The tests that open the
 * cable dispose the counter and unplug the cable in finally, so the ports are freed. The last test
 * checks the count-per-ml formula on its own.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using NewAppFG2;
using NewAppFG2.CommonTools.ModalDialogs;
using NewAppFG2.CustomControls;
using NewAppFG2.CustomControls.ModelViews;
using Xunit;

public class ExternalCounterTests
{
    [Fact]
    public void CountsSentByTheCounterAreShownAndStoredAsARunWithTheCountPerMl()
    {
        Process cable = EnvironmentTests.SerialCable(out string program, out string device);
        // The stub script lies four folders above the test binaries, and its path is quoted in
        // case it contains spaces. The test waits for the stub's listening line, so the port is
        // open before the application connects.
        string script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/colony_counter.py"));
        Process counter = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" " + device + " --taps 7 --delay 1") { UseShellExecute = false, RedirectStandardOutput = true });
        Assert.Equal("listening", counter.StandardOutput.ReadLine());
        ProcessContext context = StartTests.LoggedIn("operator");
        var screen = new ctrlColonyCountExternalCounter_MV(context) { PlateId = "manual-1" };
        context.MethodContext.CurrentDilutionFactor = 100;
        screen.CurrentInoculatedVolume = 0.1;
        try
        {
            var counts = new BlockingCollection<Tuple<int, string>>();
            context.ExternalCounter = new DotComm();
            Assert.True(context.ExternalCounter.TestPort(program));
            context.ExternalCounter.SetPort(program);
            // A READY from the counter triggers a count request. Running counts update the
            // screen's temporary count, and the final count is queued for the test, which waits up
            // to 10 s for it.
            context.ExternalCounter.ReadyToRead += context.ExternalCounter.SendCountRequest;
            context.ExternalCounter.ReceivedNow += (value, sequence, result, message) => screen.SetTemporaryCount(value, sequence);
            context.ExternalCounter.ReceivedCount += (value, sequence, result, message) => counts.Add(Tuple.Create(value, sequence));
            Assert.True(counts.TryTake(out Tuple<int, string> count, 10000));
            // The stub was told to send 7 taps, so the temporary count must already show 7.
            Assert.Equal(7, screen.CountValue);
            Assert.True(screen.SetCount(count.Item1, count.Item2));
            Ui.Soon<SaveExternalCountDialog>(d => d.DialogResult = DialogResult.OK);
            using (var dialog = new SaveExternalCountDialog(context.MethodContext.CurrentMethod.spiralMode, screen.CountValue, 0.1, 100, context))
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
            screen.BtnSave();

            var run = context.SettingsData.storage.getDataTable("SELECT c.Count, c.CFUml, r.CapturedImage FROM ColonyCountRun r JOIN ColonyClassRun c ON c.ColonyCountRun = r.Id WHERE r.Name = 'manual-1';").Rows[0];
            // The stored run holds 7 colonies, 7 × 100 / 0.1 = 7000 per ml, and no captured image.
            Assert.Equal(new object[] { 7.0, 7000.0, DBNull.Value }, run.ItemArray);
            // The same count and sequence offered again after saving is refused.
            Assert.False(screen.SetCount(count.Item1, count.Item2));
        }
        finally
        {
            context.ExternalCounter.Dispose();
            EnvironmentTests.Stop(counter);
            EnvironmentTests.Unplug(cable, program, device);
        }
    }

    [Fact]
    public void TheCounterScreenSaysSoWhenNoCounterAnswersAndShowsTheDialogsValuesAndTheCountPerMl()
    {
        ProcessContext context = StartTests.LoggedIn("operator");
        string said = null;
        // The not-found message checked below is raised while the screen binds.
        Ui.Press("OK", message => said = message);
        using (Form form = new Form())
        {
            var screen = new ctrlColonyCountExternalCounter { Context = context };
            form.Controls.Add(screen);
            form.Show();
            context.OwnerForm = form;
            screen.SetBindings();
            Assert.Equal(NewAppFG2.Properties.Resources.ThereIsNotExternalCounter, said);
            Assert.Null(context.ExternalCounter);

            context.MethodContext.PlateId = "manual-2";
            Ui.Soon<SaveExternalCountDialog>(d =>
            {
                // The dialog's first two text boxes in tree order take the inoculated volume 0.5
                // and the dilution 100.
                var boxes = CountTests.Descendants(d).OfType<TextBox>().ToList();
                boxes[0].Text = "0.5";
                boxes[1].Text = "100";
                d.DialogResult = DialogResult.OK;
            });
            Ui.Call(screen, "ExternalCounterCount", 7, "s7", 0, "");
            Ui.Call(screen, "ExternalCounterNow", 5, "s5", 0, "");
            string Box(string name) => CountTests.Descendants(screen).Single(c => c.Name == name).Text;
            // The per-ml box follows the later running count of 5: 5 × 100 / 0.5 = 1000, shown as
            // 1.00E+003.
            Assert.Equal(("0.5", "100", "1.00E+003"), (Box("txtInoculatedVolume"), Box("txtDilutionFactor"), Box("txtCFUml")));

            // The saved count sent again is refused; the next count still opens the dialog.
            Ui.Call(screen, "ExternalCounterCount", 7, "s7", 0, "");
            bool asked = false;
            Ui.Soon<SaveExternalCountDialog>(d => { asked = true; d.DialogResult = DialogResult.Cancel; });
            Ui.Call(screen, "ExternalCounterCount", 8, "s8", 0, "");
            Assert.True(asked);

            // Text that is no number is refused with a message.
            var dilution = CountTests.Descendants(screen).OfType<TextBox>().Single(c => c.Name == "txtDilutionFactor");
            dilution.Text = "ten";
            Ui.Press("OK");
            var e = new System.ComponentModel.CancelEventArgs();
            Ui.Call(screen, "txtDilutionFactor_Validating", dilution, e);
            Assert.True(e.Cancel);

            // Left and entered again, the screen binds anew.
            screen.ClearBindings();
            // Binding again raises the not-found message once more, hence the second OK. The plate
            // identifier box then follows PlateId as it is set on the method context.
            Ui.Press("OK");
            screen.SetBindings();
            context.MethodContext.PlateId = "manual-3";
            Assert.Equal("manual-3", Box("txtPlateIdentifier"));
            screen.ClearBindings();
        }
    }

    /// <summary>
    /// The counter's lines: a whole one, one split over two reads, and two in one read.
    /// </summary>
    [Fact]
    public void TheCountersLinesAreReadWholeSplitOrTogether()
    {
        Process cable = EnvironmentTests.SerialCable(out string program, out string device);
        var read = new BlockingCollection<string>();
        var counter = new DotComm();
        counter.ReadyToRead += () => read.Add("READY");
        counter.ReceivedNow += (value, sequence, result, message) => read.Add("NOW " + value);
        counter.ReceivedCount += (value, sequence, result, message) => read.Add("COUNT " + sequence + " " + value);
        try
        {
            counter.SetPort(program);
            using (var unit = new SerialPort(device, 9600))
            {
                unit.Open();
                // Each wait lasts at most 5 s and then yields the word nothing, so a missing event
                // fails an assertion instead of blocking.
                Func<string> next = () => read.TryTake(out string line, 5000) ? line : "nothing";
                unit.Write("NOW:3\r\n");
                Assert.Equal("NOW 3", next());
                // The count line is written in two pieces 300 ms apart and must still come through
                // as one event with sequence 2 and value 9.
                unit.Write("COUNT:2,");
                System.Threading.Thread.Sleep(300);
                unit.Write("9\r\n");
                Assert.Equal("COUNT 2 9", next());
                // Two lines in one write must raise two events, in the order they were sent.
                unit.Write("READY\r\nNOW:5\r\n");
                Assert.Equal("READY", next());
                Assert.Equal("NOW 5", next());
            }
        }
        finally
        {
            counter.Dispose();
            EnvironmentTests.Unplug(cable, program, device);
        }
    }

    [Fact]
    public void TheCountPerMlIsTheCountTimesTheDilutionOverTheCountedVolume()
    {
        var spread = new FlashGrow20.Data.SpiralMode { id = 0 };
        var spiral = new FlashGrow20.Data.SpiralMode { id = 3, volume6 = 0.05 };
        // In the spread mode (id 0) the result is count × dilution / volume: 150 × 10 / 0.1 =
        // 15000. In the spiral mode (id 3) the volume comes from volume6 instead of the given 1
        // ml: 50 × 100 / 0.05 = 100000.
        Assert.Equal(15000, SaveExternalCountDialog.Calculate(spread, 150, 0.1, 10).Value, 6);
        Assert.Equal(100000, SaveExternalCountDialog.Calculate(spiral, 50, 1, 100).Value, 6);
        // A missing volume or dilution gives no result rather than a number.
        Assert.Null(SaveExternalCountDialog.Calculate(spread, 150, null, 10));
        Assert.Null(SaveExternalCountDialog.Calculate(spread, 150, 0.1, null));
    }
}
