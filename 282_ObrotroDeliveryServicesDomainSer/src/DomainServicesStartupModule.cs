/*
 * Registers an AuthenticationSettings component named "authenticationSettings" in the Windsor
 * container held by the service locator, during the pre-registration phase; the other two phases
 * do nothing.
 */
using System.ComponentModel;
using Castle.MicroKernel.Registration;
using Component = Castle.MicroKernel.Registration.Component;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Castle.Windsor;

namespace Obrotro.DeliveryServices.DomainServices.StartupModule
{
    [Localizable(false)]
    public class DomainServicesStartupModule : IStartupModule
    {
        public void RegisterComponents()
        {
        }

        public void PreRegisterComponents()
        {
            var windsorContainer = GetWindsorContainer();
            // The factory method defers parsing the authentication configuration until the
            // container first resolves the component, not at registration time.
            windsorContainer.Register(
                Component.For<AuthenticationSettings>()
                    .Named("authenticationSettings")
                    .UsingFactoryMethod(() => new AuthenticationSettingsConfigurationParser().CreateAuthenticationSettings(), false));
        }

        public void PostRegisterComponents()
        {
        }

        /// <summary>
        /// Reads the static locator's container, so the locator must be set up before
        /// PreRegisterComponents runs.
        /// </summary>
        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
