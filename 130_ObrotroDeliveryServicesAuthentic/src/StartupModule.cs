/*
 * Registers the cloud forms authentication components in the shared Castle Windsor container under
 * fixed names. PreRegisterComponents adds the parsed CloudAuthenticationSettings, and
 * RegisterComponents adds trust settings, the Twilio SMS second-factor factory, the identity
 * service, claims, the authenticator, SAML and Athena OIDC parts, the relay-state HMAC, the
 * conversation factory and test secrets. Each registration uses a factory lambda that fetches its
 * dependencies through ServiceLocation when the component is first resolved, not when it is
 * registered. So the order of the Register calls does not matter, but every dependency must be
 * registered before anything that needs it is resolved.
 */
using System.Collections.Concurrent;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Obrotro.CloudServices.Identity.Api;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Clients;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Interfaces;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Automation;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Conversation;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.ExplicitAuthenticator;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.TwoFactor;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.TwoFactor.TwilioSms;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations.Interfaces;
using Obrotro.DeliveryServices.Authentication.Saml20;
using Obrotro.DeliveryServices.Authentication.Saml20.IdGenerator;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory;
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Factories;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.RalveVan.Cloud.DataStore.Client;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms
{
    public class StartupModule : IStartupModule
    {
        /// <summary>
        /// CloudAuthenticationSettings is registered under this name, but the factories below fetch
        /// it by type alone.
        /// </summary>
        public const string DefaultCloudAuthenticationSettings = "defaultCloudAuthenticationSettings";

        public const string CloudConversationFactoryName = "CloudForms";
        public const string TwilioTwoFactorProviderFactoryName = "TwilioSms2Factor";

        public const string CloudClaimsFactoryName = "cloudClaimsFactory";
        public const string IdentityServiceName = "identityService";

        public const string CloudAuthenticatorName = "cloudAuthenticator";

        public const string CloudFormsSamlManagerName = "CloudSamlFormsManager";

        public const string CloudFormsAthenaOidcManagerName = "CloudAthenaOidcManager";
        public const string CloudFormsAthenaDiscoveryClientName = "AthenaDiscoveryClient";
        public const string CloudFormsJwksClientName = "JwksClient";
        public const string CloudFormsAthenaTokenClientName = "AthenaTokenClient";
        public const string CloudFormsAthenaUserInfoClientName = "AthenaUserInfoClient";
        public const string CloudFormsAthenaTokenValidatorName = "AthenaTokenValidator";
        public const string CloudFormsGraphUserClientName = "AdGraphClient";

        public const string TrustSettingsName = "CloudTrustSettings";
        public const string TestSecretsName = "TestSecrets";

        public void Initialize()
        {
        }

        /// <summary>
        /// Windsor's default lifestyle is singleton, so each factory lambda here runs once per
        /// container, on first resolution.
        /// </summary>
        public void RegisterComponents()
        {
            var container = GetWindsorContainer();

            // The Twilio factory, the identity service and TestSecrets all fetch these trust
            // settings by TrustSettingsName.
            container.Register(
                Component.For<Configuration.TrustSettings>()
                    .Named(TrustSettingsName)
                    .UsingFactoryMethod(TrustSettingsFactory.Create));

            container.Register(Component.For<ITwoFactorProviderFactory>().Named(TwilioTwoFactorProviderFactoryName)
                .UsingFactoryMethod(() =>
                    new TwilioSmsTwoFactorProviderFactory(
                        ServiceLocation.GetInstance<CloudAuthenticationSettings>(),
                        ServiceLocation.GetInstance<TrustSettings>(TrustSettingsName))));

            // The general AuthenticationSettings is fetched with GetInstanceOrDefault, while the
            // cloud and trust settings use GetInstance.
            container.Register(Component.For<IIdentityService>()
                .Named(IdentityServiceName)
                .UsingFactoryMethod(() => CloudIdentityServiceFactory.Create(
                    ServiceLocation.GetInstance<CloudAuthenticationSettings>(),
                    ServiceLocation.GetInstanceOrDefault<Security.Authentication.Configuration.AuthenticationSettings>(),
                    ServiceLocation.GetInstance<TrustSettings>(TrustSettingsName))));

            // Wraps a directory claims factory around the identity service registered above, which
            // it fetches by IdentityServiceName.
            container.Register(Component.For<IClaimsFactory>()
                .Named(CloudClaimsFactoryName)
                .UsingFactoryMethod(() => new StandardClaimsFactory(
                    new CloudDirectoryClaimsFactory(
                        ServiceLocation.GetInstance<IIdentityService>(IdentityServiceName)))));

            container.Register(Component.For<IExplicitAuthenticator>()
                .Named(CloudAuthenticatorName)
                .UsingFactoryMethod(() => new CloudAuthenticator(
                    ServiceLocation.GetInstance<IIdentityService>(IdentityServiceName))));

            // Takes only the Saml section of the cloud settings, together with a new default ID
            // generator.
            container.Register(Component.For<SamlManager>()
                .Named(CloudFormsSamlManagerName)
                .UsingFactoryMethod(() => new SamlManager(
                    ServiceLocation.GetInstance<CloudAuthenticationSettings>().Saml,
                    new DefaultSamlIdGenerator()))
                );

            container.Register(Component.For<IAthenaDiscoveryClientAsync>()
                .Named(CloudFormsAthenaDiscoveryClientName)
                .UsingFactoryMethod(() => new AthenaDiscoveryClientAsync())
            );

            container.Register(Component.For<IJwksClientAsync>()
                .Named(CloudFormsJwksClientName)
                .UsingFactoryMethod(() => new JwksClientAsync())
            );

            container.Register(Component.For<IAthenaTokenValidator>()
               .Named(CloudFormsAthenaTokenValidatorName)
               .UsingFactoryMethod(() => new AthenaTokenValidator())
            );

            // AthenaOidcManager.Create is asynchronous, and AsyncHelper.RunSync blocks the
            // resolving thread until it finishes. It needs the Athena settings, the named identity
            // service and the named token validator, so those must be resolvable first.
            container.Register(Component.For<AthenaOidcManager>()
                .Named(CloudFormsAthenaOidcManagerName)
                .UsingFactoryMethod(() => AsyncHelper.RunSync(
                    () => AthenaOidcManager.Create(ServiceLocation.GetInstance<CloudAuthenticationSettings>().Athena,
                        ServiceLocation.GetInstance<IIdentityService>(IdentityServiceName),
                        ServiceLocation.GetInstance<IAthenaTokenValidator>(CloudFormsAthenaTokenValidatorName)))
                )
            );

            // The token and user-info clients fetch AthenaOidcManager by type. Whichever of them
            // is resolved first triggers the blocking creation above.
            container.Register(Component.For<IAthenaTokenClientAsync>()
                .Named(CloudFormsAthenaTokenClientName)
                .UsingFactoryMethod(() => new AthenaTokenClientAsync(ServiceLocation.GetInstance<AthenaOidcManager>()))
            );

            container.Register(Component.For<IAthenaUserInfoClientAsync>()
                .Named(CloudFormsAthenaUserInfoClientName)
                .UsingFactoryMethod(() => new AthenaUserInfoClientAsync(ServiceLocation.GetInstance<AthenaOidcManager>()))
            );

            container.Register(Component.For<IGraphUserClientAsync>()
                .Named(CloudFormsGraphUserClientName)
                .UsingFactoryMethod(() => new GraphUserClientAsync())
            );
            
            // The literal "cloudRelayState" is both the component name and the argument to
            // HmacFactory. No constant holds it, so callers must use that exact string.
            container.Register(Component.For<Hmac>()
                .Named("cloudRelayState")
                .UsingFactoryMethod(() =>
                    new HmacFactory(ServiceLocation.GetInstance<Security.Cryptography.Configuration.Interfaces.ICryptographicSettings>(),
                        "cloudRelayState").CreateHmac()));

            container.Register(Component.For<IFormsConversationFactory>()
                .Named(CloudConversationFactoryName)
                .UsingFactoryMethod(() => new CloudFormsConversationFactory()));

            container.Register(Component.For<ITestSecrets>()
                .Named(TestSecretsName)
                .UsingFactoryMethod(() => new TestSecrets(ServiceLocation.GetInstance<TrustSettings>(TrustSettingsName))));
        }

        /// <summary>
        /// Builds the cloud settings by parsing them with the certificate manager. Several
        /// factories in RegisterComponents depend on them, so this registration must exist before
        /// any of those factories is resolved.
        /// </summary>
        public void PreRegisterComponents()
        {
            var container = GetWindsorContainer();

            container.Register(Component.For<CloudAuthenticationSettings>()
                .Named(DefaultCloudAuthenticationSettings)
                .UsingFactoryMethod(() => new CloudAuthenticationSettingsParser().CreateCloudAuthenticationSettings(
                    ServiceLocation.GetInstance<Security.Certificates.Interfaces.ICertificateManager>())));

        }

        public void PostRegisterComponents()
        {

        }

        /// <summary>
        /// Every registration in this class goes into the container held by
        /// WindsorServiceLocatorInitializer.Locator.
        /// </summary>
        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
