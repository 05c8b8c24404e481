/*
 * Builds a database name from a site id and a virtual path that does not match any name in a
 * supplied list. Every candidate is kept within 127 characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.DazzleResources.Installer.DatabaseSetup
{
    public static class DatabaseNameHelper
    {
        /// <summary>
        /// This cap applies to the base name, and again, reduced by the suffix length, to each
        /// suffixed candidate.
        /// </summary>
        private const int MaxDatabaseName = 127;

        /// <summary>
        /// Name is "subscriptions_" plus site and virtual path with '/' made '_', e.g. site 1 and
        /// "/Obrotro/Store" give "subscriptions_1_Obrotro_Store". Comparison ignores case. If
        /// taken, "_000" to "_998" are tried; if all are taken null is returned.
        /// </summary>
        public static string GenerateUniqueDatabaseName(long site, string virtualPath, IEnumerable<string> existingDatabaseNames)
        {
            // A null list makes the HashSet constructor throw ArgumentNullException; duplicate
            // names in the list are harmless.
            var existingDatabaseNamesHash = new HashSet<string>(existingDatabaseNames, StringComparer.OrdinalIgnoreCase);
            var isValidDatabaseName = new Func<string, bool>(dbName => !existingDatabaseNamesHash.Contains(dbName));

            var defaultDatabaseName = string.Format("subscriptions_{0}{1}", site, virtualPath);
            // Only '/' is replaced, so any other characters in the path stay in the name.
            defaultDatabaseName = CleanDatabaseName(defaultDatabaseName);
            defaultDatabaseName = Truncate(defaultDatabaseName, MaxDatabaseName);

            if (isValidDatabaseName(defaultDatabaseName))
            {
                return defaultDatabaseName;
            }

            var suffixNumbers = Enumerable.Range(0, 999).Select(i => string.Format("_{0:000}", i));
            // Each suffix is four characters, so the base is cut to 123 characters before
            // appending. A colliding 127-character base therefore becomes its first 123 characters
            // plus "_000". Candidates are built lazily, and the search stops at the first free
            // one.
            var firstName = suffixNumbers.Select(suffix => Truncate(defaultDatabaseName, MaxDatabaseName - suffix.Length) + suffix)
                                         .FirstOrDefault(isValidDatabaseName);

            return firstName;
        }

        private static string CleanDatabaseName(string rawDatabaseName)
        {
            return rawDatabaseName.Replace("/", "_");
        }

        private static string Truncate(string value, int maxLength)
        {
            if (value.Length > maxLength)
            {
                return value.Substring(0, maxLength);
            }

            return value;
        }
    }
}
