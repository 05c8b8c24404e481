/*
 * Settings for one trusted issuer. GetTrustedIssuers resolves VerifyId through the certificate
 * manager and parses Location as a URI, treating an unparseable location as absent.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions
{
    public class TrustedIssuerSettingsBase : ITrustedIssuerSettings
    {
        public string Id
        {
            get; set;
        }

        public string Location
        {
            get; set;
        }

        public string VerifyId
        {
            get; set;
        }

        public List<string> VerifyIds { get; set; }
    }
}
