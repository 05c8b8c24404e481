/*
 * Base class for transactions that send one XML request to a server and read back the reply; a
 * subclass implements TransactImpl (and optionally TransactImplAsync) and supplies the protocol
 * marshaller, while this class builds the request URL, transport and headers. Each
 * sendAndReceiveXmlMessage call creates a fresh transport, attaches custom headers, then sends and
 * receives in a retry loop bounded by requestLimitCount, re-creating the marshaller and possibly
 * the transport after recoverable wire errors. Transact and TransactAsync wrap the subclass work,
 * log failures and always close the transport stream in a finally block. Two static values are
 * shared by all instances: a lazily computed cloud-server flag and a cached user-agent header
 * string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

using com.obrotro.authentication.tokens;
using com.obrotro.wing.core.xmlclient.transactions.nfuse;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.util;
using com.obrotro.xml.rt;

using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Helpers;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

using Private.XML_Protocols.xmlclient;

namespace com.obrotro.wing.core.xmlclient.transactions
{
    /// <summary>
    /// Instances hold per-call state (trTransport, marshaller, requestClass) that is overwritten on
    /// each send, so one instance is meant to run one transaction at a time.
    /// </summary>
    public abstract class ParsedTransaction
    {
		/// <summary>
		/// Connection settings kept only to be handed to the transport each time
		/// InitializeTransactionTransport builds one.
		/// </summary>
		private readonly string transport;
		private readonly int obrotroServerTcpPort;
		private readonly string servicePath;
		private readonly string integratedServicePath;
		private readonly string sslServer;
		private readonly int sslServerTcpPort;

		protected IOConfig ioConfig;

        private readonly string obrotroServer;
        private readonly string requestingApplication;
        private readonly string serviceUrl;
        /// <summary>
        /// When true, every request carries the validation header built from validationSecret.
        /// </summary>
        private readonly bool validationEnabled;
        private readonly string validationSecret;

        protected XmlMarshall marshaller;
        protected string requestClass;
        /// <summary>
        /// Replaced on every sendAndReceiveXmlMessage call; null until the first send, which is why
        /// RequestUrl and the finally blocks in Transact check it.
        /// </summary>
        private TransactionTransport trTransport;

        /// <summary>
        /// Name of the response field that createErrorInfoFromResponse reads the server's error id
        /// from.
        /// </summary>
        private const string ERROR_ID = "ErrorId";
        private const string HTTP_HEADER_XML_VALIDATION = "X-Obrotro-XmlServiceKey";
        /// <summary>
        /// Headers are passed to the transport as single strings of the form name + ":" + value,
        /// with no space after the colon.
        /// </summary>
        private const string HTTP_HEADER_DELIMITER = ":";
        private const string HTTP_HEADER_VALUE_DELIMITER = "/";
        private const string HTTP_HEADER_TRANSACTION_ID = "Obrotro-TransactionId";
        private const string HTTP_HEADER_USER_AGENT = "Obrotro-UserAgent";
        /// <summary>
        /// The header-building constants make the user-agent value name:role/version/host/address,
        /// where any missing part becomes HTTP_HEADER_DEFAULT_VALUE.
        /// </summary>
        private const string HTTP_HEADER_PRODUCT_ROLE = "StoreFront";
        private const string HTTP_HEADER_DEFAULT_VALUE = "Unknown";

        /// <summary>
        /// Static cache shared by every instance; set only after GetUserAgentHeader builds the full
        /// string without an exception, so a failed attempt is retried on the next call.
        /// </summary>
        private static string ObrotroUserAgentHeader;

        // Lazily-evaluatable IsCloudServer
        private static Lazy<bool> lazyIsCloudServer;

        /// <summary>
        /// Runs once per process before first use of the type, so the lazy flag exists before any
        /// instance reads IsCloudServer.
        /// </summary>
        static ParsedTransaction()
        {
            ResetCloudServerState();
        }

        /// <summary>
        /// Reset the lazy cache of IsCloudServer
        /// </summary>
        private static void ResetCloudServerState(Func<bool> accessor = null)
        {
            // A non-null accessor replaces the default lookup; each call installs a new Lazy,
            // discarding any value already computed. With the default constructor, Lazy<bool> runs
            // the factory once even when several threads read Value together.
            lazyIsCloudServer = new Lazy<bool>(accessor ?? (() =>
            {
                var isCloudServer = ServerInfo.LocalServer.IsCloudServer;
                WingTraceHelper.Tracer.WriteVerbose("[NFuseTransaction] IsCloudServer? {0}", isCloudServer);
                return isCloudServer;
            }));
        }

        /// <summary>
        /// Evaluated on first read and then shared by all instances until ResetCloudServerState is
        /// called again.
        /// </summary>
        protected bool IsCloudServer => lazyIsCloudServer.Value;

        public string RequestUrl
        {
            get
            {
                // Before the first send there is no transport, so callers get null rather than an
                // exception.
                if (trTransport == null)
                {
                    return null;
                }
                return trTransport.RequestUrl;
            }
        }

        public string ObrotroServer
        {
            get
            {
                return obrotroServer;
            }
        }

        public string ServiceUrl
        {
            get
            {
                return serviceUrl;
            }
        }

        public string RequestingApplication
        {
            get
            {
                return requestingApplication;
            }
        }
        /// <summary>
        /// Copied onto the transport when it is created, so a change after a send takes effect for
        /// the transport only on the next send; it also chooses verbose versus error level in
        /// TraceSuppressableError here.
        /// </summary>
        public bool SuppressErrorTracing { get; set; }

        // The number of attempts to initialize transport and send Request
        private int requestLimitCount;

        /// <summary>
        /// The setter uses Interlocked.Exchange, but the retry loops read the field directly on
        /// every iteration, so a change made during a send alters that loop's bound.
        /// </summary>
        public int RequestLimitCount
        {
            get
            {
                return requestLimitCount;
            }
            set
            {
                Interlocked.Exchange(ref requestLimitCount, value);
            }
        }

        /// <summary>
        /// Gets or sets the scope guid to send to ResourceManager.
        /// </summary>
        public string ScopeGuid { get; set; }

        #region Constructors

        /// <summary>
        /// Chains to the main constructor with no integrated service path.
        /// </summary>
        protected ParsedTransaction(IOConfig ioConfig, 
            String transport, 
            String obrotroServer, 
            int obrotroServerTcpPort,
            String servicePath, 
            string scopeGuid,
            string serviceUrl,
            bool validationEnabled, 
            string validationSecret)
            : this(
                ioConfig, 
                transport, 
                obrotroServer, 
                obrotroServerTcpPort, 
                servicePath, 
                null, 
                scopeGuid,
                serviceUrl,
                validationEnabled, 
                validationSecret)
        {
        }

        /// <summary>
        /// Chains onward with no SSL server and SSL port 0.
        /// </summary>
        protected ParsedTransaction(
            IOConfig ioConfig, 
            string transport, 
            string obrotroServer, 
            int obrotroServerTcpPort, 
            string servicePath, 
            string integratedServicePath, 
            string scopeGuid,
            string serviceUrl, 
            bool validationEnabled, 
            string validationSecret)
            : this(
                ioConfig, 
                transport, 
                obrotroServer, 
                obrotroServerTcpPort, 
                servicePath,
                integratedServicePath, 
                null, 
                0, 
                scopeGuid,
                serviceUrl,
                validationEnabled, 
                validationSecret)
        {
        }

        /// <summary>
        /// Chains to the main constructor with no integrated service path but with the given SSL
        /// server and port.
        /// </summary>
        protected ParsedTransaction(
            IOConfig ioConfig, 
            string transport, 
            string obrotroServer, 
            int obrotroServerTcpPort,
            string servicePath, 
            string sslServer, 
            int sslServerTcpPort, 
            string scopeGuid,
            string serviceUrl,
            bool validationEnabled, 
            string validationSecret)
            : this(
                ioConfig, 
                transport, 
                obrotroServer, 
                obrotroServerTcpPort, 
                servicePath,
                null, 
                sslServer, 
                sslServerTcpPort, 
                scopeGuid,
                serviceUrl,
                validationEnabled, 
                validationSecret)
        {
        }

        /// <summary>
        /// Main constructor; every other overload ends here. Only ioConfig is checked for null; the
        /// other values are stored as given and checked when the transport is initialized.
        /// </summary>
        protected ParsedTransaction(IOConfig ioConfig, 
            String transport, 
            String obrotroServer, 
            int obrotroServerTcpPort,
            String servicePath, 
            String integratedServicePath, 
            String sslServer, 
            int sslServerTcpPort, 
            string scopeGuid,
            string serviceUrl,
            bool validationEnabled, 
            string validationSecret)
        {
            if (ioConfig == null)
            {
                throw new ArgumentNullException("ioConfig");
            }

            this.ioConfig = ioConfig;
            this.obrotroServer = obrotroServer;
            // Falls back to "?" when the config has no environment adaptor; this value labels the
            // metrics timer around each send.
            this.requestingApplication = ioConfig.StaticEnvironmentAdaptor != null ? ioConfig.StaticEnvironmentAdaptor.RequestingApplication : "?";
            // Starts from the config's retry count; RequestLimitCount can change it afterwards for
            // this instance only.
            this.requestLimitCount = ioConfig.RequestLimitCount;

            this.transport = transport;
            this.obrotroServerTcpPort = obrotroServerTcpPort;
            this.servicePath = servicePath;
            this.integratedServicePath = integratedServicePath;
            this.sslServer = sslServer;
            this.sslServerTcpPort = sslServerTcpPort;
            this.ScopeGuid = scopeGuid;
            // The stored URL has its NFuse path segment replaced by servicePath when they differ,
            // so an explicit URL still targets this transaction's protocol path.
            this.serviceUrl = FixServiceUrlForProtocol(serviceUrl, servicePath);
            this.validationEnabled = validationEnabled;
            this.validationSecret = validationSecret;

            WingTraceHelper.NetworkTracer.WriteVerbose("[ParsedTransaction::ctor()] Server {0}:{1}, Path {2}, ValidationEnabled = {3}",
                obrotroServer,
                obrotroServerTcpPort,
                servicePath,
                validationEnabled);
        }

        #endregion

        /// <summary>
        /// Called at the start of every send, so each send gets a newly chosen transport, a new
        /// marshaller and a new header list.
        /// </summary>
        private void InitializeTransactionTransport(AccessToken accessToken)
        {
            var supportsIntegrated = accessToken as SupportsIntegrated;
            // Check if connection token 
            var isIntegrated = supportsIntegrated != null && supportsIntegrated.UseIntegrated;

            String rURL = !string.IsNullOrEmpty(this.serviceUrl)
                ? this.serviceUrl
                : TransactionTransport.CreateRequestUrl(transport, obrotroServer, obrotroServerTcpPort, isIntegrated ? integratedServicePath : servicePath);
            try
            {
                this.trTransport = TransactionTransportSwitch.getTransactionTransport(isIntegrated, rURL);
                this.trTransport.SuppressErrors = SuppressErrorTracing;
                // The marshaller is created before the transport is initialized, and a null
                // marshaller stops setup with an InternalException.
                initializeMarshaller();
                // initialize parses or copies the endpoint, rejects any transport other than http,
                // ssl or https, sets the transport's RequestUrl and then opens the transport via
                // initializeTransport.
                this.trTransport.initialize(ioConfig,
                    transport,
                    obrotroServer,
                    obrotroServerTcpPort,
                    servicePath,
                    integratedServicePath,
                    sslServer,
                    sslServerTcpPort,
                    this.serviceUrl);

                // Collected afresh on each call and assigned as a whole below, so headers from an
                // earlier send never accumulate.
                var originalHeaders = new List<string>();
                if (this.validationEnabled)
                {
                    originalHeaders.Add(HTTP_HEADER_XML_VALIDATION + HTTP_HEADER_DELIMITER +
                                        this.validationSecret);
                }
                HttpRequestBase httpRequest = HttpContextBaseUtilities.Current?.Request;
                // Relays the incoming web request's transaction id, if any, so the outgoing call
                // can be correlated with it; with no current HTTP context nothing is added.
                if (httpRequest != null && !string.IsNullOrEmpty(httpRequest.Headers[HTTP_HEADER_TRANSACTION_ID]))
                {
                    originalHeaders.Add(HTTP_HEADER_TRANSACTION_ID + HTTP_HEADER_DELIMITER +
                                        httpRequest.Headers[HTTP_HEADER_TRANSACTION_ID]);
                    WingTraceHelper.NetworkTracer.WriteVerbose("[ParsedTransaction::InitializeTransactionTransport()] Relaying the TransactionId[{0} = {1}] to connector", HTTP_HEADER_TRANSACTION_ID, httpRequest.Headers[HTTP_HEADER_TRANSACTION_ID]);
                }

                IFeatureToggleState features = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>();
                // The identity header is sent only when the feature toggle service is registered
                // and this toggle is on.
                if (features != null && features.IsEnabled("Obrotro.StoreFront.Wing.UploadServerIdentity"))
                {
                    string userAgentHeader = GetUserAgentHeader();
                    if (!string.IsNullOrEmpty(userAgentHeader))
                    {
                        originalHeaders.Add(userAgentHeader);
                    }
                }
                // Assigned only after all headers are gathered; an exception before this point
                // leaves the new transport without them.
                this.trTransport.CustomHeaders = originalHeaders.ToArray();
            }
            catch (WireException ex)
            {
                // Stamps the URL that was being used onto the wire error and rethrows with the
                // original stack trace.
                ex.RequestUrl = rURL;
                throw;
            }
        }

        private string GetUserAgentHeader()
        {
            if (!string.IsNullOrEmpty(ObrotroUserAgentHeader))
            {
                return ObrotroUserAgentHeader;
            }

            string userAgentHeader = HTTP_HEADER_USER_AGENT + HTTP_HEADER_DELIMITER + HTTP_HEADER_PRODUCT_ROLE + HTTP_HEADER_VALUE_DELIMITER;
            try
            {
                string storeFrontVersion = null;
                Assembly assembly = Assembly.GetExecutingAssembly();
                if (assembly != null)
                {
                    // Reads the product version from the file of the executing assembly; a missing
                    // version becomes the default value.
                    storeFrontVersion = FileVersionInfo.GetVersionInfo(assembly.Location)?.ProductVersion?.ToString();
                }

                userAgentHeader += string.IsNullOrEmpty(storeFrontVersion) ? HTTP_HEADER_DEFAULT_VALUE : storeFrontVersion;
                userAgentHeader += HTTP_HEADER_VALUE_DELIMITER;

                string hostName = Dns.GetHostName();

                // Appends the machine's DNS domain unless the host name already ends with it, so
                // "h1" becomes "h1.d1" while "h1.d1" stays unchanged.
                string dnsSuffix = IPGlobalProperties.GetIPGlobalProperties().DomainName;
                if (!string.IsNullOrEmpty(dnsSuffix))
                {
                    dnsSuffix = "." + dnsSuffix;
                    if (!hostName.EndsWith(dnsSuffix))
                    {
                        hostName += dnsSuffix;
                    }
                }

                userAgentHeader += string.IsNullOrEmpty(hostName) ? HTTP_HEADER_DEFAULT_VALUE : hostName;
                userAgentHeader += HTTP_HEADER_VALUE_DELIMITER;

                string ipAdress = null;
                System.Net.IPAddress[] ipAddresses = Dns.GetHostAddresses(Dns.GetHostName());
                // Prefers the first non-loopback IPv4 address, then the first non-loopback IPv6
                // one; with neither, the default value is used.
                if (ipAddresses.Any(address => IPAddress.IsLoopback(address) == false && address.AddressFamily == AddressFamily.InterNetwork))
                {
                    ipAdress = ipAddresses.First(address => IPAddress.IsLoopback(address) == false && address.AddressFamily == AddressFamily.InterNetwork).ToString();
                }
                else if (ipAddresses.Any(address => IPAddress.IsLoopback(address) == false && address.AddressFamily == AddressFamily.InterNetworkV6))
                {
                    ipAdress = ipAddresses.First(address => IPAddress.IsLoopback(address) == false && address.AddressFamily == AddressFamily.InterNetworkV6).ToString();
                }

                userAgentHeader += string.IsNullOrEmpty(ipAdress) ? HTTP_HEADER_DEFAULT_VALUE : ipAdress;
                // Cached only here, after the complete string has been built.
                ObrotroUserAgentHeader = userAgentHeader;

                WingTraceHelper.NetworkTracer.WriteVerbose("[ParsedTransaction::GetUserAgentHeader - Obrotro-UserAgent Header = " + userAgentHeader);
            }
            catch (Exception exception)
            {
                WingTraceHelper.NetworkTracer.WriteVerbose("[ParsedTransaction::GetUserAgentHeader - Error in retrieving Obrotro-UserAgent header = " + exception.ToString());
            }
            return userAgentHeader;
        }

        /// <summary>
        /// If rawServiceUrl is H, then the NFuse protocol path, then tail T, the result is H +
        /// protocolPath + T; only the first match, found case-insensitively, is replaced.
        /// </summary>
        public static string FixServiceUrlForProtocol(string rawServiceUrl, string protocolPath)
        {
            string protocolServicePath = NFuseProtocolTransaction.NfuseProtocolPath;
            // An empty URL, or a transaction that already uses the NFuse path, needs no rewrite.
            if (string.IsNullOrEmpty(rawServiceUrl) ||
                protocolPath == protocolServicePath)
            {
                return rawServiceUrl;
            }

            // Need to replace the protocolServicePath with the new url - at least for the NFuse protocols as that
            // functionality requires that we use the INitialServicePath
            int startProtocol = rawServiceUrl.IndexOf(protocolServicePath, StringComparison.OrdinalIgnoreCase);
            // URLs that do not contain the NFuse path are returned as given.
            if (startProtocol == -1)
            {
                return rawServiceUrl;
            }

            string replacementUrl = rawServiceUrl.Substring(0, startProtocol) + protocolPath +
                                       rawServiceUrl.Substring(startProtocol + protocolServicePath.Length);
            WingTraceHelper.Tracer.WriteVerbose(
                "[ParsedTransaction] use corrected URL '{0}' in place of '{1}'",
                replacementUrl, rawServiceUrl);
            return replacementUrl;
        }

        /// <summary>
        /// Implements the steps required to perform transaction.
        /// </summary>
        public abstract void TransactImpl();

        /// <summary>
        /// Performs the actual transaction steps.  This method is used
        /// by threads that perform "one-off" transactions, like a query
        /// for public key.
        /// </summary>
        public void Transact()
        {
            // Becomes true only for recoverable wire errors, telling closeStream to tear the
            // connection down instead of keeping it.
            var bDestroyConn = false;

            try
            {
                TransactImpl();
            }
            catch (WireException ex)
            {
                TraceSuppressableError(WingTraceHelper.NetworkTracer, "Transact: server={0} requestClass:{1} exception={2}", this.ObrotroServer, ex.RequestClass, ex);
                if (!AOLogEventSource.IsToggledOff)
                    AOLogEventSource.Tracer.TraceErrorMsg($"Transaction failed with WireException. XmlServer: {this.ObrotroServer}, RequestClass: {ex.RequestClass}, Exception: {ex.Message}");

                // A status exception from the server leaves this false, so the stream is closed
                // normally; only the wire-error branch can ask for the connection to be destroyed.
                bDestroyConn = IsRecoverableNetworkError(ex);

                throw;
            }
            catch (TransactionStatusException ex)
            {
                if (!AOLogEventSource.IsToggledOff)
                    AOLogEventSource.Tracer.TraceErrorMsg($"Transaction failed with TransactionStatusException. XmlServer: {this.ObrotroServer}, RequestClass: {ex.RequestClass}, ErrorId: {ex.XmlErrorId}, Exception: {ex.Message}");

                throw;
            }
            finally
            {
                // close any transaction transport stuff if it's initialized
                if (this.trTransport != null)
                {
                    WingTraceHelper.NetworkTracer.WriteVerbose("Closing the connection after transaction completion.");
                    // Runs after success and after any exception, closing the stream with
                    // bDestroyConn; it is skipped when no send ever created a transport.
                    this.trTransport.closeStream(bDestroyConn);
                }
            }
        }

        /// <summary>
        /// Same flow as Transact but awaiting TransactImplAsync; only WireException is logged here,
        /// other exceptions pass straight through the finally block.
        /// </summary>
        public async Task TransactAsync()
        {
            var bDestroyConn = false;

            try
            {
                await TransactImplAsync();
            }
            catch (WireException ex)
            {
                TraceSuppressableError(WingTraceHelper.NetworkTracer, "Transact: server={0} requestClass:{1} exception={2}", this.ObrotroServer, ex.RequestClass, ex);
                if (!AOLogEventSource.IsToggledOff)
                    AOLogEventSource.Tracer.TraceErrorMsg($"Transaction failed with WireException. XmlServer: {this.ObrotroServer}, Exception: {ex.Message}");

                bDestroyConn = IsRecoverableNetworkError(ex);

                throw;
            }
            finally
            {
                // close any transaction transport stuff if it's initialized
                if (this.trTransport != null)
                {
                    WingTraceHelper.NetworkTracer.WriteVerbose("Closing the connection after transaction completion.");
                    this.trTransport.closeStream(bDestroyConn);
                }
            }
        }

        /// <summary>
        /// Performs the actual transaction steps asynchronously
        /// </summary>
        public virtual Task TransactImplAsync()
        {
            // Subclasses without an async override fail here, naming the request class of their
            // last send if one ran.
            throw new NotImplementedException($"No asynchronous implementation exists for: {requestClass}");
        }

        /// <summary>
        /// Return protocol-specific marshaller.
        /// </summary>
        /// <returns></returns>
        protected abstract XmlMarshall getProtocolMarshaller();

        /// <summary>
        /// Returns the transport's response array: first element is the parsed reply, second is
        /// null. Retries up to requestLimitCount attempts; for example with 3, failures at i = 0
        /// and 1 that are recoverable are retried, and a failure at i = 2 is rethrown.
        /// </summary>
        protected XmlMessage[] sendAndReceiveXmlMessage(XmlMessage request, AccessToken accessToken)
        {
            this.InitializeTransactionTransport(accessToken);
            // Recorded after transport setup so error info built later names the request type.
            this.requestClass = request.GetType().ToString();

            WingTraceHelper.NetworkTracer.WriteVerbose("sendAndReceiveXmlMessage: request={0}, accessToken={1}", request, accessToken);

            for (int i = 0; i < this.requestLimitCount; i++)
            {
                try
                {
                    // The timer wraps a single attempt, so each retry is measured separately.
                    using (WingMetrics.GetOperationTimer(this.RequestingApplication, this.ObrotroServer))
                    {
                        this.trTransport.sendRequestPacket(this.marshaller, request, accessToken);
                        XmlMessage[] responseArray = this.trTransport.receiveResponsePacket(this.marshaller);
                        return responseArray;
                    }
                }
                catch (WireException e)
                {
                    UpdateWireExceptionFromRequest(request, e);

                    var remainingAttempts = this.requestLimitCount - (i + 1);
                    // A non-recoverable error, or no attempts left, rethrows the enriched
                    // exception at once.
                    var retryInitTransport = (remainingAttempts > 0 && IsRecoverableNetworkError(e));
                    if (!retryInitTransport) //rethrow if the error can not be retried
                        throw;

                    ReInitialiseErroredTransport(remainingAttempts, e);
                }
            }

            // Reached only when requestLimitCount is zero or less, since every attempt otherwise
            // returns or throws.
            return null;
        }

        /// <summary>
        /// Async twin of sendAndReceiveXmlMessage with the same retry rules and result shape.
        /// </summary>
        protected async Task<XmlMessage[]> sendAndReceiveXmlMessageAsync(XmlMessage request, AccessToken accessToken)
        {
            this.InitializeTransactionTransport(accessToken);
            this.requestClass = request.GetType().ToString();

            WingTraceHelper.NetworkTracer.WriteVerbose("sendAndReceiveXmlMessageAsync: request={0}, accessToken={1}", request, accessToken);

            for (int i = 0; i < this.requestLimitCount; i++)
            {
                try
                {
                    using (WingMetrics.GetOperationTimer(this.RequestingApplication, this.ObrotroServer))
                    {
                        await this.trTransport.sendRequestPacketAsync(this.marshaller, request, accessToken);
                        XmlMessage[] responseArray = await this.trTransport.receiveResponsePacketAsync(this.marshaller);
                        return responseArray;
                    }
                }
                catch (WireException e)
                {
                    UpdateWireExceptionFromRequest(request, e);

                    var remainingAttempts = this.requestLimitCount - (i + 1);
                    var retryInitTransport = (remainingAttempts > 0 && IsRecoverableNetworkError(e));
                    if (!retryInitTransport) //rethrow if the error can not be retried
                        throw;

                    ReInitialiseErroredTransport(remainingAttempts, e);
                }
            }

            return null;
        }

        /// <summary>
        /// Adds the request type and current URL to the exception before it is traced and either
        /// retried or rethrown.
        /// </summary>
        private void UpdateWireExceptionFromRequest(XmlMessage request, WireException e)
        {
            e.RequestClass = request.GetType().ToString();
            e.RequestUrl = this.RequestUrl;

            TraceSuppressableError(WingTraceHelper.NetworkTracer, "sendAndReceive: server:{0} exception={1}", this.ObrotroServer, e);
        }

        /// <summary>
        /// The marshaller is always re-created before a retry; the transport stream is closed and
        /// reopened unless retryShouldReInitTransport says to keep the connection.
        /// </summary>
        private void ReInitialiseErroredTransport(int remainingAttempts, WireException e)
        {
            //re-init waiting response and marshaller
            initializeMarshaller();

            //repeat calls without losing IP connection if socket pooling is not enabled or not a socket read error
            if (retryShouldReInitTransport(remainingAttempts, e))
            {
                this.trTransport.closeStream();
                this.trTransport.initializeTransport();
            }
        }

        /// <summary>
        /// Case-insensitive match on seven error ids; the transport's response parsing throws the
        /// two XmlParser ids, so a reply that cannot be parsed is also retried.
        /// </summary>
        private static bool IsRecoverableNetworkError(WireException e)
        {
            return (Strings.EqualsIgnoreCase(e.ErrorId, "ServerReadError")
                    || Strings.EqualsIgnoreCase(e.ErrorId, "ServerReadErrorSsl")
                    || Strings.EqualsIgnoreCase(e.ErrorId, "ServerWriteError")
                    || Strings.EqualsIgnoreCase(e.ErrorId, "PrematurePacketEnd")
                    || Strings.EqualsIgnoreCase(e.ErrorId, "BadHTTPSyntax")
                    || Strings.EqualsIgnoreCase(e.ErrorId, "XmlParserErrorGeneric")
                    || Strings.EqualsIgnoreCase(e.ErrorId, "XmlParserErrorBadXml"));
        }

        /// <summary>
        /// The subset of read errors that lets the last retry keep a pooled connection.
        /// </summary>
        private static bool IsSocketReadError(WireException e)
        {
            return (Strings.EqualsIgnoreCase(e.ErrorId, "ServerReadError")
                    || Strings.EqualsIgnoreCase(e.ErrorId, "ServerReadErrorSsl"));
        }

        /// <summary>
        /// Returns false only when exactly one attempt remains, socket pooling is on and the error
        /// is a socket read error; for example with limit 3, a read error at i = 1 leaves 1
        /// remaining, so the final attempt reuses the existing transport.
        /// </summary>
        private bool retryShouldReInitTransport(int remainingAttempts, WireException e)
        {
            var retryIsLast = remainingAttempts == 1;
            var socketPoolEnabled = this.ioConfig.SocketFactory.IsSocketPoolingEnabled;

            var retryShouldReInitTransport = !(retryIsLast && socketPoolEnabled && IsSocketReadError(e));
            return retryShouldReInitTransport;
        }

        /// <summary>
        /// A null token means the non-integrated service path and transport are used.
        /// </summary>
        protected virtual XmlMessage[] sendAndReceiveXmlMessage(XmlMessage request)
        {
            return sendAndReceiveXmlMessage(request, null);
        }

        protected virtual async Task<XmlMessage[]> sendAndReceiveXmlMessageAsync(XmlMessage request)
        {
            XmlMessage[] responseArray = await sendAndReceiveXmlMessageAsync(request, null);
            return responseArray;
        }

        private void initializeMarshaller()
        {
            // Asks the subclass for its marshaller; called at setup and before each retry so every
            // attempt starts from a fresh one.
            marshaller = getProtocolMarshaller();
            if (marshaller == null)
            {
                throw new InternalException(InternalException.ErrorId_InternalError);
            }
        }

        protected void handleResponseError(XmlMessage response)
        {
            // The null argument binds to the params array itself, so Arguments becomes null rather
            // than an array holding one null.
            this.handleResponseError(response, null);
        }

        /// <summary>
        /// Builds error info from the response, attaches the arguments and current URL, then hands
        /// it to ErrorResponsePacket.handleError.
        /// </summary>
        protected void handleResponseError(XmlMessage response, params String[] args)
        {
            var errorInfo = createErrorInfoFromResponse(response);
            errorInfo.Arguments = args;
            errorInfo.RequestUrl = this.RequestUrl;
            ErrorResponsePacket.handleError(errorInfo);
        }

        /// <summary>
        /// Raises the response's error with the given values attached to the exception.
        /// </summary>
        protected void HandleResponseError(XmlMessage response, Dictionary<string, object> properties)
        {
            var errorInfo = createErrorInfoFromResponse(response);
            errorInfo.Properties = properties;
            errorInfo.RequestUrl = this.RequestUrl;
            ErrorResponsePacket.handleError(errorInfo);
        }

        protected virtual XmlServiceErrorInfo createErrorInfoFromResponse(XmlMessage response)
        {
            // The "as" cast yields null when the field is missing or not a string, and that null
            // is passed on as the error id.
            var errorId = response.getObjectField(ERROR_ID) as String;
            // requestClass is whatever the last send recorded, or null if this instance never
            // sent.
            var errorInfo = new XmlServiceErrorInfo(this.requestClass, errorId)
                                {
                                    RequestUrl = this.RequestUrl
                                };            
            return errorInfo;
        }

        protected void TraceSuppressableError(Tracer tracer, [Localizable(false)] string message, params object[] args)
        {
            // Suppressed errors still reach the trace, but at verbose level instead of error
            // level.
            if (SuppressErrorTracing)
            {
                tracer.WriteVerbose(message, args);
            }
            else
            {
                tracer.WriteError(message, args);
            }
        }
    }
}
