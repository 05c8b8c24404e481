using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Obrotro.CloudServices.Identity.Api;
using Xunit;

namespace Cloud.Tests.IdentityApi
{
    public class ObrotroCloudServicesIdentityApiTests
    {
        [Fact]
        public void EnumerationRequest_EnsureDefaults_FillsOnlyWhatIsMissing()
        {
            var request = new EntityEnumerationRequest { Provider = "AD" };
            request.EnsureDefaults();
            var options = Assert.IsType<RequestQueryOptions>(request.QueryOptions);
            Assert.Equal(100, options.Take);
            Assert.Equal(0, options.Skip);
            Assert.True(options.Recursive);
            Assert.Equal("", options.Filter);
            Assert.Equal("Security", request.GroupCategory);
            Assert.Equal("All", request.GroupScope);

            var given = new FilterOptions { Take = 5 };
            var kept = new EntityEnumerationRequest { GroupCategory = "Distribution", GroupScope = "Universal", QueryOptions = given };
            kept.EnsureDefaults();
            Assert.Same(given, kept.QueryOptions);
            Assert.Equal("Distribution", kept.GroupCategory);
            Assert.Equal("Universal", kept.GroupScope);

            // Group members requests fill the group fields only.
            var members = new EntityGroupMembersRequest();
            members.EnsureDefaults();
            Assert.Null(members.QueryOptions);
            Assert.Equal("Security", members.GroupCategory);
        }

        [Fact]
        public void UserSearchOptions_DefaultsAndQueryText()
        {
            var options = new RequestQueryOptions { GroupScope = "Global" };
            options.EnsureUsersSearchDefaults();
            Assert.Equal("filter=&skip=0&take=100&container=&recursive=True&searchType=null&groupCategory=Security&groupScope=Global",
                options.ToString());

            options.SearchType = SearchType.GroupSearch;
            options.Filter = null;
            Assert.Contains("filter=&", options.ToString());
            Assert.Contains("&searchType=GroupSearch&", options.ToString());
            Assert.Equal("filter=sw adm&skip=0&take=10&container=OU=MyUsers,DC=example,DC=com&recursive=True", FilterOptions.Sample.ToString());
        }

        [Fact]
        public void EntityRequest_Text_ListsRequestedAttributes()
        {
            var request = new EntityRequest
            {
                Provider = "AD",
                EntityAttributes = new RequestEntityAttributes { Attributes = new List<string> { "displayName", "@mail", "userAccountControl" } }
            };
            Assert.StartsWith("Provider='AD',GroupCategory=''", request.ToString());
            Assert.EndsWith("EntityAttributes={displayName,@mail,userAccountControl}", request.ToString());
            Assert.EndsWith("EntityAttributes={}", new EntityRequest().ToString());
            Assert.Contains("',QueryOptions={filter=", new EntityEnumerationRequest { QueryOptions = new FilterOptions() }.ToString());
        }

        [Fact]
        public void ExpandoSets_AreFoundWithoutRegardToCase()
        {
            Assert.Contains("IsAccountEnabled", EntityProperties.ExpandoProperties["+USERV1"]);
            Assert.Equal(new[] { "GroupScope", "GroupCategory" }, EntityProperties.ExpandoProperties[EntityProperties.ExpoGroup]);
            Assert.Contains("title", EntityProperties.ExpandoProperties["+UserEx"]);
            Assert.False(EntityProperties.ExpandoProperties.ContainsKey("+user"));
        }

        [Fact]
        public void CreateRequests_RequireAdminForComputersOnly()
        {
            var computer = new ApiCreateDomainComputerRequest { Name = "C1", Provider = "AD", PasswordKey = "k" };
            var failed = Validate(computer);
            Assert.Equal(new[] { "Admin", "AdminPasswordKey" }, failed.OrderBy(n => n));

            Assert.Empty(Validate(new ApiCreateDomainContainerRequest { Name = "OU1", Provider = "AD" }));
            Assert.Equal(new[] { "Name" }, Validate(new ApiCreateDomainGroupRequest { Provider = "AD", Name = " " }));
        }

        private static IEnumerable<string> Validate(object model)
        {
            var results = new List<ValidationResult>();
            Validator.TryValidateObject(model, new ValidationContext(model), results, true);
            return results.SelectMany(r => r.MemberNames).ToList();
        }
    }
}
