/*
 * Reads a resource query's rules for one farm and decides which resource types to ask that farm
 * for, how many results to return, and how sessions should be handled. inspectQuery starts from
 * every known resource type and narrows the set by intersecting it with what each rule allows,
 * while setting flags for ID, disconnected-session and aggregation-group rules. A farm rule that
 * does not list the farm returns an empty result at once: no types, MaxResults 0, all flags false
 * and AggregationGroup null. The static constructor fills the known type map before any inspection
 * runs.
 */
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing.core.mpssource;

namespace com.obrotro.wing.core.mpssourceimpl
{
    public sealed class QueryInspectionInfo
    {
        /// <summary>
        /// Members are ordered from weakest to strictest, and GetStricter relies on that numeric
        /// order.
        /// </summary>
        public enum PreserveActiveSessions
        {
            None,
            Preferred,  // ie: if exists.
            Required
        }

        /// <summary>
        /// Maps namespace prefixes to resource type names and is filled in the static constructor;
        /// inspectQuery and findResourceTypesFromFarms read only its values.
        /// </summary>
        private static readonly Dictionary<string, string> KNOWN_RESOURCE_PREFIXES = new Dictionary<string, string>();
        /// <summary>
        /// A display path rule narrows the requested types to these, so session and current-session
        /// types are dropped from display path queries.
        /// </summary>
        private static readonly ISet<string> DISPLAYABLE_RESOURCE_TYPES = new HashSet<string> {
                "Obrotro.Folder",
                "Obrotro.MPS.Application",
                "Obrotro.MPS.Desktop",
                "Obrotro.MPS.Document" };

        /// <summary>
        /// These template rules have an empty starting value. The first four are used as the
        /// receiver of isSuperSet checks against each query rule, while the disconnected session
        /// rule is passed as the argument.
        /// </summary>
        private static readonly QueryRule FARM_RULE = new QueryRule("Obrotro.NameOfSource", QueryOperator.HAS_VALUE_STARTING, "");
        private static readonly QueryRule DISPLAY_PATH_RULE = new QueryRule("Obrotro.DisplayPath", QueryOperator.HAS_VALUE_STARTING, "");
        private static readonly QueryRule ID_RULE = new QueryRule("Obrotro.Id", QueryOperator.HAS_VALUE_STARTING, "");
        private static readonly QueryRule AGGREGATED_ID_RULE = new QueryRule("Obrotro.AggregationId", QueryOperator.HAS_VALUE_STARTING, "");
        private static readonly QueryRule DISCONNECTED_SESSION_RULE = new QueryRule("Obrotro.MPS.SessionState",
                                                                                    QueryOperator.HAS_VALUE,
                                                                                    MPSSessionState.DISCONNECTED);

        private QueryInspectionInfo()
        {
        }

        /// <summary>
        /// Stays empty on instances returned early for a non-matching farm, so callers request no
        /// resource types.
        /// </summary>
        private HashSet<string> resourceTypesToRequest = new HashSet<string>();

        /// <summary>
        /// Returns the stored set itself, so changes made by a caller are seen by later readers of
        /// this instance.
        /// </summary>
        public HashSet<string> getResourceTypesToRequest()
        {
            return resourceTypesToRequest;
        }

        public int MaxResults { get; private set; }
        public bool ShouldRequestAllSessions { get; private set; }
        public PreserveActiveSessions PreserveActiveSessionBehavior { get; private set; }
        public bool IsAppSessionQuery { get; private set; }
        public string AggregationGroup { get; private set; }
        public bool IsGenericSessionQuery { get; private set; }

        public static QueryInspectionInfo inspectQuery(Query query, string farmName)
        {
            var foundIdRule = false;
            var foundSessionStateDisconnectedRule = false;
            var preserveActiveSessionBehavior = PreserveActiveSessions.None;
            var appSessionQuery = false;

            var aggregationGroup = string.Empty;
            var foundAggregationGroup = false;

            // A fresh copy is taken so that intersecting it never changes the shared static map.
            var resourceTypesToRequest = new HashSet<string>(KNOWN_RESOURCE_PREFIXES.Values);
            foreach (var rule in query.Rules)
            {
                if (FARM_RULE.isSuperSet(rule))
                {
                    // Null values count as an empty list, so a farm rule without values never
                    // contains the farm name and ends inspection early.
                    var farmValues = new HashSet<string>(rule.Values ?? Enumerable.Empty<string>());
                    if (!farmValues.Contains(farmName))
                    {
                        // This rule starts with 'FARM=' so we can optimise by aborting if there is no match on queried farmName.
                        return new QueryInspectionInfo();
                    }
                }

                if (IsResourceTypeRule(rule))
                {
                    var restrictedResourceTypes = new HashSet<string>(rule.Values ?? Enumerable.Empty<string>());
                    // A resource type rule that names only unknown types empties the set, and
                    // nothing is requested.
                    resourceTypesToRequest.IntersectWith(restrictedResourceTypes);
                }

                if (ID_RULE.isSuperSet(rule))
                {
                    // IDs that belong to this farm keep the set unchanged; any other IDs empty it.
                    var includeResourceTypes = findResourceTypesFromFarms(rule.Values, farmName);
                    resourceTypesToRequest.IntersectWith(includeResourceTypes);
                    foundIdRule = true;
                }

                // Aggregated IDs count as an ID rule, which blocks the generic session query
                // flags, but they do not narrow the requested types.
                if (AGGREGATED_ID_RULE.isSuperSet(rule))
                {
                    foundIdRule = true;
                }

                if (DISPLAY_PATH_RULE.isSuperSet(rule))
                {
                    resourceTypesToRequest.IntersectWith(DISPLAYABLE_RESOURCE_TYPES);
                }

                if (rule.isSuperSet(DISCONNECTED_SESSION_RULE))
                {
                    foundSessionStateDisconnectedRule = true;
                }

                // A group rule forces Required and takes the first value, and a later group rule
                // overwrites it. The else branch checks foundIdRule only for rules seen so far,
                // but Preferred or Required is copied out only when no ID rule is found in the
                // whole query.
                if (rule.AttributeName == "Obrotro.AggregationGroup")
                {
                    preserveActiveSessionBehavior = GetStricter(preserveActiveSessionBehavior, PreserveActiveSessions.Required);
                    if (rule.Values != null && rule.Values.Any())
                    {
                        aggregationGroup = rule.Values[0];
                    }

                    foundAggregationGroup = true;
                }
                else if (!foundIdRule && resourceTypesToRequest.Contains("Obrotro.MPS.Session"))
                {
                    // If the query hasn't explicitly asked for anything to do with a non-Session
                    // resource type, it must be browsing, so make sure we keep an appropriate
                    // amount of sessions while we collect the list.  If we query for more specific
                    // resources, we want to clear the session cache so we keep the search time down.
                    preserveActiveSessionBehavior = GetStricter(preserveActiveSessionBehavior, PreserveActiveSessions.Preferred);
                }
                
                if (rule.AttributeName == "Obrotro.MPS.SessionResourceType" && 
                    rule.Values != null && rule.Values.Any())
                {
                    // A later rule of the same attribute overwrites this. Any first value other
                    // than the application type sets false.
                    appSessionQuery = rule.Values[0].Equals("Obrotro.MPS.Application");
                }
            }

            var queryInspectionInfo = new QueryInspectionInfo();
            // Select-all queries are unbounded at int.MaxValue; any other select type is capped at
            // one result.
            queryInspectionInfo.MaxResults = query.SelectType == Query.QuerySelectType.All ? int.MaxValue : 1;

            // Session flags are set only when no ID rule was found and sessions are still
            // requested; otherwise they keep their defaults (None and false).
            if (!foundIdRule && resourceTypesToRequest.Contains("Obrotro.MPS.Session"))
            {
                queryInspectionInfo.IsGenericSessionQuery = true;
                // Example: a query for disconnected sessions with no group rule does not request
                // all sessions. The same query with a group rule, or any session query without the
                // disconnected rule, does.
                if (!foundSessionStateDisconnectedRule || foundAggregationGroup)
                {
                    queryInspectionInfo.ShouldRequestAllSessions = true;
                }

                queryInspectionInfo.PreserveActiveSessionBehavior = preserveActiveSessionBehavior;
                queryInspectionInfo.IsAppSessionQuery = appSessionQuery;
            }

            queryInspectionInfo.AggregationGroup = aggregationGroup;
            queryInspectionInfo.resourceTypesToRequest = resourceTypesToRequest;
            return queryInspectionInfo;
        }

        private static PreserveActiveSessions GetStricter(PreserveActiveSessions value1, PreserveActiveSessions value2)
        {
            // Returns the larger enum value. For example, Preferred and Required give Required,
            // and None and Preferred give Preferred.
            return value1 > value2 ? value1 : value2;
        }

        private static bool IsResourceTypeRule(QueryRule qr)
        {
            // Only HAS_VALUE rules narrow the types; other operators on the resource type
            // attribute are ignored.
            return qr.AttributeName == "Obrotro.ResourceType" &&
                   qr.QueryOperator == QueryOperator.HAS_VALUE;
        }

        // Check if query actually covers any of the knownResourcePrefixTypes. EXA resources that match the farm name plus
        // a dot cover all resource prefixes, but purely aggregated results cover nothing. Note that MPS
        // only supports COVER ALL or COVER NONE queries, there are no mixed queries such as (ABCD*+EXA-123-456).
        private static IEnumerable<string> findResourceTypesFromFarms(IEnumerable<string> requestedIds, string farmName)
        {
            // One matching ID is enough to keep every known type.
            var isForThisFarm = requestedIds.Any(id => IsUnaggregatedIdForFarm(id, farmName));
            if (isForThisFarm)
            {
                return KNOWN_RESOURCE_PREFIXES.Values;
            }

            return new string[] { };
        }

        private static bool IsUnaggregatedIdForFarm(string id, string farmName)
        {
            // IDs that cannot be parsed never count for this farm.
            SingleResourceId singleResourceId = SingleResourceId.TryParse(id);
            if (singleResourceId == null)
            {
                return false;
            }

            if (singleResourceId.SourceName.Equals(farmName))
            {
                return true;
            }

            // For a dotted farm name such as "a.b", an ID starting with "a.b." matches by prefix
            // even when its parsed source name differs.
            if (farmName.Contains('.') 
                && id.StartsWith(farmName + "."))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs before the first use of the class, after the field initializers have created the
        /// dictionary, so inspectQuery always sees the filled map.
        /// </summary>
        static QueryInspectionInfo()
        {
            KNOWN_RESOURCE_PREFIXES[NamespacePrefix.FOLDER] = "Obrotro.Folder";
            KNOWN_RESOURCE_PREFIXES[MPSNamespacePrefix.APP] = "Obrotro.MPS.Application";
            KNOWN_RESOURCE_PREFIXES[MPSNamespacePrefix.CURRENT_SESSIONS] = "Obrotro.MPS.CurrentSessions";
            KNOWN_RESOURCE_PREFIXES[MPSNamespacePrefix.DESKTOP] = "Obrotro.MPS.Desktop";
            KNOWN_RESOURCE_PREFIXES[MPSNamespacePrefix.DOC] = "Obrotro.MPS.Document";
            KNOWN_RESOURCE_PREFIXES[MPSNamespacePrefix.SESSION] = "Obrotro.MPS.Session";
        }
    }
}
