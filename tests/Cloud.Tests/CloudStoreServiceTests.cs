using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using Cloud.Tests.CloudHttpClients;
using CommonServiceLocator;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients;
using Obrotro.DeliveryServices.Features.CloudStore.Contract.Messages;
using Obrotro.DeliveryServices.Features.CloudStore.Service;
using Obrotro.DeliveryServices.Features.CloudStore.Service.Controllers;
using Obrotro.DeliveryServices.Features.CloudStore.Service.Helpers;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
using Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt.Claims;
using Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Xunit;

namespace Cloud.Tests.CloudStore
{
    /// <summary>
    /// The cloud store service (112): its startup module's CAS client and endpoint filter, and the
    /// CAS ticket action, with the cloud customer and CAS back end on 127.0.0.1.
    /// </summary>
    public class CloudStoreServiceTests : IDisposable
    {
        private readonly Dictionary<string, object> customer = new Dictionary<string, object>
        {
            ["get_ServiceName"] = "storefront",
            ["get_PrivateKey"] = new RSACryptoServiceProvider(1024).ToXmlString(true),
            ["get_ObrotroCloudCustomerId"] = "acme",
            ["get_FeatureCanaries"] = new List<string> { "storefrontcastickets" },
        };

        private readonly Locator locator = new Locator();

        public CloudStoreServiceTests()
        {
            locator.Services[typeof(ICloudCustomer)] = new Customer(customer).GetTransparentProxy();
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        public void Dispose() => ServiceLocator.SetLocatorProvider(null);

        // The module registers the CAS client the ticket action resolves; the ticket is asked of the
        // customer's CAS URL and the CAS status and body are handed back.
        [Fact]
        public void StartupModuleClientFetchesTheTicketFromTheCustomersCasUrl()
        {
            new CloudStoreStartupModule().RegisterComponents();

            using (var server = new LocalServer(r => r.Path == "/cas"
                ? Json(200, "{\"cwcCustomerId\":\"c1\",\"eventHubToken\":\"tok\",\"eventHubEndpoint\":\"https://hub.test\",\"eventHubExpiry\":99}")
                : Json(403, "{\"error\":\"E1\",\"message\":\"denied\"}")))
            {
                customer["get_CasServiceBaseUrl"] = server.BaseUrl + "/cas";
                locator.Services[typeof(ICasServiceClient)] = WindsorServiceLocatorInitializer.Locator.Container.Resolve<ICasServiceClient>();
                var ok = Ticket(Principal(true));
                Assert.Equal(HttpStatusCode.OK, ok.Item1);
                Assert.Equal(RequestCasTicketResponse.TicketStatus.Ok, ok.Item2.Status);
                Assert.Equal(new object[] { "c1", "tok", "https://hub.test", 99L }, new object[] { ok.Item2.CustomerId, ok.Item2.EventHubToken, ok.Item2.EventHubEndpoint, ok.Item2.Expiry });
                Assert.Equal("POST", server.Requests[0].Method);
                Assert.StartsWith("CWSAuth service=", server.Requests[0].Headers["Authorization"]);

                customer["get_CasServiceBaseUrl"] = server.BaseUrl + "/other";
                var denied = Ticket(Principal(true));
                Assert.Equal(HttpStatusCode.Forbidden, denied.Item1);
                Assert.Equal("STF_CAS_BACKEND_FAILURE", denied.Item2.ErrorId);
                Assert.Equal("E1", denied.Item2.CasErrorCode);
            }
        }

        // Requests the feature doesn't serve: no subject claim or no cloud customer is a bad request;
        // no CAS URL or a customer without the canary looks absent, as the endpoint filter hides it.
        [Fact]
        public void TicketActionAndEndpointFilterRefuseWhatTheFeatureDoesNotServe()
        {
            var filter = new CloudStoreEndpointFilter();
            var casTicket = new EndpointRoute { Id = "CasTicket" };
            Assert.Equal("STF_NO_ATHENA_SUBJECT_CLAIM", Ticket(Principal(false)).Item2.ErrorId);

            Assert.False(filter.Passes(casTicket));
            Assert.Equal(HttpStatusCode.NotFound, Status(Principal(true)));

            customer["get_CasServiceBaseUrl"] = "https://cas.test";
            Assert.True(filter.Passes(casTicket));
            customer["get_FeatureCanaries"] = new List<string>();
            Assert.False(filter.Passes(casTicket));
            Assert.True(filter.Passes(new EndpointRoute { Id = "Auth" }));
            Assert.Equal(HttpStatusCode.NotFound, Status(Principal(true)));

            locator.Services.Remove(typeof(ICloudCustomer));
            Assert.False(filter.Passes(casTicket));
            var noCustomer = Ticket(Principal(true));
            Assert.Equal(HttpStatusCode.BadRequest, noCustomer.Item1);
            Assert.Equal("STF_NO_CLOUD_CUSTOMER", noCustomer.Item2.ErrorId);
        }

        private static Obrotro.DeliveryServices.Security.Claims.Interfaces.IClaimsPrincipal Principal(bool withSubject)
        {
            var claims = withSubject ? new[] { AthenaSubjectClaim.Create("user-1", "athena") } : new Claim[0];
            return new ClaimsPrincipalFactoryBase().CreatePrincipal(new GenericIdentity("alice", "test"), claims);
        }

        private static Tuple<HttpStatusCode, RequestCasTicketResponse> Ticket(Obrotro.DeliveryServices.Security.Claims.Interfaces.IClaimsPrincipal principal)
        {
            var result = Assert.IsType<XmlResult>(Run(principal));
            return Tuple.Create(result.StatusCode, Assert.IsType<RequestCasTicketResponse>(result.Data));
        }

        private static HttpStatusCode Status(Obrotro.DeliveryServices.Security.Claims.Interfaces.IClaimsPrincipal principal) =>
            Assert.IsType<HttpStatusActionResult>(Run(principal)).StatusCode;

        private static System.Web.Mvc.ActionResult Run(Obrotro.DeliveryServices.Security.Claims.Interfaces.IClaimsPrincipal principal)
        {
            var controller = new CasTicketController
            {
                ClaimsPrincipal = principal,
                AuthenticationToken = new TokenBase("https://ds.test", principal, DateTime.UtcNow, DateTime.UtcNow.AddHours(1), null, null, null, null),
            };
            return controller.RequestTicket().Result;
        }

        private static LocalServer.Reply Json(int status, string body) =>
            new LocalServer.Reply { Status = status, ContentType = "application/json", Body = Encoding.UTF8.GetBytes(body) };

        private sealed class Locator : ServiceLocatorImplBase
        {
            public readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();
            protected override object DoGetInstance(Type serviceType, string key) => Services[serviceType];
            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => Services.Values.Where(serviceType.IsInstanceOfType);
        }

        // An ICloudCustomer answering its getters from the test's values.
        private sealed class Customer : RealProxy
        {
            private readonly Dictionary<string, object> values;
            public Customer(Dictionary<string, object> values) : base(typeof(ICloudCustomer)) { this.values = values; }
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                values.TryGetValue(call.MethodName, out object value);
                return new ReturnMessage(value, null, 0, null, call);
            }
        }
    }
}
