/*
 * Turns text of the form name="value" or name='value', optionally separated by commas, into a
 * dictionary with case-sensitive keys. ObneZoChallenge.Parse uses it on challenge text.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Obrotro.DeliveryServicesClients.Utilities
{
    public static class PairParser
    {
        //
        // name="value"
        // or
        // name='value'
        //
        private const string PAIR_EXTRACT_REGEX = @"\s*,?\s*(?<KeyName>\S+?)\s*=\s*(""(?<KeyValue>.*?)""|'(?<KeyValue>.*?)')";
        
        private static Regex parsePairsRegex = new Regex(PAIR_EXTRACT_REGEX, RegexOptions.Compiled | RegexOptions.Multiline | RegexOptions.CultureInvariant);
        public static Dictionary<string,string> ParsePairs(string pairContainingString)
        {
            var results = new Dictionary<string, string>(System.StringComparer.Ordinal);
            if (!string.IsNullOrEmpty(pairContainingString))
            {
                var matchCollection = parsePairsRegex.Matches(pairContainingString);
                foreach (Match match in matchCollection)
                {
                    // Example: realm="a", reason='b' gives realm→a and reason→b. A repeated name
                    // makes Dictionary.Add throw ArgumentException.
                    results.Add(match.Groups["KeyName"].Value, match.Groups["KeyValue"].Value);
                }
            }
            return results;
        }
    }
}
