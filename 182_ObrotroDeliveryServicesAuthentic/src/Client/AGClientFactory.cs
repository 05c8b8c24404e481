/*
 * Builds a fresh AGClient bound to the given web service address per call.
 */
using System;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Client
{
    public class AGClientFactory : IAGClientFactory
    {
        public IAGClient GetClient(Uri url)
        {
            return new AGClient(url);
        }
    }
}
