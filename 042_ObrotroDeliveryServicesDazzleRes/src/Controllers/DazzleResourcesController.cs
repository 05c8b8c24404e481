namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;
    using System.Web.Mvc;
    using System.Web.Routing;
    using com.obrotro.wing.core;
    using com.obrotro.wing.util;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.CoreUtilities.Http;
    using Obrotro.DeliveryServices.CoreUtilities.Security;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.DazzleResources.Common;
    using Obrotro.DeliveryServices.DazzleResources.Common.RequestExceptions;
    using Obrotro.DeliveryServices.DazzleResources.Contract;
    using Obrotro.DeliveryServices.DazzleResources.Security;
    using Obrotro.DeliveryServices.DazzleResources.Subscription;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.DeliveryServices.DazzleResources.Web.PerformanceCounters;
    using Obrotro.DeliveryServices.Framework.FeatureToggle;
    using Obrotro.DeliveryServices.Mvc.Controllers;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
    using Obrotro.DeliveryServices.Mvc.ModelBinders;
    using Obrotro.DeliveryServices.Mvc.Route;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
    using Obrotro.DeliveryServices.ResourcesCommon.Customization;
    using Obrotro.DeliveryServices.ResourcesCommon.Models;
    using Obrotro.DeliveryServices.ResourcesCommon.Models.Groups;
    using Obrotro.DeliveryServices.ResourcesCommon.Models.Launch;
    using Obrotro.DeliveryServices.ResourcesCommon.Models.MachinePowerOff;
    using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;
    using Obrotro.DeliveryServices.ResourcesCommon.Parsers;
    using Obrotro.DeliveryServices.ResourcesCommon.PerformanceCounters;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.Cas;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
    using Obrotro.DeliveryServices.DazzleResources.Workflow;
    using Obrotro.DeliveryServices.Security.Claims.Specializations;
    using Obrotro.DeliveryServices.Security.ObneZo;
    using Obrotro.DeliveryServices.Security.ObneZo.Core;
    using Obrotro.DeliveryServices.Security.ObneZo.SessionManager;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.Web.Route;
    using Obrotro.DeliveryServices.ResourcesCommon.Models.DesktopAssignment;
    using Obrotro.DeliveryServices.ResourcesCommon.Models.ApplicationInstances;

    // ReSharper disable once ClassNeverInstantiated.Global
    /// <summary>
    /// Implements the Resources API
    /// </summary>
    [OutputCache(CacheProfile = "NoCache")]
    public class DazzleResourcesController : BaseMvcController, IRequestWrapperConsumer, IUsernameHolder, IRouteResolverHolder, 
        IGatewayStateHolder
    {
        private const string ControllerName = "DazzleResources";

        private const string RadeServiceAction = "RadeService";
        private const string RadeServiceController = "RadeService";
        private const string RadeServiceActionHint = RadeServiceController + "." + RadeServiceAction;

        private static readonly Tracer Tracer = TraceHelper.Tracer;
        private static readonly int[] AllowedIconSizes = { 16, 24, 32, 48, 64, 96, 128, 256, 512 };
        private static readonly ConvertResourcesCounter ConvertResourcesCounter = new ConvertResourcesCounter();
        private static readonly GetImageWholeBodyCounter GetImageWholeBodyCounter = new GetImageWholeBodyCounter();
        private static readonly ListBodyCounter ListBodyCounter = new ListBodyCounter();
        private static readonly ListWithoutAutoProvisionBodyCounter ListWithoutAutoProvisionBodyCounter = new ListWithoutAutoProvisionBodyCounter();
        private static readonly UpdateResourcesImageCacheCounter UpdateResourcesImageCacheCounter = new UpdateResourcesImageCacheCounter();

        public DazzleResourcesController()
        {
            this.CreatedTime = SystemTime.Now;
        }

        public IRequestWrapper RequestWrapper { get; set; }
        public UserData Username { get; set; }
        public IRouteResolver RouteResolver { get; set; }
        public GatewayState GatewayState { get; set; }

        public DateTime CreatedTime { get; private set; }

        public IEnumerable<Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers.IResourcePopulator> ResourcePopulators { get; set; }

        private CustomizationsManager CustomizationsManager { get; set; }

        protected override void Initialize(RequestContext requestContext)
        {
            base.Initialize(requestContext);

            this.RouteResolver = new MvcAbsoluteRouteResolver(requestContext);
            this.ResourcePopulators = CreatePopulators(this.RouteResolver);

            this.CustomizationsManager = ServiceLocation.GetInstanceOrDefault<CustomizationsManager>();
        }

        /// <summary>
        /// Creates the populators needed by the controller for enumeration.
        /// </summary>
        /// <remarks>
        ///     PRESENTATION LAYER
        /// Populators fill the public model out with additional stuff for the response that by default is built in the contract and wouldn't
        /// be needed for simple cases when used outside the context of a response.
        /// </remarks>
        /// <param name="routeResolver">The IRouteResolver</param>
        /// <returns>A list of IResourcePopulator instances</returns>
        private static IEnumerable<Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers.IResourcePopulator> CreatePopulators(IRouteResolver routeResolver)
        {
            IResourcePopulator[] populators =
            {
                new DazzleResourcesPopulator(ControllerName, routeResolver),
                new DazzleSubscriptionsPopulator(ControllerName, routeResolver),
                new VirtualPropertiesPopulator(ControllerName, routeResolver),
                new RequestScopePopulator(ControllerName, routeResolver)
            };

            return populators;
        }


        /// <summary>
        ///     Enumerates all the resources linked to the current user.
        /// </summary>
        /// <param name="group">Filter list of groups.</param>
        /// <param name="scope">Request scope. If '$PRELAUNCH$' is passed, prelaunch resources are enumerated.</param>
        /// <param name="subscriptionStatus">
        ///     The subscription status used to filter the results. Valid states are:
        ///     <list type="bullet">
        ///         <item>
        ///             <description>
        ///                 Unsubscribed: The user does currently not have a subscription to the resource and has not ignored
        ///                 it recently
        ///             </description>
        ///         </item>
        ///         <item>
        ///             <description>
        ///                 Subscribed: The user has a current subscription to the resource. Most resources are automatically
        ///                 subscribed and are neither launchable nor favorites.
        ///             </description>
        ///         </item>
        ///         <item>
        ///             <description>
        ///                 Launchable: The user has a current subscription to the resource and it either has been used
        ///                 before or is marked as autosubscribed.
        ///             </description>
        ///         </item>
        ///         <item>
        ///             <description>
        ///                 Favorite: The user has a current subscription to the resource, the resource has been
        ///                 used before or is autosubscribed and the user has marked it as one of her favorites.
        ///             </description>
        ///         </item>
        ///     </list>
        /// </param>
        /// <param name="clientName">Passes a client name (usually host name) to the evaluation of farms.</param>
        /// <param name="clientAddress">Passes a client address (usually ip address) to the evaluation of farms.</param>
        /// <returns>An Action Result.</returns>
        /// <response code="200">
        /// The list of resources for the user along with details. If $PRELAUNCH$ is passed as a scope, the result
        /// contains a list of configured prelaunch resources.
        /// </response>
        [AcceptVerbs(HttpVerbs.Get), EncodingFilter(Order = 1)]
        [SessionManagerAuthentication(Order = 2)]
        [StoreAnonymousAuthentication(Order = 3)]
        [ClaimsAuthRequired(Order = 4)]
        [GatewayFilter(Order = 5), AcceptResponseContentTypes(new[] { "application/vnd.obrotro.resources+xml" }, Order = 6)]
        [ControllerExceptionHandler(Order = 7)]
        public async Task<ActionResult> List(List<string> group = null, string scope = null,
            [ModelBinder(typeof(QueryStringEnumListModelBinder<SubscriptionStatusDto>))]HashSet<SubscriptionStatusDto> subscriptionStatus = null,
           string clientName = null, string clientAddress = null)
        {
            using (ListBodyCounter.GetOperationTimer())
            {
                // A non-null result here is an error response and is returned as is. The wrapper
                // has to exist before any step below reads this.RequestWrapper.
                var result = this.EnsureRequestWrapperConstructed(clientAddress, clientName);
                if (result != null)
                {
                    return result;
                }

                // Sets Username only when subscriptions are enabled; it runs before enumeration
                // and auto-provisioning, which use Username. It throws a 403
                // ControllerActionException if no user string can be made.
                this.SetUserStringIfRequired();

                // The scope must be set on the request wrapper before enumeration, because
                // prelaunch scopes change which resources are enumerated. An unknown scope ends
                // the request with 400.
                if (!SetRequestScope(this.RequestWrapper, scope, out result))
                {
                    return result;
                }

                var resourcesEnumerationResult = await this.GetResourcesEnumerationResultAsync();


                // Auto-subscribing can change subscription state, so when this returns true the
                // list is enumerated again; the DTOs below must be built from the second result or
                // new subscriptions would be missing from the response.
                if (AutoProvisionUtilities.SubscribeAutoProvisionedResources(this.Username, resourcesEnumerationResult.Resources, this.RequestWrapper))
                {
                    // Changes were made therefore re - Enumerate the resources.
                    resourcesEnumerationResult = await this.GetResourcesEnumerationResultAsync();
                }

                // Scope is read back from the wrapper, so a null query scope reaches the DTOs as
                // null and the resources keep their own RequestScope.
                var resourcesDto = this.GetResourcesDto(resourcesEnumerationResult, group, subscriptionStatus, this.RequestWrapper.GetScope());

                // With no CustomizationsManager registered the XML is written without a modifier.
                Obrotro.DeliveryServices.Mvc.Controllers.ActionResults.XmlResult.ModifierDelegate xmlResultModifier =
                    this.CustomizationsManager == null ? null :
                    new Obrotro.DeliveryServices.Mvc.Controllers.ActionResults.XmlResult.ModifierDelegate(this.CustomizationsManager.ModifyAppEnumerationResult);

                CloudTraceHelper.Tracer.WriteInformation("Enumeration successful.");
                return Xml(resourcesDto, "application/vnd.obrotro.resources+xml", xmlResultModifier);
            }
        }


        [AcceptVerbs(HttpVerbs.Get), EncodingFilter(Order = 1)]
        [StoreAnonymousAuthentication(Order = 2)]
        [ClaimsAuthRequired(Order = 3)]
        [GatewayFilter(Order = 4), AcceptResponseContentTypes(new[] { "application/vnd.obrotro.resources+xml" }, Order = 5)]
        [ControllerExceptionHandler(Order = 6)]
        public async Task<ActionResult> ListWithoutAutoProvision(List<string> group = null, string scope = null,
            [ModelBinder(typeof(QueryStringEnumListModelBinder<SubscriptionStatusDto>))]HashSet<SubscriptionStatusDto> subscriptionStatus = null,
           string clientName = null, string clientAddress = null)
        {
            using (ListWithoutAutoProvisionBodyCounter.GetOperationTimer())
            {
                // Matches List but never calls AutoProvisionUtilities, so enumeration runs once
                // and subscriptions stay as they are; session manager authentication is also not
                // in this filter chain.
                var result = this.EnsureRequestWrapperConstructed(clientAddress, clientName);
                if (result != null)
                {
                    return result;
                }

                this.SetUserStringIfRequired();

                if (!SetRequestScope(this.RequestWrapper, scope, out result))
                {
                    return result;
                }

                var resourcesEnumerationResult = await this.GetResourcesEnumerationResultAsync();

                var resourcesDto = this.GetResourcesDto(resourcesEnumerationResult, group, subscriptionStatus, this.RequestWrapper.GetScope());

                Obrotro.DeliveryServices.Mvc.Controllers.ActionResults.XmlResult.ModifierDelegate xmlResultModifier =
                    this.CustomizationsManager == null ? null :
                    new Obrotro.DeliveryServices.Mvc.Controllers.ActionResults.XmlResult.ModifierDelegate(this.CustomizationsManager.ModifyAppEnumerationResult);

                return Xml(resourcesDto, "application/vnd.obrotro.resources+xml", xmlResultModifier);
            }
        }

        /// <summary>
        ///     Retrieves a single resource.
        /// </summary>
        /// <param name="id">Resource Id</param>
        /// <param name="scope">Request scope</param>
        /// <param name="clientName">Passes a client name (usually host name) to the evaluation of farms.</param>
        /// <param name="clientAddress">Passes a client address (usually ip address) to the evaluation of farms.</param>
        /// <returns>An Action Result.</returns>
        /// <response code="200">The resource details for a given resource id.</response>
        [AcceptVerbs(HttpVerbs.Get), EncodingFilter(Order = 1)]
        [StoreAnonymousAuthentication(Order = 2)]
        [ClaimsAuthRequired(Order = 3)]
        [GatewayFilter(Order = 4), AcceptResponseContentTypes(new[] { "application/vnd.obrotro.resource+xml" }, Order = 5)]
        [ControllerExceptionHandler(Order = 6)]
        public ActionResult Index([ModelBinder(typeof(SanitisedStringBinder))] string id, string clientName = null, string clientAddress = null, string scope = null)
        {
            // Empty and null ids are both refused with 400 before the request wrapper is built.
            if (string.IsNullOrEmpty(id))
            {
                Tracer.WriteWarning("Missing or invalid resource id");
                return HttpStatus(HttpStatusCode.BadRequest);
            }

            var result = this.EnsureRequestWrapperConstructed(clientAddress, clientName);
            if (result != null)
            {
                return result;
            }

            if (!SetRequestScope(this.RequestWrapper, scope, out result))
            {
                return result;
            }
            // A null resource covers both an unknown id and a farm failure, since FindResourceById
            // catches FarmUnavailableException and returns null; both give 404 ResourceNotFound.
            var resource = this.FindResourceById(id);

            if (resource == null)
            {
                Tracer.WriteInformation("Failed to find resource with id: {0}", id);
                return NotFound("ResourceNotFound");
            }

            // Here the user string is set after the lookup, so a failed lookup returns 404 before
            // any 403 for a missing user string can be raised.
            this.SetUserStringIfRequired();

            var resourceDto = this.GetResourceDto(resource, this.RequestWrapper.GetScope());

            Obrotro.DeliveryServices.Mvc.Controllers.ActionResults.XmlResult.ModifierDelegate xmlResultModifier =
                this.CustomizationsManager == null ? null :
                new Obrotro.DeliveryServices.Mvc.Controllers.ActionResults.XmlResult.ModifierDelegate(this.CustomizationsManager.ModifySingleAppEnumerationResult);

            return Xml(resourceDto, "application/vnd.obrotro.resource+xml", xmlResultModifier);
        }

        /// <summary>
        ///     Launches a resource in ICA session.
        /// </summary>
        /// <param name="id">The resource ID.</param>
        /// <param name="retryKey">This is an opaque string value that can be specified in subsequent retries</param>
        /// <param name="scope">Request scope. Third party gateways can specify '$PRELAUNCH$' to launch prelaunch resources.</param>
        /// <param name="retryIdHint">This is an opaque string value that is returned in earlier iteration responses.</param>
        /// <param name="launchParams">Clients specific configurations.</param>
        /// <param name="sessionManagerData">Gateway specific configurations (i.e. StoreFront / NetScaler / Receiver)</param>
        /// <returns>An Action Result.</returns>
        /// <response code="200">Launch succeeded.</response>
        [AcceptVerbs(HttpVerbs.Post), EncodingFilter(Order = 1)]
        [SessionManagerAuthentication(Order = 2)]
        [StoreAnonymousAuthentication(Order = 3)]
        [ClaimsAuthRequired(Order = 4)]
        [GatewayFilter(Order = 5), AcceptResponseContentTypes(new[] { "application/vnd.obrotro.launchdata+xml" }, Order = 6), AcceptRequestContentTypes(new[] { "application/vnd.obrotro.launchparams+xml" }, Order = 7)]
        [ControllerExceptionHandler(Order = 8)]
        public ActionResult LaunchIca([ModelBinder(typeof(SanitisedStringBinder))] string id, [ModelBinder(typeof(SanitisedStringBinder))] string retryKey, [ModelBinder(typeof (XmlPostedDataModelBinder))] LaunchParametersDto launchParams, string scope = null, [ModelBinder(typeof(SanitisedStringBinder))] string retryIdHint = null, SessionManagerData sessionManagerData = null)
        {
            var ctx = this.HttpContext.GetContextID();
            AOLogEventSource.Tracer.EntryTrace(ctx, "LaunchIca");
            if (string.IsNullOrEmpty(id))
            {
                AOLogEventSource.Tracer.TraceErrorMsg(ctx, "LaunchIca: argument 'id' is missing or invalid");
                Tracer.WriteWarning("Missing or invalid resource id");
                return HttpStatus(HttpStatusCode.BadRequest);
            }
            if (launchParams == null)
            {
                AOLogEventSource.Tracer.LaunchIcaInvalidParameters(ctx, id);
                return HttpStatus(HttpStatusCode.BadRequest);
            }

            // The launch wrapper is built from launchParams, so launchParams must be checked for
            // null above first.
            var errorResult = this.EnsureRequestWrapperConstructedForLaunch(launchParams);
            if (errorResult != null)
            {
                AOLogEventSource.Tracer.LaunchIcaEnsureRequestWrapperConstructedForLaunchFailure(ctx, id);
                return errorResult;
            }

            if (!SetRequestScope(this.RequestWrapper, scope, out errorResult))
            {
                AOLogEventSource.Tracer.LaunchIcaInvalidScope(ctx, id, scope);
                return errorResult;
            }
            this.SetUserStringIfRequired();

            // errorResult is reused: SetRequestScope left it null on success, and
            // ParseLaunchParameters sets it again, so a non-null value here always means the parse
            // failed.
            var launchSettings = LaunchControllerUtilities.ParseLaunchParameters(launchParams, this.CreatedTime,out errorResult);
            if (errorResult != null)
            {
                AOLogEventSource.Tracer.LaunchIca_ParseLaunchParameters_Failed(ctx, id);
                return errorResult;
            }

            // Get SessionManager Data and add to launch
            if (sessionManagerData != null)
            {
                launchSettings.AnonymousUserId = sessionManagerData.AnonymousUserId;
                launchSettings.TenantId = sessionManagerData.TenantId;
                launchSettings.IsPrelaunch = sessionManagerData.IsPrelaunch;
                launchSettings.DisableAutoLogoff = sessionManagerData.DisableAutoLogoff;
            }

            var casTicketFactory = CasTicketServiceFactory.GetCasTicketServiceFactoryInstance(launchParams, this.ClaimsPrincipal, this.AuthenticationToken);
            LaunchUtilities.LaunchBestResultDetail result;

            try
            {
                // IsLaunchable is passed as a delegate so the subscription check runs inside the
                // best-result search for each candidate resource.
                result = LaunchUtilities.IcaLaunchBestResult(this.RequestWrapper, id, launchSettings, retryKey, this.IsLaunchable, retryIdHint, casTicketFactory);
            }
            catch (FarmUnavailableException e)
            {
                var message = "No farms available for launch: {0}";
                Tracer.WriteInformation(message, e);
                CloudTraceHelper.Tracer.WriteInformation(message, e);
                return CreateLaunchNotFoundErrorResult(LaunchUtilities.LaunchBestResultStatus.NotFound);
            }

            if (result.LaunchBestResultStatus != LaunchUtilities.LaunchBestResultStatus.LaunchResult)
            {
                AOLogEventSource.Tracer.LaunchIcaBestResultFailure(ctx, id, (int)result.LaunchBestResultStatus);
                return CreateLaunchNotFoundErrorResult(result.LaunchBestResultStatus);
            }

            var launchResult = LaunchControllerUtilities.ConvertToDto(this.RouteResolver, ControllerName, result.LaunchResult);
            IFeatureToggleState toggleState = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>();


            // Delayed results get no desktop mapping. The resource is looked up again here, so a
            // resource gone since launch turns a launch that worked into 404.
            if (launchResult.Status != LaunchResultDto.LaunchStatus.Delayed && toggleState != null && toggleState.IsEnabled("Obrotro.StoreFront.DesktopICALaunch.Mapping"))
            {
                var resource = this.FindResourceById(id);

                if (resource == null)
                {
                    Tracer.WriteInformation("Failed to find resource with id: {0}", id);
                    return NotFound("ResourceNotFound");
                }

                ResourceDto resourceDto = this.GetResourceDto(resource, this.RequestWrapper.GetScope());
                launchResult = DazzleUtilities.AddDesktopMappingICAProperties(resourceDto, launchResult);
            }

            // Order matters: the ICA file is customised, then signed, so the signature covers the
            // customised content; the file fetch ticket is made from the signed result.
            LaunchUtilities.CustomizeIcaFile(launchResult);
            LaunchUtilities.SignIcaFileIfRequired(launchResult);
            // HandleFileFetchTicket reports failure only through errorResult, which is left null
            // on success.
            LaunchControllerUtilities.HandleFileFetchTicket(this.ControllerContext.RequestContext, launchParams, launchResult, this.GatewayState, out errorResult);
            if (errorResult != null)
            {
                // A null CreateFileFetchTicket is logged as 0.
                AOLogEventSource.Tracer.LaunchIcaFileFetchTicketFailure(ctx, id, Convert.ToInt32(launchParams.CreateFileFetchTicket ?? false));
                return errorResult;
            }

            // Log results
            var launchFailed = result.LaunchResult as LaunchFailed;
            var launchDelayed = result.LaunchResult as LaunchDelayed;
            if (launchFailed != null)
            {
                // Assumes a LaunchFailed always carries an UnderlyingException; a null one would
                // throw here after the launch itself has finished.
                AOLogEventSource.Tracer.LaunchIcaFailure(ctx, id, launchFailed.MessageKey, launchFailed.UnderlyingException.Message);
                CloudTraceHelper.Tracer.WriteError(launchFailed.UnderlyingException.Message);
            }
            else if (launchDelayed != null)
            {
                AOLogEventSource.Tracer.LaunchIcaDelayed(ctx, id, launchDelayed.RetryKey, launchDelayed.RetryReason, launchDelayed.RetryHint);
            }
            else
            {
                AOLogEventSource.Tracer.LaunchIcaSuccess(ctx, id);
                CloudTraceHelper.Tracer.WriteInformation(string.Format("Successful Ica launch. Resource id:{0}.", id));
            }

            return Xml(launchResult, "application/vnd.obrotro.launchdata+xml");
        }

        /// <summary>
        /// On success errorResult is null and the parsed scope, possibly null, is stored on the
        /// request. On failure the scope is not touched and a 400 result is returned.
        /// </summary>
        private static bool SetRequestScope(IRequestWrapper request, string scopeString, out ActionResult errorResult)
        {
            string scope;
            if (TryParseScope(scopeString, out scope))
            {
                request.SetScope(scope);
                errorResult = null;
                return true;
            }

            Tracer.WriteError("Invalid Scope '{0}' passed to request", scopeString);
            errorResult = new HttpStatusActionResult(HttpStatusCode.BadRequest);
            return false;
        }

        /// <summary>
        /// Determines if the given scope specifies a valid request scope
        /// </summary>
        /// <param name="scope">The scope parameter received from the gateway</param>
        /// <param name="parsedScope">If the result is true, the parsed scope (may be null)</param>
        /// <returns>True if the scope is valid</returns>
        [System.ComponentModel.Localizable(false)]
        private static bool TryParseScope(string scope, out string parsedScope)
        {
            // Only null, "$PRELAUNCH$" and "$ANONYMOUS_PRELAUNCH$" are accepted. Matching ignores
            // case, but the canonical upper-case form is stored, so "$prelaunch$" becomes
            // "$PRELAUNCH$". An empty string is rejected.
            parsedScope = null;

            if (scope == null)
            {
                return true;
            }

            if (Strings.EqualsIgnoreCase(scope, "$PRELAUNCH$"))
            {
                parsedScope = "$PRELAUNCH$";
                return true;
            }

            if (Strings.EqualsIgnoreCase(scope, "$ANONYMOUS_PRELAUNCH$"))
            {
                parsedScope = "$ANONYMOUS_PRELAUNCH$";
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates an XmlResult with a launchdata body (designed to work with receiver clients) that fits
        /// the given launch failure status
        /// </summary>
        private static ActionResult CreateLaunchNotFoundErrorResult(LaunchUtilities.LaunchBestResultStatus status)
        {
            // Every failure status maps to 404 with a message key; statuses not listed here,
            // Success included, give 404 with no key.
            switch (status)
            {
                case LaunchUtilities.LaunchBestResultStatus.NotEnabled:
                    return NotFound("ResourceDisabled");
                case LaunchUtilities.LaunchBestResultStatus.NotFound:
                    return NotFound("ResourceNotFound");
                case LaunchUtilities.LaunchBestResultStatus.NotLaunchable:
                    return NotFound("SubscriptionStatusInvalid");
                default:
                    return NotFound();
            }
        }

        /// <summary>
        ///     Launches a resource in RADE session.
        /// </summary>
        /// <param name="id">The resource ID.</param>
        /// <param name="launchParams">Clients specific configurations.</param>
        /// <returns>An Action Result.</returns>
        /// <response code="200">Rade Launch succeeded.</response>
        [AcceptVerbs(HttpVerbs.Post), EncodingFilter(Order = 1)]
        [StoreAnonymousAuthentication(Order = 2)]
        [ClaimsAuthRequired(Order = 3)]
        [GatewayFilter(Order = 4), AcceptResponseContentTypes(new[] { "application/vnd.obrotro.launchdata+xml" }, Order = 5), AcceptRequestContentTypes(new[] { "application/vnd.obrotro.launchparams+xml" }, Order = 6)]
        [ControllerExceptionHandler(Order = 7)]
        public ActionResult LaunchRade([ModelBinder(typeof(SanitisedStringBinder))]string id, [ModelBinder(typeof (XmlPostedDataModelBinder))]LaunchParametersDto launchParams)
        {
            var ctx = this.HttpContext.GetContextID();
            AOLogEventSource.Tracer.EntryTrace(ctx, "LaunchRade");

            if (string.IsNullOrEmpty(id))
            {
                AOLogEventSource.Tracer.TraceErrorMsg(ctx, "LaunchRade: argument 'id' is missing or invalid");
                Tracer.WriteWarning("Missing or invalid resource id");
                return HttpStatus(HttpStatusCode.BadRequest);
            }

            // Unlike LaunchIca, launchParams is not checked for null here; ParseLaunchParameters
            // is called first and decides how a missing body is handled.
            ActionResult errorResult;
            var launchSettings = LaunchControllerUtilities.ParseLaunchParameters(launchParams, this.CreatedTime, out errorResult);
            if (errorResult != null)
            {
                AOLogEventSource.Tracer.LaunchRade_ParseLaunchParameters_Failed(ctx, id);
                return errorResult;
            }

            this.SetUserStringIfRequired();

            errorResult = this.EnsureRequestWrapperConstructed(launchParams);
            if (errorResult != null)
            {
                AOLogEventSource.Tracer.LaunchRadeEnsureRequestWrapperConstructedFailure(ctx, id);
                return errorResult;
            }

            // prioritiseFarmsWithSessions makes the lookup prefer a farm where the user already
            // has a session.
            var resourceWrapper = this.FindResourceById(id, prioritiseFarmsWithSessions: true);


            if (resourceWrapper == null)
            {
                AOLogEventSource.Tracer.LaunchRadeFailedForId(ctx, id, "missing/unauthorised id");
                Tracer.WriteWarning("LaunchRade request with missing/unauthorised id");
                return NotFound("ResourceNotFound");
            }

            // Checks run in a fixed order: missing, then disabled, then not subscribed, then no
            // streaming support. The first failure picks the 404 message key.
            if (!resourceWrapper.Enabled)
            {
                AOLogEventSource.Tracer.LaunchRadeFailedForId(ctx, id, "disabled resource");
                Tracer.WriteWarning("Ignoring launch request for disabled resource: '{0}'", id);
                return NotFound("ResourceDisabled");
            }

            if (!this.IsLaunchable(resourceWrapper))
            {
                AOLogEventSource.Tracer.LaunchRadeFailedForId(ctx, id, "unsubscribed resource");
                Tracer.WriteWarning("Ignoring launch request for unsubscribed resource: '{0}'", id);
                return NotFound("SubscriptionStatusInvalid");
            }

            if (!resourceWrapper.ClientTypes.Contains(ClientTypes.Rade))
            {
                AOLogEventSource.Tracer.LaunchRadeFailedForId(ctx, id, "resource with no streaming launch support");
                Tracer.WriteWarning("Ignoring streaming launch request for resource with no streaming launch support: '{0}'", id);
                return NotFound("UnsupportedOperation");
            }

            // The streaming service address is resolved as an absolute route from this request,
            // since the resolver is an MvcAbsoluteRouteResolver.
            var radeServiceUri = this.RouteResolver.ResolveRoute(RouteValueUtilities.CreateActionRouteValues(RadeServiceAction, RadeServiceController), RadeServiceActionHint);

            var launchResult = LaunchUtilities.RadeLaunch(this.RequestWrapper, resourceWrapper.Resource, launchSettings, radeServiceUri);

            var launchResultDto = LaunchControllerUtilities.ConvertToDto(this.RouteResolver, ControllerName, launchResult);
            var launchFailed = launchResult as LaunchFailed;
            if (launchFailed != null)
            {
                AOLogEventSource.Tracer.LaunchRadeFailedForId(ctx, id, launchFailed.MessageKey);
            }
            else
            {
                AOLogEventSource.Tracer.LaunchRadeSuccess(ctx, id);
            }
            // A LaunchFailed result is still returned as 200 launchdata; only the log entry
            // differs.
            return Xml(launchResultDto, "application/vnd.obrotro.launchdata+xml");
        }

        /// <summary>
        /// Initiate a Machine Power-Off task on the machine associated with a resource.
        /// </summary>
        /// <param name="id">The Resource id.</param>
        /// <param name="powerOffParams">List machine power off related parameters.</param>
        /// <returns>The Machine Power-Off result.</returns>
        ///<response code="(200, 202)">
        ///     Possible status codes are:
        ///     200 OK
        ///     404 Not Found
        ///</response>
        [AcceptVerbs(HttpVerbs.Post), EncodingFilter(Order = 1)]
        [StoreAnonymousAuthentication(Order = 2)]
        [ClaimsAuthRequired(Order = 3)]
        [GatewayFilter(Order = 4)]
        [AcceptResponseContentTypes(new[] { "application/vnd.obrotro.machinepoweroff+xml" }, Order = 5)]
        [AcceptRequestContentTypes(new[] { "application/vnd.obrotro.machinepoweroffparams+xml" }, AllowMissingContentType = true, Order = 6)]
        [ControllerExceptionHandler(Order = 7)]
        public async Task<ActionResult> MachinePowerOff([ModelBinder(typeof(SanitisedStringBinder))]string id, [ModelBinder(typeof(XmlPostedDataModelBinder))]MachinePowerOffParametersDto powerOffParams)
        {
            if (string.IsNullOrEmpty(id))
            {
                Tracer.WriteWarning("Missing or invalid resource id");
                return HttpStatus(HttpStatusCode.BadRequest);
            }

            this.SetUserStringIfRequired();

            var errorResult = this.EnsureRequestWrapperConstructed(powerOffParams);
            if (errorResult != null)
            {
                return errorResult;
            }

            // The same id can match resources on several farms, so every match is fetched and
            // filtered, not just the first one.
            var settings = Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers.MachinePowerOffControllerUtilities.ParseMachinePowerOffParameters(powerOffParams);

            var getResourcesResult = await ResourceUtilities.GetAllResourcesForIdAsync(this.RequestWrapper, id);
            var resources = getResourcesResult.Item1;
            if (resources == null || !resources.Any())
            {
                Tracer.WriteWarning("No resources found for Machine Power-Off request with id: {0}", id);
                return NotFound("ResourceNotFound");
            }

            // Each filter removes its failures from resources. A specific 404 key is returned only
            // when that filter leaves the list empty; if some remain, the failures are only logged
            // and the power off goes on with the rest. For example, 3 matches with 1 disabled
            // leaves 2 to power off.
            var failedResources = this.FindFilterFailures(ref resources, r => !r.Enabled);
            if (failedResources.Any())
            {
                Tracer.WriteWarning("Ignoring Machine Power-Off request for disabled resources: '{0}'", id);
                if (!resources.Any())
                {
                    return NotFound("ResourceDisabled");
                }
            }

            failedResources = this.FindFilterFailures(ref resources, x => !MachineControlUtilities.SupportsMachinePowerOff(x.Resource));
            if (failedResources.Any())
            {
                Tracer.WriteWarning("Machine Power-Off request for resource that does not support that operation: '{0}'", id);
                if (!resources.Any())
                {
                    return NotFound("UnsupportedOperation");
                }
            }

            failedResources = this.FindFilterFailures(ref resources, r => !this.IsLaunchable(r));
            if (failedResources.Any())
            {
                Tracer.WriteWarning("Ignoring Machine Power-Off request for unsubscribed resources: '{0}'", id);
                if (!resources.Any())
                {
                    return NotFound("SubscriptionStatusInvalid");
                }
            }

            // After the three filters the list is already known to be non-empty, because each
            // filter returns as soon as it empties the list.
            if (!resources.Any())
            {
                Tracer.WriteWarning("Machine Power-Off request, no matching resources found for id: {0}", id);
                return NotFound("ResourceNotFound");
            }

            var result = await MachineControlUtilities.PowerOffAllAsync(this.RequestWrapper, resources, settings);

            return Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers.MachinePowerOffControllerUtilities.ConvertToResult(result);
        }


        /// <summary>
        /// Replaces original with a new list holding the items that passed, so the caller's
        /// variable changes. Except also drops duplicate entries and any item equal to a failed
        /// one.
        /// </summary>
        private List<T> FindFilterFailures<T>(ref IList<T> original, Predicate<T> failureFilter)
        {
            var filteredOut = original.Where(v => failureFilter.Invoke(v)).ToList();
            original = original.Except(filteredOut).ToList();
            return filteredOut;
        }

        /// <summary>
        /// Perform an Assign for a Virtual Machine to a user
        /// </summary>
        /// <param name="id">The ID of the resource being assigned</param>
        /// <param name="assignDesktopParams">Parameters for the request</param>
        /// <returns>Result of the operation</returns>
        [AcceptVerbs(HttpVerbs.Post), EncodingFilter(Order = 1)]
        [StoreAnonymousAuthentication(Order = 2)]
        [ClaimsAuthRequired(Order = 3)]
        [GatewayFilter(Order = 4)]
        [AcceptResponseContentTypes(new[] { "application/vnd.obrotro.assigndesktop+xml" }, Order = 5)]
        [AcceptRequestContentTypes(new[] { "application/vnd.obrotro.assigndesktopparams+xml" }, AllowMissingContentType = true, Order = 6)]
        [ControllerExceptionHandler(Order = 7)]
        public ActionResult AssignDesktop([ModelBinder(typeof(SanitisedStringBinder))]string id, [ModelBinder(typeof(XmlPostedDataModelBinder))]AssignDesktopParametersDto assignDesktopParams)
        {
            // Only null is refused here; an empty id goes on to the lookup and gives 404. Every
            // failure below also returns 404 with no message key.
            if (id == null)
            {
                return HttpStatus(HttpStatusCode.BadRequest);
            }

            this.SetUserStringIfRequired();

            var errorResult = this.EnsureRequestWrapperConstructed(assignDesktopParams);
            if (errorResult != null)
            {
                return errorResult;
            }

            var settings = AssignDesktopControllerUtilities.ParseAssignDesktopParameters(assignDesktopParams);
            
            var resourceWrapper = this.FindResourceById(id);
            if (resourceWrapper == null)
            {
                Tracer.WriteWarning("Assign Desktop request with missing/unauthorised id");
                return NotFound();
            }

            if (!MachineControlUtilities.SupportsAssign(resourceWrapper.Resource))
            {
                Tracer.WriteWarning("Assign Desktop request for resource that does not support that operation: '{0}'", resourceWrapper.Id);
                return NotFound();
            }

            var result = MachineControlUtilities.Assign(this.RequestWrapper, resourceWrapper.Resource, settings);

            return AssignDesktopControllerUtilities.ConvertToResult(result);
        }


        /// <summary>
        ///     This API enumerates image from image service.
        /// </summary>
        /// <param name="thumbprint">The unique identity for image.</param>
        /// <param name="acceptTypes">Indicate what format the result images should be in.</param>
        /// <param name="size">Size of the image you want.</param>
        /// <param name="depth">The color depth of icon image (8 bits, 24 bits, and 32 bits).</param>
        /// <param name="clientName">Passes a client name (usually host name) to the evaluation of farms.</param>
        /// <param name="clientAddress">Passes a client address (usually ip address) to the evaluation of farms.</param>
        /// <returns>Action result.</returns>
        [AcceptVerbs(HttpVerbs.Get), EncodingFilter(Order = 1)]
        [StoreAnonymousAuthentication(Order = 2)]
        [ClaimsAuthRequired(Order = 3)]
        [ControllerExceptionHandler(Order = 4)]
        [OutputCache(Duration = 0, NoStore = true, VaryByParam = "*", Order = 5)]
        public async Task<ActionResult> Image([ModelBinder(typeof(SanitisedStringBinder))] string thumbprint, [ModelBinder(typeof(AcceptTypesBinder))] string[] acceptTypes, int? size, int? depth, string clientName = null, string clientAddress = null)
        {
            using (GetImageWholeBodyCounter.GetOperationTimer())
            {
                if (string.IsNullOrEmpty(thumbprint))
                {
                    Tracer.WriteWarning("Missing or invalid image thumbprint");
                    return BadRequest();
                }

                var result = this.EnsureRequestWrapperConstructed(clientAddress, clientName);
                if (result != null)
                {
                    return result;
                }

                // Ico is left out of the formats this action can choose, so a request accepting
                // only icons gets 406; icons are served by the Ico action.
                var format = FindBestImageFormat(acceptTypes, out result);
                if (result != null)
                {
                    return result;
                }

                // A null size passes; any other value has to be one of AllowedIconSizes, so for
                // example 20 gives 400.
                if (!IsValidImageSize(size))
                {
                    Tracer.WriteWarning("Image requested with unhandled size: '{0}'", size);
                    return BadRequest();
                }

                var imageData = await GetImage(thumbprint, new ImageParametersQuery() { Format = format, Size = size, Depth = depth });

                if (imageData != null)
                {
                    return this.GetImageResult(imageData);
                }

                Tracer.WriteWarning("No image found for any resources with thumbprint '{0}'", thumbprint);
                return NotFound();
            }
        }

        /// <summary>
        ///     This API enumerates icon image from image service.
        /// </summary>
        /// <param name="thumbprint">The unique identity for icon image.</param>
        /// <param name="clientName">Passes a client name (usually host name) to the evaluation of farms.</param>
        /// <param name="clientAddress">Passes a client address (usually ip address) to the evaluation of farms.</param>
        /// <returns>Action result.</returns>
        [AcceptVerbs(HttpVerbs.Get), EncodingFilter(Order = 1)]
        [StoreAnonymousAuthentication(Order = 2)]
        [ClaimsAuthRequired(Order = 3)]
        [AcceptResponseContentTypes(new [] { "image/vnd.microsoft.icon" }, Order = 4)]
        [ControllerExceptionHandler(Order = 5)]
        [OutputCache(Duration = 0, NoStore = true, VaryByParam = "*", Order = 6)]
        public async Task<ActionResult> Ico([ModelBinder(typeof (SanitisedStringBinder))] string thumbprint, string clientName = null, string clientAddress = null)
        {
            using (GetImageWholeBodyCounter.GetOperationTimer())
            {
                if (string.IsNullOrEmpty(thumbprint))
                {
                    Tracer.WriteWarning("Missing or invalid image thumbprint");
                    return BadRequest();
                }

                var result = this.EnsureRequestWrapperConstructed(clientAddress, clientName);
                if (result != null)
                {
                    return result;
                }
                // Icons are always asked for with Size 0 and no depth.
                var imageData = await GetImage(thumbprint, new ImageParametersQuery() { Format = ImageFormat.Ico, Size = 0});

                if (imageData != null)  
                {   
                    return this.GetImageResult(imageData);
                }

                Tracer.WriteWarning("No icon found for any resources with thumbprint '{0}'", thumbprint);
                return NotFound();
            }
        }

        private static ISubscriptionsManager GetSubscriptionsManager()
        {
            var factory = ServiceLocation.GetInstance<ISubscriptionsManagerFactory>();
            return factory.Create();
        }

        /// <summary>
        /// A new subscriptions manager is created and disposed on every call; nothing is cached
        /// between calls.
        /// </summary>
        private static bool IsSubscriptionsEnabled()
        {
            using (var manager = GetSubscriptionsManager())
            {
                return manager.Enabled;
            }
        }

        /// <summary>
        /// Converts an internal EnumerationType into an external EnumerationResultType
        /// or returns Full if enumerationType doesn't map.
        /// </summary>
        /// <param name="enumerationType">The enumeration type to convert.</param>
        /// <returns>An external API enumeration result type.</returns>
        private static EnumerationResultTypeDto ConvertEnumerationType(EnumerationType enumerationType)
        {
            // EnumerationType values not listed here are reported as Full.
            switch (enumerationType)
            {
                case EnumerationType.Failed:
                    return EnumerationResultTypeDto.Failed;
                case EnumerationType.Partial:
                    return EnumerationResultTypeDto.Partial;
                case EnumerationType.Unsupported:
                    return EnumerationResultTypeDto.Unsupported;
                case EnumerationType.Full:
                default:
                    return EnumerationResultTypeDto.Full;
            }
        }

        /// <summary>
        /// Gets a resource for a request by id.
        /// </summary>
        /// <param name="id">The id of the resource requested.</param>
        /// <param name="prioritiseFarmsWithSessions">Prioritises farms with active sessions when true</param>
        /// <returns>An IResource if found otherwise null.</returns>
        private ResourceWrapper FindResourceById(string id, bool prioritiseFarmsWithSessions = false)
        {
            try
            {
                var result = ResourceUtilities.FindResourceById(this.RequestWrapper, id, prioritiseFarmsWithSessions);
                if (result == null)
                {
                    Tracer.WriteWarning("Request for missing/inaccessible resource id: '{0}'", id);
                }
                return result;
            }
            catch (FarmUnavailableException)
            {
                Tracer.WriteWarning("No farm found to return resource id: '{0}'", id);
                return null;
            }
        }

        /// <summary>
        /// Converts the resourcesEnumerationResult into a Xml response.
        /// </summary>
        /// <param name="resourcesEnumerationResult">The enumeration results.</param>
        /// <param name="groupNames">The list of group names passed by the controller.</param>
        /// <param name="subscriptionStatuses">The list of subscription statuses passed by the controller.</param>
        /// <param name="scope">The scope passed by the controller.</param>
        /// <returns>ResourcesDto enumeration information.</returns>
        private ResourcesDto GetResourcesDto(ResourcesEnumerationResult resourcesEnumerationResult, IEnumerable<string> groupNames, HashSet<SubscriptionStatusDto> subscriptionStatuses, string scope)
        {
            using (ConvertResourcesCounter.GetOperationTimer())
            {
                var iResourceWrappers = resourcesEnumerationResult.Resources;

                // Set the scope on each resource
                if (scope != null)
                {
                    foreach (var iResourceWrapper in iResourceWrappers)
                    {
                        iResourceWrapper.RequestScope = scope;
                    }
                }

                // Ensure all of the populators can use the correct request context
                this.SetPopulatorRequestContext();

                // Enumerate resources and convert them into contract-based ResourceDtos
                var resourcesDto = ResourcePopulatorUtilities.ConvertResources(this.ControllerContext, this.ResourcePopulators, iResourceWrappers);


                // Post process the list to enable / disable subscriptions and filter resource attributes
                resourcesDto.Resources = FilterResourcesByPropertiesAndSubscriptionStatus(resourcesDto.Resources, groupNames, subscriptionStatuses);

                var enumerationResultType = ConvertEnumerationType(resourcesEnumerationResult.EnumerationType);
                resourcesDto.SetEnumerationResultType(enumerationResultType);

                return resourcesDto;
            }
        }

        private ResourceDto GetResourceDto(ResourceWrapper resourceWrapper, string scope)
        {
            if (scope != null)
            {
                resourceWrapper.RequestScope = scope;
            }

            // Ensure all of the populators can use the correct request context
            this.SetPopulatorRequestContext();

            var resourceDto = ResourcePopulatorUtilities.ConvertResource(this.ControllerContext, this.ResourcePopulators, resourceWrapper);

            return resourceDto;
        }

        private void SetPopulatorRequestContext()
        {
            // Only DazzleSubscriptionsPopulator needs the request wrapper. It has to be set on
            // every request, because the populators are built in Initialize before the wrapper
            // exists.
            foreach (var populator in this.ResourcePopulators.OfType<DazzleSubscriptionsPopulator>())
            {
                populator.RequestWrapper = this.RequestWrapper;
            }
        }

        /// <summary>
        /// A farm outage gives an empty, complete (Full) result instead of an error,
        /// so List returns an empty list with 200.
        /// </summary>
        private async Task<ResourcesEnumerationResult> GetResourcesEnumerationResultAsync()
        {
            try
            {
                var resourcesEnumerationResult = await ResourceUtilities.FindResourcesAsync(this.RequestWrapper);
                return resourcesEnumerationResult;
            }
            catch (FarmUnavailableException fue)
            {
                CloudTraceHelper.Tracer.WriteError(string.Format("Farm unavailable for enumeration - " + fue.Message));
                return new ResourcesEnumerationResult
                {
                    Resources = new Collection<ResourceWrapper>(),
                    EnumerationType = Obrotro.DeliveryServices.ResourcesCommon.Models.EnumerationType.Full
                };
            }
        }

        /// <summary>
        /// Evaluates the subscription status of the given resource (if enabled) and determines
        /// whether the user is entitled to launch the resource.
        /// </summary>
        /// <param name="resource">The resource to evaluate for subscription.</param>
        /// <returns>True if the resource is launchable. More specifically, true if:
        /// - subscriptions are not enabled,
        /// - the resource does not require workflow evaluation, or
        /// - the subscription status of the resource is indicative of subscribed.
        /// False otherwise.
        /// </returns>
        private bool IsLaunchable(ResourceWrapper resource)
        {
            // When subscriptions are off, or the resource needs no workflow, every resource counts
            // as launchable without reading a subscription.
            using (var subscriptionsManager = GetSubscriptionsManager())
            {
                if (!subscriptionsManager.Enabled)
                {
                    return true;
                }

                var workflowAdaptors = WorkflowUtilities.GetWorkflowAdaptors();

                if (!WorkflowUtilities.IsWorkflowSupported(workflowAdaptors, resource))
                {
                    return true;
                }

                // Username must already be set; callers run SetUserStringIfRequired first, which
                // sets it whenever subscriptions are enabled.
                return SubscriptionUtilities.IsLaunchable(subscriptionsManager.GetSubscription(this.Username, resource.Id));
            }
        }

        /// <summary>
        /// Sets the Username property from the ClaimsPrincipal if Subscriptions are
        /// enabled.
        /// Can be used to ensure Username is set to the expected value where required.
        /// </summary>
        private void SetUserStringIfRequired()
        {
            if (IsSubscriptionsEnabled())
            {
                this.SetUserString();
            }
        }

        private void SetUserString()
        {
            var provider = ServiceLocation.GetInstance<IUserStringProvider>();
            this.Username = provider.GetUserData(this.ClaimsPrincipal);

            if (this.Username == null)
            {
                Tracer.WriteError("Unable to calculate user string required for subscriptions");
                DazzleResourcesLogger.LogFailedToGenerateUserString();
                throw new ControllerActionException(HttpStatus(HttpStatusCode.Forbidden));
            }
        }

        /// <summary>
        /// Modifies the attributes of each of the resources in the enumeration results to filter
        /// all those that do not have a group name that exists in the group name parameter.
        /// Modifies the IsFavourite and Status attributes based the parameters of the request
        /// passed in as a parameter.
        /// </summary>
        /// <param name="resourceDtos">The list of resource DTOs to process.</param>
        /// <param name="groupNames">The list of resource group names to check for.</param>
        /// <param name="subscriptionStatuses">The list of subscription statuses to check for.</param>
        /// <returns>A list of resources where group attribute matches resource and subscription status
        /// is contained in the subscriptionStatuses.</returns>
        private static List<ResourceDto> FilterResourcesByPropertiesAndSubscriptionStatus(IEnumerable<ResourceDto> resourceDtos, IEnumerable<string> groupNames, HashSet<SubscriptionStatusDto> subscriptionStatuses)
        {
            // A null status set means no status filter at all. A given set, even an empty one,
            // keeps only resources whose status is in it, and resources with no status are always
            // dropped. Example: {Favorite} keeps only favourites.
            var result = resourceDtos.ToList();
            if (subscriptionStatuses != null)
            {
                var canUse = CreateSubscriptionStatusFilter(subscriptionStatuses);
                result = result.Where(canUse).ToList();
            }

            // Group filtering changes attributes on each resource in place and removes no
            // resources.
            if (groupNames != null)
            {
                var groupManager = ServiceLocation.GetInstance<GroupManager>();
                result.ForEach(resource => groupManager.FilterOutResourceAttributes(resource, groupNames));
            }

            return result;
        }

        private static Func<ResourceDto, bool> CreateSubscriptionStatusFilter(HashSet<SubscriptionStatusDto> subscriptionStatuses)
        {
            Func<ResourceDto, bool> canUse = resourceDto =>
            {
                var status = resourceDto.GetSubscriptionStatus();
                return status.HasValue && subscriptionStatuses.Contains(status.Value);
            };

            return canUse;
        }


        private FileContentResult GetImageResult(IImageContent imageData)
        {
            return File(imageData.Content, ImageMimeTypeMap.ToMimeType(imageData.Format));
        }

        private async Task<IImageContent> GetImage(string thumbprint, ImageParametersQuery queryParameters)
        {
            IImageContent imageData = null;

            var imageCache = ServiceLocation.GetInstanceOrDefault<IImageCache>();
            if (imageCache != null)
            {
                var cachedContents = imageCache.LookupImageContent(thumbprint, queryParameters);
                if (cachedContents != null)
                {
                    imageData = cachedContents;
                }
            }

            // On a cache miss every resource is enumerated to refill the cache and the cache is
            // read once more; with no cache registered the result is always null, so the caller
            // returns 404.
            if (imageData == null)
            {
                var result = await this.GetResourcesEnumerationResultAsync();
                using (UpdateResourcesImageCacheCounter.GetOperationTimer())
                {
                    if (imageCache != null)
                    {
                        try
                        {
                            imageCache.UpdateResourcesImageCache(result.Resources);
                        }
                        catch (InvalidOperationException ioe)
                        {
                            if (Tracer.TraceError)
                            {
                                Tracer.WriteError("Failed to update resources image cache: {0}", ioe);
                            }

                            DazzleResourcesLogger.LogFailedToUpdateResourceImageCache();
                        }

                        // Query the cache again after the update
                        var cachedContents = imageCache.LookupImageContent(thumbprint, queryParameters);
                        if (cachedContents != null)
                        {
                            imageData = cachedContents;
                        }
                    }
                }
            }

            return imageData;
        }


        private static bool IsValidImageSize(int? size)
        {
            return !size.HasValue || AllowedIconSizes.Contains(size.Value);
        }

        private static ImageFormat FindBestImageFormat(string[] acceptTypes, out ActionResult errorResult)
        {
            errorResult = null;

            var imageFormats = ImageAcceptTypeHelper.GetImageAcceptTypes(acceptTypes);
            imageFormats = imageFormats.Where(x => x != ImageFormat.Ico).ToArray();

            // When accept contains none of the image mime types, we shall reply with '406 Not Acceptable'.
            if (imageFormats.Length == 0)
            {
                errorResult = HttpStatus(HttpStatusCode.NotAcceptable);
                return ImageFormat.Png;
            }

            // NOTE: DO NOT log the the value of the accept header as it is user/browser-controlled input
            if (Tracer.TraceInfo)
            {
                Tracer.WriteInformation("Accepted formats: {0}", ImageAcceptTypeHelper.Format(imageFormats));
            }

            // The first remaining format is used, so the order given by GetImageAcceptTypes sets
            // the preference.
            return imageFormats[0];
        }
    }
}
