/*
 * Layers TLS over a connected WingSocket. The constructor asks the SSL library to wrap the raw
 * stream, and Stream then exposes the encrypted channel, while socket options, host and port still
 * forward to the raw socket. Close shuts the TLS stream first and the raw socket after it.
 */
using System;
using System.IO;
using System.Net.Sockets;
using com.obrotro.sdk.security.exceptions;
using Utilities;

namespace com.obrotro.sdk.security.ssl
{
    public class SslSocket : Utilities.IWingSocket
    {
        protected readonly Utilities.WingSocket impl;

        public int SocketConnectionTimeout
        {
            get { return impl.SocketConnectionTimeout; }
        }

        public SslSocket(Utilities.WingSocket underlying, ConnectionModel connectionModel)
        {
            try
            {
                this.impl = underlying;
                // If this throws, the raw socket is left open. An IOException passes through
                // unchanged, and any other failure is wrapped in SslException.
                Stream = com.obrotro.sslsdk.dotnet.SocketFactory.CreateSslSocket(underlying.Stream, connectionModel.getDotNetConnectionModel());
            }
            catch (System.IO.IOException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new com.obrotro.sdk.security.exceptions.SslException(exception);
            }
        }

        public Stream Stream { get; private set; }

        public Socket UnderlyingNetSocket
        {
            get { return impl.UnderlyingNetSocket; }
        }

        public virtual void Close()
        {
            try
            {
                // The TLS stream closes before the raw socket. The finally block closes the raw
                // socket even if this throws, and the exception still propagates.
                this.Stream.Close();
            }
            catch (System.IO.IOException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new com.obrotro.sdk.security.exceptions.SslException(exception);
            }
            finally
            {
                impl.Close();
            }
        }

        public string Host
        {
            get { return impl.Host; }
        }

        public int Port
        {
            get { return impl.Port; }
        }

        /// <summary>
        /// Timeouts and the other options apply to the raw socket beneath the TLS layer.
        /// </summary>
        public int SoTimeout
        {
            get { return impl.SoTimeout; }
            set { impl.SoTimeout = value; }
        }

        public int? SoLinger
        {
            get { return impl.SoLinger; }
            set { impl.SoLinger = value; }
        }

        public bool TcpNoDelay
        {
            get { return impl.TcpNoDelay; }
            set { impl.TcpNoDelay = value; }
        }
    }
}
