/*
 * Loads the resourcesService configuration section and returns it unchanged. Create adds no
 * parsing or defaults beyond what GetConfigurationSection returns.
 */
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Manager
{
    public class ResourceServiceConfigurationParser : AbstractBaseConfigurationParser<ResourcesServiceSection>
    {
        public static readonly string DefaultSectionName = "obrotro.deliveryservices/resourcesService";

        public ResourceServiceConfigurationParser()
            : base(DefaultSectionName)
        {
        }

        public ResourcesServiceSection Create()
        {
            return GetConfigurationSection();
        }
    }
}
