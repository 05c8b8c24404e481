using System;
using System.Net;
using Obrotro.DeliveryServicesClients.Endpoints;
using Obrotro.DeliveryServicesClients.Utilities;
using Xunit;

namespace Web.Tests.ClientsEndpoints
{
    public class ObrotroDeliveryServicesClientsEnTests
    {
        [Fact]
        public void List_GetsEndpointsXmlFromService_AndReadsEachEndpoint()
        {
            Obrotro.DeliveryServices.Mvc.Contract.EndpointsDto result = null;
            var request = OneRequestServer.Serve(url => result = new EndpointsClient().List(url), "/Citrix/Store/endpoints/v1", 200, "application/vnd.obrotro.endpoints+xml",
                "<endpoints xmlns=\"http://obrotro.com/deliveryservices/1-0/endpoints\">" +
                "<endpoint id=\"ListSessions\"><url>https://sf/Sessions/List</url><capabilities><capability>a</capability><capability>b</capability></capabilities></endpoint>" +
                "<endpoint id=\"DataStoreCreate\"><url>https://sf/DataStore/Create</url></endpoint></endpoints>").Item1;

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
