using System;
using Obrotro.DeliveryServices.Authentication.GallaVik.ProtocolChoices;
using Obrotro.DeliveryServices.Authentication.GallaVik.Properties;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions
{
    /// <summary>
    /// The gateway provider the default startup module (014) registers: it holds the gateway mapper
    /// that resolves the gateway a request came through.
    /// </summary>
    public class GallaVikProvider : IGallaVikProvider
    {
        public GallaVikProvider(IGatewayMapper gatewayMapper)
        {
            if (gatewayMapper == null)
            {
                throw new ArgumentNullException("gatewayMapper", Resources.GatewayMapperMissing);
            }

            GatewayMapper = gatewayMapper;
        }

        public IGatewayMapper GatewayMapper { get; }
    }
}
