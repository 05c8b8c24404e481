/*
 * Loads optional side-loaded modifier objects by reflection and wraps each in a
 * customization-point wrapper, through which app enumeration, session lists, ICA files and HDX
 * routing values are passed. For each request, InitializeForRequest builds a
 * CustomizationContextData from the Wing context and from farm and gateway data captured at
 * construction, then stores it as the current context. Static setters record launch details on
 * that context only when it exists. CustomizeInputParameters lets the input modifier rewrite the
 * farm sets in place and converts the result back. When no point has a modifier, the manager is
 * disabled and its farm and gateway data stay empty.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;

using com.obrotro.wing.core;
using com.obrotro.wi.config;
using com.obrotro.wing.types;

using Obrotro.DeliveryServices.ResourcesCommon.Configuration.Powershell;
using Obrotro.DeliveryServices.ResourcesCommon.Customization.CustomizationPoints;
using Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Helpers;

using EquivalentFarmSet = Obrotro.DeliveryServices.ResourcesCommon.Configuration.Powershell.EquivalentFarmSet;
using FarmSetsContext = Obrotro.DeliveryServices.ResourcesCommon.Models.FarmSetsContext;
using LoadBalanceMode = Obrotro.DeliveryServices.ResourcesCommon.Configuration.LoadBalanceMode;
using Address = Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract.Address;
using ServiceLocation = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation;

namespace Obrotro.DeliveryServices.ResourcesCommon.Customization
{
    /// <summary>
    /// Coordinate Store Customization state and configuration.
    /// 
    /// Minimize references to this from within WI code to avoid unnecessary coupling.
    /// Provide separate static APIs for:
    /// * setting context state
    /// * getting configuration data
    /// </summary>
    public class CustomizationsManager : IICARoutingCustomizer
    {
        // Fields
        // customization points
        private readonly EnumerationCustomization enumerationCustomization;
        private readonly SessionCustomization sessionCustomization;
        private readonly LaunchCustomization launchCustomization;
        private readonly InputCustomization inputCustomization;
        private readonly HdxRoutingCustomization hdxRoutingCustomization;

        /// <summary>
        /// False only when all five wrappers report a null modifier; it is fixed for the lifetime
        /// of the instance.
        /// </summary>
        private readonly bool enabled;
        /// <summary>
        /// Snapshot of the gateway configuration taken once at construction and handed unchanged to
        /// every request context; the read-only wrapper stops contexts from adding or removing
        /// entries.
        /// </summary>
        private readonly IReadOnlyList<GatewayData> configuredGateways;
        /// <summary>
        /// Converted once; InitializeForRequest gives each request a shallow copy of this list, so
        /// the list itself is never shared with a request.
        /// </summary>
        private readonly List<Farm> allowedFarms;

        #region Constructors
        /// <summary>
        /// Uses the naming convention of assembly "StoreCustomization_X" and a fixed class name;
        /// each lookup that fails, throws or finds the default implementation yields null, which
        /// becomes a null-modifier wrapper.
        /// </summary>
        public CustomizationsManager(FarmSetsContext fullFarmSetsContext)
            : this(
                fullFarmSetsContext,
                CreateCustomizationInstance("StoreCustomization_Enumeration", "EnumerationResultModifier"),
                CreateCustomizationInstance("StoreCustomization_SessionEnumeration", "SessionListModifier"),
                CreateCustomizationInstance("StoreCustomization_Launch", "LaunchResultModifier"),
                CreateCustomizationInstance("StoreCustomization_Input", "InputModifier"))
        {
        }

        /// <summary>
        /// Arguments are cast with 'as', so an object that lacks the expected interface becomes
        /// null and disables that point instead of throwing.
        /// </summary>
        public CustomizationsManager(
            FarmSetsContext fullFarmSetsContext,
            object enumerationResultModifier = null,
            object sessionListModifier = null,
            object launchResultModifier = null,
            object inputModifier = null)
        {
            // Checked before any wrapper is built, because the input wrapper and the enabled
            // branch both need the farm data.
            if (fullFarmSetsContext == null)
            {
                throw new ArgumentNullException("fullFarmSetsContext");
            }

            // create a IModifier for each customization point
            enumerationCustomization = new EnumerationCustomization(enumerationResultModifier as IEnumerationResultModifier);
            // Traces true when a real modifier was supplied for this point.
            Tracer.WriteVerbose($"Enumeration Customization: {enumerationCustomization.IsNullModifier == false}");

            sessionCustomization = new SessionCustomization(sessionListModifier as ISessionListModifier);
            Tracer.WriteVerbose($"Session Customization: {sessionCustomization.IsNullModifier == false}");

            launchCustomization = new LaunchCustomization(launchResultModifier as ILaunchResultModifier);
            Tracer.WriteVerbose($"Launch Customization: {launchCustomization.IsNullModifier == false}");

            // The launch modifier object is also probed for the routing interface, so one
            // side-loaded class can serve both the launch and the HDX routing points; no separate
            // assembly is loaded for routing.
            hdxRoutingCustomization = new HdxRoutingCustomization(launchResultModifier as IHdxRoutingModifier);
            Tracer.WriteVerbose($"HDX Routing Customization: {hdxRoutingCustomization.IsNullModifier == false}");

            // Only the input wrapper receives the full farm sets context as well as its modifier.
            inputCustomization = new InputCustomization(inputModifier as IInputModifier, fullFarmSetsContext);
            Tracer.WriteVerbose($"Input Customization: {inputCustomization.IsNullModifier == false}");

            if (enumerationCustomization.IsNullModifier && sessionCustomization.IsNullModifier && launchCustomization.IsNullModifier && hdxRoutingCustomization.IsNullModifier &&
                inputCustomization.IsNullModifier)
            {
                // if all customization points are disabled disable all (improves perf. a bit)
                enabled = false;
                // Empty rather than null, so InitializeForRequest can still copy these without
                // null checks.
                allowedFarms = new List<Farm>();
                configuredGateways = new List<GatewayData>().AsReadOnly();
            }
            else
            {
                enabled = true;
                // we keep the raw farm data handy and copy it into the context on each request
                allowedFarms = fullFarmSetsContext.ConvertToContract().Farms;
                // If no GatewaysConfiguration is registered or its Gateways is null, the empty
                // sequence below yields an empty list.
                GatewaysConfiguration gatewaysConfiguration = ServiceLocation.GetInstanceOrDefault<GatewaysConfiguration>();
                IEnumerable<GatewayConfiguration> gateways = gatewaysConfiguration?.Gateways ?? Enumerable.Empty<GatewayConfiguration>();
                configuredGateways = gateways.Select(gw => gw.ConvertToContract()).ToList().AsReadOnly();
            }
        }
        #endregion

        /// <summary>true if Store Customization is enabled, false otherwise</summary>
        public bool Enabled
        {
            get
            {
                return enabled;
            }
        }

        /// <summary>true if Store Customization (Input) is enabled, false otherwise</summary>
        public bool InputCustomizationEnabled
        {
            // Independent of Enabled; true whenever an input modifier is loaded.
            get { return !inputCustomization.IsNullModifier; }
        }


        /// <summary>
        /// uses the service locator to find customization instance, because it should not be passed around to all WI pages
        /// </summary>
        public static CustomizationsManager GetCurrent()
        {
            // Nothing is created here; the caller gets whatever instance the service locator
            // holds.
            return ServiceLocation.GetInstanceOrDefault<CustomizationsManager>();
        }

        /// <returns>false if server is filtered out, true otherwise</returns>
        public static bool IsServerEnumerationAllowed(string farmName, string serverName)
        {
            // No context means InitializeForRequest has not run for this HTTP request, so nothing
            // can be filtered.
            CustomizationContextData storeCustomizationContext = CustomizationContextDataExtensions.GetCurrentContextOrNull();
            if (storeCustomizationContext == null)
            {
                // store customization disabled or not in a WI request
                return true;
            }

            // False when no filter data exists or the farm is not listed. With filter {"FarmA":
            // ["S1"]}: ("FarmA","S1") is disallowed, while ("FarmA","S2") and ("FarmB","S1") are
            // allowed.
            bool isFilteredOut = storeCustomizationContext.IsFilteredOut(farmName, serverName);
            return !isFilteredOut;
        }

        /// <summary>
        /// should only be called after a gateway has been identified for the current request
        /// </summary>
        public static void SetCurrentGateway(GatewayState gateway)
        {
            // Like the other static setters, this silently does nothing when no customization
            // context is stored for the request.
            CustomizationContextData context = CustomizationContextDataExtensions.GetCurrentContextOrNull();
            if (context != null)
            {
                Tracer.WriteVerbose("Customization context, gateway identified from request: {0}", gateway);
                // Stored in contract form so modifiers read the same type as the rest of the
                // context.
                context.RequestGateway = gateway.ConvertToContract();
            }
        }

        public static void SetHdxLaunchFarmAndResource(string farmName, string resourceId)
        {
            CustomizationContextData context = CustomizationContextDataExtensions.GetCurrentContextOrNull();
            if (context != null)
            {
                Tracer.WriteVerbose("Customization context, HdxLaunch FarmName: {0}, ResourceId: {1}", farmName, resourceId);
                // Farm name and resource id are recorded together so later routing modifiers see a
                // consistent pair.
                context.HdxLaunchFarmName = farmName;
                context.HdxLaunchResourceId = resourceId;
            }
        }

        /// <remarks>this is guaranteed to be called before ModifyAlternateAddress (ICA file generation)</remarks>
        public static void SetHdxLaunchOriginalServerAddress(Address serverAddress)
        {
            CustomizationContextData context = CustomizationContextDataExtensions.GetCurrentContextOrNull();
            if (context != null)
            {
                Tracer.WriteVerbose("Customization context, original server address: {0}", serverAddress);
                context.HdxLaunchOriginalServerAddress = serverAddress;
            }
        }

        ///<summary>Record the launched server's zone information.
        /// This ensures calls from modifiers will see the same value as Receiver.
        /// </summary>
        public static void SetHdxLaunchZone(string zoneUid, string zoneName)
        {
            CustomizationContextData context = CustomizationContextDataExtensions.GetCurrentContextOrNull();
            if (context != null)
            {
                Tracer.WriteVerbose("Customization context, zone uid:{0} name:{1}", zoneUid, zoneName);
                context.HdxLaunchServerZoneUid = zoneUid;
                context.HdxLaunchServerZoneName = zoneName;
            }
        }

        /// <summary>
        /// Customize application enumeration result
        /// </summary>
        /// <param name="enumerationResult">Application enumeration result</param>
        /// <returns>Customized application enumeration result</returns>
        public String ModifyAppEnumerationResult(String enumerationResult)
        {
            // Each Modify method passes the raw value and the wrapper's own operation to that
            // point's ExecuteModifier, which decides how the modifier is run.
            return enumerationCustomization.ExecuteModifier(enumerationResult, enumerationCustomization.Modify);
        }

        /// <summary>
        /// Customize a single application enumeration result
        /// It ensures that we use the same data as we would for an enumeration 
        /// but without the introduction of any corruption that may occur with the conversion operations
        /// </summary>
        /// <param name="enumerationResult">Application enumeration result</param>
        /// <returns>Customized application enumeration result</returns>
        public String ModifySingleAppEnumerationResult(String enumerationResult)
        {
            // Same enumeration modifier as ModifyAppEnumerationResult, but the wrapper's
            // ModifySingleResource operation is run instead of Modify.
            return enumerationCustomization.ExecuteModifier(
                enumerationResult,
                enumerationCustomization.ModifySingleResource);
        }

        /// <summary>
        /// Customize session enumeration result
        /// </summary>
        /// <param name="enumerationResult">Session enumeration result</param>
        /// <returns>Customized session enumeration result</returns>
        public String ModifySessionEnumerationResult(String enumerationResult)
        {
            return sessionCustomization.ExecuteModifier(enumerationResult, sessionCustomization.Modify);
        }

        /// <summary>
        /// Customize launch ICA file
        /// </summary>
        /// <param name="icaFile">Launch ICA file</param>
        /// <returns>Customized launch ICA file</returns>
        public String ModifyIcaFile(String icaFile)
        {
            return launchCustomization.ExecuteModifier(icaFile, launchCustomization.Modify);
        }

        public bool ModifyAlternateAddress(bool alternateAddress)
        {
            // The routing methods below all go through the HDX routing wrapper built from the
            // launch modifier object.
            return hdxRoutingCustomization.ExecuteModifier(alternateAddress, hdxRoutingCustomization.ModifyAlternateAddress);
        }

        public ServiceAddress ModifyIcaAddress(ServiceAddress icaAddress)
        {
            return hdxRoutingCustomization.ExecuteModifier(icaAddress, hdxRoutingCustomization.ModifyIcaAddress);
        }

        public ServiceAddress ModifyCgpAddress(ServiceAddress cgpAddress)
        {
            return hdxRoutingCustomization.ExecuteModifier(cgpAddress, hdxRoutingCustomization.ModifyCgpAddress);
        }

        public GatewayState ModifyGateway(GatewayState gateway)
        {
            return hdxRoutingCustomization.ExecuteModifier(gateway, (gw, data) => hdxRoutingCustomization.ModifyGateway(gw, data));
        }

        public void RecordOriginalIcaAddress(ServiceAddress originalIcaAddress)
        {
            // Converts the address to the customization contract form before storing it on the
            // current context.
            SetHdxLaunchOriginalServerAddress(originalIcaAddress.ConvertToCustomizationContract());
        }

        public void RecordZone(string zoneUid, string zoneName)
        {
            SetHdxLaunchZone(zoneUid, zoneName);
        }

        public IICARoutingCustomizer GetICARoutingCustomizer()
        {
            // A null result means no routing modifier is loaded; otherwise this manager itself
            // serves as the routing customizer.
            CustomizationsManager customizer = hdxRoutingCustomization.IsNullModifier ? null : this;
            Tracer.WriteInformation($"HDX Routing Customization: {customizer != null}");
            return customizer;
        }

        public void InitializeForRequest(Context wingContext, List<EquivalentFarmSet> equivalentFarmSets, bool isLaunchRequest)
        {
            // A new context is built on every call. AllowedFarms shares the Farm objects, whereas
            // FarmSetsContext.Farms rebuilds each Farm with its own server list, so input
            // modifiers can edit those lists freely. A null equivalentFarmSets gives null
            // EquivalentFarmSets through Copy.
            CustomizationContextData context = new CustomizationContextData
            {
                HttpContext = HttpContextBaseUtilities.Current,
                AllowedFarms = allowedFarms.ToList(),
                ConfiguredGateways = configuredGateways,
                AccessConditions = wingContext.AccessConditions.ConvertToContract(),
                AccessPrefs = wingContext.AccessPrefs.ConvertToContract(),
                DeviceInfo = wingContext.ClientDeviceInfo.ConvertToContract(),
                UserIdentity = wingContext.UserIdentity,
                IsLaunchRequest = isLaunchRequest,
                FarmSetsContext = new Contract.FarmSetsContext
                {
                    Farms = Copy(allowedFarms, farm =>
                        new Farm(farm.Name, Copy(farm.Servers))),

                    EquivalentFarmSets = Copy(equivalentFarmSets, ContractConverter.ConvertToContract)
                }
            };

            // Must run before the static setters, IsServerEnumerationAllowed or
            // CustomizeInputParameters can act on this request.
            context.SetAsCurrentContext();
        }

        public List<EquivalentFarmSet> CustomizeInputParameters(Context wingContext)
        {
            // Null here means no input modifier ran.
            if (inputCustomization.IsNullModifier)
            {
                Tracer.WriteVerbose("{0} No customizations applied", inputCustomization.TracingPrefix);
                return null;
            }

            try
            {
                // Throws InvalidOperationException when InitializeForRequest has not run; the
                // catch below logs that as a validation failure.
                CustomizationContextData storeContext = CustomizationContextDataExtensions.GetCurrentContext();
                // The modifier edits storeContext in place, so the farm sets are read back from
                // the context afterwards.
                inputCustomization.Modify(wingContext, storeContext);
                Contract.FarmSetsContext farmSetsContext = storeContext.FarmSetsContext;
                // When the modifier leaves equivalent sets, they are converted back; otherwise
                // each farm gets its own set. Example: Farms [A, B] with null sets gives two sets,
                // primary [A] and primary [B], each Failover with no backups. Null Farms as well
                // gives null.
                List<EquivalentFarmSet> ret =
                    farmSetsContext.EquivalentFarmSets != null
                    ? Copy(farmSetsContext.EquivalentFarmSets, ContractConverter.ConvertFromContract)
                    : Copy(farmSetsContext.Farms, CreateSingleFarmEquivalentFarmSet);
                return ret;
            }
            catch (Exception e)
            {
                Tracer.WriteError("{0} Exception thrown: {1} inner exception: {2}", inputCustomization.TracingPrefix, e, e.InnerException);
                ModifiersLogger.LogValidationFailed(inputCustomization.CustomizationPointName, e);
                // Rethrown with 'throw;' so the caller sees the original exception and stack.
                throw;
            }
        }

        #region Private Members

        /// <summary>
        /// create all side-loaded customizations
        /// </summary>
        private static object CreateCustomizationInstance(string assemblyName, string className)
        {
            try
            {
                // Example: ("StoreCustomization_Launch", "LaunchResultModifier") becomes
                // "StoreCustomization_Launch.LaunchResultModifier, StoreCustomization_Launch",
                // with the namespace equal to the assembly name.
                string typeString = string.Format("{0}.{1}, {0}", assemblyName, className);
                // Type.GetType returns null rather than throwing when the type cannot be found.
                Type type = Type.GetType(typeString);
                if (type == null)
                {
                    Tracer.WriteWarning("[CustomizationsManager] Could not load customization from '{0}.dll'.", assemblyName);
                    return null;
                }

                // Requires a public parameterless constructor; a failure here is caught below.
                object ret = Activator.CreateInstance(type);
                // A type whose GUID matches this constant counts as no customization, so its point
                // stays disabled.
                if (ret.GetType().GUID == DefaultModifiersImplementation)
                {
                    Tracer.WriteInformation("[CustomizationsManager] Loaded default (empty) customization from '{0}.dll'.", assemblyName);
                    return null;
                }

                Tracer.WriteInformation($"[CustomizationsManager] Loaded customization from '{assemblyName}.dll'.");

                // The interface list is only gathered when verbose tracing is on, so the
                // reflection cost is skipped otherwise.
                if (Tracer.TraceVerbose)
                {
                    foreach (Type interfaceType in type.GetInterfaces())
                    {
                        Tracer.WriteVerbose(" implements: {0}", interfaceType.FullName);
                    }
                }

                return ret;
            }
            catch (Exception e)
            {
                // Any load failure returns null, so one broken assembly disables only its own
                // point and does not stop construction.
                Tracer.WriteError("[CustomizationsManager] Could not load customization from '{0}.dll'.\r\n{1}", assemblyName, e);
                return null;
            }
        }

        /// <summary>
        /// Single-farm set: no backups, no aggregation group, Failover load balancing, and
        /// FarmsAreIdentical set to true.
        /// </summary>
        private static EquivalentFarmSet CreateSingleFarmEquivalentFarmSet(Farm farm)
        {
            return new EquivalentFarmSet
            {
                PrimaryFarms = new List<string> { farm.Name },
                BackupFarms = new List<string>(),
                AggregationGroup = null,
                LoadBalanceMode = LoadBalanceMode.Failover,
                FarmsAreIdentical = true
            };
        }

        /// <summary>
        /// Shallow copy: a new list holding the same elements, or null for null.
        /// </summary>
        private static List<T> Copy<T>(List<T> original)
        {
            return original == null ? null : original.ToList();
        }

        private static List<TOut> Copy<TIn, TOut>(List<TIn> original, Func<TIn, TOut> converter)
        {
            // The converter is applied to each element in order; null input gives null rather than
            // an empty list.
            return original == null ? null : original.Select(converter).ToList();
        }

        // Fields
        private static readonly Guid DefaultModifiersImplementation = new Guid("EC24E3AF-6B75-4848-A09C-5473DA3862EB");

        // Static members
        private static readonly Diagnostics.Tracer Tracer = ModifierTrace.Tracer;
        #endregion Private Members
    }
}
