/*
 * Reports whether the store is configured as anonymous, treating an absent resources service
 * section or an unset AnonymousStore value as not anonymous.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Utilities
{
    using Configuration;
    using Diagnostics;
    using ServiceLocator;

    public static class StoreAnonymousUtilities
    {
        public static bool IsAnonymous()
        {
            var resourceServiceSection = ServiceLocation.GetInstanceOrDefault<ResourcesServiceSection>();
            return resourceServiceSection?.AnonymousStore ?? false;
        }
    }
}
