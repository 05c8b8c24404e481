using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Obrotro.DeliveryServices.Authentication.Kerberos;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Helpers;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using PublicAPI.coreapi;
using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Configuration;
using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Client;
using Obrotro.DeliveryServices.WING;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
   /// <summary>
   /// <para>
   /// PnA Resources startup module. Handles plugin startup.
   /// </para>
   /// <para>Component: PnaResources - Core</para>
   /// </summary>
   public class PnaResourcesStartupModule : IStartupModule
   {
      /// <summary>
      /// Gets the named name under which the authenticator is registered in the service locator.
      /// </summary>
      public static readonly string DelegatedKerberosAuthenticator = "delegatedKerberosAuthenticator";

      /// <summary>
      /// Gets the name under witch the token user string provider is registered in the service locator
      /// </summary>
      public static readonly string TokenUserStringProvider = "tokenUserStringProvider";

      /// <summary>
      /// Gets the name under which the PNA Resources configuration is registered
      /// </summary>
      public static readonly string PnaResourcesConfigurationProvider = "pnaResourcesConfigurationProvider";

      /// <summary>
      /// Gets the name under which the Access Conditions setting is registered
      /// </summary>
      public static readonly string HttpAccessConditionProvider = "accessConditionProviderFactory";

      #region IStartupModule Members

      /// <summary>
      /// <para>
      /// Initialize module.
      /// </para>
      /// <para>Component: PnaResources - Core</para>
      /// </summary>
      public void Initialize()
      {
         // Unused for WebExperience as PnaResources are loaded into an existing site directly.
      }

      /// <summary>
      /// <para>
      /// Register the required plugin components. Any named or conventional types required will be registered here. 
      /// </para>
      /// <para>Component: PnaResources - Core</para>
      /// </summary>
      public void RegisterComponents()
      {
         // Registers into the shared container. Windsor rejects a second component with the same
         // name, so these names must stay unique.
         WindsorContainer container = GetWindsorContainer();

         // Registered by name so consumers can select it with TokenUserStringProvider.
         container.Register(Component.For<ITokenUserStringProvider>().Named(TokenUserStringProvider).ImplementedBy<UserSidTokenUserStringProvider>());

         // The factory runs on first resolve, not here, so configuration errors surface on first
         // use. Under Windsor's default singleton lifestyle it is parsed once. The SmartAccess
         // factory resolves this section by type.
         container.Register(Component.For<PnaResourcesSection>().Named(PnaResourcesConfigurationProvider)
            .UsingFactoryMethod(() => new PnaResourcesConfigurationParser().CreateConfiguration()));

         // Client settings are likewise parsed on first resolve.
         container.Register(Component.For<IKerberosAuthenticator>().Named(DelegatedKerberosAuthenticator)
            .UsingFactoryMethod(() => new DelegatedKerberosAuthenticator((new DelegatedKerberosAuthenticationClientSettingsParser()).CreateDelegatedAuthenticationClientSettings()))
         );

         //  Register SmartAccess
         if (ToggleEnabled("Obrotro.StoreFront.XenMobile.SmartAccess"))
         {
            // The credentials provider is disabled if signed header support hasn't been configured.
            container.Register(Component.For<IAccessConditionsProviderFactory>()
               .Named(HttpAccessConditionProvider)
               .UsingFactoryMethod(() => new AccessConditionsProviderFactory(ServiceLocation.GetInstance<PnaResourcesSection>(), ServiceLocation.GetInstance<ICertificateManager>())
            ));
         }
      }

      /// <summary>
      /// <para>
      /// Pre-register the required plugin components. Any required named or conventional types which serve as the base of a more specific combination should be registered here. 
      /// </para>
      /// <para>Component: PnaResources - Core</para>
      /// </summary>
      public void PreRegisterComponents()
      {
         // Unused as there are no prerequisite items
      }

      /// <summary>
      /// <para>
      /// Post-register the required plugin components.  Any required named or conventional types which depend on the initial registrations (in register components) can be post-registered, making it easier to refer to dependencies in the registration and swap out the plugin components with other implementations once all of the core components are registered.
      /// </para>
      /// <para>Component: PnaResources - Core</para>
      /// </summary>
      public void PostRegisterComponents()
      {
         // Unused as there are no required plugin components.
      }

      #endregion

      #region Private-Methods

      private static WindsorContainer GetWindsorContainer()
      {
         // The Windsor service locator must be initialised before RegisterComponents runs.
         return WindsorServiceLocatorInitializer.Locator.Container;
      }

      private static bool ToggleEnabled(string toggleName)
      {
         var toggleManager = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>();
         // A missing toggle service counts as enabled, so SmartAccess registers unless a toggle
         // manager explicitly reports it disabled.
         return toggleManager == null || toggleManager.IsEnabled(toggleName);
      }

      #endregion
   }
}
