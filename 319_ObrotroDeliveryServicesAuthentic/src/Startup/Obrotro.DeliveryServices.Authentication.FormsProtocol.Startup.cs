using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Configuration;
using Obrotro.DeliveryServices.Localisation.Interfaces;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using System.Web.Hosting;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Startup
{
  /// <summary>
  /// The forms protocol settings must be registered in PreRegisterComponents before
  /// PostRegisterComponents resolves them to find the template path.
  /// </summary>
  public class FormsProtocolStartupModule : IStartupModule
  {
    public static readonly string DefaultFormsProtocolSettings = "defaultFormsProtocolSettings";
    public static readonly string DefaultFormsTemplateEngine = "defaultFormsTemplateEngine";

    /// <summary>
    /// Called by the hosting environment to initialize the component
    /// </summary>
    public void Initialize()
    {
    }

    /// <summary>
    /// Called by the hosting environment to register components
    /// </summary>
    public void RegisterComponents()
    {
    }

    /// <summary>
    /// Register components needed by RegisterComponents 
    /// </summary>
    public void PreRegisterComponents()
    {
      // The settings are registered with a factory method, so the parser runs when the settings
      // are first resolved, not at registration time.
      WindsorContainer container = GetWindsorContainer();
      container.Register(Component.For<FormsProtocolSettings>()
        .Named(DefaultFormsProtocolSettings)
        .UsingFactoryMethod(() => new FormsProtocolSettingsParser().CreateFormsProtocolSettingsSettings()));
    }

    /// <summary>
    /// Register components needed by other modules that have been registered 
    /// </summary>
    public void PostRegisterComponents()
    {
      // This runs after the other modules have registered, because it resolves ILocaliserFactory
      // and FormsProtocolSettings from the service locator.
      WindsorContainer container = GetWindsorContainer();
      // The template engine is created once, eagerly, and registered as a fixed instance.
      // HostingEnvironment.MapPath turns the configured virtual template path into a physical path
      // on disk.
      container.Register(Component.For<FormsTemplateEngine>().Named(DefaultFormsTemplateEngine)
        .Instance(FormsTemplateEngine.CreateTemplateEngine(
            ServiceLocation.GetInstance<ILocaliserFactory>(),
            HostingEnvironment.MapPath(ServiceLocation.GetInstance<FormsProtocolSettings>().TemplatePath))));
    }

    /// <summary>
    /// Accesses the underlying windsor container to get a reference
    /// </summary>
    /// <returns>Reference to the windsor container</returns>
    private static WindsorContainer GetWindsorContainer()
    {
      // Registrations go straight into the Windsor container that backs the shared service
      // locator, so ServiceLocation lookups can find them.
      return WindsorServiceLocatorInitializer.Locator.Container;
    }
  }
}
