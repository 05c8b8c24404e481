using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using Obrotro.Web.JsonDataContract;
using Xunit;

namespace Web.Tests.JsonDataContract
{
    public class ObrotroWebJsonDataContractTests
    {
        // Serialized as the store proxy's JsonContractResult does: by the runtime type.
        private static string ToJson(object data)
        {
            var serializer = new DataContractJsonSerializer(data.GetType());
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, data);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static JsonResourceDto Res(string name, string id = null, string host = null)
        {
            return new JsonResourceDto { Name = name, Id = id, DesktopHostName = host };
        }

        [Fact]
        public void ListResponse_SortedAndSerialized_UsesWireNamesAndOmitsDefaults()
        {
            var list = new JsonEnumerationDto { IsSubscriptionEnabled = true };
            list.Resources.Add(new JsonResourceDto { Id = "2", Name = "Word", Path = "/w", ClientTypes = new[] { "ica30" } });
            list.Resources.Add(new JsonResourceDto { Id = "1", Name = "Excel", IconUrl = "icon1" });
            list.Resources.Sort(new ResourceDataComparer());

            string json = ToJson(list);

            Assert.Contains("\"isSubscriptionEnabled\":true", json);
            Assert.Contains("\"isUnauthenticatedStore\":false", json);
            Assert.DoesNotContain("bundles", json);
            Assert.True(json.IndexOf("\"Excel\"") < json.IndexOf("\"Word\""));
            Assert.Contains("\"iconurl\":\"icon1\"", json);
            Assert.Contains("\"clienttypes\":[\"ica30\"]", json);
            // Members with EmitDefaultValue = false stay out while unset.
            Assert.DoesNotContain("description", json);
            Assert.DoesNotContain("isdesktop", json);
            Assert.DoesNotContain("mandatory", json);
        }

        [Fact]
        public void EmptyList_StillCarriesResourcesField()
        {
            Assert.Contains("\"resources\":[]", ToJson(new JsonEnumerationDto()));
        }

        [Fact]
        public void Comparer_SameName_OrdersByHostNameWhenBothHaveOne()
        {
            var resources = new List<JsonResourceDto> { Res("Desk", "a", "vm2"), Res("Desk", "b", "vm1"), Res("App") };
            resources.Sort(new ResourceDataComparer());
            Assert.Equal(new[] { "App/", "Desk/vm1", "Desk/vm2" }, resources.Select(r => r.Name + "/" + r.DesktopHostName));
        }

        [Fact]
        public void Comparer_SameName_OrdersByIdWhenAHostNameIsMissing()
        {
            var comparer = new ResourceDataComparer();
            Assert.True(comparer.Compare(Res("Notes", "b", "vm1"), Res("Notes", "a")) > 0);
            Assert.True(comparer.Compare(Res("Notes", "a"), Res("Notes", "b")) < 0);
            Assert.Equal(0, comparer.Compare(Res("Notes", "a"), Res("Notes")));
        }

        [Fact]
        public void RequestParams_FullDetail_CountsAsIconsRequest()
        {
            var serializer = new DataContractJsonSerializer(typeof(ResourcesRequestParamsDto));
            var bytes = Encoding.UTF8.GetBytes("{\"format\":\"json\",\"resourceDetails\":[1]}");
            var parameters = (ResourcesRequestParamsDto)serializer.ReadObject(new MemoryStream(bytes));

            Assert.Equal("json", parameters.Format);
            Assert.Contains(ResourceDetails.Icons, parameters.ResourceDetails);
            Assert.DoesNotContain(ResourceDetails.Icons, new List<ResourceDetails> { default(ResourceDetails) });
        }
    }
}
