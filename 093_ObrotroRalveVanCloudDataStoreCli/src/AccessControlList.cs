/*
 * Carries one ACL entry: an identity string, an ACL type and permissions kept as raw JSON.
 */
namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    using Newtonsoft.Json.Linq;

    public class AccessControlList
    {
        public string Identity { get; set; }

        public DataStoreAclType Type { get; set; }
        public JToken Permissions { get; set; }
    }

}
