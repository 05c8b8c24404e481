using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration
{
    /// <summary>
    /// DataContractAttribute: maps this object type to a serializable 
    /// type known as a data contract. 
    /// </summary>
    [global::System.Serializable()]
    [global::System.Runtime.Serialization.DataContractAttribute()]
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed. Suppression is OK here.")]
    public class Gateway
    {
        /// <summary>
        /// These member names are the keys used in the imported configuration document.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Name = "address")]
        public string Address;
        [global::System.Runtime.Serialization.DataMemberAttribute(Name = "gslbAddress")]
        public string GslbAddress;
        [global::System.Runtime.Serialization.DataMemberAttribute(Name = "vip")]
        public string VipAddress;
        [global::System.Runtime.Serialization.DataMemberAttribute(Name = "stas")]
        public Sta[] Stas;
        [global::System.Runtime.Serialization.DataMemberAttribute(Name = "staLoadBalance")]
        public bool StaLoadBalance;
        [global::System.Runtime.Serialization.DataMemberAttribute(Name = "certThumbprints")]
        public string[] CertificateThumbprints;
        [global::System.Runtime.Serialization.DataMemberAttribute(Name = "gatewayAuthType")]
        public string GatewayAuthType;
        [global::System.Runtime.Serialization.DataMemberAttribute(Name = "gatewayEdition")]
        public string GatewayEdition;
        [global::System.Runtime.Serialization.DataMemberAttribute(Name = "receiverForWebSites")]
        public ReceiverForWebSite[] ReceiverForWebSites;
        [global::System.Runtime.Serialization.DataMemberAttribute(Name = "gatewayMode")]
        public string GatewayMode { get; set; }

        /// <summary>
        /// Not a data member, so it is neither read from nor written to the document.
        /// </summary>
        public string CallbackUrl { get; set; }

        /// <summary>
        /// The GSLB address as a Uri, or null if it is not set
        /// </summary>
        public Uri GslbAddressUri
        {
            // new Uri throws on a non-empty string it cannot parse. Validate builds this only
            // after IsWellFormedUriString has passed.
            get { return !string.IsNullOrEmpty(GslbAddress) ? new Uri(GslbAddress) : null; }
        }

        /// <summary>
        /// The address as a Uri, or null if it is not set
        /// </summary>
        public Uri AddressUri
        {
            get { return !string.IsNullOrEmpty(Address) ? new Uri(Address) : null; }
        }
       
        /// <summary>
        /// DataContractSerializer does not run constructors when deserializing. Stas can therefore
        /// still be null after import, which is why Validate and Clone check for it.
        /// </summary>
        public Gateway()
        {
            Stas = new Sta[0];
        }

        /// <summary>
        /// Validates this gateway
        /// </summary>
        /// <param name="invalidFields">A dictionary of invalid fields with their attempted value</param>
        /// <param name="gatewayPosition">The position of this gateway in the document with respect to other gateways</param>
        /// <returns>true if there are no invalid items (i.e. empty)</returns>
        public bool Validate(Dictionary<string, string> invalidFields, int gatewayPosition)
        {
            // At least one of the address fields is required
            if (string.IsNullOrEmpty(Address) && string.IsNullOrEmpty(GslbAddress))
            {
                // When neither address is set, both fields are reported.
                invalidFields.Add(GetField("address", gatewayPosition), Address);
                invalidFields.Add(GetField("gslbAddress", gatewayPosition), GslbAddress);
            }
            else
            {
                // addresses must be absolute http or https URLs
                if (!string.IsNullOrEmpty(Address))
                {
                    if (!Uri.IsWellFormedUriString(Address, UriKind.Absolute) || (AddressUri.Scheme != Uri.UriSchemeHttp && AddressUri.Scheme != Uri.UriSchemeHttps))
                    {
                        invalidFields.Add(GetField("address", gatewayPosition), Address);
                    }
                }
                if (!string.IsNullOrEmpty(GslbAddress))
                {
                    if (!Uri.IsWellFormedUriString(GslbAddress, UriKind.Absolute) || (GslbAddressUri.Scheme != Uri.UriSchemeHttp && GslbAddressUri.Scheme != Uri.UriSchemeHttps))
                    {
                        invalidFields.Add(GetField("gslbAddress", gatewayPosition), GslbAddress);
                    }
                }
            }

            // At least one thumbprint is required. The attempted value is recorded as null.
            if (CertificateThumbprints == null || !CertificateThumbprints.Any())
            {
                // Keys include the gateway position, so each key is added once per call. Passing
                // the same dictionary again for the same position makes Dictionary.Add throw
                // ArgumentException.
                invalidFields.Add(GetField("certThumbprints", gatewayPosition), null);
            }
            // The mode is required and must be CVPN or SG, compared case-insensitively; "cvpn"
            // passes.
            if (!ValidGatewayMode(GatewayMode))
            {
                invalidFields.Add(GetField("gatewayMode", gatewayPosition), GatewayMode);
            }
            // An empty auth type is accepted. A non-empty one must parse as ImportLogonType.
            if (!ValidateGatewayAuthType(GatewayAuthType))
            {
                invalidFields.Add(GetField("gatewayAuthType", gatewayPosition), GatewayAuthType);
            }
            if (!ValidateGatewayEdition(GatewayEdition))
            {
                invalidFields.Add(GetField("gatewayEdition", gatewayPosition), GatewayEdition);
            }
            // An empty VIP is accepted. Otherwise it must parse as an IPv4 or IPv6 literal.
            if (!ValidateIpAddress(VipAddress))
            {
                invalidFields.Add(GetField("vip", gatewayPosition), VipAddress);
            }
            if (ReceiverForWebSites != null)
            {
                for (var i = 0; i < ReceiverForWebSites.Length; i++)
                {
                    // Receiver for Web site and STA positions are 1-based and are qualified by the
                    // gateway position.
                    ReceiverForWebSites[i].Validate(invalidFields, gatewayPosition, i + 1);
                }
            }
            if (Stas != null)
            {
                for (var i = 0; i < Stas.Length; i++)
                {
                    Stas[i].Validate(invalidFields, gatewayPosition, i + 1);
                }
            }

            // This reflects the whole dictionary, so errors from earlier gateways also make this
            // return false.
            return !invalidFields.Any();
        }

        private static string GetField(string fieldName, int gatewayPosition)
        {
            // For example, GetField("vip", 3) gives "Gateway (3) vip".
            return string.Format("Gateway ({0}) {1}", gatewayPosition, fieldName);
        }


        /// <summary>
        /// Validates the gateway edition
        /// </summary>
        /// <param name="gatewayEdition">Normal, Non FIPS or FIPS</param>
        /// <returns>true on a successful match, false otherwise</returns>
        private bool ValidateGatewayEdition(string gatewayEdition)
        {
            Edition edition;
            return EnumParser<Edition>.TryParse(gatewayEdition, out edition);
        }

        /// <summary>
        /// Validates the gateway authentication type; an empty value is accepted
        /// </summary>
        /// <param name="gatewayAuthType">Logon type enum string</param>
        /// <returns>true on a successful match, false otherwise</returns>
        private bool ValidateGatewayAuthType(string gatewayAuthType)
        {
            ImportLogonType logonType;
            return string.IsNullOrEmpty(gatewayAuthType) || EnumParser<ImportLogonType>.TryParse(gatewayAuthType, out logonType);
        }

        /// <summary>
        /// Validates the gateway mode
        /// </summary>
        /// <param name="gatewayMode">The value of the gateway mode to validate</param>
        /// <returns>true on valid, otherwise false</returns>
        private bool ValidGatewayMode(string gatewayMode)
        {
            return !string.IsNullOrEmpty(gatewayMode) && ContainsValidValues(gatewayMode, new[] { "CVPN", "SG" });
        }

        private bool ContainsValidValues(string testValue, IEnumerable<string> acceptableValues)
        {
            return acceptableValues.Contains(testValue, System.StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Validates this IP address
        /// </summary>
        /// <param name="vipAddress">The string value to attempt to convert to an IPAddress</param>
        /// <returns>true on valid, otherwise false</returns>
        private bool ValidateIpAddress(string vipAddress)
        {
            IPAddress ipAddress;
            return string.IsNullOrEmpty(vipAddress) || IPAddress.TryParse(vipAddress, out ipAddress);
        }

        /// <summary>
        /// Clones this gateway into a new instance
        /// </summary>
        /// <returns>The new gateway instance</returns>
        public Gateway Clone()
        {
            // Null arrays stay null in the clone. STAs and sites are copied through their own
            // Clone methods.
            var myStas = Stas != null ? Stas.Select(sta => sta.Clone()).ToArray() : null;

            var myWebsites = ReceiverForWebSites != null ? ReceiverForWebSites.Select(site => site.Clone()).ToArray() : null;

            return new Gateway
                       {
                           Address = Address,
                           GslbAddress = GslbAddress,
                           VipAddress = VipAddress,
                           Stas = myStas,
                           StaLoadBalance = StaLoadBalance,
                           CertificateThumbprints = CertificateThumbprints,
                           GatewayMode = GatewayMode,
                           GatewayAuthType = GatewayAuthType,
                           GatewayEdition = GatewayEdition,
                           ReceiverForWebSites = myWebsites
                       };
        }
    }
}
