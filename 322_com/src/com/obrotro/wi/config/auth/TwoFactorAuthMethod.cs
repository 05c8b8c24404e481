using System;

namespace com.obrotro.wi.config.auth
{
    /// <summary>
    /// A second authentication factor asked for with explicit sign-in, by name (as the
    /// AdditionalExplicitAuthentication setting gives it, upper-cased).
    /// </summary>
    public class TwoFactorAuthMethod
    {
        private readonly string name;

        public TwoFactorAuthMethod(string name)
        {
            this.name = name;
        }

        public string getName()
        {
            return name;
        }

        public override bool Equals(Object o)
        {
            var other = o as TwoFactorAuthMethod;
            return other != null && GetType() == other.GetType() && name == other.name;
        }

        public override int GetHashCode()
        {
            return name == null ? 0 : name.GetHashCode();
        }
    }

    /// <summary>
    /// SafeWord tokens as the second factor.
    /// </summary>
    public sealed class SafeWordAuth : TwoFactorAuthMethod
    {
        public SafeWordAuth() : base("SAFEWORD")
        {
        }
    }

    /// <summary>
    /// SecurID tokens as the second factor, optionally integrated with the Windows password and
    /// with fully qualified user names.
    /// </summary>
    public sealed class SecurIDAuth : TwoFactorAuthMethod
    {
        private bool usePasswordIntegration;
        private bool useFullyQualifiedUsernames;

        public SecurIDAuth() : base("SECURID")
        {
        }

        public bool getUsePasswordIntegration()
        {
            return usePasswordIntegration;
        }

        public void setUsePasswordIntegration(bool value)
        {
            usePasswordIntegration = value;
        }

        public bool getUseFullyQualifiedUsernames()
        {
            return useFullyQualifiedUsernames;
        }

        public void setUseFullyQualifiedUsernames(bool value)
        {
            useFullyQualifiedUsernames = value;
        }

        public override bool Equals(Object o)
        {
            var other = o as SecurIDAuth;
            return other != null && usePasswordIntegration == other.usePasswordIntegration
                && useFullyQualifiedUsernames == other.useFullyQualifiedUsernames;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ^ (usePasswordIntegration ? 1 : 0) ^ (useFullyQualifiedUsernames ? 2 : 0);
        }
    }
}
