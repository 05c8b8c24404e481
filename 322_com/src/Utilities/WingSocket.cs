using System;
using System.Net;
using System.Net.Sockets;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

namespace Utilities
{
    /// <summary>
    /// Wraps one connected TCP socket together with a stream over it; Close releases both.
    /// </summary>
    public class WingSocket : IWingSocket
    {
        private const string localhostString = "localhost";
        private static readonly Tracer Tracer = WingTraceHelper.SocketPoolTracer;

        private readonly Socket socket;
        private readonly System.IO.Stream ns;

        /// <summary>
        /// Create wing socket connection to specified host and port.
        /// </summary>
        /// <param name="host">The host address or name of the host to which we are connecting, typically an ICA Proxy.</param>
        /// <param name="port">The port we are connecting to on the host.</param>
        /// <param name="connectTimeout">The timeout (milliseconds) when creating connection</param>
        /// <exception cref="AggregateException">Thrown when a general socket communication error occurs.</exception>
        /// <exception cref="ObjectDisposedException">Thrown when the socket is closed or is being closed.</exception>
        /// <exception cref="SocketException">Thrown when there is a general socket connection error occurs.</exception>
        public WingSocket(string host, int port, int connectTimeout)
        {
            socket = CreateSocket(host, port, connectTimeout);

            SocketConnectionTimeout = connectTimeout;
            Host = host;
            Port = port;
            // The stream does not own the socket (false), so closing the stream leaves the socket
            // open for Close to shut down.
            ns = new NetworkStream(socket, false);
        }

        /// <summary>
        /// Create wing socket connection to specified host and port.
        /// </summary>
        /// <param name="host">The host address or name of the host to which we are connecting, typically an ICA Proxy.</param>
        /// <param name="port">The port we are connecting to on the host.</param>
        /// <param name="localPort">The local port on which we are initiating this connection.</param>
        /// <param name="connectTimeout">The timeout (milliseconds) when creating connection</param>
        /// <exception cref="AggregateException">Thrown when a general socket communication error occurs.</exception>
        /// <exception cref="ObjectDisposedException">Thrown when the socket is closed or is being closed.</exception>
        /// <exception cref="SocketException">Thrown when there is a general socket connection error occurs.</exception>
        public WingSocket(string host, int port, int localPort, int connectTimeout)
        {
            // Binds to every local IPv6 address on localPort before connecting; with dual mode
            // this also covers IPv4.
            socket = CreateSocket(host, port, localhostString, localPort, connectTimeout);

            SocketConnectionTimeout = connectTimeout;
            Host = host;
            Port = port;
            ns = new NetworkStream(socket, false);
        }

        public string Host { get; private set; }

        public int Port { get; private set; }

        public int SocketConnectionTimeout { get; private set; }

        public virtual System.IO.Stream Stream
        {
            get
            {
                return ns;
            }
        }

        /// <summary>
        /// One value sets both the receive and send timeouts, in milliseconds; the getter reports
        /// only the receive timeout.
        /// </summary>
        public virtual int SoTimeout
        {
            get
            {
                return socket.ReceiveTimeout;
            }
            set
            {
                socket.ReceiveTimeout = value;
                socket.SendTimeout = value;
            }
        }

        public virtual int? SoLinger
        {
            get
            {
                // Reports 0 when lingering is off, so lingering that is disabled and a linger time
                // of zero read the same.
                return new int?((!socket.LingerState.Enabled) ? 0 : socket.LingerState.LingerTime);
            }
            set
            {
                // Null turns lingering off; any value turns it on with that many seconds.
                LingerOption lingerState = (!value.HasValue) ? new LingerOption(false, 0) : new LingerOption(true, value.Value);
                socket.LingerState = lingerState;
            }
        }

        public virtual bool TcpNoDelay
        {
            get
            {
                return socket.NoDelay;
            }
            set
            {
                socket.NoDelay = value;
            }
        }

        /// <summary>
        /// Direct access to the underlying network socket.
        /// Do not abuse this property; use just enough to allow us to use Xpress Metal Input.
        /// </summary>
        public Socket UnderlyingNetSocket
        {
            get { return socket; }
        }

        /// <summary>
        /// Closes the underlying connection.
        /// </summary>
        /// <exception cref="AggregateException">Thrown when a general socket communication error occurs.</exception>
        /// <exception cref="ObjectDisposedException">Thrown when the socket is closed or is being closed.</exception>
        /// <exception cref="SocketException">Thrown when there is a general socket connection error occurs.</exception>
        /// <exception cref="System.IO.IOException">Thrown when a general stream error occurs.</exception>
        public virtual void Close()
        {
            if (Tracer.TraceVerbose)
            {
                // A fresh exception's stack trace records who closed the socket; it is built only
                // when verbose tracing is on, because capturing it is costly.
                string traceStack = new Exception().StackTrace;
                Tracer.WriteVerbose("socket closed by: {0}", traceStack);
            }

            // close the OS data queues, required for older Server OS
            socket.Shutdown(SocketShutdown.Both);
            // Order matters: both directions are shut down first, then the stream is closed, then
            // the socket is closed with up to 3 seconds for pending data to be sent.
            ns.Close();

            // close OS socket resource on .NET layer, required for some newer Server OS
            socket.Close(3);
        }

        /// <summary>
        /// Creates a new socket connection to the remote host and returns it.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Thrown when the socket is closed or is being closed.</exception>
        /// <exception cref="SocketException">Thrown when there is a general socket connection error occurs.</exception>
        private static Socket CreateSocket(string host, int port, int connectTimeout)
        {
            return CreateSocket(host, port, null, 0, connectTimeout);
        }

        /// <summary>
        /// Creates a new socket connection to the remote host from the specified local host and port,
        /// and returns it.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Thrown when the socket is closed or is being closed.</exception>
        /// <exception cref="SocketException">Thrown when there is a general socket connection error occurs.</exception>
        private static Socket CreateSocket(string host, int port, string localHost, int localPort, int connectTimeout)
        {
            Tracer.WriteVerbose("Attempting to connect to: {0} on port: {1}", host, port);

            Socket tempSocket = null;

            try
            {
                // connect over IPv6, doing this causes it to work for IPv4 too.
                tempSocket = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
                // Clearing IPv6Only makes the socket dual mode, so IPv4 hosts are reached through
                // IPv4-mapped addresses on the same socket.
                tempSocket.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, 0);

                // If we are supposed to bind to a specific address/port, do so.
                if (localHost != null)
                {
                    // The localhost marker binds to any address rather than to loopback; any other
                    // value must be a literal IP address, or Parse throws.
                    IPAddress localAddressToBind = (localHost == localhostString) ? IPAddress.IPv6Any : IPAddress.Parse(localHost);
                    tempSocket.Bind(new IPEndPoint(localAddressToBind, localPort));
                }

                // A timeout of zero or less means a blocking connect, bounded only by the system's
                // own connect timeout.
                if (connectTimeout <= 0)
                {
                    tempSocket.Connect(host, port);
                }
                else
                {
                    IAsyncResult result = tempSocket.BeginConnect(host, port, null, null);
                    // Waits at most connectTimeout milliseconds; Connected then shows whether the
                    // connection completed within that time.
                    result.AsyncWaitHandle.WaitOne(connectTimeout);

                    if (!tempSocket.Connected)
                    {
                        tempSocket.Close();
                        throw new Exception("Socket creation timed out.");
                    }
                }
            }
            catch (Exception e)
            {
                // An error is rethrown only when it happened before the socket object was created.
                if (tempSocket == null)
                {
                    Tracer.WriteWarning("Error opening socket: {0}", e);
                    throw;
                }
            }
            
            return tempSocket;
        }
    }
}
