/*
 * Describes an AG authentication point: whether to prompt for a password, the authentication
 * service URL, the authentication method, and the password change and expiry warning policies. It
 * has no identity, counts as federated only for smart card with Kerberos, and compares by value
 * across all five fields.
 */
using System;

using com.obrotro.wi.types;

namespace com.obrotro.wi.config.auth
{
    public class AGAuthPoint : AuthPoint
    {
        private bool promptPassword;
        private String agAuthenticationServiceUrl;
        private AGAuthenticationMethod authenticationMethod;
        /// <summary>
        /// These field defaults, NEVER and a default-constructed policy, survive whenever the
        /// constructor receives null for the matching argument.
        /// </summary>
        private AllowChangePassword passwordChangePolicy = AllowChangePassword.NEVER;
        private PasswordExpiryWarningPolicy passwordExpiryWarnPolicy = new PasswordExpiryWarningPolicy();
 
        /// <summary>
        /// Passes null for both policies, so the field defaults stay in place.
        /// </summary>
        public AGAuthPoint(bool promptPassword, String agAuthenticationServiceUrl, 
            AGAuthenticationMethod authMethod) : this(promptPassword, agAuthenticationServiceUrl, 
            authMethod, null, null)
        { 
        }

        public AGAuthPoint(bool promptPassword, String agAuthenticationServiceUrl, 
            AGAuthenticationMethod authMethod, AllowChangePassword passwordChangePolicy, 
            PasswordExpiryWarningPolicy passwordExpiryWarnPolicy) {
            this.promptPassword = promptPassword;
            this.agAuthenticationServiceUrl = agAuthenticationServiceUrl;
            this.authenticationMethod = authMethod;

            // A null argument keeps the field default, so neither policy getter returns null.
            if (passwordChangePolicy != null)
            {
                this.passwordChangePolicy = passwordChangePolicy;
            }

            if (passwordExpiryWarnPolicy != null)
            {
                this.passwordExpiryWarnPolicy = passwordExpiryWarnPolicy;
            }
        }

        public bool isPromptPasswordEnabled()
        {
            return promptPassword;
        }

        public String getAGAuthenticationServiceUrl()
        {
            return agAuthenticationServiceUrl;
        }

        public AGAuthenticationMethod getAuthenticationMethod()
        {
            return authenticationMethod;
        }

        public AllowChangePassword getPasswordChangePolicy() {
            return passwordChangePolicy;
        }

        public PasswordExpiryWarningPolicy getPasswordExpiryWarnPolicy() {
            return passwordExpiryWarnPolicy;
        }

        public override bool HasIdentity
        {
            get { return false; }
        }

        /// <summary>
        /// True only for SMART_CARD_KERBEROS; every other method, including null, gives false.
        /// </summary>
        public override bool IsFederated
        {
            get { return authenticationMethod == AGAuthenticationMethod.SMART_CARD_KERBEROS; }
        }

        public override bool Equals(Object o)
        {
            AGAuthPoint p = o as AGAuthPoint;
            if (p == null)
            {
                return false;
            }
            // Object.Equals treats two nulls as equal, so two points with no URL can still match;
            // the expiry policies compare by period and mode.
            return Object.Equals(agAuthenticationServiceUrl, p.agAuthenticationServiceUrl) &&
                    Object.Equals(authenticationMethod, p.authenticationMethod) &&
                    Object.Equals(passwordChangePolicy, p.passwordChangePolicy) &&
                    Object.Equals(passwordExpiryWarnPolicy, p.passwordExpiryWarnPolicy) &&
                    promptPassword == p.promptPassword;
        }

        /// <summary>
        /// Starts from the base hash, which folds in the flags and runtime type, then applies
        /// result = 31 * result + h over the same fields that Equals compares, with 0 for null and
        /// 1231 or 1237 for the prompt flag.
        /// </summary>
        public override int GetHashCode()
        {
            int result = base.GetHashCode();
            result = 31 * result + (agAuthenticationServiceUrl == null ? 0 : 
                agAuthenticationServiceUrl.GetHashCode());
            result = 31 * result + (authenticationMethod == null ? 0 : 
                authenticationMethod.GetHashCode());
            result = 31 * result + (passwordChangePolicy == null ? 0 :
                passwordChangePolicy.GetHashCode());
            result = 31 * result + (passwordExpiryWarnPolicy == null ? 0 :
                passwordExpiryWarnPolicy.GetHashCode());
            result = 31 * result + (promptPassword ? 1231 : 1237);
            return result;
        }

    }
}
