using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Obrotro.DeliveryServicesClients.Endpoints;
using Obrotro.DeliveryServicesClients.Utilities;
using Xunit;

namespace Web.Tests.ClientsEndpoints
{
    public class ObrotroDeliveryServicesClientsEnTests
    {
        [Fact]
        public async Task List_GetsEndpointsXmlFromService_AndReadsEachEndpoint()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            HttpHelpers.Initialize(1, TimeSpan.FromSeconds(10));
            ProxyingWebRequest.Initialize(false, null, 0, null, 0);
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://localhost:" + port + "/");
                listener.Start();
                HttpListenerRequest request = null;
                var server = Task.Run(() =>
                {
                    var ctx = listener.GetContext();
                    request = ctx.Request;
                    var bytes = System.Text.Encoding.UTF8.GetBytes(
                        "<endpoints xmlns=\"http://obrotro.com/deliveryservices/1-0/endpoints\">" +
                        "<endpoint id=\"ListSessions\"><url>https://sf/Sessions/List</url><capabilities><capability>a</capability><capability>b</capability></capabilities></endpoint>" +
                        "<endpoint id=\"DataStoreCreate\"><url>https://sf/DataStore/Create</url></endpoint></endpoints>");
                    ctx.Response.ContentType = "application/vnd.obrotro.endpoints+xml";
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                });

                var result = await Task.Run(() => new EndpointsClient().List("http://localhost:" + port + "/Citrix/Store/endpoints/v1"));
                await server;

                Assert.Equal("GET", request.HttpMethod);
                Assert.Equal("/Citrix/Store/endpoints/v1", request.Url.AbsolutePath);
                Assert.Equal("application/vnd.obrotro.endpoints+xml", request.Headers["Accept"]);
                Assert.Null(request.Headers["Authorization"]);
                Assert.Equal(2, result.Endpoints.Count);
                Assert.Equal("ListSessions", result.Endpoints[0].Id);
                Assert.Equal("https://sf/Sessions/List", result.Endpoints[0].Url);
                Assert.Equal(new[] { "a", "b" }, result.Endpoints[0].Capabilities);
                Assert.Equal("https://sf/DataStore/Create", result.Endpoints[1].Url);
            }
        }
    }
}
