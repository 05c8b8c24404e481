using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.DazzleResources.Contract;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;
using Xunit;

namespace Resources.Tests.DazzleResourcesContract
{
    /// <summary>
    /// The subscription details on the enumeration and the subscription messages, written and
    /// read with XmlSerializer as the store service and its clients do.
    /// </summary>
    public class SubscriptionSerializationTests
    {
        const string Ns = Constants.DazzleSubscriptionsNamespace;
        const string ResNs = "http://obrotro.com/delivery-services/2-0/resources";

        static SubscriptionSerializationTests()
        {
            // Added once at start, as DazzleResourcesStartupModule and the proxy's Global.asax do.
            if (ResourcesSerialization.GetElementHandler(Ns, SubscriptionExtensions.SubscriptionIdElement) == null)
                ResourcesSerialization.AddComponent(new BaseSubscriptionXmlComponent());
        }

        static string Write<T>(T dto)
        {
            using (var sw = new StringWriter())
            {
                using (var xw = XmlWriter.Create(sw, new XmlWriterSettings { OmitXmlDeclaration = true }))
                    new XmlSerializer(typeof(T)).Serialize(xw, dto);
                return sw.ToString();
            }
        }

        static T Read<T>(string xml)
        {
            using (var xr = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { IgnoreWhitespace = true }))
                return (T)new XmlSerializer(typeof(T)).Deserialize(xr);
        }

        [Fact]
        public void SubscriptionDetailsRoundTripOnTheEnumeration()
        {
            var r = new ResourceDto();
            r.SetSubscriptionActions(new SubscriptionActionsDto { Url = "subscriptions/app1" });
            r.SetSubscriptionStatus(SubscriptionStatusDto.PendingUnsubscribe);
            r.SetSubscriptionId("sub-1");
            r.SetSubscriptionData(new SubscriptionPropertiesDto
            {
                Properties = new List<SubscriptionPropertyDto> { new SubscriptionPropertyDto("Fav", "1", "2") }
            });
            r.SetSubscriptionQuestionUrl("question/app1");
            r.SetSubscriptionReasonText("needs approval");
            var resources = new ResourcesDto(new[] { r });
            resources.SetSubscriptionsStatus(SubscriptionsStatusDto.Unavailable);

            var xml = Write(resources);
            Assert.Contains(":subscriptionsstatus=\"unavailable\"", xml);
            Assert.Contains(">pendingUnsubscribe<", xml);
            var back = Read<ResourcesDto>(xml);

            Assert.Equal(SubscriptionsStatusDto.Unavailable, back.GetSubscriptionsStatus());
            var b = back.Resources[0];
            Assert.True(b.HasSubscriptionDetails());
            Assert.Equal("subscriptions/app1", b.GetSubscriptionActions().Url);
            Assert.Equal(SubscriptionStatusDto.PendingUnsubscribe, b.GetSubscriptionStatus());
            Assert.Equal("sub-1", b.GetSubscriptionId());
            var prop = Assert.Single(b.GetSubscriptionData().Properties);
            Assert.Equal("Fav", prop.PropertyKey);
            Assert.Equal(new[] { "1", "2" }, prop.Values);
            Assert.Equal("question/app1", b.GetSubscriptionQuestionUrl());
            Assert.Equal("needs approval", b.GetSubscriptionReasonText());
            Assert.Null(b.GetSubscriptionResponseReason());
        }

        [Fact]
        public void MissingSubscriptionValuesReadAsAbsent()
        {
            var back = Read<ResourcesDto>("<resources xmlns=\"" + ResNs + "\"><resource><subscriptionid xmlns=\"" + Ns
                                          + "\">s</subscriptionid></resource></resources>");

            Assert.Null(back.GetSubscriptionsStatus());
            Assert.Null(back.Resources[0].GetSubscriptionStatus());
            Assert.False(back.Resources[0].HasSubscriptionDetails());
            Assert.ThrowsAny<Exception>(() => Read<ResourcesDto>(
                "<resources xmlns=\"" + ResNs + "\" xmlns:s=\"" + Ns + "\" s:subscriptionsstatus=\"bogus\"/>"));
        }

        [Fact]
        public void SubscriptionUpdateIsReadFromTheRequestBody()
        {
            var update = Read<SubscriptionUpdateDto>(
                "<subscriptionupdate xmlns=\"" + Ns + "\" updateType=\"update\" updateDataMode=\"replace\">" +
                "<data><property key=\"k\"><value>v</value></property></data><clientName>pc1</clientName></subscriptionupdate>");

            Assert.Equal(SubscriptionUpdateTypeDto.Update, update.UpdateType);
            Assert.Equal(DataUpdateModeDto.Replace, update.UpdateDataMode);
            Assert.Equal("pc1", update.ClientName);
            Assert.Null(update.ClientAddress);
            Assert.Equal(new[] { "v" }, Assert.Single(update.Properties).Values);
            Assert.True(update.IsValid());

            var xml = Write(new SubscriptionUpdateDto { UpdateType = SubscriptionUpdateTypeDto.Subscribe });
            Assert.Contains("updateType=\"subscribe\"", xml);
            Assert.Contains("updateDataMode=\"merge\"", xml);
            Assert.DoesNotContain("client", xml);
            Assert.DoesNotContain("data", xml);
        }

        [Fact]
        public void SubscriptionsAndReplyMessagesRoundTrip()
        {
            var subs = new SubscriptionsDto
            {
                Subscriptions = new List<SubscriptionDto>
                {
                    new SubscriptionDto { SubscriptionId = "1", ResourceId = "app1", Status = SubscriptionStatusDto.Denied,
                        Properties = new List<SubscriptionPropertyDto> { new SubscriptionPropertyDto("a") } },
                    new SubscriptionDto { SubscriptionId = "2", ResourceId = "app2", Status = SubscriptionStatusDto.Subscribed }
                }
            };
            var xml = Write(subs);
            Assert.Equal(2, xml.Split(new[] { "<data" }, StringSplitOptions.None).Length);
            var back = Read<SubscriptionsDto>(xml);
            Assert.Equal(new[] { "app1", "app2" }, back.Subscriptions.ConvertAll(s => s.ResourceId));
            Assert.Equal(SubscriptionStatusDto.Denied, back.Subscriptions[0].Status);
            Assert.Empty(Assert.Single(back.Subscriptions[0].Properties).Values);

            var result = Read<SubscriptionResultDto>(Write(new SubscriptionResultDto { SubscriptionId = "9", Status = SubscriptionStatusDto.Pending }));
            Assert.Equal("9", result.SubscriptionId);
            Assert.Equal(SubscriptionStatusDto.Pending, result.Status);

            var conflictXml = Write(new SubscriptionConflictDto());
            Assert.DoesNotContain("reason", conflictXml);
            Assert.Equal("Conflict", Read<SubscriptionConflictDto>(Write(new SubscriptionConflictDto { Reason = "Conflict" })).Reason);
        }
    }

    public class SubscriptionRulesTests
    {
        static SubscriptionPropertyDto P(string key, params string[] values)
        {
            return new SubscriptionPropertyDto(key, values);
        }

        [Fact]
        public void UpdateRejectsEmptyKeysAndKeysRepeatedInAnyCase()
        {
            Assert.True(new SubscriptionUpdateDto().IsValid());
            Assert.True(new SubscriptionUpdateDto { Properties = new List<SubscriptionPropertyDto> { P("a"), P("b") } }.IsValid());
            Assert.False(new SubscriptionUpdateDto { Properties = new List<SubscriptionPropertyDto> { P("") } }.IsValid());
            Assert.False(new SubscriptionUpdateDto { Properties = new List<SubscriptionPropertyDto> { P("Key"), P("KEY") } }.IsValid());
        }

        [Fact]
        public void PropertiesRejectOnlyKeysRepeatedInTheSameCase()
        {
            Assert.True(new SubscriptionPropertiesDto().IsValid());
            Assert.True(new SubscriptionPropertiesDto { Properties = new List<SubscriptionPropertyDto> { P("a"), P("A"), P("") } }.IsValid());
            Assert.False(new SubscriptionPropertiesDto { Properties = new List<SubscriptionPropertyDto> { P("a", "1"), P("a", "2") } }.IsValid());
        }

        [Fact]
        public void PropertyRefusesNullsAndCopiesAreIndependent()
        {
            Assert.Throws<ArgumentNullException>(() => new SubscriptionPropertyDto(null, "v"));
            Assert.Throws<ArgumentNullException>(() => P("k", "v", null));
            Assert.Throws<ArgumentNullException>(() => new SubscriptionPropertyDto { PropertyKey = null });

            var sub = new SubscriptionDto { SubscriptionId = "1", Properties = new List<SubscriptionPropertyDto> { P("k", "v") } };
            var copy = (SubscriptionDto)((SubscriptionsDto)new SubscriptionsDto { Subscriptions = new List<SubscriptionDto> { sub } }.Clone()).Subscriptions[0];
            copy.Properties[0].Values.Add("w");
            copy.Properties.Add(P("x"));
            Assert.Equal(new[] { "v" }, sub.Properties[0].Values);
            Assert.Single(sub.Properties);
        }
    }
}
