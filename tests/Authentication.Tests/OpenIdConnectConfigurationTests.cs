using System;
using System.Configuration;
using System.IO;
using System.Xml;
using Obrotro.DeliveryServices.Authentication.OpenIDConnect.Configuration;
using Obrotro.StoreFront.Model.Authentication.Athena;
using Xunit;

namespace Authentication.Tests.OpenIdConnectConfiguration
{
    /// <summary>
    /// The OpenID Connect configuration element of part 277: settings built from config, and its model mapping.
    /// </summary>
    public class OpenIdConnectConfigurationTests
    {
        /// <summary>Holds the element as the section of a host would (no section of this part holds it).</summary>
        private class HostSection : ConfigurationSection
        {
            [ConfigurationProperty("oidc")]
            public OpenIdConnectElement Oidc => (OpenIdConnectElement)this["oidc"];

            public static OpenIdConnectElement Load(string discovery)
            {
                var section = new HostSection();
                var xml = "<s><oidc discovery=\"" + discovery + "\"><client name=\"sf\" secret=\"s3\" /></oidc></s>";
                section.DeserializeSection(XmlReader.Create(new StringReader(xml)));
                return section.Oidc;
            }
        }

        [Theory]
        [InlineData("https://127.0.0.1/.well-known/openid-configuration", true)]
        [InlineData("http://127.0.0.1/.well-known/openid-configuration", false)]
        [InlineData("", false)]
        public void BuildsSettingsFromConfigAndOnlyHttpsIsValid(string discovery, bool valid)
        {
            var settings = HostSection.Load(discovery).BuildOidcSettings();

            Assert.Equal(discovery == "" ? null : new Uri(discovery), settings.DiscoveryEndpoint);
            Assert.Equal("sf", settings.ClientSettings.Name);
            Assert.Equal("s3", settings.ClientSettings.Secret);
            Assert.Equal(valid, settings.IsValid);
        }

        [Fact]
        public void DiscoveryWithQueryIsRejectedOnLoad()
        {
            Assert.ThrowsAny<ConfigurationException>(() => HostSection.Load("https://127.0.0.1/d?x=1"));
        }

        [Fact]
        public void SetThenGetRoundTripsTheModel()
        {
            var element = HostSection.Load("");
            element.Set(new AthenaAuthentication
            {
                Discovery = new Uri("https://127.0.0.1/d"),
                Client = new AthenaClient { Id = "store", Secret = "pw" }
            });

            var model = (AthenaAuthentication)element.Get();
            Assert.Equal(new Uri("https://127.0.0.1/d"), model.Discovery);
            Assert.Equal("store", model.Client.Id);
            Assert.Equal("pw", model.Client.Secret);

            element.Set(new AthenaAuthentication { Client = new AthenaClient { Id = "store", Secret = "pw" } });
            Assert.Equal(string.Empty, element.DiscoveryUrl);
            Assert.Null(((AthenaAuthentication)element.Get()).Discovery);
        }

        [Fact]
        public void SetRejectsNullAndOtherModelsLeavingElementUntouched()
        {
            var element = HostSection.Load("https://127.0.0.1/d");

            Assert.Throws<ArgumentNullException>(() => element.Set(null));
            Assert.Throws<NullReferenceException>(() => element.Set(new AthenaClient { Id = "x" }));
            Assert.Throws<NullReferenceException>(() => element.Client.Set(new AthenaAuthentication()));
            Assert.Equal("https://127.0.0.1/d", element.DiscoveryUrl);
            Assert.Equal("sf", element.Client.Client);
        }
    }
}
