/*
 * Read-only contract for a service endpoint's address, authentication and authorization, security
 * flag, timeouts, transport options and throttling limits, with GetBinding building the matching
 * WCF binding; EndpointBase implements it.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Obrotro.DeliveryServices.Security.Authorization.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Interfaces
{
    public interface IEndpoint
    {
        Uri Uri { get; }

        IAuthenticationSettings AuthenticationSettings { get; }

        IAuthorizationManager AuthorizationManager { get; }

        bool WsSecurityEnabled { get; }

        TimeSpan OpenTimeout { get; }

        TimeSpan CloseTimeout { get; }

        TransferMode? TransferMode { get; }

        bool? PortSharingEnabled { get; }

        Binding GetBinding();

        ThrottlingSettings ThrottlingSettings { get; }
    }
}
