/*
 * Defines IIS authentication options as a bit set, plus helpers that test single options or turn a
 * raw number into valid flags. Each Is...Enabled method defers to IsFlagSet, and FromLong
 * range-checks its input before masking it with the OR of all defined values.
 */
using System;
using System.Linq;

namespace Obrotro.DeliveryServices.Web.IISInterfaces
{
    [Flags]
    public enum AuthFlags
    {
        None = 0,

        AuthAnonymous = 0x00000001,

        AuthBasic = 0x00000002,

        AuthNTLM = 0x00000004,

        AuthMD5 = 0x00000010,

        AuthPassport = 0x00000040,

        AuthCertificate = 0x00000080,
    }

    public static class AuthFlagsExtensions
    {
        /// <summary>
        /// True only when no bit is set, since OR with None, which is zero, leaves flags unchanged.
        /// </summary>
        public static bool IsNoneEnabled(this AuthFlags flags)
        {
            return (flags | AuthFlags.None) == 0;
        }

        public static bool IsAnonymousEnabled(this AuthFlags flags)
        {
            return IsFlagSet(flags, AuthFlags.AuthAnonymous);
        }

        public static bool IsBasicEnabled(this AuthFlags flags)
        {
            return IsFlagSet(flags, AuthFlags.AuthBasic);
        }

        public static bool IsMD5Enabled(this AuthFlags flags)
        {
            return IsFlagSet(flags, AuthFlags.AuthMD5);
        }

        public static bool IsNTLMEnabled(this AuthFlags flags)
        {
            return IsFlagSet(flags, AuthFlags.AuthNTLM);
        }

        public static bool IsPassportEnabled(this AuthFlags flags)
        {
            return IsFlagSet(flags, AuthFlags.AuthPassport);
        }

        public static bool IsCertificateEnabled(this AuthFlags flags)
        {
            return IsFlagSet(flags, AuthFlags.AuthCertificate);
        }

        /// <summary>
        /// True only when every bit of mask is set, so a multi-bit mask needs all of its bits.
        /// </summary>
        public static bool IsFlagSet(AuthFlags flags, AuthFlags mask)
        {
            return (flags & mask) == mask;
        }

        private static readonly int validFlagsMask =
            Enum.GetValues(typeof (AuthFlags))
                .Cast<int>()
                .Aggregate(0, (flag, combinedFlags) => flag | combinedFlags);

        /// <summary>
        /// Values outside 0..int.MaxValue throw; bits with no named flag are dropped, so 0x105
        /// becomes 0x5, AuthAnonymous with AuthNTLM.
        /// </summary>
        public static AuthFlags FromLong(long authFlags)
        {
            if (authFlags > int.MaxValue || authFlags < 0)
            {
                throw new ArgumentOutOfRangeException("authFlags");
            }

            return (AuthFlags) (validFlagsMask & (int) authFlags);
        }
    }
}
