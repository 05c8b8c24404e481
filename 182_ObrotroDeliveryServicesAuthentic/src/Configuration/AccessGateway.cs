using Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces
{
    /// <summary>
    /// The gateway a request came through: its cluster, the evidence that identified it, the member
    /// and the cluster's web service endpoints.
    /// </summary>
    public class AccessGateway
    {
        public string Cluster { get; set; }

        public GatewayEvidence Evidence { get; set; }

        public IGatewayIdentifier Identifier { get; set; }

        public WebServiceEndpoints WebServices { get; set; }
    }
}
