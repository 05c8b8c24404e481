using System;

namespace System
{
    /// <summary>
    /// Provides extension methods for <see cref="T:System.String"/> that adds additional trim options for any String type
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Trims the beginning of the string of all consecutive (non-overlapping) occurrences of the <param name="trimString" />
        /// </summary>
        /// <param name="str">The <see cref="T:System.String"/> that will have the start trimmed</param>
        /// <param name="trimString">The <see cref="T:System.String"/> to search for</param>
        /// <remarks>Comparison is done using <see cref="T:System.string.Ordinal"/></remarks>
        public static string TrimStartString(this String str, string trimString)
        {
            return str.TrimStartString(trimString, StringComparison.Ordinal);
        }

        /// <summary>
        /// Trims the beginning of the <see cref="str"/> of all consecutive (non-overlapping) occurrences of the <param name="trimString" /> using the specified <see cref="T:System.StringComparison" />
        /// </summary>
        /// <param name="str">The <see cref="T:System.String"/> that will have the start trimmed</param>
        /// <param name="trimString">The <see cref="T:System.String"/> to search for</param>
        /// <param name="comparison">The <see cref="T:System.StringComparison"/> to use</param>
        public static string TrimStartString(this String str, string trimString, StringComparison comparison)
        {
            if (string.IsNullOrEmpty(trimString))
                return str;

            string copy;
            for (copy = str; copy.StartsWith(trimString, comparison); copy = copy.Substring(trimString.Length)) { }
            return copy;
        }

        /// <summary>
        /// Trims the ending of <param name="str" /> of all consecutive (non-overlapping) occurrences of the <param name="trimString" />
        /// </summary>
        /// <param name="str">The <see cref="T:System.String"/> that will have the ending trimmed</param>
        /// <param name="trimString">The <see cref="T:System.String"/> to search for</param>
        /// <remarks>Comparison is done using <see cref="T:System.string.Ordinal"/></remarks>
        public static string TrimEndString(this String str, string trimString)
        {
            return str.TrimEndString(trimString, StringComparison.Ordinal);
        }

        /// <summary>
        /// Trims the ending of <param name="str" /> of all consecutive (non-overlapping) occurrences of the <param name="trimString" /> using the specified <see cref="T:System.StringComparison" />
        /// </summary>
        /// <param name="str">The <see cref="T:System.String"/> that will have the ending trimmed</param>
        /// <param name="trimString">The <see cref="T:System.String"/> to search for</param>
        /// <param name="comparison">The <see cref="T:System.StringComparison"/> to use</param>
        public static string TrimEndString(this String str, string trimString, StringComparison comparison)
        {
            if (string.IsNullOrEmpty(trimString))
                return str;

            string copy;
            for (copy = str; copy.EndsWith(trimString, comparison); copy = copy.Substring(0, copy.Length - trimString.Length)) { }
            return copy;
        }
    }
}
