/*
 * Holds one relying party's configured id, encipher certificate id, token lifetimes and
 * impersonation level, as read by TokenServiceFactoryBase.GetRelyingParties.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions
{
    public class RelyingPartySettingsBase : IRelyingPartySettings
    {
        public RelyingPartySettingsBase()
        {
            // Minus one minute marks a lifetime as unset. TokenServiceFactoryBase uses a party's
            // own lifetime only when it is greater than zero and otherwise takes the collection's
            // value.
            DefaultLifetime = TimeSpan.FromMinutes(-1);
            MaxLifetime = TimeSpan.FromMinutes(-1);
        }

        public string Id
        {
            get; set;
        }
      
        public string EncipherId
        {
            get; set;
        }

        public TimeSpan DefaultLifetime
        {
            get; set;
        }

        public TimeSpan MaxLifetime
        {
            get; set;
        }
      
        public ImpersonationLevel ImpersonationLevel
        {
            get; set;
        }
      
    }
}
