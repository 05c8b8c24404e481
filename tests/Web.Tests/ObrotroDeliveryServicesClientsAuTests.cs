namespace Web.Tests.ClientsAuthentication
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading.Tasks;
    using System.Web;
    using System.Web.Mvc;
    using Castle.MicroKernel.Registration;
    using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServices.Security.Messages.Exceptions;
    using Obrotro.DeliveryServices.WindsorServiceLocator;
    using Obrotro.DeliveryServicesClients.Authentication;
    using Obrotro.DeliveryServicesClients.Authentication.AG;
    using Obrotro.DeliveryServicesClients.Authentication.Explicit;
    using Obrotro.DeliveryServicesClients.Authentication.HttpBasic;
    using Obrotro.DeliveryServicesClients.Authentication.MireTor;
    using Obrotro.DeliveryServicesClients.Utilities;
    using Xunit;
    using CommonLocator = CommonServiceLocator.ServiceLocator;
    using Protocols = Obrotro.DeliveryServicesClients.Authentication.ProtocolEnumerator.ProtocolEnumerator;

    public class ObrotroDeliveryServicesClientsAuTests : IDisposable
    {
        const string TokenMime = "application/vnd.obrotro.requesttokenresponse+xml";
        const string FormsMime = "application/vnd.obrotro.authenticateresponse-1+xml";
        static readonly Hmac Hmac = new Hmac("test-key"); // AMStorageHelper takes the "rfWebGeneric" HMAC once
        readonly WindsorServiceLocator locator = new WindsorServiceLocator("<container/>");
        readonly Server server = new Server();

        public ObrotroDeliveryServicesClientsAuTests()
        {
            HttpHelpers.Initialize(1, TimeSpan.FromSeconds(10));
            ProxyingWebRequest.Initialize(false, null, 0, null, 0);
            this.locator.Container.Register(Component.For<Hmac>().Named("rfWebGeneric").Instance(Hmac));
            CommonLocator.SetLocatorProvider(() => this.locator);
        }

        public void Dispose()
        {
            CommonLocator.SetLocatorProvider(null);
            this.server.Dispose();
        }

        [Fact]
        public async Task ExplicitLogin_PostsTheLoginFormWithTheSessionCookie_AndReturnsTheTokenAndProtectedAMStorage()
        {
            var auth = new ExplicitAuthenticator("ExplicitForms", this.server.Url + "Citrix/Auth/ExplicitForms/Start", "store", this.server.Url + "Citrix/Auth/auth/v1/token", TimeSpan.FromHours(8), "de");
            var serving = this.server.Serve(
                new Reply(200, FormsMime, Form("more-info", "success", "username", "password", "loginBtn"), "Set-Cookie", "ASP.NET_SessionId=abc; path=/"),
                new Reply(200, TokenMime, Token("tok"), "X-Obrotro-AM-Storage", "am1"));

            var form = await Task.Run(() => auth.Authenticate(ActionType.Login, null));
            var done = await Task.Run(() => auth.Authenticate(ActionType.LoginAttempt, new Dictionary<string, List<string>> { { "username", new List<string> { "u" } }, { "password", new List<string> { "p w" } } }));
            await serving;

            Assert.Equal(ExplicitState.Authenticate, form.State);
            Assert.Equal(this.server.Url + "Citrix/Auth/ExplicitForms/AuthenticateAttempt", form.PostBackUrl);
            Assert.Equal(ExplicitState.TokenReceived, done.State);
            Assert.Equal("tok", done.TokenResponse.Token);
            string am;
            Assert.True(Hmac.IntegrityVerify(done.AMStorageHeaderValue, out am));
            Assert.Equal("am1", am);
            var start = this.server.Seen[0];
            Assert.Equal("/Citrix/Auth/ExplicitForms/Start", start.Path);
            Assert.Equal("application/vnd.obrotro.requesttoken+xml", start.Headers["Content-Type"]);
            Assert.Equal("de", start.Headers["Accept-Language"]);
            Assert.Contains("<for-service>store</for-service>", start.Body);
            Assert.Contains("<reqlifetime>08:00:00</reqlifetime>", start.Body);
            var attempt = this.server.Seen[1];
            Assert.Equal("/Citrix/Auth/ExplicitForms/AuthenticateAttempt", attempt.Path);
            Assert.Equal("username=u&password=p+w", attempt.Body);
            Assert.Contains("ASP.NET_SessionId=abc", attempt.Headers["Cookie"]);
        }

        [Fact]
        public async Task ExplicitLogin_ABadRequestToTheLoginFormRestartsTheProtocolAndRepeatsThePostOnce()
        {
            var auth = new ExplicitAuthenticator(null, this.server.Url + "Start", "store", this.server.Url + "token", TimeSpan.FromHours(1), null);
            var serving = this.server.Serve(
                new Reply(200, FormsMime, Form("more-info", "success", "username", "password", "loginBtn")),
                new Reply(200, FormsMime, Form("fail", "error-bad-request")),
                new Reply(200, FormsMime, Form("more-info", "success", "username", "password", "loginBtn")),
                new Reply(200, FormsMime, Form("more-info", "success", "confirmBtn")),
                new Reply(200, FormsMime, Form("fail", "error-bad-request")));

            await Task.Run(() => auth.Authenticate(ActionType.Login, null));
            var retried = await Task.Run(() => auth.Authenticate(ActionType.LoginAttempt, null));
            var failed = await Task.Run(() => auth.Authenticate(ActionType.SendForm, null));
            await serving;

            Assert.Equal(ExplicitState.FailureMessage, retried.State);
            Assert.Equal(new[] { "/Start", "/Citrix/Auth/ExplicitForms/AuthenticateAttempt", "/Start", "/Citrix/Auth/ExplicitForms/AuthenticateAttempt", "/Citrix/Auth/ExplicitForms/AuthenticateAttempt" }, this.server.Seen.Select(s => s.Path));
            Assert.Equal(ExplicitState.Failed, failed.State); // not from the login form: no restart
        }

        [Fact]
        public async Task ProtocolEnumerator_FollowsTheTokenServiceChallenge_AndListsItsProtocols()
        {
            var storeChallenge = ObneZoChallenge.Parse("ObneZo realm=\"Store\", reqtokentemplate=\"\", locations=\"" + this.server.Url + "token\"", new Uri(this.server.Url + "Store/resources"));
            var serving = this.server.Serve(
                new Reply(401, "text/plain", "", "WWW-Authenticate", "ObneZo realm=\"Auth\", reqtokentemplate=\"\", locations=\"" + this.server.Url + "protocols\""),
                new Reply(200, "application/vnd.obrotro.requesttokenchoices+xml",
                    "<requesttokenchoices xmlns=\"http://obrotro.com/delivery-services/1-0/auth/requesttokenchoices\"><choices>" +
                    "<choice><protocol>HttpBasic</protocol><location>" + this.server.Url + "basic</location></choice>" +
                    "<choice><protocol>ExplicitLegacy</protocol><location>" + this.server.Url + "legacy</location></choice>" +
                    "<choice><protocol>ExplicitForms</protocol><location>" + this.server.Url + "forms</location></choice></choices></requesttokenchoices>"));
            var enumerator = new Protocols();
            enumerator.Initialize(storeChallenge, TimeSpan.FromHours(8), TimeSpan.FromMinutes(5), new Dictionary<string, string> { { "X-Extra", "1" } });

            await Task.Run(() => enumerator.GetProtocolListForService());
            await serving;

            Assert.Equal("Auth", enumerator.TokenIssuingServiceChallenge.Realm);
            Assert.Equal(this.server.Url + "forms", enumerator.FindProtocolStartingWith("explicit").Location);
            Assert.Equal("ExplicitLegacy", enumerator.FindProtocol("ExplicitLegacy").Protocol);
            Assert.Null(enumerator.FindProtocol("explicitlegacy"));
            Assert.Contains("<for-service>Store</for-service>", this.server.Seen[0].Body);
            Assert.Contains("<reqlifetime>00:05:00</reqlifetime>", this.server.Seen[0].Body);
            Assert.Equal("/protocols", this.server.Seen[1].Path);
            Assert.Contains("<for-service>Auth</for-service>", this.server.Seen[1].Body);
            Assert.Contains("<for-service-url>" + this.server.Url + "token</for-service-url>", this.server.Seen[1].Body);
            Assert.Equal("1", this.server.Seen[1].Headers["X-Extra"]);
        }

        [Fact]
        public async Task AGAuthenticator_ForwardsTheGatewayCredentials_PassesOnItsChallenge_AndReadsItsToken()
        {
            var ag = new AGAuthenticator(this.server.Url + "gateway", "Auth", this.server.Url + "token", TimeSpan.FromHours(1));
            var serving = this.server.Serve(
                new Reply(401, "text/plain", "", "WWW-Authenticate", "GallaVik realm=\"gw\""),
                new Reply(200, TokenMime, Token("agtok")));
            var client = new FakeRequest();
            client.Headers["Authorization"] = "GallaVik user=\"u\", password=\"\"";
            bool passwordSupplied;

            var challenge = await Task.Run(() => ag.Authenticate(client, out passwordSupplied));
            var context = new FakeContext();
            challenge.ChallengeActionResult.ExecuteResult(new ControllerContext { HttpContext = context });
            bool secondSupplied = true;
            var token = await Task.Run(() => ag.Authenticate(client, out secondSupplied));
            await serving;

            Assert.Equal(AuthResultState.ChallengeReceived, challenge.Result);
            Assert.Equal(401, context.Response.StatusCode);
            Assert.Equal("GallaVik realm=\"gw\"", context.Response.Headers["WWW-Authenticate"]);
            Assert.Equal(AuthResultState.TokenResponseReceived, token.Result);
            Assert.Equal("agtok", token.RequestTokenResponse.Token);
            Assert.False(secondSupplied);
            Assert.Equal("GallaVik user=\"u\", password=\"\"", this.server.Seen[1].Headers["Authorization"]);
        }

        [Fact]
        public async Task MireTorAuthenticator_PresentsTheGeneratedToken_AndTurnsAnObneZoChallengeIntoAResult()
        {
            var generated = new RequestTokenResponse { Token = "gen" };
            var miretor = new MireTorAuthenticator(this.server.Url + "miretor", "Auth", this.server.Url + "token", TimeSpan.FromHours(1));
            var serving = this.server.Serve(
                new Reply(200, TokenMime, Token("issued")),
                new Reply(401, "text/plain", "", "WWW-Authenticate", "ObneZo realm=\"Other\", reqtokentemplate=\"\""));

            var ok = await Task.Run(() => miretor.Authenticate(generated));
            var challenged = await Task.Run(() => miretor.Authenticate(generated));
            await serving;

            Assert.Equal("ObneZo gen", this.server.Seen[0].Headers["Authorization"]);
            Assert.Equal(TokenMime, this.server.Seen[0].Headers["Accept"]);
            Assert.Equal("issued", ok.RequestTokenResponse.Token);
            Assert.Equal(AuthResultState.ChallengeReceived, challenged.State);
            Assert.Equal("Other", challenged.Challenge.Realm);
        }

        [Fact]
        public async Task HttpBasicAuthenticator_ReportsABasicChallenge_AndRejectsAnotherContentType()
        {
            var basic = new HttpBasicAuthenticator(this.server.Url + "basic", "Auth", this.server.Url + "token", TimeSpan.FromHours(1));
            var serving = this.server.Serve(
                new Reply(401, "text/plain", "", "WWW-Authenticate", "Basic realm=\"x\""),
                new Reply(200, "text/xml", Token("t")));

            var challenged = await Task.Run(() => basic.Authenticate(new Dictionary<string, string> { { "X-Context", "c" } }));
            var wrong = await Assert.ThrowsAsync<WebException>(() => Task.Run(() => basic.Authenticate(null)));
            await serving;

            Assert.Equal(AuthResultState.ChallengeReceived, challenged.State);
            Assert.Equal("c", this.server.Seen[0].Headers["X-Context"]);
            Assert.Equal("text/xml", wrong.Data["ContentType"]);
        }

        [Fact]
        public async Task DestroyToken_PostsTheTokenAsBodyAndCredential_AndChecksTheReplyType()
        {
            const string reply = "<destroytokenresponse xmlns=\"http://obrotro.com/delivery-services/1-0/auth/destroytokenresponse\" />";
            var serving = this.server.Serve(
                new Reply(200, "application/vnd.obrotro.destroytokenresponse+xml", reply),
                new Reply(200, "application/vnd.obrotro.destroytokenresponse+xml; charset=utf-8", reply));

            var destroyed = await Task.Run(() => TokenIssuingClient.DestroyToken(this.server.Url + "token", "tok"));
            await Assert.ThrowsAsync<DestroyTokenResponseException>(() => Task.Run(() => TokenIssuingClient.DestroyToken(this.server.Url + "token", "tok")));
            await serving;

            Assert.NotNull(destroyed);
            Assert.Equal("ObneZo tok", this.server.Seen[0].Headers["Authorization"]);
            Assert.Equal("application/vnd.obrotro.destroytoken+xml", this.server.Seen[0].Headers["Content-Type"]);
            Assert.Contains("<token>tok</token>", this.server.Seen[0].Body);
        }

        [Fact]
        public void AMStorageCookie_CarriesTheProtectedValueBackAsTheHeader_AndIsDroppedWhenTamperedOrEmptied()
        {
            var context = new FakeContext();
            AMStorageHelper.SetClientCookieForAMStorage(context, Hmac.IntegrityProtect("state=1"));
            var cookie = context.Response.Cookies["CtxsAMStorage"];
            var request = new FakeRequest();
            request.Cookies.Add(new HttpCookie(cookie.Name, cookie.Value));

            Assert.Equal("state=1", AMStorageHelper.GetAMStorageHeaderFromClientCookie(request)["X-Obrotro-AM-Storage"]);
            Assert.True(cookie.Expires > DateTime.Now.AddDays(1));
            Assert.Equal("/Citrix/StoreWeb", cookie.Path);
            request.Cookies.Set(new HttpCookie(cookie.Name, HttpUtility.UrlEncode(Hmac.IntegrityProtect("state=1") + "x")));
            Assert.Empty(AMStorageHelper.GetAMStorageHeaderFromClientCookie(request));
            AMStorageHelper.SetClientCookieForAMStorage(context, string.Empty);
            Assert.True(context.Response.Cookies["CtxsAMStorage"].Expires < DateTime.Now);
        }

        static string Token(string token)
        {
            return "<requesttokenresponse xmlns=\"http://obrotro.com/delivery-services/1-0/auth/requesttokenresponse\"><for-service>store</for-service>" +
                "<issued>2020-01-01T00:00:00Z</issued><expiry>2020-01-01T08:00:00Z</expiry><lifetime>08:00:00</lifetime><token-template></token-template><token>" + token + "</token></requesttokenresponse>";
        }

        static string Form(string result, string status, params string[] credentialIds)
        {
            return "<AuthenticateResponse xmlns=\"http://obrotro.com/authentication/response/1\"><Status>" + status + "</Status><Result>" + result + "</Result>" +
                "<AuthenticationRequirements><PostBack>/Citrix/Auth/ExplicitForms/AuthenticateAttempt</PostBack><Requirements>" +
                string.Concat(credentialIds.Select(id => "<Requirement><Credential><ID>" + id + "</ID></Credential></Requirement>")) +
                "</Requirements></AuthenticationRequirements></AuthenticateResponse>";
        }

        sealed class Reply
        {
            public Reply(int status, string contentType, string body, params string[] headers)
            {
                this.Status = status; this.ContentType = contentType; this.Body = body; this.Headers = headers;
            }

            public int Status; public string ContentType; public string Body; public string[] Headers;
        }

        sealed class Seen
        {
            public string Path; public NameValueCollection Headers; public string Body;
        }

        /// <summary>A short-lived HttpListener on a free localhost port that answers the given replies in turn.</summary>
        sealed class Server : IDisposable
        {
            readonly HttpListener listener = new HttpListener();
            public readonly List<Seen> Seen = new List<Seen>();
            public readonly string Url;

            public Server()
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                this.Url = "http://localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
                probe.Stop();
                this.listener.Prefixes.Add(this.Url);
                this.listener.Start();
            }

            public Task Serve(params Reply[] replies)
            {
                return Task.Run(() =>
                {
                    foreach (var reply in replies)
                    {
                        var ctx = this.listener.GetContext();
                        using (var reader = new StreamReader(ctx.Request.InputStream))
                        {
                            this.Seen.Add(new Seen { Path = ctx.Request.Url.AbsolutePath, Headers = ctx.Request.Headers, Body = reader.ReadToEnd() });
                        }
                        ctx.Response.StatusCode = reply.Status;
                        ctx.Response.ContentType = reply.ContentType;
                        for (int i = 0; i < reply.Headers.Length; i += 2)
                        {
                            ctx.Response.AddHeader(reply.Headers[i], reply.Headers[i + 1]);
                        }
                        var bytes = Encoding.UTF8.GetBytes(reply.Body);
                        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        ctx.Response.Close();
                    }
                });
            }

            public void Dispose()
            {
                this.listener.Close();
            }
        }

        sealed class FakeRequest : HttpRequestBase
        {
            readonly NameValueCollection headers = new NameValueCollection();
            readonly NameValueCollection variables = new NameValueCollection { { "REMOTE_ADDR", "10.0.0.9" } };
            readonly HttpCookieCollection cookies = new HttpCookieCollection();
            public override NameValueCollection Headers { get { return this.headers; } }
            public override NameValueCollection ServerVariables { get { return this.variables; } }
            public override HttpCookieCollection Cookies { get { return this.cookies; } }
            public override string ApplicationPath { get { return "/Citrix/StoreWeb"; } }
            public override bool IsSecureConnection { get { return false; } }
        }

        sealed class FakeContext : HttpContextBase
        {
            readonly HttpRequestBase request = new FakeRequest();
            readonly HttpResponseBase response = new HttpResponseWrapper(new HttpResponse(new StringWriter()));
            public override HttpRequestBase Request { get { return this.request; } }
            public override HttpResponseBase Response { get { return this.response; } }
        }
    }
}
