using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using NewAppFG2;
using Xunit;

public class DeviceTests
{
    /// <summary>
    /// The flash unit's stand-in (stubs/flash_unit.py) on the test's remotePort of 127.0.0.1; the
    /// commands it receives are collected.
    /// </summary>
    static Process FlashUnit(List<string> commands, params string[] options)
    {
        // The path climbs four folders from the test binaries to the repository's stubs folder, so
        // moving the output folder or the script breaks it.
        string script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/flash_unit.py"));
        // With "--serial" the script talks over the cable named in the options, so no TCP port is
        // passed; otherwise it listens on the same remotePort the program reads.
        string link = options.Contains("--serial") ? "" : " --port " + System.Configuration.ConfigurationManager.AppSettings["remotePort"];
        // The script path is quoted so that a path with spaces stays one argument.
        var unit = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\"" + link + " " + string.Join(" ", options))
            { UseShellExecute = false, RedirectStandardOutput = true });
        var listening = new System.Threading.ManualResetEvent(false);
        // "listening" only signals readiness and is not recorded. A null line comes when the
        // output closes. The lock is needed because this handler runs on the reader thread while
        // the test reads the list.
        unit.OutputDataReceived += (s, e) => { if (e.Data == "listening") listening.Set(); else if (e.Data != null) lock (commands) commands.Add(e.Data); };
        // Lines are raised only from here on, after the handler is attached, so "listening" cannot
        // be missed.
        unit.BeginOutputReadLine();
        // The test fails here if the script is not ready within 10 s, instead of connecting to a
        // closed port.
        Assert.True(listening.WaitOne(10000));
        return unit;
    }

    /// <summary>
    /// The stand-in prints a command before it answers, but its lines are read on another thread:
    /// waits up to 5 s for the count of commands seen.
    /// </summary>
    static void Received(List<string> commands, int count)
    {
        // 100 rounds of 50 ms give 5 s. On timeout it returns quietly, and the asserts that follow
        // report the shortfall.
        for (int wait = 0; wait < 100; wait++)
        {
            lock (commands)
                if (commands.Count >= count) return;
            System.Threading.Thread.Sleep(50);
        }
    }

    /// <summary>
    /// The camera stand-in finds a camera whose frame is a plate of 20 colonies.
    /// </summary>
    static void CameraOn()
    {
        string frame = Path.Combine(DataFolder.Path, "camera-frame.png");
        // The frame holds the 20 colonies the count test below expects.
        ColonyCountTests.Plate(960, 20, 28).Save(frame);
        // Each test clears this in its finally, so later tests do not see the frame.
        Environment.SetEnvironmentVariable("FLASHGROW_CAMERA_IMAGE", frame);
    }

    [Fact]
    public void APlateIsSnappedFromTheCameraUnderTheFlashUnitsLightsAndCounted()
    {
        CameraOn();
        var commands = new List<string>();
        Process unit = FlashUnit(commands);
        try
        {
            ProcessContext context = StartTests.LoggedIn("operator");
            // The count must come from the camera, not from a picked file.
            Assert.False(context.CaptureFromFile);
            ImagingDevice device = context.ImageCaptureContext.ImagingDevice;
            // Both the stored row and the loaded device object point at the local unit.
            context.SettingsData.storage.ExecuteNonQuery("UPDATE ImagingDevice SET IpAddress='127.0.0.1' WHERE Id=" + device.Id);
            device.IpAddress = "127.0.0.1";
            context.MethodContext.CurrentMethod.exposureTime = 20;
            context.State = ProcessContext.ProcessState.CountRun;
            context.RunCountOperation();
            Assert.Equal(20, context.CountResults[0].Count);
            // At least two commands must be seen before the list is checked, because lines arrive
            // on the reader thread.
            Received(commands, 2);
            lock (commands)
            {
                // Either light command is accepted, but H; must be the last command the unit saw.
                Assert.Contains(commands, c => c == "D;" || c == "G;");
                Assert.Equal("H;", commands.Last());
            }
            // Leaves the context without a pending count for the next test.
            context.ClearOperation();
        }
        finally
        {
            Environment.SetEnvironmentVariable("FLASHGROW_CAMERA_IMAGE", null);
            EnvironmentTests.Stop(unit);
        }
    }

    [Fact]
    public void TheFlashUnitsRefusalIsAnErrorAndItsButtonIsATrigger()
    {
        var commands = new List<string>();
        // SetLight(false, true) ends with G; (the serial test sees H;, G;), so refusing G; makes
        // that call fail. The button press comes from the script on its own.
        Process unit = FlashUnit(commands, "--refuse", "G;", "--button", "0.5");
        try
        {
            var flash = new FlashDeviceControl_TCPIP("127.0.0.1", int.Parse(System.Configuration.ConfigurationManager.AppSettings["remotePort"]));
            var pressed = new System.Threading.ManualResetEvent(false);
            // Set before connecting, so an early press is not lost.
            flash.ExternalTrigger = () => pressed.Set();
            flash.DevicePortInit();
            // This call sends no refused command and must succeed.
            flash.SetLight(true, false);
            Assert.True(pressed.WaitOne(5000));
            var refused = Assert.Throws<ApplicationException>(() => flash.SetLight(false, true));
            // The message carries the unit's own answer, E;.
            Assert.Equal("Command execution error: E;", refused.Message);
        }
        finally
        {
            EnvironmentTests.Stop(unit);
        }
    }

    [Fact]
    public void OverTheSerialLinkTheUnitsLightsAreSetAndItsButtonStartsACount()
    {
        Process cable = EnvironmentTests.SerialCable(out string program, out string device);
        var commands = new List<string>();
        // The script sits on the device end of the cable and the program opens the other end.
        Process unit = FlashUnit(commands, "--serial", device, "--button", "0.5");
        try
        {
            ProcessContext context = StartTests.LoggedIn("operator");
            var pressed = new System.Threading.ManualResetEvent(false);
            context.ExtTrigger += () => pressed.Set();
            // The device record is switched to the cable before the flash unit is connected.
            context.ImageCaptureContext.ImagingDevice.CommType = "Serial";
            context.ImageCaptureContext.ImagingDevice.PortName = program;
            context.FlashDevice.DevicePortInit();
            context.FlashDevice.SetLight(false, true);
            Received(commands, 2);
            lock (commands)
                Assert.Equal(new[] { "H;", "G;" }, commands);
            Assert.True(pressed.WaitOne(5000));
            Assert.Throws<ApplicationException>(() => new FlashDeviceControl_SerialComm("Auto detect").DevicePortInit());
        }
        finally
        {
            EnvironmentTests.Stop(unit);
            // The unit is stopped before the cable is unplugged, so the script does not hold a
            // link that is being removed.
            EnvironmentTests.Unplug(cable, program, device);
        }
    }

    /// <summary>
    /// The context's flash command takes ACK then "C;"; ACK then another token, or no ACK, is an
    /// error (the test answers as the unit).
    /// </summary>
    [Fact]
    public void AFlashCommandNeedsTheAcknowledgeAndTheCorrectExecution()
    {
        Process cable = EnvironmentTests.SerialCable(out string program, out string device);
        ProcessContext context = StartTests.LoggedIn("operator");
        context.ImageCaptureContext.ImagingDevice.PortName = program;
        try
        {
            // The test itself plays the unit on the device end, at the same 9600 baud.
            using (var unit = new System.IO.Ports.SerialPort(device, 9600))
            {
                unit.Open();
                Func<string, string> answer = reply =>
                {
                    // The thread waits for the two bytes of "D;", discards them, then answers. An
                    // empty reply writes nothing, so the command's wait runs out.
                    new System.Threading.Thread(() => { while (unit.BytesToRead < 2) System.Threading.Thread.Sleep(10); unit.ReadExisting(); unit.Write(reply); }).Start();
                    try { context.ImageCaptureContext.FlashCommand("D;", 1000); return "done"; }
                    catch (ApplicationException e) { return e.Message; }
                };
                // ACK then C; completes. ACK then E; is an execution error. No bytes at all times
                // out waiting for ACK within the 1000 ms.
                Assert.Equal("done", answer("\u0006C;"));
                Assert.Equal("Command execution error: 69", answer("\u0006E;"));
                Assert.Equal("Command acknowledge timeout", answer(""));
            }
        }
        finally
        {
            // The program's end is closed before the links are deleted.
            context.ImageCaptureContext.FlashConnection.Close();
            EnvironmentTests.Unplug(cable, program, device);
        }
    }

    [Fact]
    public void ANewImagingDeviceIsRegisteredWithTheCameraItFindsAndKeptAfterARestart()
    {
        CameraOn();
        Process unit = FlashUnit(new List<string>());
        ProcessContext context = StartTests.LoggedIn("administrator");
        ImagingDevice old = context.ImageCaptureContext.ImagingDevice;
        try
        {
            // The typed text answers the next prompt: here the device's name, later the reason for
            // the change.
            Ui.Type("Cabinet 2");
            Assert.True(context.ImageCaptureContext.RegisterDeviceDialog());
            Assert.Equal("192.168.233.1", context.ImageCaptureContext.ImagingDevice.IpAddress);
            // The address is set to the local one before registering, so the stored device keeps
            // it after a restart.
            context.ImageCaptureContext.ImagingDevice.IpAddress = "127.0.0.1";
            context.ImageCaptureContext.RegisterDevice();
            Ui.Type("new cabinet");
            // Closing the environment screen saves it with the reason typed just before.
            new NewAppFG2.CustomControls.ModelViews.ctrlEnvironment_MV(context).CloseAction();

            // A new login reads the device back from storage.
            ImagingDevice registered = StartTests.LoggedIn("operator").ImageCaptureContext.ImagingDevice;
            Assert.Equal(new object[] { "Cabinet 2", 1, "127.0.0.1" }, new object[] { registered.Name, registered.DeviceModel, registered.IpAddress });
        }
        finally
        {
            Environment.SetEnvironmentVariable("FLASHGROW_CAMERA_IMAGE", null);
            EnvironmentTests.Stop(unit);
            // The earlier device is restored and saved with a reason, for the other tests.
            context.ImageCaptureContext.ImagingDevice = old;
            Ui.Type("back");
            new NewAppFG2.CustomControls.ModelViews.ctrlEnvironment_MV(context).CloseAction();
        }
    }
}
