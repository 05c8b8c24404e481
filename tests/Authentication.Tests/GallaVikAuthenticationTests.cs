namespace Authentication.Tests.GallaVik
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using System.Web;
    using System.Web.Mvc;
    using CommonServiceLocator;
    using Obrotro.DeliveryServices.Authentication.GallaVik.Client;
    using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration;
    using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;
    using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Parsers;
    using Obrotro.DeliveryServices.Authentication.GallaVik.Controllers;
    using Obrotro.DeliveryServices.Authentication.GallaVik.Controllers.ActionResults;
    using Obrotro.DeliveryServices.Authentication.GallaVik.Exceptions;
    using Obrotro.DeliveryServices.Authentication.GallaVik.ProtocolChoices;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.StoreFront.Model.Authentication;
    using Xunit;
    using ModelMode = Obrotro.StoreFront.Model.Authentication.CredentialValidationMode;

    /// <summary>
    /// Part 182: the gateway (GallaVik) sign-on's callback to the gateway's authentication web service,
    /// the gateway mapping of a request, the GallaVik settings section and the sign-on's action results.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class GallaVikAuthenticationTests : IDisposable
    {
        private const string Ns = "http://obrotro.com/SecureAccessManager/AuthenticationService/V3.0";
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ds-gv-" + Guid.NewGuid().ToString("N"));

        public GallaVikAuthenticationTests()
        {
            Directory.CreateDirectory(folder);
            ServiceLocator.SetLocatorProvider(() => new Locator());
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            ServiceLocator.SetLocatorProvider(null);
            Directory.Delete(folder, true);
        }

        // Hands out the client factory, as the GallaVik startup module registers it.
        private sealed class Locator : ServiceLocatorImplBase
        {
            protected override object DoGetInstance(Type serviceType, string key) =>
                serviceType == typeof(IAGClientFactory) ? new AGClientFactory() : throw new ActivationException(serviceType.Name);
            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => new object[0];
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // A gateway authentication web service on this machine answering each SOAP call with the body given.
        private static HttpListener Gateway(int port, Func<string, string> answer)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch { return; }
                    string request;
                    using (var reader = new StreamReader(context.Request.InputStream)) request = reader.ReadToEnd();
                    var body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                        answer(request) + "</soap:Body></soap:Envelope>");
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private string WriteConfig(string gallaVik)
        {
            var file = Path.Combine(folder, "web.config");
            File.WriteAllText(file,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">" +
                "<section name=\"gallaVik\" type=\"Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.GallaVikSection, Obrotro.DeliveryServices.Authentication.GallaVik\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices>" + gallaVik + "</obrotro.deliveryservices></configuration>");
            return file;
        }

        private const string GatewaysXml =
            "<gallaVik credentialValidationMode=\"auto\" claimsFactoryName=\"ag\"><gateways>" +
            "<add name=\"ag-east\"><members><add name=\"gw.example.com\" address=\"10.0.0.5\"><netScalerTrustCertificates><add id=\"c1\" thumb=\"AB12\" /></netScalerTrustCertificates></add></members>" +
            "<webServices ignoreFailedEndpointDuration=\"00:10:00\"><add name=\"Callback1\" uri=\"https://gw.example.com/ObneZoService/AuthService.asmx\" /></webServices></add>" +
            "</gateways></gallaVik>";

        [Fact]
        public void WebServiceSkipsAFailedEndpointAndReadsTheAccessInformationOfTheNext()
        {
            var port = FreePort();
            var endpoints = new WebServiceEndpoints { IgnoreFailedEndpointDuration = TimeSpan.FromMinutes(5) };
            endpoints.Add(new WebServiceEndpoint { WebServiceUri = new Uri("http://127.0.0.1:" + FreePort() + "/AuthService.asmx") });
            endpoints.Add(new WebServiceEndpoint { WebServiceUri = new Uri("http://127.0.0.1:" + port + "/AuthService.asmx") });
            var service = new GallaVikWebService(new AccessGateway
            {
                Identifier = new GatewayIdentifierBase { Name = "gw.example.com", Address = IPAddress.Parse("10.0.0.5") },
                WebServices = endpoints
            });

            string asked = null;
            using (var gateway = Gateway(port, request =>
            {
                asked = request;
                return "<GetAccessInformationResponse xmlns=\"" + Ns + "\"><GetAccessInformationResult><StatusCode>0</StatusCode><FarmName>Farm1</FarmName>" +
                       "<SmartAccessConditions><string>Internal</string></SmartAccessConditions><LogonEvidence>k%20ey=AQID,bad</LogonEvidence></GetAccessInformationResult></GetAccessInformationResponse>";
            }))
            {
                var info = service.GetAccessInfo("s-1", "alice", "EXAMPLE");

                Assert.Contains("<sessionId>s-1</sessionId>", asked);
                Assert.Equal("Farm1", info.FarmName);
                Assert.Equal(new[] { "Internal" }, info.AccessConditions);
                Assert.Equal("gw.example.com", info.GatewayName);
                Assert.Equal("10.0.0.5", info.GatewayAddress);
                Assert.Equal("alice", info.AGUsername);
                var evidence = Assert.Single(info.LogonEvidence);
                Assert.Equal("k ey", evidence.Key);
                Assert.Equal(new byte[] { 1, 2, 3 }, evidence.Value);
                Assert.True(endpoints[0].NextUsageTime > DateTime.Now.AddMinutes(4));
                Assert.True(endpoints[1].NextUsageTime < DateTime.Now);
            }
        }

        [Fact]
        public void GatewayRefusalsThrowAGException()
        {
            var port = FreePort();
            using (var gateway = Gateway(port, request => request.Contains("<Logout ")
                ? "<LogoutResponse xmlns=\"" + Ns + "\"><LogoutResult><StatusCode>3</StatusCode><StatusString>NoSession</StatusString></LogoutResult></LogoutResponse>"
                : "<GetAccessInformationResponse xmlns=\"" + Ns + "\"><GetAccessInformationResult><StatusCode>7</StatusCode><StatusString>Denied</StatusString></GetAccessInformationResult></GetAccessInformationResponse>"))
            {
                var client = new AGClientFactory().GetClient(new Uri("http://127.0.0.1:" + port + "/AuthService.asmx"));

                Assert.Throws<AGException>(() => client.GetAccessInfo("s-1", "alice", "EXAMPLE"));
                Assert.Contains("NoSession", Assert.Throws<AGException>(() => client.LogoutSession("s-1", "alice", "EXAMPLE")).Message);
            }
            Assert.IsType<AGException>(Record.Exception(() => new AGClientFactory().GetClient(new Uri("http://127.0.0.1:" + port + "/AuthService.asmx")).LogoutSession("s", "u", "d")));
        }

        [Fact]
        public void MapperFindsTheConfiguredClusterOfTheGatewayAndRefusesAnUntrustedOne()
        {
            ConfigurationUtil.ReadConfigurationFromFile(WriteConfig(GatewaysXml));
            var settings = new GallaVikSettingsParser().CreateGallaVikSettings();
            Assert.True(settings.AllowsPasswordlessSso);
            var mapper = new GatewayMapperBase(settings, "gv-store");

            var request = new FakeRequest();
            request.ServerVariables.Add("REMOTE_ADDR", "10.0.0.5");
            request.Headers.Add("X-Obrotro-Via", "gw.example.com");
            var gateway = mapper.FindGateway(request);

            Assert.Equal("ag-east", gateway.Cluster);
            Assert.Equal("gw.example.com", gateway.Identifier.Name);
            Assert.Equal("gw.example.com", gateway.Evidence.GatewayHeader);
            Assert.Equal(TimeSpan.FromMinutes(10), gateway.WebServices.IgnoreFailedEndpointDuration);
            Assert.Equal("https://gw.example.com/ObneZoService/AuthService.asmx", gateway.WebServices.Single().WebServiceUri.AbsoluteUri);
            Assert.Equal(new[] { "AB12" }, settings.Clusters["ag-east"].Members.Single().CertificateTrustThumbprints);

            var direct = new FakeRequest();
            direct.ServerVariables.Add("REMOTE_ADDR", "192.168.1.1");
            Assert.Null(mapper.FindGateway(direct));
            request.Headers.Set("X-Obrotro-Via", "other.example.com");
            Assert.Throws<GatewayNotTrustedException>(() => mapper.FindGateway(request));

            ConfigurationUtil.ReadConfigurationFromFile(WriteConfig(""));
            Assert.Null(new GatewayMapperBase(new GallaVikSettingsParser().CreateGallaVikSettings()).FindGateway(request));
        }

        [Fact]
        public void AuthenticationServiceReadsTheSectionAndTheSectionTakesTheModelBack()
        {
            var configuration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = WriteConfig(GatewaysXml) }, ConfigurationUserLevel.None);
            var service = new AuthenticationService(1, "/Auth", "Auth", configuration, Guid.Empty, Guid.NewGuid(), new Dictionary<string, string>());

            var model = (NetscalerAuthentication)service.AuthenticationSettings["gallaVik"];
            Assert.Equal(ModelMode.Auto, model.CredentialValidationMode);
            Assert.Equal("ag", model.ClaimsFactoryName);
            var gateway = model.NetscalerGateways.Single();
            Assert.Equal("10.0.0.5", gateway.Members.Single().Address);
            Assert.Equal("AB12", gateway.Members.Single().NetScalerTrustCertificates.Single().Thumbprint);
            Assert.Equal("Callback1", gateway.NetscalerEndpoints.Single().Name);

            var copy = new GallaVikSection();
            model.CredentialValidationMode = ModelMode.Kerberos;
            copy.Set(model);
            var again = GallaVikSettingsParser.CreateGallaVikSettings(copy);
            Assert.Equal(Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions.CredentialValidationMode.kerberos, again.CredentialValidationMode);
            Assert.Equal(IPAddress.Parse("10.0.0.5"), again.Clusters["ag-east"].Members.Single().Address);
            Assert.Throws<NullReferenceException>(() => copy.Set(new Members()));
        }

        [Fact]
        public void ActionResultsAnswerWithTheChallengeAndTheFailureReasons()
        {
            var forbidden = new ResultContext();
            new GallaVikForbiddenActionResult(null, "bad user: ü").ExecuteResult(forbidden.Context);
            Assert.Equal(403, forbidden.Response.StatusCode);
            Assert.Equal("Unknown", forbidden.Response.Headers["X-Obrotro-SSOFailure-Reason"]);
            Assert.Equal("bad+user%3a+%c3%bc", forbidden.Response.Headers["X-Obrotro-AuthFailureReason"]);

            var challenge = new ResultContext();
            new IssueChallengeActionResult(false).ExecuteResult(challenge.Context);
            Assert.Equal(401, challenge.Response.StatusCode);
            Assert.Equal("GallaVik password_required=\"no\";logout_url=\"AGBasic/Logout\"", challenge.Response.Headers["WWW-Authenticate"]);
        }

        private sealed class FakeRequest : HttpRequestBase
        {
            private readonly NameValueCollection headers = new NameValueCollection();
            private readonly NameValueCollection serverVariables = new NameValueCollection();
            public override NameValueCollection Headers => headers;
            public override NameValueCollection ServerVariables => serverVariables;
        }

        private sealed class FakeResponse : HttpResponseBase
        {
            private readonly NameValueCollection headers = new NameValueCollection();
            public override int StatusCode { get; set; }
            public override NameValueCollection Headers => headers;
            public override void AddHeader(string name, string value) => headers.Add(name, value);
            public override void AppendHeader(string name, string value) => headers.Add(name, value);
            public override void ClearContent() { }
        }

        private sealed class FakeContext : HttpContextBase
        {
            private readonly HttpResponseBase response;
            public FakeContext(HttpResponseBase response) { this.response = response; }
            public override HttpResponseBase Response => response;
        }

        private sealed class ResultContext
        {
            public readonly FakeResponse Response = new FakeResponse();
            public ControllerContext Context => new ControllerContext { HttpContext = new FakeContext(Response) };
        }
    }
}
