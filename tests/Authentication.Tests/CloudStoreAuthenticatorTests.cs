namespace Authentication.Tests.CloudStoreAuthenticator
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading.Tasks;
    using System.Web;
    using Castle.MicroKernel.Registration;
    using Obrotro.CloudServices.ServiceRuntime.ApiClient;
    using Obrotro.CloudServices.Ticketing.Api;
    using Obrotro.DeliveryServices.Authentication.CloudStoreAuthenticator;
    using Obrotro.DeliveryServices.Authentication.CloudStoreAuthenticator.IdentityClient;
    using Obrotro.DeliveryServices.Authentication.CloudStoreAuthenticator.IdentityService;
    using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
    using Obrotro.DeliveryServices.CloudServices.Configuration.Model;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.WindsorServiceLocator;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using Xunit;

    /// <summary>
    /// Part 306: the cloud store authenticator, which stores the password as a ticket and logs the user on through the
    /// customer's cloud identity service (both served here by an HttpListener on 127.0.0.1).
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class CloudStoreAuthenticatorTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string url;
        private readonly List<string> requests = new List<string>();
        private readonly ICloudCustomer customer;
        private string ticketId;
        private string logonAnswer = "{\"IsSuccessful\":true,\"SecurityId\":\"S-1-5-21-7-1001\",\"UserGroupList\":[\"S-1-5-21-7-513\"]}";

        public CloudStoreAuthenticatorTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(() => Serve());
            customer = new CloudCustomerSettings { ObrotroCloudCustomerId = "cust1", ServiceTemplateUri = url + "[service]/[customer]/", ServiceName = "sf", InstanceId = "i1", PrivateKey = "k" };
        }

        public void Dispose()
        {
            listener.Close();
        }

        // The identity service knows one forest with one domain (CORP, corp.example); the ticketing service keeps the ticket's id.
        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                string path = context.Request.Url.PathAndQuery, answer;
                lock (requests) requests.Add(context.Request.HttpMethod + " " + path);
                if (path.StartsWith("/ticketing/cust1/tickets"))
                {
                    ticketId = (string)Newtonsoft.Json.Linq.JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd())["Id"];
                    answer = "{\"Id\":\"" + ticketId + "\"}";
                }
                else if (path == "/identity/cust1/forests") answer = "{\"Items\":[{\"Name\":\"corp-forest\"}]}";
                else if (path.StartsWith("/identity/cust1/forests/corp-forest/domains?")) answer = "[{\"Name\":\"corp.example\",\"NetBiosName\":\"CORP\",\"SecurityId\":\"S-1-5-21-7\"}]";
                else if (path.Contains("/logonuser/")) answer = logonAnswer;
                else { context.Response.StatusCode = 404; answer = ""; }
                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private StoreAuthenticator CreateAuthenticator()
        {
            var identity = new MultiTenantIdentityClient(url + "identity/", new ServiceKeyParameters { ServiceName = "sf", InstanceId = "i1", SigningKey = "k" }).ForCustomer(customer);
            return new StoreAuthenticator(StoreAuthenticatorIdentityService.Create(identity, new TicketingClient(url + "ticketing/")), customer);
        }

        private string Logon(string prefix)
        {
            lock (requests) return requests.Single(request => request.StartsWith(prefix));
        }

        [Fact]
        public void StartupModuleRegistersTheCloudAuthenticatorThatLogsOnWithTheStoredPasswordTicket()
        {
            WindsorServiceLocatorInitializer.Initialize();
            WindsorLifestyleExtensions.UsePerWebRequestLifestyle = false;
            try
            {
                WindsorServiceLocatorInitializer.Locator.Container.Register(
                    Component.For<ICloudCustomer>().Instance(customer),
                    Component.For<ITicketingClient>().Named("cloudTicketingClient").Instance(new TicketingClient(url + "ticketing/")));
                new StartupModule().RegisterComponents();

                var authenticator = ServiceLocation.GetInstance<IExplicitAuthenticator>(StartupModule.StoreAuthenticatorName);
                AuthenticationResult result = authenticator.Authenticate(UserInfo.Parse(@"CORP\alice", password: "pw"), false);

                Assert.Equal(AuthenticationStatus.Success, result.AuthenticationStatus);
                Assert.Equal("S-1-5-21-7-1001", result.UserInfo.UserSecurityIdentifier);
                Assert.Equal(new[] { "S-1-5-21-7-513" }, result.UserInfo.Groups);
                string logon = Logon("GET /identity/cust1/forests/corp-forest/domains/corp.example/users/alice/logonuser/?provider=AD&key=");
                string key = HttpUtility.UrlDecode(logon.Substring(logon.IndexOf("key=") + 4));
                using (var sha = SHA256.Create())
                {
                    Assert.Equal(Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(key))), ticketId);
                }
            }
            finally
            {
                WindsorLifestyleExtensions.Reset();
                Microsoft.Practices.ServiceLocation.ServiceLocator.SetLocatorProvider(null);
            }
        }

        [Fact]
        public void UpnLogonSendsTheWholeUpnToTheForestAndMapsTheServicesRefusal()
        {
            logonAnswer = "{\"IsSuccessful\":false,\"ErrorDetails\":5}";

            AuthenticationResult result = CreateAuthenticator().Authenticate(UserInfo.Parse("alice@corp.example", password: "pw"), false);

            Assert.Equal(AuthenticationStatus.FailedAccountDisabled, result.AuthenticationStatus);
            Logon("GET /identity/cust1/forests/corp-forest/users/alice@corp.example/logonuser/?provider=AD&key=");
        }

        [Fact]
        public void UnknownDomainsAndMalformedUpnsFailWithoutALogon()
        {
            var authenticator = CreateAuthenticator();

            Assert.Equal(AuthenticationStatus.InternalError, authenticator.Authenticate(UserInfo.Parse(@"OTHER\alice", password: "pw"), false).AuthenticationStatus);
            Assert.Equal(AuthenticationStatus.Failed, authenticator.Authenticate(new UserInfo { UserIdentity = "alice@", Password = "pw" }, false).AuthenticationStatus);
            lock (requests) Assert.DoesNotContain(requests, request => request.Contains("/logonuser/"));
        }
    }
}
