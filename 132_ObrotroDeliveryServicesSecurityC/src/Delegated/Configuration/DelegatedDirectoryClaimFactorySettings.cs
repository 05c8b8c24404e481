/*
 * Carries the resolved delegated client settings: whether delegation is on, the endpoint to call,
 * and the directory property names to request.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Configuration
{
    public class DelegatedDirectoryClaimFactorySettings
    {
        public bool Enabled { get; set; }
        public IClientEndpoint Endpoint { get; set; }
        public IEnumerable<string> RequiredProperties { get; set; }
    }
}
