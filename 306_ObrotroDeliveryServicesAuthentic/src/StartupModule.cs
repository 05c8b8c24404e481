/*
 * Registers with the global Windsor container the chain of components behind the cloud store
 * authenticator: a multi-tenant identity client, a per-customer identity client made from it, an
 * identity service that pairs that client with a ticketing client, and the explicit authenticator
 * itself. Each factory looks up its dependencies through ServiceLocation only when the component
 * is resolved, and lookups are by name, so each registered name must match the name used in the
 * lookups that follow. Which authenticator factory is registered depends on whether an
 * ICloudCustomer can be resolved at the moment RegisterComponents runs.
 */
namespace Obrotro.DeliveryServices.Authentication.CloudStoreAuthenticator
{
    using Castle.MicroKernel.Registration;
    using Castle.Windsor;
    using Obrotro.CloudServices.Identity.Api;
    using Obrotro.CloudServices.ServiceRuntime.ApiClient;
    using Obrotro.DeliveryServices.Authentication.CloudStoreAuthenticator.IdentityClient;
    using Obrotro.DeliveryServices.Authentication.CloudStoreAuthenticator.IdentityService;
    using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
    using Obrotro.DeliveryServices.Mvc;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.WindsorServiceLocator;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using Obrotro.CloudServices.Ticketing.Api;
    using Obrotro.StoreFrontConfiguration;

    /// <summary>
    /// Registers key components
    /// </summary>
    public class StartupModule : IStartupModule
    {
        /// <summary>
        /// The default cloud store authenticator settings
        /// </summary>
        public const string DefaultCloudStoreAuthenticatorSettings = "defaultCloudStoreAuthenticatorSettings";

        /// <summary>
        /// The store authenticator identity service name
        /// </summary>
        public const string StoreAuthenticatorIdentityServiceName = "storeAuthenticatorIdentityService";

        /// <summary>
        /// The store authenticator name
        /// </summary>
        public const string StoreAuthenticatorName = "cloudAuthenticator";

        /// <summary>
        /// The cloud store authenticator identity client
        /// </summary>
        private const string CloudStoreAuthenticatorIdentityClient = "cloudIdentityClient";

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Registers the components.
        /// </summary>
        public void RegisterComponents()
        {
            // The Windsor service locator must already be initialized, since the container is read
            // from its static locator.
            WindsorContainer container = GetWindsorContainer();

            // No lifestyle is set, so Windsor's default singleton applies and the factory method
            // runs once, reading the cloud customer only on first resolve.
            container.Register(Component.For<MultiTenantIdentityClient>().UsingFactoryMethod(this.CreateMultiTenantIdentityClient));

            // The shared multi-tenant client is narrowed to the current customer on each resolve,
            // and the per-web-request lifestyle keeps one such client per request.
            container.Register(Component.For<IIdentityClient>().Named(CloudStoreAuthenticatorIdentityClient)
                .UsingFactoryMethod(() => ServiceLocation.GetInstance<MultiTenantIdentityClient>().ForCustomer(ServiceLocation.GetInstance<ICloudCustomer>())).LifeStyle.PerWebRequestOrOverride());

            // The ticketing client must be resolvable under the name "cloudTicketingClient", or
            // resolving this service fails.
            container.Register(Component.For<IIdentityService>().Named(StoreAuthenticatorIdentityServiceName)
                .UsingFactoryMethod(() => StoreAuthenticatorIdentityService.Create(ServiceLocation.GetInstance<IIdentityClient>(CloudStoreAuthenticatorIdentityClient),ServiceLocation.GetInstance<ITicketingClient>("cloudTicketingClient"))).LifeStyle.PerWebRequestOrOverride());

            // This check runs once, at registration, so a customer that becomes available later
            // does not change which factory is used.
            if (ServiceLocation.GetInstanceOrDefault<ICloudCustomer>() == null)
            {
                // Without a customer the authenticator has a null CloudCustomer, and
                // StorePasswordAsync then adds tickets with the overload that takes no customer
                // id; no lifestyle is set, so the default singleton applies.
                container.Register(Component.For<IExplicitAuthenticator>().Named(StoreAuthenticatorName)
                    .UsingFactoryMethod(() =>
                        new StoreAuthenticator(
                            ServiceLocation.GetInstance<IIdentityService>(StoreAuthenticatorIdentityServiceName))));
            }
            else
            {
                // With a customer, the authenticator adds tickets under that customer's id and is
                // built anew for each web request.
                container.Register(Component.For<IExplicitAuthenticator>().Named(StoreAuthenticatorName).UsingFactoryMethod(() => new StoreAuthenticator(ServiceLocation.GetInstance<IIdentityService>(StoreAuthenticatorIdentityServiceName), ServiceLocation.GetInstance<ICloudCustomer>())).LifeStyle.PerWebRequestOrOverride());
            }
        }

        /// <summary>
        /// Pres the register components.
        /// </summary>
        public void PreRegisterComponents()
        {
        }

        /// <summary>
        /// Posts the register components.
        /// </summary>
        public void PostRegisterComponents()
        {
        }

        /// <summary>
        /// Creates the multi tenant identity client.
        /// </summary>
        /// <returns>A multi-tenant identity client.</returns>
        private MultiTenantIdentityClient CreateMultiTenantIdentityClient()
        {
            ICloudCustomer cloudCustomer = ServiceLocation.GetInstance<ICloudCustomer>();
            // The identity URL leaves out the customer, and ForCustomer narrows the client to one
            // customer later.
            var identityCustomerlessUrl = CloudCustomerUtilities.CreateServiceLocationUrlWithoutCustomer(cloudCustomer, "identity");
            
            // The service name, instance id and private key of the customer resolved here become
            // the client's signing parameters.
            return new MultiTenantIdentityClient(
                serviceUri: identityCustomerlessUrl,
                parameters: new ServiceKeyParameters { ServiceName = cloudCustomer.ServiceName, InstanceId = cloudCustomer.InstanceId, SigningKey = cloudCustomer.PrivateKey }
                );
        }

        /// <summary>
        /// Get the global windsor container
        /// </summary>
        /// <returns>Global windsor container</returns>
        private static WindsorContainer GetWindsorContainer()
        {
            return Obrotro.DeliveryServices.WindsorServiceLocator.WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
