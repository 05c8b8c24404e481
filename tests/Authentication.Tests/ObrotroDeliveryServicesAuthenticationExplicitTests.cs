namespace Authentication.Tests.AuthenticationExplicit
{
    using System;
    using System.Configuration;
    using System.IO;
    using Obrotro.DeliveryServices.Authentication.Explicit.Delegated.Configuration;
    using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Xunit;

    /// <summary>
    /// Part 174: the delegated explicit authentication client's settings, as the resources startup module (061)
    /// and AuthenticationClient (002) read them for the delegated authenticator (160), and the results' rules.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class ObrotroDeliveryServicesAuthenticationExplicitTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "ds-dexp-" + Guid.NewGuid().ToString("N") + ".config");

        public ObrotroDeliveryServicesAuthenticationExplicitTests()
        {
            File.WriteAllText(file,
                "<configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">" +
                "<section name=\"delegatedExplicitAuthentication\" type=\"" + typeof(DelegatedExplicitAuthenticationClientConfigSection).AssemblyQualifiedName + "\" />" +
                "<section name=\"otherSection\" type=\"" + typeof(AppSettingsSection).AssemblyQualifiedName + "\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices>" +
                "<delegatedExplicitAuthentication><clientEndpoint uri=\"net.pipe://localhost/Obrotro/Explicit/Delegated\" authenticationMode=\"none\" /></delegatedExplicitAuthentication>" +
                "<otherSection /></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(file);
        }

        [Fact]
        public void ParserReadsTheDefaultSectionsEndpointAndNothingFromAForeignOne()
        {
            var settings = new DelegatedExplicitAuthenticationClientSettingsParser(null).CreateDelegatedAuthenticationClientSettings();

            Assert.Equal(new Uri("net.pipe://localhost/Obrotro/Explicit/Delegated"), settings.Endpoint.Uri);
            Assert.Null(new DelegatedExplicitAuthenticationClientSettingsParser("obrotro.deliveryservices/otherSection").CreateDelegatedAuthenticationClientSettings());
        }

        [Fact]
        public void AnUnlockedAccountCountsAsSuccessButNoFailureDoes()
        {
            Assert.True(new UnlockAccountResult { UnlockAccountStatus = UnlockAccountStatus.SuccessAccountNotLocked }.IsSuccess());
            Assert.False(new UnlockAccountResult { UnlockAccountStatus = UnlockAccountStatus.FailedForbidden }.IsSuccess());
            Assert.False(new ChangePasswordResult { ChangePasswordStatus = ChangePasswordStatus.OldInvalid }.IsSuccess());
        }
    }
}
