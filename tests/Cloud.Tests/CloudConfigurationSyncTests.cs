using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using CommonServiceLocator;
using Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service;
using Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.BL;
using Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.Clients;
using Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.PoSh;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.StoreFront.Model.Store;
using Xunit;

namespace Cloud.Tests.ConfigurationSync
{
    /// <summary>
    /// The cloud configuration sync service (156): hosted by the service host (146), reading the
    /// desired stores of its shard from the configuration service on 127.0.0.1.
    /// </summary>
    [Collection("CloudHttpClients")]
    public class CloudConfigurationSyncTests
    {
        static readonly string PrivateKey = new RSACryptoServiceProvider(1024).ToXmlString(true);

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static string Type<T>() => typeof(T).FullName + ", " + typeof(T).Assembly.GetName().Name;

        [Fact]
        public void HostedSyncService_PostToSync_ReadsTheShardsStoresFromTheConfigurationService()
        {
            const string Exe = "Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe";
            var dir = Path.Combine(Path.GetTempPath(), "cfgsync-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory).Where(f => f.EndsWith(".dll") || f.EndsWith(".exe")))
            {
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            }
            var port = FreePort();
            using (var cloud = new RecordingServer())
            {
                cloud.Answer(200, "OK", "{\"items\":[]}");
                File.WriteAllText(Path.Combine(dir, Exe + ".config"), $@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <section name=""container"" type=""Castle.Windsor.Configuration.AppDomain.CastleSectionHandler, Castle.Windsor"" />
    <sectionGroup name=""obrotro.deliveryservices"">
      <section name=""hostedServices"" type=""{typeof(ServiceControlsConfigSection).AssemblyQualifiedName}"" />
    </sectionGroup>
  </configSections>
  <appSettings>
    <add key=""ProcessPriority"" value=""Normal"" />
    <add key=""InitialSyncDelay"" value=""01:00:00"" />
    <add key=""ConfigurationServiceUrl"" value=""{cloud.BaseUri.TrimEnd('/')}"" />
    <add key=""ServiceName"" value=""storefront"" />
    <add key=""PrivateKey"" value=""{WebUtility.HtmlEncode(PrivateKey)}"" />
    <add key=""ShardId"" value=""s1"" />
    <add key=""GatewayServiceUriTemplate"" value=""https://[customer].gw.example.test"" />
    <add key=""ServiceUriTemplate"" value=""https://[service].example.test/[customer]"" />
  </appSettings>
  <container>
    <components>
      <component id=""serviceHostingStartupModule"" service=""{Type<IStartupModule>()}"" type=""{Type<ServiceHostingStartupModule>()}"" />
      <component id=""configSyncStartupModule"" service=""{Type<IStartupModule>()}"" type=""{Type<ConfigSyncStartupModule>()}"" />
    </components>
  </container>
  <obrotro.deliveryservices>
    <hostedServices><services>
      <add name=""configurationSyncService"" enabled=""true"" order=""1""><endpoint uri=""http://127.0.0.1:{port}/ConfigurationSync"" /></add>
    </services></hostedServices>
  </obrotro.deliveryservices>
</configuration>");

                var info = new ProcessStartInfo("mono-service", $"--no-daemon -l:{dir}/host.lock -d:{dir} {dir}/{Exe}") { UseShellExecute = false };
                using (var host = Process.Start(info))
                {
                    try
                    {
                        var posted = false;
                        for (var i = 0; i < 300 && !posted; i++)
                        {
                            try
                            {
                                var client = new WebClient();
                                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                                client.UploadString($"http://127.0.0.1:{port}/ConfigurationSync/Sync", "{}");
                                posted = true;
                            }
                            catch (WebException)
                            {
                                Thread.Sleep(100);
                            }
                        }

                        Assert.True(posted);
                        Assert.Equal("/api/root/shards/s1/stores", cloud.Requests.Single().Url);
                    }
                    finally
                    {
                        Process.Start("kill", host.Id.ToString()).WaitForExit();
                        host.WaitForExit(30000);
                        Directory.Delete(dir, true);
                    }
                }
            }
        }

        /// <summary>
        /// The configuration service on 127.0.0.1, answering every request with one JSON body.
        /// </summary>
        private sealed class JsonServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();

            public JsonServer(string body)
            {
                BaseUri = "http://127.0.0.1:" + FreePort() + "/api";
                listener.Prefixes.Add(BaseUri + "/");
                listener.Start();
                System.Threading.Tasks.Task.Run(() =>
                {
                    var context = listener.GetContext();
                    var bytes = System.Text.Encoding.UTF8.GetBytes(body);
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                });
            }

            public string BaseUri { get; }

            public void Dispose() => listener.Close();
        }

        private sealed class ToggleLocator : ServiceLocatorImplBase
        {
            protected override object DoGetInstance(Type serviceType, string key) =>
                new FeatureToggleState(new FeatureState[0], new[] { new FeatureState("StoreFrontCloudSync_AlwaysUseServiceUrls", false) });

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => new object[0];
        }

        [Fact]
        public void DesiredStores_LastDuplicateWinsInvalidEntriesDropAndFeedsKeepTheirForm()
        {
            ServiceLocator.SetLocatorProvider(() => new ToggleLocator());
            try
            {
                const string Store = "\"storeFrontDomains\":[\"s.example.test\"],\"twoFactorAuth\":{\"enabled\":false}";
                using (var cloud = new JsonServer("{\"items\":[" +
                        "{\"storeId\":5,\"customerId\":\"old\"," + Store + "}," +
                        "{\"storeId\":7,\"customerId\":\"c7\",\"eTag\":\"e7\",\"idpType\":\"azuread\"," + Store + ",\"feeds\":[" +
                            "{\"guid\":\"f1\",\"feedType\":\"NFuse\",\"hostSelection\":\"Failover\",\"hosts\":[\"https://a.example.test/wpnbr.dll\",\"https://b.example.test/x\"]}," +
                            "{\"guid\":\"f2\",\"feedType\":\"DeliveryServices\",\"hosts\":[\"https://c.example.test:444/s\",\"https://d.example.test/s\"]}," +
                            "{\"guid\":\"f3\",\"feedType\":\"NFuse\",\"hosts\":[\"https://e.example.test:444/\",\"https://f.example.test/\"]}]}," +
                        "{\"storeId\":5,\"customerId\":\"new\"," + Store + "}," +
                        "{\"storeId\":9,\"customerId\":\"c9\",\"storeFrontDomains\":[\"s.example.test\"]}]}"))
                {
                    var client = new ConfigServiceMultiTenantShardClient(
                        StoreConfigurationServiceClient.CreateDefaultInstance(cloud.BaseUri, "storefront", PrivateKey),
                        "s1", "https://[customer].gw.example.test", "https://[service].example.test");

                    var stores = new ConfigSyncService(client).GetDesiredStoresByStoreNumber();

                    Assert.Equal(new[] { 5, 7 }, stores.Keys.OrderBy(k => k));
                    Assert.Equal("new", stores[5].Customer);
                    var store = stores[7];
                    Assert.Equal("https://c7.gw.example.test", store.GatewayServiceUrl);
                    Assert.Equal("athena", store.AuthenticationMethod);
                    var nfuse = store.DDCs[0];
                    Assert.Equal(new[] { "a.example.test", "b.example.test" }, nfuse.DdcHosts);
                    Assert.Equal("off", nfuse.LoadBalance);
                    Assert.Equal(FarmType.NFuse, nfuse.FarmType);
                    Assert.Equal(new[] { "https://c.example.test:444/s", "https://d.example.test/s" }, store.DDCs[1].ServiceUrls);
                    Assert.Equal(FarmType.DeliveryServices, store.DDCs[1].FarmType);
                    Assert.Empty(store.DDCs[2].DdcHosts);
                    Assert.Equal(443, store.DDCs[2].DdcPortNumber);
                }
            }
            finally
            {
                ServiceLocator.SetLocatorProvider(null);
            }
        }

        [Fact]
        public void OldNFusePath_IsMovedUnderScriptsOnce()
        {
            Assert.Equal("https://a/scripts/wpnbr.dll?x", ConfigServiceMultiTenantShardClient.FixUriWithOldInvalidPath("https://a/WPNBR.dll?x"));
            Assert.Equal("https://a/Scripts/wpnbr.dll", ConfigServiceMultiTenantShardClient.FixUriWithOldInvalidPath("https://a/Scripts/wpnbr.dll"));
        }

        [Theory]
        [InlineData("1__Obrotro_Store3", 3)]
        [InlineData("4__Obrotro_Store", 4)]
        [InlineData("2__Obrotro_Store3", -1)]
        [InlineData("1_Obrotro_Store3", -1)]
        [InlineData(null, -1)]
        public void ServiceRef_GivesTheStoreNumberOfEitherLayout(string serviceRef, int storeNumber)
        {
            Assert.Equal(storeNumber, ServiceRefParser.ParseStoreNumber(serviceRef));
        }
    }
}
