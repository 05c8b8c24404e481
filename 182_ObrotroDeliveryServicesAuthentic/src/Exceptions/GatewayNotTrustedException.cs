/*
 * Thrown by FindGateway when a request's gateway cannot be detected.
 */
using System;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Exceptions
{
    public class GatewayNotTrustedException : Exception
    {
        public GatewayNotTrustedException(string message) : base(message)
        {

        }
    }
}
