/*
 * Holds the service records and picks out those that belong to a store service.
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
    /// Called ServiceRecords as it's part of aggregate roaming.
    /// </summary>
    public class ServiceRecords : List<ServiceRecord>, IConfigObject
    {
        public ServiceRecords Clone()
        {
            var clonedSrs = new ServiceRecords();
            ForEach((sr) => { clonedSrs.Add(sr.Clone()); });
            
            return clonedSrs;
        }

        public List<ServiceRecord> GetServiceRecordsForStore(StoreService storeService)
        {
            // Keeps list order and returns an empty list when no record matches.
            return this.Where(sr => IsRecordForService(sr, storeService)).ToList();
        }

        private bool IsRecordForService(ServiceRecord serviceRecord, StoreService storeService)
        {
            // Same rule that Accounts applies to accounts: a record belongs to the store when its
            // ServiceRef equals the store's ServiceRef, as it stands or through the VPN account
            // format. The comparison is case-sensitive.
            return serviceRecord.ServiceRef.Equals(string.Format(StringFormatConstants.Roaming.ServiceRecordVpnAccountFormat, storeService.ServiceRef)) || serviceRecord.ServiceRef.Equals(storeService.ServiceRef);
        }
    }
}
