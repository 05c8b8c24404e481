/*
 * Registers this component's parts with the Windsor container that sits behind the service
 * locator. PreRegisterComponents registers the factory settings, which the parser builds when they
 * are first resolved. RegisterComponents registers the WCF service control, whose factory method
 * pulls both kinds of settings from the locator, so they must be registered by the time the
 * service is resolved. PostRegisterComponents does nothing.
 */
namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server
{
    using Obrotro.DeliveryServices.WindsorServiceLocator;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Configuration;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;

    using Castle.MicroKernel.Registration;
    using Castle.Windsor;

    [System.ComponentModel.Localizable(false)]
    public class DirectoryClaimStartupModule :IStartupModule
    {
        #region Implementation of IStartupModule
        /// <summary>
        /// Register components in service locator.
        /// </summary>
        public void RegisterComponents()
        {
            var container = GetWindsorContainer();
            // The explicit name keeps this registration apart from other IWcfServiceControl
            // components in the same container.
            container.Register(
                Component.For<IWcfServiceControl>()
                         .Named("delegatedDirectoryClaimFactoryService")
                         .UsingFactoryMethod(() => new DelegatedDirectoryClaimFactory(ServiceLocation.GetInstance<DirectoryClaimFactorySettings>(), ServiceLocation.GetInstance<ServiceControlsSettings>()))
                         );
           
        }

        public void PreRegisterComponents()
        {
            var container = GetWindsorContainer();
            container.Register(
                Component.For<DirectoryClaimFactorySettings>()
                    .Named("directoryClaimFactorySettings")
                    .UsingFactoryMethod(() => { return new DirectoryClaimFactorySettingsParser().CreateDirectoryClaimFactorySettings(); }));
        }

        public void PostRegisterComponents()
        {
        }

        /// <summary>
        /// All three registration methods write into the one container held by the shared Windsor
        /// locator initializer.
        /// </summary>
        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
        #endregion
    }
}
