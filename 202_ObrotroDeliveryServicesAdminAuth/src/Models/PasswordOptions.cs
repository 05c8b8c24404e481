/*
 * Holds three password settings: who may change passwords, which expiry reminder applies, and the
 * reminder period. New instances start with changing set to Never. Two instances are equal when
 * all three values match, and the hash is built from the same three, so equal instances hash
 * alike.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models
{
    public class PasswordOptions
    {
        public PasswordOptions()
        {
            AllowUserToChangePassword = PasswordChangeOption.Never;
        }

        public PasswordChangeOption AllowUserToChangePassword { get; set; }
        public int PasswordExpiryWarningPeriod { get; set; }
        public PasswordExpiryWarningOption PasswordExpiryWarningOption { get; set; }

        public bool Equals(PasswordOptions other)
        {
            if(other == null)
            {
                return false;
            }

            if(ReferenceEquals(this, other))
            {
                return true;
            }

            return (other.AllowUserToChangePassword.Equals(AllowUserToChangePassword))
                && (other.PasswordExpiryWarningOption.Equals(PasswordExpiryWarningOption))
                && (other.PasswordExpiryWarningPeriod.Equals(PasswordExpiryWarningPeriod));
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Exact type required, so a subclass instance never equals a PasswordOptions.
            if (obj.GetType() != typeof(PasswordOptions))
            {
                return false;
            }
            return Equals((PasswordOptions) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Folds the three values in turn, multiplying by 397 at each step; unchecked lets
                // overflow wrap.
                int result = AllowUserToChangePassword.GetHashCode();
                result = (result * 397) ^ PasswordExpiryWarningPeriod.GetHashCode();
                result = (result * 397) ^ PasswordExpiryWarningOption.GetHashCode();
                return result;
            }
        }
    }
}
