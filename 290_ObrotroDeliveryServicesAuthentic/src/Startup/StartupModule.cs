/*
 * Registers two conversation factories under fixed names in the Windsor container held by the
 * shared service locator. Only RegisterComponents does any work; the other startup hooks are
 * empty.
 */
#region

using Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Conversations.Factories;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations.Interfaces;
using Obrotro.DeliveryServices.Mvc;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Obrotro.DeliveryServices.WindsorServiceLocator;

#endregion

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Startup
{
    public class StartupModule : IStartupModule
    {
        /// <summary>
        /// Both entries expose IFormsConversationFactory, so callers can tell them apart only by
        /// these registration names.
        /// </summary>
        public static readonly string ChangePasswordConversationFactoryName = "ChangePassword";
        public static readonly string AccountManagementConversationFactoryName = "SelfServiceAccountManagement";

        public void Initialize()
        {
        }

        public void RegisterComponents()
        {
            // The container comes from WindsorServiceLocatorInitializer.Locator, so that locator
            // must be set up before this method runs.
            WindsorContainer container = GetWindsorContainer();

            //register conversation factories
            container.Register(
                Component.For<IFormsConversationFactory>()
                    .Named(ChangePasswordConversationFactoryName)
                    .UsingFactoryMethod(() => new ElectivePasswordChangeConversationFactory(), false));

            // The lambda builds the factory when the container creates the component, not at
            // registration time.
            container.Register(Component.For<IFormsConversationFactory>()
                .Named(AccountManagementConversationFactoryName)
                .UsingFactoryMethod(() => new SelfServiceAccountManagementConversationFactory(), false));
        }

        public void PreRegisterComponents()
        {
        }

        public void PostRegisterComponents()
        {
        }

        private static WindsorContainer GetWindsorContainer()
        {
            var locator = WindsorServiceLocatorInitializer.Locator;
            return locator.Container;
        }
    }
}
