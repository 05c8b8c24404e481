/*
 * Read-only contract for a client endpoint's address, security, authentication, timeouts and
 * transport options, plus GetBinding, which turns them into a WCF binding; ClientEndpointBase
 * implements it.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Interfaces
{
    public interface IClientEndpoint
    {
        Uri Uri { get; }

        bool WsSecurityEnabled { get; }

        AuthenticationMode AuthenticationMode { get; }

        X509Certificate2 ClientCertificate { get; }

        TimeSpan OpenTimeout { get; }

        TimeSpan CloseTimeout { get; }

        TimeSpan SendTimeout { get; }

        TransferMode? TransferMode { get; }

        bool? PortSharingEnabled { get; }

        Binding GetBinding();
    }
}
