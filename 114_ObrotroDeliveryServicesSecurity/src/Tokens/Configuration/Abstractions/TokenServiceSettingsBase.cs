/*
 * Plain settings for one token service: its id, display name, relying-party settings,
 * trusted-issuer settings and allowed audiences. TokenServiceFactoryBase builds a service only
 * when Id is non-empty and at least one of the other three groups is set.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions
{
    public class TokenServiceSettingsBase : ITokenServiceSettings
    {
        public string Id
        {
            get; set;
        }

        public string DisplayName
        {
            get; set;
        }

        public IRelyingPartiesSettings RelyingPartySettings
        {
            get; set;
        }

        public ITrustedIssuersSettings TrustedIssuerSettings
        {
            get; set;
        }

        public IList<Uri> AllowedAudienceSettings 
        { 
            get; set;
        }
    }
}
