/*
 * Sends an XML request to a server as an HTTP 1.1 POST and parses the XML reply, in both blocking
 * and Task-based forms. initializeTransport accepts only the http and https transports and checks
 * that the server host can be reached. A send method marshals the message to UTF-8 bytes, may
 * impersonate the Windows identity carried by the access token, writes the body, and keeps the
 * HttpWebRequest in a field. The matching receive method reads the response of that stored
 * request, so each receive must follow a send on the same instance. Network failures become
 * WireException, and HTTP error statuses go to handleHttpErrorPacket.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.util;
using com.obrotro.xml.rt;

namespace com.obrotro.wing.core.xmlclient.transactions
{
    /// <summary>
    /// This class encapsulates HTTP post functionality.
    /// </summary>
    internal class DotNetTransactionTransport : TransactionTransport
    {
        /// <summary>
        /// Chooses integrated mode for this instance; the only constructor always overwrites this
        /// initializer, and each send also needs a token (and, for credentials, a WindowsToken)
        /// before integrated handling applies.
        /// </summary>
        private readonly bool useIntegratedUrl = true;
        private static readonly Tracer Tracer = WingTraceHelper.NetworkTracer;

        public  DotNetTransactionTransport(bool useIntegratedUrl)
        {
            Tracer.WriteVerbose("DotNetTransactionTransport.ctor() Integrated {0}", useIntegratedUrl);
            this.useIntegratedUrl = useIntegratedUrl;
        }

        protected internal override void initializeTransport()
        {
            setRequestURL(useIntegratedUrl);

            // The comparison ignores case, so "HTTPS" or "Http" are accepted as well.
            if (Strings.EqualsIgnoreCase(transport, "http")
                || Strings.EqualsIgnoreCase(transport, "https"))
            {
                try
                {
                    // Any exception from the host check, not only a lookup failure, is traced and
                    // replaced by a WireException naming the server, so callers never see the
                    // original exception type.
                    CheckHostVisible(ObrotroServer);
                }
                catch (Exception ex)
                {
                    TraceSuppressableError(Tracer, "initializeTransport: exception={0}", ex);
                    throw new WireException("UnknownHost", ObrotroServer);
                }
            }
            else
            {
                // Any transport other than http or https is reported as an internal error rather
                // than a network one.
                throw new InternalException(InternalException.ErrorId_InternalError);
            }
        }

        /// <summary>
        /// Built without a byte order mark; GetBytes returns only the encoded characters, so the
        /// byte count used for ContentLength matches exactly what is written.
        /// </summary>
        private static readonly UTF8Encoding encoding = new UTF8Encoding(false);
        public static readonly string HTTP_CONTENTTYPE_CHARLOTTE = "text/xml";

        /// <summary>
        /// Set by every send and read by the next receive; a second send before that receive
        /// replaces it, and the first response can no longer be read.
        /// </summary>
        HttpWebRequest request;

        /// <summary>
        /// Sends XmlRequest using HTTP POST
        /// </summary>
        protected internal override void sendRequestPacket(XmlMarshall marshaller, XmlMessage xmlRequest, AccessToken accessToken)
        {
            // First URL choice: integrated only when the mode is on and a token is present. It is
            // decided again once credentials are known; for example, integrated mode with a
            // non-Windows token gives true here and false at that later call.
            this.setRequestURL(this.useIntegratedUrl && accessToken != null);

            // The marshaller produces the message text and hands it to the verbose trace action,
            // which logs it under the server name.
            var xmlAsString = marshaller.MarshallMessageUTF8(xmlRequest, GetVerboseTracerAction(Tracer, "Sent XML Message to server " + ObrotroServer + " :\r\n{0}"));
            // Bytes, not characters, go on the wire: a message containing "é" counts that
            // character once but as two bytes, and ContentLength below takes this array's length.
            var xmlArray = encoding.GetBytes(xmlAsString);

            Tracer.WriteInformation("sendRequestPacket: accessToken={0}", accessToken);
            Tracer.WriteInformation("sendRequestPacket: xmlArray length={0}", xmlArray.Length);

            try
            {
                // Receives the impersonation started by GetCredentials; it is declared outside the
                // inner try so the finally can undo it even when request setup or the write
                // throws.
                WindowsImpersonationContext context = null;
                try
                {
                    var credentials = this.GetCredentials(accessToken, ref context);

                    Tracer.WriteVerbose("sendRequestPacket: identity before web request: " + GetCurrentUserName());

                    // Credentials are non-null only for integrated mode with a WindowsToken, so
                    // this call makes the final URL choice.
                    this.setRequestURL(credentials != null);
                    Tracer.WriteVerbose("sendRequestPacket: creating HttpWebRequest for: " + RequestUrl);
                    this.request = (HttpWebRequest)WebRequest.Create(RequestUrl);
                    this.request.ProtocolVersion = new System.Version(1, 1);
                    this.request.Method = "POST";
                    this.request.ContentType = HTTP_CONTENTTYPE_CHARLOTTE;
                    this.request.KeepAlive = true;
                    // Must equal the number of bytes written to the request stream below.
                    this.request.ContentLength = xmlArray.Length;
                    // Extra headers are added before the request stream is opened, because
                    // HttpWebRequest does not allow header changes after that point.
                    if (this.CustomHeaders != null && this.CustomHeaders.Length > 0)
                    {
                        foreach (var header in this.CustomHeaders)
                        {
                            this.request.Headers.Add(header);
                        }
                    }

                    if (credentials != null)
                    {
                        this.request.Credentials = credentials;
                    }

                    // The stream is opened and written inside the impersonation scope, so any
                    // default credentials attached above belong to the impersonated identity.
                    using (var requestStream = this.request.GetRequestStream())
                    {
                        requestStream.Write(xmlArray, 0, xmlArray.Length);
                        requestStream.Flush();
                    }
                }
                finally
                {
                    // Impersonation is reverted and released on every path, success or exception,
                    // so the thread is back on its own identity before this method returns.
                    if (context != null)
                    {
                        context.Undo();
                        context.Dispose();
                    }
                }
            }
            catch (WebException ex)
            {
                TraceSuppressableError(DotNetTransactionTransport.Tracer, "sendRequestPacket: exception=", ex);
                // Only WebException is translated, and every such failure is reported as
                // ConnectionRefused with the server and port, whatever its actual status; other
                // exception types propagate unchanged.
                throw new WireException("ConnectionRefused", ObrotroServer, obrotroServerTcpPort);
            }

            // Traced after the finally has run, so it shows the identity once any impersonation
            // has been undone.
            Tracer.WriteVerbose("sendRequestPacket: identity after web request: " + GetCurrentUserName());
        }

        /// <summary>
        /// Asychronously sends XmlRequest using HTTP POST
        /// </summary>
        protected internal override async Task sendRequestPacketAsync(XmlMarshall marshaller, XmlMessage xmlRequest, AccessToken accessToken)
        {
            // Repeats the blocking sender's URL, marshalling and credential steps, but awaits the
            // stream open, the write and the flush.
            this.setRequestURL(this.useIntegratedUrl && accessToken != null);

            var xmlAsString = marshaller.MarshallMessageUTF8(xmlRequest, GetVerboseTracerAction(Tracer, "Sent XML Message to server " + this.ObrotroServer + " :\r\n{0}"));
            var xmlArray = encoding.GetBytes(xmlAsString);

            Tracer.WriteInformation("sendRequestPacket: accessToken={0}", accessToken);
            Tracer.WriteInformation("sendRequestPacket: xmlArray length={0}", xmlArray.Length);

            try
            {
                WindowsImpersonationContext context = null;
                try
                {
                    var credentials = this.GetCredentials(accessToken, ref context);

                    Tracer.WriteVerbose("sendRequestPacket: identity before web request: " + GetCurrentUserName());

                    this.setRequestURL(credentials != null);
                    Tracer.WriteVerbose("sendRequestPacket: creating HttpWebRequest for: " + this.RequestUrl);
                    this.request = (HttpWebRequest)WebRequest.Create(this.RequestUrl);
                    this.request.ProtocolVersion = new System.Version(1, 1);
                    this.request.Method = "POST";
                    this.request.ContentType = HTTP_CONTENTTYPE_CHARLOTTE;
                    this.request.KeepAlive = true;
                    this.request.ContentLength = xmlArray.Length;

                    if (credentials != null)
                    {
                        this.request.Credentials = credentials;
                    }

                    using (var requestStream = await this.request.GetRequestStreamAsync())
                    {
                        await requestStream.WriteAsync(xmlArray, 0, xmlArray.Length);
                        await requestStream.FlushAsync();
                    }
                }
                finally
                {
                    // Undone in the finally on every path, as in the blocking sender.
                    if (context != null)
                    {
                        context.Undo();
                        context.Dispose();
                    }
                }
            }
            catch (WebException ex)
            {
                TraceSuppressableError(DotNetTransactionTransport.Tracer, "sendRequestPacket: exception=", ex);
                throw new WireException("ConnectionRefused", ObrotroServer, obrotroServerTcpPort);
            }

            Tracer.WriteVerbose("sendRequestPacket: identity after web request: " + GetCurrentUserName());
        }

        /// <summary>
        /// Impersonates only when integrated mode is on and the token is a WindowsToken. It then
        /// returns the context through the ref parameter for the caller to undo and returns
        /// CredentialCache.DefaultCredentials, the credentials of the current, now impersonated,
        /// security context. In every other case context is left as it was and null is returned, so
        /// the request carries no credentials.
        /// </summary>
        private ICredentials GetCredentials(AccessToken accessToken, ref WindowsImpersonationContext context)
        {
            ICredentials credentials = null;

            if (this.useIntegratedUrl && accessToken is WindowsToken)
            {
                var windowsToken = (WindowsToken)accessToken;
                // Skips the extra identity lookup when verbose tracing is off.
                if(Tracer.TraceVerbose)
                {
                    Tracer.WriteVerbose("sendRequestPacket: identity before impersonation: {0}", GetCurrentUserName());
                }
                context = windowsToken.WindowsIdentity.Impersonate();
                credentials = CredentialCache.DefaultCredentials;
            }

            return credentials;
        }

        /// <summary>
        /// Used only for trace messages; returns an empty string when GetCurrent gives null.
        /// </summary>
        private static string GetCurrentUserName()
        {
            var user = WindowsIdentity.GetCurrent();
            if (user == null)
            {
                return "";
            }
            else
            {
                return user.Name;
            }
        }

        /// <summary>
        /// Reads response from HTTP post response
        /// </summary>
        public override XmlMessage receiveResponsePacketImpl(XmlMarshall marshaller)
        {
            // Works on the request stored by the preceding send. The message stays null unless
            // parsing completes.
            XmlMessage messageReceived = null;
            WebResponse response = null;
            Stream stream = null;
            try
            {
                // HttpWebRequest raises WebException for error statuses, so a 4xx or 5xx reply
                // reaches the catch block instead of the parser.
                response = this.request.GetResponse();
                stream = response.GetResponseStream();
                messageReceived = marshaller.ParseXmlStream(stream, GetVerboseTracerAction(Tracer, "Received XML message from server " + this.ObrotroServer + " :\r\n{0}"));
            }
            catch (WebException ex)
            {
                // ProtocolError means a reply arrived with an error status; for example a 500 is
                // passed on as the number 500 with its description. For any other status, such as
                // a timeout or a refused connection, nothing is thrown here and the method returns
                // null.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    // An error response that is not an HttpWebResponse has no status code to
                    // report, so it becomes an internal error.
                    if (ex.Response is HttpWebResponse)
                    {
                        var httpResponse = (HttpWebResponse)ex.Response;

                        TraceSuppressableError(DotNetTransactionTransport.Tracer, "receiveResponsePacketImpl: status code={0}, description={1}", httpResponse.StatusCode, httpResponse.StatusDescription);

                        handleHttpErrorPacket((int)httpResponse.StatusCode, httpResponse.StatusDescription);
                    }
                    else
                    {
                        //there is something wrong with WebRequest library here
                        throw new InternalException(InternalException.ErrorId_InternalError);
                    }
                }
            }
            finally
            {
                // The stream is closed before the response; an IOException from the stream close
                // is ignored so the response still gets closed.
                try
                {
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
                catch (IOException)
                {
                    //ignore, probably because underlying stream already closed.
                }
                if (response != null)
                {
                    response.Close();
                }
            }

            // Either the parsed message, or null when a WebException ended the read and nothing
            // was thrown.
            return messageReceived;
        }

        /// <summary>
        /// Asynchronously reads response from HTTP post response 
        /// </summary>
        public override async Task<XmlMessage> receiveResponsePacketImplAsync(XmlMarshall marshaller)
        {
            // Same handling as the blocking reader, with awaited response retrieval and parsing.
            XmlMessage messageReceived = null;
            WebResponse response = null;
            Stream stream = null;
            try
            {
                response = await this.request.GetResponseAsync();
                stream = response.GetResponseStream();
                messageReceived = await marshaller.ParseXmlStreamAsync(stream, GetVerboseTracerAction(Tracer, "Received XML message from server " + this.ObrotroServer + " :\r\n{0}"));
            }
            catch (WebException ex)
            {
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    // An as-cast with a null check, equivalent to the is-test and cast in the
                    // blocking reader.
                    var httpResponse = ex.Response as HttpWebResponse;

                    if (httpResponse != null)
                    {
                        TraceSuppressableError(DotNetTransactionTransport.Tracer, "receiveResponsePacketImpl: status code={0}, description={1}", httpResponse.StatusCode, httpResponse.StatusDescription);

                        handleHttpErrorPacket((int)httpResponse.StatusCode, httpResponse.StatusDescription);
                    }
                    else
                    {
                        //there is something wrong with WebRequest library here
                        throw new InternalException(InternalException.ErrorId_InternalError);
                    }
                }
            }
            finally
            {
                try
                {
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
                catch (IOException)
                {
                    //ignore, probably because underlying stream already closed.
                }
                if (response != null)
                {
                    response.Close();
                }
            }

            return messageReceived;
        }

        /// <summary>
        /// Nothing to release: each receive method closes its own stream and response, and the flag
        /// is ignored.
        /// </summary>
        public override void closeStream(Boolean bDestroyConnection)
        {
            //nothing to do here
        }
    }
}
