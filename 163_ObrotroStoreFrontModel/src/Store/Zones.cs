using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Obrotro.DeliveryServices.CoreUtilities;

using Obrotro.StoreFrontConfiguration.Common;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A collection of zones.
    /// </summary>
    public class Zones : Collection<string>, IConfigObject
    {
        private const string IllegalCharacterString = "'\",;=";

        /// <summary>
        /// Zone names are compared with case sensitivity, unlike server names and service URLs.
        /// </summary>
        private static readonly StringComparer zoneComparer = StringComparer.Ordinal;

        /// <summary>
        /// Illegal characters that can't be used in zone names
        /// </summary>
        public static readonly char[] IllegalCharacters = IllegalCharacterString.ToCharArray();

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public Zones Clone()
        {
            var c = new Zones();
            Items.ForEach(c.Add);
            return c;
        }

        /// <summary>
        /// Sets the values for this list, handling how duplicates are handled when adding.
        /// </summary>
        /// <param name="zones">The zones to canonicalise adding.</param>
        /// <param name="warningMessage">The Warning message.</param>
        public void SetCanonicalisedValues(IList<string> zones, out string warningMessage)
        {
            warningMessage = null;
            Clear();
            if (!CollectionUtils.IsNullOrEmpty(zones))
            {
                // Invalid zones are left out of the stored values, and the warning only names the
                // illegal characters.
                var invalidZones = zones.Where(zone => !IsValidZone(zone)).ToList();
                if (invalidZones.Any())
                {
                    warningMessage = String.Format("Ignoring invalid zone values: a zone name cannot be empty, start, end or be all white space or contain any of the illegal characters: {0}", IllegalCharacterString);
                }
                // When both kinds of problem occur, the duplicate message replaces the
                // invalid-zone message, so only one warning is returned.
                var duplicateZones = zones.Duplicates(zoneComparer).ToList();
                if (duplicateZones.Any())
                {
                    warningMessage = String.Format("Ignoring duplicate zones: {0}", duplicateZones.ToArrayString(","));
                }

                // Filtering by validity runs before removing duplicates, so only valid zones are
                // kept, in their original order.
                CollectionUtils.AddRange(this, zones.Where(IsValidZone).DistinctPreservingOrder(zoneComparer));
            }
        }

        /// <summary>
        /// Gets the zones, ensuring they have been canonicalised.
        /// </summary>
        /// <returns></returns>
        public IList<string> GetCanonicalisedValues()
        {
            return this.Where(IsValidZone).DistinctPreservingOrder(zoneComparer).ToList();
        }

        private static bool IsValidZone(string zone)
        {
            // The empty check comes first, so First and Last are never called on an empty string.
            // A name such as " a" is rejected for its leading space.
            if (String.IsNullOrEmpty(zone) || zone.All(Char.IsWhiteSpace) || Char.IsWhiteSpace(zone.First()) || Char.IsWhiteSpace(zone.Last()))
            {
                return false;
            }

            if (ContainsIllegalCharacters(zone))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks string for presence of illegal characters
        /// </summary>
        /// <param name="zone">String to be tested for illegal characters</param>
        /// <returns>true if string contains an illegal character, else false</returns>
        public static bool ContainsIllegalCharacters(string zone)
        {
            // A null string is treated as having no illegal characters.
            return zone != null && zone.IndexOfAny(IllegalCharacters) > -1;
        }

        /// <summary>
        /// Returns the string equivalent of this object
        /// </summary>
        public override string ToString()
        {
            var zones = GetCanonicalisedValues();
            // Count is the raw item count, while the joined output uses the canonicalised values.
            // For example, {"a","a"} becomes "a".
            if (Count == 0)
            {
                return String.Empty;
            }
            return String.Join(",", zones.ToArray());
        }

        /// <summary>
        /// Set the value of this collection from the specified string
        /// </summary>
        /// <param name="zoneString">A string containing nothing or a set of zones separated by commas</param>
        /// <param name="warningMessage">A warning message, if any values were ignored.</param>
        public void SetFromString(string zoneString, out string warningMessage)
        {
            // A null input is treated as an empty string. For example, " a , ,b" gives {"a","b"},
            // so empty entries are dropped before validation.
            var zones = (zoneString ?? "").Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).Select(z => z.Trim()).Where(z => z.Length > 0).ToList();
            SetCanonicalisedValues(zones, out warningMessage);
        }
    }
}
