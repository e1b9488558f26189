/*
 * Controls a flash unit over TCP using the same ";"-terminated commands as the serial variant.
 * DevicePortInit connects and makes sure a background thread is reading. That thread decodes each
 * received chunk as ASCII and appends it to the shared token string under lock_token. FlashCommand
 * clears token, writes a command, polls token until a ";" appears or the timeout passes, and then
 * requires the ACK byte followed by "C;". DevicePortInit must run before SetLight, since
 * FlashCommand uses tcpClient and stream.
 */
using System;
using System.Linq;
using System.Text;

using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace NewAppFG2
{
    public class FlashDeviceControl_TCPIP : IFlashDeviceControl, IDisposable
    {
        public Thread thrReadingFromTCP;
        public const byte ACK = 0x06;

        public const string CORRECT_EXECUTION = "C;";

        public const string UPPER_LEDS_OFF = "F;";
        public const string UPPER_LEDS_ON  = "D;";
        
        public const string LOWER_LEDS_OFF = "I;";
        public const string LOWER_LEDS_ON = "G;";

        public const string INIT = "H;";

        public const string INDICATION_LED_OFF = "J;";
        public const string INDICATION_LED_FLASHING = "K;";

        public const string DEVICE_FUNCTION_BUTTON = "T;";

        public Action ExternalTrigger { get; set; }

        private string IpAddress { get { return _ipAddress; } set { _ipAddress = value; } }

        private int PortNumber { get { return _portNumber; } set { _portNumber = value; } }

        /// <summary>
        /// Shared between the reader thread and FlashCommand; each access to it is inside
        /// lock_token.
        /// </summary>
        string token = string.Empty;
        object lock_token = new object();

        public FlashDeviceControl_TCPIP(string ipAddress, int portNumber)
        {
            IpAddress = ipAddress;
            PortNumber = portNumber;
        }

        TcpClient tcpClient;

        string _ipAddress = string.Empty;
        int _portNumber;
        NetworkStream stream;

        public override string ToString()
        {
            return "{\"type\":\"tcp_ip\",\"port_number\":" + PortNumber.ToString() + ",\"ip_address\":\"" + IpAddress + "\"}";
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Each call opens a new TcpClient and replaces stream; connection and argument errors are
        /// rethrown to the caller.
        /// </summary>
        public void DevicePortInit()
        {
            try
            {
                tcpClient = new TcpClient(IpAddress, PortNumber);
                stream = tcpClient.GetStream();

                // A reader thread is started only on the first call, or when the existing one is
                // no longer alive. Otherwise the running reader is kept and picks
                // up the new stream on its next loop.
                if ( thrReadingFromTCP == null)
                {
                    thrReadingFromTCP = new Thread(ReadFromTcpConnection);
                    thrReadingFromTCP.IsBackground = true;
                    thrReadingFromTCP.Start();
                }
                else
                    if (!thrReadingFromTCP.IsAlive)
                    {
                        try
                        {
                            thrReadingFromTCP.Abort();
                            thrReadingFromTCP = null;
                        }
                        catch (Exception ex) { }
                        
                        thrReadingFromTCP = new Thread(ReadFromTcpConnection);
                        thrReadingFromTCP.IsBackground = true;
                        thrReadingFromTCP.Start();
                    }
            }
            catch (ArgumentNullException ex)
            {
                throw ex;
            }
            catch (SocketException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sends the upper and lower LED commands as requested; INIT is sent only when both are
        /// false, so SetLight(false, false) sends just "H;".
        /// </summary>
        public void SetLight(bool top, bool back)
        {
            if (top) FlashCommand(UPPER_LEDS_ON, 7000);
            if (back) FlashCommand(LOWER_LEDS_ON, 7000);
            if (!top && !back) FlashCommand(INIT, 7000);
        }

        /// <summary>
        /// Holds the time between the last two reads, written by the reader under et; FlashCommand
        /// also writes this field for its own timing.
        /// </summary>
        System.TimeSpan elapsedTime = new TimeSpan(0);
        Object et = new object();
        /// <summary>
        /// Polls every 10 ms until data is available and reads at most 256 bytes at a time. It
        /// stops when CanRead turns false or an exception ends the thread; exceptions other than an
        /// abort are shown in a message box.
        /// </summary>
        private void ReadFromTcpConnection()
        {
            try
            {
                Byte[] data = new Byte[256];

                TimeSpan start = new TimeSpan(DateTime.Now.Ticks);


                bool stopped = false;
                while (!stopped)
                {
                    string dataRead = string.Empty;
                    
                    while (!stream.DataAvailable && stream.CanRead)
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                    if (!stream.CanRead) return;

                    Int32 quant = stream.Read(data, 0, data.Length);
                    lock(et)
                    {
                        elapsedTime = new TimeSpan(DateTime.Now.Ticks) - start;
                    }
                    start = new TimeSpan(DateTime.Now.Ticks);
                    
                    // Translate data bytes to a ASCII string.
                    dataRead = System.Text.Encoding.ASCII.GetString(data, 0, quant);

                    lock (lock_token)
                    {
                        token += dataRead;

                        // Fires only when the accumulated text is exactly "T;"; text that arrives
                        // together with other bytes stays in token until FlashCommand clears it.
                        if (token == DEVICE_FUNCTION_BUTTON)
                        {
                            if (ExternalTrigger != null) ExternalTrigger();
                            token = string.Empty;
                        }
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                MessageBox.Show("Reading from TCP connection exception:\n" + ex.Message);
            }
        }



        /// <summary>
        /// tout is both the socket send timeout and the limit on waiting for a reply;
        /// ReceiveTimeout 0 sets no read limit on the socket.
        /// </summary>
        private void FlashCommand(string command, int tout)
        {
            Byte[] data = System.Text.Encoding.ASCII.GetBytes(command);

            tcpClient.SendTimeout = tout;
            tcpClient.ReceiveTimeout = 0;

            TimeSpan start = new TimeSpan(DateTime.Now.Ticks);
            try 
            { 
                bool end = false;
                // Cleared before writing so text left from earlier replies is not taken as this
                // command's answer.
                lock (lock_token) { token = string.Empty; }

                stream.Write(data, 0, data.Length);
                 
                // Example with tout 7000: ACK followed by "C;" ends the loop at the first ";",
                // even if it arrives over several reads; with no ";" after 7000 ms the command
                // throws.
                while (!end)
                {
                    System.Threading.Thread.Sleep(10);
                    elapsedTime = new TimeSpan(DateTime.Now.Ticks) - start;

                    if (elapsedTime.TotalMilliseconds >= tout) 
                        throw new ApplicationException("Flash command get no answer.\n");

                    lock (lock_token)
                    {
                        if (token.Contains(";")) end = true;
                    }
                }

                lock (lock_token)
                {
                    if (token.Length < 2)
                        throw new ApplicationException("Command execution error: Invalid answer.");

                    // The reply must contain the three characters 0x06, 'C', ';' in that order;
                    // anything else, such as 0x06 followed by "E;", is reported with the raw
                    // token.
                    if (!token.Contains((char)ACK + CORRECT_EXECUTION))
                        throw new ApplicationException("Command execution error: " + token);

                    token = string.Empty;
                }

            }
            catch (System.IO.IOException ex)
            {
                // A stream failure during the write is rethrown as an ApplicationException
                // carrying its message.
                throw new ApplicationException("Exception getting answer.. \n" + ex.Message);
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }
    }
}
