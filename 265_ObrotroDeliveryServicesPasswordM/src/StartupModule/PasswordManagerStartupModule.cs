/*
 * Registers a named ISelfServiceAccountManagerFactory with the shared Windsor container. A factory
 * method builds it: settings from PasswordManagerSettingsParser feed a
 * PasswordManagerWrapperFactory, which SelfServiceAccountManagerFactory then wraps. The other
 * startup hooks do nothing.
 */
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations.Factories;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.PasswordManager.Configuration.Model;
using Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.Forms;
using Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.PasswordManager;
using Obrotro.DeliveryServices.WindsorServiceLocator;

namespace Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.StartupModule
{
    public class PasswordManagerStartupModule : IStartupModule
    {
        /// <summary>
        /// The component is registered under this name, so any lookup by name must use this exact
        /// string.
        /// </summary>
        public const string PasswordManagerSelfServiceAccountManagementFormFactoryName = "passwordManagerSelfServiceAccountManagement";

        public void Initialize()
        {
            
        }
        
        public void RegisterComponents()
        {
            GetWindsorContainer().Register
            (
                Component.For<ISelfServiceAccountManagerFactory>()
                    .Named(PasswordManagerSelfServiceAccountManagementFormFactoryName)
                    .UsingFactoryMethod(() =>
                        new SelfServiceAccountManagerFactory(new PasswordManagerWrapperFactory(new PasswordManagerSettingsParser().CreatePasswordManagerSettings())))
            );
        }

        public void PreRegisterComponents()
        {
            
        }

        public void PostRegisterComponents()
        {
            
        }

        private static WindsorContainer GetWindsorContainer()
        {
            // The container comes from the static service locator, so that locator has to be set
            // up before RegisterComponents runs.
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
