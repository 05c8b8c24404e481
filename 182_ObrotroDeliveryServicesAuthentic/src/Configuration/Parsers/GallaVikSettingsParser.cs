using System.Collections.Generic;
using System.Linq;
using System.Net;
using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions;
using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Parsers
{
    /// <summary>
    /// Reads the GallaVik section into the gateway settings the gateway mapper and web service use.
    /// </summary>
    public class GallaVikSettingsParser
    {
        public const string DefaultSectionPath = @"obrotro.deliveryservices/gallaVik";

        private readonly string sectionPath;

        /// <summary>
        /// A null or empty path falls back to the default section path.
        /// </summary>
        public GallaVikSettingsParser(string sectionPath)
        {
            this.sectionPath = string.IsNullOrEmpty(sectionPath) ? DefaultSectionPath : sectionPath;
        }

        public GallaVikSettingsParser() : this(DefaultSectionPath)
        {
        }

        /// <summary>
        /// Never returns null. A missing section gives password mode with no gateways.
        /// </summary>
        public GallaVikSettings CreateGallaVikSettings()
        {
            return CreateGallaVikSettings(ConfigurationUtil.GetSection(sectionPath) as GallaVikSection);
        }

        public static GallaVikSettings CreateGallaVikSettings(GallaVikSection section)
        {
            if (section == null)
            {
                return new GallaVikSettings { Clusters = new Dictionary<string, IGatewayCluster>() };
            }
            return new GallaVikSettings
            {
                CredentialValidationMode = section.CredentialValidationMode,
                Clusters = section.Gateways.Entries().ToDictionary(gateway => gateway.Name, gateway => (IGatewayCluster)new GatewayClusterBase
                {
                    Name = gateway.Name,
                    Members = gateway.Members.Entries().Select(member => (IGatewayIdentifier)new GatewayIdentifierBase
                    {
                        Name = member.Name,
                        Address = ParseAddress(member.Address),
                        CertificateTrustThumbprints = member.TrustCertificates.CertificateThumbprints
                    }).ToList(),
                    WebServices = ToEndpoints(gateway.WebServices)
                })
            };
        }

        private static WebServiceEndpoints ToEndpoints(WebServiceEndpointCollection webServices)
        {
            var endpoints = new WebServiceEndpoints { IgnoreFailedEndpointDuration = webServices.IgnoreFailedEndpointDuration };
            endpoints.AddRange(webServices.Entries().Select(endpoint => new WebServiceEndpoint { WebServiceUri = endpoint.Uri }));
            return endpoints;
        }

        private static IPAddress ParseAddress(string address)
        {
            IPAddress parsed;
            return IPAddress.TryParse(address, out parsed) ? parsed : null;
        }
    }
}
