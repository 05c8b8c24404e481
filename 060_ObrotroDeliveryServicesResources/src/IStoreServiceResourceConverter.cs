using com.obrotro.wing.core;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource
{
    /// <summary>
    /// The Store Services Source resource converter interface
    /// </summary>
    public interface IStoreServiceResourceConverter
    {
        /// <summary>
        /// Convert a list of resource from Store Services after deserialized into DTO to WING formatted resources
        /// </summary>
        /// <param name="publishedAppsAndDocs">list of resource dto</param>
        /// <param name="env">WING context</param>
        /// <param name="requiredResourceTypes">resource types, null means retrieve all</param>
        /// <returns></returns>
        List<Resource> BuildAppAndDocResources(List<ResourceDto> publishedAppsAndDocs, Context env, HashSet<string> requiredResourceTypes);
    }
}
