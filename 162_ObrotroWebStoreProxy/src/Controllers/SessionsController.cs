/*
 * Proxies session operations from the browser to the delivery-services sessions endpoints: listing
 * available sessions, fetching an ICA launch file, polling launch status, and disconnecting or
 * logging off. ListAvailable stores a SessionsMap of session id to launch URL in the proxy state.
 * LaunchIca and GetLaunchStatus answer only for ids found in that map. GetLaunchStatus can cache
 * ICA bytes that a following LaunchIca serves once, and both launch paths append logon tickets
 * that Disconnect and Logoff send back. Every outbound call uses the same loop, which repeats
 * while the server answers with an authentication challenge and stops early when the auth manager
 * produces a challenge to return to the client.
 */
namespace Obrotro.Web.StoreProxy.Controllers
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Routing;

    using AuthenticationManager;
    using Binders;
    using Proxy.Filters;
    using Attributes;
    using Obrotro.Web.DeliveryServicesProxy.Config.Server;
    using DeliveryServices.Logging.Interfaces;
    using DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
    using DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionParameters;
    using DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionResult;
    using DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionState;
    using DeliveryServices.ResourcesCommon.Contract.Helpers;
    using Logging;
    using Obrotro.DeliveryServicesClients.Sessions;
    using JsonDataContract;
    using Models;
    using Proxy.Utilities;
    using Helpers;
    using DeliveryServicesClients.Utilities;
    
    /// <summary>
    /// Session actions built on the store base controller, which supplies the device id, server
    /// settings, auth manager and proxy state used here.
    /// </summary>
    public class SessionsController : StoreBaseController
    {
        /// <summary>
        /// One trace source for all requests of this controller; it is also passed to the failure
        /// logger below.
        /// </summary>
        private static readonly TraceSource SessionsTraceSource = new TraceSource("Obrotro.Web.DeliveryServicesProxy.Sessions");

        private static readonly StoreProxyLogger Logger = new StoreProxyLogger(SessionsTraceSource);

        /// <summary>
        /// Builds the application-relative launch and status URLs that ListAvailable returns to the
        /// client.
        /// </summary>
        public IApplicationRelativeRouteResolver ApplicationRelativeRouteResolver { get; set; }

        protected override void Initialize(RequestContext requestContext)
        {
            // Assigned on every initialization before the base class runs, so any resolver set
            // earlier is replaced.
            ApplicationRelativeRouteResolver = new ApplicationRelativeRouteResolver(this);

            base.Initialize(requestContext);
        }

        /// <summary>
        /// Returns the sessions the device can launch, as JSON. It also rebuilds the
        /// id-to-launch-URL map that the launch actions depend on. A null or empty resourceTypes
        /// applies no type filtering.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult ListAvailable(List<string> resourceTypes, bool excludeActive = false)
        {
            try
            {
                SessionsTraceSource.TraceEvent(TraceEventType.Verbose, 0, "ListAvailable: called.");

                // An unconfigured listing URL is not an error: the client gets an empty JSON list.
                string sessionsUrl = ServerSettings.SessionsService.ListAvailableSessionsUrl;
                if (string.IsNullOrEmpty(sessionsUrl))
                {
                    return new JsonContractResult(new List<Obrotro.Web.JsonDataContract.JsonSessionDto>());
                }

                // True only when the list holds exactly that one application type. For example,
                // the list containing just that type gives true, and adding a second type gives
                // false.
                bool appSessionsOnlyFlag = resourceTypes != null && resourceTypes.Contains("Obrotro.MPS.Application") && resourceTypes.Count == 1;

                // ClientName and DeviceId both come from the device-id cookie. Active sessions are
                // included unless the caller asked to exclude them.
                var sessionParameters = new SessionParametersDto
                    {
                        ClientName = DeviceId,
                        DeviceId = DeviceId,
                        IncludeActiveSessions = !excludeActive,
                        AppSessionsOnly = appSessionsOnlyFlag
                    };

                // The token is fetched once here; after a challenge, ProcessAuthChallenge supplies
                // the token for the next pass.
                var authToken = this.AuthManager.GetTokenString(sessionsUrl);
                ObneZoChallenge authChallenge;
                SessionStateDto result;

                // Each pass builds fresh forwarded headers and a new client and sends the request.
                // The loop ends only when the response carries no challenge, or when a challenge
                // must go back to the client.
                do
                {
                    var headers = HeadersHelper.GetHeadersToForwardToDS(Request);

                    var sessionsClient = new SessionsClient();

                    result = sessionsClient.ListAvailableSessions(sessionsUrl, authToken, sessionParameters, headers, out authChallenge);

                    if (authChallenge != null)
                    {
                        // The request was challenged
                        SessionsTraceSource.TraceInformation(this.SessionId + " - ListAvailable: The request was challenged.");

                        WebReceiverChallenge modifiedChallenge;
                        // Either yields a new token in authToken to retry with, or yields a
                        // challenge the proxy itself must return.
                        this.AuthManager.ProcessAuthChallenge(
                            this.HttpContext,
                            authChallenge,
                            this.LocationUrl,
                            this.DefaultTokenLifetime,
                            out authToken,
                            out modifiedChallenge);

                        // Returning here abandons the listing, so the previous SessionsMap stays
                        // in place.
                        if (modifiedChallenge != null)
                        {
                            SessionsTraceSource.TraceInformation(this.SessionId + " - ListAvailable: Returning Web Proxy challenge with reason " + modifiedChallenge.Reason);
                            return modifiedChallenge;
                        }
                    }
                } while (authChallenge != null);

                // Collects id-to-launch-URL pairs, and the finished table replaces the whole map.
                // Sessions from an earlier listing that are absent now can no longer be launched.
                var sessionsHash = new Hashtable();
                var jsonSessions = new List<JsonSessionDto>();
                var storeProxyState = StoreProxyState.GetResourcesProxyState(base.HttpContext);

                foreach (var session in result.Sessions)
                {
                    // Sessions with no InitialApp are always kept; the resource-type filter
                    // applies only when an initial app is named.
                    if (session.InitialApp != null && !this.IsSessionInitialResourceOfType(session, resourceTypes, storeProxyState))
                    {
                        continue;
                    }

                    // The ".ica" suffix is appended after the resolved LaunchIca route, so the
                    // launch link ends in a file extension.
                    var launchUrl = ApplicationRelativeRouteResolver.Action("LaunchIca", "Sessions", new { id = session.Id });
                    launchUrl = launchUrl + ".ica";

                    jsonSessions.Add(
                        new JsonSessionDto
                            {
                                launchstatusurl =
                                    this.ApplicationRelativeRouteResolver.Action(
                                        "GetLaunchStatus",
                                        "Sessions",
                                        new { id = session.Id }),
                                launchurl = launchUrl,
                                initialapp = session.InitialApp,
                                publishername = session.PublisherName
                            });

                    // The map key is the raw id when IdSanitiser yields one, and the full session
                    // id otherwise. Hashtable.Add throws on a repeated key, which the catch below
                    // turns into a 500.
                    var rawId = IdSanitiser.GetRawId(session.Id);
                    sessionsHash.Add(string.IsNullOrEmpty(rawId) ? session.Id : rawId, session.LaunchIca.Url);
                }

                // Saved in the proxy state so that later LaunchIca and GetLaunchStatus requests
                // can resolve an id to its launch URL.
                storeProxyState.SessionsMap = sessionsHash;

                SessionsTraceSource.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    "ListAvailable: returning " + jsonSessions);

                return new JsonContractResult(jsonSessions);
            }
            catch (Exception exception)
            {
                // Any failure, including one from the challenge loop, is logged and reported as a
                // 500 with no body.
                Logger.LogListAvailableSessionsFailure(exception);

                return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Returns an ICA file for a session id taken from the current SessionsMap. It serves a
        /// cached copy left by GetLaunchStatus while that copy is fresh, and otherwise launches the
        /// session again. The HTTPS-check filter declared on the base class is excluded for this
        /// action.
        /// </summary>
        [ExcludeFilter(typeof(IsUsingHttpsAttribute))]
        public ActionResult LaunchIca([ModelBinder(typeof(ResourceIdModelBinder))] string id)
        {
            try
            {
                SessionsTraceSource.TraceEvent(TraceEventType.Verbose, 0, "Launch: called.");

                var state = StoreProxyState.GetResourcesProxyState(HttpContext);
                var sessionsHash = state.SessionsMap;
                // An empty id and an id absent from the map both give 404 before any network call.
                if (string.IsNullOrEmpty(id))
                {
                    return new HttpStatusActionResult(HttpStatusCode.NotFound);
                }


                if (sessionsHash[id] == null)
                {
                    return new HttpStatusActionResult(HttpStatusCode.NotFound);
                }

                IcaFileCacheEntry cacheEntry;
                // TryGetValue leaves cacheEntry null when the id has no cached file.
                StoreProxyState.IcaFileCache.TryGetValue(id, out cacheEntry);

                if (cacheEntry != null)
                {
                    // remove the entry from the cache so that it definitely can't be used twice.
                    StoreProxyState.IcaFileCache.Remove(id);

                    // Expiry is in seconds. For example, an entry inserted at 10:00:00 with an
                    // expiry of 30 is served only before 10:00:30; after that the code falls
                    // through to a fresh launch.
                    var expirtyTime = ServerSettings.ResourcesService.IcaFileCacheExpiry;

                    if (cacheEntry.CacheInsertionTime.AddSeconds(expirtyTime) > DateTime.Now)
                    {
                        // return the cached value.
                        return new FileContentResult(cacheEntry.IcaFileBytes, "application/x-ica; charset=utf-8");
                    }
                }

                // The launch URL stored by ListAvailable for this id.
                var sessionUrl = sessionsHash[id].ToString();

                // No file-fetch ticket is requested here, unlike GetLaunchStatus, because the ICA
                // content itself is returned.
                LaunchParametersDto parameters = new LaunchParametersDto
                    {
                        Display = DisplayTypeDto.Browser,
                        ClientName = DeviceId,
                        DeviceId = DeviceId,
                        ShowDesktopViewer = ServerSettings.ResourcesService.ShowDesktopViewer,
                        Launcher = LAUNCHER
                    };

                // Headers are built once and reused on every pass of the loop below.
                var headers = HeadersHelper.GetHeadersToForwardToDS(Request);

                var authToken = this.AuthManager.GetTokenString(sessionUrl);

                ObneZoChallenge authChallenge;
                LaunchResultDto result;

                // repeatedly call until we successfully answer the auth challange.
                do
                {
                    var sessionsClient = new SessionsClient();

                    result = sessionsClient.LaunchSession(sessionUrl, authToken, parameters, headers, out authChallenge);

                    if (authChallenge != null)
                    {
                        // The request was challenged
                        SessionsTraceSource.TraceInformation(this.SessionId + " - Launch: The request was challenged.");

                        WebReceiverChallenge modifiedChallenge;
                        this.AuthManager.ProcessAuthChallenge(
                            this.HttpContext,
                            authChallenge,
                            this.LocationUrl,
                            this.DefaultTokenLifetime,
                            out authToken,
                            out modifiedChallenge);

                        if (modifiedChallenge != null)
                        {
                            SessionsTraceSource.TraceInformation(this.SessionId + " - LaunchIca: Returning Web Proxy challenge with reason " + modifiedChallenge.Reason);
                            return modifiedChallenge;
                        }
                    }
                } while (authChallenge != null);

                // if we get a null back from this method then we failed to reconnect to the session.
                if (result == null)
                {
                    SessionsTraceSource.TraceEvent(TraceEventType.Information, 0, "Failed to reconnect session '{0}'", new object[] { id });

                    // A null launch result becomes a 500, without throwing.
                    return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                }

                // check if the status of the launch is retry.
                if (result.Status == LaunchResultDto.LaunchStatus.retry)
                {
                    // While the server says retry, this action answers with JSON carrying the poll
                    // timeout instead of an ICA file.
                    var jsonLaunchDto = new JsonLaunchStatusDto
                        {
                            Status = StatusRetry,
                            PollTimeout = result.ResultDetail.Retry.After
                        };

                    return new JsonContractResult(jsonLaunchDto);
                }
    
                // Logon tickets accumulate across launches and are later sent with Disconnect and
                // Logoff.
                StoreProxyState.IcaLogonTickets.AddRange(result.ResultDetail.LogonTickets);

                // The ICA text is encoded as UTF-8 to match the charset in the content type.
                var bytes = Encoding.UTF8.GetBytes(result.ResultDetail.Ica);

                SessionsTraceSource.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    "Launch: returning " + bytes);

                return new FileContentResult(bytes, "application/x-ica; charset=utf-8");
            }
            catch (Exception exception)
            {
                // A 404 from the launch endpoint is passed on as 404 without logging; every other
                // failure is logged and becomes a 500.
                var statusCode = GetStatusCodeForLaunchFailure(exception);

                if (statusCode != HttpStatusCode.NotFound)
                {
                    Logger.LogLaunchSessionsFailure(exception);
                }

                return new HttpStatusActionResult(statusCode);
            }
        }

        /// <summary>
        /// Polls the launch of a mapped session and reports success, retry or failure as JSON. On
        /// success, it either returns file-fetch details or caches the ICA bytes for one later
        /// LaunchIca.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult GetLaunchStatus([ModelBinder(typeof(ResourceIdModelBinder))] string id, bool createFileFetchTicket = false)
        {
            try
            {
                SessionsTraceSource.TraceEvent(TraceEventType.Verbose, 0, "GetLaunchStatus: called.");

                var state = StoreProxyState.GetResourcesProxyState(HttpContext);
                var sessionsHash = state.SessionsMap;

                // The id is checked for emptiness before the map lookup, so an empty id never
                // reaches the table.
                if (string.IsNullOrEmpty(id) || sessionsHash[id] == null)
                {
                    return new HttpStatusActionResult(HttpStatusCode.NotFound);
                }

                var sessionUrl = sessionsHash[id].ToString();

                // Same parameters as LaunchIca, plus the caller's choice of a file-fetch ticket.
                LaunchParametersDto parameters = new LaunchParametersDto
                    {
                        Display = DisplayTypeDto.Browser,
                        ClientName = DeviceId,
                        DeviceId = DeviceId,
                        ShowDesktopViewer = ServerSettings.ResourcesService.ShowDesktopViewer,
                        Launcher = LAUNCHER,
                        CreateFileFetchTicket = createFileFetchTicket
                    };

                var headers = HeadersHelper.GetHeadersToForwardToDS(Request);

                var authToken = this.AuthManager.GetTokenString(sessionUrl);
                ObneZoChallenge authChallenge;
                LaunchResultDto result;

                do
                {
                    var sessionsClient = new SessionsClient();

                    result = sessionsClient.LaunchSession(sessionUrl, authToken, parameters, headers, out authChallenge);

                    if (authChallenge != null)
                    {
                        // The request was challenged
                        SessionsTraceSource.TraceInformation(this.SessionId + " - GetLaunchStatus: The request was challenged.");

                        WebReceiverChallenge modifiedChallenge;
                        this.AuthManager.ProcessAuthChallenge(
                            this.HttpContext,
                            authChallenge,
                            this.LocationUrl,
                            this.DefaultTokenLifetime,
                            out authToken,
                            out modifiedChallenge);

                        if (modifiedChallenge != null)
                        {
                            SessionsTraceSource.TraceInformation(this.SessionId + " - GetLaunchStatus: Returning Web Proxy challenge with reason " + modifiedChallenge.Reason);
                            return modifiedChallenge;
                        }
                    }
                } while (authChallenge != null);

                // if we get a null back from this method then we failed to reconnect to the session.
                if (result == null)
                {
                    SessionsTraceSource.TraceEvent(TraceEventType.Information, 0, "Failed to reconnect session '{0}'", new object[] { id });

                    return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                }

                // Starts as failure, so any launch status other than success or retry is reported
                // as failure.
                var jsonLaunchDto = new JsonLaunchStatusDto { Status = StatusFailure };

                if (result.Status == LaunchResultDto.LaunchStatus.success)
                {
                    // Sets success, stores logon tickets, and then either copies the file-fetch
                    // fields or caches the ICA bytes under this id.
                    HandleLaunchStatusSuccess(id, createFileFetchTicket, jsonLaunchDto, result);
                }
                else if (result.Status == LaunchResultDto.LaunchStatus.retry)
                {
                    jsonLaunchDto.Status = StatusRetry;
                    // Retry passes the server's suggested wait back to the client as PollTimeout.
                    jsonLaunchDto.PollTimeout = result.ResultDetail.Retry.After;
                }

                return new JsonContractResult(jsonLaunchDto);
            }
            catch (Exception exception)
            {
                // Same error mapping as LaunchIca: 404 is passed through unlogged, and anything
                // else is logged and becomes a 500.
                var statusCode = GetStatusCodeForLaunchFailure(exception);

                if (statusCode != HttpStatusCode.NotFound)
                {
                    Logger.LogLaunchSessionsFailure(exception);
                }

                return new HttpStatusActionResult(statusCode);
            }
        }

        /// <summary>
        /// Asks the disconnect endpoint to disconnect the device's sessions. It sends the logon
        /// tickets collected by earlier launches and returns the result status as lowercase JSON.
        /// </summary>
        public ActionResult Disconnect()
        {
            try
            {
                SessionsTraceSource.TraceEvent(TraceEventType.Verbose, 0, "Disconnect: called.");

                string sessionsUrl = ServerSettings.SessionsService.DisconnectSessionUrl;

                // An unconfigured disconnect URL yields a JSON failure status instead of an HTTP
                // error.
                if (string.IsNullOrEmpty(sessionsUrl))
                {
                    return new JsonContractResult(new Obrotro.Web.JsonDataContract.JsonSessionResultDto { status = SessionResultStatusDto.Failure.ToString().ToLower() });
                }

                // Tickets is the same list the launch actions append to.
                var sessionParameters = new SessionParametersDto
                               {
                                   ClientName = DeviceId,
                                   DeviceId = DeviceId,
                                   IncludeActiveSessions = true,
                                   Tickets = StoreProxyState.IcaLogonTickets
                               };

                var authToken = this.AuthManager.GetTokenString(sessionsUrl);
                ObneZoChallenge authChallenge;
                SessionResultDto result;

                var headers = HeadersHelper.GetHeadersToForwardToDS(Request);

                do
                {
                    var sessionsClient = new SessionsClient();

                    // Same challenge loop as ListAvailable, with the headers built once before it.
                    result = sessionsClient.Disconnect(sessionsUrl, authToken, sessionParameters, headers, out authChallenge);

                    if (authChallenge != null)
                    {
                        // The request was challenged
                        SessionsTraceSource.TraceInformation(this.SessionId + " - Disconnect: The request was challenged.");

                        WebReceiverChallenge modifiedChallenge;
                        this.AuthManager.ProcessAuthChallenge(
                            this.HttpContext,
                            authChallenge,
                            this.LocationUrl,
                            this.DefaultTokenLifetime,
                            out authToken,
                            out modifiedChallenge);

                        if (modifiedChallenge != null)
                        {
                            SessionsTraceSource.TraceInformation(this.SessionId + " - Disconnect: Returning Web Proxy challenge with reason " + modifiedChallenge.Reason);
                            return modifiedChallenge;
                        }
                    }
                } while (authChallenge != null);

                SessionsTraceSource.TraceEvent(
                    TraceEventType.Verbose,
                    0,
                    "Disconnect: returning " + result.Status);

                // The enum status is lowercased. For example, Failure becomes "failure", which
                // matches the StatusFailure constant.
                return new JsonContractResult(new Obrotro.Web.JsonDataContract.JsonSessionResultDto { status = result.Status.ToString().ToLower() });
            }
            catch (Exception exception)
            {
                // Disconnect failures are logged and reported as a 500, unlike Logoff, which
                // answers with JSON.
                Logger.LogDisconnectSessionsFailure(exception);

                return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Logs off the device's sessions with the collected logon tickets and returns the result
        /// status as lowercase JSON.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Logoff()
        {
            try
            {
                SessionsTraceSource.TraceEvent(TraceEventType.Verbose, 0, "Logoff: called.");

                // There is no empty-URL check here, unlike ListAvailable and Disconnect.
                var sessionsUrl = ServerSettings.SessionsService.LogoffSessionUrl;
                var sessionParameters = new SessionParametersDto
                               {
                                   ClientName = DeviceId,
                                   DeviceId = DeviceId,
                                   IncludeActiveSessions = true,
                                   Tickets = StoreProxyState.IcaLogonTickets
                               };

                var authToken = this.AuthManager.GetTokenString(sessionsUrl);
                var headers = HeadersHelper.GetHeadersToForwardToDS(Request);

                ObneZoChallenge authChallenge;
                SessionResultDto result;

                do
                {
                    var sessionsClient = new SessionsClient();

                    result = sessionsClient.Logoff(sessionsUrl, authToken, sessionParameters, headers, out authChallenge);

                    if (authChallenge != null)
                    {
                        // The request was challenged
                        SessionsTraceSource.TraceInformation(this.SessionId + " - Logoff: The request was challenged.");

                        WebReceiverChallenge modifiedChallenge;
                        this.AuthManager.ProcessAuthChallenge(
                            this.HttpContext,
                            authChallenge,
                            this.LocationUrl,
                            this.DefaultTokenLifetime,
                            out authToken,
                            out modifiedChallenge);

                        if (modifiedChallenge != null)
                        {
                            SessionsTraceSource.TraceInformation(this.SessionId + " - Logoff: Returning Web Proxy challenge with reason " + modifiedChallenge.Reason);
                            return modifiedChallenge;
                        }
                    }
                }
                while (authChallenge != null);

                // The result status is lowercased in the same way as Disconnect.
                return new JsonContractResult(new Obrotro.Web.JsonDataContract.JsonSessionResultDto { status = result.Status.ToString().ToLower() });
            }
            catch (Exception exception)
            {
                Logger.LogLogoffSessionsFailure(exception);

                // Failures are logged and then reported as a JSON failure status, not as an HTTP
                // error code.
                return new JsonContractResult(new Obrotro.Web.JsonDataContract.JsonSessionResultDto { status = StatusFailure });
            }
        }

        /// <summary>
        /// Decides whether a session's initial app matches one of the requested types by searching
        /// the cached resources. A resource counts if its Id ends with InitialApp or equals
        /// InitialAppResourceId, and its Type is in the list. For example, InitialApp "Notepad"
        /// matches a cached resource whose Id is "store.Notepad", provided that resource's Type was
        /// requested.
        /// </summary>
        private bool IsSessionInitialResourceOfType(SessionDto session, List<string> resourceTypes, StoreProxyState proxyState)
        {
            // No requested types means no filtering, so every session is kept.
            if (resourceTypes == null || resourceTypes.Count == 0)
            {
                return true;
            }

            var matchedResourceItem = proxyState.ResourcesCache.Any(
                pair => (pair.Value.Id.EndsWith(session.InitialApp) || pair.Value.Id.Equals(session.InitialAppResourceId))
                        && resourceTypes.Contains(pair.Value.Type));

            return matchedResourceItem;
        }
    }
}
