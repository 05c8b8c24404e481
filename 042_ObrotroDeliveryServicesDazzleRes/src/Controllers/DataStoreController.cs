/*
 * Exposes HTTP POST actions that create, retrieve and update entries in a forwarding data store
 * obtained from the service locator, reading XML parameters and answering with XML result
 * documents. Each action converts the store's result into a result DTO. Creation also attaches a
 * postback URL chosen by hint from route URLs that are resolved once and cached in static fields.
 * When a gateway with an STA client is present, creation requests an STA ticket for the local
 * host:port and moves the postback URL onto the gateway's SSL proxy host.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.DataStore.Contract;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Mvc.ModelBinders;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.DataStore;
using Obrotro.DeliveryServices.ResourcesCommon.Web;
using Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Route;
using System;
using System.Net.Http;
using System.Web.Mvc;
using TraceHelper = Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers.TraceHelper;
using System.Web.Routing;
using DsTracer = Obrotro.DeliveryServices.Diagnostics.Tracer;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    /// <summary>
    /// The NoCache profile keeps the output cache from serving one caller's store result to
    /// another.
    /// </summary>
    [OutputCache(CacheProfile = "NoCache")]
    public class DataStoreController : BaseMvcController, IGatewayStateHolder
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;
        /// <summary>
        /// Guards the one-time resolution in EnsureInitialized so that concurrent first requests
        /// resolve the postback URLs only once.
        /// </summary>
        private static readonly object initializeLock = new object();
        private static bool initialized = false;

        /// <summary>
        /// These URLs are resolved from the first request that needs them and then shared by every
        /// later request, whatever host that request used.
        /// </summary>
        private static string postBackUrlForClientDetection;
        private static string postBackUrlForICA;

        /// <summary>
        /// Passed to CreateDataStoreEntry by Create; when it is null or has no StaClient, the
        /// postback URL is returned unchanged and no ticket is issued.
        /// </summary>
        public com.obrotro.wing.core.GatewayState GatewayState { get; set; }

        /// <summary>
        /// Public and static so that it can be called with any request context. The hint must be
        /// "ClientDetection" or "ICA", or GetPostBackUrl throws. That check runs only after the
        /// store entry has been created.
        /// </summary>
        public static DataStoreResultDto CreateDataStoreEntry(RequestContext requestContext, String data, String hint, com.obrotro.wing.core.GatewayState gatewayState)
        {
            var contextId = requestContext.HttpContext.GetContextID();
            AOLogEventSource.Tracer.EntryTrace(contextId, "DataStoreController.CreateDataStoreEntry");

            // A failed or null store result ends the call here, so a failing entry never carries a
            // postback URL or a ticket.
            var datastoreResult = GetClient().Create(data, hint);
            var result = ConvertToResultDto(datastoreResult);
            if (result.Status != DataStoreResultStatus.Success)
            {
                // The logged data length is -1 when data is null. Create always passes null, so
                // its failures always log -1.
                AOLogEventSource.Tracer.CreateDataStoreFailure(contextId, data != null ? data.Length : -1, (int)result.Status);
                return result;
            }

            string postBackUrl = GetPostBackUrl(requestContext, hint);
            com.obrotro.wing.types.ServiceAddressTicket serviceAddressTicket = null;

            if (gatewayState != null && gatewayState.StaClient != null)
            {
                // The postback URL contains the target Host:Port (AccessGateway) that hosts DazzleResources; replace it with the
                // equivalent gateway Host:Port, so that the client posts back via the gateway.
                string localHostAndPort = GetHostBaseUrlAuthority();

                AOLogEventSource.Tracer.CreateDataStoreViaGateway(contextId, localHostAndPort, gatewayState.Name);
                Tracer.WriteInformation(
                    "DataStore: Creation request via gateway {0}, generating STA ticket...", gatewayState.Name);

                // If the local authority could not be determined, GetStaTicket gets null and
                // returns a null ticket, but the postback URL below is still rewritten.
                serviceAddressTicket = GetStaTicket(localHostAndPort, gatewayState);

                Tracer.WriteVerbose("DataStore: Generated STA ticket: {0}", serviceAddressTicket);

                // Only the host:port changes; the scheme, path and query of the resolved route are
                // kept.
                postBackUrl = ReplaceAuthority(postBackUrl, gatewayState.SSLProxyHost.ToHostAndPortString());

                Tracer.WriteVerbose("DataStore: Postback URL:{0}", postBackUrl);
            }

            result.PostbackUrl = postBackUrl;
            // The response carries the ticket in its ICA address form, or null when there is no
            // gateway or the ticket request failed.
            result.StaTicket = serviceAddressTicket != null ? serviceAddressTicket.toICAAddress() : null;
            
            AOLogEventSource.Tracer.ExitTrace(contextId, "DataStoreController.CreateDataStoreEntry");
            return result;
        }

        /// <summary>
        /// The store creation request in response to which StoreFront checks whether the client is capable of
        /// receiving ICA Client Detection callbacks.
        /// </summary>
        /// <param name="parameters">The parameters of the create operation</param>
        /// <returns>An action result to return to the caller</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [EncodingFilter(Order = 1)]
        [AcceptRequestContentTypes("application/vnd.obrotro.datastoreparams+xml", Order = 2)]
        [AcceptResponseContentTypes("application/vnd.obrotro.datastoreresult+xml", Order = 3)]
        [GatewayFilter(IgnoreStrictModeCheck = true, AllowAccessViaUnknownGateway = true, Order = 4)]
        [ControllerExceptionHandler(Order = 5)]
        public ActionResult Create([ModelBinder(typeof(XmlPostedDataModelBinder))] DataStoreParametersDto parameters)
        {
            // Create ignores any key or data in the request and only traces that they were sent;
            // the store generates the entry from a null payload.
            WarnIfUnusedParametersPassed("Create", "key", parameters.Key);
            WarnIfUnusedParametersPassed("Create", "data", parameters.Data);

            // The hint is fixed to "ClientDetection", so Create always returns the
            // ReportDetectionStatus postback URL.
            var result = CreateDataStoreEntry(this.ControllerContext.RequestContext, null, "ClientDetection", GatewayState);

            var actionResult = CreateDataStoreActionResult(result);
            return actionResult;
        }

        /// <summary>
        /// Retrieve a data store entry given a specified key
        /// </summary>
        /// <param name="parameters">The parameters of the retrieve operation</param>
        /// <returns>An action result to return to the caller</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [EncodingFilter(Order = 1)]
        [AcceptRequestContentTypes("application/vnd.obrotro.datastoreparams+xml", Order = 2)]
        [AcceptResponseContentTypes("application/vnd.obrotro.datastoreresult+xml", Order = 3)]
        [ControllerExceptionHandler(Order = 4)]
        public ActionResult Retrieve([ModelBinder(typeof(XmlPostedDataModelBinder))] DataStoreParametersDto parameters)
        {
            // A null or empty key is rejected with a bad request before the store is contacted;
            // any supplied data is ignored.
            if (String.IsNullOrEmpty(parameters.Key))
            {
                Tracer.WriteError("Missing required element: key");
                return BadRequest();
            }

            Tracer.WriteVerbose("DataStore: Retrieve Key:{0}", parameters.Key);

            WarnIfUnusedParametersPassed("Retrieve", "data", parameters.Data);

            var result = GetClient().Retrieve(parameters.Key);
            var resultDto = ConvertToResultDto(result);
            return CreateDataStoreActionResult(resultDto);
        }

        /// <summary>
        /// Update an existing data store entry
        /// </summary>
        /// <param name="parameters">The parameters of the update operation</param>
        /// <returns>An action result to return to the caller</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [EncodingFilter(Order = 1)]
        [AcceptRequestContentTypes("application/vnd.obrotro.datastoreparams+xml", Order = 2)]
        [AcceptResponseContentTypes("application/vnd.obrotro.datastoreresult+xml", Order = 3)]
        [ControllerExceptionHandler(Order = 4)]
        public ActionResult Update([ModelBinder(typeof(XmlPostedDataModelBinder))] DataStoreParametersDto parameters)
        {
            var contextId = HttpContext.GetContextID();
            AOLogEventSource.Tracer.EntryTrace(contextId, "DataStoreController.Update");

            // Both key and data must be non-empty; an empty string counts as missing, so an entry
            // cannot be updated to empty data.
            if (String.IsNullOrEmpty(parameters.Key) || String.IsNullOrEmpty(parameters.Data))
            {
                AOLogEventSource.Tracer.TraceErrorMsg(contextId, "DataStoreController.Update missing required element: key or data");
                Tracer.WriteError("Missing required element: key or data");
                return BadRequest();
            }

            var datastoreResult = GetClient().Update(parameters.Key, parameters.Data);
            var result = ConvertToResultDto(datastoreResult);
            return CreateDataStoreActionResult(result);
        }

        private static void EnsureInitialized(RequestContext requestContext)
        {
            // Checked once without the lock for the common case and again inside it, so a thread
            // that waited on the lock does not resolve the routes a second time.
            if (initialized)
                return;

            lock (initializeLock)
            {
                if (initialized)
                    return;

                var mvcAbsoluteRouteResolver = new MvcAbsoluteRouteResolver(requestContext);
                postBackUrlForClientDetection = mvcAbsoluteRouteResolver.ResolveRoute(RouteValueUtilities.CreateActionRouteValues("ClientAssistant", "ReportDetectionStatus"), null);
                postBackUrlForICA = mvcAbsoluteRouteResolver.ResolveRoute(RouteValueUtilities.CreateActionRouteValues("ClientAssistant", "GetIcaFile"), null);

                // Set last, so initialized becomes true only after both URLs have been assigned.
                initialized = true;
            }
        }

        private static string GetPostBackUrl(RequestContext requestContext, string hint)
        {
            EnsureInitialized(requestContext);

            // Comparisons are exact and case-sensitive; for example "ica" falls through to the
            // exception.
            if (hint == "ClientDetection")
            {
                return postBackUrlForClientDetection;
            }

            if (hint == "ICA")
            {
                return postBackUrlForICA;
            }

            throw new ArgumentOutOfRangeException("hint");
        }

        /// <summary>
        /// Returns the authority (host:port) of the local StoreFront instance
        /// </summary>
        /// <returns>The authority</returns>
        private static string GetHostBaseUrlAuthority()
        {
            var hostBaseUrl = RoutingHelper.GetHostBaseUrl();

            Uri hostBaseUri;
            // Returns null both when no host base URL is configured and when it is not an absolute
            // URI; callers carry on with null.
            if (hostBaseUrl == null || !Uri.TryCreate(hostBaseUrl, UriKind.Absolute, out hostBaseUri))
            {
                DataStoreController.Tracer.WriteError("Failed to parse HostBaseUrl: {0}", hostBaseUrl);
                return null;
            }

            return GetAuthorityWithExplicitPort(hostBaseUri);
        }

        /// <summary>
        /// Returns the authority component (host:port) of a Uri, based on the following rules:
        /// - If authority contains an explicit port, return it.
        /// - Otherwise, if un-parsable, assume no port has been specified and return the whole authority, as given.
        /// - Otherwise, add a port based on the scheme (default to HTTP on port 80)
        /// </summary>
        /// <param name="uri">The Uri</param>
        /// <returns>The authority with explicit port</returns>
        private static string GetAuthorityWithExplicitPort(Uri uri)
        {
            var authority = uri.Authority;
            string host;
            int? port;
            // When the authority cannot be split, it is returned as given, with or without a port.
            if (!HostnameUtilities.TryParseHostAndPort(authority, out host, out port))
            {
                DataStoreController.Tracer.WriteWarning(
                    "Returning authority '{0}' (unable to determine if it contains a port) from URL: '{1}'",
                    authority,
                    uri);
                return authority;
            }

            if (port != null)
            {
                DataStoreController.Tracer.WriteVerbose(
                    "Returning authority '{0}' with existing port from URL: '{1}",
                    authority,
                    uri);
                return authority;
            }

            // Any scheme other than https gets port 80. For example, "host" over https becomes
            // "host:443" and over http becomes "host:80", formatted by HostnameUtilities.
            int portToUse = uri.Scheme == Uri.UriSchemeHttps ? 443 : 80;
            var result = HostnameUtilities.FormatHostAndPortString(host, portToUse);
            DataStoreController.Tracer.WriteVerbose(
                "Returning authority '{0}' with added default port from URL: '{1}'",
                result,
                uri);

            return result;
        }

        /// <summary>
        /// Replaces the authority (host:port) component in a URI (e.g. http://host/path?query => https://some-other-host/path?query)
        /// </summary>
        /// <param name="originalUriString">The original URI</param>
        /// <param name="authority">The new authority</param>
        /// <returns>The updated URI</returns>
        private static string ReplaceAuthority(string originalUriString, string authority)
        {
            var viaGatewayUri = new Uri(originalUriString);
            string result = string.Format("{0}{1}{2}{3}", viaGatewayUri.Scheme, Uri.SchemeDelimiter, authority, viaGatewayUri.PathAndQuery);
            return result;
        }

        /// <summary>
        /// Requests an STA ticket from the gateway for an SSL connection to the specified address (host:port)
        /// </summary>
        /// <param name="addressString">The ICA address for which the STA should be created</param>
        /// <param name="gatewayState">The gateway state holder</param>
        /// <returns></returns>
        private static com.obrotro.wing.types.ServiceAddressTicket GetStaTicket(string addressString, com.obrotro.wing.core.GatewayState gatewayState)
        {
            try
            {
                var hostAndPort = com.obrotro.wing.core.HostAndPort.ParseFromString(addressString);
                // An address without a port is sent with PORT_UNSPECIFIED rather than a guessed
                // default.
                var serviceAddress = hostAndPort == null ? null : new com.obrotro.wing.types.ServiceAddress(hostAndPort.Host, hostAndPort.Port ?? com.obrotro.wing.types.ServiceAddress.PORT_UNSPECIFIED);
                if (serviceAddress == null)
                {
                    Tracer.WriteInformation("DataStore: Failed to create STA ticket, unrecognised address format: '{0}'", addressString);
                    return null;
                }

                Tracer.WriteInformation("DataStore: Create STA ticket for address: {0}", addressString);
                // The ticket data holds only the target address and fixed credential and
                // application-name values; no caller identity is included.
                var staData = new com.obrotro.wing.core.STATicketData
                {
                    IcaServerAddress = serviceAddress,
                    Token = new com.obrotro.authentication.tokens.UserDomainPasswordCredentials("<DUMMY>", "<DUMMY>"),
                    ApplicationName = "<DATA_STORE>"
                };

                var serviceAddressTicket = gatewayState.StaClient.GetTicket(staData);
                return serviceAddressTicket;
            }
            catch (Exception ex)
            {
                Tracer.WriteError("DataStore: Failed to get STA ticket: {0}", ex);
                return null;
            }
        }

        private static IForwardingDataStore GetClient()
        {
            // The store instance is looked up on every call rather than cached in this class.
            var client = ServiceLocation.GetInstance<IForwardingDataStore>();
            return client;
        }

        private static ActionResult CreateDataStoreActionResult(DataStoreResultDto resultDto)
        {
            var actionResult = new XmlResult
            {
                Data = resultDto,
                ContentType = "application/vnd.obrotro.datastoreresult+xml"
            };
            return actionResult;
        }

        private static DataStoreResultDto ConvertToResultDto(DataStoreResult result)
        {
            // A null store result is logged and reported as Failed with no key or data, so callers
            // always get a DTO.
            if (result == null)
            {
                DazzleResourcesLogger.LogDataStoreFailure();

                return new DataStoreResultDto { Status = DataStoreResultStatus.Failed };
            }

            // The store status is cast to the DTO status by numeric value, so the two enumerations
            // must keep matching values.
            return new DataStoreResultDto { Key = result.Key, Data = result.Data, Status = (DataStoreResultStatus)result.Status };
        }

        private void WarnIfUnusedParametersPassed(string requestType, string name, string value)
        {
            // Only traces the ignored parameter; the request still goes ahead.
            if (!String.IsNullOrEmpty(value))
            {
                Tracer.WriteInformation("Ignoring unused parameter {0} passed in {1} request.", name, requestType);
            }
        }
    }
}
