/*
 * Permission kinds are numbered in declaration order starting from 0, so Read is 0 and Write is 1.
 * Reordering the members changes their numeric values.
 */
namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    public enum AclPermission
    {
        Read = 0,
        Write,
        Delete,
        Flush,
        Create,
        Remove,
        Update,
        Clear,
        Enumerate,
        Search,
        Associate,
        Dissociate,
        Enqueue,
        Dequeue,
        Lease,
        Alias_Read,
        Alias_Create,
        Alias_Remove,
        Alias_Enumeration,
        Setting_Read,
        Setting_Write,
        Setting_Remove
    }
}
