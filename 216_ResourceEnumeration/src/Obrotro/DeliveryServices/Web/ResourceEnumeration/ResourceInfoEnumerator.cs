/*
 * Fetches resources from a ResourcesClient and converts the returned DTOs with
 * ResourceDtoConverter. Both methods hand the service URL, token, extra headers and client details
 * straight to the client and pass its challenge out to the caller. When the client returns no DTO
 * the result is null and nothing is converted, so callers must check the challenge and the null
 * result.
 */
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServicesClients.Resources;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServices.Web.ResourceEnumeration
{
  using System.Collections.Generic;

  public class ResourceInfoEnumerator
  {
    private readonly ResourcesClient resourcesClient;

    public ResourceInfoEnumerator(ResourcesClient resourcesClient)
    {
      this.resourcesClient = resourcesClient;
    }
    /// <summary>
    /// fullEnumeration goes to the client unchanged; its effect on the response depends on the
    /// client.
    /// </summary>
    public ResourcesInfo GetResources(string serviceUrl,
                                      string token,
                                      bool fullEnumeration,
                                      Dictionary<string, string> extraHeaders,
                                      string clientAddress,
                                      string clientName,
                                      out ObneZoChallenge challenge)
    {
      var resourcesDto = resourcesClient.GetResources(serviceUrl, token, fullEnumeration, extraHeaders, clientAddress, clientName, out challenge);
      // A null DTO yields null; otherwise the whole list is converted, including the subscriptions
      // status default.
      return resourcesDto != null ? ResourceDtoConverter.ConvertResources(resourcesDto) : null;
    }

    public ResourceInfo GetResourceDetails(string serviceUrl, string token, Dictionary<string, string> extraHeaders, string clientAddress, string clientName, out ObneZoChallenge challenge)
    {
      var resourcesDto = resourcesClient.GetResourceDetails(serviceUrl, token, extraHeaders, clientAddress, clientName, out challenge);
      // Converts one resource with the same rules used for each entry of a full enumeration.
      return resourcesDto != null ? ResourceDtoConverter.ConvertSingleResource(resourcesDto) : null;
    }
  }
}
