/*
 * Pairs the resulting subscription record with the properties meant for the client; neither may be
 * null, and only this constructor sets them.
 */
using System;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;

namespace Obrotro.DeliveryServices.DazzleResources.Workflow
{
    public class SubscriptionResult
    {
        /// <summary>
        /// Throws ArgumentNullException naming the null parameter. Callers with nothing for the
        /// client pass an empty SubscriptionProperties, as the default adaptor does.
        /// </summary>
        public SubscriptionResult(SubscriptionInfo subscription, SubscriptionProperties clientProperties)
        {
            if (subscription == null)
            {
                throw new ArgumentNullException("subscription");
            }

            if (clientProperties == null)
            {
                throw new ArgumentNullException("clientProperties");
            }

            Subscription = subscription;
            ClientProperties = clientProperties;
        }

        public SubscriptionInfo Subscription { get; private set; }

        public SubscriptionProperties ClientProperties { get; private set; }
    }
}
