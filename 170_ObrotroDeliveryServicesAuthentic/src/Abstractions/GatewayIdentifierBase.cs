/*
 * Gives gateway identities value equality over name, IP address and trusted certificate
 * thumbprints, so equal identifiers can be matched in lists and hashed collections. Equals rejects
 * non-instances, short-circuits on the same reference, then compares each field in turn.
 * GetHashCode hashes the same three fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions
{
    public class GatewayIdentifierBase : IGatewayIdentifier
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the IP address.
        /// </summary>
        public IPAddress Address
        {
            get;
            set;
        }

        public List<string> CertificateTrustThumbprints { get; set; }

        public override bool Equals(object other)
        {
            GatewayIdentifierBase gatewayOther = other as GatewayIdentifierBase;
            if (gatewayOther == null)
            {
                return false;
            }
            // Compares references only, since other is typed as object.
            if (this == other)
            {
                return true;
            }
            // Name is dereferenced without a null check, so a null Name here throws.
            if (!Name.Equals(gatewayOther.Name))
            {
                return false;
            }
            // Two null addresses count as equal; one null and one set do not.
            bool isSameAddress = Address != null ? Address.Equals(gatewayOther.Address) : gatewayOther.Address == null;
            return isSameAddress && CertificateThumbprintsEqual(gatewayOther.CertificateTrustThumbprints);
        }

        private bool CertificateThumbprintsEqual(List<string> certificateThumbprintsOther)
        {

            // Null and empty thumbprint lists are treated alike, so null versus an empty list
            // compares equal.
            if ((CertificateTrustThumbprints == null || !CertificateTrustThumbprints.Any()) || (certificateThumbprintsOther == null || !certificateThumbprintsOther.Any()))
            {
                // if neither collection contains certificates, the collections are equal
                return (CertificateTrustThumbprints == null || !CertificateTrustThumbprints.Any()) &&
                       (certificateThumbprintsOther == null || !certificateThumbprintsOther.Any());
                
            }
            // Order is ignored: ["a","b"] and ["b","a"] have equal counts and no leftover after
            // Except, so they match.
            return CertificateTrustThumbprints.Count == certificateThumbprintsOther.Count && !CertificateTrustThumbprints.Except(certificateThumbprintsOther).Any();
        }

        public override int GetHashCode()
        {
            int result = Name.GetHashCode();
            result = (result * 397) ^ (Address != null ? Address.GetHashCode() : 0);
            // Sorting before joining keeps the hash independent of thumbprint order. Null or empty
            // lists both give 0, matching how Equals treats them.
            result = (result * 397) ^ (CertificateTrustThumbprints == null || !CertificateTrustThumbprints.Any() ? 0 :
                CertificateTrustThumbprints.OrderBy(itm => itm).ToArrayString(",").GetHashCode());
            return result;
        }        
    }
}
