using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.core.simpleaggregator;
using com.obrotro.wing.types;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Configuration.WING;
using Obrotro.DeliveryServices.Configuration.WING.Authentication;
using Obrotro.DeliveryServices.Configuration.WING.Farms;
using Obrotro.DeliveryServices.Configuration.WING.Resources;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration.Powershell;
using Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource;
using Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.WING.Adaptors;
using System.Security.Principal;
using CommonServiceLocator;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway;
using Xunit;
using LoadBalanceMode = Obrotro.DeliveryServices.ResourcesCommon.Configuration.LoadBalanceMode;

namespace Resources.Tests.ResourcesCommonWingWeb
{
    /// <summary>
    /// Part 230: the resourcesCommon section turned into a request wrapper factory over the WING sections and the
    /// provider chains they name; zone mapping of farm sets and the access token failures of the engine.
    /// </summary>
    public class ResourcesCommonWingWebTests : IDisposable
    {
        private const string GroupSid = "S-1-5-21-1";

        private readonly string path = Path.Combine(Path.GetTempPath(), "wingweb-" + Guid.NewGuid().ToString("N") + ".config");

        public void Dispose() => File.Delete(path);

        private ConfigurationOverride Configure()
        {
            string Section(string name, Type type) => "<section name='" + name + "' type='" + type.AssemblyQualifiedName + "' />";
            string Factory(Type type) => type.FullName + ", " + type.Assembly.GetName().Name;
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + Section("resourcesCommon", typeof(ResourcesCommonConfigurationSectionHandler))
                + "<sectionGroup name='wing'>" + Section("wingConfigurations", typeof(WingConfigurationSectionHandler))
                + Section("farmsets", typeof(FarmsetsSectionHandler)) + Section("authentication", typeof(AuthSectionHandler))
                + Section("resources", typeof(ResourcesSectionHandler)) + "</sectionGroup></sectionGroup></configSections>"
                + "<obrotro.deliveryservices><resourcesCommon><resourcesWingConfigurations>"
                + "<resourcesWingConfiguration name='Default' wingConfigurationName='Default'><userFarmMappings><userFarmMapping name='m1'>"
                + "<groups><group name='Sales' sid='" + GroupSid + "' /></groups><equivalentFarmSets><equivalentFarmSet name='s1' aggregationGroup='A'>"
                + "<primaryFarmRefs><farm name='Farm2' /></primaryFarmRefs></equivalentFarmSet></equivalentFarmSets></userFarmMapping></userFarmMappings>"
                + "</resourcesWingConfiguration></resourcesWingConfigurations></resourcesCommon>"
                + "<wing><wingConfigurations><wingConfiguration name='Default' resourcesPath='obrotro.deliveryservices/wing/resources' resourcesName='Default' /></wingConfigurations>"
                + "<farmsets><farmset name='Default'><add name='Farm1' value='srv1:8080,Name=Farm1,Transport=HTTP' /><add name='Farm2' value='srv2:8080,Name=Farm2,Transport=HTTP' /></farmset></farmsets>"
                + "<authentication><settingsGroup name='Default'><add name='AuthenticationPoint' value='WebInterface' /></settingsGroup></authentication>"
                + "<resources><settingsGroup name='Default'><providerChains><ProviderChainGroup>"
                + "<Source sourceType='MPS' factory='" + Factory(typeof(MpsSourcesFactory)) + "' />"
                + "<Source sourceType='Store' factory='" + Factory(typeof(StoreServicesSourcesFactory)) + "' />"
                + "<Aggregator factory='" + Factory(typeof(MultiSiteAggregatorFactory)) + "' /></ProviderChainGroup></providerChains>"
                + "<enumeration><filterByKeywords include='featured' /></enumeration></settingsGroup></resources></wing>"
                + "</obrotro.deliveryservices></configuration>");
            return new ConfigurationOverride(ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None));
        }

        [Fact]
        public void ResourcesEntryBuildsTheFactoryFromItsProviderChains()
        {
            using (Configure())
            {
                var parser = new ResourcesConfigurationParser();
                var factory = Assert.IsType<WebRequestWrapperFactory>(parser.CreateRequestWrapperFactory("Default"));

                var context = factory.GetAllFarmsContext();
                Assert.Equal(new[] { "Farm1", "Farm2" }, context.Farms.Select(farm => farm.Name));
                Assert.IsType<MultiSiteAggregator>(context.Engine);
                // The filter settings reach the WING parser under its upper-cased keys.
                Assert.False(factory.GlobalConfiguration.ResourceFiltering.ShouldIncludeResource("Applications", new[] { "other" }));
                Assert.True(factory.GlobalConfiguration.ResourceFiltering.ShouldIncludeResource("Applications", new[] { "Featured" }));

                Assert.Null(parser.CreateRequestWrapperFactory("Other"));
            }
        }

        [Fact]
        public void UserFarmMappingsChooseTheFarmsOfTheUsersGroups()
        {
            var locator = new Locator();
            locator.Services[typeof(GatewaysConfiguration)] = new GatewaysConfiguration { RequireTokenConsistency = true };
            ServiceLocator.SetLocatorProvider(() => locator);
            try
            {
                using (Configure())
                {
                    var factory = new ResourcesConfigurationParser().CreateRequestWrapperFactory("Default");
                    var sid = SecurityIdentifierClaim.CreateSecurityIdentiferClaim(null, "idp", "idp", "S-1-5-21-9", new[] { GroupSid });
                    var accessInfo = new Claim(null, HasAccessInfoClaim.ClaimTypeName, "session1", "string", "idp", "idp",
                        new Dictionary<string, string> { ["farmName"] = "Farm2", ["farmId"] = "f2", ["conditions"] = "c1\nc2" });
                    var principal = new ClaimsPrincipalBase(new GenericIdentity(@"CORP\bob", "Forms"), new[] { sid, accessInfo });

                    var context = (ServicesContextImpl)factory.Create(principal, null, null, false).Context;

                    Assert.Null(context.getAccessToken("Farm1"));
                    Assert.NotNull(context.getAccessToken("Farm2"));
                    Assert.Equal("session1", context.AccessConditions.SessionId);
                    Assert.Equal("f2", context.AccessConditions.FarmId);
                    Assert.Equal(new[] { "c1", "c2" }, context.AccessConditions.Conditions);

                    var other = SecurityIdentifierClaim.CreateSecurityIdentiferClaim(null, "idp", "idp", "S-1-5-21-8", new[] { "S-1-5-21-7" });
                    var otherContext = factory.Create(new ClaimsPrincipalBase(new GenericIdentity(@"CORP\eve", "Forms"), new[] { other }), null, null, false).Context;
                    Assert.Null(otherContext.getAccessToken("Farm2"));
                }
            }
            finally
            {
                ServiceLocator.SetLocatorProvider(null);
            }
        }

        [Fact]
        public void ZoneMappingPutsZoneFarmsFirstAndStopsLoadBalancing()
        {
            var mapper = new ZoneMapper(new[] { "east" }, new Dictionary<string, HashSet<string>> { ["east"] = new HashSet<string> { "F3" } });
            var sets = new List<EquivalentFarmSet>
            {
                new EquivalentFarmSet { Name = "s1", PrimaryFarms = new List<string> { "F1", "F2", "F3" }, BackupFarms = new List<string>(), LoadBalanceMode = LoadBalanceMode.LoadBalanced },
            };

            var mapped = mapper.ApplyZoneMappingToFarmSets(sets).Single();

            Assert.Equal("F3", mapped.PrimaryFarms[0]);
            Assert.Equal(new[] { "F1", "F2" }, mapped.PrimaryFarms.Skip(1).OrderBy(farm => farm));
            Assert.Equal(LoadBalanceMode.Failover, mapped.LoadBalanceMode);
            Assert.Equal(new[] { "F1", "F2", "F3" }, sets[0].PrimaryFarms);
            Assert.Same(sets, new ZoneMapper(new string[0], new Dictionary<string, HashSet<string>>()).ApplyZoneMappingToFarmSets(sets));
        }

        [Fact]
        public void AccessTokenFailuresBecomeSignInErrors()
        {
            Exception Failure(AccessTokenValidationResult reason)
            {
                var engine = new EngineWithAccessTokenHandling(new FailingProvider(reason));
                return Record.Exception(() => engine.findResources(null, null));
            }

            Assert.IsType<BadAccountException>(Failure(AccessTokenValidationResult.FAILED_ACCOUNT_LOCKED_OUT));
            Assert.IsType<BadPasswordException>(Failure(AccessTokenValidationResult.FAILED_SECRET_EXPIRED));
            Assert.IsType<InvalidTokenException>(Failure(AccessTokenValidationResult.SUCCESS));
        }

        private sealed class Locator : ServiceLocatorImplBase
        {
            public readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();
            protected override object DoGetInstance(Type serviceType, string key) => Services[serviceType];
            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => Services.Values.Where(serviceType.IsInstanceOfType);
        }

        private class FailingProvider : IProvider
        {
            private readonly AccessTokenValidationResult reason;

            public FailingProvider(AccessTokenValidationResult reason) => this.reason = reason;

            public QueryResult findResources(Query query, Context env) => throw new AccessTokenInvalidException("invalid", null, "Farm1", null, reason, null);

            public System.Threading.Tasks.Task<QueryResult> findResourcesAsync(Query query, Context env) => throw new NotSupportedException();

            public void Dispose()
            {
            }
        }
    }
}
