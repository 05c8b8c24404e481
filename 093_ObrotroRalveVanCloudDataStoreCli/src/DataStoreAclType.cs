/*
 * ACL owner kinds numbered from 0, with None as the default value.
 */
namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    public enum DataStoreAclType
    {
        None = 0,
        Customer,
        Service,
        User
    }
}
