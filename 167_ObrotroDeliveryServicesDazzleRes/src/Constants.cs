/*
 * Media type strings for the subscription XML payloads and namespace URIs. The subscription DTOs
 * use DazzleSubscriptionsNamespace as their XmlRoot namespace.
 */
using Obrotro.DeliveryServices.ResourcesCommon.Contract;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    /// <summary>
    /// Because these are const, their values are compiled into calling code, so callers must be
    /// rebuilt after a value changes.
    /// </summary>
    public static class Constants
    {
        public const string SubscriptionMimetype = "application/vnd.obrotro.subscription+xml";

        public const string SubscriptionUpdateMimetype = "application/vnd.obrotro.subscriptionupdate+xml";

        public const string SubscriptionResultMimetype = "application/vnd.obrotro.subscriptionresult+xml";

        public const string SubscriptionConflictMimetype = "application/vnd.obrotro.subscriptionconflict+xml";

        public const string SubscriptionsMimetype = "application/vnd.obrotro.subscriptions+xml";

        public const string DazzleSubscriptionsNamespace = "http://obrotro.com/delivery-services/2-0/subscriptions";

        public const string DazzleEndpointsNamespace = "http://obrotro.com/dazzleservices/1-0/endpoints";
    }
}
