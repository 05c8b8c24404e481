using System;
using System.ComponentModel;
using System.Net;
using System.Threading.Tasks;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.util;
using com.obrotro.xml.rt;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

namespace com.obrotro.wing.core.xmlclient.transactions
{
    /// <summary>
    /// One connection to an XML service. initialize must run before any send. ParsedTransaction
    /// sets CustomHeaders after initialize, and before the first packet is sent.
    /// </summary>
    public abstract class TransactionTransport
    {
        protected IOConfig ioConfig;

        /// <summary>
        /// The original transport protocol as configured by the caller.
        /// </summary>
        protected String transport;
        
        /// <summary>
        /// The original Obrotro port as configured by the caller.
        /// </summary>
        protected int obrotroServerTcpPort;

        /// <summary>
        /// The original NFuse service path as configured by the caller. 
        /// </summary>
        protected String servicePath;

        /// <summary>
        /// The original integrated service path as configured by the caller.
        /// </summary>
        protected String integratedServicePath;

        /// <summary>
        /// The SSL gateway host to use instead of the Obrotro server,
        /// if SSL offload is being used.
        /// </summary>
        protected String sslServer;

        /// <summary>
        /// The SSL gateway port to use instead of the Obrotro server,
        /// if SSL offload is being used.
        /// </summary>
        protected int sslServerTcpPort;

        /// <summary>
        /// True only for http on port 80 or https on port 443. The "ssl" transport is never the
        /// default.
        /// </summary>
        protected bool isDefaultPort;

        public string ObrotroServer { get; protected set; }

        public string RequestUrl { get; protected set; }

        /// <summary>
        /// Each entry has the form "Name:value", split on ':' by the code that writes it.
        /// </summary>
        public string[] CustomHeaders { get; set; }

        public bool SuppressErrors { get; set; }

        protected string serviceUrl;

        protected abstract internal void initializeTransport();

        protected abstract internal void sendRequestPacket(XmlMarshall marshaller, XmlMessage request, AccessToken accessToken);

        protected abstract internal Task sendRequestPacketAsync(XmlMarshall marshaller, XmlMessage request, AccessToken accessToken);

        /// <summary>
        /// Read the response packet(s) from the network and translate it into
        /// the appropriate message object.
        /// </summary>
        /// 
        /// <param name="marshaller">
        /// Knows how to translate the input stream from the server into message
        /// objects.  Depending on the transport used, the response packets may
        /// contain a header.  This marshaller is responsible for detecting the
        /// presence of the header, stripping it, and figuring out what class of
        /// response we're dealing with.
        /// </param>
        /// 
        /// <returns>
        /// The response packet translated into its message object representation.
        /// </returns>
        public abstract XmlMessage receiveResponsePacketImpl(XmlMarshall marshaller);

        public abstract Task<XmlMessage> receiveResponsePacketImplAsync(XmlMarshall marshaller);

        /// <summary>
        /// Close any resources associated with the response packet we're about
        /// to read.
        /// </summary>
        public abstract void closeStream(bool bDestroyConnection);

        protected void CheckHostVisible(String hostAddress)
        {
            Dns.GetHostAddresses(ObrotroServer);
        }

        protected void setRequestURL(bool isIntegrated)
        {
            if (transport == null)
            {
                throw new InvalidOperationException("Transport cannot be null. Make sure transport is properly initialized.");
            }

            // A service URL, when one is present, is used as it is. Otherwise the URL is built
            // from the parts.
            RequestUrl = !String.IsNullOrEmpty(serviceUrl)
                ? serviceUrl
                : CreateRequestUrl(transport, ObrotroServer, obrotroServerTcpPort, isIntegrated ? integratedServicePath : servicePath);
        }

        public static string CreateRequestUrl(string transport, string server, int port, string path)
        {
            // && binds tighter than ||, so this reads as (http and 80) or (https and 443).
            bool isDefaultPort = Strings.EqualsIgnoreCase("http", transport)
                                 && (port == 80)
                                 || Strings.EqualsIgnoreCase("https", transport) && port == 443;

            string url = transport.ToLower() + "://" + server;
            // include the ":port" only if it's not the default port for the selected protocol
            if (!isDefaultPort)
                url = url + ":" + port;

            url = url + path;
            
            return url;
        }

        internal void initialize(IOConfig ioConfig, String transport, String obrotroServer, int obrotroServerTcpPort, String servicePath,
            String integratedServicePath, String sslServer, int sslServerTcpPort, string serviceUrl)
        {
            this.ioConfig = ioConfig;

            // When a service URL is given, its scheme, host, port and path-with-query replace the
            // separate fields.
            if (!string.IsNullOrEmpty(serviceUrl))
            {
                // When using service URL, we do not expect port or path to be provided.
                Uri resolvedServiceUri;
                // Only absolute http or https URLs are accepted. Anything else is an internal
                // error that carries the URL.
                if (!Uri.TryCreate(serviceUrl, UriKind.Absolute, out resolvedServiceUri) ||
                    (resolvedServiceUri.Scheme != Uri.UriSchemeHttp && resolvedServiceUri.Scheme != Uri.UriSchemeHttps))
                {
                    throw new InternalException(InternalException.ErrorId_InternalError, serviceUrl);
                }

                this.transport = resolvedServiceUri.Scheme.ToUpperInvariant();
                this.ObrotroServer = resolvedServiceUri.Host;
                this.obrotroServerTcpPort = resolvedServiceUri.Port;
                this.servicePath = resolvedServiceUri.PathAndQuery;

                this.serviceUrl = serviceUrl;
            }
            else
            {
                this.transport = transport;
                this.ObrotroServer = obrotroServer;
                this.obrotroServerTcpPort = obrotroServerTcpPort;
                this.servicePath = servicePath;
                // setRequestURL() uses the serviceUrl to initialize RequestUrl.
                this.serviceUrl = null;
            }
            if (!Strings.EqualsIgnoreCase("http", transport) 
                && !Strings.EqualsIgnoreCase("ssl", transport)
                && !Strings.EqualsIgnoreCase("https", transport))
            {
                throw new InternalException(InternalException.ErrorId_InternalError, transport);
            }
            this.isDefaultPort = (Strings.EqualsIgnoreCase("http", transport) && obrotroServerTcpPort == 80)
                                 || (Strings.EqualsIgnoreCase("https", transport) && obrotroServerTcpPort == 443);
            this.integratedServicePath = integratedServicePath;
            this.sslServer = sslServer;
            this.sslServerTcpPort = sslServerTcpPort;
            // The request URL always uses the non-integrated path here. This has to run before
            // initializeTransport, which runs last, so every field is set by then.
            setRequestURL(false);
            this.initializeTransport();
        }


        /// <summary>
        /// Reads the response packet in async and performs message validity checks
        /// </summary>
        /// <param name="marshaller"></param>
        /// <returns></returns>
        internal async Task<XmlMessage[]> receiveResponsePacketAsync(XmlMarshall marshaller)
        {
            // Same checks as the synchronous read.
            var result =  await this.receiveResponsePacketImplAsync(marshaller);

            XmlMessage[] responseMessages = ParseMessage(marshaller, result);
            return responseMessages;
        }


        /// <summary>
        /// Reads the response packet and performs message validity checks
        /// </summary>
        /// <param name="marshaller"></param>
        /// <returns></returns>
        internal XmlMessage[] receiveResponsePacket(XmlMarshall marshaller)
        {
            XmlMessage result = this.receiveResponsePacketImpl(marshaller);

            XmlMessage[] responseMessages = ParseMessage(marshaller, result);
            return responseMessages;
        }

        /// <summary>
        /// Checks if the expected message is received or if an exception occurred while parsing
        /// </summary>
        /// <param name="marshaller"></param>
        /// <param name="messageReceived"></param>
        /// <returns></returns>
        private XmlMessage[] ParseMessage(XmlMarshall marshaller, XmlMessage messageReceived)
        {
            // Slot 0 holds the single message and slot 1 is always null here. The array is sized
            // to 2 for callers that expect a second packet.
            var responseMessages =  new XmlMessage[2]; // some scenarios have more than 1 response packet

            if (messageReceived != null)
            {
                responseMessages[0] = messageReceived;
                responseMessages[1] = null;
            }
            else
            {
                Exception parserException = marshaller.GetLastParserException();
                TraceSuppressableError(WingTraceHelper.NetworkTracer, "receiveResponsePacket: LastParserException = {0}", parserException);

                // A null message means parsing failed. Both ids thrown here count as recoverable,
                // so the send loop retries them.
                if (parserException == null)
                {
                    throw new WireException("XmlParserErrorGeneric");
                }
                // Badly formed XML is kept apart from other parser failures so it has its own
                // error id.
                if (parserException is System.Xml.XmlException)
                {
                    throw new WireException("XmlParserErrorBadXml");
                }
                throw new WireException("XmlParserErrorGeneric");
            }

            return responseMessages;
        }

        internal void closeStream()
        {
            // Closes without destroying the connection, so a pooled socket can be reused.
            closeStream(false);
        }

        /// <summary>
        /// Always throws. 404, 405, 406, 409, 411, 413 and 503 get their own error ids, and every
        /// other status maps to "HttpErrorPacket". None of these ids is retried by the send loops.
        /// </summary>
        internal void handleHttpErrorPacket(int httpErrorStatus, string httpReasonPhrase)
        {
            WingTraceHelper.NetworkTracer.WriteInformation("httpErrorStatus={0}", httpErrorStatus);

            switch (httpErrorStatus)
            {
                case 404:
                    throw new WireException(
                        "HttpErrorPacket404",
                        new object[] { httpErrorStatus, httpReasonPhrase });

                case 405:
                    throw new WireException(
                        "HttpErrorPacket405",
                        new object[] { httpErrorStatus, httpReasonPhrase });

                case 406:
                    throw new WireException(
                        "HttpErrorPacket406",
                        new object[] { httpErrorStatus, httpReasonPhrase });

                case 409:
                    throw new WireException(
                        "HttpErrorPacket409",
                        new object[] { httpErrorStatus, httpReasonPhrase });

                case 411:
                    throw new WireException(
                        "HttpErrorPacket411",
                        new object[] { httpErrorStatus, httpReasonPhrase });

                case 413:
                    throw new WireException(
                        "HttpErrorPacket413",
                        new object[] { httpErrorStatus, httpReasonPhrase });

                case 503:
                    throw new WireException(
                        "HttpErrorPacket503",
                        new object[] { httpErrorStatus, httpReasonPhrase });

                default:
                    throw new WireException(
                        "HttpErrorPacket",
                        new object[] { httpErrorStatus, httpReasonPhrase });
            }
        }
        protected void TraceSuppressableError(Tracer tracer, [Localizable(false)] string message, params object[] args)
        {
            if (SuppressErrors)
            {
                tracer.WriteVerbose(message, args);
            }
            else
            {
                tracer.WriteError(message, args);
            }
        }

        protected Action<String> GetVerboseTracerAction(Tracer tracer, string prefix)
        {
            // Returns null when verbose tracing is off, so callers must check for null before
            // calling it. This saves building trace text that would be thrown away.
            if (!tracer.TraceVerbose)
            {
                return null;
            }

            return xmlContent =>
                {
                    tracer.WriteVerbose(prefix, xmlContent);
                };
        }
    }
}
