/*
 * Describes a computer account returned by a directory query, adding account, SID, DNS and service
 * principal name data and two state flags to the fields inherited from AdBaseObject. The Sample
 * property fills both its own fields and the inherited ones (Name, Guid, DistinguishedName,
 * CanonicalName, DomainName, ForestName), so it shows the full shape a client receives for one
 * computer.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.Identity.Api
{
    public class ApiGetComputersResult : AdBaseObject{
        /// <summary>
        /// In the sample this is the host name followed by "$", the same form
        /// ApiCreateDomainComputerRequest documents for its own AccountName.
        /// </summary>
        public string AccountName { get; set; }
        /// <summary>
        /// Kept as a string; nothing in this class parses or checks its format.
        /// </summary>
        public string SecurityId { get; set; }
        public string DnsHostName { get; set; }
        /// <summary>
        /// Null unless assigned; the class creates no empty collection for it.
        /// </summary>
        public IEnumerable<string> ServicePrincipalNames { get; set; }
        /// <summary>
        /// Plain bools default to false, so an instance built without setting these reads as
        /// disabled and not locked.
        /// </summary>
        public bool IsEnabled { get; set; }
        public bool IsAccountLocked { get; set; }

        /// <summary>
        /// Each read builds a new object with a new list, so changing the returned sample does not
        /// affect later reads.
        /// </summary>
        public static ApiGetComputersResult Sample
        {
            get
            {
                return new ApiGetComputersResult
                {
                    AccountName = @"ENG-EXC-DC1$",
                    Name = "ENG-EXC-DC1",
                    SecurityId = @"S-1-5-21-2775241788-1984989486-1945496558-1002",
                    DnsHostName = @"ENG-EXC-DC1.eng.example.com",
                    ServicePrincipalNames = new List<string>
                    {
                        @"Dfsr-12F9A27C-BF97-4787-9364-D31B6C55EB04/ENG-EXC-DC1.eng.example.com",
                        @"ldap/ENG-EXC-DC1.eng.example.com/DomainDnsZones.eng.example.com",
                        @"ldap/ENG-EXC-DC1.eng.example.com/ForestDnsZones.example.com",
                        @"TERMSRV/ENG-EXC-DC1",
                        @"TERMSRV/ENG-EXC-DC1.eng.example.com",
                        @"DNS/ENG-EXC-DC1.eng.example.com",
                        @"GC/ENG-EXC-DC1.eng.example.com/example.com",
                        @"RestrictedKrbHost/ENG-EXC-DC1.eng.example.com",
                        @"RestrictedKrbHost/ENG-EXC-DC1",
                        @"RPC/0b3b5fa1-af3e-4ced-b60e-037910e107e5._msdcs.example.com",
                        @"HOST/ENG-EXC-DC1/ENG-EXAMPLE",
                        @"HOST/ENG-EXC-DC1.eng.example.com/ENG-EXAMPLE",
                        @"HOST/ENG-EXC-DC1",
                        @"HOST/ENG-EXC-DC1.eng.example.com",
                        @"HOST/ENG-EXC-DC1.eng.example.com/eng.example.com",
                        @"E3514235-4B06-11D1-AB04-00C04FC2DCD2/0b3b5fa1-af3e-4ced-b60e-037910e107e5/eng.example.com",
                        @"ldap/ENG-EXC-DC1/ENG-EXAMPLE",
                        @"ldap/0b3b5fa1-af3e-4ced-b60e-037910e107e5._msdcs.example.com",
                        @"ldap/ENG-EXC-DC1.eng.example.com/ENG-EXAMPLE",
                        @"ldap/ENG-EXC-DC1",
                        @"ldap/ENG-EXC-DC1.eng.example.com",
                        @"ldap/ENG-EXC-DC1.eng.example.com/eng.example.com"
                    },
                    Guid = new Guid("17eb7b3b-388e-42a3-b4f3-75cd50e11002"),
                    DistinguishedName = @"CN=ENG-EXC-DC1,OU=Domain Controllers,DC=eng,DC=example,DC=com",
                    CanonicalName = @"eng.example.com/Domain Controllers/ENG-EXC-DC1",
                    DomainName = @"eng.example.com",
                    ForestName = @"example.com",
                    IsEnabled = true,
                    IsAccountLocked = false
                };
            }
        }
    }
}
