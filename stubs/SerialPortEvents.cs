// Stand-in for the DataReceived event of System.IO.Ports.SerialPort, which Mono's SerialPort never
// raises (see README). Under Mono, a background thread raises the handler while the port is open and
// has bytes to read; under .NET the port raises the event itself and this does nothing.
using System.Collections.Generic;
using System.Threading;

namespace System.IO.Ports
{
    public static class SerialPortEvents
    {
        static readonly HashSet<SerialPort> watched = new HashSet<SerialPort>();

        /// <summary>
        /// Call after the port is opened, with the handler its DataReceived event has.
        /// </summary>
        public static void Watch(SerialPort port, SerialDataReceivedEventHandler handler)
        {
            if (Type.GetType("Mono.Runtime") == null)
                return;
            lock (watched)
                if (!watched.Add(port))
                    return;
            new Thread(() =>
            {
                while (true)
                {
                    lock (watched)
                        if (!port.IsOpen)
                        {
                            watched.Remove(port);
                            return;
                        }
                    try
                    {
                        if (port.BytesToRead > 0)
                            handler(port, null);
                        else
                            Thread.Sleep(10);
                    }
                    catch (Exception)
                    {
                        Thread.Sleep(10);
                    }
                }
            }) { IsBackground = true }.Start();
        }
    }
}
