using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.ResourcesCommon.Contract;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers;
using Xunit;

namespace Resources.Tests.ResourcesCommonContract
{
    /// <summary>
    /// The enumeration documents, written and read as the web application and its clients do:
    /// XmlSerializer over ResourcesDto/ResourceDto, with the components added once at start.
    /// </summary>
    public class ResourcesSerializationTests
    {
        const string Ns = "http://obrotro.com/delivery-services/2-0/resources";
        const string OtherNs = "http://obrotro.com/delivery-services/2-0/other";

        // A component in another namespace, as the subscriptions component is.
        class OtherComponent : IXmlComponent
        {
            public List<ElementHandlerInfo> GetElementHandlers() => new List<ElementHandlerInfo>
            {
                new ElementHandlerInfo { ElementName = "note", NameSpace = OtherNs, PropertyName = "note",
                    ValueHandler = new StringValueHandler { ElementName = "note", Namespace = OtherNs } }
            };

            public List<AttributeHandlerInfo> GetAttributeHandlers() => new List<AttributeHandlerInfo>
            {
                new AttributeHandlerInfo { AttributeName = "state", NameSpace = OtherNs, PropertyName = "state",
                    ValueHandler = new EnumValueAttributeHandler(typeof(EnumerationResultTypeDto)) }
            };
        }

        static ResourcesSerializationTests()
        {
            ResourcesSerialization.AddComponent(new BaseResourcesXmlComponent());
            ResourcesSerialization.AddComponent(new OtherComponent());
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

        static ResourceDto FullResource(string id)
        {
            var r = new ResourceDto();
            r.SetId(id);
            r.SetTitle("Notepad");
            r.SetEnabled(true);
            r.SetLaunchIca(new LaunchIcaDto { Url = "launch/" + id });
            r.SetClientTypes(new List<string> { "ica30", "content" });
            r.SetImages(new List<ImageDataDto> { new ImageDataDto { Size = 32, Depth = 4 }, new ImageDataDto { Size = 48, Depth = 32 } });
            r.SetProperties(new List<PropertyDto> { new PropertyDto { Name = "p", Values = new List<string> { "a", "b" } } });
            r.SetRade(new RadeDto { LicenseType = RadeLicenseTypeDto.OnlineStreaming });
            return r;
        }

        [Fact]
        public void EnumerationRoundTripsThroughTheRegisteredHandlers()
        {
            var resources = new ResourcesDto(new[] { FullResource("app1"), FullResource("app2") });
            resources.SetEnumerationResultType(EnumerationResultTypeDto.Partial);

            var xml = Write(resources);
            Assert.Contains("enumeration=\"partial\"", xml);
            var back = Read<ResourcesDto>(xml);

            Assert.Equal(EnumerationResultTypeDto.Partial, back.GetEnumerationResultType());
            Assert.Equal(2, back.Resources.Count);
            var r = back.Resources[1];
            Assert.Equal("app2", r.GetId());
            Assert.Equal("Notepad", r.GetTitle());
            Assert.True(r.GetEnabled());
            Assert.Equal("launch/app2", r.GetLaunchIca().Url);
            Assert.Equal(new[] { "ica30", "content" }, r.GetClientTypes());
            Assert.Equal(new[] { 32, 48 }, r.GetImages().ConvertAll(i => i.Size));
            Assert.Equal(32, r.GetImages()[1].Depth);
            Assert.Equal(new PropertyDto { Name = "p", Values = new List<string> { "a", "b" } }, r.GetProperties()[0]);
            Assert.Equal(RadeLicenseTypeDto.OnlineStreaming, r.GetRade().LicenseType);
            Assert.Null(r.GetSummary());
        }

        [Fact]
        public void SingleResourceRoundTripsAndLeavesOutNullsAndEmptyLists()
        {
            var r = FullResource("app1");
            r.SetTitle(null);                      // filtered out, as GroupManager does
            r.SetKeywords(new List<string>());
            var xml = Write(r);

            Assert.StartsWith("<resource", xml);
            Assert.DoesNotContain("title", xml);
            Assert.DoesNotContain("keywords", xml);
            var back = Read<ResourceDto>(xml);
            Assert.Equal("app1", back.GetId());
            Assert.Null(back.GetTitle());
            Assert.Null(back.GetKeywords());
        }

        [Fact]
        public void OtherNamespacesAreDeclaredOnceAndUnknownNodesAreSkipped()
        {
            var r = FullResource("app1");
            r["note"] = "hello";
            var resources = new ResourcesDto(new[] { r });
            resources.Attributes["state"] = EnumerationResultTypeDto.Full;

            var xml = Write(resources);
            Assert.Equal(2, xml.Split(new[] { "\"" + OtherNs + "\"" }, StringSplitOptions.None).Length);
            var back = Read<ResourcesDto>(xml.Replace("<resource>", "<resource><future xmlns=\"urn:x\"><a/></future>")
                                             .Replace("<resources ", "<resources unknown=\"1\" "));
            Assert.Equal(EnumerationResultTypeDto.Full, back.Attributes["state"]);
            Assert.Equal("hello", back.Resources[0]["note"]);
            Assert.Equal("app1", back.Resources[0].GetId());
        }

        [Fact]
        public void EmptyElementsReadAsTheHandlersDefine()
        {
            var back = Read<ResourceDto>("<resource xmlns=\"" + Ns + "\"><enabled/><title/><clienttypes/><link/><images/></resource>");

            Assert.Null(back.GetEnabled());
            Assert.Equal("", back.GetTitle());
            Assert.Empty(back.GetClientTypes());
            Assert.Null(back.GetLink());
            Assert.Empty(back.GetImages());
        }

        [Fact]
        public void AnUnknownEnumerationValueOrBadBooleanFails()
        {
            Assert.ThrowsAny<Exception>(() => Read<ResourcesDto>("<resources xmlns=\"" + Ns + "\" enumeration=\"none\"/>"));
            Assert.ThrowsAny<Exception>(() => Read<ResourceDto>("<resource xmlns=\"" + Ns + "\"><enabled>yes</enabled></resource>"));
            Assert.Equal(EnumerationResultTypeDto.Full,
                Read<ResourcesDto>("<resources xmlns=\"" + Ns + "\" enumeration=\"FULL\"/>").GetEnumerationResultType());
        }
    }

    public class ResourcesCommonContractRulesTests
    {
        [Fact]
        public void PropertyEqualityFollowsNameAndValueOrder()
        {
            var a = new PropertyDto { Name = "n", Values = new List<string> { "1", "2" } };
            var b = (PropertyDto)a.Clone();
            b.Values.Add("3");
            Assert.Equal(2, a.Values.Count);
            b.Values.RemoveAt(2);
            Assert.True(a.Equals(b));
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.False(a.Equals(new PropertyDto { Name = "n", Values = new List<string> { "2", "1" } }));
            Assert.False(a.Equals(new PropertyDto { Name = "n" }));
            Assert.True(new PropertyDto().Equals(new PropertyDto()));
        }

        [Fact]
        public void SanitisedIdsRoundTrip()
        {
            var raw = "Farm1.Word 2016/ü+?";
            var sanitised = IdSanitiser.GetSanitisedId(raw);

            Assert.DoesNotContain("/", sanitised);
            Assert.DoesNotContain("+", sanitised);
            Assert.Equal(raw, IdSanitiser.GetRawId(sanitised));
            Assert.Throws<ArgumentNullException>(() => IdSanitiser.GetSanitisedId(null));
        }
    }
}
