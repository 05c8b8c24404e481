/*
 * Defines the WCF contracts that replication nodes use to exchange synchronisation notifications
 * and setting entries. Each contract names itself as its callback contract, so both ends of a
 * duplex channel use the same operations. Every operation is one-way, so a reply travels as a
 * separate call and never as a return value. The syncId Guid carried by the request, response and
 * content operations lets the calls of one exchange be matched.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Replication
{
    /// <summary>
    /// Handlers of this delegate receive the notification arguments carried by
    /// NotifySynchronisationStateChange.
    /// </summary>
    public delegate void NotificationEventHandler(object sender, SynchronisationNotificationEventArgs e);
}

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Replication.Service
{
    [ServiceContract(Namespace = "http://Obrotro/Obrotro-Subscriptions-Synchroniser-Notificaion/ReplicationService", CallbackContract = typeof(ISyncNotifyReplicationService))]
    public interface ISyncNotifyReplicationService
    {
        [OperationContract(IsOneWay = true)]
        void NotifySynchronisationStateChange(SynchronisationNotificationEventArgs notification);
    }

    [ServiceContract(Namespace = "http://Obrotro/Obrotro-Subscriptions-Synchroniser/ReplicationService", CallbackContract = typeof(ISyncReplicationService))]
    public interface ISyncReplicationService
    {
        [OperationContract(IsOneWay = true)]
        void Update(string key, SettingEntry settingEntry);

        [OperationContract(IsOneWay = true)]
        void RequestSyncSettingEntryInfo(Guid syncId);

        [OperationContract(IsOneWay = true)]
        void SyncSettingEntryInfoResponse(Guid syncId, List<SettingEntryInfo> keyInfo);

        /// <summary>
        /// finalRequest and finalResponse mark the last message of a content exchange that spans
        /// several calls.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ContentRequest(Guid syncId, List<string> keys, bool finalRequest);

        [OperationContract(IsOneWay = true)]
        void ContentResponse(Guid syncId, List<ReplicationMessage> entries, bool finalResponse);
    }
}
