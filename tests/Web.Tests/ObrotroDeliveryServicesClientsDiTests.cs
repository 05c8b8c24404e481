using System;
using System.Net;
using Obrotro.DeliveryServicesClients.Discovery;
using Obrotro.DeliveryServicesClients.Utilities;
using Xunit;

namespace Web.Tests.ClientsDiscovery
{
    public class ObrotroDeliveryServicesClientsDiTests
    {
        [Fact]
        public void GetDocument_GetsDiscoveryXmlFromService_AndSplitsEndpointsFromServiceRecord()
        {
            DiscoveryDocument doc = null;
            var request = OneRequestServer.Serve(url => doc = new DiscoveryClient().GetDocument(url), "/Obrotro/roaming/discovery", 200, "application/vnd.obrotro.discovery+xml",
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><x:Discovery xmlns:x=\"http://www.obrotro.com/ServiceRecord\">" +
                "<x:AuthEnd-point>https://sf/auth/endpoints/v1</x:AuthEnd-point><x:End-point>https://sf/store/endpoints/v1</x:End-point>" +
                "<x:Services><x:Service><x:Name>Store</x:Name></x:Service></x:Services></x:Discovery>").Item1;

            Assert.Equal("GET", request.HttpMethod);
            Assert.Equal("/Obrotro/roaming/discovery", request.Url.AbsolutePath);
            Assert.Equal("application/vnd.obrotro.discovery+xml", request.Headers["Accept"]);
            Assert.Equal("https://sf/auth/endpoints/v1", doc.AuthEndpoints);
            Assert.Equal("https://sf/store/endpoints/v1", doc.StoreEndpoints);
            Assert.Equal(System.Xml.XmlNodeType.XmlDeclaration, doc.ServiceRecord.FirstChild.NodeType);
            Assert.Equal("Services", doc.ServiceRecord.DocumentElement.LocalName);
            Assert.Equal("Store", doc.ServiceRecord.DocumentElement.InnerText);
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
