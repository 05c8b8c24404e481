using com.obrotro.wing.core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Repositories
{
    /// <summary>
    /// Store service icon repository interface
    /// </summary>
    public interface IStoreServiceIconRepository
    {
        /// <summary>
        /// Retrieves the resource icons.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <param name="context">wing context</param>
        void GetResourceIcons(Resource resource, Context context);

        /// <summary>
        /// Asynchronously retrieve the resource icons
        /// </summary>
        /// <param name="resource"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        Task GetResourceIconsAsync(Resource resource, Context context);

        /// <summary>
        /// Retrieve the icons in parallel for a list of WING resources
        /// </summary>
        /// <param name="resources">The resources.</param>
        /// <param name="context">wing context</param>
        void GetResourcesIcons(List<Resource> resources, Context context);

        /// <summary>
        /// Asynchronously retrieve the icons in parallel for a list of WING resources
        /// </summary>
        /// <param name="resources"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        Task GetResourcesIconsAsync(List<Resource> resources, Context context);
    }
}
