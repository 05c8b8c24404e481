using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml.Linq;
using Obrotro.DeliveryServices.DazzleResources.Contract;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;
using Obrotro.DeliveryServicesClients.Resources;
using Obrotro.DeliveryServicesClients.Utilities;
using Xunit;

namespace Web.Tests.ClientsResources
{
    public class ObrotroDeliveryServicesClientsReTests
    {
        private static readonly XNamespace LaunchNs = "http://obrotro.example/delivery-services/1-0/launchdata";
        private static readonly XNamespace SubNs = Constants.DazzleSubscriptionsNamespace;

        static ObrotroDeliveryServicesClientsReTests()
        {
            // Added once at start, as the web proxy's Global.asax does.
            if (ResourcesSerialization.GetElementHandler("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.IdElement) == null)
                ResourcesSerialization.AddComponent(new BaseResourcesXmlComponent());
        }

        private class Reply
        {
            public int Status = 200;
            public string ContentType = "application/xml";
            public byte[] Body = new byte[0];
            public string Authenticate;
            public Reply(string body = "", string contentType = "application/xml") { Body = System.Text.Encoding.UTF8.GetBytes(body); ContentType = contentType; }
        }

        // A resources service on a free localhost port: answers each request with the next reply
        // and hands back each request with its body.
        private static async Task<List<Tuple<HttpListenerRequest, string>>> Serve(Func<string, Task> client, params Reply[] replies)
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
                        ctx.Response.ContentType = reply.ContentType;
                        if (reply.Authenticate != null) ctx.Response.AddHeader("WWW-Authenticate", reply.Authenticate);
                        ctx.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                        ctx.Response.Close();
                    }
                });
                await client("http://localhost:" + port + "/Citrix/Store/resources/v2");
                await server;
            }
            return received;
        }

        [Fact]
        public async Task GetResources_AsksForTheGroupsAndClient_AndParsesTheEnumeration()
        {
            var app = new ResourceDto();
            app.SetId("Farm.Notepad");
            app.SetTitle("Notepad");
            var xml = Serialization.SerializeToXml(new ResourcesDto(new[] { app }));
            ResourcesDto partial = null;
            GetResourcesResult full = null;
            ObneZoChallenge challenge = null;
            var client = new ResourcesClient();
            var received = await Serve(async url =>
                {
                    partial = await Task.Run(() => client.GetResources(url, "tok1", false, null, "10.0.0.1", "my pc", out challenge));
                    full = await client.GetResourcesAsync(url + "?x=1", "tok1", true, null, null, null);
                },
                new Reply(xml), new Reply(xml));

            var first = received[0].Item1;
            Assert.Equal("GET", first.HttpMethod);
            Assert.Equal("application/vnd.obrotro.resources+xml", first.Headers["Accept"]);
            Assert.Equal("ObneZo tok1", first.Headers["Authorization"]);
            Assert.Equal(new[] { "core", "launch", "keywords", "sub", "vm", "desktop", "fta" }, first.QueryString.GetValues("group"));
            Assert.Equal("10.0.0.1", first.QueryString["clientAddress"]);
            Assert.Equal("my pc", first.QueryString["clientName"]);
            Assert.Equal("1", received[1].Item1.QueryString["x"]);
            Assert.Equal("images", received[1].Item1.QueryString.GetValues("group").Last());
            Assert.Null(received[1].Item1.QueryString["clientName"]);

            Assert.Null(challenge);
            Assert.Equal("Notepad", Assert.Single(partial.Resources).GetTitle());
            Assert.Null(full.AuthChallenge);
            Assert.Equal("Farm.Notepad", Assert.Single(full.ResourcesDto.Resources).GetId());
        }

        [Fact]
        public async Task ObneZoChallengeIsHandedBack_OtherFailuresAreThrown()
        {
            ResourceDto details = new ResourceDto();
            ObneZoChallenge challenge = null, none = null;
            GetResourcesResult async = null;
            Exception failure = null;
            var client = new ResourcesClient();
            string serviceUrl = null;
            await Serve(async url =>
                {
                    serviceUrl = url;
                    details = await Task.Run(() => client.GetResourceDetails(url, null, null, null, null, out challenge));
                    async = await client.GetResourcesAsync(url, null, false, null, null, null);
                    failure = await Record.ExceptionAsync(() => Task.Run(() => client.PowerOff(url, null, null, "dev", null, out none)));
                },
                new Reply { Status = 401, Authenticate = "ObneZo realm=\"Store\", reqtokentemplate=\"http://tpl\"" },
                new Reply { Status = 401, Authenticate = "ObneZo realm=\"Store\", reqtokentemplate=\"\"" },
                new Reply { Status = 500 });

            Assert.Null(details);
            Assert.Equal("Store", challenge.Realm);
            Assert.Equal("http://tpl", challenge.RequiredTokenTemplate);
            Assert.Null(async.ResourcesDto);
            Assert.Equal("Store", async.AuthChallenge.Realm);
            Assert.Equal(new Uri(serviceUrl), async.AuthChallenge.RequestUri);
            Assert.Equal(WebExceptionStatus.ProtocolError, Assert.IsType<WebException>(failure).Status);
        }

        [Fact]
        public async Task Launch_PostsBrowserLaunchParams_AndReadsIcaRetryAndError()
        {
            var results = new List<LaunchResultDto>();
            ObneZoChallenge challenge = null;
            var received = await Serve(url => Task.Run(() =>
                {
                    for (int i = 0; i < 3; i++)
                        results.Add(new ResourcesClient().Launch(url + "/Farm.Notepad/launch/ica", "tok1", "10.0.0.1", "dev1", true, "Desk", false,
                            new Dictionary<string, string>(), "tpl", "ReceiverWeb", out challenge));
                }),
                new Reply("<launch xmlns=\"" + LaunchNs + "\" status=\"success\"><detail><ica>[Application]</ica><logonTickets><ticket>t1</ticket></logonTickets></detail></launch>"),
                new Reply("<launch xmlns=\"" + LaunchNs + "\" status=\"retry\"><detail><retry after=\"5\" url=\"https://sf/retry\" /></detail></launch>"),
                new Reply("<launch xmlns=\"" + LaunchNs + "\" status=\"error\"><detail><error id=\"GeneralAppLaunchError\" /></detail></launch>"));

            var request = received[0].Item1;
            Assert.Equal("POST", request.HttpMethod);
            Assert.Equal("application/vnd.obrotro.launchdata+xml", request.Headers["Accept"]);
            Assert.Equal("application/vnd.obrotro.launchparams+xml", request.ContentType);
            XNamespace ns = "http://obrotro.com/delivery-services/1-0/launchparams";
            var body = XElement.Parse(received[0].Item2);
            Assert.Equal("browser", (string)body.Element(ns + "display"));
            Assert.Equal("dev1", (string)body.Element(ns + "deviceId"));
            Assert.Equal("dev1", (string)body.Element(ns + "clientName"));
            Assert.Equal("10.0.0.1", (string)body.Element(ns + "clientAddress"));
            Assert.Equal("Desk", (string)body.Element(ns + "title"));
            Assert.Equal("true", (string)body.Element(ns + "IncludeCasData"));

            Assert.Null(challenge);
            Assert.Equal(LaunchResultDto.LaunchStatus.Success, results[0].Status);
            Assert.Equal("[Application]", results[0].ResultDetail.Ica);
            Assert.Equal(new[] { "t1" }, results[0].ResultDetail.LogonTickets);
            Assert.Equal(LaunchResultDto.LaunchStatus.Retry, results[1].Status);
            Assert.Equal(5, results[1].ResultDetail.Retry.After);
            Assert.Equal("https://sf/retry", results[1].ResultDetail.Retry.Url);
            Assert.Equal(LaunchResultDto.LaunchStatus.Error, results[2].Status);
            Assert.Equal("GeneralAppLaunchError", results[2].ResultDetail.Error.Id);
            Assert.Empty(results[2].ResultDetail.RemedyHints);
        }

        [Fact]
        public async Task Subscription_SendsTheUpdate_AndReadsOnlyASubscriptionResult()
        {
            SubscriptionResultDto result = null, conflict = null;
            ObneZoChallenge challenge = null;
            var update = new SubscriptionUpdateDto { UpdateType = SubscriptionUpdateTypeDto.UpdateSubscription, UpdateDataMode = DataUpdateModeDto.TakeNew };
            var received = await Serve(url => Task.Run(() =>
                {
                    var client = new ResourcesClient();
                    result = client.Subscription(url + "/subscriptions/app1", "tok1", update, null, out challenge);
                    conflict = client.UpdateSubscriptionData(url + "/subscriptions/app1", "tok1", update, null, out challenge);
                }),
                new Reply("<subscriptionResult xmlns=\"" + SubNs + "\"><subscriptionid>s1</subscriptionid><resourceid>app1</resourceid><status>favoriteAndSubscribed</status></subscriptionResult>",
                    "application/vnd.obrotro.subscriptionresult+xml"),
                new Reply("<subscriptionConflict xmlns=\"" + SubNs + "\" reason=\"x\" />", "application/vnd.obrotro.subscriptionconflict+xml"));

            Assert.Equal("application/vnd.obrotro.subscriptionupdate+xml", received[0].Item1.ContentType);
            var body = XElement.Parse(received[0].Item2);
            Assert.Equal(SubNs + "subscriptionupdate", body.Name);
            Assert.Equal("update", (string)body.Attribute("updateType"));
            Assert.Equal("replace", (string)body.Attribute("updateDataMode"));
            Assert.Equal("s1", result.SubscriptionId);
            Assert.Equal(SubscriptionStatusDto.FavoriteAndSubscribed, result.Status);
            Assert.Null(conflict);
            Assert.Null(challenge);
        }

        [Fact]
        public async Task GetPNGImageData_AsksForTheSizeSegment_AndReturnsTheImage()
        {
            byte[] png;
            using (var bitmap = new Bitmap(2, 2))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                png = stream.ToArray();
            }
            byte[] data = null;
            var received = await Serve(url => Task.Run(() =>
                    data = new ResourcesClient().GetPNGImageData(url + "/Farm.Notepad/image", "tok1", 32, null, null, "my pc")),
                new Reply { Body = png, ContentType = "image/png" });

            Assert.Equal("/Citrix/Store/resources/v2/Farm.Notepad/image/32", received[0].Item1.Url.AbsolutePath);
            Assert.Equal("my pc", received[0].Item1.QueryString["clientName"]);
            Assert.Equal("image/png", received[0].Item1.Headers["Accept"]);
            using (var image = Image.FromStream(new MemoryStream(data)))
                Assert.Equal(new Size(2, 2), image.Size);
        }

        [Fact]
        public async Task PowerOffAndAssignDesktop_PostTheClientAndReadTheResults()
        {
            MachinePowerOffResultDto off = null;
            AssignDesktopResultDto assigned = null;
            ObneZoChallenge challenge = null;
            var received = await Serve(url => Task.Run(() =>
                {
                    var client = new ResourcesClient();
                    off = client.PowerOff(url + "/poweroff", "tok1", "10.0.0.1", "dev1", null, out challenge);
                    assigned = client.AssignDesktop(url + "/assign", "tok1", "10.0.0.1", "dev1", null, out challenge);
                }),
                new Reply("<machinepoweroff xmlns=\"http://obrotro.com/delivery-services/1-0/machinepoweroff\" status=\"failure\"><errorid>E1</errorid></machinepoweroff>"),
                new Reply(Serialization.SerializeToXml(AssignDesktopResultDto.CreateSuccessfulResult("VDA01"))));

            Assert.Equal("application/vnd.obrotro.machinepoweroffparams+xml", received[0].Item1.ContentType);
            Assert.Contains(">dev1</clientName>", received[0].Item2);
            Assert.Equal("application/vnd.obrotro.assigndesktop+xml", received[1].Item1.Headers["Accept"]);
            Assert.Contains(">10.0.0.1</clientAddress>", received[1].Item2);
            Assert.Equal(MachinePowerOffResultDto.MachinePowerOffStatus.Failure, off.Status);
            Assert.Equal("E1", off.ErrorId);
            Assert.Equal(AssignDesktopResultDto.AssignDesktopStatus.Success, assigned.Status);
            Assert.Equal("VDA01", assigned.NetbiosName);
            Assert.Null(challenge);
        }
    }
}
