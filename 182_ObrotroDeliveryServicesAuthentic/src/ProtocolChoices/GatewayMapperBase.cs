/*
 * Identifies which configured access gateway cluster a request arrived through. The constructor
 * turns each configured cluster and its members into configurations for a single GatewayDetector,
 * which is built only when clusters exist. FindGateway builds a GatewayContext from the request
 * and asks the detector for a match. It converts a match into an AccessGateway carrying the
 * cluster name, the member's address and hostname, the cluster's web services and the raw header
 * evidence.
 */
using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions;
using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;
using Obrotro.DeliveryServices.Authentication.GallaVik.Exceptions;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.GatewayIdentification;
using Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.ProtocolChoices
{
    public class GatewayMapperBase : IGatewayMapper
    {
        public const string RemoteAddressServerVariableName = "REMOTE_ADDR";

        public static readonly string AgSuppliedGatewayHeaderName = GatewayHttpConstants.XObrotroViaHeaderName;
        public static readonly string AgSuppliedGatewayVipHeaderName = GatewayHttpConstants.XObrotroViaVipHeaderName;
        public static readonly string ClientSuppliedGatewayHeaderName = GatewayHttpConstants.XObrotroGatewayHeaderName;
        public static readonly string ForwardedForHeaderName = GatewayHttpConstants.XForwardedForHeaderName;
        public static readonly string AgSuppliedTrustCertRefHeaderName = GatewayHttpConstants.XObrotroTrustCertRef;

        private readonly GallaVikSettings AgBasicSettings;

        private readonly GatewayDetector gatewayDetector;

        /// <summary>
        /// A null serviceName becomes an empty string before it reaches the detector, so the
        /// detector never receives null for it.
        /// </summary>
        public GatewayMapperBase(GallaVikSettings settings, string serviceName = null)
        {
            if (settings == null) throw new ArgumentNullException("settings");

            AgBasicSettings = settings;
            // With no clusters configured the detector stays null, which FindGateway treats as no
            // gateway rather than as an untrusted one.
            this.gatewayDetector = AgBasicSettings == null || AgBasicSettings.Clusters.IsNullOrEmpty() ?
                null :
                new GatewayDetector(AgBasicSettings.Clusters.Values.Select(ToGatewayConfiguration).ToList(), serviceName ?? string.Empty);
        }

        public virtual AccessGateway FindGateway(HttpRequestBase request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (this.gatewayDetector == null)
            {
                return null;
            }

            GatewayContext gatewayContext = RequestGatewayContextCreator.CreateGatewayContext(request);
            DetectedGatewayState identifiedGateway;
            // A false result means the request could not be matched to a configured gateway; the
            // exception message is the context's ObrotroGateway value, which may be null or empty.
            if (gatewayDetector.TryDetectGateway(gatewayContext, out identifiedGateway, false)) { }
            else { throw new GatewayNotTrustedException(gatewayContext.ObrotroGateway); }
            // Detection can report success with a null state; that case returns null instead of
            // throwing.
            if (identifiedGateway != null)
            {
                return ToAccessGateway(gatewayContext, identifiedGateway);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The cluster is looked up by the detected GatewayName, and ToGatewayConfiguration names
        /// each configuration after its cluster's Name, so the lookup relies on the Clusters keys
        /// equalling those names.
        /// </summary>
        private AccessGateway ToAccessGateway(GatewayContext gatewayContext, DetectedGatewayState identifiedGateway)
        {
            string agName = identifiedGateway.GatewayName;
            IGatewayCluster agCluster = AgBasicSettings.Clusters[agName];

            return new AccessGateway
            {
                Cluster = agName,
                Evidence = ToGatewayEvidence(gatewayContext),
                Identifier = new GatewayIdentifierBase
                {
                    Address = identifiedGateway.Address,
                    Name = identifiedGateway.Hostname
                },
                WebServices = agCluster.WebServices
            };
        }

        /// <summary>
        /// Copies the gateway-related header values and the remote address from the context
        /// unchanged, without validating them.
        /// </summary>
        private static GatewayEvidence ToGatewayEvidence(GatewayContext gatewayContext)
        {
            return new GatewayEvidence
            {
                GatewayHeader = gatewayContext.ObrotroVia,
                GatewayVipHeader = gatewayContext.ObrotroViaVip,
                RemoteServer = gatewayContext.RemoteAddress,
                XforwardedForHeader = gatewayContext.ForwardedFor,
                GatewayTrustCertRefHeader = gatewayContext.ObrotroTrustCertRef
            };
        }

        /// <summary>
        /// Each member carries its own certificate trust thumbprints, and ToArray builds the member
        /// array at once rather than leaving a deferred query.
        /// </summary>
        private static GatewayConfiguration ToGatewayConfiguration(IGatewayCluster cluster)
        {
            var gatewayConfiguration = new GatewayConfiguration(cluster.Name, cluster.Members.Select(ident =>
            {
                return ToGatewayIdentifier(ident, ident.CertificateTrustThumbprints);
            }).ToArray());

            return gatewayConfiguration;
        }

        /// <summary>
        /// The thumbprint list is assigned by reference, so the GatewayIdentifier shares the
        /// member's list instead of holding its own copy.
        /// </summary>
        private static GatewayIdentifier ToGatewayIdentifier(IGatewayIdentifier identifier, List<string> certificateTrustThumbprints)
        {
            return new GatewayIdentifier
            {
                Name = identifier.Name,
                Address = identifier.Address,
                CertificateTrustThumbprints = certificateTrustThumbprints
            };
        }
    }
}
