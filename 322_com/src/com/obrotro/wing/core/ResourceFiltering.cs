#region Using

using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text.RegularExpressions;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

#endregion

namespace com.obrotro.wing.core
{
    /// <summary>
    /// Filter resources by type and/or keywords
    /// </summary>
    /// @since 3.15
    public class ResourceFiltering
    {
        private static readonly Tracer Tracer = WingTraceHelper.Tracer;
        /// <summary>
        /// Allows only letters, digits, dots, spaces, semicolons, underscores and hyphens. This is
        /// checked before splitting on semicolons.
        /// </summary>
        private static readonly Regex ValidCharacters = new Regex(@"^[\.a-z\d ;_-]+$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private readonly HashSet<string> includeKeywordsFilter = new HashSet<string>();
        private readonly HashSet<string> excludeKeywordsFilter = new HashSet<string>();
        private readonly HashSet<string> includeTypesFilter = new HashSet<string>();

        public ResourceFiltering(string filterByTypeIncludeStr, string filterByKeywordsIncludeStr, string filterByKeywordsExcludeStr)
        {
            includeKeywordsFilter = ParseKeywords(filterByKeywordsIncludeStr);
            excludeKeywordsFilter = ParseKeywords(filterByKeywordsExcludeStr);
            includeTypesFilter = ParseCsv(filterByTypeIncludeStr);

            // Empty or null settings disable filtering entirely, so ShouldIncludeResource then
            // lets everything through.
            FilteringEnabled = includeKeywordsFilter.Count > 0 || excludeKeywordsFilter.Count > 0 || includeTypesFilter.Count > 0;

            TraceFilteringResult();
        }

        private void TraceFilteringResult()
        {
            if (Tracer.TraceVerbose)
            {
                var typesIncludeStr = includeTypesFilter.Count > 0 ? includeTypesFilter.ToArrayString(",") : "all allowed";
                Tracer.WriteVerbose("Filter by types (inclusive): {0}", typesIncludeStr);

                // If both keyword sets are set, only the include set is traced, although
                // ShouldIncludeResource applies both.
                if (includeKeywordsFilter.Count == 0 && excludeKeywordsFilter.Count == 0)
                {
                    Tracer.WriteVerbose("Filter by keywords: all allowed");
                }
                else if (includeKeywordsFilter.Count > 0)
                {
                    Tracer.WriteVerbose("Filter by keywords (inclusive): '{0}'", includeKeywordsFilter.ToArrayString(","));
                }
                else
                {
                    Tracer.WriteVerbose("Filter by keywords (exclusive): '{0}'", excludeKeywordsFilter.ToArrayString(","));
                }
            }

            Tracer.WriteInformation(FilteringEnabled ? "filterig enabled" : "filtering disabled");
        }

        /// <summary>
        /// Check whether to include a resource by it's keywords and type
        /// based on the parsed filter values
        /// </summary>
        /// @since 3.15
        public bool ShouldIncludeResource(string type, string[] keywords)
        {
            // The order of checks matters: type first, then exclusion wins over inclusion. A
            // keyword in both sets therefore rejects the resource.
            if (!FilteringEnabled) return true;
            // The type check is case-sensitive against lowercased entries, because
            // OrdinalIgnoreCase does not survive the HashSet copy made in ParseKeywords' callers;
            // only entries from ParseCsv are compared ignoring case.
            if (includeTypesFilter.Count > 0 && !includeTypesFilter.Contains(type)) return false;
            if (excludeKeywordsFilter.Count > 0 && MatchesKeywords(excludeKeywordsFilter, keywords)) return false;
            if (includeKeywordsFilter.Count > 0 && !MatchesKeywords(includeKeywordsFilter, keywords)) return false;
            return true;
        }

        private bool MatchesKeywords(HashSet<string> keywordsSet, IEnumerable<string> resourceKeywords)
        {
            // A resource with no keywords never matches, so it is dropped when an include set
            // exists but kept when only an exclude set exists.
            return resourceKeywords != null && 
                   resourceKeywords.Any(kw => (kw != null) 
                                              && keywordsSet.Contains(kw.ToLowerInvariant()));
        }

        /// <summary>
        /// Parses a semicolon-separated list of keywords.  Validation up-front prevents whitespace interlacing.  Empty entries are removed.
        /// </summary>
        /// <param name="input">string of keywords to be parsed.  i.e. "featured;apple"</param>
        /// <returns>A HashSet of strings containing keywords trimmed of whitespace and forced to be lowercase.  These keywords can be matched against ResourceKeywords.</returns>
        private HashSet<string> ParseCsv(string input)
        {
            if (string.IsNullOrEmpty(input)) return new HashSet<string>();
            if (!ValidCharacters.IsMatch(input))
            {
                throw new ConfigurationErrorsException(global::config.config.CommonStringsLocaliser.GetFilteringInvalidCharacters(input));
            }

            // For example, " Featured ; ;apps" gives {"featured", "apps"}. Entries left empty
            // after trimming, such as " ", remain as "".
            List<string> result = input.ToLowerInvariant().Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).ToList();
            return new HashSet<string>(result, System.StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Validates that these keywords are allowed to be used as filters.
        /// </summary>
        /// <param name="input">A string containing keywords to be parsed.</param>
        /// <returns>A HashSet of keywords for filtering.</returns>
        private HashSet<string> ParseKeywords(string input)
        {
            // The removed keywords are lowercase, and entries are lowercased here, so "AUTO" is
            // rejected too.
            HashSet<string> results = ParseCsv(input);

            // ensure that no removed keyword is included, as it would create security risk
            if (results.Any(kw => ResourceKeywords.RemovedKeywords.Contains(kw)))
            {
                throw new ConfigurationErrorsException(global::config.config.CommonStringsLocaliser.GetFilteringIllegalKeywords(ResourceKeywords.RemovedKeywords));
            }
            return results;
        }

        public bool FilteringEnabled { get; private set; }
    }
}
