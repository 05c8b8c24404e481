using System;
using System.ComponentModel;
using Obrotro.DeliveryServices.CoreUtilities;
using Microsoft.Win32;

namespace Obrotro.DeliveryServices.Framework.Settings
{
    /// <summary>
    /// Type representing the amount of time that a certificate can be expired by and still be considered acceptable
    /// </summary>
    public static class ClockSkew
    {
        /// <summary>
        /// Gets or sets the certificate revocation clock skew.
        /// </summary>
        /// <value>
        /// The skew.
        /// </value>
        public static TimeSpan Allowed
        {
            get { return GetClockSkew(); }
            set { SetClockSkew(value); }
        }

        [Localizable(false)] public static readonly string ValueName = "ClockSkew";

        private static TimeSpan GetClockSkew()
        {
            // Zero is the result when the setting is missing, unparsable or negative.
            TimeSpan skew = TimeSpan.Zero;
            string value = StoreFrontRegistry.GetPlatformProperty(ValueName) as string;
            if (!string.IsNullOrEmpty(value))
            {
                TimeSpan tmp;
                if (TimeSpan.TryParse(value, out tmp) && tmp >= TimeSpan.Zero)
                {
                    skew = tmp;
                }
            }
            return skew;
        }

        private static void SetClockSkew(TimeSpan skew)
        {
            // A negative skew is refused here and also ignored on read, so the range check can
            // only widen.
            if (skew < TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException("skew");
            }
            // Stored in TimeSpan's constant format, for example 5 minutes as 00:05:00, which
            // TryParse reads back.
            StoreFrontRegistry.SetPlatformProperty(ValueName, skew.ToString());
        }
    }

}
