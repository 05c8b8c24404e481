/*
 * Carries one XML request and its response over an ObrotroHttpStream. initializeTransport must run
 * first. It checks that the target host can be seen, then opens the stream either straight to the
 * server (http or https) or through an ssl relay. Every later send and receive uses the pnStream
 * it sets. A send marshals the message to UTF-8, writes HTTP headers whose content length is the
 * byte count, writes the body and flushes. A receive reads the HTTP headers, skipping interim 100
 * responses, then parses the XML body from the same stream, and the sync and async paths do the
 * same steps in the same order.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.core.xmlclient.io;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.util;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using Obrotro.DeliveryServices.Diagnostics;
using com.obrotro.xml.rt;
using Private.Logging;

namespace com.obrotro.wing.core.xmlclient.transactions
{
    /// <summary>
    /// Sends XML requests over a ObrotroHttpStream. The transport value selects direct http or
    /// https, or ssl through a relay; any other value creates no stream.
    /// </summary>
    class CtxTransactionTransport : TransactionTransport
    {
        private static readonly Tracer Tracer = WingTraceHelper.NetworkTracer;
        /// <summary>
        /// Shared UTF-8 encoder for every request body; the byte count it produces becomes the
        /// Content-Length header.
        /// </summary>
        private static readonly Encoding encoding = new UTF8Encoding(false);
        /// <summary>
        /// Set only by initializeTransport and still null if transport is none of http, https or
        /// ssl; closeStream checks for that, while the send and receive methods dereference it and
        /// so need initializeTransport to have run.
        /// </summary>
        private ObrotroHttpStream pnStream;

        public CtxTransactionTransport()
        {
            Tracer.WriteVerbose("CtxTransactionTransport.ctor()");
        }

        protected internal override void initializeTransport()
        {
            Tracer.WriteVerbose("CtxTransactionTransport.initializeTransport()");

            // The comparison ignores case, so "HTTPS" also lands here, and the https flag passed
            // below is decided the same way.
            if (transport.EqualsIgnoreCase("http") || transport.EqualsIgnoreCase("https"))
            {
                try
                {
                    CheckHostVisible(ObrotroServer);
                }
                catch (Exception e)
                {
                    // Any failure of the visibility check is traced and replaced by an UnknownHost
                    // WireException naming the server, so callers get one error id whatever the
                    // underlying exception was.
                    TraceSuppressableError(Tracer, "initializeTransport: exception=", e);

                    throw new WireException(WireException.ErrorId_UnknownHost, ObrotroServer);
                }

                // The fourth argument is true only for https; both direct cases connect to
                // ObrotroServer on obrotroServerTcpPort.
                pnStream = new ObrotroHttpStream(ioConfig, ObrotroServer, obrotroServerTcpPort, transport.EqualsIgnoreCase("https"),
                                                 SuppressErrors);
            }
            else if (transport.EqualsIgnoreCase("ssl"))
            {
                // A relayed connection cannot be made without a relay host, so a missing sslServer
                // is reported as an internal error rather than a wire error.
                if (sslServer == null)
                {
                    throw new InternalException(InternalException.ErrorId_InternalError);
                }

                try
                {
                    CheckHostVisible(sslServer);
                }
                catch (Exception e)
                {
                    TraceSuppressableError(Tracer, "initializeTransport: exception=", e);

                    // A failed check here names the relay, not the final server, through the
                    // UnknownRelayServer id.
                    throw new WireException(WireException.ErrorId_UnknownRelayServer, sslServer);
                }

                // The relayed stream still targets ObrotroServer and its port, with sslServer and
                // sslServerTcpPort as the hop in between.
                pnStream = new ObrotroHttpStream(ioConfig, ObrotroServer, obrotroServerTcpPort, sslServer, sslServerTcpPort, SuppressErrors);
            }
        }

        public override void closeStream(bool bDestroyConnection)
        {
            // Lets closeStream be called when no stream was ever created.
            if (pnStream != null)
            {
                pnStream.close(bDestroyConnection);
            }
        }

        private void GenerateRequestPacket(XmlMarshall marshaller, XmlMessage request)
        {
            String messageText = marshaller.MarshallMessageUTF8(request,
                GetVerboseTracerAction(Tracer, "Sent XML Message to server " + ObrotroServer + " :\r\n{0}"));

            // The length is taken from the encoded bytes, not the string, because they differ for
            // multi-byte characters: "é" is one char but two bytes.
            var messageBytes = encoding.GetBytes(messageText);
            // Headers go first because the body follows them directly on the same output stream.
            sendTransportHeaders(messageBytes.Length);
            pnStream.outStream.WriteArray(messageBytes);
        }

        protected internal override void sendRequestPacket(XmlMarshall marshaller, XmlMessage request, AccessToken accessToken)
        {
            GenerateRequestPacket(marshaller, request);
            // Nothing in GenerateRequestPacket flushes, so this call is what ends the send step.
            pnStream.outStream.Flush();
        }

        protected internal override async Task sendRequestPacketAsync(XmlMarshall marshaller, XmlMessage request, AccessToken accessToken)
        {
            GenerateRequestPacket(marshaller, request);
            // Only the flush is awaited; the packet is built and written synchronously.
            await pnStream.outStream.FlushAsync();
        }

        public override XmlMessage receiveResponsePacketImpl(XmlMarshall marshaller)
        {
            // The headers must be consumed first, since the parser is given the same inStream and
            // starts reading where the headers ended.
            receiveTransportHeaders();

            // A new wrapper is made for each response, with SuppressErrors passed on as when the
            // stream was created.
            var charlotteXmlInputStream = new CharlotteXmlInputStream(pnStream.inStream, SuppressErrors);
            return marshaller.ParseXmlStream(charlotteXmlInputStream,
                GetVerboseTracerAction(Tracer, "Received XML message from server " + ObrotroServer + " :\r\n{0}"));
        }

        public override async Task<XmlMessage> receiveResponsePacketImplAsync(XmlMarshall marshaller)
        {
            await receiveTransportHeadersAsync();

            var charlotteXmlInputStream = new CharlotteXmlInputStream(pnStream.inStream, SuppressErrors);

            var response = await marshaller.ParseXmlStreamAsync(
                charlotteXmlInputStream,
                GetVerboseTracerAction(Tracer, "Received XML message from server " + ObrotroServer + " :\r\n{0}")
            );

            return response;
        }

        private void sendTransportHeaders(int contentLength)
        {
            // The Host header names the final server even on the ssl relay path, and KeepAlive is
            // always requested.
            var req = new HttpRequestPacket(pnStream.outStream, false)
            {
                RequestURI = servicePath,
                ContentType = HttpPacket.HTTP_CONTENTTYPE_CHARLOTTE,
                ContentLength = contentLength,
                Host = getHostAndPortString(ObrotroServer, obrotroServerTcpPort),
                KeepAlive = true,
                CustomHeaders = CustomHeaders
            };

            req.writeHeaders();
        }

        private string getHostAndPortString(string obrotroServer, int tcpPort)
        {
            // isDefaultPort comes from the base transport; when it is set the port is left out of
            // the Host value.
            if (isDefaultPort) {
                return obrotroServer;
            }

            // A colon in the host marks an IPv6 literal, which must be bracketed: "::1" with port
            // 8080 gives "[::1]:8080", while "srv" gives "srv:8080".
            var format = obrotroServer.Contains(":") ? "[{0}]:{1}" : "{0}:{1}";
            return string.Format(format, obrotroServer, tcpPort);
        }

        private void receiveTransportHeaders()
        {
            var httpResponse = new HttpResponsePacket(pnStream.inStream);

            // Each call reads one response's headers; after a 100 Continue the real response
            // follows on the same stream, so the loop reads again until another status arrives.
            httpResponse.ProcessHeaders();

            // if the status is 100(continue), the connection will remain open
            while (httpResponse.IsStatusContinue())
            {
                httpResponse.ProcessHeaders();
            }

            // A server-announced close is logged and the stream is marked through destroyOnClose;
            // this runs before the status check, so it applies to error responses too.
            if (httpResponse.GetCloseConnection())
            {
                WingPrivateLogger.LogUnexpectedClosedConnection();
                pnStream.destroyOnClose();
            }

            if (!httpResponse.IsStatusOk())
            {
                // Any final status other than OK is handed to handleHttpErrorPacket with its
                // status and reason phrase, before any XML is read.
                handleHttpErrorPacket(httpResponse.Status, httpResponse.GetReasonPhrase());
            }
        }

        private async Task receiveTransportHeadersAsync()
        {
            // Same steps and order as receiveTransportHeaders, with each header read awaited.
            var httpResponse = new HttpResponsePacket(pnStream.inStream);

            await httpResponse.ProcessHeadersAsync();

            // if the status is 100(continue), the connection will remain open
            while (httpResponse.IsStatusContinue())
            {
                await httpResponse.ProcessHeadersAsync();
            }

            if (httpResponse.GetCloseConnection())
            {
                WingPrivateLogger.LogUnexpectedClosedConnection();
                pnStream.destroyOnClose();
            }

            if (!httpResponse.IsStatusOk())
            {
                handleHttpErrorPacket(httpResponse.Status, httpResponse.GetReasonPhrase());
            }
        }
    }
}
