using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Obrotro.DeliveryServicesClients.Discovery;
using Obrotro.DeliveryServicesClients.Utilities;
using Xunit;

namespace Web.Tests.ClientsDiscovery
{
    public class ObrotroDeliveryServicesClientsDiTests
    {
        [Fact]
        public async Task GetDocument_GetsDiscoveryXmlFromService_AndSplitsEndpointsFromServiceRecord()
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
                        "<?xml version=\"1.0\" encoding=\"utf-8\"?><x:Discovery xmlns:x=\"http://www.obrotro.com/ServiceRecord\">" +
                        "<x:AuthEnd-point>https://sf/auth/endpoints/v1</x:AuthEnd-point><x:End-point>https://sf/store/endpoints/v1</x:End-point>" +
                        "<x:Services><x:Service><x:Name>Store</x:Name></x:Service></x:Services></x:Discovery>");
                    ctx.Response.ContentType = "application/vnd.obrotro.discovery+xml";
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                });

                var doc = await Task.Run(() => new DiscoveryClient().GetDocument("http://localhost:" + port + "/Obrotro/roaming/discovery"));
                await server;

                Assert.Equal("GET", request.HttpMethod);
                Assert.Equal("/Obrotro/roaming/discovery", request.Url.AbsolutePath);
                Assert.Equal("application/vnd.obrotro.discovery+xml", request.Headers["Accept"]);
                Assert.Equal("https://sf/auth/endpoints/v1", doc.AuthEndpoints);
                Assert.Equal("https://sf/store/endpoints/v1", doc.StoreEndpoints);
                Assert.Equal(System.Xml.XmlNodeType.XmlDeclaration, doc.ServiceRecord.FirstChild.NodeType);
                Assert.Equal("Services", doc.ServiceRecord.DocumentElement.LocalName);
                Assert.Equal("Store", doc.ServiceRecord.DocumentElement.InnerText);
            }
        }

        [Fact]
        public void Parse_LeavesAbsentElementsNull_AndIgnoresOtherNamespaces()
        {
            var doc = DiscoveryDocumentParser.Parse(
                "<Discovery xmlns=\"http://www.obrotro.com/ServiceRecord\"><End-point xmlns=\"urn:other\">x</End-point></Discovery>");

            Assert.Null(doc.AuthEndpoints);
            Assert.Null(doc.StoreEndpoints);
            Assert.Null(doc.ServiceRecord);
        }
    }
}
