using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Obrotro.DeliveryServices.SubscriptionsStore.Replication.Service
{
    /// <summary>
    /// The contract is its own callback contract, so the peers on both ends expose the same one-way
    /// operations to each other.
    /// </summary>
    [ServiceContract(Namespace = "http://Obrotro/SubscriptionsStore/ReplicationService", CallbackContract = typeof(IReplicationService))]
    public interface IReplicationService
    {
        /// <summary>
        /// Fire and forget version of IReplicatedPersistentDictionaryService.Update
        /// Replicates a single item
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Update(string key, SubscriptionEntry subscriptionInfo);

        /// <summary>
        /// Fire and forget version of IReplicatedPersistentDictionaryService.UpdateMany
        /// Replicates multiple items
        /// </summary>
        /// Avoid overhead of multiple calls
        [OperationContract(IsOneWay = true)]
        void UpdateMany(List<string> keys, List<SubscriptionEntry> subscriptionInfos);

        /// <summary>
        /// Fire and forget version of IReplicatedPersistentDictionaryService.RequestSyncId
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RequestSubscriptionEntryInfo(Guid syncId);

        /// <summary>
        /// Fire and forget version of IReplicatedPersistentDictionaryService.RespondRequestSyncId
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SubscriptionEntryInfoResponse(Guid syncId, List<SubscriptionEntryInfo> keyInfo);

        /// <summary>
        /// Fire and forget version of IReplicatedPersistentDictionaryService.RequestContent
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ContentRequest(Guid syncId, List<string> keys, bool finalRequest);

        /// <summary>
        /// Fire and forget version of IReplicatedPersistentDictionaryService.RespondRequestContent
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ContentResponse(Guid syncId, List<ReplicationMessage> entries, bool finalResponse);
    }
}
