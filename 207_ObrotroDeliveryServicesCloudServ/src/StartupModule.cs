/*
 * Registers the cloud-deployment services in the shared Windsor container, each phase gated by
 * toggles from the "featureToggleState" service. PreRegisterComponents registers the cloud
 * customer, which comes from the session's "CustomerData" or from configuration. It also registers
 * a certificate manager, the configuration and ticketing clients, and a customer client chosen by
 * a toggle. Initialize registers a canary ServiceClient and an IFeatureCanary that is either a
 * null canary or one backed by that client, based on a registry flag. The client factories resolve
 * ICloudCustomer only when first used, so that registration must exist before any client is
 * resolved.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using Castle.MicroKernel;
using Castle.MicroKernel.Context;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Obrotro.CloudServices.Ticketing.Api;
using Obrotro.DeliveryServices.CloudServices.Configuration;
using Obrotro.DeliveryServices.CloudServices.Configuration.Model;
using Obrotro.DeliveryServices.CloudServices.Interfaces;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator.CustomLifestyles;
using Obrotro.StoreFrontConfiguration;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Microsoft.Win32;
using Castle.Windsor;
using Castle.MicroKernel.Registration;
using Component = Castle.MicroKernel.Registration.Component;

namespace Obrotro.DeliveryServices.CloudServices
{
    /// <summary>
    ///  Class to register the CloudServices components
    /// </summary>
    [Localizable(false)]
    public class StartupModule : IStartupModule
    {
        /// <summary>
        /// Name the canary ServiceClient is registered under and later resolved by in the
        /// CloudFeatureCanary factory; both uses must match.
        /// </summary>
        private const String CloudFeatureCanaryClient = "cloudFeatureCanaryClient";

        /// <summary>
        /// Subkey under HKEY_LOCAL_MACHINE read by GetSkipFeatureCanary.
        /// </summary>
        private const String ObrotroConfigKeyPath = @"SOFTWARE\Obrotro\Config";

        /// <summary>
        /// Registers the cloud feature canary when the cloud deployment and feature canary toggles are enabled
        /// </summary>
        public void Initialize()
        {
            IFeatureToggleState toggleState = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>("featureToggleState");
            WindsorContainer container = GetWindsorContainer();
            // The cloud deployment toggle is also the one that gates the ICloudCustomer
            // registration in PreRegisterComponents, which CreateCloudFeatureCanaryClient
            // resolves.
            if (toggleState.IsEnabled("StoreFrontCloudDeployment") && toggleState.IsEnabled("StoreFrontCloudFeatureCanary"))
            {
                // The factory runs when the client is first resolved, not here; no lifestyle is
                // set, so Windsor's default singleton applies.
                container.Register(Component.For<ServiceClient>()
                    .Named(CloudFeatureCanaryClient)
                    .UsingFactoryMethod(CreateCloudFeatureCanaryClient, false)
                    );

                // The registry is read once per call to Initialize, so a changed SkipCanary value
                // is only seen at the next initialization.
                if (GetSkipFeatureCanary())
                {

                    // Both branches use the name "cloudFeatureToggleState", so consumers resolve
                    // the canary the same way whichever implementation is chosen.
                    container.Register(Component.For<IFeatureCanary>().Named("cloudFeatureToggleState")
                        .UsingFactoryMethod(() => new NullFeatureCanary(), false)
                        .LifestylePerWebRequest());

                }
                else
                {
                    // A new canary is built per web request, each wrapping the canary client
                    // resolved by name.
                    container.Register(Component.For<IFeatureCanary>().Named("cloudFeatureToggleState")
                        .UsingFactoryMethod(() => new CloudFeatureCanary(ServiceLocation.GetInstance<ServiceClient>(CloudFeatureCanaryClient)), false)
                        .LifeStyle.PerWebRequest
                    );
                }
            }
        }

        // Reads SkipCanary value from registry, gives false when the key or value is missing
        private bool GetSkipFeatureCanary()
        {
            // Stays false when the subkey does not exist.
            bool skipfeatureCanary = false;
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ObrotroConfigKeyPath))
            {
                if (key != null)
                {
                    string value = (string)key.GetValue("SkipCanary");
                    // A missing value reads as null and compares unequal, giving false; "TRUE" or
                    // "True" count as true, while "1" or "yes" give false.
                    skipfeatureCanary = String.Equals("true", value, StringComparison.OrdinalIgnoreCase);
                }
            }
            // Records the decision in the cloud services tracer on every read.
            CloudServicesTracer.Tracer.WriteError("SkipCanary value: " + skipfeatureCanary.ToString());
            return skipfeatureCanary;
        }

        /// <summary>
        /// Creates the CloudFeature Canary client
        /// </summary>
        /// <returns></returns>
        private ServiceClient CreateCloudFeatureCanaryClient()
        {
            // Resolved at creation time, so the client is built from whichever customer the
            // ICloudCustomer factory returns at that moment.
            var cloudCustomer = ServiceLocation.GetInstance<ICloudCustomer>();

            var parameters = new ServiceKeyParameters
            {
                InstanceId = cloudCustomer.InstanceId,
                ServiceName = cloudCustomer.ServiceName,
                SigningKey = cloudCustomer.PrivateKey,
            };

            // "registry" selects the service path in the location URL; requests are keyed by the
            // customer's instance id, service name and private key.
            return new ServiceClient(CloudCustomerUtilities.CreateServiceLocationUrlWithoutCustomer(cloudCustomer, "registry"), parameters);
        }

        /// <summary>
        /// Registers all components. This should be called after controllers have been registered.
        /// </summary>
        public void RegisterComponents()
        {
        }

        /// <summary>
        /// Registers the cloud customer settings, the certificate manager and the cloud service clients
        /// </summary>
        public void PreRegisterComponents()
        {
            IFeatureToggleState toggleState = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>("featureToggleState");

            // Settings are read from the configuration section before the toggle check, and the
            // factory below captures them for every later resolution.
            CloudCustomerSettings cloudCsutomerSettings = CloudCustomerSection.CreateSettings();
            if (toggleState.IsEnabled("StoreFrontCloudDeployment"))
            {
                // The customer is registered with a hybrid scoped lifestyle; the certificate
                // manager and the clients have no lifestyle set.
                WindsorContainer container = GetWindsorContainer();

                //register cloud customer settigns
                container.Register(Component.For<ICloudCustomer>().Named("cloudCustomerSettings")
                    .UsingFactoryMethod(GetCloudCustomer(cloudCsutomerSettings))
                    .LifestyleScoped<HybridPerWebRequestTransientScopeAccessor>());


                // Certificate Manager
                container.Register(Component.For<ICertificateManager>().Named("certificateManager")
                    .UsingFactoryMethod(() => new CloudCertificateManager(), false));

                // register cloud service clients
                RegisterCloudServiceClients(container);

                // this is needed for PS scenario to skip updating config and telemetry updates in PS machine
                var skipConfigUpdates = toggleState.IsEnabled("StoreFrontCloudSync_SkipConfigUpdates");
                // When this toggle is on, a CannedCustomerDataClient stands in for the live
                // customer client; both wrap the "storeConfigServiceClient" resolved lazily.
                if (skipConfigUpdates)
                {
                    container.Register(Component.For<ICloudCustomerClient>().Named("cloudCustomerClient")
                        .UsingFactoryMethod(() => new CannedCustomerDataClient(ServiceLocation.GetInstanceOrDefault<IStoreConfigurationServiceClient>("storeConfigServiceClient"), null)));
                }
                else
                {
                    container.Register(Component.For<ICloudCustomerClient>().Named("cloudCustomerClient")
                        .UsingFactoryMethod(() => new CloudCustomerClient(ServiceLocation.GetInstanceOrDefault<IStoreConfigurationServiceClient>("storeConfigServiceClient"), null)));
                }
            }
        }

        /// <summary>
        /// Returns a Windsor factory that chooses the customer source on each resolution instead of
        /// fixing it at registration.
        /// </summary>
        private static Func<IKernel, CreationContext, ICloudCustomer> GetCloudCustomer(CloudCustomerSettings connectionSettings)
        {
            return (kernel, context) =>
                {
                    // Order matters: HttpContext.Current is null outside a request, and Session is
                    // null where session state is unavailable, so each check guards the next.
                    if (HttpContext.Current != null && HttpContext.Current.Session != null && HttpContext.Current.Session["CustomerData"] != null)
                    {
                        // The `as` cast yields null if the session entry is not an ICloudCustomer.
                        return HttpContext.Current.Session["CustomerData"] as ICloudCustomer;
                    }

                    // Without a session customer, a new CloudCustomerSettings is built from the
                    // captured configuration each time.
                    return new CloudCustomerSettings(connectionSettings);
                };
        }

        /// <summary>
        /// Registers cloud cloud service clients
        /// </summary>
        /// <param name="container">Container to be registered at</param>
        private static void RegisterCloudServiceClients(WindsorContainer container)
        {
            // Both clients are built lazily by their factories and are registered by name so they
            // can be resolved explicitly.
            container.Register(Component.For<IStoreConfigurationServiceClient>().Named("storeConfigServiceClient")
                .UsingFactoryMethod(CreateConfigClient, false)
                );

            container.Register(Component.For<ITicketingClient>()
                .Named("cloudTicketingClient")
                .UsingFactoryMethod(CreateTicketingClient, false)
                );
           
        }

        /// <summary>
        /// Provides a Ticketing Client
        /// </summary>
        /// <returns>An instance of Ticketing Client</returns>
        private static ITicketingClient CreateTicketingClient()
        {
            // Like the canary client, the ticketing client uses the "ticketing" service URL and
            // the customer's signing parameters.
            var cloudCustomer = ServiceLocation.GetInstance<ICloudCustomer>();
            return new TicketingClient(CloudCustomerUtilities.CreateServiceLocationUrlWithoutCustomer(cloudCustomer, "ticketing"),
                                       new ServiceKeyParameters
                                       {
                                                   ServiceName = cloudCustomer.ServiceName,
                                                   InstanceId = cloudCustomer.InstanceId,
                                                   SigningKey = cloudCustomer.PrivateKey,
                                       });
        }

        /// <summary>
        /// Provides a Config Client
        /// </summary>
        /// <returns>An instance of Config Client</returns>
        private static IStoreConfigurationServiceClient CreateConfigClient()
        {
            // Resolved when the config client is first created, which can be inside the customer
            // client factories above.
            var cloudCustomer = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();
            // Service name and private key are passed directly here, in place of a
            // ServiceKeyParameters object.
            return StoreConfigurationServiceClient.CreateDefaultInstance(
                CloudCustomerUtilities.CreateServiceLocationUrlWithoutCustomer(cloudCustomer, "storefrontconfiguration"),
                cloudCustomer.ServiceName,
                cloudCustomer.PrivateKey,
                null);
        }

        /// <summary>
        /// Intentionally empty; this module needs no post-registration step.
        /// </summary>
        public void PostRegisterComponents()
        {
        }

        private static WindsorContainer GetWindsorContainer()
        {
            // Every registration goes into the container owned by the locator initializer, the
            // same one ServiceLocation resolves from.
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }

    /// <summary>
    /// Cloud services tracer
    /// </summary>
    public static class CloudServicesTracer
    {
        /// <summary>
        /// The host tracer name
        /// </summary>
        public static readonly string CloudServiceTracerName;

        private static readonly Diagnostics.Tracer InternalTracer;

        static CloudServicesTracer()
        {
            // The name is the shared prefix plus "CloudServicesTracer"; the static constructor
            // runs once, before first use.
            CloudServiceTracerName = Diagnostics.TracerManager.OBROTRO_PREFIX + "CloudServicesTracer";
            InternalTracer = Diagnostics.TracerManager.GetTracer(CloudServiceTracerName);
        }

        /// <summary>
        /// Tracer 
        /// </summary>
        public static Diagnostics.Tracer Tracer
        {
            get { return InternalTracer; }
        }
    }


}
