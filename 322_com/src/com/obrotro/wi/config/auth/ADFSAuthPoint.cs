/*
 * Describes an ADFS authentication point that is always federated and always has an identity, and
 * carries only a global logout flag.
 */
using System;

namespace com.obrotro.wi.config.auth
{
    public class ADFSAuthPoint : AuthPoint
    {

        private readonly bool globalLogout;

        public ADFSAuthPoint(bool globalLogout)
        {
            this.globalLogout = globalLogout;
        }

        public bool isGlobalLogoutEnabled()
        {
            return globalLogout;
        }

        public override bool HasIdentity
        {
            get { return true; }
        }

        public override bool IsFederated
        {
            get { return true; }
        }

        /// <summary>
        /// Two instances are equal exactly when their global logout flags match.
        /// </summary>
        public override bool Equals(Object o)
        {
            ADFSAuthPoint p = o as ADFSAuthPoint;
            if (p == null)
            {
                return false;
            }
            return (globalLogout == p.globalLogout);
        }

        /// <summary>
        /// Starts from the base hash of the constant flags and runtime type, then mixes in 1231 or
        /// 1237 for the flag, so equal instances hash equal.
        /// </summary>
        public override int GetHashCode()
        {
            int result = base.GetHashCode();
            result = 31 * result + (globalLogout ? 1231 : 1237);
            return result;
        }
    }
}
