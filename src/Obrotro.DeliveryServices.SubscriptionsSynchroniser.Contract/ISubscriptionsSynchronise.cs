// The suite's ISubscriptionsSynchronise (Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract, held by no part):
// the operations that 237's SubscriptionsSynchronisationService offers and 070's client proxy calls.
namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.ServiceModel;

    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;

    /// <summary>
    /// A remote server group's synchroniser: the keys of a store's subscriptions changed since a time (a stream with one
    /// key a line), the subscriptions of given keys, and a request to start a synchronisation run.
    /// </summary>
    [ServiceContract(Namespace = "http://Obrotro/DeliveryServices/SubscriptionsSynchroniser/")]
    public interface ISubscriptionsSynchronise
    {
        [OperationContract]
        Stream GetChangedSubscriptionKeys(DateTime updatedSince, string storeName);

        [OperationContract]
        IList<SubscriptionInfoWithUserName> GetSubscriptions(IList<string> subscriptionKeys, string storeName);

        [OperationContract]
        void NotifySynchronisationStart();
    }
}
