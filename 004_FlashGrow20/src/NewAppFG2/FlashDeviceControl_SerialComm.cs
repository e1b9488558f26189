/*
 * Controls a flash unit through a ComPortConnection on a serial port, sending short commands
 * ending in ";" and checking each reply. The connection is built lazily on first use with fixed
 * port settings, token endings ";" and "\n", and two control strings. Its ReceivedToken event lets
 * the unit's button, reported as "T;", call ExternalTrigger. DevicePortInit picks the port, by a
 * WMI lookup when PortName is "Auto detect", and opens it. SetLight then sends INIT followed by
 * the requested LED commands, and each command must be acknowledged and then report correct
 * execution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using FlashGrow20;

namespace NewAppFG2
{
    public class FlashDeviceControl_SerialComm : IFlashDeviceControl, IDisposable
    {
        
        public const byte ACK = 0x06;

        public const string CORRECT_EXECUTION = "C;";

        public const string UPPER_LEDS_OFF = "F;";
        public const string UPPER_LEDS_ON = "D;";

        public const string LOWER_LEDS_OFF = "I;";
        public const string LOWER_LEDS_ON = "G;";

        public const string INIT = "H;";

        public const string INDICATION_LED_OFF = "J;";
        public const string INDICATION_LED_FLASHING = "K;";

        public const string DEVICE_FUNCTION_BUTTON = "T;";

        FlashGrow20.ComPortConnection flashConnection;

        public Action ExternalTrigger { get; set; }

        private string portName = @"Auto detect";
        private int BAUD_RATE = 9699;

        public FlashDeviceControl_SerialComm(string portName)
        {
            PortName = portName;
        }

        private string PortName{ get { return portName; } set { portName = value; } }

        /// <summary>
        /// Creates the connection on first access using PortName as it is at that moment;
        /// DevicePortInit later sets the port to the resolved name.
        /// </summary>
        private ComPortConnection FlashConnection
        {
            get
            {
                if (flashConnection == null) flashConnection = NewComPortConnection();
                return flashConnection;
            }
        }

        private ComPortConnection NewComPortConnection()
        {
            FlashGrow20.ComPortConnection fc20 = new FlashGrow20.ComPortConnection();
            
            // Port settings
            fc20.serialPort.PortName = PortName;
            fc20.serialPort.BaudRate = BAUD_RATE;
            fc20.serialPort.Parity = System.IO.Ports.Parity.Even;
            fc20.serialPort.DataBits = 8;
            fc20.serialPort.StopBits = System.IO.Ports.StopBits.One;

            // Protocol Settings
            fc20.TokenEndStrings = new string[] { ";", "\n" };
            fc20.ControlStrings = new string[] { "\x06", "\x15" };

            fc20.ReceivedToken += new FlashGrow20.StringEventHandler(flashConnection_ReceivedToken);

            return fc20;
        }

        public override string ToString()
        {
            return "{\"type\":\"serial\",\"port_name\":"+PortName+",\"baud_rate\":\""+BAUD_RATE.ToString()+"\"}";
        }
        /// <summary>
        /// Only the exact token "T;" is acted on here; every other token is ignored by this
        /// handler.
        /// </summary>
        private void flashConnection_ReceivedToken(object sender, string token)
        {
            if (token == DEVICE_FUNCTION_BUTTON)
            {
                if (ExternalTrigger != null) ExternalTrigger();
            }
        }

        public void Dispose()
        {
            // Nothing to doo
        }

        /// <summary>
        /// With "Auto detect", exactly one matching device must be found; zero or several throw.
        /// The port is closed, renamed and reopened when the name differs from the current
        /// one or the port is not open. Calling again with the same name leaves an open port as it is.
        /// </summary>
        public void DevicePortInit()
        {
            // With auto detect, one matching device whose DeviceId is COM4 makes PORT_NAME "COM4";
            // an explicit PortName is used as given.
            string PORT_NAME = PortName;
            if (PortName == "Auto detect")
            {
                string[] ports = GetJalmenoPorts();
                if (ports.Length == 0) throw new ApplicationException("JALMENO Imaging Device not foud.\nMake sure it's correctly connected and powered up.");
                if (ports.Length > 1) throw new ApplicationException("More than one JALMENO Imaging Device foud.\n");
                PORT_NAME = ports[0];
            }

            if (FlashConnection.serialPort.PortName != PORT_NAME || !FlashConnection.serialPort.IsOpen)
            {
                FlashConnection.Close();
                FlashConnection.serialPort.PortName = PORT_NAME;
                FlashConnection.Open();
            }
        }

        /// <summary>
        /// Returns the DeviceId of each WMI Win32_SerialPort whose Description equals the fixed
        /// text exactly; no match gives an empty array.
        /// </summary>
        private string[] GetJalmenoPorts()
        {
            //Get PORT Names
            List<string> _candidates = new List<string>();
            try
            {
                ManagementClass mcPnPEntity = new ManagementClass("Win32_SerialPort");
                foreach (ManagementObject manageObj in mcPnPEntity.GetInstances())
                {
                    if ((string)manageObj["Description"] == "JALMENO Instruments Flash Control V1.1")
                    {
                        _candidates.Add((string)manageObj["DeviceId"]);
                    }
                }
            }
            catch (NotImplementedException)
            {
                // Without WMI (Mono) no port is described as the unit: its port is named in the settings.
            }
            return _candidates.ToArray();
        }

        /// <summary>
        /// INIT is always sent first, then the upper and lower LED commands as requested; an
        /// exception at any step stops the rest.
        /// </summary>
        public void SetLight(bool top, bool back)
        {
            FlashCommand(INIT, 7000);
            if (top) FlashCommand(UPPER_LEDS_ON, 7000);
            if (back) FlashCommand(LOWER_LEDS_ON, 7000);
        }

        /// <summary>
        /// The ACK control byte must arrive within a fixed 7000 ms whatever tout is, followed by a
        /// token equal to "C;" within tout ms. A missing or empty token becomes "Null answer" and,
        /// like any other wrong token, throws with the numeric code of its first character.
        /// </summary>
        private void FlashCommand(string command, int tout)
        {
            FlashConnection.InitDialog();
            FlashConnection.SendMessage(command);

            if (FlashConnection.WaitControl(7000) != ACK)
                throw new ApplicationException("Flash command get no answer.");
            
            string token = FlashConnection.WaitToken(tout);
            if (token == null || token == "") token = "Null answer";

            if (token != CORRECT_EXECUTION)
                throw new ApplicationException("Command execution error: " + ((Byte)token.ToCharArray()[0]).ToString());
        }
    }
}
