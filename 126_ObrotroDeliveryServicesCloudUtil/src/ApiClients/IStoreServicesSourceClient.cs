/*
 * Contract for fetching a resources document or an image from an absolute URI, each call taking an
 * optional token and a list of headers to send; Dispose is declared on the interface itself rather
 * than through IDisposable.
 */
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.HttpClients;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients
{
    public interface IStoreServicesSourceClient
    {
        Task<ResourcesDto> GetResourcesAsync(string uri, string token, List<KeyValuePair<string, string>> headers);
        Task<Image> LoadImageAsync(string uri, string token, List<KeyValuePair<string, string>> headers);
        void Dispose();
    }
}
