/*
 * Pairs each password-expiry reminder choice with its display caption. It keeps one shared list of
 * the three, built on first access in the order Never, Windows, Custom.
 * ForPasswordExpiryWarningOptionType maps an enum value to its shared entry, so callers get the
 * same instances that sit in the list. Equality compares Type and Caption, and the hash is built
 * from the same two members, so equal entries always hash alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.PasswordOptions
{
    public class PasswordExpiryWarningOptionType
    {
        public PasswordExpiryWarningOption Type { get; set; }
        public string Caption { get; set; }

        private static List<PasswordExpiryWarningOptionType> passwordExpiryWarningOptions;
        public static List<PasswordExpiryWarningOptionType> PasswordExpiryWarningOptions
        {
            get
            {
                // Created on the first read and then reused; the captions are read from resources
                // at that moment.
                return passwordExpiryWarningOptions ??
                       (passwordExpiryWarningOptions = new List<PasswordExpiryWarningOptionType>
                           {
                               new PasswordExpiryWarningOptionType()
                                   {
                                       Caption = Properties.Resources.PasswordOptionsFormControl_RemindBeforeExpiry_Never,
                                       Type =
                                           PasswordExpiryWarningOption
                                               .Never
                                   },
                               new PasswordExpiryWarningOptionType()
                                   {
                                       Caption = Properties.Resources.PasswordOptionsFormControl_RemindBeforeExpiry_Windows,
                                       Type =
                                           PasswordExpiryWarningOption
                                               .Windows
                                   },
                               new PasswordExpiryWarningOptionType()
                                   {
                                       Caption = Properties.Resources.PasswordOptionsFormControl_RemindBeforeExpiry_Custom,
                                       Type =
                                           PasswordExpiryWarningOption
                                               .Custom
                                   }
                           });
            }
        }

        /// <summary>
        /// Each of Never, Windows and Custom finds its entry; any other value yields null.
        /// </summary>
        public static PasswordExpiryWarningOptionType ForPasswordExpiryWarningOptionType(PasswordExpiryWarningOption passwordExpiryWarningOption)
        {
            return PasswordExpiryWarningOptions.FirstOrDefault(p => p.Type == passwordExpiryWarningOption);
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
            // Demands the exact type, so a subclass instance never compares equal to a base
            // instance.
            if (obj.GetType() != typeof(PasswordExpiryWarningOptionType))
            {
                return false;
            }
            return Equals((PasswordExpiryWarningOptionType) obj);
        }

        public bool Equals(PasswordExpiryWarningOptionType other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // object.Equals handles a null Caption on either side: two null captions are equal,
            // while one null and one non-null are not.
            return object.Equals(other.Type, Type) && object.Equals(other.Caption, Caption);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiply by 397 wrap instead of throwing under checked
                // arithmetic; a null Caption adds 0.
                return (Type.GetHashCode() * 397) ^ (Caption != null ? Caption.GetHashCode() : 0);
            }
        }
    }
}
