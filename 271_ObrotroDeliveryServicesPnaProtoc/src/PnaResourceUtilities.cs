/*
 * Supports the PNA request handlers by filtering and trimming resource lists, choosing icons,
 * turning launch outcomes into reply payloads and building access tokens from request credentials.
 * Resource filtering runs in a fixed order: resources from an AppController farm are dropped, then
 * app names are matched, then client types, and each surviving resource has its attributes pruned
 * and a Scope client cookie added. Launch helpers return ICA or RADE directives only on success;
 * every other outcome, like every credential or lookup failure, is reported by throwing a
 * PnaResourcesException that carries a message key. Token helpers first check the request against
 * the configured logon method, read through service location. State shared across calls is limited
 * to the static tracer, the read-only launch error map and the replaceable authenticator delegate.
 */
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.types;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Authentication;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Launch;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.Security;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.WING;
using Obrotro.DeliveryServices.WING.Adaptors;
using InternalAPI.MPSSourceApi;
using NFuseProtocol;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using ServiceLocation = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    /// <summary>
    /// Utility functions for the Pna request handlers
    /// </summary>
    public class PnaResourceUtilities
    {
        private static readonly Tracer tracer = TraceHelper.Tracer;

        /// <summary>
        /// Both content types below are the bare MIME type with a UTF-8 charset suffix, so the
        /// header sent matches the payload encoding.
        /// </summary>
        public static readonly String IcaMimeType = "application/x-ica";
        public static readonly String IcaContentType = IcaMimeType + "; charset=UTF-8";

        public static readonly String RadeMimeType = "application/x-ctxrade";
        public static readonly String RadeContentType = RadeMimeType + "; charset=UTF-8";

        /// <summary>
        /// The route is resolved from this action and controller pair, and the combined hint reads
        /// "RadeService.RadeService".
        /// </summary>
        private const string RadeServiceAction = "RadeService";    // This matches the control.method
        private const string RadeServiceController = "RadeService";  // This matches the real control
        private const string RadeServiceActionHint = RadeServiceController + "." + RadeServiceAction;

        /// <summary>
        /// Compared ordinally, so case must match, in client type filtering; FilterAttributes
        /// compares the same "all" string ignoring case.
        /// </summary>
        private const string ClientTypeAllString = "all";
        private const string ClientTypeContentString = "content";

        /// <summary>
        /// Ordinal keys, so the lookup is case-sensitive; GetLaunchError turns any key not listed
        /// here into the generic "CharlotteErrorOther" key.
        /// </summary>
        private static readonly Dictionary<string, string> launchErrorsMap =
            new Dictionary<string, string>(StringComparer.Ordinal)
            {
                {"CredentialsMustChange", "CharlotteErrorCredentialsMustChange"},
                {"InvalidCredentials", "CharlotteErrorBadCredentials"},
                {"InvalidLogonHours", "CharlotteErrorInvalidLogonHours"},
                {"CredentialsExpired", "CharlotteErrorCredentialsExpired"},
                {"AccountLockedOut", "CharlotteErrorAccountLockedOut"},
                {"AccountDisabled", "CharlotteErrorAccountDisabled"},
                {"AppRemoved", "AppRemoved"},
                {"ResourceError", "ResourceUnavailable"},
                {"NoMoreActiveSessions", "ActiveSessionLimitReached"},
                {"CouldNotConnectToWorkstation", "WorkstationConnectionRefused"},
                {"UnavailableDesktop", "NoAvailableWorkstation"},
                {"WorkstationInMaintenance", "WorkstationInMaintenance"}
            };

        // Hookable authenticator
        private static Func<string, string, string, PnaAuthenticationResult>
            authenticator = Authenticate;

        // static constructor - hook authenticator to reset in test code
        static PnaResourceUtilities()
        {
            // Assigns the field initializer's value again, so the delegate starts as Authenticate
            // either way.
            ResetAuthenticator();
        }

        /// <summary>
        /// Writes the exception and its whole InnerException chain to the error trace, then
        /// returns, rather than throws, a PnaResourcesException with the generic
        /// "CharlotteErrorOther" key, so callers must throw the result themselves.
        /// </summary>
        public static PnaResourcesException HandleException(Exception gex, String method)
        {
            tracer.WriteError("PnaResourceUtilities: {0} {1} : {2}\n{3}", method,
                gex.GetType().FullName, gex.Message, gex.StackTrace);

            // if the exception has InnerExceptions then log those
            for (var e = gex.InnerException; e != null; e = e.InnerException)
            {
                tracer.WriteError("PnaResourcesLogic: {0} Exception cause:\n{1} : {2}\n{3}", method,
                    e.GetType().FullName, e.Message, e.StackTrace);
            }

            // Only the generic key leaves this method; type, message and stack details stay in the
            // trace.
            return new PnaResourcesException("CharlotteErrorOther");
        }

        /// <summary>
        /// Returns a new list holding the same ResourceWrapper objects, so the attribute removal
        /// and cookie addition below also change the wrappers in the caller's list, including ones
        /// that were filtered out only after mutation would not happen since mutation runs on
        /// accepted resources alone.
        /// </summary>
        public static IEnumerable<ResourceWrapper> FilterResources(TRequestAppData reqData,
            IRequestWrapper requestWrapper, List<ResourceWrapper> resources)
        {
            tracer.WriteInformation("PnaResourcesLogic: filtering resources against request");

            // remove resources which cannot be processed by PNA protocol
            resources = FilterByFarmType(resources).ToList();

            // filter on app name
            var appNameFilter = CreateAppNameFilter(reqData);
            // Each Filter call builds a fresh list, so later filters see only what earlier ones
            // kept; the app name filter passes everything when the request names no apps.
            var acceptedResources = Filter(resources, appNameFilter, "appName");

            // filter on client type and add to access constraints
            var clientTypeFilter = CreateClientTypeFilter(reqData);
            // An empty or missing client type list in the request makes this filter reject
            // everything, so the result is empty in that case.
            acceptedResources = Filter(acceptedResources, clientTypeFilter, "clientType");

            // we return all resource attributes and have no means of requesting optional ones
            // apply attribute filtering if desired details request is present
            foreach (var resource in acceptedResources)
            {
                // Mutates the resource's attribute set in place; see FilterAttributes for what
                // survives.
                FilterAttributes(reqData, resource);

                // store user Scope location in Cookie clientCookie attribute
                // this will make it available for PNA request proxying
                AddScopeClientCookie(requestWrapper, resource);
            }

            // Count() is cheap here because acceptedResources is a List, and the check avoids
            // formatting when info tracing is off.
            if (tracer.TraceInfo)
                tracer.WriteInformation("PnaResourcesLogic: enumeration returned {0} filtered resources",acceptedResources.Count());

            return acceptedResources;
        }

        /// <summary>
        /// Deferred Where; FilterResources materialises it with ToList before it is reused.
        /// </summary>
        private static IEnumerable<ResourceWrapper> FilterByFarmType(IEnumerable<ResourceWrapper> resources)
        {
            return resources.Where(rw => HasValidFarmType(rw.Resource));
        }

        /// <summary>
        /// Resources whose source type equals FarmType.AppController are excluded; every other
        /// type, including an unknown one, is kept.
        /// </summary>
        private static bool HasValidFarmType(com.obrotro.wing.core.Resource resource)
        {
            var typeOfSource = resource.GetTypeOfSource();
            return !FarmType.AppController.Equals(typeOfSource);
        }

        /// <summary>
        /// Create a resource filter function which filters resources based on the list of client types accepted
        /// in the PNA request.
        /// </summary>
        /// <param name="reqData">The PNA application request data that contains the client types</param>
        /// <returns>An instance of the Predicate function type that filters resources</returns>
        private static Predicate<ResourceWrapper> CreateClientTypeFilter(TRequestAppData reqData)
        {
            // Order matters: null or empty means nothing passes, an exact ordinal "all" anywhere
            // in the list means everything passes, and only otherwise are individual types
            // matched.
            if (reqData == null)
            {
                throw new ArgumentNullException("reqData");
            }
            var requestedClientTypes = reqData.ClientType;
            if (tracer.TraceVerbose)
                tracer.WriteVerbose("PnaResourcesLogic: Generating filter for attributes based on client types: {0}",
                    requestedClientTypes.ToArrayString());
            if (requestedClientTypes.IsNullOrEmpty())
            {
                // no clients types = none pass
                tracer.WriteVerbose("PnaResourcesLogic: None pass filter");
                return resource => false;
            }
            if (requestedClientTypes.Any(clientType => ClientTypeAllString.Equals(clientType, StringComparison.Ordinal)))
            {
                // All means all pass
                tracer.WriteVerbose("PnaResourcesLogic: All pass filter");
                return resource => true;
            }
            // Goes to the overload taking the raw strings, which parses, validates and
            // de-duplicates them.
            return CreateClientTypeFilter(requestedClientTypes);
        }

        /// <summary>
        /// Strings are parsed with ClientType.fromString, kept when IsValidClientType accepts them,
        /// turned back to strings and de-duplicated; "content" among the kept strings lets
        /// documents through.
        /// </summary>
        private static Predicate<ResourceWrapper> CreateClientTypeFilter(IEnumerable<string> requestedClientTypes)
        {
            if (requestedClientTypes == null)
            {
                throw new ArgumentNullException("requestedClientTypes");
            }

            // the requested types that we accept - these get matched against the client types for each resource
            var clientTypes = requestedClientTypes
                .Select(ClientType.fromString) // from java - allows Custom client types
                .Where(IsValidClientType) // All is currently the only accepted custom client type
                .Select(type => type.ToString())
                .Distinct()
                .ToList();

            // Computed once when the filter is built, not per resource.
            var documentsAccepted = IsDocumentAccepted(clientTypes);

            if (tracer.TraceVerbose)
                tracer.WriteVerbose("PnaResourcesLogic: Creating filter for client types {0} DocumentsAccepted:{1}",
                    clientTypes.ToArrayString(), documentsAccepted);

            // closure over client types
            // convert arg to ResourceWrapper and check arg against types
            return resource =>
                ResourceMatchesClientTypes(resource, new HashSet<string>(clientTypes), documentsAccepted);
        }

        /// <summary>
        /// Documents pass only if "content" was accepted; applications and desktops pass only if
        /// one of their client types is in the set; any other resource type is rejected.
        /// </summary>
        private static bool ResourceMatchesClientTypes(ResourceWrapper resource, HashSet<string> clientTypes,
            bool documentsAccepted)
        {
            return (IsDocument(resource) && documentsAccepted) ||
                (IsApplication(resource) && IsClientTypeAccepted(resource, clientTypes));
        }

        /// <summary>
        /// reqData must not be null. Returns an empty list when DesiredIconData is null, which
        /// CreateIconFilter turns into a filter that rejects every icon.
        /// </summary>
        internal static List<DesiredIcon> GetDesiredIconTypes(TRequestAppData reqData)
        {
            var desiredIcons = reqData.DesiredIconData != null ? reqData.DesiredIconData.Select(GetDesiredIconType).ToList() : new List<DesiredIcon>();

            tracer.WriteVerbose("PnaResourcesLogic: Icon data required?: {0}", reqData.DesiredIconData != null);
            return desiredIcons;
        }

        /// <summary>
        /// Size and bpp are set only when the string parses as an int; otherwise they stay unset
        /// and PassesIconFilter does not constrain on them. Example: size "32" with bpp "x" gives
        /// Size 32 and no Bpp, so any 32-pixel icon of any depth matches.
        /// </summary>
        private static DesiredIcon GetDesiredIconType(TDesiredIconData desired)
        {
            DesiredIcon icon = new DesiredIcon { Format = desired.format };

            int size;
            if (!String.IsNullOrEmpty(desired.size) && int.TryParse(desired.size, out size))
            {
                icon.Size = size;
            }

            int bpp;
            if (!String.IsNullOrEmpty(desired.bpp) && int.TryParse(desired.bpp, out bpp))
            {
                icon.Bpp = bpp;
            }

            if (tracer.TraceVerbose)
            {
                tracer.WriteVerbose("PnaResourcesLogic: desired icon size: {0} bpp: {1} format: {2}", icon.Size, icon.Bpp, icon.Format);
            }

            return icon;
        }

        /// <summary>
        /// Null is rejected; types that ClientType.IsApplicationClientType does not flag are kept,
        /// and flagged ones are kept only when their string form is exactly "all" or "content".
        /// </summary>
        private static bool IsValidClientType(ClientType type)
        {
            return type != null && (!ClientType.IsApplicationClientType(type) ||
                                    type.ToString().Equals(ClientTypeAllString, StringComparison.Ordinal) ||
                                    type.ToString().Equals(ClientTypeContentString, StringComparison.Ordinal));
        }

        /// <summary>
        /// Does nothing when the request has no scope; otherwise appends a Scope cookie with the
        /// "next" argument after any cookies already on the resource, creating the array when there
        /// were none.
        /// </summary>
        private static void AddScopeClientCookie(IRequestWrapper wrapper, ResourceWrapper resource)
        {
            var scope = wrapper.GetScope();
            if (scope != null)
            {
                var newCookies = new[]
                {
                    new ClientCookie("Scope", scope, "next")
                };

                var oldCookies = resource.Resource.GetClientCookies();
                // Concat keeps the existing cookies first, and ToArray gives SetClientCookies a
                // fresh array.
                oldCookies = oldCookies == null ? newCookies : oldCookies.Concat(newCookies).ToArray();

                resource.Resource.SetClientCookies(oldCookies);
            }
        }

        /// <summary>
        /// An icon passes when it matches at least one desired icon; no desired icons means no icon
        /// passes.
        /// </summary>
        internal static Func<Icon, bool> CreateIconFilter(TRequestAppData reqData)
        {
            var desiredIcons = GetDesiredIconTypes(reqData);

            // If this is true, the request has explicitly looking for an icon, but we do not recognised
            // what it's asking for (e.g. a format we do not support).  In this case, the Java web UI will
            // not have supplied any icon data info, so we should return no icons
            if (!desiredIcons.IsNullOrEmpty())
            {
                return icon => PassesIconFilter(icon, desiredIcons);
            }
            return icon => false;
        }

        /// <summary>
        /// Any over desiredIcons, so an empty sequence returns false.
        /// </summary>
        internal static bool PassesIconFilter(Icon icon, IEnumerable<DesiredIcon> desiredIcons)
        {
            return desiredIcons.Any(desired => PassesIconFilter(icon, desired));
        }

        /// <summary>
        /// Each unset field in the desired icon is a wildcard. Example: desired Size 16, Bpp 32,
        /// Format "raw" passes only an icon with Size 16 and ColorDepth 32; Format null or empty
        /// with Size 16 passes any 16-pixel icon.
        /// </summary>
        private static bool PassesIconFilter(Icon icon, DesiredIcon desired)
        {
            if (desired.Size.HasValue) // Size and colour depth are only ever specified together
            {
                if (desired.Size.Value != icon.Size)
                    return false;
            }

            if (desired.Bpp.HasValue)
            {
                if (desired.Bpp.Value != icon.ColorDepth)
                    return false;
            }

            // Only format supported is raw (which we call png)
            if (!String.IsNullOrEmpty(desired.Format) &&
                !"raw".Equals(desired.Format, StringComparison.Ordinal))
                return false;

            return true;
        }

        /// <summary>
        /// Builds a keep set from DesiredDetails, compared ignoring case, then removes every other
        /// attribute unless "all" was asked for. When DesiredDetails is null or holds only nulls,
        /// keep stays empty and keepAll stays false, so every attribute is removed.
        /// </summary>
        private static void FilterAttributes(TRequestAppData reqData, ResourceWrapper res)
        {
            var remove = new List<string>();
            var optional = new HashSet<string>();

            var keep = new HashSet<string>();
            var keepAll = false;
            // The base attribute set is added once per non-null entry; HashSet ignores the
            // repeats.
            if (reqData.DesiredDetails != null)
            {
                // The default set of attributes we always return
                // These are what we send back for the AppDetails request.
                // Extra data is added to this base set based on the 'desireddetails' payload

                foreach (var desired in reqData.DesiredDetails)
                {
                    if (desired != null)
                    {
                        // Registered resource attributes to look for
                        // we always add these:
                        keep.Add("Obrotro.Id");// we always add this
                        keep.Add("Obrotro.DisplayName");// we always add this
                        keep.Add("Obrotro.Description");// we always add this
                        keep.Add("Obrotro.Enabled");
                        keep.Add("Obrotro.TypeOfSource");// for controller farm, PNA requires the 'name of the farm' (the name on the controller)
                        keep.Add("Obrotro.NameOfSource");// and the farm type is used to decide whether to urldecode the published name or not
                        keep.Add("Obrotro.IdAtSource");//Name on Controller
                        keep.Add("Obrotro.ResourceType");// Application, desktop or content
                        keep.Add("Obrotro.MPS.AccessClient");// The set of clients the resource can be accessed by
                        keep.Add("Obrotro.MPS.SequenceNumber");
                        keep.Add("Obrotro.MultiImageIcon");

                        // Add other extra attribute ids based on desired details
                        if ("icon".Equals(desired, StringComparison.OrdinalIgnoreCase))
                        {
                            keep.Add("Obrotro.DisplayIcon");
                        }
                        else if ("file-type".Equals(desired, StringComparison.OrdinalIgnoreCase))
                        {
                            keep.Add("Obrotro.MPS.PlaysFileExtension");
                            keep.Add("Obrotro.MPS.PlaysFileType");
                            keep.Add("Obrotro.MPS.PlaysMIMEType");
                        }
                        else if ("defaults".Equals(desired, StringComparison.OrdinalIgnoreCase))
                        {
                            keep.Add("Obrotro.DisplayPath");
                            keep.Add("Obrotro.MPS.ShowOnDesktop");
                            keep.Add("Obrotro.MPS.StartMenu.Show");
                            keep.Add("Obrotro.MPS.StartMenu.Root");
                            keep.Add("Obrotro.MPS.StartMenu.Path");
                            keep.Add("Obrotro.MPS.RemoteAccessEnabled");
                            keep.Add("Obrotro.MPS.HostId");
                            keep.Add("Obrotro.MPS.HostId.Type");
                            keep.Add("Obrotro.MPS.SessionId");
                            keep.Add("Obrotro.MPS.Cookies");
                            keep.Add("Obrotro.AccessURL");
                            keep.Add("Obrotro.MPS.AppDisplaySize");
                            keep.Add("Obrotro.MPS.ColorDepth");
                            keep.Add("Obrotro.MPS.AudioQuality");
                            keep.Add("Obrotro.MPS.Encryption");
                            keep.Add("Obrotro.MPS.PublisherName");
                            keep.Add("Obrotro.MPS.SSLEnabled");
                            keep.Add("Obrotro.MPS.SessionState");
                            keep.Add("Obrotro.MPS.RadeInitialApp");
                            keep.Add("Obrotro.MPS.RadeExtraCmdLine");
                            keep.Add("Obrotro.MPS.RadeRunSaferLevel");
                        }
                        else if ("rade-offline-mode".Equals(desired, StringComparison.OrdinalIgnoreCase))
                        {
                            keep.Add("Obrotro.MPS.RadeOfflineMode");
                            keep.Add("Obrotro.MPS.RadeLicenseType");
                        }
                        else if ("icon-info".Equals(desired, StringComparison.OrdinalIgnoreCase))
                        {
                            keep.Add("Obrotro.MultiImageIconInfo");
                        }
                        else if ("permissions".Equals(desired, StringComparison.OrdinalIgnoreCase))
                        {
                            keep.Add("Obrotro.MPS.DesktopCanPowerOff");
                        }
                        else if (ClientTypeAllString.Equals(desired, StringComparison.OrdinalIgnoreCase))
                        {
                            // The optional set is filled only here, so it is empty whenever
                            // keepAll is false.
                            keepAll = true; // All means we should just opt to keep the lot
                            optional.Add("Obrotro.MPS.RadeOfflineMode");
                            optional.Add("Obrotro.MPS.RadeLicenseType");
                            optional.Add("Obrotro.MultiImageIconInfo");
                            optional.Add("Obrotro.MPS.DesktopCanPowerOff");
                        }
                    }
                }
            }

            // getAttributesForRead is cast to a dictionary to read its keys; names are collected
            // into a list first so the attribute map is not changed while it is being read.
            if (!keepAll)
            {
                remove.AddRange(((IDictionary<string, List<Object>>)res.Resource.getAttributesForRead()).Keys.Where(name => !keep.Contains(name)));
            }

            // Add attributes that won't be removed unless requested
            optional.ExceptWith(keep);
            remove.AddRange(optional);

            foreach (var name in remove)
            {
                res.Resource.removeAttribute(name);
            }
        }

        /// <summary>
        /// Return a subset of the resources that meet the filter expression.
        /// </summary>
        /// <param name="resources"></param>
        /// <param name="filter"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private static List<ResourceWrapper> Filter(List<ResourceWrapper> resources, Predicate<ResourceWrapper> filter, [System.ComponentModel.Localizable(false)]string name)
        {
            // Materialised so the counts below and later filters do not run the predicate again.
            var result = resources.Where(resource => filter(resource)).ToList();

            if (tracer.TraceVerbose)
            {
                tracer.WriteVerbose("PnaResourceUtilites: filter by {0} from {1} to {2} resources",
                    name, resources.Count(), result.Count());
            }

            return result;
        }

        /// <summary>
        /// Matching is exact and case-sensitive on the PNA form of the resource id, as produced by
        /// PnaResourceIdUtilities.GetPnaResourceId; duplicate app names in the request collapse in
        /// the HashSet.
        /// </summary>
        private static Predicate<ResourceWrapper> CreateAppNameFilter(TRequestAppData reqData)
        {
            if (reqData.AppName.IsNullOrEmpty())
            {
                tracer.WriteVerbose("PnaResourcesLogic: accepting any named resource");
                return resource => true; // filter accepts all resources
            }

            // if the PNA app data specified a set of app names then accept resources whose PNA id equals one of
            // the supplied ids
            var appNames = new HashSet<string>(reqData.AppName, StringComparer.Ordinal);
            if (tracer.TraceVerbose)
                tracer.WriteVerbose("PnaResourcesLogic: accepting app names: {0}", appNames.ToArrayString());

            return resource =>
                appNames.Contains(PnaResourceIdUtilities.GetPnaResourceId(resource.Id));
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison of the resource type string.
        /// </summary>
        private static bool IsDocument(ResourceWrapper resource)
        {
            string type = resource.ResourceType;
            return "Obrotro.MPS.Document".Equals(type, StringComparison.Ordinal);
        }


        /// <summary>
        /// Desktops count as applications here, so they go through the client type check.
        /// </summary>
        private static bool IsApplication(ResourceWrapper resource)
        {
            string type = resource.ResourceType;
            return "Obrotro.MPS.Application".Equals(type, StringComparison.Ordinal) ||
                   "Obrotro.MPS.Desktop".Equals(type, StringComparison.Ordinal);
        }

        /// <summary>
        /// Runs against strings produced by ClientType.ToString, so it depends on that string form
        /// being exactly "content".
        /// </summary>
        private static bool IsDocumentAccepted(IEnumerable<string> clientTypes)
        {
            return clientTypes.Contains(ClientTypeContentString);
        }

        /// <summary>
        /// True when the resource has at least one client type in the accepted set; a resource with
        /// no client types is rejected.
        /// </summary>
        private static bool IsClientTypeAccepted(ResourceWrapper resource, HashSet<string> clientTypes)
        {
            // whether the resource has a permitted client type
            var accepted = resource.ClientTypes.Any(clientTypes.Contains);

            tracer.WriteVerbose("PnaResourcesLogic: resource {0} accepted?:{1} by client type", resource.Id, accepted);

            return accepted;
        }

        /// <summary>
        /// Resolves an absolute URL for the RadeService action from the current request and passes
        /// it to the RADE launch. Success returns the RAD file with the RADE content type;
        /// LaunchFailed throws with its message key as is, without going through launchErrorsMap;
        /// any other result is traced and reported as "ResourceUnavailable".
        /// </summary>
        public static PnaLaunchDirectives DoRadeLaunch(ControllerContext controllerContext, IRequestWrapper requestWrapper,
            ResourceWrapper resource, LaunchSettings settings)
        {
            var routeResolver = new MvcAbsoluteRouteResolver(controllerContext.RequestContext);
            string radeServiceUrl =
                routeResolver.ResolveRoute(RouteValueUtilities.CreateActionRouteValues(RadeServiceAction, RadeServiceController),
                    RadeServiceActionHint);

            LaunchResult result = LaunchUtilities.RadeLaunch(requestWrapper, resource.Resource, settings, radeServiceUrl);

            var radeLaunchResult = result as RadeLaunchSuccessful;
            if (radeLaunchResult != null)
            {
                return new PnaLaunchDirectives
                {
                    ContentType = RadeContentType,
                    Directives = radeLaunchResult.RadFile,
                };
            }

            var launchFailedResult = result as LaunchFailed;
            if (launchFailedResult != null)
            {
                throw new PnaResourcesException(launchFailedResult.MessageKey);
            }

            tracer.WriteError("PnaResourcesLogic: Unrecognised Rade launch return type {0}", result.GetType().FullName);
            throw new PnaResourcesException("ResourceUnavailable");
        }

        /// <summary>
        /// Runs the ICA launch with an empty string and null for its last two arguments, then hands
        /// the outcome to ConvertToIcaLaunchDirectives, which returns only on success and throws
        /// otherwise.
        /// </summary>
        public static PnaLaunchDirectives DoIcaLaunch(IRequestWrapper requestWrapper,
            ResourceWrapper resource, LaunchSettings settings)
        {
            var result = LaunchUtilities.IcaLaunch(requestWrapper, resource.Resource, settings, String.Empty, null);

            return ConvertToIcaLaunchDirectives(result);
        }

        /// <summary>
        /// Success gives the ICA file with the ICA content type; LaunchFailed throws with the key
        /// mapped through launchErrorsMap; LaunchDelayed throws "ResourceUnavailable" carrying
        /// retry headers; any other type is traced and also thrown as "ResourceUnavailable".
        /// </summary>
        public static PnaLaunchDirectives ConvertToIcaLaunchDirectives(LaunchResult result)
        {
            var icaLaunchResult = result as IcaLaunchSuccessful;
            if (icaLaunchResult != null)
            {
                return new PnaLaunchDirectives
                {
                    ContentType = IcaContentType,
                    Directives = icaLaunchResult.IcaFile,
                };
            }

            var launchFailedResult = result as LaunchFailed;
            if (launchFailedResult != null)
            {
                throw new PnaResourcesException(GetLaunchError(launchFailedResult.MessageKey));
            }

            var launchDelayedResult = result as LaunchDelayed;
            if (launchDelayedResult != null)
            {
                tracer.WriteVerbose("PnaResourcesLogic: retry required");
                var exception = new PnaResourcesException("ResourceUnavailable");

                var retryHint = launchDelayedResult.RetryHint;
                tracer.WriteVerbose("PnaResourcesLogic: Retry-After {0}", retryHint);
                // Retry-After is always set for a delayed launch and formatted with the invariant
                // culture so the header value does not depend on the server's locale.
                exception.AdditionalHeaders["Retry-After"] = retryHint.ToString(System.Globalization.CultureInfo.InvariantCulture);

                // RetryKey and RetryReason headers are added only when their values are non-empty,
                // so a client may receive Retry-After alone.
                var retryKey = launchDelayedResult.RetryKey;
                if (!String.IsNullOrEmpty(retryKey))
                {
                    tracer.WriteVerbose("PnaResourcesLogic: RetryKey {0}", retryKey);
                    exception.AdditionalHeaders["RetryKey"] = retryKey;
                }

                var retryReason = launchDelayedResult.RetryReason;
                if (!String.IsNullOrEmpty(retryReason))
                {
                    tracer.WriteVerbose("PnaResourcesLogic: RetryReason {0}", retryReason);
                    exception.AdditionalHeaders["RetryReason"] = retryReason;
                }

                throw exception;
            }

            tracer.WriteError("PnaResourcesLogic: Unrecognised Ica launch return type {0}", result.GetType().FullName);
            throw new PnaResourcesException("ResourceUnavailable");
        }

        /// <summary>
        /// Example: "InvalidCredentials" maps to "CharlotteErrorBadCredentials", while an unlisted
        /// key such as "SomethingElse" falls back to "CharlotteErrorOther".
        /// </summary>
        private static string GetLaunchError(string errorKey)
        {
            return launchErrorsMap.TryGetValue(errorKey, out string pnaErrorKey) ?
                pnaErrorKey :
                "CharlotteErrorOther";
        }

        /// <summary>
        /// Builds a SID-based token from supplied identity data, but only when the configured logon
        /// method is sson, smartcard_sson or smartcard_prompt; otherwise, or when no logon method
        /// is configured, it throws "CharlotteErrorBadCredentials".
        /// </summary>
        public static WingSIDAccessToken GetAccessToken(String username, String domain,
            String userSid, IList<String> groupSids)
        {
            // Implicit tokens are refused unless the logon method is sson or a smartcard one.
            if (!ImplicitAuthenticationConsistentWithLogonMethod())
            {
                throw new PnaResourcesException("CharlotteErrorBadCredentials");
            }

            var wingConfig = ServiceLocation.GetInstance<WingAuthenticationConfiguration>();
            return AccessTokenConverter.GetAccessToken(username, domain, userSid, groupSids, wingConfig);
        }

        /// <summary>
        /// Same logon method check as the SID overload, then converts the Windows identity using
        /// the WING authentication configuration.
        /// </summary>
        public static WingWindowsAccessToken GetAccessToken(WindowsIdentity windowsIdentity)
        {
            if (!ImplicitAuthenticationConsistentWithLogonMethod())
            {
                throw new PnaResourcesException("CharlotteErrorBadCredentials");
            }

            var wingConfig = ServiceLocation.GetInstance<WingAuthenticationConfiguration>();
            return AccessTokenConverter.GetAccessToken(windowsIdentity, wingConfig, false);
        }

        /// <summary>
        /// Anonymous logon mode accepts only anonymous credentials, which get a guest token; prompt
        /// mode accepts only named credentials, which get an explicit token; every other logon
        /// method, or none configured, throws "CharlotteErrorBadCredentials".
        /// </summary>
        public static WingAccessToken GetAccessToken(Credentials credentials)
        {
            if (!CredentialsConsistentWithLogonMethod(credentials))
            {
                throw new PnaResourcesException("CharlotteErrorBadCredentials");
            }

            if (!credentials.IsAnonymous)
            {
                return GetExplicitAccessToken(credentials);
            }

            return new WingGuestAccessToken();
        }

        /// <summary>
        /// Converts username, domain and password into an explicit token, then, if the token
        /// carries no user SID, authenticates through the authenticator delegate to fill in the
        /// user and group SIDs.
        /// </summary>
        private static WingExplicitAccessToken GetExplicitAccessToken(Credentials credentials)
        {
            var username = credentials.Username;
            var domain = credentials.Domain;
            var password = credentials.Password;

            var wingConfig = ServiceLocation.GetInstance<WingAuthenticationConfiguration>();

            tracer.WriteInformation("PnaResourcesLogic: getting token from request data for {0} {1}", username, domain);

            // domain field workaround for Mac clients - ignore domain field if username contains @ or \ (Fogbugz 235508)
            if (!String.IsNullOrEmpty(domain) && !String.IsNullOrEmpty(username) &&
                username.IndexOfAny(new char[] { '@', '\\' }) != -1)
            {
                tracer.WriteInformation("PnaResourcesLogic: ignoring domain field - workaround for Mac client 11.4");
                domain = "";
            }

            // if password expiry or login failure, Explicit Wing token conversion will fail and will throw
            // appropriate exception, which is propogated without a wrapping exception.
            WingExplicitAccessToken token;
            // PnaResourcesException passes through unchanged so its specific key reaches the
            // client; every other exception becomes "CharlotteErrorBadCredentials".
            try
            {
                token = AccessTokenConverter.GetAccessToken(username, domain, password,
                                                                       String.Empty, wingConfig);
            }
            catch (PnaResourcesException e)
            {
                tracer.WriteError("Error converting credentials to access token: {0}", e);
                throw;
            }
            catch (Exception e)
            {
                tracer.WriteError("Error converting credentials to access token: {0}", e);
                throw new PnaResourcesException("CharlotteErrorBadCredentials");
            }

            // if the token could not be decrypted, then look up the SID
            if (string.IsNullOrEmpty(token.UserSID))
            {
                try
                {
                    var authenticationResult = authenticator(username, domain, password);
                    if (authenticationResult.IsSuccess())
                    {
                        token.UserSID = authenticationResult.UserInfo.UserSecurityIdentifier;
                        token.GroupSIDs = authenticationResult.UserInfo.Groups.ToArray();
                    }
                    else if (authenticationResult.IsExpired())
                    {
                        var passwordBasedAccessToken = token.Token as com.obrotro.authentication.tokens.ChangeablePasswordBasedAccessToken;
                        if (passwordBasedAccessToken != null)
                        {
                            passwordBasedAccessToken.ExpirePassword();
                        }
                    }
                    else
                    {
                        // Caught by the PnaResourcesException handler just below, traced and
                        // rethrown unchanged.
                        throw new PnaResourcesException("CharlotteErrorBadCredentials");
                    }
                }
                catch (PnaResourcesException e)
                {
                    tracer.WriteError("Error finding user SID: {0}", e);
                    throw;
                }
                catch (Exception e)
                {
                    tracer.WriteError("Error finding user SID: {0}", e);
                    throw new PnaResourcesException("CharlotteErrorBadCredentials");
                }
            }


            return token;
        }

        /// <summary>
        /// Puts the delegate back to the built-in Authenticate after it has been replaced.
        /// </summary>
        private static void ResetAuthenticator()
        {
            authenticator = Authenticate;
        }

        /// <summary>
        /// Builds a fresh explicit configuration per call: password change follows the PNA
        /// configuration section, account errors are not hidden and account SIDs are required, so a
        /// successful result carries the SID data GetExplicitAccessToken copies.
        /// </summary>
        private static PnaAuthenticationResult Authenticate(String username, String domain, String password)
        {
            var config = ServiceLocation.GetInstance<PnaResourcesSection>();

            PnaExplicitConfiguration explicitConfig = new PnaExplicitConfiguration
            {
                AllowUserPasswordChange = config.GetChangePasswordAllowedValue(),
                HideAccountErrors = false,
                RequireAccountSIDs = true
            };
            var authenticator = new Authenticator(
                explicitConfig);

            var userInfo = UserInfo.Parse(username, domain, null, password);
            return authenticator.Authenticate(userInfo);
        }

        /// <summary>
        /// Converts the PNA id to the store id and looks up a single resource; a missing or
        /// disabled resource throws "AppRemoved".
        /// </summary>
        public static ResourceWrapper GetResource(IRequestWrapper requestWrapper, string pnaResourceId)
        {
            var waId = PnaResourceIdUtilities.GetStoreFrontResourceId(pnaResourceId);
            var res = ResourceUtilities.FindResourceById(requestWrapper, waId, false);

            if ((res == null) || (!res.Enabled))
            {
                tracer.WriteError("PnaResourcesLogic: resource {0} not found", pnaResourceId);
                throw new PnaResourcesException("AppRemoved");
            }

            return res;
        }

        /// <summary>
        /// Returns the lookup result as is, with no enabled or empty check, unlike GetResource and
        /// GetAllResourcesForIdAsync.
        /// </summary>
        public static IEnumerable<ResourceWrapper> GetResourcesLazy(IRequestWrapper requestWrapper, string pnaResourceId)
        {
            var waId = PnaResourceIdUtilities.GetStoreFrontResourceId(pnaResourceId);
            var resources = ResourceUtilities.GetAllResourcesForIdLazy(requestWrapper, waId, true);
            return resources;
        }


        /// <summary>
        /// Item1 of the lookup is the resource list and Item2 flags an enumeration error. An empty
        /// list throws "ResourceUnavailable" when the flag is set and "AppRemoved" otherwise; a
        /// non-empty list whose members are all disabled throws "ResourceUnavailable". Example: two
        /// matches, both disabled, gives "ResourceUnavailable".
        /// </summary>
        public static async Task<IList<ResourceWrapper>> GetAllResourcesForIdAsync(IRequestWrapper requestWrapper, string pnaResourceId)
        {
            var waId = PnaResourceIdUtilities.GetStoreFrontResourceId(pnaResourceId);
            var tuple = await ResourceUtilities.GetAllResourcesForIdAsync(requestWrapper, waId);
            var res = tuple.Item1;

            if (!res.Any())
            {
                var enumerationError = tuple.Item2;

                throw new PnaResourcesException(enumerationError
                                                    ? "ResourceUnavailable"
                                                    : "AppRemoved");
            }

            // Only enabled resources are returned, in lookup order.
            var resources = res.Where(r => r.Enabled).ToList();

            if (resources.Count == 0)
            {
                tracer.WriteError("PnaResourcesLogic: resources not found for id {0}", pnaResourceId);
                // "ResourceUnavailable"
                throw new PnaResourcesException("ResourceUnavailable");
            }

            return resources;
        }



        /// <summary>
        /// Looks up user data for the token through the registered ITokenUserStringProvider; a null
        /// result or an empty UserId throws "CharlotteErrorBadCredentials".
        /// </summary>
        public static DazzleResources.Subscription.Interfaces.UserData GetUserDataFromAccessToken(WingAccessToken token)
        {
            var tokenUserStringProvider = ServiceLocation.GetInstance<ITokenUserStringProvider>();
            var userData = tokenUserStringProvider.GetUserData(token);

            if (String.IsNullOrEmpty(userData?.UserId))
            {
                // explicit default logon without Wing SID based token failed to generate user SID from credentials
                throw new PnaResourcesException("CharlotteErrorBadCredentials");
            }

            return userData;
        }

        /// <summary>
        /// Return true if the logon method is consistent with implicit logon.
        /// If Pna is configured for anonymous or prompt, return false.
        /// </summary>
        /// <returns></returns>
        private static bool ImplicitAuthenticationConsistentWithLogonMethod()
        {
            // A missing configuration section and a missing logon method both arrive here as null
            // and are treated as failure.
            var logonMethod = GetAllowedLogonMethod();

            if (!logonMethod.HasValue)
            {
                // default to BadCredentials
                return false;
            }

            switch (logonMethod.Value)
            {
                case LogonMethodValue.sson:
                case LogonMethodValue.smartcard_sson:
                case LogonMethodValue.smartcard_prompt:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Return true if the credentials are consistent with the configured logon method,
        /// returning false otherwise.  If the logon method is unrecognised we return false,
        /// which will cause a bad credentials error
        /// </summary>
        /// <param name="credentials"></param>
        /// <returns></returns>
        private static bool CredentialsConsistentWithLogonMethod(Credentials credentials)
        {
            // Null here comes from the same missing-configuration cases as in the implicit check.
            var logonMethod = GetAllowedLogonMethod();

            if (!logonMethod.HasValue)
            {
                // default to BadCredentials
                return false;
            }

            // Anonymous mode accepts only anonymous credentials. Prompt accepts only
            // named credentials.
            switch (logonMethod)
            {
                case LogonMethodValue.anonymous:
                    return credentials.IsAnonymous;
                case LogonMethodValue.prompt:
                    return !credentials.IsAnonymous;
            }

            // Reached for every configured method other than anonymous and prompt, including the
            // sson and smartcard ones, so explicit credentials are refused under those methods.
            return false;
        }

        /// <summary>
        /// Uses GetInstanceOrDefault, so an unregistered configuration section gives null instead
        /// of throwing, and the null-conditional turns that into a null logon method.
        /// </summary>
        private static LogonMethodValue? GetAllowedLogonMethod()
        {
            var pnaConfig = ServiceLocation.GetInstanceOrDefault<PnaResourcesSection>();

            return pnaConfig?.LogonMethod;
        }
    }
}
