/*
 * Keeps an in-memory list of Active Directory domains, one entry per domain of each forest that
 * the identity client returns, and looks them up by security id prefix, by DNS or down-level name,
 * or by UPN suffix. Each public Find method searches the current list first; on a miss it calls
 * Rebuild and searches once more, so a domain added since the last build can still be found.
 * Rebuild blocks on RebuildAsync through AsyncHelper and replaces the list contents. A throttled
 * rebuild is skipped until the throttle interval has passed since the last successful build, and
 * the constructor builds once without the throttle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;
using Obrotro.CloudServices.Identity.Api;
using Obrotro.DeliveryServices.Authentication.CloudStoreAuthenticator.Diagnostics;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Authentication.CloudStoreAuthenticator.IdentityService
{
    /// <summary>
    /// One lookup entry per domain. RebuildAsync fills UpnSuffixes with the domain's NetBIOS name
    /// and its DNS name.
    /// </summary>
    public class DomainContext
    {
        public string SecurityId { get; set; }
        public string DomainName { get; set; }
        public string DownLevelDomainName { get; set; }
        public string ForestName { get; set; }
        public List<string> UpnSuffixes { get; set; }
    }

    public class DomainContexts : List<DomainContext> 
    {
        private readonly IIdentityClient _identityClient;
        /// <summary>
        /// Starts at DateTime.MinValue and is updated only after a successful rebuild. After a
        /// failed first build, the throttle window already lies in the past, so the next miss
        /// rebuilds at once.
        /// </summary>
        private DateTime _lastContextBuild = DateTime.MinValue;
        private readonly TimeSpan _buildThrottle;

        /// <summary>
        /// Leaves the client null, the throttle zero and the list empty.
        /// </summary>
        public DomainContexts(){}
        public DomainContexts(IIdentityClient identityClient, TimeSpan buildThrottle) 
        {
            if (identityClient == null)
                throw new ArgumentNullException("identityClient");

            _identityClient = identityClient;
            _buildThrottle = buildThrottle;

            // Passing false forces the first build. A failure is caught and traced inside Rebuild,
            // so the constructor returns with an empty list instead of throwing.
            Rebuild(false);
        }

        /// <summary>
        /// A domain matches when userId starts with its SecurityId. For example, user id
        /// "S-1-5-21-1-2-3-1105" matches a domain whose id is "S-1-5-21-1-2-3".
        /// </summary>
        public DomainContext FindBySecurityId(string userId)
        {
            if(string.IsNullOrWhiteSpace(userId))
                return null;

            //search first
            DomainContext domainContext = InternalFindBySecurityId(userId);
            if (domainContext != null)
                return domainContext;

            //may not be found: domain may have changed/been modified. Re-Build and search again...
            Rebuild();
            // Returns null if the rebuild was throttled or failed, because the list is then
            // unchanged, or if the id is still unknown.
            return InternalFindBySecurityId(userId);
        }

        public DomainContext FindByDomainName(string domainName)
        {
            if (string.IsNullOrWhiteSpace(domainName))
                return null;

            //search first
            DomainContext domainContext = InternalFindByDomainName(domainName);
            if (domainContext != null) 
                return domainContext;

            //may not be found: domain may have changed/been modified. Re-Build and search again...
            Rebuild();
            return InternalFindByDomainName(domainName);
        }

        public DomainContext FindByUpnSuffix(string upnSuffix)
        {
            if (string.IsNullOrWhiteSpace(upnSuffix))
                return null;

            //search first
            DomainContext domainContext = InternalFindByUpnSuffix(upnSuffix);
            if (domainContext != null)
                return domainContext;

            //may not be found: domain may have changed/been modified. Re-Build and search again...
            Rebuild();
            return InternalFindByUpnSuffix(upnSuffix);
        }

        private DomainContext InternalFindByDomainName(string domainName)
        {
            // Matches the DNS name or the down-level name, ignoring case with ordinal comparison,
            // and returns the first hit in list order.
            return Count <= 0 ? null : this.FirstOrDefault(domainContext => (domainContext.DomainName.Equals(domainName, StringComparison.OrdinalIgnoreCase)
                                                       || domainContext.DownLevelDomainName.Equals(domainName, StringComparison.OrdinalIgnoreCase)
                                                      ));
        }

        private DomainContext InternalFindBySecurityId(string userId)
        {
            return Count <= 0 ? null : this.FirstOrDefault(domainContext => userId.StartsWith(domainContext.SecurityId));
        }

        private DomainContext InternalFindByUpnSuffix(string upnSuffix)
        {
            // Compares the suffix against each entry's list using invariant culture and ignoring
            // case. For example, "CORP" matches a domain whose NetBIOS name is "corp".
            return Count <= 0 ? null : this.FirstOrDefault(domainContext => domainContext.UpnSuffixes.Contains(upnSuffix, StringComparer.InvariantCultureIgnoreCase));
        }

        private void Rebuild(bool useThrottle = true)
        {
            // With a five-minute throttle and a last build at 10:00, any call before 10:05 returns
            // here without contacting the service.
            if (useThrottle && SystemTime.Now < _lastContextBuild + _buildThrottle)
            {
                StoreAuthenticatorTracer.Tracer.WriteVerbose("[DomainContexts] Ignoring building Domain Contexts until: {0}", (_lastContextBuild + _buildThrottle));
                return;
            }

            try
            {
                // Blocks until every forest and its domains have been fetched. An exception from
                // GetForests lands in the catch below and leaves the current list as it was.
                List<DomainContext> newContexts = AsyncHelper.RunSync(RebuildAsync);
                // Clear and AddRange run together under a lock on this instance.
                lock(this)
                {
                    Clear();
                    AddRange(newContexts);
                }
                // Stamped only on success, so a failed build never starts a new throttle window.
                _lastContextBuild = SystemTime.Now;
            }
            catch(Exception ex)
            {
                StoreAuthenticatorTracer.Tracer.WriteError("[DomainContexts] Building Domain Contexts failed. The error was: {0}",
                    ex);
            }
        }

        private async Task<List<DomainContext>> RebuildAsync()
        {
            var newContexts = new List<DomainContext>();

            StoreAuthenticatorTracer.Tracer.WriteVerbose("[DomainContexts] Build Domain Contexts");

            var getForestsResult = await _identityClient.GetForests().ConfigureAwait(false);

            // A null result produces an empty list, and Rebuild still installs it, which clears
            // all existing contexts.
            if (getForestsResult != null)
            {

                foreach (ApiGetForestResult forest in getForestsResult.Items)
                {
                    StoreAuthenticatorTracer.Tracer.WriteVerbose("Forest: {0}", forest.Name);

                    var forestResult = forest;

                    // A failure for one forest is traced and skipped, so domains from the other
                    // forests are still returned.
                    try
                    {
                        var getDomainsResult =
                            await _identityClient.GetForestDomains(forestResult.Name, null, null, IdentityProvider.AD).ConfigureAwait(false);
                        foreach (var domain in getDomainsResult)
                        {
                            StoreAuthenticatorTracer.Tracer.WriteVerbose("\tDomain: {0} [{1}]",
                                    domain.Name, domain.SecurityId);

                            var newDomainContext = new DomainContext()
                                {
                                    DomainName = domain.Name,
                                    DownLevelDomainName = domain.NetBiosName,
                                    ForestName = forest.Name, 
                                    SecurityId = domain.SecurityId,
                                    UpnSuffixes =
                                        new List<string> { domain.NetBiosName, domain.Name }
                                };
                            newContexts.Add(newDomainContext);
                        }
                    }
                    catch (Exception ex)
                    {
                        StoreAuthenticatorTracer.Tracer.WriteError("[DomainContexts] Failed to build domain context for forest: {0}. The error was: {1}", forestResult.Name, ex);
                    }
                }
            }

            return newContexts;
        }

    }
}
