using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NewAppFG2;
using NewAppFG2.CustomControls.ModelViews;
using Xunit;

public class EnvironmentTests
{
    /// <summary>
    /// Two linked pseudo-terminals (socat) that stand in for a serial cable; the program opens the
    /// first, a device the second.
    /// </summary>
    internal static Process SerialCable(out string program, out string device)
    {
        // A random six-character suffix keeps cables from different tests, or from leftover links,
        // from sharing a name.
        string name = Path.Combine(DataFolder.Path, "tty" + Guid.NewGuid().ToString("N").Substring(0, 6));
        program = name + "a";
        device = name + "b";
        // raw,echo=0 passes bytes as written and echoes nothing back to the writer.
        Process socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + program + " pty,raw,echo=0,link=" + device) { UseShellExecute = false });
        // This waits up to 5 s for both links, then returns whether or not they exist.
        for (int i = 0; i < 100 && !(File.Exists(program) && File.Exists(device)); i++)
            Thread.Sleep(50);
        return socat;
    }

    internal static void Stop(Process standIn)
    {
        // The wait makes sure the process has ended and released its ports before the caller goes
        // on.
        standIn.Kill();
        standIn.WaitForExit();
        standIn.Dispose();
    }

    /// <summary>
    /// Ends the cable; its links go with it, so no later store opens a reused terminal.
    /// </summary>
    internal static void Unplug(Process cable, string program, string device)
    {
        Stop(cable);
        // File.Delete does not throw when the link is already gone.
        File.Delete(program);
        File.Delete(device);
    }

    [Fact]
    public void TheDateFormatTheLanguageAndTheSystemOptionsAreSavedAndReadBackAfterARestart()
    {
        // Choosing a language changes the thread's cultures, so they are saved here and restored
        // last.
        var culture = Thread.CurrentThread.CurrentCulture;
        var uiCulture = Thread.CurrentThread.CurrentUICulture;
        ProcessContext context = StartTests.LoggedIn("administrator");
        var environment = new ctrlEnvironment_MV(context);
        try
        {
            // The typed format answers ButtonDateTimeFormat's prompt.
            Ui.Type("dd/MM/yyyy HH:mm");
            environment.ButtonDateTimeFormat();
            context.ImageCaptureContext.SelectedLanguage = 1;
            environment.ExportResultsFolder = DataFolder.Path;
            environment.DilutionFactorUpperLimit = 1e6;
            environment.InoculatedVolumeUpperLimit = 2;
            Ui.Type("new site");
            environment.CloseAction();

            ProcessContext restarted = StartTests.LoggedIn("administrator");
            Assert.Equal(1, restarted.ImageCaptureContext.SelectedLanguage);
            Assert.Equal("es-ES", Thread.CurrentThread.CurrentUICulture.Name);
            // The saved format now applies to the thread culture: day first, then month, then a
            // 24-hour time.
            Assert.Equal("03/02/2026 04:05", new DateTime(2026, 2, 3, 4, 5, 0).ToString());
            Assert.Equal(DataFolder.Path, restarted.ImageCaptureContext.SystemContext.ExportResultsFolder);
            Assert.Equal(1e6, restarted.DilutionFactorMax);
            Assert.Equal(2, restarted.InoculatedVolumeMax);
            Assert.Equal("new site", restarted.SettingsData.storage.getString("SELECT ReasonForChange FROM Environment WHERE DiscardedBy IS NULL;"));
        }
        finally
        {
            // The seeded values go back with the reason "back", for the other tests.
            Ui.Type("yyyy-MM-dd HH:mm:ss");
            environment.ButtonDateTimeFormat();
            context.ImageCaptureContext.SelectedLanguage = 0;
            environment.DilutionFactorUpperLimit = 1e10;
            environment.InoculatedVolumeUpperLimit = 5;
            Ui.Type("back");
            environment.CloseAction();
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = uiCulture;
        }
    }

    [Fact]
    public void ABarcodeSentByTheReaderReachesTheContext()
    {
        Process cable = SerialCable(out string program, out string device);
        ProcessContext context = StartTests.LoggedIn("administrator");
        try
        {
            var read = new System.Collections.Concurrent.BlockingCollection<string>();
            context.ImageCaptureContext.newBarcodeHasBeenRead += read.Add;
            // The reader is stored and used on the program's end of the cable.
            context.ImageCaptureContext.CurrentBarcodeReader = new FlashGrow20.Data.BarcodeReader { Name = "Desk reader", PortName = program, BaudRate = 9600 };
            context.ImageCaptureContext.SaveBarcodeReaderToStorage();
            Assert.Equal("Desk reader", context.SettingsData.storage.getString("SELECT Name FROM BarcodeReader WHERE Id=" + context.ImageCaptureContext.CurrentBarcodeReader.Id + ";"));
            using (var reader = new SerialPort(device, 9600))
            {
                reader.Open();
                // The code ends with a carriage return and reaches the context without it.
                reader.Write("PLATE-7\r");
                // This waits up to 5 s, because the code arrives on another thread.
                Assert.True(read.TryTake(out string code, 5000));
                Assert.Equal("PLATE-7", code);
            }
        }
        finally
        {
            context.ImageCaptureContext.barcodeConn.Close();
            Unplug(cable, program, device);
        }
    }

    [Fact]
    public void TheChosenLanguageIsKeptAcrossAReturnFromTheSystemOptions()
    {
        ProcessContext context = StartTests.LoggedIn("administrator");
        using (Form form = new Form())
        {
            var screen = new NewAppFG2.CustomControls.ctrlEnvironment { Context = context };
            form.Controls.Add(screen);
            form.Show();
            screen.SetBindings();
            var language = (ComboBox)CountTests.Descendants(screen).Single(c => c.Name == "cmbLanguage");
            language.SelectedIndex = 1;
            Ui.Call(screen, "btnSystem_Click", null, EventArgs.Empty);
            ((NewAppFG2.CustomControls.ctrlBase)form.Controls[0]).Closing();
            // SelectedLanguage is a long, so the expected value is 1L.
            Assert.Equal(("Español", 1L), (language.Text, context.ImageCaptureContext.SelectedLanguage));
            screen.ClearBindings();
        }
    }
}
