using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using System;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core
{
    /// <summary>
    /// Turns the three-way AllowUserPasswordChange setting into two flags; Always implies
    /// expired change is allowed too, so ElectiveChangePasswordAllowed true always means
    /// ChangeExiredPasswordAllowed true.
    /// </summary>
    public class ChangePasswordPolicy
    {
        public ChangePasswordPolicy(ExplicitSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            // Any value other than Never permits changing an expired password, including
            // ExpiredOnly and Always.
            ChangeExiredPasswordAllowed = settings.AllowUserPasswordChange != AllowPasswordChangeValue.Never;
            ElectiveChangePasswordAllowed = settings.AllowUserPasswordChange == AllowPasswordChangeValue.Always;
        }
        /// <summary>
        /// True if users can change expired passwords
        /// </summary>
        public bool ChangeExiredPasswordAllowed { get; private set; }
        /// <summary>
        /// True if users can elect to change their password
        /// </summary>
        public bool ElectiveChangePasswordAllowed { get; private set; }
    }
}
