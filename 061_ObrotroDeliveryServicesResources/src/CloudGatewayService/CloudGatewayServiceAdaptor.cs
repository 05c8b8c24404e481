/*
 * Decides, per launch, whether a cloud gateway handles the connection and, if so, which gateway
 * address and STA ticket client to use. The constructor reads a GatewayServiceSection and works
 * out whether the integration is enabled. It then picks a ticket client factory: an override if
 * given, else multi-tenant when a cloud customer with a customer id is found through the service
 * locator, else single-tenant from explicit settings. It also builds a gateway finder. FindGateway
 * filters by zone lists, asks the finder for an address and resource location, and pairs the
 * address with a per-launch STA client. The GetReplacementStaClient overloads swap an existing STA
 * client for a factory-made one when a feature flag is on or the existing client already targets
 * the same STA host.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Web.CloudGatewayService
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Runtime.CompilerServices;

    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Framework.FeatureToggle;
    using Obrotro.DeliveryServices.GatewayIdentification;
    using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
    using Obrotro.DeliveryServices.ResourcesCommon.Models;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.StoreFrontConfiguration;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    using com.obrotro.wing.config;
    using com.obrotro.wing.core;

    public class CloudGatewayServiceAdaptor : IGatewayService
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Feature name queried through the cloud feature service in both GetReplacementStaClient
        /// overloads.
        /// </summary>
        private const string cwcStaFeatureName = "CwcSta";

        private readonly bool enabled;
        private readonly string customerId;
        private readonly ICloudStaClientFactory staClientFactory;
        private readonly CloudFeatureServiceFactory featureServiceFactory;

        private readonly bool enableSessionReliability;
        private readonly string cwcStaUrl;

        /// <summary>
        /// Checked in FindGateway only when the integration is enabled; a zone in this set gets an
        /// unhandled result before any gateway lookup.
        /// </summary>
        private readonly HashSet<string> zoneIdsToIgnore;
        /// <summary>
        /// Only changes which trace message FindGateway writes when the integration is disabled; it
        /// does not select or block launches while enabled.
        /// </summary>
        private readonly HashSet<string> zoneIdsToHandle;

        /// <summary>
        /// True when GatewayDiscoveryProtocol equals ConfigService in any letter case; it drops the
        /// get-gateway URL requirement in Validate and selects ConfigServiceGatewayFinder.
        /// </summary>
        private readonly bool useConfigServiceGatewayDiscovery;
        
        /// <summary>
        /// Assigned only by CreateGatewayServiceClient, so it stays null when neither a get-gateway
        /// URL nor config-service discovery is configured.
        /// </summary>
        private IGatewayFinder gatewayFinder;

        private ICloudCustomer cloudCustomer;

        /// <summary>
        /// Gateway type reported by the finder that means launch directly; compared ignoring case.
        /// </summary>
        private const string NetScalerTypeNone = "None";
        /// <summary>
        /// Any protocol value other than ConfigService, this one included, ends with
        /// ControlPlaneClientGatewayFinder.
        /// </summary>
        public const string GatewayDiscoveryProtocolGWaaS = "GWaaS";
        public const string GatewayDiscoveryProtocolConfigService = "ConfigService";

        private readonly string getGatewayServiceUrl;

        /// <summary>
        /// Reads the section at the default path; the main constructor replaces a null section with
        /// a fresh default one.
        /// </summary>
        public CloudGatewayServiceAdaptor()
            : this(GetDefaultSection())
        {
        }

        public override string ToString()
        {
            return $"CloudGatewayServiceAdaptor[customerId:{this.customerId}; enabled:{this.enabled}; useConfigServiceGatewayDiscovery:{this.useConfigServiceGatewayDiscovery}; gatewayFinder:{this.gatewayFinder}]";
        }

        /// <summary>
        /// Runs the checks only when the section is enabled; the first missing or bad setting
        /// throws, the catch below logs it and returns false, so one bad setting disables the whole
        /// integration. It reads useConfigServiceGatewayDiscovery, which must already be set.
        /// </summary>
        private bool Validate(GatewayServiceSection configuration)
        {
            if (configuration.Enabled)
            {
                try
                {
                    if (string.IsNullOrEmpty(configuration.GetGatewayServiceUrl) && !this.useConfigServiceGatewayDiscovery)
                    {
                        throw new ConfigurationErrorsException("No GetGateway Service URL specified");
                    }

                    if (string.IsNullOrEmpty(configuration.ServiceName))
                    {
                        throw new ConfigurationErrorsException("No ServiceName specified");
                    }

                    if (string.IsNullOrEmpty(configuration.PrivateKey))
                    {
                        throw new ConfigurationErrorsException("No PrivateKey specified");
                    }

                    if (string.IsNullOrEmpty(configuration.StaServiceUrl))
                    {
                        throw new ConfigurationErrorsException("No STA Service URL specified");
                    }

                    if (string.IsNullOrEmpty(configuration.CustomerId))
                    {
                        throw new ConfigurationErrorsException("No CustomerId specified");
                    }

                    // Zero passes here, but both factory branches in the constructor need a
                    // lifetime above zero, so a zero lifetime leaves no STA client factory.
                    if (configuration.StaTicketLifetime.TotalSeconds < 0)
                    {
                        throw new ConfigurationErrorsException("Negative STA Ticket Lifetime specified");
                    }
                }
                catch (Exception e)
                {
                    Tracer.WriteError("[NGCS] Invalid Gateway Service configuration: {0}", e.Message);
                    ResourcesLogger.LogInvalidCloudGatewayServiceConfiguration(e);
                    return false;
                }
            }

            // Reached with false when disabled, or with true when every check passed.
            return configuration.Enabled;
        }

        public CloudGatewayServiceAdaptor(GatewayServiceSection configuration, ICloudStaClientFactory overrideStaClientFactory = null)
        {
            Tracer.WriteVerbose("[NGCS] Creating Cloud Gateway Service handler");

            // Optional; when present, the enabled flag is taken from configuration without
            // Validate, and the multi-tenant factory becomes possible.
            this.cloudCustomer = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();

            configuration = configuration ?? new GatewayServiceSection();

            // Must run before Validate below, because Validate reads this field.
            this.useConfigServiceGatewayDiscovery = GatewayDiscoveryProtocolConfigService.Equals(configuration.GatewayDiscoveryProtocol, StringComparison.OrdinalIgnoreCase);
            this.enabled = this.cloudCustomer == null ? this.Validate(configuration) : configuration.Enabled;
            Tracer.WriteInformation("[NGCS] Gateway Service integration Enabled:{0}", this.enabled);

            // Precedence is override factory, then multi-tenant, then single-tenant, then none;
            // with an override, customerId stays null and that null is what the gateway finder
            // receives.
            if (overrideStaClientFactory != null)
            {
                Tracer.WriteInformation("[NGCS] Using override STA Client Factory:{0}", overrideStaClientFactory);
                this.staClientFactory = overrideStaClientFactory;
            }
            else if (this.cloudCustomer != null && (!string.IsNullOrEmpty(this.cloudCustomer.ObrotroCloudCustomerId)) && configuration.StaTicketLifetime.TotalSeconds > 0)
            {
                // The customer id comes from the cloud customer; configuration.CustomerId is only
                // written to the trace here.
                Tracer.WriteInformation("[NGCS] Cloud STA Service client for CloudCustomer:{0} TicketLifetime:{1} CustomerId:{2}", this.cloudCustomer, configuration.StaTicketLifetime, configuration.CustomerId);
                this.customerId = this.cloudCustomer.ObrotroCloudCustomerId;
                this.staClientFactory = new MultiTenantCloudStaClientFactory(this.cloudCustomer, configuration.StaTicketLifetime);
            }
            else if (!string.IsNullOrEmpty(configuration.StaServiceUrl) 
                     && !string.IsNullOrEmpty(configuration.ServiceName) 
                     && !string.IsNullOrEmpty(configuration.PrivateKey)
                     && !string.IsNullOrEmpty(configuration.CustomerId)
                     && configuration.StaTicketLifetime.TotalSeconds > 0)
            {
                // The private key is written as a fixed placeholder so it never reaches the trace.
                Tracer.WriteInformation("[NGCS] Cloud STA Service Url:{0} TicketLifetime:{1} ServiceName:{2} ServiceKey:{3} CustomerId:{4}", configuration.StaServiceUrl, configuration.StaTicketLifetime, configuration.ServiceName, "<hidden>", configuration.CustomerId);
                this.customerId = configuration.CustomerId;
                this.staClientFactory = new SingleTenantCloudStaClientFactory(
                    configuration.StaServiceUrl,
                    this.customerId,
                    configuration.ServiceName,
                    configuration.PrivateKey,
                    configuration.InstanceId,
                    configuration.StaTicketLifetime);
            }
            else
            {
                // staClientFactory stays null, so both GetReplacementStaClient overloads return
                // null and cwcStaUrl stays null.
                Tracer.WriteInformation("[NGCS] Insufficient or invalid information to configure CWC STA Client");
            }

            // Null when no factory was chosen; UsesCwcSta compares existing STA URLs against this
            // value.
            this.cwcStaUrl = this.staClientFactory?.StaUrl;
            // Built whether or not service name and key are set; GetReplacementStaClient creates a
            // feature service from it on every call.
            this.featureServiceFactory = new CloudFeatureServiceFactory(configuration.ServiceName, configuration.PrivateKey, configuration.InstanceId);
            this.getGatewayServiceUrl = configuration.GetGatewayServiceUrl;
            // Runs after customerId is settled, because both finder types are constructed with it.
            if (!string.IsNullOrEmpty(configuration.GetGatewayServiceUrl) || this.useConfigServiceGatewayDiscovery)
            {
                this.CreateGatewayServiceClient(configuration);
            }

            this.enableSessionReliability = configuration.EnableSessionReliability;
            this.zoneIdsToIgnore = new HashSet<string>(configuration.IgnoreZones.ZoneUids, StringComparer.Ordinal);
            this.zoneIdsToHandle = new HashSet<string>(configuration.HandleZones.ZoneUids, StringComparer.Ordinal);
        }

        /// <summary>
        /// Stops the JIT from inlining this method into the constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateGatewayServiceClient(GatewayServiceSection configuration)
        {
            if (this.useConfigServiceGatewayDiscovery)
            {
                this.gatewayFinder = new ConfigServiceGatewayFinder(this.customerId);
            }
            else
            {
                this.gatewayFinder = new ControlPlaneClientGatewayFinder(this.customerId, configuration);
            }
        }
        
        ////IGatewayService
        public bool Enabled => this.enabled;
        
        /// <summary>
        /// Decides in order: disabled gives unhandled; ignored zone gives unhandled; a None gateway
        /// type or empty address gives handled with no gateway, meaning direct launch; otherwise
        /// handled with a gateway. For example, zone Z1 listed in IgnoreZones while enabled returns
        /// Handled false without calling the finder.
        /// </summary>
        public GatewayServiceResult FindGateway(GatewayServiceContext context)
        {
            string zoneId = context.ZoneId;
            bool isHandledZone = !string.IsNullOrEmpty(zoneId) && this.zoneIdsToHandle.Contains(zoneId);
            bool isIgnoredZone = !string.IsNullOrEmpty(zoneId) && this.zoneIdsToIgnore.Contains(zoneId);
            if (!this.Enabled)
            {
                if (isHandledZone)
                {
                    Tracer.WriteWarning(
                        "[NGCS] Gateway Service Integration is disabled, but the hosting zone id ({0}) is configured to use the Gateway Service. Ignoring Gateway Service for this launch.");
                }
                else
                {
                    Tracer.WriteInformation("[NGCS] Gateway Service Integration disabled");
                }

                return new GatewayServiceResult() { Handled = false };
            }

            if (isIgnoredZone)
            {
                Tracer.WriteInformation("[NGCS] Zone {0} is ignored by the Gateway Service.", zoneId);
                return new GatewayServiceResult { Handled = false };
            }

            string userName = context.UserName;
            // Read once per call and used twice: passed to the finder and used to choose which
            // factory Create overload runs.
            var restrictPoPsFtEnabled = FeatureToggleState.IsFeatureToggleEnabled("StoreFrontGWaaS_Product_RestrictPop");
            var answer = this.gatewayFinder.FindGateway(context, restrictPoPsFtEnabled, out string resourceLocationId, out string netScalerType);
            if (NetScalerTypeNone.Equals(netScalerType, StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(answer))
            {
                Tracer.WriteVerbose("[NGCS] Using direct launch (no NetScaler)");
                return new GatewayServiceResult() { Handled = true, Gateway = null };
            }

            // Prefers the finder's resource location and falls back to the launch zone; for
            // example, an empty resource location with zone Z1 gives Z1.
            string resourceLocationForZoneName = !string.IsNullOrEmpty(resourceLocationId) ? resourceLocationId : zoneId;

            IStaClient staClientForGateway;
            // With neither value the call logs and throws instead of returning an unhandled
            // result, because the ticket data would lack its zone.
            if (string.IsNullOrEmpty(resourceLocationForZoneName))
            {
                Tracer.WriteError("[NGCS] No Resource Location returned by SF Config netscaler call and no zoneId supplied, unable to store sufficient information in STA ticket data");
                var ex = new Exception("No Resource Location returned by SF Config netscaler call and no zoneId supplied, unable to store sufficient information in STA ticket data");
                ResourcesLogger.LogGetGatewayError(this.getGatewayServiceUrl, this.customerId, zoneId, ex);
                throw ex;
            }

            // With the toggle on, product and restricted PoPs from the context become ticket data
            // items; otherwise only zone and user are bound.
            staClientForGateway = restrictPoPsFtEnabled
                ? this.staClientFactory.Create(resourceLocationForZoneName, userName, context.Product, context.RestrictPoPs)
                : this.staClientFactory.Create(resourceLocationForZoneName, userName);

            if (string.IsNullOrEmpty(answer))
            {
                Tracer.WriteInformation("[NGCS] customer:'{0}' zone:'{1}' No gateway address returned.", this.customerId, zoneId);
                return new GatewayServiceResult() { Handled = false };
            }

            Tracer.WriteInformation("[NGCS] customer:'{0}' zone:'{1}' found Gateway address:{2}", this.customerId, zoneId, answer);

            // The same address string is parsed for the SSL proxy host, and UseTwoTickets false
            // means a single STA ticket per launch.
            var gateway = new GatewayState()
            {
                Name = "CloudServiceGateway",
                Address = answer,
                SSLProxyHost = HostAndPort.ParseFromString(answer),
                StaClient = staClientForGateway,
                EnableSessionReliability = this.enableSessionReliability,
                UseTwoTickets = false,
            };

            return new GatewayServiceResult() { Handled = true, Gateway = gateway };
        }

        /// <summary>
        /// A null return means keep the caller's existing STA client. Checks run in order: no
        /// factory, then the CwcSta feature, then whether the existing client already points at the
        /// factory's STA host.
        /// </summary>
        public IStaClient GetReplacementStaClient(IStaClient staClient)
        {
            if (this.staClientFactory == null)
            {
                Tracer.WriteVerbose("[CWC STA] Insufficient information to use CWC STA client");
                return null;
            }

            ICloudFeatureService featureService = this.featureServiceFactory.Create();

            if (featureService.IsFeatureEnabled(cwcStaFeatureName))
            {
                Tracer.WriteVerbose("[CWC STA] feature {0} enabled, use CWC STA client", cwcStaFeatureName);
                // Zone and user are null, so CloudStaClient leaves the Zone and User items out of
                // the ticket.
                return this.staClientFactory.Create(null, null);
            }

            Tracer.WriteVerbose("[CWC STA] feature {0} disabled or unable to be read", cwcStaFeatureName);
            
            if (this.UsesCwcSta(staClient))
            {
                Tracer.WriteVerbose("[CWC STA] gateway configured to use CWC STA, use CWC STA client to create a ticket");
                return this.staClientFactory.Create(null, null);
            }

            Tracer.WriteVerbose("[CWC STA] gateway STA URL does not mtach CWC STA url, do not use the CWC STA client", cwcStaFeatureName);
            return null;
        }

        /// <summary>
        /// Same decision as the two-argument overload, but the new client also carries product and
        /// restrictPoPs, which become ticket data items when not null.
        /// </summary>
        public IStaClient GetReplacementStaClient(IStaClient staClient, string product, string restrictPoPs)
        {
            if (this.staClientFactory == null)
            {
                Tracer.WriteVerbose("[CWC STA] Insufficient information to use CWC STA client");
                return null;
            }

            ICloudFeatureService featureService = this.featureServiceFactory.Create();

            if (featureService.IsFeatureEnabled(cwcStaFeatureName))
            {
                Tracer.WriteVerbose("[CWC STA] feature {0} enabled, use CWC STA client. product: '{1}' restrictPoPs: '{2}'", cwcStaFeatureName, product, restrictPoPs);
                return this.staClientFactory.Create(null, null, product, restrictPoPs);
            }

            Tracer.WriteVerbose("[CWC STA] feature {0} disabled or unable to be read. product: '{1}' restrictPoPs: '{2}'", cwcStaFeatureName, product, restrictPoPs);

            if (this.UsesCwcSta(staClient))
            {
                Tracer.WriteVerbose("[CWC STA] gateway configured to use CWC STA, use CWC STA client to create a ticket. product: '{0}' restrictPoPs: '{1}'", product, restrictPoPs);
                return this.staClientFactory.Create(null, null, product, restrictPoPs);
            }

            Tracer.WriteVerbose("[CWC STA] gateway STA URL does not mtach CWC STA url, do not use the CWC STA client", cwcStaFeatureName);
            return null;
        }

        /// <summary>
        /// Only a group with exactly one URL can match. An exact match ignoring case wins;
        /// otherwise same scheme and host:port count as a match, so two URLs differing only by path
        /// match, while a group of two URLs never does.
        /// </summary>
        private bool UsesCwcSta(IStaClient staClient)
        {
            if (staClient == null || staClient.STAGroup == null)
            {
                return false;
            }

            List<STAElement> urls = staClient.STAGroup.StaURLs;

            if (urls == null || urls.Count != 1)
            {
                return false;
            }

            string url = urls[0].StaUrl;

            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            var result = url.Equals(this.cwcStaUrl, StringComparison.OrdinalIgnoreCase) || this.BaseUrlsMatch(url, this.cwcStaUrl);
            return result;
        }

        /// <summary>
        /// Both strings must parse as absolute URIs, so a null cwcStaUrl yields false. Authority
        /// includes a non-default port and is compared ignoring case.
        /// </summary>
        private bool BaseUrlsMatch(string urlString1, string urlString2)
        {
            var url1Parsed = Uri.TryCreate(urlString1, UriKind.Absolute, out Uri url1);
            var url2Parsed = Uri.TryCreate(urlString2, UriKind.Absolute, out Uri url2);
            if (!url1Parsed || !url2Parsed)
            {
                return false;
            }

            return url1.Scheme == url2.Scheme && url1.Authority.Equals(url2.Authority, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Static because it is called from the constructor chain before the instance exists.
        /// </summary>
        private static GatewayServiceSection GetDefaultSection()
        {
            return ConfigurationUtil.GetSectionOrDefault<GatewayServiceSection>(GatewayServiceSection.DefaultSectionPath, Tracer);
        }
    }
}
