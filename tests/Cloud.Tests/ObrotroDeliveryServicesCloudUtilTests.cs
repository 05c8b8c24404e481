using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Exceptions;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Extensions;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.HttpClients;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Cas;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Events;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Gateway;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Jwks;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Store;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Test;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;
using Xunit;

namespace Cloud.Tests.CloudHttpClients
{
    /// <summary>
    /// The cloud HTTP clients, each made by its own CreateDefaultInstance and calling a server on
    /// 127.0.0.1. One collection: a test changes the process-wide certificate callback.
    /// </summary>
    [Collection("CloudHttpClients")]
    public class CloudHttpClientsTests
    {
        static readonly RSACryptoServiceProvider Key = new RSACryptoServiceProvider(1024);
        static readonly string PrivateKey = Key.ToXmlString(true);

        // ---- the store configuration service ----

        [Fact]
        public async Task StoreConfiguration_ShardStores_ReadWithAKeySignedForTheExactUri()
        {
            using (var server = new LocalServer(r => Json(200,
                "{\"items\":[{\"storeId\":7,\"shardId\":\"s1\",\"feeds\":[{\"guid\":\"f1\",\"properties\":[{\"name\":\"a\",\"value\":\"1\"}]}]}]}")))
            {
                var client = StoreConfigurationServiceClient.CreateDefaultInstance(server.BaseUrl, "storefront", PrivateKey, "i1");
                var shard = await client.GetShardConfigurationsAsync("s1");

                var store = Assert.Single(shard.Stores);
                Assert.Equal(7, store.StoreNumber);
                Assert.Equal("1", store.Feeds.Single().Properties["a"]);

                var seen = server.Requests.Single();
                Assert.Equal("GET", seen.Method);
                Assert.Equal("/root/shards/s1/stores", seen.Path);
                Assert.Equal("en-US", seen.Headers["X-CC-Locale"]);
                var claims = VerifiedClaims(seen.Headers["Authorization"]);
                Assert.Equal(server.BaseUrl + "/root/shards/s1/stores", (string)claims["uri"]);
                Assert.Equal("storefront", (string)claims["svc"]);
                Assert.Equal("i1", (string)claims["inst"]);
            }
        }

        [Fact]
        public async Task StoreConfiguration_FailureStatus_ThrowsWithMethodUriAndResponse()
        {
            using (var server = new LocalServer(r => Json(404, "{}")))
            {
                var client = StoreConfigurationServiceClient.CreateDefaultInstance(server.BaseUrl, "storefront", PrivateKey);
                var e = await Assert.ThrowsAsync<HttpClientRequestException>(() => client.GetStoreConfigurationByDomainAsync("example.test"));

                Assert.Equal(HttpStatusCode.NotFound, e.Response.StatusCode);
                Assert.Contains("The GET call to " + server.BaseUrl + "/root/domains/example.test/stores failed with error code NotFound", e.Message);
            }
        }

        [Fact]
        public async Task StoreConfiguration_GatewayLookup_PostsTheIdentifierAndReadsTheGateway()
        {
            using (var server = new LocalServer(r => Json(200, "{\"netScalerAddress\":\"https://gw.example.test\",\"resourceLocationId\":\"rl1\"}")))
            {
                var client = StoreConfigurationServiceClient.CreateDefaultInstance(server.BaseUrl, "storefront", PrivateKey);
                var gateway = await client.GetNetScalerGatewayConfigurationByCustomerAsync("c1",
                    new CcGatewayIdentifier { FeedId = "f1", ResourceLocationIds = new List<string> { "rl1" } });

                Assert.Equal("https://gw.example.test", gateway.NetScalerAddress);
                var seen = server.Requests.Single();
                Assert.Equal("POST /c1/netscaler", seen.Method + " " + seen.Path);
                Assert.Equal("f1", (string)JObject.Parse(seen.Body)["FeedId"]);
            }
        }

        // ---- the store migration and registry services ----

        [Fact]
        public async Task StoreMigration_CreateUpdateDelete_SendTheStoreToItsLocators()
        {
            using (var server = new LocalServer(r => Json(r.Method == "POST" ? 201 : 204, "")))
            using (var client = StoreMigrationServiceClient.CreateDefaultInstance(server.BaseUrl, "storefront", PrivateKey))
            {
                var feed = new CcFeed { Guid = "f1" };
                feed.Properties["k"] = "v";
                var store = new CcStoreConfiguration { StoreGuid = null, CustomerId = "c1", Feeds = { feed } };

                await client.CreateStoreAsync("s1", store);
                await client.UpdateStoreAsync("s1", "g1", store);
                await client.DeleteStoreAsync("s1", "g1");

                Assert.Equal(new[] { "POST /root/shards/s1/stores", "PUT /root/shards/s1/stores/g1", "DELETE /root/shards/s1/stores/g1" },
                    server.Requests.Select(r => r.Method + " " + r.Path));
                var body = JObject.Parse(server.Requests[0].Body);
                Assert.False(body.ContainsKey("storeGuid"));
                Assert.Equal(JTokenType.Null, body["authDomain"].Type);
                Assert.Equal("[{\"name\":\"k\",\"value\":\"v\"}]", body["feeds"][0]["properties"].ToString(Formatting.None));
                Assert.Equal(server.BaseUrl + "/root/shards/s1/stores/g1", (string)VerifiedClaims(server.Requests[2].Headers["Authorization"])["uri"]);
            }
        }

        [Fact]
        public async Task Registry_ChangeEvent_IsPostedUnderTheCustomer()
        {
            using (var server = new LocalServer(r => Json(202, "")))
            using (var client = RegistryServiceClient.CreateDefaultInstance(server.BaseUrl, "storefront", PrivateKey))
            {
                await client.CreateChangeEvent("c1", new CcConfigurationChangeEvent { ChangeType = "Update", AfterChange = "{}" });

                var seen = server.Requests.Single();
                Assert.Equal("POST /c1/changeevents", seen.Method + " " + seen.Path);
                Assert.Equal("Update", (string)JObject.Parse(seen.Body)["changeType"]);
            }
        }

        // ---- the CAS service ----

        [Fact]
        public async Task Cas_Enablement_ReplacesTheDeviceId_AndReturnsConfigurationOrError()
        {
            // Made without a timeout, as the cloud store start-up does: the shared client then keeps its default.
            var client = CasServiceClient.CreateDefaultInstance("storefront", PrivateKey);
            using (var server = new LocalServer(r => r.Path.Contains("/d1/") ? Json(200, "{\"companyId\":\"co\",\"dsAuthToken\":\"t\"}")
                                                                              : Json(403, "{\"error\":\"E1\",\"message\":\"denied\"}")))
            {
                var ok = await client.GetEnablementConfigurationDataAsync(server.BaseUrl + "/cas/[deviceid]/config", new CcCasTicketParams { deviceId = "d1" });
                Assert.Equal(HttpStatusCode.OK, ok.CasStatusCode);
                Assert.Equal("t", ok.EnablementConfiguration.DSAuth);
                Assert.Null(ok.EnablementError);
                Assert.Equal(server.BaseUrl + "/cas/d1/config", (string)VerifiedClaims(server.Requests[0].Headers["Authorization"])["uri"]);
                Assert.Equal("d1", (string)JObject.Parse(server.Requests[0].Body)["deviceId"]);

                var denied = await client.GetEnablementConfigurationDataAsync(server.BaseUrl + "/cas/[deviceid]/config", new CcCasTicketParams { deviceId = "d2" });
                Assert.Equal(HttpStatusCode.Forbidden, denied.CasStatusCode);
                Assert.Equal("E1", denied.EnablementError.ErrorCode);
                Assert.Null(denied.EnablementConfiguration);
            }
        }

        [Fact]
        public async Task Cas_RegistrationNotification_ReportsSuccessOrFailure()
        {
            var client = CasServiceClient.CreateDefaultInstance("storefront", PrivateKey);
            using (var server = new LocalServer(r => Json(r.Path == "/ok" ? 200 : 500, "")))
            {
                var note = new CcCasRegistrationNotification { StoreUrl = "https://store.example.test" };
                Assert.Equal("success", (await client.SendRegistrationNotificationAsync(server.BaseUrl + "/ok", note)).Status);
                Assert.Equal("failure", (await client.SendRegistrationNotificationAsync(server.BaseUrl + "/down", note)).Status);
                Assert.Equal("https://store.example.test", (string)JObject.Parse(server.Requests[0].Body)["StoreURL"]);
            }
        }

        [Fact]
        public async Task Cas_Event_IsAuthorisedWithTheEventHubTokenAlone()
        {
            var client = CasServiceClient.CreateDefaultInstance("storefront", PrivateKey);
            using (var server = new LocalServer(r => Json(201, "")))
            {
                var casEvent = new CcCasEventParams { type = "onboard" };
                var result = await client.SendCasEventWithPayloadAsync(server.BaseUrl + "/events", "SharedAccessSignature sr=hub&sig=x", casEvent);

                Assert.Equal(HttpStatusCode.Created, result.CasStatusCode);
                var seen = server.Requests.Single();
                Assert.Equal("SharedAccessSignature sr=hub&sig=x", seen.Headers["Authorization"]);
                Assert.Equal("CVAD.StoreFront", (string)JObject.Parse(seen.Body)["prod"]);
            }
        }

        // ---- the store services source (resources and icons) ----

        [Fact]
        public async Task StoreServicesSource_Resources_ReadAsXmlWithTheToken()
        {
            ResourcesSerialization.AddComponent(new BaseResourcesXmlComponent());
            var resource = new ResourceDto();
            resource.SetId("app1");
            var xml = new MemoryStream();
            using (var writer = System.Xml.XmlWriter.Create(xml))
            {
                new XmlSerializer(typeof(ResourcesDto)).Serialize(writer, new ResourcesDto(new[] { resource }));
            }

            using (var server = new LocalServer(r => Answer(200, "application/vnd.obrotro.resources+xml", xml.ToArray())))
            {
                var client = StoreServicesSourceClient.CreateDefaultInstance();
                var resources = await client.GetResourcesAsync(server.BaseUrl + "/resources", "tok", new List<KeyValuePair<string, string>>());

                Assert.Equal("app1", resources.Resources.Single().GetId());
                var seen = server.Requests.Single();
                Assert.Equal("ObneZo tok", seen.Headers["Authorization"]);
                Assert.Contains("application/vnd.obrotro.resources+xml", seen.Headers["Accept"]);
            }
        }

        [Fact]
        public async Task StoreServicesSource_Icon_IsLoadedAsAnImage()
        {
            var png = new MemoryStream();
            using (var bitmap = new Bitmap(3, 2))
            {
                bitmap.Save(png, ImageFormat.Png);
            }

            using (var server = new LocalServer(r => Answer(200, "image/png", png.ToArray())))
            {
                var client = StoreServicesSourceClient.CreateDefaultInstance();
                using (var image = await client.LoadImageAsync(server.BaseUrl + "/icon", null, new List<KeyValuePair<string, string>>()))
                {
                    Assert.Equal(new Size(3, 2), image.Size);
                }

                var seen = server.Requests.Single();
                Assert.Null(seen.Headers["Authorization"]);
                Assert.Contains("image/png", seen.Headers["Accept"]);
                client.Dispose();
            }
        }

        // ---- the key set client and the wrapper's rules ----

        [Fact]
        public async Task Jwks_KeySetIsRead_AndItsCertificateChainBuilt()
        {
            var der = Convert.FromBase64String(JwksCertificate);
            var endpoint = new Uri("https://trust.example.test/jwks");
            var handler = new MockHandler();
            handler.AddMockResponse(new MockHttpResponse(endpoint, new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent("{\"keys\":[{\"kty\":\"RSA\",\"kid\":\"k1\",\"use\":\"sig\",\"x5c\":[\"" + Convert.ToBase64String(der) + "\"]}]}",
                    Encoding.UTF8, "application/json")
            }));

            var keys = await new JwksClientAsync(handler).GetJwks(endpoint.ToString());

            var key = Assert.Single(keys.Keys);
            Assert.True(key.IsRsaKey);
            Assert.Equal("k1", key.KeyId);
            Assert.Equal(der, key.GetCertificateChain().Single().RawData);
            Assert.Null(new JsonWebKey { KeyType = "RSA" }.GetCertificateChain());
        }

        [Fact]
        public async Task Wrapper_FailuresReachTheCaller_AsTheirKind()
        {
            var handler = new MockHandler();
            var broken = new Uri("https://trust.example.test/broken");
            handler.AddMockResponse(new MockHttpResponse(broken, new WebException("reset", WebExceptionStatus.ConnectionClosed)));
            var twice = new Uri("https://trust.example.test/twice");
            handler.AddMockResponse(new ConditionalMockHttpResponse(twice, new HttpResponseMessage(HttpStatusCode.OK), r => true));
            handler.AddMockResponse(new ConditionalMockHttpResponse(twice, new HttpResponseMessage(HttpStatusCode.OK), r => r.Method == HttpMethod.Get));
            var client = new JwksClientAsync(handler);

            // A send failure passes through unwrapped.
            var sendFailure = await Assert.ThrowsAsync<HttpRequestException>(() => client.GetJwks(broken.ToString()));
            Assert.IsType<WebException>(sendFailure.InnerException);

            // A failure status is wrapped with the response.
            var notFound = await Assert.ThrowsAsync<HttpClientRequestException>(() => client.GetJwks("https://trust.example.test/other"));
            Assert.Equal(HttpStatusCode.NotFound, notFound.Response.StatusCode);

            // Anything else is wrapped with the uri alone.
            var other = await Assert.ThrowsAsync<HttpClientRequestException>(() => client.GetJwks(twice.ToString()));
            Assert.Null(other.Response);
            Assert.Equal("The call to " + twice + " failed.", other.Message);
        }

        [Fact]
        public void Wrapper_IsRefused_WhileAProcessWideCertificateCallbackIsSet()
        {
            ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, e) => true;
            try
            {
                Assert.Throws<HttpClientCertificateValidationException>(() => new JwksClientAsync(new MockHandler()));
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = null;
            }
        }

        [Fact]
        public void JsonWebKeys_FromJson_ReadsKeys_AndBlankIsNull()
        {
            Assert.Equal("k2", JsonWebKeys.FromJson("{\"keys\":[{\"kty\":\"EC\",\"kid\":\"k2\",\"crv\":\"P-256\"}]}").Keys.Single().KeyId);
            Assert.Null(JsonWebKeys.FromJson("  "));
        }

        [Fact]
        public void DictionaryConverter_NonStringKeys_RoundTrip_AndNullStaysNull()
        {
            var converter = new DictionaryJsonConverter();
            var json = JsonConvert.SerializeObject(new Dictionary<int, string> { { 1, "a" }, { 2, null } }, converter);
            Assert.Equal("[{\"name\":1,\"value\":\"a\"},{\"name\":2,\"value\":null}]", json);

            var back = JsonConvert.DeserializeObject<IDictionary<int, string>>(json, converter);
            Assert.Equal("a", back[1]);
            Assert.Null(back[2]);
            Assert.Null(JsonConvert.DeserializeObject<Dictionary<int, string>>("null", converter));
        }

        // ---- helpers ----

        static JObject VerifiedClaims(string authorization)
        {
            const string prefix = "CWSAuth service=";
            Assert.StartsWith(prefix, authorization);
            var parts = authorization.Substring(prefix.Length).Split('.');
            var claims = FromBase64Url(parts[0]);
            Assert.True(Key.VerifyData(claims, CryptoConfig.MapNameToOID("SHA256"), FromBase64Url(parts[1])));
            return JObject.Parse(Encoding.UTF8.GetString(claims));
        }

        static byte[] FromBase64Url(string text)
        {
            text = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(text.PadRight(text.Length + (4 - text.Length % 4) % 4, '='));
        }

        // A self-signed P-256 certificate for CN=jwks.test, made with openssl for this test.
        const string JwksCertificate =
            "MIIBfDCCASOgAwIBAgIUI2eXD2hV+5U8ZtLOX1n8gPddUhIwCgYIKoZIzj0EAwIwFDESMBAGA1UEAwwJandrcy50ZXN0MB4XDTI2MTIxMzIyNTU0MloXDTM2MTIxMDIy" +
            "NTU0MlowFDESMBAGA1UEAwwJandrcy50ZXN0MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAE0jwu4I2wjQ3t5Cqkl5enoKw2tInvduDgYgljhI+dbRdNUhZR337PXyGD" +
            "/O7r3RSJWya/YJOXlZXvVGXYiE7/SqNTMFEwHQYDVR0OBBYEFLZJQT8s7PQaCHTLSjnEC1HiD8B3MB8GA1UdIwQYMBaAFLZJQT8s7PQaCHTLSjnEC1HiD8B3MA8GA1Ud" +
            "EwEB/wQFMAMBAf8wCgYIKoZIzj0EAwIDRwAwRAIgAN27uuD+agy5LT0SSyRp70ZkGJdwS427pSkK0b0KFngCIGfaKpp9JfeTrDLSHtJB833CEMv0bB8t6CQZUSR3vR1x";

        static LocalServer.Reply Json(int status, string body)
        {
            return Answer(status, "application/json", Encoding.UTF8.GetBytes(body));
        }

        static LocalServer.Reply Answer(int status, string contentType, byte[] body)
        {
            return new LocalServer.Reply { Status = status, ContentType = contentType, Body = body };
        }
    }

    /// <summary>
    /// An HTTP server on 127.0.0.1 that records each request and answers it from a function.
    /// </summary>
    sealed class LocalServer : IDisposable
    {
        public class Seen
        {
            public string Method;
            public string Path;
            public System.Collections.Specialized.NameValueCollection Headers;
            public string Body;
        }

        public class Reply
        {
            public int Status;
            public string ContentType;
            public byte[] Body;
        }

        readonly HttpListener listener = new HttpListener();
        readonly Func<Seen, Reply> answer;

        public LocalServer(Func<Seen, Reply> answer)
        {
            this.answer = answer;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            Task.Run(Serve);
        }

        public string BaseUrl { get; }

        public List<Seen> Requests { get; } = new List<Seen>();

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                var seen = new Seen
                {
                    Method = context.Request.HttpMethod,
                    Path = context.Request.Url.AbsolutePath,
                    Headers = context.Request.Headers,
                    Body = new StreamReader(context.Request.InputStream).ReadToEnd()
                };
                lock (Requests)
                {
                    Requests.Add(seen);
                }

                var reply = answer(seen);
                context.Response.StatusCode = reply.Status;
                context.Response.ContentType = reply.ContentType;
                context.Response.ContentLength64 = reply.Body.Length;
                context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
