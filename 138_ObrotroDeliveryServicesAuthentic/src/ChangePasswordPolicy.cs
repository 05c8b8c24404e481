using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using System;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core
{
    /// <summary>
    /// Turns the three-way AllowUserPasswordChange setting into two flags; AllowElective implies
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

            // Any value other than NotAllowed permits changing an expired password, including
            // AllowWhenExpired and AllowElective.
            ChangeExiredPasswordAllowed = settings.AllowUserPasswordChange != AllowPasswordChangeValue.NotAllowed;
            ElectiveChangePasswordAllowed = settings.AllowUserPasswordChange == AllowPasswordChangeValue.AllowElective;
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
