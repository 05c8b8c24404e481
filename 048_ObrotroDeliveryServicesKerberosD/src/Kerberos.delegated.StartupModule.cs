/*
 * Registers the Kerberos components in the Castle Windsor container that the shared service
 * locator holds. PreRegisterComponents registers KerberosSettings, built by
 * KerberosSettingsParser. RegisterComponents registers the authenticator as an IWcfServiceControl
 * named "delegatedKerberosAuthenticationService". Both use factory methods, so the parser and the
 * ServiceLocation lookups run when Windsor resolves the component, not when it is registered.
 */
namespace Obrotro.DeliveryServices.Kerberos.Delegated.Server
{
    using Castle.MicroKernel.Registration;
    using Castle.Windsor;

    using Obrotro.DeliveryServices.Authentication.Kerberos.Configuration;
    using Obrotro.DeliveryServices.Security.Authentication.Configuration;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.WindsorServiceLocator;
    using Obrotro.StoreFront.Model.WindowsServices.Domain;

    [System.ComponentModel.Localizable(false)]
    public class KerberosStartupModule : IStartupModule
    {
        public void RegisterComponents()
        {
            WindsorContainer windsorContainer = GetWindsorContainer();
            windsorContainer.Register(
                Component
                    .For<IWcfServiceControl>()
                    .Named("delegatedKerberosAuthenticationService")
                    .UsingFactoryMethod(() => new DelegatedKerberosAuthenticator(
                        ServiceLocation.GetInstance<AuthenticationSettings>(),
                        ServiceLocation.GetInstance<KerberosSettings>(),
                        ServiceLocation.GetInstance<ServiceControlsSettings>())));
        }

        public void PreRegisterComponents()
        {
            WindsorContainer windsorContainer = GetWindsorContainer();
            windsorContainer.Register(
                Component
                    .For<KerberosSettings>()
                    .Named("kerberosSettings")
                    .UsingFactoryMethod(() =>
                    {
                        return new KerberosSettingsParser().CreateKerberosSettings();
                    }));
        }

        /// <summary>
        /// No work is needed after registration.
        /// </summary>
        public void PostRegisterComponents()
        {
        }

        /// <summary>
        /// Every registration in this module goes into this one container.
        /// </summary>
        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
