using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Controllers
{
    /// <summary>
    /// Interface for certificate authentication consumer types
    /// </summary>
    public interface ICertificateAuthenticationConsumer
    {
        /// <summary>
        /// User info reference typically populated by smart card middleware
        /// </summary>
        UserInfo UserInfo { get; set; }
    }
}
