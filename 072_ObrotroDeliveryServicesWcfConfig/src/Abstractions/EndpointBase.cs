/*
 * Server-side endpoint description made of an address, a security flag, authentication settings,
 * an authorization manager, timeouts, transport options and optional throttling. GetBinding turns
 * these into a WCF binding through BindingUtil, choosing it by the mode held in
 * AuthenticationSettings.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Obrotro.DeliveryServices.Security.Authorization;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Properties;
using Obrotro.DeliveryServices.Security.Authorization.Interfaces;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Abstractions
{
    public class EndpointBase : IEndpoint
    {
        public Uri Uri { get; set; }

        public bool WsSecurityEnabled { get; set; }

        public IAuthenticationSettings AuthenticationSettings { get; set; }

        public IAuthorizationManager AuthorizationManager { get; set; }

        public TimeSpan OpenTimeout { get; set; }

        public TimeSpan CloseTimeout { get; set; }

        public TransferMode? TransferMode { get; set; }

        public bool? PortSharingEnabled { get; set; }

        public virtual Binding GetBinding()
        {
            // Without authentication settings there is no mode to choose a binding by, so null is
            // returned and callers must handle it.
            if (AuthenticationSettings == null)
            {
                return null;
            }
            // A new binding is built on every call, unlike the cached one on the client side.
            var bindingResult = BindingUtil.GetBinding(
                Uri,
                AuthenticationSettings.Mode,
                WsSecurityEnabled,
                TransferMode,
                PortSharingEnabled);

            // Only the open and close timeouts are applied here; the send timeout is left as the
            // binding was created.
            bindingResult.CloseTimeout = CloseTimeout;
            bindingResult.OpenTimeout = OpenTimeout;

            return bindingResult;
        }

        public ThrottlingSettings ThrottlingSettings { get; set;}
    }
}
