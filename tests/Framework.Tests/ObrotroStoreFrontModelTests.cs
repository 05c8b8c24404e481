namespace Framework.Tests.StoreFrontModel
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization.Json;
    using System.Text;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.Roaming;
    using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;
    using Obrotro.StoreFront.Model.Store;
    using Xunit;

    public sealed class StoreFrontModelServiceTests : IDisposable
    {
        private const string WebConfig =
@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <system.web>
    <hostingEnvironment shadowCopyBinAssemblies=""false"" />
  </system.web>
</configuration>";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "sfmodel-" + Guid.NewGuid().ToString("N"));
        private readonly string file;

        public StoreFrontModelServiceTests()
        {
            Directory.CreateDirectory(folder);
            file = Path.Combine(folder, "web.config");
            File.WriteAllText(file, WebConfig);
        }

        public void Dispose() => Directory.Delete(folder, true);

        private Configuration OpenConfig() =>
            ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None);

        /// <summary>Reaches the protected save step, which writes the model into the loaded configuration.</summary>
        private sealed class SavableWebService : StoreFrontWebService
        {
            public SavableWebService(Configuration configuration)
                : base(1, "/Obrotro/Store", "Store", configuration, Guid.Empty, Guid.NewGuid(), new Dictionary<string, string>())
            {
            }

            public void WriteModel() => SetConfiguration();
        }

        [Fact]
        public void WebServiceReadsItsSettingsFromWebConfigAndWritesThemBack()
        {
            // Mono keeps no raw XML for system.webServer (an IgnoreSection there), so only the
            // system.web setting is read and written here.
            var service = new SavableWebService(OpenConfig());

            Assert.False(service.HostingEnvironment.ShadowCopyBinAssemblies);
            Assert.Equal("Store", service.Name);
            Assert.Equal("1__Obrotro_Store", service.ServiceRef);
            Assert.Equal(folder, service.PhysicalPath);

            var hosting = service.Configuration.GetSection("system.web/hostingEnvironment").SectionInformation;
            service.HostingEnvironment.ShadowCopyBinAssemblies = true;
            service.WriteModel();
            Assert.Equal(string.Empty, hosting.GetRawXml());

            service.HostingEnvironment.ShadowCopyBinAssemblies = false;
            service.WriteModel();
            Assert.Contains("shadowCopyBinAssemblies=\"false\"", hosting.GetRawXml());
        }

        [Fact]
        public void RoamingServiceAddsStoreAndVpnRecordsAndAnAccountThatFindTheirStore()
        {
            var store = new StoreService(1, "/Obrotro/Store", "Store", OpenConfig(), Guid.Empty, Guid.NewGuid(), new Dictionary<string, string>(), false);
            var roaming = new RoamingService(1, "/Obrotro/Roaming", "Roaming", OpenConfig(), Guid.Empty, Guid.NewGuid(), new Dictionary<string, string>(), false);

            var record = roaming.AddGlobalService(store, "id1", "desc", "Sales", "https://sf.example/discovery");
            var vpn = roaming.AddGlobalService(store, "id2", "desc", "Sales", "https://sf.example/discovery", true);
            var account = roaming.AddGlobalAccount(store, "acc", "Sales", "desc", true, default(UpdaterType), default(RemoteAccessType), anonymous: true);

            Assert.Equal(ServiceType.Store, record.Type);
            Assert.Equal("https://sf.example/discovery", record.Address);
            Assert.Equal(ServiceType.VPN, vpn.Type);
            Assert.Equal("VPN_1__Obrotro_Store", vpn.ServiceRef);
            Assert.Equal("VPN - Sales", vpn.Name);
            Assert.Equal(string.Empty, vpn.Address);
            Assert.Equal(2, roaming.Roaming.ServiceRecords.GetServiceRecordsForStore(store).Count);
            Assert.Same(account, roaming.Roaming.Accounts.GetAccountForStore(store));
            Assert.Equal(bool.TrueString, account.Metadata.Properties["LockedDown"]);

            Assert.Throws<Exception>(() => roaming.AddGlobalService(store, "id3", "desc", "Again", "https://sf.example/discovery"));
            Assert.Throws<Exception>(() => roaming.AddGlobalAccount(store, "acc", "Other", "desc", true, default(UpdaterType), default(RemoteAccessType)));
        }
    }

    public class RoamingGatewayTests
    {
        private static RoamingGateway Gateway(string name, GatewayLogonType logon, bool withSta)
        {
            var gateway = new RoamingGateway(name) { Name = name, Logon = logon, Location = new Uri("https://" + name + ".example:8443/") };
            if (withSta)
            {
                gateway.SecureTicketAuthorityUrls.Add(new SecureTicketAuthorityUrl("STA1", "https://sta.example/scripts/ctxsta.dll"));
            }
            return gateway;
        }

        [Fact]
        public void HdxOnlyGatewayNeedsAnStaAndNeverAuthenticates()
        {
            var gateways = new Gateways();

            var error = Assert.Throws<Exception>(() => gateways.Add(Gateway("hdx", GatewayLogonType.UsedForHDXOnly, false)));
            Assert.Contains("UsedForHDXOnly", error.Message);

            var hdx = Gateway("hdx", GatewayLogonType.UsedForHDXOnly, true);
            gateways.Add(hdx);
            Assert.False(hdx.AuthenticationCapable);
            Assert.Throws<Exception>(() => hdx.GetStoreGateway());
            Assert.True(Gateway("auth", GatewayLogonType.Domain, false).AuthenticationCapable);
        }

        [Fact]
        public void GatewaysRefuseClashingNamesFallbacksAndTwoTicketsWithoutReliability()
        {
            var gateways = new Gateways { Gateway("gw", GatewayLogonType.Domain, true) };

            Assert.Throws<Exception>(() => gateways.Add(Gateway("GW", GatewayLogonType.Domain, true)));
            var fallback = Gateway("fb", GatewayLogonType.Domain, true);
            fallback.SmartCardFallback = GatewayLogonType.RSA;
            Assert.Throws<Exception>(() => gateways.Add(fallback));
            var twoTickets = Gateway("two", GatewayLogonType.Domain, true);
            twoTickets.RequestTicketTwoStas = true;
            Assert.Throws<Exception>(() => gateways.Add(twoTickets));
            Assert.Equal("gw 443 (1)", new Gateways { Gateway("a", GatewayLogonType.Domain, false).WithName("gw 443") }.GenerateUniqueName("gw", 443));
        }

        [Fact]
        public void OptimalGatewayTakesTheRoamingGatewaysHostsAndClonesApart()
        {
            var roamingGateway = Gateway("gw", GatewayLogonType.Domain, true);
            roamingGateway.GslbLocation = new Uri("https://gslb.example/");
            roamingGateway.SessionReliability = true;

            var optimal = new OptimalGatewayForFarms(roamingGateway);
            optimal.Farms.Add("farm1");
            var clone = (OptimalGatewayForFarms)optimal.Clone();
            clone.Farms.Add("farm2");

            Assert.Equal(new[] { "gw.example:8443", "gslb.example" }, optimal.Hostnames);
            Assert.Equal("gw", clone.Key);
            Assert.True(clone.SessionReliability);
            Assert.Single(clone.SecureTicketAuthorityUrls);
            Assert.Equal(new[] { "farm1" }, optimal.Farms);
            Assert.False(optimal.NeverLaunchThroughGateway);
            Assert.True(new OptimalGatewayForFarms("_").NeverLaunchThroughGateway);
        }
    }

    internal static class RoamingGatewayExtensions
    {
        public static RoamingGateway WithName(this RoamingGateway gateway, string name)
        {
            gateway.Name = name;
            return gateway;
        }
    }

    public class NetScalerConfigurationDocumentTests
    {
        private const string Json =
@"{""version"":""1.0"",""time"":""now"",""document"":{""gateways"":[
  {""address"":""https://gw.example/"",""certThumbprints"":[""AB""],""gatewayMode"":""cvpn"",""gatewayAuthType"":""SmartCardDomain"",""gatewayEdition"":""Enterprise"",
   ""stas"":[{""url"":""https://sta1.example/"",""id"":""STA1""},{""url"":""https://STA1.example/"",""id"":""sta1""}]},
  {""address"":""ftp://gw2.example/"",""certThumbprints"":[],""gatewayMode"":""VPN"",""gatewayAuthType"":""Kerberos"",""gatewayEdition"":""1"",""vip"":""not-an-ip"",
   ""stas"":[{""url"":""relative/sta"",""id"":""STA2""}]}]}}";

        private static NetScalerConfigurationDocument Read()
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(Json)))
            {
                return (NetScalerConfigurationDocument)new DataContractJsonSerializer(typeof(NetScalerConfigurationDocument)).ReadObject(stream);
            }
        }

        [Fact]
        public void ImportedDocumentValidatesEachGatewayByPosition()
        {
            var document = Read();
            var invalid = new Dictionary<string, string>();

            Assert.False(document.Validate(invalid));

            Assert.Equal(new[]
            {
                "Gateway (2) address", "Gateway (2) certThumbprints", "Gateway (2) gatewayMode", "Gateway (2) gatewayAuthType",
                "Gateway (2) gatewayEdition", "Gateway (2) vip", "Gateway (2) Sta (1) url"
            }, invalid.Keys);
            Assert.Equal("1", invalid["Gateway (2) gatewayEdition"]);

            document.Document.Gateways = document.Document.Gateways.Take(1).ToArray();
            Assert.True(document.Validate(new Dictionary<string, string>()));
        }

        [Fact]
        public void StaUrlsAreListedOnceAndReplacedOnlyWhenEveryKeyMatches()
        {
            var document = Read();

            var stas = document.GetStaUrls();
            Assert.Equal(2, stas.Count);
            Assert.Equal("https://sta1.example/", stas[0].Url);

            var missing = document.ReplaceStaUrls(new Dictionary<string, string> { { "https://sta1.example/", "https://new.example/" }, { "https://none.example/", "x" } }).ToList();
            Assert.Equal(new[] { "https://none.example/" }, missing.Select(r => r.Url));
            Assert.Equal("https://sta1.example/", document.Document.Gateways[0].Stas[0].Url);

            var results = document.ReplaceStaAuthorityIds(new Dictionary<string, string> { { "https://STA1.EXAMPLE/", "STA9" } }).ToList();
            Assert.Equal(2, results.Count(r => r.Exists));
            Assert.All(document.Document.Gateways[0].Stas, sta => Assert.Equal("STA9", sta.Id));
        }
    }

    public class StoreListsTests
    {
        [Fact]
        public void ZonesDropInvalidAndCaseSensitiveDuplicatesWithAWarning()
        {
            var zones = new Zones();
            string warning;

            zones.SetFromString("east, west,east,East,bad;zone", out warning);

            Assert.Equal(new[] { "east", "west", "East" }, zones);
            Assert.Equal("Ignoring duplicate zones: east", warning);
        }

        [Fact]
        public void ServerAndServiceUrlDuplicatesIgnoreCase()
        {
            Assert.Equal(new[] { "xa1" }, Servers.GetDuplicateServers(new[] { "xa1", "XA1", "xa2" }));
            Assert.Equal(new[] { "https://a/" }, ServiceUrls.GetDuplicateServiceUrls(new[] { "https://a/", "HTTPS://A/" }));
            Assert.Empty(Servers.GetDuplicateServers(null));
        }
    }
}
