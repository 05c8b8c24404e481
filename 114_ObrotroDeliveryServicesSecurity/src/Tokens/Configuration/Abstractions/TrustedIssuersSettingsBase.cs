/*
 * List of trusted issuer settings, plus the id of the single certificate used to decipher for all
 * of them.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions
{
    public class TrustedIssuersSettingsBase : List<ITrustedIssuerSettings>, ITrustedIssuersSettings
    {
        public string DecipherId
        {
            get; set;
        }
    }
}
