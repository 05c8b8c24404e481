/*
 * Registers the synchronisation service with the Windsor container as an IWcfServiceControl named
 * after its service settings. The settings come from the configuration parser and the service
 * locator. Nothing is registered when no settings entry matches.
 */
using System.Linq;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Factories;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser
{
    public class SubscriptionsSynchroniserStartupModule : IStartupModule
    {
        public void RegisterComponents()
        {
            var container = GetWindsorContainer();

            var settingsParser = new SubscriptionsSynchroniserSettingsConfigurationParser();
            var synchronisationSettings = settingsParser.CreateSubscriptionsSynchroniserSettings();
            var serviceControlSettings = ServiceLocation.GetInstance<ServiceControlsSettings>();
            // The match uses the service name from the synchroniser settings and is
            // case-sensitive.
            var settings = serviceControlSettings.FirstOrDefault(scs => scs.Name.Equals(synchronisationSettings.ServiceName));

            if (settings != null)
            {
                // The factory method builds the service with the settings captured here, and
                // Windsor calls it when the component is resolved.
                container.Register(Component.For<IWcfServiceControl>()
                                       .Named(settings.Name)
                                       .UsingFactoryMethod(() =>
                                                               {
                                                                   return new SubscriptionsSynchronisationService(settings, synchronisationSettings);
                                                               }));
            }
        }

        public void PreRegisterComponents()
        {
        }

        public void PostRegisterComponents()
        {
        }

        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }        
    }
}
