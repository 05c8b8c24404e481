using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.DazzleResources.Contract;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers;
using Obrotro.DeliveryServices.Web.ResourceEnumeration;
using Obrotro.DeliveryServicesClients.Resources;
using Obrotro.DeliveryServicesClients.Utilities;
using Xunit;

namespace Web.Tests.ResourceEnumeration
{
    public class ObrotroWebResourceEnumerationTests
    {
        static ObrotroWebResourceEnumerationTests()
        {
            // Added once at start, as the web proxy's Global.asax does.
            if (ResourcesSerialization.GetElementHandler("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.IdElement) == null)
                ResourcesSerialization.AddComponent(new BaseResourcesXmlComponent());
            if (ResourcesSerialization.GetAttributeHandler("http://obrotro.com/delivery-services/2-0/subscriptions", SubscriptionAttributeExtensions.StatusAttribute) == null)
                ResourcesSerialization.AddComponent(new BaseSubscriptionXmlComponent());
        }

        // A resources service on a free localhost port answering each request with the next reply.
        private static async Task Serve(Func<string, Task> client, params Tuple<int, string>[] replies)
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            HttpHelpers.Initialize(1, TimeSpan.FromSeconds(10));
            ProxyingWebRequest.Initialize(false, null, 0, null, 0);
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://localhost:" + port + "/");
                listener.Start();
                var server = Task.Run(() =>
                {
                    foreach (var reply in replies)
                    {
                        var ctx = listener.GetContext();
                        var body = Encoding.UTF8.GetBytes(reply.Item2);
                        ctx.Response.StatusCode = reply.Item1;
                        ctx.Response.ContentType = "application/xml";
                        if (reply.Item1 == 401) ctx.Response.AddHeader("WWW-Authenticate", "ObneZo realm=\"Store\", reqtokentemplate=\"\"");
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                        ctx.Response.Close();
                    }
                });
                await client("http://localhost:" + port + "/Citrix/Store/resources/v2");
                await server;
            }
        }

        [Fact]
        public async Task GetResources_ConvertsTheEnumeration_AndDetailsHandBackTheChallenge()
        {
            var desktop = new ResourceDto();
            desktop.SetId("Farm.Desk");
            desktop.SetTitle("Desk");
            desktop.SetResourceType("Obrotro.MPS.Desktop");
            desktop.SetKeywords(new List<string> { "vpn" });
            desktop.SetImage(new ImageDto { Url = "http://sf/Citrix/Store/resources/v2/Farm.Desk/image" });
            desktop.SetLaunchIca(new LaunchIcaDto { Url = "http://sf/launch/ica" });
            desktop.SetDesktopInfo(new DesktopInfoDto { AssignmentType = DesktopAssignmentTypeDto.AssignOnFirstUse, Hostname = "VDA01" });
            var xml = Serialization.SerializeToXml(new ResourcesDto(new[] { desktop }));

            ResourcesInfo info = null;
            ResourceInfo details = new ResourceInfo();
            ObneZoChallenge challenge = null, detailsChallenge = null;
            var enumerator = new ResourceInfoEnumerator(new ResourcesClient());
            await Serve(url => Task.Run(() =>
                {
                    info = enumerator.GetResources(url, "tok1", false, null, null, null, out challenge);
                    details = enumerator.GetResourceDetails(url + "/Farm.Desk", null, null, null, null, out detailsChallenge);
                }),
                Tuple.Create(200, xml), Tuple.Create(401, ""));

            Assert.Null(challenge);
            Assert.Equal(SubscriptionsStatusDto.Full, info.SubscriptionsStatus);
            var resource = Assert.Single(info.Resources);
            Assert.Equal("Desk", resource.Title);
            Assert.True(resource.RequiresVpn);
            Assert.Equal(IdSanitiser.GetSanitisedId("/Citrix/Store/resources/v2/Farm.Desk/image"), resource.IconId);
            Assert.Equal("assign-on-first-use", resource.DesktopAssignmentType);
            Assert.Equal("VDA01", resource.DesktopHostname);
            var cached = resource.ToCachedResourceInfo();
            Assert.True(cached.IsDesktop);
            Assert.Equal("http://sf/launch/ica", cached.IcaLaunchUrl);

            Assert.Null(details);
            Assert.Equal("Store", detailsChallenge.Realm);
        }

        [Fact]
        public void Convert_FillsDefaults_WorkflowAndSubscriptionRules()
        {
            var bare = new ResourceDto();
            var flagged = new ResourceDto();
            flagged.SetWorkflowEnabled(true);
            flagged.SetSubscriptionStatus(SubscriptionStatusDto.FavoriteAndSubscribed);
            var noClient = new ResourceDto();
            noClient.SetWorkflowEnabled(true);
            noClient.SetWorkflowWithoutClientInteraction(true);
            var dto = new ResourcesDto(new[] { bare, flagged, noClient });
            dto.SetSubscriptionsStatus(SubscriptionsStatusDto.Disabled);

            var info = ResourceDtoConverter.ConvertResources(dto);

            Assert.Equal(SubscriptionsStatusDto.Disabled, info.SubscriptionsStatus);
            var b = info.Resources[0];
            Assert.Equal("", b.Id);
            Assert.Equal("", b.IconId);
            Assert.Equal("", b.IcaLaunchUrl);
            Assert.Null(b.PreLaunchUrl);
            Assert.Empty(b.ClientTypes);
            Assert.Null(b.SubscriptionStatus);
            Assert.Null(b.SubscriptionProperties);
            Assert.Null(b.DesktopAssignmentType);
            Assert.False(b.Enabled || b.RequiresWorkFlow || b.RequiresVpn);
            Assert.True(info.Resources[1].RequiresWorkFlow);
            Assert.Empty(info.Resources[1].SubscriptionProperties.Properties);
            Assert.False(info.Resources[2].RequiresWorkFlow);
        }
    }
}
