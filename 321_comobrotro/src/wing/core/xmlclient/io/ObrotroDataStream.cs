/*
 * Opens a connection through the configured socket factory, either plain, SSL, or SSL multiplexed
 * through a relay. It wraps the socket's single stream in an HttpDataInputStreamReader and an
 * HttpDataOutputStream, published as public fields on the abstract base. Exceptions from socket
 * creation are traced and translated into WireException with an error key and, where known, the
 * host and port. close acts once per connection: it either calls Close on the socket or has the
 * factory destroy it, when the caller asks or destroyOnClose was set.
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.ComponentModel;

namespace com.obrotro.wing.core.xmlclient.io
{
    using TraceHelper = Obrotro.DeliveryServices.WingImpl.Adaptors.WingTraceHelper;
    using Tracer = Obrotro.DeliveryServices.Diagnostics.Tracer;

    using Private.Logging;

    using ConnectionModel = com.obrotro.sdk.security.ssl.ConnectionModel;
    using InternalException = com.obrotro.wing.core.xmlclient.types.InternalException;
    using Socks5Exception = com.obrotro.sdk.security.exceptions.Socks5Exception;
    using SslException = com.obrotro.sdk.security.exceptions.SslException;
    using WireException = xmlclient.types.WireException;

    public abstract class ObrotroDataStream
    {
        /// <summary>
        /// Both wrappers share one socket stream and are created in setupSocket; a constructor that
        /// returns normally has set them.
        /// </summary>
        public HttpDataOutputStream outStream;
        public HttpDataInputStreamReader inStream;
        public abstract void close(bool bDestroyConnection);
    }
    public class ObrotroHttpStream : ObrotroDataStream
    {
        readonly Utilities.IWingSocket httpSocket;

        bool open;
        bool bDestroyOnClose;
        readonly IOConfig ioConfig;
        public readonly bool suppressErrors;

        public ObrotroHttpStream(IOConfig ioConfig, string obrotroServer, int obrotroServerPort, bool useHttps, bool suppressErrors = false)
        {
            this.ioConfig = ioConfig;
            this.suppressErrors = suppressErrors;

            try
            {
                // Create and setup the actual socket
                if (useHttps)
                {
                    // The model carries the server name and certificate revocation policy used for
                    // the SSL socket.
                    ConnectionModel model = new ConnectionModel(obrotroServer, ioConfig.CertRevocationPolicy);
                    this.httpSocket = ioConfig.SocketFactory.createSslSocket(obrotroServer, obrotroServerPort, model);
                }
                else
                {
                    this.httpSocket = ioConfig.SocketFactory.createSocket(obrotroServer, obrotroServerPort);
                }

                // Set up the input/output data streams
                this.setupSocket(false);
            }
            catch (SslException e)
            {
                TraceSuppressableError("ObrotroHttpStream (https): SslE={0}", e);
                WireException errMsg = new WireException("SslErrorGeneralError")
                {
                    RootCause = e,
                    RootCauseMessage = e.getLocalizedMessage()
                };
                throw errMsg;
            }
            catch (Socks5Exception e)
            {
                TraceSuppressableError("ObrotroHttpStream (https): SocksE(error Message={0}): {1}", e.Message, e);
                WireException errMsg = new WireException("SocksErrorGeneralError")
                {
                    RootCause = e,
                    RootCauseMessage = e.getLocalizedMessage()
                };
                throw errMsg;
            }
            catch (IOException e)
            {
                TraceSuppressableError("ObrotroHttpStream (https): exception={0}", e);
                // IOException and SocketException from setup are both reported as
                // ConnectionRefused with the target host and port.
                throw new WireException("ConnectionRefused", obrotroServer, obrotroServerPort);
            }
            catch (SocketException e)
            {
                TraceSuppressableError("ObrotroHttpStream (https): exception={0}", e);
                throw new WireException("ConnectionRefused", obrotroServer, obrotroServerPort);
            }
        }

        public ObrotroHttpStream(IOConfig ioConfig, string obrotroServer, int obrotroServerPort, string relayServer,
            int relayServerPort, bool suppressErrors = false)
        {
            this.ioConfig = ioConfig;
            this.suppressErrors = suppressErrors;
            try
            {
                // Create and setup the actual socket
                ConnectionModel model = new ConnectionModel(obrotroServer, ioConfig.CertRevocationPolicy);
                // The relay path is always SSL; the model names the final server while the socket
                // connects through the relay address.
                httpSocket = ioConfig.SocketFactory.createMultiplexedSslSocket(relayServer, relayServerPort, obrotroServer, obrotroServerPort, model);

                // Set up the input/output data streams
                setupSocket(true);
            }
            catch (SslException e)
            {
                TraceSuppressableError("ObrotroHttpStream (relay): SslE={0}", e);
                WireException errMsg = new WireException("SslErrorGeneralError")
                {
                    RootCause = e,
                    RootCauseMessage = e.getLocalizedMessage()
                };
                throw errMsg;
            }
            catch (Socks5Exception e)
            {
                TraceSuppressableError("ObrotroHttpStream (relay): SocksE(error Message={0}): {1}", e.Message, e);
                WireException errMsg = new WireException("SocksErrorGeneralError")
                {
                    RootCause = e,
                    RootCauseMessage = e.getLocalizedMessage()
                };
                throw errMsg;
            }
            catch (IOException e)
            {
                TraceSuppressableError("ObrotroHttpStream (relay): IoE={0}", e);
                // The error reports the relay host and port, not the final server.
                throw new WireException("ConnectionFailedSsl", relayServer, relayServerPort);
            }
        }

        public override void close(bool bDestroyConnection)
        {
            // The open flag makes close idempotent; a second call does nothing.
            if (!open)
            {
                return;
            }
            try
            {
                // Cleared before any socket work, so even if closing throws, later close calls
                // return at once.
                open = false;
                if (httpSocket != null)
                {
                    if (bDestroyConnection || bDestroyOnClose)
                    {
                        ioConfig.SocketFactory.destroySocket(httpSocket);
                        WingPrivateLogger.LogPooledSocketDestroyed();
                        // Reset so the request applies to only one close.
                        bDestroyOnClose = false;
                    }
                    else
                    {
                        httpSocket.Close();
                    }
                }
            }
            catch (IOException e)
            {
                // Only IOException is swallowed after tracing; other exceptions propagate to the
                // caller.
                TraceSuppressableError("close: exception={0}", e);
            }
        }

        public void destroyOnClose()
        {
            // Marks the connection so the next close destroys the socket through the factory
            // instead of closing it.
            bDestroyOnClose = true;
        }

        void setupSocket(bool useSsl)
        {
            inStream = new HttpDataInputStreamReader(httpSocket.Stream, useSsl, suppressErrors);
            outStream = new HttpDataOutputStream(httpSocket.Stream, suppressErrors);
            open = true;
        }

        /// <summary>
        /// An ordinary public method, not a C# finalizer, so it runs only when called; it closes
        /// without forcing destruction.
        /// </summary>
        public void finalize()
        {
            close(false);
        }

        protected void TraceSuppressableError([Localizable(false)] String message, params Object[] args)
        {
            Tracer netTracer = TraceHelper.NetworkTracer;
            if (suppressErrors)
            {
                netTracer.WriteVerbose(message, args);
            }
            else
            {
                netTracer.WriteError(message, args);
            }
        }
    }
}
