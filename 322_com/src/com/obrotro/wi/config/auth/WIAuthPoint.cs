using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wi.types;

namespace com.obrotro.wi.config.auth
{
    /// <summary>
    /// Users sign in to the site itself, by the configured methods.
    /// </summary>
    public class WIAuthPoint : AuthPoint
    {
        private readonly List<AuthMethod> authMethods;

        public WIAuthPoint(IEnumerable<AuthMethod> authMethods)
        {
            this.authMethods = authMethods.ToList();
        }

        public IEnumerable<AuthMethod> getAuthMethods()
        {
            return authMethods;
        }

        /// <summary>
        /// The configured method of the given kind, or null.
        /// </summary>
        public AuthMethod getAuthMethod(WIAuthType type)
        {
            return authMethods.FirstOrDefault(m => Equals(m.getWIAuthType(), type));
        }

        public override bool IsFederated
        {
            get { return false; }
        }

        public override bool HasIdentity
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Users sign in at a third-party service that vouches for them.
    /// </summary>
    public class ThirdPartyAuthPoint : AuthPoint
    {
        public override bool IsFederated
        {
            get { return true; }
        }

        public override bool HasIdentity
        {
            get { return true; }
        }
    }

    /// <summary>
    /// The web server authenticates users before the site sees them.
    /// </summary>
    public class WebServerAuthPoint : AuthPoint
    {
        public override bool IsFederated
        {
            get { return true; }
        }

        public override bool HasIdentity
        {
            get { return true; }
        }
    }
}
