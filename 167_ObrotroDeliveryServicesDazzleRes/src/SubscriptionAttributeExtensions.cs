/*
 * Reads and writes the subscriptions status in a ResourcesDto attribute table under the key
 * subscriptionsstatus. BaseSubscriptionXmlComponent registers its enum attribute handler under
 * that same key.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;

namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    public static class SubscriptionAttributeExtensions
    {
        public static readonly string StatusAttribute = "subscriptionsstatus";

        public static SubscriptionsStatusDto? GetSubscriptionsStatus(this ResourcesDto resourcesDto)
        {
            return (SubscriptionsStatusDto?)resourcesDto.Attributes.GetOrDefault(StatusAttribute);
        }

        public static void SetSubscriptionsStatus(this ResourcesDto resourcesDto, SubscriptionsStatusDto? value)
        {
            resourcesDto.Attributes[StatusAttribute] = value;
        }
    }
}
