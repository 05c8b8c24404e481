/*
 * Registers the GallaVik authentication pieces in the shared Windsor container. These are settings
 * parsed from configuration, a gateway mapper built from those settings and the current service
 * name, a provider over the mapper, a client factory, and two request filters that differ only in
 * whether a password is required. Most components are built by factory lambdas that fetch their
 * dependencies through ServiceLocation when first resolved, not during registration, so
 * registration order among them does not matter here.
 */
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Obrotro.DeliveryServices.Authentication.GallaVik.Client;
using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions;
using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Parsers;
using Obrotro.DeliveryServices.Authentication.GallaVik.ProtocolChoices;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.DefaultStartupModule
{
    using Obrotro.DeliveryServices.Mvc;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.Web.Route;

    public class StartupModule : IStartupModule
    {
        public void Initialize()
        {
        }

        [System.ComponentModel.Localizable(false)]
        public void RegisterComponents()
        {
            // The container comes from the global locator initializer, so that locator must
            // already be set up before RegisterComponents runs.
            var container = GetWindsorContainer();

            // Under Windsor's default singleton lifestyle, the settings are parsed once, on first
            // resolution.
            container.Register(
                Component.For<GallaVikSettings>()
                    .Named("agBasicSettings")
                    .UsingFactoryMethod(() =>
                    {
                        return
                            new GallaVikSettingsParser().CreateGallaVikSettings();
                    }, managedExternally: false));

            // The service name is read from RoutingHelper when the mapper is first built, not on
            // each request.
            container.Register(
                Component.For<IGatewayMapper>()
                    .Named("agBasicGatewayMapper")
                    .UsingFactoryMethod(() => new GatewayMapperBase(
                        ServiceLocation.GetInstance<GallaVikSettings>(),
                        RoutingHelper.GetServiceName()),
                    managedExternally: false));

            container.Register(
                Component.For<IGallaVikProvider>()
                    .Named("agBasicProvider")
                    .UsingFactoryMethod(() => new GallaVikProvider(
                        ServiceLocation.GetInstance<IGatewayMapper>()),
                    managedExternally: false));

            // Windsor builds this one from the type itself, so its constructor dependencies come
            // from the container rather than from a lambda.
            container.Register(
                Component.For<IAGClientFactory>()
                    .Named("agClientFactory")
                    .ImplementedBy(typeof(AGClientFactory)));

            // Two filters share the IChoiceRequestFilter service, so consumers pick one by name,
            // and an unnamed resolve gets Windsor's first registration, which is this
            // password-required one.
            container.Register(
                Component.For<IChoiceRequestFilter>()
                    .Named("GallaVikRequestFilterPasswordRequired")
                    .UsingFactoryMethod(() => new GallaVikRequestFilter(
                        ServiceLocation.GetInstance<GallaVikSettings>(),
                        ServiceLocation.GetInstance<IGatewayMapper>(), true),
                        // password required
                    managedExternally: false));

            container.Register(
                        Component.For<IChoiceRequestFilter>()
                            .Named("GallaVikRequestFilterPasswordNotRequired")
                            .UsingFactoryMethod(() => new GallaVikRequestFilter(
                                ServiceLocation.GetInstance<GallaVikSettings>(),
                                ServiceLocation.GetInstance<IGatewayMapper>(), false), // password not required
                            managedExternally: false));
        }

        public void PreRegisterComponents()
        {
        }

        public void PostRegisterComponents()
        {
        }

        private static WindsorContainer GetWindsorContainer()
        {
            return Obrotro.DeliveryServices.WindsorServiceLocator.WindsorServiceLocatorInitializer.Locator
                .Container;
        }
    }
}
