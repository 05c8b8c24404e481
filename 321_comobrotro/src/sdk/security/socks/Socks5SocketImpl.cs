/*
 * Tunnels a stream to a destination host through a SOCKS5 proxy reached over an existing
 * IWingSocket, and formats the proxy error messages. The Socks5Socket constructor runs the whole
 * handshake at once: it sends the greeting, checks the method reply, sends a CONNECT request by
 * domain name, and reads the reply with its bound address. Each step calls the next, so a failure
 * at any step throws out of the constructor and no object is returned. After that, every member
 * forwards to the wrapped socket, so reads and writes on Stream carry the tunnelled data.
 */
using System;
using System.Net.Sockets;
using System.Text;
using com.obrotro.sdk.security.exceptions;
using Utilities;

namespace com.obrotro.sdk.security.socks
{
    public static class Socks5Localiser
    {
        public static string GetSocks5FailedMessage(string wrappedMessage)
        {
            return string.Format(Private.Properties.Socks5Resources.socks5Exception_failed, wrappedMessage);
        }

        public static string GetSocks5FailedRedirectionPolicyMessage(string destinationUrl, int destinationPort)
        {
            return string.Format(Private.Properties.Socks5Resources.socks5Exception_redirectionPolicy, destinationUrl, destinationPort);
        }

        public static string GetSocks5FailedRedirectionMessage(string destinationUrl, int destinationPort)
        {
            return string.Format(Private.Properties.Socks5Resources.socks5Exception_redirection, destinationUrl, destinationPort);
        }
    }

    public class Socks5Socket : IWingSocket
    {
        /// <summary>
        /// Close forwards here, so closing this socket closes the proxy connection under it.
        /// </summary>
        private readonly IWingSocket impl;
        private readonly String destinationHost;
        private readonly int destinationPort;
        private string boundHostName;
        private static readonly UTF8Encoding Encoding = new UTF8Encoding(false);

        public Socks5Socket(IWingSocket proxySocket, String destinationHost, int destinationPort)
        {
            impl = proxySocket;
            this.destinationHost = destinationHost;
            this.destinationPort = destinationPort;
            // The full negotiation runs synchronously, so construction blocks on network reads and
            // throws if the proxy refuses.
            BeginSocks5Handshake();
        }

        public int SocketConnectionTimeout
        {
            get { return impl.SocketConnectionTimeout; }
        }

        public string Host
        {
            get { return impl.Host; }
        }

        public int Port
        {
            get { return impl.Port; }
        }

        public System.IO.Stream Stream
        {
            get
            {
                return impl.Stream;
            }
        }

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

        public Socket UnderlyingNetSocket
        {
            get { return impl.UnderlyingNetSocket; }
        }

        public void Close() { impl.Close(); }

        public override string ToString()
        {
            return impl.ToString();
        }

        private void BeginSocks5Handshake()
        {
            byte version = (byte)5, // SOCKSv5
                nrOfMethodsSupported = (byte)2;
            var methodNoAuthentication = (byte)0x00;

            // The greeting is {5, 2, 0, 0}: version 5, a count of two methods, and both method
            // slots holding 0x00, no authentication.
            Write(new[] { version, nrOfMethodsSupported, methodNoAuthentication, methodNoAuthentication });
            Flush();
            ReceiveMethodSelection();
        }

        private void ReceiveMethodSelection()
        {
            // A short read here is reported as a ruleset refusal for the destination, not as end
            // of stream.
            var response = ReadBytes(2, () => new Socks5RedirectionException(destinationHost, destinationPort, Socks5Exception.RULESET_PROHIBITS));
            // The proxy must answer with version 5 and method 0; any other selection, including
            // 0xFF for no acceptable method, ends the handshake.
            if (response[0] != 5 || response[1] != 0)
                throw new Socks5Exception(Socks5Exception.PROXY_UNABLE_TO_COMPLY);

            SendConnectRequest();
        }

        private void SendConnectRequest()
        {
            // The host is encoded as UTF-8 without a byte order mark and sent as a domain name, so
            // the proxy resolves it.
            var destinationHostBytes = Encoding.GetBytes(destinationHost);
            var version = (byte)0x05; // SOCKS version 5
            var command = (byte)0x01; // CONNECT

            var rsv = (byte)0x00; // RESERVED
            var fqdnType = (byte)0x03;

            // Example: "host.example" is 12 bytes, which gives the header {5, 1, 0, 3, 12}; the
            // one-byte length field limits names to 255 bytes.
            var connectRequestHeaderBytes = new[] { version, command, rsv, fqdnType, (byte)destinationHostBytes.Length };
            // The port goes in network byte order: 443 gives {0x01, 0xBB}, since 443 >> 8 is 1 and
            // 443 & 0xFF is 187.
            var connectRequestPortBytes = new[] { (byte)((destinationPort >> 8) & 0xFF), (byte)(destinationPort & 0xFF) };

            Write(connectRequestHeaderBytes);
            Write(destinationHostBytes);
            Write(connectRequestPortBytes);
            Flush();

            ReceiveConnectReply();
        }

        private void ReceiveConnectReply()
        {
            // Reads VER, REP, RSV and ATYP; only REP and ATYP are checked.
            var response = ReadBytes(4, () => new Socks5RedirectionException(destinationHost, destinationPort, Socks5Exception.PREMATURE_EOF));
            // REP 0 means success. Codes 2 to 6 become a Socks5RedirectionException naming the
            // destination, while 1, 7, 8 and unknown codes become a plain Socks5Exception.
            if (response[1] != 0)
            {
                switch (response[1])
                {
                    case 1: // General SOCKS server failure
                        throw new Socks5Exception(Socks5Exception.GENERAL_SERVER_FAILURE);
                    case 2: // Connection forbidden by ruleset
                        throw new Socks5RedirectionException(destinationHost, destinationPort, Socks5Exception.RULESET_PROHIBITS);
                    case 3: // Network unreachable
                        throw new Socks5RedirectionException(destinationHost, destinationPort, Socks5Exception.NETWORK_UNREACHABLE);
                    case 4: // Host unreachable
                        throw new Socks5RedirectionException(destinationHost, destinationPort, Socks5Exception.HOST_UNREACHABLE);
                    case 5: // Connection refused
                        throw new Socks5RedirectionException(destinationHost, destinationPort, Socks5Exception.CONNECTION_REFUSED);
                    case 6: // Time-to-live expired
                        throw new Socks5RedirectionException(destinationHost, destinationPort, Socks5Exception.TTL_EXPIRED);
                    case 7: // Command not supported
                        throw new Socks5Exception(Socks5Exception.UNSUPPORTED_COMMAND);
                    case 8: // Address type not supported
                        throw new Socks5Exception(Socks5Exception.UNSUPPORTED_ADDRESS_TYPE);
                    default:
                        throw new Socks5Exception(Socks5Exception.GENERAL_SERVER_FAILURE);
                }
            }

            var atyp = response[3];

            switch (atyp)
            {
                case 1: // IPv4 address
                    var ipv4Bytes = ReadBytes(4); // IPv4 = 4 x byte
                    boundHostName = string.Empty;
                    for (var i = 0; i < ipv4Bytes.Length; i++)
                        boundHostName += ipv4Bytes[i] + ((i < ipv4Bytes.Length - 1) ? "." : string.Empty);
                    break;

                case 3: // Domain name
                    // The name length is one byte read straight from the stream, where -1 signals
                    // end of stream.
                    var domainLength = this.impl.Stream.ReadByte();
                    if (domainLength == -1)
                        throw new Socks5Exception(Socks5Exception.PREMATURE_EOF);
                    var domainNameBytes = ReadBytes(domainLength); // Domain Name (DOMAINLENGTH byte specified above)
                    boundHostName = Encoding.GetString(domainNameBytes);
                    break;

                default:
                // IPv6 and unknown address types throw before the rest of the reply is read.
                case 4: // IPv6 addresses are not currently supported
                    throw new Socks5Exception(Socks5Exception.UNSUPPORTED_ADDRESS_TYPE);
            }

            // The two bound-port bytes are read so the stream is left at the first byte of
            // tunnelled data.
            var boundHostPortBytes = ReadBytes(2); // Port for proxy to bind to
        }

        private void Write(byte[] buffer)
        {
            impl.Stream.Write(buffer, 0, buffer.Length);
        }

        private void Flush()
        {
            this.impl.Stream.Flush();
        }

        /// <summary>
        /// A single Read must return all byteCount bytes. A shorter read throws the caller's
        /// exception if one is given, or PREMATURE_EOF if not.
        /// </summary>
        private byte[] ReadBytes(int byteCount, Func<Exception> exceptionCreator = null)
        {
            var readBuffer = new byte[byteCount];
            var actualByteCount = this.impl.Stream.Read(readBuffer, 0, readBuffer.Length);
            if (actualByteCount != readBuffer.Length)
            {
                throw exceptionCreator != null
                    ? exceptionCreator()
                    : new Socks5Exception(Socks5Exception.PREMATURE_EOF);
            }

            return readBuffer;
        }
    }
}
