/*
 * Produces an IAGClient for an endpoint address and is resolved through service location.
 */
using System;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Client
{
    public interface IAGClientFactory
    {
        IAGClient GetClient(Uri url);
    }
}
