namespace Framework.Tests.CredentialWalletConfiguration
{
    using System;
    using System.Configuration;
    using System.IO;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
    using Xunit;

    // The credential wallet client's settings as the web application (075) registers them for its wallet adapter.
    [Collection("DeliveryServicesConfiguration")]
    public sealed class CredentialWalletClientConfigurationTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "ds-cwclient-" + Guid.NewGuid().ToString("N") + ".config");

        public CredentialWalletClientConfigurationTests()
        {
            File.WriteAllText(file,
                "<configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">" +
                "<section name=\"credentialWalletClient\" type=\"" + typeof(CredentialWalletClientSection).AssemblyQualifiedName + "\" />" +
                "<section name=\"otherSection\" type=\"" + typeof(AppSettingsSection).AssemblyQualifiedName + "\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices>" +
                "<credentialWalletClient><clientEndpoint uri=\"net.pipe://localhost/Obrotro/CredentialWallet\" authenticationMode=\"none\" /></credentialWalletClient>" +
                "<otherSection /></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(file);
        }

        [Fact]
        public void ParserReadsTheClientEndpointAndNoneFromAMissingOrForeignSection()
        {
            var endpoint = new CredentialWalletClientSettingsConfigParser(null).CreateCredentialWalletClientSettings().Endpoint;

            Assert.Equal(new Uri("net.pipe://localhost/Obrotro/CredentialWallet"), endpoint.Uri);
            Assert.Equal(AuthenticationMode.none, endpoint.AuthenticationMode);
            Assert.Null(new CredentialWalletClientSettingsConfigParser("obrotro.deliveryservices/absent").CreateCredentialWalletClientSettings().Endpoint);
            Assert.Null(new CredentialWalletClientSettingsConfigParser("obrotro.deliveryservices/otherSection").CreateCredentialWalletClientSettings().Endpoint);
        }
    }
}
