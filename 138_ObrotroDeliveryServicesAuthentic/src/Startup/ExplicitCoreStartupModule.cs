using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using Obrotro.DeliveryServices.Authentication.Services.Framework.TokenServices;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.Startup
{
    /// <summary>
    /// Registers the explicit logic of the web application's <c>obrotro.deliveryservices/explicitBL</c> section:
    /// the ExplicitFactory that ExplicitLogicConsumerAttribute and the explicit controllers resolve, and the
    /// token action that wipes held passwords when a token is destroyed.
    /// </summary>
    public class ExplicitCoreStartupModule : IStartupModule
    {
        public static readonly string ExplicitFactoryName = "explicitFactory";
        public static readonly string PasswordDestroyTokenActionName = "passwordDestroyTokenAction";

        public void Initialize()
        {
        }

        public void RegisterComponents()
        {
            WindsorContainer container = WindsorServiceLocatorInitializer.Locator.Container;

            container.Register(
                Component.For<ExplicitFactory>().Named(ExplicitFactoryName)
                    .UsingFactoryMethod(
                        () => new ExplicitFactory(
                            new ExplicitSettingsParser().CreateExplicitSettings(),
                            ServiceLocation.GetInstanceOrDefault<AuthenticationSettings>())));

            container.Register(
                Component.For<IDestroyTokenAction>().Named(PasswordDestroyTokenActionName)
                    .ImplementedBy<PasswordDestroyTokenAction>());
        }

        public void PreRegisterComponents()
        {
        }

        public void PostRegisterComponents()
        {
        }
    }
}
