namespace Authentication.Tests.AuthenticationServicesStartupModule
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using Castle.MicroKernel.Registration;
    using Obrotro.DeliveryServices.Authentication.Fas;
    using Obrotro.DeliveryServices.Authentication.Kerberos;
    using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Client;
    using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Configuration;
    using Obrotro.DeliveryServices.Authentication.Saml20.TokenHandler;
    using Obrotro.DeliveryServices.Authentication.Services.BL.TokenServices;
    using Obrotro.DeliveryServices.Authentication.Services.BL.TokenValidation;
    using Obrotro.DeliveryServices.Authentication.Services.Configuration;
    using Obrotro.DeliveryServices.Authentication.Services.DefaultStartupModule;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.Security.Claims.Abstractions;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.WindsorServiceLocator;
    using Xunit;

    /// <summary>
    /// Part 187: the authentication service's default startup module, which registers in the web application the
    /// managers and factories that 024's, 015's, 209's and 229's controllers look up.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class AuthenticationServicesStartupModuleTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "ds-authstartup-" + Guid.NewGuid().ToString("N") + ".config");

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(path);
        }

        [Fact]
        public void StartupModuleRegistersTheManagersOfTheAuthenticationServiceSection()
        {
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='authenticationService' type='" + typeof(AuthenticationServiceSection).AssemblyQualifiedName + "' />"
                + "<section name='delegatedKerberosAuthentication' type='" + typeof(DelegatedKerberosAuthenticationClientConfigSection).AssemblyQualifiedName + "' />"
                + "</sectionGroup></configSections><obrotro.deliveryservices><authenticationService tokenServiceId='auth'>"
                + "<tokenValidationServices><add id='tvs' verifyingTokenServiceId='auth'><claims><add name='sid' type='urn:sid' /></claims></add></tokenValidationServices>"
                + "<protocolChoices><add protocol='ExplicitForms' relativeUrl='ExplicitAuth/' enabled='true' /><add protocol='HttpBasic' relativeUrl='HttpBasicAuth/' enabled='false' /></protocolChoices>"
                + "</authenticationService><delegatedKerberosAuthentication><clientEndpoint uri='net.tcp://127.0.0.1:1/kerberos' authenticationMode='none' /></delegatedKerberosAuthentication>"
                + "</obrotro.deliveryservices></configuration>");
            ConfigurationUtil.OverrideConfiguration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
            var service = new TokenServiceBase("auth", "Auth", new RelyingPartiesBase(new Dictionary<string, IRelyingParty>(), null, TimeSpan.FromHours(1), TimeSpan.FromHours(8)), null, null, new ClaimsPrincipalFactoryBase());
            WindsorServiceLocatorInitializer.Initialize();
            WindsorServiceLocatorInitializer.Locator.Container.Register(
                Component.For<ITokenManager>().Named("authStartupTestTokenManager").Instance(new TokenManagerBase(new TokenServicesBase(new Dictionary<string, ITokenService> { { "auth", service } }, null))),
                Component.For<IClaimsPrincipalFactory>().Named("authStartupTestClaimsPrincipalFactory").ImplementedBy<ClaimsPrincipalFactoryBase>());

            var module = new StartupModule();
            module.PreRegisterComponents();
            module.RegisterComponents();
            module.PostRegisterComponents();

            var choices = ServiceLocation.GetInstanceOrDefault<IProtocolChoicesManager>();
            Assert.Same(service, choices.IssuingTokenService);
            Assert.True(choices.IsProtocolEnabled("ExplicitForms"));
            Assert.False(choices.IsProtocolEnabled("HttpBasic"));
            Assert.Same(service, ServiceLocation.GetInstanceOrDefault<ITokenServicesManager>().TokenService);
            Assert.Equal(new[] { "tvs" }, ServiceLocation.GetInstanceOrDefault<ITokenValidationManager>().TokenValidationServices.Keys.ToArray());
            Assert.IsType<DelegatedKerberosAuthenticator>(ServiceLocation.GetInstance<IKerberosAuthenticator>(StartupModule.DefaultKerberosAuthenticator));
            Assert.IsType<DefaultSecurityTokenHandlerFactory>(ServiceLocation.GetInstance<ISecurityTokenHandlerFactory>("default"));
            Assert.IsType<StandardFasFactory>(ServiceLocation.GetInstance<IFasFactory>());
            // The claims factories build 065's directory claim client, which needs WCF's CacheSetting (not in Mono): named only.
            Assert.True(WindsorServiceLocatorInitializer.Locator.Container.Kernel.HasComponent("standardClaimsFactory"));
            Assert.True(WindsorServiceLocatorInitializer.Locator.Container.Kernel.HasComponent("FASClaimsFactory"));
        }
    }
}
