using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace NewAppFG2.RemoteController
{
    /// <summary>
    /// Receives remote commands as UDP datagrams (one JSON command each) on a port of this
    /// machine, and answers the sender of the last one when it has been carried out.
    /// </summary>
    public class UDPCommandListener : CommandListener, IDisposable
    {
        readonly UdpClient client;
        IPEndPoint sender;

        public UDPCommandListener(int port)
        {
            client = new UdpClient(port);
            client.BeginReceive(Receive, null);
        }

        public int Port { get { return ((IPEndPoint)client.Client.LocalEndPoint).Port; } }

        void Receive(IAsyncResult result)
        {
            byte[] data;
            IPEndPoint from = null;
            try
            {
                data = client.EndReceive(result, ref from);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (SocketException)
            {
                data = null;
            }
            if (data != null)
            {
                sender = from;
                Received(Encoding.ASCII.GetString(data));
            }
            client.BeginReceive(Receive, null);
        }

        /// <summary>
        /// Sends the executed command back to whoever sent the last command.
        /// </summary>
        public void ConfirmExecution(string message)
        {
            if (sender == null)
                return;
            byte[] data = Encoding.ASCII.GetBytes(message);
            client.Send(data, data.Length, sender);
        }

        public void Dispose()
        {
            client.Close();
        }
    }
}
