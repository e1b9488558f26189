using System;
using System.Drawing;
using TIS.Imaging;

namespace IcTools
{
    /// <summary>
    /// The program's wrapper around the camera control: picks the first camera found, opens it and
    /// hands out the last frame snapped.
    /// </summary>
    public class IcManager : IDisposable
    {
        public ICImagingControl Control { get; } = new ICImagingControl();

        /// <summary>
        /// Opens the first camera found; throws when there is none.
        /// </summary>
        public void SelectFirstDevice()
        {
            Device[] devices = Control.Devices;
            if (devices.Length == 0)
                throw new ApplicationException("No camera found. Connect the imaging device or capture from a file.");
            if (!Control.DeviceValid || Control.DeviceCurrent.Name != devices[0].Name)
                Control.Open(devices[0]);
        }

        public string GetCurrentDeviceSerialNumber()
        {
            if (!Control.DeviceValid)
                return null;
            string serial;
            Control.DeviceCurrent.GetSerialNumber(out serial);
            return serial;
        }

        /// <summary>
        /// Starts the open camera, so that frames can be snapped.
        /// </summary>
        public void InitializeCurrentDevice()
        {
            if (!Control.LiveVideoRunning)
                Control.LiveStart();
        }

        /// <summary>
        /// A copy of the last snapped frame, which the caller owns.
        /// </summary>
        public Bitmap GetLastSnappedBitmap()
        {
            Bitmap last = Control.ImageActiveBuffer.Bitmap;
            if (last == null)
                throw new ApplicationException("No frame has been snapped from the camera.");
            return (Bitmap)last.Clone();
        }

        public void Dispose()
        {
            Control.Dispose();
        }
    }
}
