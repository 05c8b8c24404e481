using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.KeyExchange.Interfaces;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.KeyExchange.PlainText;
using Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.Configuration;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.WindsorServiceLocator;

namespace Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.StartUp
{
  public class DFAStartupModule : IStartupModule
  {
    public void Initialize() 
    {      
    }

    public void RegisterComponents()
    {
        // Registered under the name "ObrotroNone"; code that resolves a factory by that name gets
        // this plain-text handler factory. Windsor rejects a second registration with the same
        // name.
        GetWindsorContainer().Register(
            Component.For<IKeyExchangeHandlerFactory>().Named("ObrotroNone")
            .UsingFactoryMethod(() => new PlainTextKeyExchangeHandlerFactory()));
    }

    public void PreRegisterComponents()
    {
        // Windsor calls the factory method only on first resolve and reuses the result, since
        // singleton is its default lifestyle. Settings are parsed lazily, so parser failures
        // surface at first resolve.
        GetWindsorContainer().Register(
            Component.For<DFASettings>()
                .UsingFactoryMethod(() => new DFASettingsParser().CreateDelegatedFormsServerSettings()));
    }

    public void PostRegisterComponents()
    {
    }

    /// <summary>
    /// Returns the shared container, so registrations are visible to all modules.
    /// </summary>
    private static Castle.Windsor.WindsorContainer GetWindsorContainer()
    {
      return WindsorServiceLocatorInitializer.Locator.Container;
    }
    
  }
}
