using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Principal;
using System.Threading.Tasks;
using com.obrotro.authentication;
using com.obrotro.authentication.tokens;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using com.obrotro.wing.facadesupport;
using com.obrotro.wing.types;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Exceptions;
using Obrotro.DeliveryServices.Mvc.Contract;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource;
using Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Exceptions;
using Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Repositories;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServicesClients.Endpoints;
using Xunit;

namespace Resources.Tests.ResourcesCommonStoreServicesSource
{
    /// <summary>
    /// Part 060 (Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource): a store farm as a WING
    /// source, its resource client and its endpoint lookup.
    /// </summary>
    public class ResourcesCommonStoreServicesSourceTests
    {
        private sealed class TestContext : Context
        {
            private readonly ConcurrentDictionary<string, object> cache = new ConcurrentDictionary<string, object>();
            public AccessToken Token;
            public AccessToken getDefaultAccessToken() => Token;
            public AccessToken getAccessToken(string sourceName) => Token;
            public string GetAggregationGroup(string sourceName) => null;
            public bool IsBackupFarm(string sourceName) => false;
            public AccessConditions AccessConditions { get; set; }
            public GenericIdentity UserIdentity => null;
            public IClaimsPrincipal ClaimsPrincipal => null;
            public DeviceInfo ClientDeviceInfo { get; set; }
            public AccessPrefs AccessPrefs { get; } = new AccessPrefsImpl();
            public UserEnvironmentAdaptor UserEnvironment => null;
            public ConcurrentDictionary<string, object> getCache(CacheType type) => cache;
            public ConcurrentDictionary<string, object> OperationCache => cache;
            public ConcurrentDictionary<string, object> ScreenCache => cache;
            public string ScopeInfo { get; set; }
            public Context Copy() => this;
        }

        private sealed class Environment : StaticEnvironmentAdaptor
        {
            public string RequestingApplication => "Store";
            public string[] listResourcePath(string root, string path) => new string[0];
            public System.IO.Stream getResourceStream(string root, string path) => null;
        }

        private sealed class Feed : IStoreServiceResourceRepository
        {
            public List<ResourceDto> Dtos = new List<ResourceDto>();
            public List<ResourceDto> GetResourceDtos(Context context) => Dtos;
            public Task<List<ResourceDto>> GetResourceDtosAsync(Context context) => Task.FromResult(Dtos);
        }

        private sealed class Icons : IStoreServiceIconRepository
        {
            public List<Resource> Asked = new List<Resource>();
            public void GetResourceIcons(Resource resource, Context context) => Asked.Add(resource);
            public Task GetResourceIconsAsync(Resource resource, Context context) { Asked.Add(resource); return Task.FromResult(0); }
            public void GetResourcesIcons(List<Resource> resources, Context context) => Asked.AddRange(resources);
            public Task GetResourcesIconsAsync(List<Resource> resources, Context context) { Asked.AddRange(resources); return Task.FromResult(0); }
        }

        /// <summary>The store's answers: a 401 with the given challenge until a token is sent.</summary>
        private sealed class StoreClient : IStoreServicesSourceClient
        {
            public string Challenge;
            public string Uri;
            public List<KeyValuePair<string, string>> Headers;
            public Task<ResourcesDto> GetResourcesAsync(string uri, string token, List<KeyValuePair<string, string>> headers)
            {
                Uri = uri;
                Headers = headers;
                if (token == null && Challenge != null)
                {
                    var response = new HttpResponseMessage(HttpStatusCode.Unauthorized);
                    response.Headers.TryAddWithoutValidation("WWW-Authenticate", Challenge);
                    throw new HttpClientRequestException(uri, new HttpRequestMessage(HttpMethod.Get, uri), response);
                }
                return Task.FromResult(new ResourcesDto(new[] { Dto("app1", "Obrotro.MPS.Application") }));
            }
            public Task<Image> LoadImageAsync(string uri, string token, List<KeyValuePair<string, string>> headers) => Task.FromResult<Image>(null);
            public void Dispose() { }
        }

        private sealed class Endpoints : IEndpointsClient
        {
            public string Asked;
            public List<EndpointDto> List = new List<EndpointDto>();
            EndpointsDto IEndpointsClient.List(string serviceUrl) { Asked = serviceUrl; return new EndpointsDto { Endpoints = List }; }
        }

        private static ResourceDto Dto(string id, string type, string title = "Notepad")
        {
            var dto = new ResourceDto();
            dto.SetId(id);
            dto.SetTitle(title);
            dto.SetResourceType(type);
            dto.SetImage(new ImageDto { Url = "http://store.example.test/icons/" + id });
            dto.SetImages(new List<ImageDataDto> { new ImageDataDto { Size = 32, Depth = 4 } });
            return dto;
        }

        [Fact]
        public void FindResourcesConvertsTheStoresResourcesForAUserWithAToken()
        {
            var feed = new Feed();
            feed.Dtos.Add(Dto("app1", "Obrotro.MPS.Application"));
            feed.Dtos.Add(Dto("desk1", "Obrotro.MPS.Desktop"));
            feed.Dtos.Add(Dto("broken", "Obrotro.MPS.Application", title: null));
            var icons = new Icons();
            var farm = new MPSFarmConfig("Store1");
            var source = new StoreServicesSource(farm, new GlobalConfiguration(), new Environment(), feed, icons,
                new StoreServiceResourceConverter(farm, null, false));
            var context = new TestContext { Token = new MPSAuthTicket("TKT", new AccountIdentity("alice", "EXAMPLE", null)) };

            var resources = source.findResources(new Query(), context).Resources;

            Assert.Equal(new[] { "app1", "desk1" }, resources.Select(r => r.GetIdAtSource()).ToArray());
            Assert.All(resources, r => Assert.Equal("Store1", r.GetNameOfSource()));
            Assert.Equal(32, resources[0].GetMultiImageIconsInfo().Single().Size);
            Assert.Equal(2, icons.Asked.Count);

            // Without the user's token for this store the query is not for it.
            Assert.Equal(QueryStatus.NOT_APPLICABLE, source.findResources(new Query(), new TestContext()).Status);
        }

        [Fact]
        public void ResourceClientAsksForEveryGroupAndHandsBackTheStoresChallenge()
        {
            var store = new StoreClient { Challenge = "ObneZo realm=\"Store\", locations=\"http://token.example.test/\"" };
            var client = new StoreServicesResourceClient(store);

            var result = client.GetResources("http://store.example.test/resources", null, true,
                new Dictionary<string, string> { { "X-Forwarded-For", "10.0.0.1" } }, null, "pc 1");

            Assert.Null(result.Resource);
            Assert.Equal("Store", result.AuthChallenge.Realm);
            Assert.Equal("http://store.example.test/resources", result.AuthChallenge.RequestUri.ToString());
            Assert.Contains("group=core&group=launch&group=keywords&group=sub&group=vm&group=desktop&group=fta&group=images&clientName=pc+1", store.Uri);
            Assert.Equal("10.0.0.1", store.Headers.Single().Value);

            Assert.Equal("app1", client.GetResources("http://store.example.test/resources", "token", false, new Dictionary<string, string>(), null, null).Resource.Resources.Single().GetId());
            Assert.DoesNotContain("images", store.Uri);

            // A 401 whose challenge is not the suite's own is an error, not a challenge.
            store.Challenge = "Negotiate";
            Assert.Throws<InvalidAuthChallengeException>(() =>
                client.GetResources("http://store.example.test/resources", null, false, new Dictionary<string, string>(), null, null));
        }

        [Fact]
        public void EnumerationUrlIsTheStoresAutoProvisionEndpointOrFails()
        {
            var farm = new MPSFarmConfig("Store1");
            farm.addServiceUrl("http://store.example.test/Obrotro/Store");
            var endpoints = new Endpoints();
            endpoints.List.Add(new EndpointDto { Id = "ListResources", Url = "http://store.example.test/list" });
            endpoints.List.Add(new EndpointDto { Id = "ListResourcesWithAutoProvision", Url = "http://store.example.test/auto" });

            Assert.Equal("http://store.example.test/auto", new StoreServiceUrlRepository(farm, new GlobalConfiguration(), endpoints).GetResourceEnumerationUrl());
            Assert.Equal("http://store.example.test/Obrotro/Store/endpoints/v1", endpoints.Asked);

            endpoints.List.RemoveAt(1);
            var error = Assert.Throws<Exception>(() => new StoreServiceUrlRepository(farm, new GlobalConfiguration(), endpoints).GetResourceEnumerationUrl());
            Assert.Equal("Remote store does not support resource enumeration", error.Message);
        }
    }
}
