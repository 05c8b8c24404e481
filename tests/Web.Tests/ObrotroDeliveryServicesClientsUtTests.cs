using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Web;
using Obrotro.DeliveryServicesClients.Utilities;
using Xunit;

namespace Web.Tests.ClientsUtilities
{
    public class ObrotroDeliveryServicesClientsUtTests
    {
        public class Launch
        {
            public string Id { get; set; }
        }

        private sealed class Request : HttpRequestBase
        {
            private readonly NameValueCollection _headers;
            private readonly NameValueCollection _serverVariables;
            public Request(NameValueCollection headers, string remoteAddr)
            {
                _headers = headers;
                _serverVariables = new NameValueCollection { { "REMOTE_ADDR", remoteAddr } };
            }
            public override NameValueCollection Headers { get { return _headers; } }
            public override NameValueCollection ServerVariables { get { return _serverVariables; } }
        }

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // Serves one request with the given status and headers; hands back what it received.
        private static Task<Tuple<HttpListenerRequest, string>> ServeOnce(HttpListener listener, int status, string body, string authenticate = null)
        {
            return Task.Run(() =>
            {
                var ctx = listener.GetContext();
                string received;
                using (var reader = new StreamReader(ctx.Request.InputStream)) received = reader.ReadToEnd();
                ctx.Response.StatusCode = status;
                if (authenticate != null) ctx.Response.AddHeader("WWW-Authenticate", authenticate);
                var bytes = System.Text.Encoding.UTF8.GetBytes(body);
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
                return Tuple.Create(ctx.Request, received);
            });
        }

        private static HttpListener Listen(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            return listener;
        }

        [Fact]
        public void ReceiveResponse_PostsXmlWithTokenThroughLoopback_AndHandsBackBodyOrChallenge()
        {
            var port = FreePort();
            HttpHelpers.Initialize(1, TimeSpan.FromSeconds(10));
            ProxyingWebRequest.Initialize(false, "Fiddler", 8888, "OnUsingHttp", port);
            using (var listener = Listen(port))
            {
                try
                {
                    var served = ServeOnce(listener, 200, "done");
                    var response = HttpHelpers.ReceiveResponse("https://localhost/Resources/launch", "tok1",
                        new HttpRequestParameters { ContentType = "application/xml" }, new Launch { Id = "app1" });

                    Assert.Equal("done", response.Contents);
                    var request = served.Result.Item1;
                    Assert.Equal("POST", request.HttpMethod);
                    Assert.Equal("ObneZo tok1", request.Headers["Authorization"]);
                    Assert.Equal("en", request.Headers["Accept-Language"]);
                    Assert.Equal("localhost", request.Headers["Host"]);
                    Assert.Equal("app1", Serialization.DeserializeXml<Launch>(served.Result.Item2).Id);

                    // A 300 is handed back; a 401 is thrown with its status, and carries the challenge.
                    served = ServeOnce(listener, 300, "choices");
                    Assert.Equal("choices", HttpHelpers.ReceiveResponse("https://localhost/x", null,
                        new HttpRequestParameters { Method = HttpRequestParameters.GET }, null).Contents);
                    served.Wait();

                    served = ServeOnce(listener, 401, "", "ObneZo realm=\"Store\", reqtokentemplate=\"\"");
                    var ex = Assert.Throws<WebException>(() => HttpHelpers.ReceiveResponse("https://localhost/x", null,
                        new HttpRequestParameters { Method = HttpRequestParameters.GET }, null));
                    served.Wait();
                    Assert.Equal(HttpStatusCode.Unauthorized, ex.Data["ResponseStatus"]);
                    Assert.Equal("Store", ObneZoChallenge.Parse(ex, new Uri("https://localhost/x")).Realm);
                }
                finally
                {
                    ProxyingWebRequest.Initialize(false, "Fiddler", 8888, null, 0);
                }
            }
        }

        [Fact]
        public void ReceiveResponse_TransportFailureIsRethrownWithUrl()
        {
            HttpHelpers.Initialize(2, TimeSpan.FromSeconds(10));
            var url = "http://127.0.0.1:" + FreePort() + "/x";

            var ex = Assert.Throws<WebException>(() => HttpHelpers.ReceiveResponse(url, null,
                new HttpRequestParameters { Method = HttpRequestParameters.GET }, null));

            Assert.Equal(WebExceptionStatus.ConnectFailure, ex.Status);
            Assert.Equal(url, ex.Data["Url"]);
        }

        [Fact]
        public void Parse_ReadsObneZoChallengeAfterOtherChallenges_AndAthenaDomainIsAdded()
        {
            var challenge = ObneZoChallenge.Parse(
                "Basic realm=\"x\", ObneZo realm=\"store..com\", reqtokentemplate=\"http://tpl\", reason=\"expired\", locations=\"https://a.com//auth|https://b.com/auth\", serviceroot-hint=\"https://root\"",
                new Uri("https://ds/x"));

            Assert.Equal("store..com", challenge.Realm);
            Assert.Equal("http://tpl", challenge.RequiredTokenTemplate);
            Assert.Equal("expired", challenge.Reason);
            Assert.Equal("https://root", challenge.ServiceRootHint);
            Assert.Equal(new[] { "https://a.com//auth", "https://b.com/auth" }, challenge.Locations);

            challenge.AddAthenaAuthDomain("cag");
            Assert.Equal("store.cag.com", challenge.Realm);
            Assert.Equal("https://a.com/cag/auth", challenge.Locations[0]);

            Assert.Null(ObneZoChallenge.Parse("Basic realm=\"x\"", null));
            Assert.Throws<ArgumentNullException>(() => ObneZoChallenge.Parse("", null));
        }

        [Fact]
        public void GetHeadersToForwardToDS_AppendsClientAndForwardsConfiguredNonEmptyHeaders()
        {
            HeadersHelper.InitialiseForwardedHeaders(new[] { "X-Custom" });
            try
            {
                var request = new Request(new NameValueCollection
                {
                    { "X-Forwarded-For", "10.0.0.1" }, { "X-Custom", "c" }, { "X-Obrotro-Via", "" }, { "X-Other", "o" }
                }, "10.0.0.2");

                var headers = HeadersHelper.GetHeadersToForwardToDS(request);

                Assert.Equal("10.0.0.1,10.0.0.2", headers["X-Forwarded-For"]);
                Assert.Equal("c", headers["X-Custom"]);
                Assert.True(headers.ContainsKey("X-Obrotro-Agent"));
                Assert.False(headers.ContainsKey("X-Obrotro-Via"));
                Assert.False(headers.ContainsKey("X-Other"));
            }
            finally
            {
                HeadersHelper.InitialiseForwardedHeaders(new string[0]);
            }
        }

        [Fact]
        public void FormatPostBody_EncodesEveryValueAndEmptyParameters()
        {
            var body = HttpHelpers.FormatPostBody(new Dictionary<string, List<string>>
            {
                { "user name", new List<string> { "a b", "c&d" } }, { "empty", new List<string>() }
            });

            Assert.Equal("user+name=a+b&user+name=c%26d&empty=", body);
        }
    }
}
