// Stand-in for the camera SDK TIS.Imaging, a device's library that is not available here. It has
// only the members that IcTools.IcManager and ProcessContext call. It finds no camera, so capture
// works only from a file, unless the environment variable FLASHGROW_CAMERA_IMAGE names an image
// file: then it finds one camera (a 72BUC02, serial CAM-STANDIN) whose snapped frame is that image.
using System;
using System.Drawing;

namespace TIS.Imaging
{
    public class Device
    {
        public string Name { get; private set; }
        readonly string serialNumber;

        public Device(string name, string serialNumber)
        {
            Name = name;
            this.serialNumber = serialNumber;
        }

        public bool GetSerialNumber(out string serial)
        {
            serial = serialNumber;
            return serial != null;
        }
    }

    public class ImageBuffer
    {
        public Bitmap Bitmap { get; internal set; }
    }

    public class ICImagingControl : IDisposable
    {
        static string FrameFile { get { return Environment.GetEnvironmentVariable("FLASHGROW_CAMERA_IMAGE"); } }

        public Device[] Devices
        {
            get { return System.IO.File.Exists(FrameFile ?? "") ? new[] { new Device("DFK 72BUC02", "CAM-STANDIN") } : new Device[0]; }
        }
        public Device DeviceCurrent { get; private set; }
        public bool DeviceValid { get { return DeviceCurrent != null; } }
        public bool LiveVideoRunning { get; private set; }
        public float ExposureSeconds { get; set; }
        public int RedGain { get; set; }
        public int GreenGain { get; set; }
        public int BlueGain { get; set; }
        public ImageBuffer ImageActiveBuffer { get; } = new ImageBuffer();

        public void Open(Device device)
        {
            DeviceCurrent = device;
        }

        public void LiveStart()
        {
            CheckDevice();
            LiveVideoRunning = true;
        }

        public void LiveStop()
        {
            LiveVideoRunning = false;
        }

        public void MemorySnapImage(int timeoutMs)
        {
            CheckDevice();
            using (Bitmap frame = new Bitmap(FrameFile))
                ImageActiveBuffer.Bitmap = new Bitmap(frame);
        }

        void CheckDevice()
        {
            if (!DeviceValid)
                throw new InvalidOperationException("No imaging device is open.");
        }

        public void Dispose()
        {
            LiveStop();
            DeviceCurrent = null;
        }
    }
}
