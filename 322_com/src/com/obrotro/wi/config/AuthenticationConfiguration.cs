/*
 * Stores the authentication choices: the auto-login default, whether users may change it, an
 * AuthPoint, and whether locked or disabled account errors are hidden. Equals and GetHashCode both
 * cover exactly those four values, so they stay consistent. The KerberosDelegation property is
 * outside both, so two instances that differ only there compare equal. A fresh instance has both
 * auto-login flags true, hiding off and a null AuthPoint.
 */
using System;
using com.obrotro.wi.config.auth;
using System.Diagnostics.CodeAnalysis;

namespace com.obrotro.wi.config
{
    public sealed class AuthenticationConfiguration
    {
        /** Default value for AutoLogon */
        private Boolean autoLoginDefault = true;

        private Boolean allowCustomizeAutoLogin = true;

        /// <summary>
        /// Null until setAuthPoint is called; Equals and GetHashCode both treat null as a valid
        /// value.
        /// </summary>
        private AuthPoint authPoint;

        private Boolean hideAccountLockedDisabledErrors = false;

        public override int GetHashCode()
        {
            int prime = 31;
            int result = 1;
            // Each step multiplies by 31 and adds the next field, with booleans mapped to 1231 or
            // 1237. With the defaults (true, null, true, false) the result runs 1262, 39122,
            // 1214013 and then 37635640.
            result = prime * result + (this.allowCustomizeAutoLogin ? 1231 : 1237);
            result = prime * result + ((this.authPoint == null) ? 0 : this.authPoint.GetHashCode());
            result = prime * result + (this.autoLoginDefault ? 1231 : 1237);
            result = prime * result + (this.hideAccountLockedDisabledErrors ? 1231 : 1237);
            return result;
        }

        public override bool Equals(object o)
        {
            AuthenticationConfiguration other = o as AuthenticationConfiguration;

            if (other == null)
                return false;

            // Object.Equals lets two null AuthPoints count as equal, and a null on only one side
            // counts as unequal.
            bool theSame = Object.Equals(this.authPoint, other.authPoint)
                && this.autoLoginDefault == other.autoLoginDefault
                && this.allowCustomizeAutoLogin == other.allowCustomizeAutoLogin
                && this.hideAccountLockedDisabledErrors == other.hideAccountLockedDisabledErrors;

            return theSame;
        }

        /// <summary>
        /// Gets the default automatic login setting.
        /// </summary>
        public Boolean getAutoLoginDefault()
        {
            return autoLoginDefault;
        }

        /// <summary>
        /// Gets whether to allow users to customize automatic login setting.
        /// </summary>
        public Boolean getAllowCustomizeAutoLogin()
        {
            return allowCustomizeAutoLogin;
        }

        public void setAutoLoginDefault(Boolean value)
        {
            autoLoginDefault = value;
        }

        public void setAllowCustomizeAutoLogin(Boolean value)
        {
            allowCustomizeAutoLogin = value;
        }

        public void setAuthPoint(AuthPoint value)
        {
            authPoint = value;
        }

        public AuthPoint getAuthPoint()
        {
            return authPoint;
        }

        public Boolean getHideAccountLockedDisabledErrors()
        {
            return hideAccountLockedDisabledErrors;
        }
        public void setHideAccountLockedDisabledErrors(bool value)
        {
            hideAccountLockedDisabledErrors = value;
        }

        public bool KerberosDelegation { get; set; }
    }
}
