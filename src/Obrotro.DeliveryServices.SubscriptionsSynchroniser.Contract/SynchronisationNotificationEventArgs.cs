// The suite's SynchronisationNotificationEventArgs (Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract, held by
// no part): the notification a synchroniser sends its server group's peers, and what they receive.
namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract
{
    using System;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://Obrotro/DeliveryServices/SubscriptionsSynchroniser/")]
    public class SynchronisationNotificationEventArgs : EventArgs
    {
        public enum NotificationType
        {
            /// <summary>
            /// A member of the server group is starting a synchronisation run.
            /// </summary>
            NotifyCluster
        }

        public SynchronisationNotificationEventArgs(NotificationType notification, string hostname)
        {
            Notification = notification;
            Hostname = hostname;
        }

        [DataMember]
        public NotificationType Notification { get; private set; }

        /// <summary>
        /// The server that sent the notification.
        /// </summary>
        [DataMember]
        public string Hostname { get; private set; }
    }
}
