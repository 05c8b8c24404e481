using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// Fqdn and Forest are marked Obsolete, so code that uses them gets compiler warnings. The
    /// sample sets Fqdn and DomainName to the same value, and Forest and ForestName likewise, so
    /// readers of either name see the same data.
    /// </summary>
    public class ApiGetDomainsResult : AdBaseObject
    {
        public string SecurityId { get; set; }

        /// <summary>
        /// Domain name, for instance 'EXAMPLE.COM'
        /// </summary>
        [Obsolete("To be depricated, use DomainName property")]
        public string Fqdn { get; set; }

        /// <summary>
        /// Netbios name, if available, for instance 'EXAMPLE'
        /// </summary>
        public string NetBiosName { get; set; }

        /// <summary>
        /// Functional Domain mode, for example 'Windows2012R2Domain'
        /// </summary>
        public string DomainMode { get; set; }

        /// <summary>
        /// Domain UPN suffixes
        /// </summary>
        public string[] UpnSuffixes { get; set; }

        /// <summary>
        /// Forest name
        /// </summary>
        [Obsolete("To be depricated, use ForestName property")]
        public string Forest { get; set; }

        /// <summary>
        /// Parent Domain name, if available
        /// </summary>
        public string Parent { get; set; }

        /// <summary>
        /// Child Domain Names, if available
        /// </summary>
        public string[] Children { get; set; }

        public Dictionary<string, object> PropertiesEx { get; set; }

        /// <summary>
        /// Parent is empty for a domain with no parent, Children lists child domain names, and
        /// PropertiesEx carries an "IsDefault" flag. CanonicalName is null in this sample.
        /// </summary>
        public static ApiGetDomainsResult Sample
        {
            get
            {
                return new ApiGetDomainsResult
                {
                    SecurityId = @"S-1-5-21-851536754-1507850476-1119437355",
                    Fqdn = @"example.com",
                    NetBiosName = @"EXAMPLE",
                    DomainMode = @"Windows2012R2Domain",
                    Guid = new Guid("195b694a-fbe7-4c43-8149-87f6847265a2"),
                    DistinguishedName = @"DC=example,DC=com",
                    Parent = @"",
                    Forest = @"example.com",
                    Children = new[]{@"eng.example.com"},
                    CanonicalName = null,
                    ForestName = @"example.com",
                    DomainName = @"example.com",
                    UpnSuffixes = new[]{@"example.net"},
                    PropertiesEx = new Dictionary<string, object>{{"IsDefault", true}}
                };
            }
        }
    }
}
