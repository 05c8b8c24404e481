/*
 * Settings for a token service's relying parties: the list of per-party settings, the certificate
 * id used to sign for all of them, and the collection-wide lifetimes that each party falls back
 * to.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions
{
    public class RelyingPartiesSettingsBase : List<IRelyingPartySettings>, IRelyingPartiesSettings
    {
        public string SigningId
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
    }
}
