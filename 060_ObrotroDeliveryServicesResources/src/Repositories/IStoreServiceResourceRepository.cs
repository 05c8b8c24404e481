using System.Collections.Generic;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Repositories
{
    /// <summary>
    /// Store serivce resource repository interface
    /// </summary>
    public interface IStoreServiceResourceRepository
    {
        /// <summary>
        /// Retrieves the Dtos of resources(applications and content)
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>List of resource dtos</returns>
        List<ResourceDto> GetResourceDtos(Context context);

        /// <summary>
        /// Asynchronously retrieve the list of resource dtos
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        Task<List<ResourceDto>> GetResourceDtosAsync(Context context);
    }
}
