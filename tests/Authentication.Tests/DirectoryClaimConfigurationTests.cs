namespace Authentication.Tests.DirectoryClaims
{
    using System;
    using System.Configuration;
    using System.DirectoryServices;
    using System.IO;
    using System.Reflection;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Configuration;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Configuration;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Server.Serializers;
    using Obrotro.StoreFront.Model.Authentication;
    using Xunit;

    // The directory claim sections as the authentication service's startup module (187, web application) and the
    // directory claim server's startup module (243, service host) read them through their parsers.
    [Collection("DeliveryServicesConfiguration")]
    public sealed class DirectoryClaimConfigurationTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "ds-dirclaim-" + Guid.NewGuid().ToString("N") + ".config");

        public DirectoryClaimConfigurationTests()
        {
            var serializer = typeof(StringCollectionSerializer).AssemblyQualifiedName;
            File.WriteAllText(file,
                "<configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">" +
                "<section name=\"delegatedDirectoryClaimFactory\" type=\"" + typeof(DelegatedDirectoryClaimFactoryClientSection).AssemblyQualifiedName + "\" />" +
                "<section name=\"directoryClaimFactory\" type=\"" + typeof(Section).AssemblyQualifiedName + "\" />" +
                "<section name=\"badSerializer\" type=\"" + typeof(Section).AssemblyQualifiedName + "\" />" +
                "<section name=\"noCategory\" type=\"" + typeof(Section).AssemblyQualifiedName + "\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices>" +
                "<delegatedDirectoryClaimFactory enabled=\"true\"><clientEndpoint uri=\"net.pipe://localhost/Obrotro/DelegatedDirectoryClaimFactory\" authenticationMode=\"windows\" />" +
                "<requiredProperties><add property=\"mail\" /><add property=\"memberOf\" /></requiredProperties></delegatedDirectoryClaimFactory>" +
                "<directoryClaimFactory root=\"LDAP://dc.example.com\" searchScope=\"OneLevel\" referralChasing=\"All\"><serializers>" +
                "<add attribute=\"memberOf\" serializer=\"" + serializer + "\" /></serializers></directoryClaimFactory>" +
                "<badSerializer root=\"LDAP://dc.example.com\"><serializers><add attribute=\"mail\" serializer=\"No.Such.Serializer\" /></serializers></badSerializer>" +
                "<noCategory root=\"LDAP://dc.example.com\" userCategory=\"\" />" +
                "</obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(file);
        }

        [Fact]
        public void DelegatedClientSettingsAndTheModelCarryEndpointAndRequiredProperties()
        {
            var settings = new DelegatedDirectoryClaimFactorySettingsParser().CreateClientSettings();
            var section = (DelegatedDirectoryClaimFactoryClientSection)ConfigurationUtil.GetSection("obrotro.deliveryservices/delegatedDirectoryClaimFactory");
            var model = (DelegatedDirectorySettings)section.Get();
            model.RequiredProperties.Clear();
            model.RequiredProperties.Add("cn");
            model.Enabled = false;

            section.Set(model);

            Assert.True(settings.Enabled);
            Assert.Equal(new Uri("net.pipe://localhost/Obrotro/DelegatedDirectoryClaimFactory"), settings.Endpoint.Uri);
            Assert.Equal(new[] { "mail", "memberOf" }, settings.RequiredProperties);
            Assert.False(section.Enabled);
            Assert.Equal(new[] { "cn" }, section.RequiredProperties.ToArray());
            Assert.Throws<NullReferenceException>(() => section.Set(model.ClientEndpoint));
        }

        [Fact]
        public void DirectorySettingsParseSearchOptionsAndSerializersAndRejectBadEntries()
        {
            var settings = new DirectoryClaimFactorySettingsParser().CreateDirectoryClaimFactorySettings();
            var bad = (Section)ConfigurationUtil.GetSection("obrotro.deliveryservices/badSerializer");
            var noCategory = (Section)ConfigurationUtil.GetSection("obrotro.deliveryservices/noCategory");

            Assert.Equal("LDAP://dc.example.com", settings.LdapRoot);
            Assert.Equal("person", settings.UserCategoryName);
            Assert.Equal("user", settings.UserClassName);
            Assert.Equal(SearchScope.OneLevel, settings.SearchScope);
            Assert.Equal(ReferralChasingOption.All, settings.ReferralChasing);
            Assert.IsType<StringCollectionSerializer>(settings.Serializers["memberOf"]);
            Assert.Throws<ConfigurationErrorsException>(() => bad.GetDirectoryClaimFactorySettings());
            var e = Assert.Throws<ConfigurationErrorsException>(() => noCategory.GetDirectoryClaimFactorySettings());
            Assert.Contains("ldap root: LDAP://dc.example.com, userClassName: user", e.Message);
        }

        [Fact]
        public void SerializersWriteDirectoryValuesAndDirectoryClaimsAreRecognised()
        {
            var many = Values("CN=a,DC=example", "CN=b,DC=example");
            var one = Values("a@example.com");

            var json = new StringCollectionSerializer().PropertyToString(many);

            Assert.Equal(new[] { "CN=a,DC=example", "CN=b,DC=example" }, StringCollectionSerializer.SafeDeserializeJsonStringArray(json));
            Assert.Empty(StringCollectionSerializer.SafeDeserializeJsonStringArray("not json"));
            Assert.Equal("a@example.com", new StringSerializer().PropertyToString(one));
            Assert.Null(new StringSerializer().PropertyToString(many));
            var claim = DirectoryClaim.CreateDirectoryClaim(null, "S-1-5-21-1", "issuer", "original", null);
            Assert.True(DirectoryClaim.IsDirectoryClaim(claim));
            Assert.Empty(claim.Properties);
        }

        // A search result's value collection, which only the directory search builds (Mono's internal members).
        private static ResultPropertyValueCollection Values(params object[] values)
        {
            var collection = (ResultPropertyValueCollection)Activator.CreateInstance(typeof(ResultPropertyValueCollection), true);
            typeof(ResultPropertyValueCollection).GetMethod("AddRange", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(collection, new object[] { values });
            return collection;
        }
    }
}
