using System;
using System.Configuration;
using System.IO;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.KeyExchange.Interfaces;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.KeyExchange.PlainText;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.Configuration;
using Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.StartUp;
using Obrotro.DeliveryServices.ServiceLocator;
using Xunit;

namespace Web.Tests.DelegatedFormsServer
{
    /// <summary>
    /// Part 256: the delegated forms authentication server's startup module registers the plain-text key exchange
    /// and the server settings read from the delegatedFormsServer section, which the forms protocol resolves.
    /// </summary>
    public sealed class DFAStartupModuleTests : IDisposable
    {
        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
        }

        private static void Start(string section)
        {
            var declaration = section == null ? "" :
                "<section name=\"delegatedFormsServer\" type=\"" + typeof(DFAConfigurationSection).AssemblyQualifiedName + "\" />";
            var file = Path.Combine(Path.GetTempPath(), "ds-dfa-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(file,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">" +
                declaration + "</sectionGroup></configSections><obrotro.deliveryservices>" + section + "</obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);
            FreshWindsorLocator.Initialize();
            var module = new DFAStartupModule();
            module.Initialize();
            module.PreRegisterComponents();
            module.RegisterComponents();
            module.PostRegisterComponents();
            File.Delete(file);
        }

        [Fact]
        public void StartupModuleRegistersPlainTextKeyExchangeAndConfiguredSettings()
        {
            Start("<delegatedFormsServer includeGroups=\"true\" />");

            Assert.IsType<PlainTextKeyExchangeHandlerFactory>(
                ServiceLocation.GetInstanceOrDefault<IKeyExchangeHandlerFactory>(PlainTextKeyExchangeHandlerFactory.ExchangeMethod));
            Assert.True(ServiceLocation.GetInstanceOrDefault<DFASettings>().IncludeGroups);
        }

        [Fact]
        public void MissingSectionFailsWhenTheSettingsAreFirstResolved()
        {
            Start(null);

            Assert.Throws<ConfigurationErrorsException>(() => ServiceLocation.GetInstanceOrDefault<DFASettings>());
        }
    }
}
