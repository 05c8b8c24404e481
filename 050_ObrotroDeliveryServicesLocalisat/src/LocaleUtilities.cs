namespace Obrotro.DeliveryServices.Localisation
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using Obrotro.DeliveryServices.Diagnostics;

    public static class LocaleUtilities
    {
        /// <summary>
        /// Tracer for logging messages
        /// </summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Returns null instead of throwing for a name that is empty, contains characters other
        /// than letters, digits, '-' and '_', or is unknown to the framework.
        /// </summary>
        public static CultureInfo GetCulture(string cultureCode)
        {
            if (!IsValidCultureName(cultureCode))
            {
                Tracer.WriteInformation("Invalid culture string '{0}'", cultureCode);
                return null;
            }

            string[] localeParts = cultureCode.Split('-');
            // Only the first two dash-separated parts are kept. For example, "zh-Hans-CN" becomes
            // "zh-Hans" and "en-US-x" becomes "en-US".
            if (localeParts.Length > 2)
            {
                cultureCode = string.Format("{0}-{1}", localeParts[0], localeParts[1]);
            }

            try
            {
                // Unknown names throw CultureNotFoundException, which is logged and turned into
                // null below.
                return CultureInfo.GetCultureInfo(cultureCode);
            }
            catch (Exception ex)
            {
                Tracer.WriteInformation("Invalid culture string '{0}': {1}", cultureCode, ex);
                return null;
            }
        }

        public static IEnumerable<CultureInfo> EnumerateCultureHierarchy(CultureInfo culture)
        {
            // Stops before the invariant culture. For example, "fr-CA" yields "fr-CA" and then
            // "fr". The invariant fallback comes from the default resource file instead.
            for (; culture != null && culture != CultureInfo.InvariantCulture; culture = culture.Parent)
            {
                yield return culture;
            }
        }

        /// <summary>
        /// Checks the cultureName to see if it is does not contain any invalid characters. A valid name
        /// contains only letters, dashes and underscores followed by nothing, or other valid names
        /// </summary>
        /// <param name="cultureName">the string being checked</param>
        /// <returns>True if valid, else false</returns>
        private static bool IsValidCultureName(string cultureName)
        {
            return !string.IsNullOrEmpty(cultureName) && cultureName.All(IsValidCultureCharacter);
        }

        /// <summary>
        /// Checks to see if the given character is valid in a culturename
        /// </summary>
        /// <param name="cultureChar">character being checked</param>
        /// <returns>true if valid, else false</returns>
        private static bool IsValidCultureCharacter(char cultureChar)
        {
            return char.IsLetterOrDigit(cultureChar) || cultureChar == '-' || cultureChar == '_';
        }
    }
}
