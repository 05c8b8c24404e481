using System.ServiceModel.PeerResolvers;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.WindowsServices.Common
{
    /// <summary>
    /// Represent service resolver in the configuration of a StoreFront Windows Service
    /// </summary>
    public class Resolver : IConfigObject
    {
        public PeerResolverMode Mode { get; set; }

        public ClientEndpoint ClientEndpoint { get; set; }

        public Resolver()
        {
            // Mode keeps its enum default; the client endpoint uses the ClientEndpoint timeout
            // defaults.
            ClientEndpoint = new ClientEndpoint();
        }

        public Resolver Clone()
        {
            // The client endpoint is deep-copied.
            var c = new Resolver { Mode = Mode, ClientEndpoint = ClientEndpoint.Clone() };
            return c;
        }
    }
}
