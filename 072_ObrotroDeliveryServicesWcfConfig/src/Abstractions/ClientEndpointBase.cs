/*
 * Client-side endpoint description whose properties feed a WCF binding built on demand. Callers
 * set Uri, security, authentication, timeouts and transport options, then call GetBinding, which
 * asks BindingUtil for a binding matching those choices, applies the open, close and send timeouts
 * to it and keeps it for later calls. The copy constructor duplicates another IClientEndpoint's
 * settings but not a binding it has already built, so the copy builds its own.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Abstractions
{
    public class ClientEndpointBase : IClientEndpoint
    {
        /// <summary>
        /// Cached result of GetBinding; null until the first call.
        /// </summary>
        private Binding binding;

        public ClientEndpointBase()
        {
            
        }

        public ClientEndpointBase(IClientEndpoint original)
        {
            if (original == null)
            {
                throw new ArgumentNullException("original");
            }

            this.Uri = original.Uri;
            this.WsSecurityEnabled = original.WsSecurityEnabled;
            this.AuthenticationMode = original.AuthenticationMode;
            this.ClientCertificate = original.ClientCertificate;
            this.OpenTimeout = original.OpenTimeout;
            this.CloseTimeout = original.CloseTimeout;
            this.SendTimeout = original.SendTimeout;
            this.TransferMode = original.TransferMode;
            this.PortSharingEnabled = original.PortSharingEnabled;
        }

        public Uri Uri { get; set; }

        public bool WsSecurityEnabled { get; set; }

        public AuthenticationMode AuthenticationMode { get; set; }

        public X509Certificate2 ClientCertificate { get; set; }

        public TimeSpan OpenTimeout { get; set; }

        public TimeSpan CloseTimeout { get; set; }

        public TimeSpan SendTimeout { get; set; }

        public TransferMode? TransferMode { get; set; }

        public bool? PortSharingEnabled { get; set; }

        public Binding GetBinding()
        {
            // The binding is built once, so properties changed after the first call are not
            // applied to the returned binding; set them all beforehand.
            if (binding == null)
            {
                binding = BindingUtil.GetBinding(Uri, AuthenticationMode, WsSecurityEnabled, TransferMode, PortSharingEnabled);
                binding.CloseTimeout = CloseTimeout;
                binding.OpenTimeout = OpenTimeout;
                binding.SendTimeout = SendTimeout;
            }
            return binding;
        }
    }
}
