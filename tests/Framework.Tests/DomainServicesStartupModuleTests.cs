using Obrotro.DeliveryServices.DomainServices.StartupModule;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Xunit;

namespace Framework.Tests.DomainServicesStartupModule
{
    public class DomainServicesStartupModuleTests
    {
        [Fact]
        public void PreRegistrationNamesTheAuthenticationSettingsInTheHostsContainer()
        {
            WindsorServiceLocatorInitializer.Initialize();
            var module = new Obrotro.DeliveryServices.DomainServices.StartupModule.DomainServicesStartupModule();

            module.PreRegisterComponents();
            module.RegisterComponents();
            module.PostRegisterComponents();

            var container = WindsorServiceLocatorInitializer.Locator.Container;
            var settings = container.Resolve<AuthenticationSettings>("authenticationSettings");
            Assert.NotNull(settings);
            Assert.Same(settings, container.Resolve<AuthenticationSettings>());
        }
    }
}
