/*
 * Sets up the Dazzle resources web module's services in the Windsor container held by the service
 * locator. Initialize adds a subscription XML component to resource serialization and initializes
 * CAS configuration. RegisterComponents registers a logoff-ticket HMAC, a set of named attribute
 * groups, the subscription manager factories, a user string provider, an image cache and a data
 * store client, then lets CAS configuration add its own components to the same container. Most
 * registrations use factory lambdas, which Windsor runs only when the component is first resolved,
 * so the ServiceLocation lookups inside them happen at resolution time, not during registration.
 * PostRegisterComponents reads a feature toggle to switch always-on tracing.
 */
using Castle.MicroKernel.Registration;

namespace Obrotro.DeliveryServices.DazzleResources.Web
{
    using System.ComponentModel;
    using System.Configuration;

    using Castle.Core;
    using Castle.Windsor;
    using Component = Castle.MicroKernel.Registration.Component;

    using Obrotro.DeliveryServices.DazzleResources.DocumentDbConfiguration;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.DeliveryServices.DazzleResources.SubscriptionDocDb;
    using Obrotro.DeliveryServices.DazzleResources.SubscriptionAdo;
    using Obrotro.DeliveryServices.DataStore.Client;
    using Obrotro.DeliveryServices.DataStore.Contract;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;
    using Obrotro.DeliveryServices.Framework.FeatureToggle;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract;
    using Obrotro.DeliveryServices.ResourcesCommon.Models.Groups;
    using Obrotro.DeliveryServices.ResourcesCommon.Models.Images;
    using Obrotro.DeliveryServices.ResourcesCommon.Web;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.Manager;
    using Obrotro.DeliveryServices.SubscriptionsStore.Client.Configuration.Data;
    using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
    using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Factories;
    using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.DazzleResources.SubscriptionStore;
    using Obrotro.DeliveryServices.Mvc;
    using Obrotro.DeliveryServices.WindsorServiceLocator;
    using Obrotro.DeliveryServices.DazzleResources.Contract;
    using Obrotro.DeliveryServices.DazzleResources.Web.Controllers;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.Cas;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors.Icons;
    using Obrotro.StoreFront.Configuration;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using DazzleResources;

    /// <summary>
    /// Component registration for dazzle resources.
    /// </summary>
    [Localizable(false)]
    public class DazzleResourcesStartupModule : IStartupModule
    {
        /// <summary>
        /// Registers the components.
        /// </summary>
        public void Initialize()
        {
            // Configuration Code
            ResourcesSerialization.AddComponent(new BaseSubscriptionXmlComponent());
            // CAS configuration is touched twice: initialized here, and handed the container at
            // the end of RegisterComponents.
            CasConfigurationManager.Initialize();
        }

        public void RegisterComponents()
        {
            // Every registration below goes into this one container, and the factory lambdas
            // resolve their own dependencies back through ServiceLocation, such as the id
            // generator named "subscriptionsIdGenerator".
            WindsorContainer container = GetWindsorContainer();
            container.Register(
                Component.For<Hmac>()
                    .Named("logoffTicket")
                    .UsingFactoryMethod(
                        () =>
                        {
                            // Windsor's default lifestyle is singleton, so this factory runs once,
                            // on the first resolution of "logoffTicket", and the settings are read
                            // only at that point.
                            ICryptographicSettings settings = ServiceLocation.GetInstance<ICryptographicSettings>();
                            // The same name is used both as the component name and as the argument
                            // HmacFactory receives with the settings, so renaming one without the
                            // other changes which HMAC is built.
                            return new HmacFactory(settings, "logoffTicket").CreateHmac();
                        }));

            // Twelve IAttributeGroup components are registered under distinct names; Windsor
            // treats the first one, "coreGroup", as the default when IAttributeGroup is resolved
            // without a name, so the order of these registrations matters.
            container.Register(
                Component.For<IAttributeGroup>().Named("coreGroup").UsingFactoryMethod(
                    () =>
                    {
                        var group = new AttributeGroup();
                        group.Name = "core";
                        // Groups overlap: "link" is in both core and status, "subscriptionstatus"
                        // in status and sub, and "subscriptionresponsereason" in status and
                        // workflow.
                        group.Attributes = new[]
                                               {
                                                   "title", "link", "summary", "path", "resourcetype",
                                                   "clienttypes", "image", "enabled", "featured", "workflowenabled",
                                                   "workflowwithoutclientinteraction", "imagehash",
                                                   "aggregatedresource", "publisherresourceid", "publishername",
                                                   "showondesktop", "showonstartmenu", "startmenuroot", "startmenupath"
                                               };
                        return group;
                    }));


            container.Register(
                Component.For<IAttributeGroup>().Named("desktopGroup").UsingFactoryMethod(
                    () =>
                    {
                        var group = new AttributeGroup();
                        group.Name = "desktop";
                        group.Attributes = new[] { "desktopinfo", "assigndesktop" };
                        return group;
                    }));

            container.Register(
                Component.For<IAttributeGroup>().Named("statusGroup").UsingFactoryMethod(
                    () =>
                    {
                        var group = new AttributeGroup();
                        group.Name = "status";
                        group.Attributes = new[] { "link", "subscriptionstatus", "subscriptionresponsereason" };
                        return group;
                    }));

            container.Register(
                Component.For<IAttributeGroup>().Named("ftaGroup").UsingFactoryMethod(
                    () =>
                    {
                        var group = new AttributeGroup();
                        group.Name = "fta";
                        group.Attributes = new[] { "playsfiletypes" };
                        return group;
                    }));

            container.Register(
                Component.For<IAttributeGroup>().Named("launchGroup").UsingFactoryMethod(
                    () =>
                    {
                        var group = new AttributeGroup();
                        group.Name = "launch";
                        group.Attributes = new[]
                                               {
                                                   "contentlocation", "rade", "launchica", "launchrade",
                                                   "accessonetimeticket", "vprefer"
                                               };
                        return group;
                    }));

            container.Register(
                Component.For<IAttributeGroup>().Named("keywordsGroup").UsingFactoryMethod(
                    () =>
                    {
                        var group = new AttributeGroup();
                        group.Name = "keywords";
                        group.Attributes = new[] { "keywords", "properties", "subscriptiondata" };
                        return group;
                    }));

            container.Register(
                Component.For<IAttributeGroup>().Named("imagesGroup").UsingFactoryMethod(
                    () =>
                    {
                        var group = new AttributeGroup();
                        group.Name = "images";
                        group.Attributes = new[] { "images" };
                        return group;
                    }));

            container.Register(
                Component.For<IAttributeGroup>().Named("iconGroup").UsingFactoryMethod(
                    () =>
                    {
                        var group = new AttributeGroup();
                        group.Name = "icon";
                        group.Attributes = new[] { "icon" };
                        return group;
                    }));

            container.Register(
                Component.For<IAttributeGroup>().Named("vmGroup").UsingFactoryMethod(
                    () =>
                    {
                        var group = new AttributeGroup();
                        group.Name = "vm";
                        group.Attributes = new[] { "machinepoweroff" };
                        return group;
                    }));

            container.Register(
                Component.For<IAttributeGroup>().Named("subGroup").UsingFactoryMethod(
                    () =>
                    {
                        var group = new AttributeGroup();
                        group.Name = "sub";
                        group.Attributes = new[] { "subscriptionactions", "subscriptionstatus", "subscriptionid", "mandatory" };
                        return group;
                    }));


            container.Register(
                Component.For<IAttributeGroup>().Named("workflowGroup").UsingFactoryMethod(
                    () =>
                    {
                        var group = new AttributeGroup();
                        group.Name = "workflow";
                        group.Attributes = new[] { "subscriptionquestionurl", "subscriptionreasontext", "subscriptionresponsereason" };
                        return group;
                    }));

            container.Register(
                Component.For<IAttributeGroup>().Named("fmdGroup").UsingFactoryMethod(
                    () =>
                    {
                        var group = new AttributeGroup();
                        group.Name = "fmd";
                        group.Attributes = new[] { "followmedataaccess" };
                        return group;
                    }));


            // Both the ADO and the DocumentDB factory-factories look this generator up by the name
            // "subscriptionsIdGenerator", so the name must stay in step with those lookups.
            container.Register(
                Component.For<IIdGenerator>().Named("subscriptionsIdGenerator").ImplementedBy
                    <CryptoServiceProviderRandomIdGenerator>());

            // Several ISubscriptionsManagerFactoryFactory implementations are registered (ado,
            // subscriptionsStore, lockedDown, and documentDb in the cloud branch); being first,
            // "adoSubscriptionsFactoryFactory" is the default for an unnamed resolution.
            container.Register(
                Component.For<ISubscriptionsManagerFactoryFactory>().Named(
                    "adoSubscriptionsFactoryFactory")
                    .UsingFactoryMethod(() => new AdoSubscriptionsFactoryFactory
                    {
                        IdGenerator = ServiceLocation.GetInstance<IIdGenerator>("subscriptionsIdGenerator")
                    }));

            // Client settings are parsed once, on first resolution, and then reused by the
            // subscriptions-store factory-factory below.
            container.Register(
                Component.For<ISubscriptionsStoreClientSettings>().Named(
                    "subscriptionStoreClientSettings").UsingFactoryMethod(
                        () => new SubscriptionsStoreClientSettingsParser().CreateClientSettings()));


            container.Register(
                Component.For<ISubscriptionsManagerFactoryFactory>().Named(
                    "subscriptionsStoreFactoryFactory").UsingFactoryMethod(
                        () =>
                        new SubscriptionsStoreFactoryFactory(
                            ServiceLocation.GetInstance<ISubscriptionsStoreClientSettings>())));

            container.Register(
                Component.For<ISubscriptionsManagerFactoryFactory>().Named(
                    "lockedDownSubscriptionsManagerFactoryFactory").UsingFactoryMethod(
                        () => new LockedDownSubscriptionsManagerFactoryFactory()));

            // The branch is chosen once, when RegisterComponents runs: GetInstanceOrDefault yields
            // null unless an ICloudCustomer is already resolvable, and in that case the non-cloud
            // registration is used.
            if (ServiceLocation.GetInstanceOrDefault<ICloudCustomer>() != null)
            {
                // In the cloud branch the DocumentDB settings come from the
                // "obrotro.deliveryservices/documentDbSubscriptions" section, and
                // "subscriptionsManagerFactory" is per web request, so
                // SubscriptionsConfigurationParser builds a new factory for each request.
                container.Register(
                Component.For<DocumentDbSubscriptionsSection>().Named(
                "documentDbSubscriptionsSection").UsingFactoryMethod(
                () => SectionLoaderUtilities.GetConfigurationSection<DocumentDbSubscriptionsSection>(
            @"obrotro.deliveryservices/documentDbSubscriptions")),
                Component.For<ISubscriptionsManagerFactoryFactory>().Named(
                "documentDbSubscriptionsFactoryFactory").UsingFactoryMethod(
                () => new DocumentDbSubscriptionsManagerFactoryFactory(
                ServiceLocation.GetInstance<IIdGenerator>("subscriptionsIdGenerator"))),
                Component.For<ISubscriptionsManagerFactory>().Named(
                "subscriptionsManagerFactory").UsingFactoryMethod(
                () => new SubscriptionsConfigurationParser().CreateSubscriptionsManagerFactory()).LifestylePerWebRequest());
            }
            else
            {
                // The same parser builds "subscriptionsManagerFactory" here, but under the default
                // singleton lifestyle, so one factory is created and shared for the life of the
                // container.
                container.Register(
                Component.For<ISubscriptionsManagerFactory>().Named(
                "subscriptionsManagerFactory").UsingFactoryMethod(
                () => new SubscriptionsConfigurationParser().CreateSubscriptionsManagerFactory()));
            }


            // Windsor builds CombinedUserStringProvider itself and supplies its constructor
            // dependencies from the container.
            container.Register(
                Component.For<IUserStringProvider>().Named(
                    "userStringProvider").ImplementedBy<CombinedUserStringProvider>());

            container.Register(
                Component.For<IImageCache>().Named(
                "imageCache").ImplementedBy<ImageCache>());

            // Resolution tries a Redis-backed client from the local deployment first; a null
            // result means none is available, and the code then falls back to a DataStoreClient
            // whose endpoint comes from the "obrotro.deliveryservices/dataStoreClient" section.
            container.Register(
                Component.For<IForwardingDataStore>().Named(
                    "dataStoreClient").UsingFactoryMethod(
                        () =>
                        {
                            IForwardingDataStore dataStoreClient = RedisCacheDataStore.RedisCacheDataStoreClient.CreateFromLocalDeployment();

                            if (dataStoreClient != null)
                            {
                                return dataStoreClient;
                            }

                            var endpoint = DataStoreClientSettingsParser.GetClientEndpoint(
                                    @"obrotro.deliveryservices/dataStoreClient");
                            return new DataStoreClient(endpoint);
                        }));


            // This runs last, so CAS components are added after all of the module's own
            // registrations.
            CasConfigurationManager.RegisterComponents(container);
        }

        /// <summary>
        /// Nothing has to be registered before the main registration for this module.
        /// </summary>
        public void PreRegisterComponents()
        {
        }

        /// <summary>
        /// Runs once registration is complete, because it resolves the feature toggle state from
        /// the container.
        /// </summary>
        public void PostRegisterComponents()
        {
            // Toggle always on tracing.
            var toggle = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>();
            if (toggle != null)
            {
                // An enabled toggle gives IsToggledOff = false, so tracing runs; a disabled toggle
                // gives true. With no IFeatureToggleState registered, the flag keeps its existing
                // value.
                AOLogEventSource.IsToggledOff = !toggle.IsEnabled("Obrotro.DeliveryServices.DazzleResources.Web.AlwaysOnTracing");
            }
        }

        /// <summary>
        /// The container comes from the static WindsorServiceLocatorInitializer.Locator, which must
        /// already be set up before RegisterComponents reads it.
        /// </summary>
        private static WindsorContainer GetWindsorContainer()
        {
            var locator = WindsorServiceLocatorInitializer.Locator;
            return locator.Container;
        }
    }
}
