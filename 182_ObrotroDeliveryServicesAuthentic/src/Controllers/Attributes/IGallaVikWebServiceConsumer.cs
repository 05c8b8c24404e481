/*
 * Lets a consumer be given the GallaVik web service used for access lookups and read the provider
 * it works with.
 */
using Obrotro.DeliveryServices.Authentication.GallaVik.Client;
using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Controllers.Attributes
{
    public interface IGallaVikWebServiceConsumer
    {
        IGallaVikWebService GallaVikWebService { get; set; }

        IGallaVikProvider Provider { get; }
    }
}
