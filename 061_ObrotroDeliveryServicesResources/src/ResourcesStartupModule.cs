/*
 * Registers the resource service's components in the Windsor container held by the service
 * locator, mostly as factory methods that run only when a component is first resolved, not when it
 * is registered. Many of these registrations share one lazily built request wrapper factory, so
 * the "Default" resources configuration is parsed at most once and only on first use. Several
 * factories resolve other components through ServiceLocation by name, so those names must be
 * registered by the time of resolution: the delegated client settings come from
 * PreRegisterComponents, and the service section and leasing sources come from RegisterComponents
 * itself. Initialize forces the ICA file signer to be built and adds the base XML serialization
 * component.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Web
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Configuration;
    using System.Linq;
    using Obrotro.DeliveryServices.Authentication.Explicit;
    using Obrotro.DeliveryServices.Authentication.Explicit.Client;
    using Obrotro.DeliveryServices.Authentication.Explicit.Delegated.Configuration;
    using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
    using Obrotro.DeliveryServices.Authentication.Fas;
    using Obrotro.DeliveryServices.Authentication.VdaLogonDataProvider.Interfaces;
    using Obrotro.DeliveryServices.FederatedAuthenticationService.VdaLogonDataProvider;
    using Obrotro.DeliveryServices.Mvc;
    using Obrotro.DeliveryServices.Mvc.Controllers;
    using Obrotro.DeliveryServices.Mvc.PeriodicTasks;
    using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;
    using Obrotro.DeliveryServices.ResourcesCommon.Models;
    using Obrotro.DeliveryServices.ResourcesCommon.Models.Groups;
    using Obrotro.DeliveryServices.ResourcesCommon.Models.IcaFileSigning;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.CloudGatewayService;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.Manager;
    using Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors;
    using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.WING;
    using Obrotro.DeliveryServices.WING.Adaptors;
    using com.obrotro.wi.config;
    using com.obrotro.wing.config;
    using com.obrotro.wing.core;
    using com.obrotro.wing.core.xmlclient;
    using com.obrotro.wing.rade;
    using com.obrotro.wing.types;
    using Castle.MicroKernel.Registration;
    using Castle.Windsor;
    using Component = Castle.MicroKernel.Registration.Component;
    using ServiceLocation = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation;
    using TraceHelper = Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers.TraceHelper;

    /// <summary>
    /// Startup hook whose four phases hook up the resources web layer; all state lives in the
    /// shared container, none in the instance.
    /// </summary>
    [Localizable(false)]
    public class ResourcesStartupModule : IStartupModule
    {
        /// <summary>
        /// Component names passed to Named(); code that resolves by name, such as the service
        /// section lookup and the health check sources below, must use these same strings.
        /// </summary>
        public static readonly string IcaFileSignerFactory = "icaFileSignerFactory";
        public static readonly string ResourcesGatewaysConfiguration = "resourcesGatewaysConfiguration";
        public static readonly string ResourcesGatewayRequestHandler = "resourcesGatewayRequestHandler";
        public static readonly string ResourcesServiceConfiguration = "resourcesServiceConfiguration";
        public static readonly string OptimalGatewayForFarmsConfiguration = "optimalGatewayForFarmsConfiguration";
        public static readonly string IcaLaunchDefaultsConfiguration = "icaLaunchDefaultsConfiguration";
        public static readonly string AuthConfiguration = "authConfig";
        public static readonly string RadeService = "radeService";
        public static readonly string DefaultRequestWrapperFactory = "defaultRequestWrapperFactory";
        public static readonly string LeasingStatusSources = "leasingStatusSources";
        public static readonly string FullFarmSetsContext = "fullfarmsSetsContext";
        public static readonly string GroupManager = "groupManager";
        public static readonly string DefaultDelegatedExplicitAuthenticationClientSettings = "defaultDelegatedExplicitAuthenticationClientSettings";
        public static readonly string DefaultDelegatedAuthenticator = "defaultDelegatedAuthenticator";
        public static readonly string DefaultStaClient = "defaultStaClient";
        public static readonly string DefaultGlobalConfiguration = "defaultGlobalConfiguration";
        public static readonly string ResourceImageSubstituter = "ResourceImageSubstituter";
        public static readonly string TemplateIcaFileGenerator = "TemplateIcaFileGenerator";
        public static readonly string SessionLaunchGenerator = "SessionLaunchGenerator";
        public static readonly string WingStaClientFactory = "WingStaClientFactory";
        public static readonly string DefaultIoConfiguration = "DefaultIOConfiguration";
        public static readonly string GatewayService = "GatewayService";
        public static readonly string FasVdaLogonDataProviderName = "FASLogonDataProvider";
        public static readonly string FasFactoryName = "StandardFASFactory";
        /// <summary>
        /// Names used only inside this class, for the anonymous endpoint filter and the periodic
        /// farm health task.
        /// </summary>
        private const string AnonymousEndpointFilter = "anonymousEndpointFilter";
        private const string FarmHealthChecker = "farmHealthChecker";

        /// <summary>
        /// Resolving the signer runs its factory, which parses the signing configuration, so any
        /// error from that parser comes out of Initialize; the instance itself is not kept here.
        /// </summary>
        public void Initialize()
        {
            ServiceLocation.GetInstance<IIcaFileSigner>();
            ResourcesSerialization.AddComponent(new BaseResourcesXmlComponent());
        }

        public void RegisterComponents()
        {
            // The locator initializer must already have created its container, because every
            // registration in this method goes into it.
            WindsorContainer container = GetWindsorContainer();

            // Register the group manager
            container.Register(Component.For<Obrotro.DeliveryServices.ResourcesCommon.Models.Groups.GroupManager>().Named(GroupManager).ImplementedBy<Obrotro.DeliveryServices.ResourcesCommon.Models.Groups.GroupManager>());

            // One Lazy instance backs every registration that reads from the request wrapper
            // factory, so the parser runs on the first Value access and all those components share
            // the result; with the default Lazy mode, an exception from the parser is cached and
            // rethrown on each later access.
            Lazy<IRequestWrapperFactory> lazyWebRequestWrapperFactory = new Lazy<IRequestWrapperFactory>(() => new ResourcesConfigurationParser().CreateRequestWrapperFactory("Default"));

            // Default configuration
            container.Register(Component.For<IOConfig>().Named(DefaultIoConfiguration).UsingFactoryMethod(() => lazyWebRequestWrapperFactory.Value.IOConfiguration, false));
            // Hands out the shared factory itself, so callers resolving it and the components
            // derived from it see the same object.
            container.Register(Component.For<IRequestWrapperFactory>().Named(DefaultRequestWrapperFactory).UsingFactoryMethod(() => lazyWebRequestWrapperFactory.Value, false));
            // The shared factory is cast at resolution time, so if it does not implement
            // ISessionLaunchGenerator, resolving this component throws InvalidCastException.
            container.Register(Component.For<ISessionLaunchGenerator>().Named(SessionLaunchGenerator).UsingFactoryMethod(() => (ISessionLaunchGenerator)lazyWebRequestWrapperFactory.Value, false));

            // Global configuration
            container.Register(Component.For<GlobalConfiguration>().Named(DefaultGlobalConfiguration).UsingFactoryMethod(() => lazyWebRequestWrapperFactory.Value.GlobalConfiguration, false));
            // These sources are also read by GetHealthCheckSources through the
            // LeasingStatusSources name.
            container.Register(Component.For<ReadOnlyCollection<IMpsSource>>().Named(LeasingStatusSources).UsingFactoryMethod(() => lazyWebRequestWrapperFactory.Value.GetLeasingStatusSources(), false));
            // CreateRadeService is called when this component is first resolved, not during
            // registration.
            container.Register(Component.For<RadeService>().Named(RadeService).UsingFactoryMethod(() => lazyWebRequestWrapperFactory.Value.CreateRadeService(), false));
            
            // Comes from the same lazily parsed "Default" configuration as the components above.
            container.Register(Component.For<WingAuthenticationConfiguration>().Named(AuthConfiguration).UsingFactoryMethod(() => lazyWebRequestWrapperFactory.Value.WingAuthenticationConfiguration, false));


            // The context for all farms is built by the shared factory on first resolution.
            container.Register(Component.For<FarmSetsContext>().Named(FullFarmSetsContext).UsingFactoryMethod(() => lazyWebRequestWrapperFactory.Value.GetAllFarmsContext(), false));
            // The IOConfig is resolved without a name when this factory runs, so it depends on the
            // IOConfig registered from the shared factory above.
            container.Register(Component.For<IWingStaClientFactory>().Named(WingStaClientFactory).UsingFactoryMethod(() => new WingStaClientFactory(ServiceLocation.GetInstance<IOConfig>()), false));

            // Needs an ICertificateManager to be resolvable when the signer is first created,
            // which happens in Initialize.
            container.Register(Component.For<IIcaFileSigner>().Named(IcaFileSignerFactory).UsingFactoryMethod(() => new IcaFileSigningConfigurationParser(ServiceLocation.GetInstance<ICertificateManager>()).CreateIcaFileSigner()));
            // The gateways section is parsed on first resolution of this component.
            container.Register(Component.For<GatewaysConfiguration>().Named(ResourcesGatewaysConfiguration).UsingFactoryMethod(() => new GatewaysConfigurationParser().Create(), false));
            container.Register(Component.For<GatewayRequestHandler>().Named(ResourcesGatewayRequestHandler).UsingFactoryMethod(() =>
            {
                // Missing gateway configuration is tolerated: GetInstanceOrDefault is used so the
                // handler factory returns null instead of building a handler without
                // configuration.
                var gatewaysConfiguration = ServiceLocation.GetInstanceOrDefault<GatewaysConfiguration>();
                return gatewaysConfiguration == null ? null : new GatewayRequestHandler(gatewaysConfiguration);
            }, false));
            // Resolved by name in the image substituter factory below.
            container.Register(Component.For<ResourcesServiceSection>().Named(ResourcesServiceConfiguration).UsingFactoryMethod(() => new ResourceServiceConfigurationParser().Create(), false));
            container.Register(Component.For<OptimalGatewayForFarmsConfiguration>().Named(OptimalGatewayForFarmsConfiguration).UsingFactoryMethod(() => new OptimalGatewaysForFarmsConfigurationParser().Create(), false));
            // The parser yields an empty configuration when the section is absent; for example, a
            // section with ClientType set to "" gives a null ClientType rather than a parse.
            container.Register(Component.For<IcaLaunchDefaultsConfiguration>().Named(IcaLaunchDefaultsConfiguration).UsingFactoryMethod(() => new IcaLaunchDefaultsConfigurationParser().Create(), false));

            // Other components
            container.Register(Component.For<IEndpointFilter>().Named(AnonymousEndpointFilter).ImplementedBy<AnonymousEndpointFilter>());
            // The settings are resolved by the name that PreRegisterComponents registers, at the
            // time the authenticator is first created.
            container.Register(
                           Component
                               .For<IExplicitAuthenticator>()
                               .Named(DefaultDelegatedAuthenticator)
                               .UsingFactoryMethod(() => new DelegatedExplicitAuthenticator(ServiceLocation.GetInstance<DelegatedExplicitAuthenticationClientSettings>(DefaultDelegatedExplicitAuthenticationClientSettings))));
            // Chooses the substituter once from the service configuration flag.
            container.Register(
                Component.For<IResourceImageSubstituter>()
                    .Named(ResourceImageSubstituter)
                    .UsingFactoryMethod(
                        () =>
                            {
                                // Resolving this parses the resources service section if nothing
                                // has resolved it yet.
                                ResourcesServiceSection serviceSection =
                                    ServiceLocation.GetInstance<ResourcesServiceSection>(ResourcesServiceConfiguration);

                                // The cast gives both branches of the conditional a common
                                // interface type.
                                return serviceSection.SubstituteDesktopImage
                                           ? new DesktopImageSubstituter()
                                           : (IResourceImageSubstituter)new NoOpResourceImageSubstituter();
                            }));
            // Built by the container, which supplies its constructor dependencies.
            container.Register(
                Component.For<ITemplateIcaFileGenerator>()
                    .Named(TemplateIcaFileGenerator)
                    .ImplementedBy<TemplateIcaFileGenerator>());
            // The health check sources are fetched when the task is created; a configuration error
            // there leaves the task with an empty source list.
            container.Register(
                    Component.For<IPeriodicTask>()
                        .Named(FarmHealthChecker)
                        .UsingFactoryMethod(() => new FarmHealthChecker(GetHealthCheckSources())));
            // Creation failures are traced and then rethrown, so resolving the gateway service
            // still fails for the caller.
            container.Register(Component.For<IGatewayService>().Named(GatewayService).UsingFactoryMethod(() =>
            {
                try
                {
                    var gatewayServiceAdaptor = new CloudGatewayServiceAdaptor();
                    TraceHelper.Tracer.WriteVerbose("Created Cloud Gateway Service handler: {0}", gatewayServiceAdaptor);
                    return gatewayServiceAdaptor;
                }
                catch (Exception ex)
                {
                    TraceHelper.Tracer.WriteError("Failed to created Cloud Gateway Service handler: {0}", ex);
                    throw;
                }
            }));

            // One factory instance is created during registration and captured by both lambdas
            // below, so the IFasFactory component and the logon data provider share it.
            var fasFactory = new StandardFasFactory();
            container.Register(Component.For<IFasFactory>().Named(FasFactoryName).UsingFactoryMethod(() => fasFactory));
            container.Register(Component.For<IVdaLogonDataProvider>().Named(FasVdaLogonDataProviderName).UsingFactoryMethod(() => new FasLogonDataProvider(fasFactory)));

        }

        /// <summary>
        /// Runs the registrations that RegisterComponents' factories resolve by name, here the
        /// delegated authentication client settings.
        /// </summary>
        public void PreRegisterComponents()
        {
            WindsorContainer container = GetWindsorContainer();

            // Prerequisite components

            container.Register(
                Component
                    .For<DelegatedExplicitAuthenticationClientSettings>()
                    .Named(DefaultDelegatedExplicitAuthenticationClientSettings)
                    .UsingFactoryMethod(
                        () => new DelegatedExplicitAuthenticationClientSettingsParser().CreateDelegatedAuthenticationClientSettings()));
        }

        /// <summary>
        /// Nothing to do after registration.
        /// </summary>
        public void PostRegisterComponents()
        {
        }

        /// <summary>
        /// Shared by both registration phases so they write into the same container.
        /// </summary>
        private static WindsorContainer GetWindsorContainer()
        {
            return Obrotro.DeliveryServices.WindsorServiceLocator.WindsorServiceLocatorInitializer.Locator.Container;
        }

        /// <summary>
        /// Turns a configuration failure in the lazily parsed leasing sources into an empty list,
        /// so the health checker is still created but has nothing to check.
        /// </summary>
        private static IEnumerable<IMpsSource> GetHealthCheckSources()
        {
            try
            {
                // Resolving this can run the shared lazy parser, which is where a
                // ConfigurationErrorsException would come from; exceptions of any other type are
                // not caught.
                return ServiceLocation.GetInstanceOrDefault<ReadOnlyCollection<IMpsSource>>(LeasingStatusSources);
            }
            catch (ConfigurationErrorsException ex)
            {
                // Logged as a warning rather than rethrown, so the health checker can still be
                // created.
                TraceHelper.Tracer.WriteWarning("Farm Health Checker failed to start due to configuration error, the health checks will not be run: {0}", ex);
                return Enumerable.Empty<IMpsSource>();
            }
        }
    }
}
