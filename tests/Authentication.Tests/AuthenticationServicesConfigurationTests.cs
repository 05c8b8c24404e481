namespace Authentication.Tests.AuthenticationServicesConfiguration
{
    using System;
    using System.IO;
    using System.Linq;
    using Obrotro.DeliveryServices.Authentication.Services.Configuration;
    using Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices;
    using Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenServices;
    using Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.StoreFront.Model.Authentication;
    using Xunit;

    /// <summary>
    /// Part 107: the authentication service's section, which the default startup module's parsers
    /// read (protocol choices, token services, token validation) and the admin model maps as
    /// "authenticationService".
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class AuthenticationServicesConfigurationTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ds-as-" + Guid.NewGuid().ToString("N"));

        public AuthenticationServicesConfigurationTests()
        {
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, "web.config");
            File.WriteAllText(file,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">" +
                "<section name=\"authenticationService\" type=\"Obrotro.DeliveryServices.Authentication.Services.Configuration.AuthenticationServiceSection, Obrotro.DeliveryServices.Authentication.Services.Configuration\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices><authenticationService tokenServiceId=\"producer\">" +
                "<tokenValidationServices><add id=\"tvs\" verifyingTokenServiceId=\"producer\"><claims><add name=\"sid\" type=\"urn:sid\" /><add name=\"upn\" type=\"urn:upn\" /></claims></add></tokenValidationServices>" +
                "<protocolChoices><add protocol=\"ExplicitForms\" relativeUrl=\"ExplicitAuth/\" enabled=\"true\" path=\"explicit\"><properties><add name=\"k\" value=\"v\" /></properties></add>" +
                "<add protocol=\"HttpBasic\" relativeUrl=\"HttpBasicAuth/\" enabled=\"false\" /></protocolChoices>" +
                "</authenticationService></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ParsersReadTheStartupModuleSettingsAndNoneFromAMissingSection()
        {
            var choices = new ProtocolChoicesSettingsParser().CreateProtocolChoicesSettings();
            Assert.Equal("producer", choices.IssuingTokenServiceId);
            Assert.Equal(new[] { "ExplicitForms", "HttpBasic" }, choices.ProtocolChoices.Keys.ToArray());
            var forms = choices.ProtocolChoices["ExplicitForms"];
            Assert.True(forms.IsEnabled);
            Assert.Equal("ExplicitAuth/", forms.RelativeUrl);
            Assert.Equal("v", forms.Properties["k"]);
            Assert.False(choices.ProtocolChoices["HttpBasic"].IsEnabled);
            Assert.Empty(choices.ProtocolChoices["HttpBasic"].Properties);

            Assert.Equal("producer", new TokenServicesSettingsParser().CreateTokenServicesSettings().TokenServiceId);

            var validation = new TokenValidationManagerSettingsParser().CreateTokenValidationManagerSettings().ValidationServices["tvs"];
            Assert.Equal("producer", validation.VerifyingTokenServiceId);
            Assert.Equal(new[] { "urn:sid", "urn:upn" }, validation.AllowedClaimTypes);

            Assert.Null(new ProtocolChoicesSettingsParser("obrotro.deliveryservices/absent").CreateProtocolChoicesSettings());
        }

        [Fact]
        public void SectionGivesAndTakesTheAuthenticationModel()
        {
            var configured = (AuthenticationServiceSection)ConfigurationUtil.GetSection(AuthenticationServiceSection.DefaultSectionPath);
            var model = (Authentication)configured.Get();
            Assert.Equal("urn:upn", model.TokenValidators.Single().Claims[1].Type);

            var section = new AuthenticationServiceSection();
            section.Set(model);
            var forms = section.ProtocolChoices.Entries().First();
            Assert.Equal(new object[] { "producer", "ExplicitForms", "ExplicitAuth/", "explicit", "v" },
                new object[] { section.TokenServiceId, forms.Protocol, forms.RelativeUrl, forms.ConfigurationPath, forms.PropertyCollection.Entries().Single().Value });
            Assert.Equal("tvs", section.TokenValidationServices.Entries().Single().Id);
            Assert.Throws<NullReferenceException>(() => section.Set(new AuthenticationProtocolChoices()));
        }
    }
}
