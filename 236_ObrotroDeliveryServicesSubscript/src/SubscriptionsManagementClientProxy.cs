/*
 * Implements the service contract as a thin WCF client. Each method forwards its arguments
 * unchanged to the matching operation on the channel that ClientBase builds from the binding and
 * address, and returns what the service returns. It keeps no state of its own and adds no error
 * handling, so faults and communication errors reach the caller. The caller handles closing and
 * aborting the proxy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.SubscriptionsManagement.Contract;

namespace Obrotro.DeliveryServices.SubscriptionsManagement.Client
{
    public class SubscriptionsManagementClientProxy : ClientBase<ISubscriptionsManagement>, ISubscriptionsManagement
    {
        /// <summary>
        /// Leaves the binding and address to ClientBase, which then reads the endpoint for this
        /// contract from application configuration.
        /// </summary>
        public SubscriptionsManagementClientProxy()
        {
        }

        public SubscriptionsManagementClientProxy(Binding binding, EndpointAddress endpointAddress)
            : base(binding, endpointAddress)
        {
        }

        public int GetSubscriptionsCount(string storeServiceRef)
        {
            return Channel.GetSubscriptionsCount(storeServiceRef);
        }

        public int GetUpdatedSubscriptionsCount(string storeServiceRef, DateTime updatedSince)
        {
            return Channel.GetUpdatedSubscriptionsCount(storeServiceRef, updatedSince);
        }

        public Stream GetAllSubscriptionsKeys(string storeServiceRef)
        {
            // Hands back the service's stream as it is; the caller must read and dispose it.
            return Channel.GetAllSubscriptionsKeys(storeServiceRef);
        }

        public Stream GetUpdatedSubscriptionsKeys(string storeServiceRef, DateTime updatedSince)
        {
            return Channel.GetUpdatedSubscriptionsKeys(storeServiceRef, updatedSince);
        }

        public IList<SubscriptionInfoWithUserName> GetSubscriptionsByKeys(string storeServiceRef, IList<string> subscriptionsKeys)
        {
            return Channel.GetSubscriptionsByKeys(storeServiceRef, subscriptionsKeys);
        }

        public void AddOrUpdateSubscriptions(string storeServiceRef, IList<SubscriptionInfoWithUserName> subscriptions)
        {
            Channel.AddOrUpdateSubscriptions(storeServiceRef, subscriptions);
        }

        public void MarkSubscriptionsDeleted(string storeServiceRef)
        {
            Channel.MarkSubscriptionsDeleted(storeServiceRef);
        }
    }
}
