/*
 * Shapes the per-domain records that DomainContexts downloads for each forest. The DataMember
 * names map the serialized fields onto these properties, and ForestDomainsResult is the list type
 * the response is read into.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService
{
    [DataContract]
    public class ForestDomainResult
    {
        [DataMember(Name = "securityId")]
        public string SecurityId { get; set; }

        [DataMember(Name = "fqdn")]
        public string Name { get; set; }

        [DataMember(Name = "netBiosName")]
        public string NetBiosName { get; set; }

        /// <summary>
        /// May be null or empty; DomainContexts then uses only the DNS and NetBIOS names as
        /// suffixes.
        /// </summary>
        [DataMember(Name = "upnSuffixes")]
        public List<string> UpnSuffixes { get; set; }
    }

    public class ForestDomainsResult : List<ForestDomainResult>
    {
    }
}
