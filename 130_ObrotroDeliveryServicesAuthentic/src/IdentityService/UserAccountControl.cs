/*
 * Defines account-control bit flags as constants, plus extension methods on a long that test them.
 * Each test goes through IsFlagSet, which is true only when all bits of the flag are set in the
 * value. IsNormalAccount combines several tests: it requires the normal-account bit and rejects
 * the duplicate and trust-account bits.
 */
namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService
{
    public static class UserAccountControl
    {
        // ReSharper disable InconsistentNaming
        public const long UF_SCRIPT                             = (int)0x0001;
        /// <summary>
        /// Each constant is a single bit, written as an int and widened to long, so values can be
        /// combined with | and tested together.
        /// </summary>
        public const long UF_ACCOUNTDISABLE                     = (int)0x0002;
        public const long UF_HOMEDIR_REQUIRED                   = (int)0x0008;
        public const long UF_LOCKOUT                            = (int)0x0010;
        public const long UF_PASSWD_NOTREQD                     = (int)0x0020;
        public const long UF_PASSWD_CANT_CHANGE                 = (int)0x0040;
        public const long UF_ENCRYPTED_TEXT_PASSWORD_ALLOWED    = (int)0x0080;
        public const long UF_TEMP_DUPLICATE_ACCOUNT             = (int)0x0100;
        public const long UF_NORMAL_ACCOUNT                     = (int)0x0200;
        public const long UF_INTERDOMAIN_TRUST_ACCOUNT          = (int)0x0800;
        public const long UF_WORKSTATION_TRUST_ACCOUNT          = (int)0x1000;
        public const long UF_SERVER_TRUST_ACCOUNT               = (int)0x2000;
        /// <summary>
        /// Flags from here on lie above the low 16 bits; all still fit in an int, so the casts lose
        /// nothing.
        /// </summary>
        public const long UF_DONT_EXPIRE_PASSWD                 = (int)0x10000;
        public const long UF_MNS_LOGON_ACCOUNT                  = (int)0x20000;
        public const long UF_SMARTCARD_REQUIRED                 = (int)0x40000;
        public const long UF_TRUSTED_FOR_DELEGATION             = (int)0x80000;
        public const long UF_NOT_DELEGATED                      = (int)0x100000;
        public const long UF_SE_DES_KEY_ONLY                    = (int)0x200000;
        public const long UF_DONT_REQUIRE_PREAUTH               = (int)0x400000;
        public const long UF_PASSWORD_EXPIRED                   = (int)0x800000;
        public const long UF_TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION = (int)0x1000000;
        public const long UF_PARTIAL_SECRETS_ACCOUNT            = (int)0x04000000;
        public const long UF_USE_AES_KEYS                       = (int)0x08000000; 
        // ReSharper restore InconsistentNaming

        public static bool IsNormalAccount(this long userAccountControl)
        {
            // Example: 0x0200 is normal, and so is 0x0202, because the disabled bit is not checked
            // here. 0x1200 is not normal, since the workstation-trust bit is set.
            return userAccountControl.IsFlagSet(UF_NORMAL_ACCOUNT)
                && !userAccountControl.IsFlagSet(UF_TEMP_DUPLICATE_ACCOUNT)
                && !userAccountControl.IsFlagSet(UF_INTERDOMAIN_TRUST_ACCOUNT)
                && !userAccountControl.IsFlagSet(UF_WORKSTATION_TRUST_ACCOUNT)
                && !userAccountControl.IsFlagSet(UF_SERVER_TRUST_ACCOUNT);
        }

        public static bool IsAccountDisabled(this long userAccountControl)
        {
            // Example: 0x0202 & 0x0002 gives 0x0002, so the account counts as disabled.
            return userAccountControl.IsFlagSet(UF_ACCOUNTDISABLE);
        }

        public static bool IsAccountLocked(this long userAccountControl)
        {
            return userAccountControl.IsFlagSet(UF_LOCKOUT);
        }

        public static bool CanUserChangePassword(this long userAccountControl)
        {
            return userAccountControl.IsFlagSet(UF_PASSWD_CANT_CHANGE);
        }

        public static bool HasPasswordExpired(this long userAccountControl)
        {
            return userAccountControl.IsFlagSet(UF_PASSWORD_EXPIRED);
        }

        public static bool PasswordNeverExpires(this long userAccountControl)
        {
            return userAccountControl.IsFlagSet(UF_DONT_EXPIRE_PASSWD);
        }

        /// <summary>
        /// Like the other single-flag tests, this checks one bit and ignores all others in the
        /// value.
        /// </summary>
        public static bool IsSmartcardRequired(this long userAccountControl)
        {
            return userAccountControl.IsFlagSet(UF_SMARTCARD_REQUIRED);
        }

        private static bool IsFlagSet(this long userAccountControl, long flag)
        {
            // All bits of flag must be present. For a value of 0x0210 and flag 0x0010 the AND is
            // 0x0010, so the result is true. For flag 0x0012 the AND is also 0x0010, which differs
            // from 0x0012, so the result is false.
            return ((userAccountControl & flag) == flag);
        }
    }
}
