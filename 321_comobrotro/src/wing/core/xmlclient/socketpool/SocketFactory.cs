using System;
using System.Net.Sockets;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using Utilities;
using com.obrotro.sdk.security;
using com.obrotro.sdk.security.ssl;
using System.IO;

namespace com.obrotro.wing.core.xmlclient.socketpool
{
    /// <summary>
    /// Factory class for creating possibly pooled sockets, according to the socket IO configuration.
    /// </summary>
    public class SocketFactory
    {
        /// <summary>
        /// Construct a socket factory configured to create sockets as described by ioConfig
        /// </summary>
        /// <param name="ioConfig"> the configuration </param>
        public SocketFactory(SocketIoConfig ioConfig)
        {
            socketTimeoutMillis = ioConfig.SocketTimeoutMillis;
            socketCreationTimeoutMillis = ioConfig.SocketConnectTimeoutMillis;

            if (ioConfig.SocketPoolingInUse)
            {
                // socket pools are shared between socket pool managers, so the same pool is used for each host/port combination
                socketPoolManager = new SocketPoolManager(ioConfig.NumberOfPooledSockets, socketTimeoutMillis);



                socketPooling = true;
            }
        }



        /// <summary>
        /// Whether socket pooling is enabled.      
        /// </summary>
        public bool IsSocketPoolingEnabled
        {
            get
            {
                // Every public member checks this first, so use after dispose throws instead of
                // touching a null manager.
                alive();
                return socketPooling;
            }
        }

        /// <summary>
        /// Destroy a socket, closing it completely. It will not be reused.   
        /// </summary>
        /// <condition> Pre. socket != null </condition>
        /// <param name="socket"> socket to destroy </param>
        public void destroySocket(IWingSocket socket)
        {
            alive();
            var pooledSocket = socket as ObrotroPooledSocket;
            if (pooledSocket != null)
            {
                socketPoolManager.destroySocket(pooledSocket);
            }
            else
            {

                socket.Close();
            }
        }

        /// <summary>
        /// Create a socket to the given host and port.      
        /// </summary>
        /// <condition> Pre. host != null and port is valid </condition>
        /// <param name="host"> the host to connect to. </param>
        /// <param name="port"> the port to connect to. </param>
        /// <returns> the connected socket. </returns>
        public IWingSocket createSocket(string host, int port)
        {
            alive();

            IWingSocket socket;

            if (socketPooling)
            {
                socket = socketPoolManager.getSocket(host, port, socketCreationTimeoutMillis);
                try
                {
                    // A pooled socket with unread bytes may still hold part of an earlier
                    // response; reusing it would mix that data into the next reply.
                    if (streamHasDataAvailable(socket.Stream))
                    {
                        // replace socket so it's not reused - it might have part of a WING command response hanging around
                        socketPoolManager.replaceSocket((ObrotroPooledSocket)socket, socketCreationTimeoutMillis);
                    }
                }
                catch (Exception e)
                {
                    WingTraceHelper.SocketPoolTracer.WriteError("exception thrown: {0}", e);

                    // replace socket so it's not reused - it might have part of a WING command response hanging around
                    socketPoolManager.replaceSocket((ObrotroPooledSocket)socket, socketCreationTimeoutMillis);
                }
            }
            else
            {
                // Without pooling, each call opens a new connection that the caller owns and must
                // close.
                socket = createLocalSocket(host, port, socketCreationTimeoutMillis);
            }

            if (socket != null) socket.SoTimeout = socketTimeoutMillis;
            return socket;
        }

        /// <summary>
        /// Checks whether the stream has unread data available.
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        private static bool streamHasDataAvailable(Stream stream)
        {
            var networkStream = stream as NetworkStream;
            if (networkStream != null)
                return networkStream.DataAvailable;

            WingTraceHelper.SocketPoolTracer.WriteInformation("could not check for DataAvailable - assume there is still some data");
            // A stream that cannot report availability is treated as dirty, so that socket is
            // always replaced before use.
            return true;
        }

        /// <summary>
        /// Create an SSL socket to the given host and port.
        /// </summary>
        /// <condition> Pre. host != null and port is valid </condition>
        /// <param name="host"> the host to connect to. </param>
        /// <param name="port"> the port to connect to. </param>
        /// <param name="model"> the model for a secure R (B2R or P2R) </param>
        /// <returns> the connected socket. </returns>
        public IWingSocket createSslSocket(string host, int port, ConnectionModel model)
        {
            alive();

            IWingSocket socket;

            if (!socketPooling)
            {
                socket = SslSocketFactory.createSslSocket(host, port, model, socketCreationTimeoutMillis);
            }
            else
            {
                socket = socketPoolManager.getSslSocket(host, port, model, socketCreationTimeoutMillis);
            }

            if (socket != null) socket.SoTimeout = socketTimeoutMillis;

            return socket;
        }

        /// <summary>
        /// Create a secure multiplexed SSL socket through the supplied relay to the final host and port.
        /// </summary>
        /// <condition> Pre. relayHost != null </condition>
        /// <condition> Pre. finalHost != null </condition>
        /// <condition> Pre. relayPort and finalPort are valid </condition>
        /// <param name="relayHost"> the relay to connect to </param>
        /// <param name="relayPort"> the port to connect to on the relay </param>
        /// <param name="finalHost"> the target host </param>
        /// <param name="finalPort"> the target port </param>
        /// <param name="model"> the ssl connection model to use between the relay and the final host </param>
        /// <returns> the connected socket </returns>
        public IWingSocket createMultiplexedSslSocket(string relayHost, int relayPort, string finalHost, int finalPort, ConnectionModel model)
        {
            alive();

            IWingSocket socket;

            if (socketPooling)
            {
                socket = socketPoolManager.getMultiplexedSslSocket(relayHost, relayPort, finalHost, finalPort, model, socketCreationTimeoutMillis);
            }
            else
            {
                socket = SslSocketFactory.createMultiplexedSslSocket(relayHost, relayPort, finalHost, finalPort, model, socketCreationTimeoutMillis);
            }

            if (socket != null) socket.SoTimeout = socketTimeoutMillis;

            return socket;
        }

        /// <summary>
        /// Free resources, requires disposal.
        /// </summary>
        public void dispose()
        {
            if (socketPoolManager != null)
            {
                socketPoolManager.dispose();
                socketPoolManager = null;
            }
        }

        /// <summary>
        /// This call returns only if this instance is alive, else throws.
        /// This can be used at the start of every call made on this instance.
        /// </summary>
        private void alive()
        {
            // Only a pooling factory can be disposed into an unusable state; a non-pooling factory
            // never has a manager and always passes.
            if (socketPooling && socketPoolManager == null)
                throw new InvalidOperationException("SocketFactory used after disposal");
        }

        /// <summary>
        /// Creates a non-pooled socket.
        ///
        /// The local end of the created socket has a different port number for each consecutive call, 
        /// to allow re-connecting to the same remote end-point in quick succession.  
        /// </summary>
        /// <param name="remoteHost"> </param>
        /// <param name="remotePort"> </param>
        /// <param name="connectTimeout"> </param>
        /// <returns> </returns>
        internal static WingSocket createLocalSocket(string remoteHost, int remotePort, int connectTimeout)
        {
            Exception ex = null;

            for (int i = 0; i < RetryLimit; i++)
            {
                try
                {
                    // The first attempt lets the system choose the local port; the retry binds an
                    // explicit rotating port so a fresh local end-point is used.
                    int localPort = i == 0 ? 0 : getSrcPort();
                    var sock = new WingSocket(remoteHost, remotePort, localPort, connectTimeout)
                    {
                        SoTimeout = 60 * 1000
                    };
                    return sock;

                }
                catch (SocketException ex1)
                {
                    ex = ex1;
                    continue;
                }
                // IOException is checked here because it can be used instead of SocketException when the close() on an aborted accept()ed socket fails 
                catch (System.IO.IOException ex2)
                {
                    ex = ex2;
                    continue;
                }
            }

            // ex is always set here because the loop only ends after a caught exception on every
            // attempt.
            throw ex;
        }

        private static readonly object lockObject = new object();
        private const int RetryLimit = 2;

        private static int localPort = 6000;
        
        private static int getSrcPort()
        {
                lock (SocketFactory.lockObject)
                {
                    // Ports cycle through 6001..65534 and then wrap to 6000; the lock keeps
                    // concurrent callers from receiving the same port.
                    if (++localPort >= 0xffff)
                        localPort = 6000;
                    return localPort;
                }
        }



        private readonly bool socketPooling;

        private SocketPoolManager socketPoolManager;

        private readonly int socketTimeoutMillis; // in millisecond
        private readonly int socketCreationTimeoutMillis; // in millisecond
 

    }
}
