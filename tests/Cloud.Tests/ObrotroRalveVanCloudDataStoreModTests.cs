using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Obrotro.RalveVan.Cloud.DataStore.Models;
using Xunit;

namespace Cloud.Tests.DataStoreModels
{
    public class ObrotroRalveVanCloudDataStoreModTests
    {
        [Fact]
        public void BulkGet_RequestOmitsResultFields_ResponseReadsThem()
        {
            var request = new List<BulkQueryParams>
            {
                new BulkQueryParams { Key = "controlplanes/cp1/features/*", Depth = 1, HttpStatusCode = 500, Exception = new Exception("x") }
            };
            var sent = JArray.Parse(JsonConvert.SerializeObject(request));
            var first = (JObject)sent[0];
            Assert.Equal("controlplanes/cp1/features/*", (string)first["Key"]);
            Assert.Equal(1, (int)first["Depth"]);
            Assert.Null(first["HttpStatusCode"]);
            Assert.Null(first["Exception"]);

            // The reply as the client reads it: response.ToObject<List<BulkQueryParamsResponse>>().
            var reply = JArray.Parse(@"[
                { 'Key': 'controlplanes/cp1/features/*', 'HttpStatusCode': 200,
                  'Result': { 'Key': 'controlplanes/cp1/features', 'LastModified': '2021-03-04T05:06:07+02:00', 'Version': 3,
                              'Children': [ { 'Key': 'controlplanes/cp1/features/fma', 'Values': { 'Enabled': 'true' } } ] } },
                { 'Key': 'controlplanes/cp1/customers/c1/canary', 'HttpStatusCode': 404 }
            ]");
            var output = reply.ToObject<List<BulkQueryParamsResponse>>();

            Assert.Equal(200, output[0].HttpStatusCode);
            Assert.Equal(404, output[1].HttpStatusCode);
            Assert.Null(output[1].Result);
            var result = output[0].Result;
            Assert.Equal(3, result.Version);
            Assert.Equal(new DateTime(2021, 3, 4, 3, 6, 7, DateTimeKind.Utc), result.LastModified);
            Assert.Equal(DateTimeKind.Utc, result.LastModified.Kind);
            Assert.Equal("true", (string)result.Children[0].Values["Enabled"]);
        }

        [Fact]
        public void JsonPrint_SelectsPartialMetadata_AndFalseLeavesFormat()
        {
            var query = new QueryParams();
            Assert.False(query.JsonPrint);
            Assert.Equal(HierarchicalKeyMultiValueKeyOutputFormat.Full, query.OutputFormat);

            query.JsonPrint = true;
            Assert.Equal(HierarchicalKeyMultiValueKeyOutputFormat.PartialMetadata, query.OutputFormat);
            query.JsonPrint = false;
            Assert.True(query.JsonPrint);

            var delete = new DeleteParams { OutputFormat = HierarchicalKeyMultiValueKeyOutputFormat.OnlyData };
            Assert.False(delete.JsonPrint);
            delete.JsonPrint = true;
            Assert.Equal(HierarchicalKeyMultiValueKeyOutputFormat.PartialMetadata, delete.OutputFormat);
        }
    }
}
