using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client
{
    /// <summary>
    /// SubscriptionsSynchroniserClientProxy
    /// </summary>
    public class SubscriptionsSynchroniserClientProxy : ClientBase<ISubscriptionsSynchronise>, ISubscriptionsSynchronise
    {
        /// <summary>
        /// 1 GB, 1024 * 1024 * 1024 = 1073741824 bytes
        /// </summary>
        public const long MaxReceivedMessageSize = 1073741824;

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionsSynchroniserClientProxy" /> class.
        /// </summary>
        public SubscriptionsSynchroniserClientProxy()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionsSynchroniserClientProxy" /> class.
        /// </summary>
        /// <param name="binding">The binding.</param>
        /// <param name="endpointAddress">The endpoint address.</param>
        public SubscriptionsSynchroniserClientProxy(Binding binding, EndpointAddress endpointAddress)
            : base(binding, endpointAddress)
        {
            // Only a NetTcpBinding gets the 1 GB receive limit. Other bindings keep whatever limit
            // they were built with.
            var netTcpBinding = binding as NetTcpBinding;

            if (netTcpBinding != null)
            {
                // The binding instance is changed in place, so any other holder of the same
                // instance also sees the new limit.
                netTcpBinding.MaxReceivedMessageSize = MaxReceivedMessageSize;
            }
        }

        /// <summary>
        /// Gets the subscription ids of subscriptions that have been updated after <param name="updatedSince"/>.
        /// </summary>
        /// <param name="updatedSince">utc date-time</param>
        /// <param name="storeName">Store Name</param>
        /// <returns>list of subscription ids</returns>
        public System.IO.Stream GetChangedSubscriptionKeys(DateTime updatedSince, string storeName)
        {
            // The call runs synchronously on the channel. Service faults reach the caller as
            // FaultException, and transport failures as communication exceptions.
            return Channel.GetChangedSubscriptionKeys(updatedSince, storeName);
        }

        /// <summary>
        /// Gets the subscriptions.
        /// </summary>
        /// <param name="subscriptionKeys">The subscription keys.</param>
        /// <param name="storeName">Store Name</param>
        /// <returns>
        /// Subscription Infomation for the specified subscription keys
        /// </returns>
        public IList<SubscriptionInfoWithUserName> GetSubscriptions(IList<string> subscriptionKeys, string storeName)
        {
            return Channel.GetSubscriptions(subscriptionKeys, storeName);
        }

        /// <summary>
        /// Notifies the subscriptions synchronisation start.
        /// </summary>
        public void NotifySynchronisationStart()
        {
            Channel.NotifySynchronisationStart();
        }
    }
}
