using System;
using System.Globalization;

namespace Utilities
{
    public static class CultureInfoUtilities
    {
        /// <summary>
        /// Returns null for a null or empty name, or for any name the CultureInfo constructor
        /// rejects, so callers test for null instead of catching exceptions.
        /// </summary>
        public static CultureInfo Parse(string cultureString)
        {
            if (string.IsNullOrEmpty(cultureString))
            {
                return null;
            }
            try
            {
                // if there is a match, then return a copy of the culture, not the singleton instance.
                return new CultureInfo(cultureString);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
