/*
 * Turns leasing status text into LeasingStatus values through a case-insensitive lookup of four
 * fixed strings.
 */
using System;
using System.Collections.Generic;

namespace com.obrotro.wi.types
{
    public static class LeasingStatusParser
    {
        private static readonly Dictionary<string, LeasingStatus> StringToValueLookup = new Dictionary<string, LeasingStatus>(StringComparer.OrdinalIgnoreCase)
        {
            {"working", LeasingStatus.Working},
            {"leasing", LeasingStatus.Leasing},
            {"pending-failed", LeasingStatus.PendingFailed},
            {"failed", LeasingStatus.Failed}
        };

        public static bool TryParse(string value, out LeasingStatus parsed)
        {
            parsed = LeasingStatus.Working;
            // Null or empty input skips TryGetValue, which throws on a null key, and leaves parsed
            // as Working. An unknown non-empty string makes TryGetValue overwrite parsed with the
            // enum's default value. For example, "PENDING-FAILED" gives PendingFailed.
            return !string.IsNullOrEmpty(value) && StringToValueLookup.TryGetValue(value, out parsed);
        }
    }
}
