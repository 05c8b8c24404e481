/*
 * Holds the settings shared by authentication methods: the ICA and WI auth types, an optional
 * two-factor method, a credential format, and domain and UPN suffix lists with a flag for
 * restricting domains. The format and list accessors are virtual so subclasses such as
 * AnonymousAuth can refuse them. Equality compares each field through null-aware helpers, lists
 * element by element, and the hash code folds in the same fields in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using com.obrotro.wi.types;
using com.obrotro.wing.util;

namespace com.obrotro.wi.config.auth
{
    public abstract class AuthMethod
    {

        private IcaAuthType authToICAServer;
        private WIAuthType wiAuthType;
        private TwoFactorAuthMethod twoFactor;
        private CredentialFormat credentialFormat;
        private Boolean domainsRestricted;
        /// <summary>
        /// Both lists start empty, and the base setters and add methods reject null, so through
        /// this class they stay non-null.
        /// </summary>
        private List<String> domains = new List<String>();
        private List<String> upnSuffixes = new List<String>();

        /// <summary>
        /// Credential format starts as ALL and domains as unrestricted; twoFactorAuth may be null,
        /// as AnonymousAuth passes.
        /// </summary>
        protected AuthMethod(IcaAuthType authToICAServer, TwoFactorAuthMethod twoFactorAuth, 
                WIAuthType wiAuthType)
        {
            this.authToICAServer = authToICAServer;
            this.wiAuthType = wiAuthType;
            this.twoFactor = twoFactorAuth;
            this.credentialFormat = CredentialFormat.ALL;
            this.domainsRestricted = false;
        }

        public IcaAuthType getAuthToICAServer()
        {
            return authToICAServer;
        }

        public void setAuthToICAServer(IcaAuthType value)
        {
            this.authToICAServer = value;
        }

        public WIAuthType getWIAuthType()
        {
            return wiAuthType;
        }

        public void setWIAuthType(WIAuthType value)
        {
            this.wiAuthType = value;
        }

        public TwoFactorAuthMethod getTwoFactorAuth() {
            return twoFactor;
        }

        public void setTwoFactorAuth(TwoFactorAuthMethod twoFactorAuth) {
            this.twoFactor = twoFactorAuth;
        }

        public virtual CredentialFormat getCredentialFormat() {
            return credentialFormat;
        }

        public virtual void setCredentialFormat(CredentialFormat format) {
            credentialFormat = format;
        }

        public virtual Boolean getDomainsRestricted()
        {
            return domainsRestricted;
        }

        public virtual void setDomainsRestricted(Boolean value)
        {
            domainsRestricted = value;
        }

        /// <summary>
        /// Returns the live list rather than a copy, so changes made by the caller show up in later
        /// checks and in Equals.
        /// </summary>
        public virtual List<String> getDomains()
        {
            return domains;
        }

        /// <summary>
        /// Stores the caller's list itself, so later changes the caller makes to it also change
        /// this method.
        /// </summary>
        public virtual void setDomains(List<String> domainsList) {
            if (domainsList == null)
            {
                 throw new ArgumentException("Cannot set null list of domains.");
            }
            domains = domainsList;
        }

        /// <summary>
        /// Compares with Strings.EqualsIgnoreCase against each entry and returns true on the first
        /// match; an empty list gives false, and the domainsRestricted flag is not consulted here.
        /// </summary>
        public virtual bool isValidDomain(String domain)
        {
            if (domain == null)
            {
                 throw new ArgumentException("Cannot check null domain.");
            }

            return domains.Any((t) => Strings.EqualsIgnoreCase(domain, t));
        }

        /// <summary>
        /// Appends even if the domain is already present; a repeated entry makes the list compare
        /// unequal to one without it.
        /// </summary>
        public virtual void addDomain(String domain)
        {
            if (domain == null)
            {
                 throw new ArgumentException("Cannot add null domain.");
            }
            domains.Add(domain);
        }

        public virtual List<String> getUPNSuffixes()
        {
            return upnSuffixes;
        }

        public virtual void setUPNSuffixes(List<String> value) {
            if (value == null) {
                throw new ArgumentException("Cannot set null list of UPN suffixes.");
            }
            upnSuffixes = value;
        }

        /// <summary>
        /// Same matching as isValidDomain, applied to the UPN suffix list.
        /// </summary>
        public virtual bool isValidUPNSuffix(String upnSuffix)
        {
            if (upnSuffix == null)
            {
                throw new ArgumentException("Cannot check null suffix.");
            }

            return upnSuffixes.Any((t) => Strings.EqualsIgnoreCase(upnSuffix, t));
        }

        public virtual void addUPNSuffix(String upnSuffix)
        {
            if (upnSuffix == null)
            {
                throw new ArgumentException("Cannot add null suffix.");
            }
            upnSuffixes.Add(upnSuffix);
        }

        /// <summary>
        /// Checks fields in a fixed order and stops at the first difference; lists must match in
        /// length and order, so [a, b] and [b, a] compare unequal.
        /// </summary>
        public override bool Equals(Object o)
        {
            AuthMethod m = o as AuthMethod;
            if (m == null)
            {
                return false;
            }

            if (!AreEqualWithNull(authToICAServer, m.authToICAServer)) {
                return false;
            }

            if (!AreEqualWithNull(credentialFormat, m.credentialFormat)) {
                return false;
            }

            if (!AreListsEqualWithNull(domains, m.domains)) {
                return false;
            }

            if (domainsRestricted != m.domainsRestricted) {
                return false;
            }
                
            if (!AreEqualWithNull(twoFactor, m.twoFactor)) {
                return false;
            }
                
            if (!AreListsEqualWithNull(upnSuffixes, m.upnSuffixes)) {
                return false;
            }

            if (!AreEqualWithNull(wiAuthType, m.wiAuthType)) {
                return false;
            }

            return true;
        }

        /**
         * Default equals implementation for fields of class types.
         * 
         * @param v1 first value to compare
         * @param v2 second value ot compare
         * @return true if both values are null, or both not null and {@link Object#equals(Object)} is true; false
         * otherwise.
         */
        protected static bool AreEqualWithNull<T>(T v1, T v2) where T:class
        {
            // Both null gives true, exactly one null gives false, and otherwise the first value's
            // Equals decides.
            return (v1 == null || v2 == null) ? (v1 == null && v2 == null) : v1.Equals(v2);
        }

        /**
         * Default equals implementation for lists.
         * 
         * @param list1 first list to compare
         * @param list2 second list to compare
         * @return true if both lists are null, or both are not null and have the same number of elements and corresponding elements
         * compare equal using {@link Object#equals(Object)}
         */
        protected static bool AreListsEqualWithNull<T>(IList<T> list1, IList<T> list2) where T:class 
        {
            // Example: two null lists are equal, null and an empty list are not, and [x] against
            // [x, y] fails on the count before any element is compared.
            if (list1 == null || list2 == null) {
                return list1 == null && list2 == null;
            }

            int size = list1.Count;
            if (list2.Count != size) {
                return false;
            }
            for (int i = 0; i < size; i++) {
                if (!AreEqualWithNull(list1[i], list2[i])) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Folds each field in as result = 31 * result + h, with 0 for null and 1231 or 1237 for
        /// the flag, in the same field order as Equals.
        /// </summary>
        public override int GetHashCode()
        {
            int result = 1;
	        result = 31 * result + (authToICAServer == null ? 0 : authToICAServer.GetHashCode());
	        result = 31 * result + (credentialFormat == null ? 0 : credentialFormat.GetHashCode());
	        result = 31 * result + (domains == null ? 0 : domains.GetHashCode());
            result = 31 * result + (domainsRestricted ? 1231 : 1237);
	        result = 31 * result + (twoFactor == null ? 0 : twoFactor.GetHashCode());
	        result = 31 * result + (upnSuffixes == null ? 0 : upnSuffixes.GetHashCode());
	        result = 31 * result + (wiAuthType == null ? 0 : wiAuthType.GetHashCode());
	        return result;

        }
    }
}
