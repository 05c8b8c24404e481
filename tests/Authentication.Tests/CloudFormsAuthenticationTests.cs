namespace Authentication.Tests.CloudForms
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Threading.Tasks;
    using System.Web;
    using Obrotro.DeliveryServices.Authentication.Cloud.Configuration;
    using Obrotro.DeliveryServices.Authentication.Cloud.Forms;
    using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Discovery;
    using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Conversation;
    using Obrotro.DeliveryServices.Authentication.Cloud.Forms.ExplicitAuthenticator;
    using Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService;
    using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
    using Obrotro.DeliveryServices.Authentication.FormsProtocol.Conversations.Interfaces;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.Security.Authentication.Configuration;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.WindsorServiceLocator;
    using Xunit;

    /// <summary>
    /// Part 130: the cloud forms authentication (startup module, cloud authenticator over the cloud identity and
    /// ticketing services, served here by an HttpListener on 127.0.0.1, and the Athena OIDC signing key lookup).
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class CloudFormsAuthenticationTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string url;
        private readonly List<string> requests = new List<string>();
        private string ticketId;
        // A self-signed RSA certificate (CN=athena.example), as DER in base64.
        private const string AthenaSigningCertificate = "MIICDjCCAXegAwIBAgIUbo0nttrw2IHcqHSsIJGQNo35PKUwDQYJKoZIhvcNAQELBQAwGTEXMBUGA1UEAwwOYXRoZW5hLmV4YW1wbGUwHhcNMjYxMjE0MDg0MjQ1WhcNMzYxMjExMDg0MjQ1WjAZMRcwFQYDVQQDDA5hdGhlbmEuZXhhbXBsZTCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAuhHPTYfXZy8Jwe++NdADNcYPOA7iti+XW5ya9uu5gcdbwxttPJpn+BjMNoXZvmGO3ad3ATG29+qL7R0LTyslxWr2NvNqgg75QL1Xgqe0cHYdCEeo8JqjmxIvlMDm0MGV7krdlkOJqfYHdfSdCtNHvnhfhBwgglCJ9n7SGJgzYdMCAwEAAaNTMFEwHQYDVR0OBBYEFO24xHvD02/kliSsNUGnIEYqSsklMB8GA1UdIwQYMBaAFO24xHvD02/kliSsNUGnIEYqSsklMA8GA1UdEwEB/wQFMAMBAf8wDQYJKoZIhvcNAQELBQADgYEAhFadD49C1VnRTkhAoagygPkWzQqsALjQ8VDgb2jaUdlzt6/H/3HzH3OhyQER1dGvtcDt058n5OkItCeoFBLPGeObXoF71lZ4J6uP4l2/fIxkO3JFpOct8UicY1PZpuuuFt7OU7yHqpDOx0+T7aC7FFiLDd7mJZPiGjuejjoKc3A=";
        private string logonAnswer = "{\"IsSuccessful\":true,\"SecurityId\":\"S-1-5-21-7-1001\",\"UserGroupList\":[\"S-1-5-21-7-513\"]}";

        public CloudFormsAuthenticationTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(() => Serve());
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
                string path = context.Request.Url.PathAndQuery.Replace("//", "/"), answer;
                lock (requests) requests.Add(context.Request.HttpMethod + " " + path);
                if (path.StartsWith("/ticketing/tickets"))
                {
                    ticketId = (string)Newtonsoft.Json.Linq.JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd())["Id"];
                    answer = "{\"Id\":\"" + ticketId + "\"}";
                }
                else if (path == "/identity/forests") answer = "{\"Items\":[{\"Name\":\"corp-forest\"}]}";
                else if (path.StartsWith("/identity/forests/corp-forest/domains?")) answer = "[{\"fqdn\":\"corp.example\",\"netBiosName\":\"CORP\",\"securityId\":\"S-1-5-21-7\"}]";
                else if (path.Contains("/logonuser/")) answer = logonAnswer;
                else { context.Response.StatusCode = 404; answer = ""; }
                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private CloudAuthenticator CreateAuthenticator()
        {
            var settings = new CloudAuthenticationSettings { IdentityService = new IdentityServiceSettings { Location = url + "identity/", TicketingServiceLocation = url + "ticketing/" } };
            var trust = new TrustSettings(true) { ServiceCredentials = new ServiceCredentials { ServiceName = "sf", InstanceId = "i1", SigningKey = "k" } };
            return new CloudAuthenticator(CloudIdentityServiceFactory.Create(settings, new AuthenticationSettings(), trust));
        }

        private string Request(string prefix)
        {
            lock (requests) return requests.Single(request => request.StartsWith(prefix));
        }

        [Fact]
        public void StartupModuleRegistersTheCloudFormsConversationFactoryAndAuthenticator()
        {
            FreshWindsorLocator.Initialize();
            try
            {
                var module = new StartupModule();
                module.PreRegisterComponents();
                module.RegisterComponents();

                Assert.IsType<CloudFormsConversationFactory>(ServiceLocation.GetInstance<IFormsConversationFactory>(StartupModule.CloudConversationFactoryName));
                var kernel = WindsorServiceLocatorInitializer.Locator.Container.Kernel;
                Assert.True(kernel.HasComponent(StartupModule.CloudAuthenticatorName));
                Assert.Equal(typeof(IExplicitAuthenticator), kernel.GetHandler(StartupModule.CloudAuthenticatorName).ComponentModel.Services.Single());
            }
            finally
            {
                Microsoft.Practices.ServiceLocation.ServiceLocator.SetLocatorProvider(null);
            }
        }

        [Fact]
        public void CloudAuthenticatorLogsOnWithThePasswordStoredAsATicket()
        {
            AuthenticationResult result = CreateAuthenticator().Authenticate(UserInfo.Parse(@"CORP\alice", password: "pw"), false);

            Assert.Equal(AuthenticationStatus.Success, result.AuthenticationStatus);
            Assert.Equal("S-1-5-21-7-1001", result.UserInfo.UserSecurityIdentifier);
            Assert.Equal(new[] { "S-1-5-21-7-513" }, result.UserInfo.Groups);
            string logon = Request("GET /identity/forests/corp-forest/domains/corp.example/users/alice/logonuser/?provider=AD&key=");
            string key = HttpUtility.UrlDecode(logon.Substring(logon.IndexOf("key=") + 4));
            using (var sha = SHA256.Create())
            {
                Assert.Equal(Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(key))), ticketId);
            }
        }

        [Fact]
        public void AnExpiredPasswordFailsWithTheUserInfoForAChangeAndUnknownDomainsFailWithoutALogon()
        {
            logonAnswer = "{\"IsSuccessful\":false,\"ErrorDetails\":8,\"SecurityId\":\"S-1-5-21-7-1001\"}";
            var authenticator = CreateAuthenticator();

            AuthenticationResult expired = authenticator.Authenticate(UserInfo.Parse("alice@corp.example", password: "pw"), false);
            AuthenticationResult unknown = authenticator.Authenticate(UserInfo.Parse(@"OTHER\alice", password: "pw"), false);

            Assert.Equal(AuthenticationStatus.FailedSecretExpired, expired.AuthenticationStatus);
            Assert.True(expired.UserInfo.PasswordExpired);
            Request("GET /identity/forests/corp-forest/users/alice@corp.example/logonuser/?provider=AD&key=");
            Assert.Equal(AuthenticationStatus.Failed, unknown.AuthenticationStatus);
            lock (requests) Assert.Single(requests, request => request.Contains("/logonuser/"));
        }

        [Fact]
        public void AthenaKeySetFromACertificateFindsItForATokenHeaderByKeyId()
        {
            var certificate = new X509Certificate2(Convert.FromBase64String(AthenaSigningCertificate));
            JsonWebKeys keys = new[] { certificate }.ToJwks();

            var chain = keys.FindCertificateChainForJwt(new JwtHeader { Algorithm = JwtHeader.RsaAlgorithm, KeyId = keys.Keys[0].KeyId });

            Assert.Equal(certificate.Thumbprint, chain.Single().Thumbprint);
            Assert.Null(keys.FindCertificateChainForJwt(new JwtHeader { Algorithm = "HS256", KeyId = keys.Keys[0].KeyId }));
        }
    }
}
