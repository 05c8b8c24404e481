/*
 * Maps an incoming launch request DTO to the LaunchSettings domain model and maps launch outcomes
 * back to LaunchResultDto for the response. ParseLaunchParameters reports problems through an out
 * ActionResult rather than throwing: a null DTO, or any exception during mapping such as a
 * rejected title, becomes an HTTP 400 and a null result. ConvertToDto picks a builder by the
 * runtime type of the LaunchResult: ICA success, RADE success, failure, or delayed with a retry
 * URL. HandleFileFetchTicket then works on a DTO holding ICA content and can add file fetch ticket
 * data from a data store entry. The only shared state is the static Tracer and constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using com.obrotro.pnagent.helpers;
using com.obrotro.security.token;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.exceptions;
using com.obrotro.wing.util;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Contract;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.DataStore;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.LaunchResultDetails;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Launch;
using Obrotro.DeliveryServices.ResourcesCommon.Parsers;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.Monitoring;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    /// <summary>
    /// Provides utilities functions for the LaunchController
    /// </summary>
    public static class LaunchControllerUtilities
    {
        /// <summary>
        /// Single static tracer used by every method here for verbose, warning and error logging.
        /// </summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Used both as the action route value and inside the retry route name, so both must stay
        /// in step with the controller's action.
        /// </summary>
        private const string LaunchIcaAction = "LaunchIca";
        /// <summary>
        /// Route value key under which the sanitised retry key is placed in the retry URL.
        /// </summary>
        private const string LaunchIcaRetryKey = "retryKey";
        /// <summary>
        /// Route value key for the aggregated resource retry hint; it is only added when such a
        /// hint is present.
        /// </summary>
        private const string LaunchRetryIdHint = "retryIdHint";
        // Values copied from Launch2 human app
        private const int DefaultWidth = 640;
        /// <summary>
        /// Used with DefaultWidth only when Absolute display is requested without a size, giving
        /// 640x480.
        /// </summary>
        private const int DefaultHeight = 480;

        /// <summary>
        /// Parse the DTO object of launchParameters by mapping it to the domain model
        /// </summary>
        /// <param name="launchParameters">Input DTO object to be parsed</param>
        /// <param name="metricsStart">Time request was received by the server</param>
        /// <param name="errorResult">Error generated while parsing; else null</param>
        /// <returns>domain model for LaunchSettings</returns>
        public static LaunchSettings ParseLaunchParameters(LaunchParametersDto launchParameters, DateTime metricsStart,
            out ActionResult errorResult)
        {
            // A missing DTO is answered with 400 and no settings; callers must check errorResult
            // before using the return value.
            if (launchParameters == null)
            {
                errorResult = BadRequest();
                return null;
            }

            // Any exception thrown while mapping is caught below and turned into 400. This
            // includes the ArgumentException from ValidateTitle.
            try
            {
                // The out parameter must be assigned on every path; setting it first leaves it
                // null on success.
                errorResult = null;

                // Null comes back when Display is absent or is an unrecognised enum value, so both
                // cases fall back to seamless.
                var displaySize = ParseDisplayLaunchParameters(launchParameters)
                                  ?? DisplaySize.CreateSeamless();

                // metricsStart is handed to the constructor, and the same time is reused below as
                // the START_SCD fallback.
                var launchSettings = new LaunchSettings(metricsStart)
                {
                    DeviceId = launchParameters.DeviceId,
                    ClientName = launchParameters.ClientName,
                    ClientAddress = launchParameters.ClientAddress,
                    AudioQuality = ConvertAudioType(launchParameters.AudioType),
                    ClearTypeRemoting = launchParameters.ClearTypeRemoting,
                    ColorDepth = ConvertColorDepth(launchParameters.ColorDepth),
                    ClientPrinter = launchParameters.ClientPrinter,
                    KeyPassthrough = ConvertKeyPassthrough(launchParameters.TransparentKeyPassthrough),
                    SpecialFolderRedirection = launchParameters.SpecialFolderRedirection,
                    VirtualComPort = launchParameters.VirtualComPort,
                    ComPortMapping = launchParameters.ComPortMapping,
                    DisplaySize = displaySize,
                    Launcher = launchParameters.Launcher,
                    ShowDesktopViewer = launchParameters.ShowDesktopViewer,
                    Title = ValidateTitle(launchParameters.Title),
                    Template = launchParameters.Template,
                    IncludeCasData = launchParameters.IncludeCasData,
                    IncludeCasDsAuth = launchParameters.IncludeCasDsAuth
                };

                // startSCD is a crucial part of the measurement for these launches so if we don’t have one
                // then generate one at this point.
                if (launchParameters.StartScd.HasValue)
                {
                    Tracer.WriteVerbose("startSCD metric provided for launch");
                    launchSettings.EuemMetrics.SetMetricValue(EuemMetrics.START_SCD_VALUE, launchParameters.StartScd.Value);
                }
                else
                {
                    Tracer.WriteVerbose("No startSCD metric provided for launch so using start of request time instead.");
                    // With this fallback, START_SCD_VALUE is set on every successful parse.
                    launchSettings.EuemMetrics.SetMetricValue(EuemMetrics.START_SCD_VALUE, metricsStart);
                }

                // Only positive values are recorded. A null, zero or negative StartIfdcd leaves
                // START_IFDCD_VALUE unset.
                if (launchParameters.StartIfdcd.HasValue && launchParameters.StartIfdcd > 0)
                {
                    Tracer.WriteVerbose("startIFDCD metric provided for launch");
                    launchSettings.EuemMetrics.SetMetricValue(EuemMetrics.START_IFDCD_VALUE, launchParameters.StartIfdcd.Value);
                }

                return launchSettings;
            }
            catch (Exception e)
            {
                // Only the exception message is logged. The caller gets a bare 400 with no detail.
                Tracer.WriteError("LaunchIca request with invalid parameter value: {0}", e.Message);
                errorResult = BadRequest();
            }
            // Reached only from the catch block, where errorResult has already been set.
            return null;
        }

        /// <summary>
        /// Create an action result with this bad request HttpStatusCode.
        /// </summary>
        /// <returns></returns>
        private static ActionResult BadRequest()
        {
            // Status-only result with no body, shared by both failure paths of
            // ParseLaunchParameters.
            return new HttpStatusActionResult(HttpStatusCode.BadRequest);
        }

        private static string ValidateTitle(string title)
        {
            // A null title passes through unchanged. An empty or all-whitespace title, or one with
            // any rejected character, throws. For example, "Sales: Q1" fails on ':' and ends as a
            // 400 in ParseLaunchParameters.
            if (title != null && (title.Trim().Length == 0 || title.Any(IsInvalidTitleChar)))
            {
                throw new ArgumentException("Invalid applicationTitle specified in launch parameters", "title");
            }
            return title;
        }

        private static bool IsInvalidTitleChar(char ch)
        {
            // Rejects control characters and the characters [ ] = # \ : ; anywhere in the title.
            return char.IsControl(ch)
                   || '['.Equals(ch)
                   || ']'.Equals(ch)
                   || '='.Equals(ch)
                   || '#'.Equals(ch)
                   || '\\'.Equals(ch)
                   || ':'.Equals(ch)
                   || ';'.Equals(ch)
                   || '\0'.Equals(ch);
        }

        /// <summary>
        /// Returns null when Display is absent or unknown; ParseLaunchParameters then falls back to
        /// seamless.
        /// </summary>
        private static DisplaySize ParseDisplayLaunchParameters(LaunchParametersDto launchParameters)
        {
            if (!launchParameters.Display.HasValue)
            {
                return null;
            }

            switch (launchParameters.Display.Value)
            {
                case DisplayTypeDto.Absolute:
                    int width, height;
                    // Both dimensions are clamped to at least 1, or replaced by the defaults when
                    // no size object was sent.
                    GetSafeSize(launchParameters.DisplayAbsolute, out width, out height);
                    return DisplaySize.CreateAbsolute(width, height);
                case DisplayTypeDto.Percent:
                    // A missing percentage counts as 100 and is clamped to 1..100. For example,
                    // 150 becomes 100 and 0 becomes 1.
                    int percent = GetSafePercentage(launchParameters.DisplayPercent);
                    return DisplaySize.CreatePercentage(percent);
                case DisplayTypeDto.Fullscreen:
                    return DisplaySize.CreateFullscreen();
                case DisplayTypeDto.Seamless:
                    return DisplaySize.CreateSeamless();
                default:
                    return null;
            }
        }

        private static void GetSafeSize(Size2DDto size, out int width, out int height)
        {
            if (size != null)
            {
                // No upper bound here, only a floor of 1. For example, width 0 becomes 1 and width
                // 2000 stays 2000.
                width = ConstrainValue(size.Width, MinValue: 1);
                height = ConstrainValue(size.Height, MinValue: 1);
            }
            else
            {
                // Both defaults apply together. A partial size cannot occur here because the DTO
                // is either null or supplies both fields.
                width = DefaultWidth;
                height = DefaultHeight;
            }
        }

        private static int GetSafePercentage(int? percentage)
        {
            return ConstrainValue(percentage ?? 100, MinValue: 1, MaxValue: 100);
        }

        /// <summary>
        /// Inclusive clamp. Values below MinValue return MinValue and values above MaxValue return
        /// MaxValue; the default MaxValue makes it a floor-only check.
        /// </summary>
        private static int ConstrainValue(int value, int MinValue, int MaxValue = int.MaxValue)
        {
            if (value < MinValue)
            {
                return MinValue;
            }

            return (value > MaxValue) ? MaxValue : value;
        }

        /// <summary>
        /// Absent or unrecognised input both yield null. The unrecognised case also logs a warning,
        /// so bad enum values never fail the parse.
        /// </summary>
        private static KeyPassthrough? ConvertKeyPassthrough(TransparentKeyTypeDto?value)
        {
            KeyPassthrough? key = null;

            if (value.HasValue)
            {
                switch (value.Value)
                {
                    case TransparentKeyTypeDto.Local:
                        key = KeyPassthrough.Local;
                        break;
                    case TransparentKeyTypeDto.FullscreenOnly:
                        key = KeyPassthrough.FullScreenOnly;
                        break;
                    case TransparentKeyTypeDto.Remote:
                        key = KeyPassthrough.Remote;
                        break;
                    default:
                        Tracer.WriteWarning("Unknown TransparentKeyTypeDto value: {0}", value.Value);
                        break;
                }
            }

            return key;
        }

        private static ColorDepth? ConvertColorDepth(ColorDepthTypeDto?value)
        {
            ColorDepth? color = null;

            if (value.HasValue)
            {
                switch (value.Value)
                {
                    // TwoColor and SixteenColor both map to Bpp4, so two-colour requests are sent
                    // as 4 bits per pixel.
                    case ColorDepthTypeDto.TwoColor:
                        color = ColorDepth.Bpp4;
                        break;
                    case ColorDepthTypeDto.SixteenColor:
                        color = ColorDepth.Bpp4;
                        break;
                    case ColorDepthTypeDto.Color256:
                        color = ColorDepth.Bpp8;
                        break;
                    case ColorDepthTypeDto.HighColor:
                        color = ColorDepth.Bpp16;
                        break;
                    default:
                        Tracer.WriteWarning("Unknown ColorDepthTypeDto value: {0}", value.Value);
                        break;
                }
            }

            return color;
        }

        private static AudioQuality? ConvertAudioType(AudioTypeDto? value)
        {
            AudioQuality? audioQuality = null;

            if (value.HasValue)
            {
                switch (value.Value)
                {
                    case AudioTypeDto.Disabled:
                        audioQuality = AudioQuality.Off;
                        break;
                    case AudioTypeDto.Low:
                        audioQuality = AudioQuality.Low;
                        break;
                    case AudioTypeDto.Medium:
                        audioQuality = AudioQuality.Medium;
                        break;
                    case AudioTypeDto.High:
                        audioQuality = AudioQuality.High;
                        break;
                    default:
                        // Logs the nullable value itself. Like the other converters, it returns
                        // null for unknown values rather than throwing.
                        Tracer.WriteWarning("Unknown AudioTypeDto value: {0}", value);
                        break;
                }
            }

            return audioQuality;
        }

        /// <summary>
        /// Converts a launch result to its DTO representation
        /// </summary>
        /// <param name="routeResolver">Allow requests to be made to this</param>
        /// <param name="controllerName">The controller name to send requests to</param>
        /// <param name="result">LaunchResult: success or failure</param>
        /// <returns>LaunchResultDTO object</returns>
        public static LaunchResultDto ConvertToDto(IRouteResolver routeResolver, string controllerName, LaunchResult result)
        {
            // Type checks run in order and the first match wins. A null result or an unlisted
            // LaunchResult subtype returns null.
            if (result is IcaLaunchSuccessful)
            {
                return CreateSuccessfulIcaResult(result as IcaLaunchSuccessful);
            }
            if (result is RadeLaunchSuccessful)
            {
                return CreateSuccessfulRadeResult(result as RadeLaunchSuccessful);
            }
            if (result is LaunchFailed)
            {
                return CreateErrorResult(result as LaunchFailed);
            }
            if (result is LaunchDelayed)
            {
                return CreateRetryResult(result as LaunchDelayed, routeResolver, controllerName);
            }
            return null;
        }

        /// <summary>
        /// Takes the input parameters and results for launch2 and determines if we need to create 
        /// a file fetch ticket for the result. This will update the launchResult with the data, else
        /// this will create an error result that needs to be returned because we were unable to create
        /// the file fetch ticket.
        /// </summary>
        /// <param name="requestContext">Request passed to the controller (auto-populated in controller actions)</param>
        /// <param name="launchParams">DTO of launchParameters</param>
        /// <param name="launchResult">Current DTO result that we need to possibly modify with file fetch ticket</param>
        /// <param name="gatewayState">Gateway state for the remote support</param>
        /// <param name="errorResult">Error result if we were unable to create the file fetch ticket, else null</param>
        public static void HandleFileFetchTicket(RequestContext requestContext, LaunchParametersDto launchParams, LaunchResultDto launchResult, GatewayState gatewayState, out ActionResult errorResult)
        {
            errorResult = null;
            // A missing CreateFileFetchTicket flag is treated as false, so no data store call is
            // made.
            var createFft = launchParams.CreateFileFetchTicket ?? false;
            // Expects ResultDetail to be set, as every builder in ConvertToDto does. RADE, error
            // and retry results have no Ica value and are left alone.
            if (launchResult.ResultDetail.Ica != null && createFft) // # FFT only created for ICA resources
            {
                // Stores the ICA file content under type "ICA" with the given gateway state. The
                // returned key, STA ticket and postback URL come back on the result.
                var result = DataStoreController.CreateDataStoreEntry(requestContext, launchResult.ResultDetail.Ica, "ICA", gatewayState);
                if (result.Status == DataStoreResultStatus.Success)
                {
                    // All three fields are copied together so the client gets the ticket, its STA
                    // ticket and where to fetch from.
                    launchResult.ResultDetail.FileFetchTicket = result.Key;
                    launchResult.ResultDetail.FileFetchStaTicket = result.StaTicket;
                    launchResult.ResultDetail.FileFetchUrl = result.PostbackUrl;
                    Tracer.WriteVerbose("FFT: {0} with STA ticket: {1}", result.Key, result.StaTicket);
                }
                else
                {
                    Tracer.WriteError("Failed to generate FFT, data store response status: {0}", result.Status);
                    // On failure launchResult is left unchanged and the caller should return this
                    // XML error instead. It carries the generic "GeneralAppLaunchError" id and no
                    // remedy hints.
                    errorResult = new XmlResult { Data = CreateErrorResult("GeneralAppLaunchError", null), ContentType = "application/vnd.obrotro.launchdata+xml" };
                }
            }
        }

        private static LaunchResultDto CreateSuccessfulIcaResult(IcaLaunchSuccessful icaLaunchSuccessful)
        {
            var details = new LaunchResultDetailDto
            {
                Ica = icaLaunchSuccessful.IcaFile,
            };
            // Logon tickets are protected only when present; otherwise LogonTickets stays unset in
            // the detail.
            var tickets = icaLaunchSuccessful.LogonTickets;
            if (tickets != null)
            {
                var ticketHelper = new TicketIntegrityHelper(null);
                details.LogonTickets = ticketHelper.CreateProtectedTicketValues(tickets);
            }

            var result = new LaunchResultDto
            {
                Status = LaunchResultDto.LaunchStatus.Success,
                ResultDetail = details
            };
            return result;
        }

        private static LaunchResultDto CreateSuccessfulRadeResult(RadeLaunchSuccessful radeLaunchSuccessful)
        {
            var result = new LaunchResultDto
            {
                Status = LaunchResultDto.LaunchStatus.Success,
                ResultDetail = new LaunchResultDetailDto { Rade = radeLaunchSuccessful.RadFile }
            };
            return result;
        }

        private static LaunchResultDto CreateErrorResult(LaunchFailed failed)
        {
            ErrorCodes.ConvertToAuthenticationException(failed.MessageKey);
            // The failure's message key becomes the error id and its remedy hints pass through
            // unchanged.
            return CreateErrorResult(failed.MessageKey, failed.RemedyHints);
        }

        /// <summary>
        /// Shared by the LaunchFailed path and the file fetch ticket failure path; only Status and
        /// the error detail are filled.
        /// </summary>
        private static LaunchResultDto CreateErrorResult(string errorId, List<string> remedyHints)
        {
            var result = new LaunchResultDto
            {
                Status = LaunchResultDto.LaunchStatus.Error,
                ResultDetail = new LaunchResultDetailDto
                {
                    Error = new ErrorDetail(errorId),
                    RemedyHints = remedyHints
                }
            };
            return result;
        }

        private static LaunchResultDto CreateRetryResult(LaunchDelayed delayed, IRouteResolver routeResolver, string controllerName)
        {
            // The retry URL always targets the LaunchIca action on the same controller that
            // handled the request.
            RouteValueDictionary routeValues = new RouteValueDictionary {{RouteValueUtilities.ControllerKey, controllerName}, {RouteValueUtilities.ActionKey, LaunchIcaAction}};
            if (!string.IsNullOrEmpty(delayed.RetryKey))
            {
                // The retry key is sanitised before it goes into the URL, and it is only added
                // when non-empty.
                routeValues[LaunchIcaRetryKey] = IdSanitiser.GetSanitisedId(delayed.RetryKey);
            }
            // For aggregated retries without a hint, retryKey is set to null. With a hint,
            // retryIdHint is added alongside any retryKey; for example, both retryKey and
            // retryIdHint appear in the URL.
            if (delayed.AggregatedResourceRetry)
            {
                if (string.IsNullOrEmpty(delayed.AggregatedResourceRetryIdHint))
                {
                    routeValues[LaunchIcaRetryKey] = null;
                }
                else
                {
                    routeValues[LaunchRetryIdHint] = IdSanitiser.GetSanitisedId(delayed.AggregatedResourceRetryIdHint);
                }
            }
            // After and Reason are copied from the delay; Url points back at LaunchIca through the
            // retry route.
            var retry = new RetryDetail
            {
                After = delayed.RetryHint,
                Reason = delayed.RetryReason,
                Url = routeResolver.ResolveRoute(routeValues, controllerName + "." + LaunchIcaAction + ".Retry")
            };
            var result = new LaunchResultDto
            {
                Status = LaunchResultDto.LaunchStatus.Retry,
                ResultDetail = new LaunchResultDetailDto { Retry = retry, RemedyHints = delayed.RemedyHints }
            };

            // A retry response carries remedy hints from the delay along with the retry detail.
            return result;
        }
    }
}
