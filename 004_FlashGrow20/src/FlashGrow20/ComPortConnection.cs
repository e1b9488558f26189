/*
 * Turns the characters arriving on a serial port into single-character control replies and
 * terminated text tokens. Incoming data collects in a buffer and is split inside the DataReceived
 * handler. Each piece is either handed to a caller blocked in WaitControl or WaitToken, or raised
 * as the ReceivedControl or ReceivedToken event. TokenEndStrings must be set before data arrives.
 * The usual order is Open, InitDialog, SendMessage, then WaitControl or WaitToken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Threading;

namespace FlashGrow20
{
    /// <summary>
    /// Delegate for the event ReceivedToken
    /// </summary>
    public delegate void StringEventHandler(object sender, string text);
    /// <summary>
    /// Carries one control character taken from the front of the receive buffer.
    /// </summary>
    public delegate void CharEventHandler(object sender, char carcater);

    /// <summary>
    /// Represents a serial port connection
    /// </summary>
    public class ComPortConnection
    {
        /// <summary>
        /// End strings of tokens
        /// </summary>
        public string[] TokenEndStrings;

        /// <summary>
        /// Control strings
        /// </summary>
        public string[] ControlStrings;

        /// <summary>
        /// Event that is raised when a token is received by the serial port
        /// </summary>
        public event StringEventHandler ReceivedToken;

        /// <summary>
        /// Raised for a control character only when no WaitControl call is waiting for it.
        /// </summary>
        public event CharEventHandler ReceivedControl;

        /// <summary>
        /// SerialPort used for communication
        /// </summary>
        public SerialPort serialPort;

        /// <summary>
        /// Indicates wether the port is open or not.
        /// </summary>
        /// <returns>True if the port is open</returns>
        public bool IsOpen()
        {
            return serialPort.IsOpen;
        }

        /// <summary>
        /// One event is shared by WaitControl and WaitToken; OnReceivedControl and OnReceivedToken
        /// set it only while their wait flag is on.
        /// </summary>
        private ManualResetEvent controlReceived = new ManualResetEvent(false);
        /// <summary>
        /// Set whenever the receive handler finishes with no leftover characters.
        /// </summary>
        private ManualResetEvent bufferEmpty = new ManualResetEvent(false);

        /// <summary>
        /// Holds characters that do not yet form a full token, across DataReceived calls.
        /// </summary>
        private StringBuilder receivedCharacters = new StringBuilder();

        /// <summary>
        /// Last token and control character received; null and '\0' mean nothing is pending, and
        /// each new arrival overwrites the previous one.
        /// </summary>
        private string receivedToken = null;
        private char receivedControl = '\0';

        /// <summary>
        /// Creates a new ComPortConnection
        /// </summary>
        public ComPortConnection() 
        {
            serialPort = new SerialPort();
            serialPort.DataReceived += new SerialDataReceivedEventHandler(serialPort_DataReceived);
        }

        /// <summary>
        /// Opens the connection
        /// </summary>
        public void Open()
        {
            // Closing first lets the settings below apply to a port that was already open.
            if (serialPort.IsOpen)
            {
                serialPort.Close();
            }
            serialPort.Handshake = Handshake.None;
            // -1 means reads never time out, and writes fail after 500 ms.
            serialPort.ReadTimeout = -1;
            serialPort.WriteTimeout = 500;
            Thread.Sleep(10);
            serialPort.Open();
            SerialPortEvents.Watch(serialPort, serialPort_DataReceived);
         }

        public void Close()
        {
            serialPort.Close();
            Thread.Sleep(10);
        }

        /// <summary>
        /// Sends a message
        /// </summary>
        /// <param name="message">Message to be written</param>
        public void SendMessage(string message)
        {
            // Reopens with whatever settings the port currently has, then writes the whole string.
            if (!serialPort.IsOpen)
            {
                serialPort.Open();
                SerialPortEvents.Watch(serialPort, serialPort_DataReceived);
            }
            serialPort.Write(message);
        }
        
        /// <summary>
        /// Prepares for a dialog with the instrumet
        /// </summary>
        public void InitDialog()
        {
            // Clears earlier replies so a following wait does not return a stale value.
            receivedControl = '\0';
            receivedToken = null;
        }

        private bool waitControl = false;
        private bool waitToken = false;

        /// <summary>
        /// Returns at once if a control character arrived before the call; otherwise it blocks
        /// until one arrives. It throws ApplicationException after timeout milliseconds. The
        /// returned value is cleared, so each control character is returned once.
        /// </summary>
        public char WaitControl(int timeout)
        {
            if (receivedControl == '\0')
            {
                controlReceived.Reset();
                waitControl = true;
                if (!controlReceived.WaitOne(timeout, false))
                {
                    waitControl = false;
                    throw new ApplicationException("Command acknowledge timeout");
                }
            }
            char result = receivedControl;
            receivedControl = '\0';
            return result;
        }

        /// <summary>
        /// Same pattern as WaitControl for tokens, and the token is cleared after it is returned.
        /// </summary>
        public string WaitToken(int timeout)
        {
            if (receivedToken == null)
            {
                waitToken = true;
                controlReceived.Reset();
                if (!controlReceived.WaitOne(timeout, false))
                {
                    waitToken = false;
                    throw new ApplicationException("Command answer timeout");
                }
            }
            string result = receivedToken;
            receivedToken = null;
            return result;
        }

        /// <summary>
        /// Time of the previous DataReceived call, in DateTime ticks.
        /// </summary>
        private long ticks = 0;

        /// <summary>
        /// Handler of the serialPort event DataReceived. Triggers
        /// the event ReceivedToken when a complete string in instrument
        /// syntaxis is present
        /// </summary>
        /// <param name="sender">Object that triggers this event</param>
        /// <param name="e">Serial data event</param>
        private void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {

            // A partial buffer older than 10,000,000 ticks (one second) is dropped, so fragments
            // of an old reply do not join the new data.
            if (receivedCharacters.Length > 0)
            {
                if (DateTime.Now.Ticks - ticks > 10000000)
                {
                    receivedCharacters.Remove(0, receivedCharacters.Length);
                }
            } 
            ticks = DateTime.Now.Ticks;

            receivedCharacters.Append(serialPort.ReadExisting());
            while (receivedCharacters.Length > 0)
            {
                // Only the first buffered character is tested, and only against the first
                // character of each control string. Control characters are taken one at a time
                // before any token scan.
                if (ControlStrings != null)
                {
                    int i = 0;
                    for (; i < ControlStrings.Length; i++)
                    {
                        if (receivedCharacters[0] == ControlStrings[i][0])
                        {
                            break;
                        }
                    }
                    if (i < ControlStrings.Length)
                    {
                        receivedControl = receivedCharacters[0];
                        receivedCharacters.Remove(0, 1);
                        OnReceivedControl(receivedControl);
                        continue;
                    }
                }
                // Finds the first character that equals the first character of any TokenEndStrings
                // entry.
                int j = 0;
                for (; j < receivedCharacters.Length; j++)
                {
                    int k = 0;
                    for (; k < TokenEndStrings.Length; k++)
                    {
                        if (receivedCharacters[j] == TokenEndStrings[k][0])
                        {
                            break;
                        }
                    }
                    if (k < TokenEndStrings.Length)
                    {
                        break;
                    }
                }

                // With no terminator in the buffer, the rest stays there for the next DataReceived
                // call.
                if (j >= receivedCharacters.Length)
                    break;

                // The token keeps its terminator. For example, with end string "\r" the buffer
                // "12.5\rOK" gives "12.5\r" and leaves "OK" in the buffer.
                receivedToken = receivedCharacters.ToString(0, j + 1);
                receivedCharacters.Remove(0, j + 1);
                OnReceivedToken(receivedToken);
            }
            if (receivedCharacters.Length == 0)
                bufferEmpty.Set();
        }

        /// <summary>
        /// Triggers ReceivedToken event
        /// </summary>
        /// <param name="receivedToken">Received token</param>
        public virtual void OnReceivedToken(string receivedToken)
        {
            // A waiting WaitToken is woken instead of raising the event; the waiter reads the
            // value from receivedToken.
            if (waitToken)
            {
                waitToken = false;
                controlReceived.Set();
            } else
            {
                if (ReceivedToken != null)
                {
                    ReceivedToken(this, receivedToken);
                }
            }
        }
        public virtual void OnReceivedControl(char receivedControl)
        {
            if (waitControl)
            {
                waitControl = false;
                controlReceived.Set();
            } else
            {
                if (ReceivedControl != null)
                {
                    ReceivedControl(this, receivedControl);
                }
            }
        }


        /// <summary>
        /// Traces the list of current serial ports to the debug output.
        /// </summary>
        public void TraceSerialPorts()
        {
            // Queries WMI for serial port instances and writes each port's DeviceID and
            // Description.
            System.Management.ManagementClass p = new System.Management.ManagementClass("Win32_SerialPort");
            foreach (System.Management.ManagementObject port in p.GetInstances())
            {
                System.Diagnostics.Debug.WriteLine(port.GetPropertyValue(@"DeviceID"));
                System.Diagnostics.Debug.WriteLine(port.GetPropertyValue(@"Description"));
            }
        }
    }

}
