using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Obrotro.RalveVan.Cloud.DataStore.Client;
using Obrotro.RalveVan.Cloud.Profiles.Cwc;
using Xunit;

namespace Cloud.Tests.DataStoreCli
{
    /// <summary>
    /// A data store on 127.0.0.1 that records each request and answers from a queue of replies.
    /// </summary>
    internal sealed class FakeDataStore : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Queue<Tuple<int, string>> replies = new Queue<Tuple<int, string>>();

        public FakeDataStore()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Uri = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Uri);
            listener.Start();
            Task.Run(Serve);
        }

        public string Uri { get; }

        public List<Request> Requests { get; } = new List<Request>();

        public FakeDataStore Reply(int status, string json)
        {
            replies.Enqueue(Tuple.Create(status, json.Replace('\'', '"')));
            return this;
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    lock (Requests)
                    {
                        Requests.Add(new Request
                        {
                            Method = context.Request.HttpMethod,
                            Path = Uri.TrimEnd('/') + context.Request.Url.AbsolutePath,
                            Query = context.Request.QueryString,
                            Headers = context.Request.Headers,
                            Body = reader.ReadToEnd()
                        });
                    }
                }
                var reply = replies.Count > 0 ? replies.Dequeue() : Tuple.Create(404, "");
                var bytes = System.Text.Encoding.UTF8.GetBytes(reply.Item2);
                context.Response.StatusCode = reply.Item1;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        public sealed class Request
        {
            public string Method;
            public string Path;
            public NameValueCollection Query;
            public NameValueCollection Headers;
            public string Body;
        }
    }

    public class ObrotroRalveVanCloudDataStoreCliTests
    {
        private static DataStoreClient Client(FakeDataStore store, string controlPlaneId = "cp1")
        {
            // As the cloud forms part builds it: data store uri, control plane and service credentials.
            return new DataStoreClient(store.Uri, controlPlaneId, new CWCCredentials
            {
                ServiceName = "storefront",
                ServiceKey = "signing-key",
                InstanceId = "i1",
                CustomerId = "c1"
            }, null);
        }

        [Fact]
        public async Task GetKeyValueAsync_ReadsKeyUnderControlPlane_WithSignedHeaders()
        {
            using (var store = new FakeDataStore())
            {
                store.Reply(200, "{'Self':'twilio','Version':7,'Values':{'Account':'a1'},'Children':[{'Self':'backup','Values':{'Phone':'5'}}]}");

                var hkmv = await Client(store).GetKeyValueAsync("customers/c1/twilio", 1, 100);

                var request = store.Requests.Single();
                Assert.Equal("GET", request.Method);
                Assert.Equal(store.Uri + "api/hkmv/controlplanes/cp1/customers/c1/twilio", request.Path);
                Assert.Equal("1", request.Query["Depth"]);
                Assert.Equal("100", request.Query["Limit"]);
                Assert.Equal("cp1", request.Headers["X-XD-ControlPlaneId"]);
                Assert.Equal("c1", request.Headers["X-XD-CustomerId"]);
                Assert.StartsWith("CWSAuth service=", request.Headers["Authorization"]);
                Assert.StartsWith(request.Path, request.Headers["X-XD-SignedUrl"]);

                Assert.Equal("a1", hkmv.Values.Value<string>("Account"));
                Assert.Equal(7, hkmv.Revision);
                Assert.Equal("5", hkmv.Children.Single().Values.Value<string>("Phone"));
            }
        }

        [Fact]
        public async Task FailedCall_ThrowsWithTheStoresErrorType()
        {
            using (var store = new FakeDataStore())
            {
                store.Reply(500, "{'ErrorType':'KeyLocked','Message':'locked by another writer'}");

                var error = await Assert.ThrowsAsync<Exception>(() => Client(store).GetKeyValueAsync("customers/c1/twilio", 0));

                Assert.Equal("KeyLocked", error.Message);
                Assert.Equal("locked by another writer", error.InnerException.Message);
            }
        }

        [Fact]
        public void Credentials_WithoutServiceKeyOrBearerToken_AreRefused()
        {
            Assert.Throws<ArgumentException>(() =>
                new DataStoreClient("http://127.0.0.1:9/", "cp1", new CWCCredentials { ServiceName = "storefront", CustomerId = "c1" }));
        }

        [Fact]
        public async Task SetXdStateAsync_PatchFindsNoState_WritesTheWholeState()
        {
            using (var store = new FakeDataStore())
            {
                store.Reply(404, "")
                     .Reply(200, "{'Values':{'NetscalerGateway':{'Enabled':true,'NetscalerGatewayUrl':'https://gw'},'StoreFront':{'Enabled':true}}}");

                var state = await Client(store).SetXdStateAsync("c1", new XdState
                {
                    NetscalerGateway = new NetscalerGatewayConfiguration { Enabled = true, NetscalerGatewayUrl = "https://gw" },
                    StoreFront = new StoreFrontState { Enabled = true }
                });

                Assert.Equal(new[] { "PATCH", "PUT" }, store.Requests.Select(r => r.Method));
                Assert.All(store.Requests, r => Assert.Equal(store.Uri + "api/hkmv/controlplanes/cp1/customers/c1/xdstate", r.Path));
                Assert.Equal("Merge", store.Requests[0].Query["arrayHandling"]);
                Assert.Equal("https://gw", (string)JObject.Parse(store.Requests[0].Body)["Values"]["NetscalerGateway"]["NetscalerGatewayUrl"]);
                Assert.True((bool)JObject.Parse(store.Requests[1].Body)["StoreFront"]["Enabled"]);
                Assert.Equal("https://gw", state.NetscalerGateway.NetscalerGatewayUrl);
                Assert.True(state.StoreFront.Enabled);
            }
        }

        [Fact]
        public void Serializer_SetOnTheClient_ShapesRequestBodies()
        {
            using (var store = new FakeDataStore())
            {
                store.Reply(200, "{'Values':{'k':'v'}}").Reply(200, "{'Values':{'k':'v'}}");
                var client = Client(store);

                client.SetKeyValue<Dictionary<string, string>>("settings", new Dictionary<string, string> { { "k", "v" } });
                var serializer = new Newtonsoft.Json.JsonSerializer { NullValueHandling = NullValueHandling.Ignore };
                client.Serializer = serializer;
                client.SetKeyValue<Dictionary<string, string>>("settings", new Dictionary<string, string> { { "k", "v" } });

                Assert.Same(serializer, client.Serializer);
                Assert.NotNull(JObject.Parse(store.Requests[0].Body).Property("Conditions"));
                Assert.Null(JObject.Parse(store.Requests[1].Body).Property("Conditions"));
            }
        }

        [Fact]
        public void GetFeaturesForCust_MergesControlPlaneEditionAndCustomer_WithCanaries()
        {
            using (var store = new FakeDataStore())
            {
                store.Reply(200, "{'Values':{'Edition':'premium'}}");
                store.Reply(200, @"[
                  {'Key':'controlplanes/cp1/features/*','HttpStatusCode':200,'Result':{'Key':'controlplanes/cp1/features','Self':'features','Children':[
                     {'Key':'controlplanes/cp1/features/fma','Self':'fma','Values':{'Enabled':'false','level':'1'},
                      'Children':[{'Self':'canary','Values':{'stage':'opt_in','percentage':100,'settings':{'Enabled':'true','level':'2'}}}]},
                     {'Key':'controlplanes/cp1/features/fmc','Self':'fmc','Values':{'Enabled':'true'},
                      'Children':[{'Self':'canary','Values':{'stage':'testing','percentage':100,'settings':{'Enabled':'false'}}}]}]}},
                  {'Key':'controlplanes/cp1/editions/premium/*','HttpStatusCode':200,'Result':{'Key':'controlplanes/cp1/editions/premium','Self':'premium','Children':[
                     {'Self':'fma','Values':{'mode':'fast'}}]}},
                  {'Key':'controlplanes/cp1/customers/c1/features/*','HttpStatusCode':200,'Result':{'Key':'controlplanes/cp1/customers/c1/features','Self':'features','Children':[
                     {'Self':'fma','Values':{'Enabled':'true','mode':'slow'}},{'Self':'fmb','Values':{'x':'1'}}]}},
                  {'Key':'controlplanes/cp1/customers/c1/canary','HttpStatusCode':200,'Result':{'Key':'controlplanes/cp1/customers/c1/canary','Self':'canary','Values':{'option':'opt_in'}}}
                ]");

                var features = Client(store).GetFeaturesForCust("c1");

                Assert.Equal(store.Uri + "api/hkmv_batch", store.Requests[1].Path);
                Assert.Equal(new[] { "controlplanes/cp1/features/*", "controlplanes/cp1/editions/premium/*", "controlplanes/cp1/customers/c1/features/*", "controlplanes/cp1/customers/c1/canary" },
                    JArray.Parse(store.Requests[1].Body).Select(k => (string)k["Key"]));
                // The opted-in customer gets the canary settings of fma; the edition and then the customer override them.
                Assert.Equal(new Dictionary<string, string> { { "Enabled", "true" }, { "level", "2" }, { "mode", "slow" } }, features["fma"]);
                // A canary in a later stage than the customer's option leaves the feature's own values.
                Assert.Equal("true", features["fmc"]["Enabled"]);
                // A customer feature without Enabled is disabled.
                Assert.Equal("False", features["fmb"]["Enabled"]);
            }
        }

        [Fact]
        public void GetFeaturesForCust_FirstBulkReplyFailing_Throws()
        {
            using (var store = new FakeDataStore())
            {
                store.Reply(200, "{'Values':{'Edition':'premium'}}");
                store.Reply(200, "[{'Key':'controlplanes/cp1/features/*','HttpStatusCode':404}]");

                var error = Assert.Throws<AggregateException>(() => Client(store).GetFeaturesForCust("c1"));

                Assert.Contains("StatusCode:404", error.InnerException.Message);
            }
        }

        [Fact]
        public async Task EnumerateCustomersByStateAsync_MatchesPtahStateAndSkipsLinks()
        {
            const string tree = @"{'Key':'controlplanes/cp1/customers','Children':[
                {'Key':'controlplanes/cp1/customers/c1','Children':[{'Key':'controlplanes/cp1/customers/c1/provisioning','Children':[
                    {'Key':'controlplanes/cp1/customers/c1/provisioning/ptah','Values':{'state':'ACTIVE'}}]}]},
                {'Key':'controlplanes/cp1/customers/c2','Children':[{'Key':'controlplanes/cp1/customers/c2/provisioning','Children':[
                    {'Key':'controlplanes/cp1/customers/c2/provisioning/ptah','Values':{'state':'Deleted'}}]}]},
                {'Key':'controlplanes/cp1/customers/alias','Children':[{'Key':'controlplanes/cp1/customers/alias/provisioning','Children':[
                    {'Key':'controlplanes/cp1/customers/alias/provisioning/ptah','SymbolicLinkTarget':'controlplanes/cp1/customers/c1/provisioning/ptah','Values':{'state':'Active'}}]}]}]}";
            using (var store = new FakeDataStore())
            {
                store.Reply(200, tree).Reply(200, tree);
                var client = Client(store);

                var active = await client.EnumerateActiveCustomersAsync();
                var notActive = await client.EnumerateCustomersByStateAsync(new List<string> { "Active" }, DataStoreClient.stateOperation.exclude);

                Assert.Equal(store.Uri + "api/hkmv/controlplanes/cp1/customers/*/provisioning/ptah", store.Requests[0].Path);
                Assert.Equal(new[] { "c1" }, active);
                Assert.Equal(new[] { "c2" }, notActive);
            }
        }

        [Fact]
        public async Task GetControlPlaneIdAsync_WithoutOwnControlPlane_FindsTheCustomersOne()
        {
            using (var store = new FakeDataStore())
            {
                store.Reply(200, @"{'Key':'controlplanes','Children':[
                    {'Key':'controlplanes/default','Children':[{'Key':'controlplanes/default/customers','Children':[{'Key':'controlplanes/default/customers/c9'}]}]},
                    {'Key':'controlplanes/cp7','Children':[{'Key':'controlplanes/cp7/customers','Children':[{'Key':'controlplanes/cp7/customers/c9'}]}]}]}");
                store.Reply(200, "{'Key':'controlplanes','Children':[]}");
                var client = Client(store, controlPlaneId: null);

                Assert.Equal("cp7", await client.GetControlPlaneIdAsync("c9"));
                Assert.Equal(store.Uri + "api/hkmv/controlplanes/*/customers/c9", store.Requests[0].Path);
                await Assert.ThrowsAsync<ArgumentNullException>(() => client.GetControlPlaneIdAsync("unknown"));
            }
        }

        [Fact]
        public void GetCwcIdentity_FillsServiceAddressesFromTheRoutingTemplate()
        {
            using (var store = new FakeDataStore())
            {
                store.Reply(200, @"[{'Key':'controlplanes/cp1/services/cwc','HttpStatusCode':200,'Result':{'Values':{'routingTemplateUri':'https://[customer].[service].cloud.test/'}}},
                                   {'Key':'controlplanes/cp1/customers/c1/identity','HttpStatusCode':200,'Result':{'Values':{'Region':'eu'}}}]");

                var identity = Client(store).GetCwcIdentity();

                Assert.Equal("https://c1.ticketing.cloud.test/", identity["TicketingUri"]);
                Assert.Equal("https://c1.identity.cloud.test/", identity["IdentityUri"]);
                Assert.Equal("c1", identity["Tenant"]);
                Assert.Equal("eu", identity["Region"]);
            }
        }

        [Fact]
        public async Task AclClient_PostsTheEntryToItsStore()
        {
            using (var store = new FakeDataStore())
            {
                store.Reply(200, "{'Identity':'svc1'}");
                var client = Client(store);

                var created = (JObject)(object)await client.AclClient.PostAsync("hkmv", new AccessControlList { Identity = "svc1", Type = DataStoreAclType.Service, Permissions = new JArray("Read") });

                var request = store.Requests.Single();
                Assert.Equal("POST", request.Method);
                Assert.Equal(store.Uri + "api/acl/hkmv", request.Path);
                Assert.Equal("svc1", (string)JObject.Parse(request.Body)["Identity"]);
                Assert.Equal("svc1", (string)created["Identity"]);
            }
        }
    }
}
