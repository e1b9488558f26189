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
        string script = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/flash_unit.py"));
        var unit = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" --port " + System.Configuration.ConfigurationManager.AppSettings["remotePort"] + " " + string.Join(" ", options))
            { UseShellExecute = false, RedirectStandardOutput = true });
        var listening = new System.Threading.ManualResetEvent(false);
        unit.OutputDataReceived += (s, e) => { if (e.Data == "listening") listening.Set(); else if (e.Data != null) lock (commands) commands.Add(e.Data); };
        unit.BeginOutputReadLine();
        Assert.True(listening.WaitOne(10000));
        return unit;
    }

    [Fact]
    public void APlateIsSnappedFromTheCameraUnderTheFlashUnitsLightsAndCounted()
    {
        string frame = Path.Combine(DataFolder.Path, "camera-frame.png");
        ColonyCountTests.Plate(960, 20, 28).Save(frame);
        var commands = new List<string>();
        Environment.SetEnvironmentVariable("FLASHGROW_CAMERA_IMAGE", frame);
        Process unit = FlashUnit(commands);
        try
        {
            ProcessContext context = StartTests.LoggedIn("operator");
            Assert.False(context.CaptureFromFile);
            ImagingDevice device = context.ImageCaptureContext.ImagingDevice;
            context.SettingsData.storage.ExecuteNonQuery("UPDATE ImagingDevice SET IpAddress='127.0.0.1' WHERE Id=" + device.Id);
            device.IpAddress = "127.0.0.1";
            context.MethodContext.CurrentMethod.exposureTime = 20;
            context.State = ProcessContext.ProcessState.CountRun;
            context.RunCountOperation();
            Assert.Equal(20, context.CountResults[0].Count);
            lock (commands)
            {
                Assert.Contains(commands, c => c == "D;" || c == "G;");
                Assert.Equal("H;", commands.Last());
            }
            context.ClearOperation();
        }
        finally
        {
            Environment.SetEnvironmentVariable("FLASHGROW_CAMERA_IMAGE", null);
            unit.Kill();
            unit.WaitForExit();
            unit.Dispose();
        }
    }

    [Fact]
    public void TheFlashUnitsRefusalIsAnErrorAndItsButtonIsATrigger()
    {
        var commands = new List<string>();
        Process unit = FlashUnit(commands, "--refuse", "G;", "--button", "0.5");
        try
        {
            var flash = new FlashDeviceControl_TCPIP("127.0.0.1", int.Parse(System.Configuration.ConfigurationManager.AppSettings["remotePort"]));
            var pressed = new System.Threading.ManualResetEvent(false);
            flash.ExternalTrigger = () => pressed.Set();
            flash.DevicePortInit();
            flash.SetLight(true, false);
            Assert.True(pressed.WaitOne(5000));
            var refused = Assert.Throws<ApplicationException>(() => flash.SetLight(false, true));
            Assert.Equal("Command execution error: E;", refused.Message);
        }
        finally
        {
            unit.Kill();
            unit.WaitForExit();
            unit.Dispose();
        }
    }
}
