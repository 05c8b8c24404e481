using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Obrotro.DeliveryServices.Authentication.OpenIDConnect;
using Obrotro.DeliveryServices.Authentication.OpenIDConnect.Configuration;
using Obrotro.DeliveryServices.Authentication.OpenIDConnect.Discovery;
using Obrotro.DeliveryServices.CoreUtilities;
using Authentication.Tests.Security;
using Xunit;

namespace Authentication.Tests.OpenIdConnect
{
    /// <summary>
    /// Part 225's OIDC manager against a provider on a local HttpListener: discovery, key set, token endpoint.
    /// </summary>
    public class OpenIdConnectManagerTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string baseUrl;
        private readonly X509Certificate2 certificate;
        private string authMethods = "[\"client_secret_basic\"]";
        private string lastTokenAuthorization, lastTokenForm;

        public OpenIdConnectManagerTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            baseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            certificate = TestCertificates.Create();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch { return; }
                string body;
                switch (context.Request.Url.AbsolutePath)
                {
                    case "/discovery":
                        body = "{\"issuer\":\"https://idp\",\"authorization_endpoint\":\"" + baseUrl + "authorize\","
                               + "\"token_endpoint\":\"" + baseUrl + "token\",\"jwks_uri\":\"" + baseUrl + "jwks\","
                               + "\"token_endpoint_auth_methods_supported\":" + authMethods + "}";
                        break;
                    case "/jwks":
                        body = "{\"keys\":[{\"kty\":\"RSA\",\"kid\":\"k1\",\"x5c\":[\""
                               + Convert.ToBase64String(certificate.RawData) + "\"]}]}";
                        break;
                    case "/token":
                        lastTokenAuthorization = context.Request.Headers["Authorization"];
                        lastTokenForm = new StreamReader(context.Request.InputStream).ReadToEnd();
                        body = "{\"id_token\":\"x.y.z\"}";
                        break;
                    default:
                        context.Response.StatusCode = 404;
                        body = "";
                        break;
                }
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }

        private OidcManager Manager(string discoveryPath = "discovery")
        {
            return new OidcManager(new OpenIdConnectSettings
            {
                DiscoveryEndpoint = new Uri(baseUrl + discoveryPath),
                ClientSettings = new OidcClientSettings { Name = "sf", Secret = "s3" }
            });
        }

        private string IdToken(string alg, string kid, string audience)
        {
            var header = Encoding.UTF8.GetBytes("{\"alg\":\"" + alg + "\",\"typ\":\"JWT\",\"kid\":\"" + kid + "\"}").ToWebsafeBase64();
            var exp = DateTimeOffset.UtcNow.AddMinutes(5).ToUnixTimeSeconds();
            var payload = Encoding.UTF8.GetBytes("{\"iss\":\"https://idp\",\"aud\":\"" + audience
                + "\",\"unique_name\":\"alice\",\"exp\":" + exp + "}").ToWebsafeBase64();
            var signature = ((RSA)certificate.PrivateKey).SignData(Encoding.ASCII.GetBytes(header + "." + payload),
                HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return header + "." + payload + "." + signature.ToWebsafeBase64();
        }

        private static string Response(string idToken)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"id_token\":\"" + idToken + "\",\"access_token\":\"a\"}"));
        }

        [Fact]
        public void CodeFlowBuildsRedirectTradesCodeAndValidatesIdToken()
        {
            var manager = Manager();

            Assert.True(manager.IsConfiguredForCodeFlow);
            Assert.Equal(baseUrl + "authorize?client_id=sf&redirect_uri=https%3A%2F%2Fsf%2Fcb&response_mode=form_post"
                         + "&response_type=code&scope=openid&state=st1",
                manager.GetOidcAuthenticationRequestUri("https://sf/cb", "st1"));

            Assert.Equal("{\"id_token\":\"x.y.z\"}", manager.GetTokenFromCode("c1", new Uri("https://sf/cb")));
            Assert.Equal("Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("sf:s3")), lastTokenAuthorization);
            Assert.Equal("grant_type=authorization_code&code=c1&redirect_uri=https%3A%2F%2Fsf%2Fcb", lastTokenForm);

            var result = manager.ProcessOidcAuthorizationCodeResponse(Response(IdToken("RS256", "k1", "sf")));
            Assert.Equal("alice", result.Name);
            Assert.Equal("a", result.Token.AccessToken);
        }

        [Fact]
        public void IdTokensWithoutKnownKeyOrRsaOrTheClientAudienceAreRefused()
        {
            var manager = Manager();

            Assert.Null(manager.ProcessOidcAuthorizationCodeResponse(Response(IdToken("HS256", "k1", "sf"))));
            Assert.Null(manager.ProcessOidcAuthorizationCodeResponse(Response(IdToken("RS256", "k2", "sf"))));
            Assert.Null(manager.ProcessOidcAuthorizationCodeResponse(Response("a.b")));
            Assert.ThrowsAny<Exception>(() => manager.ProcessOidcAuthorizationCodeResponse(Response(IdToken("RS256", "k1", "other"))));
        }

        [Fact]
        public void SecretPostOnlyProviderGetsCredentialsInTheForm()
        {
            authMethods = "[\"client_secret_post\"]";

            Manager().GetTokenFromCode("c1", new Uri("https://sf/cb"));

            Assert.Contains("&client_id=sf&client_secret=s3", lastTokenForm);
        }

        [Fact]
        public void UnreachableDiscoveryLeavesManagerUnconfigured()
        {
            var manager = Manager("missing");

            Assert.False(manager.IsConfiguredForCodeFlow);
            Assert.Null(manager.GetOidcAuthenticationRequestUri("https://sf/cb", "st1"));
        }
    }
}
