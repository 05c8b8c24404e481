namespace com.obrotro.wing.core.xmlclient.socketpool
{
    using System.IO;
    using System.Net.Sockets;
    using Utilities;

    /// <summary>
    /// Wraps a WingSocket and provides access to its streams that will return it to the pool instead of closing.
    /// </summary>
    internal class ObrotroPooledSocket : IWingSocket
    {

        /// <summary>
        /// Constructs the socket.
        /// </summary>
        /// <param name="socketPool"> the reference back to the parent pool </param>
        /// <param name="sock"> the socket to be wrapped </param>
        /// <param name="key"> the key used to create the socket </param>
        public ObrotroPooledSocket(SocketPool socketPool, IWingSocket sock, SocketKey key)
        {
            // Kept so that Close returns this wrapper to its pool instead of closing the
            // connection.
            this.socketPool = socketPool;
            // The key selects the pool again when the socket is destroyed or replaced through the
            // manager.
            this.Key = key;
            impl = sock;



            // The stream is created once per wrapper and survives replacements; merge only swaps
            // the inner stream it delegates to.
            this.Stream = new ObrotroNetworkStream(socketPool, this, impl.Stream);
        }

        public int SocketConnectionTimeout
        {
            get { return impl.SocketConnectionTimeout; }
        }
        public SocketKey Key { get; private set; }

        public string Host
        {
            get { return impl.Host; }
        }

        public int Port
        {
            get { return impl.Port; }
        }

        public bool TcpNoDelay
        {
            get { return impl.TcpNoDelay; }
            set { impl.TcpNoDelay = value; }
        }

        public int? SoLinger
        {
            get { return impl.SoLinger; }
            set { impl.SoLinger = value; }
        }

        public int SoTimeout
        {
            get { return impl.SoTimeout; }
            set { impl.SoTimeout = value; }
        }


        public override string ToString()
        {
            return string.Format("ObrotroPooledSocket({0}:{1})", GetHashCode(), Key == null ? "?" : Key.ToString());
        }

        Stream IWingSocket.Stream
        {
            get { return Stream; }
        }

        /// <summary>
        /// The stream over the wrapped WingSocket.
        /// </summary>
        public ObrotroNetworkStream Stream { get; private set; }

        /// <summary>
        /// Return the WingSocket to the pool of SocketPool.
        /// </summary>
        public void Close()
        {
            // Close does not close the connection; the wrapper becomes available for reuse by the
            // next getSocket of the same pool.
            socketPool.returnSocket(this);
        }

        /// <summary>
        /// Kills the WingSocket for real.
        /// </summary>
        internal void kill()
        {
            // Closes the wrapped connection while the wrapper object itself stays registered in
            // the pool.
            impl.Close();
        }

        /// <summary>
        /// Merges the supplied WingSocket into this socket.
        /// </summary>
        /// <param name="socket"> the socket to merge </param>
        internal void merge(IWingSocket socket)
        {
            // The wrapper keeps its identity, so pool bookkeeping that is keyed on this object
            // stays valid after replacement.
            impl = socket;

            Stream.Merge(impl.Stream);
        }

        private IWingSocket impl;

        private readonly SocketPool socketPool;

        public Socket UnderlyingNetSocket
        {
            get
            {
                return impl.UnderlyingNetSocket;
            }
        }
    }
}
