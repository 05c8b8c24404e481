using System.ServiceModel;
using System.ServiceModel.Security;
using Obrotro.DeliveryServices.Security.Certificates.Authentication;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Wcf.Configuration
{
    /// <summary>
    /// Applies a peer endpoint's certificate authentication to a peer channel factory: its own certificate,
    /// and peers (and, with message credentials, message senders) accepted by the endpoint's thumbprints.
    /// (035 holds the same helper; it belongs in 072, and is internal here until it moves.)
    /// </summary>
    internal static class Util
    {
        public static void ConfigurePeerFactory(ChannelFactory factory, IEndpoint endpoint, bool allowCredential)
        {
            var peer = factory.Credentials.Peer;
            peer.Certificate = endpoint.AuthenticationSettings.ServerCertificate;
            var validator = new ThumbprintValidator(endpoint.AuthenticationSettings.CertificateThumbprints);
            peer.PeerAuthentication.CertificateValidationMode = X509CertificateValidationMode.Custom;
            peer.PeerAuthentication.CustomCertificateValidator = validator;
            if (allowCredential)
            {
                peer.MessageSenderAuthentication.CertificateValidationMode = X509CertificateValidationMode.Custom;
                peer.MessageSenderAuthentication.CustomCertificateValidator = validator;
            }
        }
    }
}
