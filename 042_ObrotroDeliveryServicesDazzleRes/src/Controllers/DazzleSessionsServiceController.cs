/*
 * Serves the XML-over-POST endpoints that list a user's sessions, reconnect (launch) one of them,
 * and disconnect or log off sessions. Each action first runs its filter attributes in their
 * numbered order and then checks the posted DTO. It then has
 * RequestWrapperControllerUtilities.EnsureRequestWrapperConstructed fill RequestWrapper, returning
 * that call's result as the response whenever it is non-null. Next it converts the DTO to a model,
 * delegates to SessionUtilities or LaunchUtilities, and serialises a DTO back with a vendor XML
 * media type. RouteResolver, created in Initialize, and CreatedTime, set in the constructor, are
 * per-instance state used by listing and launching. FarmUnavailableException is absorbed at each
 * backend call rather than propagated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using TraceHelper = Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers.TraceHelper;
using System.Web.Routing;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.Mvc.ModelBinders;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.PerformanceCounters;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionParameters;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionState;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionResult;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Launch;
using Obrotro.DeliveryServices.ResourcesCommon.Models.SessionParameters;
using Obrotro.DeliveryServices.ResourcesCommon.Models.SessionState;
using Obrotro.DeliveryServices.ResourcesCommon.Models.SessionResult;
using Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.Cas;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.DazzleResources.Web.PerformanceCounters;
using Obrotro.DeliveryServices.Security.ObneZo;
using Obrotro.DeliveryServices.ServiceLocator;
using com.obrotro.wing.core;
using IRequestWrapper = Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.IRequestWrapper;
using Obrotro.DeliveryServices.ResourcesCommon.Customization;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    /// <summary>
    /// Output caching uses the configured profile named NoCache for every action on this
    /// controller.
    /// </summary>
    [OutputCache(CacheProfile = "NoCache")]
    public class DazzleSessionsServiceController : BaseMvcController, IRequestWrapperConsumer, IRouteResolverHolder, IGatewayStateHolder
    {
        #region Fields
        /// <summary>
        /// Used as the controller route value both when building each session's LaunchIcaUrl and
        /// when LaunchControllerUtilities builds launch DTO URLs, so it has to match the name MVC
        /// routes to this class.
        /// </summary>
        private const string ControllerName = "DazzleSessionsService";
        /// <summary>
        /// Must match the LaunchSession action's name so that the generated LaunchIcaUrl routes
        /// back to that method.
        /// </summary>
        private const string LaunchSessionAction = "LaunchSession";

        /// <summary>
        /// Shared static tracer for warning and information messages, separate from the
        /// AOLogEventSource events logged per request.
        /// </summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;
        /// <summary>
        /// Static, so one counter is shared by every controller instance; it only times the body of
        /// ListSessions.
        /// </summary>
        private static readonly ListSessionsBodyCounter ListSessionsBodyCounter = new ListSessionsBodyCounter();
        #endregion

        #region Constructors

        /// <summary>
        /// MVC builds a controller for each request, so the timestamp marks when this request's
        /// controller was made.
        /// </summary>
        public DazzleSessionsServiceController()
        {
            // Captured once here and later passed to ParseLaunchParameters, so launch parsing uses
            // this instant rather than the moment parsing runs.
            CreatedTime = SystemTime.Now;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Private setter: only the constructor assigns it.
        /// </summary>
        public DateTime CreatedTime { get; private set; }

        /// <summary>
        /// Actions use this only after EnsureRequestWrapperConstructed(this, ...) has returned
        /// null; the controller hands itself over as the consumer so that call can set this
        /// property.
        /// </summary>
        public IRequestWrapper RequestWrapper { get; set; }

        /// <summary>
        /// Null until Initialize runs, so it cannot be used from the constructor.
        /// </summary>
        public IRouteResolver RouteResolver { get; set; }
        /// <summary>
        /// Nothing in this class assigns it; LaunchSession reads it when handling the file fetch
        /// ticket.
        /// </summary>
        public com.obrotro.wing.core.GatewayState GatewayState { get; set; }

        #endregion

        #region BaseMvcController Overrides
        /// <summary>Initialises the controller for the request inside the request context.</summary>
        /// <param name="requestContext">The context for the request.</param>
        protected override void Initialize(RequestContext requestContext)
        {
            // The base call runs first so the request context is in place before a resolver is
            // built from it.
            base.Initialize(requestContext);
            // Built per request from the current RequestContext, so resolved session URLs are
            // relative to the request being served.
            RouteResolver = new MvcAbsoluteRouteResolver(requestContext);
        }

        #endregion

        #region Actions
        /// <summary>
        /// The Order values fix the filter sequence: encoding, anonymous check, claims, gateway,
        /// request and response content types, then exception handling.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        [EncodingFilter(Order = 1)]
        [PreventAnonymousAccess(Order = 2)]
        [ClaimsAuthRequired(Order = 3)]
        [GatewayFilter(Order = 4)]
        [AcceptRequestContentTypes("application/vnd.obrotro.sessionparams+xml", Order = 5)]
        [AcceptResponseContentTypes("application/vnd.obrotro.sessionstate+xml", Order = 6)]
        [ControllerExceptionHandler(Order = 7)]
        public async Task<ActionResult> ListSessions([ModelBinder(typeof(XmlPostedDataModelBinder))]SessionParametersDto sessionParameters)
        {
            // Returns 400 for a missing body, a null ClientName, or any request whose Tickets is
            // neither null nor empty; listing takes no tickets, unlike disconnect and log-off.
            if (sessionParameters == null || sessionParameters.ClientName == null || !sessionParameters.Tickets.IsNullOrEmpty())
                return BadRequest();

            // The timer is disposed when the using block ends, so every return inside it is timed,
            // including the early routing return.
            using (ListSessionsBodyCounter.GetOperationTimer())
            {
                // A non-null result means the wrapper could not be set up, and that result is
                // returned as the response.
                var routing = RequestWrapperControllerUtilities.EnsureRequestWrapperConstructed(this, sessionParameters);
                if (routing != null)
                    return routing;

                // The customisations manager is optional; when none is registered, a null modifier
                // delegate is passed to Xml.
                var customizationsManager = ServiceLocation.GetInstanceOrDefault<CustomizationsManager>();
                XmlResult.ModifierDelegate clientResourcesModifier = (customizationsManager != null) ? customizationsManager.ModifySessionEnumerationResult : (XmlResult.ModifierDelegate)null;

                // If reconnect is disallowed, the backend is never queried and a Full enumeration
                // with an empty list is returned. This differs from the Failed enumeration that
                // FindSessionsAsync gives when the farm is unreachable.
                var sessionState = IsSessionReconnectAllowed() 
                    ? await FindSessionsAsync(ConvertToModel(sessionParameters))
                    : new SessionState
                    {
                        EnumerationType = EnumerationType.Full,
                        Sessions = new List<Session>()
                    };

                // The model is mapped to its contract DTO before XML serialisation.
                var sessionStateDto = SessionControllerUtilities.ConvertToDto(sessionState);
                return Xml(sessionStateDto, "application/vnd.obrotro.sessionstate+xml", clientResourcesModifier);
            }
        }

        #region LaunchSession
        /// <summary>
        /// The route request method for launching a session.
        /// This method parses the request parameters and reconnects to the
        /// requested ICA session.
        /// </summary>
        /// <param name="sessionId">Parameter in the request specifying the session id</param>
        /// <param name="launchParameters">Posted XML, containing call parameters for this request.</param>
        /// <returns>XmlResult data containing the results of the request (session url).</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [EncodingFilter(Order = 1)]
        [PreventAnonymousAccess(Order = 2)]
        [ClaimsAuthRequired(Order = 3)]
        [GatewayFilter(Order = 4)]
        [AcceptRequestContentTypes("application/vnd.obrotro.launchparams+xml", Order = 5)]
        [AcceptResponseContentTypes("application/vnd.obrotro.launchdata+xml", Order = 6)]
        [ControllerExceptionHandler(Order = 7)]
        public ActionResult LaunchSession(string sessionId, [ModelBinder(typeof(XmlPostedDataModelBinder))] LaunchParametersDto launchParameters)
        {
            // The context id ties together every AOLogEventSource event logged for this request.
            var contextID = this.HttpContext.GetContextID();

            AOLogEventSource.Tracer.EntryTrace(contextID, "ReconnectIcaSession");

            // A missing or unbindable launch body is rejected with 400 before the session id is
            // looked at.
            if ( launchParameters == null)
            {
                AOLogEventSource.Tracer.TraceErrorMsg(contextID, "ReconnectIcaSession: argument 'launchParameters' is missing or invalid");
                return BadRequest();
            }
            // Listing puts GetSanitisedId output into each LaunchIcaUrl, so the incoming id is
            // mapped back with GetRawId; a null or empty result gives 400.
            sessionId = IdSanitiser.GetRawId(sessionId);
            if (String.IsNullOrEmpty(sessionId)) {
                AOLogEventSource.Tracer.TraceErrorMsg(contextID, "ReconnectIcaSession: argument 'sessionId' is missing or invalid");
                Tracer.WriteInformation("Invalid format session id requested: {0}", sessionId);
                return BadRequest();
            }

            ActionResult launchFailure;
            // ParseLaunchParameters reports problems through the out parameter; a non-null value
            // is the response to return, and launchSettings should not be used in that case.
            var launchSettings = LaunchControllerUtilities.ParseLaunchParameters(launchParameters, CreatedTime, out launchFailure);
            if (launchFailure != null)
            {
                AOLogEventSource.Tracer.LaunchSessionInvalidParameters(contextID, sessionId);
                return launchFailure;
            }
            
            // Parameters are parsed before the wrapper is built, so malformed launch settings are
            // rejected without doing that work.
            launchFailure = RequestWrapperControllerUtilities.EnsureRequestWrapperConstructed(this, launchParameters);
            if (launchFailure != null)
            {
                AOLogEventSource.Tracer.LaunchSessionEnsureRequestWrapperConstructedFailure(contextID, sessionId);
                return launchFailure;
            }

            // Only IncludeActiveSessions is set, so the id lookup also considers active sessions.
            var reconnectParameters = new Obrotro.DeliveryServices.ResourcesCommon.Models.SessionParameters.SessionParameters
            {
                IncludeActiveSessions = true,
            };

            ResourceWrapper activeSessionResource;
            try
            {
                // Returns null when no session with this id is visible through the current
                // RequestWrapper.
                activeSessionResource = SessionUtilities.FindSessionById(RequestWrapper, sessionId, reconnectParameters);
            }
            catch (FarmUnavailableException)
            {
                // An unreachable farm is handled like an unknown id, so both end in the 404 below.
                AOLogEventSource.Tracer.LaunchSessionFarmUnavailableException(contextID, sessionId);
                activeSessionResource = null;
            }

            // 404 covers both unknown ids and sessions the caller may not see, as the warning text
            // says.
            if (activeSessionResource == null)
            {
                Tracer.WriteWarning(@"LaunchSession request with missing/unauthorised session id");
                return NotFound();
            }

            // The CAS ticket service is chosen from the launch parameters together with the
            // caller's claims principal and authentication token.
            var casTicketService = CasTicketServiceFactory.GetCasTicketServiceFactoryInstance(launchParameters, ClaimsPrincipal, AuthenticationToken);

            // The result may be a LaunchFailed; that case is still turned into a DTO and returned,
            // and is only told apart when logging below.
            LaunchResult result = LaunchUtilities.IcaLaunch(RequestWrapper, activeSessionResource.Resource, launchSettings, null, casTicketService);

            var dto = LaunchControllerUtilities.ConvertToDto(RouteResolver, ControllerName, result);

            // Customisation runs before signing, so any signing applies to the already customised
            // ICA file.
            LaunchUtilities.CustomizeIcaFile(dto);
            LaunchUtilities.SignIcaFileIfRequired(dto);

            // The file fetch ticket is handled after the launch has already run, so a failure here
            // returns an error even though IcaLaunch has completed.
            LaunchControllerUtilities.HandleFileFetchTicket(ControllerContext.RequestContext, launchParameters, dto, GatewayState, out launchFailure);
            if (launchFailure != null)
            {
                // A null CreateFileFetchTicket is logged as 0, the same value as false.
                AOLogEventSource.Tracer.LaunchSessionFileFetchTicketFailure(contextID, sessionId, Convert.ToInt32(launchParameters.CreateFileFetchTicket ?? false));
                return launchFailure;
            }

            // A failed launch still returns 200 with the launch DTO; only the logged event differs
            // from a success.
            var failed = result as LaunchFailed;
            if (failed != null)
            {
                AOLogEventSource.Tracer.LaunchSessionFailed(contextID, failed.MessageKey);
            }
            else
            {
                AOLogEventSource.Tracer.LaunchSessionSuccess(contextID, sessionId);
            }

            return Xml(dto, "application/vnd.obrotro.launchdata+xml");
        }
        #endregion
        /// <summary>
        /// Same filter chain as ListSessions except for the response media type.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        [EncodingFilter(Order = 1)]
        [PreventAnonymousAccess(Order = 2)]
        [ClaimsAuthRequired(Order = 3)]
        [GatewayFilter(Order = 4)]
        [AcceptRequestContentTypes("application/vnd.obrotro.sessionparams+xml", Order = 5)]
        [AcceptResponseContentTypes("application/vnd.obrotro.sessionresults+xml", Order = 6)]
        [ControllerExceptionHandler(Order = 7)]
        public async Task<ActionResult> DisconnectSessions([ModelBinder(typeof(XmlPostedDataModelBinder))] SessionParametersDto sessionParametersDto)
        {
            string contextID = this.HttpContext.GetContextID();

            AOLogEventSource.Tracer.EntryTrace(contextID, "DazzleSessionsServiceController.DisconnectSessions");

            // Unlike ListSessions, tickets are allowed here; only a null body or a null ClientName
            // is rejected.
            if (sessionParametersDto == null)
            {
                AOLogEventSource.Tracer.TraceErrorMsg(contextID, "DazzleSessionsServiceController.DisconnectSessions: argument 'sessionParametersDto' is missing or invalid.");
                return BadRequest();
            }

            if (sessionParametersDto.ClientName == null)
            {
                AOLogEventSource.Tracer.TraceErrorMsg(contextID, "DazzleSessionsServiceController.DisconnectSessions: attribute 'sessionParametersDto.ClientName' is null.");
                return BadRequest();
            }

            // The full DTO, including ClientName, goes to wrapper construction; ConvertToModel
            // does not copy ClientName.
            var routing = RequestWrapperControllerUtilities.EnsureRequestWrapperConstructed(this, sessionParametersDto);
            if (routing != null)
            {
                AOLogEventSource.Tracer.TraceErrorMsg(contextID, "DazzleSessionsServiceController.DisconnectSessions failed while calling 'EnsureRequestWrapperConstructed'");
                return routing;
            }

            // Farm unavailability comes back as a Failure status, so this await returns a result
            // rather than throwing for that case.
            var sessionResultModel = await DisconnectSessionsAsync(ConvertToModel(sessionParametersDto));
            var sessionDto = SessionControllerUtilities.ConvertToDto(sessionResultModel);

            // The exit event is logged only on this success path; the early returns above log an
            // error instead.
            AOLogEventSource.Tracer.ExitTrace(contextID, "DazzleSessionsServiceController.DisconnectSessions");

            return Xml(sessionDto, "application/vnd.obrotro.sessionresults+xml");
        }

        /// <summary>
        /// Differs from DisconnectSessions only in using StoreAnonymousAuthentication at Order 2
        /// instead of PreventAnonymousAccess.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        [EncodingFilter(Order = 1)]
        [StoreAnonymousAuthentication(Order = 2)]
        [ClaimsAuthRequired(Order = 3)]
        [GatewayFilter(Order = 4)]
        [AcceptRequestContentTypes("application/vnd.obrotro.sessionparams+xml", Order = 5)]
        [AcceptResponseContentTypes("application/vnd.obrotro.sessionresults+xml", Order = 6)]
        [ControllerExceptionHandler(Order = 7)]
        public async Task<ActionResult> LogOffSessions([ModelBinder(typeof(XmlPostedDataModelBinder))] SessionParametersDto sessionParametersDto)
        {
            string contextID = this.HttpContext.GetContextID();

            AOLogEventSource.Tracer.EntryTrace(contextID, "DazzleSessionsServiceController.LogOffSessions");

            if (sessionParametersDto == null)
            {
                AOLogEventSource.Tracer.TraceErrorMsg(contextID, "DazzleSessionsServiceController.LogOffSessions: argument 'sessionParametersDto' is missing or invalid.");
                return BadRequest();
            }

            if (sessionParametersDto.ClientName == null)
            {
                AOLogEventSource.Tracer.TraceErrorMsg(contextID, "DazzleSessionsServiceController.LogOffSessions: attribute 'sessionParametersDto.ClientName' is null.");
                return BadRequest();
            }

            // A non-null routing result ends the request before any log-off is attempted.
            var routing = RequestWrapperControllerUtilities.EnsureRequestWrapperConstructed(this, sessionParametersDto);
            if (routing != null)
            {
                AOLogEventSource.Tracer.TraceErrorMsg(contextID, "DazzleSessionsServiceController.LogOffSessions failed while calling 'EnsureRequestWrapperConstructed'");
                return routing;
            }

            // ConvertToModel always returns a new object, so the null guard in LogOffSessionsAsync
            // does not trigger from here.
            var sessionResultModel = await LogOffSessionsAsync(ConvertToModel(sessionParametersDto));
            var sessionDto = SessionControllerUtilities.ConvertToDto(sessionResultModel);

            AOLogEventSource.Tracer.ExitTrace(contextID, "DazzleSessionsServiceController.LogOffSessions");

            return Xml(sessionDto, "application/vnd.obrotro.sessionresults+xml");
        }
        #endregion

        #region Finding Sessions
        /// <summary>
        /// Passes ConvertSessionResourceWrapperToSession as the converter, so each session found is
        /// mapped through it with this instance's RouteResolver.
        /// </summary>
        private async Task<SessionState> FindSessionsAsync(SessionParameters sessionParams)
        {
            try
            {
                return await SessionUtilities.FindSessionsAsync(RequestWrapper, sessionParams, ConvertSessionResourceWrapperToSession);
            }
            catch (FarmUnavailableException)
            {
                // An unreachable farm gives a Failed enumeration with no session list rather
                // than an error, so listing still succeeds.
                return new SessionState
                {
                    EnumerationType = EnumerationType.Failed
                };
            }
        }

        /// <summary>
        /// Maps one backend session to the contract model: the id is sanitised, a null
        /// GetIdAtSource becomes an empty InitialApp, and LaunchIcaUrl is set only for ICA
        /// 3.0-capable sessions.
        /// </summary>
        private Session ConvertSessionResourceWrapperToSession(SessionResourceWrapper resourceWrapper)
        {
            var id = IdSanitiser.GetSanitisedId(resourceWrapper.Id);

            var resource = resourceWrapper.Resource;
            var initialApp = resource.GetIdAtSource() ?? "";
            var session = new Session { Id = id,
                                        ServerType = resourceWrapper.ServerType,
                                        InitialApp = initialApp,
                                        InitialAppResourceAggregated = resourceWrapper.InitialAppResourceAggregated,
                                        InitialAppResourceId = resourceWrapper.InitialAppResourceId,
                                        PublisherName = resourceWrapper.PublisherName
            };

            // A null ClientTypes is treated as empty, which leaves LaunchIcaUrl unset instead of
            // throwing.
            var clientTypes = resourceWrapper.ClientTypes ?? new string[0];
            if (clientTypes.Contains(ClientTypes.Ica30))
            {
                // Controller, action and the sanitised id make a URL that targets LaunchSession,
                // where GetRawId maps the id back.
                var routeValues = new RouteValueDictionary(new Dictionary<string, object>
                                                           {
                                                               {RouteValueUtilities.ControllerKey, ControllerName},
                                                               {RouteValueUtilities.ActionKey, LaunchSessionAction},
                                                               {"sessionId", id}
                                                           });

                

                // Uses the resolver built in Initialize; the second argument is passed as null.
                session.LaunchIcaUrl = RouteResolver.ResolveRoute(routeValues, null);
            }

            return session;
        }
        #endregion

        #region Disconnecting Sessions
        /// <summary>
        /// This method performs the logic for the disconnect sessions endpoint.
        /// </summary>
        /// <param name="sessionParams">Contains the data to be passed onto the XenApp backend.</param>
        /// <returns>The result of the disconnect call.</returns>
        private async Task<SessionResult> DisconnectSessionsAsync(SessionParameters sessionParams)
        {
            // Logged with the same request context id as the calling action.
            string contextID = this.HttpContext.GetContextID();
            AOLogEventSource.Tracer.EntryTrace(contextID, "DazzleSessionsServiceController.DisconnectSessionsAsync");

            // From DisconnectSessions this cannot be null because ConvertToModel always builds a
            // new object; the check protects other callers.
            if (sessionParams == null)
            {
                AOLogEventSource.Tracer.TraceErrorMsg(contextID, "DazzleSessionsServiceController.DisconnectSessionsAsync invalid argument: 'sessionParams' is null.");
                throw new ArgumentNullException("sessionParams");
            }

            try
            {
                // Await inside try so that a FarmUnavailableException raised by the asynchronous
                // call is caught here.
                return await SessionUtilities.DisconnectSessionsAsync(RequestWrapper, sessionParams);
            }
            catch (FarmUnavailableException)
            {
                AOLogEventSource.Tracer.TraceErrorMsg(contextID, "DazzleSessionsServiceController.DisconnectSessionsAsync failed with 'FarmUnavailableException'.");
                // An unreachable farm is reported in the result body with Failure status instead of
                // as an HTTP failure.
                return new SessionResult { Status = SessionResultStatus.Failure };
            }
        }
        #endregion

        #region Logging off a user's session
        /// <summary>
        /// This method performs the logic for the log off session endpoint.
        /// </summary>
        /// <param name="sessionParams">Contains the data to be passed onto the XenApp backend.</param>
        /// <returns>The result of the logoff call.</returns>
        private async Task<SessionResult> LogOffSessionsAsync(SessionParameters sessionParams)
        {
            // Same shape as DisconnectSessionsAsync, delegating to the log-off call instead.
            string contextID = this.HttpContext.GetContextID();
            AOLogEventSource.Tracer.EntryTrace(contextID, "DazzleSessionsServiceController.LogOffSessionsAsync");

            if (sessionParams == null)
            {
                AOLogEventSource.Tracer.TraceErrorMsg(contextID, "DazzleSessionsServiceController.LogOffSessionsAsync invalid argument: 'sessionParams' is null.");
                throw new ArgumentNullException("sessionParams");
            }

            try
            {
                // Awaited inside the try block so an asynchronous FarmUnavailableException is
                // turned into a Failure result.
                return await SessionUtilities.LogOffSessionsAsync(RequestWrapper, sessionParams);
            }
            catch (FarmUnavailableException)
            {
                AOLogEventSource.Tracer.TraceErrorMsg(contextID, "DazzleSessionsServiceController.LogOffSessionsAsync failed with 'FarmUnavailableException'.");
                // As with disconnect, an unreachable farm becomes a Failure status in the result
                // body.
                return new SessionResult { Status = SessionResultStatus.Failure };
            }
        }
        #endregion
        /// <summary>
        /// Handles the current appliance and request specific conditions on allowing session reconnect.
        /// </summary>
        /// <returns>True if session reconnect is allowed, false otherwise</returns>
        private bool IsSessionReconnectAllowed()
        {
            // Set default value for reconnect to allow reconnect
            bool sessionReconnectAllowed = true;

            // Check if 'AllowSessionReconnect' was set in service config section
            var resourcesService = ServiceLocation.GetInstanceOrDefault<ResourcesServiceSection>();
            // With no registered ResourcesServiceSection the default of true stands; when one is
            // registered, its AllowSessionReconnect value wins, including false.
            if (resourcesService != null)
            {
                sessionReconnectAllowed = resourcesService.AllowSessionReconnect;
            }

            // Read on each ListSessions call, not cached, so a change to the registered section
            // shows up on later requests.
            return sessionReconnectAllowed;
        }

        /// <summary>
        /// This method converts the SessionParametersDto (Dazzle version of the session parameters)
        /// to the core version of the session parameters model.
        /// </summary>
        /// <param name="sessionParametersDto">The session parameters sent in the POST request.</param>
        /// <returns>The session parameters model.</returns>
        private static SessionParameters ConvertToModel(SessionParametersDto sessionParametersDto)
        {
            // The helper is created with a null argument for each conversion; the DTO itself must
            // be non-null, which every caller checks first.
            var ticketHelper = new TicketIntegrityHelper(null);

            // Tickets go through ParseValidTicketValues, so the model holds that method's output
            // rather than the raw posted list; ClientName is not carried over.
            return new SessionParameters
            {
                IncludeActiveSessions = sessionParametersDto.IncludeActiveSessions,
                Tickets = ticketHelper.ParseValidTicketValues(sessionParametersDto.Tickets),
                AppSessionsOnly = sessionParametersDto.AppSessionsOnly
            };
        }
    }
}
