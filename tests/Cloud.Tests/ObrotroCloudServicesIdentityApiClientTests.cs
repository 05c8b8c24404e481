using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Identity.Api;
using Xunit;

namespace Cloud.Tests.IdentityApiClient
{
    public class ObrotroCloudServicesIdentityApiClientTests : IDisposable
    {
        private readonly RecordingServer server = new RecordingServer();
        private readonly IdentityClient client;

        public ObrotroCloudServicesIdentityApiClientTests()
        {
            client = new IdentityClient(server.BaseUri);
        }

        public void Dispose()
        {
            client.Dispose();
            server.Dispose();
        }

        [Fact]
        public async Task GetForests_AndGetForest_ReadTheConfiguredForests()
        {
            server.Answer(200, "OK", "{\"Items\":[{\"Id\":\"f1\",\"Name\":\"example.com\",\"Domains\":[\"eng.example.com\"]}]}");
            var forests = await client.GetForests();
            Assert.Equal("/api/forests", server.Requests[0].Url);
            Assert.Equal("eng.example.com", forests.Items.Single().Domains.Single());

            server.Answer(200, "OK", "{\"Id\":\"f1\",\"Connectivity\":1}");
            var forest = await client.GetForest("f1", IdentityProvider.AD);
            Assert.Equal("/api/forests/f1/?provider=AD", server.Requests[1].Url);
            Assert.Equal(ForestConnectivity.Trust, forest.Connectivity);
            Assert.Equal(new Uri(server.BaseUri), ((IIdentityClient)client).BaseAddress);
        }

        [Fact]
        public async Task GetForestDomains_EscapesQueryValues_AndLeavesOutNullOnes()
        {
            server.Answer(200, "OK", "[{\"NetBiosName\":\"ENG\",\"DomainName\":\"eng.example.com\"}]");

            var domains = await client.GetForestDomains("f1", "admin@corp", "k&y=1", IdentityProvider.CAS,
                queryOptions: new RequestQueryOptions { Filter = "a b", Take = 5 });

            Assert.Equal("/api/forests/f1/domains?provider=CAS&admin=admin%40corp&key=k%26y%3D1&filter=a%20b&skip=0&take=5&recursive=True",
                server.Requests[0].Url);
            Assert.Equal("ENG", domains.Single().NetBiosName);
        }

        [Fact]
        public async Task AFailedStatus_BecomesIdentityException_WithReasonBodyAndStatus()
        {
            server.Answer(404, "Forest Missing", "no such forest");

            var error = await Assert.ThrowsAsync<IdentityException>(() => client.GetForestDomain("f1", "d1", null, null, IdentityProvider.AD));

            Assert.Equal("Forest Missing", error.Message);
            Assert.Equal("no such forest", error.Detail);
            Assert.Equal(HttpStatusCode.NotFound, error.StatusCode);
        }

        [Fact]
        public async Task StoredCredentials_AreSentByTheOverloadsWithout_AndCanBeCleared()
        {
            Assert.Throws<ArgumentException>(() => client.SetCredentials("admin", ""));
            client.SetCredentials("admin", "key1");
            server.Answer(200, "OK", "{\"DnsHostName\":\"dc1.example.com\"}");

            var preferred = await client.GetPreferredForestDomainServer("f1", "d1", IdentityProvider.AD);
            Assert.Equal("/api/forests/f1/domains/d1/PreferredServer?provider=AD&admin=admin&key=key1", server.Requests[0].Url);
            Assert.Equal("dc1.example.com", preferred.DnsHostName);

            client.ClearCredentials();
            await client.GetForestDomainServersV2("f1", "d1", IdentityProvider.AD);
            Assert.Equal("/api/forests/f1/domains/d1/Servers?provider=AD&filter=&skip=0&take=100&recursive=True&container=&searchtype=", server.Requests[1].Url);
        }

        [Fact]
        public async Task PasswordCalls_PostTheirKeys_UnderTheServerAndResourceLocationPath()
        {
            server.Answer(200, "OK", "{\"IsSuccessful\":true}");

            var reset = await client.ForestDomainResetPassword(IdentityProvider.AD, "f1", "d1", "u1", null, "new", server: "s1");
            Assert.True(reset.IsSuccessful);
            Assert.Equal("/api/forests/f1/domains/d1/servers/s1/users/u1/ResetPassword?provider=AD", server.Requests[0].Url);
            Assert.Equal("{\"oldKey\":null,\"newKey\":\"new\",\"admin\":null,\"key\":null}", server.Requests[0].Body);

            await client.ForestDomainChangePassword(IdentityProvider.AD, "f1", "d1", "u1", "old", "new", resourceLocationId: "r1");
            Assert.Equal("/api/forests/f1/domains/d1/resourcelocation/r1/users/u1/ChangePassword?provider=AD", server.Requests[1].Url);
            Assert.Contains("\"OldKey\":\"old\"", server.Requests[1].Body);

            await client.ForestDomainComputerResetPassword(IdentityProvider.AD, "f1", "d1", "pc1", null, "new", server: "s1", resourceLocationId: "r1");
            Assert.Equal("/api/forests/f1/domains/d1/resourcelocation/r1/servers/s1/computers/pc1/ResetPassword?provider=AD", server.Requests[2].Url);

            await Assert.ThrowsAsync<ArgumentException>(() => client.ForestDomainChangePassword(IdentityProvider.AD, "f1", "d1", "u1", "", "new"));
            Assert.Equal(3, server.Requests.Count);
        }

        [Fact]
        public async Task UnlockAccount_SendsTheCredentialTypeByName()
        {
            server.Answer(200, "OK", "{\"IsSuccessful\":true}");

            await client.ForestDomainUnlockAccount(IdentityProvider.AD, "f1", "d1", "u1", "admin", "key1");
            await ((IIdentityClient)client).ForestDomainUnlockAccount(IdentityProvider.AD, "f1", "d1", "u1", "admin", "key1");

            Assert.Equal("/api/forests/f1/domains/d1/users/u1/UnlockAccount?provider=AD&type=NtlmPassword", server.Requests[0].Url);
            Assert.EndsWith("type=UserObject", server.Requests[1].Url);
            Assert.Equal("{\"admin\":\"admin\",\"key\":\"key1\"}", server.Requests[0].Body);
        }

        [Fact]
        public async Task LogonAndAuthenticate_SendTheKeyInTheQuery_AndReadTheOutcome()
        {
            server.Answer(200, "OK", "{\"IsSuccessful\":false,\"ErrorDetails\":4,\"UserGroupList\":[\"S-1-5-513\"]}");
            var logon = await client.ForestDomainLogonUser(IdentityProvider.AD, "f1", "d1", "u1", "key1");
            Assert.Equal("/api/forests/f1/domains/d1/users/u1/logonuser/?provider=AD&key=key1", server.Requests[0].Url);
            Assert.Equal(LogonUserErrorReason.AccountLocked, logon.ErrorDetails);
            Assert.Equal("S-1-5-513", logon.UserGroupList.Single());

            server.Answer(200, "OK", "{\"IsSuccessful\":true,\"SecurityId\":\"S-1-5-21-1\"}");
            var authenticated = await client.ForestAuthenticate(IdentityProvider.AD, "f1", "u1", "key1", CancellationToken.None);
            Assert.Equal("/api/forests/f1/users/u1/authenticate/?provider=AD&key=key1", server.Requests[1].Url);
            Assert.Equal("S-1-5-21-1", authenticated.SecurityId);
        }

        [Fact]
        public void ThrowIfParamNullOrEmpty_ReportsABadRequest()
        {
            var error = Assert.Throws<IdentityException>(() => IdentityClient.ThrowIfParamNullOrEmpty("", "forest"));
            Assert.Equal(HttpStatusCode.BadRequest, error.StatusCode);
            Assert.Contains("forest", error.Message);
            IdentityClient.ThrowIfParamNullOrEmpty("f1", "forest");
        }

        [Fact]
        public async Task Containers_AreCreatedWithTheStoredCredentials_ListedAndDeleted()
        {
            client.SetCredentials("admin", "key1");
            server.Answer(200, "OK", "{\"IsSuccessful\":true,\"DistinguishedName\":\"OU=Demo,DC=example,DC=com\"}");
            var created = await client.ForestCreateDomainContainer(IdentityProvider.AD, "f1", "d1", "DC=example,DC=com", "Demo");
            Assert.Equal("POST", server.Requests[0].Method);
            Assert.Equal("/api/forests/f1/domains/d1/containers", server.Requests[0].Url);
            Assert.Contains("\"Provider\":\"AD\",\"Admin\":\"admin\",\"AdminPasswordKey\":\"key1\"", server.Requests[0].Body);
            Assert.Equal("OU=Demo,DC=example,DC=com", created.DistinguishedName);

            server.Answer(200, "OK", "{\"Items\":[{\"Name\":\"Demo\"}]}");
            var containers = await client.GetForestDomainContainers("f1", "d1", IdentityProvider.AD, filter: "De", take: 10, recursive: false);
            Assert.Equal("/api/forests/f1/domains/d1/containers/?provider=AD&admin=admin&key=key1&filter=De&skip=0&take=10&recursive=False&container=",
                server.Requests[1].Url);
            Assert.Equal("Demo", containers.Items.Single().Name);

            server.Answer(200, "OK", "{\"IsSuccessful\":true}");
            await client.ForestDeleteDomainContainer(IdentityProvider.AD, "f1", "d1", "Demo");
            Assert.Equal("DELETE", server.Requests[2].Method);
            Assert.Equal("/api/forests/f1/domains/d1/containers/Demo/?provider=AD&admin=admin&key=key1", server.Requests[2].Url);
        }

        [Fact]
        public async Task Groups_AreCreated_JoinedAndLeft_AndDeleted()
        {
            client.SetCredentials("admin", "key1");
            server.Answer(200, "OK", "{\"IsSuccessful\":true,\"SecurityId\":\"S-1-5-21-9\"}");
            var created = await client.ForestCreateDomainGroup(IdentityProvider.AD, "f1", "d1", new ApiCreateDomainGroupRequest { Name = "G1", Admin = "other" });
            Assert.Equal("/api/forests/f1/domains/d1/groups", server.Requests[0].Url);
            Assert.Contains("\"Provider\":\"AD\"", server.Requests[0].Body);
            Assert.Contains("\"Admin\":\"other\",\"AdminPasswordKey\":\"key1\"", server.Requests[0].Body);
            Assert.Equal("S-1-5-21-9", created.SecurityId);

            server.Answer(200, "OK", "{\"IsSuccessful\":true,\"Items\":[{\"IsSuccessful\":true,\"GroupIdentifier\":{\"EntityId\":\"G1\"}}]}");
            var groups = new[] { new EntityIdentifierModel { EntityId = "G1", EntityIdType = IdentifierType.Name } };
            var joined = await client.ForestDomainUserGroupJoin("f1", "d1", "u1", IdentityProvider.AD, groups);
            await client.ForestDomainUserGroupLeave("f1", "d1", "u1", "admin2", "key2", IdentityProvider.AD, groups, CancellationToken.None, "s1");
            Assert.Equal("/api/forests/f1/domains/d1/users/u1/groups?provider=AD&admin=admin&key=key1", server.Requests[1].Url);
            Assert.StartsWith("{\"Action\":\"JoinGroup\",\"GroupIdentifiers\":[{\"EntityId\":\"G1\"", server.Requests[1].Body);
            Assert.Equal("G1", joined.Items.Single().GroupIdentifier.EntityId);
            Assert.Equal("/api/forests/f1/domains/d1/servers/s1/users/u1/groups?provider=AD&admin=admin2&key=key2", server.Requests[2].Url);
            Assert.Contains("\"Action\":\"LeaveGroup\"", server.Requests[2].Body);

            server.Answer(200, "OK", "{\"IsSuccessful\":true}");
            await client.ForestDeleteDomainGroup(IdentityProvider.AD, "f1", "d1", "G1");
            Assert.Equal("DELETE", server.Requests[3].Method);
            Assert.Equal("/api/forests/f1/domains/d1/groups/G1/?provider=AD&admin=admin&key=key1", server.Requests[3].Url);
        }

        [Fact]
        public async Task Users_AreSearchedWithTheQueryOptions_AndReadOneByOne()
        {
            server.Answer(200, "OK", "{\"Items\":[{\"AccountName\":\"jordan.ellis\"}]}");
            var options = new RequestQueryOptions { Filter = "jor", Skip = 0, Take = 20, SearchType = SearchType.UserSearch, GroupCategory = "Security" };
            var users = await client.GetForestDomainUsers("f1", "d1", "admin", "key1", IdentityProvider.AZUREAD, options);
            Assert.Equal("/api/forests/f1/domains/d1/users?provider=AZUREAD&admin=admin&key=key1&filter=jor&skip=0&take=20&recursive=True&container=&searchtype=USERSEARCH&groupCategory=Security",
                server.Requests[0].Url);
            Assert.Equal("jordan.ellis", users.Items.Single().AccountName);

            server.Answer(200, "OK", "[{\"AccountName\":\"a\"},{\"AccountName\":\"b\"}]");
            var forestUsers = await client.GetForestUsers("f1", "admin", "key1", IdentityProvider.AD);
            Assert.Equal(new[] { "a", "b" }, forestUsers.Select(user => user.AccountName));

            server.Answer(200, "OK", "{\"AccountName\":\"a\"}");
            await client.GetForestDomainUser("f1", "d1", "admin", "key1", IdentityProvider.AD, "a", resourceLocationId: "r1");
            Assert.Equal("/api/forests/f1/domains/d1/resourcelocation/r1/users/a/?provider=AD&admin=admin&key=key1", server.Requests[2].Url);
            await Assert.ThrowsAsync<ArgumentException>(() => client.GetForestUser("f1", "admin", "key1", IdentityProvider.AD, ""));
            Assert.Equal(3, server.Requests.Count);
        }

        [Fact]
        public async Task Computers_AreCreated_EnabledOrDisabled_AndRead()
        {
            server.Answer(200, "OK", "{\"IsSuccessful\":true}");
            await client.ForestCreateDomainComputer(IdentityProvider.AD, "f1", "d1", "OU=PCs", "PC1", "PC1$", "pk1", "admin", "key1",
                CancellationToken.None, servicePrincipleNames: new[] { "HOST/PC1" });
            Assert.Equal("/api/forests/f1/domains/d1/computers", server.Requests[0].Url);
            Assert.Contains("\"Name\":\"PC1\",\"AccountName\":\"PC1$\"", server.Requests[0].Body);
            Assert.Contains("\"ServicePrincipalNames\":[\"HOST/PC1\"],\"PasswordKey\":\"pk1\",\"Provider\":\"AD\",\"Admin\":\"admin\"", server.Requests[0].Body);

            await client.ForestEnableDisableDomainComputer(IdentityProvider.AD, "f1", "d1", "PC1", false, "admin", "key1", CancellationToken.None);
            Assert.Equal("/api/forests/f1/domains/d1/computers/PC1/Disable?provider=AD", server.Requests[1].Url);

            server.Answer(200, "OK", "{\"DnsHostName\":\"pc1.example.com\",\"IsEnabled\":true}");
            var computer = await client.GetForestDomainComputer("f1", "d1", "PC1", IdentityProvider.AD, filter: "x");
            Assert.Equal("/api/forests/f1/domains/d1/computers/PC1/?provider=AD&filter=x", server.Requests[2].Url);
            Assert.True(computer.IsEnabled);
        }

        [Fact]
        public async Task DynamicEntities_PostTheRequestObject()
        {
            server.Answer(200, "OK", "{\"Items\":[{\"Name\":\"Domain Users\",\"GroupScope\":1}]}");
            var request = new EntityEnumerationRequest { Provider = "AD", Admin = "admin", QueryOptions = new FilterOptions { Take = 5 } };

            var groups = await client.GetForestDomainDynamicGroups("f1", "d1", request);

            Assert.Equal("POST", server.Requests[0].Method);
            Assert.Equal("/api/forests/f1/domains/d1/entitygroups", server.Requests[0].Url);
            Assert.Contains("\"Take\":5", server.Requests[0].Body);
            Assert.Equal(GroupScope.Global, groups.Items.Single().GroupScope);
            await Assert.ThrowsAsync<ArgumentNullException>(() => client.GetForestDomainDynamicUsers("f1", "d1", null));
        }

        [Fact]
        public async Task SubscriptionDomains_AreListedCreatedUpdatedAndDeleted()
        {
            server.Answer(200, "OK", "{\"Id\":\"sd1\",\"Name\":\"example.com\"}");
            var created = await client.CreateSubscriptionDomain(new ApiCreateSubscriptionDomainModel { Name = "example.com" });
            Assert.Equal("/api/subscriptionDomains/", server.Requests[0].Url);
            Assert.Equal("{\"Name\":\"example.com\"}", server.Requests[0].Body);
            Assert.Equal("sd1", created.Id);

            await client.UpdateSubscriptionDomain("sd1", new ApiUpdateSubscriptionDomainModel { IsVerified = true });
            Assert.Equal("PUT", server.Requests[1].Method);
            Assert.Equal("/api/subscriptiondomains/sd1/", server.Requests[1].Url);

            server.Answer(409, "Conflict", "in use");
            var error = await Assert.ThrowsAsync<IdentityException>(() => client.DeleteFederatedDomain("c2", "sd1"));
            Assert.Equal("/api/federatedDomains/c2/sd1/", server.Requests[2].Url);
            Assert.Equal(HttpStatusCode.Conflict, error.StatusCode);
        }

        [Fact]
        public async Task Pings_ReadTheServiceAnswer()
        {
            server.Answer(200, "OK", "false");
            Assert.False(await client.GetForestProviderPing("f1", IdentityProvider.AZUREAD));
            Assert.Equal("/api/forests/f1/providers/AZUREAD/ping/", server.Requests[0].Url);

            server.Answer(200, "OK", "{\"Items\":{\"AD\":true,\"CAS\":false}}");
            var pings = await client.GetProviderPings();
            Assert.Equal("/api/providers/ping/", server.Requests[1].Url);
            Assert.False(pings.Items["CAS"]);

            server.Answer(503, "Unavailable", "");
            await Assert.ThrowsAsync<IdentityException>(() => client.GetPing(IdentityProvider.AD));
        }

        [Fact]
        public void IdentityException_SurvivesSerialization()
        {
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, new IdentityException("Gone", "detail", HttpStatusCode.Gone));
                stream.Position = 0;
                var copy = (IdentityException)formatter.Deserialize(stream);
                Assert.Equal("Gone", copy.Message);
                Assert.Equal("detail", copy.Detail);
                Assert.Equal(HttpStatusCode.Gone, copy.StatusCode);
            }
        }
    }
}
