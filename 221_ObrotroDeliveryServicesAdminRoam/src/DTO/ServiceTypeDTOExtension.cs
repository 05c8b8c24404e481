using Obrotro.DeliveryServices.ServiceRecords.Configuration;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
    public static class ServiceTypeDTOExtension
    {
        /// <summary>
        /// ServiceType.Store maps to "store"; every other value maps to its enum name, as ToString
        /// gives it.
        /// </summary>
        public static string ToDTOString(this ServiceType serviceType)
        {
            string serviceName = "store";
            switch (serviceType)
            {
                case ServiceType.Store:
                    break;
                default:
                    serviceName = serviceType.ToString();
                    break;
            }
            return serviceName;
        }
    }
}
