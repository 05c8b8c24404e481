/*
 * Registers the web application's services in the Windsor container as a startup module.
 * PreRegisterComponents adds the feature toggle state and credential wallet settings,
 * RegisterComponents adds localisation, logging, security, token, wallet, routing, session and
 * periodic-task components, and PostRegisterComponents resolves the periodic task runner. Most
 * registrations are factory lambdas that call ServiceLocation when the component is first
 * resolved, so a dependency only has to be registered by then, not at registration time. The
 * exception is the feature toggle state, which RegisterComponents resolves immediately, so it
 * needs PreRegisterComponents to have run first.
 */
using System;
using System.Collections.Generic;
using System.Web.Configuration;

using Castle.MicroKernel.Registration;
using Castle.Windsor;

using Obrotro.DeliveryServices.Security.Tokens.Configuration.Factories;
using Obrotro.DeliveryServices.CloudServices.Interfaces;
using Obrotro.DeliveryServices.CredentialWallet.ClientProxy;
using Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration;
using Obrotro.DeliveryServices.CredentialWallet.Configuration;
using Obrotro.DeliveryServices.CredentialWallet.Contract;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.Localisation;
using Obrotro.DeliveryServices.Localisation.Interfaces;
using Obrotro.DeliveryServices.Logging;
using Obrotro.DeliveryServices.Logging.Interfaces;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.Mvc.PeriodicTasks;
using Obrotro.DeliveryServices.Mvc.Utilities;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;

using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.DeliveryServices.Security.Certificates.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.ObneZo.Configuration.Factories;
using Obrotro.DeliveryServices.Security.ObneZo.Configuration.Settings;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Jwt.Factories;
using Obrotro.DeliveryServices.Security.Tokens.Saml11.Factories;
using Obrotro.DeliveryServices.Web.Route.Configuration;

namespace Obrotro.DeliveryServices.WebApplication
{
    public class WebApplicationModule : IStartupModule
    {
        /// <summary>
        /// Public constants naming the wallet and wallet-monitoring registrations below.
        /// </summary>
        public const string DefaultCredentialWalletName = "defaultCredentialWallet";
        public const string DefaultCredentialWalletMonitoringName = "defaultCredentialWalletMonitoring";
        /// <summary>
        /// Static, so the runner resolved in PostRegisterComponents stays referenced for the
        /// application's lifetime.
        /// </summary>
        private static PeriodicTaskRunner periodicTaskRunner;

        public void Initialize()
        {
        }

        /// <summary>
        /// With Windsor's default singleton lifestyle each factory lambda here runs once, on first
        /// resolve; the cloud JWT token manager is the one per-request exception.
        /// </summary>
        public void RegisterComponents()
        {
            var container = GetWindsorContainer();

            container.Register(
                 Component.For<ILocalisedResourceProvider>().Named("localisationProvider")
                    .UsingFactoryMethod<ILocalisedResourceProvider>(
                        () => new LocalisationConfigurationParser().CreateLocalisedResourceProvider()));

            // The provider is fetched through ServiceLocation inside the lambda, so the
            // localisationProvider registration above is resolved at that moment, not when this
            // line runs.
            container.Register(
                 Component.For<ILocaliserFactory>().Named("localiserFactory")
                    .UsingFactoryMethod(
                        () => new DefaultLocaliserFactory(ServiceLocation.GetInstance<ILocalisedResourceProvider>())));

            container.Register(
                Component.For<ILogger>().Named("logger")
                    .UsingFactoryMethod<ILogger>(
                        () => new LoggerConfigurationParser().CreateLogger()));

            container.Register(
                Component.For<AuthenticationSettings>().Named("authenticationSettings")
                    .UsingFactoryMethod(
                        () => new AuthenticationSettingsConfigurationParser().CreateAuthenticationSettings()));

            // Windsor constructs these implementations itself and satisfies their constructor
            // dependencies from the container.
            container.Register(
                Component.For<IClaimsPrincipalFactory>().Named("claimsPrincipalFactory")
                    .ImplementedBy<ClaimsPrincipalFactoryBase>());

            container.Register(
                Component.For<ICryptographicSettings>().Named("cryptographicSettings")
                    .UsingFactoryMethod<ICryptographicSettings>(
                        () => new CryptographicSettingsConfigurationParser().CreateCryptographicSettings()));

            container.Register(
                Component.For<ICertificateStore>().Named("dsCertificateStore")
                    .ImplementedBy<CertificateStoreBase>());

            // StoreFront Cloud Deployment
            IFeatureToggleState featureToggleState = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>(
                                                         "featureToggleState");
            // Resolved now, not lazily, so featureToggleState must already be registered by
            // PreRegisterComponents when this method runs.
            bool isCloudDeployment = featureToggleState.IsEnabled(
                                         "StoreFrontCloudDeployment");
            // The certificate manager is registered here only for non-cloud deployments; its
            // factory reads the certificate store and cryptographic settings registered just
            // above.
            if (!isCloudDeployment)
            {
                container.Register(
                    Component.For<ICertificateManager>().Named("certificateManager")
                        .UsingFactoryMethod(
                            () => new CertificateManagerConfigurationParser(
                                ServiceLocation.GetInstance<ICertificateStore>(),
                                ServiceLocation.GetInstance<ICryptographicSettings>()).CreateCertificateManager()));
            }

            container.Register(
                Component.For<ITokenManagerSettings>().Named("tokenManagerSettings")
                    .UsingFactoryMethod<ITokenManagerSettings>(
                        () => new TokenManagerSettingsConfigurationParser().CreateTokenManagerSettings()));

            // If the JWT authentication token feature toggle is enabled, use the JWT token manager
            if (FeatureToggleState.IsFeatureToggleEnabled("Obrotro.StoreFront.AuthenticationToken.Jwt"))
            {
                // StoreFront Cloud Deployment
                if (ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>("featureToggleState")
                        .IsEnabled("StoreFrontCloudDeployment"))
                {
                    // Selection: JWT toggle on and cloud on gives this cloud JWT manager; JWT on
                    // and cloud off gives the settings-based JwtTokenManagerFactory; JWT off gives
                    // SAML 1.1 whatever the cloud flag. The JWT toggle is read through the static
                    // FeatureToggleState.IsFeatureToggleEnabled, the cloud flag through the
                    // registered instance. PerWebRequest makes Windsor build a new manager,
                    // resolving ICloudCustomer, for each HTTP request.
                    container.Register(
                        Component.For<ITokenManager>().Named("tokenManager")
                            .UsingFactoryMethod(
                                () =>
                                new JwtTokenCloudManagerFactory(
                                    ServiceLocation.GetInstance<IClaimsPrincipalFactory>(),
                                    ServiceLocation.GetInstance<ICertificateManager>(),
                                    ServiceLocation.GetInstance<Obrotro.StoreFrontConfiguration.Interfaces.ICloudCustomer>(),
                                    "-i", "Dazzle Resource Consumer")
                                    .CreateTokenManager())
                            .LifeStyle.PerWebRequest);
                }
                else
                {
                    container.Register(
                        Component.For<ITokenManager>().Named("tokenManager")
                            .UsingFactoryMethod(
                                () =>
                                    new JwtTokenManagerFactory(
                                    ServiceLocation.GetInstance<ITokenManagerSettings>(),
                                    ServiceLocation.GetInstance<IClaimsPrincipalFactory>(),
                                    ServiceLocation.GetInstance<ICertificateManager>()).CreateTokenManager()));
                }
            }
            else
            {
                // Takes the same three dependencies as the non-cloud JWT factory.
                container.Register(
                    Component.For<ITokenManager>().Named("tokenManager")
                        .UsingFactoryMethod(
                            () =>
                                new Saml11TokenManagerFactory(
                                ServiceLocation.GetInstance<ITokenManagerSettings>(),
                                ServiceLocation.GetInstance<IClaimsPrincipalFactory>(),
                                ServiceLocation.GetInstance<ICertificateManager>()).CreateTokenManager()));
            }

            // The wallet adapter is built from CredentialWalletClientProxySettings, which
            // PreRegisterComponents registers.
            container.Register(
                Component.For<ICredentialWallet>().Named(DefaultCredentialWalletName)
                    .UsingFactoryMethod(
                        () => new CredentialWalletServiceAdapter(
                            ServiceLocation.GetInstance<CredentialWalletClientProxySettings>())));

            // Monitoring reuses the resolved wallet instance through a cast; if the registered
            // ICredentialWallet does not implement ICredentialWalletMonitoring, resolving this
            // throws InvalidCastException.
            container.Register(
                    Component.For<ICredentialWalletMonitoring>().Named(DefaultCredentialWalletMonitoringName)
                        .UsingFactoryMethod<ICredentialWalletMonitoring>(
                            () => (ICredentialWalletMonitoring)ServiceLocation.GetInstance<ICredentialWallet>()));

            container.Register(
                    Component.For<RoutingSettings>().Named("routingConfiguration")
                        .UsingFactoryMethod(
                            () => new RoutingSectionParser().CreateRoutingConfiguration()));

            // CreateFromConfiguration is passed as a method group; Global.asax reads the resulting
            // SessionCookieName at session start.
            container.Register(
                Component.For<SessionStateSettings>().Named("sessionStateSettings")
                    .UsingFactoryMethod(SessionStateSettings.CreateFromConfiguration));

            container.Register(
                Component.For<SessionManagerSettings>().Named("sessionManager")
                    .UsingFactoryMethod(
                        () => new SessionManagerConfigurationParser().CreateSessionManager()));

            container.Register(
                Component.For<PeriodicTaskRunner>().Named("periodicTaskRunner")
                    .UsingFactoryMethod(
                        () =>
                        {
                            // GetAllInstances runs when the runner is first resolved, in
                            // PostRegisterComponents, so it collects whatever IPeriodicTask
                            // components the container holds at that point.
                            IEnumerable<IPeriodicTask> periodicTasks = ServiceLocation.GetAllInstances<IPeriodicTask>();
                            return new PeriodicTaskRunner(periodicTasks);
                        }));
        }

        /// <summary>
        /// Registers what later registrations depend on: the feature toggle state, resolved during
        /// RegisterComponents itself, and the wallet client and wallet settings.
        /// </summary>
        public void PreRegisterComponents()
        {
            var container = GetWindsorContainer();

            container.Register(
                    Component.For<IFeatureToggleState>().Named("featureToggleState")
                        .UsingFactoryMethod(GetFeatureToggleState));

            container.Register(
                Component.For<CredentialWalletClientProxySettings>().Named("credentialWalletClientSettings")
                    .UsingFactoryMethod(
                        () => new CredentialWalletClientSettingsConfigParser().CreateCredentialWalletClientSettings()));

            container.Register(
                 Component.For<CredentialWalletSettings>().Named("credentialWalletSettings")
                     .UsingFactoryMethod(
                         () => new CredentialWalletSettingsConfigurationParser().CreateCredentialWalletSettings()));
        }

        public void PostRegisterComponents()
        {
            // Resolving here triggers the periodicTaskRunner factory, so the runner and its tasks
            // are created during startup rather than on first use elsewhere.
            periodicTaskRunner = ServiceLocation.GetInstance<PeriodicTaskRunner>();
        }

        /// <summary>
        /// All registrations go to the container behind the locator created by
        /// WindsorServiceLocatorInitializer.Initialize in Application_Start, so that call must
        /// precede any of these methods.
        /// </summary>
        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }

        private static IFeatureToggleState GetFeatureToggleState()
        {
            // A missing localCloudDebug gives false; otherwise Convert.ToBoolean parses it, so
            // "true" or "True" gives true, "false" gives false, and a non-boolean value such as
            // "yes" throws FormatException.
            bool cloudDebug = WebConfigurationManager.AppSettings["localCloudDebug"] != null && Convert.ToBoolean(WebConfigurationManager.AppSettings["localCloudDebug"]);
            // With localCloudDebug false the real FeatureToggleState is used; with it true,
            // NullFeatureToggleState is returned instead.
            if (!cloudDebug)
            {
                return new FeatureToggleState();
            }

            return new NullFeatureToggleState();
        }
    }
}
