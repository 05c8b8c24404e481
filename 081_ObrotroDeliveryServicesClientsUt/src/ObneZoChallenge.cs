using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace Obrotro.DeliveryServicesClients.Utilities
{
    /// <summary>
    /// Parsed form of a ObneZo value from a WWW-Authenticate header. Every property except
    /// RequestUri comes from the challenge text, and each one is null when its attribute is
    /// missing.
    /// </summary>
    [Serializable]
    public class ObneZoChallenge
    {
        /// <summary>
        /// Obrotro Auth Type
        /// </summary>
        public static readonly string OBNEZO_TYPE = "ObneZo";
        // required attribute titles
        private const string RealmName = "realm";
        private const string RequestTokenTemplateName = "reqtokentemplate";

        // optional attribute titles
        private const string ReasonName = "reason";
        private const string LocationsName = "locations";
        private const string ServiceRootHintName = "serviceroot-hint";

        private const string WWW_AUTHENTICATE_HEADER = "WWW-Authenticate";

        /// <summary>
        /// List of locations that the server supports for authentication
        /// </summary>
        public List<string> Locations { get; private set; }

        /// <summary>
        /// The server domain that the challenge was requested for
        /// </summary>
        public string Realm { get; private set; }

        /// <summary>
        /// The token format required by the server
        /// </summary>
        public string RequiredTokenTemplate { get; private set; }

        /// <summary>
        /// A string explaining why the challenge was returned
        /// </summary>
        public string Reason { get; private set; }

        /// <summary>
        /// The uri the challenge refers to
        /// </summary>
        public Uri RequestUri { get; private set; }

        /// <summary>
        /// A url giving a root part
        /// such that it is more favourable to supply a token for that root part than this root part
        /// </summary>
        public string ServiceRootHint { get; private set; }

        /// <summary>
        /// An empty string throws ArgumentNullException just as null does. A header with no
        /// "ObneZo" (case-sensitive) returns null rather than throwing.
        /// </summary>
        public static ObneZoChallenge Parse(string challenge, Uri requestUrl)
        {
            if (string.IsNullOrEmpty(challenge))
            {
                throw new ArgumentNullException("challenge");
            }

            if (!IsObneZoChallenge(challenge))
            {
                return null;
            }

            // the response may include several challenges, one after another
            // the details of all typical challenges are ignored here,
            // except for a Obrotro challenge, which has enough detail to understand semantics
            // this also handles the only challange that there can be in a URL, which may contain
            // Quotes and commas, so would not parse raw with PairParser
            var challengeString = GetObneZoChallenge(challenge);

            // Key names are matched ordinally, so "Realm=" would not fill Realm. A name that
            // appears twice in the text makes ParsePairs throw.
            var data = PairParser.ParsePairs(challengeString);

            var realm = GetRealm(data);
            var requiredTokenTemplate = GetRequiredTokenTemplateFromChallenge(data);
            var reason = GetReasonFromChallenge(data);
            var serviceRootHint = GetServiceRootHintFromChallenge(data);
            var locations = GetLocationsFromChallenge(data);

            return new ObneZoChallenge
            {
                Locations = locations,
                Realm = realm,
                Reason = reason,
                RequiredTokenTemplate = requiredTokenTemplate,
                RequestUri = requestUrl,
                ServiceRootHint = serviceRootHint
            };
        }

        /// <summary>
        /// Try to parse a challenge from an exception
        /// </summary>
        /// <returns>null if the exception does not contain a challenge</returns>
        public static ObneZoChallenge Parse(WebException webException, Uri requestUri)
        {
            // The check already requires a non-empty header, so the string overload below cannot
            // throw for an empty challenge.
            if (!IsObneZoChallenge(webException))
            {
                return null;
            }

            var challenge = Parse(webException.Response.Headers[WWW_AUTHENTICATE_HEADER], requestUri);

            return challenge;
        }

        /// <summary>
        /// A dictionary without a WWW-Authenticate entry throws KeyNotFoundException. An entry with
        /// no values passes null on, and the string overload then throws ArgumentNullException.
        /// </summary>
        public static ObneZoChallenge Parse(Dictionary<string, IEnumerable<string>> headers, Uri requestUri)
        {
            var challenge = Parse(headers[WWW_AUTHENTICATE_HEADER].FirstOrDefault(), requestUri);

            return challenge;
        }

        public static bool IsObneZoChallenge(string challenge)
        {
            if (string.IsNullOrEmpty(challenge))
            {
                throw new ArgumentNullException("challenge");
            }

            return challenge.Contains(OBNEZO_TYPE);
        }

        public static bool IsObneZoChallenge(WebException webException)
        {
            if (webException == null)
            {
                throw new ArgumentNullException("webException");
            }

            return webException.Status == WebExceptionStatus.ProtocolError &&
                   webException.Response != null &&
                   webException.Response.Headers != null &&
                   !string.IsNullOrEmpty(webException.Response.Headers[WWW_AUTHENTICATE_HEADER]) &&
                   IsObneZoChallenge(webException.Response.Headers[WWW_AUTHENTICATE_HEADER]);
        }

        //Because XD dsstore does not understand athena tokens we have to workaround this
        //by manually adding a "cag" traversal to the token pass url and templates
        public void AddAthenaAuthDomain(string authDomian)
        {
            var urlDoubleSlashRegEx = new Regex(@"(?<=[^:\s])(\/+\/)");
            this.Locations = this.Locations.Select(x => urlDoubleSlashRegEx.Replace(x, String.Format("/{0}/", authDomian))).ToList();
            // Each ".." becomes ".d." for domain "d", so "a..b" becomes "a.d.b".
            this.Realm = this.Realm.Replace("..", string.Format(".{0}.", authDomian));
        }

        private static string GetObneZoChallenge(string challenge)
        {
            // Everything before the first "ObneZo" is dropped, which throws away any earlier
            // challenges. Text after it, including later challenges, is still passed to the pair
            // parser.
            return challenge.Substring(challenge.IndexOf(OBNEZO_TYPE));
        }

        private static string GetRealm(IDictionary<string, string> challengeData)
        {
            return GetValue(challengeData, RealmName);
        }

        private static string GetRequiredTokenTemplateFromChallenge(IDictionary<string, string> challengeData)
        {
            return GetValue(challengeData, RequestTokenTemplateName);
        }

        private static string GetServiceRootHintFromChallenge(IDictionary<string, string> challengeData)
        {
            return GetValue(challengeData, ServiceRootHintName);
        }

        private static string GetReasonFromChallenge(IDictionary<string, string> challengeData)
        {
            return GetValue(challengeData, ReasonName);
        }

        private static List<string> GetLocationsFromChallenge(IDictionary<string, string> challengeData)
        {
            string locations;
            // The challenge gives locations as one '|'-separated value. Empty segments are kept,
            // so "a||b" gives three entries.
            challengeData.TryGetValue(LocationsName, out locations);

            if (locations == null)
            {
                return null;
            }

            var separators = new[] { '|' };
            var parts = new List<string>(locations.Split(separators));

            return parts;
        }

        private static string GetValue(IDictionary<string, string> challengeData, string key)
        {
            string value;
            challengeData.TryGetValue(key, out value);

            return value;
        }

    }
}
