namespace Obrotro.Web.StoreProxy.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web.Mvc;
    using System.Web.Routing;

    using Obrotro.DeliveryServices.DazzleResources.Contract;
    using Obrotro.DeliveryServices.PerformanceCounters;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers;
    using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
    using Obrotro.DeliveryServices.Web.IconCache;
    using Obrotro.DeliveryServices.Web.ResourceEnumeration;
    using Obrotro.DeliveryServicesClients.AppController;
    using Obrotro.DeliveryServicesClients.Resources;
    using Obrotro.DeliveryServicesClients.Utilities;
    using Obrotro.Web.AuthenticationManager;
    using Obrotro.Web.JsonDataContract;
    using Obrotro.Web.PerformanceCounters;
    using Obrotro.Web.Proxy.Filters;
    using Obrotro.Web.Proxy.Utilities;
    using Obrotro.Web.StoreProxy.Binders;
    using Obrotro.Web.StoreProxy.Helpers;
    using Obrotro.Web.StoreProxy.Logging;

    public class ResourcesController : StoreBaseController
    {
        #region Static/const members
        /// <summary>
        /// This flag is set once in the static constructor, so every controller instance in the
        /// process shares it. When it is false, subscription changes never refresh the cached
        /// resource.
        /// </summary>
        private static readonly bool workflowEnabled;
        private const string POSITION_KEY = "dazzle:position";
        private static readonly List<int> supportedIconSizes = new List<int> { 16, 24, 32, 48, 64, 96, 128, 256, 512 };
        private static readonly TraceSource ResTraceSource = new TraceSource("Obrotro.Web.DeliveryServicesProxy.Resources");
        private static readonly StoreProxyLogger Logger = new StoreProxyLogger(ResTraceSource);
        private static readonly IconPerformanceCounter IconPerformanceCounter = new IconPerformanceCounter();
        private static readonly LaunchIcaPerformanceCounter LaunchIcaPerformanceCounter = new LaunchIcaPerformanceCounter();
        private static readonly LaunchStatusPerformanceCounter LaunchStatusPerformanceCounter = new LaunchStatusPerformanceCounter();
        private static readonly ListResourcesPerformanceCounter ListResourcesPerformanceCounter = new ListResourcesPerformanceCounter();

        /// <summary>
        /// The name of the HMAC generator to use for validating app shortcuts.
        /// </summary>
        private const string AppShortcutsHmacName = "appShortcuts";

        /// <summary>
        /// The HTML page that redirects the browser to the ticketed launch URL.
        /// </summary>
        private const string redirectTemplate = "\r\n<html>\r\n<head>\r\n    <meta http-equiv=\"Cache-Control\" content=\"no-cache, no-store, must-revalidate\">\r\n    <meta http-equiv=\"Pragma\" content=\"no-cache\">\r\n    <meta http-equiv=\"Expires\" content=\"0\">   \r\n    <script type = \"text/javascript\" >\r\n    <!--\r\n    function Redirect()\r\n    {\r\n        window.location = \"{launchurl}\";\r\n    }\r\n    Redirect();\r\n    //-->\r\n    </script>    \r\n</head>\r\n<body>\r\n</body>\r\n</html>";

        private const string REMEDY_HINT_RESTART_DESKTOP = "restart-desktop";

        #endregion

        #region Constructors

        static ResourcesController()
        {
            bool workflowEnabled = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation.GetInstanceOrDefault<Obrotro.DeliveryServices.Framework.FeatureToggle.IFeatureToggleState>()?.IsEnabled("StoreFrontCloudDeployment") ?? false;
            // The feature-toggle name is checked first, and its result is then inverted, so the
            // workflow field is true only when that toggle is off or no toggle service is
            // registered. ResourceMightChangeOnSubscribe returns false whenever the field is
            // false.
            ResourcesController.workflowEnabled = !workflowEnabled;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the size of the icon in pixels when serving HTML.
        /// </summary>
        private int IconSize { get; set; }

        public IApplicationRelativeRouteResolver ApplicationRelativeRouteResolver { get; set; }

        public Hmac HmacGenerator { get; set; }

        public ResourcesClient OverrideResourcesClient { private get; set; }

        public AppShortcutLaunchValidator AppShortcutLaunchValidator { get; set; }
        #endregion

        #region Overriden controller methods

        protected override void Initialize(RequestContext requestContext)
        {
            this.ApplicationRelativeRouteResolver = new ApplicationRelativeRouteResolver(this);

            // load configuration
            this.IconSize = ServerSettings.ResourcesService.IconSize;
            // The HMAC generator is resolved by name, so the app-shortcut key is kept separate
            // from any other registered Hmac.
            this.HmacGenerator = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation.GetInstance<Hmac>(ResourcesController.AppShortcutsHmacName);

            List<Uri> trustedUris = ServerSettings.AppShortcuts.TrustedUrls.Urls.ToUriList();
            List<Uri> gatewayUris = ServerSettings.AppShortcuts.GatewayUrls.Urls.ToUriList();
            var allSiteUris = new List<Uri>();
            allSiteUris.AddRange(trustedUris);
            allSiteUris.AddRange(gatewayUris);
            bool promptForUntrustedSites = ServerSettings.AppShortcuts.PromptForUntrustedShortcuts;

            // Both trusted URLs and gateway URLs are accepted as sources for shortcut launches.
            this.AppShortcutLaunchValidator = new AppShortcutLaunchValidator(this.HmacGenerator, allSiteUris, promptForUntrustedSites);

            // Settings and the validator are set up before base initialisation runs.
            base.Initialize(requestContext);
        }

        #endregion

        /// <summary>
        /// Retrieves the set of resources as a JSON structure.
        /// </summary>
        /// <param name="parameters">The request parameters.</param>
        /// <returns>The Json dictionary of resources.</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult List(ResourcesRequestParamsDto parameters)
        {
            using (ListResourcesPerformanceCounter.GetOperationTimer())
            {
                try
                {
                    ResourcesController.ResTraceSource.TraceInformation(this.SessionId + " - List: called");

                    // A persistent device-id cookie is created on the first list call, so later
                    // requests carry the same device name.
                    if (this.Request.Cookies[DEVICEID_COOKIE] == null)
                    {
                        CookieHelper.CreatePersistentCookie(this.HttpContext, DEVICEID_COOKIE, ClientNameGenerator.CreateClientName());
                    }

                    // init resources
                    Dictionary<string, JsonResourceDto> resourceData = new Dictionary<string, JsonResourceDto>();
                    var result = this.GetResources(parameters.ResourceDetails, resourceData);
                    if (result != null)
                    {
                        // an error has occurred
                        ResourcesController.ResTraceSource.TraceInformation(this.SessionId + " - List: returning " + result);
                        ResourcesController.ResTraceSource.Flush();
                        return result;
                    }

                    JsonEnumerationDto listResponse = new JsonEnumerationDto
                    {
                        IsSubscriptionEnabled = StoreProxyState.IsSubscriptionEnabled,
                        IsUnauthenticatedStore = this.AuthManager.PrimaryToken == null
                    };

                    List<JsonAppBundle> bundles = GetBundleInfo();
                    if (bundles != null && bundles.Count > 0)
                    {
                        listResponse.Bundles = bundles;
                    }

                    foreach (KeyValuePair<string, JsonResourceDto> kvp in resourceData)
                    {
                        listResponse.Resources.Add(kvp.Value);
                    }

                    // Resources are sorted with the same comparer that orders positions, after
                    // positions have been assigned.
                    listResponse.Resources.Sort(new ResourceDataComparer());

                    // return data as json
                    ResourcesController.ResTraceSource.TraceInformation(this.SessionId + " - List: returning resources");
                    ResourcesController.ResTraceSource.Flush();
                    return new JsonContractResult(listResponse);
                }
                catch (Exception ex)
                {
                    ResourcesController.Logger.LogListFailure(ex);

                    return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                }
            }
        }


        /// <summary>
        /// Returns an icon request as a binary stream.
        /// </summary>
        /// <param name="id">The resource id.</param>
        /// <param name="size">The size of the icon requested.</param>
        /// <returns></returns>
        [OutputCache(CacheProfile = "IconCache", Order = 6)]
        [ExcludeFilter(typeof(IsUsingHttpsAttribute))]
        [ExcludeFilter(typeof(CsrfTokenAttribute))]
        [ExcludeFilter(typeof(EncodingFilterAttribute))]
        public ActionResult Icon(string id, int size)
        {
            using (IconPerformanceCounter.GetOperationTimer())
            {
                try
                {
                    IIconCache iconCache = GetIconCache();

                    if (string.IsNullOrEmpty(id))
                    {
                        return new HttpStatusActionResult(HttpStatusCode.NotFound);
                    }

                    // GetRawId is used so that the icon path is rebuilt from the raw id instead of
                    // the sanitised form.
                    string encodedId = IdSanitiser.GetRawId(id);

                    // annoyingly, just converting a string to a URI can cause normalisation, which incorrectly converts characters once it is resubmitted to DS controller
                    UriBuilder iconUrlBuilder = new UriBuilder(ServerSettings.ResourcesService.Url)
                    {
                        Path = encodedId
                    };

                    string iconUrl = iconUrlBuilder.ToString();

                    // check size parameter
                    if (!supportedIconSizes.Contains(size))
                    {
                        return new HttpStatusActionResult(HttpStatusCode.BadRequest);
                    }

                    // Any If-Modified-Since header gets a 304 without checking the date. This
                    // assumes icons never change for a given URL.
                    if (!string.IsNullOrEmpty(this.Request.Headers["If-Modified-Since"]))
                    {
                        this.Response.StatusCode = 304;
                        this.Response.StatusDescription = "Not Modified";
                        return new EmptyResult();
                    }

                    // Req: SR_StoreFront31_PROXY_REQ_28: StoreFront SHALL forward an HTTP request for an application icon to the non-Obrotro infrastructure
                    // implementing the Resource Controller API, using any correct authentication headers, contained in the store proxy state information.
                    Exception exception;
                    // A native token, when present, is used ahead of a token obtained for the icon
                    // URL.
                    string primaryUserToken = this.AuthManager.NativeToken ?? this.AuthManager.GetTokenString(iconUrl);

                    var extraHeaders = HeadersHelper.GetHeadersToForwardToDS(HttpContext.Request);

                    Icon icon = iconCache.GetIcon(primaryUserToken, id, iconUrl, size, extraHeaders, null, this.DeviceId, out exception);

                    if (exception != null)
                    {
                        ResourcesController.Logger.LogIconPersistenceException(exception);
                    }

                    if (icon == null)
                    {
                        return new HttpStatusActionResult(HttpStatusCode.NotFound);
                    }

                    return new FileContentResult(icon.PngBytes, icon.MimeType);
                }
                catch (Exception ex)
                {
                    ResourcesController.Logger.LogIconFailure(ex);
                }
            }

            // The 404 here is reached only after an exception has been logged.
            return new HttpStatusActionResult(HttpStatusCode.NotFound);
        }

        /// <summary>
        /// Polls the launch status of an application.
        /// </summary>
        /// <param name="id">The id of the application.</param>
        /// <param name="displayNameDesktopTitle">The display name of the desktop.</param>
        /// <param name="createFileFetchTicket">Specify whether to create a file fetch ticket.</param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult GetLaunchStatus([ModelBinder(typeof(ResourceIdModelBinder))] string id, string displayNameDesktopTitle, bool createFileFetchTicket = false)
        {
            JsonLaunchStatusDto launchStatusDto = new JsonLaunchStatusDto { Status = StatusFailure };

            using (LaunchStatusPerformanceCounter.GetOperationTimer())
            {
                try
                {
                    CachedResourceInfo cachedResource = null;
                    ActionResult errorResult = this.GetApplicationOrNotFoundResponse(id, out cachedResource);
                    if (errorResult != null)
                    {
                        return errorResult;
                    }

                    var resourcesClient = GetResourcesClient();
                    if (!string.IsNullOrEmpty(cachedResource.IcaLaunchUrl))
                    {
                        ObneZoChallenge dsChallenge;
                        var extraHeaders = HeadersHelper.GetHeadersToForwardToDS(HttpContext.Request);

                        // Req: SR_STORE_PROXY_REQ_10: The HTTP request for an ICA file to the referenced application SHALL contain the requisite HTTP Authorization headers.
                        string primaryUserToken = this.AuthManager.GetTokenString(cachedResource.IcaLaunchUrl);

                        // try back-off retry URL before main one (if non-null and not previously retried)
                        // NOTE: it is technically illegal to retry a link that didn't previously succeed according to HTTP, we are acting on the assumption DS always uses 200 for initial launch
                        string urlToTry = cachedResource.IcaLaunchRetryUrl ?? cachedResource.IcaLaunchUrl;

                        LaunchResultDto launchResult;
                        // The launch call is repeated for as long as the backend answers with a
                        // challenge. The loop ends either when ProcessAuthChallenge supplies a new
                        // token and the call succeeds, or when it yields a browser challenge,
                        // which is returned to the client.
                        do
                        {
                            launchResult = resourcesClient.Launch(urlToTry, primaryUserToken, null, this.DeviceId, ServerSettings.ResourcesService.ShowDesktopViewer, displayNameDesktopTitle, createFileFetchTicket, extraHeaders, null, LAUNCHER, out dsChallenge);

                            if (dsChallenge != null)
                            {
                                // handle authentication challenge from Resources Service, using Browser Redirection if required
                                WebReceiverChallenge wrChallenge = null;
                                this.AuthManager.ProcessAuthChallenge(this.HttpContext, dsChallenge, LocationUrl, DefaultTokenLifetime, out primaryUserToken, out wrChallenge);

                                if (wrChallenge != null)
                                {
                                    ResourcesController.ResTraceSource.TraceInformation(this.SessionId + " - GetLaunchStatus: Returning Web Proxy challenge with reason " + wrChallenge.Reason);
                                    return wrChallenge;
                                }
                            }
                        }
                        while (dsChallenge != null);

                        if (launchResult != null)
                        {
                            if (launchResult.Status == LaunchResultDto.LaunchStatus.Success)
                            {
                                // Success clears the stored retry URL so the next launch starts
                                // from the main IcaLaunchUrl.
                                cachedResource.IcaLaunchRetryUrl = null;  // no need to keep retry URL around
                                HandleLaunchStatusSuccess(id, createFileFetchTicket, launchStatusDto, launchResult);
                            }
                            else if (launchResult.Status == LaunchResultDto.LaunchStatus.Retry)
                            {
                                // The retry URL is kept on the cached resource, which is shared
                                // state. The next poll or launch for this id uses it in place of
                                // the main URL.
                                cachedResource.IcaLaunchRetryUrl = launchResult.ResultDetail.Retry.Url; // store this to try next time
                                launchStatusDto.Status = StatusRetry;
                                // PollTimeout is taken from the backend's Retry.After and passed
                                // through to the client unchanged.
                                launchStatusDto.PollTimeout = launchResult.ResultDetail.Retry.After;
                            }
                            else if (launchResult.Status == LaunchResultDto.LaunchStatus.Error)
                            {
                                cachedResource.IcaLaunchRetryUrl = null;  // no need to keep retry URL around
                                // RemedyHints and Error are read without null checks. If either is
                                // missing on an Error result, an exception is thrown and reaches
                                // the catch below.
                                bool suggestRestart = launchResult.ResultDetail.RemedyHints.Any(s => s == REMEDY_HINT_RESTART_DESKTOP);
                                if (!string.IsNullOrEmpty(launchResult.ResultDetail.Error.Id))
                                {
                                    launchStatusDto.ErrorId = launchResult.ResultDetail.Error.Id;
                                }
                                if (suggestRestart)
                                {
                                    launchStatusDto.SuggestRestart = true;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    var statusCode = GetStatusCodeForLaunchFailure(ex);
                    // A NotFound mapped from the exception is not returned as a status code.
                    // Execution falls through, and the JSON failure status is returned instead.
                    if (statusCode != HttpStatusCode.NotFound)
                    {
                        ResourcesController.Logger.LogLaunchStatusFailure(ex);
                        return new HttpStatusActionResult(statusCode);
                    }
                }
                
                // This is also reached when the resource has no IcaLaunchUrl or the launch result
                // is null. In those cases the status is still the default failure value.
                return new JsonContractResult(launchStatusDto);
            }
        }

        /// <summary>
        /// Launches a Obrotro Receiver session to the resource with the given id.
        /// </summary>
        /// <param name="id">The resource id.</param>
        /// <param name="displayNameDesktopTitle">Display name of the desktop, if applicable.</param>
        /// <returns>The file content result for the ica file if successful; otherwise JSON result will be return with status value to indicate it is still processing by DS.</returns>
        [OutputCache(CacheProfile = "LaunchInfoCache", Order = 6)]
        [ExcludeFilter(typeof(IsUsingHttpsAttribute))]
        public ActionResult LaunchIca([ModelBinder(typeof(ResourceIdModelBinder))] string id, string displayNameDesktopTitle)
        {
            JsonLaunchStatusDto launchStatusDto = new JsonLaunchStatusDto { Status = StatusFailure };
            using (LaunchIcaPerformanceCounter.GetOperationTimer())
            {
                try
                {
                    CachedResourceInfo cachedResource = null;
                    ActionResult errorResult = this.GetApplicationOrNotFoundResponse(id, out cachedResource);
                    if (errorResult != null)
                    {
                        return errorResult;
                    }

                    // check cache
                    IcaFileCacheEntry appIcaCacheEntry;
                    // The cache entry is removed as soon as it is found, before its age is
                    // checked. Each cached ICA file is served at most once, and an expired entry
                    // is dropped and then fetched again.
                    this.StoreProxyState.IcaFileCache.TryGetValue(id, out appIcaCacheEntry);
                    if (appIcaCacheEntry != null)
                    {
                        // Req: SR_STORE_PROXY_REQ_09: The StoreFront SHALL cache the contents of an ICA file received from the non-Obrotro infrastructure
                        // implementing the Resource Controller API.
                        // remove the entry from store proxy cache and return the ica-file.
                        this.StoreProxyState.IcaFileCache.Remove(id);

                        // check the cache entry age before serving it
                        int icaFileCacheExpiryInSeconds = ServerSettings.ResourcesService.IcaFileCacheExpiry;
                        // An entry is fresh while its insertion time plus IcaFileCacheExpiry
                        // seconds is still in the future. For example, with a 90-second expiry, an
                        // entry inserted at 10:00:00 is served until just before 10:01:30.
                        if (appIcaCacheEntry.CacheInsertionTime.AddSeconds(icaFileCacheExpiryInSeconds) > DateTime.Now)
                        {
                            return new FileContentResult(appIcaCacheEntry.IcaFileBytes, "application/x-ica; charset=utf-8");
                        }
                    }

                    var resourcesClient = GetResourcesClient();

                    // no cache hit, or stale cache hit, get actual ICA file from DS
                    if (!string.IsNullOrEmpty(cachedResource.IcaLaunchUrl))
                    {
                        var extraHeaders = HeadersHelper.GetHeadersToForwardToDS(HttpContext.Request);

                        // Req: SR_STORE_PROXY_REQ_10: The HTTP request for an ICA file to the referenced application SHALL contain the requisite HTTP Authorization headers.
                        string primaryUserToken = this.AuthManager.GetTokenString(cachedResource.IcaLaunchUrl);

                        // try back-off retry URL before main one (if non-null and not previously retried)
                        // NOTE: it is technically illegal to retry a link that didn't previously succeed according to HTTP, we are acting on the assumption DS always uses 200 for initial launch
                        string urlToTry = cachedResource.IcaLaunchRetryUrl ?? cachedResource.IcaLaunchUrl;

                        LaunchResultDto launchResult;
                        ObneZoChallenge dsChallenge;
                        do
                        {
                            launchResult = resourcesClient.Launch(urlToTry, primaryUserToken, null, this.DeviceId, ServerSettings.ResourcesService.ShowDesktopViewer, displayNameDesktopTitle, false, extraHeaders, null, LAUNCHER, out dsChallenge);

                            if (dsChallenge != null)
                            {
                                // handle authentication challenge from Resources Service, using Browser Redirection if required
                                WebReceiverChallenge wrChallenge = null;
                                this.AuthManager.ProcessAuthChallenge(this.HttpContext, dsChallenge, LocationUrl, DefaultTokenLifetime, out primaryUserToken, out wrChallenge);
                                if (wrChallenge != null)
                                {
                                    ResourcesController.ResTraceSource.TraceInformation(this.SessionId + " - LaunchIca: Returning Web Proxy challenge with reason " + wrChallenge.Reason);
                                    return wrChallenge;
                                }
                            }
                        }
                        while (dsChallenge != null);

                        if (launchResult != null)
                        {
                            LaunchResultDto.LaunchStatus status = launchResult.Status;

                            switch (status)
                            {
                                case LaunchResultDto.LaunchStatus.Success:
                                    cachedResource.IcaLaunchRetryUrl = null;  // no need to keep retry URL around
                                    // The logon tickets from the launch are collected on the
                                    // shared store proxy state in addition to being returned in
                                    // the ICA file.
                                    this.StoreProxyState.IcaLogonTickets.AddRange(launchResult.ResultDetail.LogonTickets);

                                    // ICA is ASCII per spec as it has no non-system parts, but strings are always Unicode in .NET
                                    // we could use real Response.Write which allows encoding control, but this won't  be serialised as JSON
                                    // instead we read a literal byte[] per the spec and hope the client side code doesn't honour the charset
                                    // annoyingly, it does on some browsers!
                                    byte[] fileResponseContent = Encoding.UTF8.GetBytes(launchResult.ResultDetail.Ica);

                                    return new FileContentResult(fileResponseContent, "application/x-ica; charset=utf-8");
                                // A Retry or Error result falls through to the JSON status
                                // response below.
                                case LaunchResultDto.LaunchStatus.Retry:
                                    cachedResource.IcaLaunchRetryUrl = launchResult.ResultDetail.Retry.Url; // store this to try next time
                                    launchStatusDto.Status = StatusRetry;
                                    launchStatusDto.PollTimeout = launchResult.ResultDetail.Retry.After;
                                    break;
                                case LaunchResultDto.LaunchStatus.Error:
                                    cachedResource.IcaLaunchRetryUrl = null;  // no need to keep retry URL around
                                    bool suggestRestart = launchResult.ResultDetail.RemedyHints.Any(s => s == REMEDY_HINT_RESTART_DESKTOP);
                                    if (!string.IsNullOrEmpty(launchResult.ResultDetail.Error.Id))
                                    {
                                        launchStatusDto.ErrorId = launchResult.ResultDetail.Error.Id;
                                    }
                                    if (suggestRestart)
                                    {
                                        launchStatusDto.SuggestRestart = true;
                                    }
                                    break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    var statusCode = GetStatusCodeForLaunchFailure(ex);
                    if (statusCode != HttpStatusCode.NotFound)
                    {
                        ResourcesController.Logger.LogLaunchIcaFailure(ex);
                        return new HttpStatusActionResult(statusCode);
                    }
                }
            }

            // The JSON status is sent as text/plain, because the same URL can return either an ICA
            // file or this status.
            return new JsonContractResult(launchStatusDto) { ContentType = "text/plain" };
        }

        /// <summary>
        /// PreLaunch
        /// </summary>
        /// <param name="id"></param>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult PreLaunch([ModelBinder(typeof(ResourceIdModelBinder))] string id)
        {
            CachedResourceInfo cachedResource = null;
            ActionResult errorResult = this.GetApplicationOrNotFoundResponse(id, out cachedResource);
            if (errorResult != null)
            {
                return errorResult;
            }

            bool success = false;
            Exception exception = null;

            string ticketedRelativeUrl = null;
            try
            {
                AppControllerClient appController = new AppControllerClient();

                // since the url is obfuscated, we make the naive assumption that the first portion is the actual 'audience' identifier we must send to the STS
                string audience = Regex.Replace(cachedResource.PreLaunchUrl, @"\?.*", "");
                string primaryUserToken = this.AuthManager.GetTokenString(audience);

                ObneZoChallenge authChallenge;
                do
                {
                    ticketedRelativeUrl = appController.PreLaunch(cachedResource.PreLaunchUrl, primaryUserToken, cachedResource.ContentLocation, out authChallenge);

                    if (authChallenge != null)
                    {
                        // handle authentication challenge from Resources Service, using Browser Redirection if required
                        WebReceiverChallenge wrChallenge = null;
                        // The pre-launch token lifetime is fixed at 20 minutes here, unlike the
                        // other calls, which use DefaultTokenLifetime.
                        this.AuthManager.ProcessAuthChallenge(this.HttpContext, authChallenge, LocationUrl, TimeSpan.FromMinutes(20), out primaryUserToken, out wrChallenge);
                        if (wrChallenge != null)
                        {
                            ResourcesController.ResTraceSource.TraceInformation(this.SessionId + " - PreLaunch: Returning Web Proxy challenge with reason " + wrChallenge.Reason);
                            return wrChallenge;
                        }
                    }
                }
                while (authChallenge != null);

                // A null or empty ticketed URL counts as failure even when no exception was
                // thrown. The failure is then logged with a null exception.
                success = !string.IsNullOrEmpty(ticketedRelativeUrl);
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            JsonPrelaunchStatusDto jsonResult = new JsonPrelaunchStatusDto { Status = StatusFailure };
            if (success)
            {
                // The ticketed URL is stored on the cached resource, where LaunchSaas reads it.
                // LaunchSaas returns 404 until this has happened.
                cachedResource.TicketedContentUrl = ticketedRelativeUrl;

                jsonResult.Status = StatusSuccess;

                // prepare launch URI: https://proxy-host/route-to-vdi/{id of resource} (no need to dereference as pre-launch doesn't depend on a location for LaunchApplication)
                string encodedId = IdSanitiser.GetSanitisedId(id);
                var postLaunchURI = StringCanonicalizer.Canonicalize(encodedId);
                // The id is sanitised and then canonicalised before routing, in the same way
                // ConvertResourceData builds its action URLs, so that LaunchSaas can bind it back
                // to the same cache key.
                jsonResult.Url = ApplicationRelativeRouteResolver.CachedAction("LaunchSaas", "Resources", postLaunchURI);
            }
            else
            {
                Logger.LogPreLaunchFailure(exception);
            }

            return new JsonContractResult(jsonResult);
        }

        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult LaunchSaas([ModelBinder(typeof(ResourceIdModelBinder))] string id)
        {
            CachedResourceInfo cachedResource = null;
            ActionResult errorResult = this.GetApplicationOrNotFoundResponse(id, out cachedResource);
            if (errorResult != null)
            {
                return errorResult;
            }

            string ticketedRelativeUrl = cachedResource.TicketedContentUrl;
            // cache check; PreLaunch should have been hit first
            if (string.IsNullOrEmpty(ticketedRelativeUrl))
            {
                return new HttpStatusActionResult(HttpStatusCode.NotFound);
            }

            // The ticketed URL is inserted into the script without any encoding. The MvcHtmlString
            // wrapper does not escape it.
            return this.Content(new MvcHtmlString(redirectTemplate.Replace("{launchurl}", ticketedRelativeUrl)).ToHtmlString());
        }

        /// <summary>
        /// Powers off a resource's VDI.
        /// </summary>
        /// <param name="id">The id of the resource.</param>
        /// <returns>
        /// Result object.
        /// </returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult PowerOff([ModelBinder(typeof(ResourceIdModelBinder))] string id)
        {
            try
            {
                CachedResourceInfo cachedResource = null;
                ActionResult errorResult = this.GetApplicationOrNotFoundResponse(id, out cachedResource);
                if (errorResult != null)
                {
                    return errorResult;
                }

                // check type of icon referenced by id
                if (!cachedResource.IsDesktop || string.IsNullOrEmpty(cachedResource.MachinePowerOffUrl))
                {
                    return new HttpStatusActionResult(HttpStatusCode.NotFound);
                }

                var resourcesClient = GetResourcesClient();
                string primaryUserToken = this.AuthManager.GetTokenString(cachedResource.MachinePowerOffUrl);
                var extraHeaders = HeadersHelper.GetHeadersToForwardToDS(HttpContext.Request);

                // ensure subsequent Launch() doesn't use a retry URL that might be now invalid, as we tour all URLs powering off
                cachedResource.IcaLaunchRetryUrl = null;

                ObneZoChallenge authChallenge;
                MachinePowerOffResultDto powerOffResult;
                do
                {
                    powerOffResult = resourcesClient.PowerOff(cachedResource.MachinePowerOffUrl, primaryUserToken, null, this.DeviceId, extraHeaders, out authChallenge);

                    if (authChallenge != null)
                    {
                        // handle authentication challenge from Resources Service, using Browser Redirection if required
                        WebReceiverChallenge wrChallenge = null;
                        this.AuthManager.ProcessAuthChallenge(this.HttpContext, authChallenge, LocationUrl, DefaultTokenLifetime, out primaryUserToken, out wrChallenge);

                        if (wrChallenge != null)
                        {
                            ResourcesController.ResTraceSource.TraceInformation(this.SessionId + " - PowerOff: Returning Web Proxy challenge with reason " + wrChallenge.Reason);
                            return wrChallenge;
                        }
                    }
                }
                while (authChallenge != null);

                // format result as JSON
                JsonPowerOffStatusDto json = new JsonPowerOffStatusDto { Status = StatusFailure };
                if (powerOffResult != null)
                {
                    // Every status other than Success is reported to the client as failure.
                    json.Status = powerOffResult.Status == MachinePowerOffResultDto.MachinePowerOffStatus.Success ? StatusSuccess : StatusFailure;
                    if (powerOffResult.ErrorIdSpecified)
                    {
                        json.ErrorId = powerOffResult.ErrorId;
                    }
                }

                return new JsonContractResult(json);
            }
            catch (Exception ex)
            {
                ResourcesController.Logger.LogPowerOffFailure(ex);
            }

            return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
        }

        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult AssignDesktop([ModelBinder(typeof(ResourceIdModelBinder))] string id)
        {
            try
            {
                CachedResourceInfo cachedResource = null;
                ActionResult errorResult = this.GetApplicationOrNotFoundResponse(id, out cachedResource);
                if (errorResult != null)
                {
                    return errorResult;
                }

                // check type of icon referenced by id
                if (!cachedResource.IsDesktop || string.IsNullOrEmpty(cachedResource.AssignDesktopUrl))
                {
                    return new HttpStatusActionResult(HttpStatusCode.NotFound);
                }

                var resourcesClient = GetResourcesClient();
                var assignDesktopSuccess = false;
                string assignDesktopError = null;
                string primaryUserToken = this.AuthManager.GetTokenString(cachedResource.AssignDesktopUrl);
                var extraHeaders = HeadersHelper.GetHeadersToForwardToDS(HttpContext.Request);

                ObneZoChallenge authChallenge;
                AssignDesktopResultDto result;
                do
                {
                    result = resourcesClient.AssignDesktop(cachedResource.AssignDesktopUrl, primaryUserToken, null, this.DeviceId, extraHeaders, out authChallenge);
                    if (authChallenge != null)
                    {
                        // handle authentication challenge from Resources Service, using Browser Redirection if required
                        WebReceiverChallenge wrChallenge = null;
                        this.AuthManager.ProcessAuthChallenge(this.HttpContext, authChallenge, LocationUrl, DefaultTokenLifetime, out primaryUserToken, out wrChallenge);

                        if (wrChallenge != null)
                        {
                            ResourcesController.ResTraceSource.TraceInformation(this.SessionId + " - AssignDesktop: Returning Web Proxy challenge with reason " + wrChallenge.Reason);
                            return wrChallenge;
                        }
                    }
                }
                while (authChallenge != null);

                if (result != null)
                {
                    if (result.Status == AssignDesktopResultDto.AssignDesktopStatus.Success)
                    {
                        assignDesktopSuccess = true;
                    }

                    if (result.ErrorIdSpecified)
                    {
                        assignDesktopError = result.ErrorId;
                    }
                }

                // update resource with latest info
                WebReceiverChallenge updateChallenge;
                // The cached entry is refreshed even when the assignment failed. The response
                // below reads hostname and assignment type from the refreshed entry.
                this.UpdateResource(id, primaryUserToken, out updateChallenge, extraHeaders);

                // handle authentication challenge from Resources Service
                if (updateChallenge != null)
                {
                    return updateChallenge;
                }

                JsonAssignDesktopStatusDto json = new JsonAssignDesktopStatusDto { Status = assignDesktopSuccess ? StatusSuccess : StatusFailure };

                if (String.IsNullOrEmpty(assignDesktopError))
                {
                    // Assignment details are returned only when no error id was reported. Note
                    // that Status can still be failure with no ErrorId, for example when the
                    // result is null.
                    CachedResourceInfo assignedResource = this.StoreProxyState.ResourcesCache[id];
                    json.HostName = assignedResource.DesktopHostname;
                    json.AssignmentType = assignedResource.DesktopAssignmentType;
                    json.AssignmentUrl = assignedResource.AssignDesktopUrl;
                }
                else
                {
                    json.ErrorId = assignDesktopError;
                }

                return new JsonContractResult(json);
            }
            catch (Exception ex)
            {
                ResourcesController.Logger.LogAssignDesktopFailure(ex);
            }

            return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
        }

        /// <summary>
        /// Initiates a subscription operation on a resource.
        /// </summary>
        /// <param name="id">The id of the resource.</param>
        /// <param name="operation">The subscription operation.</param>
        /// <param name="updateMode">The subscription update mode ("merge" or "replace").</param>
        /// <returns>
        /// 200 OK on success, 403 FORBIDDEN if required authentication headers are not present, 500 INTERNAL SERVER ERROR on error.
        /// </returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Subscription([ModelBinder(typeof(ResourceIdModelBinder))] string id, string operation, string updateMode)
        {
            try
            {
                // Get the complete set of HTTP parameters as a dictionary, converting StringValues to just List<string>.
                Dictionary<string, List<string>> subscriptionParams = this.GetFormParams();
                // The routing fields are removed so that only the remaining form fields are sent
                // as subscription properties.
                subscriptionParams.Remove("id");
                subscriptionParams.Remove("operation");
                subscriptionParams.Remove("updateMode");

                return this.SubscriptionInternal(id, operation, updateMode, subscriptionParams);
            }
            catch (Exception ex)
            {
                ResourcesController.Logger.LogSubscriptionFailure(ex);
                return new HttpStatusActionResult(GetStatusCodeForSubscriptionFailure(ex));
            }
        }

        /// <summary>
        /// Internal version of Subscription allowing the caller to override the HTTP parameters sent to the Delivery Services Resources Controller.
        /// </summary>
        /// <param name="id">The id of the resource.</param>
        /// <param name="operation">The subscription operation.</param>
        /// <param name="updateMode">The subscription update mode ("merge" or "replace").</param>
        /// <param name="subscriptionParams">The HTTP parameters send to the Delivery Services Resources Controller.</param>
        /// <returns>
        /// 200 OK on success, 403 FORBIDDEN if required authentication headers are not present, 500 INTERNAL SERVER ERROR on error.
        /// </returns>
        private ActionResult SubscriptionInternal(string id, string operation, string updateMode, Dictionary<string, List<string>> subscriptionParams)
        {
            // Check the update type parameter and normalise the update mode.
            if (updateMode == null)
            {
                // A missing updateMode defaults to merge. Any value other than merge or replace,
                // including different letter case, is rejected with 400.
                updateMode = "merge";
            }
            if (operation != "subscribe" && operation != "unsubscribe" && operation != "update"
                || updateMode != "merge" && updateMode != "replace")
            {
                return new HttpStatusActionResult(HttpStatusCode.BadRequest);
            }

            CachedResourceInfo recourcesInfo = null;
            ActionResult errorResult = this.GetApplicationOrNotFoundResponse(id, out recourcesInfo);
            if (errorResult != null)
            {
                return errorResult;
            }

            // Only null is checked here, so an empty SubscriptionUrl is still passed on to the
            // client call.
            if (recourcesInfo.SubscriptionUrl == null)
            {
                ResourcesController.ResTraceSource.TraceEvent(TraceEventType.Error, 0, this.SessionId + " - Subscription operation with id " + id + " failed due to the app having no SubscriptionUrl.");
                return new HttpStatusActionResult(HttpStatusCode.ServiceUnavailable);
            }

            var subscriptionUpdate = new SubscriptionUpdateDto
            {
                UpdateType = (operation == "subscribe"
                        ? SubscriptionUpdateTypeDto.Subscribe : (operation == "unsubscribe"
                        ? SubscriptionUpdateTypeDto.Unsubscribe : SubscriptionUpdateTypeDto.Update)),
                UpdateDataMode = (updateMode == "merge" ? DataUpdateModeDto.Merge : DataUpdateModeDto.Replace),
                Properties = new List<SubscriptionPropertyDto>()
            };

            foreach (KeyValuePair<string, List<string>> kvp in subscriptionParams)
            {
                SubscriptionPropertyDto subscriptionProperty = new SubscriptionPropertyDto { PropertyKey = kvp.Key };
                // A property whose values are all empty is still sent with its key, but without
                // Values. With merge mode, this sends the key alone.
                if (kvp.Value.Count > 0)
                {
                    // Make sure all empty values are removed.
                    var subscriptionValues = kvp.Value.Where(value => !string.IsNullOrEmpty(value)).ToList();
                    if (subscriptionValues.Count > 0)
                    {
                        subscriptionProperty.Values = subscriptionValues;
                    }
                }
                subscriptionUpdate.Properties.Add(subscriptionProperty);
            }

            var resourcesClient = GetResourcesClient();
            // A native token, when present, takes priority over a token obtained for the
            // subscription URL.
            string primaryUserToken = this.AuthManager.NativeToken ?? this.AuthManager.GetTokenString(recourcesInfo.SubscriptionUrl);
            var extraHeaders = HeadersHelper.GetHeadersToForwardToDS(HttpContext.Request);

            ResourcesController.ResTraceSource.TraceInformation(this.SessionId + $" - Subscription operation with id {id} operation{operation} header value{extraHeaders}");

            SubscriptionResultDto result;
            ObneZoChallenge authChallenge;
            do
            {
                result = resourcesClient.Subscription(recourcesInfo.SubscriptionUrl, primaryUserToken, subscriptionUpdate, extraHeaders, out authChallenge);
                if (authChallenge != null)
                {
                    ResourcesController.ResTraceSource.TraceInformation(this.SessionId + " challenge is not null");

                    // handle authentication challenge from Resources Service, using Browser Redirection if required
                    WebReceiverChallenge wrChallenge = null;
                    this.AuthManager.ProcessAuthChallenge(this.HttpContext, authChallenge, LocationUrl, DefaultTokenLifetime, out primaryUserToken, out wrChallenge);

                    if (wrChallenge != null)
                    {
                        ResourcesController.ResTraceSource.TraceInformation(this.SessionId + " - Subscription: Returning Web Proxy challenge with reason " + wrChallenge.Reason);
                        return wrChallenge;
                    }
                }
            }
            while (authChallenge != null);

            // Update UI if necessary because resource might have changed.
            if (this.ResourceMightChangeOnSubscribe(id, subscriptionUpdate.UpdateType))
            {
                WebReceiverChallenge updateChallenge;
                this.UpdateResource(id, primaryUserToken, out updateChallenge, extraHeaders);
                if (updateChallenge != null)
                {
                    return updateChallenge;
                }
            }

            // The result status enum is lowercased for the client. A null result is reported as
            // failure.
            JsonSubscriptionStatusDto json = new JsonSubscriptionStatusDto { Status = (result != null ? result.Status.ToString().ToLower() : StatusFailure) };

            return new JsonContractResult(json);
        }

        private bool ResourceMightChangeOnSubscribe(string id, SubscriptionUpdateTypeDto updateType)
        {
            if (!ResourcesController.workflowEnabled)
            {
                return false;
            }

            switch (updateType)
            {
                case SubscriptionUpdateTypeDto.Subscribe:
                    {
                        CachedResourceInfo resource = this.StoreProxyState.ResourcesCache[id];
                        // A subscribe triggers a refresh only when the cached resource has neither
                        // a launch URL nor a power-off URL.
                        return string.IsNullOrEmpty(resource.IcaLaunchUrl) && string.IsNullOrEmpty(resource.MachinePowerOffUrl);
                    }
                case SubscriptionUpdateTypeDto.Unsubscribe:
                    // An unsubscribe always triggers a refresh while the workflow field is true.
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Get the parameters of an HTTP form submission as a dictionary.
        /// </summary>
        /// <returns>The dictionary of form parameters mapping to their values.</returns>
        private Dictionary<string, List<string>> GetFormParams()
        {
            var formDictionary = new Dictionary<string, List<string>>();
            foreach (string key in this.Request.Form)
            {
                string[] paramValues = this.Request.Form.GetValues(key);
                // GetValues can return null for a key, and such keys are left out of the
                // dictionary.
                if (paramValues != null)
                {
                    formDictionary[key] = paramValues.ToList();
                }
            }
            return formDictionary;
        }

        /// <summary>
        /// Validates the given app shortcut launch parameters.
        /// </summary>
        /// <param name="id">The id of the resource.</param>
        /// <param name="securityToken">The security token.</param>
        /// <param name="referrerUrl">The referrer URL.</param>
        /// <returns>
        /// 200 OK on success, 403 FORBIDDEN if required authentication headers are not present, 400 BAD REQUEST if there is no such app, 500 INTERNAL SERVER ERROR on error.
        /// </returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult ValidateAppShortcutLaunch([ModelBinder(typeof(ResourceIdModelBinder))] string id, string securityToken, string referrerUrl)
        {
            try
            {
                CachedResourceInfo app = null;
                ActionResult errorResult = this.GetApplicationOrNotFoundResponse(id, out app);
                if (errorResult != null)
                {
                    return errorResult;
                }

                // Parse and yet preserve the referrer URI.
                Uri referrerUri = null;
                if (referrerUrl != null)
                {
                    try
                    {
                        // A referrer that cannot be parsed is treated as missing, and validation
                        // receives null.
                        referrerUri = new Uri(referrerUrl, UriKind.RelativeOrAbsolute);
                    }
                    catch (UriFormatException)
                    {
                    }
                }

                // Check the app shortcut launch.
                AppShortcutLaunchValidationResult checkResult = this.AppShortcutLaunchValidator.Validate(app.Title, securityToken, referrerUri);

                // The validator's enum result is lowercased to form the JSON status string.
                JsonValidateAppShortcutStatusDto json = new JsonValidateAppShortcutStatusDto { Status = checkResult.ToString().ToLower() };

                return new JsonContractResult(json);
            }
            catch (Exception ex)
            {
                ResourcesController.Logger.LogAppShortcutLaunchValidationFailure(ex);
            }

            return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
        }

        private HttpStatusCode GetStatusCodeForSubscriptionFailure(Exception ex)
        {
            WebException httpEx = ex as WebException;
            if (httpEx != null)
            {
                // Check if we intercepted a HTTP response with a 503 status code.
                HttpWebResponse errorResponse = httpEx.Response as HttpWebResponse;
                // Only a 503 from the backend is passed through as 503. Any other failure becomes
                // 500.
                if (errorResponse != null && errorResponse.StatusCode == HttpStatusCode.ServiceUnavailable)
                {
                    // Transfer only 503 SERVICE UNAVAILABLE, other responses as 500 INTERNAL SERVER ERROR.
                    return HttpStatusCode.ServiceUnavailable;
                }
            }

            return HttpStatusCode.InternalServerError;
        }

        /// <summary>
        /// Checks if the given Obrotro Receiver application entry ID.
        /// </summary>
        /// <param name="id">The Obrotro Receiver application entry ID.</param>
        /// <param name="app">The Obrotro Receiver application entry of the given app.</param>
        /// <returns>NULL ActionResult if the app is found; otherwise HTTP 404 error.</returns>
        private ActionResult GetApplicationOrNotFoundResponse(string id, out CachedResourceInfo app)
        {
            app = null;
            if (this.StoreProxyState.ResourcesCache == null)
            {
                // When the cache is empty, it is filled by a full enumeration with no JSON output.
                // An auth challenge raised during that enumeration is returned to the caller in
                // place of a 404.
                ActionResult errorResult = this.GetResources(null, null);
                if (errorResult != null)
                {
                    return errorResult;
                }
            }

            // A null or empty id is rejected before the dictionary lookup, because ContainsKey
            // throws on a null key.
            if (string.IsNullOrEmpty(id) || !this.StoreProxyState.ResourcesCache.ContainsKey(id))
            {
                ResourcesController.ResTraceSource.TraceEvent(TraceEventType.Error, 0, this.SessionId + " - GetStoreProxyAndApplication with id " + id + " failed due to id not being in resources cache.");
                return new HttpStatusActionResult(HttpStatusCode.NotFound);
            }
            app = this.StoreProxyState.ResourcesCache[id];
            return null;
        }

        /// <summary>
        /// Retrieves resources.
        /// </summary>
        /// <param name="resourceDetails">Set of resource details to get detailed info for each resource enumerated.</param>
        /// <param name="jsonResourceData">JSON resource data.</param>
        /// <returns>NULL if the resources are all retrieved and updated in cache; otherwise UI error result if something goes wrong.</returns>
        private ActionResult GetResources(List<ResourceDetails> resourceDetails, Dictionary<string, JsonResourceDto> jsonResourceData)
        {
            ResourceInfoEnumerator resourceInfoEnumerator = new ResourceInfoEnumerator(this.GetResourcesClient());
            string url = ServerSettings.ResourcesService.Url;
            string primaryUserToken = this.AuthManager.NativeToken ?? this.AuthManager.GetTokenString(url);
            ResourcesController.ResTraceSource.TraceInformation(this.SessionId + " - GetResources: calling Resources Service to get resources");
            ResourcesInfo resourcesInfo;
            ObneZoChallenge authChallenge;
            do
            {
                var extraHeaders = HeadersHelper.GetHeadersToForwardToDS(HttpContext.Request);
                // Detailed data is requested only when the caller asks for Icons. A null
                // resourceDetails counts as not asking.
                bool getDetails = resourceDetails != null && resourceDetails.Contains(ResourceDetails.Icons);
                resourcesInfo = resourceInfoEnumerator.GetResources(url, primaryUserToken, getDetails, extraHeaders, null, this.DeviceId, out authChallenge);
                if (authChallenge != null)
                {
                    ResourcesController.ResTraceSource.TraceInformation(this.SessionId + " - GetResources: The request was challenged.");

                    WebReceiverChallenge wrChallenge;

                    // handle authentication challenge from Resources Service, using Browser Redirection if required
                    this.AuthManager.ProcessAuthChallenge(this.HttpContext, authChallenge, LocationUrl, DefaultTokenLifetime, out primaryUserToken, out wrChallenge);
                    if (wrChallenge != null)
                    {
                        ResourcesController.ResTraceSource.TraceInformation(this.SessionId + " - GetResources: Returning Web Proxy challenge with reason " + wrChallenge.Reason);
                        return wrChallenge;
                    }
                }
            }
            while (authChallenge != null);

            // process the response to create application dictionary
            if (resourcesInfo != null)
            {
                ResourcesController.ResTraceSource.TraceInformation(this.SessionId + " - GetResources: got resources");
                Dictionary<string, CachedResourceInfo> resources = new Dictionary<string, CachedResourceInfo>(resourcesInfo.Resources.Count);

                foreach (ResourceInfo resource in resourcesInfo.Resources)
                {
                    // If the backend returns the same id more than once, the indexer keeps the
                    // last entry instead of throwing.
                    resources[resource.Id] = resource.ToCachedResourceInfo();
                    if (jsonResourceData != null)
                    {
                        jsonResourceData[resource.Id] = this.ConvertResourceData(resource, resourceDetails);
                    }
                }

                this.StoreProxyState.IsSubscriptionEnabled = resourcesInfo.SubscriptionsStatus == SubscriptionsStatusDto.Enabled;
                // The whole cache is replaced, not merged. Any IcaLaunchRetryUrl or
                // TicketedContentUrl stored on an older entry is lost when the list is refreshed.
                this.StoreProxyState.ResourcesCache = resources;

                if (jsonResourceData != null)
                {
                    // Init subscription position using subscribed resources
                    this.InitSubscriptionPosition(jsonResourceData);
                }

                return null;
            }

            ResourcesController.ResTraceSource.TraceEvent(TraceEventType.Error, 0, this.SessionId + " - GetResources: unexpected response");
            return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
        }

        /// <summary>
        /// Initializes the subscription position for each resource if not existed.
        /// </summary>
        /// <param name="resources">The resources to be initialized with subscription postion</param>
        private void InitSubscriptionPosition(Dictionary<string, JsonResourceDto> resources)
        {
            // Sort the visible application by position in ascending order. Note: the order is important here
            ResourcesController.ResTraceSource.TraceInformation(this.SessionId + " - InitSubscriptionPostion: Total Resource " + resources.Count);

            List<JsonResourceDto> list = resources.Values.ToList<JsonResourceDto>();
            List<JsonResourceDto> visibleResources = list.FindAll(this.IsVisibleApplication);

            ResourcesController.ResTraceSource.TraceInformation(this.SessionId + " - InitSubscriptionPostion: Visible Resource " + visibleResources.Count);

            List<JsonResourceDto> positionedResources = visibleResources.FindAll((JsonResourceDto d) =>
            {
                // A position counts as valid only when it is present and its OrderMarker compares
                // greater than OrderMarker.Zero. Both a null position and the zero position are
                // treated as unplaced.
                return d.Position != null && new OrderMarker(d.Position).CompareTo(OrderMarker.Zero) > 0;
            });

            ResourcesController.ResTraceSource.TraceInformation(this.SessionId + " - InitSubscriptionPostion: Positioned Resource " + positionedResources.Count);
            positionedResources.Sort(new ResourceDataComparer());

            // This block runs only when at least one visible resource lacks a valid position. If
            // every visible resource is already placed, no subscription updates are sent.
            if (positionedResources.Count < visibleResources.Count)
            {
                // Iterate through each visible resources that has no valid position set.
                List<JsonResourceDto> unsortedResources = visibleResources.FindAll((JsonResourceDto d) =>
                {
                    // This filter must stay the exact complement of the positioned filter above.
                    // If it did not, a visible resource could end up in both lists or in neither.
                    return d.Position == null || (!(new OrderMarker(d.Position).CompareTo(OrderMarker.Zero) > 0));
                });

                // Sorting is skipped when there are fewer than two unplaced resources, because
                // there is nothing to order.
                if (unsortedResources.Count > 1)
                {
                    unsortedResources.Sort(new ResourceDataComparer());
                }
                else
                {
                    ResourcesController.ResTraceSource.TraceInformation(this.SessionId + " - InitSubscriptionPostion: Escape Sorting since less than 2 element ");
                }

                foreach (JsonResourceDto resource in unsortedResources)
                {
                    // Suppose there is no need to do distribution since int capacity is not overburden
                    OrderMarker position = OrderMarker.Zero.Next;
                    if (positionedResources.Count > 0)
                    {
                        // This relies on positionedResources staying sorted. The sort happens once
                        // above, and each new marker is appended after the last entry, so the last
                        // entry always holds the highest position.
                        position = new OrderMarker(positionedResources[positionedResources.Count - 1].Position).Next;
                    }

                    // The position is set on the object stored in jsonResourceData itself, so the
                    // List response carries the new value even when no subscription write happens.
                    resource.Position = position.ToString();
                    if (!string.IsNullOrEmpty(resource.SubscriptionUrl))
                    {
                        // This write is skipped for resources with no subscription URL. Their
                        // position is assigned only in this response.
                        Dictionary<string, List<string>> subscriptionParams = new Dictionary<string, List<string>> { { POSITION_KEY, new List<string> { position.ToString() } } };
                        // The new position is written back to the backend with a merge update, so
                        // later listings find it already set. The result and any challenge
                        // returned here are ignored.
                        this.SubscriptionInternal(resource.Id, "update", "merge", subscriptionParams);
                    }

                    positionedResources.Add(resource);
                }
            }
        }

        /// <summary>
        /// Update a resource.
        /// </summary>
        /// <param name="id">The id of a resource.</param>
        /// <param name="token">The security token.</param>
        /// <param name="wrChallenge">The WSP challenge.</param>
        /// <param name="extraHeaders">Additional HTTP headers to send to the Resources Controller.</param>
        private void UpdateResource(string id, string token, out WebReceiverChallenge wrChallenge, Dictionary<string, string> extraHeaders)
        {
            wrChallenge = null;
            ResourceInfoEnumerator resourceInfoEnumerator = new ResourceInfoEnumerator(this.GetResourcesClient());
            // The indexer throws if the id is no longer in the cache. Callers have already looked
            // the id up before reaching this point.
            CachedResourceInfo cachedResource = this.StoreProxyState.ResourcesCache[id];
            string detailsUrl = cachedResource.ResourceUrl;
            ResourceInfo resourceDetails;
            ObneZoChallenge authChallenge;
            do
            {
                resourceDetails = resourceInfoEnumerator.GetResourceDetails(detailsUrl, token, extraHeaders, null, this.DeviceId, out authChallenge);
                if (authChallenge != null)
                {
                    // handle authentication challenge from Resources Service, using Browser Redirection if required
                    this.AuthManager.ProcessAuthChallenge(this.HttpContext, authChallenge, LocationUrl, DefaultTokenLifetime, out token, out wrChallenge);

                    if (wrChallenge != null)
                    {
                        ResourcesController.ResTraceSource.TraceInformation(this.SessionId + " - UpdateResource: Returning Web Proxy challenge with reason " + wrChallenge.Reason);
                        // The out challenge is returned to the caller, and the cached entry is
                        // left unchanged.
                        return;
                    }
                }
            }
            while (authChallenge != null);

            // Only the resource that already in cache should be updated.
            this.StoreProxyState.ResourcesCache[id] = resourceDetails.ToCachedResourceInfo();
        }

        private bool IsVisibleApplication(JsonResourceDto resource)
        {
            if (!string.IsNullOrEmpty(resource.SubscriptionStatus))
            {
                SubscriptionStatusDto status;
                // The status string is parsed without regard to case, to match the lowercased
                // value produced by ConvertResourceData. Empty or unknown values count as not
                // visible.
                bool ret = Enum.TryParse<SubscriptionStatusDto>(resource.SubscriptionStatus, true, out status);
                return ret && IsVisibleApplication(status);
            }
            return false;
        }


        private bool IsVisibleApplication(ResourceInfo resource)
        {
            if (resource.SubscriptionStatus.HasValue)
            {
                return IsVisibleApplication(resource.SubscriptionStatus.Value);
            }
            return false;
        }

        private bool IsVisibleApplication(SubscriptionStatusDto subscriptionStatus)
        {
            return subscriptionStatus == SubscriptionStatusDto.Subscribed ||
                subscriptionStatus == SubscriptionStatusDto.Recommended ||
                subscriptionStatus == SubscriptionStatusDto.Mandatory ||
                subscriptionStatus == SubscriptionStatusDto.FavoriteAndSubscribed;
        }

        /// <summary>
        /// Converts resource data from the resources service to JSON contract data type.
        /// </summary>
        /// <param name="resource">The resource data from the resources service to convert.</param>
        /// <param name="resourceDetails">Set of resource details to get detailed info for each resource enumerated.</param>
        /// <returns>The converted JSON contract data.</returns>
        private JsonResourceDto ConvertResourceData(ResourceInfo resource, List<ResourceDetails> resourceDetails)
        {
            if (resource == null)
            {
                return null;
            }

            JsonResourceDto jsonResource = new JsonResourceDto
            {
                Name = resource.Title,
                Path = resource.Path,
                Recommended = resource.Recommended,
                RequiresVpn = resource.RequiresVpn,
                RequiresWorkFlow = resource.RequiresWorkFlow,
                Disabled = !resource.Enabled,
                Mandatory = resource.Mandatory,
                Id = resource.Id,
            };

            if (!string.IsNullOrEmpty(resource.Summary))
            {
                jsonResource.Description = resource.Summary;
            }

            if (resource.SubscriptionStatus.HasValue)
            {
                jsonResource.SubscriptionStatus = resource.SubscriptionStatus.Value.ToString().ToLower();
            }

            jsonResource.IsDesktop = resource.IsDesktop;

            // NOTE: UI will used the currently passed Title instead of retrieving Title from the resource.
            // The ' characters in Id or Title needs escaping to plaintext for the UI, so that it can create element IDs from it.
            // NOTE: DS Controller expects all ' char always be URL escaped, otherwise it will fail with 500 error since ' char could be interpreted for database query escape sequence.

            // Icon URL
            var iconUrl = string.Concat(
                this.ApplicationRelativeRouteResolver.CachedAction("Icon", "Resources", resource.IconId),
                "?size=",
                this.IconSize);

            jsonResource.IconUrl = StringCanonicalizer.Canonicalize(iconUrl);

            // Launch URL
            string encodedId = IdSanitiser.GetSanitisedId(resource.Id);
            var postLaunchUrl = StringCanonicalizer.Canonicalize(encodedId);
            string launchUrl = this.ApplicationRelativeRouteResolver.CachedAction("LaunchIca", "Resources", postLaunchUrl);

            // Support IE 8; it will download the Ica file if there is not '.ica' extension.
            var isIE8 = !string.IsNullOrEmpty(this.Request.UserAgent) && this.Request.UserAgent.Contains("MSIE 8.0");
            if (!isIE8)
            {
                launchUrl += ".ica";
            }

            jsonResource.LaunchUrl = StringCanonicalizer.Canonicalize(launchUrl);

            // Status URL
            jsonResource.LaunchStatusUrl = this.ApplicationRelativeRouteResolver.CachedAction("GetLaunchStatus", "Resources", postLaunchUrl);

            // Subscribe URL
            jsonResource.SubscriptionUrl = string.IsNullOrEmpty(resource.SubscriptionUrl) ? null : this.ApplicationRelativeRouteResolver.CachedAction("Subscription", "Resources", postLaunchUrl);

            // Power off resource URL
            if (!string.IsNullOrEmpty(resource.MachinePowerOffUrl))
            {
                jsonResource.PowerOffUrl = this.ApplicationRelativeRouteResolver.CachedAction("PowerOff", "Resources", postLaunchUrl);
            }

            if (this.IsVisibleApplication(resource))
            {
                // Position should be provided as subscription property
                SubscriptionPropertyDto property = resource.SubscriptionProperties.Properties.Find(p => p.PropertyKey == POSITION_KEY);
                if (property != null)
                {
                    try
                    {
                        jsonResource.Position = StringCanonicalizer.Canonicalize(property.Values[0]);
                    }
                    catch (Exception)
                    {
                        // When the position value is missing, for example because Values is empty,
                        // the zero marker is stored. InitSubscriptionPosition then treats this as
                        // unplaced and assigns a new position.
                        jsonResource.Position = StringCanonicalizer.Canonicalize(OrderMarker.Zero.ToString());
                    }
                }
            }

            // Pre-Launch Url
            if (resource.PreLaunchUrl != null)
            {
                jsonResource.PreLaunchUrl = this.ApplicationRelativeRouteResolver.CachedAction("PreLaunch", "Resources", postLaunchUrl);
            }

            // Assign desktop URL
            if (!string.IsNullOrEmpty(resource.DesktopAssignmentType))
            {
                jsonResource.DesktopAssignmentType = resource.DesktopAssignmentType;
            }

            if (!string.IsNullOrEmpty(resource.DesktopHostname))
            {
                jsonResource.DesktopHostName = resource.DesktopHostname;
            }

            if (!string.IsNullOrEmpty(resource.AssignDesktopUrl))
            {
                jsonResource.AssignDesktopUrl = this.ApplicationRelativeRouteResolver.CachedAction("AssignDesktop", "Resources", postLaunchUrl);
            }

            // Keywords
            if (resource.Keywords != null)
            {
                jsonResource.Keywords = resource.Keywords.ToArray();
            }

            // ClientTypes is converted to an array without a null check, unlike Keywords above.
            jsonResource.ClientTypes = resource.ClientTypes.ToArray();

            if (resource.IsDocument)
            {
                jsonResource.ContentLocation = resource.ContentLocation;
            }
            jsonResource.ShortcutValidationUrl = this.ApplicationRelativeRouteResolver.CachedAction("ValidateAppShortcutLaunch", "Resources", postLaunchUrl);

            // File Types
            var fileTypes = resource.FileTypes;
            if (fileTypes != null && fileTypes.Count > 0)
            {
                jsonResource.FileTypes = new List<JsonFileTypeDto>();
                foreach (var fileType in fileTypes)
                {
                    var newFileType = new JsonFileTypeDto();

                    if (fileType.NameSpecified)
                    {
                        newFileType.Name = fileType.Name;
                    }

                    if (fileType.DescriptionSpecified)
                    {
                        newFileType.Description = fileType.Description;
                    }

                    if (fileType.ParametersSpecified)
                    {
                        newFileType.Parameters = fileType.Parameters;
                    }

                    if (fileType.MimeTypeSpecified)
                    {
                        if (fileType.MimeTypes.Count > 0)
                        {
                            newFileType.MimeTypes = fileType.MimeTypes;
                        }
                    }

                    if (fileType.FileExtensionsSpecified)
                    {
                        if (fileType.FileExtensions.Count > 0)
                        {
                            newFileType.FileExtensions = fileType.FileExtensions;
                        }
                    }

                    if (fileType.IsDefaultSpecified)
                    {
                        if (fileType.IsDefault.HasValue)
                        {
                            newFileType.IsDefault = fileType.IsDefault.Value;
                        }
                    }

                    jsonResource.FileTypes.Add(newFileType);
                }
            }

            // Shortcut URLs, images, properties and subscription properties are included only when
            // the Icons detail was requested.
            if (resourceDetails != null && resourceDetails.Contains(ResourceDetails.Icons))
            {
                jsonResource.ShortcutUrl = StringCanonicalizer.Canonicalize(this.GetAppShortcutUrl(resource));

                jsonResource.Type = resource.Type;

                if (!string.IsNullOrEmpty(resource.PublisherName))
                {
                    jsonResource.PublisherName = resource.PublisherName;
                }

                // Images
                if (resource.Images != null)
                {
                    List<JsonImageDto> jsonImages = new List<JsonImageDto>();
                    foreach (ImageDataDto image in resource.Images)
                    {
                        jsonImages.Add(new JsonImageDto { Size = image.Size, Depth = image.Depth });
                    }
                    jsonResource.Images = jsonImages;
                }

                // Properties
                if (resource.Properties != null)
                {
                    List<JsonPropertyDto> jsonProperties = new List<JsonPropertyDto>();
                    foreach (PropertyDto property in resource.Properties)
                    {
                        JsonPropertyDto jsonProperty = new JsonPropertyDto { Name = StringCanonicalizer.Canonicalize(property.Name) };
                        if (property.Values.Count > 0)
                        {
                            jsonProperty.Values = property.Values;
                        }

                        jsonProperties.Add(jsonProperty);
                    }
                    jsonResource.Properties = jsonProperties;
                }

                // Subscription Properties
                var subscriptionProperties = resource.SubscriptionProperties;

                if (subscriptionProperties != null && subscriptionProperties.Properties != null && subscriptionProperties.Properties.Count > 0)
                {
                    List<JsonPropertyDto> jsonProperties = new List<JsonPropertyDto>();
                    foreach (SubscriptionPropertyDto subscriptionProperty in subscriptionProperties.Properties)
                    {
                        JsonPropertyDto jsonProperty = new JsonPropertyDto { Name = StringCanonicalizer.Canonicalize(subscriptionProperty.PropertyKey) };
                        if (subscriptionProperty.Values.Count > 0)
                        {
                            jsonProperty.Values = subscriptionProperty.Values;
                        }

                        jsonProperties.Add(jsonProperty);
                    }
                    jsonResource.SubscriptionProperties = jsonProperties;
                }
            }

            return jsonResource;
        }

        /// <summary>
        /// Generates an HMAC-protected URL that triggers the launch of a given application with this StoreFront.
        /// </summary>
        /// <param name="resource">The resource that should be launched.</param>
        /// <returns>An HMAC-protected URL that can be safely exposed to any origin to launch this resource.</returns>
        private string GetAppShortcutUrl(ResourceInfo resource)
        {
            // First, protect the app name with an HMAC.
            // (The StoreFront "store" portion is not included into the payload so a shortcut
            //  created for one StoreFront store can be launched from another.)
            string appNameHmac = Uri.EscapeDataString(this.HmacGenerator.IntegrityProtect(resource.Title));

            // Second, escape the app name.
            string escapedAppName = Uri.EscapeDataString(resource.Title);

            // Third, tunnel it through the fragment with the HMAC in the path of the fragment.
            // (This ensures the server doesn't FOLLOW it if you bookmark it, instead you end up at the root
            //  path and the browser preserves the location fragment. We will catch this and use it to launch
            //  the app after the HMAC is checked.)
            string shortcutUrl = new UriBuilder(this.Request.Url.AbsoluteUri)
            {
                Path = this.Url.Content("~/"),
                Fragment = "/launch/" + escapedAppName + "/" + appNameHmac
            }.Uri.AbsoluteUri;

            return shortcutUrl;
        }

        /// <summary>
        /// Gets the resources client the controller is using.
        /// </summary>
        /// <returns>The Resources Client in use.</returns>
        private ResourcesClient GetResourcesClient()
        {
            // When an override client is set, that one instance is reused. Otherwise each call
            // creates a new client.
            if (this.OverrideResourcesClient != null)
            {
                return this.OverrideResourcesClient;
            }

            return new ResourcesClient();
        }

        /// <summary>
        /// Returns the resources controller icon cache.
        /// </summary>
        /// <returns>resources controller icon cache</returns>
        private static IIconCache GetIconCache()
        {
            // The icon cache is read from application state. If the entry is missing, this returns
            // null, and the later GetIcon call throws into the catch, which results in a 404.
            IIconCache iconCache = (IIconCache)Obrotro.DeliveryServices.Web.Helpers.HttpContextBaseUtilities.Current.Application["CTXS_ICON_CACHE"];
            return iconCache;
        }

        /// <summary>
        /// Get app bundle information from store configuration
        /// </summary>
        /// <returns>List of JsonAppBundle</returns>
        private List<JsonAppBundle> GetBundleInfo()
        {
            if (ServerSettings == null || ServerSettings.Bundles == null || ServerSettings.Bundles.Count == 0)
            {
                return null;
            }

            var bundles = ServerSettings.Bundles;
            var jsonBundleList = new List<JsonAppBundle>();

            foreach (var bundle in bundles.ToList())
            {
                var jsonBundle = new JsonAppBundle
                {
                    Title = bundle.Title,
                    Description = bundle.Description,
                    TileId = bundle.TileId
                };

                var contents = bundle.Contents.ToList();
                switch (bundle.ContentType.ToLowerInvariant())
                {
                    case "appname":
                        jsonBundle.AppNames = contents;
                        break;

                    case "keyword":
                        jsonBundle.Keywords = contents;
                        break;

                    case "category":
                        jsonBundle.Categories = contents;
                        break;
                }

                jsonBundleList.Add(jsonBundle);
            }

            return jsonBundleList;
        }
    }
}
