/*
 * Parses and builds aggregated resource ids of the form group.path\name. The group holds no dot,
 * and the path may be empty or contain backslashes of its own. TryParse splits an id into the
 * three properties, and GetId rebuilds it through Format, so a parsed id round-trips:
 * "G.Apps\Office\Word" gives group "G", path "Apps\Office" and name "Word", and GetId returns the
 * same string.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.core {

    public class AggregatedResourceId
    {
        /// <summary>
        /// DisplayPath is greedy, so it runs up to the last backslash and DisplayName gets only the
        /// final segment.
        /// </summary>
        private const string idPattern = @"(?'AggGroup'[^\.]+)\.(?'DisplayPath'.*)\\(?'DisplayName'.+)$";
        private static readonly Regex idRegex = new Regex(idPattern);
        /// <summary>
        /// The path is placed directly before the name with nothing between them, so callers must
        /// pass a path that already ends in a backslash, as GetId does.
        /// </summary>
        private const string idFormat = @"{0}.{1}{2}";
        private const string AggGroupGroupName = "AggGroup";
        private const string DisplayNameGroupName = "DisplayName";
        private const string DisplayPathGroupName = "DisplayPath";

        [SuppressMessage("Microsoft.Design", "CA1007:UseGenericsWhereAppropriate", Justification = "Required by web service JSON serializer")]
        public static bool TryParse(string id,
                                    [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "2#", Justification = "This is to mimic the Try format."),
                                     SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Null checked by regex")]
                                    out AggregatedResourceId result)
        {
            result = TryParse(id);
            return result != null;
        }

        public static AggregatedResourceId TryParse(string id)
        {
            // Null is matched as an empty string, which never matches because the group needs at
            // least one character, so null and empty ids both give null.
            var m = idRegex.Match(id ?? "");

            if( !m.Success ) 
            {
                return null;
            }

            return new AggregatedResourceId
            {
                AggregationGroupName = m.GetGroupValue(AggGroupGroupName),
                DisplayName = m.GetGroupValue(DisplayNameGroupName),
                DisplayPath = m.GetGroupValue(DisplayPathGroupName)
            };
        }

        public static bool IsAggregationId(string id)
        {
            return idRegex.IsMatch(id ?? "");
        }

        public static string Format(string aggregationGroup, string displayName, string displayPath) 
        {
            // Only the group must be non-empty; name and path may be empty strings, though an
            // empty name produces an id that TryParse cannot read back because the name group
            // needs one character.
            if (string.IsNullOrEmpty(aggregationGroup)) { throw new ArgumentNullException("aggregationGroup"); }
            if (displayName == null) { throw new ArgumentNullException("displayName"); }
            if (displayPath == null) { throw new ArgumentNullException("displayPath"); }

            return string.Format(idFormat, aggregationGroup, displayPath, displayName);
        }

        public string DisplayName { get; private set; }
        public string DisplayPath { get; private set; }
        public string AggregationGroupName { get; private set; }

        public string GetId()
        {
            // Parsing leaves the backslash before the name out of DisplayPath, so it is added back
            // here; an empty path becomes "G.\Word".
            return Format(AggregationGroupName, DisplayName, string.Format("{0}\\", DisplayPath));
        }
    }
}
