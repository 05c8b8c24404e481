using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml.Linq;
using Obrotro.DeliveryServices.ResourcesCommon.Contract;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionParameters;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionResult;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionState;
using Obrotro.DeliveryServicesClients.Sessions;
using Obrotro.DeliveryServicesClients.Utilities;
using Xunit;

namespace Web.Tests.ClientsSessions
{
    public class ObrotroDeliveryServicesClientsSeTests
    {
        private class Reply
        {
            public int Status = 200;
            public string Body = "";
            public string Authenticate;
        }

        // A sessions service on a free localhost port: answers each request with the next reply
        // and hands back each request with its body.
        private static List<Tuple<HttpListenerRequest, string>> Serve(Action<string> client, params Reply[] replies)
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            HttpHelpers.Initialize(1, TimeSpan.FromSeconds(10));
            ProxyingWebRequest.Initialize(false, null, 0, null, 0);
            var received = new List<Tuple<HttpListenerRequest, string>>();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://localhost:" + port + "/");
                listener.Start();
                var server = Task.Run(() =>
                {
                    foreach (var reply in replies)
                    {
                        var ctx = listener.GetContext();
                        using (var reader = new StreamReader(ctx.Request.InputStream)) received.Add(Tuple.Create(ctx.Request, reader.ReadToEnd()));
                        ctx.Response.StatusCode = reply.Status;
                        ctx.Response.ContentType = "application/xml";
                        if (reply.Authenticate != null) ctx.Response.AddHeader("WWW-Authenticate", reply.Authenticate);
                        var bytes = System.Text.Encoding.UTF8.GetBytes(reply.Body);
                        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        ctx.Response.Close();
                    }
                });
                Task.Run(() => client("http://localhost:" + port + "/Citrix/Store/sessions/v1")).Wait();
                server.Wait();
            }
            return received;
        }

        private static SessionParametersDto Params()
        {
            return new SessionParametersDto { ClientName = "dev1", DeviceId = "dev1", IncludeActiveSessions = true, Tickets = new List<string> { "t1" } };
        }

        [Fact]
        public void ListAvailableSessions_PostsSessionParams_AndReadsTheSessions()
        {
            SessionStateDto state = null;
            ObneZoChallenge challenge = null;
            var received = Serve(url => state = new SessionsClient().ListAvailableSessions(url, "tok1", Params(),
                    new Dictionary<string, string> { { "X-Obrotro-Test", "fwd" } }, out challenge),
                new Reply { Body = "<sessionstate xmlns=\"" + Namespaces.SessionState + "\" enumeration=\"full\"><session id=\"Farm.S1\" serverType=\"XenApp\">"
                    + "<initialApp>Notepad</initialApp><launchIca><url xmlns=\"http://obrotro.com/delivery-services/2-0/resources\">https://sf/s1/launch</url></launchIca></session></sessionstate>" });

            var request = received[0].Item1;
            Assert.Equal("POST", request.HttpMethod);
            Assert.StartsWith("application/vnd.obrotro.sessionparams+xml", request.ContentType);
            Assert.Equal("application/vnd.obrotro.sessionstate+xml", request.Headers["Accept"]);
            Assert.Equal("ObneZo tok1", request.Headers["Authorization"]);
            Assert.Equal("fwd", request.Headers["X-Obrotro-Test"]);
            XNamespace ns = Namespaces.SessionParameters;
            var body = XElement.Parse(received[0].Item2);
            Assert.Equal("dev1", (string)body.Element(ns + "clientName"));
            Assert.Equal("true", (string)body.Element(ns + "includeActiveSessions"));
            Assert.Equal("t1", (string)body.Element(ns + "tickets").Element(ns + "ticket"));

            Assert.Null(challenge);
            Assert.Equal(EnumerationResultTypeDto.Full, state.Enumeration);
            var session = Assert.Single(state.Sessions);
            Assert.Equal("Farm.S1", session.Id);
            Assert.Equal("Notepad", session.InitialApp);
            Assert.Equal("https://sf/s1/launch", session.LaunchIca.Url);
        }

        [Fact]
        public void LaunchSession_PostsLaunchParams_AndKeepsTheIcaFileAsSent()
        {
            LaunchResultDto result = null;
            ObneZoChallenge challenge = null;
            var received = Serve(url => result = new SessionsClient().LaunchSession(url, "tok1",
                    new LaunchParametersDto { ClientName = "dev1" }, null, out challenge),
                new Reply { Body = "<launch xmlns=\"" + Namespaces.LaunchData + "\" status=\"success\"><detail><ica>[Application]\r\nAddress=x\r\n</ica>"
                    + "<logonTickets><ticket>t1</ticket></logonTickets></detail></launch>" });

            Assert.StartsWith("application/vnd.obrotro.launchparams+xml", received[0].Item1.ContentType);
            Assert.Equal("application/vnd.obrotro.launchdata+xml", received[0].Item1.Headers["Accept"]);
            Assert.Contains(">dev1</clientName>", received[0].Item2);
            Assert.Null(challenge);
            Assert.Equal(LaunchResultDto.LaunchStatus.Success, result.Status);
            Assert.Equal("[Application]\r\nAddress=x\r\n", result.ResultDetail.Ica);
            Assert.Equal(new[] { "t1" }, result.ResultDetail.LogonTickets);
        }

        [Fact]
        public void DisconnectAndLogoff_PostSessionParams_AndReadTheStatus()
        {
            SessionResultDto disconnected = null, loggedOff = null;
            ObneZoChallenge challenge = null;
            var received = Serve(url =>
                {
                    var client = new SessionsClient();
                    disconnected = client.Disconnect(url + "/disconnect", "tok1", Params(), null, out challenge);
                    loggedOff = client.Logoff(url + "/logoff", "tok1", Params(), null, out challenge);
                },
                new Reply { Body = "<sessionresult xmlns=\"" + Namespaces.SessionResult + "\" status=\"success\" />" },
                new Reply { Body = "<sessionresult xmlns=\"" + Namespaces.SessionResult + "\" status=\"partial\" />" });

            foreach (var request in received)
            {
                Assert.StartsWith("application/vnd.obrotro.sessionparams+xml", request.Item1.ContentType);
                Assert.Equal("application/vnd.obrotro.sessionresults+xml", request.Item1.Headers["Accept"]);
                Assert.Contains(">t1</ticket>", request.Item2);
            }
            Assert.Equal("/Citrix/Store/sessions/v1/logoff", received[1].Item1.Url.AbsolutePath);
            Assert.Null(challenge);
            Assert.Equal(SessionResultStatusDto.Success, disconnected.Status);
            Assert.Equal(SessionResultStatusDto.Partial, loggedOff.Status);
        }

        [Fact]
        public void ObneZoChallengeIsHandedBack_OtherFailuresAreThrown()
        {
            SessionStateDto state = new SessionStateDto();
            ObneZoChallenge challenge = null, none = null;
            Exception failure = null;
            string serviceUrl = null;
            Serve(url =>
                {
                    serviceUrl = url;
                    var client = new SessionsClient();
                    state = client.ListAvailableSessions(url, null, Params(), null, out challenge);
                    failure = Record.Exception(() => client.Logoff(url, null, Params(), null, out none));
                },
                new Reply { Status = 401, Authenticate = "ObneZo realm=\"Store\", reqtokentemplate=\"http://tpl\"" },
                new Reply { Status = 500 });

            Assert.Null(state);
            Assert.Equal("Store", challenge.Realm);
            Assert.Equal("http://tpl", challenge.RequiredTokenTemplate);
            Assert.Equal(new Uri(serviceUrl), challenge.RequestUri);
            Assert.Equal(WebExceptionStatus.ProtocolError, Assert.IsType<WebException>(failure).Status);
        }
    }
}
