/*
 * Builds a directory claim that joins a user's requested attributes from a domain controller of
 * the user's domain with group memberships found in the global catalog. When memberOf is requested
 * and searchGC is set, CreateDirectoryClaimForAllUserGroups starts a GlobalCatalogQuery on its own
 * thread. It runs the main search on the calling thread meanwhile, then joins the worker and
 * replaces memberOf with the case-insensitive union of both group lists. One GetAttributes serves
 * both searches, returning serialized attributes plus, through an out parameter, the raw group
 * names. The worker reads the factory's Settings and filter template and hands back its groups or
 * its exception through its own properties.
 */
namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.DirectoryServices;
    using System.DirectoryServices.ActiveDirectory;
    using System.Linq;
    using System.Runtime.ExceptionServices;
    using System.Security;
    using System.Text;
    using System.Threading;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Configuration;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Server.Serializers;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Diagnostics;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server.Diagnostics;

    /// <summary>
    ///     Claim Factory used to create Specializations.Directory Client Authority Claims.
    /// </summary>
    public class DomainAttributeAndGroupClaimFactory
    {
        /// <summary>
        /// Read by the main search and, from the worker thread, by GlobalCatalogQuery.
        /// </summary>
        public DirectoryClaimFactorySettings Settings { get; protected set; }

        /// <summary>
        /// Same shape as the DirectoryClaimFactory template, with {0} taking the escaped
        /// identifier. Readonly, so the worker thread always sees the value set in the constructor.
        /// </summary>
        private readonly string UserFilterFormat;
        /// <summary>
        /// Attribute holding group distinguished names. Requested names are matched against it
        /// case-insensitively, but it is used with this exact spelling for the global catalog
        /// search and for reading results.
        /// </summary>
        private const string MemberOf = "memberOf";

        public DomainAttributeAndGroupClaimFactory(DirectoryClaimFactorySettings settings)
        {
            Settings = settings;
            UserFilterFormat = "(&(objectCategory=" + settings.UserCategoryName + ")" +
                               "(objectClass=" + settings.UserClassName + ")" +
                               "(objectSID={0}))";
        }

        /// <summary>
        /// This function returns a directory claim which includes all domain attributes AND all group membership (including domain local and universal groups)
        /// </summary>
        public Claim CreateDirectoryClaimForAllUserGroups(string userSecurityIdentifier, string userDomain, string issuer, string original, IEnumerable<string> requiredProperties, bool searchGC)
        {
            DirectoryClaimTracer.Tracer.WriteVerbose("CreateDirectoryClaimForAllUserGroups starts");

            try
            {
                // Copied into a list so the sequence can be enumerated more than once. A null
                // argument throws here and passes through the catch below.
                requiredProperties = new List<string>(requiredProperties);
                Thread gcThread = null;
                GlobalCatalogQuery query = null;
                // Keeps the caller's spelling, for example MemberOf, so the merged groups later
                // overwrite the same key that AddProperties wrote.
                string originalMemberOf = requiredProperties.FirstOrDefault(a => MemberOf.Equals(a, StringComparison.InvariantCultureIgnoreCase));
                var memberOfSearched = originalMemberOf != null;
                // The global catalog is searched only when groups were requested and searchGC is
                // true; otherwise the claim carries the domain controller's values alone.
                var doGCSearch = memberOfSearched && searchGC;
                if (doGCSearch)
                {
                    // perform Global Catalog search on another thread
                    DirectoryClaimTracer.Tracer.WriteVerbose("Performing GC query.");
                    query = new GlobalCatalogQuery(this, userDomain, userSecurityIdentifier);

                    // Runs alongside the main query below, so the two directory round trips
                    // overlap.
                    gcThread = new Thread(query.DoWork);
                    gcThread.Start();
                }
                
                // main query
                var domainControllerRoot = GetLdapConnectionForDomain(userDomain);

                List<string> mainCatalogGroups;
                // If memberOf was requested it is among requiredProperties, so this one search
                // also fills mainCatalogGroups.
                var catalogAttributes = GetAttributes(userSecurityIdentifier, requiredProperties,   
                    Settings, UserFilterFormat, domainControllerRoot, out mainCatalogGroups);

                TraceList("Main Catalog Groups", mainCatalogGroups);
                
                if (doGCSearch)
                {
                    // Blocks until the worker finishes, with no timeout; after Join the worker's
                    // results are visible on this thread.
                    gcThread.Join();
                    if (query.Exception != null)
                    {
                        // Re-raises the worker's failure on this thread so the catch below traces
                        // it and the caller receives it.
                        throw query.Exception;
                    }
                    var gcGroups = query.GCGroups;

                    // Union keeps each name once, ignoring case, and keeps the first spelling
                    // seen. Main groups A and B plus catalog groups a and C give A, B, C.
                    var mergedGroups = mainCatalogGroups.Union(gcGroups, StringComparer.InvariantCultureIgnoreCase).ToList();

                    TraceList("Merged Groups", mergedGroups);

                    // Replaces the value AddProperties produced for memberOf with a JSON array of
                    // the merged names.
                    catalogAttributes[originalMemberOf] = StringCollectionSerializer.SerializeStringArrayToJson(mergedGroups);
                }

                var directoryClaim = DirectoryClaim.CreateDirectoryClaim(null, userSecurityIdentifier, issuer, original, catalogAttributes);

                DirectoryClaimTracer.Tracer.WriteVerbose("CreateDirectoryClaimForAllUserGroups ends");
                return directoryClaim;
            }
            catch (Exception e)
            {
                // The exception is traced and rethrown, so this path reports failures to its
                // caller rather than returning null.
                DirectoryClaimTracer.Tracer.WriteError("CreateDirectoryClaimForAllUserGroups caught exception: {0}, {1}, {2}", e.GetType().FullName, e.Message, e.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// The list is formatted only when verbose tracing is on.
        /// </summary>
        private static void TraceList(string verboseMessage, IEnumerable<string> listOfGroupDNs)
        {
			if (DirectoryClaimTracer.Tracer.TraceVerbose)
			{
				DirectoryClaimTracer.Tracer.WriteVerbose(verboseMessage + " " + listOfGroupDNs.ToArrayString("  "));
			}
        }

        /// <summary>
        /// Asks the given root for memberOf alone and discards the attribute dictionary, keeping
        /// only the group names.
        /// </summary>
        private static List<string> GetGroupsFromCatalog(string userSecurityIdentifier, DirectoryClaimFactorySettings settings, string userFilterFormatter, string gcRoot)
        {
            var gcAttributes = new[] { MemberOf };
            List<string> gcGroups;
            GetAttributes(userSecurityIdentifier, gcAttributes, settings, userFilterFormatter, gcRoot, out gcGroups);
            return gcGroups;
        }
        
        /// <summary>
        /// Obtain the specified directory properties for a given user using a search filter.
        /// </summary>
        /// <param name="userSecurityIdentifier">Security identifier of the user that the search will be based off of.</param>
        /// <param name="requiredProperties">The properties to look for in the Active Directory.</param>
        /// <param name="settings">Used for LDAP search criteria.</param>
        /// <param name="overrideLdapRoot">Override for the LDAP Root specified in the settings (used when specifying GC directory).</param>
        /// <param name="groupDNs">Group DNs for the user associated with the specified SID</param>
        /// <returns>The column names of the Directory and the associated values</returns>
        [System.ComponentModel.Localizable(false)]
        private static Dictionary<string, string> GetAttributes(string userSecurityIdentifier, IEnumerable<string> requiredProperties, DirectoryClaimFactorySettings settings, string userFilterFormatter, string overrideLdapRoot, out List<string> groupDNs)
        {
            // Assigned first so the out list is never null, even on the empty-property return or
            // when the search fails.
            groupDNs = new List<string>();

            var properties = requiredProperties.ToArray();
            if (properties.Length == 0)
            {
                return new Dictionary<string, string>();
            }

            Dictionary<string, string> attributes = null;
            DirectoryClaimTracer.Tracer.WriteVerbose("GetAttributes called for directory path: '{0}'", overrideLdapRoot);
            try
            {
                using (var directoryEntry = new DirectoryEntry(overrideLdapRoot))
                {
                    var filter = string.Format(userFilterFormatter, EscapeFilterValue(userSecurityIdentifier));

                    using (var search = new DirectorySearcher(directoryEntry)
                    {
                        ReferralChasing = settings.ReferralChasing,
                        SearchScope = settings.SearchScope,
                        Filter = filter
                    })
                    {
                        TraceList("Querying with filter '" + filter + "' for properties: ", properties);
                        
                        search.PropertiesToLoad.Clear();
                        search.PropertiesToLoad.AddRange(properties);

                        var userSearchResult = DoSearch(search);
                        if (userSearchResult != null)
                        {
                            attributes = AddProperties(userSearchResult, settings.Serializers, properties);
                            // Read from the raw search result, so the list holds one entry per
                            // group regardless of memberOf's serializer. It stays empty unless
                            // memberOf was among the loaded properties.
                            groupDNs = GetGroupDNsFromSearchResult(userSearchResult);
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // Failures are swallowed here, leaving attributes null and groupDNs empty. For the
                // global catalog search this means a search error arrives as no groups, not as the
                // worker's Exception.
                DirectoryClaimTracer.Tracer.WriteError("Error obtaining AD attributes: {0}", error);
            }
            return attributes;
        }

        /// <summary>
        /// Turns (, ), * and the null character into backslash hex escapes, for example ( into \28,
        /// so the identifier fits the filter template. Null or empty input is returned unchanged.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var builder = new StringBuilder(value.Length);
            foreach (var character in value)
            {
                switch (character)
                {
                    case '(': builder.Append(@"\28"); break;
                    case ')': builder.Append(@"\29"); break;
                    case '*': builder.Append(@"\2a"); break;
                    case '\0': builder.Append(@"\00"); break;
                    default: builder.Append(character); break;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Casts each memberOf value to string; an absent attribute or a null collection gives an
        /// empty list.
        /// </summary>
        private static List<string> GetGroupDNsFromSearchResult(SearchResult result)
        {
            if (result.Properties.Contains(MemberOf))
            {
                var groupDnsCollection = result.Properties[MemberOf];
                if (groupDnsCollection != null)
                {
                    var groupDNs = new List<string>(groupDnsCollection.Cast<string>());
                    return groupDNs;
                }
            }
            return new List<string>();
        }

        #region copied

        /// <summary>
        /// Adds each requested attribute the entry has, serialized, or as an empty string when its
        /// value or serializer is null. Absent attributes are skipped, and a duplicate name throws
        /// from Add.
        /// </summary>
        protected static Dictionary<string, string> AddProperties(SearchResult userSearchResult, IDictionary<string, ISerializer> serializers, IEnumerable<string> requiredProperties)
        {
            if (requiredProperties == null)
            {
                throw new ArgumentNullException("requiredProperties");
            }

            var properties = new Dictionary<string, string>();
            var userProperties = userSearchResult.Properties;

            foreach (var requiredProperty in requiredProperties)
            {
                if (!userProperties.Contains(requiredProperty))
                {
                    DirectoryClaimTracer.Tracer.WriteVerbose("The required property: {0} was not found in the SearchResult properties", requiredProperty);
                }
                else
                {
                    var serializer = GetSerializer(requiredProperty, serializers);
                    var propertyValue = userProperties[requiredProperty];
                    if (propertyValue != null && serializer != null)
                    {
                        var attributeValue = serializer.PropertyToString(propertyValue);
                        DirectoryClaimTracer.Tracer.WriteVerbose("Add property: {0} with value: {1}",
                                                                 requiredProperty, attributeValue);
                        properties.Add(requiredProperty, attributeValue);
                    }
                    else
                    {
                        DirectoryClaimTracer.Tracer.WriteVerbose("Add property: {0} with empty value", requiredProperty);

                        properties.Add(requiredProperty, string.Empty);
                    }
                }
            }
            return properties;
        }

        /// <summary>
        /// Lets the access violation from the native search be caught and logged; it is then
        /// rethrown unchanged.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        [SecurityCritical]
        private static SearchResult DoSearch(DirectorySearcher searcher)
        {
            try
            {
                return searcher.FindOne();
            }
            catch (AccessViolationException accessViolationException)
            {
                DirectoryClaimLogger.DirectorySearchThrewCorruptedStateException(accessViolationException);
                throw;
            }
        }

        private static string GetLdapConnectionForDomain(string userDomain)
        {
            return "LDAP://" + FindDomainControllerForDomain(userDomain);
        }

        private static string FindDomainControllerForDomain(string searchDomain)
        {
            // Locates a controller for the named domain; the Domain object is disposed once the
            // name is read. A failed lookup throws out of the main query into the caller's catch.
            using (var d = Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, searchDomain)))
            {
                return d.FindDomainController().Name;
            }
        }

        private static string GetGlobalCatalogRoot(string UserDomain)
        {
            return string.Format(@"GC://{0}", UserDomain);
        }

        #endregion

        /// <summary>
        /// Falls back to a new StringSerializer when the attribute has no configured serializer.
        /// </summary>
        private static ISerializer GetSerializer(string property, IDictionary<string, ISerializer> serializers)
        {
            if (!serializers.ContainsKey(property))
            {
                ISerializer serializer = new StringSerializer();
                return serializer;
            }
            return serializers[property];
        }

        /// <summary>
        /// Carries inputs to the worker thread and results back; the caller reads its properties
        /// only after Join.
        /// </summary>
        private class GlobalCatalogQuery
        {
            //inputs
            readonly string UserSecurityIdentifier;
            readonly DomainAttributeAndGroupClaimFactory Factory;
            readonly string UserDomain;
            
            //outputs
            public List<string> GCGroups { get; private set; }
            /// <summary>
            /// Set only when DoWork fails; GCGroups then stays null, which is why the caller checks
            /// this before reading the groups.
            /// </summary>
            public Exception Exception { get; private set; }

            public GlobalCatalogQuery(DomainAttributeAndGroupClaimFactory factory, string userDomain, string userSecurityIdentifier)
            {
                Factory = factory;
                UserSecurityIdentifier = userSecurityIdentifier;
                UserDomain = userDomain;
            }

            public void DoWork()
            {
                try
                {
                    var gcRoot = GetGlobalCatalogRoot(UserDomain);

                    GCGroups = GetGroupsFromCatalog(UserSecurityIdentifier, Factory.Settings, Factory.UserFilterFormat, gcRoot);

                    TraceList("Global Catalog Groups", GCGroups);
                }
                catch (Exception e)
                {
                    // Caught here because an unhandled exception on a worker thread would end the
                    // process; it is stored for the joining thread instead.
                    DirectoryClaimTracer.Tracer.WriteError("GlobalCatalogQuery thread caught exception: '{0}' '{1}' '{2}'", e.GetType().FullName, e.Message, e.StackTrace);
                    Exception = e;
                }
            }
        }
    }
}
