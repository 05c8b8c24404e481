/*
 * Bundles application pool and user account records. Both lists start empty, so callers can add to
 * them without null checks.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    public class AccountsForReplication
    {
        public AccountsForReplication()
        {
            ApplicationPools = new List<AppPoolInfo>();
            UserAccounts = new List<AccountInfo>();
        }

        public List<AppPoolInfo> ApplicationPools { get; set; }

        public List<AccountInfo> UserAccounts { get; set; } 
    }
}
