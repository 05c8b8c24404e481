/*
 * Patch operation kinds numbered from 0: Add 0, Remove 1, Replace 2.
 */
namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    public enum AclStorePatchOperation
    {
        Add = 0,
        Remove,
        Replace
    }
}
