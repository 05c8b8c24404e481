/*
 * Adds string extension methods: a blank test treating null, empty and whitespace-only strings
 * alike, and a null-aware, culture-invariant, case-insensitive equality check.
 */
using System;

namespace com.obrotro.wing.util
{
    public static class Strings
    {
        public static bool IsEmptyOrWhitespace(this string str)
        {
            return string.IsNullOrEmpty(str) || str.Trim().Length == 0;
        }

        public static bool EqualsIgnoreCase(this string a, string b)
        {
            if (a == null || b == null)
            {
                // Two nulls count as equal, but null never equals any string, not even an empty
                // one.
                return a == null && b == null;
            }
            else
            {
                return string.Compare(a, b, StringComparison.InvariantCultureIgnoreCase) == 0;
            }
        }
    }
}
