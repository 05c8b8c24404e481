/*
 * Holds a list of gateway configurations and a token-consistency flag. The parameterless
 * constructor starts with an empty list; the other copies the given sequence into a new list, and
 * ToList throws on null.
 */
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wi.config;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    public class GatewaysConfiguration
    {
        public GatewaysConfiguration() 
            : this(new GatewayConfiguration[0])
        {
        }

        public GatewaysConfiguration(IEnumerable<GatewayConfiguration> gateways)
        {
            this.Gateways = gateways.ToList();
        }

        public bool RequireTokenConsistency { get; set; }

        public List<GatewayConfiguration> Gateways { get; private set; }
    }
}
