/*
 * Keeps a per-user timestamp in the current-user registry, written and read back in the round-trip
 * "o" format; a missing, empty or unparsable value reads as DateTime.MinValue.
 */
using System;
using System.Globalization;

namespace Telemetry
{
    public class CeipUserConfiguration
    {
        private const string LastVdaCEIPUptoTimeKey = @"HKCU:Software\Obrotro\Telemetry\Ceip[LastVdaCEIPUptoTime]";

        public static DateTime LastVdaCEIPUptoTime
        {
            get
            {
                string vdaCeipUptoTime = RegistryHelpers.GetString(LastVdaCEIPUptoTimeKey, string.Empty);
                DateTime d;
                if (!string.IsNullOrEmpty(vdaCeipUptoTime) && DateTime.TryParseExact(vdaCeipUptoTime, "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out d))
                    return d;
                return DateTime.MinValue;
            }
            set
            {
                // Uses "o" so the exact-format parse in the getter accepts it and keeps the
                // DateTime kind.
                RegistryHelpers.ForceSetString(LastVdaCEIPUptoTimeKey, value.ToString("o"));
            }
        }
    }
}
