using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Models;

namespace Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource
{
    /// <summary>
    /// The store services resource client interface
    /// </summary>
    public interface IStoreServicesResourceClient
    {
        /// <summary>
        /// Get the list of resources, either published or unpublished
        /// </summary>
        /// <param name="serviceUrl"></param>
        /// <param name="token"></param>
        /// <param name="fullEnumeration"></param>
        /// <param name="extraHeaders"></param>
        /// <param name="clientAddress"></param>
        /// <param name="clientName"></param>
        /// <returns>The list of resources (resource surrogates)</returns>
        AuthenticatedResource<ResourcesDto> GetResources(string serviceUrl, string token, bool fullEnumeration, Dictionary<string, string> extraHeaders, string clientAddress, string clientName);

        /// <summary>
        /// Asynchronously get the list of resources, either published or unpublished
        /// </summary>
        /// <param name="serviceUrl"></param>
        /// <param name="token"></param>
        /// <param name="fullEnumeration"></param>
        /// <param name="extraHeaders"></param>
        /// <param name="clientAddress"></param>
        /// <param name="clientName"></param>
        /// <returns>The list of resources  (resource surrogates)</returns>
        Task<AuthenticatedResource<ResourcesDto>> GetResourcesAsync(string serviceUrl, string token, bool fullEnumeration, Dictionary<string, string> extraHeaders, string clientAddress, string clientName);

        /// <summary>
        /// Gets the PNG image.
        /// </summary>
        /// <param name="serviceUrl">the url to access the resource.</param>
        /// <param name="token">The token.</param>
        /// <param name="size">The size.</param>
        /// <param name="extraHeaders"></param>
        /// <param name="clientAddress"></param>
        /// <param name="clientName"></param>
        /// <returns>The image.</returns>
        AuthenticatedResource<Image> GetPngImage(string serviceUrl, string token, int size, Dictionary<string, string> extraHeaders, string clientAddress, string clientName);

        /// <summary>
        /// Gets the PNG image data.
        /// </summary>
        /// <param name="serviceUrl">the url to access the resource.</param>
        /// <param name="token">The token.</param>
        /// <param name="size">The size.</param>
        /// <param name="extraHeaders"></param>
        /// <param name="clientAddress"></param>
        /// <param name="clientName"></param>
        /// <returns>The data in PNG (binary) format.</returns>
        AuthenticatedResource<byte[]> GetPngImageData(string serviceUrl, string token, int size, Dictionary<string, string> extraHeaders, string clientAddress, string clientName);

        /// <summary>
        /// Gets the PNG image asynchronous.
        /// </summary>
        /// <param name="serviceUrl">the url to access the resource.</param>
        /// <param name="token">The token.</param>
        /// <param name="size">The size.</param>
        /// <param name="extraHeaders"></param>
        /// <param name="clientAddress"></param>
        /// <param name="clientName"></param>
        /// <returns>The image.</returns>
        Task<AuthenticatedResource<Image>> GetPngImageAsync(string serviceUrl, string token, int size, Dictionary<string, string> extraHeaders, string clientAddress, string clientName);

        /// <summary>
        /// Gets the PNG image data asynchronous.
        /// </summary>
        /// <param name="serviceUrl">the url to access the resource.</param>
        /// <param name="token">The token.</param>
        /// <param name="size">The size.</param>
        /// <param name="extraHeaders"></param>
        /// <param name="clientAddress"></param>
        /// <param name="clientName"></param>
        /// <returns>The image bytes.</returns>
        Task<AuthenticatedResource<byte[]>> GetPngImageDataAsync(string serviceUrl, string token, int size, Dictionary<string, string> extraHeaders, string clientAddress, string clientName);
    }
}
