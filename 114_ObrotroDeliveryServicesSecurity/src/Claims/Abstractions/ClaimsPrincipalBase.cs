/*
 * Principal that extends IdentityBase with an impersonation level and a read-only list of claims,
 * and renders itself as XML through the Principal serializer type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Principal;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Xml;

namespace Obrotro.DeliveryServices.Security.Claims.Abstractions
{
    public class ClaimsPrincipalBase : IdentityBase, IClaimsPrincipal
    {
        /// <summary>
        /// Picks the impersonation level: an authenticated identity gets PrimaryIdentity, while an
        /// unauthenticated or null one gets Identify.
        /// </summary>
        public ClaimsPrincipalBase(IIdentity identity, IEnumerable<Claim> claims) : this(identity, (identity != null) ? (identity.IsAuthenticated ? ImpersonationLevel.PrimaryIdentity : ImpersonationLevel.Identify) : ImpersonationLevel.Identify, claims)
        {
        }

        /// <summary>
        /// A null identity hands IdentityBase a null name, which throws ArgumentNullException, so
        /// in practice an identity with a name and an authentication type is required.
        /// </summary>
        public ClaimsPrincipalBase(
            IIdentity identity, ImpersonationLevel impersonationLevel,
            IEnumerable<Claim> claims) : base((identity != null) ? identity.Name : null, (identity != null) ? identity.AuthenticationType : null, (identity != null && identity.IsAuthenticated))
        {
            var claimList = new List<Claim>();

            if (claims != null)
            {
                // Each incoming claim is rebuilt with this principal as its first constructor
                // argument instead of being stored as given.
                claimList.AddRange(claims.Select(claim => new Claim(this, claim.ClaimType, claim.Value, claim.ValueType, claim.Issuer, claim.OriginalIssuer, claim.Properties)));
            }

            ImpersonationLevel = impersonationLevel;
            Claims = new ReadOnlyCollection<Claim>(claimList);
        }

        public ImpersonationLevel ImpersonationLevel { get; set; }

        public ReadOnlyCollection<Claim> Claims { get; protected set; }

        /// <summary>
        /// Serializes again on every read: Principal adds the impersonation level as a claim and
        /// writes UTF-8 XML into memory, which is rewound and read back as text. An invalid
        /// principal raises ClaimsPrincipalXmlException.
        /// </summary>
        public virtual string Xml
        {
            get
            {
                var xml = string.Empty;
                var principal = new Principal(this);
                using (var buffer = new MemoryStream())
                {
                    principal.Write(buffer);
                    buffer.Flush();
                    buffer.Position = 0;
                    using (var reader = new StreamReader(buffer))
                    {
                        xml = reader.ReadToEnd();
                    }
                }

                return xml;
            }
        }
    }
}
