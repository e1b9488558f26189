/*
 * Talks to a line-based counter device over a serial port at 9600 baud, 8 data bits, no parity and
 * one stop bit. Commands such as VER, COUNT and NOW go out ending in "\r\n". Incoming text is
 * collected in receivedStream and split into lines, and each line is matched against the answer
 * prefixes to raise ReadyToRead, ReceivedCount, ReceivedNow or ReceivedVersion. These events are
 * raised from the serial port's data-received callback, not on the caller's thread. TestPort
 * reuses this path to probe a port: it asks for the version and waits for GetReceivedVersion to
 * clear the shared testing flag.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Management;
using System.Threading;

namespace NewAppFG2
{
    public class DotComm : IDisposable
    {
        public delegate void ReadyToReadEventHandler();
        /// <summary>
        /// resultat is 0 when the line parsed and -1 when parsing threw; in that case message holds
        /// the exception text and val is 0.
        /// </summary>
        public delegate void ReceivedCountEventHandler(int val, string sequence, int resultat, string message);
        public delegate void ReceivedVersionEventHandler(string version, int result, string message);

        public event ReadyToReadEventHandler ReadyToRead;
        public event ReceivedCountEventHandler ReceivedCount;
        public event ReceivedCountEventHandler ReceivedNow;
        public event ReceivedVersionEventHandler ReceivedVersion;

        /// <summary>
        /// Set by TestPort before it waits and cleared by GetReceivedVersion on an accepted answer;
        /// both wait loops stop as soon as it turns false.
        /// </summary>
        private bool testing;
        private SerialPort _serialComm;
        private string receivedStream = string.Empty;
        private string[] separator = new string[] { "\r\n" };

        public DotComm()
        {
        }

        public string Version { get; set; }

        public string READY_TO_READ { get { return "READY"; } }
        public string COMMAND_VERSION { get { return "VER"; } }
        public string COMMAND_COUNT { get { return "COUNT"; } }
        public string COMMAND_RESET { get { return "RESET"; } }
        public string COMMAND_SET { get { return "RESET="; } }
        public string COMMAND_NOW { get { return "NOW"; } }
        public string ANSWER_RESET { get { return "RESET OK"; } }
        public string ANSWER_NOW { get { return "NOW:"; } }
        public string ANSWER_COUNT { get { return "COUNT:"; } }
        public string ANSWER_VER { get { return "VER:"; } }

        public SerialPort SerialComm { get { return _serialComm; } set { _serialComm = value; } }

        /// <summary>
        /// Replaces SerialComm with a new open port. The data handler is attached before Open, and
        /// both buffers are discarded afterwards so bytes queued before this point are not parsed.
        /// </summary>
        public void SetPort(string PortName)
        {
            SerialComm = new SerialPort(PortName, 9600, Parity.None, 8, StopBits.One);
            SerialComm.DataReceived += new SerialDataReceivedEventHandler(SerialComm_DataReceived);
            SerialComm.Open();
            SerialPortEvents.Watch(SerialComm, SerialComm_DataReceived);
            SerialComm.DiscardInBuffer();
            SerialComm.DiscardOutBuffer();
        }

        /// <summary>
        /// Returns true only if a version reply containing "DOT" arrives within two requests, each
        /// waited on for up to 50,000,000 ticks (5 seconds at 100 ns per tick), so a silent port
        /// takes about 10 seconds. The port is closed and disposed if still open, and any
        /// exception, such as a port that cannot be opened, yields false.
        /// </summary>
        public bool TestPort(string PortName)
        {
            bool found = false;
            int attemptsLeft = 2;
            try
            {
                SetPort(PortName);
                ReceivedVersion += new ReceivedVersionEventHandler(GetReceivedVersion);
                testing = true;

                while (attemptsLeft > 0 && testing)
                {
                    attemptsLeft--;
                    SendVerRequest();

                    // Wait up to 5 seconds for the version answer
                    long startTicks = DateTime.Now.Ticks;
                    long elapsedTicks = 0;
                    while (elapsedTicks < 50000000L && testing)
                    {
                        elapsedTicks = DateTime.Now.Ticks - startTicks;
                        Thread.Sleep(1);
                    }
                }

                ReceivedVersion -= new ReceivedVersionEventHandler(GetReceivedVersion);
                // testing is false only if GetReceivedVersion accepted a reply, so its negation is
                // the result.
                found = !testing;

                if (SerialComm != null && SerialComm.IsOpen)
                {
                    SerialComm.Close();
                    SerialComm.Dispose();
                }
            }
            catch (Exception)
            {
                if (SerialComm != null && SerialComm.IsOpen)
                {
                    SerialComm.Close();
                    SerialComm.Dispose();
                }
                return false;
            }
            return found;
        }

        /// <summary>
        /// Accepts a version only when parsing succeeded and the text contains "DOT"; otherwise
        /// Version is cleared and testing stays true, so TestPort keeps waiting or sends its second
        /// request.
        /// </summary>
        private void GetReceivedVersion(string version, int result, string message)
        {
            if (result == 0 && version.Contains("DOT"))
            {
                Version = version;
                testing = false;
                return;
            }
            Version = string.Empty;
        }

        /// <summary>
        /// Queries WMI for Plug and Play entities of one device class and manufacturer, keeps those
        /// whose PNPDeviceID contains the id string and returns their Name values. Only
        /// NotImplementedException switches to listing every serial port name; other WMI errors
        /// reach the caller.
        /// </summary>
        public List<string> GetListOfCandidatePorts()
        {
            List<string> candidates = new List<string>();
            string manufacturer = "FTDI";
            string deviceIds = "VID_0403+PID_6001";

            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2",
                    "SELECT * FROM Win32_PnPEntity WHERE ClassGuid=\"{4d36e978-e325-11ce-bfc1-08002be10318}\" AND Manufacturer=\"" + manufacturer + "\"");
                foreach (ManagementObject device in searcher.Get())
                {
                    if (device["PNPDeviceID"].ToString().Contains(deviceIds))
                    {
                        candidates.Add(device["Name"].ToString());
                    }
                }
            }
            catch (NotImplementedException)
            {
                // Without WMI (Mono) every serial port is a candidate; TestPort finds the counter.
                candidates.AddRange(SerialPort.GetPortNames());
            }
            return candidates;
        }

        /// <summary>
        /// Appends data to receivedStream and handles each complete line ending in "\r\n"; the
        /// rest of a line is kept until more data arrives.
        /// </summary>
        private void SerialComm_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            string received = ((SerialPort)sender).ReadExisting();
            receivedStream += received;

            int end;
            // Example: receivedStream "NOW:5\r\nCOU" yields the line "NOW:5" and keeps "COU" for
            // the next call; two separators in a row give an empty line, which is skipped.
            while ((end = receivedStream.IndexOf(separator[0])) >= 0)
            {
                string line = receivedStream.Substring(0, end);
                receivedStream = receivedStream.Substring(end + separator[0].Length);
                if (line.Length > 0)
                    HandleLine(line);
            }
        }

        /// <summary>
        /// The checks run in order and the first match wins: READY (case-insensitive, anywhere in
        /// the line), then COUNT:, NOW: and VER:. A line matching none of them is ignored.
        /// </summary>
        private void HandleLine(string message)
        {
            if (message.ToUpper().Contains(READY_TO_READ))
            {
                if (ReadyToRead != null) ReadyToRead();
                return;
            }

            if (message.Contains(ANSWER_COUNT))
            {
                int value = 0;
                int result = 0;
                string resultMessage = string.Empty;
                string sequence = string.Empty;
                try
                {
                    // Example: "COUNT:A7,42" gives "A7,42" after the prefix, then sequence "A7"
                    // and value 42. A missing comma or a non-numeric value throws and is reported
                    // as result -1 with value 0.
                    string[] fields = message.Split(new string[] { ANSWER_COUNT }, StringSplitOptions.None)[1].Split(new char[] { ',' });
                    value = int.Parse(fields[1].Trim());
                    sequence = fields[0];
                    result = 0;
                    resultMessage = "Success!! :-)";
                }
                catch (Exception ex)
                {
                    result = -1;
                    resultMessage = ex.Message;
                }
                if (ReceivedCount != null) ReceivedCount(value, sequence, result, resultMessage);
                return;
            }

            if (message.Contains(ANSWER_NOW))
            {
                int value = 0;
                int result = 0;
                string resultMessage = string.Empty;
                string sequence = string.Empty;
                try
                {
                    // The text after the first "NOW:" is trimmed and parsed, so "NOW: 17" gives
                    // 17; sequence is always passed empty.
                    value = int.Parse(message.Split(new string[] { ANSWER_NOW }, StringSplitOptions.None)[1].Trim());
                    result = 0;
                    resultMessage = "Success!! :-)";
                }
                catch (Exception ex)
                {
                    result = -1;
                    resultMessage = ex.Message;
                }
                if (ReceivedNow != null) ReceivedNow(value, sequence, result, resultMessage);
                return;
            }

            if (message.Contains(ANSWER_VER))
            {
                string version = string.Empty;
                string resultMessage = string.Empty;
                int result = 0;
                try
                {
                    // The version is the untrimmed text after the first "VER:", up to any second
                    // occurrence.
                    version = message.Split(new string[] { ANSWER_VER }, StringSplitOptions.None)[1];
                    result = 0;
                    resultMessage = "Success!! :-)";
                }
                catch (Exception ex)
                {
                    result = -1;
                    resultMessage = ex.Message;
                }
                if (ReceivedVersion != null) ReceivedVersion(version, result, resultMessage);
                return;
            }
        }

        /// <summary>
        /// Each Send method writes the command plus "\r\n" and returns at once; the reply arrives
        /// later through the matching event.
        /// </summary>
        public void SendVerRequest()
        {
            SerialComm.Write(COMMAND_VERSION + separator[0]);
        }

        public void SendCountRequest()
        {
            SerialComm.Write(COMMAND_COUNT + separator[0]);
        }

        public void SendNowRequest()
        {
            SerialComm.Write(COMMAND_NOW + separator[0]);
        }

        public void Dispose()
        {
            if (SerialComm != null)
            {
                if (SerialComm.IsOpen) SerialComm.Close();
                SerialComm.Dispose();
            }
        }
    }
}
