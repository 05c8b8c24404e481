/*
 * Wires cloud authorization in at startup: it parses one ServiceSettings instance, hands a
 * transport factory built from it to TransactionTransportSwitch, and registers a settings provider
 * wrapping the same instance in the Windsor container.
 */
using Castle.MicroKernel.Registration;

using Castle.Windsor;

using Obrotro.DeliveryServices.Cloud.Authorization.Configuration;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.WindsorServiceLocator;

using com.obrotro.wing.core.xmlclient.transactions;

using Private.XML_Protocols.xmlclient.transactions;

namespace Obrotro.DeliveryServices.Cloud.Authorization
{
    public class StartupModule : IStartupModule
    {
        #region Constance Variable

        /// <summary>
        /// Used as the registered component name, so lookups by name must match this string.
        /// </summary>
        public static readonly string ICloudServiceSettingsProvider = "ICloudServiceSettingsProvider";

        #endregion

        #region IStartupModule interface Of StartupModule

        public void Initialize()
        {
            var container = GetWindsorContainer();

            // The transport factory and the registered provider share this single settings object,
            // so both see the same values.
            var cloudSettingsProvider = new SettingsParser(null).CreateSettings();

            // The constructor throws if CreateSettings returned null, before anything is
            // registered.
            TransactionTransportSwitch.setTransactionTransportFactory(new CloudServiceAuthorizationTransportFactory(cloudSettingsProvider));
            
            container.Register(
                Component.For<ICloudServiceSettingsProvider>().Named(ICloudServiceSettingsProvider).
                          UsingFactoryMethod(() => new CloudServiceSettingsAppConfigProvider(cloudSettingsProvider)));
        }

        public void RegisterComponents()
        {
        }

        public void PreRegisterComponents()
        {
        }

        public void PostRegisterComponents()
        {
        }

        #endregion IStartupModule interface Of StartupModule

        #region Private

        private static WindsorContainer GetWindsorContainer()
        {
            // Depends on the shared locator's container having been created before Initialize
            // runs.
            return WindsorServiceLocatorInitializer.Locator.Container;
        }

        #endregion Private
    }
}
