using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using FlashGrow20;
using NewAppFG2;
using NewAppFG2.CustomControls;
using NewAppFG2.RemoteController;
using Xunit;

public class RemoteTests
{
    /// <summary>
    /// The count screen, bound, in a shown form, with remote input on in the given mode.
    /// </summary>
    static ctrlColonyCount CountScreen(ProcessContext context, Form form, ProcessContext.eRemoteInputMode mode)
    {
        // The form is shown before SetBindings so the controls have their handles. Callers end
        // with ClearBindings and switch RemoteInput off.
        var screen = new ctrlColonyCount { Context = context };
        form.Controls.Add(screen);
        form.Show();
        screen.SetBindings();
        context.RemoteInputMode = mode;
        context.RemoteInput = true;
        return screen;
    }

    [Fact]
    public void AWorksheetIsWrittenAsCsvXmlAndXlsxReadBackAndItsPlateFillsTheCountScreen()
    {
        ProcessContext context = StartTests.LoggedIn("programmer");
        DataSet worksheet = new DataSet();
        DataTable plates = WorksheetContext.getTableWorksheet();
        for (int i = 1; i <= 3; i++)
            plates.Rows.Add("W" + i, "Default", "Spread or Poured", "0.5", (i * 100).ToString(), "Count Results", "50", "0.5", "85");
        worksheet.Tables.Add(plates);
        foreach (string type in new[] { "csv", "xml", "xlsx" })
        {
            // The worksheet takes the file name without extension as its name, which LoadWorksheet
            // uses below.
            string path = Path.Combine(DataFolder.Path, "plates-" + type + "." + type);
            switch (type)
            {
                case "csv": WorksheetWriter.writeToFileCSV(worksheet, path); break;
                case "xml": WorksheetWriter.writeToFileXML(worksheet, path); break;
                default: WorksheetWriter.writeToXLSX(worksheet, path); break;
            }
            DataTable read = context.WorksheetContext.getWorksheetFromFile(path).Tables["worksheet"];
            Assert.Equal(new[] { "W1", "W2", "W3" }, read.Rows.Cast<DataRow>().Select(r => r["Plate_Id"].ToString()));
            Assert.Equal("300", read.Rows[2]["Dilution_Factor"].ToString());
        }
        // This saves the worksheet read last, the xlsx one.
        Assert.True(context.WorksheetContext.SaveWorksheetToDataBase());

        using (Form form = new Form())
        {
            ctrlColonyCount screen = CountScreen(context, form, ProcessContext.eRemoteInputMode.eWorksheet);
            Ui.Call(screen, "LoadWorksheet", "plates-xlsx");
            Ui.Call(screen, "HandlePlateIdOrRemoteChanged");
            Assert.Equal("W1", context.MethodContext.PlateId);
            Assert.Equal(100, context.MethodContext.CurrentDilutionFactor);
            Assert.Equal(0.5, context.MethodContext.CurrentMethod.inoculatedVolume);
            string Box(string name) => CountTests.Descendants(screen).Single(c => c.Name == name).Text;
            Assert.Equal(("100", "0.5"), (Box("txtDilutionFactor"), Box("txtInoculatedVolume")));
            // Inoculation mode code 22 shows as "Total count".
            context.MethodContext.CurrentInoculationMode = 22;
            Assert.Equal("Total count", Box("cmbInoculationMode"));
            screen.ClearBindings();
        }
        context.RemoteInput = false;
    }

    [Fact]
    public void DeletingAPlateInEditWorksheetStoresTheRestOnOKOnlyAndTheWorksheetTabShowsWhatIsStored()
    {
        ProcessContext context = StartTests.LoggedIn("programmer");
        context.ValidKey = true;
        DataSet worksheet = new DataSet();
        worksheet.Tables.Add(WorksheetContext.getTableWorksheet());
        foreach (string plate in new[] { "E1", "E2", "E3" })
            worksheet.Tables[0].Rows.Add(plate, "Default");
        string path = Path.Combine(DataFolder.Path, "edit-plates.csv");
        WorksheetWriter.writeToFileCSV(worksheet, path);
        context.WorksheetContext.getWorksheetFromFile(path);
        Assert.True(context.WorksheetContext.SaveWorksheetToDataBase());
        using (Form form = new Form())
        {
            var tab = new DeleteMeWorksheet_Dialog(context);
            form.Controls.Add(tab);
            form.Show();
            tab.SetBindings();
            context.WorksheetContext.getWorksheetFromStorage("edit-plates");
            Exception error = null;
            // deletes the first plate in the dialog, then presses OK or closes the dialog
            void Edit(bool ok)
            {
                // The handler is registered before the click because the edit dialog is modal and
                // blocks until closed.
                Ui.Soon<NewAppFG2.CustomControls.AuxiliaryForms.EditWorksheet>(f =>
                {
                    var grid = CountTests.Descendants(f).OfType<DataGridView>().Single();
                    grid.CurrentCell = grid.Rows[0].Cells[0];
                    var buttons = CountTests.Descendants(f).OfType<Button>().ToList();
                    try { buttons.First(b => b.Text == NewAppFG2.Properties.Resources.Delete).PerformClick(); }
                    catch (Exception e) { error = e; }
                    if (ok)
                        buttons.First(b => b.Text == NewAppFG2.Properties.Resources.OK).PerformClick();
                    else
                        f.Close();
                });
                Ui.Call(tab, "btnEditWorksheet_Click", null, EventArgs.Empty);
            }
            string[] Shown() => CountTests.Descendants(tab).OfType<DataGridView>().Single(g => g.Name == "dgWorksheet").Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Plate_Id"].Value.ToString()).ToArray();
            Edit(true);
            Assert.Null(error);
            Assert.Equal(new[] { "E2", "E3" }, Shown());
            Assert.Equal(new[] { "E2", "E3" }, WorksheetReader.readStorage(context.SettingsData.storage, "edit-plates").Tables["worksheet"].Rows.Cast<DataRow>().Select(r => r["Plate_Id"].ToString()));
            // Closing without OK must leave the stored plates and the grid as they were.
            Edit(false);
            Assert.Equal(new[] { "E2", "E3" }, Shown());
            tab.ClearBindings();
        }
    }

    [Fact]
    public void APlateFileInTheRemoteInputFolderFillsTheCountScreen()
    {
        ProcessContext context = StartTests.LoggedIn("programmer");
        string folder = Directory.CreateDirectory(Path.Combine(DataFolder.Path, "remote")).FullName;
        context.ImageCaptureContext.SystemContext.RemoteInputFolder = folder;
        File.WriteAllText(Path.Combine(folder, "F1.xml"),
            "<plate><plate_id>F1</plate_id><method_name>Default</method_name><dilution_factor>250</dilution_factor><inoculated_volume>0.2</inoculated_volume></plate>");
        using (Form form = new Form())
        {
            ctrlColonyCount screen = CountScreen(context, form, ProcessContext.eRemoteInputMode.eFolder);
            // In folder mode, setting the plate id reads the file named after it in the remote
            // input folder.
            context.MethodContext.PlateId = "F1";
            Assert.Equal(250, context.MethodContext.CurrentDilutionFactor);
            Assert.Equal(0.2, context.MethodContext.CurrentMethod.inoculatedVolume.Value, 5);
            screen.ClearBindings();
        }
        context.RemoteInput = false;
    }

    /// <summary>
    /// Sends one command to the listener on the loopback and returns the answer, or null when
    /// none comes while the messages of the window are handled.
    /// </summary>
    static string Send(UdpClient sender, int port, string command, int seconds = 10)
    {
        byte[] data = Encoding.ASCII.GetBytes(command);
        sender.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, port));
        var until = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < until)
        {
            // Without DoEvents, commands posted to the window thread would never run while this
            // loop waits.
            Application.DoEvents();
            if (sender.Available > 0)
            {
                IPEndPoint from = null;
                return Encoding.ASCII.GetString(sender.Receive(ref from));
            }
            System.Threading.Thread.Sleep(20);
        }
        return null;
    }

    [Fact]
    public void UdpCommandsSetThePlateAndCountItAndAreConfirmedAMalformedOneChangesNothing()
    {
        ProcessContext context = StartTests.LoggedIn("programmer");
        // Commands run through this WindowsFormsSynchronizationContext on the test thread, so Send
        // must pump messages for them to be handled.
        context.UIContext = new WindowsFormsSynchronizationContext();
        context.State = ProcessContext.ProcessState.CountRun;
        string path = Path.Combine(DataFolder.Path, "remote-plate.png");
        ColonyCountTests.Plate(960, 16, 28).Save(path);
        // Port 0 lets the system choose the ports. listener.Port gives the one chosen.
        using (var listener = new UDPCommandListener(0))
        using (var sender = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
        {
            listener.Subscribe(new CountRunRemoteController(context));
            string plate = "{\"command\":\"plate_id\",\"value\":\"U1\",\"id\":\"7\"}";
            // A command that is accepted is confirmed by echoing it unchanged.
            Assert.Equal(plate, Send(sender, listener.Port, plate));
            Assert.Equal("U1", context.MethodContext.PlateId);

            // A truncated message, and commands with values that are not accepted, get no answer.
            // The short wait keeps each of these null checks at 2 s.
            Assert.Null(Send(sender, listener.Port, "{\"command\":\"plate_id\",\"value\":", 2));
            Assert.Null(Send(sender, listener.Port, "{\"command\":\"dilution\",\"value\":\"5\",\"id\":\"8\"}", 2));
            Assert.Null(Send(sender, listener.Port, "{\"command\":\"inoculation_mode\",\"value\":\"none\",\"id\":\"9\"}", 2));
            Assert.Equal("U1", context.MethodContext.PlateId);

            NewAppFG2.CustomControls.AuxiliaryForms.ManageResultsGroups.CreateGroup(context.SettingsData.storage, "Remote", context.UserID);
            context.MethodContext.UpdateResultsGroup();
            string group = "{\"command\":\"results_group\",\"value\":\"Remote\",\"id\":\"10\"}";
            Assert.Equal(group, Send(sender, listener.Port, group));
            Assert.Equal("Remote", context.MethodContext.CurrentMethod.resultsGroup.name);
            string comments = "{\"command\":\"comments\",\"value\":\"from the LIMS\",\"id\":\"12\"}";
            Assert.Equal(comments, Send(sender, listener.Port, comments));
            Assert.Equal("from the LIMS", context.MethodContext.Comments);
            string method = "{\"command\":\"method\",\"value\":\"Default\",\"id\":\"13\"}";
            Assert.Equal(method, Send(sender, listener.Port, method));
            // Choosing a method puts back that method's results group, replacing the one set
            // above.
            Assert.Equal("Count Results", context.MethodContext.CurrentMethod.resultsGroup.name);

            // The path is queued for the file dialog that the play command opens.
            Ui.PickFile(path);
            string play = "{\"command\":\"play\",\"value\":\"\",\"id\":\"11\"}";
            Assert.Equal(play, Send(sender, listener.Port, play));
            Assert.Equal(16, context.CountResults[0].Count);
            context.ClearOperation();
        }
    }

    [Fact]
    public void DiscoveryOnTheLoopbackReportsADeviceThatAnswersItsHello()
    {
        using (var device = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
        {
            UDPDiscovery discovery = UDPDiscovery.Instance;
            string found = null;
            discovery.ReaderFound += (ip, message) => found = ip + " " + message;
            // Broadcasting to the loopback makes the hello reach the local device socket.
            discovery.BroadcastAddress = "127.0.0.1";
            discovery.UdpTargetPort = ((IPEndPoint)device.Client.LocalEndPoint).Port;
            discovery.SendBroadcast();
            IPEndPoint from = null;
            Assert.Equal(discovery.Message, Encoding.ASCII.GetString(device.Receive(ref from)));
            byte[] answer = Encoding.ASCII.GetBytes("reader 42");
            device.Send(answer, answer.Length, from);
            var until = DateTime.Now.AddSeconds(5);
            // The reply is reported on another thread, so found is polled for up to 5 s.
            while (found == null && DateTime.Now < until)
                System.Threading.Thread.Sleep(20);
            Assert.Equal("127.0.0.1 reader 42", found);
            discovery.Dispose();
        }
    }
}
