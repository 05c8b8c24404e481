using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml.Linq;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.DataStore;
using Obrotro.DeliveryServicesClients.DataStore;
using Obrotro.DeliveryServicesClients.Utilities;
using Xunit;

namespace Web.Tests.ClientsDataStore
{
    public class ObrotroDeliveryServicesClientsDaTests
    {
        private static readonly XNamespace Ns = "http://obrotro.example/delivery-services/1-0/datastore";

        // A data store service on a free localhost port: answers each request with the next reply
        // and hands back each request with its body.
        private static async Task<List<Tuple<HttpListenerRequest, string>>> Serve(Func<Task> client, params string[] replies)
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            HttpHelpers.Initialize(1, TimeSpan.FromSeconds(10));
            ProxyingWebRequest.Initialize(false, null, 0, null, 0);
            var received = new List<Tuple<HttpListenerRequest, string>>();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://localhost:" + port + "/");
                listener.Start();
                Url = "http://localhost:" + port + "/Citrix/Store/DataStore/";
                var server = Task.Run(() =>
                {
                    foreach (var reply in replies)
                    {
                        var ctx = listener.GetContext();
                        using (var reader = new StreamReader(ctx.Request.InputStream)) received.Add(Tuple.Create(ctx.Request, reader.ReadToEnd()));
                        ctx.Response.ContentType = "application/vnd.obrotro.datastoreresult+xml";
                        var bytes = System.Text.Encoding.UTF8.GetBytes(reply);
                        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        ctx.Response.Close();
                    }
                });
                await client();
                await server;
            }
            return received;
        }

        private static string Url;

        [Fact]
        public async Task CreateDataEntry_PostsEmptyParamsWithForwardedHeaders_AndReadsTicket()
        {
            DataStoreResultDto result = null;
            var received = await Serve(() => Task.Run(() => result = new DataStoreClient().CreateDataEntry(Url + "Create",
                    new Dictionary<string, string> { { "X-Obrotro-Test", "fwd" } })),
                "<datastoreresult xmlns=\"" + Ns + "\" status=\"Success\"><key>k1</key><staticket>sta1</staticket><postbackurl>https://sf/pb</postbackurl></datastoreresult>");

            var request = received[0].Item1;
            Assert.Equal("POST", request.HttpMethod);
            Assert.Equal("/Citrix/Store/DataStore/Create", request.Url.AbsolutePath);
            Assert.StartsWith("application/vnd.obrotro.datastoreparams+xml", request.ContentType);
            Assert.Equal("application/vnd.obrotro.datastoreresult+xml", request.Headers["Accept"]);
            Assert.Equal("fwd", request.Headers["X-Obrotro-Test"]);
            var body = XElement.Parse(received[0].Item2);
            Assert.Equal(Ns + "datastoreparams", body.Name);
            Assert.Empty(body.Elements());

            Assert.Equal(DataStoreResultStatus.Success, result.Status);
            Assert.True(result.KeySpecified);
            Assert.Equal("k1", result.Key);
            Assert.Equal("sta1", result.StaTicket);
            Assert.Equal("https://sf/pb", result.PostbackUrl);
            Assert.Null(result.Data);
        }

        [Fact]
        public async Task UpdateAndRetrieve_SendKeyAndDataInBody_AndReadDataOrMissingKey()
        {
            DataStoreResultDto updated = null, retrieved = null, missing = null;
            var client = new DataStoreClient();
            var received = await Serve(() => Task.Run(() =>
                {
                    updated = client.UpdateDataEntry(Url + "Update", "k1", "HdxVersion=14.1", null);
                    retrieved = client.RetrieveDataEntry(Url + "Retrieve", "k1", null);
                    missing = client.RetrieveDataEntry(Url + "Retrieve", "k2", null);
                }),
                "<datastoreresult xmlns=\"" + Ns + "\" status=\"Success\"><key>k1</key></datastoreresult>",
                "<datastoreresult xmlns=\"" + Ns + "\" status=\"Success\"><data>HdxVersion=14.1</data></datastoreresult>",
                "<datastoreresult xmlns=\"" + Ns + "\" status=\"NotFound\" />");

            var update = XElement.Parse(received[0].Item2);
            Assert.Equal("k1", (string)update.Element(Ns + "key"));
            Assert.Equal("HdxVersion=14.1", (string)update.Element(Ns + "data"));
            var retrieve = XElement.Parse(received[1].Item2);
            Assert.Equal("k1", (string)retrieve.Element(Ns + "key"));
            Assert.Null(retrieve.Element(Ns + "data"));
            Assert.Equal("POST", received[1].Item1.HttpMethod);

            Assert.Equal("k1", updated.Key);
            Assert.Equal("HdxVersion=14.1", retrieved.Data);
            Assert.Equal(DataStoreResultStatus.NotFound, missing.Status);
            Assert.False(missing.KeySpecified);
        }
    }
}
