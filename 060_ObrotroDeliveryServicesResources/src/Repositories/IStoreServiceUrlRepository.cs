using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Repositories
{
    /// <summary>
    /// Store services url repository interface for retrieving
    /// all the unique unmodified urls used to access a resource on store services
    /// </summary>
    public interface IStoreServiceUrlRepository
    {
        /// <summary>
        /// surrogate resource enumeration request uri
        /// </summary>
        /// <returns></returns>
        string GetResourceEnumerationUrl();

        /// <summary>
        /// surrogate resource uri to access this store service resource
        /// </summary>
        /// <param name="imageUrl"></param>
        /// <returns></returns>
        string GetResourceImageUrl(string imageUrl);

        /// <summary>
        /// absolute uri to access the desired resource (in this case it could be a content link or an application prelaunch uri).
        /// </summary>
        /// <param name="preLaunchUrl"></param>
        /// <returns></returns>
        string GetPreLaunchUrl(string preLaunchUrl);

        /// <summary>
        /// client address for communicating with URL repository
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        string GetClientAddress(Context context);
    }
}
