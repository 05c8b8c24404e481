/*
 * Holds one gateway access session's details as plain get/set properties. There is no validation
 * or defaulting, so any member may be null, and AccessConditions may be null or empty.
 */
namespace Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway
{
    public class AccessInfo
    {
        public string SessionId { get; set; }

        public string GatewayName { get; set; }

        public string GatewayAddress { get; set; }

        public string AGUsername { get; set; }

        public string AGDomain { get; set; }

        public string[] AccessConditions { get; set; }

        public string AccessMode { get; set; }

        public string FarmId { get; set; }

        public string FarmName { get; set; }

        public string ClientName { get; set; }

        public string ClientAddress { get; set; }

        public string SslProxyHost { get; set; }
    }
}
