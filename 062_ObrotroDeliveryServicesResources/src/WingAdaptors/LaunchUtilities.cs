/*
 * Turns a launch request for a resource into a launch result for the client. IcaLaunchBestResult
 * walks every matching resource across farms and stops at the first terminal outcome, while
 * IcaLaunch and RadeLaunch drive one resource's launch behaviour and convert the returned launch
 * info into ICA or RAD file text. UpdateAccessPrefs first folds the request settings into the
 * request's access preferences. UpdateIcaFileWithLaunchInfo then maps the launch info onto ICA
 * fields, and caller overrides and per-request values are layered on top in a fixed order.
 * Exceptions raised during the launch attempt become LaunchDelayed when a retry is required and
 * LaunchFailed otherwise, with the log entry chosen by exception type; separate public helpers
 * customize and sign the ICA text of a finished result DTO.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.PerformanceCounters;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.LaunchResultDetails;
using Obrotro.DeliveryServices.ResourcesCommon.Customization;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Launch;
using Obrotro.DeliveryServices.ResourcesCommon.Models.IcaFileSigning;
using Obrotro.DeliveryServices.ResourcesCommon.PerformanceCounters;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Helpers;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.DeliveryServices.WING;
using Obrotro.DeliveryServices.WING.Adaptors;
using com.obrotro.authentication.tokens;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssourceimpl;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using InternalAPI.MPSSourceApi;
using PublicAPI;
using Tracer = Obrotro.DeliveryServices.Diagnostics.Tracer;
using AudioQuality = com.obrotro.wing.types.AudioQuality;
using ColorDepth = com.obrotro.wing.types.ColorDepth;
using ServiceLocation = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// Launch related utilities.
    /// </summary>
    public static class LaunchUtilities
    {
        /// <summary>
        /// Reuses the tracer exposed by the adaptors' TraceHelper instead of creating one, so
        /// launch messages share that trace output.
        /// </summary>
        private static readonly Tracer Tracer = Obrotro.DeliveryServices.WING.Adaptors.TraceHelper.Tracer;
        /// <summary>
        /// Static counters shared by all calls. IcaLaunch and RadeLaunch wrap their whole body in
        /// GetOperationTimer, so each timed span includes early returns and handled failures.
        /// </summary>
        private static readonly IcaLaunchCounter IcaLaunchCounter = new IcaLaunchCounter();
        private static readonly RadeLaunchCounter RadeLaunchCounter = new RadeLaunchCounter();

        /// <summary>
        /// Header used to keep track of the transaction in with the receiver.
        /// </summary>
        private const string HTTP_HEADER_TRANSACTION_ID = "Obrotro-TransactionId";
        /// <summary>
        /// Compared case-insensitively with the request's RADE session URL. When the request sends
        /// this value, or sends nothing, GenerateRadeFile substitutes the caller-supplied default
        /// URL.
        /// </summary>
        private const string AutoSessionUrlValue = "auto";
        /// <summary>
        /// Encoding name that GenerateIcaFile writes into every ICA file it builds, via
        /// setICAEncoding.
        /// </summary>
        private const string IcaUtf8EncodingValue = "UTF8";

        /// <summary>
        /// Outcome of IcaLaunchBestResult. LaunchResult is filled only when the status is
        /// LaunchBestResultStatus.LaunchResult; every other status is returned with it left null.
        /// </summary>
        public class LaunchBestResultDetail
        {
            public LaunchBestResultStatus LaunchBestResultStatus { get; set; }
            public LaunchResult LaunchResult { get; set; }

        }

        /// <summary>
        /// Failure message keys that end the multi-farm search in IsTerminalMultiSiteLaunchResult.
        /// A LaunchFailed whose key is in this set is treated as definitive, so no further farms
        /// are tried; any other failure key lets the loop move on to the next match. The set uses
        /// the default case-sensitive string comparer, so keys must match exactly.
        /// </summary>
        private static readonly HashSet<string> TerminalLaunchErrorKeys = new HashSet<string>
        {
            "AccountDisabled",
            "AccountLockedOut",
            "CredentialsExpired",
            "CredentialsMustChange",
            "InvalidCredentials",
            "InvalidLogonHours",
            "GeneralCredentialsFailure",
            "NoMoreActiveSessions"
        };

        /// <summary>
        /// NotLaunchable comes from the caller's isLaunchable check. NotFound and NotEnabled are
        /// returned when no enabled match produced a result; NotEnabled is chosen when at least one
        /// match was disabled.
        /// </summary>
        public enum LaunchBestResultStatus
        {
            LaunchResult,
            NotLaunchable,
            NotFound,
            NotEnabled
        }

        /// <summary>
        /// Best-effort Ica launch from the resources matching the given id.
        /// </summary>
        /// <returns>Launch ICA information on a successful launch result, Retry outcome information if the launch was
        /// delayed, or a failure otherwise.  Return value will never be null.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Local top-level catch, handled by reporting in the launch result.")]
        public static LaunchBestResultDetail IcaLaunchBestResult(
            IRequestWrapper request,
            string id,
            LaunchSettings settings,
            string retryKey,
            Func<ResourceWrapper, bool> isLaunchable,
            string retryIdHint = null,
            ICasTicketService casTicketService = null)
        {
            // The first result seen is kept as a fallback and is replaced only by a terminal
            // result. So when every farm fails with a non-terminal key, the first farm's failure
            // is what gets returned.
            var launchResult = null as LaunchResult;
            // Becomes true when any matching resource is found disabled. After the loop it selects
            // NotEnabled instead of NotFound when nothing was launched.
            var isEnabled = false;
            // Makes the isLaunchable check run once, against the first enabled match only; later
            // matches from other farms are launched without rechecking.
            bool isSubscribed = false;

            // A non-empty retry hint replaces id as the lookup key, so a retry of an aggregated
            // launch goes to the concrete resource that asked for it. The loop breaks on a
            // terminal result, so matches after that point are never launched.
            foreach (var resourceWrapper in ResourceUtilities.GetAllResourcesForIdLazy(request, !string.IsNullOrEmpty(retryIdHint) ? retryIdHint: id, true))
            {
                if (!resourceWrapper.Enabled)
                {
                    Tracer.WriteWarning("Ignoring launch request for disabled resource: '{0}'", resourceWrapper.Resource.GetId());
                    // Set "found but not enabled" state, keep iterating in case another farm has it allowed
                    isEnabled = true;
                    // Disabled matches are skipped rather than returned, because another farm may
                    // publish the same resource enabled.
                    continue;
                }

                if (!isSubscribed)
                {
                    isSubscribed = true;

                    // If the first enabled match is not launchable, the whole request ends as
                    // NotLaunchable, even when other farms also hold the resource.
                    if (!isLaunchable(resourceWrapper))
                    {
                        Tracer.WriteWarning("Ignoring launch request for unsubscribed resource: '{0}'", id);
                        return new LaunchBestResultDetail {LaunchBestResultStatus = LaunchBestResultStatus.NotLaunchable};
                    }
                }

                // The launch result for this farm is classified below to decide whether to keep
                // searching.
                var explicitLaunchResult = IcaLaunch(request, resourceWrapper.Resource, settings, retryKey, casTicketService);

                launchResult = launchResult ?? explicitLaunchResult;

                // Keep querying any matching farms if the request provided failed with a non-terminal error.
                // Otherwise we've encountered a material response which counts as a definitive result, so we can "short-circuit" here
                if (IsTerminalMultiSiteLaunchResult(explicitLaunchResult))
                {
                    // For an aggregated id, a delayed result is tagged as an aggregated retry and
                    // given this resource's concrete id as its hint. A retry can then target this
                    // resource through retryIdHint, which the lookup above prefers over the
                    // aggregated id.
                    if (AggregatedResourceId.IsAggregationId(id))
                    {
                        var delayedResult = explicitLaunchResult as LaunchDelayed;
                        if (delayedResult != null)
                        {
                            delayedResult.AggregatedResourceRetry = true;
                            delayedResult.AggregatedResourceRetryIdHint = resourceWrapper.Resource.GetId();
                        }
                    }

                    launchResult = explicitLaunchResult;
                    break;
                }
            }

            // No enabled match produced a result. Either nothing matched, every match was
            // disabled, or a retry hint pointed at a resource that is not returned for this
            // request.
            if (launchResult == null)
            {
                // Only a retry of an aggregated id falls back to a delayed result. It wraps a
                // ResourceUnavailable transaction status in a RetryRequiredException and marks it
                // as aggregated, but sets no retry id hint.
                if (!String.IsNullOrEmpty(retryIdHint) && AggregatedResourceId.IsAggregationId(id))
                {
                    // This means that the farm(s) indicating that a retry was required during the aggregated launch do not contain the request.
                    // This resource probably means that a featured desktop on another farm is hosting the resource.
                    Tracer.WriteWarning("Aggregated LaunchIca request with missing/unauthorised retry resource '{0}', returning aggregated resource for retry: {1}", retryIdHint, id);

                    // Super basic retry, this scenario is rare, and we've proven in testing that earlier retries should work most of the time.
                    var retryException = new RetryRequiredException(new TransactionStatusException("ResourceUnavailable"));
                    launchResult = DelayedLaunchResult(retryException, true);
                }
                else
                {
                    Tracer.WriteWarning("LaunchIca request with missing/unauthorised id: {0}", id);
                    // The isEnabled flag here means a disabled match was seen; it decides both the
                    // log entry and the returned status.
                    if (isEnabled)
                    {
                        ResourcesLogger.LogWingLaunchDisabled(id);
                    }
                    else
                    {
                        ResourcesLogger.LogWingLaunchNotFound(id);
                    }
                    return isEnabled
                        ? new LaunchBestResultDetail { LaunchBestResultStatus = LaunchBestResultStatus.NotEnabled }
                        : new LaunchBestResultDetail { LaunchBestResultStatus = LaunchBestResultStatus.NotFound };
                }
            }

            // Reached for any launched result, failures included, and for the delayed result built
            // for an aggregated retry.
            return new LaunchBestResultDetail { LaunchBestResultStatus = LaunchBestResultStatus.LaunchResult, LaunchResult = launchResult };
        }

        /// <summary>
        /// Only LaunchFailed results can be non-terminal; successes, delays and any other result
        /// type always stop the search. A failure is terminal when its MessageKey is in
        /// TerminalLaunchErrorKeys, and a null key makes Contains return false, so it counts as
        /// non-terminal.
        /// </summary>
        private static bool IsTerminalMultiSiteLaunchResult(LaunchResult result)
        {
            if (result is LaunchFailed failed)
            {
                return TerminalLaunchErrorKeys.Contains(failed.MessageKey);
            }

            return true;
        }

        /// <summary>
        /// Launches the given resource and generates an ICA file.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Local top-level catch, handled by reporting in the launch result.")]
        public static LaunchResult IcaLaunch(IRequestWrapper request, Resource resource, LaunchSettings launchSettings, string retryKey, ICasTicketService casTicketService = null)
        {
            // The timer spans the whole method, including the early failure when no launch
            // behaviour exists and every handled exception.
            using (IcaLaunchCounter.GetOperationTimer())
            {
            // The settings supply the metrics holder. The launch writes durations into it, and
            // GenerateIcaFile later ends the page timing and stamps the metrics into the file.
            var metricsHolder = launchSettings.EuemMetrics;
                // Folds the launch settings into the request's access preferences ahead of the
                // launch call. This sits outside the try, so an exception here is not turned into
                // a failed result.
                UpdateAccessPrefs(request.GetAccessPrefs(), launchSettings, resource, request);
                var launchBehaviour = resource.GetLaunch();
            // A resource without a launch behaviour yields a GeneralAppLaunchError failure. The
            // key-only overload of FailedLaunchResult does not call LogLaunchFailure, so only the
            // trace warning records it.
            if (launchBehaviour == null)
            {
                Tracer.WriteWarning("Resource has no launch behaviour, unable to launch.");
                return FailedLaunchResult("GeneralAppLaunchError");
            }

            // Records the source farm and the id at the source on the customizations manager
            // before the launch is attempted.
            CustomizationsManager.SetHdxLaunchFarmAndResource(resource.GetNameOfSource(), resource.GetIdAtSource());

                try
                {
                    // Configured defaults replace the settings' ClientType and Template here,
                    // before those values are copied into AppLaunchParams below. Moving this call
                    // after the construction would leave the request's own values in effect.
                    ApplyIcaLaunchDefaults(launchSettings);

                    var launchParams = new AppLaunchParams(launchSettings.ClientType)
                    {
                        IcaTemplate = launchSettings.Template,
                        IsPrelaunch = launchSettings.IsPrelaunch,
                        DisableAutoLogoff = launchSettings.DisableAutoLogoff,
                        TenantId = launchSettings.TenantId,
                        AnonymousUserId = launchSettings.AnonymousUserId
                    };

                    // Product and RestrictPoPs are passed only while the feature toggle is on;
                    // otherwise the params keep whatever AppLaunchParams starts with.
                    if(FeatureToggleState.IsFeatureToggleEnabled("StoreFrontGWaaS_Product_RestrictPop"))
                    {
                        launchParams.Product = resource.GetProduct();
                        launchParams.RestrictPoPs = resource.GetRestrictPoPs();
                    }

                    // FeedGuid is copied on every launch, whatever the toggle state.
                    launchParams.FeedGuid = resource.GetFeedGuid();

                    // A null or empty retry key leaves LaunchRetryKey unset.
                    if (!String.IsNullOrEmpty(retryKey))
                    {
                        launchParams.LaunchRetryKey = retryKey;
                    }

                    // The source farm name is set on the request context before Launch, which
                    // receives that same context.
                    request.Context.SetSourceFarmName(resource.GetNameOfSource());

                    // A fresh empty dictionary is passed on each call. The result is cast to
                    // AppLaunchInfo, so a behaviour that returns another type throws
                    // InvalidCastException, and the general catch turns that into a failed result.
                    var launchInfo = (AppLaunchInfo) launchBehaviour.Launch(new Dictionary<object, object>(), request.Context, launchParams);

                    metricsHolder.SetMetricDuration(EuemMetrics.NAME_RESOLUTION_DURATION, TimeSpan.FromMilliseconds(launchInfo.NameResolutionDuration));

                    long ticketRequestDuration = launchInfo.TicketRequestDuration;
                    // A ticket duration of -1 marks that no ticket was requested, and it is
                    // recorded as zero so the metric is never negative. Example: -1 becomes
                    // TimeSpan.Zero, while 250 becomes 250 ms.
                    if (ticketRequestDuration == -1)
                    {
                        Tracer.WriteInformation("{0} : TicketRequest not required, no time recorded", EuemMetrics.TICKET_REQUEST_DURATION);
                        ticketRequestDuration = 0;
                    }
                    metricsHolder.SetMetricDuration(EuemMetrics.TICKET_REQUEST_DURATION, TimeSpan.FromMilliseconds(ticketRequestDuration));

                    // The ticket cache is read from the context after Launch, so it holds whatever
                    // tickets the launch produced. SuccessfulLaunchIcaResult writes those tickets
                    // out as logon tickets.
                    var ticketOperationCache = TicketCacheUtilities.GetTicketCacheForOperation(request.Context);
                    var icaFile = GenerateIcaFile(launchParams, launchInfo, launchSettings, metricsHolder, casTicketService);

                    return SuccessfulLaunchIcaResult(icaFile, ticketOperationCache);
                }
                catch (RetryRequiredException retryException)
                {
                    // The retry is not marked as aggregated here; IcaLaunchBestResult tags
                    // aggregated retries itself.
                    return DelayedLaunchResult(retryException, false);
                }

                catch (ResourceUnavailableException rex)
                {
                    // Retries can be nested in the ResourceUnavailable exception.  This can also mean that we launched a featured desktop
                    // desktop (which has no startEx retries and returns a ResourceUnavailableException), but the RetryRequiredException is nested in this case..
                    // Currently we only consider the first exception in the chain.  That will most likely be sufficient.
                    var retryException = rex.GetNestedExceptionOfType<RetryRequiredException>();

                    return retryException != null
                        ? (LaunchResult) DelayedLaunchResult(retryException, false)
                        : FailedLaunchResult(rex, resource.GetId());
                }
                catch (Exception ex)
                {
                    // Any other exception becomes a LaunchFailed whose key comes from ErrorCodes.
                    // This includes AlreadyHandledLaunchFailureException, thrown when an SSL relay
                    // address is missing.
                    return FailedLaunchResult(ex, resource.GetId());
                }
            }
        }
        /// <summary>
        /// Overrides ClientType and Template from an optional IcaLaunchDefaultsConfiguration in the
        /// service locator, mutating the settings object passed in. With no configuration, or with
        /// a null property, the settings keep their own value; a non-null property always wins over
        /// the request.
        /// </summary>
        private static void ApplyIcaLaunchDefaults(LaunchSettings launchSettings)
        {
            var defaults = ServiceLocation.GetInstanceOrDefault<IcaLaunchDefaultsConfiguration>();
            if (defaults == null)
                return;

            if (defaults.ClientType != null)
                launchSettings.ClientType = defaults.ClientType;

            if (defaults.TemplateName != null)
                launchSettings.Template = defaults.TemplateName;
        }

        /// <summary>
        /// Launches the given resource and generates a RADE file.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Local top-level catch, handled by reporting in the launch result.")]
        public static LaunchResult RadeLaunch(IRequestWrapper request, Resource resource, LaunchSettings launchSettings, string defaultRadeSessionUrl)
        {
            // Same timer pattern as IcaLaunch, using the RADE counter.
            using (RadeLaunchCounter.GetOperationTimer())
            {


            // As in IcaLaunch, this runs outside the try, so an exception from it escapes the
            // method.
            UpdateAccessPrefs(request.GetAccessPrefs(), launchSettings, resource, request);
                var launchBehaviour = resource.GetLaunch();
            // A missing launch behaviour gives the same GeneralAppLaunchError failure as
            // IcaLaunch, but without a trace warning.
            if (launchBehaviour == null)
            {
                return FailedLaunchResult("GeneralAppLaunchError");
            }

                try
                {
                    // Holds the RADE failure so it can be rethrown, but only if the ICA fallback
                    // also yields nothing.
                    Exception ex = null;
                    RADFile radFile = null;
                    ICAFile icaFile = null;
                    try
                    {
                        // First, attempt to launch with RADE
                        var launchParams = new AppLaunchParams(ClientType.RADE)
                        {
                            SupportOfflineStreamingLaunch =
                                true // Offline streaming is indeed support as we've passed a file since we can now add the session sharing key.
                        };
                        // The RAD file needs streaming launch info. A cast failure or a launch
                        // error is captured rather than thrown, so the ICA fallback still runs.
                        var launchInfo = (StreamedAppLaunchInfo) launchBehaviour.Launch(new Dictionary<object, object>(), request.Context, launchParams);

                        radFile = GenerateRadeFile(request, launchInfo, defaultRadeSessionUrl);
                    }
                    catch (Exception radeException)
                    {
                        ex = radeException;
                    }

                    // Now try falling back to ICA
                    try
                    {
                        // Make the fallback behave exactly like a normal ICA launch
                        var launchParams = new AppLaunchParams(ClientType.ICA_30);

                        // The ICA launch runs even when RADE succeeded, so the RAD file can carry
                        // an ICA file; in that case RADE is marked as the primary client type.
                        if (radFile != null)
                        {
                            // Override the primary client type if RADE file creation was successful. (Same as the behaviour in NFuse)
                            launchParams.PrimaryClientType = ClientType.RADE;
                        }

                        // A second launch call is made with ICA params. Its info feeds
                        // GenerateIcaFile with no metrics or CAS data, and neither the ICA launch
                        // defaults nor a retry key are applied as they are in IcaLaunch.
                        var launchInfo = (AppLaunchInfo) launchBehaviour.Launch(new Dictionary<object, object>(), request.Context, launchParams);

                        icaFile = GenerateIcaFile(launchParams, launchInfo, launchSettings, null);
                    }
                    catch (Exception icaException)
                    {
                        // ICA fallback errors are only traced. If RADE succeeded, its file is
                        // returned without an ICA part and icaFile stays null for
                        // SuccessfulLaunchRadeResult.
                        Tracer.WriteVerbose("Ignoring ica exception (from rade fall back): {0}", icaException);
                    }

                    // If RADE failed and fallback to ICA also failed (so no RADE file and no ICA file), rethrow the original RADE error
                    if (radFile == null && icaFile == null && ex != null)
                    {
                        // Rethrowing sends the RADE error to the outer handlers, so a
                        // RetryRequiredException raised by RADE still becomes a delayed result.
                        throw ex;
                    }

                    // If radFile is null, set p.VALNAME_REMOVE_RAD_FILE=YES so the client knows it should not wait for the .RADfile
                    if (radFile == null)
                    {
                        // Case: RADE failed but ICA succeeded. A placeholder RAD file holding only
                        // the remove flag wraps the ICA file.
                        radFile = new RADFile();
                        radFile.setValue(RADFile.VALNAME_REMOVE_RAD_FILE, RADFile.VALUE_YES);
                    }

                    // RADFile.ToString combines the RAD values and the ICA file into the returned
                    // text.
                    return SuccessfulLaunchRadeResult(radFile, icaFile);
                }

                catch (RetryRequiredException retryException)
                {
                    return DelayedLaunchResult(retryException, false);
                }
                catch (ResourceUnavailableException rex)
                {
                    // Retries can be nested in the ResourceUnavailable exception.  This can also mean that we launched a featured desktop
                    // desktop (which has no startEx retries and returns a ResourceUnavailableException), but the RetryRequiredException is nested in this case..
                    // Currently we only consider the first exception in the chain.  That will most likely be sufficient.
                    var retryException = rex.GetNestedExceptionOfType<RetryRequiredException>();

                    // Same nested-retry handling as IcaLaunch.
                    return retryException != null
                        ? (LaunchResult) DelayedLaunchResult(retryException, false)
                        : FailedLaunchResult(rex, resource.GetId());
                }
                catch (Exception ex)
                {
                    return FailedLaunchResult(ex, resource.GetId());
                }
            }
        }

        /// <summary>
        /// Builds the final ICA file: it corrects the display size for desktops, converts the
        /// launch info, then layers on request-level values. Values set here after ConvertToIcaFile
        /// overwrite both launch-info values and IcaOverride values; for example, a non-null
        /// launchSettings.Title replaces both FriendlyName and any overridden title. A null
        /// metricsHolder or casTicketService skips metrics or CAS data.
        /// </summary>
        private static ICAFile GenerateIcaFile(AppLaunchParams launchParams, AppLaunchInfo launchInfo, LaunchSettings launchSettings, EuemMetrics metricsHolder, ICasTicketService casTicketService = null)
        {
            var isDesktop = launchInfo.IsDesktop;

            // Let's fix up the displayed size if the calculated size was seamless but the app is a desktop.
            if(isDesktop && launchInfo.DisplaySize.isSeamless())
            {
                // A desktop is not left seamless. The protection flag is cleared and the published
                // size is used instead, falling back to full screen when that size is missing or
                // also seamless. This mutates launchInfo, so the conversion writes TWI mode off
                // and does not force LOCAL key passthrough.
                launchInfo.IsProtected = false;
                var requestedSize = launchInfo.PublishedDisplaySize;

                if(requestedSize == null || requestedSize.isSeamless())
                {
                    requestedSize = AppDisplaySize.fromFullScreen();
                }
                
                launchInfo.DisplaySize = requestedSize;
            }

            // No base defaults are used; the request's IcaOverride is applied on top of the launch
            // info inside the conversion.
            var icaFile = ConvertToIcaFile(launchInfo, null, launchParams.IcaOverride);
            // Passthrough also writes the autologon-allowed value, in addition to the local user
            // setting that SetAuthenticationData writes.
            if (launchInfo.UsePassthroughAuth == true)
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_AUTOLOGON_ALLOWED, ICAConstants.VALUE_ON);
            }

            // App protection flags are written as the literal string true, and only when enabled;
            // a disabled flag leaves its key absent.
            if (launchInfo.AppProtectionKeyLogging)
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, "AppProtectionKeyLogging", "true");
            }

            if (launchInfo.AppProtectionScreenCapture)
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, "AppProtectionScreenCapture", "true");
            }

            // VdaAuthInfo goes through SetLongValuesInIcaFile rather than setValue, as the CAS
            // event hub token and DSAuth values do.
            if (!string.IsNullOrEmpty(launchInfo.VdaAuthInfo))
            {
                icaFile.SetLongValuesInIcaFile("VdaAuthInfo", launchInfo.VdaAuthInfo);
            }

            icaFile.setICAEncoding(IcaUtf8EncodingValue);

            // Connection bar handling runs after the conversion so it can override or remove the
            // value UpdateIcaFileWithLaunchInfo set from ShowDesktopViewer and UseConnectionBar.
            if (isDesktop)
            {
                SetConnectionBarOption(launchParams, launchSettings, icaFile);
            }

            if (launchSettings.Title != null)
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_TITLE, launchSettings.Title);
            }            

            if (launchSettings.Launcher != null)
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_LAUNCHER, launchSettings.Launcher);
            }

            // Ends the launch page timing at the current system time before stamping, so the
            // stamped metrics include that duration. RadeLaunch passes null here.
            if (metricsHolder != null)
            {
                metricsHolder.EndMetricTiming(EuemMetrics.LAUNCH_PAGE_DURATION, SystemTime.Now);

                IcaFileMetricsUtilities.ApplyMetrics(icaFile, metricsHolder);
            }

            // CAS data needs the IncludeCasData flag to be true and a ticket service to be
            // present; a null flag counts as false.
            if (launchSettings.IncludeCasData == true && casTicketService != null)
            {
                WriteCasToIcaFile(launchSettings, casTicketService, icaFile);
            }

            // Needed for UX diagnositcs logging only when the request is sent via REST API from receiver. Does not apply to ICA proxy.
            var httpRequest = HttpContextBaseUtilities.Current?.Request;
            // The header value is copied only when a current HTTP context exists and the header is
            // non-empty; otherwise no transaction id is written.
            if (httpRequest != null && !string.IsNullOrEmpty(httpRequest.Headers[HTTP_HEADER_TRANSACTION_ID]))
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_TRANSACTION_ID, httpRequest.Headers[HTTP_HEADER_TRANSACTION_ID]);
                Tracer.WriteVerbose("[LaunchUtilities::GenerateIcaFile] Added TransactionId {0} ", httpRequest.Headers[HTTP_HEADER_TRANSACTION_ID]);
            }

            return icaFile;
        }

        /// <summary>
        /// Fetches CAS data for the device id. It writes the customer id, event hub token, expiry
        /// and endpoint into the section named by the literal, plus DSAuth when IncludeCasDsAuth is
        /// true. A null or unsuccessful response leaves the file unchanged apart from a trace.
        /// </summary>
        private static void WriteCasToIcaFile(LaunchSettings launchSettings, ICasTicketService casTicketService, ICAFile icaFile)
        {
            var result = casTicketService.GetCasTicketResponse(launchSettings.DeviceId);

            if (result != null && result.Success)
            {
                icaFile.setValue("_$_APPNAME_$_", "CustomerId", result.CustomerId);

                icaFile.SetLongValuesInIcaFile("EventHubToken", result.EventHubToken);

                icaFile.setValue("_$_APPNAME_$_", "EventHubTokenExpiry", result.EventHubTokenExpiry);

                icaFile.setValue("_$_APPNAME_$_", "EventHubEndpoint", result.EventHubEndpoint);

                if (launchSettings.IncludeCasDsAuth == true)
                {
                    icaFile.SetLongValuesInIcaFile("DSAuth", result.DSAuth);
                }
                Tracer.WriteVerbose("[LaunchUtilities] Successfully added CAS data to ICA file.");
            }
            else
            {
                Tracer.WriteVerbose("[LaunchUtilities] Failed to add CAS data to ICA file.");
            }
        }

        private static void SetConnectionBarOption(AppLaunchParams launchParams, LaunchSettings launchSettings, ICAFile icaFile)
        {
            // A connection bar value supplied in IcaOverride wins and is written back as given; a
            // null override file or an empty value falls through to the settings.
            var userOverride = launchParams.IcaOverride?.getValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_CONNECTION_BAR);

            if (!string.IsNullOrEmpty(userOverride))
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_CONNECTION_BAR, userOverride);
                return;
            }

            // ShowDesktopViewer true forces the bar on, and false removes the key. Null leaves
            // whatever the conversion wrote.
            if (launchSettings.ShowDesktopViewer.HasValue)
            {
                if (launchSettings.ShowDesktopViewer.Value)
                {
                    icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_CONNECTION_BAR, ICAConstants.VALUE_CONNECTION_BAR_ENABLED);
                }
                else
                {
                    icaFile.removeValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_CONNECTION_BAR);
                }
            }
        }

        /// <summary>
        /// Starts from a copy of defaults when one is given (GenerateIcaFile passes null), writes
        /// the launch info, then applies the overrides. So an override value replaces the
        /// launch-info value for the same key.
        /// </summary>
        private static ICAFile ConvertToIcaFile(AppLaunchInfo launchInfo, ICAFile defaults, ICAFile overrides)
        {
            var icaFile = defaults == null ? new ICAFile() : new ICAFile(defaults);

            UpdateIcaFileWithLaunchInfo(icaFile, launchInfo);

            // Apply overrides after the launchinfo is applied but prior to making any callbacks that
            // require access to the ICA fields.
            icaFile.overrideWith(overrides);

            return icaFile;
        }

        /// <summary>
        /// Maps launch info onto ICA fields in a fixed order. Some keys can be written more than
        /// once, such as the connection bar. The session sharing key is generated when absent and
        /// stored back on launchInfo at the end.
        /// </summary>
        private static void UpdateIcaFileWithLaunchInfo(ICAFile icaFile, AppLaunchInfo launchInfo)
        {
            icaFile.setAppName(launchInfo.InternalName);

            if (launchInfo.FriendlyName != null)
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_TITLE, launchInfo.FriendlyName);
            }

            icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_TRANSPORT_DRIVER, ICAConstants.VALUE_TRANSPORT_DRIVER_TCPIP);
            icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_ADDRESS, launchInfo.ServerAddress.toICAAddress());
            // The initial program is the internal name prefixed with a hash sign; for example,
            // internal name Notepad gives #Notepad.
            icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_INITIAL_PROGRAM, "#" + launchInfo.InternalName);
            
            SetUdpOverHdxValues(launchInfo, icaFile);
            // The client name is written only when IncludeClientName is true. False or null
            // removes any existing key, which matters when a defaults file has been copied in.
            if (launchInfo.IncludeClientName == true)
            {
                icaFile.setValue(ICAConstants.SECTION_WFCLIENT, ICAConstants.VALNAME_CLIENT_NAME, launchInfo.ClientName);
            }
            else
            {
                icaFile.removeValue(ICAConstants.SECTION_WFCLIENT, ICAConstants.VALNAME_CLIENT_NAME);
            }

            var launchReference = launchInfo.LaunchReference;
            if (!string.IsNullOrEmpty(launchReference))
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_LAUNCH_REFERENCE, launchReference);
            }

            SetAuthenticationData(launchInfo, icaFile);

            var colorDepth = launchInfo.ColorDepth.ToICAString();
            icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_DESIRED_COLOR, colorDepth);

            SetAppWindowSize(icaFile, launchInfo.DisplaySize);

            // Client audio is on unless quality is OFF, so a null quality still counts as audio on
            // but writes no bandwidth limit, because audioQualityString stays null. Example:
            // MEDIUM gives audio on plus the limit from toICAString; OFF gives audio off and no
            // limit.
            AudioQuality audioQuality = launchInfo.AudioQuality;
            bool clientAudioEnabled = audioQuality != AudioQuality.OFF;
            icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_CLIENT_AUDIO, ICAConstants.boolToIcaConstant(clientAudioEnabled));

            // audio quality bandwidth vs. performance setting changes only applies when client audio is ON (i.e. means not off).
            string audioQualityString = audioQuality?.toICAString();
            if (clientAudioEnabled && audioQualityString != null)
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_AUDIO_BANDWIDTH_LIMIT, audioQualityString);
            }
            // The command line goes through setLongCommandLine rather than setValue.
            icaFile.setLongCommandLine(launchInfo.CommandLine);

            // The encryption level is written only when it is set and not BASIC, so BASIC sessions
            // omit the key.
            EncryptionLevel encryptionLevel = launchInfo.EncryptionLevel;
            if (encryptionLevel != null && !EncryptionLevel.BASIC.Equals(encryptionLevel))
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_ENCRYPTION_SESSION_LEVEL, encryptionLevel.toICAString());
            }

            // SSL needs a relay address. Without one, the failure is logged here and
            // AlreadyHandledLaunchFailureException is thrown, which LogLaunchFailure skips so the
            // same failure is not logged twice.
            if (launchInfo.SSLEnabled)
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_SSL_ENABLE, ICAConstants.VALUE_ON);
                if (launchInfo.SSLAddress != null)
                {
                    icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_SSL_PROXY_HOST, launchInfo.SSLAddress.toICAAddress());
                }
                else
                {
                    ResourcesLogger.LogWingLaunchFailureNoSslRelayAddress(launchInfo.Id, launchInfo.NameOfSource);

                    // This is a MAJOR crappy sentinel value.  I'd prefer to live with the duplicate log message than
                    // set purely for execution flow reasons.
                    throw new AlreadyHandledLaunchFailureException();
                }
                // With SSL on, the browser protocol is set to HTTP on TCP and the HTTP browser
                // address is disabled.
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_BROWSER_PROTOCOL, ICAConstants.VALUE_BROWSER_PROTOCOL_HTTPONTCP);
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_HTTP_BROWSER_ADDRESS, ICAConstants.VALUE_HTTP_BROWSER_ADDRESS_DISABLE);

                // A missing cipher suite falls back to all ciphers and a missing protocol falls
                // back to detect. Without an SSLConnectionMode, neither key is written.
                if (launchInfo.SSLConnectionMode != null)
                {
                    CipherSuite cipher = launchInfo.SSLConnectionMode.CipherSuite;
                    var ciphers = cipher == null ? ICAConstants.VALUE_SECURE_CHANNEL_CIPHER_ALL : cipher.ToICAString();
                    icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_SSL_CIPHERS, ciphers);

                    SSLProtocol protocol = launchInfo.SSLConnectionMode.Protocol;
                    var protocols = protocol == null ? ICAConstants.VALUE_SECURE_CHANNEL_PROTOCOL_DETECT : protocol.ToICAString();
                    icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_SECURE_CHANNEL_PROTOCOL, protocols);
                }
            }
            else
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_SSL_ENABLE, ICAConstants.VALUE_OFF);
            }

            // Proxy settings are written twice with identical values, once into the WFClient
            // section and once into the Application section.
            SetIcaProxySettings(launchInfo, icaFile, ICAConstants.SECTION_WFCLIENT);
            SetIcaProxySettings(launchInfo, icaFile, ICAConstants.SECTION_APPLICATION);

            // With CGP on, a ticketed server address also turns on the CGP security ticket, and
            // the CGP address is written when present.
            if (launchInfo.CGPEnabled)
            {
                if (launchInfo.ServerAddress is ServiceAddressTicket)
                {
                    icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_CGP_SECURITY_TICKET, ICAConstants.VALUE_ON);
                }
                if (launchInfo.CGPAddress != null)
                {
                    icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_CGP_ADDRESS, launchInfo.CGPAddress.toICAAddress());
                }
            }

            // The web socket port is written only when IsValidPort accepts it. An invalid port is
            // traced and omitted, and the launch does not fail.
            string webSocketPort = launchInfo.WebSocketPort;
            if (webSocketPort != null)
            {
                if (IsValidPort(webSocketPort))
                {
                    icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_WEB_SOCKET_PORT, webSocketPort);
                }
                else
                {
                    Tracer.WriteInformation(@"The value {0} is not a valid web socket port. The ica field {1} will not be set.", webSocketPort, ICAConstants.VALNAME_WEB_SOCKET_PORT);
                }
            }

            // Transport reconnect is enabled only for non-ticketed server addresses; a
            // ServiceAddressTicket turns it off.
            bool isTicketed = launchInfo.ServerAddress is ServiceAddressTicket;
            icaFile.setValue(ICAConstants.SECTION_WFCLIENT, ICAConstants.VALNAME_TRANSPORT_RECONNECT_ENABLED, ICAConstants.boolToIcaConstant(!isTicketed));

            // This and the following nullable port, printer and folder flags are written only when
            // set; null leaves their keys absent.
            if (launchInfo.VirtualCOMPortEnabled != null)
            {
                icaFile.setValue(ICAConstants.SECTION_WFCLIENT, ICAConstants.VALNAME_VIRTUAL_COM_PORT, ICAConstants.boolToIcaConstant(launchInfo.VirtualCOMPortEnabled));
            }

            // Seamless windows always use LOCAL key passthrough, whatever the requested option.
            // Otherwise the requested option is written when set.
            var passthroughOption = launchInfo.DisplaySize.isSeamless() ? KeyPassthroughOption.LOCAL : launchInfo.KeyPassthroughOption;
            if (passthroughOption != null)
            {
                icaFile.setValue(ICAConstants.SECTION_WFCLIENT, ICAConstants.VALNAME_TRANSPARENT_KEY_PASSTHROUGH, passthroughOption.ToICAString());
            }            

            if (launchInfo.COMPortMappingEnabled != null)
            {
                string comAllowed = ICAConstants.boolToIcaConstant(launchInfo.COMPortMappingEnabled);
                icaFile.setValue(ICAConstants.SECTION_WFCLIENT, ICAConstants.VALNAME_COM_ALLOWED, comAllowed);
            }

            if (launchInfo.ClientPrinterPortMapping != null)
            {
                string cpmAllowed = ICAConstants.boolToIcaConstant(launchInfo.ClientPrinterPortMapping);
                icaFile.setValue(ICAConstants.SECTION_WFCLIENT, ICAConstants.VALNAME_CPM_ALLOWED, cpmAllowed);
            }

            if (launchInfo.ClientPrinterSpooling != null)
            {
                string vslAllowed = ICAConstants.boolToIcaConstant(launchInfo.ClientPrinterSpooling);
                icaFile.setValue(ICAConstants.SECTION_WFCLIENT, ICAConstants.VALNAME_VSL_ALLOWED, vslAllowed);
            }

            if (launchInfo.SpecialFolderRedirectionEnabled != null)
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_SPECIAL_FOLDER_REDIRECTION, ICAConstants.boolToIcaConstant(launchInfo.SpecialFolderRedirectionEnabled));
            }

            // Font smoothing is always written; with no preference it uses the client default
            // value.
            ClearTypeRemoting allowClearTypeRemoting = launchInfo.AllowFontSmoothing ?? ClearTypeRemoting.FONT_SMOOTHING_CLIENT_DEFAULT;
            icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_FONT_SMOOTHING_TYPE, allowClearTypeRemoting.toICAString());

            // The connection bar is enabled for a desktop with ShowDesktopViewer, or whenever
            // UseConnectionBar is true. Nothing here removes it; removal is left to
            // SetConnectionBarOption.
            if ((launchInfo.IsDesktop && launchInfo.ShowDesktopViewer) || launchInfo.UseConnectionBar.GetValueOrDefault(false))
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_CONNECTION_BAR, ICAConstants.VALUE_CONNECTION_BAR_ENABLED);
            }


            // Desktop restart is written only when explicitly true.
            if (launchInfo.IsDesktopRestartAllowed == true)
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_DESKTOP_RESTART_ALLOWED, ICAConstants.VALUE_RESTART_ENABLED);
            }

            // Client hosted apps and RTWI mode form a matrix. When both flags are present, each
            // true value writes its own key. When only HasClientHostedApps is present, true writes
            // both keys; when only UseRTWIMode is present, true writes RTWI mode alone. False or
            // absent values write nothing.
            if (launchInfo.HasClientHostedApps != null)
            {
                if (launchInfo.UseRTWIMode != null)
                {
                    if (launchInfo.HasClientHostedApps.GetValueOrDefault(false))
                    {
                        icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_CLIENT_HOSTED_APPS, ICAConstants.VALUE_ON);
                    }

                    if (launchInfo.UseRTWIMode.GetValueOrDefault(false))
                    {
                        icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_RTWI_MODE, ICAConstants.VALUE_ON);
                    }
                }
                else
                {
                    if (launchInfo.HasClientHostedApps.GetValueOrDefault(false))
                    {
                        // Legacy / MPS mode
                        icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_CLIENT_HOSTED_APPS, ICAConstants.VALUE_ON);
                        icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_RTWI_MODE, ICAConstants.VALUE_ON);
                    }
                        
                }
            }
            else if (launchInfo.UseRTWIMode.GetValueOrDefault(false))
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_RTWI_MODE, ICAConstants.VALUE_ON);
            }

            // Generate the s.k. if it's not specified as currently specialized resources do not support it, but do need to support retry.
            launchInfo.SessionSharingKey = launchInfo.SessionSharingKey ?? GenerateHashedSessionSharingKey(launchInfo);
            // Storing the generated key back on launchInfo keeps it stable if the same info is
            // converted again.
            icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_SESSIONSHARING_KEY, launchInfo.SessionSharingKey);
        }

        /// <summary>
        /// UDP values are written only while the HDX-over-UDP feature is enabled. The preference
        /// key is then always written, and each UDP address only when present.
        /// </summary>
        private static void SetUdpOverHdxValues(AppLaunchInfo launchInfo, ICAFile icaFile)
        {
            if (!HdxOverUdpUtilities.IsFeatureEnabled())
            {
                return;
            }
            icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_HDX_OVER_UDP, GetIcaUdpPreference(launchInfo.UdpAddressPreference));
            if (launchInfo.UdpCGPAddress != null)
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_UDP_CGP_PORT, launchInfo.UdpCGPAddress.toICAAddress());
            }

            if (launchInfo.UdpDTLSAddress != null)
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_UDP_DTLS_PORT, launchInfo.UdpDTLSAddress.toICAAddress());
            }

            if (launchInfo.UdpServerAddress != null)
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_UDP_ICA_PORT, launchInfo.UdpServerAddress.toICAAddress());
            }

            if (launchInfo.UdpWebSocketAddress != null)
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_UDP_WEBSOCKET_PORT, launchInfo.UdpWebSocketAddress.toICAAddress());
            }
        }

        /// <summary>
        /// Maps UseUdp to on and UdpWithFallbackToTcp to preferred; any other preference maps to
        /// off.
        /// </summary>
        private static string GetIcaUdpPreference(UdpAddressPreference udpAddressPreference)
        {
            if (UdpAddressPreference.UseUdp == udpAddressPreference)
            {
                return ICAConstants.VALUE_ON;
            }

            if(UdpAddressPreference.UdpWithFallbackToTcp == udpAddressPreference)
            {
                return ICAConstants.VALUE_PREFERRED;
            }

            return ICAConstants.VALUE_OFF;
        }

        /// <summary>
        /// Accepts only strings that parse as a 16-bit signed integer above zero. Examples: 443
        /// passes; 0 and -1 fail; 40000 fails because it overflows short; null and non-numeric text
        /// fail.
        /// </summary>
        private static bool IsValidPort(string port)
        {
            if (port == null) return false;
            short p;
            var result = short.TryParse(port, out p);
            return result && p > 0;
        }

        /// <summary>
        /// Writes credentials by token type. Any token that is not an MPSAuthTicket sets the
        /// passthrough, SSPI and smart card flags as requested, and smart card turns the disable
        /// Ctrl-Alt-Del value off. A ticket writes the logon ticket and its type plus a domain:
        /// from the ticket, with its clear password, when OverlayCredentialsWithTicket is true,
        /// otherwise from the account identity. A PasswordBasedToken with an identity writes user
        /// name, domain and the password scrambled by ICAFile.scramblePassword.
        /// </summary>
        private static void SetAuthenticationData(AppLaunchInfo launchInfo, ICAFile icaFile)
        {
            var accessToken = launchInfo.AccessToken;
            var ticketToken = accessToken as MPSAuthTicket;
            if (ticketToken == null)
            {
                if (launchInfo.UsePassthroughAuth == true)
                {
                    icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_USE_LOCAL_USER_AND_PASSWORD, ICAConstants.VALUE_ON);
                }

                if (launchInfo.UseSSPIAuth == true)
                {
                    icaFile.setValue(ICAConstants.SECTION_WFCLIENT, ICAConstants.VALNAME_SSPI_ENABLED, ICAConstants.VALUE_ON);
                }

                if (launchInfo.UseSmartCardAuth == true)
                {
                    icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_DISABLE_CTRL_ALT_DEL, ICAConstants.VALUE_OFF);
                }
            }

            if (ticketToken != null)
            {
                if (launchInfo.OverlayCredentialsWithTicket == true)
                {
                    icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_DOMAIN, ticketToken.TicketDomain);
                    icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_CLEAR_PASSWORD, ticketToken.TicketPassword);
                }
                else
                {
                    var accountIdentity = accessToken.AccountIdentity;
                    if (accountIdentity != null)
                    {
                        icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_DOMAIN, accountIdentity.getAuthority(string.Empty));
                    }
                }

                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_LOGON_TICKET, ticketToken.TicketValue);
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_LOGON_TICKET_TYPE, ticketToken.TicketType);

            }
            else
            {
                var passwordToken = accessToken as PasswordBasedToken;
                if (passwordToken != null)
                {
                    var accountIdentity = accessToken.AccountIdentity;
                    if (accountIdentity != null)
                    {
                        icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_USERNAME, accountIdentity.getAccount(string.Empty));
                        icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_DOMAIN, accountIdentity.getAuthority(string.Empty));
                        icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_PASSWORD, ICAFile.scramblePassword(passwordToken.Password));
                    }
                }
            }
        }

        /// <summary>
        /// Writes the window size for the four display kinds and turns TWI mode on only for
        /// seamless. Percentage writes the screen percent, pixels and seamless write width and
        /// height, and full screen writes the full-screen value for both. Any other kind throws,
        /// which the launch methods turn into a failed result.
        /// </summary>
        private static void SetAppWindowSize(ICAFile icaFile, AppDisplaySize displaySize)
        {
            if (displaySize.isPercentage())
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_SCREEN_PERCENT, displaySize.getPercentage().ToString());
            }
            else if (displaySize.isPixels())
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_DESIRED_H_RES, displaySize.getWidth().ToString());
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_DESIRED_V_RES, displaySize.getHeight().ToString());
            }
            else if (displaySize.isFullScreen())
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_DESIRED_H_RES, ICAConstants.VALUE_FULL_SCREEN);
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_DESIRED_V_RES, ICAConstants.VALUE_FULL_SCREEN);
            }
            else if (displaySize.isSeamless())
            {
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_DESIRED_H_RES, displaySize.getWidth().ToString());
                icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_DESIRED_V_RES, displaySize.getHeight().ToString());
            }
            else
            {
                throw new Exception("ConvertToICAFile had an incorrect display size");
            }
            icaFile.setValue(ICAConstants.SECTION_APPLICATION, ICAConstants.VALNAME_TWI_MODE, ICAConstants.boolToIcaConstant(displaySize.isSeamless()));
        }

        /// <summary>
        /// Translates the network proxy into ICA proxy keys within the given section; a missing
        /// spec, a missing type or CLIENT writes nothing. HTTPS and SOCKS cast the spec to
        /// DirectProxySpecification and append the port when specified; for example, host proxy
        /// with port 8080 gives proxy:8080. SCRIPT casts it to AutoConfigProxySpecification to get
        /// the auto-config URL, and unknown types throw.
        /// </summary>
        private static void SetIcaProxySettings(AppLaunchInfo launchInfo, ICAFile icaFile, string section)
        {
            ProxySpecification proxySpec = launchInfo.NetworkProxy;
            ProxyType proxyType = null;
            if (proxySpec != null)
            {
                proxyType = proxySpec.ProxyType;
            }
            if (proxyType != null && proxyType != ProxyType.CLIENT)
            {
                if (proxyType == ProxyType.AUTO)
                {
                    icaFile.setValue(section, ICAConstants.VALNAME_PROXY_TYPE, ICAConstants.VALUE_PROXY_AUTO);
                }
                else if (proxyType == ProxyType.WPAD_AUTO)
                {
                    icaFile.setValue(section, ICAConstants.VALNAME_PROXY_TYPE, ICAConstants.VALUE_PROXY_WPAD);
                }
                else if (proxyType == ProxyType.HTTPS)
                {
                    ServiceAddress addr = ((DirectProxySpecification)proxySpec).Address;
                    icaFile.setValue(section, ICAConstants.VALNAME_PROXY_TYPE, ICAConstants.VALUE_PROXY_HTTPS);
                    string host = addr.Host;
                    if (addr.Port != ServiceAddress.PORT_UNSPECIFIED)
                    {
                        host += ":" + addr.Port;
                    }
                    icaFile.setValue(section, ICAConstants.VALNAME_PROXY_HOST, host);
                }
                else if (proxyType == ProxyType.NONE)
                {
                    icaFile.setValue(section, ICAConstants.VALNAME_PROXY_TYPE, ICAConstants.VALUE_PROXY_NONE);
                }
                else if (proxyType == ProxyType.SOCKS)
                {
                    ServiceAddress addr = ((DirectProxySpecification)proxySpec).Address;
                    icaFile.setValue(section, ICAConstants.VALNAME_PROXY_TYPE, ICAConstants.VALUE_PROXY_SOCKS);
                    string host = addr.Host;
                    if (addr.Port != ServiceAddress.PORT_UNSPECIFIED)
                    {
                        host += ":" + addr.Port;
                    }
                    icaFile.setValue(section, ICAConstants.VALNAME_PROXY_HOST, host);
                    icaFile.setValue(section, ICAConstants.VALNAME_ICA_SOCKS_PROTOCOL_VERSION, ICAConstants.VALUE_ICA_SOCKS_PROTOCOL_VERSION);
                    icaFile.setValue(section, ICAConstants.VALNAME_ICA_SOCKS_PROXY_HOST, addr.Host);
                    // SOCKS also writes the bare host and a separate port number, defaulting to
                    // 1080 when the address has no port.
                    icaFile.setValue(section, ICAConstants.VALNAME_ICA_SOCKS_PROXY_PORT_NUMBER, addr.Port == ServiceAddress.PORT_UNSPECIFIED ? "1080" : addr.Port.ToString());
                }
                else if (proxyType == ProxyType.SCRIPT)
                {
                    var pac = ((AutoConfigProxySpecification)proxySpec).ConfigURL;
                    icaFile.setValue(section, ICAConstants.VALNAME_PROXY_TYPE, ICAConstants.VALUE_PROXY_SCRIPT);
                    icaFile.setValue(section, ICAConstants.VALNAME_PROXY_AUTO_CONFIG_URL, pac);
                }
                else
                {
                    throw new Exception("ConvertToICAFile had bad proxy type");
                }
            }
        }

        /// <summary>
        /// Builds the session sharing key with launchInfo.generateSessionSharingKey and replaces it
        /// with its hash. The raw key is used only if hashing returns null.
        /// </summary>
        private static string GenerateHashedSessionSharingKey(AppLaunchInfo launchInfo)
        {
            var stringToConvert = launchInfo.generateSessionSharingKey();
            var hashedString = GetSessionSharingKeyHash(stringToConvert);
            return hashedString ?? stringToConvert;
        }

        /// <summary>
        /// Prefixes the hash with a dash, so hashed keys start with '-'. A null hash passes through
        /// unchanged.
        /// </summary>
        private static string GetSessionSharingKeyHash(string stringToConvert)
        {
            var hashedString = GetCryptoHash(stringToConvert);
            if(hashedString != null)
            {
                hashedString = "-" + hashedString;
            }
            return hashedString;
        }

        /// <summary>
        /// Computes SHA-1 over the UTF-8 bytes of the key and encodes the 20-byte digest with
        /// b64Encode. The provider is disposed after each call.
        /// </summary>
        private static string GetCryptoHash(string stringToConvert)
        {
            using (var hashObject = new System.Security.Cryptography.SHA1CryptoServiceProvider())
            {
                var data = System.Text.Encoding.UTF8.GetBytes(stringToConvert);
                var hash = hashObject.ComputeHash(data);
                var hashedString = new string(ObrotroCodec.b64Encode(hash));

                return hashedString;
            }
        }

        /// <summary>
        /// Builds the RAD fields from streaming launch info, then sets the session URL. The
        /// request's URL is used unless it is empty or equals auto in any letter case, in which
        /// case defaultRadeSessionUrl is written instead.
        /// </summary>
        private static RADFile GenerateRadeFile(IRequestWrapper wrapper, StreamedAppLaunchInfo launchInfo, string defaultRadeSessionUrl)
        {
            var radFile = ConvertToRADFile(launchInfo);
            var radeSessionUrl = wrapper.RADESessionUrl;
            if (AutoSessionUrlValue.Equals(radeSessionUrl, StringComparison.InvariantCultureIgnoreCase) || string.IsNullOrEmpty(radeSessionUrl))
            {
                radeSessionUrl = defaultRadeSessionUrl;
            }
            radFile.setValue(RADFile.VALNAME_SESSION_URL, radeSessionUrl);

            // Add VALNAME_REMOVE_RAD_FILE=YES, so that the client does not expect the .RAD file returned from ReceiverForWeb after it launches the ICA file.
            radFile.setValue(RADFile.VALNAME_REMOVE_RAD_FILE, RADFile.VALUE_YES);

            return radFile;
        }

        /// <summary>
        /// Copies the streaming launch info fields into a new RAD file one for one. The farm id
        /// comes from PublisherName, and LicenseType is written only when it is non-null.
        /// </summary>
        private static RADFile ConvertToRADFile(StreamedAppLaunchInfo launchInfo)
        {
            var radFile = new RADFile();

            radFile.setValue(RADFile.VALNAME_BROWSER_NAME, launchInfo.InternalName);
            radFile.setValue(RADFile.VALNAME_FRIENDLY_NAME, launchInfo.FriendlyName);
            radFile.setValue(RADFile.VALNAME_COMMAND_LINE, launchInfo.CommandLine);
            radFile.setValue(RADFile.VALNAME_EXTRA_CMD_LINE, launchInfo.ExtraCmdLine);
            radFile.setValue(RADFile.VALNAME_RUN_SAFER_LEVEL, launchInfo.RunSaferLevel);
            radFile.setValue(RADFile.VALNAME_FARM_ID, launchInfo.PublisherName);
            radFile.setValue(RADFile.VALNAME_ROUTING, launchInfo.Routing);
            radFile.setValue(RADFile.VALNAME_INITIAL_APP, launchInfo.InitialApp);
            radFile.setValue(RADFile.VALNAME_LAUNCH_TICKET, launchInfo.LaunchTicket);
            radFile.setValue(RADFile.VALNAME_PACKAGE_LOCATION, launchInfo.PackageLocation);
            radFile.setValue(RADFile.VALNAME_USER_NAME, launchInfo.UserName);
            radFile.setValue(RADFile.VALNAME_DOMAIN, launchInfo.Domain);
            radFile.setValue(RADFile.VALNAME_DOMAIN_TYPE, launchInfo.DomainType);

            if (launchInfo.LicenseType != null)
            {
                radFile.setValue(RADFile.VALNAME_LICENSE_TYPE, launchInfo.LicenseType.ToString());
            }

            return radFile;
        }

        /// <summary>
        /// Copies launch settings into the request's access preferences, which are changed in
        /// place. Most settings are copied only when present, so an absent one keeps the earlier
        /// preference. AudioQuality is always assigned, so an absent value clears it, and
        /// PrinterEnabled is set to null when no preference is given.
        /// </summary>
        private static void UpdateAccessPrefs(AccessPrefs accessPrefs, LaunchSettings args, Resource resource, IRequestWrapper request)
        {
            // PassthroughAuth follows the request, while SSPIAuth is set false on either path.
            if (request.IsPassthrough)
            {
                accessPrefs.PassthroughAuth = true;
                accessPrefs.SSPIAuth = false;
            }
            else
            {
                accessPrefs.PassthroughAuth = false;
                accessPrefs.SSPIAuth = false; // SSPI override is a temporary work around to a WI issue. Overriding with false till issue is fixed 
            }
            accessPrefs.SmartCardAuth = request.IsSmartcard;

            // A null converted size, from a missing or invalid display size, keeps the current
            // preference.
            AppDisplaySize requestedDisplaySize = ConvertToAppDisplaySize(args.DisplaySize);
            if (requestedDisplaySize != null)
            {
                accessPrefs.AppDisplaySize = requestedDisplaySize;
            }

            // Some of the desktop clients don't expect seamless mode. Override the requested desktop size with full screen for those
            if (resource.GetResourceTypes().Contains("Obrotro.MPS.Desktop") && requestedDisplaySize == AppDisplaySize.fromSeamless())
            {
                // For desktop resource types, a seamless request is replaced by full screen; other
                // requested sizes pass through unchanged.
                accessPrefs.AppDisplaySize = AppDisplaySize.fromFullScreen();
            }

            var audioQuality = ConvertToAudioQuality(args.AudioQuality);
            accessPrefs.AudioQuality = audioQuality;

            var keyPassthrough = ConvertToKeyPassthrough(args.KeyPassthrough);
            if (keyPassthrough != null)
            {
                accessPrefs.KeyPassthroughOption = keyPassthrough;
            }

            if (args.ClearTypeRemoting != null)
            {
                // True maps to the client default font smoothing, and false maps to none.
                accessPrefs.AllowClearTypeRemoting = args.ClearTypeRemoting.Value ? ClearTypeRemoting.FONT_SMOOTHING_CLIENT_DEFAULT : ClearTypeRemoting.FONT_SMOOTHING_NONE;
            }

            var colorDepth = ConvertToColorDepth(args.ColorDepth);
            if (colorDepth != null)
            {
                accessPrefs.ColorDepth = colorDepth;
            }

            if (args.ComPortMapping != null)
            {
                accessPrefs.COMPortEnabled = args.ComPortMapping.Value;
            }

            if (args.VirtualComPort != null)
            {
                accessPrefs.VirtualCOMPortEnabled = args.VirtualComPort.Value;
            }

            if (args.ClientPrinter != null)
            {
                accessPrefs.PrinterEnabled = args.ClientPrinter.Value;
            }
            else
            {
                accessPrefs.PrinterEnabled = null;
            }

            if (args.SpecialFolderRedirection != null)
            {
                accessPrefs.SpecialFolderRedirectionEnabled = args.SpecialFolderRedirection.Value;
            }
        }

        /// <summary>
        /// Maps bits per pixel to color constants: 4 to 16 colors, 8 to 256, 16 to high color and
        /// 24 to true color. Null or an unexpected value gives null, so UpdateAccessPrefs keeps the
        /// existing preference.
        /// </summary>
        private static ColorDepth ConvertToColorDepth(Models.Launch.ColorDepth? colorDepth)
        {
            if (!colorDepth.HasValue)
            {
                return null;
            }

            switch (colorDepth.Value)
            {
                case Models.Launch.ColorDepth.Bpp4:
                    return ColorDepth.COLOR_16;
                case Models.Launch.ColorDepth.Bpp8:
                    return ColorDepth.COLOR_256;
                case Models.Launch.ColorDepth.Bpp16:
                    return ColorDepth.COLOR_HIGH;
                case Models.Launch.ColorDepth.Bpp24:
                    return ColorDepth.COLOR_TRUE;
                default:
                    Tracer.WriteWarning("Unexpected ColorDepth value: {0}", colorDepth);
                    return null;
            }
        }

        /// <summary>
        /// Maps the three passthrough choices. Null or an unknown value yields null, which leaves
        /// the preference unchanged.
        /// </summary>
        private static KeyPassthroughOption ConvertToKeyPassthrough(Models.Launch.KeyPassthrough? keyPassthrough)
        {
            if (!keyPassthrough.HasValue)
            {
                return null;
            }

            switch (keyPassthrough.Value)
            {
                case Models.Launch.KeyPassthrough.FullScreenOnly:
                    return KeyPassthroughOption.FULL_SCREEN_ONLY;
                case Models.Launch.KeyPassthrough.Local:
                    return KeyPassthroughOption.LOCAL;
                case Models.Launch.KeyPassthrough.Remote:
                    return KeyPassthroughOption.REMOTE;
                default:
                    Tracer.WriteWarning("Unexpected KeyPassthroughOption value: {0}", keyPassthrough);
                    return null;
            }
        }

        /// <summary>
        /// Maps the four qualities. Null or an unknown value yields null, which UpdateAccessPrefs
        /// still assigns, clearing any earlier audio preference.
        /// </summary>
        private static AudioQuality ConvertToAudioQuality(Models.Launch.AudioQuality? audioQuality)
        {
            if (!audioQuality.HasValue)
            {
                return null;
            }

            switch (audioQuality.Value)
            {
                case Models.Launch.AudioQuality.High:
                    return AudioQuality.HIGH;
                case Models.Launch.AudioQuality.Medium:
                    return AudioQuality.MEDIUM;
                case Models.Launch.AudioQuality.Low:
                    return AudioQuality.LOW;
                case Models.Launch.AudioQuality.Off:
                    return AudioQuality.OFF;
                default:
                    Tracer.WriteWarning("Unexpected AudioQuality value: {0}", audioQuality);
                    return null;
            }
        }

        /// <summary>
        /// Converts the requested size into a display size. Absolute sizes need positive
        /// dimensions: 1024 by 768 becomes a pixel size, while 0 by 768 or missing dimensions
        /// return null. Percentage is passed on without range checks, and unknown types are traced
        /// and return null.
        /// </summary>
        private static AppDisplaySize ConvertToAppDisplaySize(Models.Launch.DisplaySize displaySize)
        {
            // Returning null for a null displayed size will cause WI to use the
            // size specified by the publisher.

            if (displaySize == null)
            {
                return null;
            }

            switch (displaySize.DisplaySizeType)
            {
                case DisplaySizeType.Absolute:
                    if (!IsValidScreenSize(displaySize.Dimensions))
                    {
                        return null;
                    }
                    return AppDisplaySize.fromPixels(displaySize.Dimensions.X, displaySize.Dimensions.Y);

                case DisplaySizeType.Percentage:
                    return AppDisplaySize.fromPercentage(displaySize.Percentage);

                case DisplaySizeType.FullScreen:
                    return AppDisplaySize.fromFullScreen();

                case DisplaySizeType.Seamless:
                    return AppDisplaySize.fromSeamless();

                default:
                    Tracer.WriteWarning("Unexpected display size type: {0}", displaySize.DisplaySizeType);
                    return null;
            }
        }

        /// <summary>
        /// Both width and height must be strictly positive; null dimensions fail.
        /// </summary>
        private static bool IsValidScreenSize(Models.Launch.Rectangle dimensions)
        {
            return dimensions != null
                && dimensions.X > 0 && dimensions.Y > 0;
        }

        /// <summary>
        /// Generates a DTO result for a successful launch.
        /// </summary>
        /// <param name="icaFile">ICA file.</param>
        /// <param name="ticketOperationCache">Ticket Cache Operation used for this launch operation.</param>
        /// <returns>Launch result to return to the service client.</returns>
        public static LaunchResult SuccessfulLaunchIcaResult(ICAFile icaFile, TicketCache ticketOperationCache)
        {
            // The ICA text is taken through ToString at this point, so later edits to icaFile do
            // not reach the DTO.
            if (icaFile == null) throw new ArgumentNullException("icaFile");

            var dto = new IcaLaunchSuccessful
            {
                IcaFile = icaFile.ToString()
            };

            // If no ticket cache is provided, no ticketing should apply, return empty tickets list
            // If a cache is provided, write it out, even if no tickets are actually present in it.
            if(ticketOperationCache != null) 
            {
                dto.LogonTickets = ticketOperationCache.getTickets().ConvertToTicketsList();
            }

            return dto;
        }

        /// <summary>
        /// Generates a DTO result for a successful launch.
        /// </summary>
        /// <param name="radFile">RAD file.</param>
        ///  <param name="icaFile">ICA file.</param>
        /// <returns>Launch result to return to the service client.</returns>
        public static LaunchResult SuccessfulLaunchRadeResult(RADFile radFile, ICAFile icaFile)
        {
            // Only radFile is required. icaFile may be null, as RadeLaunch passes when the ICA
            // fallback failed.
            if (radFile == null) throw new ArgumentNullException("radFile");

            return new RadeLaunchSuccessful
            {
                RadFile = radFile.ToString(icaFile)
            };
        }

        /// <summary>
        /// Generates a DTO result for a delayed launch.
        /// </summary>
        /// <param name="retryException">Retry exception returned by the Launch call.</param>
        /// <param name="aggregatedRetry">True if the delayed result return is an aggregated meta resource and the retry logic extends to aggregation</param>>
        /// <returns>Launch result to return to the service client.</returns>
        public static LaunchResult DelayedLaunchResult(RetryRequiredException retryException, bool aggregatedRetry = false)
        {
            // Copies the retry delay, key, reason and remedy hints from the exception.
            // aggregatedRetry is true only when IcaLaunchBestResult builds a retry for an
            // aggregated id.
            if (retryException == null) throw new ArgumentNullException("retryException");

            return new LaunchDelayed
            {
                RetryHint = retryException.RetryDelayHint,
                RemedyHints = GetRemedyHints(retryException),
                RetryKey = retryException.RetryKey ,
                RetryReason = retryException.RetryReason,
                AggregatedResourceRetry = aggregatedRetry
            };
        }

        /// <summary>
        /// Generates a DTO result for a failed launch.
        /// </summary>
        /// <param name="exception">Failure exception.</param>
        /// <param name="resourceId">The id or resource was the subject of the Launch operation</param>
        /// <returns>Launch result to return to the service client.</returns>
        public static LaunchResult FailedLaunchResult(Exception exception, string resourceId)
        {
            // Logs the failure before building the result. The message key is derived by
            // ErrorCodes, and the exception is kept on the result as UnderlyingException.
            if (exception == null) throw new ArgumentNullException("exception");

            LogLaunchFailure(exception, resourceId);

            var result = new LaunchFailed
            {
                MessageKey = ErrorCodes.GetLaunchErrorKey(exception),
                RemedyHints = GetRemedyHints(exception),
                UnderlyingException = exception
            };

            return result;
        }

        /// <summary>
        /// Picks one log entry per failure by checking in order: the already-handled sentinel (no
        /// log), a StaClientException, an inner TransactionStatusException, a LeasingException, a
        /// ZoneException, and finally a generic entry. The sentinel, STA, leasing and zone checks
        /// look at the exception itself, while the XML and wire checks look at its InnerException.
        /// So a LeasingException wrapping a TransactionStatusException is logged as an XML failure.
        /// </summary>
        private static void LogLaunchFailure(Exception exception, string resourceId)
        {
            if (exception is AlreadyHandledLaunchFailureException)
                return;

            var staEx = exception as StaClientException;
            if (staEx != null)
            {
                ResourcesLogger.LogWingLaunchFailureStaClient(resourceId);
                return;
            }

            // Example: an inner TransactionStatusException with an XmlErrorId is logged as an XML
            // error with its request URL; without an id it gets the generic failure entry with
            // that URL.
            var xmlEx = exception.InnerException as TransactionStatusException;
            if (xmlEx != null)
            {
                if (!string.IsNullOrEmpty(xmlEx.XmlErrorId))
                {
                    ResourcesLogger.LogWingLaunchFailureXmlError(resourceId, xmlEx.RequestUrl, xmlEx.XmlErrorId);
                }
                else
                {
                    ResourcesLogger.LogWingLaunchFailure(resourceId, xmlEx.RequestUrl, exception);
                }
                return;
            }

            var leasingException = exception as LeasingException;
            if (leasingException != null)
            {
                ResourcesLogger.LogWingLaunchFailureLeasingMode(resourceId, leasingException.FarmName);
                return;
            }

            var zoneException = exception as ZoneException;
            if (zoneException != null)
            {
                ResourcesLogger.LogWingLaunchFailureZoneWarning(zoneException, resourceId, zoneException.ZoneIds);
                return;
            }

            var anyWireEx = exception.InnerException as WireException;
            // The generic entry uses the request URL of an inner WireException when there is one,
            // and null otherwise.
            ResourcesLogger.LogWingLaunchFailure(resourceId, anyWireEx?.RequestUrl, exception);
        }

        /// <summary>
        /// Retrieves any remedy hints from the given exception and converts them to strings.
        /// </summary>
        /// <param name="exception">Exception to query.</param>
        /// <returns>Remedy hints if available, or null if not.</returns>
        private static List<string> GetRemedyHints(Exception exception)
        {
            // A null resolution list gives null hints; otherwise each resolution becomes its
            // string form, in order.
            var errorResolutions = exception.GetSuggestedResolutions();
            if (errorResolutions == null)
            {
                return null;
            }
            
            
            var remedyHints = (
                from r in errorResolutions
                select r.ToString()).ToList();

            return remedyHints;
        }

        /// <summary>
        /// Generates a DTO result for a failed launch, using the given application-specific error key.
        /// </summary>
        /// <param name="errorKey">Key to look up error message with.</param>
        /// <returns>Launch result to return to the service client.</returns>
        public static LaunchResult FailedLaunchResult(string errorKey)
        {
            // Builds a failure that carries only the key: no logging, no remedy hints and no
            // exception.
            if (errorKey == null) throw new ArgumentNullException("errorKey");

            return new LaunchFailed
            {
                MessageKey = errorKey
            };
        }


        /// <summary>
        /// For an ICA result detail, passes the ICA text through the customizations manager and
        /// stores the modified text. Other detail types, or a missing manager, leave the DTO
        /// unchanged.
        /// </summary>
        public static void CustomizeIcaFile(LaunchResultDto dto)
        {
            if (dto.ResultDetail.DetailType == LaunchResultDetailDto.DetailTypeEnum.IcaLaunchResultDetail)
            {
                var icaResultDetail = dto.ResultDetail;
                var customizationsManager = ServiceLocation.GetInstanceOrDefault<CustomizationsManager>();
                if (customizationsManager != null)
                {
                    icaResultDetail.Ica = customizationsManager.ModifyIcaFile(icaResultDetail.Ica);
                }
            }
        }

        /// <summary>
        /// Replaces the ICA text with the signer's output when an IIcaFileSigner is registered. A
        /// missing detail, empty text or no signer leaves the DTO as it is.
        /// </summary>
        public static void SignIcaFileIfRequired(LaunchResultDto dto)
        {
            var icaFile = dto.ResultDetail?.Ica;

            // No file to sign
            if (string.IsNullOrEmpty(icaFile))
            {
                return;
            }

            var icaFileSigner = ServiceLocation.GetInstanceOrDefault<IIcaFileSigner>();

            // Is the requesting store configured to sign?
            if (icaFileSigner != null)
            {
                var signedIcaFile = icaFileSigner.Sign(icaFile);

                Tracer.WriteVerbose("ICA File was successfully signed");
                dto.ResultDetail.Ica = signedIcaFile;
            }
        }

        /// <summary>
        /// Starts the async function through Task.Factory.StartNew with its default scheduler,
        /// unwraps the inner task and blocks until it completes. GetAwaiter().GetResult() returns
        /// its result or rethrows its exception directly, not wrapped in AggregateException.
        /// </summary>
        public static T RunSync<T>(Func<System.Threading.Tasks.Task<T>> func)
        {
            return System.Threading.Tasks.Task.Factory.StartNew(func).Unwrap().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Thrown after a missing SSL relay address has already been logged. LogLaunchFailure
        /// recognizes it and writes nothing more; its fixed message names the SSL relay address.
        /// </summary>
        internal class AlreadyHandledLaunchFailureException : Exception
        {
            public AlreadyHandledLaunchFailureException()
                : base("ConvertToICAFile had bad SSL Relay address") { }
        }

    }
}
