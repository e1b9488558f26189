using System;

namespace NewAppFG2
{
    /// <summary>
    /// The flash light unit, reached over a serial port or over TCP/IP.
    /// </summary>
    public interface IFlashDeviceControl : IDisposable
    {
        Action ExternalTrigger { get; set; }
        void DevicePortInit();
        void SetLight(bool top, bool back);
    }
}
