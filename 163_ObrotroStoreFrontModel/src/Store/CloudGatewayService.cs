/*
 * Holds the settings for a gateway cloud service integration as a mutable property bag, checks
 * them with Validate and copies them with Clone. Validate does nothing while Enabled is false.
 * Otherwise it throws ConfigurationErrorsException at the first missing or invalid value, and some
 * checks are skipped when the caller passes isCloud as true. ToString joins the main settings into
 * a single line of text.
 */
using System;
using System.Configuration;
using System.ComponentModel;

using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFront.Model.Common;
using Obrotro.StoreFront.Model.WebServices;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A .NET class representing the configuration of NetScaler Gateway Cloud Services integration
    /// </summary>
    [Description("A .NET class representing the configuration of NetScaler Gateway Cloud Services integration")]
    public class CloudGatewayService : IConfigObject
    {
        public bool Enabled { get; set; }

        public string CustomerId { get; set; }

        public string InstanceId { get; set; }

        public string GetGatewayServiceUrl { get; set; }

        public string PrivateKey { get; set; }

        public string ServiceName { get; set; }

        public string SecureTicketAuthorityUrl { get; set; }

        public TimeSpan SecureTicketLifetime { get; set; }

        public bool SessionReliability { get; set; }

        public string[] HandleZones { get; set; }

        public string[] IgnoreZones { get; set; }

        public string GatewayDiscoveryProtocol { get; set; }

        public CloudGatewayService()
        {
            Enabled = false;
            SessionReliability = false;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure. When isCloud is true,
        /// GetGatewayServiceUrl, SecureTicketAuthorityUrl and CustomerId may be empty. ServiceName
        /// and PrivateKey are required whenever the service is enabled.
        /// </summary>
        public void Validate(bool isCloud = false)
        {
            if (!Enabled) {return;}
            if (!isCloud && string.IsNullOrEmpty(GetGatewayServiceUrl)) { throw new ConfigurationErrorsException("No GetGateway Service URL specified"); }
            if (string.IsNullOrEmpty(ServiceName)) { throw new ConfigurationErrorsException("No ServiceName specified"); }
            if (string.IsNullOrEmpty(PrivateKey)) { throw new ConfigurationErrorsException("No PrivateKey specified"); }
            if (!isCloud && string.IsNullOrEmpty(SecureTicketAuthorityUrl)) { throw new ConfigurationErrorsException("No STA Service URL specified"); }
            if (!isCloud && string.IsNullOrEmpty(CustomerId)) { throw new ConfigurationErrorsException("No CustomerId specified"); }
            // A zero lifetime passes. Only a negative TimeSpan is rejected; for example, -00:00:01
            // has TotalSeconds of -1.
            if (SecureTicketLifetime.TotalSeconds < 0) { throw new ConfigurationErrorsException("Negative STA Ticket Lifetime specified"); }
        }

        /// <summary>
        /// Copies the settings field by field. The HandleZones and IgnoreZones arrays are shared by
        /// reference with the clone, so changing an element through one object shows in the other.
        /// </summary>
        public virtual CloudGatewayService Clone()
        {
            return new CloudGatewayService
            {
                Enabled = this.Enabled,
                CustomerId = this.CustomerId,
                InstanceId = this.InstanceId,
                GetGatewayServiceUrl = this.GetGatewayServiceUrl,
                PrivateKey = this.PrivateKey,
                ServiceName = this.ServiceName,
                SecureTicketAuthorityUrl = this.SecureTicketAuthorityUrl,
                SecureTicketLifetime = this.SecureTicketLifetime,
                SessionReliability = this.SessionReliability,
                IgnoreZones = this.IgnoreZones,
                HandleZones = this.HandleZones,
                GatewayDiscoveryProtocol = this.GatewayDiscoveryProtocol,
            };
        }

        public override string ToString()
        {
            // IgnoreZones and HandleZones are each joined into a comma-separated list through
            // ToArrayString.
            return string.Format("CloudGatewayService Enabled:{0} Customer:{1} GetGatewayServiceUrl:{2} STAUrl:{3} IgnoreZones:{4} HandleZones:{5} Protocol:{6}",
                Enabled, CustomerId, GetGatewayServiceUrl, SecureTicketAuthorityUrl, IgnoreZones.ToArrayString(","), HandleZones.ToArrayString(","), GatewayDiscoveryProtocol);
        }
    }
}
