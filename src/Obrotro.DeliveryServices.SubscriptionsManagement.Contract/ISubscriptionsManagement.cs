// The suite's ISubscriptionsManagement (Obrotro.DeliveryServices.SubscriptionsManagement.Contract, held by no part):
// the operations that 141's SubscriptionManagementService offers and 236's client proxy calls.
namespace Obrotro.DeliveryServices.SubscriptionsManagement.Contract
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.ServiceModel;

    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;

    /// <summary>
    /// Administrative access to a store's subscriptions, each call naming the store service by its reference.
    /// Key lists come back as streams with one key a line.
    /// </summary>
    [ServiceContract(Namespace = "http://localhost/Obrotro/DeliveryServices/SubscriptionsManagement/")]
    public interface ISubscriptionsManagement
    {
        [OperationContract]
        int GetSubscriptionsCount(string storeServiceRef);

        [OperationContract]
        int GetUpdatedSubscriptionsCount(string storeServiceRef, DateTime updatedSince);

        [OperationContract]
        Stream GetAllSubscriptionsKeys(string storeServiceRef);

        [OperationContract]
        Stream GetUpdatedSubscriptionsKeys(string storeServiceRef, DateTime updatedSince);

        [OperationContract]
        IList<SubscriptionInfoWithUserName> GetSubscriptionsByKeys(string storeServiceRef, IList<string> subscriptionsKeys);

        [OperationContract]
        void AddOrUpdateSubscriptions(string storeServiceRef, IList<SubscriptionInfoWithUserName> subscriptions);

        [OperationContract]
        void MarkSubscriptionsDeleted(string storeServiceRef);
    }
}
