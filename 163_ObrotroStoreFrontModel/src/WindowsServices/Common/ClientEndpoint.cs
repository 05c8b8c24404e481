/*
 * Describes how a cluster member connects to an endpoint: its URI, an optional transfer mode, an
 * authentication mode, message signing, a client certificate, connection timeouts and port
 * sharing. The constructor supplies defaults, and Clone produces an independent copy that can be
 * edited.
 */
using System;
using System.ServiceModel;

using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Logging;

namespace Obrotro.StoreFront.Model.WindowsServices.Common
{
    /// <summary>
    /// A .NET class representing a client endpoint configuration of a member of a cluster
    /// </summary>
    public class ClientEndpoint : IConfigObject
    {
        public Uri Uri { get; set; }

        /// <summary>
        /// The type is nullable, so an endpoint can carry no transfer mode at all.
        /// </summary>
        public TransferMode? TransferMode { get; set; }

        public AuthenticationMode AuthenticationMode { get; set; }

        /// <summary>
        /// True if ws-security will be used to sign the messages on the endpoint.
        /// </summary>
        public bool WsSecurityEnabled { get; set; }

        public ExtendedCertificate ClientCertificate { get; set; }

        public TimeSpan OpenTimeOut { get; set; }

        public TimeSpan CloseTimeOut { get; set; }

        public TimeSpan SendTimeOut { get; set; }

        public bool PortSharingEnabled { get; set; }

        /// <summary>
        /// Defaults are open and send timeouts of one minute, a close timeout of ten seconds and an
        /// empty client certificate in the LocalMachine store. Port sharing and WS-Security start
        /// off.
        /// </summary>
        public ClientEndpoint()
        {
            ClientCertificate = new ExtendedCertificate();
            OpenTimeOut = TimeSpan.FromMinutes(1);
            CloseTimeOut = TimeSpan.FromSeconds(10);
            SendTimeOut = TimeSpan.FromMinutes(1);
        }

        /// <summary>
        /// Only ClientCertificate is cloned in depth. Uri is shared by reference, while the
        /// TimeSpan and enum values are copied.
        /// </summary>
        public ClientEndpoint Clone()
        {
            var endpointClone = new ClientEndpoint()
                                    {
                                        AuthenticationMode = AuthenticationMode,
                                        TransferMode = TransferMode,
                                        Uri = Uri,
                                        WsSecurityEnabled = WsSecurityEnabled,
                                        ClientCertificate = ClientCertificate.Clone(),
                                        OpenTimeOut = OpenTimeOut,
                                        CloseTimeOut = CloseTimeOut,
                                        SendTimeOut = SendTimeOut,
                                        PortSharingEnabled = PortSharingEnabled
                                    };
            return endpointClone;
        }
    }
}
