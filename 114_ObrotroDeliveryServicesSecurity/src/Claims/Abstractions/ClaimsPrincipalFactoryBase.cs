/*
 * Creates claims principals in three ways: from an identity and claims, from the XML that
 * ClaimsPrincipalBase.Xml produces, or by adding claims to an existing principal. Each path ends
 * in the virtual three-argument CreatePrincipal, so a subclass that overrides it changes the
 * principal type that all of them produce.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Xml;

namespace Obrotro.DeliveryServices.Security.Claims.Abstractions
{
    public class ClaimsPrincipalFactoryBase : IClaimsPrincipalFactory
    {
        public virtual IClaimsPrincipal CreatePrincipal(IIdentity identity, IEnumerable<Claim> claims)
        {
            return new ClaimsPrincipalBase(identity, claims);
        }

        public virtual IClaimsPrincipal CreatePrincipal(
            IIdentity identity, ImpersonationLevel impersonationLevel,
            IEnumerable<Claim> claims)
        {
            return new ClaimsPrincipalBase(identity, impersonationLevel, claims);
        }

        /// <summary>
        /// Reverses ClaimsPrincipalBase.Xml: the text is encoded with Principal.ContentEncoding and
        /// then parsed and validated by Principal.Read. The result is split into the impersonation
        /// level, read from its own claim, and the remaining claims.
        /// </summary>
        public virtual IClaimsPrincipal CreatePrincipal(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                throw new ArgumentNullException("xml");
            }

            Principal principal;
            using (var buffer = new MemoryStream(Principal.ContentEncoding.GetBytes(xml)))
            {
                principal = Principal.Read(buffer);
            }

            List<Claim> claims = GetClaims(principal);
            Interfaces.ImpersonationLevel impersonationLevel = ImpersonationLevelClaim.GetImpersonationLevel(principal.Claims);
            return CreatePrincipal(GetIdentity(principal), impersonationLevel, claims);
        }

        /// <summary>
        /// Changes neither argument: the new principal carries the original claims followed by the
        /// added ones, with duplicates kept, and the given principal supplies the name,
        /// authentication type and authentication state.
        /// </summary>
        public virtual IClaimsPrincipal BindToPrincipal(IClaimsPrincipal principal, IEnumerable<Claim> claims)
        {
            if (principal == null)
            {
                throw new ArgumentNullException("principal");
            }

            if (claims == null)
            {
                throw new ArgumentNullException("claims");
            }

            var claimList = new List<Claim>(principal.Claims);
            claimList.AddRange(claims);

            return CreatePrincipal(principal, principal.ImpersonationLevel, claimList);
        }

        protected static IIdentity GetIdentity(Principal xmlPrincipal)
        {
            if (xmlPrincipal == null)
            {
                throw new ArgumentNullException("xmlPrincipal");
            }

            // A document without an identity element throws ArgumentException rather than
            // ArgumentNullException.
            if (xmlPrincipal.Identity == null)
            {
                throw new ArgumentException("xmlPrincipal");
            }

            // IdentityBase rejects an empty name or authentication method, so such XML fails here.
            var identity = new IdentityBase(xmlPrincipal.Identity.Name, xmlPrincipal.Identity.AuthMethod, xmlPrincipal.Identity.IsAuthenticated);
            return identity;
        }

        protected static List<Claim> GetClaims(Principal xmlPrincipal)
        {
            if (xmlPrincipal == null)
            {
                throw new ArgumentNullException("xmlPrincipal");
            }

            var claimList = new List<Claim>();
            // Filters out the impersonation-level claim, since CreatePrincipal(string) passes it
            // on as the separate level and Principal adds it back on the next write, so a round
            // trip never duplicates it. The null first argument is replaced when
            // ClaimsPrincipalBase rebuilds each claim.
            if ((xmlPrincipal.Claims != null) && (xmlPrincipal.Claims.Count > 0))
            {
                claimList.AddRange(
                    xmlPrincipal.Claims.Where(claim => !ImpersonationLevelClaim.IsImpersonationLevelClaim(claim)).
                        Select(claim => new Claim(null, claim.ClaimType, claim.ClaimValue, claim.ValueType, claim.Issuer, claim.Original, claim.PropertyDictionary())));
            }

            return claimList;
        }
    }
}
