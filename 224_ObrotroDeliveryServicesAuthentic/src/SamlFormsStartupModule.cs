/*
 * Registers the SAML forms services with the Windsor container behind the service locator:
 * protocol settings, a SAML manager, the forms conversation factory and an HMAC for relay state.
 * Each registration supplies a factory method, so Windsor runs the lambda when the component is
 * resolved, not when it is registered. The manager's factory reads the settings back through
 * ServiceLocation, so it depends on the settings component being resolvable there. Initialize and
 * the pre- and post-registration hooks do nothing.
 */
namespace Obrotro.DeliveryServices.Authentication.Saml20.Forms
{
    using System.ComponentModel;

    using Obrotro.DeliveryServices.Authentication.Saml20.Configuration;
    using Obrotro.DeliveryServices.Authentication.Saml20.Forms.Configuration;
    using Obrotro.DeliveryServices.Authentication.Saml20.Forms.Conversation;
    using Obrotro.DeliveryServices.Authentication.Saml20.IdGenerator;
    using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations.Interfaces;
    using Obrotro.DeliveryServices.Mvc;
    using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
    using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
    using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Factories;
    using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.WindsorServiceLocator;

    using Castle.MicroKernel.Registration;
    using Component = Castle.MicroKernel.Registration.Component;
    using Castle.Windsor;

    /// <summary>
    /// SAML Forms authentication module
    /// </summary>
    [Localizable(false)]
    public class SamlFormsStartupModule : IStartupModule
    {
        /// <summary>
        /// Name of the SAML sub-service for registering with the ServiceLocator
        /// </summary>
        public const string SamlFormsSamlManagerName = @"SamlFormsManager";

        /// <summary>
        /// Name of the SAML Forms conversation for registering with the ServiceLocator
        /// </summary>
        public const string SamlFormsConversationFactoryName = @"SamlForms";

        /// <summary>
        /// Name of the SAML Forms protocol settings for registering with the ServiceLocator
        /// </summary>
        public const string SamlFormsSettingsName = @"SamlFormsSettings";

        public void Initialize()
        {
        }

        /// <summary>
        /// Registration order does not limit resolution order here, because every factory is
        /// deferred until resolve time.
        /// </summary>
        public void RegisterComponents()
        {
            var windsorContainer = GetWindsorContainer();

            // The certificate manager is fetched from the service locator only when the settings
            // are first built.
            windsorContainer.Register(
                Component
                    .For<SamlFormsSettings>()
                    .Named(SamlFormsSettingsName)
                    .UsingFactoryMethod(() => new SamlFormsParser().CreateSamlFormsSettings(ServiceLocation.GetInstance<ICertificateManager>())));

            // Only the SamlSettings part of the registered settings reaches the manager, together
            // with a new default ID generator.
            windsorContainer.Register(
                Component
                    .For<SamlManager>()
                    .Named(SamlFormsSamlManagerName)
                    .UsingFactoryMethod(() => new SamlManager(ServiceLocation.GetInstance<SamlFormsSettings>().SamlSettings, new DefaultSamlIdGenerator())));

            windsorContainer.Register(
                Component
                    .For<IFormsConversationFactory>()
                    .Named(SamlFormsConversationFactoryName)
                    .UsingFactoryMethod(() => new SamlConversationFactory()));

            // The same "samlRelayState" string both names the component and is passed to
            // HmacFactory along with the cryptographic settings.
            windsorContainer.Register(
                Component
                    .For<Hmac>()
                    .Named(@"samlRelayState")
                    .UsingFactoryMethod(() => new HmacFactory(ServiceLocation.GetInstance<ICryptographicSettings>(), @"samlRelayState").CreateHmac()));
        }

        public void PreRegisterComponents()
        {
        }

        public void PostRegisterComponents()
        {
        }

        /// <summary>
        /// Reads the static locator's container, so that locator must already be initialized when
        /// RegisterComponents runs.
        /// </summary>
        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
