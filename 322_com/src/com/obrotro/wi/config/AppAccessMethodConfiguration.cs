/*
 * Keeps the ordered list of enabled app access methods together with one session URL string.
 * addAppAccessMethod appends only methods not already present, and isEnabledAppAccessMethod looks
 * them up. Equals compares the URL and then the list in order. The constructor-free defaults are
 * an empty list and an empty URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing.types;

namespace com.obrotro.wi.config
{
    public class AppAccessMethodConfiguration
    {
        /// <summary>
        /// Insertion order is kept and is significant to Equals.
        /// </summary>
        private List<AppAccessMethod> appAccessMethods = new List<AppAccessMethod>();
        private string sessionUrl = "";

        /// <summary>
        /// Returns the live list, so callers that add through it bypass the duplicate check in
        /// addAppAccessMethod.
        /// </summary>
        public List<AppAccessMethod> getAppAccessMethods()
        {
            return appAccessMethods;
        }

        public bool isEnabledAppAccessMethod(AppAccessMethod method)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }

            return appAccessMethods.Contains(method);
        }

        public void addAppAccessMethod(AppAccessMethod method)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }
            // Membership uses AppAccessMethod.Equals via List.Contains, so adding the same method
            // twice leaves one entry.
            if (!isEnabledAppAccessMethod(method))
            {
                appAccessMethods.Add(method);
            }
        }

        public void setRADESessionUrl(String val)
        {
            // Null is rejected, so getRADESessionUrl never returns null.
            if (val == null)
            {
                throw new ArgumentNullException("val");
            }
            sessionUrl = val;
        }

        public String getRADESessionUrl()
        {
            return sessionUrl;
        }

        public override int GetHashCode()
        {
            // Every instance returns 17, so equal instances share a hash even after their list or
            // URL changes; hashed lookups then rest on Equals.
            return 17;
        }

        public override bool Equals(object o)
        {
            AppAccessMethodConfiguration other = o as AppAccessMethodConfiguration;
            if (other == null)
                return false;
            if (this.sessionUrl != other.sessionUrl)
                return false;

            // SequenceEqual is order-sensitive: lists [A, B] and [B, A] make two configurations
            // unequal.
            return this.appAccessMethods.SequenceEqual(other.appAccessMethods);
        }

    }
}
