// The suite's IRemoteSubscriptionsManager (Obrotro.DeliveryServices.SubscriptionsStore.Contract, held by no part):
// the operations that 273's SubscriptionStoreServiceService offers and 263's client proxy calls.
namespace Obrotro.DeliveryServices.SubscriptionsStore.Contract
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.ServiceModel;

    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;

    /// <summary>
    /// Remote access to one store's subscriptions, with the bulk members used to migrate them.
    /// Key lists come back as streams with one key a line.
    /// </summary>
    [ServiceContract(Namespace = "http://localhost/Obrotro/DeliveryServices/SubscriptionsStore/")]
    public interface IRemoteSubscriptionsManager
    {
        [OperationContract]
        void SaveChanges();

        [OperationContract]
        IList<SubscriptionInfo> GetSubscriptions(UserData userData);

        [OperationContract]
        IList<SubscriptionInfo> GetSubscriptionsById(IEnumerable<string> subscriptionIds);

        [OperationContract]
        SubscriptionInfo GetSubscription(UserData userData, string resourceId);

        [OperationContract]
        SubscriptionInfo AddSubscription(UserData userData, string resourceId, string status, SubscriptionProperties properties);

        [OperationContract]
        OperationResult RemoveSubscription(UserData userData, string resourceId);

        [OperationContract]
        OperationResult UpdateSubscription(UserData userData, string resourceId, SubscriptionUpdateData updateData);

        [OperationContract]
        OperationResult UpdateSubscriptionById(string subscriptionId, SubscriptionUpdateData updateData);

        [OperationContract]
        void AddOrUpdateSubscriptions(IList<SubscriptionInfoWithUserName> subscriptions);

        [OperationContract]
        void MarkSubscriptionsDeleted();

        [OperationContract]
        int GetSubscriptionsCount();

        [OperationContract]
        Stream GetAllSubscriptionsKeys();

        [OperationContract]
        Stream GetAllSubscriptionsKeysUpdatedSince(DateTime lastUpdated);

        [OperationContract]
        IList<SubscriptionInfoWithUserName> GetSubscriptionsByKeys(IList<string> subscriptionKeys);
    }
}
