/*
 * Pairs each offered password-change option with its display caption and builds one shared list of
 * them on first access. The list holds ExpiredOnly, then Always. ForPasswordChangeOptionType
 * returns the shared entry for a given value. Equality and hashing use both Type and Caption, so
 * two separately built entries with the same values compare equal.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.PasswordOptions
{
    public class PasswordChangeOptionType
    {
        public PasswordChangeOption Type { get; set; }
        public string Caption { get; set; }

        private static List<PasswordChangeOptionType> passwordChangeOptions;
        public static List<PasswordChangeOptionType> PasswordChangeOptions
        {
            get
            {
                // Built once and reused by every caller; the captions are read from resources at
                // that first access.
                return passwordChangeOptions ??
                   (passwordChangeOptions = new List<PasswordChangeOptionType>
                   {
                       new PasswordChangeOptionType()
                       {
                           Caption = Properties.Resources.PasswordOptionsFormControl_AllowUsersToChangePasswords_WhenExpired,
                           Type = PasswordChangeOption.ExpiredOnly
                       },
                       new PasswordChangeOptionType()
                       {
                           Caption = Properties.Resources.PasswordOptionsFormControl_AllowUsersToChangePasswords_AtAnyTime,
                           Type = PasswordChangeOption.Always
                       }
                   });
            }
        }

        /// <summary>
        /// Returns null for values not in the list; PasswordChangeOption.Never has no entry, so it
        /// yields null.
        /// </summary>
        public static PasswordChangeOptionType ForPasswordChangeOptionType(PasswordChangeOption passwordChangeOption)
        {
            return PasswordChangeOptions.FirstOrDefault(p => p.Type == passwordChangeOption);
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
            // Requires an exact type match, so an instance of a derived class never equals this
            // one.
            if (obj.GetType() != typeof(PasswordChangeOptionType))
            {
                return false;
            }
            return Equals((PasswordChangeOptionType) obj);
        }

        public bool Equals(PasswordChangeOptionType other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return object.Equals(other.Type, Type) && object.Equals(other.Caption, Caption);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying Type's hash by 397 before the XOR keeps the two members from
                // cancelling each other out; a null Caption contributes 0.
                return (Type.GetHashCode() * 397) ^ (Caption != null ? Caption.GetHashCode() : 0);
            }
        }
    }
}
