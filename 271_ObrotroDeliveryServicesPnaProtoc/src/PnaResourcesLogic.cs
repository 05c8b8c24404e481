/*
 * Serves the PNAgent protocol operations of one request: resource enumeration, launch, machine
 * power-off and session reconnect. Each public entry point checks its argument, delegates to a
 * private worker and turns failures into PnaResourcesException error codes for the client. Every
 * worker first builds an IRequestWrapper from the shared access token, the detected client
 * address, the client data in the request and the controller's gateway state. The worker then
 * queries resources or sessions through that wrapper and applies the subscription checks where
 * they are enabled. Results are marshalled to UTF-8 XML by static protocol marshallers that all
 * instances share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Adaptors;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Customization;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Launch;
using Obrotro.DeliveryServices.ResourcesCommon.Models.MachinePowerOff;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WING.Adaptors;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.core;
using com.obrotro.wing.facadesupport;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using com.obrotro.xml.rt;
using NFuseProtocol;
using InternalAPI.MPSSourceApi;
using MachineControlProtocol;
using PNAgentProtocol;
using System.Threading.Tasks;
using com.obrotro.wing.core.xmlclient.transactions.machinecontrol;
using ServiceLocation = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    /// <summary>
    /// Holds the controller context, access token and detected client address of a single request,
    /// so an instance serves that request's calls only.
    /// </summary>
    public class PnaResourcesLogic
    {
        /// <summary>
        /// Error code thrown by both the resource and the session launch paths when no client type
        /// in the request is supported.
        /// </summary>
        public const string UnsupportedClientTypeError = "UnsupportedClientType";

        /// <summary>
        /// Case-insensitive set of the only scopes an enumeration request may force. The members
        /// are consts, so the fact that they are declared further down does not matter for
        /// initialization order.
        /// </summary>
        private static readonly HashSet<String> ValidScopes = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { prelaunchScope, anonymousPrelaunchScope };

        private static readonly Tracer tracer = TraceHelper.Tracer;

        /// <summary>
        /// Used when a launch request carries no ClientType at all, so a bare request is treated as
        /// an ICA launch.
        /// </summary>
        private static readonly string[] defaultClientTypes = new[] { ClientType.ICA_30.ToString() };

        private readonly ControllerContext controllerContext;
        /// <summary>
        /// Shared by every operation of this instance; the constructor writes the smartcard flag
        /// into this same token object.
        /// </summary>
        private readonly WingAccessToken webServerAccessToken;

        /// <summary>
        /// Address the caller observed for the client. Every device info records it before the
        /// client-supplied values are applied.
        /// </summary>
        private readonly string detectedClientAddress;

        /// <summary>
        /// Static and shared by all instances; both enumeration and session reconnect marshal their
        /// responses through it.
        /// </summary>
        private static readonly NFuseProtocolMarshaller nFuseProtocolMarshaller = new NFuseProtocolMarshaller(5, 8);

        private static readonly MachineControlProtocolMarshaller machineControlProtocolMarshaller = new MachineControlProtocolMarshaller(
            MachineControlDtd.currentVersionMajor,
            MachineControlDtd.currentVersionMinor);

        /// <summary>
        /// Maps the XML error id of a failed power-off to a PNA error code, using the default
        /// case-sensitive key comparison. Several ids collapse to one code, for example
        /// "no-machine" and "no-available-workstation" both give NoAvailableWorkstation. Ids
        /// without an entry fall back to CharlotteErrorOther in PerformDesktopControlAsync.
        /// </summary>
        private static readonly Dictionary<String, String> powerOffErrorLookup = new Dictionary<string, string>
        {
            { "no-available-workstation", "NoAvailableWorkstation" },
            { "no-machine", "NoAvailableWorkstation" },
            { "operation-in-progress", "OperationInProgress" },
            { "in-maintenance-mode", "WorkstationInMaintenance" },
            { "connection-refused", "WorkstationConnectionRefused" },
            { "not-permitted", "ResourceUnavailable" },
            { "not-supported", "ResourceUnavailable" },
            { "not-trusted", "ResourceUnavailable" },
            { "service-unavailable", "ResourceUnavailable" }, // Generic error
        };

        /// <summary>
        /// Subscription helper. Its SubscriptionsEnabled flag decides whether the launch and
        /// power-off paths run their subscription checks at all.
        /// </summary>
        private readonly PnaResourceSubscriptionUtilities subscriptionUtils;

        public PnaResourcesLogic(ControllerContext context, string detectedClientAddress, WingAccessToken accessToken, bool isSmartcard = false)
        {
            // Only the context is checked. The detected address may be null and is stored as
            // given.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            this.controllerContext = context;
            this.subscriptionUtils = new PnaResourceSubscriptionUtilities();
            this.detectedClientAddress = detectedClientAddress;
            this.webServerAccessToken = accessToken;
            // Sets the flag on the caller's token object itself rather than on a copy, so the
            // caller sees the change too.
            this.webServerAccessToken.IsSmartcard = isSmartcard;
        }

        /// <summary>
        /// Catch order matters: access-token and farm-unavailable failures get specific mappings,
        /// PnaResourcesException passes through unchanged with its own code, and anything else goes
        /// to the generic handler.
        /// </summary>
        public async Task<string> EnumerateAsync(TRequestAppData enumRequest)
        {
            if (enumRequest == null)
            {
                throw new ArgumentNullException("enumRequest");
            }

            try
            {
                return await EnumerateResourcesAsync(enumRequest);
            }
            catch (com.obrotro.wing.AccessTokenException ate)
            {
                throw PnaAccessTokenExceptionHelper.HandleException(ate, "enumerate");
            }
            catch (FarmUnavailableException ex)
            {
                tracer.WriteError("PnaResourcesLogic: enumeration FarmUnavailableException, no more to try");
                throw new PnaResourcesException("ResourceUnavailable", ex);
            }
            catch (PnaResourcesException resEx)
            {
                tracer.WriteError("PnaResourcesLogic: enumeration: {0}", resEx);
                // Rethrowing keeps the error code chosen deeper in the code, such as
                // CharlotteErrorCredentialsMustChange, instead of letting the generic handler
                // re-map it.
                throw; // Rethrow but don't wrap
            }
            catch (Exception ex)
            {
                throw PnaResourceUtilities.HandleException(ex, "enumerate");
            }
        }

        /// <summary>
        /// The pipeline runs request wrapper, then resource search, then the launchable filter by
        /// subscription, then the protocol-setting filter, then conversion, then UTF-8 marshalling.
        /// Each stage consumes the previous stage's output.
        /// </summary>
        private async Task<String> EnumerateResourcesAsync(TRequestAppData reqData)
        {
            tracer.WriteInformation("PnaResourcesLogic: enumerating");

            WingAccessToken token = webServerAccessToken;

            // An expired changeable password stops enumeration before any resource lookup. A null
            // token, or one of another type, skips this check.
            if (token != null && token.Token is ChangeablePasswordBasedAccessToken && ((ChangeablePasswordBasedAccessToken)token.Token).HasPasswordExpired)
            {
                throw new PnaResourcesException("CharlotteErrorCredentialsMustChange");
            }

            IRequestWrapper requestWrapper = GetRequestWrapper(reqData, token);

            var userData = PnaResourceUtilities.GetUserDataFromAccessToken(token);
            tracer.WriteInformation("PnaResourcesLogic: Enumerating for user '{0}'", userData);

            ResourcesEnumerationResult enumerationResults = await ResourceUtilities.FindResourcesAsync(requestWrapper);
            // Materialized with ToList so the filter below works on a fixed list.
            List<ResourceWrapper> launchableResources = subscriptionUtils.GetLaunchableResources(enumerationResults, userData, requestWrapper).ToList();
            // Filter resources based on the Protocol settings
            IEnumerable<ResourceWrapper> filteredResources = PnaResourceUtilities.FilterResources(reqData, requestWrapper, launchableResources);

            var marshallableResources = Converter.ConvertResourcesToResponseAppData(filteredResources, reqData);
            string result = nFuseProtocolMarshaller.MarshallMessageUTF8(marshallableResources);

            return result;
        }

        /// <summary>
        /// Customizations are applied after the launch directives are built. A failure inside
        /// ModifyIcaFile goes through the same catch blocks as a launch failure.
        /// </summary>
        public PnaLaunchDirectives GetLaunchDirectives(TPNAgentResourceRequest reqData)
        {
            if (reqData == null)
            {
                throw new ArgumentNullException("reqData");
            }

            try
            {
                PnaLaunchDirectives directives = GetLaunchDirectivesInternal(reqData);

                var customizationsManager = ServiceLocation.GetInstanceOrDefault<CustomizationsManager>();
                // If no CustomizationsManager is registered, the ICA directives are returned
                // unmodified.
                if (customizationsManager != null)
                {
                    directives.Directives = customizationsManager.ModifyIcaFile(directives.Directives);
                }

                return directives;
            }
            catch (PnaResourcesException)
            {
                // Caught first so that launch error codes such as AppRemoved are not rewrapped by
                // the generic handler below.
                throw; // just pass it on
            }
            catch (com.obrotro.wing.AccessTokenException ate)
            {
                throw PnaAccessTokenExceptionHelper.HandleException(ate, "launch");
            }
            catch (FarmUnavailableException ex)
            {
                tracer.WriteError("PnaResourcesLogic: launch FarmUnavailableException, no more to try");
                throw new PnaResourcesException("ResourceUnavailable", ex);
            }
            catch (Exception ex)
            {
                throw PnaResourceUtilities.HandleException(ex, "launch");
            }
        }

        /// <summary>
        /// The checks run in a fixed order: logon method, then session launch by HostId, then
        /// client type. A request with a HostId therefore never reaches the RADE or ICA resource
        /// paths.
        /// </summary>
        private PnaLaunchDirectives GetLaunchDirectivesInternal(TPNAgentResourceRequest reqData)
        {
            var allowedLogonMethod = GetAllowedLogonMethod();
            var logonMethod = reqData.LogonMethod ?? LogonMethodValue.prompt.ToString();
            // A missing LogonMethod counts as prompt; an unparsable value, or any value other
            // than the configured one, is rejected even if it names a real method.
            if (!EnumParser<LogonMethodValue>.TryParse(logonMethod, out var reqLogonMethod) || reqLogonMethod != allowedLogonMethod)
            {
                tracer.WriteError("PnaResourcesLogic: Invalid Logon method requested: '{0}' (supported value: '{1}')", reqData.LogonMethod, allowedLogonMethod);

                // (PnA returns "CharlotteErrorBadCredentials" when PS does not get User Credential as part of the Launch request"
                throw new PnaResourcesException("CharlotteErrorBadCredentials");
            }

            WingAccessToken token = webServerAccessToken;

            // The launch wrapper also takes its scope from the request's Scope cookie; see
            // GetRequestWrapperForLaunch.
            IRequestWrapper requestWrapper = GetRequestWrapperForLaunch(reqData, token);

            // A HostId marks a launch into an existing session, so the Resource value is looked up
            // as a session id rather than an application id.
            if (reqData.HostId != null)
            {
                return GetSessionLaunchDirectives(reqData, requestWrapper);
            }

            var clientTypes = reqData.ClientType ?? defaultClientTypes;

            // RADE is tested before ICA_30, so a request listing both client types, such as
            // {"ICA_30","RADE"}, takes the RADE path.
            if (clientTypes.Contains(ClientType.RADE.ToString()))
            {
                return GetResourceRadeLaunchDirectives(reqData, token, requestWrapper);
            }

            if (clientTypes.Contains(ClientType.ICA_30.ToString()))
            {
                return GetResourceIcaLaunchDirectives(reqData, token, requestWrapper);
            }

            tracer.WriteError("PnaResourcesLogic: requested launch type not recognized {0}", clientTypes.ToArrayString(","));
            throw new PnaResourcesException(UnsupportedClientTypeError);
        }

        /// <summary>
        /// Resolves the resource by the request's Resource value and checks its subscription only
        /// when subscriptions are enabled. It then hands the launch settings to the RADE launch
        /// along with the controller context.
        /// </summary>
        private PnaLaunchDirectives GetResourceRadeLaunchDirectives(TPNAgentResourceRequest reqData, WingAccessToken token, IRequestWrapper requestWrapper)
        {
            ResourceWrapper resource = PnaResourceUtilities.GetResource(requestWrapper, reqData.Resource);
            if (subscriptionUtils.SubscriptionsEnabled)
            {
                var userData = PnaResourceUtilities.GetUserDataFromAccessToken(token);
                subscriptionUtils.VerifyResourceHasSubscriptionIfRequired(resource, userData, requestWrapper);
            }

            LaunchSettings launchSettings = Converter.GetLaunchSettings(requestWrapper, reqData);
            return PnaResourceUtilities.DoRadeLaunch(controllerContext, requestWrapper, resource, launchSettings);
        }

        private PnaLaunchDirectives GetResourceIcaLaunchDirectives(TPNAgentResourceRequest reqData, WingAccessToken token, IRequestWrapper requestWrapper)
        {
            // Need to do multi-site validation when multi-site enabled
            string resource = PnaResourceIdUtilities.GetStoreFrontResourceId(reqData.Resource);
            // An id that cannot be extracted is reported as AppRemoved, the same code used below
            // when the multi-site launch fails.
            if (string.IsNullOrEmpty(resource))
            {
                tracer.WriteWarning("PnaResourcesLogic: Failed to find valid id in launch request Resource value '{0}'", reqData.Resource);
                // (PnA returns "AppRemoved" when the app id is unrecognized, despite no app being 'removed')
                throw new PnaResourcesException("AppRemoved");
            }

            LaunchSettings launchSettings = Converter.GetLaunchSettings(requestWrapper, reqData);
            // The retry key is null and the launchability callback is IsLaunchable, so every
            // candidate resource gets the subscription check as the best-result search considers
            // it.
            var launchBestResultDetail = LaunchUtilities.IcaLaunchBestResult(requestWrapper, resource, launchSettings, retryKey: null, isLaunchable: r => IsLaunchable(requestWrapper, r, token));

            // Any status other than a real launch result is reported to the client as AppRemoved.
            if (launchBestResultDetail.LaunchBestResultStatus != LaunchUtilities.LaunchBestResultStatus.LaunchResult)
            {
                tracer.WriteWarning("PnaResourcesLogic: Multi-site launch failure status: {0}", launchBestResultDetail);

                throw new PnaResourcesException("AppRemoved");
            }

            return PnaResourceUtilities.ConvertToIcaLaunchDirectives(launchBestResultDetail.LaunchResult);
        }

        /// <summary>
        /// Returns true whenever the subscription verification returns normally and never returns
        /// false, so any rejection of a resource has to come from that call.
        /// </summary>
        private bool IsLaunchable(IRequestWrapper requestWrapper, ResourceWrapper resource, WingAccessToken token)
        {
            if (subscriptionUtils.SubscriptionsEnabled)
            {
                var userData = PnaResourceUtilities.GetUserDataFromAccessToken(token);
                subscriptionUtils.VerifyResourceHasSubscriptionIfRequired(resource, userData, requestWrapper);
            }

            return true;
        }

        /// <summary>
        /// Looks the session up with active sessions included. It makes up to five attempts and
        /// blocks the thread for 5000 ms after each miss, so the worst case is five lookups and
        /// five waits, about 25 seconds.
        /// </summary>
        private static PnaLaunchDirectives GetSessionLaunchDirectives(TPNAgentResourceRequest reqData, IRequestWrapper requestWrapper)
        {
            // Retry to find desktop session
            var sessionParam = new ResourcesCommon.Models.SessionParameters.SessionParameters
            {
                IncludeActiveSessions = true,
            };

            ResourceWrapper session = null;
            for (int i = 0; i < 5; i++)
            {
                session = SessionUtilities
                    .FindSessionById(requestWrapper, reqData.Resource, sessionParam);

                if (session != null)
                {
                    tracer.WriteWarning("PnaResourcesLogic: session with id: {0} found", reqData.Resource);
                    break;
                }

                tracer.WriteWarning("PnaResourcesLogic: Failed to find session with id: {0}, try again...", reqData.Resource);

                System.Threading.Thread.Sleep(5000);
            }

            // After five misses the client gets the generic ResourceUnavailable code, not a
            // session-specific one.
            if (session == null)
            {
                tracer.WriteWarning("PnaResourcesLogic: Failed to find session with id: {0}.", reqData.Resource);

                // this is covered by the case where the session is not launchable, we return a generic resource error
                throw new PnaResourcesException("ResourceUnavailable");
            }

            LaunchSettings launchSettings = Converter.GetLaunchSettings(requestWrapper, reqData);

            var clientTypes = reqData.ClientType ?? defaultClientTypes;

            // Unlike resource launches, session launches accept only ICA_30. A request that lists
            // only RADE is rejected here as unsupported.
            if (clientTypes.Contains(ClientType.ICA_30.ToString()))
            {
                return PnaResourceUtilities.DoIcaLaunch(requestWrapper, session, launchSettings);
            }

            tracer.WriteError("PnaResourcesLogic: requested launch type not recognized {0}", clientTypes.ToArrayString(","));
            throw new PnaResourcesException(UnsupportedClientTypeError);
        }

        /// <summary>
        /// Uses the same exception mapping as launch: PnaResourcesException passes through, token
        /// and farm failures are mapped, and the rest goes to the generic handler.
        /// </summary>
        public async Task<string> DesktopControlAsync(TRequestPowerOffMachine reqData)
        {
            if (reqData == null)
            {
                throw new ArgumentNullException("reqData");
            }

            try
            {
                return await PerformDesktopControlAsync(reqData);
            }
            catch (PnaResourcesException)
            {
                throw; // just pass it on
            }
            catch (com.obrotro.wing.AccessTokenException ate)
            {
                throw PnaAccessTokenExceptionHelper.HandleException(ate, "desktop control");
            }
            catch (FarmUnavailableException ex)
            {
                tracer.WriteError("PnaResourcesLogic: desktop control FarmUnavailableException, no more to try");
                throw new PnaResourcesException("ResourceUnavailable", ex);
            }
            catch (Exception ex)
            {
                throw PnaResourceUtilities.HandleException(ex, "desktop control");
            }
        }

        /// <summary>
        /// Narrows the resources for the machine name in two passes, first dropping unsubscribed
        /// ones and then those that cannot be powered off. It then powers off whatever is left and
        /// maps the combined result to a response or an error code.
        /// </summary>
        private async Task<string> PerformDesktopControlAsync(TRequestPowerOffMachine reqData)
        {
            tracer.WriteInformation("PnaResourcesLogic: performing desktop control operation");

            WingAccessToken token = webServerAccessToken;

            // The request wrapper gets no device id, and the address is unwrapped from the
            // MachineControl protocol type.
            var requestWrapper = GetRequestWrapper(token, GetAddressString(reqData.ClientAddress), reqData.ClientName);
            string id = reqData.MachineName;

            // Get all resources for the id; multi-site will only return one, but workspace control may return multiple.
            // Note: This is acceptable, but be aware in the future that extremely large farms may suffer perf issues when returning
            //       sessions for this reason.
            var resources = await PnaResourceUtilities.GetAllResourcesForIdAsync(requestWrapper, id);

            // Apply subscription check where needed
            if (subscriptionUtils.SubscriptionsEnabled)
            {
                var userData = PnaResourceUtilities.GetUserDataFromAccessToken(token);
                // Removes unsubscribed resources from the list in place through the ref parameter
                // and keeps them apart only so they can be logged.
                var subscriptionFailures = FindFilterFailures(ref resources, r => !subscriptionUtils.ResourceHasSubscriptionIfRequired(r, userData, requestWrapper));
                if (subscriptionFailures.Any())
                {
                    tracer.WriteWarning("Ignoring Machine Power-Off request for unsubscribed resources: '{0}'", id);
                }

                // Check we have some subscribed resources left
                if (!resources.Any())
                {
                    throw new PnaResourcesException("AppRemoved");
                }
            }

            // Check we have some resources that can support the power-off operation
            var machinePowerOffFailures = FindFilterFailures(ref resources, r => !MachineControlUtilities.SupportsMachinePowerOff(r.Resource));
            // ResourceUnavailable is thrown only when some resources were dropped and none remain.
            // A lookup that returned an empty list produces no failures, so that list reaches
            // PowerOffAllAsync unchanged.
            if (machinePowerOffFailures.Any())
            {
                tracer.WriteWarning("Machine Power-Off request for resource that does not support that operation: '{0}'", id);
                if (!resources.Any())
                {
                    throw new PnaResourcesException("ResourceUnavailable");
                }
            }

            // Perform the power-off operations
            MachinePowerOffResult result = await MachineControlUtilities.PowerOffAllAsync(requestWrapper, resources,
                new MachinePowerOffSettings { ClientName = reqData.ClientName, ClientAddress = GetAddressString(reqData.ClientAddress) });
            // Success returns an empty marshalled power-off response. Unavailable and any unknown
            // result type both give ResourceUnavailable, while Failed is translated through
            // powerOffErrorLookup.
            switch (result.PowerOffResultType)
            {
                case MachinePowerOffResult.ResultType.Success:
                    return machineControlProtocolMarshaller.MarshallMessageUTF8(new TResponsePowerOffMachine());

                case MachinePowerOffResult.ResultType.Unavailable:
                    throw new PnaResourcesException("ResourceUnavailable");

                case MachinePowerOffResult.ResultType.Failed:
                    tracer.WriteError("PnaResourcesLogic: desktop control failed: {0}", result.ErrorId);
                    var mappedError = powerOffErrorLookup.GetOrDefault(result.XmlErrorId) ?? "CharlotteErrorOther";
                    throw new PnaResourcesException(mappedError);

                default:
                    tracer.WriteError("PnaResourcesLogic: desktop control returned unexpected result type: {0}", result.GetType().FullName);
                    throw new PnaResourcesException("ResourceUnavailable");
            }
        }

        /// <summary>
        /// Splits a list in two: it returns the items matching the failure predicate and replaces
        /// the caller's list with the rest. Because Except has set semantics, duplicate entries in
        /// the kept list are collapsed to one. For example, with {a,b,a,c} where b fails, the
        /// result is {b} and the caller's list becomes {a,c}.
        /// </summary>
        private List<T> FindFilterFailures<T>(ref IList<T> original, Predicate<T> failureFilter)
        {
            var failed = original.Where(v => failureFilter(v)).ToList();
            original = original.Except(failed).ToList();
            return failed;
        }

        /// <summary>
        /// Uses the same exception mapping as the other public operations, so any error code set by
        /// PerformSessionReconnect reaches the client unchanged.
        /// </summary>
        public async Task<string> SessionReconnect(TRequestReconnectSessionData reqData)
        {
            if (reqData == null)
            {
                throw new ArgumentNullException("reqData");
            }

            try
            {
                return await PerformSessionReconnect(reqData);
            }
            catch (PnaResourcesException)
            {
                throw; // just pass it on
            }
            catch (com.obrotro.wing.AccessTokenException ate)
            {
                throw PnaAccessTokenExceptionHelper.HandleException(ate, "session reconnect");
            }
            catch (FarmUnavailableException ex)
            {
                tracer.WriteError("PnaResourcesLogic: session reconnect FarmUnavailableException, no more to try");
                throw new PnaResourcesException("ResourceUnavailable", ex);
            }
            catch (Exception ex)
            {
                throw PnaResourceUtilities.HandleException(ex, "session reconnect");
            }
        }

        private async Task<String> PerformSessionReconnect(TRequestReconnectSessionData reqData)
        {
            tracer.WriteInformation("PnaResourcesLogic: performing reconnect sessions operation");

            WingAccessToken token = webServerAccessToken;
            // Uses DeviceId when it is non-empty and otherwise falls back to ClientName, so (null,
            // "pc1") gives "pc1". If both are empty the device id is null.
            var deviceId = GetFirstNonEmptyValue(reqData.DeviceId, reqData.ClientName);
            // Passes no supplied client address, so the device info carries only the address
            // detected by the caller.
            var requestWrapper = GetRequestWrapper(token, null, reqData.ClientName, deviceId);

            // Active sessions are included if any listed session type equals "active" ignoring
            // case. For example, {"Disconnected","ACTIVE"} gives true.
            bool includeActive = reqData.SessionType.Any(sessionType => sessionType.EqualsIgnoreCase("active"));
            var sessionParam = new ResourcesCommon.Models.SessionParameters.SessionParameters
            {
                IncludeActiveSessions = includeActive,
            };

            try
            {
                var sessionsResult = await SessionUtilities.FindSessionsAsync(requestWrapper, sessionParam);

                // Every found session becomes one app data entry, and all of them go into a single
                // app data set in the response.
                var appDataList = sessionsResult.Resources.Select(ConvertSessionResourceToAppData).ToList();
                var outAppData = new TAppDataSet()
                {
                    AppDataList = appDataList,
                };
                var output = new TResponseReconnectSessionData
                {
                    AppDataSet = new[] { outAppData },
                };

                return nFuseProtocolMarshaller.MarshallMessageUTF8(output);
            }
            catch (Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.FarmUnavailableException)
            {
                // The farm failure is rethrown as ResourceUnavailable without the original
                // exception attached as the inner one.
                throw new PnaResourcesException("ResourceUnavailable");
            }
        }

        /// <summary>
        /// Returns the first value that is neither null nor empty. It returns null when every value
        /// is empty or when the array itself is null.
        /// </summary>
        private static string GetFirstNonEmptyValue(params string[] values)
        {
            return values?.FirstOrDefault(value => !string.IsNullOrEmpty(value));
        }

        /// <summary>
        /// Type, data type and client type are fixed strings. Only the id, server type, host id and
        /// session id come from the session itself.
        /// </summary>
        private static TAppData ConvertSessionResourceToAppData(Resource session)
        {
            return new TAppData
            {
                type = "session",
                InName = session.GetId(),
                DataType = new TDataType() { value = "session" },
                ClientType = new[] { "ica30" },
                ServerType = session.GetServerType(),
                HostId = new NFuseProtocol.THostId() { type = session.GetHostIdType(), HostId = session.GetHostId() },
                SessionId = session.GetSessionId(),
            };
        }

        /// <summary>
        /// Exactly one logon method is allowed at a time; GetLaunchDirectivesInternal rejects every
        /// other method, including valid ones.
        /// </summary>
        private static LogonMethodValue GetAllowedLogonMethod()
        {
            var resourcesConfig = ServiceLocation.GetInstanceOrDefault<PnaResourcesSection>();
            // prompt is the default when no configuration section is registered or it sets no
            // logon method.
            return resourcesConfig?.LogonMethod ?? LogonMethodValue.prompt;
        }

        /// <summary>
        /// Name of the client cookie that GetLaunchDirectives inspects to set a prelaunch scope on
        /// launch requests.
        /// </summary>
        internal const string scopeCookieName = "Scope";
        private const string prelaunchScope = "$PRELAUNCH$";
        private const string anonymousPrelaunchScope = "$ANONYMOUS_PRELAUNCH$";

        /// <summary>
        /// Returns a new <see cref="IRequestWrapper"/> based on the supplied web server access token, using all the
        /// information in the supplied request data to build a device info object; the request is also tweaked based on the
        /// Obrotro.Web cookies present in this request.
        /// </summary>
        /// <param name="reqData">The data that has been sent in the request from the client.</param>
        /// <param name="token">The web server's access token, which may or may not contain an identifier for the
        /// authenticated user.</param>
        /// <returns>A new <see cref="IRequestWrapper"/> for issuing requests to the resources service.</returns>
        public IRequestWrapper GetRequestWrapperForLaunch(TPNAgentResourceRequest reqData, WingAccessToken token)
        {
            // Passes the client name as both the name and the device id, and marks the wrapper as
            // a launch request. The address is passed as the request gives it, with no unwrapping.
            var requestWrapper = GetRequestWrapper(token, reqData.ClientAddress, reqData.ClientName, reqData.ClientName, true);

            var clientCookies = reqData.ClientCookie;
            if (clientCookies != null)
            {
                foreach (var cookie in clientCookies)
                {
                    // Only a cookie named Scope with one of the two prelaunch values
                    // (case-insensitive) changes the scope; other values are ignored. If several
                    // such cookies match, the last one processed wins. The canonical constant is
                    // set, so "$prelaunch$" becomes "$PRELAUNCH$".
                    if (cookie.name.Equals(scopeCookieName, StringComparison.OrdinalIgnoreCase))
                    {
                        if (cookie.ClientCookie.Equals(prelaunchScope, StringComparison.OrdinalIgnoreCase))
                        {
                            requestWrapper.SetScope(prelaunchScope);
                        }
                        else if (cookie.ClientCookie.Equals(anonymousPrelaunchScope, StringComparison.OrdinalIgnoreCase))
                        {
                            requestWrapper.SetScope(anonymousPrelaunchScope);
                        }
                    }
                }
            }

            return requestWrapper;
        }

        /// <summary>
        /// Returns a new <see cref="IRequestWrapper"/> based on the supplied web server access token, using the
        /// client address and name in the supplied request data to build a device info object; the scope is
        /// set from the request when it is a valid prelaunch scope.
        /// </summary>
        /// <param name="reqData">The data that has been sent in the request from the client.</param>
        /// <param name="token">The web server's access token, which may or may not contain an identifier for the
        /// authenticated user.</param>
        /// <returns>A new <see cref="IRequestWrapper"/> for issuing requests to the resources service.</returns>
        public IRequestWrapper GetRequestWrapper(TRequestAppData reqData, WingAccessToken token)
        {
            var requestWrapper = GetRequestWrapper(token, GetAddressString(reqData.ClientAddress), reqData.ClientName);

            // Force the scope appropriately
            var scope = reqData.Scope?.Scope;
            // Only the two prelaunch scopes are accepted here, and the request's own spelling of
            // the scope is passed on rather than the constant's. Any other scope leaves the
            // wrapper's default in place.
            if (scope != null && ValidScopes.Contains(scope))
            {
                requestWrapper.SetScope(scope);
            }

            return requestWrapper;
        }

        /// <summary>
        /// Returns a new <see cref="IRequestWrapper"/> based on the supplied web server access token, with a <see cref="DeviceInfo"/>
        /// based on arguments provided
        /// </summary>
        /// <param name="token">The web server's access token, which may or may not contain an identifier for the
        /// authenticated user.</param>
        /// <param name="suppliedClientAddress">Client address supplied in the request</param>
        /// <param name="clientName">Client name supplied in the request</param>
        /// <returns>A new <see cref="IRequestWrapper"/> for issuing requests to the resources service.</returns>
        public IRequestWrapper GetRequestWrapper(WingAccessToken token, string suppliedClientAddress, string clientName, string deviceId = null, bool isLaunchRequest = false)
        {
            // The detected address is recorded before the client-supplied address, name and device
            // id, and a new device info is built on every call.
            DeviceInfoImpl deviceInfo = new DeviceInfoImpl();
            deviceInfo.UpdateWithDetectedClientAddress(this.detectedClientAddress);
            deviceInfo.UpdateWithSuppliedClientData(suppliedClientAddress, clientName, deviceId);

            // GetInstance is used rather than GetInstanceOrDefault, so a wrapper factory must be
            // registered for any operation to run.
            var factory = ServiceLocation.GetInstance<IRequestWrapperFactory>();
            var requestWrapper = factory.Create(token, deviceInfo, GetGatewayState(), isLaunchRequest);
            return requestWrapper;
        }

        private GatewayState GetGatewayState()
        {
            // Gives null when the controller does not hold gateway state, and also when the
            // holder's GatewayState is null. The factory receives that null in both cases.
            if (!(controllerContext.Controller is IGatewayStateHolder))
            {
                tracer.WriteWarning("PnaResourcesLogic: Controller doesn't handle GatewayState specified for request");
                return null;
            }

            var gatewayState = ((IGatewayStateHolder)controllerContext.Controller).GatewayState;
            tracer.WriteInformation("PnaResourcesLogic: GatewayState found for request: '{0}'", (gatewayState != null) ? gatewayState.Name : "(None)");
            return gatewayState;
        }

        /// <summary>
        /// The NFuse and MachineControl protocols each define their own client address type, so
        /// each needs its own overload. Both map a missing address to null.
        /// </summary>
        private string GetAddressString(NFuseProtocol.TClientAddress clientAddress)
        {
            if (clientAddress == null)
            {
                return null;
            }

            return clientAddress.ClientAddress;
        }

        /// <summary>
        /// The MachineControl twin of the overload above, used by the power-off path. A null
        /// address again becomes null.
        /// </summary>
        private string GetAddressString(MachineControlProtocol.TClientAddress clientAddress)
        {
            if (clientAddress == null)
            {
                return null;
            }

            return clientAddress.ClientAddress;
        }
    }
}
