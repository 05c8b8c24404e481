/*
 * Keeps the roaming accounts and finds the account linked to a store service.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFrontConfiguration;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System;

namespace Obrotro.StoreFront.Model.Roaming
{
    /// <summary>
    /// Called Accounts to cover aggregate roaming.
    /// </summary>
    public class Accounts : List<Account>, IConfigObject
    {
        public Accounts Clone()
        {
            var accountsClone = new Accounts();
            // Each account is cloned in list order, so the copy shares no account objects with the
            // original.
            ForEach((acc) => { accountsClone.Add(acc.Clone()); });
            
            return accountsClone;
        }

        public Account GetAccountForStore(StoreService storeService)
        {
            // Returns the first match in list order, or null when no account refers to the
            // service.
            return this.FirstOrDefault(record => IsAccountForService(record, storeService));
        }

        private bool IsAccountForService(Account account, StoreService storeService)
        {
            // An annotated record matches when its ServiceRef equals the store's ServiceRef,
            // either as it stands or as written through the VPN account format constant. The
            // comparison is case-sensitive.
            return account.AnnotatedServiceRecords.Any(ann => ann.ServiceRef.Equals(String.Format(StringFormatConstants.Roaming.ServiceRecordVpnAccountFormat, storeService.ServiceRef)) || ann.ServiceRef.Equals(storeService.ServiceRef));
        }
    }
}
