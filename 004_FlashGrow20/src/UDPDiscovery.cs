/*
 * Broadcasts an ASCII message over UDP and reports the devices that answer. The first read of
 * Instance builds the single object, whose constructor starts a background thread that opens a
 * UdpClient and loops receiving datagrams, raising ReaderFound with each sender's IP and decoded
 * text. SendBroadcast sends Message through that same client to BroadcastAddress:UdpTargetPort, so
 * replies come back to the listening socket. Dispose sets a volatile flag before closing the
 * client, so the receive loop treats the resulting exception as a signal to exit. Notify lets an
 * observed object trigger Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Threading;
using FlashGrow20.CommonTools;

// singleton class, needs FlashGrow20.CommonTools.IObservable and IObserver

public sealed class UDPDiscovery : IDisposable, FlashGrow20.CommonTools.IObserver<IDisposable>
{
    private static UDPDiscovery _instance;
    private static object _syncRoot = new Object();
    private List<Thread> _listenerThreads = new List<Thread>();
    private IPEndPoint _endPoint;
    public delegate void ReaderFoundEventHandler(string IP, string Message);
    private int _udpTargetPort = 49153;
    public event ReaderFoundEventHandler ReaderFound;
    private string _broadcastAddress = "255.255.255.255";
    private string _message = "Hello discoverable device!!!";
    /// <summary>
    /// Written by Dispose and read by the listener thread's catch block, so it is volatile to make
    /// the change visible across threads.
    /// </summary>
    private volatile bool _isDisposing;

    /// <summary>
    /// Private so only Instance can create the object; calling Listen here means the receive thread
    /// is running as soon as the singleton exists.
    /// </summary>
    private UDPDiscovery()
    {
        Listen();
    }

    public static UDPDiscovery Instance
    {

        get
        {
            if (_instance == null)
            {
                lock (_syncRoot)
                {
                    // Checked again inside the lock because another thread may have created the
                    // instance between the outer check and taking the lock.
                    if (_instance == null)
                        _instance = new UDPDiscovery();
                }
            }
            return _instance;
        }
    }

    private UdpClient _listener;

    public UdpClient Listener { get => _listener; }

    public List<Thread> ListenerThreads
    {
        get
        {
            return _listenerThreads;
        }
    }

    public int UdpTargetPort { get => _udpTargetPort; set => _udpTargetPort = value; }
    public string BroadcastAddress { get => _broadcastAddress; set => _broadcastAddress = value; }
    public string Message { get => _message; set => _message = value; }

    public void Dispose()
    {
        _isDisposing = true;
        if (_instance != null)
        {
            if (_instance.Listener != null)
            {
                foreach (Thread t in _listenerThreads)
                {
                    _listener.Close();
                }
            }
            // Clearing the field makes the next Instance read build a fresh object with a new
            // listener thread.
            _instance = null;
        }
    }

    private void ListenerWorker(int listenPort)
    {
        while (true)
        {
            try
            {
                if (this._listener == null)
                {
                    // Port 0 lets the OS pick a free port; broadcasts sent from this socket carry
                    // that port as source, which is where replies arrive.
                    this._listener = new UdpClient(listenPort);
                    this._endPoint = new IPEndPoint(IPAddress.Any, listenPort);
                    this._listener.EnableBroadcast = true;
                    this._listener.MulticastLoopback = false;
                }
                
                // Polls every millisecond instead of blocking in Receive.
                while (this._listener.Available == 0)
                {
                    Thread.Sleep(1);
                }

                // Receive overwrites _endPoint with the sender's address, which is the IP passed
                // to ReaderFound.
                byte[] bytes = this._listener.Receive(ref _endPoint);
                
                string psReply = Encoding.ASCII.GetString(bytes);
                
                if(ReaderFound != null)
                {
                    ReaderFound(_endPoint.Address.ToString(), psReply);
                }
            }
            catch (Exception e)
            {
                // Once Dispose has set the flag, the exception from the closed socket ends the
                // thread silently; otherwise the error is shown and the loop retries with the same
                // client.
                if (_isDisposing)
                    return;
                MessageBox.Show("ListenerWorker exception:\n" + e.Message);
                continue;
            }
        }
    }
    
    public void Listen()
    {
        Thread t = new Thread(() =>
        {
            ListenerWorker(0);
            return;
        });
        t.IsBackground = true;
        t.Start();
        _listenerThreads.Add(t);
    }

    public void SendBroadcast()
    {
        // The client is created asynchronously by the listener thread, so this waits 250 ms once
        // and returns without sending if it is still missing.
        if (Listener == null)
        {
            Thread.Sleep(250);
            if (Listener == null)
                return;
        }
        SenderWorker();
    }

    private void SenderWorker()
    {
        // IPAddress.Parse throws a FormatException if BroadcastAddress is not a valid IP string.
        IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(BroadcastAddress), UdpTargetPort);
        byte[] send_buffer = Encoding.ASCII.GetBytes(Message);

        for (int i = 0; i < 1; i++)
        {
            // Locking on the client makes concurrent SendBroadcast calls send one at a time.
            lock (Listener)
            {
                for (int j = 0; j < 1; j++)
                    Listener.Send(send_buffer, send_buffer.Length, endPoint);
            }
        }
    }

    public void Notify(IDisposable item)
    {
        // Any notification, whatever the item, disposes the singleton.
        Dispose();
    }
}
