/*
 * Registers the authentication services as named components in a Castle Windsor container, each
 * built by a factory lambda that runs when the component is resolved rather than at registration.
 * RegisterComponents gets the container from the Windsor service locator and adds token
 * validation, protocol choices and token services managers, directory claim settings and
 * factories, FAS and claims factories, a Kerberos authenticator and a security token handler
 * factory. Inside each lambda, configuration is read through a settings parser and dependencies
 * are pulled back through ServiceLocation, so several components rely on others registered here or
 * by other modules. PostRegisterComponents then resolves the protocol choices manager and logs
 * when no authentication method is available.
 */
using System.ComponentModel;
using Castle.Windsor;
using Obrotro.DeliveryServices.Authentication.Fas;
using Obrotro.DeliveryServices.Authentication.Kerberos;
using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Client;
using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Configuration;
using Obrotro.DeliveryServices.Authentication.Saml20;
using Obrotro.DeliveryServices.Authentication.Saml20.TokenHandler;
using Obrotro.DeliveryServices.Authentication.Services.BL.ProtocolChoices;
using Obrotro.DeliveryServices.Authentication.Services.BL.TokenServices;
using Obrotro.DeliveryServices.Authentication.Services.BL.TokenValidation;
using Obrotro.DeliveryServices.Authentication.Services.Configuration;
using Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices;
using Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenServices;
using Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation;
using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.Authentication.Services.Helpers;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Client;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Configuration;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Fas;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;
using Castle.MicroKernel.Registration;
using Component = Castle.MicroKernel.Registration.Component;
using Obrotro.DeliveryServices.WindsorServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Services.DefaultStartupModule
{
    /// <summary>
    /// Web Modules that registers components with the service locator.
    /// </summary>
    [Localizable(false)]
    public class StartupModule : IStartupModule
    {
        #region Public Constants

        /// <summary>
        /// Component name for the security token handler factory. Unlike the names below it is
        /// static readonly rather than const, so callers read its value at run time instead of
        /// having it inlined at compile time.
        /// </summary>
        public static readonly string DefaultSecurityTokenHandlerFactoryName = "default";

        /// <summary>
        /// Component names used as Windsor keys; each must stay unique in the container, since
        /// Windsor rejects a second component registered under an existing name.
        /// </summary>
        public const string DefaultTokenValidationManagerName = "tokenValidationManager";
        public const string DefaultProtocolChoicesManagerName = "protocolChoicesManager";
        public const string DefaultTokenServicesManagerName = "tokenServicesManager";
        public const string DelegatedDirectoryClientSettingsName = "delegatedDirectoryClaimFactorySettings";
        public const string DefaultDirectoryClaimFactoryName = "delegatedDirectoryClaimFactory";
        public const string DefaultFasFactoryName = "standardFasFactory";
        public const string DefaultClaimsFactoryName = "standardClaimsFactory";
        public const string FasClaimFactoryName = "FASClaimsFactory";
        public const string DefaultKerberosAuthenticator = "delegatedKerberosAuthenticator";

        #endregion

        #region IStartupModule Members

        /// <summary>
        /// Intentionally empty; this module's work happens in RegisterComponents and
        /// PostRegisterComponents.
        /// </summary>
        public void Initialize()
        {
            
        }

        public void RegisterComponents()
        {
            // Depends on WindsorServiceLocatorInitializer.Locator already holding a container when
            // this method runs.
            var container = GetWindsorContainer();

            #region TokenValidationManager

            // Settings parsing and dependency lookups happen inside the lambda, so a bad
            // configuration surfaces when the manager is first resolved, not here.
            container.Register(
                Component.For<ITokenValidationManager>()
                    .Named(DefaultTokenValidationManagerName)
                    .UsingFactoryMethod<ITokenValidationManager>(
                        () =>
                        {
                            var configSettings = new TokenValidationManagerSettingsParser().CreateTokenValidationManagerSettings();
                            // Neither IClaimsPrincipalFactory nor ITokenManager is registered in
                            // this method, so they must be available from elsewhere by the time
                            // this lambda runs.
                            var claimsPrincipalFactory = ServiceLocation.GetInstance<IClaimsPrincipalFactory>();
                            var tokenManager = ServiceLocation.GetInstance<ITokenManager>();

                            return new TokenValidationManagerFactoryBase(
                                configSettings,
                                claimsPrincipalFactory,
                                tokenManager)
                                .CreateTokenValidationManager();
                        }));

            #endregion

            #region ProtocolChoicesManager
            // Resolved in PostRegisterComponents, so this factory runs during startup and its
            // configuration is parsed then.
            container.Register(
                Component.For<IProtocolChoicesManager>()
                    .Named(DefaultProtocolChoicesManagerName)
                    .UsingFactoryMethod<IProtocolChoicesManager>(
                        () =>
                        {
                            var configSettings = new ProtocolChoicesSettingsParser().CreateProtocolChoicesSettings();
                            var tokenManager = ServiceLocation.GetInstance<ITokenManager>();

                            return new ProtocolChoicesManagerFactoryBase(
                                configSettings,
                                tokenManager)
                                .CreateProtocolChoicesManager();
                        }));

            #endregion

            #region TokenServicesManager

            // Built the same way as the protocol choices manager: parsed settings plus the shared
            // ITokenManager, passed to a factory base.
            container.Register(
                Component.For<ITokenServicesManager>()
                    .Named(DefaultTokenServicesManagerName)
                    .UsingFactoryMethod<ITokenServicesManager>(
                        () =>
                        {
                            var configSettings = new TokenServicesSettingsParser().CreateTokenServicesSettings();
                            var tokenManager = ServiceLocation.GetInstance<ITokenManager>();

                            return new TokenServicesManagerFactoryBase(
                                configSettings,
                                tokenManager)
                                .CreateTokenServicesManager();
                        }));

            #endregion

            #region DelegatedDirectoryClientSettingsName

            // Registering the parsed settings as their own component lets the directory claim
            // factory below resolve them by type.
            container.Register(
                Component
                    .For<DelegatedDirectoryClaimFactorySettings>()
                    .Named(DelegatedDirectoryClientSettingsName)
                    .UsingFactoryMethod(
                        () =>
                        {
                            var parser = new DelegatedDirectoryClaimFactorySettingsParser();
                            return parser.CreateClientSettings();
                        }));

            #endregion

            #region DelegatedDirectoryClaimFactory

            container.Register(
                Component
                    .For<IDirectoryClaimFactory>()
                    .Named(DefaultDirectoryClaimFactoryName)
                    .UsingFactoryMethod(
                        () =>
                        {
                            // Resolved by type, not by name; this returns the settings registered
                            // above as long as no other DelegatedDirectoryClaimFactorySettings
                            // component exists.
                            var configSettings = ServiceLocation.GetInstance<DelegatedDirectoryClaimFactorySettings>();
                            return new DelegatedDirectoryClaimFactory(configSettings);
                        }));

            #endregion

            #region StandardFasFactory

            container.Register(
                Component
                    .For<IFasFactory>()
                    .Named(DefaultFasFactoryName)
                    .UsingFactoryMethod(
                        () =>
                        {
                            // Has no dependencies, so nothing is resolved before it is created.
                            return new StandardFasFactory();
                        })
            );

            #endregion

            #region StandardClaimsFactory

            container.Register(
                Component
                    .For<IClaimsFactory>()
                    .Named(DefaultClaimsFactoryName)
                    .UsingFactoryMethod(
                        () =>
                        {
                            // The directory claim factory is looked up by its explicit name, which
                            // picks the delegated one even if other IDirectoryClaimFactory
                            // components are registered.
                            var configSettings = ServiceLocation.GetInstance<IDirectoryClaimFactory>(DefaultDirectoryClaimFactoryName);
                            return new StandardClaimsFactory(configSettings);
                        })
            );

            #endregion

            #region FasClaimFactory

            // Second IClaimsFactory registration. Windsor uses the first registered component when
            // a service is resolved by type alone, so a type-only lookup yields the standard
            // factory, and this one must be requested by FasClaimFactoryName.
            container.Register(
                Component
                    .For<IClaimsFactory>()
                    .Named(FasClaimFactoryName)
                    .UsingFactoryMethod(
                        () =>
                        {
                            // Both lookups are by type, so they return the first registered
                            // component for each service, which is the one registered above unless
                            // another module registered one earlier.
                            var directoryClaimFactory = ServiceLocation.GetInstance<IDirectoryClaimFactory>();
                            var fasFactory = ServiceLocation.GetInstance<IFasFactory>();
                            return new FasClaimFactory(directoryClaimFactory, fasFactory);
                        })
            );

            #endregion

            #region KerberosAuthenticator

            // The client settings parser runs inside the lambda, so Kerberos settings are read
            // only when the authenticator is resolved.
            container.Register(
                Component.For<IKerberosAuthenticator>().Named(DefaultKerberosAuthenticator).UsingFactoryMethod(() =>
                    new DelegatedKerberosAuthenticator(new DelegatedKerberosAuthenticationClientSettingsParser().CreateDelegatedAuthenticationClientSettings())
                )
            );
            #endregion

            #region HandlerFactory registration
            // The handler factory takes no constructor arguments, so resolving it triggers no
            // further lookups.
            container.Register(
                Component
                    .For<ISecurityTokenHandlerFactory>()
                    .Named(DefaultSecurityTokenHandlerFactoryName)
                    .UsingFactoryMethod(
                        () => new DefaultSecurityTokenHandlerFactory()));
            #endregion
        }

        /// <summary>
        /// Intentionally empty; no work is needed before registration.
        /// </summary>
        public void PreRegisterComponents()
        {
            
        }

        public void PostRegisterComponents()
        {
            // Going by the null check below, a missing registration yields null here instead of an
            // exception; resolving the manager runs its factory lambda, parsing settings and
            // resolving ITokenManager.
            var protocolChoicesManager = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();
            // Logs either when no manager is available or when one exists but reports no enabled
            // protocols; in both cases startup continues and nothing is thrown.
            if (protocolChoicesManager == null || !protocolChoicesManager.AnyProtocolsEnabled())
            {
                AuthCoreLogger.NoDeployedAndEnabledAuthenticationMethods();
            }
        }

        /// <summary>
        /// Single place that reaches into the static locator for the underlying Windsor container
        /// used by RegisterComponents.
        /// </summary>
        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }

        #endregion
    }
}
