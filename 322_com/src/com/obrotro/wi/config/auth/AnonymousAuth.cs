/*
 * Represents anonymous authentication: the ICA and WI auth types are fixed to ANONYMOUS with no
 * two-factor method. Every domain, UPN suffix and credential format operation inherited from
 * AuthMethod throws NotSupportedException. Only the non-virtual auth type and two-factor accessors
 * of the base stay usable.
 */
using System;
using System.Collections.Generic;

using com.obrotro.wi.types;

namespace com.obrotro.wi.config.auth
{
    public sealed class AnonymousAuth : AuthMethod
    {
        /// <summary>
        /// Passes null as the two-factor method; the base still sets credential format ALL and
        /// leaves domains unrestricted, but the overrides below keep those values out of reach.
        /// </summary>
        public AnonymousAuth() : base(IcaAuthType.ANONYMOUS, null, WIAuthType.ANONYMOUS)
        {
        }

        /// <summary>
        /// Requires the other object to be an AnonymousAuth before the base field-by-field
        /// comparison, so another AuthMethod subclass with the same field values is not equal to
        /// it.
        /// </summary>
        public override bool Equals(Object o)
        {
            return (o is AnonymousAuth) && base.Equals(o);
        }

        /// <summary>
        /// XORs a fixed constant with the base hash; equal instances have equal base hashes, so
        /// they still hash equal.
        /// </summary>
        public override int GetHashCode()
        {
            return 2024016833 ^ base.GetHashCode();
        }

        /// <summary>
        /// Each domain, UPN suffix and credential format override from here down throws, so code
        /// that handles any AuthMethod has to avoid these calls for an anonymous method.
        /// </summary>
        public override bool getDomainsRestricted()
        {
            throw new NotSupportedException(
                        "Domain restriction is not supported with anonymous authentication");
        }

        public override void setDomainsRestricted(bool r)
        {
            throw new NotSupportedException(
                        "Domain restriction is not supported with anonymous authentication");
        }

        public override List<String> getDomains()
        {
            throw new NotSupportedException(
                        "Domain restriction is not supported with anonymous authentication");
        }

        public override void setDomains(List<String> l)
        {
            throw new NotSupportedException(
                        "Domain restriction is not supported with NDS authentication");
        }

        public override bool isValidDomain(String d)
        {
            throw new NotSupportedException(
                        "Domain restriction is not supported with anonymous authentication");
        }

        public override void addDomain(String d)
        {
            throw new NotSupportedException(
                        "Domain restriction is not supported with anonymous authentication");
        }

        public override List<String> getUPNSuffixes()
        {
            throw new NotSupportedException(
                        "UPN suffix restriction is not supported with anonymous authentication");
        }

        public override void setUPNSuffixes(List<String> l)
        {
            throw new NotSupportedException(
                        "Domain restriction is not supported with NDS authentication");
        }

        public override bool isValidUPNSuffix(String s)
        {
            throw new NotSupportedException(
                        "UPN suffix restriction is not supported with anonymous authentication");
        }

        public override void addUPNSuffix(String s)
        {
            throw new NotSupportedException(
                        "UPN suffix restriction is not supported with anonymous authentication");
        }

        public override CredentialFormat getCredentialFormat()
        {
            throw new NotSupportedException(
                        "Credential format restriction is not supported with anonymous authentication");
        }

        public override void setCredentialFormat(CredentialFormat format)
        {
            throw new NotSupportedException(
                        "Credential format restriction is not supported with anonymous authentication");
        }
    }
}
